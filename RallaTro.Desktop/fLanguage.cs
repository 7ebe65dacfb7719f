using System;
using System.Drawing;
using System.Windows.Forms;
using RallaTro.Desktop.classes;

namespace RallaTro.Desktop
{
    /// <summary>
    /// Lets the user choose the interface language; OK stores the choice.
    /// </summary>
    public class fLanguage : Form
    {
        private ListView lvLanguages;
        private Button bOK;
        private Button bCancel;

        public fLanguage()
        {
            ImageList icons = new ImageList();
            lvLanguages = new ListView();
            lvLanguages.View = View.List;
            lvLanguages.MultiSelect = false;
            lvLanguages.HideSelection = false;
            lvLanguages.SmallImageList = icons;
            lvLanguages.SetBounds(10, 10, 260, 150);
            lvLanguages.DoubleClick += new EventHandler(bOK_Click);
            for (int i = 0; i < TTLanguages.Languages.Count; i++)
            {
                icons.Images.Add(TTLanguages.Languages[i].Icon);
                ListViewItem item = lvLanguages.Items.Add(TTLanguages.Languages[i].LongName, i);
                item.Tag = TTLanguages.Languages[i].ShortName;
            }
            lvLanguages.Items[TTLanguages.SelectedIndex].Selected = true;
            bOK = new Button();
            bOK.Text = Translations.Translate("OK");
            bOK.SetBounds(110, 170, 75, 25);
            bOK.Click += new EventHandler(bOK_Click);
            bCancel = new Button();
            bCancel.Text = Translations.Translate("CANCEL");
            bCancel.SetBounds(195, 170, 75, 25);
            bCancel.DialogResult = DialogResult.Cancel;
            Controls.AddRange(new Control[] { lvLanguages, bOK, bCancel });
            AcceptButton = bOK;
            CancelButton = bCancel;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(280, 205);
            Text = Translations.Translate("LANGUAGE");
        }

        private void bOK_Click(object sender, EventArgs e)
        {
            if (lvLanguages.SelectedItems.Count == 0) return;
            TTLanguages.SetSelectedLanguage((string)lvLanguages.SelectedItems[0].Tag);
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
