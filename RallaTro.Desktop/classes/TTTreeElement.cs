using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using System;
using RallaTro.Desktop.CustomForms;

namespace RallaTro.Desktop.classes
{
    /// <summary>
    /// Tree element
    /// </summary>
    public class TTTreeElement
    {
        /// <summary>
        /// Element ID
        /// </summary>
        public string ID;

        public string XMLVersion = "";

        /// <summary>
        /// Set to true when element is automatically added.
        /// </summary>
        public bool AUTOCREATE;

        /// <summary>
        /// Can the element be deleted?
        /// </summary>
        public bool CANDEL;

        /// <summary>
        /// Can the element be added?
        /// </summary>
        public bool CANADD;

        /// <summary>
        /// Can this item communicate? When true, context menu for communication will be made.
        /// </summary>
        public bool CANCOMMUNICATE;

        /// <summary>
        /// Product name
        /// </summary>
        public string PRODUCTNAME;

        /// <summary>
        /// Additional params that can be used for validation and generating of xml and called methods.
        /// </summary>
        public string ADDITIONALPARAMS;

        /// <summary>
        /// Unique groups. Used for checking that some fields are unique in a single unit of measurment. meter / concetrator . ...
        /// </summary>
        public List<UniqueGroup> UniqueGroups = new List<UniqueGroup>();

        /// <summary>
        /// Communication settings. Port name ; baud rate ; parity, ....
        /// </summary>
        public string CommSettings;

        /// <summary>
        /// Expand by default?
        /// </summary>
        public bool EXPAND;

        /// <summary>
        /// How many elements must be created automatically
        /// </summary>
        public int AUTOCREATECOUNT;

        /// <summary>
        /// Page for editing properties of element.
        /// </summary>
        public TTPropertyPage page;

        /// <summary>
        /// Help key
        /// </summary>
        public string Help;

        public string HelpFile;

        /// <summary>
        /// Windows tree node for element. Used for designing tree.
        /// </summary>
        public TreeNode treeNode;

        /// <summary>
        /// Conext menu for element. Different children has included different options ....
        /// </summary>
        public ContextMenuStrip menu;

        /// <summary>
        /// What elements can add as children.
        /// </summary>
        public List<TTContainRestriction> Restrictions;

        /// <summary>
        /// All element properties. Signal, password, modbus address ....
        /// </summary>
        public List<TTElementProperties> Properties;

        /// <summary>
        /// What elements it can switch ( lux- to lux+ )
        /// </summary>
        public List<string> CanChangeTo;

        /// <summary>
        /// Read xml that includes commandes for reading blocks.
        /// </summary>
        public string ReadXml;
        
        /// <summary>
        /// Write xml that includes commands for writing blocks of data.
        /// </summary>
        public string WriteXml;

        /// <summary>
        /// Log xml that includes commands for obtaining log.
        /// </summary>
        public string LogXml;

        /// <summary>
        /// Set time (clock)
        /// </summary>
        public string TimeXml;

        /// <summary>
        /// Device class that represents communication implementation.
        /// </summary>
        public string DeviceClass;

        /// <summary>
        /// Base path to files - media for help and report.
        /// </summary>
        public string BasePath;

        public string RemoteManagement;


