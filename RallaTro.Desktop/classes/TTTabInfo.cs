using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.Drawing;

namespace RallaTro.Desktop.classes
{
    /// <summary>
    /// Contains the information of a single tab
    /// </summary>
    public class TTTabInfo
    {
        private string _name;   //Name of the tab
        private string _value;  //The default value of the tab
        /// <summary>
        /// Kept so CreateInterface can parse the tab's PROPERTIES again.
        /// </summary>
        public string _xml; //Where the original XML is stored
        public TabPage tpPage;  //The winforms tab
        public ScrollableControl scScroll;  //The control that is inside the tab
        /// <summary>
        /// Empty until CreateInterface runs, and filled only when the XML has TAB/PROPERTIES.
        /// </summary>
        public List<TTProperty> Properties; //The properties inside the tabs

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        public string Value
        {
            get { return _value; }
            set { _value = value; }
        }
        public string Xml
        {
            get { return _xml; }
            set { _xml = value; }
        }

        //Parse the information from the TAB in the XML
        public TTTabInfo(string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            // NAME and VALUE are required on the root element; a missing one throws.
            Name = doc.LastChild.Attributes["NAME"].Value;
            Value = doc.LastChild.Attributes["VALUE"].Value;
            Xml = xml;
            Properties = new List<TTProperty>();
        }

        //Create the interface of this tab and all the children elements
        public int CreateInterface(TabControl ctTab)
        {
            tpPage = new TabPage(_name);
            tpPage.BackColor = Color.White;
            ctTab.TabPages.Add(tpPage);
            scScroll = new ScrollableControl();
            scScroll.AutoScroll = true;
            tpPage.Controls.Add(scScroll);
            scScroll.Dock = DockStyle.Fill;

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(Xml);

            // The path is relative to the document, so the root element must be TAB.
            XmlNode prop = doc.SelectSingleNode("TAB/PROPERTIES");
            if (prop != null)
            {
                // Replaced on every call, so the property objects belong to the most recently
                // built interface.
                Properties = TTObjectFactory.GetProperties(prop);
                TableLayoutPanel tlpgroup = new TableLayoutPanel();
                tlpgroup.AutoSize = true;
                tlpgroup.AutoSizeMode = AutoSizeMode.GrowOnly;
                tlpgroup.RowCount = 1;
                tlpgroup.ColumnCount = 2;
                scScroll.Controls.Add(tlpgroup);
                tlpgroup.Dock = DockStyle.Top;
                tlpgroup.SuspendLayout();
                foreach (TTProperty property in Properties)
                {
                    property.CreateInterface(tlpgroup);
                }
              
                tlpgroup.ResumeLayout();
                // Height measured after layout resumes; 0 when the tab has no properties.
                return tlpgroup.Height;
            }
            else
                return 0;
        }
    }
}
