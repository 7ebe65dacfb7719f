namespace RallaTro.Desktop {
	partial class fSelectNodes {
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing) {
			if(disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(fSelectNodes));
			this.cblNodes = new System.Windows.Forms.CheckedListBox();
			this.pBtns = new System.Windows.Forms.Panel();
			this.cbAll = new System.Windows.Forms.CheckBox();
			this.bHelp = new System.Windows.Forms.Button();
			this.bCancel = new System.Windows.Forms.Button();
			this.bOK = new System.Windows.Forms.Button();
			this.pNodes = new System.Windows.Forms.Panel();
			this.pBtns.SuspendLayout();
			this.pNodes.SuspendLayout();
			this.SuspendLayout();
			// 
			// cblNodes
			// 
			this.cblNodes.CheckOnClick = true;
			this.cblNodes.Dock = System.Windows.Forms.DockStyle.Fill;
			this.cblNodes.FormattingEnabled = true;
			this.cblNodes.Location = new System.Drawing.Point(0, 0);
			this.cblNodes.Name = "cblNodes";
			this.cblNodes.Size = new System.Drawing.Size(339, 364);
			this.cblNodes.TabIndex = 0;
			// 
			// pBtns
			// 
			this.pBtns.Controls.Add(this.cbAll);
			this.pBtns.Controls.Add(this.bHelp);
			this.pBtns.Controls.Add(this.bCancel);
			this.pBtns.Controls.Add(this.bOK);
			this.pBtns.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.pBtns.Location = new System.Drawing.Point(0, 378);
			this.pBtns.Name = "pBtns";
			this.pBtns.Size = new System.Drawing.Size(339, 34);
			this.pBtns.TabIndex = 1;
			// 
			// cbAll
			// 
			this.cbAll.AutoSize = true;
			this.cbAll.Checked = true;
			this.cbAll.CheckState = System.Windows.Forms.CheckState.Checked;
			this.cbAll.Location = new System.Drawing.Point(4, 9);
			this.cbAll.Name = "cbAll";
			this.cbAll.Size = new System.Drawing.Size(70, 17);
			this.cbAll.TabIndex = 18;
			this.cbAll.Text = "Select All";
			this.cbAll.UseVisualStyleBackColor = true;
			this.cbAll.CheckedChanged += new System.EventHandler(this.cbAll_CheckedChanged);
			// 
			// bHelp
			// 
			this.bHelp.Image = ((System.Drawing.Image)(resources.GetObject("bHelp.Image")));
			this.bHelp.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.bHelp.Location = new System.Drawing.Point(261, 6);
			this.bHelp.Name = "bHelp";
			this.bHelp.Size = new System.Drawing.Size(75, 23);
			this.bHelp.TabIndex = 17;
			this.bHelp.Text = "Help";
			this.bHelp.UseVisualStyleBackColor = true;
			this.bHelp.Click += new System.EventHandler(this.bHelp_Click);
			// 
			// bCancel
			// 
			this.bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.bCancel.Image = ((System.Drawing.Image)(resources.GetObject("bCancel.Image")));
			this.bCancel.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.bCancel.Location = new System.Drawing.Point(180, 6);
			this.bCancel.Name = "bCancel";
			this.bCancel.Size = new System.Drawing.Size(75, 23);
			this.bCancel.TabIndex = 1;
			this.bCancel.Text = "button2";
			this.bCancel.UseVisualStyleBackColor = true;
			// 
			// bOK
			// 
			this.bOK.Image = ((System.Drawing.Image)(resources.GetObject("bOK.Image")));
			this.bOK.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.bOK.Location = new System.Drawing.Point(99, 6);
			this.bOK.Name = "bOK";
			this.bOK.Size = new System.Drawing.Size(75, 23);
			this.bOK.TabIndex = 0;
			this.bOK.Text = "button1";
			this.bOK.UseVisualStyleBackColor = true;
			this.bOK.Click += new System.EventHandler(this.bOK_Click);
			// 
			// pNodes
			// 
			this.pNodes.Controls.Add(this.cblNodes);
			this.pNodes.Dock = System.Windows.Forms.DockStyle.Top;
			this.pNodes.Location = new System.Drawing.Point(0, 0);
			this.pNodes.Name = "pNodes";
			this.pNodes.Size = new System.Drawing.Size(339, 378);
			this.pNodes.TabIndex = 2;
			// 
			// fSelectNodes
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.White;
			this.ClientSize = new System.Drawing.Size(339, 412);
			this.Controls.Add(this.pNodes);
			this.Controls.Add(this.pBtns);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "fSelectNodes";
			this.Text = "fSelectNodes";
			this.pBtns.ResumeLayout(false);
			this.pBtns.PerformLayout();
			this.pNodes.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion

		private System.Windows.Forms.CheckedListBox cblNodes;
		private System.Windows.Forms.Panel pBtns;
		private System.Windows.Forms.Button bCancel;
		private System.Windows.Forms.Button bOK;
		private System.Windows.Forms.Panel pNodes;
		private System.Windows.Forms.Button bHelp;
		private System.Windows.Forms.CheckBox cbAll;
	}
}
