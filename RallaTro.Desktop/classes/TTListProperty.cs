/*
 * A drop-down property whose XML ITEM entries map a shown NAME to a stored VALUE. InitFromXml
 * fills that map, CreateInterface fills a combo box from it, and the value methods convert between
 * the selected name and bytes or integers. A FORCE attribute other than -1 replaces the selection
 * in GetValue and GetDefaultValue.
 */
using System;
using System.Collections.Specialized;
using System.Windows.Forms;
using System.Xml;

namespace RallaTro.Desktop.classes {
	public class TTListProperty : TTProperty {
		/// <summary>
		/// Keyed by display name, with the stored value kept as text. Items keep the order they
		/// have in the XML.
		/// </summary>
		private NameValueCollection _items;
		private int _itemIndex = 0;
		private ComboBox _element;

		string Force;
		bool _readonly = false;

		public TTListProperty() {
			this._items = new NameValueCollection();
		}

		public override void InitFromXml( XmlNode doc ) {
			base.InitFromXml( doc );
			int index = 0;
			if ( doc.Attributes["FORCE"] != null && doc.Attributes["FORCE"].Value != "-1" )
				Force = doc.Attributes["FORCE"].Value;
			else
				Force = "";

			// When several items carry DEFAULT the last one wins; with none, index 0 is the
			// default.
			foreach ( XmlNode item in doc.SelectNodes( "ITEMS/ITEM" ) ) {
				string name = item.Attributes["NAME"].Value.ToString();
				string value = item.Attributes["VALUE"].Value.ToString();
				if ( item.Attributes["DEFAULT"] != null )
					this._itemIndex = index;
				this._items.Add( name, value );
				index++;
			}
			if ( doc.Attributes["READONLY"] != null )
				_readonly = ( doc.Attributes["READONLY"].Value == "1" );
			else
				_readonly = false;
		}

		public override void CreateInterface( TableLayoutPanel Container ) {
			base.CreateInterface( Container );
			_element = new ComboBox();
			_element.DropDownStyle = ComboBoxStyle.DropDownList;
			_element.Dock = DockStyle.Fill;
			_element.SelectedIndexChanged += new EventHandler( this._element_SelectedIndexChanged );

			_element.Enabled = !_readonly;

			foreach ( string key in _items.AllKeys ) {
				_element.Items.Add( key );
			}
			// Setting SelectedIndex raises SelectedIndexChanged, which calls Changed.
			_element.SelectedIndex = this._itemIndex;
			Container.Controls.Add( _element, 1, Container.RowCount - 1 );
		}

		private void _element_SelectedIndexChanged( object sender, EventArgs e ) {
			this.Changed();
		}

		public override byte[] GetValue() {
			byte[] newBytes = null;
			if ( Force != "" )
				newBytes = TTObjectFactory.StringToBytes( Force, Size );
			else
				newBytes = TTObjectFactory.StringToBytes( _items[_element.Text], Size );
			return newBytes;
		}

		public override int GetAndResult() {
			// An And of -1 keeps every bit; with And 0x0F, a stored value "18" gives 2.
			int result = Int32.Parse( _items[_element.SelectedIndex] );
			return result & And;
		}

		public override void SetAndResult( int value ) {
			if ( this.And != -1 )
				value = value & this.And;

			// Picks the first item whose value equals the value's decimal text; with no match the
			// shown item stays as it was. NotChanged then clears the flag that the text change
			// set.
			foreach ( string s in _items.Keys ) {
				if ( value.ToString() == _items[s] ) {
					_element.Text = s;
					break;
				}
			}
			this.NotChanged();
		}

		public override void SetValue( byte[] value ) {
			int val = 0;
			// Lengths 1, 2 and 4 are read with BitConverter in machine byte order, the 2-byte form
			// as signed. Any other length leaves 0. On little-endian Windows, {0x05, 0x00} gives 5
			// and selects the item whose value is "5".
			switch ( value.Length ) {
				case 1: val = value[0]; break;
				case 2: val = BitConverter.ToInt16( value, 0 ); break;
				case 4: val = BitConverter.ToInt32( value, 0 ); break;
			}

			for ( int i = 0; i < _items.Keys.Count; i++ ) {
				if ( _items[i] == val.ToString() ) {
					_element.SelectedIndex = i;
					break;
				}
			}
			this.NotChanged();
		}

		public override byte[] GetDefaultValue() {
			byte[] defaultValue = null;
			if ( Force != "" )
				defaultValue = TTObjectFactory.StringToBytes( Force, Size );
			else
				defaultValue = TTObjectFactory.StringToBytes( _items[_itemIndex], Size );
			return defaultValue;
		}

		public override string GetText() {
			return _items[_element.Text];
		}
	}
}
