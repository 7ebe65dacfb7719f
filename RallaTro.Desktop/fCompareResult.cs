/*
 * Dialog that lists the differences between two XML strings. The caller sets xml1 and xml2 before
 * showing it, and the constructor translates the captions and fills spec from the object
 * specification. Every time the form is activated, TTCompareXml.CompareXml runs again on xml1,
 * xml2 and spec, and the textbox is refilled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using RallaTro.Desktop.classes;
using System.Xml;
namespace RallaTro.Desktop
{
	public class fCompareResult : System.Windows.Forms.Form
	{
        private Panel pBtn;
        private Button bClose;
        private TextBox tbResults;
        private Button bHelp;

        public string xml1;
        public string xml2;
        public XmlDocument spec;


        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
		
		public fCompareResult()
		{
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();           
            // This runs after InitializeComponent so the translated captions replace the designer
            // texts.
            Translate();

            spec = new XmlDocument();
            // Parsing OuterXml gives this form a separate XmlDocument built from the specification
            // markup.
            spec.LoadXml(TTObjectFactory.GetSpecification().OuterXml);
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(fCompareResult));
            this.pBtn = new System.Windows.Forms.Panel();
            this.bHelp = new System.Windows.Forms.Button();
            this.bClose = new System.Windows.Forms.Button();
            this.tbResults = new System.Windows.Forms.TextBox();
            this.pBtn.SuspendLayout();
            this.SuspendLayout();
            // 
            // pBtn
            // 
            this.pBtn.Controls.Add(this.bHelp);
            this.pBtn.Controls.Add(this.bClose);
            this.pBtn.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pBtn.Location = new System.Drawing.Point(0, 618);
            this.pBtn.Name = "pBtn";
            this.pBtn.Size = new System.Drawing.Size(954, 35);
            this.pBtn.TabIndex = 9;
            // 
            // bHelp
            // 
            this.bHelp.Image = ((System.Drawing.Image)(resources.GetObject("bHelp.Image")));
            this.bHelp.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.bHelp.Location = new System.Drawing.Point(108, 3);
            this.bHelp.Name = "bHelp";
            this.bHelp.Size = new System.Drawing.Size(88, 26);
            this.bHelp.TabIndex = 16;
            this.bHelp.Text = "Help";
            this.bHelp.UseVisualStyleBackColor = true;
            this.bHelp.Click += new System.EventHandler(this.bHelp_Click);
            // 
            // bClose
            // 
            this.bClose.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.bClose.Image = ((System.Drawing.Image)(resources.GetObject("bClose.Image")));
            this.bClose.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.bClose.Location = new System.Drawing.Point(13, 3);
            this.bClose.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.bClose.Name = "bClose";
            this.bClose.Size = new System.Drawing.Size(88, 26);
            this.bClose.TabIndex = 8;
            this.bClose.Text = "Close";
            this.bClose.UseVisualStyleBackColor = true;
            // 
            // tbResults
            // 
            this.tbResults.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tbResults.Location = new System.Drawing.Point(0, 0);
            this.tbResults.Multiline = true;
            this.tbResults.Name = "tbResults";
            this.tbResults.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.tbResults.Size = new System.Drawing.Size(954, 618);
            this.tbResults.TabIndex = 10;
            // 
            // fCompareResult
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(954, 653);
            this.Controls.Add(this.tbResults);
            this.Controls.Add(this.pBtn);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "fCompareResult";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Comparement results";
            this.Activated += new System.EventHandler(this.fCompareResult_Activated);
            this.pBtn.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

        private void Translate()
        {
            //метод для перевода формы
            bClose.Text = Translations.Translate("CLOSE");
            Text = Translations.Translate("COMPARERESULTS");
            bHelp.Text = Translations.Translate("HELP");
        }

        private void bClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void fCompareResult_Activated(object sender, EventArgs e)
        {
            // Activated fires each time the form regains focus, so the box is cleared to stop
            // results piling up.
            tbResults.Text = "";
            List<string> list = new TTCompareXml().CompareXml(xml1, xml2, spec);
            foreach (string s in list)
            {
                tbResults.Text += s + "\r\n";
            }
            // Every listed line adds a line break, so the text is empty only when the list is
            // empty.
            if (tbResults.Text == "") tbResults.Text = Translations.Translate("NODIFFERENCE");
        }

        private void bHelp_Click(object sender, EventArgs e)
        {
            TTObjectFactory.ShowHelp("comp.html", "help.chm");
        }
	}
}
