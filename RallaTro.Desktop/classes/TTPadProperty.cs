/*
 * Reserves Size zero bytes in the data and shows nothing on the form.
 */
using System.Xml;
using System.Windows.Forms;

namespace RallaTro.Desktop.classes
{
    public class TTPadProperty:TTProperty
    {
        public TTPadProperty()
        {
        }
        public override void InitFromXml(XmlNode Node)
        {
            base.InitFromXml(Node);
        }
        /// <summary>
        /// The base method is not called, so nothing is added to the container.
        /// </summary>
        public override void CreateInterface(TableLayoutPanel Container)
        {
        }
        public override byte[] GetValue()
        {
            return new byte[Size];
        }
    }
}
