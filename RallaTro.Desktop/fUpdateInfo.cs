using System.Drawing;
using System.Windows.Forms;
using RallaTro.Desktop.classes;

namespace RallaTro.Desktop
{
    /// <summary>
    /// Tells that a new version is out; OK goes on to its download page.
    /// </summary>
    public class fUpdateInfo : Form
    {
        public fUpdateInfo(string newVersion, string currentVersion)
        {
            Label lInfo = new Label();
            lInfo.Text = string.Format(Translations.Translate("NEWVERSION"), newVersion, currentVersion);
            lInfo.SetBounds(10, 10, 300, 50);
            Button bOK = new Button();
            bOK.Text = Translations.Translate("OK");
            bOK.SetBounds(150, 65, 75, 25);
            bOK.DialogResult = DialogResult.OK;
            Button bCancel = new Button();
            bCancel.Text = Translations.Translate("CANCEL");
            bCancel.SetBounds(235, 65, 75, 25);
            bCancel.DialogResult = DialogResult.Cancel;
            Controls.AddRange(new Control[] { lInfo, bOK, bCancel });
            AcceptButton = bOK;
            CancelButton = bCancel;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(320, 100);
            Text = Translations.Translate("CHECKUPDATE");
        }
    }
}
