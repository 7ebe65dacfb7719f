using System.Windows.Forms;

namespace RallaTro.Desktop.classes {
	/// <summary>
	/// Here is located all code are used in TTAnnouncement class
	/// </summary>
	public class IntegratedAnnouncements {

		/// <summary>
		/// For AVA
		/// </summary>
		/// <param name="page"></param>
		/// <param name="announcement"></param>
		public static void AvaCheckWireGroup1( TTPropertyPage page, TTAnnouncement announcement ) {

			// Called by name from TTAnnouncement.ShouldShow, so the method name must match
			// METHODNAME in the XML and the signature must stay as it is.
			string deviceType = page.GetPropertyById( "DEVICETYPE" ).GetText();
			string input1_2 = page.GetPropertyById( "P1" ).GetText();
			string output = page.GetPropertyById( "P3" ).GetText();
			// Comparison is on decimal strings: device type 0x60 matches the text "96", never
			// "0x60".
			announcement.checkResult = deviceType == ( 0x60 ).ToString() && input1_2 == ( 0 ).ToString() &&
										( output == ( 1 ).ToString() || output == ( 2 ).ToString() );
		}
		/// <summary>
		/// For AVA
		/// </summary>
		/// <param name="page"></param>
		/// <param name="announcement"></param>
		public static void AvaCheckWireGroup2( TTPropertyPage page, TTAnnouncement announcement ) {

			string deviceType = page.GetPropertyById( "DEVICETYPE" ).GetText();
			string input1_2 = page.GetPropertyById( "P1" ).GetText();
			string output = page.GetPropertyById( "P3" ).GetText();
			// Same as group 1 except the accepted outputs, 3 or 4.
			announcement.checkResult = deviceType == ( 0x60 ).ToString() && input1_2 == ( 0 ).ToString() &&
										( output == ( 3 ).ToString() || output == ( 4 ).ToString() );
		}
	}
}
