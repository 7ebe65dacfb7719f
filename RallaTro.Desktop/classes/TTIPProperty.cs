/*
 * Edits an IPv4 address in an IPAddressControl and maps it to four bytes in dotted order, first
 * octet first.
 */
using System;
using System.Windows.Forms;
using IPAddressControlLib;

namespace RallaTro.Desktop.classes
{
    public class TTIPProperty:TTProperty
    {
        private IPAddressControl _element;
        /*
         * Overrajduje funkciju iz TTProperty
         */
        public override void CreateInterface(TableLayoutPanel Container)
        {
            base.CreateInterface(Container);
            _element = new IPAddressControl();
            // The text is set before the handler is attached, so the starting value raises no
            // Changed.
            _element.Text = "0.0.0.0";
            _element.TextChanged += new EventHandler(_element_TextChanged);

            NotChanged();

            Container.Controls.Add(_element, 1, Container.RowCount - 1);
        }

        private void _element_TextChanged(object sender, EventArgs e)
        {
            Changed();
        }
        /*
         * Overrajduje funkciju iz TTProperty
         */
        public override byte[] GetValue()
        {
            string ip = _element.Text;
            string[] parts = ip.Split('.');
            byte[] res = new byte[4];
            res[0] = Convert.ToByte(int.Parse(parts[0]));
            res[1] = Convert.ToByte(int.Parse(parts[1]));
            res[2] = Convert.ToByte(int.Parse(parts[2]));
            res[3] = Convert.ToByte(int.Parse(parts[3]));
            return res;
        }

        public override void SetValue(byte[] value)
        {
            // Only the first four bytes are used, so value must hold at least four.
            _element.Text = value[0] + "." + value[1] + "." + value[2] + "." + value[3];
            // Clears the flag raised by the text change above.
            NotChanged();
        }
        /*
         * Overrajduje funkciju iz TTProperty
         */
        public override string GetText()
        {
            return _element.Text;
        }
    }
}
