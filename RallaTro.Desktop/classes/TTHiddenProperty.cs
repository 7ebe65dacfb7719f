/*
 * Holds an integer property that is read from XML and has no on-screen editor. Its value is
 * returned as a byte array sized to the property, and external sets pass through an optional
 * bitmask.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.ComponentModel;
using System.Drawing;

namespace RallaTro.Desktop.classes
{
    public class TTHiddenProperty : TTProperty
    {
        private int _value;

        public TTHiddenProperty()
        {

        }

        public override void InitFromXml(XmlNode Node)
        {
            base.InitFromXml(Node);

            // A missing VALUE attribute yields 0, while text that int.Parse cannot read throws.
            if (Node.Attributes["VALUE"] != null)
                _value = int.Parse(Node.Attributes["VALUE"].Value);
            else
                _value = 0;
        }

        public override void CreateInterface(TableLayoutPanel Container)
        {

        }

        public override byte[] GetValue()
        {
            // BitConverter uses the machine's byte order. On a little-endian machine with Size 2,
            // a value of 258 gives {2, 1}, and any Size above 4 is padded with zeros.
            byte[] data = BitConverter.GetBytes(_value);
            byte[] results = new byte[Size];
            for (int i = 0; i < Size; i++)
            {
                if (data.Length <= i)
                    results[i] = 0;
                else
                    results[i] = data[i];
            }
            return results;
        }

        public override byte[] GetDefaultValue()
        {
            return GetValue();
        }

        public override int GetAndResult()
        {
            return _value & And;
        }

        public override void SetAndResult(int value)
        {
            // An And of -1 keeps every bit, so the mask is skipped.
            if (And != -1)
                value &= And;

            _value = value;
            NotChanged();
        }   
    }
}
