/*
 * Packs several child properties into one integer of Size bytes and unpacks such an integer back
 * into them. Each child occupies the bits from its own Shift upward. InitFromXml must run first,
 * because it builds the child list from the PROPERTIES node that every other method walks.
 * CreateInterface lays the children out in a nested table, and GetValue and SetValue combine or
 * split their bits. GetAndResult and SetAndResult let one of these properties sit as a child
 * inside another. IsChanged and Validate consult only the children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Drawing;

namespace RallaTro.Desktop.classes
{
    //Defines the AND property class type
    public class TTANDProperty : TTProperty
    {
        public List<TTProperty> Properties; //Children properties

        /// <summary>
        /// The nested table that holds the children; CreateInterface replaces it with a transposed
        /// copy when reverse is set.
        /// </summary>
        private TableLayoutPanel _element;  //The element used in the screen
        private int value;  //The default value
        private Boolean reverse;    //If this is false, then the elements are loaded vertically, otherwise horizontally

        //Constructor
        public TTANDProperty()
        {

        }

        //Parse the data from the XML
        public override void InitFromXml(XmlNode doc)
        {
            base.InitFromXml(doc);
            Properties = TTObjectFactory.GetProperties(doc.SelectSingleNode("PROPERTIES"));
            // REVERSE must be exactly "1" to turn on the horizontal layout; any other value, or no
            // attribute, keeps the vertical one.
            reverse = false;
            if (doc.Attributes["REVERSE"] != null)
                reverse = (doc.Attributes["REVERSE"].Value == "1");

            // VALUE is parsed as a decimal integer and later becomes the default through
            // GetDefaultValue; int.Parse throws if it is not numeric.
            if (doc.Attributes["VALUE"] != null)
                value = int.Parse(doc.Attributes["VALUE"].Value);
            else
                value = 0;
        }

        //Create the interfce for this property
        public override void CreateInterface(TableLayoutPanel Container)
        {
            base.CreateInterface(Container);

            _element = new TableLayoutPanel();
            _element.RowCount = 1;
            _element.ColumnCount = 2;
            // The nested table takes column 1 of the container's last row.
            Container.Controls.Add(_element, 1, Container.RowCount - 1);
            _element.Dock = DockStyle.Top;
            _element.AutoSize = true;
            _element.AutoSizeMode = AutoSizeMode.GrowOnly;
            _element.CellBorderStyle = TableLayoutPanelCellBorderStyle.Single;
            _element.SuspendLayout();

            foreach (TTProperty prop in Properties)
            {
                prop.CreateInterface(_element);
                // One autosized row style is added per child.
                RowStyle rs = new RowStyle();
                rs.SizeType = SizeType.AutoSize;
                _element.RowStyles.Add(rs);
            }

            _element.ResumeLayout();

            //horizontally stack the objects
            if (reverse)
            {
                // Transposes the vertical layout: newElement gets a column per row of _element,
                // and the control at column i, row j moves to column j, row i. For example, a
                // control at (1,2) ends up at (2,1).
                TableLayoutPanel newElement = new TableLayoutPanel();
                newElement.RowCount = 2;
                newElement.ColumnCount = _element.RowCount;
                newElement.Dock = DockStyle.None;
                newElement.AutoSize = true;
                newElement.AutoSizeMode = AutoSizeMode.GrowOnly;
                newElement.CellBorderStyle = TableLayoutPanelCellBorderStyle.Single;
                newElement.SuspendLayout();

                    for (int i= 0; i < newElement.ColumnCount; i++)
                    {
                        ColumnStyle cs = new ColumnStyle();
                        cs.SizeType = SizeType.AutoSize;
                        newElement.ColumnStyles.Add(cs);
                    }
                    for (int i = 0; i < _element.ColumnCount; i++)
                    {
                        
                            for (int j = 0; j < _element.RowCount; j++)
                            {
                                Control ctrl = _element.GetControlFromPosition(i, j);
                                if (ctrl != null)
                                {
                                    // Each control is moved into newElement before _element is
                                    // disposed, so it is not disposed together with the old table.
                                    newElement.Controls.Add(ctrl, j, i);
                                    _element.Controls.Remove(ctrl);
                                }
                            }
                            
                        
                    }
                 
                newElement.ResumeLayout();
                // The transposed table takes the old one's cell, column 1 of the container's last
                // row.
                Container.Controls.Remove(_element);
                _element.Dispose();
                _element = newElement;
                Container.Controls.Add(_element, 1, Container.RowCount-1);
            }
        }

        //Create the Value for this property, based for the values on the children
        public override byte[] GetValue()
        {
            int result = 0;
            foreach (TTProperty prop in Properties)
            {
                // Each child's bits are shifted into place and ORed in. For example, children
                // returning 1 at Shift 0 and 3 at Shift 2 give 1 | 12 = 13, which with Size 1 is
                // the single byte 0x0D. Fields that overlap are simply ORed together.
                result = (prop.GetAndResult() << prop.Shift) | result;
            }

            // BitConverter gives the int's four bytes in machine order (little-endian on usual
            // hardware), and Take(Size) keeps the first Size of them, which are the low-order
            // bytes there.
            byte[] b = BitConverter.GetBytes(result);
            b = b.Take(Size).ToArray();
  
            return b;
        }

        //Parse the children properties based on the current value
        public override void SetValue(byte[] value)
        {
            int final = 0;
            // Size 1 reads one byte; any other Size reads the first two bytes as a signed 16-bit
            // value, so any bytes beyond the second are ignored.
            if (Size == 1)
                final = Convert.ToInt32(value[0]);
            else
                final = BitConverter.ToInt16(value, 0);

            

            foreach (TTProperty prop in Properties)
            {
                // Each child receives every bit from its Shift upward, not only its own field. For
                // example, 13 gives 13 to a child at Shift 0 and 3 to a child at Shift 2.
                prop.SetAndResult(final >> prop.Shift);
            }

            
        }

        //Validate children
        public override bool Validate()
        {
            foreach (TTProperty prop in Properties)
            {
                if (!prop.Validate())
                    return false;
            }

            return true;
        }

        //Check if the value was changed
        public override bool IsChanged()
        {
            foreach (TTProperty prop in Properties)
            {
                if (prop.IsChanged())
                    return true;
            }

            return false;
        }

        //Not changed, also for children
        public override void NotChanged()
        {
            base.NotChanged();

            foreach (TTProperty prop in Properties)
            {
                prop.NotChanged();
            }
        }

        //Parse the properties to get the value
        public override int GetAndResult()
        {
            // Turns the packed bytes back into an int, so that a parent AND property can shift it
            // into place.
            return TTObjectFactory.BytesToInt(GetValue(), Size);
        }

        //Parse the properties to store the value
        public override void SetAndResult(int value)
        {
            // GetBytes yields four bytes, of which SetValue reads one or two. NotChanged then
            // resets the changed state of this property and its children.
            SetValue(BitConverter.GetBytes(value));
            NotChanged();
        }

        //Creates the hex byte from the value
        public override byte[] GetDefaultValue()
        {
            // The default is the decimal text of VALUE converted to Size bytes.
            return TTObjectFactory.StringToBytes(value.ToString(), Size);
        }

        //Get the children recursively
        public override List<TTProperty> GetSubProperties()
        {
            // All direct children come first, followed by each child's own descendants in turn.
            List<TTProperty> temp = new List<TTProperty>();
            temp.AddRange(Properties);

            foreach (TTProperty prop in Properties)
            {
                if (prop.GetSubProperties() != null)
                    temp.AddRange(prop.GetSubProperties());
            }

            return temp;
        }
    }
}
