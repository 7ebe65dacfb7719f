/*
 * Edits a number shown as two up-down boxes joined by a "." label, each with its own range from
 * MIN1/MAX1 and MIN2/MAX2. Only the first box feeds GetValue, SetValue, GetText and the masked
 * results, as an integer packed into Size bytes. VALUE1 supplies the default bytes.
 * CreateInterface must follow InitFromXml so the boxes take the XML bounds.
 */
using System;
using System.Text;
using System.Xml;
using System.Windows.Forms;

namespace RallaTro.Desktop.classes
{
    public class TTDecimalProperty : TTProperty
    {
        private int _min1; //minimum
        private int _max1; //maksimum
        private int _min2;
        private int _max2;
        private bool _readonly; //readonly-samo je citanje dozvoljeno
        private int _value1; //uneta vrednost
        private int _value2;
        private NumericUpDown _element1; //element
        private NumericUpDown _element2;
        private Label _pointLabel;
        private Panel _panel;
        /*
         * Inicijalizuje podatke
         */
        public TTDecimalProperty()
        {
            // Bounds used when the XML omits them.
            _min1 = 0;
            _max1 = int.MaxValue;
            _min2 = 0;
            _max2 = int.MaxValue;
        }

        /*
         * Overrajduje funkciju iz TTProperty
         * Inicijalizije podatke iz Xml-a
         */
        public override void InitFromXml(XmlNode doc)
        {
            base.InitFromXml(doc);
            if (doc.Attributes["READONLY"] != null)
                _readonly = doc.Attributes["READONLY"].Value == "1";
            else
                _readonly = false;
            // int.Parse throws on a non-numeric attribute. MIN is read before VALUE, so a missing
            // VALUE falls back to the XML minimum.
            if (doc.Attributes["MIN1"] != null)
                _min1 = int.Parse(doc.Attributes["MIN1"].Value);
            if (doc.Attributes["MAX1"] != null)
                _max1 = int.Parse(doc.Attributes["MAX1"].Value);
            if (doc.Attributes["VALUE1"] != null)
                _value1 = int.Parse(doc.Attributes["VALUE1"].Value);
            else
                _value1 = _min1;
            if (doc.Attributes["MIN2"] != null)
                _min2 = int.Parse(doc.Attributes["MIN2"].Value);
            if (doc.Attributes["MAX2"] != null)
                _max2 = int.Parse(doc.Attributes["MAX2"].Value);
            if (doc.Attributes["VALUE2"] != null)
                _value2 = int.Parse(doc.Attributes["VALUE2"].Value);
            else
                _value2 = _min2;
        }

        /*
         * Overrajduje funkciju iz TTProperty
         */
        public override void CreateInterface(TableLayoutPanel Container)
        {
            base.CreateInterface(Container);
            _element1 = new NumericUpDown();
            _element1.Maximum = _max1;
            _element1.Minimum = _min1;
            _element1.Enabled = !_readonly;
            // The handler is attached after the range is set, so any clamping of Value during
            // setup raises no Changed.
            _element1.ValueChanged += new EventHandler(_element_ValueChanged);

            _pointLabel = new Label();
            _pointLabel.Text = ".";
            _pointLabel.AutoSize = true;

            _panel = new Panel();
            _panel.Dock = DockStyle.Fill;

            _element2 = new NumericUpDown();
            _element2.Maximum = _max2;
            _element2.Minimum = _min2;
            _element2.Enabled = !_readonly;
            _element2.ValueChanged += new EventHandler(_element_ValueChanged);
 
            NotChanged();

            // The panel goes into column 1 of the container's last row.
            Container.Controls.Add(_panel, 1, Container.RowCount - 1);

            _panel.Dock = DockStyle.Fill;
            _panel.Controls.Add(_element1);
            _element1.Left = 0;
            _panel.Controls.Add(_pointLabel);
            // Children are laid out left to right with 5-pixel gaps: the label starts 5 pixels
            // past the first box's right edge, and the second box starts 5 pixels past the
            // label's.
            _pointLabel.Left = _element1.Left + _element1.Width + 5;
            _panel.Controls.Add(_element2);
            _element2.Left = _pointLabel.Left + _pointLabel.Width + 5;


        }
        private void _element_ValueChanged(object sender, EventArgs e)
        {
            Changed();
        }

        /*
         * Overrajduje funkciju iz TTProperty
         * Vraca value
         */
        public override byte[] GetValue()
        {
            // BitConverter gives the int's four bytes in machine order (low byte first on
            // little-endian hardware), and the first Size of them are kept. For example, 300 with
            // Size 2 gives {0x2C, 0x01}. Size must be at most 4.
            byte[] temp = BitConverter.GetBytes(Convert.ToInt32(_element1.Value));
            byte[] data = new byte[Size];
            for (int y = 0; y < Size; y++)
                data[y] = temp[y];
            return data;
        }
        public override int GetAndResult()
        {
            int i = Convert.ToInt32(_element1.Value);
            // An And of -1 keeps every bit.
            return i & And;
        }
        public override void SetAndResult(int value)
        {
            // NumericUpDown rejects values outside Minimum..Maximum, so the masked value must lie
            // in the box's range.
            value &= And;
            _element1.Value = value;
            NotChanged();
        }
        /*
         * Overrajduje funkciju iz TTProperty
         * Postavlja value na unet tekst
         */
        public override void SetValue(byte[] value)
        {
            int num = 0;
            // Size 1 reads an unsigned byte; any other Size reads the first two bytes as a signed
            // 16-bit value, e.g. {0xFF, 0xFF} gives -1.
            if (Size == 1)
                num = value[0];
            else
                num = BitConverter.ToInt16(value, 0);
            // Out-of-range data is replaced by the minimum rather than rejected.
            if (num < _min1 || num > _max1)
                _element1.Value = _min1;
            else
                _element1.Value = num;
            NotChanged();
        }
        /*
         * Overrajduje funkciju iz TTProperty
         * Vraca value prikazano u element
         */
        public override string GetText()
        {
            return _element1.Value.ToString();
        }
        /*
         * Overrajduje funkciju iz TTProperty
         * Vraca defaultnu vrednost
         */
        public override byte[] GetDefaultValue()
        {
            // Same packing as GetValue, applied to the XML VALUE1.
            byte[] temp = BitConverter.GetBytes(_value1);
            byte[] data = new byte[Size];
            for (int y = 0; y < Size; y++)
                data[y] = temp[y];
            return data;
        }
    }
}
