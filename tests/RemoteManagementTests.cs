/*
 * Tests the CA62SE arm/disarm window: how it parses zone-state replies, and how, opened from the
 * panel menu, a disarm with no reachable panel reports its failure.
 */
using System.Linq;
using System.Windows.Forms;
using RallaTro.Desktop;
using RallaTro.Desktop.CustomForms;
using Xunit;
using static Tests.Desktop;

namespace Tests
{
    public class RemoteManagementTests
    {
        [Fact]
        public void ZoneStatesAreNumberedFromTheAnswerToTheirCommandOnly()
        {
            // General: AA 55 LEN D5 [a state byte for zone 1, 2, 3] CRC AA 03; Details: D6 [zone] [state].
            byte[] general = DeviceTests.Frame(0xD5, new byte[] { 0x01, 0x0A, 0x14 });
            // Zones in a general reply are numbered by their position, 1 to 3, not by the state
            // values.
            Assert.Equal(new[] { 1, 2, 3 }, fCA62SEArmDisarm.ReadZoneStates(fCA62SEArmDisarm.ReadReply(CommandType.General, general)).Keys);
            Assert.Equal(new[] { 5 }, fCA62SEArmDisarm.ReadZoneStates(fCA62SEArmDisarm.ReadReply(CommandType.Details, DeviceTests.Frame(0xD6, new byte[] { 5, 0x10 }))).Keys);
            // A reply whose op does not fit the requested command type, here D5 for Details, gives
            // null.
            Assert.Null(fCA62SEArmDisarm.ReadReply(CommandType.Details, general));
        }

        [Fact]
        public void TheWindowOpensFromTheMenuTakesItsLinkAndReportsWhenItCannotOpen()
        {
            fMain main = Start();
            TreeNode panel = AddPanel(main, "CA62SE");
            Assert.Equal(new[] { "Remote management" }, Menu(panel, new[] { "Remote management" }).Select(s => s.Split('\n')[0]));

            var form = new fCA62SEArmDisarm();
            form.Show();
            Button disarm = form.Controls.OfType<FlowLayoutPanel>().Single().Controls.OfType<Button>().First(b => b.Text == "Disarm");
            // Both message boxes are dismissed with OK; shown collects their texts in order, the
            // first about communication and the last the connection failure.
            var shown = Answer(() => disarm.PerformClick(), DialogResult.OK, DialogResult.OK);
            Assert.StartsWith("Communication", shown[0]);
            Assert.Equal("Cannot connect to the panel.", shown.Last());
            // The window has taken the RS232 link settings even though the connection fails.
            Assert.Contains("TYPE=\"RS232\"", form.CommSettings);
            form.Close();
            Close(main, DialogResult.No);
        }
    }
}