        /// <summary>
        /// Constructor. Created from xml, recursively passes inside of xml (all children).
        /// </summary>
        /// <param name="Node">Xml node.</param>
        /// <param name="createAuto">If true, automatically added children are created.</param>
        public TTTreeElement( XmlNode Node, bool createAuto )
        {

            // ID, PRODUCTNAME, BASEPATH and IMAGEINDEX are required attributes; if any is missing,
            // the indexer returns null and this throws. Optional flags count as true only when
            // their value is exactly "1".
            ID = Node.Attributes[ "ID" ].Value;

            if ( Node.Attributes[ "AUTOCREATE" ] != null )
                AUTOCREATE = Node.Attributes[ "AUTOCREATE" ].Value == "1";

            if ( Node.Attributes[ "CANDEL" ] != null )
                CANDEL = Node.Attributes[ "CANDEL" ].Value == "1";

            if ( Node.Attributes[ "CANADD" ] != null )
                CANADD = Node.Attributes[ "CANADD" ].Value == "1";

            if ( Node.Attributes[ "CANCOMMUNICATE" ] != null )
                CANCOMMUNICATE = Node.Attributes[ "CANCOMMUNICATE" ].Value == "1";

            if ( Node.SelectSingleNode( "ADDITIONALPARAMS" ) != null )
                ADDITIONALPARAMS = Node.SelectSingleNode( "ADDITIONALPARAMS" ).OuterXml;

            if ( Node.SelectSingleNode("UNIQUEGROUPS") != null)
            {
                foreach ( XmlNode uniqueGroupXmlNode in Node.SelectNodes( "UNIQUEGROUPS/UNIQUEGROUP" ) )
                {
                    UniqueGroups.Add( UniqueGroup.CreateFromXml( uniqueGroupXmlNode ) );
                }
            }

            PRODUCTNAME = Node.Attributes[ "PRODUCTNAME" ].Value;

            // Elements expand by default; only an explicit EXPAND value other than "1" keeps them
            // collapsed.
            if ( Node.Attributes[ "EXPAND" ] != null )
                EXPAND = Node.Attributes[ "EXPAND" ].Value == "1";
            else
                EXPAND = true;

            if ( Node.Attributes[ "READXML" ] != null )
                ReadXml = Node.Attributes[ "READXML" ].Value;
            else
                ReadXml = "";

            BasePath = Node.Attributes[ "BASEPATH" ].Value;

            if ( Node.Attributes[ "WRITEXML" ] != null )
            {
                WriteXml = Node.Attributes[ "WRITEXML" ].Value;

                // read xml version from write xml
                var path = BasePath + "readwrite\\" + WriteXml;

                if ( File.Exists( path ) )
                {
                    XmlDocument docWrite = new XmlDocument();

                    docWrite.Load( path );

                    // LastChild is used as the root element, which assumes nothing such as a
                    // comment follows the root in the file.
                    if ( docWrite.LastChild.Attributes[ "XMLVERSION" ] != null )
                        XMLVersion = docWrite.LastChild.Attributes[ "XMLVERSION" ].Value;
                }
            }
            else
                WriteXml = "";

            if ( Node.Attributes[ "TIMEXML" ] != null )
                TimeXml = Node.Attributes[ "TIMEXML" ].Value;
            else
                TimeXml = "";

            if ( Node.Attributes[ "DEVICE" ] != null )
                DeviceClass = Node.Attributes[ "DEVICE" ].Value;
            else
                DeviceClass = "";

            if ( Node.Attributes[ "LOGXML" ] != null )
                LogXml = Node.Attributes[ "LOGXML" ].Value;
            else
                LogXml = "";

            if ( Node.Attributes[ "HELP" ] != null )
                Help = Node.Attributes[ "HELP" ].Value;
            else
                Help = "";

            if ( Node.Attributes[ "HELPFILE" ] != null )
                HelpFile = Node.Attributes[ "HELPFILE" ].Value;
            else
                HelpFile = "help.chm";

            // Defaults to one automatically created instance; a non-numeric value makes int.Parse
            // throw.
            if ( Node.Attributes[ "AUTOCREATECOUNT" ] != null )
                AUTOCREATECOUNT = int.Parse( Node.Attributes[ "AUTOCREATECOUNT" ].Value );
            else
                AUTOCREATECOUNT = 1;

            if ( Node.Attributes[ "REMOTEMANAGEMENT" ] != null )
                RemoteManagement = Node.Attributes[ "REMOTEMANAGEMENT" ].Value;
            else
                RemoteManagement = "";

            Restrictions = new List<TTContainRestriction>();

            foreach ( XmlNode node in Node.SelectNodes( "CONTAINS/ELEMENT" ) )
            {
                Restrictions.Add( new TTContainRestriction( node.OuterXml ) );
            }

            // Properties are read before the tree node and menu are built, since the recursive
            // child creation below may rely on a fully loaded element.
            Properties = GetAllSubProperties( Node );

            XmlNodeList listChange = Node.SelectNodes( "CHANGE/ELEMENT" );

            CanChangeTo = new List<string>();

            foreach ( XmlNode element in listChange )
                CanChangeTo.Add( element.Attributes[ "ID" ].Value );

            treeNode = new TreeNode( PRODUCTNAME );

            treeNode.ImageIndex = GetImageIndex( Node.Attributes[ "IMAGEINDEX" ].Value );

            treeNode.SelectedImageIndex = treeNode.ImageIndex;

            //set reference to "this" TTTreeElement
            //use it in event handlers to get to original element's treenode
            treeNode.Tag = this;

            CreateMenu();

            // Auto children are created last, once Restrictions and treeNode are in place, because
            // the creation step enumerates the restrictions and adds nodes under treeNode.
            if ( createAuto )
                CreateAutoSubElements();


        }

        /// <summary>
        /// Maps the numeric IMAGEINDEX through the ImageIndexes table; unknown keys return -1. A
        /// non-numeric value throws.
        /// </summary>
        private int GetImageIndex( string imageIndex )
        {
            int key = int.Parse( imageIndex );

            if ( ImageIndexes.dImageIndexes.ContainsKey( key ) )
                return ImageIndexes.dImageIndexes[ key ];

            return -1; 
        }

        /// <summary>
        /// Recursively gets all properties and their children.
        /// </summary>
        /// <param name="parentNode">Xml node for reading.</param>
        private List<TTElementProperties> GetAllSubProperties(XmlNode parentNode) {

			List<TTElementProperties> list = new List<TTElementProperties>();

			foreach (XmlNode node in parentNode.SelectNodes("PROPERTIES/PROPERTY")) {
				string ID = node.Attributes["ID"].Value;
				int SIZE = int.Parse(node.Attributes["SIZE"].Value);
				string TYPE = node.Attributes["TYPE"].Value;

				TTElementProperties o = new TTElementProperties(ID, SIZE, TYPE, node);
				list.Add(o);

                // For a TAB property only the first TABS/TAB child is searched, and its properties
                // are flattened into the same list after the TAB entry, so IDs have to be unique
                // across tabs.
                if (TYPE == "TAB")
                {
                    list.AddRange(GetAllSubProperties(node.SelectSingleNode("TABS/TAB[1]")));

               }
			}

			return list;

		}

