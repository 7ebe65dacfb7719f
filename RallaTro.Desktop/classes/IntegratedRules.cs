/*
 * Static checks that TTIntegratedRule.IsValid calls by name through reflection, passing the
 * property page and the rule itself. Each check reads property texts from the page and writes its
 * verdict into rule.checkResult, which IsValid reads right after the call, so a check must set it
 * on each path it means to decide. The input and output checks also climb the tree from the page's
 * node to find the peripheral devices group and read the chosen partition's device type.
 */
using System;
using System.Windows.Forms;

namespace RallaTro.Desktop.classes {
	/// <summary>
	/// Here is located all code are used in TTIntegratedRule class
	/// </summary>
	public class IntegratedRules {

		#region CIS PANELS
		/// <summary>
		/// Checks for network status
		/// </summary>
		/// <param name="page"></param>
		/// <param name="rule"></param>
		public static void PanelInNetworkCheckIPStatus( TTPropertyPage page, TTIntegratedRule rule ) {
			string ip = page.GetPropertyById( "IP" ).GetText();
			string st = page.GetPropertyById( "status" ).GetText();
			string state = page.GetPropertyById( "state" ).GetText();

			rule.checkResult = state == "0" &&
								( ( ip == "0.0.0.0" && st == "0" ) ||
								( ip != "0.0.0.0" && st == "2" ) );
		}

		/// <summary>
		/// If account code are different
		/// </summary>
		/// <param name="page"></param>
		/// <param name="rule"></param>
		public static void PanelCheckCodesDifferent( TTPropertyPage page, TTIntegratedRule rule ) {
			// Codes absent from the page stay empty, so two absent codes count as equal and the
			// rule fails.
			string Code1 = "";
			string Code2 = "";
			string Code3 = "";
			string Code4 = "";
			foreach ( TTProperty prop in page.Properties ) {
				switch ( prop.ID ) {
					case "Code1": Code1 = prop.GetText(); break;
					case "Code2": Code2 = prop.GetText(); break;
					case "Code3": Code3 = prop.GetText(); break;
					case "Code4": Code4 = prop.GetText(); break;
				}
			}
			// All six pairs are compared: "1234", "5678", "1234", "9999" fails on Code1 against
			// Code3.
			if ( Code1 == Code2 || Code1 == Code3 || Code1 == Code4 || Code2 == Code3 || Code2 == Code4 || Code3 == Code4 )
				rule.checkResult = false;
			else
				rule.checkResult = true;
		}
		/// <summary>
		/// If panel has at least 1 input
		/// </summary>
		/// <param name="page"></param>
		/// <param name="rule"></param>
		public static void PanelCheckInputExist( TTPropertyPage page, TTIntegratedRule rule ) {
			// Starts at the grandparent of the page's node and moves into its child tagged
			// IRIS_PERIPHERIALDEVICES if there is one; otherwise the grandparent itself is used.
			TreeNode peripheralNode = page.node.Parent.Parent;
			foreach ( TreeNode child in peripheralNode.Nodes ) {
				TTTreeElement childElt = ( TTTreeElement ) child.Tag;
				if ( childElt.ID == "IRIS_PERIPHERIALDEVICES" ) {
					peripheralNode = child;
					break;
				}
			}
			// Only Type 1 is checked and every other type passes; int.Parse throws on text that is
			// not a number.
			int type = int.Parse( page.GetPropertyById( "Type" ).GetText() );
			if ( type != 1 ) {
				rule.checkResult = true;
				return;
			}

			int partitionId = int.Parse( page.GetPropertyById( "P1" ).GetText() );
			int zoneId = int.Parse( page.GetPropertyById( "P2" ).GetText() );
			// A partition or zone of 0 means none is chosen, which passes.
			if ( partitionId == 0 || zoneId == 0 ) {
				rule.checkResult = true;
				return;
			}
			// P1 counts from 1, so partition 3 reads child index 2 and needs at least 3 children.
			if ( peripheralNode.Nodes.Count < partitionId ) {
				rule.checkResult = false;
				return;
			}
			TTTreeElement elt = ( TTTreeElement ) peripheralNode.Nodes[partitionId - 1].Tag;

			// The first byte of the device's TYPE element sets the zone limit: type 1 with zone 5
			// fails and zone 4 passes. A type with no case falls through to false.
			switch ( elt.GetElementByID( "TYPE" ).data[0] ) {
				//ARGUS8
				case 1: {
						{
							rule.checkResult = zoneId <= 4;
							return;
						}
					}
				//RSB1_V50
				case 2: {

						rule.checkResult = zoneId <= 4;
						return;
					}
				//SPECTRA MONO
				case 3: {
						rule.checkResult = false;
						return;

					}
				//SPECTRA QUAD
				case 4: {
						rule.checkResult = false;
						return;

					}
				//TOPAZ
				case 5: {
						rule.checkResult = zoneId <= 4;
						return;

					}
				//ICON U
				case 0x10: {
						rule.checkResult = zoneId <= 4;
						return;

					}
			}
			rule.checkResult = false;
		}

