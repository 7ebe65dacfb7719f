/*
 * Checks how the main window starts: the stored language, the first-run language choice with
 * Cancel and with OK, translation lookup, and refusal to start when a configuration file is
 * missing or a translation file is broken. Each case sets the stored settings or the files next to
 * the executable before it builds fMain. It then reads CanStart and the messages that Answer
 * returns.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using RallaTro.Desktop;
using RallaTro.Desktop.classes;
using Xunit;

namespace Tests
{
    public class StartupTests
    {
        static string Dir { get { return Path.GetDirectoryName(Application.ExecutablePath); } }

        [Fact]
        public void StartsInTheStoredLanguageWithTheSystemTree()
        {
            // AutoUpdate is set to "0" so that no update check runs at start-up.
            Desktop.Settings().SetValue("AutoUpdate", "0");
            Desktop.Settings().SetValue("Language", "RU");
            var main = new fMain(new string[0]);
            Assert.True(main.CanStart);
            Assert.Equal("ProsTE - 1.0.0.0", main.Text);
            Assert.Equal("Новый", Desktop.Get<ToolStripButton>(main, "bNew").Text);
            main.Show();
            Application.DoEvents();
            Assert.Equal("System", Desktop.Tree(main).Nodes[0].Text);
            // The welcome form exists but is not shown.
            Assert.False(Desktop.Get<Form>(main, "welcome").Visible);
            Desktop.Close(main);
        }

        [Fact]
        public void FirstStartAsksForALanguageAndExitsWithoutOne()
        {
            Desktop.Settings().DeleteValue("Language", false);
            fMain main = null;
            // Without a stored language, the constructor asks for one. Cancel leaves the program
            // unable to start.
            Assert.StartsWith("Language\nEnglish\nРусский", Desktop.Answer(() => main = new fMain(new string[0]), DialogResult.Cancel).Single());
            Assert.False(main.CanStart);

            // OK accepts the chooser's selection, which is stored as "EN". The window is only
            // disposed, since it was never shown.
            Assert.Single(Desktop.Answer(() => main = new fMain(new string[0]), DialogResult.OK));
            Assert.True(main.CanStart);
            Assert.Equal("EN", Desktop.Settings().GetValue("Language"));
            main.Dispose();
        }

        [Fact]
        public void TranslatesIntoTheSelectedLanguageOrShowsTheKey()
        {
            // The selected language is process-wide, so the test ends on "EN".
            TTLanguages.SetSelectedLanguage("RU");
            Assert.Equal("Добавить", Translations.Translate("ADD"));
            TTLanguages.SetSelectedLanguage("EN");
            Assert.Equal("Add", Translations.Translate("ADD"));
            // An unknown key comes back unchanged instead of failing.
            Assert.Equal("NO_SUCH_KEY", Translations.Translate("NO_SUCH_KEY"));
        }

        [Fact]
        public void MissingOrCorruptFilesAreListedAndTheProgramStops()
        {
            string modem = Path.Combine(Dir, "config", "modem_config.xml");
            string broken = Path.Combine(Dir, "translation", "broken.xml");
            // The configuration file is moved aside, not deleted, and "<TEXTS>" is left unclosed.
            // Both files must be named in the first message.
            File.Move(modem, modem + ".away");
            File.WriteAllText(broken, "<TEXTS>");
            try
            {
                fMain main = null;
                var shown = Desktop.Answer(() => main = new fMain(new string[0]), DialogResult.OK);
                Assert.False(main.CanStart);
                Assert.Contains("modem_config.xml", shown[0]);
                Assert.Contains("broken.xml", shown[0]);
                main.Dispose();
            }
            finally
            {
                // Restored in finally, so a failed assertion does not leave later tests without
                // the modem configuration or with the broken translation file.
                File.Move(modem + ".away", modem);
                File.Delete(broken);
            }
        }
    }
}