        /// <summary>
        /// Do preparation for context menu activation.
        /// </summary>
        private void CreateMenu() {

			menu = new ContextMenuStrip();

            menu.Tag = treeNode;
			treeNode.ContextMenuStrip = menu;
			menu.Opening += menu_Opening;

		}

        /// <summary>
        /// Context menu is needed right before it is opened.
        /// </summary>
        private void menu_Opening(object sender, System.ComponentModel.CancelEventArgs e) {
			// Selecting the node before building the menu makes the right-clicked element the
			// selected one, so its property page is current when a menu action runs.
			treeNode.TreeView.SelectedNode = treeNode;
			// The menu is rebuilt each time it opens because the available items depend on the
			// current state, such as the parent's counts and the communication settings.
			menu.Items.Clear();
			DesignMenu();
			// An empty menu is cancelled so that no blank popup appears.
			e.Cancel = menu.Items.Count == 0;

		}

        /// <summary>
        /// Recursively creates all automatically added object deeper in tree levels.
        /// </summary>
        private void CreateAutoSubElements() {

			// Each auto element is fetched twice: first to read AUTOCREATECOUNT, then once per
			// copy, so every copy is a separate instance. IDs the factory returns null for are
			// skipped.
			foreach (TTContainRestriction node in Restrictions) {
				TTTreeElement child = TTObjectFactory.GetAutoElementById(node.ID);

				if (child != null ) {
					for (int i = 0; i < child.AUTOCREATECOUNT; ++i) {
						TTTreeElement tte = TTObjectFactory.GetAutoElementById(node.ID);
							

						// The node has to be added to the parent before NumerateName, since
						// numbering depends on its Index within the parent.
						treeNode.Nodes.Add(tte.treeNode);
                        tte.NumerateName();
					}
				}
			}

			if(EXPAND) {
				treeNode.Expand();
			}
		}

		/// <summary>
		/// Prepare menu for this element according to its properties.
		/// </summary>
		private void DesignMenu() {

			if (Restrictions.Count > 0) {
				ToolStripMenuItem mAdd = new ToolStripMenuItem(Translations.Translate("ADD"));
				menu.Items.Add(mAdd);

				List<ToolStripMenuItem> l = new List<ToolStripMenuItem>();

				foreach (TTContainRestriction node in Restrictions) {
                    // A child type is left out of the Add menu when its definition lacks CANADD or
                    // has it set to "0".
                    if (TTObjectFactory.GetElementAttribute(node.ID, "CANADD", "0") == "0")
                    {
                        continue;
                    }
					ToolStripMenuItem miAdd = new ToolStripMenuItem(TTObjectFactory.GetElementAttribute(node.ID, "PRODUCTNAME", ""));
					l.Add(miAdd);
					miAdd.Click += AddClick;
					miAdd.Tag = node.ID;
				}
				l.Sort(new MenuItemComparer());

				foreach (ToolStripMenuItem mi in l)
					mAdd.DropDownItems.Add(mi);

				// If every allowed child was filtered out, the empty "Add" entry is removed again.
				if (mAdd.DropDownItems.Count == 0)
					menu.Items.Remove(mAdd);
			}

			if (CANDEL) {
				ToolStripMenuItem mDel = new ToolStripMenuItem(Translations.Translate("DELETE"));
				menu.Items.Add(mDel);
				mDel.Click += DelClick;
				mDel.Tag = treeNode;
			}

			if (CanChangeTo.Count > 0) {

				ToolStripMenuItem mSwap = new ToolStripMenuItem(Translations.Translate("SWAP"));
				menu.Items.Add(mSwap);

				foreach (string id in CanChangeTo) {
					// Copied to a local so each menu item's Tag keeps its own ID.
					string element = id;
					ToolStripMenuItem miSwap = new ToolStripMenuItem(TTObjectFactory.GetElementAttribute(element, "PRODUCTNAME", ""));
					mSwap.DropDownItems.Add(miSwap);
					miSwap.Click += ChangeClick;
					miSwap.Tag = element;
				}

				//SWAPALL : only siblings (same parent,  no searching up or down))
                
				ToolStripMenuItem mSwapAll = new ToolStripMenuItem(Translations.Translate("SWAPALL"));
				menu.Items.Add(mSwapAll);

                foreach ( string id in CanChangeTo )
                {
					string element = id;
					ToolStripMenuItem miSwapAll = new ToolStripMenuItem(TTObjectFactory.GetElementAttribute(element, "PRODUCTNAME", ""));
					mSwapAll.DropDownItems.Add(miSwapAll);
					miSwapAll.Click += ChangeAllClick;
					miSwapAll.Tag = element;
				}
			}

			if (CANCOMMUNICATE) {
				//if device and communication exists ...
				if (WriteXml != "") {
					ToolStripMenuItem mWriteUpload = new ToolStripMenuItem(Translations.Translate("UPLOAD"));
					menu.Items.Add(mWriteUpload);
					mWriteUpload.Click += UploadClick;
				}

				if (ReadXml != "") {
					ToolStripMenuItem mReadDownload = new ToolStripMenuItem(Translations.Translate("DOWNLOAD"));
					menu.Items.Add(mReadDownload);
					mReadDownload.Click += DownloadClick;

					ToolStripMenuItem mVerify = new ToolStripMenuItem(Translations.Translate("VERIFY"));
					menu.Items.Add(mVerify);
					mVerify.Click += VerifyClick;
				}

				if (TimeXml != "") {
					ToolStripMenuItem mReadDownload = new ToolStripMenuItem(Translations.Translate("CLOCK"));
					menu.Items.Add(mReadDownload);
					mReadDownload.Click += SetClockClick;
				}

				if (LogXml != "") {
					ToolStripMenuItem mLog = new ToolStripMenuItem(Translations.Translate("LOG"));
					menu.Items.Add(mLog);
					mLog.Click += GetLogClick;
				}

				if (RemoteManagement != "") {
					ToolStripMenuItem mLog = new ToolStripMenuItem(Translations.Translate("REMOTEMANAGEMENT"));
					menu.Items.Add(mLog);
					mLog.Click += miRemoteManagement_Click;
				}

			}

			ToolStripMenuItem mHelp = new ToolStripMenuItem(Translations.Translate("HELP"));
			menu.Items.Add(mHelp);
			mHelp.Click += HelpClick;

		}

