/*
 * Checks the update check, the version comparison, the start-up update setting and context help.
 * The update check runs against a local HTTP server started from a temporary folder. Help requests
 * are caught through a Harmony prefix on Help.ShowHelp that records each file and topic in a
 * static list. The assertions then read that list. Every test opens its own main window with Start
 * and closes it before returning.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using HarmonyLib;
using RallaTro.Desktop;
using Xunit;
using static Tests.Desktop;

namespace Tests
{
    public class SettingsTests
    {
        // The update server's stand-in as the README starts it, serving a version file written here.
        static Process UpdateServer(string version)
        {
            string dir = Path.Combine(Path.GetTempPath(), "update" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "prosteupdate.xml"), "<PROSTEUPDATEINFO VERSION=\"" + version + "\" DOWNLOADURL=\"http://127.0.0.1:8765/download.html\"/>");
            var server = Process.Start(new ProcessStartInfo("python3", "-m http.server 8765 --bind 127.0.0.1 --directory " + dir) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            for (int i = 0; i < 100; i++)
            {
                try { new TcpClient("127.0.0.1", 8765).Close(); break; }
                catch (SocketException) { Thread.Sleep(50); }
            }
            return server;
        }

        [Fact]
        public void UpdateCheckTellsOfANewerVersionOfNoneOrOfNoServer()
        {
            fMain main = Start();
            Process server = UpdateServer("1.0.0.12");
            try
            {
                // The newer version is declined with Cancel, so the message is the only effect.
                var shown = Answer(() => Call(main, "CheckForUpdate", true), DialogResult.Cancel);
                Assert.Contains("Version 1.0.0.12 is available (you have 1.0.0.0). Download it?", shown.Single());
            }
            finally { server.Kill(); server.WaitForExit(); }

            server = UpdateServer("1.0.0.0");
            try { Assert.Equal(new[] { "There is no new version." }, Answer(() => Call(main, "CheckForUpdate", true))); }
            finally { server.Kill(); server.WaitForExit(); }

            // The last server has been killed by now, so nothing listens on the port and the check
            // reports the failure.
            Assert.Equal(new[] { "Cannot open the update information page." }, Answer(() => Call(main, "CheckForUpdate", true)));
            // At start-up the check keeps quiet when there is nothing to say.
            Assert.Empty(Answer(() => Call(main, "CheckForUpdate", false)));
            Close(main);
        }

        [Fact]
        public void VersionsCompareFieldByFieldAsNumbers()
        {
            fMain main = Start();
            // Calls the private HasNewVer by reflection with the installed version first and the
            // site's version second.
            Func<string, string, bool> newer = (mine, site) => (bool)Call(main, "HasNewVer", mine, site);
            Assert.True(newer("1.0.0.0", "1.0.0.1"));
            // A plain string comparison would rank "1.10" below "1.2", since '1' sorts before '2'.
            // The check passes only if each field is compared as a number, 10 against 2.
            Assert.True(newer("1.2.0.0", "1.10.0.0"));
            Assert.False(newer("1.0.0.0", "1.0.0.0"));
            Assert.False(newer("2.0.0.0", "1.9.9.9"));
            Close(main);
        }

        [Fact]
        public void SettingsTurnTheStartUpCheckOnAndOff()
        {
            fMain main = Start();
            // With the stored value removed, AutoUpdate has to fall back to its default, which is
            // on.
            Settings().DeleteValue("AutoUpdate", false);
            Assert.True((bool)Call(main, "AutoUpdate"));
            // The first pass starts from the default, on, and turns it off. The second pass turns
            // it back on. So each pass expects !on before the change and on after OK.
            foreach (bool on in new[] { false, true })
            {
                // The toolbar opens the dialog; cancelled, it leaves the setting as it was.
                Assert.Equal(new[] { "Settings" }, Answer(() => Call(main, "bSettings_Click", null, EventArgs.Empty), DialogResult.Cancel));
                Assert.Equal(!on, (bool)Call(main, "AutoUpdate"));
                // A fresh dialog must show the stored value in its check box before it is changed.
                var dialog = new fSettings();
                Assert.Equal(!on, Get<CheckBox>(dialog, "cbAutoUpdate").Checked);
                Get<CheckBox>(dialog, "cbAutoUpdate").Checked = on;
                Call(dialog, "bOK_Click", null, EventArgs.Empty);
                Assert.Equal(on, (bool)Call(main, "AutoUpdate"));
            }
            Close(main);
        }

        // Help.ShowHelp does nothing under Mono: in its place this keeps the file and topic the program hands it.
        static readonly List<string[]> helpShown = new List<string[]>();
        /// <summary>
        /// Harmony binds prefix arguments to the patched method's parameters by name, so url and
        /// parameter must keep those names. The prefix returns void, so the original ShowHelp still
        /// runs after it.
        /// </summary>
        static void ShowHelp(string url, object parameter) { helpShown.Add(new[] { url, (string)parameter }); }

        // The help last asked for is the topic in the file at the path, under the program's folder, and the file holds it.
        static void AssertHelpShown(string topic, params string[] path)
        {
            // The path is rebuilt with forward slashes, and doubled separators are collapsed, so
            // that it compares equal to the Path.Combine result on this platform.
            string file = Path.GetFullPath(helpShown.Last()[0].Replace('\\', '/').Replace("//", "/"));
            Assert.Equal(Path.Combine(new[] { Path.GetDirectoryName(Application.ExecutablePath) }.Concat(path).ToArray()), file);
            Assert.Equal(topic, helpShown.Last()[1]);
            // The help file is read as ASCII bytes, and the topic must appear in it after a slash.
            Assert.Contains("/" + topic, Encoding.ASCII.GetString(File.ReadAllBytes(file)));
        }

        [Fact]
        public void HelpIsAskedOfTheParentUpToTheRoot()
        {
            // The patch is global to the process and is never removed. Every later ShowHelp call
            // in the run is recorded too.
            new Harmony("tests.help").Patch(typeof(Help).GetMethod("ShowHelp", new[] { typeof(Control), typeof(string), typeof(HelpNavigator), typeof(object) }),
                new HarmonyMethod(typeof(SettingsTests).GetMethod("ShowHelp", BindingFlags.NonPublic | BindingFlags.Static)));
            fMain main = Start();
            TreeNode iris = AddPanel(main, "IRIS");
            // The panel's second child is asked for help. The file shown is the panel's own, so
            // the request climbed to the parent.
            Assert.Empty(Menu(iris.Nodes[1], new[] { "Help" }));
            AssertHelpShown("iris.html", "configuration", "IRIS", "help", "help.chm");
            Call(main, "bHelp_Click", null, EventArgs.Empty);
            AssertHelpShown("main.html", "help", "help.chm");
            // The tree's root has no help of its own, and the program says so.
            Assert.Equal(new[] { "There is no help for this element." }, Menu(Tree(main).Nodes[0], new[] { "Help" }));
            Close(main, DialogResult.No);
        }
    }
}
