using System.IO;
using System.Xml;
using System.Windows.Forms;

namespace RallaTro.Desktop.classes
{
    /// <summary>
    /// Interface texts of the selected language, read from translation\InterfaceTexts.xml:
    /// TEXT elements with an ID and one attribute per language short name.
    /// </summary>
    static class Translations
    {
        static XmlDocument texts;

        public static string Translate(string key)
        {
            if (texts == null)
            {
                texts = new XmlDocument();
                texts.Load(Path.GetDirectoryName(Application.ExecutablePath) + @"\translation\InterfaceTexts.xml");
            }
            XmlNode text = texts.LastChild.SelectSingleNode("TEXT[@ID='" + key + "']");
            XmlAttribute value = text == null ? null : text.Attributes[TTLanguages.Languages[TTLanguages.SelectedIndex].ShortName];
            // A key without a text in this language is shown as it is.
            if (value == null || value.Value == "") return key;
            return value.Value;
        }
    }
}