        /// <summary>
        /// Shows remote management window.
        /// </summary>
		private void miRemoteManagement_Click(object sender, EventArgs e) {
			// The form type named by RemoteManagement is created by reflection from this assembly
			// and must derive from TTCustomForm.
			var assembly = System.Reflection.Assembly.Load("RallaTro.Desktop");

			TTCustomForm fForm = (TTCustomForm)Activator.CreateInstance(assembly.GetType(RemoteManagement));

            if ( CommSettings != null )
                fForm.CommSettings = CommSettings;

			fForm.BasePath = BasePath;
			fForm.HelpFile = HelpFile;

			fForm.ShowDialog();

			// Whatever connection settings the form ends with are kept for the next dialog,
			// including any the user edited.
			CommSettings = fForm.CommSettings;
		}

        /// <summary>
        /// Handle change of all items of same type on the same level.
        /// </summary>
        private void ChangeAllClick(object sender, EventArgs e) {

            string id = this.ID;

            fSelectNodes dlg = new fSelectNodes();

            // Only direct siblings under the same parent are offered, matching by current ID; this
            // assumes the element has a parent, and every sibling's Tag must hold a TTTreeElement
            // or the cast throws.
            foreach (TreeNode node in treeNode.Parent.Nodes)
            {
                
                TreeNode tn = (TreeNode)node;

                //search all elements that are same
                if (((TTTreeElement)tn.Tag).ID == id)
                    dlg.AddNode(tn);
            }

            DialogResult dr = dlg.ShowDialog();

            if (dr != DialogResult.OK)
                return;


            TTTreeElement tet = null;

            //And swap all selected treenodes (returned as a list)

            foreach (TreeNode node in dlg.checkedNodes)
            {
                TreeNode tn = node;

                TTTreeElement old = (TTTreeElement)tn.Tag;
                // The old element's ID is overwritten with the target ID before it is replaced;
                // the old object is then detached, so this only feeds the factory call below.
                old.ID = (string)((ToolStripMenuItem)sender).Tag;

                TTTreeElement newElement = TTObjectFactory.GetElementById(old.ID, true);

                //find parent and index of item, where tree element will be at the end of serialization 
                int idx = old.treeNode.Index;
                TreeNode tp = old.treeNode.Parent;

                old.treeNode.Remove();

                // Reinserting at the saved index keeps the swapped element in the same position,
                // which preserves its order when the tree is serialized.
                tp.Nodes.Insert(idx, newElement.treeNode);

                newElement.treeNode.Text = string.Format("{0}. {1}", newElement.treeNode.Index + 1, newElement.PRODUCTNAME);
                tet = newElement;
            }

            // When no node was checked in the dialog, nothing was swapped and there is no element
            // to select or apply.
            if (tet == null)
                return;

            // Only the last swapped element is selected and has its page applied; selecting it
            // first is what makes its page the current one.
            tet.treeNode.TreeView.SelectedNode = tet.treeNode;
            tet.page.ApplyPropertyChanges( tet.treeNode );


        }

        /// <summary>
        /// Show help click handler
        /// </summary>
        private void HelpClick( object sender, EventArgs e ) {
            ShowHelp();
        }

        private void GetLogClick(object sender, EventArgs e) {
            GetLog();
        }

        private void SetClockClick(object sender, EventArgs e) {
            SetClock();
        }

        /// <summary>
        /// Verify click handler
        /// </summary>
        private void VerifyClick(object sender, EventArgs e) {
            Verify();
        }

        /// <summary>
        /// Download click handler
        /// </summary>
        private void DownloadClick(object sender, EventArgs e) {
            DownLoad();
        }

