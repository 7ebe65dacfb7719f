/*
 * Drives the configuration tree through the main window's own handlers: adding, deleting and
 * swapping elements, editing property pages and applying or cancelling the edits, the validation
 * rules, copying a page to siblings, and saving and loading tree files. The helpers at the top
 * press buttons by reflection and set editor values the way a user would. Apply returns the
 * message texts shown while saving a page. Hex reads what the tree actually stores, so each test
 * can compare the page with the stored data. Tests close with No where the tree was changed, so
 * nothing is saved.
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
    public class TreeJobsTests
    {
        static readonly DialogResult Yes = DialogResult.Yes, No = DialogResult.No, OK = DialogResult.OK, Cancel = DialogResult.Cancel;

        /// <summary>
        /// Returns the element's stored data as a hex string, for example "07" for a single byte 7.
        /// </summary>
        static string Hex(TreeNode node, string id) { return Element(node).GetElementByID(id).GetStringData(); }
        // The panel name as the panel holds it: UTF-16, padded with NULs to its 16 characters.
        static string Utf16(string text) { return BitConverter.ToString(Encoding.Unicode.GetBytes(text.PadRight(16, '\0'))).Replace("-", ""); }

        /// <summary>
        /// Sets only the editor's text. The element's data changes only when Apply succeeds.
        /// </summary>
        static void SetText(fMain main, string id, string text) { Editor(Page(main).GetPropertyById(id)).Text = text; }
        /// <summary>
        /// The cast throws if the property's editor is not a NumericUpDown.
        /// </summary>
        static void SetNumber(fMain main, string id, int value) { ((NumericUpDown)Editor(Page(main).GetPropertyById(id))).Value = value; }
        /// <summary>
        /// A password property has two inner text boxes, and both are given the same text.
        /// </summary>
        static void SetPassword(fMain main, string id, string text)
        {
            TTProperty p = Page(main).GetPropertyById(id);
            Get<TextBox>(p, "_element").Text = text;
            Get<TextBox>(p, "_element2").Text = text;
        }
        /// <summary>
        /// Presses the page's save button, answering any dialogs in order. It returns the texts
        /// shown; an empty list means the edits were stored without a message.
        /// </summary>
        static System.Collections.Generic.List<string> Apply(fMain main, params DialogResult[] answers)
        {
            return Answer(() => Call(main, "bPropSave_Click", null, EventArgs.Empty), answers);
        }

        /// <summary>
        /// Drops the page's unsaved edits, so a refused value does not linger into the next
        /// selection.
        /// </summary>
        static void Discard(fMain main) { Call(main, "bPropCancel_Click", null, EventArgs.Empty); }

        [Fact]
        public void AddNumbersChildrenAndNewAsksToSaveFirst()
        {
            fMain main = Start();
            TreeNode first = AddPanel(main, "IRIS");
            TreeNode second = AddPanel(main, "IRIS");
            Assert.Equal("2. IRIS", second.Text);
            Assert.Equal(new[] { "1. Access codes", "2. Network", "3. Panels in network", "4. Peripheral devices", "5. Inputs", "6. Outputs" },
                first.Nodes.Cast<TreeNode>().Select(n => n.Text));
            Assert.Equal(4, first.Nodes[3].Nodes.Count);

            // Cancel keeps the tree as it was. No discards the unsaved tree without saving it.
            Assert.Equal(new[] { "Save the changes?" }, Answer(() => Call(main, "bNew_Click", null, EventArgs.Empty), Cancel));
            Assert.Equal(2, Tree(main).Nodes[0].Nodes.Count);
            Answer(() => Call(main, "bNew_Click", null, EventArgs.Empty), No);
            Assert.Empty(Tree(main).Nodes[0].Nodes);
            Close(main);
        }

        [Fact]
        public void DeleteIsRefusedAtTheMinimum()
        {
            fMain main = Start();
            TreeNode zones = AddPanel(main, "CA62SE").Nodes[0];
            Assert.Equal(8, zones.Nodes.Count);
            // The panel starts with eight children, and the first is deleted seven times with no
            // message. The eighth delete, at one left, is refused.
            for (int left = 7; left >= 1; left--)
            {
                Assert.Empty(Menu(zones.Nodes[0], new[] { "Delete" }));
                Assert.Equal(left, zones.Nodes.Count);
            }
            var shown = Menu(zones.Nodes[0], new[] { "Delete" }, OK);
            Assert.StartsWith("This element cannot be deleted", shown.Single());
            Assert.Single(zones.Nodes);
            Close(main, No);
        }

        [Fact]
        public void SwapKeepsTheValuesOnlyWhenAsked()
        {
            fMain main = Start();
            TreeNode peripherals = AddPanel(main, "IRIS").Nodes[3];
            // Swapping replaces the node, so the test fetches Nodes[0] again after each swap
            // rather than keep the old reference.
            Assert.Equal(new[] { "Keep the values of the properties both elements have?" }, Menu(peripherals.Nodes[0], new[] { "Change to", "Loop controller" }, No));
            TreeNode loop = peripherals.Nodes[0];
            Assert.Equal("1. Loop controller", loop.Text);
            Assert.Equal("0B", Hex(loop, "TYPE"));

            Menu(loop, new[] { "Add", "Smoke sensor" });
            TreeNode sensor = loop.Nodes[0];
            Select(main, sensor);
            SetNumber(main, "Zone", 7);
            Assert.Empty(Apply(main));
            Assert.Equal("07", Hex(sensor, "Zone"));

            // Yes keeps Zone as "07", the value both elements have, but TYPE takes the new
            // element's own value.
            Menu(sensor, new[] { "Change to", "Heat sensor" }, Yes);
            sensor = loop.Nodes[0];
            Assert.Equal("IRIS_S6200", Element(sensor).ID);
            Assert.Equal("07", Hex(sensor, "Zone"));
            Assert.Equal("04", Hex(sensor, "TYPE"));

            // No drops the kept values, so Zone goes back to "00".
            Menu(sensor, new[] { "Change to", "Smoke sensor" }, No);
            sensor = loop.Nodes[0];
            Assert.Equal("00", Hex(sensor, "Zone"));
            Assert.Equal("01", Hex(sensor, "TYPE"));
            Close(main, No);
        }

        [Fact]
        public void SwapAllChangesTheChosenSiblings()
        {
            fMain main = Start();
            TreeNode modules = AddPanel(main, "AVA").Nodes[0];
            Select(main, modules.Nodes[0]);
            // OK accepts the sibling choice, and both children become the same element type.
            Menu(modules.Nodes[0], new[] { "Change all to", "Keypad" }, OK);
            Assert.Equal(new[] { "AVA_KEYPAD", "AVA_KEYPAD" }, modules.Nodes.Cast<TreeNode>().Select(n => Element(n).ID));
            Close(main, No);
        }

        [Fact]
        public void ApplyStoresEditsCancelDropsThemAndInvalidValuesAreRefused()
        {
            fMain main = Start();
            TreeNode panel = AddPanel(main, "IRIS");
            Select(main, panel);
            SetText(main, "PanelName", "Main hall");
            SetNumber(main, "RTC_MONTH", 2);
            Assert.True(Page(main).IsChanged());
            Assert.Empty(Apply(main));
            // "Main hall" has 9 characters and is padded to 16. That gives 32 bytes, or 64 hex
            // digits.
            Assert.Equal(Utf16("Main hall"), Hex(panel, "PanelName"));
            Assert.Equal("02", Hex(panel, "RTC_MONTH"));

            SetText(main, "PanelName", "x");
            // A refused value leaves the stored name untouched.
            Assert.Equal(new[] { "At least 2 characters: PanelName" }, Apply(main));
            SetText(main, "PanelName", "Hall #1");
            Assert.Equal(new[] { "Invalid value: Panel name" }, Apply(main));
            Assert.Equal(Utf16("Main hall"), Hex(panel, "PanelName"));

            // Cancel reloads the editor from the stored data and clears the changed flag.
            Call(main, "bPropCancel_Click", null, EventArgs.Empty);
            Assert.Equal("Main hall", Editor(Page(main).GetPropertyById("PanelName")).Text);
            Assert.False(Page(main).IsChanged());

            // Apply on the root's own page.
            Select(main, Tree(main).Nodes[0]);
            // The root has a page too, and applying it with no edits shows nothing.
            Assert.Empty(Apply(main));
            Close(main, No);
        }

        [Fact]
        public void EveryPropertyTypeSurvivesSaveAndLoad()
        {
            fMain main = Start();
            TreeNode panel = AddPanel(main, "IRIS");
            Select(main, panel);
            TTPropertyPage page = Page(main);
            var values = new System.Collections.Generic.Dictionary<string, byte[]>
            {
                { "PanelName", Encoding.Unicode.GetBytes("Hall".PadRight(16, '\0')) }, { "Account", new byte[] { 0x34, 0x12 } }, { "RTC_YEAR", new byte[] { 0xE9, 0x07 } },
                { "ReceiverIP", new byte[] { 10, 1, 2, 3 } }, { "ReportMode", new byte[] { 1 } }, { "AutoArmTime", new byte[] { 22, 30 } },
                { "Flags", new byte[] { 0x05 } }, { "Volume", new byte[] { 7 } }, { "PhoneDigits", new byte[] { 1, 2, 3, 4, 5, 6 } },
                { "Schedule", Enumerable.Range(0, 28).Select(i => (byte)(i % 24)).ToArray() }, { "Logo", new byte[] { 9, 8, 7 } },
            };
            // Values go straight into the properties as bytes, with no editors in between. This
            // tests each property type's conversion on its own.
            foreach (var v in values) page.GetPropertyById(v.Key).SetValue(v.Value);
            Assert.Empty(Apply(main));
            foreach (var v in values) Assert.Equal(v.Value, Element(panel).GetElementByID(v.Key).data);
            // LayoutVersion and Reserved are not in the list, so their stored data must stay as it
            // was.
            Assert.Equal(new byte[] { 3 }, Element(panel).GetElementByID("LayoutVersion").data);
            Assert.Equal(new byte[2], Element(panel).GetElementByID("Reserved").data);

            string xml = TTObjectFactory.GetTreeXml(panel).OuterXml;
            // The tree goes out as XML and comes back as a new node, which must carry the same
            // bytes.
            TreeNode loaded = TTObjectFactory.LoadTreeXml(xml);
            foreach (var v in values) Assert.Equal(v.Value, Element(loaded).GetElementByID(v.Key).data);
            // The loaded node is put in the tree so that it can be selected and shown on a page.
            Tree(main).Nodes[0].Nodes.Add(loaded);
            // Under a culture whose time separator is a dot.
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("fi-FI");
            try
            {
                Select(main, loaded);
                // Every property must show the same bytes under this culture. The culture is
                // restored in finally, so a failure does not leak it into later tests.
                foreach (var v in values) Assert.Equal(v.Value, Page(main).GetPropertyById(v.Key).GetValue());
            }
            finally { System.Threading.Thread.CurrentThread.CurrentCulture = culture; }

            // A text longer than its LENGTH is kept whole.
            Page(main).GetPropertyById("PanelName").SetValue(Encoding.Unicode.GetBytes(new string('x', 20)));
            // Twenty characters in UTF-16 are 40 bytes. That is more than the 32 the 16-character
            // name takes, and all 40 are kept.
            Assert.Equal(40, Page(main).GetPropertyById("PanelName").GetValue().Length);
            Close(main, No);
        }

        [Fact]
        public void RulesRefuseWhatTheyCheck()
        {
            fMain main = Start();
            TreeNode iris = AddPanel(main, "IRIS");
            Select(main, iris);
            SetNumber(main, "RTC_MONTH", 2);
            SetNumber(main, "RTC_DATE", 30);
            // February 30 is refused. February 29 is then accepted.
            Assert.Equal(new[] { "The service date is not a date." }, Apply(main));
            SetNumber(main, "RTC_DATE", 29);
            Assert.Empty(Apply(main));

            Select(main, iris.Nodes[0]);
            SetPassword(main, "Code2", "1111");
            // Another access code already holds this value. Discard drops the clash before the
            // next page is opened.
            Assert.Equal(new[] { "The access codes must all differ." }, Apply(main));
            Discard(main);

            Select(main, iris.Nodes[1]);
            SetText(main, "SMTPPort", "70000");
            // 70000 is above 65535.
            Assert.Equal(new[] { "The SMTP port must be 0..65535." }, Apply(main));
            SetText(main, "SMTPPort", "587");
            Assert.Empty(Apply(main));

            TreeNode netPanel = iris.Nodes[2].Nodes[0];
            Select(main, netPanel);
            Editor(Page(main).GetPropertyById("IP")).Text = "10.0.0.5";
            // An IP address alone draws one message. With a status set as well, the same page is
            // accepted.
            Assert.Single(Apply(main));
            Editor(Page(main).GetPropertyById("status")).Text = "2 - connected";
            Assert.Empty(Apply(main));

            // The first peripheral slot becomes a four-input, four-relay module. On that slot,
            // input 5 is refused and input 4 is accepted.
            Menu(iris.Nodes[3].Nodes[0], new[] { "Change to", "Module 4 inputs, 4 relays" }, No);
            Select(main, iris.Nodes[4].Nodes[0]);
            Editor(Page(main).GetPropertyById("Type")).Text = "Peripheral input";
            SetNumber(main, "P1", 1);
            SetNumber(main, "P2", 5);
            Assert.Equal(new[] { "That peripheral slot has no such input." }, Apply(main));
            SetNumber(main, "P2", 4);
            Assert.Empty(Apply(main));
            // The last slot is P1 = 4.
            Menu(iris.Nodes[3].Nodes[3], new[] { "Change to", "Module 4 inputs, 4 relays" }, No);
            Select(main, iris.Nodes[4].Nodes[0]);
            SetNumber(main, "P1", 4);
            Assert.Empty(Apply(main));
            Select(main, iris.Nodes[5].Nodes[0]);
            Editor(Page(main).GetPropertyById("Type")).Text = "Peripheral relay";
            SetNumber(main, "P1", 1);
            SetNumber(main, "P2", 6);
            // Relay 6 is refused on a four-relay module, while slot 4, relay 4 is accepted.
            Assert.Equal(new[] { "That peripheral slot has no such relay." }, Apply(main));
            SetNumber(main, "P1", 4);
            SetNumber(main, "P2", 4);
            Assert.Empty(Apply(main));

            TreeNode argus = AddPanel(main, "Argus");
            Select(main, argus);
            SetNumber(main, "RTC_MONTH", 2);
            SetNumber(main, "RTC_DATE", 30);
            Assert.Equal(new[] { "The clock date is not a date." }, Apply(main));
            SetNumber(main, "RTC_DATE", 28);
            // The clock date is fixed to February 28 first, so the only error left is April 31 in
            // the test message date.
            SetNumber(main, "ALARM_MONTH", 4);
            SetNumber(main, "ALARM_DATE", 31);
            Assert.Equal(new[] { "The test message date is not a date." }, Apply(main));
            Discard(main);

            TreeNode ca62se = AddPanel(main, "CA62SE");
            Select(main, ca62se);
            SetPassword(main, "User2", "1111");
            Assert.Equal(new[] { "The user codes must differ." }, Apply(main));
            Close(main, No);
        }

        [Fact]
        public void AnnouncementsInformAndUniqueGroupsRefuse()
        {
            fMain main = Start();
            TreeNode module = AddPanel(main, "AVA").Nodes[0].Nodes[0];
            Select(main, module);
            SetNumber(main, "P3", 1);
            // This message informs but does not refuse: the value is stored as "01" anyway.
            Assert.Equal(new[] { "Outputs 1 and 2 share wiring group 1 with the inputs." }, Apply(main));
            Assert.Equal("01", Hex(module, "P3"));
            SetNumber(main, "P3", 4);
            Assert.Equal(new[] { "Outputs 3 and 4 share wiring group 2 with the inputs." }, Apply(main));

            TreeNode iris = AddPanel(main, "IRIS");
            TreeNode[] net = iris.Nodes[2].Nodes.Cast<TreeNode>().ToArray();
            var shown = new System.Collections.Generic.List<string>();
            // The first two network panels get the same address. The second Apply is refused, and
            // its IP stays at zero.
            foreach (TreeNode n in net.Take(2))
            {
                Select(main, n);
                Editor(Page(main).GetPropertyById("IP")).Text = "10.0.0.5";
                Editor(Page(main).GetPropertyById("status")).Text = "2 - connected";
                shown = Apply(main);
            }
            Assert.StartsWith("Two panels in the network have the same IP address:", shown.Single());
            Assert.Equal("00000000", Hex(net[1], "IP"));
            // Cancel drops the refused edit. No dialog answers are expected.
            Answer(() => Call(main, "bPropCancel_Click", null, EventArgs.Empty));

            // The same check before an upload or a save, on what the tree holds.
            Element(net[1]).GetElementByID("IP").data = new byte[] { 10, 0, 0, 5 };
            Select(main, iris);
            bool allowed = true;
            shown = Answer(() => allowed = Element(iris).AllowOperation());
            Assert.False(allowed);
            Assert.StartsWith("Fix the IP addresses of the panels in the network first:", shown.Single());
            Close(main, No);
        }

        [Fact]
        public void ApplyToSelectedCopiesThePageToTheCheckedSiblings()
        {
            fMain main = Start();
            TreeNode inputs = AddPanel(main, "IRIS").Nodes[4];
            Select(main, inputs.Nodes[1]);
            SetNumber(main, "P2", 3);
            Assert.Empty(Apply(main));
            // OK confirms the sibling choice, and the page's stored values reach every input, as
            // the "03" in each shows.
            Answer(() => Call(main, "bSelect_Click", null, EventArgs.Empty), OK);
            Assert.All(inputs.Nodes.Cast<TreeNode>(), n => Assert.Equal("03", Hex(n, "P2")));
            // The root has no siblings to offer.
            Select(main, Tree(main).Nodes[0]);
            Assert.Empty(Answer(() => Call(main, "bSelect_Click", null, EventArgs.Empty)));

            Close(main, No);
        }

        [Fact]
        public void SaveLoadAndTheFileOnTheCommandLine()
        {
            // The file name includes a GUID, so runs do not share a file.
            string file = Path.Combine(Path.GetTempPath(), "tree" + Guid.NewGuid().ToString("N") + ".TDF");
            fMain main = Start();
            TreeNode panel = AddPanel(main, "IRIS");
            Select(main, panel);
            SetText(main, "PanelName", "Stored");
            Assert.Empty(Apply(main));
            Get<SaveFileDialog>(main, "sdMain").FileName = file;
            Answer(() => Call(main, "bSaveAs_Click", null, EventArgs.Empty), OK);
            Assert.True(File.Exists(file));
            Assert.Contains("XMLVERSION=\"1\"", File.ReadAllText(file));
            // Cancel on the save question keeps the window open.
            Assert.Equal(new[] { "Save the changes?" }, Answer(() => main.Close(), Cancel));
            Assert.True(main.Visible);
            Close(main, No);

            // The file passed on the command line is loaded at start, and the title ends with its
            // path.
            main = Start(file);
            Assert.EndsWith(file, main.Text);
            Assert.Equal(Utf16("Stored"), Hex(Tree(main).Nodes[0].Nodes[0], "PanelName"));
            Close(main, No);

            // Marking the file as version 0 makes loading ask first. OK answers the file dialog,
            // No refuses the load, and Yes accepts it.
            File.WriteAllText(file, File.ReadAllText(file).Replace("XMLVERSION=\"1\"", "XMLVERSION=\"0\""));
            main = Start();
            Get<OpenFileDialog>(main, "odMain").FileName = file;
            var shown = Answer(() => Call(main, "bLoad_Click", null, EventArgs.Empty), OK, No);
            Assert.Equal("The file was made for other panel versions. Load it anyway?", shown.Last());
            Assert.Empty(Tree(main).Nodes[0].Nodes);
            Answer(() => Call(main, "bLoad_Click", null, EventArgs.Empty), OK, Yes);
            Assert.Single(Tree(main).Nodes[0].Nodes);

            // A file that is not a tree is refused, and Save still writes the loaded one.
            string bad = file + ".TDF";
            File.WriteAllText(bad, "<NOTATREE/>");
            Get<OpenFileDialog>(main, "odMain").FileName = bad;
            // Loading the bad file is refused. Save afterwards writes to the file loaded before,
            // so the bad file keeps its text.
            Assert.Contains("The file is not correct.", Answer(() => Call(main, "bLoad_Click", null, EventArgs.Empty), No, OK, OK));
            Answer(() => Call(main, "bSave_Click", null, EventArgs.Empty));
            Assert.Equal("<NOTATREE/>", File.ReadAllText(bad));
            Close(main, No);
            File.Delete(file);
            File.Delete(bad);
        }
    }
}
