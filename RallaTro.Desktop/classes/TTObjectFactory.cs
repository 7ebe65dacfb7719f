using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace RallaTro.Desktop.classes
{
    /// <summary>
    /// Builds settings objects, rules and notices from the specification documents in the
    /// configuration folder, and converts a settings tree to and from XML with hex-encoded values.
    /// </summary>
    public class TTObjectFactory
    {
        /// <summary>
        /// Holds one ELEMENTS root that gathers the ELEMENT nodes of every product folder, each
        /// tagged with a BASEPATH attribute.
        /// </summary>
        private static XmlDocument Doc = null;

        /**
         * The static constructor, called when this class is accessed the first time.
         */
        static TTObjectFactory()
        {
            // Runs once per application domain, so folders added after first use are not picked up
            // until restart. An exception here makes every later use of the class fail.
            LoadFromNetworkSpecification();
        }

        /*
         * /brief: Finds the base XML file name.
         */
        private static string GetBaseXmlFile(string[] files)
        {
            // Throws if the folder has no XML files. The shortest path counts as the base file, so
            // with "a.xml" and "a_en.xml" the choice is "a.xml". Among equal lengths, the first
            // one listed wins.
            string baseStr = files[0];
            foreach (string str in files)
                if (str.Length < baseStr.Length)
                    baseStr = str;
            return baseStr;
        }

        /**
         * Load method. It scans the configration directory and includes in the
         * configuration any found. configuration.
         */
        private static void LoadFromNetworkSpecification()
        {
            // The document is rebuilt on every call, so elements from an earlier load never
            // remain.
            Doc = new XmlDocument();
            XmlNode root = Doc.CreateElement("ELEMENTS");
            Doc.AppendChild(root);

            // One document is reused for each folder. Load replaces its contents, so nodes from
            // one folder never reach the next.
            XmlDocument temp = new XmlDocument();

            string directory = Path.GetDirectoryName(Application.ExecutablePath) + @"\configuration";

            // This iterates all the directories in the configuration directory.
            foreach (string dir in Directory.GetDirectories(directory))
            {
                // Every product folder must contain a config subfolder, or GetFiles throws and the
                // whole load stops.
                string infile = GetBaseXmlFile(Directory.GetFiles(dir + @"\config", "*.xml"));
                string langFile = TTLanguages.LangFile(infile);
                temp.Load(langFile);

                foreach (XmlNode node in temp.SelectNodes("ELEMENTS/ELEMENT"))
                {
                    // The node is imported because a node from another document cannot be appended
                    // to this one.
                    XmlNode imported = Doc.ImportNode(node, true);
                    root.AppendChild(imported);

                    XmlAttribute att = Doc.CreateAttribute("BASEPATH");
                    // A trailing backslash is ensured so that paths built from BASEPATH can be
                    // joined directly.
                    att.Value = dir.EndsWith(@"\") ? dir : dir + @"\";
                    imported.Attributes.Append(att);
                }
            }
        }

        /** 
         * This method fetch the XML specification.
         */
        public static XmlDocument GetSpecification()
        {
            return Doc;
        }

        /**
         * This method shows the internal help file depending on the given context.
         */
        public static void ShowHelp(string theme, string helpFile)
        {
            // The file name is joined to the help folder next to the executable.
            string hlpFile = Path.GetDirectoryName(Application.ExecutablePath) + @"\help\" + helpFile;

            // Here we check for language specific content.
            if (helpFile.ToLower() == "help.chm")
                hlpFile = TTLanguages.LangFile(hlpFile);

            Help.ShowHelp(null, hlpFile, HelpNavigator.Topic, theme);
        }

        /**
         * This method shows the internal help file given a basepath.
         */
        public static void ShowHelp(string theme, string helpFile, string basePath)
        {
            // basePath is joined with a backslash. BASEPATH values already end in one, so the path
            // gets two, which Windows accepts.
            string hlpFile = basePath + @"\help\" + helpFile;
            Help.ShowHelp(null, hlpFile, HelpNavigator.Topic, theme);
        }



        public static string GetElementAttribute(string elementId, string attrId, string dflt)
        {
            try
            {
                // elementId is placed into the XPath as it stands. A quote in it breaks the query,
                // and the catch below then returns the default.
                return Doc.SelectSingleNode(string.Format("/ELEMENTS/ELEMENT[@ID='{0}']", elementId)).Attributes[attrId].Value;
            }
            catch
            {
                // A missing element, a missing attribute or a bad query all return dflt.
                return dflt;
            }
        }



        /**
         * This methods locates the property with the given id in the given list.
         */
        public static TTProperty GetPropertyById(List<TTProperty> properties, string id)
        {
            // Searches depth first and returns the first match. A property's own ID is checked
            // before its sub-properties.
            foreach (TTProperty prop in properties)
            {
                if (prop.ID == id)
                    return prop;

                // Recursive search. Only if the prop has subprops.
                TTProperty ret = null;
                // Only tab and AND properties are searched for children. The check uses the
                // runtime type name, so a subclass of either would not be searched.
                switch (prop.GetType().Name.ToLower())
                {
                    case "tttabproperty":
                        ret = GetPropertyById(((TTTabProperty)prop).GetSubProperties(), id);
                        break;
                    case "ttandproperty":
                        ret = GetPropertyById(((TTANDProperty)prop).GetSubProperties(), id);
                        break;                  
                }
                if (ret != null)
                    return ret;
            }
            return null;
        }


        /**
         * This methods creates property objects from a given xml node.
         * Depending on the TYPE attribute in the given node, is also
         * creates subproperties.
         */
        public static TTProperty CreateProperty(XmlNode Node)
        {
            // An unknown TYPE gives null, which the callers skip. A missing TYPE attribute throws on
            // the switch itself.
            TTProperty property = null;


            // Here we add new properties types.
            switch (Node.Attributes["TYPE"].Value.ToString())
            {
                case "LIST": property = new TTListProperty(); break;
                case "TEXT": property = new TTTextProperty(); break;
                case "BYTEARRAY": property = new TTByteArrayProperty(); break;
                case "INT": property = new TTIntProperty(); break;
                case "INTBASE": property = new TTIntBaseProperty(); break;
                case "DECIMAL": property = new TTDecimalProperty(); break;
                case "IP": property = new TTIPProperty(); break;
                case "CHECK": property = new TTCheckProperty(); break;
                case "PAD": property = new TTPadProperty(); break;
                case "TAB": property = new TTTabProperty(); break;
                case "TIME": property = new TTTimeProperty(); break;
                case "WEEK": property = new TTWeekProperty(); break;
                case "HIDDEN": property = new TTHiddenProperty(); break;
                case "INTLIST": property = new TTIntListProperty(); break;
                case "AND": property = new TTANDProperty(); break;
                case "PASSWORD": property = new TTPasswordProperty(); break;
            }           
            if (property != null)
                property.InitFromXml(Node);
            return property;
        }


        /**
         * This method fetches all immediate properties of the 
         * given node.
         */
        public static List<TTProperty> GetProperties(XmlNode Node)
        {
            List<TTProperty> propList = new List<TTProperty>();
            // Reads only the PROPERTY nodes directly under Node. Nested properties are created by
            // their parent through InitFromXml.
            foreach (XmlNode tempNode in Node.SelectNodes("PROPERTY"))
            {
                TTProperty tmp = CreateProperty(tempNode);
                if (tmp != null)
                {
                    propList.Add(tmp);
                }
            }
            return propList;
        }

        /**
         * This method fetches all the rules based on the node.
         */
        public static List<TTRule> GetRules(XmlNode Node, TTPropertyPage page)
        {
            List<TTRule> ruleList = new List<TTRule>();
            foreach (XmlNode tempNode in Node.SelectNodes("RULE"))
            {

                TTRule rule = null;
                // Rules with an unknown TYPE are skipped without error. A missing TYPE attribute
                // still throws.
                switch (tempNode.Attributes["TYPE"].Value.ToString())
                {
                    case "UNIQUE": rule = new TTUniqueRule(page); break;
                    case "DATE": rule = new TTDateRule(page); break;
                    case "INTEGRATED": rule = new TTIntegratedRule(page); break;
                }
                
                if (rule != null)
                {
                    rule.ReadFromXMl(tempNode);
                    ruleList.Add(rule);
                }
            }
            return ruleList;
        }


        public static List<TTAnnouncement> GetAnnouncements(XmlNode Node, TTPropertyPage page)
        {
            List<TTAnnouncement> List = new List<TTAnnouncement>();
            foreach (XmlNode tempNode in Node.SelectNodes("ANNOUNCEMENT"))
            {

                TTAnnouncement ann = new TTAnnouncement(page);
                ann.ReadFromXMl(tempNode);
                List.Add(ann);

            }
            return List;

        }



        /**
         * This method gets the first level treeroot element. It is the only level where
         * the product can be created / deleted.
         */
        public static TTTreeElement GetRootElement()
        {
            // Doc.LastChild is the ELEMENTS root built at load. The first element with
            // ROOTELEMENT="1", in folder order, wins.
            foreach (XmlNode tempNode in Doc.LastChild.SelectNodes("ELEMENT"))
            {
                if (tempNode.Attributes["ROOTELEMENT"] != null && tempNode.Attributes["ROOTELEMENT"].Value == "1")
                    return new TTTreeElement(tempNode, true);
            }
            return null;
        }

        /**
         * This methods fetch a element with the given id.
         */
        public static TTTreeElement GetElementById(string ID, bool autoCreate)
        {
            foreach (XmlNode tempNode in Doc.LastChild.SelectNodes("ELEMENT"))
            {
                // Every specification element must have an ID attribute, or this throws. If two
                // folders define the same ID, the one loaded first wins.
                if (tempNode.Attributes["ID"].Value == ID)
                    return new TTTreeElement(tempNode, autoCreate);
            }
            return null;
        }
        
        /**
         * This methods fetch a element with the given id.
         */
        public static TTTreeElement GetAutoElementById(string ID)
        {
            foreach (XmlNode tempNode in Doc.LastChild.SelectNodes("ELEMENT"))
            {
                if (tempNode.Attributes["ID"].Value == ID && tempNode.Attributes["AUTOCREATE"] != null && tempNode.Attributes["AUTOCREATE"].Value == "1")
                    return new TTTreeElement(tempNode, true);
            }
            return null;
        }



        /**
         * This method creates a Xml Document based on the entire tree.
         * The produced Xml document can be stored in a database, and retrevied
         * again.
         */
        public static XmlDocument GetTreeXml(TreeNode Root)
        {
            
            // Each tree node's Tag must hold a TTTreeElement.
            TTTreeElement rootEl = (TTTreeElement)Root.Tag;
            // Serializes a node and all its descendants recursively. Property values are written
            // as lowercase hex.
            XmlDocument Doc = new XmlDocument();
            
            XmlNode Node = Doc.CreateNode(XmlNodeType.Element, "ELEMENT", null);
            Doc.AppendChild(Node);
            
            // Add id of element.
            XmlAttribute ID = Doc.CreateAttribute("ID");
            ID.Value = rootEl.ID;
            Node.Attributes.Append(ID);


            // If it is on level 0, we add the XMLVERSION
            if (Root.Parent != null && Root.Parent.Parent == null)
            {
                XmlAttribute ver = Doc.CreateAttribute("XMLVERSION");
                ver.Value = rootEl.XMLVersion;
                Node.Attributes.Append(ver);
            }


            // Create properties
            XmlNode Props = Doc.CreateNode(XmlNodeType.Element, "PROPERTIES", null);
            Node.AppendChild(Props);

            foreach (TTElementProperties prop in rootEl.Properties)
            {
                XmlNode propNode = Doc.CreateNode(XmlNodeType.Element, "PROPERTY", null);
                XmlAttribute id = Doc.CreateAttribute("ID");
                id.Value = prop.ID;
                XmlAttribute val = Doc.CreateAttribute("VALUE");
                val.Value = ByteArray2Hex(prop.data);
                propNode.Attributes.Append(id);
                propNode.Attributes.Append(val);
                Props.AppendChild(propNode);
            }



            // Create node children
            XmlNode Elements = Doc.CreateNode(XmlNodeType.Element, "ELEMENTS", null);
            Node.AppendChild(Elements);

            foreach (TreeNode childNode in Root.Nodes)
            {
                XmlDocument tempDoc = GetTreeXml(childNode);
                // LastChild is the ELEMENT node, because the child document has no declaration.
                XmlNode imported = Doc.ImportNode(tempDoc.LastChild, true);
                Elements.AppendChild(imported);
            }

            return Doc;
        }


        /**
         * This method loads an element xml document into a tree node (including children).
         */
        public static TreeNode LoadTreeXml(string xml)
        {
            // Load the xml from string.
            XmlDocument Doc = new XmlDocument();
            Doc.LoadXml(xml);

            // Get element from type and id in XML.
            string ID = Doc.LastChild.Attributes["ID"].Value;
            // Nodes are looked up with autoCreate false. Throws if the ID is missing from the
            // loaded specification.
            TTTreeElement trEl = GetElementById(ID, false);


            // Set all the properties in the element.
            foreach (object Prop in Doc.LastChild.SelectNodes("PROPERTIES/PROPERTY"))
            {
                XmlNode tempNode = (XmlNode)Prop;
                
                // We only set the value. The rest is the same.
                byte[] value = Hex2ByteArray(tempNode.Attributes["VALUE"].Value);
                string propID = tempNode.Attributes["ID"].Value;
                foreach (TTElementProperties el in trEl.Properties)
                {
                    // Property IDs match regardless of case. Stored properties that the
                    // specification does not define are ignored, and specification properties not
                    // stored keep their defaults.
                    if (el.ID.ToLower() == propID.ToLower())
                        el.data = value;
                }

            }

            // Start creating all the children, and append them to the treenode.
            foreach (object Child in Doc.LastChild.SelectNodes("ELEMENTS/ELEMENT"))
            {
                XmlNode childNode = (XmlNode)Child;
                TreeNode childTreeNode = LoadTreeXml(childNode.OuterXml);
                trEl.treeNode.Nodes.Add(childTreeNode);

                // Numerate the children names, this is the same as what happens when you 
                // manually add these.
                ((TTTreeElement)(childTreeNode.Tag)).NumerateName();
            }


            // Additional information. XML VERSION.
            if (Doc.LastChild.Attributes["XMLVERSION"] != null)
                trEl.XMLVersion = Doc.LastChild.Attributes["XMLVERSION"].Value;



            // Return the TreeNode. These should then be merged into the current tree.
            return trEl.treeNode;
        }

        /**
         * This method serializes an array of bytes into a hex string.
         */
        public static string ByteArray2Hex(byte[] value)
        {
            // Writes two lowercase hex digits per byte, for example {0x0A, 0xFF} becomes "0aff". A
            // null array throws.
            StringBuilder sb = new StringBuilder(value.Length * 2);

            foreach (byte b in value)
            {
                if (b < 0x10)
                {
                    sb.Append("0");
                    sb.Append(Convert.ToString(b, 16));
                }
                else
                    sb.Append(Convert.ToString(b, 16));
            }
            return sb.ToString();
        }

        /**
         * This method serializes a string into a hex string.
         */
        public static string String2Hex(string value)
        {
            // Uses UTF-16 little-endian, two bytes per character, so "A" becomes "4100".
            UnicodeEncoding uni = new UnicodeEncoding();
            byte[] vals = uni.GetBytes(value);

            StringBuilder sb = new StringBuilder(vals.Length * 2);

            foreach (byte b in vals)
            {
                if (b < 0x10)
                {
                    sb.Append("0");
                    sb.Append(Convert.ToString(b, 16));
                }
                else
                    sb.Append(Convert.ToString(b, 16));
            }
            return sb.ToString();
        }



        /**
         * This method deserializes a hex string into array of bytes.
         */
        public static byte[] Hex2ByteArray(string value)
        {
            // The string must have an even length. With an odd length the last Substring throws.
            // Both upper and lower case digits are accepted.
            byte[] bytes = new byte[value.Length / 2];
            for (int x = 0; x < value.Length; x += 2)
            {
                string c = value.Substring(x, 2);
                bytes[x / 2] = Convert.ToByte(c, 16);
            }
            return bytes;
        }


        /**
         * This method converts bytes to a int value given the length.
         */
        public static int BytesToInt(byte[] val, int size)
        {
            // The bytes are read in machine byte order, which is little-endian on x86. Any size
            // other than 1, 2 or 4 returns 0.
            int retval = 0;
            switch (size)
            {
                case 1: retval = val[0]; break;
                case 2: retval = BitConverter.ToInt16(val, 0); break;
                case 4: retval = BitConverter.ToInt32(val, 0); break;
            }
            return retval;
        }


        /**
         * This method converts integers into byte array. The amount of bytes is
         * given by the size.
         */
        public static byte[] StringToBytes(string val, int size)
        {

            // Any size other than 1, 2 or 4 returns a zeroed array. Parse throws on values that
            // are out of range or not numbers.
            byte[] retval = new byte[size];
            switch (size)
            {
                case 1: retval[0] = Byte.Parse(val); break;
                case 2: retval = BitConverter.GetBytes(Int16.Parse(val)); break;
                case 4: retval = BitConverter.GetBytes(Int32.Parse(val)); break;
            }
            return retval;
        }





    }
}
