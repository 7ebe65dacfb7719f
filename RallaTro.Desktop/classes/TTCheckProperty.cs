/*
 * Shows a checkbox whose state maps to two byte patterns from XML: YESVAL when checked, NOVAL when
 * not. InitFromXml must run before CreateInterface, which seeds the box from the CHECKED flag.
 * SetValue and SetAndResult pick the state by comparing incoming data with those patterns, and
 * each ends by clearing the changed flag.
 */
using System;
using System.Xml;
using System.Windows.Forms;

namespace RallaTro.Desktop.classes
{
    public class TTCheckProperty : TTProperty
    {
        private CheckBox _element; //cekujuci check
        private byte[] _yes; // cekirano
        private byte[] _no; //necekirano
        private bool _checked;
        private bool _readOnly;
        /*
        * Inicijalizuje podatke
        */
        public TTCheckProperty()
        {

        }
        /*
        * Overrajduje funkciju iz TTProperty
        * Inicijalizije podatke iz Xml-a
        */
        public override void InitFromXml(XmlNode doc)
        {
            // The base runs first; the patterns below are built with the Size in effect after it.
            base.InitFromXml(doc);
            if (doc.Attributes["YESVAL"] != null)
                _yes = TTObjectFactory.StringToBytes(doc.Attributes["YESVAL"].Value, Size);
            else
            {
                // Without YESVAL the pattern is Size bytes with only the first set to 1, e.g. Size
                // 2 gives {1, 0}.
                _yes = new byte[Size];
                _yes[0] = 1;
            }
            if (doc.Attributes["NOVAL"] != null)
                _no = TTObjectFactory.StringToBytes(doc.Attributes["NOVAL"].Value, Size);
            else
            {
                _no = new byte[Size];
                _no[0] = 0;
            }
            // Only the exact text "1" checks the box; any other value, or no attribute, leaves it
            // unchecked.
            if (doc.Attributes["CHECKED"] != null)
                _checked = doc.Attributes["CHECKED"].Value == "1";
            else
                _checked = false;
            _readOnly = false;
            if (doc.Attributes["READONLY"] != null)
                _readOnly = doc.Attributes["READONLY"].Value == "1";
            else
                _readOnly = false;
        }
        /*
        * Overrajduje funkciju iz TTProperty
        */
        public override void CreateInterface(TableLayoutPanel Container)
        {
            base.CreateInterface(Container);
            _element = new CheckBox();
            // The state is set before the handler is attached, so it raises no Changed.
            _element.Checked = _checked;
            _element.CheckedChanged += new EventHandler(_element_CheckedChanged);
            _element.Enabled = !_readOnly;
            _element.AutoSize = false;
            _element.Width = 30;
            Container.Controls.Add(_element, 1, Container.RowCount - 1);
        }
        private void _element_CheckedChanged(object sender, EventArgs e)
        {
            Changed();
        }
        /*
        * Overrajduje funkciju iz TTProperty
        * Vraca _yes ili _no u zavisnosti od toga da li je element cekiran
        */
        public override byte[] GetValue()
        {
            if (_element.Checked)
                return _yes;
            else
                return _no;
        }
        public override void SetValue(byte[] value)
        {
            // The box is checked only if every byte of _yes matches. value must be at least as
            // long as _yes, and data matching neither pattern reads as unchecked: with _yes {1,0},
            // {1,0} checks and {2,0} unchecks.
            _element.Checked = true;
            for (int x = 0; x < _yes.Length; x++)
                if (_yes[x] != value[x])
                    _element.Checked = false;
            // Setting Checked raises Changed through the handler, so the flag is cleared
            // afterwards.
            NotChanged();
        }
        public override int GetAndResult()
        {
            // Starts from NOVAL as an integer and swaps in YESVAL when checked; reading also
            // clears the changed flag.
            int i = TTObjectFactory.BytesToInt(_no, Size);
            if (_element.Checked)
                i = TTObjectFactory.BytesToInt(_yes, Size);
            NotChanged();
            // An And of -1 means no mask.
            if (And != -1)
                return i & And;
            else
                return i;
        }

        public override void SetAndResult(int value)
        {
            if (And != -1)
                value = And & value;
            // A nonzero YESVAL checks only on an exact match; a zero YESVAL checks on any value
            // other than NOVAL. Example: And 0x04, YESVAL 4, input 0x0C masks to 4 and checks.
            if (TTObjectFactory.BytesToInt(_yes, Size) != 0)
            {
                _element.Checked = TTObjectFactory.BytesToInt(_yes, Size) == value;
            }
            else
            {
                _element.Checked = TTObjectFactory.BytesToInt(_no, Size) != value;
            }
            NotChanged();
        }
        /*
        * Overrajduje funkciju iz TTProperty
        * Vraca defaultnu vrednost
        */
        public override byte[] GetDefaultValue()
        {
            // Follows the XML CHECKED flag, not the current box.
            if (_checked)
                return _yes;
            else
                return _no;
        }
    }
}
