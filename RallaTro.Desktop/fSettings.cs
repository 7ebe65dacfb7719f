using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;
using RallaTro.Desktop.classes;

namespace RallaTro.Desktop
{
    /// <summary>
    /// Edits HKCU\Software\PROSTE\AutoUpdate ("1" checks for a new version at start-up).
    /// </summary>
    public class fSettings : Form
    {
        private CheckBox cbAutoUpdate;
        private Button bOK;
        private Button bCancel;

        public fSettings()
        {
            cbAutoUpdate = new CheckBox();
            cbAutoUpdate.Text = Translations.Translate("AUTOUPDATE");
            cbAutoUpdate.SetBounds(10, 10, 300, 24);
            // A missing value means on, as fMain.AutoUpdate reads it.
            object value = SettingsKey().GetValue("AutoUpdate");
            cbAutoUpdate.Checked = value == null || value.ToString() == "1";
            bOK = new Button();
            bOK.Text = Translations.Translate("OK");
            bOK.SetBounds(150, 45, 75, 25);
            bOK.Click += new EventHandler(bOK_Click);
            bCancel = new Button();
            bCancel.Text = Translations.Translate("CANCEL");
            bCancel.SetBounds(235, 45, 75, 25);
            bCancel.DialogResult = DialogResult.Cancel;
            Controls.AddRange(new Control[] { cbAutoUpdate, bOK, bCancel });
            AcceptButton = bOK;
            CancelButton = bCancel;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(320, 80);
            Text = Translations.Translate("SETTINGS");
        }

        static RegistryKey SettingsKey()
        {
            return Registry.CurrentUser.CreateSubKey("Software").CreateSubKey("PROSTE");
        }

        private void bOK_Click(object sender, EventArgs e)
        {
            SettingsKey().SetValue("AutoUpdate", cbAutoUpdate.Checked ? "1" : "0");
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
