using System;
using System.Collections.Generic;
using System.Xml;
using System.Windows.Forms;

namespace RallaTro.Desktop.classes
{
    /// <summary>
    /// One tab page per TAB node. The stored value is the one-byte Value of the selected tab. Only
    /// that tab's child properties take part in the change and validation checks.
    /// </summary>
    public class TTTabProperty : TTProperty
    {
        private List<TTTabInfo> _items; //cuva TTTabInfo koji je kasnije predstavlja panel
        private TabControl _element; // svi paneli se nalaze u ovom kontrolu
        private bool ReadOnly;
        /*
         * Inicijalizuje podatke
         */
        public TTTabProperty()
        {
            _items = new List<TTTabInfo>();
            ReadOnly = false;
        }

        /*
         * Overrajduje funkciju iz TTProperty
         * Inicijalizije podatke iz Xml-a
         */
        public override void InitFromXml(XmlNode doc)
        {
            base.InitFromXml(doc);
            if (doc.Attributes["READONLY"] != null)
            {
                ReadOnly = doc.Attributes["READONLY"].Value == "1";
            }
            TTTabInfo _tab;
            // _items is later indexed by SelectedIndex, so its order must match the order of the
            // tab pages.
            foreach(XmlNode node in doc.SelectNodes("TABS/TAB"))
            {
                _tab = new TTTabInfo(node.OuterXml);
                _items.Add(_tab);
            }
        }
        /*
         * Overrajduje funkciju iz TTProperty
         */
        public override void CreateInterface(TableLayoutPanel Container)
        {
            base.CreateInterface(Container);
            _element = new TabControl();
            // Tag carries the read-only flag as it was when the control was built.
            _element.Tag = ReadOnly;
            _element.Selecting += new TabControlCancelEventHandler(TabSelecting);
            _element.Height *= 6;
            _element.SelectedIndexChanged += new System.EventHandler(this._element_SelectedIndexChanged);
            NotChanged();

            Container.Controls.Add(_element, 1, Container.RowCount - 1);
            _element.Dock = DockStyle.Fill;
            // The final height is the tallest tab's reported height, at least 20, plus 100. Tabs
            // reporting 150 and 220 give 320.
            int height = 20;
            int res;
            foreach (TTTabInfo elem in _items)
            {
                res = elem.CreateInterface(_element);
                if (height < res)
                    height = res;
            }
            _element.Height = height + 100;
        }
        private void TabSelecting(object sender, TabControlCancelEventArgs e)
        {       
            // Blocks tab switching while read-only. SetValue lifts the flag for its own selection.
            e.Cancel = ReadOnly;
        }
        private void _element_SelectedIndexChanged(object sender, EventArgs e)
        {
            Changed();
        }
        /*
         * Overrajduje funkciju iz TTProperty
         * Vraca value izabranog taba
         */
        public override byte[] GetValue()
        {
            TTTabInfo _tab = _items[_element.SelectedIndex];
            byte[] data = new byte[1];
            // Value must be a decimal number from 0 to 255 for byte.Parse.
            data[0] = byte.Parse(_tab.Value);
            return data;
        }
        public override void SetValue(byte[] value)
        {
            bool _temp = ReadOnly;
            ReadOnly = false;
            byte v = value[0];
            foreach (TTTabInfo _tab in _items)
                if (_tab.Value == v.ToString())
                {
                    _element.SelectedTab = _tab.tpPage;
                }
            // Selecting fires SelectedIndexChanged, which marks the property changed. NotChanged
            // afterwards clears this and the flags of every tab's children.
            NotChanged();
            ReadOnly = _temp;
        }
        /*
         * Overrajduje funkciju iz TTProperty
         * Proverava da li je objekat promenjen
         */
        public override bool IsChanged()
        {
            // With no tabs, SelectedIndex is -1 and this indexing throws.
            TTTabInfo _tab = _items[_element.SelectedIndex];
            foreach (TTProperty _prop in _tab.Properties)
                if (_prop.IsChanged())
                    return true;

            return base.IsChanged();
        }
        /*
        * Overrajduje funkciju iz TTProperty
        * Proverava da li su svi podatci korektni possle klika na dugme Commit
        */
        public override bool Validate()
        {
            // za svako polje postoji validate zbog tacnosti unetih podataka
            TTTabInfo _tab = _items[_element.SelectedIndex];
            foreach (TTProperty _prop in _tab.Properties)
                if (!_prop.Validate())
                    return false;
            return true;
        }
        /*
         * Overrajduje funkciju iz TTProperty
         * Podsetuje promene
         */
        public override void NotChanged()
        {
            base.NotChanged();
            // Clears the children of all tabs, not just the selected one.
            foreach (TTTabInfo _tab in _items)
            {
                foreach (TTProperty _prop in _tab.Properties)
                    _prop.NotChanged();
            }
        }
     
        /*
         * Overrajduje funkciju iz TTProperty
         * Vraca propertije izabranog taba
         */
        public override List<TTProperty> GetSubProperties()
        {
            TTTabInfo _tab = _items[_element.SelectedIndex];
            List<TTProperty> list = new List<TTProperty>();
            list.AddRange(_tab.Properties);
            // Adds the selected tab's properties, then whatever each of them returns as
            // sub-properties. Null means there are none.
            foreach (TTProperty tttemp in _tab.Properties)
                if (tttemp.GetSubProperties() != null)
                    list.AddRange(tttemp.GetSubProperties());
            return list;
        }
        /*
         * Overrajduje funkciju iz TTProperty
         * Vraca tekst prikazan u tabu tj. value
         */
        public override string GetText()
        {
            return _items[_element.SelectedIndex].Value;
        }
    }
}
