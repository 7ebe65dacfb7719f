using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using RallaTro.Desktop.classes;

namespace RallaTro.Desktop
{
    /// <summary>
    /// Asks for the values an element's ADDITIONALPARAMS names (PARAM ID, TEXT, VALUE) and hands
    /// them to the engine as PARAM ID/VALUE, the typed text in UTF-16 hex.
    /// </summary>
    public class fAdditionalParams : Form
    {
        private XmlDocument parameters = new XmlDocument();
        private TableLayoutPanel tlpParams;

        public fAdditionalParams()
        {
            tlpParams = new TableLayoutPanel();
            tlpParams.ColumnCount = 2;
            tlpParams.AutoSize = true;
            tlpParams.Location = new Point(10, 10);
            Button bOK = new Button();
            bOK.Text = Translations.Translate("OK");
            bOK.DialogResult = DialogResult.OK;
            Button bCancel = new Button();
            bCancel.Text = Translations.Translate("CANCEL");
            bCancel.DialogResult = DialogResult.Cancel;
            FlowLayoutPanel pButtons = new FlowLayoutPanel();
            pButtons.FlowDirection = FlowDirection.RightToLeft;
            pButtons.Dock = DockStyle.Bottom;
            pButtons.Height = 35;
            pButtons.Controls.AddRange(new Control[] { bCancel, bOK });
            Controls.Add(tlpParams);
            Controls.Add(pButtons);
            AcceptButton = bOK;
            CancelButton = bCancel;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(360, 200);
            Text = Translations.Translate("PARAMETERS");
        }

        public void DisplayParams(string xml)
        {
            parameters.LoadXml(xml);
            foreach (XmlNode param in parameters.LastChild.SelectNodes("PARAM"))
            {
                Label label = new Label();
                label.Text = param.Attributes["TEXT"] != null ? param.Attributes["TEXT"].Value : param.Attributes["ID"].Value;
                label.AutoSize = true;
                TextBox value = new TextBox();
                value.Width = 180;
                value.Text = param.Attributes["VALUE"] != null ? param.Attributes["VALUE"].Value : "";
                value.Tag = param.Attributes["ID"].Value;
                tlpParams.Controls.Add(label);
                tlpParams.Controls.Add(value);
            }
        }

        public XmlDocument GetParams()
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("ADDITIONALPARAMS");
            doc.AppendChild(root);
            foreach (Control c in tlpParams.Controls)
                if (c is TextBox)
                {
                    XmlElement param = doc.CreateElement("PARAM");
                    param.SetAttribute("ID", (string)c.Tag);
                    param.SetAttribute("VALUE", TTObjectFactory.String2Hex(c.Text));
                    root.AppendChild(param);
                }
            return doc;
        }
    }
}
