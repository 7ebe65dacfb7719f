/*
 * Edits a time of day as HH:MM in a masked text box and maps it to two bytes, hours then minutes.
 * GetValue does no range checks; Validate enforces 0 to 23 and 0 to 59.
 */
using System;
using System.Xml;
using System.Windows.Forms;

namespace RallaTro.Desktop.classes
{
    public class TTTimeProperty:TTProperty
    {
        private MaskedTextBox _element;
        public TTTimeProperty()
        {
        }
        public override void InitFromXml(XmlNode Node)
        {
            base.InitFromXml(Node);
        }

        public override void CreateInterface(TableLayoutPanel Container)
        {
            base.CreateInterface(Container);
            _element = new MaskedTextBox();
            // The invariant culture keeps the mask's separator a colon, which GetValue splits on.
            _element.Culture = System.Globalization.CultureInfo.InvariantCulture;
            // Mask and text are set before the handler is attached, so setup raises no Changed.
            _element.Mask = "00:00";
            _element.Text = "00:00";
            // Unfilled positions show as spaces instead of the default prompt.
            _element.PromptChar = ' ';
            _element.TextChanged += new EventHandler(_element_TextChanged);
            NotChanged();

            Container.Controls.Add(_element, 1, Container.RowCount - 1);
        }
        private void _element_TextChanged(object sender, EventArgs e)
        {
            Changed();
        }
        public override byte[] GetValue()
        {
            string _hours;
            string _minutes;
            byte[] data;
            _hours = _element.Text.Split(':')[0];
            _minutes = _element.Text.Split(':')[1];
            data = new byte[2];
            // A part that does not convert leaves its byte 0. No range is checked here, so "25:99"
            // gives {25, 99}.
            try
            {
                data[0] = Convert.ToByte(_hours);
            }
            catch
            {
            }
            try
            {
                data[1] = Convert.ToByte(_minutes);
            }
            catch
            {
            }

            return data;
        }

        public override void SetValue(byte[] value)
        {
            string _hours = Convert.ToString(value[0]);
            // Each part is padded to two digits: {7, 5} shows "07:05".
            if (_hours.Length == 1)
                _hours = "0" + _hours;
            string _minutes = Convert.ToString(value[1]);
            if (_minutes.Length == 1)
                _minutes = "0" + _minutes;
            _element.Text = _hours + ":" + _minutes;
            // Clears the flag raised by the text change above.
            NotChanged();
        }

        public override bool Validate()
        {
            string[] parts = (_element.Text).Split(':');
            int h, m;
            try
            {
                // Unparsable parts and values outside 0-23 or 0-59 both show the same message and
                // move focus back to the box.
                h = Convert.ToInt32(parts[0]);
                m = Convert.ToInt32(parts[1]);
            }
            catch
            {
                MessageBox.Show(string.Format(Translations.Translate("INVALIDTIME"), ID));
                _element.Focus();
                return false;
            }
            if (h < 0 || h > 23 ||  m < 0 || m > 59)
            {
                MessageBox.Show(string.Format(Translations.Translate("INVALIDTIME"), ID));
                _element.Focus();
                return false;
            }
            return true;
        }
    }
}
