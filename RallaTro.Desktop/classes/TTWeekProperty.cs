/*
 * Repeats one set of properties for each day of the week, Sunday through Saturday, and stores them
 * as seven consecutive blocks of bytes. InitFromXml creates seven TTDayInfo objects from the same
 * PROPERTIES XML. Each day parses its own property objects only inside TTDayInfo.CreateInterface,
 * so CreateInterface must run before the value, change and validation methods see any properties.
 * Until then the day lists are empty: GetValue returns an empty array and SetValue reads nothing.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Windows.Forms;

namespace RallaTro.Desktop.classes
{
    /// <summary>
    /// A similar property to TTTabProperty that instead of repeating the Tabs a number of times
    /// It rpeats the information in the row a number of times
    /// </summary>
    public class TTWeekProperty : TTProperty
    {
        /// <summary>
        /// Seven entries, index 0 being Sunday, each holding its own copies of the day's
        /// properties.
        /// </summary>
        private List<TTDayInfo> _items;
        private TableLayoutPanel _element;

        //Constructor
        public TTWeekProperty()
        {
            _items = new List<TTDayInfo>();
        }

        //Parse the infromation of the days
        public override void InitFromXml(XmlNode doc)
        {
            base.InitFromXml(doc);

            // Every day receives the same PROPERTIES XML; if the node is missing, temp is null and
            // OuterXml throws.
            XmlNode temp = doc.SelectSingleNode("PROPERTIES");
            for (int i = 0; i < 7; i++)
            {
                TTDayInfo dayInfo = new TTDayInfo(temp.OuterXml);
                switch (i)
                {
                    case 0: dayInfo.Day = Translations.Translate("Sunday"); break;
                    case 1: dayInfo.Day = Translations.Translate("Monday"); break;
                    case 2: dayInfo.Day = Translations.Translate("Tuesday"); break;
                    case 3: dayInfo.Day = Translations.Translate("Wednesday"); break;
                    case 4: dayInfo.Day = Translations.Translate("Thursday"); break;
                    case 5: dayInfo.Day = Translations.Translate("Friday"); break;
                    case 6: dayInfo.Day = Translations.Translate("Saturday"); break;
                }

                _items.Add(dayInfo);
            }
        }

        //Create the interface putting the days in the row
        public override void CreateInterface(TableLayoutPanel Container)
        {
            base.CreateInterface(Container);
            _element = new TableLayoutPanel();
            _element.AutoSizeMode = AutoSizeMode.GrowOnly;
            _element.RowCount = 1;
            _element.ColumnCount = 2;
            // Each day adds its own row to this table, holding the day label and that day's
            // property panel.
            Container.Controls.Add(_element, 1, Container.RowCount - 1);
            _element.Dock = DockStyle.Fill;
            _element.AutoSize = true;
            _element.CellBorderStyle = TableLayoutPanelCellBorderStyle.Single;
            _element.SuspendLayout();

            foreach (TTDayInfo dayInfo in _items)
            {
                dayInfo.CreateInterface(_element);
            }

            _element.ResumeLayout();
        }

        //Get the value of the bytes
        public override byte[] GetValue()
        {
            // The block length per day is taken from Sunday's properties alone, so all days must
            // share the same sizes. For example, properties of Size 1 and 2 give 3 bytes per day
            // and 21 bytes in total.
            int size = 0;
            TTDayInfo _defaultDays = _items[0];

            foreach (TTProperty prop in _defaultDays.Properties)
            {
                size = size + prop.Size;
            }

            byte[] result = new byte[size * 7];

            int pos = 0;
            // Days are written in order, so in that example Sunday fills bytes 0–2 and Monday
            // bytes 3–5. Each GetValue must return exactly Size bytes for the blocks to line up.
            foreach (TTDayInfo info in _items)
            {
                foreach (TTProperty prop in info.Properties)
                {
                    byte[] temp = prop.GetValue();
                    temp.CopyTo(result, pos);
                    pos = pos + temp.Length;
                }
            }
            return result;
        }

        //Parse the data to each day
        public override void SetValue(byte[] value)
        {
            // Reads the same layout back, slicing prop.Size bytes per property. value must hold at
            // least the total of every day's sizes, or the indexing throws.
            int currentpos = 0;
            foreach (TTDayInfo info in _items)
            {
                foreach (TTProperty prop in info.Properties)
                {
                    byte[] temp = new byte[prop.Size];
                    for (int i = 0; i < prop.Size; i++)
                        temp[i] = value[i + currentpos];

                    prop.SetValue(temp);
                    currentpos = currentpos + temp.Length;
                }
            }
        }

        //Check if any day has been changed
        public override bool IsChanged()
        {
            // Stops at the first changed property of any day.
            foreach (TTDayInfo info in _items)
            {
                foreach (TTProperty prop in info.Properties)
                {
                    if (prop.IsChanged())
                        return true;
                }
            }

            return false;
        }

        //Validate each day
        public override bool Validate()
        {
            // Fails on the first invalid property, checking the days from Sunday onward.
            foreach (TTDayInfo info in _items)
            {
                foreach (TTProperty prop in info.Properties)
                {
                    if (!prop.Validate())
                        return false;
                }
            }

            return true;
        }

        //Not changed for each day
        public override void NotChanged()
        {
            // Clears the changed state of every property of every day.
            foreach (TTDayInfo info in _items)
            {
                foreach (TTProperty prop in info.Properties)
                {
                    prop.NotChanged();
                }
            }
        }
    }
}
