/*
 * Edits an integer in an up-down box whose range, read-only flag and default come from XML, and
 * converts it to and from 1, 2 or 4 bytes. SetValue falls back to the minimum for incoming data
 * outside the range, and SetAndResult clamps it. Every setter ends by clearing the changed flag.
 */
using System;
using System.Text;
using System.Xml;
using System.Windows.Forms;

namespace RallaTro.Desktop.classes
{
    public class TTIntProperty : TTProperty
    {
        private int _min;
        private int _max;
        private bool _readonly;
        private int _value;
        private  NumericUpDown _element;
        /*
        * Inicijalizuje podatke
        */
        public TTIntProperty()
        {
            // Defaults used when MIN or MAX is absent.
            _min = 0;
            _max = int.MaxValue;
        }
        /*
         * Overrajduje funkciju
         * Inicijalizije podatke iz Xml-a
         */
        public override void InitFromXml(XmlNode doc)
        {
            base.InitFromXml(doc);
            if (doc.Attributes["MIN"] != null)
                _min = int.Parse(doc.Attributes["MIN"].Value);
            if (doc.Attributes["MAX"] != null)
                _max = int.Parse(doc.Attributes["MAX"].Value);
            if (doc.Attributes["READONLY"] != null)
                _readonly = doc.Attributes["READONLY"].Value == "1";
            else
                _readonly = false;
            // MIN is parsed first, so a missing VALUE falls back to the XML minimum.
            if (doc.Attributes["VALUE"] != null)
                _value = int.Parse(doc.Attributes["VALUE"].Value);
            else
                _value = _min;
        }
        /*
         * Overrajduje funkciju iz TTProperty
         */
        public override void CreateInterface(TableLayoutPanel Container)
        {
            base.CreateInterface(Container);
            _element = new NumericUpDown();
            _element.Maximum = _max;
            _element.Minimum = _min;
            _element.Enabled = !_readonly;
            // The handler is attached after the range is set, so clamping during setup raises no
            // Changed.
            _element.ValueChanged += new EventHandler(_element_ValueChanged);
     
            NotChanged();
            Container.Controls.Add(_element, 1, Container.RowCount - 1);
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
            // Keeps the first Size of the int's four bytes, e.g. 1000 with Size 2 gives {0xE8,
            // 0x03}.
            byte[] temp = BitConverter.GetBytes(Convert.ToInt32(_element.Value));
            byte[] data = new byte[Size];
            for (int y = 0; y < Size; y++)
                data[y] = temp[y];
            return data;
        }
        public override int GetAndResult()
        {
            int i = Convert.ToInt32(_element.Value);
            // An And of -1 keeps every bit.
            return i & And;
        }
        public override void SetAndResult(int value)
        {
            value &= And;
            // The value is clamped because NumericUpDown rejects values outside its range. For
            // example, And 0xFF on 0x1234 gives 52, which shows as 40 if the maximum is 40.
            if (value < _element.Minimum)
                value = Convert.ToInt32(_element.Minimum);
            if (value > _element.Maximum)
                value = Convert.ToInt32(_element.Maximum);  
            _element.Value = value;
            NotChanged();
        }
        public override void SetValue(byte[] value)
        {
            int num = 0;
            switch (Size)
            {
                // Size 1 is unsigned and sizes 2 and 4 are signed; any other Size leaves num at 0.
                case 1:
                    num = value[0];
                    break;
                case 2:
                    num = BitConverter.ToInt16(value,0);
                    break;
                case 4:
                    num = BitConverter.ToInt32(value, 0);
                    break;
            }

            // Data outside MIN..MAX shows the minimum instead.
            if (num < _min || num > _max)
                _element.Value = _min;
            else
                _element.Value = Convert.ToDecimal(num);
            NotChanged();
        }
        /*
         * Overrajduje funkciju iz TTProperty
         * Vraca value prikazano u element
         */
        public override string GetText()
        {
            return _element.Value.ToString();
        }
        /*
         * Overrajduje funkciju iz TTProperty
         * Vraca defaultnu vrednost
         */
        public override byte[] GetDefaultValue()
        {
            // Default bytes come from the XML VALUE, packed as in GetValue.
            byte[] temp = BitConverter.GetBytes(_value);
            byte[] data = new byte[Size];
            for (int y = 0; y < Size; y++)
                data[y] = temp[y];
            return data;
        }
    }
}
