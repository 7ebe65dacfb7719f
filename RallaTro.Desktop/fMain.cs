/*
 * Main window of the configuration editor. The constructor checks that the installation's XML
 * files exist and parse, loads supported versions, settles the language, translates the texts and
 * loads the element specification and icons; it sets CanStart, and fMain_Load and
 * fMain_FormClosing both return early when it is false. fMain_Load builds one property page per
 * element type, may check for updates, then shows the root tree and opens a file given on the
 * command line. Selecting a tree node shows that element's page and enables the toolbar buttons;
 * BeforeSelect guards unapplied edits. Save and load turn the whole tree into a file and back
 * through TTObjectFactory, and FileName holds the current path.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using System.Xml.Xsl;
using RallaTro.Desktop.classes;

namespace RallaTro.Desktop
{
    public partial class fMain : Form
    {

        /// <summary>
        /// One property page per ELEMENT in ConfigXml, built by pInitPanels during fMain_Load;
        /// DisplayProperPage searches it by element ID, so it stays null until Load has run.
        /// </summary>
        List<TTPropertyPage> Tabs;
        /// <summary>
        /// Maps an element ID to the XMLVERSION of the first configuration file that declared it as
        /// able to communicate; filled by LoadSupportedVersions and read by AreVersionsSupported.
        /// </summary>
        Dictionary<string, string> SupportedVersions;
        /// <summary>
        /// Parsed from the factory's specification text, so it is a separate document; its last
        /// child's ELEMENT children define the property pages.
        /// </summary>
        XmlDocument ConfigXml;
        /// <summary>
        /// True only after XmlDiagnostics found no problem and a language was chosen; when it is
        /// false, fMain_Load does nothing and closing the window skips the save prompt.
        /// </summary>
        public bool CanStart;
        /// <summary>
        /// Splash form shown from the constructor until the end of fMain_Load; Progress is called
        /// between startup steps.
        /// </summary>
        fWelcome welcome;

        /// <summary>
        /// Only args[0] is used, as a file to open; it is stored here and opened in fMain_Load,
        /// after the tree and pages exist.
        /// </summary>
        public fMain(string[] args)
        {
            Dictionary<string, string> DynamicTags = new Dictionary<string, string>();
            InitializeComponent();
            this.welcome = new fWelcome();
            welcome.Show();
            // The form stays hidden and DoEvents lets the splash paint before the slow file checks
            // run.
            this.Visible = false;
            Application.DoEvents();

            // XmlDiagnostics also sets CanStart; a non-empty result lists missing or unparsable
            // files.
            string diag = XmlDiagnostics();

            welcome.Progress();
            if (diag != "")
            {
                MessageBox.Show(diag);
                // Returning here leaves SupportedVersions, ConfigXml and the icons unloaded;
                // fMain_Load checks CanStart, so it never touches them.
                Application.Exit();
                return;
            }

            LoadSupportedVersions();
            welcome.Progress();

            // A stored language counts as chosen; otherwise the language dialog decides, and only
            // OK counts.
            bool languageSelected = TTLanguages.LoadFromRegistry();
            if (!languageSelected)
            {
                fLanguage fl = new fLanguage();
                languageSelected = fl.ShowDialog() == DialogResult.OK;
            }
            welcome.Progress();
            if (!languageSelected)
            {
                // Cancelling the language dialog ends startup the same way as a failed diagnostic.
                CanStart = false;
                Application.Exit();
                return;
            }

            // Texts are assigned only once a language has been settled, either from the registry
            // or from the dialog.
            Translate();
            // Replaces the title from the designer with the program name and assembly version.
            DisplayVersion();
            welcome.Progress();
            ConfigXml = new XmlDocument();
            ConfigXml.LoadXml(TTObjectFactory.GetSpecification().OuterXml);
            // Fills ilElements and ImageIndexes before any tree node is created in fMain_Load.
            LoadIcons();

            if (args.Length > 0)
                InitialFilename = args[0];

            welcome.Progress();
        }

        /// <summary>
        /// Reads the file as XML and compares the XMLVERSION of each ELEMENT one level below the
        /// root's ELEMENTS with SupportedVersions[ID], returning false at the first mismatch. A
        /// missing attribute counts as an empty string. Example: supported "2" for ID X, file says
        /// "1", giving false. Deeper nested elements are not visited. Any exception raised here
        /// reaches the catch in bLoad_Click, which reports the file as incorrect.
        /// </summary>
        private bool AreVersionsSupported(string fnm)
        {
            XmlDocument x=new XmlDocument();
            x.Load(fnm);
            string xmlver;
            string elemId;
            foreach (XmlNode nd in x.SelectNodes("ELEMENT/ELEMENTS/ELEMENT"))
            {
                xmlver= nd.Attributes["XMLVERSION"] != null ? nd.Attributes["XMLVERSION"].Value : "";
                elemId = nd.Attributes["ID"].Value;
                if (SupportedVersions[elemId] != xmlver)
                    return false;
            }   
            return true;
        }

        /// <summary>
        /// Walks every subfolder of configuration and every *.xml in that subfolder's config
        /// folder. When the file's last child carries XMLVERSION, each ELEMENT with
        /// CANCOMMUNICATE='1' maps its ID to that version. The first file that declares an ID wins,
        /// and later duplicates are ignored, so the result depends on the order of directory
        /// enumeration.
        /// </summary>
        private void LoadSupportedVersions()
        {
            SupportedVersions = new Dictionary<string, string>();
            string cfgdir = System.IO.Path.GetDirectoryName(Application.ExecutablePath) + "\\configuration\\";
            XmlDocument x = new XmlDocument();
            foreach (string dr in System.IO.Directory.GetDirectories(cfgdir))
            {
                foreach (string fnm in System.IO.Directory.GetFiles(dr + "\\config\\", "*.xml"))
                {
                    // One XmlDocument is reused; each Load replaces its previous contents.
                    x.Load(fnm);
                    if (x.LastChild.Attributes["XMLVERSION"] != null)
                        foreach (XmlNode nd in x.LastChild.SelectNodes("ELEMENT[@CANCOMMUNICATE='1']"))
                            if(!SupportedVersions.ContainsKey(nd.Attributes["ID"].Value))
                                SupportedVersions.Add(nd.Attributes["ID"].Value, x.LastChild.Attributes["XMLVERSION"].Value);
                }
            }

        }
        
        private void DisplayVersion()
        {
            string ver = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
            this.Text = "ProsTE - " + ver;
        }

        // Loads all menu element icons
        private void LoadIcons()
        {
            // Both collections are cleared together, so a second call doesn't add icons twice;
            // this also drops the keyed images set in the designer.
            ilElements.Images.Clear();
            ImageIndexes.dImageIndexes.Clear();
            // Running position in ilElements across all folders; it counts every icon added, even
            // when its prefix was already mapped.
            int i = 0;
            string fld = Path.GetDirectoryName(Application.ExecutablePath) + "\\configuration";
            foreach (string dir in System.IO.Directory.GetDirectories(fld))
            {
                if (System.IO.Directory.Exists(dir+"\\images"))
                {
                    string[] filenames = System.IO.Directory.GetFiles(dir + "\\images", "*.ico");
                    foreach (string fnm in filenames)
                    {
                        // The numeric prefix of the file name is the key. For example, "08.
                        // Sensor.ico" maps 8 to the current position i. When two folders share a
                        // prefix, both icons are added but only the first position is kept. A name
                        // whose text before the first dot is not an integer makes int.Parse throw.
                        ilElements.Images.Add(new Icon(fnm));
                        string filename = Path.GetFileName(fnm);
                        int ind = int.Parse(filename.Substring(0, filename.IndexOf(".")));
                        if(!ImageIndexes.dImageIndexes.ContainsKey(ind))
                           ImageIndexes.dImageIndexes.Add(ind, i);
                        i++;
                    }
                }
            }
        }

        // Localize resource strings
        private void Translate()
        {
            MessageBoxManager.OK = Translations.Translate("MBOK");
            MessageBoxManager.Cancel = Translations.Translate("MBCANCEL");
            MessageBoxManager.Yes = Translations.Translate("MBYES");
            MessageBoxManager.No = Translations.Translate("MBNO");
            MessageBoxManager.Register();

            bNew.Text = Translations.Translate("NEW");
            bLoad.Text = Translations.Translate("LOAD");
            bSave.Text = Translations.Translate("SAVE");
            bSaveAs.Text = Translations.Translate("SAVEAS");
            bAdd.Text = Translations.Translate("ADD");
            bDelete.Text = Translations.Translate("DELETE");
            bSwap.Text = Translations.Translate("SWAP");
            bUpload.Text = Translations.Translate("UPLOAD");
            bDownLoad.Text = Translations.Translate("DOWNLOAD");
            bVerify.Text = Translations.Translate("VERIFY");
            bExit.Text = Translations.Translate("EXIT");
            bPropCancel.Text = Translations.Translate("CANCEL");
            // bPropSave shows the APPLY text, and bSelect gets SELECTNODES, which replaces its
            // "Save" text from the designer.
            bPropSave.Text = Translations.Translate("APPLY");
            bClock.Text = Translations.Translate("CLOCK");
            bSelect.Text = Translations.Translate("SELECTNODES");
            bHelp.Text = Translations.Translate("HELP");
            bSettings.Text = Translations.Translate("SETTINGS");
            bLanguages.Text = Translations.Translate("LANGUAGE");
            bLog.Text = Translations.Translate("LOG");
            bUpdate.Text = Translations.Translate("CHECKUPDATE");
        }

        // Create program property pages
        private void pInitPanels()
        {
            // Rebuilds the list from scratch: each page is built from its ELEMENT's OuterXml, and
            // CreateInterface is called before the page is stored.
            Tabs = new List<TTPropertyPage>();
            TTPropertyPage p;
            foreach (XmlNode el in ConfigXml.LastChild.SelectNodes("ELEMENT"))
            {
                p = new TTPropertyPage(el.OuterXml);
                p.CreateInterface();
                Tabs.Add(p);
            }
        }


        // Load root element tree
        private void LoadInitialTree()
        {
            // Replaces the whole tree with a fresh root from the factory and clears FileName, so
            // the next Save asks for a path.
            tvNetwork.Nodes.Clear();
            tvNetwork.Nodes.Add(TTObjectFactory.GetRootElement().treeNode);
            FileName = "";
        }

        // Display proper tree element with respect to the selected node
        private void DisplayProperPage()
        {
            // Does nothing when no node is selected. Otherwise it clears the tab control and adds
            // the first page whose ID equals the element's, scrolled to the top, then links the
            // page to the node and the element to the page. ReadPropertiesFromElement then reads
            // TabPages[0].Tag, so it depends on a matching page having been added.
            TreeNode node = tvNetwork.SelectedNode;
            if (node == null) return;
            
            TTTreeElement o = (TTTreeElement)node.Tag;
            tcProperties.TabPages.Clear();

            foreach (TTPropertyPage p in Tabs)
                if (p.ID == o.ID)
                {
                    // The page's first control is cast to Panel, so each page must hold a Panel as
                    // Controls[0].
                    p.page.Controls[0].SuspendLayout();
                    tcProperties.TabPages.Add(p.page);
                    ((Panel)(p.page.Controls[0])).VerticalScroll.Value = 0;
                    p.page.Controls[0].ResumeLayout();
                    p.node = node;
                    o.page = p;
                    break;
                }
            ReadPropertiesFromElement();
        }

        // display proper element buttons with respect to the selected node
        private void DisplayProperButtons()
        {
            // With no selection, the element and communication buttons are disabled, while file
            // buttons stay as they are. Otherwise the flags of the element drive them. bAdd,
            // bDelete and bSwap are invisible in the designer, but their state and drop-down items
            // are still kept up to date here.
            TreeNode node = tvNetwork.SelectedNode;
            if (node == null)
            {
                bAdd.Enabled = false;
                bDelete.Enabled = false;
                bSwap.Enabled = false;
                bUpload.Enabled = false;
                bDownLoad.Enabled = false;
                bVerify.Enabled = false;
                bClock.Enabled = false;
                bLog.Enabled = false;
            }
            else
            {
                TTTreeElement o = (TTTreeElement)node.Tag;
                bDelete.Enabled = o.CANDEL;
                bDownLoad.Enabled = o.CANCOMMUNICATE;
                bUpload.Enabled = o.CANCOMMUNICATE;
                bVerify.Enabled = o.CANCOMMUNICATE;
                bClock.Enabled = o.CANCOMMUNICATE;
                bLog.Enabled = o.CANCOMMUNICATE;

                bAdd.Enabled = o.Restrictions.Count > 0;
                // The drop-downs are cleared first so items of the previously selected node don't
                // remain; each item's Tag holds the ID string that the click handlers read.
                bAdd.DropDownItems.Clear();
                ToolStripMenuItem addItem;
                foreach (TTContainRestriction elem in o.Restrictions)
                {
                    addItem = new ToolStripMenuItem(elem.ID);
                    bAdd.DropDownItems.Add(addItem);
                    addItem.Click += new EventHandler(AddItemClick);
                    addItem.Tag = elem.ID;
                }

                bSwap.Enabled = o.CanChangeTo.Count > 0;
                bSwap.DropDownItems.Clear();
                ToolStripMenuItem changeItem;
                foreach (string elem in o.CanChangeTo)
                {
                    changeItem = new ToolStripMenuItem(elem);
                    bSwap.DropDownItems.Add(changeItem);
                    changeItem.Click += new EventHandler(ChangeItemClick);
                    changeItem.Tag = elem;
                }
            }

        }


        // change dropdown menu click
        void ChangeItemClick(object sender, EventArgs e)
        {
            // Changes the element in place: its ID becomes the chosen one, and PRODUCTNAME is
            // copied from a fresh element the factory builds for that ID, which also relabels the
            // tree node. The node keeps its children and its position.
            TTTreeElement nodeElement = (TTTreeElement)tvNetwork.SelectedNode.Tag;
            ToolStripMenuItem chngItem = (ToolStripMenuItem)sender;
            
            nodeElement.ID = (string)chngItem.Tag;
            TTTreeElement newElement = TTObjectFactory.GetElementById(nodeElement.ID, false);
            nodeElement.PRODUCTNAME = newElement.PRODUCTNAME;
            nodeElement.treeNode.Text = nodeElement.PRODUCTNAME;
        }

        // Add dropdown menu click
        void AddItemClick(object sender, EventArgs e)
        {
            ToolStripMenuItem addItem = (ToolStripMenuItem)sender;
            // The factory builds a new element for the ID stored in the item's Tag; its tree node
            // is appended under the selected node, which is then expanded to show it.
            TTTreeElement newElement = TTObjectFactory.GetElementById(addItem.Tag.ToString(), true);
            tvNetwork.SelectedNode.Nodes.Add(newElement.treeNode);
            tvNetwork.SelectedNode.Expand();
        }

        // message, asking for save changes
        private DialogResult ConfirmSave()
        {
            // Callers treat Cancel as abort, Yes as save first and No as discard.
            return MessageBox.Show( Translations.Translate("SAVECHANGES"), 
                                    Translations.Translate("CONFIRMATION"),
                                    MessageBoxButtons.YesNoCancel);
        }

         
        /// <summary>
        /// Delegates to the selected element, and returns true when nothing is selected; Save, Save
        /// as and Upload check it first.
        /// </summary>
        public bool AllowOperation()
        {
            if(tvNetwork.SelectedNode != null)
                return ((TTTreeElement)tvNetwork.SelectedNode.Tag).AllowOperation();
            return true;
        }
                

         /// <summary>
         /// Recursive, with the files of a folder before those of its subfolders. Example: a.xml in
         /// dir and b.xml in dir\sub give [dir\a.xml, dir\sub\b.xml].
         /// </summary>
         static List<string> GetAllXmlFilesInDir(string dir)
        {
            List<string> lst = new List<string>();
            lst.AddRange(System.IO.Directory.GetFiles(dir, "*.xml"));
            string[] directories = System.IO.Directory.GetDirectories(dir);
            foreach (string d in directories)
                lst.AddRange(GetAllXmlFilesInDir(d).ToArray());
            return lst;
        }

        /// <summary>
        /// First checks that the fixed required files exist relative to the executable's folder
        /// (modem_config.xml lies in config, not under configuration), then tries to parse every
        /// XML file under configuration and translation. Each failing path is one line of the
        /// message.
        /// </summary>
        string XmlDiagnostics()
        {
            StringBuilder sb = new StringBuilder();
            //Test important directory files
            string[] dirs = { "configuration", "translation"};
            string[] files ={  "configuration\\system\\config\\system.xml",
                             "config\\modem_config.xml",
                             "translation\\InterfaceTexts.xml",
                             "translation\\languages.xml"};
            string path = System.IO.Path.GetDirectoryName(Application.ExecutablePath) + "\\";
            foreach (string fnm in files)
                if (!System.IO.File.Exists(path + fnm))
                    sb.AppendLine(path + fnm);
            foreach (string directory in dirs)
            {
                //Test all files
                string[] filenames = GetAllXmlFilesInDir(path + directory).ToArray();
                foreach (string fnm in filenames)
                {
                    XmlDocument doc = new XmlDocument();
                    try
                    {
                        doc.Load(fnm);
                    }
                    catch
                    {
                        sb.AppendLine(fnm);
                    }
                }
            }
            if (sb.Length > 0)
            {
                CanStart = false;
                return "ERROR:\nThese files are corrupted or missing:\n" + sb.ToString() + "\n\n Application will be closed";
            }
            else
            {
                CanStart = true;
                return "";
            }
            
        }

        /// <summary>
        /// Reads AutoUpdate under the current user's Software\PROSTE key, creating the keys if
        /// absent. Only "1" turns it on; any other stored value turns it off. A missing value makes
        /// ToString on null throw, so the catch returns true, as it does for any registry error.
        /// </summary>
        private bool AutoUpdate()
        {
            try
            {
                Microsoft.Win32.RegistryKey keyCSU = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software");
                Microsoft.Win32.RegistryKey keySOFT = keyCSU.CreateSubKey("PROSTE");
                return keySOFT.GetValue("AutoUpdate").ToString() == "1";
            }
            catch
            {
                return true;
            }
        }


        private void fMain_Load(object sender, EventArgs e)
        {
            // Startup failed in the constructor, so nothing is built.
            if (!CanStart) return;  // aux done on diag
            Application.DoEvents();
                

            // Pages must exist before DisplayProperPage searches Tabs.
            pInitPanels();
            welcome.Progress();
            // A silent check: with false, failures and "no new version" show nothing. If the user
            // accepts an update, the application exits.
            if(AutoUpdate())
                CheckForUpdate(false);
            welcome.Progress();


            this.Visible = true;
            LoadInitialTree();
            welcome.Progress();
            tvNetwork.ExpandAll();
            DisplayProperPage();
            DisplayProperButtons();
            welcome.Progress();
            // Any failure while reading or parsing the command-line file shows INCORRECTFILE and
            // leaves the initial tree in place.
            if (InitialFilename != "")
            {
                try
                {
                    FileName = InitialFilename;
                    string XmlContent = File.ReadAllText(FileName);
                    TreeNode rootNode = TTObjectFactory.LoadTreeXml(XmlContent);
                    tvNetwork.Nodes.Clear();
                    tvNetwork.Nodes.Add(rootNode);
                    DisplayVersion();
                    this.Text = this.Text + " " + FileName;
                }
                catch
                {
                    MessageBox.Show(Translations.Translate("INCORRECTFILE"));
                }
            }            
            welcome.Progress();
            welcome.Hide();
            this.Visible = true;
        }

        /// <summary>
        /// The page is shown first, then the buttons, both for the newly selected node.
        /// </summary>
        private void tvNetwork_AfterSelect(object sender, TreeViewEventArgs e)
        {
            DisplayProperPage();
            DisplayProperButtons();
        }


        /// <summary>
        /// Asks for a path only when FileName is empty. A cancelled dialog returns false, which
        /// Load, New and closing use to abort. The whole tree from Nodes[0] is serialized by the
        /// factory and written, then the title is reset and the path appended.
        /// </summary>
        private bool SaveFile()
        {
            if (FileName == "")
            {
                if (sdMain.ShowDialog() == DialogResult.OK)
                    FileName = sdMain.FileName;
                else
                    return false;
            }
            TreeNode rootNode = tvNetwork.Nodes[0];
            XmlDocument doc = TTObjectFactory.GetTreeXml(rootNode);
            File.WriteAllText(FileName, doc.OuterXml);
            DisplayVersion();
            this.Text = this.Text + " " + FileName;
            return true;
        }

        private void bSave_Click(object sender, EventArgs e)
        {
            // Saving is refused when the selected element's AllowOperation says no.
            if (!AllowOperation()) return;
            SaveFile();
        }

        private void bLoad_Click(object sender, EventArgs e)
        {
            // A root with no children counts as nothing to lose, so no prompt is shown.
            if(tvNetwork.Nodes[0].Nodes.Count>0)
            {
                DialogResult res = this.ConfirmSave();
                if(res == DialogResult.Cancel) return;
                if(res == DialogResult.Yes)
                  if (!SaveFile())
                    return;
            }
            if (odMain.ShowDialog() == DialogResult.Cancel) return;
            try
            {
                // On a version mismatch the user decides; any answer but Yes cancels the load.
                if (!AreVersionsSupported(odMain.FileName))
                    if (MessageBox.Show(Translations.Translate("UNSUPPORTEDVERSIONS"), "", MessageBoxButtons.YesNo)
                        != DialogResult.Yes)
                        return;
                string XmlContent = File.ReadAllText(odMain.FileName);

                TreeNode rootNode = TTObjectFactory.LoadTreeXml(XmlContent);
                // The file name is taken only once the file has been read as a tree.
                FileName = odMain.FileName;
                tvNetwork.Nodes.Clear();
                tvNetwork.Nodes.Add(rootNode);
                // Clearing the selection before selecting the new root makes AfterSelect refresh
                // the page and buttons for the loaded tree.
                tvNetwork.SelectedNode = null;
                tvNetwork.SelectedNode = tvNetwork.Nodes[0];
                DisplayVersion();
                this.Text =this.Text+ " " +FileName;
            }
            catch 
            {
                // Covers the version check, the read and the parse; on failure the current tree
                // and FileName stay as they were.
                MessageBox.Show(Translations.Translate("INCORRECTFILE"));
            }    
        }

        private void bExit_Click(object sender, EventArgs e)
        {
            this.Close();
        }


        /// <summary>
        /// No prompt when startup failed or when the root has no children. Otherwise Cancel keeps
        /// the window open, No closes without saving, and Yes saves first.
        /// </summary>
        private void fMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (!CanStart)
            {
                e.Cancel = false;
                return;
            }
            if (tvNetwork.Nodes.Count == 0 || tvNetwork.Nodes[0].Nodes.Count == 0)
            {
                e.Cancel = false;
                return;
            }
            DialogResult res = this.ConfirmSave();
            e.Cancel = (res == DialogResult.Cancel);
            if (res == DialogResult.Yes)
            {
                // Overrides the earlier value: a cancelled save dialog keeps the window open.
                e.Cancel = !SaveFile();
            }
        }

        /// <summary>
        /// Delegates the download to the selected element.
        /// </summary>
        private void bDownload_Click(object sender, EventArgs e)
        {
            TTTreeElement curr = (TTTreeElement)tvNetwork.SelectedNode.Tag;
            curr.DownLoad();
        }

        private void bUpload_Click(object sender, EventArgs e)
        {
            // The upload is refused when the selected element disallows the operation.
            if (!AllowOperation()) return;
            TTTreeElement curr = (TTTreeElement)tvNetwork.SelectedNode.Tag;
            curr.Upload();
        }

        private void bVerify_Click(object sender, EventArgs e)
        {
            TTTreeElement curr = (TTTreeElement)tvNetwork.SelectedNode.Tag;
            curr.Verify();
        }

        /// <summary>
        /// Uses the same save prompt as Load, then a fresh root tree; LoadInitialTree clears
        /// FileName and DisplayVersion removes the file from the title.
        /// </summary>
        private void bNew_Click(object sender, EventArgs e)
        {
            if (tvNetwork.Nodes[0].Nodes.Count > 0)
            {
                DialogResult res = this.ConfirmSave();
                if (res == DialogResult.Cancel) return;
                if (res == DialogResult.Yes)
                    if (!SaveFile())
                        return;
            }
            LoadInitialTree();
            DisplayVersion();
        }

        private void uploadToolStripMenuItem_Click(object sender, EventArgs e)
        {
            TTTreeElement curr = (TTTreeElement)tvNetwork.SelectedNode.Tag;
            curr.Upload();
        }

        private void downloadToolStripMenuItem_Click(object sender, EventArgs e)
        {
            TTTreeElement curr = (TTTreeElement)tvNetwork.SelectedNode.Tag;
            curr.DownLoad();
        }

        private void verifyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            TTTreeElement curr = (TTTreeElement)tvNetwork.SelectedNode.Tag;
            curr.Verify();
        }

        // click on apply button on current element
        public void ApplyPropertyChanges()
        {
            // The shown page sits in TabPages[0], and its Tag is taken to be the TTPropertyPage;
            // its values are written into the selected node.
            TTPropertyPage prop = (TTPropertyPage)tcProperties.TabPages[0].Tag;
            prop.ApplyPropertyChanges(tvNetwork.SelectedNode);
        }

        // displays current element variables on form
        public void ReadPropertiesFromElement()
        {
            // The opposite direction to ApplyPropertyChanges: the selected element fills the shown
            // page through GetValues.
            TTPropertyPage prop = (TTPropertyPage)tcProperties.TabPages[0].Tag;
            TTTreeElement elem = (TTTreeElement)tvNetwork.SelectedNode.Tag;
            elem.GetValues(prop);       
        }

        // creates unique names of variables
        public string GetFullPath(XmlNode Node)
        {
            // Walks up through ParentNode, prepending each name and skipping names that start with
            // '#', such as #document or #text. Example: for B in <A><B/></A> the result is "A/B/",
            // and a text node inside B also gives "A/B/".
            XmlNode parent = Node;
            string fullPath = "";
            while (parent != null)
            {
                if(parent.Name[0] != '#')
                fullPath = parent.Name+"/"+fullPath;
                parent = parent.ParentNode;
            }
            return fullPath;        
        }
        
        // creates unique names of variables
        public string GetFullPath(XmlAttribute Attr)
        {
            // Starts from the owner element and ends with the attribute. Example: id on B in <A><B
            // id=""/></A> gives "A/B/@id".
            XmlNode parent = Attr.OwnerElement;
            string fullPath = "@"+Attr.Name;
            while (parent != null)
            {
                if (parent.Name[0] != '#')
                    fullPath = parent.Name + "/" + fullPath;
                parent = parent.ParentNode;
            }
            return fullPath;
        }
        
        // fills hashtable with new unique variables
        public void GetNewXmlElements(XmlNode Node, ref StringDictionary NewTags)
        {
            // Recursively adds the path of each attribute and each child node as a key with an
            // empty value; existing keys are kept. StringDictionary stores keys in lower case, so
            // paths that differ only in case count as one, and a text node adds nothing new
            // because its path equals its parent's.
            string nm;
            if (Node.Attributes != null)
                foreach (XmlAttribute nd in Node.Attributes)
                {
                    nm = GetFullPath(nd);
                    if (!NewTags.ContainsKey(nm))
                        NewTags.Add(nm, "");
                }

            if (Node.ChildNodes != null)
                foreach (XmlNode nd in Node.ChildNodes)
                {
                    nm = GetFullPath(nd);

                    if (!NewTags.ContainsKey(nm))
                        NewTags.Add(nm, "");
                    GetNewXmlElements(nd, ref NewTags);
                }
        }

        // click on apply button in program properties page
        private void bPropSave_Click(object sender, EventArgs e)
        {
            // Applies the page's values to the selected node.
            ApplyPropertyChanges();
        }


        private void bDelete_Click(object sender, EventArgs e)
        {
            // Removes the selected node and its whole subtree without asking.
            TreeNode delNode = tvNetwork.SelectedNode; 
            // delete from tree
            tvNetwork.SelectedNode.Remove();
        }

        /// <summary>
        /// Always asks for a path, and a cancelled dialog leaves FileName unchanged. The chosen
        /// path then becomes FileName for later Saves, and the tree is written as in SaveFile.
        /// </summary>
        private void bSaveAs_Click(object sender, EventArgs e)
        {
            if (!AllowOperation()) return;
            if (sdMain.ShowDialog() == DialogResult.OK)
                FileName = sdMain.FileName;
            else
                return;
            TreeNode rootNode = tvNetwork.Nodes[0];
            XmlDocument doc = TTObjectFactory.GetTreeXml(rootNode);
            File.WriteAllText(FileName, doc.OuterXml);
            DisplayVersion();
            this.Text = this.Text + " " + FileName;
        }

        private void tvNetwork_BeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            e.Cancel = false;
            // With no page shown, or a page without a TTPropertyPage Tag, the selection always
            // proceeds.
            if (tcProperties.TabPages.Count == 0) return;
            TTPropertyPage prop = (TTPropertyPage)tcProperties.TabPages[0].Tag;
            if (prop == null)
                return;
                    
            if (prop.IsChanged())
            {
                // Yes applies the edits to the node being left. No has no case, so the selection
                // moves without applying. Cancel clears the changed flag and keeps the current
                // node selected.
                switch (MessageBox.Show(Translations.Translate("APPLYCHANGES"),
                                        Translations.Translate("CONFIRMATION"),
                                        MessageBoxButtons.YesNoCancel))
                {
                    case DialogResult.Yes:
                        ApplyPropertyChanges();
                        e.Cancel = false;
                        break;
                    case DialogResult.Cancel:
                        prop.NotChanged();
                        e.Cancel = true;
                        break;
                }

            }
        }

        private void bPropCancel_Click(object sender, EventArgs e)
        {
            // Rebuilds the page from the element's stored values, which discards unapplied edits.
            DisplayProperPage();
        }

        private void contextMenuStrip1_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Each opening replaces the designer items with one fixed item.
            contextMenuStrip1.Items.Clear();
            ToolStripMenuItem item = new ToolStripMenuItem("test test test");
            contextMenuStrip1.Items.Add(item);
        }

        /// <summary>
        /// Offers the selected node and its siblings with the same element ID in fSelectNodes; on
        /// OK, the current page's values are applied to each checked node. The element and page are
        /// read before the root check.
        /// </summary>
        void ApplyOnSelectedNodes()
        {
                TTTreeElement Elem = (TTTreeElement)tvNetwork.SelectedNode.Tag;
                TTPropertyPage propPage = (TTPropertyPage)tcProperties.TabPages[0].Tag;

                string ID = Elem.ID;
                fSelectNodes f = new fSelectNodes();
                TreeNode node;
                // Only siblings of the selected node with the same element ID are offered; the root
                // has none.
                if (tvNetwork.SelectedNode.Parent == null)
                    return;
                // The selected node is itself among its parent's nodes, so it is offered too.
                foreach (TreeNode n in tvNetwork.SelectedNode.Parent.Nodes)
                {
                    node = (TreeNode)n;
                    if (((TTTreeElement)node.Tag).ID == ID)
                        f.AddNode(node);
                }
                DialogResult r = f.ShowDialog();
                if (r == DialogResult.OK)
                {
                    foreach (TreeNode n in f.checkedNodes)
                    {
                        node = (TreeNode)n;
                        propPage.ApplyPropertyChanges(node);
                    }
                }
        }
        
        /// <summary>
        /// Delegates fetching the log to the selected element.
        /// </summary>
        private void bLog_Click(object sender, EventArgs e)
        {
            TTTreeElement curr = (TTTreeElement)tvNetwork.SelectedNode.Tag;
            curr.GetLog();

        }

        /// <summary>
        /// Delegates setting the clock to the selected element.
        /// </summary>
        private void bClock_Click(object sender, EventArgs e)
        {
            TTTreeElement curr = (TTTreeElement)tvNetwork.SelectedNode.Tag;
            curr.SetClock();
        }

        private void bSelect_Click(object sender, EventArgs e)
        {
            TTPropertyPage prop = (TTPropertyPage)tcProperties.TabPages[0].Tag;
            // Copying to other nodes is refused while edits are unapplied, so the values copied
            // are those already applied to the selected node.
            if (prop.IsChanged())
            {
                MessageBox.Show(Translations.Translate("APPLYFIRST"));
                return;
            }
            ApplyOnSelectedNodes();
        }

        private void bHelp_Click(object sender, EventArgs e)
        {
            // Opens the main.html topic inside help.chm through the factory.
            TTObjectFactory.ShowHelp("main.html", "help.chm");
        }

        private void bLanguages_Click(object sender, EventArgs e)
        {
            fLanguage fl = new fLanguage();
            // Restarting runs the constructor again, which translates all texts in the newly
            // chosen language; cancelling keeps the current language.
            if (fl.ShowDialog() == DialogResult.OK)
            {
                Application.Restart();
            }
        }

        // update function
        bool HasNewVer(string myVer, string siteVer)
        {
            string[] arrMyVer = myVer.Split('.');
            string[] arrSiteVer = siteVer.Split('.');
            for (int i = 0; i < 4; i++)
            {
                if (int.Parse(arrSiteVer[i]) > int.Parse(arrMyVer[i]))
                {
                    return true;
                }
                else if (int.Parse(arrSiteVer[i]) < int.Parse(arrMyVer[i]))
                {
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// ShowInfo is true for the Update button, which reports failures and "no new version", and
        /// false at startup, which stays silent. It downloads the update-info XML, reads VERSION
        /// and DOWNLOADURL from PROSTEUPDATEINFO, and if the site version is newer asks through
        /// fUpdateInfo. It then opens the download address and exits.
        /// </summary>
        private void CheckForUpdate(bool ShowInfo)
        {

            string myver = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();

            string siteVer = "";
            

            System.Net.WebClient wc = new System.Net.WebClient();

            string lang = TTLanguages.Languages[TTLanguages.SelectedIndex].ShortName;

            string updateInfoLocation = System.Configuration.ConfigurationManager.AppSettings["TORTABEX_WEBSERVER_UPDATE_INFO_PAGE"];
            // A language-specific key such as TORTABEX_WEBSERVER_UPDATE_INFO_PAGE_ plus the short
            // language name overrides the general update page.
            if (System.Configuration.ConfigurationManager.AppSettings["TORTABEX_WEBSERVER_UPDATE_INFO_PAGE_" + lang] != null)
                updateInfoLocation = System.Configuration.ConfigurationManager.AppSettings["TORTABEX_WEBSERVER_UPDATE_INFO_PAGE_" + lang];

            string url = "";
            System.Xml.XmlDocument xdoc = new System.Xml.XmlDocument();
            // With no resolver, external resources that the downloaded document refers to are not
            // fetched.
            xdoc.XmlResolver = null;
            try
            {
                xdoc.LoadXml(wc.DownloadString(updateInfoLocation));
                System.Xml.XmlNode nd = xdoc.SelectSingleNode("PROSTEUPDATEINFO");
                siteVer = nd.Attributes["VERSION"].Value.ToString();
                url = nd.Attributes["DOWNLOADURL"].Value.ToString();
            }
            catch
            {
                // Any failure lands here: a missing setting, a network error, bad XML or a missing
                // attribute.
                if (ShowInfo)
                    System.Windows.Forms.MessageBox.Show(Translations.Translate("CANNOTOPENDOWNLOADPAGE"));
                return;
            }

            if (!HasNewVer(myver, siteVer))
            {
                if (ShowInfo)
                    System.Windows.Forms.MessageBox.Show(Translations.Translate("NONEWVERSION"));
                return;
            }

            fUpdateInfo fui = new fUpdateInfo(siteVer, myver);
            if (fui.ShowDialog() != DialogResult.OK)
                return;

            Uri downloadUri;
            // A download address that is not absolute, or not http or https, ends the check
            // silently without exiting.
            if (!Uri.TryCreate(url, UriKind.Absolute, out downloadUri)
                || (downloadUri.Scheme != Uri.UriSchemeHttp && downloadUri.Scheme != Uri.UriSchemeHttps))
                return;
            
            // Hands the address to the shell's default handler, then closes the application.
            System.Diagnostics.Process.Start(url);
            Application.Exit();
        }

        private void bUpdate_Click(object sender, EventArgs e)
        {
            CheckForUpdate(true);
        }

        private void toolStripButton1_Click(object sender, EventArgs e)
        {
            CustomForms.fCA62SEArmDisarm fca = new CustomForms.fCA62SEArmDisarm();
            fca.ShowDialog();
        }

        private void bSettings_Click(object sender, EventArgs e)
        {
            // Opens the settings dialog modally; nothing here reads its result.
            fSettings sett = new fSettings();
            sett.ShowDialog();
        }

        /// <summary>
        /// Selects each node in turn, which raises BeforeSelect and AfterSelect. It then shows the
        /// node's text, lets the UI update, applies the shown page to the node and recurses
        /// depth-first into its children.
        /// </summary>
        private void TestApply(TreeNode node)
        {
            tvNetwork.SelectedNode = node;
            MessageBox.Show(node.Text);
            Application.DoEvents();
            this.ApplyPropertyChanges();
            foreach (TreeNode child in node.Nodes)
            {
               this.TestApply(child);
            }
        }
        private void toolStripButton1_Click_1(object sender, EventArgs e)
        {
            // Starts at the root's first child, so only that subtree is visited; the button is
            // hidden in the designer.
            TestApply(tvNetwork.Nodes[0].Nodes[0]);
            MessageBox.Show("OK");
        }
    }  
}
