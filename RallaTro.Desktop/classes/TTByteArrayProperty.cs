using System;
using System.Xml;
using System.Windows.Forms;
using System.IO;

namespace RallaTro.Desktop.classes
{
    /// <summary>
    /// Holds the bytes of a file picked by the user. A single zero byte stands for "no data" and is
    /// shown as "---".
    /// </summary>
    public class TTByteArrayProperty:TTProperty
    {
        private byte[] value;
        private TableLayoutPanel panel;
        private Label labelSize;
        private Button buttonAdd;
        private Button buttonClear;
        private string filter;
        /*
         * Inicijalizuje podatke
         */
        public TTByteArrayProperty()
        {
            // Size limits the file length in bytes. While it stays 0, any non-empty file is
            // rejected.
            Size = 0;
            // One zero byte is the empty marker that ChangeLabel tests for.
            value = new byte[] { 0 };
            filter = "*.*";
        }
        /*
         * Overrajduje funkciju iz TTProperty
         * Inicijalizuje podatke iz Xml
         */
        public override void InitFromXml(XmlNode doc)
        {
            base.InitFromXml(doc);
            if (doc.Attributes["FILTER"] != null)
                filter = doc.Attributes["FILTER"].Value;
        }
        /*
         * Overrajduje funkciju iz TTProperty
         */
        public override void CreateInterface(TableLayoutPanel Container)
        {
            base.CreateInterface(Container);

            panel = new TableLayoutPanel();
            panel.RowCount = 1;
            panel.ColumnCount = 3;
            panel.AutoSize = true;


            labelSize = new Label();
            labelSize.Dock = DockStyle.Fill;
            labelSize.AutoSize = true;

            buttonAdd = new Button();
            buttonAdd.Text = Translations.Translate("ADD");
            buttonAdd.Dock = DockStyle.Fill;
            buttonAdd.Click+=new EventHandler(buttonAdd_Click);
            
            buttonClear = new Button();
            buttonClear.Text = Translations.Translate("CLEAR");
            buttonClear.Dock = DockStyle.Fill;
            buttonClear.Click+=new EventHandler(buttonClear_Click);

            panel.Controls.Add(labelSize, 0, 0);
            panel.Controls.Add(buttonAdd, 1, 0);
            panel.Controls.Add(buttonClear, 2, 0);
           
            NotChanged();

            Container.Controls.Add(panel, 1, Container.RowCount - 1);
        }

        /*
         * Event Button Clear
         * Postave value na 0 i osvezi labelu
         */
        private void buttonClear_Click(object sender, EventArgs e)
        {
            value = new byte[] { 0 };
            ChangeLabel();
            Changed();
        }

        /*
         * Event Button Add
         * otvara dialog za biranje fajlova
         */
        private void buttonAdd_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog ofd = new OpenFileDialog())
            {
                // The same pattern serves as both the description and the filter, e.g. "*.bin" becomes
                // "*.bin|*.bin".
                ofd.Filter = filter + "|" + filter;
                if (ofd.ShowDialog() == DialogResult.OK)
                {
                    FileInfo fi = new FileInfo(ofd.FileName);
                    // A file of exactly Size bytes is accepted. A larger one returns before Changed,
                    // so the value and the changed flag stay as they were.
                    if (fi.Length > Size)
                    {
                        MessageBox.Show(Translations.Translate("FILETOOBIG"));
                        return;
                    }
                    value = File.ReadAllBytes(ofd.FileName);
                }
                // A cancelled dialog leaves the value and the changed flag as they were.
                else return;
            }
            ChangeLabel();
            Changed(); 
        }
        /*
         * Overrajduje funkciju iz TTProperty
         * Vraca value
         */
        public override byte[] GetValue()
        {
            return value;
        }
        /*
         * Overrajduje funkciju iz TTProperty
         * Postavlja value na parametar funkcije
         */
        public override void SetValue(byte[] value)
        {
            // Keeps the caller's array itself, so later changes to that array show through
            // GetValue.
            this.value = value;
            ChangeLabel();
            NotChanged();
        }
        /*
         * Overrajduje funkciju iz TTProperty
         * Proverava da li su svi podatci korektni (u ovom slucaju da)
         */
        public override bool Validate()
        {
            return true;
        }
        /*
         * Overrajduje funkciju iz TTProperty
         * Vraca tekst prikazan u odredjenom objektu (u ovom slucaju nista)
         */
        public override string GetText()
        {
            return "";
        }
        /*
         * Overrajduje funkciju iz TTProperty
         * Vraca defaultnu value
         */
        public override byte[] GetDefaultValue()
        {
            // The default is whatever value currently holds, not a value read from the XML.
            return value;
        }
        /*
         * Osvezava labelu
         */
        private void ChangeLabel()
        {
            // A one-byte file holding 0 looks the same as a cleared value and also shows "---".
            if (value.Length == 1 && value[0] == 0)
                labelSize.Text = "---";
            else
                labelSize.Text = value.Length.ToString() + " bytes";
        }
    }
}
