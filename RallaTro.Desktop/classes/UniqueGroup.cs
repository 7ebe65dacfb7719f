using System.Collections.Generic;
using System.Xml;

namespace RallaTro.Desktop.classes
{
    /// <summary>
    /// Properties of several elements whose values must differ within one part of the tree
    /// (the element SCOPEELEMENTID, or the whole panel); IGNOREVALUES may repeat freely.
    /// </summary>
    public class UniqueGroup
    {
        public string ScopeElementId;
        public List<UniqueGroupItem> UniqueGroupItems = new List<UniqueGroupItem>();
        // Upper-case hex of the stored bytes, as the checks compare them.
        public List<string> IgnoreValues = new List<string>();
        // Shown when a page is applied.
        public string ErrorMessage;
        // Shown before an upload or a save.
        public string WriteErrorMessage;

        static public UniqueGroup CreateFromXml(XmlNode node)
        {
            UniqueGroup group = new UniqueGroup();
            if (node.Attributes["SCOPEELEMENTID"] != null)
                group.ScopeElementId = node.Attributes["SCOPEELEMENTID"].Value;
            group.ErrorMessage = node.Attributes["ERRORMESSAGE"].Value;
            group.WriteErrorMessage = node.Attributes["WRITEERRORMESSAGE"] != null ? node.Attributes["WRITEERRORMESSAGE"].Value : group.ErrorMessage;
            foreach (XmlNode item in node.SelectNodes("ITEMS/ITEM"))
                group.UniqueGroupItems.Add(UniqueGroupItem.CreateFromXml(item));
            foreach (XmlNode value in node.SelectNodes("IGNOREVALUES/VALUE"))
                group.IgnoreValues.Add(value.InnerText.ToUpper());
            return group;
        }
    }
}