        /// <summary>
        /// Upload click handler
        /// </summary>
        private void UploadClick(object sender, EventArgs e)
        {
            if (AllowOperation())
                Upload();
        }

        /// <summary>
        /// Depth-first scan for duplicate values. usedCodes maps each value seen so far to the full
        /// path of the first node holding it; when a value repeats, both the first holder and the
        /// current node are added once each to resultList. A property that is not found counts as
        /// the empty string, and values listed in IgnoreValues never take part.
        /// </summary>
        private void GetAllElementsFromUniqueGroup(TreeNode rootNode, UniqueGroup uniqueGroup, List<string> resultList, SortedDictionary<string, string> usedCodes)
        {
            // search all elements whose properties have to be unique and compare them; stop when two equal values are found

            foreach ( UniqueGroupItem uniqueGroupItem in uniqueGroup.UniqueGroupItems )
            {
                if ( uniqueGroupItem.ElementName == ( rootNode.Tag as TTTreeElement ).ID )
                {
                    string value = "";

                    // find property value
                    foreach ( TTElementProperties elementProperty in ( rootNode.Tag as TTTreeElement ).Properties )
                    {
                        if ( elementProperty.ID == uniqueGroupItem.PropertyName )
                        {

                            value = elementProperty.GetStringData();
                            break;
                        }

                    }

                    if ( uniqueGroup.IgnoreValues.IndexOf(value) == -1 )
                    {
                        if ( usedCodes.ContainsKey( value ) )
                        {
                            if ( resultList.IndexOf( usedCodes[ value ] ) == -1 )
                            {
                                resultList.Add( usedCodes[ value ] );
                            }

                            if ( resultList.IndexOf( rootNode.FullPath ) == -1 )
                                resultList.Add( rootNode.FullPath );

                        }
                        else
                            usedCodes.Add( value, rootNode.FullPath );
                    }
                }
            }

            // Stops descending as soon as any duplicate is found, so at most the first clash in
            // depth-first order is reported, plus any other clashes on the same node.
            if ( resultList.Count > 0 )
                return;

            foreach ( TreeNode tn in rootNode.Nodes )
            {
                GetAllElementsFromUniqueGroup( tn, uniqueGroup, resultList, usedCodes );
            }
        }

        private TreeNode FindSubNodeById(TreeNode rootNode, string ID )
        {

            if ( ( rootNode.Tag as TTTreeElement ).ID == ID)
                return rootNode;


            foreach ( TreeNode tn in rootNode.Nodes )
            {
                TreeNode tnr = FindSubNodeById( tn, ID );

                if (tnr != null)
                    return tnr;
            }

            return null;
        }

        /// <summary>
        /// Checks every unique group of this element and shows one message box listing the group's
        /// error text followed by the clashing node paths. Only the first group with a clash is
        /// reported; returns true when no clash is found.
        /// </summary>
        public bool ValidatePageAgainstUniqueGroups()
        {

            TreeNode tn = treeNode;

            TTTreeElement tte = tn.Tag as TTTreeElement;

            string sMessage = "";

            List<string> resultList = new List<string>();

            foreach ( UniqueGroup uniqueGroup in tte.UniqueGroups )
            {
                TreeNode startingPoint = tn;

                //scope ? node that will be validated differently than default (root element)
                if ( uniqueGroup.ScopeElementId != null )
                    startingPoint = FindSubNodeById( startingPoint, uniqueGroup.ScopeElementId );

                // A fresh map per group, so equal values in different groups do not clash with
                // each other.
                SortedDictionary<string, string> usedCodes = new SortedDictionary<string, string>();

                GetAllElementsFromUniqueGroup( startingPoint, uniqueGroup, resultList, usedCodes );

                if ( resultList.Count > 0 )
                {
                    resultList.Insert( 0,uniqueGroup.WriteErrorMessage );
                    break;
                }
            }


            //if there are some node return with error and show error
            if ( resultList.Count > 0)
            {
                StringBuilder sb = new StringBuilder();

                foreach ( string s in resultList )
                    sb.AppendLine( s );

                MessageBox.Show( sb.ToString() );
            }

            return resultList.Count == 0;
        }

        /// <summary>
        /// Decides whether a device operation may go on. Unsaved page edits prompt Yes, No or
        /// Cancel: Yes applies the edits and proceeds; No proceeds with the stored values; Cancel
        /// marks the page as unchanged and aborts. Unique-group validation runs only when the page
        /// had no pending changes.
        /// </summary>
        public bool AllowOperation()
        {
            if ( page.IsChanged() )
            {

                switch ( MessageBox.Show( Translations.Translate( "APPLYCHANGES" ), Translations.Translate( "CONFIRMATION" ), MessageBoxButtons.YesNoCancel ) )
                {
                    case DialogResult.Yes:
                        page.ApplyPropertyChanges( treeNode );
                        return true;

                    case DialogResult.Cancel:
                        page.NotChanged();
                        return false;

                    default:
                        return true;
                }

            }
            if ( !ValidatePageAgainstUniqueGroups() )
            {
                return false;
            }


            return true;
            
            
        }

