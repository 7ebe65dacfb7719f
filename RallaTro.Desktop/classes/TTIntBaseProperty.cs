/*
 * Edits an integer typed as text in the radix given by INTBASE (16 by default) and packs it into
 * 1, 2 or 4 bytes. XML supplies the range, read-only flag, default and radix. GetValue and
 * GetAndResult parse without catching, so text that Validate would reject makes them throw.
 * SetValue shows the minimum when incoming data lies outside MIN..MAX.
 */
using System;
using System.Text;
using System.Xml;
using System.Windows.Forms;

namespace RallaTro.Desktop.classes
{
    public class TTIntBaseProperty : TTProperty
    {
        private int _min; //minimum
        private int _max; //maksimum
        private bool _readonly; //readonly-samo je citanje dozvoljeno
        private int _value; //value
        private TextBox _element; //mesto za unos teksta
        private int _intBase;
        /*
        * Inicijalizuje podatke
        */
        public TTIntBaseProperty()
        {
            _min = 0;
            _max = int.MaxValue;
        }
        /*
        * Overrajduje funkciju iz TTProperty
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
            if (doc.Attributes["VALUE"] != null)
                _value = int.Parse(doc.Attributes["VALUE"].Value);
            else
                _value = _min;
            // Convert accepts only bases 2, 8, 10 and 16; any other INTBASE makes every conversion
            // throw.
            if (doc.Attributes["INTBASE"] != null)
                _intBase = int.Parse(doc.Attributes["INTBASE"].Value);
            else
                _intBase = 16;
        }
        /*
        * Overrajduje funkciju iz TTProperty
        */
        public override void CreateInterface(TableLayoutPanel Container)
        {
            base.CreateInterface(Container);
            _element = new TextBox();
            _element.Enabled = !_readonly;
            // The box starts at "0" rather than the XML VALUE. The text is set before the handler
            // is attached, so it raises no Changed.
            _element.Text = "0";
            _element.TextChanged += new EventHandler(_element_ValueChanged);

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
            byte[] data = null;
            switch (Size)
            {
                // For Size 1 the parsed byte is widened to a short, so the result holds two bytes,
                // the second zero. Sizes other than 1, 2 or 4 return null.
                case 1:
                    byte num1 = Convert.ToByte(_element.Text, _intBase);
                    data = BitConverter.GetBytes(Convert.ToInt16(num1));
                    break;
                case 2:
                    // In base 16, Convert reads the text as two's complement, so "ffff" gives -1
                    // and the bytes {0xFF, 0xFF}.
                    short num2 = Convert.ToInt16(_element.Text, _intBase);
                    data = BitConverter.GetBytes(num2);
                    break;
                case 4:
                    int num4 = Convert.ToInt32(_element.Text, _intBase);
                    data = BitConverter.GetBytes(num4);
                    break;
            }
            return data;
        }
        public override int GetAndResult()
        {
            // An And of -1 keeps every bit.
            return Convert.ToInt32(_element.Text, _intBase) & And;
        }
        public override void SetAndResult(int value)
        {
            value &= And;
            // The text is written without the MIN/MAX check that SetValue applies; Validate
            // reports an out-of-range result later.
            _element.Text = Convert.ToString(value, _intBase);
            NotChanged();
        }
       /*
       * Overrajduje funkciju iz TTProperty
       * Postavlja value na unet tekst
       */
        public override void SetValue(byte[] value)
        {
            string num = "0";
            int num2 = 0;
            switch (Size)
            {
                // Size 1 treats the byte as unsigned; sizes 2 and 4 read signed values in machine
                // byte order. For example, {0x34, 0x12} with Size 2 is 0x1234 and shows "1234" in
                // base 16.
                case 1:
                    num = Convert.ToString(value[0], _intBase);
                    num2 = value[0];
                    break;
                case 2:
                    num = Convert.ToString(BitConverter.ToInt16(value,0),_intBase);
                    num2 = BitConverter.ToInt16(value, 0);
                    break;
                case 4:
                    num = Convert.ToString(BitConverter.ToInt32(value,0),_intBase);
                    num2 = BitConverter.ToInt32(value, 0);
                    break;
            }
            // Out-of-range data shows the minimum instead.
            if (num2 < _min || num2 > _max)
                _element.Text = Convert.ToString(_min,_intBase);
            else
                _element.Text = Convert.ToString(num2,_intBase);
            NotChanged();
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
            // Default bytes come from the XML VALUE, truncated to the first Size bytes.
            byte[] temp = BitConverter.GetBytes(_value);
            byte[] data = new byte[Size];
            for (int y = 0; y < Size; y++)
                data[y] = temp[y];
            return data;
        }
        /*
         * Overrajduje funkciju iz TTProperty
         * Proverava da li su svi podatci korektni possle klika na dugme Commit
         */
        public override bool Validate()
        {
            int _check = 0;
            try
            {
                // Parsing runs first, so a bad digit, such as "1G" in base 16, reports the radix
                // before the range check runs.
                _check = Convert.ToInt32(_element.Text, _intBase);
            }
            catch
            {
                MessageBox.Show(string.Format(Translations.Translate("INVALIDINTEGERBASE"), _intBase));
                return false;
            }
            if (_check < _min || _check > _max)
            {
                // Text is the first format argument, followed by the two bounds.
                MessageBox.Show(string.Format(Translations.Translate("NOTINMINMAX"), Text, _min, _max));
                return false;
            }
            return true;
        }
    }
}
