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
        public void EachCommandGoesOutAsItsCodeAndZone()
        {
            Assert.Equal(new byte[] { 0x90, 0 }, fCA62SEArmDisarm.CommandBytes(CommandType.Disarm, 3));
            Assert.Equal(new byte[] { 0x93, 0 }, fCA62SEArmDisarm.CommandBytes(CommandType.Full, 3));
            Assert.Equal(new byte[] { 0x94, 3 }, fCA62SEArmDisarm.CommandBytes(CommandType.Bypass, 3));
            Assert.Equal(new byte[] { 0x96, 7 }, fCA62SEArmDisarm.CommandBytes(CommandType.Details, 7));
            Assert.Equal(7, new[] { CommandType.Disarm, CommandType.Inst, CommandType.Stay, CommandType.Full, CommandType.Bypass, CommandType.General, CommandType.Details }
                .Select(t => fCA62SEArmDisarm.CommandBytes(t, 1)[0]).Distinct().Count());
        }

        [Fact]
        public void ZoneStatesComeFromTheAnswerToTheirCommand()
        {
            // AA 55 LEN D5 [zone 1: open] [zone 2: tamper, bypass] [zone 3: memory, alarm] CRC AA 03
            byte[] general = DeviceTests.Frame(0xD5, new byte[] { 0x01, 0x0A, 0x14 });
            var zones = fCA62SEArmDisarm.ReadZoneStates(fCA62SEArmDisarm.ReadReply(CommandType.General, general));
            Assert.Equal(new[] { 1, 2, 3 }, zones.Keys);
            Assert.True(zones[1].IsOpen && !zones[1].IsTamper);
            Assert.True(zones[2].IsTamper && zones[2].IsBypass && !zones[2].IsOpen);
            Assert.True(zones[3].IsMemory && zones[3].IsAlarm);

            var details = fCA62SEArmDisarm.ReadZoneStates(fCA62SEArmDisarm.ReadReply(CommandType.Details, DeviceTests.Frame(0xD6, new byte[] { 5, 0x10 })));
            Assert.True(details.Single().Key == 5 && details[5].IsAlarm);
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
            var shown = Answer(() => disarm.PerformClick(), DialogResult.OK, DialogResult.OK);
            Assert.StartsWith("Communication", shown[0]);
            Assert.Equal("Cannot connect to the panel.", shown.Last());
            Assert.Contains("TYPE=\"RS232\"", form.CommSettings);
            form.Close();
            Close(main, DialogResult.No);
        }
    }
}