        /// <summary>
        /// Handles changing one element into the other.
        /// </summary>
        private void ChangeClick(object sender, EventArgs e) {

            // This element's own ID is changed to the target before the new element is built, so
            // from here on this object no longer describes its original type.
            ID = (string)((ToolStripMenuItem)sender).Tag;
            TTTreeElement te = TTObjectFactory.GetElementById(ID, true);

            // Migration must run before the old node is removed, because it copies data by walking
            // both subtrees side by side.
            if ( MessageBox.Show( Translations.Translate( "MIGRATEVALUES" ), Translations.Translate("MIGRATEVALUES") , MessageBoxButtons.YesNo ) == DialogResult.Yes )
            MigrateValues( treeNode, te.treeNode );

            int idx = treeNode.Index;
            TreeNode tp = treeNode.Parent;
            treeNode.Remove();
            tp.Nodes.Insert(idx, te.treeNode);
            tp.TreeView.SelectedNode = te.treeNode;
            te.treeNode.Text = string.Format("{0}. {1}", te.treeNode.Index + 1, te.PRODUCTNAME);

            // Applying the page after the swap writes the visible page values into the new
            // element.
            te.page.ApplyPropertyChanges( te.treeNode );

        }

        /// <summary>
        /// Copies raw data between properties with equal IDs, then recurses into children by
        /// position, but only when both nodes have the same number of children; otherwise the
        /// children keep their defaults. Properties found only in the old element are dropped.
        /// </summary>
        private void MigrateValues( TreeNode tnOld, TreeNode tnNew )
        {
            //migrate from old to new element
            TTTreeElement oldElement = (TTTreeElement)tnOld.Tag;
            TTTreeElement newElement = (TTTreeElement)tnNew.Tag;

            //properties
            foreach(TTElementProperties oldElementProperty in oldElement.Properties )
            {
                foreach( TTElementProperties newElementProperty in newElement.Properties)
                    if(newElementProperty.ID == oldElementProperty.ID)
                    {
                        newElementProperty.data = oldElementProperty.data;
                    }
            }

            // recursivly all 
            if ( tnOld.Nodes.Count == tnNew.Nodes.Count )
            {
                for ( int i = 0; i < tnOld.Nodes.Count; ++i )
                {
                    MigrateValues( tnOld.Nodes[i], tnNew.Nodes[i] );
                }
            }
        }

        /// <summary>
        /// Delete element click handler
        /// </summary>
        private void DelClick( object sender, EventArgs e ) {

			if ( CheckCanDel() ) {
				ToolStripMenuItem mi = (ToolStripMenuItem)sender;
				TreeNode tp = (TreeNode)mi.Tag;
				TreeNode tn = tp.Parent;
				tp.Remove();
			} else {
				MessageBox.Show( Translations.Translate( "CANNOTDEL" ) );
			}
		}

		/// <summary>
		/// Add element click handler
		/// </summary>
		private void AddClick(object sender, EventArgs e) {
			ToolStripMenuItem mi = (ToolStripMenuItem)sender;
			string ID = (string)mi.Tag;
			TTTreeElement tenn = TTObjectFactory.GetElementById(ID, true);
			treeNode.Nodes.Add(tenn.treeNode);
            tenn.NumerateName();
			treeNode.Expand();
		}

        /// <summary>
        /// Sets values to element properties data from GUI elements.
        /// </summary>
        /// <param name="page">Property page</param>
        public void SetValues(TTPropertyPage page) {

			foreach (TTProperty prop in page.Properties) {

				foreach (TTElementProperties tep in Properties) {
					// IDs are matched case-insensitively, and only the first matching element
					// property receives each value.
					if (tep.ID.ToLower() == prop.ID.ToLower()) {
						tep.data = prop.GetValue();
						break;
					}
				}

				List<TTProperty> subProperties = prop.GetSubProperties();

				if (subProperties != null) {
					foreach (TTProperty subProp in subProperties) {
						foreach (TTElementProperties tep in Properties) {
							if (tep.ID.ToLower() == subProp.ID.ToLower()) {
								tep.data = subProp.GetValue();
								break;
							}
						}
					}
				}

			}
		}

        /// <summary>
        /// Returns, depth-first, every property that has sub-properties, each parent before its
        /// descendants. Leaf properties are not included.
        /// </summary>
        public List<TTProperty> GetAllFirstSettable( List<TTProperty> properties )
        {
            //gets all properties that have children
            List<TTProperty> list = new List<TTProperty>();


            foreach ( TTProperty prop in properties)
            {
                //get these with props
                if(prop.GetSubProperties() != null)
                {
                    list.Add( prop );
                    list.AddRange( GetAllFirstSettable( prop.GetSubProperties() ) );//we plan for next level
                }
            }

            return list;

        }


