/*
 * Edits an integer property as Size NumericUpDown boxes laid side by side in the container's last
 * row, bounded by MIN and MAX from XML. Each box maps to one byte. User edits call Changed, while
 * loading through SetValue calls NotChanged. CreateInterface must run before GetValue or SetValue,
 * since both read _element.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using System.Globalization;

namespace RallaTro.Desktop.classes
{
    public class TTIntListProperty : TTProperty
    {
        private NumericUpDown[] _element;
        private Panel _panel;
        private int _min;
        private int _max;


        public TTIntListProperty()
        {

        }

        public override void InitFromXml(XmlNode Node)
        {
            base.InitFromXml(Node);

            _min = 0;
            _max = int.MaxValue;
            if (Node.Attributes["MIN"] != null) _min = int.Parse(Node.Attributes["MIN"].Value);
            // MAX is parsed with NumberStyles.None, so a sign or surrounding whitespace throws
            // here, unlike MIN.
            if (Node.Attributes["MAX"] != null) _max = int.Parse(Node.Attributes["MAX"].Value, NumberStyles.None);
        }

        public override void CreateInterface(TableLayoutPanel Container)
        {
            base.CreateInterface(Container);

            _panel = new Panel();
            // The panel goes in column 1 of the container's last row.
            Container.Controls.Add(_panel, 1, Container.RowCount - 1);
            _panel.Dock = DockStyle.Fill;

            _element = new NumericUpDown[Size];

            for (int i = 0; i < Size; i++)
            {
                _element[i] = new NumericUpDown();
                _element[i].Minimum = (decimal)_min;
                _element[i].Maximum = (decimal)_max;
                _element[i].ValueChanged += new EventHandler(TTIntListProperty_TextChanged);

                // Each box starts at the right edge of the previous one, so boxes 120 wide get
                // Left values of 0, 120 and 240.
                if (i == 0)
                    _element[i].Left = 0;
                else
                    _element[i].Left = _element[i - 1].Left + _element[i - 1].Width;

                _panel.Controls.Add(_element[i]);
            }

            NotChanged();
        }

        void TTIntListProperty_TextChanged(object sender, EventArgs e)
        {
            Changed();
        }

        public override byte[] GetValue()
        {
            byte[] Result = new byte[Size];

            for (int i = 0; i < _element.Length; i++)
            {
                try
                {
                    // An empty box makes int.Parse throw, and a number outside 0–255 makes
                    // Convert.ToByte throw. In both cases the catch stores 0.
                    Result[i] = Convert.ToByte(int.Parse(_element[i].Text));
                }
                catch
                {
                    Result[i] = 0;
                }
            }

            return Result;
        }

        public override void SetValue(byte[] value)
        {
            // The array must have no more bytes than there are boxes, because each byte indexes
            // _element.
            for (int i = 0; i < value.Length; i++)
            {
                // A byte of 255 is shown as an empty box, and GetValue later reads that box back
                // as 0.
                if (value[i] == 255)
                    _element[i].Text = "";
                else
                    _element[i].Text = value[i].ToString();
            }

            NotChanged();
        }

        public override bool Validate()
        {
            return true;
        }
    }
}
