using System;
using System.Collections.Generic;
using System.Windows.Forms;
using RallaTro.Desktop.classes;

namespace RallaTro.Desktop {
	/// <summary>
	/// Display a list of nodes with checkboxes
	/// </summary>
	public partial class fSelectNodes : Form {
		/// <summary>
		/// original nodes
		/// </summary>
		public List<TreeNode> nodes;
		/// <summary>
		/// nodes checked by user
		/// </summary>
		public List<TreeNode> checkedNodes;

		/// <summary>
		/// nodes starts empty and is filled only through AddNode, so its positions match the
		/// checklist indices.
		/// </summary>
		public fSelectNodes() {
			InitializeComponent();
			nodes = new List<TreeNode>();
			Translate();
		}

		#region Private Functions
		/// <summary>
		/// Applies current language to controls
		/// </summary>
		void Translate() {
			this.bOK.Text = Translations.Translate( "OK" );
			this.bCancel.Text = Translations.Translate( "CANCEL" );
			this.bHelp.Text = Translations.Translate( "HELP" );
			this.cbAll.Text = Translations.Translate( "SELECTALL" );
			this.Text = Translations.Translate( "SELECTNODES" );
		}
		#endregion

		#region Public Functions
		/// <summary>
		/// Adds entry to list
		/// </summary>
		/// <param name="node"></param>
		public void AddNode( TreeNode node ) {
			// Both lists grow in the same call, keeping nodes[i] paired with checklist item i,
			// which Set relies on; items start checked to match Select All.
			nodes.Add( node );
			this.cblNodes.Items.Add( node.Text, true );
		}

		/// <summary>
		/// Builds list of checked nodes
		/// </summary>
		public void Set() {
			// A new list on every call, so checkedNodes holds only the latest choice and stays
			// null until OK is pressed.
			checkedNodes = new List<TreeNode>();

			foreach ( int nodeId in cblNodes.CheckedIndices ) {
				checkedNodes.Add( nodes[nodeId] );
			}

			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		/// <summary>
		/// Checks or uncheck all items from list
		/// </summary>
		public void CheckUncheck() {
			// With fewer than two selected items the whole list follows the Select All box.
			if ( cblNodes.SelectedItems.Count < 2 ) {
				for ( int i = 0; i < cblNodes.Items.Count; i++ )
					cblNodes.SetItemChecked( i, cbAll.Checked );
			} else {
				for ( int i = 0; i < cblNodes.SelectedItems.Count; i++ )
					cblNodes.SetItemChecked( cblNodes.SelectedIndices[i], cbAll.Checked );
			}
		}
		#endregion

		#region Controls Events Processing
		private void bOK_Click( object sender, EventArgs e ) {
			Set();
		}

		private void bHelp_Click( object sender, EventArgs e ) {
			TTObjectFactory.ShowHelp( "mass.html", "help.chm" );
		}

		private void cbAll_CheckedChanged( object sender, EventArgs e ) {
			CheckUncheck();
		}
		#endregion
	}
}
