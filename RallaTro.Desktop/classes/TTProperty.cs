/*
 * Base for one editable configuration field: InitFromXml reads its attributes, CreateInterface
 * adds a labelled row to a TableLayoutPanel, and subclasses override the value methods. The
 * defaults here return null, -1, empty text or a zero-filled buffer of Size bytes. Editor events
 * set the changed flag through Changed, and NotChanged clears it after values are loaded.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Xml;

namespace RallaTro.Desktop.classes {
	public class TTProperty {
		private string _id;
		private string _text;
		private Int32 _size;

		private Int32 _and;
		private Int32 _shift;
		private bool _changed;

		private bool _required;

		public string ID {
			get { return this._id; }
			set { this._id = value; }
		}
		public string Text {
			get { return this._text; }
			set { this._text = value; }
		}

		public int Size {
			get { return this._size; }
			set { this._size = value; }
		}

		public Int32 And {
			get { return this._and; }
			set { this._and = value; }
		}

		public Int32 Shift {
			get { return this._shift; }
			set { this._shift = value; }
		}

		public virtual void Changed() {
			this._changed = true;
		}

		public bool Required {
			get { return this._required; }
			set { this._required = value; }
		}

		public virtual void NotChanged() {
			this._changed = false;
		}

		public virtual bool IsChanged() {
			return this._changed;
		}

		public virtual void InitFromXml( XmlNode Node ) {
			this.ID = Node.Attributes["ID"].Value;

			// SIZE defaults to 1 byte.
			if ( Node.Attributes["SIZE"] != null )
				this.Size = Convert.ToInt32( Node.Attributes["SIZE"].Value );
			else
				this.Size = 1;

			if ( Node.Attributes["TEXT"] != null )
				this.Text = Node.Attributes["TEXT"].Value;
			else
				this.Text = "";

			// AND is read as hexadecimal, so "0F" gives 15; -1 when absent means no mask.
			if ( Node.Attributes["AND"] != null )
				this.And = Convert.ToInt32( Node.Attributes["AND"].Value, 16 );
			else
				this.And = -1;

			if ( Node.Attributes["SHIFT"] != null )
				this.Shift = Convert.ToInt32( Node.Attributes["SHIFT"].Value );
			else
				this.Shift = 0;

			if ( Node.Attributes["REQUIRED"] != null )
				this.Required = ( Node.Attributes["REQUIRED"].Value == "1" );
			else
				this.Required = false;
		}

		/// <summary>
		/// Adds a row and puts the label in column 0 of it. Subclasses then place their editor in
		/// column 1 at RowCount - 1, so this base call must run first.
		/// </summary>
		public virtual void CreateInterface( TableLayoutPanel Container ) {
			Container.RowCount += 1;
			int lastRow = Container.RowCount;

			Label PropLabel = new Label();
			PropLabel.AutoSize = true;
			PropLabel.Text = this.Text;
			Container.Controls.Add( PropLabel, 0, lastRow - 1 );
		}

		public virtual byte[] GetValue() {
			return null;
		}

		public virtual int GetAndResult() {
			return -1;
		}

		public virtual void SetValue( byte[] value ) {

		}

		public virtual bool Validate() {
			return true;
		}

		public virtual void SetAndResult( int value ) {

		}

		public virtual List<TTProperty> GetSubProperties() {
			return null;
		}

		public virtual string GetText() {
			return "";
		}
		/// <summary>
		/// A Size of 4 gives four zero bytes.
		/// </summary>
		public virtual byte[] GetDefaultValue() {
			return new byte[this.Size];
		}
	}
}
