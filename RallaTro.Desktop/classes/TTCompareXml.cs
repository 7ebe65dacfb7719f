/*
 * Compares two XML configuration documents and returns readable difference messages. CompareXml
 * parses both strings and passes their last top-level nodes to CompareNodes. CompareNodes reports
 * PROPERTY values that differ ignoring case, recurses into ELEMENT children matched by ID, and
 * then reports the children found on only one side. Display names come from the spec document, an
 * element's PRODUCTNAME and a property's TEXT, falling back to the raw ID. CompareNodes removes
 * matched children from both trees it is given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace RallaTro.Desktop.classes
{
    public class TTCompareXml
    {


        /// <summary>
        /// Finds the element by ID under the spec's last top-level node, then its property by ID,
        /// and returns the TEXT attribute; returns propId when either lookup finds nothing.
        /// </summary>
        public static string GetPropertyName(string propId, string elId, XmlDocument spec)
        {

            XmlNode specRoot = spec.LastChild;
            specRoot = specRoot.SelectSingleNode(string.Format("ELEMENT[@ID='{0}']", elId));
            if (specRoot == null)
                return propId;

            specRoot = specRoot.SelectSingleNode(string.Format("PROPERTIES/PROPERTY[@ID='{0}']", propId));
            if (specRoot == null)
                return propId;

            return specRoot.Attributes["TEXT"].Value;
        }

        public static string GetElementName(string elId, XmlDocument spec)
        {
            XmlNode specRoot = spec.LastChild;
            specRoot = specRoot.SelectSingleNode(string.Format("ELEMENT[@ID='{0}']", elId));
            if (specRoot == null)
                return elId;

            return specRoot.Attributes["PRODUCTNAME"].Value;
        }

        /// <summary>
        /// Climbs from node to the top, prepending each ELEMENT ancestor's display name, and node's
        /// own name if it is an ELEMENT. A property in element Panel inside element Root gives
        /// Root/Panel/ with a trailing slash.
        /// </summary>
        public static string GetBackwardsPath(XmlNode node, XmlDocument spec)
        {
            XmlNode currentNode = node;
            string backStr = "";
            while (currentNode.ParentNode != null)
            {
                if (currentNode.Name == "ELEMENT")
                    backStr = GetElementName(currentNode.Attributes["ID"].Value, spec) + "/" + backStr;

                currentNode = currentNode.ParentNode;
            }
            return backStr;
        }



        public List<string> CompareNodes(XmlNode Node1, XmlNode Node2, XmlDocument spec)
        {
            List<String> diffs = new List<string>();
            foreach (object Props in Node1.SelectNodes("PROPERTIES/PROPERTY"))
            {
                XmlNode Prop1 = (XmlNode)Props;
                XmlNode Prop2 = Node2.SelectSingleNode(string.Format("PROPERTIES/PROPERTY[@ID='{0}']", Prop1.Attributes["ID"].Value));
                
                // If node is not present in other, then we can't do anything with it.
                if (Prop2 == null)
                {
                    continue;
                }

                // If node is present, and value differs. Signal it.
                if (Prop1.Attributes["VALUE"].Value.ToUpper() != Prop2.Attributes["VALUE"].Value.ToUpper())
                {
                    string name = GetBackwardsPath(Prop1, spec) + GetPropertyName(Prop2.Attributes["ID"].Value, Node1.Attributes["ID"].Value, spec);

                    diffs.Add(string.Format(Translations.Translate("DIFFINDATA"), name));
                }
            }


            // Children equal old value.
            List<XmlNode> removeChildren = new List<XmlNode>();
            // A list taken before the loop, as the matched children are removed inside it.
            foreach (object Children in new List<XmlNode>(Node1.SelectNodes("ELEMENTS/ELEMENT").Cast<XmlNode>()))
            {
                XmlNode Child1 = (XmlNode)Children;

                // When Node2 has several children with one ID, the first one still present
                // matches. Because matches are removed below, duplicates pair up in document
                // order.
                XmlNode Child2 = Node2.SelectSingleNode(string.Format("ELEMENTS/ELEMENT[@ID='{0}']", Child1.Attributes["ID"].Value));

                if (Child2 == null)
                {
                    continue;
                }

                // Recursing before the removal keeps Child1 attached, so GetBackwardsPath in the
                // nested call still sees its ancestors.
                diffs.AddRange(CompareNodes(Child1, Child2, spec));
                
                // Always remove, if they were almost similar. We can't do anything with it.
                Child1.ParentNode.RemoveChild(Child1);
                Child2.ParentNode.RemoveChild(Child2);
            }





            // Existing children that are deleted in new configuration.
            foreach (object Children in Node1.SelectNodes("ELEMENTS/ELEMENT"))
            {
                XmlNode Child1 = (XmlNode)Children;
                // Only unmatched children remain after the removals. Each is reported once by
                // display name, without listing its descendants.
                String elName = GetElementName(Child1.Attributes["ID"].Value, spec);
                diffs.Add(string.Format(Translations.Translate("SOFTMISS"), elName));
                // The software had element missing.
            }

            // New values.
            foreach (object Children in Node2.SelectNodes("ELEMENTS/ELEMENT"))
            {
                XmlNode Child2 = (XmlNode)Children;
                String elName = GetElementName(Child2.Attributes["ID"].Value, spec);
                diffs.Add(string.Format(Translations.Translate("HARDMISS"), elName));
                // The hardware had element missing.
            }



            return diffs;
        }


        public List<String> CompareXml(string xml1, string xml2, XmlDocument spec)
        {
            XmlDocument doc1 = new XmlDocument();
            // Each side is parsed into a fresh document, so the removals in CompareNodes touch
            // only these copies. Malformed XML throws from LoadXml.
            doc1.LoadXml(xml1);
            XmlDocument doc2 = new XmlDocument();
            doc2.LoadXml(xml2);

            return CompareNodes(doc1.LastChild, doc2.LastChild, spec);
        }




    }
}
