/*
 * A text field stored as fixed-length UTF-16. InitFromXml reads length limits, flags, a pattern
 * and a default text, and CreateInterface builds a TextBox. GetValue and GetDefaultValue encode
 * the text padded to LENGTH characters, and Validate shows a message box and returns false at the
 * first check that fails.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using System.Text.RegularExpressions;

namespace RallaTro.Desktop.classes {
	public class TTTextProperty : TTProperty {
		private int _length;
		private int _minlength;
		private bool _readonly;
		private bool _numericonly;
		private string _regex;
		private string value;
		TextBox _element;

		public TTTextProperty() {
			_length = 0;
			Size = 0;
		}

		public override void InitFromXml( XmlNode doc ) {
			base.InitFromXml( doc );
			// LENGTH counts characters and falls back to Size, which is itself 1 when SIZE is
			// absent.
			XmlAttribute attr = doc.Attributes["LENGTH"];
			if ( attr != null )
				_length = int.Parse( attr.Value );
			else
				_length = Size;
			// -1 means no minimum, since no text length is below it.
			XmlAttribute attr2 = doc.Attributes["MINLENGTH"];
			if ( attr2 != null )
				_minlength = int.Parse( attr2.Value );
			else
				_minlength = -1;

			if ( doc.Attributes["READONLY"] != null )
				_readonly = ( doc.Attributes["READONLY"].Value == "1" );
			else
				_readonly = false;

			if ( doc.Attributes["NUMERICONLY"] != null )
				_numericonly = ( doc.Attributes["NUMERICONLY"].Value == "1" );
			else
				_numericonly = false;

			if ( doc.Attributes["REGEX"] != null )
				_regex = doc.Attributes["REGEX"].Value;
			else
				_regex = "";

			if ( doc.Attributes["VALUE"] != null )
				value = doc.Attributes["VALUE"].Value;
			else
				value = "";
		}

		public override void CreateInterface( TableLayoutPanel Container ) {
			base.CreateInterface( Container );
			_element = new TextBox();
			// A MaxLength of 0 lets the TextBox take text of any length.
			_element.MaxLength = _length;
			_element.Enabled = !_readonly;
			_element.Text = value;
			_element.TextChanged += new EventHandler( this._element_TextChanged );
			_element.Dock = DockStyle.Fill;

			// Text was set before the handler was attached, and clearing the flag makes a new
			// editor start unchanged.
			NotChanged();
			Container.Controls.Add( _element, 1, Container.RowCount - 1 );
		}

		private void _element_TextChanged( object sender, EventArgs e ) {
			this.Changed();
		}

		public override byte[] GetValue() {
			// A text longer than LENGTH, as SetValue may give, is kept whole.
			char[] CHvalue = new char[Math.Max( _length, _element.Text.Length )];
			String textval = _element.Text;

			textval.CopyTo( 0, CHvalue, 0, textval.Length );

			System.Text.UnicodeEncoding unicode = new System.Text.UnicodeEncoding();
			// UTF-16 little-endian, padded with NULs to LENGTH characters: "AB" becomes 2 * LENGTH bytes.
			return unicode.GetBytes( CHvalue );
		}

		public override void SetValue( byte[] value ) {
			// The fixed-length field comes back padded with NULs; the text box gets the text alone.
			_element.Text = System.Text.Encoding.Unicode.GetString( value ).TrimEnd( '\0' );
			this.NotChanged();
		}

		public override bool Validate() {
			// An empty box fails only when it is enabled and required; the message names the ID.
			if ( _element.Text == "" && _element.Enabled && Required ) {
				MessageBox.Show( String.Format( Translations.Translate( "ENTERTEXT" ), this.ID ) );
				_element.Focus();
				return false;
			}

			if ( _numericonly ) {
				if ( _element.Text != "" )
					if ( Regex.Match( _element.Text, @"[\d]{1,}" ).Value != _element.Text ) {
						MessageBox.Show( String.Format( Translations.Translate( "ENTERDIGITS" ), Text ) );
						return false;
					}
			}


			// An empty box skips the minimum and pattern tests; with MINLENGTH 4, "123" fails.
			if ( _minlength > _element.Text.Length && _element.Text != "" ) {
				MessageBox.Show( String.Format( Translations.Translate( "MINLENGTH" ), _minlength, ID ) );
				return false;
			} else if ( _element.Text != "" && _regex != "" && !Regex.Match( _element.Text, _regex ).Success ) {
				MessageBox.Show( String.Format( Translations.Translate( "INVALIDVALUE" ), Text ) );
				return false;
			} else
				return true;
		}

		public override string GetText() {
			return _element.Text;
		}
		public override byte[] GetDefaultValue() {
			// Uses the same encoding as GetValue on the VALUE attribute: with LENGTH 8 and VALUE
			// "AB" the result is 16 bytes, the last 12 of them zero.
			char[] CHvalue = new char[Math.Max( _length, this.value.Length )];
			String textval = this.value;

			textval.CopyTo( 0, CHvalue, 0, textval.Length );

			System.Text.UnicodeEncoding unicode = new System.Text.UnicodeEncoding();
			return unicode.GetBytes( CHvalue );
		}
	}
}
