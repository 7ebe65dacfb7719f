/*
 * Edits a password in two masked text boxes, an entry and a confirmation, and stores it as UTF-16
 * bytes. XML sets the maximum and minimum length, the read-only and digits-only flags, an optional
 * regular expression and a default. Validate runs its checks in a fixed order and stops at the
 * first failure with a message. The last check requires both boxes to match.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Windows.Forms;
using System.Text.RegularExpressions;

namespace RallaTro.Desktop.classes
{
    public class TTPasswordProperty : TTProperty
    {
        private int _length; //duzina 
        private int _minlength; //minimalna duzina
        private bool _readonly; //readonly 
        private bool _numericonly; //samo cifre
        private string _regex; //validacija korisnickog unosa pomocu regularnih izraza
        private TableLayoutPanel _panel;
        private TextBox _element; //ovde se unosi sifra
        private TextBox _element2; //ovde se ponovo unosi sifra
        private string value;
        /*
         * Inicijalizuje podatke
         */
        public TTPasswordProperty()
        {
            _length = 0;
            Size = 0;
        }
        /*
         * Overrajduje Funkciju iz TTProperty
         * Inicijalizuje podatke iz Xml-a
         */
        public override void InitFromXml(XmlNode doc)
        {
            base.InitFromXml(doc);

            // Without LENGTH the limit falls back to Size. A limit of 0 means TextBox.MaxLength
            // puts no practical cap on input.
            XmlAttribute xa = doc.Attributes["LENGTH"];
            if (xa != null)
                _length = int.Parse(xa.Value);
            else
                _length = Size;

            // -1 disables the minimum-length check, since no text is shorter than that.
            XmlAttribute xaML = doc.Attributes["MINLENGTH"];
            if (xaML != null)
                _minlength = int.Parse(xaML.Value);
            else
                _minlength = -1;

            if (doc.Attributes["READONLY"] != null)
                _readonly = doc.Attributes["READONLY"].Value == "1";
            else
                _readonly = false;

            if (doc.Attributes["NUMERICONLY"] != null)
                _numericonly = doc.Attributes["NUMERICONLY"].Value == "1";
            else
                _numericonly = false;

            if (doc.Attributes["REGEX"] != null)
                _regex = doc.Attributes["REGEX"].Value;
            else
                _regex = "";

            // This default text fills both boxes in CreateInterface.
            if (doc.Attributes["VALUE"] != null)
                value = doc.Attributes["VALUE"].Value;
            else
                value = "";
        }

        /*
         * Overrajduje funkciju iz TTProperty
         */
        public override void CreateInterface(TableLayoutPanel Container)
        {
            base.CreateInterface(Container);

            _panel = new TableLayoutPanel();
            _panel.RowCount = 1;
            _panel.ColumnCount = 2;
            _panel.AutoSize= true;
            _panel.Dock = DockStyle.Fill;

            // The inner panel goes into column 1 of the container's last row, and each box is
            // docked left in its own column.
            Container.Controls.Add(_panel, 1, Container.RowCount - 1);

            _element = new TextBox();
            _element.MaxLength = _length;
            _element.Enabled = !_readonly;
            _element.TextChanged += new EventHandler(_element_TextChanged);
            _element.Dock = DockStyle.Left;
            _element.PasswordChar = '*';
            // The handler is already attached, so setting the default raises Changed; the
            // NotChanged call below clears it.
            _element.Text = value;

            _element2 = new TextBox();
            _element2.MaxLength = _length;
            _element2.Enabled = !_readonly;
            _element2.TextChanged += new EventHandler(_element_TextChanged);
            _element2.Dock = DockStyle.Left;
            _element2.PasswordChar = '*';
            _element2.Text = value;

            NotChanged();

            _panel.Controls.Add(_element, 0, 1);
            _panel.Controls.Add(_element2, 1, 1);

        }
       

        private void _element_TextChanged(object sender, EventArgs e)
        {
            Changed();
        }
        /*
         * Overrajduje funkciju iz TTProperty
         * Vraca value
         */
        public override byte[] GetValue()
        {
            char[] temp = new char[Math.Max(_length, _element.Text.Length)];
            string text = _element.Text;
            text.CopyTo(0, temp, 0, text.Length);

            // The returned bytes hold the text alone, two per character in UTF-16 little-endian
            // with no padding: "ab" gives {0x61, 0, 0x62, 0}.
            UnicodeEncoding encoder = new UnicodeEncoding();
            return encoder.GetBytes(text);
        }
        /*
         * Overrajduje funkciju iz TTProperty
         * Postavlja value na parametar funkcije
         */
        public override void SetValue(byte[] value)
        {
            // Both boxes get the decoded text, so the match check passes on unedited data.
            _element.Text = Encoding.Unicode.GetString(value);
            _element2.Text = Encoding.Unicode.GetString(value);
            NotChanged();
        }

        /*
         * Overrajduje funkciju iz TTProperty
         * Proverava da li su svi podatci korektni possle klika na dugme Commit
         */
        public override bool Validate()
        {
            // An empty box fails only when the field is required and editable, so a read-only
            // password may stay empty.
            if (_element.Text == "" && _element.Enabled && Required)
            {
                MessageBox.Show(string.Format(Translations.Translate("ENTERTEXT"), ID));
                _element.Focus();
                return false;
            }
               
            // Digits only, of any count: no sign, no spaces.
            if (_numericonly && _element.Text != "" && Regex.Match(_element.Text, @"[\d]{1,}").Value != _element.Text)
            {
                MessageBox.Show(string.Format(Translations.Translate("ENTERDIGITS"), ID));
                return false;
            }
            // Empty text skips the length check; with MINLENGTH 4, "abc" fails.
            if (_minlength > _element.Text.Length && _element.Text !="")
            {
                MessageBox.Show(string.Format(Translations.Translate("MINLENGTH"), _minlength, ID));
                return false;
            }
            // Regex.Match succeeds on a match anywhere in the text unless the pattern is anchored
            // with ^ and $, so "[0-9]" accepts "a1b".
            if (_regex != "" && !Regex.Match(_element.Text, _regex).Success)
            {
                MessageBox.Show(string.Format(Translations.Translate("INVALIDVALUE"), ID));
                return false;
            }
            // The confirmation is compared last, after the checks on the first box.
            if (_element.Text != _element2.Text)
            {
                MessageBox.Show(string.Format(Translations.Translate("PASSWORDDOESNOTMATCH"), Text));
                return false;
            }
            
            return true;
        }
        /*
         * Overrajduje funkciju iz TTProperty
         * Vraca tekst prikazan u textboxu
         */
        public override string GetText()
        {
            return _element.Text;
        }  
       /*
        * Overrajduje funkciju iz TTProperty
        * Vraca defaultnu vrednost
        */
        public override byte[] GetDefaultValue()
        {
            // Encodes the XML default the same way as GetValue.
            char[] temp = new char[Math.Max(_length, value.Length)];
            string text = value;
            text.CopyTo(0, temp, 0, text.Length);

            UnicodeEncoding encoder = new UnicodeEncoding();
            return encoder.GetBytes(text);
        }  
    }
}
