using System.Xml;

namespace RallaTro.Desktop.classes
{
	/// <summary>
	/// Class to keep properties that should be unique inside the same group
	/// </summary>
	public class UniqueGroupItem
	{
		public string ElementName;
		public string PropertyName;
		/// <summary>
		/// Create an instance from xml file node
		/// </summary>
		/// <param name="node"></param>
		/// <returns></returns>
		static public UniqueGroupItem CreateFromXml(XmlNode node)
		{
			UniqueGroupItem item = new UniqueGroupItem();
			// ELEMENTNAME and PROPERTYNAME must both be present, because a missing attribute makes
			// the indexer return null and Value throws.
			item.ElementName = node.Attributes["ELEMENTNAME"].Value;
			item.PropertyName = node.Attributes["PROPERTYNAME"].Value;

			return item;
		}
	}
}
