using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Drawing;

namespace RallaTro.Desktop.classes
{
    /// <summary>
    /// An object that representes a group of properties that are shown at the same time
    /// </summary>
    public class TTPropertyPage
    {
        /// <summary>
        /// Must have a parent for the unique-group checks, and its Tag must hold a TTTreeElement.
        /// </summary>
        public TreeNode node;   //The node in the tree this page belongs
        public TabPage page;    //The TAB page that contains the properties
        public List<TTProperty> Properties; //The list of properties
        /// <summary>
        /// Checked in list order; the first failing rule stops validation.
        /// </summary>
        public List<TTRule> Rules; //A list of rules validated when the properties of this page are returned
        public List<TTAnnouncement> Announcements; //An object that will show a message when some conditions are met

        private string _id; //Unique identifier of this page
        private string _productname;    //The name of this TAB
        
        //Getters and Setters
        public string ID
        {
            get { return _id; }
            set { _id = value; }
        }
        public string PRODUCTNAME
        {
            get { return _productname; }
            set { _productname = value; }
        }

        //Parameterized constructor
        public TTPropertyPage(string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            // PROPERTIES, RULES and ANNOUNCEMENTS are optional and default to empty lists. ID and
            // PRODUCTNAME are required, and a missing one throws.
            XmlNode temp = doc.LastChild.SelectSingleNode("PROPERTIES");
            //Get the properties
            if (temp != null)
                Properties = TTObjectFactory.GetProperties(temp);
            else
                Properties = new List<TTProperty>();

            //Get the rules
            temp = doc.LastChild.SelectSingleNode("RULES");
            if (temp != null)
                Rules = TTObjectFactory.GetRules(temp, this);
            else
                Rules = new List<TTRule>();

            //Get the announcements
            temp = doc.LastChild.SelectSingleNode("ANNOUNCEMENTS");
            if (temp != null)
                Announcements = TTObjectFactory.GetAnnouncements(temp, this);
            else
                Announcements = new List<TTAnnouncement>();

            //Get the Id and name of this page
            ID = doc.LastChild.Attributes["ID"].Value;
            PRODUCTNAME = doc.LastChild.Attributes["PRODUCTNAME"].Value;
        }

        //Create the interface for this TAB
        public void CreateInterface()
        {
            // page.Tag is set to this object at the end, so code holding only the TabPage can
            // reach the page.
            page = new TabPage(PRODUCTNAME);
            page.BackColor = Color.White;
            TableLayoutPanel tlpgroup = new TableLayoutPanel();
            Panel pnlScroll = new Panel();
            pnlScroll.AutoScroll = true;
            // Layout is suspended while children are added, so it is computed once on resume.
            page.SuspendLayout();
            pnlScroll.SuspendLayout();
            tlpgroup.SuspendLayout();
            tlpgroup.RowCount = 1;
            tlpgroup.ColumnCount = 2;
            page.Controls.Add(pnlScroll);
            pnlScroll.Dock = DockStyle.Fill;
            pnlScroll.Controls.Add(tlpgroup);
            tlpgroup.Dock = DockStyle.Top;
            tlpgroup.CellBorderStyle = TableLayoutPanelCellBorderStyle.Single;
            tlpgroup.AutoSize = true;

            foreach (TTProperty prop in Properties)
                prop.CreateInterface(tlpgroup);

            tlpgroup.ResumeLayout();
            pnlScroll.ResumeLayout();
            page.ResumeLayout();
            //Reference to the class
            page.Tag = this;
        }

        //Check if any property has been changed
        public Boolean IsChanged()
        {
            foreach (TTProperty prop in Properties)
            {
                if (prop.IsChanged())
                    return true;
            }

            return false;
        }

        //Not changed for all the properties
        public void NotChanged()
        {
            foreach (TTProperty prop in Properties)
            {
                prop.NotChanged();
            }
        }

        //Return a property based on its id
        public TTProperty GetPropertyById(string id)
        {
            return TTObjectFactory.GetPropertyById(this.Properties, id);
        }

        //Validate all the rule objects
        public Boolean Validate()
        {
            // Rules run first: the first non-null message is shown and validation fails.
            // Announcements are shown only when all rules pass, and they never block.
            String msg;
            foreach (TTRule rule in this.Rules)
            {
                msg = rule.IsValid();
                if(msg != null)
                {
                    MessageBox.Show(msg);
                    return false;
                }
            }

            foreach (TTAnnouncement announce in this.Announcements)
            {
                if (announce.ShouldShow())
                    MessageBox.Show(announce.Message);
            }
            return true;
        }

        //Visual change
        public void ApplyPropertyChanges(TreeNode node)
        {
            // Order: unique groups, then each property's own Validate, then rules and
            // announcements. Values reach the tree element only if all pass, and the flags are
            // cleared only after the values are stored.
            if (!ValidatePageAgainstUniqueGroups())
            {
                return;
            }
            foreach (TTProperty prop in Properties)
            {
                if (!prop.Validate())
                    return;
            }

            //Validate all objects in the page.
            if (!Validate())
                return;

            // Writes to the element of the node passed in, which may differ from this.node.
            TTTreeElement element = (TTTreeElement)node.Tag;
            element.SetValues(this);
            NotChanged();
        }

