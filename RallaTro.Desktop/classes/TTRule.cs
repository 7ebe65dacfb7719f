using System;
using System.Xml;
using System.Windows.Forms;

namespace RallaTro.Desktop.classes {
	/// <summary>
	/// Base class for checking properties
	/// </summary>
	public class TTRule {
		protected TTPropertyPage page;
        /// <summary>
        /// Error messagae that should appear if rule is broken
        /// </summary>
		protected string errMsg;
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="aPage"></param>
		public TTRule( TTPropertyPage aPage ) {
			page = aPage;
		}

		/// <summary>
		/// Loads rule details from xml node
		/// </summary>
		/// <param name="node"></param>
		public virtual void ReadFromXMl( XmlNode node ) {
			// ERRMSG is required; a rule node without it throws here.
			errMsg = node.Attributes["ERRMSG"].Value;
		}

		/// <summary>
		/// Checks if rule is broken
		/// </summary>
		/// <returns></returns>
		public virtual string IsValid() {
			// The base rule never reports an error.
			return "";
		}
	}

	/// <summary>
	/// Checks that the listed properties have different values
	/// </summary>
	public class TTUniqueRule : TTRule {

		string[] properties;

		public TTUniqueRule( TTPropertyPage aPage ) : base( aPage ) {
			
		}

		public override void ReadFromXMl( XmlNode node ) {
			base.ReadFromXMl( node );
			// IDs are kept in document order; with no PROPERTY nodes IsValid always passes.
			XmlNodeList list = node.SelectNodes( "PROPERTIES/PROPERTY" );
			properties = new string[list.Count];
			for ( int i = 0; i < list.Count; i++ )
				properties[i] = list[i].Attributes["ID"].Value;
		}

		public override string IsValid() {
			string[] values = new string[properties.Length];
			for ( int i = 0; i < values.Length; i++ ) {
				values[i] = page.GetPropertyById( properties[i] ).GetText();
				for ( int k = i - 1; k >= 0; k-- ) {
					// Each value is compared with all earlier ones; empty values never count as
					// duplicates, so several blank fields pass.
					if ( values[i] == values[k] && values[i] != "" ) {
						return errMsg;
					}
				}
			}
			return null;
		}
	}

	/// <summary>
	/// Checks that the year, month and day properties form a valid date
	/// </summary>
	public class TTDateRule : TTRule {
		 
		string yearControl;
		string monthControl;
		string dayControl;

		public TTDateRule( TTPropertyPage aPage )
			: base( aPage ) {
			
		}

		public override void ReadFromXMl( XmlNode node ) {
			base.ReadFromXMl( node );
			yearControl = node.Attributes["YEAR"].Value;
			monthControl = node.Attributes["MONTH"].Value;
			dayControl = node.Attributes["DAY"].Value;
		}

		public override string IsValid() {
			string yearVal;
			string monthVal;
			string dayVal;
			TTProperty yearProp = page.GetPropertyById( yearControl );
			TTProperty monthProp = page.GetPropertyById( monthControl );
			TTProperty dayProp = page.GetPropertyById( dayControl );

			// A rule naming a property that is not on this page counts as passing.
			if ( yearProp == null || dayProp == null || monthProp == null )
				return null;

			yearVal = yearProp.GetText();
			monthVal = monthProp.GetText();
			dayVal = dayProp.GetText();

			try {
				// Builds text such as "31.12.2020" and reads it as day.month.year whatever the
				// culture.
				DateTime.ParseExact( dayVal + "." + monthVal + "." + yearVal, "d.M.yyyy", System.Globalization.CultureInfo.InvariantCulture );
			}
			catch {
				return errMsg;
			}
			return null;
		}
	}

	/// <summary>
	/// Rule checked by a method of <seealso cref="IntegratedRules"/>
	/// </summary>
	public class TTIntegratedRule : TTRule {
		string methodName;
		public bool checkResult;

		public TTIntegratedRule( TTPropertyPage aPage )
			: base( aPage ) {
			
		}

		public override void ReadFromXMl( XmlNode node ) {
			base.ReadFromXMl( node );
            // METHOD must name a public static method of IntegratedRules taking (TTPropertyPage,
            // TTIntegratedRule).
            methodName = node.Attributes["METHOD"].Value.ToString();
		}

		/// <summary>
		/// Returns the error message if method in <seealso cref="IntegratedRules"/> sets the result to false
		/// </summary>
		/// <returns></returns>
		public override string IsValid() {
			IntegratedRules rule = new IntegratedRules();
			object[] args = new object[2];
			args[0] = page;
			// Passing this lets the called method report through checkResult.
			args[1] = this;
			// With a null target only a static method can be invoked; an unknown name throws
			// MissingMethodException.
			rule.GetType().InvokeMember( methodName,
								 System.Reflection.BindingFlags.InvokeMethod,
								 null,
								 null,
								 args );
			// checkResult keeps its previous value if the called method never sets it.
			if (!checkResult)
				return errMsg;

			return null;
		}
	}

	/// <summary>
	/// Message shown when a method of <seealso cref="IntegratedAnnouncements"/> sets the result to true
	/// </summary>
	public class TTAnnouncement {
		string methodName;
		public string Message;
		public bool checkResult;

		protected TTPropertyPage page;

		public TTAnnouncement( TTPropertyPage aPage ) {
			page = aPage;
		}

		public void ReadFromXMl( XmlNode node ) {
			methodName = node.Attributes["METHODNAME"].Value.ToString();
			Message = node.Attributes["MESSAGE"].Value.ToString();
		}

		public bool ShouldShow() {
			IntegratedAnnouncements rule = new IntegratedAnnouncements();
			object[] args = new object[2];
			args[0] = page;
			args[1] = this;
			rule.GetType().InvokeMember( methodName,
								 System.Reflection.BindingFlags.InvokeMethod,
								 null,
								 null,
								 args );
			// The announcement shows only when the called IntegratedAnnouncements method set
			// checkResult to true.
			return checkResult;
		}
	}
}