		/// <summary>
		/// Checks if ports range from 0 to 65535
		/// </summary>
		/// <param name="page"></param>
		/// <param name="rule"></param>
		public static void CheckPortUnsignedInt16( TTPropertyPage page, TTIntegratedRule rule ) {
			// Each listed port property on the page is checked in order, and the first that is not
			// an integer or lies outside 0 to 65535 fails the rule at once. If none of these IDs
			// is on the page, checkResult is not written and keeps its earlier value.
			foreach ( TTProperty prop in page.Properties ) {
				if ( prop.ID == "AJAXLAN_AjaxServerProPort" || prop.ID == "AJAXLAN_AjaxStandardBackUPPort" || prop.ID == "AJAXLAN_AjaxStandardPrimaryPort" || prop.ID == "AJAXLAN_SMTPPort" || prop.ID == "AjaxServerProPort" || prop.ID == "AjaxStandardPrimaryPort" || prop.ID == "AjaxStandardBackUPPort" || prop.ID == "SMTPPort" ) {
					string portValue = prop.GetText();
					int port = 0;
					// TryParse rejects text such as "80a" or an empty box; "70000" parses and is
					// then rejected by the range test.
					if ( !int.TryParse( portValue, out port ) ) {
						rule.checkResult = false;
						return;
					}
					if ( port < 0 || port > 65535 ) {
						rule.checkResult = false;
						return;
					}
					rule.checkResult = true;
				}
			}
		}

		/// <summary>
		/// If panel has at least 1 output
		/// </summary>
		/// <param name="page"></param>
		/// <param name="rule"></param>
		public static void PanelCheckOutPutExist( TTPropertyPage page, TTIntegratedRule rule ) {
			// Uses the same tree walk and early passes as PanelCheckInputExist; only the per-type
			// limits differ. Type 2 allows up to 24 outputs, types 3 and 5 allow none, and
			// unlisted types fail.
			TreeNode peripheralNode = page.node.Parent.Parent;
			foreach ( TreeNode child in peripheralNode.Nodes ) {
				TTTreeElement childElt = ( TTTreeElement ) child.Tag;
				if ( childElt.ID == "IRIS_PERIPHERIALDEVICES" ) {
					peripheralNode = child;
					break;
				}
			}
			int type = int.Parse( page.GetPropertyById( "Type" ).GetText() );
			if ( type != 1 ) {
				rule.checkResult = true;
				return;
			}

			int partitionId = int.Parse( page.GetPropertyById( "P1" ).GetText() );
			int outputId = int.Parse( page.GetPropertyById( "P2" ).GetText() );
			if ( partitionId == 0 || outputId == 0 ) {
				rule.checkResult = true;
				return;
			}
			if ( peripheralNode.Nodes.Count < partitionId ) {
				rule.checkResult = false;
				return;
			}
			TTTreeElement elt = ( TTTreeElement ) peripheralNode.Nodes[partitionId - 1].Tag;
			switch ( elt.GetElementByID( "TYPE" ).data[0] ) {
				//ARGUS8
				case 1: {
						rule.checkResult = outputId <= 4;
						return;
					}
				//RSB1_V50
				case 2: {
						rule.checkResult = outputId <= 24;
						return;
					}
				//SPECTRA MONO
				case 3: {
						rule.checkResult = false;
						return;
					}
				//SPECTRA QUAD
				case 4: {
						rule.checkResult = outputId <= 4;
						return;
					}
				//TOPAZ
				case 5: {
						rule.checkResult = false;
						return;
					}
				//SHARK
				case 0x0F: {
						rule.checkResult = outputId <= 4;
						return;
					}
			}
			rule.checkResult = false;
		}

		/// <summary>
		/// If date are correct
		/// </summary>
		/// <param name="page"></param>
		/// <param name="rule"></param>
		public static void ArgusCheckRTCDate( TTPropertyPage page, TTIntegratedRule rule ) {
			// new DateTime throws when a field is not a number or the date does not exist, and the
			// catch turns either case into a failure: 2021, 2, 29 fails while 2020, 2, 29 passes.
			string SYear = page.GetPropertyById( "RTC_YEAR" ).GetText();
			string sMonth = page.GetPropertyById( "RTC_MONTH" ).GetText();
			string sDay = page.GetPropertyById( "RTC_DATE" ).GetText();
			try {
				DateTime d = new DateTime( int.Parse( SYear ), int.Parse( sMonth ), int.Parse( sDay ) );
				rule.checkResult = true;
				return;
			} catch {
				rule.checkResult = false;
				return;
			}
		}


		/// <summary>
		/// If date are correct
		/// </summary>
		/// <param name="page"></param>
		/// <param name="rule"></param>
		public static void ArgusCheckTestMessageDate( TTPropertyPage page, TTIntegratedRule rule ) {
			// The year is fixed at 2000, a leap year, so only month and day are checked: 29
			// February passes and 31 April fails.
			string year = "2000";
			string sMonth = page.GetPropertyById( "ALARM_MONTH" ).GetText();
			string sDay = page.GetPropertyById( "ALARM_DATE" ).GetText();
			try {
				DateTime d = new DateTime( int.Parse( year ), int.Parse( sMonth ), int.Parse( sDay ) );
				rule.checkResult = true;
			} catch {
				rule.checkResult = false;
			}
		}


		#endregion

	}
}