        /// <summary>
        /// Gets values from element properties data to GUI elements.
        /// </summary>
        /// <param name="page">Property page</param>
        public void GetValues( TTPropertyPage page )
        {
            //first sets non datasettings
            foreach ( TTProperty prop in GetAllFirstSettable( page.Properties ) )
            {
                foreach ( TTElementProperties tep in Properties )
                {
                    if ( tep.ID.ToLower() == prop.ID.ToLower() )
                    {
                        prop.SetValue( tep.data );
                        break;
                    }
                }
            }

            //second run  - allows us to "fix" values if needed
            foreach(TTProperty  prop in GetAllFirstSettable( page.Properties ) )
            {

                foreach ( TTElementProperties tep in Properties )
                {
                    if ( tep.ID.ToLower() == prop.ID.ToLower() )
                    {
                        prop.SetValue( tep.data );
                        break;
                    }
                }
            }

            //set the values
            foreach (TTProperty prop in page.Properties) {

                foreach (TTElementProperties tep in Properties) {
					if (tep.ID.ToLower() == prop.ID.ToLower()) {
						prop.SetValue(tep.data);
						break;
					}
				}

                List<TTProperty> subProperties = prop.GetSubProperties();

				if (subProperties != null) {
                    foreach ( TTProperty subProp in subProperties)
                        foreach (TTElementProperties tep in Properties) {
							if (tep.ID.ToLower() == subProp.ID.ToLower()) {
								subProp.SetValue(tep.data);
								break;
							}
						}

                }
            }
        }

        /// <summary>
        /// Open upload communication dialog
        /// </summary>
        public void Upload()
        {
            fCommunicate fc = new fCommunicate();
            fc.BasePath = BasePath;
            fc.Text = Translations.Translate("UPLOAD");

            if (CommSettings != null)
                fc.SetConnectionProperties( CommSettings );

            fc.LogXml = LogXml;
            fc.ReadXml = ReadXml;
            fc.WriteXml = WriteXml;
            fc.TimeXml = TimeXml;
            fc.DeviceClass = DeviceClass;
            fc.AdditionalParams = ADDITIONALPARAMS;
            // The upload sends the XML of this node's whole subtree.
            fc.xml = TTObjectFactory.GetTreeXml(treeNode).OuterXml;

            fc.Operation = 2;

            fc.ShowDialog();

            // The connection settings used in the dialog are stored back even when the dialog is
            // cancelled.
            CommSettings =  fc.GetConnectionProperties().InnerXml;
            fc.Dispose();

        }

        /// <summary>
        /// Shows help for unit element.
        /// </summary>
        public void ShowHelp() {

            if (Help != "")
                TTObjectFactory.ShowHelp(Help, HelpFile, BasePath);
            else {
                // When an element has no help key of its own, the request passes up to the nearest
                // ancestor that has one; the root shows a "no help" message.
                if (treeNode.Parent == null)
                    MessageBox.Show(Translations.Translate("NOHELP"));
                else
                    ((TTTreeElement)treeNode.Parent.Tag).ShowHelp();
            }
        }

        /// <summary>
        /// Open download communication dialog
        /// </summary>
        public void DownLoad() {
            fCommunicate fc = new fCommunicate();
            fc.BasePath = BasePath;
            fc.Text = Translations.Translate("DOWNLOAD");


            if ( CommSettings != null )
                fc.SetConnectionProperties( CommSettings );

            fc.LogXml = LogXml;

			fc.ReadXml = ReadXml;
			fc.WriteXml = WriteXml;
			fc.TimeXml = TimeXml;

            fc.DeviceClass = DeviceClass;
            fc.AdditionalParams = ADDITIONALPARAMS;
            fc.Operation = 1;


            TreeNode oldElement = treeNode;

            // On success, the read-back tree replaces this node at the same index, so it needs a
            // parent. Its communication settings go onto the new element, because this one is
            // detached.
            if (fc.ShowDialog() == DialogResult.OK) {
                TreeNode t = TTObjectFactory.LoadTreeXml(fc.xml);
                treeNode.Parent.Nodes.Insert(treeNode.Index, t);
                treeNode.Remove();

                ((TTTreeElement)t.Tag).NumerateName();

                //save new settings to readback element
                ((TTTreeElement)t.Tag).CommSettings =  fc.GetConnectionProperties().InnerXml;

                oldElement = t;

			}
            fc.Dispose();

			//reselect the element so its page is initialized again
			if ( oldElement.Parent != null)
			{
				// Selecting the parent and then the element again forces a selection change, which
				// is what rebuilds the property page. This runs even when the dialog was
				// cancelled.
				oldElement.TreeView.SelectedNode = oldElement.Parent;
				oldElement.TreeView.SelectedNode = oldElement;
			}  

        }

        /// <summary>
        /// Open verify communication dialog
        /// </summary>
        public void Verify() {

            fCommunicate fc = new fCommunicate();
            fc.BasePath = BasePath;
            fc.Text = Translations.Translate("VERIFY");

            if ( CommSettings != null )
                fc.SetConnectionProperties( CommSettings );


            fc.LogXml = LogXml;
			fc.ReadXml = ReadXml;
			fc.WriteXml = WriteXml;
			fc.TimeXml = TimeXml;
			fc.DeviceClass = DeviceClass;
			fc.AdditionalParams = ADDITIONALPARAMS;
			fc.Operation = 1;

			if (fc.ShowDialog() == DialogResult.OK) {

                // The device XML is compared with the XML of the current subtree.
                string treeXml = TTObjectFactory.GetTreeXml(treeNode).OuterXml;
                fCompareResult fr = new fCompareResult();
                fr.xml1 = fc.xml;
                fr.xml2 = treeXml;
                fr.ShowDialog();
                fr.Dispose();
			}

            CommSettings = fc.GetConnectionProperties().InnerXml;
            fc.Dispose();

        }

