/*
 * Loads the interface languages from translation\languages.xml beside the executable, tracks the
 * selected one, stores its short name under HKCU\Software\PROSTE and maps file names to
 * language-specific variants. The static constructor runs once, before TTLanguages is first used.
 * LoadFromRegistry selects the saved language through SetSelectedLanguage, and LangFile then uses
 * that selection.
 */
using System.IO;
using System.Xml;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.XPath;

using Microsoft.Win32;
namespace RallaTro.Desktop.classes
{
    class TTLanguageInfo
    {
        public string ShortName;
        public string LongName;        
        public Image Icon;
        public bool Default;

        public TTLanguageInfo(XmlNode node)
        {
            //строим объект на основе xml- фрагмента из файла languages.xml
            ShortName = node.Attributes["SHORTNAME"].Value;
            LongName = node.Attributes["LONGNAME"].Value;
            // Icons are looked up in images\languages beside the executable, using the ICON
            // attribute as the file name.
            string iconFileName = Path.GetDirectoryName(Application.ExecutablePath) + @"\images\languages\" + node.Attributes["ICON"].Value;
            // Read through File, so that the path's backslashes also resolve under Mono.
            Icon = new Bitmap(new MemoryStream(File.ReadAllBytes(iconFileName)));
            // A missing DEFAULT attribute, or any value other than "1", means false.
            Default = (node.Attributes["DEFAULT"] != null && node.Attributes["DEFAULT"].Value == "1");
        }
    }

    class TTLanguages
    {
        static public List<TTLanguageInfo> Languages;
        static public int SelectedIndex;

        static TTLanguages() //конструктор
        {
            SelectedIndex = 0;
            Languages = new List<TTLanguageInfo>();
            //заполняем данные о языках на основе файла languages.xml
            XmlDocument doc = new XmlDocument();
            doc.Load(Path.GetDirectoryName(Application.ExecutablePath) + @"\translation\languages.xml");

            foreach (XmlNode node in doc.SelectNodes("LANGUAGES/LANGUAGE"))
            {
                TTLanguageInfo info = new TTLanguageInfo(node);
                // Languages.Count before Add is the index this entry will get. If several entries
                // are DEFAULT the last one wins; if none is, the index stays 0.
                if (info.Default) SelectedIndex = Languages.Count;
                Languages.Add(info);
            }                
        }

        static public void SaveToRegistry() //сохранение данных о выбранном языке в реестр
        {
            try
            {
                // CreateSubKey opens the key or creates it, and any registry error is swallowed,
                // so a failed save is silent.
                using (RegistryKey software = Registry.CurrentUser.CreateSubKey("Software"))
                using (RegistryKey keyTortabex = software.CreateSubKey("PROSTE"))
                    keyTortabex.SetValue("Language", Languages[SelectedIndex].ShortName);
            }
            catch { }
        }

        static public void SetSelectedLanguage(string shortName)
        {
            //установка текущего языка по его короткому имени
            for (int i = 0; i < Languages.Count; i++)
                if (Languages[i].ShortName == shortName)
                {
                    // An unknown short name leaves the selection unchanged and saves nothing.
                    SelectedIndex = i;
                    SaveToRegistry();
                    return;
                }
        }

        static public bool LoadFromRegistry()
        {
            //загружаем данные о выбранном языке из регистра
            try
            {
                string shortName;
                using (RegistryKey software = Registry.CurrentUser.CreateSubKey("Software"))
                using (RegistryKey keyTortabex = software.CreateSubKey("PROSTE"))
                    shortName = keyTortabex.GetValue("Language").ToString();
                SetSelectedLanguage(shortName);
            }
            catch {return false;}            
            // This is still true when the stored name matched no language.
            return true;
        }

        static public string LangFile(string fileName)
        {
            // Метод для получения имени файла с учетом текущей  языковой конфигурации
            string lang = Languages[SelectedIndex].ShortName;
            string sExt = Path.GetExtension(fileName);
            // Example with lang "en": "help.chm" becomes "help." here, "help" after the next line,
            // then "help_en.chm".
            string sFile = Path.ChangeExtension(fileName, "");
            sFile = sFile.Substring(0, sFile.Length - 1);
            sFile = sFile + "_" + lang + sExt;
            // A relative name is checked against the current directory; if there is no translated
            // file, the original name is returned.
            if (File.Exists(sFile)) return sFile; else return fileName;
        }
    }
}