        private void GetAllElementsFromUniqueGroup(TreeNode rootNode, UniqueGroup uniqueGroup, List<String> resultList, TreeNode exceptMyself, String myValue)
        {
            // Walks rootNode's subtree recursively and collects the FullPath of every other node
            // whose element holds myValue in a unique-group property. The node being edited is
            // skipped, so it never conflicts with itself.
            foreach (UniqueGroupItem item in uniqueGroup.UniqueGroupItems)
            {
                if (item.ElementName == (rootNode.Tag as TTTreeElement).ID && rootNode != exceptMyself)
                {
                    // Stays empty when the element lacks the property; if several properties
                    // match, the last one wins.
                    String value = "";
                    foreach (TTElementProperties prop in (rootNode.Tag as TTTreeElement).Properties)
                    {
                        if (prop.ID == item.PropertyName)
                        {
                            value = prop.GetStringData();
                        }
                    }
                    // Both sides are uppercase hex with two digits per byte, e.g. {0x0A, 0x01}
                    // gives "0A01". Values listed in IgnoreValues may repeat freely.
                    if (myValue == value && uniqueGroup.IgnoreValues.IndexOf(myValue) == -1)
                        resultList.Add(rootNode.FullPath);
                }
            }
            foreach (TreeNode child in rootNode.Nodes)
                GetAllElementsFromUniqueGroup(child, uniqueGroup, resultList, exceptMyself, myValue);
        }

        /// <summary>
        /// Validates the current page against the uniqueGroups of his parent node.
        /// </summary>
        /// <returns>bool True - All is OK, False - A group has been violated.</returns>
        public Boolean ValidatePageAgainstUniqueGroups()
        {
            TreeNode node = this.node;
            // Climbs to the ancestor one level below the top node, whose element holds the
            // UniqueGroups; the root node is its own.
            while (node.Parent != null && node.Parent.Parent != null)
            {
                node = node.Parent;
            }
            TTTreeElement rootElement = node.Tag as TTTreeElement;
            TTTreeElement myElement = this.node.Tag as TTTreeElement;
            String value = "";
            List<String> resultList = new List<string>();

            foreach (UniqueGroup uniqueGroup in rootElement.UniqueGroups)
            {
                value = "";
                TreeNode validationRoot = node;
                // With a scope, checking starts from the nearest ancestor, or this node itself,
                // whose element ID equals ScopeElementId. Groups with no such node are skipped.
                if (uniqueGroup.ScopeElementId != null)
                {
                    validationRoot = this.node;
                    while ((validationRoot.Tag as TTTreeElement).ID != uniqueGroup.ScopeElementId)
                    {
                        validationRoot = validationRoot.Parent;
                        if (validationRoot == null)
                            break;
                    }
                }
                if (validationRoot == null)
                    continue;
                bool groupFound = false;
                // Only groups that name this page's element are checked. value is this page's
                // current edited bytes as uppercase hex, not the value stored in the tree.
                foreach (UniqueGroupItem item in uniqueGroup.UniqueGroupItems)
                {
                    if (item.ElementName == myElement.ID)
                    {
                        groupFound = true;
                        foreach (TTProperty prop in this.Properties)
                            if (prop.ID == item.PropertyName)
                            {
                                value = TTObjectFactory.ByteArray2Hex(prop.GetValue()).ToUpper();
                            }
                        break;
                    }
                        
                }
                if (!groupFound)
                    continue; //Don't validate this group, since it is not directly part of my current element list.
                GetAllElementsFromUniqueGroup(validationRoot, uniqueGroup, resultList, this.node, value);
                // Stops at the first violated group and puts its error message before the
                // conflicting paths.
                if (resultList.Count > 0)
                {
                    resultList.Insert(0, uniqueGroup.ErrorMessage);
                    break;
                }
                
            }
            if (resultList.Count > 0)
            {
                StringBuilder output = new StringBuilder();
                foreach (String item in resultList)
                    output.AppendLine(item);
                MessageBox.Show(output.ToString());
            }
            // True when no conflict was found.
            return (resultList.Count == 0);
        }
    }

    /// <summary>
    /// Represents that the group can only have a specific amount of elements.
    /// </summary>
    public class TTContainRestriction
    {
        public string ID;
        /// <summary>
        /// MIN and MAX must be integers; int.Parse throws otherwise.
        /// </summary>
        public int MIN;
        public int MAX;
        public TTContainRestriction(string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            ID = doc.LastChild.Attributes["ID"].Value;
            MIN = int.Parse(doc.LastChild.Attributes["MIN"].Value);
            MAX = int.Parse(doc.LastChild.Attributes["MAX"].Value);
        }
    }

    /// <summary>
    /// Defines the properties of an element
    /// </summary>
    public class TTElementProperties
    {
        public string ID;
        public Byte[] data;
        public TTElementProperties(string id, int size, string type, XmlNode node)
        {
            ID = id;
            // Starts from the default value of the property built from node.
            data = TTObjectFactory.CreateProperty(node).GetDefaultValue();
        }

        public string GetStringData()
        {
            // Uppercase, two hex digits per byte, the same format the unique-group check compares
            // against. Empty when data is null.
            StringBuilder output = new StringBuilder();
            if(data != null)
                foreach (Byte b in data)
                    output.Append(b.ToString("x2").ToUpper());
            return output.ToString();
        }

    }

}
