/*
 * Runs the IRIS element's communication menu jobs end to end. Each test gets its own
 * IrisPanel.Panel on a free loopback port and a new main window holding one IRIS panel linked to
 * it by TCP, then drives the menus through the Desktop helpers, which answer the modal windows in
 * turn. Memory and Store put frames straight into Panel.Answer, so a test can seed or inspect
 * panel memory without going through the program. The panel has to be started before anything
 * reads its Port, because Port asks the listener, which exists only after Start.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using RallaTro.Desktop;
using RallaTro.Desktop.classes;
using Xunit;
using static Tests.Desktop;

namespace Tests
{
    // The communication jobs of an IRIS element, started from its menu, against the stand-in panel.
    public class CommunicationTests : IDisposable
    {
        static readonly DialogResult OK = DialogResult.OK, No = DialogResult.No;
        readonly IrisPanel.Panel panel = new IrisPanel.Panel();
        readonly fMain main;
        /// <summary>
        /// Read anew on every use because a download replaces this node; a cached reference would
        /// keep pointing at the old one, which the download test checks with NotSame.
        /// </summary>
        TreeNode iris { get { return Tree(main).Nodes[0].Nodes[0]; } }

        public CommunicationTests()
        {
            // Port 0 lets the system choose a free port, which Port then reports, so no fixed port
            // has to be free.
            panel.Start(0);
            // Set before the main window is created, with the port the panel actually got.
            Environment.SetEnvironmentVariable("IRIS_PANEL_PORT", panel.Port.ToString());
            main = Start();
            AddPanel(main, "IRIS");
            Link("TCP");
        }

        public void Dispose()
        {
            // Close answers No to the first window that closing opens, and Answer cancels any
            // further ones; the panel stops listening only after the window is gone.
            Close(main, No);
            panel.Stop();
        }

        void Link(string type)
        {
            // Only the TCP form carries a host and port; the USB form names the link type alone.
            Element(iris).CommSettings = type == "TCP" ? "<MEDIACONFIGURATION TYPE=\"TCP\" HOST=\"127.0.0.1\" PORT=\"" + panel.Port + "\" />" : "<MEDIACONFIGURATION TYPE=\"USB\" />";
        }

        byte[] Memory(int address, int count)
        {
            // Sends [00][01][hi][lo][count] and drops the six-byte reply header, leaving the count
            // data bytes; for example, Memory(0x308, 1) sends 00 01 03 08 01. The length byte
            // stays 0 because Answer never reads it.
            return panel.Answer(new byte[] { 0, 1, (byte)(address >> 8), (byte)address, (byte)count }).Skip(6).ToArray();
        }

        void Store(int address, params byte[] data)
        {
            // Panel.Write takes the byte count from the frame's own length rather than from the
            // count byte, and the reply is ignored.
            panel.Answer(new byte[] { 0, 2, (byte)(address >> 8), (byte)address, (byte)data.Length }.Concat(data).ToArray());
        }

        // What the access code prompt offers, as if typed.
        void AccessCode(string code)
        {
            Element(iris).ADDITIONALPARAMS = "<ADDITIONALPARAMS><PARAM ID=\"PIN\" TEXT=\"Access code\" VALUE=\"" + code + "\"/></ADDITIONALPARAMS>";
        }

        // The menu item's dialog is started with its OK button, the access code prompt accepted.
        System.Collections.Generic.List<string> Run(string item, params DialogResult[] more)
        {
            // The two leading OKs go to the menu item's dialog and the access code prompt, and the
            // caller's answers follow for whatever opens next. The list holds each answered
            // window's text, so Last() is the job's final message.
            return Menu(iris, new[] { item }, new[] { OK, OK }.Concat(more).ToArray());
        }

        [Fact]
        public void DownloadReplacesTheElementWithWhatThePanelHolds()
        {
            // Seeds UTF-16 "Lobby" at 0, "587" at 0x106 and three bytes at 0x200; the asserts
            // below expect them back as the panel name and as a loop device whose zone reads 05.
            Store(0, Encoding.Unicode.GetBytes("Lobby"));
            Store(0x106, Encoding.Unicode.GetBytes("587"));
            Store(0x200, 0x0B, 0x01, 0x05);
            TreeNode before = iris;
            // Nothing is stored at the code address 0xC0, so the panel accepts any PIN and no
            // AccessCode call is needed here.
            Assert.Equal("Download finished.", Run("Download", OK).Last());

            TreeNode read = iris;
            Assert.NotSame(before, read);
            // The property holds the name's UTF-16 bytes as hex; StartsWith leaves room for
            // whatever follows the text in its fixed-length field.
            Assert.StartsWith(BitConverter.ToString(Encoding.Unicode.GetBytes("Lobby")).Replace("-", ""), Element(read).GetElementByID("PanelName").GetStringData());
            TreeNode loop = read.Nodes[3].Nodes[0];
            Assert.Equal("1. Loop controller", loop.Text);
            Assert.Equal("IRIS_S1251E", Element(loop.Nodes[0]).ID);
            Assert.Equal("05", Element(loop.Nodes[0]).GetElementByID("Zone").GetStringData());
            // The new node must keep the link settings of the one it replaces.
            Assert.Equal(Element(before).CommSettings, Element(read).CommSettings);

            // The fixed-length text fields show the text alone, and their pages apply again unchanged.
            Select(main, read);
            Assert.Equal("Lobby", Editor(Page(main).GetPropertyById("PanelName")).Text);
            // Empty means that saving the page opened no modal window at all.
            Assert.Empty(Answer(() => Call(main, "bPropSave_Click", null, EventArgs.Empty)));
            Select(main, read.Nodes[1]);
            Assert.Empty(Answer(() => Call(main, "bPropSave_Click", null, EventArgs.Empty)));
        }

        [Fact]
        public void UploadOverUsbStoresTheTreeAndVerifyFindsNoDifference()
        {
            Link("USB");
            Select(main, iris);
            Editor(Page(main).GetPropertyById("PanelName")).Text = "Upstairs";
            Answer(() => Call(main, "bPropSave_Click", null, EventArgs.Empty));
            // This is the element whose P2 the assert below expects at panel address 0x308.
            Select(main, iris.Nodes[4].Nodes[2]);
            ((NumericUpDown)Editor(Page(main).GetPropertyById("P2"))).Value = 9;
            Answer(() => Call(main, "bPropSave_Click", null, EventArgs.Empty));
            Select(main, iris);

            Assert.Equal("Upload finished.", Run("Upload", OK).Last());
            // "Upstairs" has 8 characters, so its UTF-16 form fills the 16 bytes from address 0.
            Assert.Equal(Encoding.Unicode.GetBytes("Upstairs"), Memory(0, 16));
            Assert.Equal(9, Memory(0x308, 1)[0]);

            // The panel now holds the installer code of the tree, and all of the tree but what only the panel reports.
            Assert.Equal("ERROR!!!", Run("Download", OK).Last());
            AccessCode("1111");
            Assert.Equal("Comparison results\nDifferent value: IRIS/Firmware version", Run("Verify", OK).Last());
            AccessCode("1111");
            // A download takes the panel's firmware value into the tree, so the next verify has
            // nothing left to report.
            Assert.Equal("Download finished.", Run("Download", OK).Last());
            AccessCode("1111");
            var shown = Run("Verify", OK);
            // Joined, so the phrase is found whichever answered window showed it.
            Assert.Contains("No differences.", string.Join("#", shown));
            // One byte changed behind the program's back must show up as a difference.
            Store(0x301, 3);
            AccessCode("1111");
            shown = Run("Verify", OK);
            Assert.Contains("Different value:", shown.Last());
        }

        [Fact]
        public void ClockIsSetAndTheLogShowsIt()
        {
            Assert.Equal("The clock is set.", Run("Set clock", OK).Last());
            // No extra answer is given, so the log window is cancelled once its text has been
            // taken.
            var shown = Run("Log");
            string log = shown.Last();
            Assert.StartsWith("Log", log);
            Assert.Contains("Panel started", log);
            // The panel stamps each line with its own clock, from the time set on.
            string set = log.Split('\n').Single(line => line.Contains("Clock set"));
            // The first 19 characters are the stamp that Record writes as yyyy-MM-dd HH:mm:ss.
            DateTime stamp = DateTime.ParseExact(set.Substring(0, 19), "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            // The assert expects the job to set the panel near local time, so the clock offset is
            // small and the stamp lands within a minute of now.
            Assert.InRange(stamp, DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void AWrongAccessCodeOrNoPanelEndsInTheErrorAndKeepsTheTree()
        {
            // "1111" in UTF-16 is 31 00 31 00 31 00 31 00, which fills exactly the eight code
            // bytes that Login compares from 0xC0.
            Store(0xC0, Encoding.Unicode.GetBytes("1111"));
            AccessCode("9999");
            var shown = Run("Download", OK);
            Assert.Equal("ERROR!!!", shown.Last());
            // The same node object remains, so a refused download leaves the tree untouched.
            Assert.Same(iris, Tree(main).Nodes[0].Nodes[0]);

            AccessCode("1111");
            Assert.Equal("Download finished.", Run("Download", OK).Last());

            // With the listener stopped, a new TCP connection cannot be made, and the job ends in
            // the same error.
            panel.Stop();
            Assert.Equal("ERROR!!!", Run("Download", OK).Last());
        }

        [Fact]
        public void ConnectionSettingsAreSavedAndLoaded()
        {
            string file = Path.Combine(Path.GetTempPath(), "link" + Guid.NewGuid().ToString("N") + ".XML");
            var dialog = new fCommunicate();
            dialog.SetConnectionProperties(Element(iris).CommSettings);
            Get<SaveFileDialog>(dialog, "sdConfiguration").FileName = file;
            // The OK answers the save box that bSave_Click opens, and the current settings are
            // written to the file.
            Answer(() => Call(dialog, "bSave_Click", null, EventArgs.Empty), OK);

            var other = new fCommunicate();
            Get<OpenFileDialog>(other, "odConfiguration").FileName = file;
            Answer(() => Call(other, "bLoad_Click", null, EventArgs.Empty), OK);
            // A fresh dialog loaded from the file must yield exactly the element's settings, so
            // saving and loading give back the same XML.
            Assert.Equal(Element(iris).CommSettings, other.GetConnectionProperties().InnerXml);
            File.Delete(file);
        }
    }
}
