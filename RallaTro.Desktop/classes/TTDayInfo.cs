using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;

namespace RallaTro.Desktop.classes
{
    /// <summary>
    /// Defines how each day is defined and show it in the row
    /// </summary>
    public class TTDayInfo
    {
        /// <summary>
        /// A display label set by TTWeekProperty, not read from the XML.
        /// </summary>
        private string _day;    //The day as defined in the XML
        public string _xml; //The XML that contains the information of the day
        public List<TTProperty> Properties; //The properties inside the Day

        //Getters and Setters
        public string Day
        {
            get { return _day; }
            set { _day = value; }
        }
        public string Xml
        {
            get { return _xml; }
            set { _xml = value; }
        }

        //Parameterized constructor
        public TTDayInfo(string xml)
        {
            XmlDocument doc = new XmlDocument();
            // Parsed only so that malformed XML throws here, at construction.
            doc.LoadXml(xml);
            Xml = xml;
            // Stays empty until CreateInterface builds the properties.
            Properties = new List<TTProperty>();
        }

        //Create the interface for this day of the week
        public void CreateInterface(TableLayoutPanel MainContainer)
        {
            // Each call appends one row: the label in column 0, the property group in column 1.
            MainContainer.RowCount += 1; //Move a row
            Label lblDay = new Label();
            lblDay.Text = Day;
            MainContainer.Controls.Add(lblDay, 0, MainContainer.RowCount - 1);

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(Xml);
            // The XML's root must itself be PROPERTIES, as TTWeekProperty passes it.
            XmlNode prop = doc.SelectSingleNode("PROPERTIES");
            if (prop != null)
            {
                // Rebuilt on every call, replacing any earlier property objects.
                Properties = TTObjectFactory.GetProperties(prop);
                TableLayoutPanel tlpgroup = new TableLayoutPanel();
                tlpgroup.AutoSizeMode = AutoSizeMode.GrowOnly;
                tlpgroup.RowCount = 1;
                tlpgroup.ColumnCount = 2;
                MainContainer.Controls.Add(tlpgroup, 1, MainContainer.RowCount - 1);
                tlpgroup.Dock = DockStyle.Fill;
                tlpgroup.AutoSize = true;
                tlpgroup.SuspendLayout();
                foreach (TTProperty property in Properties)
                {
                    property.CreateInterface(tlpgroup);
                }

                tlpgroup.ResumeLayout();
            }
        }
    }
}