        /// <summary>
        /// Open set time communication dialog (outdated name)
        /// </summary>
        public void SetClock() {

            fCommunicate fc = new fCommunicate();
            fc.BasePath = BasePath;
            fc.Text = Translations.Translate("CLOCK");

            if ( CommSettings != null )
                fc.SetConnectionProperties( CommSettings );


            fc.xml = "";

            fc.LogXml = LogXml;
            fc.ReadXml = ReadXml;
            fc.WriteXml = WriteXml;
            fc.TimeXml = TimeXml;
            fc.DeviceClass = DeviceClass;
            fc.AdditionalParams = ADDITIONALPARAMS;
            fc.Operation = 3;

            fc.ShowDialog();

            CommSettings = fc.GetConnectionProperties().InnerXml;
            fc.Dispose();
            

        }

        /// <summary>
        /// Open get log communication dialog
        /// </summary>
        public void GetLog() {

            fCommunicate fc = new fCommunicate();
            fc.BasePath = BasePath;
            fc.Text = Translations.Translate("LOG");

            if ( CommSettings != null )
                fc.SetConnectionProperties( CommSettings );

            fc.xml = "";
            fc.LogXml = LogXml;
            fc.ReadXml = ReadXml;
            fc.WriteXml = WriteXml;
            fc.TimeXml = TimeXml;
            fc.DeviceClass = DeviceClass;
            fc.AdditionalParams = ADDITIONALPARAMS;
            fc.Operation = 4;

            if (fc.ShowDialog() == DialogResult.OK) {
                fLog flog = new fLog();
                flog.Log = fc.xml;
                flog.ShowDialog();
                flog.Dispose();
            }

            CommSettings = fc.GetConnectionProperties().InnerXml;
            fc.Dispose();
        }

		/// <summary>
		/// Returns IP address in form "192.168.1.1"
		/// </summary>
		public string GetHost() {

			foreach (TreeNode tn in treeNode.Nodes) {
				TTTreeElement tte = (TTTreeElement)tn.Tag;
				if (tte.ID == "NETWORK") {
					foreach (TTElementProperties ttep in tte.Properties) {
						if (ttep.ID == "HostIP")
							return string.Format("{0}.{1}.{2}.{3}", ttep.data[0], ttep.data[1], ttep.data[2], ttep.data[3]);
					}
				}
			}

			return "";
		}

		/// <summary>
		/// Returns port address in form "0".
		/// </summary>
		public string GetPort() {

			foreach (TreeNode tn in treeNode.Nodes) {
				TTTreeElement tte = (TTTreeElement)tn.Tag;
				if (tte.ID == "NETWORK") {
					foreach (TTElementProperties ttep in tte.Properties) {
						// The first two data bytes are read as an unsigned 16-bit integer in machine
						// byte order, which is little-endian on Windows, so {0x50,0x00} gives "80".
						if (ttep.ID == "Port")
							return BitConverter.ToUInt16(ttep.data, 0).ToString();
					}
				}
			}

			return "";
		}

		/// <summary>
		/// Count number of children by ID in tree.
		/// </summary>
		/// <param name="ID">Element ID</param>
		private int CountByID(string ID) {

			int c = 0;
			foreach (TreeNode tn in treeNode.Nodes)
				if (((TTTreeElement)tn.Tag).ID == ID)
					c++;

			return c;
		}

		/// <summary>
		/// Check can this element be deleted or not (parent containsnrestriction in xml)
		/// </summary>
		public bool CheckCanDel() {

			// Assumes a parent exists. Deletion is refused when the parent's current count of this
			// ID has reached the restriction's MIN, so at least MIN instances always remain.
			TTTreeElement tPar = (TTTreeElement)treeNode.Parent.Tag;

			int c = tPar.CountByID(ID);

			foreach (TTContainRestriction cr in tPar.Restrictions)
				if (cr.ID == ID && cr.MIN == c)
					return false;

			return true;

		}

        /// <summary>
        /// Numbers the label by position among siblings, so the third child reads "3. Name"; a root
        /// node with no parent is always numbered 1. The number is not refreshed when siblings are
        /// later removed or inserted.
        /// </summary>
        public void NumerateName()
        {
            if ( treeNode.Parent == null )
                treeNode.Text = string.Format( "{0}. {1}", 1, PRODUCTNAME );
            else
            treeNode.Text = string.Format( "{0}. {1}", treeNode.Index + 1, PRODUCTNAME );
        }

        /// <summary>
        /// Gets element's properties by ID
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        public TTElementProperties GetElementByID(string ID)
        {
            foreach (TTElementProperties element in Properties)
                if (element.ID == ID)
                    return element;

            return null;
        }

    }
}
