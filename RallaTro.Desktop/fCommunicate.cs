/*
 * Lets the user choose a connection medium on one of five tabs (RS232, modem, USB, TCP,
 * AJAXRS232), fill in its settings, and then either hand them back to the caller or run a device
 * transfer. Settings travel as a single MEDIACONFIGURATION XML element. GetConnectionProperties
 * builds it from the selected tab, SetConnectionProperties fills a tab from it, and Load and Save
 * move it to and from files. Before showing the form, the caller sets public fields such as xml,
 * ReadXml, Operation and DeviceClass. On OK, Communicate copies them into a CommunicationData
 * object, runs Communication.Communicate on a separate thread, polls that object's result field,
 * and copies xml back for the caller.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Threading;
using Devices;
using RallaTro.Desktop.classes;
using System.IO.Ports;
using System.Collections.Generic;
using System.Xml;

namespace RallaTro.Desktop
{
	/// <summary>
	/// Summary description for fCommunicate.
	/// </summary>
	public class fCommunicate : System.Windows.Forms.Form
	{
        /// <summary>
        /// Handed to the worker as CommunicationData.xml and replaced by the worker's xml after
        /// every run, so the caller reads a transfer's output here.
        /// </summary>
        public string xml;
        /// <summary>
        /// Passed through unchanged to CommunicationData.BasePath.
        /// </summary>
        public string BasePath;
		private System.Windows.Forms.Button bDownload;
		private System.Windows.Forms.Button bClose;
		/// <summary>
		/// Reset to 0 when a transfer starts. The worker's outcome is read from the
		/// CommunicationData object's own result field, not from here.
		/// </summary>
		public int result;
		/// <summary>
		/// ReadXml, WriteXml, LogXml and TimeXml are copied into CommunicationData as they are;
		/// this form does not read them itself.
		/// </summary>
		public string ReadXml;
		public string WriteXml;
		public string LogXml;
		public string TimeXml;
		/// <summary>
		/// Copied into CommunicationData.DeviceClass for the worker.
		/// </summary>
		public string DeviceClass;
		/// <summary>
		/// When this is not null, its text is passed to fAdditionalParams.DisplayParams before each
		/// start, and the user sees that dialog. Null skips the dialog.
		/// </summary>
		public string AdditionalParams;
		/// <summary>
		/// Filled from fAdditionalParams.GetParams and passed to the worker as
		/// CommunicationData.AdditionalParams.
		/// </summary>
		public System.Xml.XmlDocument AdditionalParamsValues;
		/// <summary>
		/// Passed to the worker and also used to pick the completion message. 1, 2 and 3 show the
		/// DOWNLLOADDONE, UPLOADDONE and CLOCKDONE texts; any other value shows no message.
		/// </summary>
		public int Operation;
		private System.Windows.Forms.PictureBox pbProcess;
		private System.Windows.Forms.TabControl tcComm;
		private System.Windows.Forms.TabPage tpRS232;
		private System.Windows.Forms.Label lRSComPort;
		private System.Windows.Forms.TabPage tpModem;
        private System.Windows.Forms.Label lRSDataBits;
        private System.Windows.Forms.Label lRSStopBits;
        private System.Windows.Forms.Label lRSBaudRate;
        private System.Windows.Forms.Label lRSParity;
        private System.Windows.Forms.NumericUpDown nuRSDatabits;
        private System.Windows.Forms.ComboBox ddlRSBaudRate;
        private System.Windows.Forms.ComboBox ddlRSParity;
        private System.Windows.Forms.ComboBox ddlRSStopBits;
        private System.Windows.Forms.ComboBox ddlMStopBits;
        private System.Windows.Forms.NumericUpDown nuMDataBits;
        private System.Windows.Forms.ComboBox ddlMBaudRate;
        private System.Windows.Forms.ComboBox ddlMParity;
        private System.Windows.Forms.Label lMDataBits;
        private System.Windows.Forms.Label lMStopBits;
        private System.Windows.Forms.Label lMBaudRate;
        private System.Windows.Forms.Label lMParity;
        private System.Windows.Forms.Label lMComPort;
		private System.Windows.Forms.TextBox tbMNumber;
		private System.Windows.Forms.Label lMNumber;
		private System.Windows.Forms.Button bLoad;
		private System.Windows.Forms.Button bSave;
		private System.Windows.Forms.OpenFileDialog odConfiguration;
		private System.Windows.Forms.SaveFileDialog sdConfiguration;
		/// <summary>
		/// The constructor sets this to false, so a caller must set it after construction.
		/// </summary>
		public bool InterfaceOnly;
		private System.Windows.Forms.NumericUpDown nuMRetry;
		private System.Windows.Forms.Label lMRetry;
		private System.Windows.Forms.Button bHelp;
        private System.Windows.Forms.TextBox tbInitString;
        private System.Windows.Forms.Label lInitString;
        /// <summary>
        /// A new instance is created for every transfer in Communicate. bClose_Click calls
        /// Disconnect on whichever instance is current.
        /// </summary>
        private Communication commWorker;
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TabPage tpUSB;
        private System.Windows.Forms.TabPage tpTcp;
        /// <summary>
        /// Keeps the most recent worker thread after it has finished, so a later bClose_Click still
        /// reaches Disconnect and Abort.
        /// </summary>
        private System.Threading.Thread commThread;
        private System.Windows.Forms.Label lTPort;
        private System.Windows.Forms.NumericUpDown nuTPort;
        private IPAddressControlLib.IPAddressControl ipTHost;
        private System.Windows.Forms.Label lTHost;
        private System.Windows.Forms.Label lPort;
        private System.Windows.Forms.NumericUpDown tbPort;
        private IPAddressControlLib.IPAddressControl tbHost;
        private System.Windows.Forms.Label lHost;
        private System.Windows.Forms.ComboBox ddlRSComPort;
        private System.Windows.Forms.ComboBox ddlMComPort;
        private System.Windows.Forms.TabPage tpAJAXRS;
        private System.Windows.Forms.ComboBox ddlRSAJComPort;
        private System.Windows.Forms.ComboBox ddlRSAJStopBits;
        private System.Windows.Forms.NumericUpDown nuRSAJDataBits;
        private System.Windows.Forms.ComboBox ddlRSAJBaudRate;
        private System.Windows.Forms.ComboBox ddlRSAJParity;
        private System.Windows.Forms.Label lRSAJDataBits;
        private System.Windows.Forms.Label lRSAJStopBits;
        private System.Windows.Forms.Label lRSAJBaudRate;
        private System.Windows.Forms.Label lRSAJParity;
        private System.Windows.Forms.Label lRSAJComPort;
        private System.Windows.Forms.ComboBox comboBox1;
        private System.Windows.Forms.ComboBox comboBox2;
        private System.Windows.Forms.NumericUpDown numericUpDown1;
        private System.Windows.Forms.ComboBox comboBox3;
        private System.Windows.Forms.ComboBox comboBox4;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;


		/// <summary>
		/// Designer setup must run first, because each later step writes to controls that
		/// InitializeComponent creates.
		/// </summary>
		public fCommunicate()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Fills the three port lists before InitValues, and before any later
			// SetConnectionProperties call, sets texts on the serial tabs.
			AddCommPorts();
			// Defaults to 1, the download message; callers change it after construction.
			Operation = 1;
			Translate();
			InitValues();
			InterfaceOnly = false;
		}

		/// <summary>
		/// Shows the serial ports that SerialPort.GetPortNames reports, in each of the three serial
		/// tabs.
		/// </summary>
		private void AddCommPorts()
		{
            // A SortedList orders the names and rejects duplicates; a port name reported twice
            // would make Add throw.
            SortedList<string,string> commports = new SortedList<string,string>();
			// This runs only in the constructor, so a port plugged in later appears only when a
			// new form is created.
			string[] commList = SerialPort.GetPortNames();
            foreach (string s in commList)
            {
                // Only the number is shown, e.g. "COM3" becomes "3"; GetConnectionProperties puts
                // the "COM" prefix back. The keys sort as strings, so "10" comes before "2".
                commports.Add(s.Replace("COM", ""), "");
            }

            // Keys[i] follows the sorted string order. For example, ports COM3, COM10 and COM1
            // become the items 1, 10, 3.
            for (int i = 0; i < commports.Keys.Count; i++)
            {
                ddlRSComPort.Items.Add(commports.Keys[i]);
                ddlMComPort.Items.Add(commports.Keys[i]);
                ddlRSAJComPort.Items.Add(commports.Keys[i]);
            }
			// All three port lists receive the same items, so the count of one stands for all.
			// With no ports nothing is selected, and PossibleComm then blocks the serial tabs.
			if (ddlRSComPort.Items.Count > 0)
			{
				ddlRSComPort.SelectedItem = ddlRSComPort.Items[0];
				ddlMComPort.SelectedItem = ddlMComPort.Items[0];
                ddlRSAJComPort.SelectedItem = ddlRSAJComPort.Items[0];
			}
		}

		/// <summary>
		/// Sets every visible caption from a Translations key. bDownload and bClose end up showing
		/// the OK and CANCEL texts, which replace the designer's Start and Close.
		/// </summary>
		private void Translate()
		{
			tpModem.Text = Translations.Translate("MODEM");
			tpRS232.Text = Translations.Translate("RS232");
            tpUSB.Text = Translations.Translate("USB");
            tpAJAXRS.Text = Translations.Translate("AJAXRS");
            lRSBaudRate.Text = Translations.Translate("BAUDRATE");
            lRSAJBaudRate.Text = Translations.Translate("BAUDRATE");
            lMBaudRate.Text = Translations.Translate("BAUDRATE");
            lRSComPort.Text = Translations.Translate("COMPORT");
            lRSAJComPort.Text = Translations.Translate("COMPORT");
            lMComPort.Text = Translations.Translate("COMPORT");
            lRSDataBits.Text = Translations.Translate("DATABITS");
            lRSAJDataBits.Text = Translations.Translate("DATABITS");
            lMDataBits.Text = Translations.Translate("DATABITS");
            lRSParity.Text = Translations.Translate("PARITY");
            lRSAJParity.Text = Translations.Translate("PARITY");
            lMParity.Text = Translations.Translate("PARITY");
            lRSStopBits.Text = Translations.Translate("STOPBITS");
            lRSAJStopBits.Text = Translations.Translate("STOPBITS");
            lMStopBits.Text = Translations.Translate("STOPBITS");
			lMNumber.Text = Translations.Translate("TELNUMBER");
			lMRetry.Text = Translations.Translate("RETRYCOUNT");
            lTHost.Text = Translations.Translate("HOST");
            lTPort.Text = Translations.Translate("PORT");
			bDownload.Text = Translations.Translate("OK");
			bClose.Text = Translations.Translate("CANCEL");
            lInitString.Text = Translations.Translate("INITSTRING");
            bHelp.Text = Translations.Translate("HELP");
			this.Text = Translations.Translate("COMMUNICATION");
		}

		/// <summary>
		/// Gives the RS232, modem and AJAXRS232 tabs the same starting values: parity item 0
		/// (None), 9600 baud, 1 stop bit and 8 data bits. The modem tab also gets 3 retries.
		/// </summary>
		private void InitValues()
		{
            ddlRSParity.SelectedIndex = 0;
            // Setting Text on these drop-down lists picks the item with matching text; "9600" and
            // "1" are both items in the designer's lists.
            ddlRSBaudRate.Text = "9600";
            ddlRSStopBits.Text = "1";
            nuRSDatabits.Value = 8;
            ddlMParity.SelectedIndex = 0;
            ddlMBaudRate.Text = "9600";
            ddlMStopBits.Text = "1";
            nuMDataBits.Value = 8;
			// 3 lies inside the control's range; the designer sets its minimum to 1.
			nuMRetry.Value = 3;
            // Falls back to an empty string when the modem config file or its INIT_STRING element
            // is missing.
            tbInitString.Text = this.GetFromModemXML();
            ddlRSAJParity.SelectedIndex = 0;
            ddlRSAJBaudRate.Text = "9600";
            ddlRSAJStopBits.Text = "1";
            nuRSAJDataBits.Value = 8;

		}

		private void bClose_Click(object sender, System.EventArgs e)
		{
			// commThread is set only once a transfer has started; the worker is disconnected before
			// the thread is aborted.
			if(commThread != null)
			{
				commWorker.Disconnect();
				commThread.Abort();
			}
			// The form closes with the Cancel result that the designer assigns to bClose.
			this.Close();
		}

		/// <summary>
		/// Expects a single MEDIACONFIGURATION element whose TYPE attribute picks the tab. An
		/// unknown TYPE changes nothing, and a missing attribute other than COM throws a
		/// NullReferenceException.
		/// </summary>
		public void SetConnectionProperties(string props)
		{
            System.Xml.XmlDocument dom = new System.Xml.XmlDocument();
            // A null resolver stops the loaded XML from pulling in external entities or DTDs.
            dom.XmlResolver = null;
            // LoadXml throws XmlException on malformed text. Load catches that and shows
            // INCORRECTFILE.
            dom.LoadXml(props);
            // LastChild is used rather than DocumentElement, so a trailing comment after the root
            // element would be picked instead.
            System.Xml.XmlNode values = dom.LastChild;
            // The TYPE values are the same strings GetConnectionProperties writes, so a saved file
            // reopens on the same tab.
            switch (values.Attributes["TYPE"].Value) 
            {
                case "RS232":
                    // These indices follow the tab order set in the designer: 0 RS232, 1 Modem, 2
                    // USB, 3 TCP, 4 AJAXRS232.
                    tcComm.SelectedIndex = 0;
					try
					{
                        // The stored value carries the "COM" prefix, so the first three characters
                        // are removed, e.g. "COM4" becomes "4". A missing or short COM attribute
                        // is ignored and the current port stays.
                        ddlRSComPort.Text = values.Attributes["COM"].Value.Remove(0, 3);
					}
					catch{}
                    // Unlike COM, a missing PARITY, BAUDRATE or STOPBITS attribute throws here and
                    // ends the method, leaving any controls already set as they are.
                    ddlRSParity.Text = values.Attributes["PARITY"].Value;
                    ddlRSBaudRate.Text = values.Attributes["BAUDRATE"].Value;
                    ddlRSStopBits.Text = values.Attributes["STOPBITS"].Value;
                    // Convert.ToInt32 throws on non-numeric text, and the NumericUpDown throws if
                    // the number is outside its range.
                    nuRSDatabits.Value = Convert.ToInt32(values.Attributes["DATABITS"].Value);
                    break;
                case "MODEM":
                    tcComm.SelectedIndex = 1;
					try
					{
                        ddlMComPort.Text = values.Attributes["COM"].Value.Remove(0, 3);
					}
					catch{}
                    ddlMParity.Text = values.Attributes["PARITY"].Value;
                    ddlMBaudRate.Text = values.Attributes["BAUDRATE"].Value;
                    ddlMStopBits.Text = values.Attributes["STOPBITS"].Value;
                    nuMDataBits.Value = Convert.ToInt32(values.Attributes["DATABITS"].Value);
                    // MYNUMBER, RETRYCOUNT and INITSTRING are modem-only attributes, and all three
                    // are required for a MODEM element.
                    tbMNumber.Text = values.Attributes["MYNUMBER"].Value;
                    nuMRetry.Value = Convert.ToInt32(values.Attributes["RETRYCOUNT"].Value);
                    tbInitString.Text = values.Attributes["INITSTRING"].Value;
                    break;
                case "USB":
                    // USB has no settings, so only the selected tab changes.
                    tcComm.SelectedIndex = 2;
                    break;
                case "TCP":
                    tcComm.SelectedIndex = 3;
					// HOST goes straight into the address control's text, just as
					// GetConnectionProperties reads it out.
					ipTHost.Text = values.Attributes["HOST"].Value;
                    // nuTPort allows 0 to 65535, so a PORT outside that range throws when Value is
                    // set.
                    nuTPort.Value = Convert.ToInt32(values.Attributes["PORT"].Value);
                    break;
                case "AJAXRS232":
                    tcComm.SelectedIndex = 4;
                    try
                    {
                        ddlRSAJComPort.Text = values.Attributes["COM"].Value.Remove(0, 3);
                    }
                    catch { }
                    ddlRSAJParity.Text = values.Attributes["PARITY"].Value;
                    ddlRSAJBaudRate.Text = values.Attributes["BAUDRATE"].Value;
                    ddlRSAJStopBits.Text = values.Attributes["STOPBITS"].Value;
                    nuRSAJDataBits.Value = Convert.ToInt32(values.Attributes["DATABITS"].Value);
                    break;
            }
		}
        

        /// <summary>
        /// Reads the modem init string from config\modem_config.xml next to the executable. Any
        /// failure returns an empty string, so the dialog still opens.
        /// </summary>
        private string GetFromModemXML()
        {
            try
            {
                System.Xml.XmlDocument dom = new System.Xml.XmlDocument();
                dom.XmlResolver = null;
                // The file is looked up in the config folder beside the running executable, not
                // the working directory.
                string commonPath = System.IO.Path.GetDirectoryName(Application.ExecutablePath) + "\\config\\modem_config.xml";
                dom.LoadXml(File.ReadAllText(commonPath));
                // Expects, for example, an ELEMENTS root holding an ELEMENT with ID="INIT_STRING"
                // and a VALUE attribute. With no such node, node is null, and the catch returns
                // "".
                XmlNode node = dom.SelectSingleNode("/ELEMENTS/ELEMENT[@ID='INIT_STRING']");
                return node.Attributes["VALUE"].Value;
            }
            catch
            {
                return "";
            }
        }

		/// <summary>
		/// Builds the MEDIACONFIGURATION element for the selected tab. Only attributes that tab
		/// sets are appended; USB carries TYPE alone.
		/// </summary>
		public System.Xml.XmlDocument GetConnectionProperties()
		{
			System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
			// The element becomes the document root. No XML declaration is created here.
			XmlNode root = xmlDoc.CreateNode(XmlNodeType.Element, "MEDIACONFIGURATION", null);
			xmlDoc.AppendChild(root);
            XmlAttribute protocol = xmlDoc.CreateAttribute("TYPE");
			root.Attributes.Append(protocol);
            // Each attribute stays null unless the selected tab creates it; the null checks below
            // drop the rest.
            XmlAttribute commPort = null, parity = null, baudrate = null, stopbits = null, databits = null, number = null, initString = null, retryCount = null;
			XmlAttribute host = null, port = null;
			switch(this.tcComm.SelectedIndex)
			{
				case 0:
					protocol.Value = "RS232";
					commPort = xmlDoc.CreateAttribute("COM");
                    // SelectedItem is null when no port exists, which yields just "COM".
                    commPort.Value = "COM" + this.ddlRSComPort.SelectedItem;
					parity = xmlDoc.CreateAttribute("PARITY");
                    parity.Value = this.ddlRSParity.Text;
					baudrate = xmlDoc.CreateAttribute("BAUDRATE");
                    baudrate.Value = this.ddlRSBaudRate.Text;
					stopbits = xmlDoc.CreateAttribute("STOPBITS");
                    stopbits.Value = this.ddlRSStopBits.Text;
					databits = xmlDoc.CreateAttribute("DATABITS");
                    // The NumericUpDown's Text is stored, so 8 data bits are written as "8".
                    databits.Value = this.nuRSDatabits.Text;
					break;
				case 1:
					protocol.Value = "MODEM";
					commPort = xmlDoc.CreateAttribute("COM");
                    commPort.Value = "COM" + this.ddlMComPort.SelectedItem;
					parity = xmlDoc.CreateAttribute("PARITY");
                    parity.Value = this.ddlMParity.Text;
					baudrate = xmlDoc.CreateAttribute("BAUDRATE");
                    baudrate.Value = this.ddlMBaudRate.Text;
					stopbits = xmlDoc.CreateAttribute("STOPBITS");
                    stopbits.Value = this.ddlMStopBits.Text;
					databits = xmlDoc.CreateAttribute("DATABITS");
                    databits.Value = this.nuMDataBits.Text;
					number = xmlDoc.CreateAttribute("MYNUMBER");
                    number.Value = this.tbMNumber.Text;
                    initString = xmlDoc.CreateAttribute("INITSTRING");
                    initString.Value = this.tbInitString.Text;
					retryCount = xmlDoc.CreateAttribute("RETRYCOUNT");
					// Value is a decimal, so 3 retries are written as "3".
					retryCount.Value = nuMRetry.Value.ToString();
					break;
                case 2:
                    protocol.Value = "USB";
					break;
				case 3:
                    protocol.Value = "TCP";
					host = xmlDoc.CreateAttribute("HOST");
					host.Value = this.ipTHost.Text;
					port = xmlDoc.CreateAttribute("PORT");
					// nuTPort's range keeps this between 0 and 65535.
					port.Value = nuTPort.Value.ToString();
					break;
                case 4:
                    protocol.Value = "AJAXRS232";
                    commPort = xmlDoc.CreateAttribute("COM");
                    commPort.Value = "COM" + this.ddlRSAJComPort.SelectedItem;
                    parity = xmlDoc.CreateAttribute("PARITY");
                    parity.Value = this.ddlRSAJParity.Text;
                    baudrate = xmlDoc.CreateAttribute("BAUDRATE");
                    baudrate.Value = this.ddlRSAJBaudRate.Text;
                    stopbits = xmlDoc.CreateAttribute("STOPBITS");
                    stopbits.Value = this.ddlRSAJStopBits.Text;
                    databits = xmlDoc.CreateAttribute("DATABITS");
                    databits.Value = this.nuRSAJDataBits.Text;
                    break;
			}
            // Attributes are appended in this fixed order whatever the tab, which sets their order
            // in saved files.
            if (commPort != null) root.Attributes.Append(commPort);
            if (parity != null) root.Attributes.Append(parity);
            if (baudrate != null) root.Attributes.Append(baudrate);
            if (stopbits != null) root.Attributes.Append(stopbits);
            if (databits != null) root.Attributes.Append(databits);
            if (number != null) root.Attributes.Append(number);
            if (retryCount != null) root.Attributes.Append(retryCount);
            if (host != null) root.Attributes.Append(host);
            if (port != null) root.Attributes.Append(port);
            if (initString != null) root.Attributes.Append(initString);

			return xmlDoc;
		}

		/// <summary>
		/// Runs one transfer with the caller's fields and the selected tab's settings. It then
		/// blocks the click handler until the worker reports, and shows the outcome.
		/// </summary>
		private void Communicate()
		{
			// Only the failure branch below re-enables the button. On success, the form closes
			// with the button's OK result once the click handler returns.
			bDownload.Enabled = false;
			pbProcess.Visible = true;
            CommunicationData tmp = new CommunicationData();
			// A fresh worker for each attempt, so a retry after a failure starts from a new
			// object.
			commWorker = new Communication();
			tmp.DeviceClass = DeviceClass;
			tmp.LogXml = LogXml;
			tmp.Operation = Operation;
			tmp.ReadXml = ReadXml;
            tmp.result = 0;
			tmp.TimeXml = TimeXml;
			tmp.WriteXml = WriteXml;
			tmp.xml = xml;
            tmp.BasePath = BasePath;
			// The connection settings are captured as XML on the UI thread before the worker
			// starts, so the worker never reads the controls directly.
			tmp.ConnectionProperties = GetConnectionProperties();
			// CommType is the tab index, so the tab order 0 RS232, 1 Modem, 2 USB, 3 TCP, 4
			// AJAXRS232 must stay matched with the switch cases here and in
			// SetConnectionProperties.
			tmp.CommType = this.tcComm.SelectedIndex;
			tmp.AdditionalParams = AdditionalParamsValues;
            result = 0;
            // Lets the disabled button and the busy picture repaint before the thread starts and
            // the polling begins.
            Application.DoEvents();
            // The worker receives the whole CommunicationData object, and its result and xml
            // fields are how it reports back; result is reset to 0 just before so the wait loop
            // cannot exit at once.
            commThread = new Thread(new ParameterizedThreadStart(commWorker.Communicate));
            commThread.Start(tmp);
            // Blocks here until the worker thread sets tmp.result to a nonzero value; DoEvents
            // keeps the dialog painting and responsive meanwhile, so buttons such as Close can
            // fire while this loop is still on the stack. Any result other than 0 ends the wait; 2
            // is treated as failure below.
            while (tmp.result == 0)
            {
                Application.DoEvents();
                // The 10 ms pause makes the loop check the worker about 100 times a second without
                // spinning a CPU core.
                Thread.Sleep(10); 
            }


            if (tmp.result == 2)
			{
				// This message is shown untranslated, unlike the success messages below.
				MessageBox.Show("ERROR!!!");
				bDownload.Enabled = true;
				pbProcess.Visible = false;
				// DialogResult None keeps the form open after a failure, overriding the OK that
				// bDownload carries from the designer, so the user can change settings and retry.
				this.DialogResult = DialogResult.None;
			}
			// xml is copied back even after a failure, so callers reading xml see whatever the
			// worker left in it.
			xml = tmp.xml;
			if (tmp.result != 2)
			{
				// Only a result other than 0 and 2 reaches this switch, so each nonzero, non-2
				// value counts as success.
				switch(Operation)
				{
					case 1:
						MessageBox.Show(Translations.Translate("DOWNLLOADDONE"));
						break;
					case 2:
						MessageBox.Show(Translations.Translate("UPLOADDONE"));
						break;
					case 3:
						MessageBox.Show(Translations.Translate("CLOCKDONE"));
						break;
				}
			}
		}

		/// <summary>
		/// Serial-based tabs need at least one port; USB and TCP always pass.
		/// </summary>
		private bool PossibleComm()
		{
            // Tab indices 0, 1 and 4 are the serial tabs, and each is checked against its own port
            // list.
            if (tcComm.SelectedIndex == 0 && ddlRSComPort.Items.Count == 0) return false;
            else if (tcComm.SelectedIndex == 1 && ddlMComPort.Items.Count == 0) return false;
            else if (tcComm.SelectedIndex == 4 && ddlRSAJComPort.Items.Count == 0) return false;
			return true;
		}

		/// <summary>
		/// Returns false only when the extra-parameters dialog was cancelled. With AdditionalParams
		/// null, AdditionalParamsValues keeps its earlier value.
		/// </summary>
		private bool SetAdditionalParams()
		{
			if(AdditionalParams != null)
			{
				fAdditionalParams params_form = new fAdditionalParams();
				params_form.DisplayParams(AdditionalParams);
				// Only OK counts as confirmation; closing the dialog any other way returns false.
				bool res = params_form.ShowDialog() == DialogResult.OK;
				// Values are taken even when the dialog was cancelled.
				AdditionalParamsValues = params_form.GetParams();
				// A form shown with ShowDialog is not disposed when it closes, so it is released
				// here after its values are read.
				params_form.Dispose();
				return res;
			}
			else return true;
		}

		/// <summary>
		/// Checks in a fixed order: first that a port exists, then the extra parameters, then it
		/// either runs the transfer or hands the settings back.
		/// </summary>
		private void bDownload_Click(object sender, System.EventArgs e)
		{
			if(!this.PossibleComm()) return;
			// None overrides the button's OK result so the form stays open after a cancel.
			if(!this.SetAdditionalParams()) 
			{
				this.DialogResult = DialogResult.None;
				return;
			}
			// With InterfaceOnly set, the dialog only gathers settings and returns OK for the
			// caller to read through GetConnectionProperties.
			if(!InterfaceOnly) Communicate();
			else
			{
				// Sets OK explicitly and closes, so the caller's ShowDialog returns OK and the
				// settings stay readable on the form.
				this.DialogResult = DialogResult.OK;
				this.Close();
			}
		}

		/// <summary>
		/// Asks for an XML file and loads it into the matching tab. Cancelling the file dialog
		/// changes nothing.
		/// </summary>
		private void Load()
		{
			if(odConfiguration.ShowDialog() == DialogResult.OK)
			{
                // A file that cannot be read or is not a connection file is refused with a message.
                try
                {
                    string props = File.ReadAllText(odConfiguration.FileName);
                    // Controls set before an exception in SetConnectionProperties keep their new
                    // values after the error message.
                    SetConnectionProperties(props);
                }
                catch
                {
                    MessageBox.Show(Translations.Translate("INCORRECTFILE"));
                }
			}
		}

		/// <summary>
		/// Writes the current tab's MEDIACONFIGURATION element to the chosen file, in the format
		/// Load reads back.
		/// </summary>
		private void Save()
		{
			if(sdConfiguration.ShowDialog() == DialogResult.OK)
			{
				System.Xml.XmlDocument xmlDoc = GetConnectionProperties();
				// XmlDocument.Save replaces a file that already exists at that name.
				xmlDoc.Save(sdConfiguration.FileName);
			}
		}

		private void bLoad_Click(object sender, System.EventArgs e)
		{
			// Wrapper so the button handler and the load logic stay separate.
			Load();
		}

		private void bSave_Click(object sender, System.EventArgs e)
		{
			// Wrapper so the button handler and the save logic stay separate.
			Save();
		}

		private void bHelp_Click(object sender, System.EventArgs e)
		{
            // Opens the comm.html topic inside help.chm through TTObjectFactory.
            TTObjectFactory.ShowHelp("comm.html", "help.chm");
		}

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Only an explicit Dispose call, not finalization, releases the designer container.
            if( disposing )
            {
                // components stays null unless the designer adds container-owned components; the
                // form's child controls are released by base.Dispose.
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(fCommunicate));
            this.bDownload = new System.Windows.Forms.Button();
            this.bClose = new System.Windows.Forms.Button();
            this.pbProcess = new System.Windows.Forms.PictureBox();
            this.tcComm = new System.Windows.Forms.TabControl();
            this.tpRS232 = new System.Windows.Forms.TabPage();
            this.ddlRSComPort = new System.Windows.Forms.ComboBox();
            this.ddlRSStopBits = new System.Windows.Forms.ComboBox();
            this.nuRSDatabits = new System.Windows.Forms.NumericUpDown();
            this.ddlRSBaudRate = new System.Windows.Forms.ComboBox();
            this.ddlRSParity = new System.Windows.Forms.ComboBox();
            this.lRSDataBits = new System.Windows.Forms.Label();
            this.lRSStopBits = new System.Windows.Forms.Label();
            this.lRSBaudRate = new System.Windows.Forms.Label();
            this.lRSParity = new System.Windows.Forms.Label();
            this.lRSComPort = new System.Windows.Forms.Label();
            this.tpModem = new System.Windows.Forms.TabPage();
            this.ddlMComPort = new System.Windows.Forms.ComboBox();
            this.tbInitString = new System.Windows.Forms.TextBox();
            this.lInitString = new System.Windows.Forms.Label();
            this.nuMRetry = new System.Windows.Forms.NumericUpDown();
            this.lMRetry = new System.Windows.Forms.Label();
            this.tbMNumber = new System.Windows.Forms.TextBox();
            this.lMNumber = new System.Windows.Forms.Label();
            this.ddlMStopBits = new System.Windows.Forms.ComboBox();
            this.nuMDataBits = new System.Windows.Forms.NumericUpDown();
            this.ddlMBaudRate = new System.Windows.Forms.ComboBox();
            this.ddlMParity = new System.Windows.Forms.ComboBox();
            this.lMDataBits = new System.Windows.Forms.Label();
            this.lMStopBits = new System.Windows.Forms.Label();
            this.lMBaudRate = new System.Windows.Forms.Label();
            this.lMParity = new System.Windows.Forms.Label();
            this.lMComPort = new System.Windows.Forms.Label();
            this.tpUSB = new System.Windows.Forms.TabPage();
            this.tpTcp = new System.Windows.Forms.TabPage();
            this.lTPort = new System.Windows.Forms.Label();
            this.nuTPort = new System.Windows.Forms.NumericUpDown();
            this.ipTHost = new IPAddressControlLib.IPAddressControl();
            this.lTHost = new System.Windows.Forms.Label();
            this.tpAJAXRS = new System.Windows.Forms.TabPage();
            this.ddlRSAJComPort = new System.Windows.Forms.ComboBox();
            this.ddlRSAJStopBits = new System.Windows.Forms.ComboBox();
            this.nuRSAJDataBits = new System.Windows.Forms.NumericUpDown();
            this.ddlRSAJBaudRate = new System.Windows.Forms.ComboBox();
            this.ddlRSAJParity = new System.Windows.Forms.ComboBox();
            this.lRSAJDataBits = new System.Windows.Forms.Label();
            this.lRSAJStopBits = new System.Windows.Forms.Label();
            this.lRSAJBaudRate = new System.Windows.Forms.Label();
            this.lRSAJParity = new System.Windows.Forms.Label();
            this.lRSAJComPort = new System.Windows.Forms.Label();
            this.bLoad = new System.Windows.Forms.Button();
            this.bSave = new System.Windows.Forms.Button();
            this.odConfiguration = new System.Windows.Forms.OpenFileDialog();
            this.sdConfiguration = new System.Windows.Forms.SaveFileDialog();
            this.bHelp = new System.Windows.Forms.Button();
            this.lPort = new System.Windows.Forms.Label();
            this.tbPort = new System.Windows.Forms.NumericUpDown();
            this.tbHost = new IPAddressControlLib.IPAddressControl();
            this.lHost = new System.Windows.Forms.Label();
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.comboBox2 = new System.Windows.Forms.ComboBox();
            this.numericUpDown1 = new System.Windows.Forms.NumericUpDown();
            this.comboBox3 = new System.Windows.Forms.ComboBox();
            this.comboBox4 = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pbProcess)).BeginInit();
            this.tcComm.SuspendLayout();
            this.tpRS232.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nuRSDatabits)).BeginInit();
            this.tpModem.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nuMRetry)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nuMDataBits)).BeginInit();
            this.tpTcp.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nuTPort)).BeginInit();
            this.tpAJAXRS.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nuRSAJDataBits)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tbPort)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown1)).BeginInit();
            this.SuspendLayout();
            // 
            // bDownload
            // 
            this.bDownload.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.bDownload.Image = ((System.Drawing.Image)(resources.GetObject("bDownload.Image")));
            this.bDownload.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.bDownload.Location = new System.Drawing.Point(27, 232);
            this.bDownload.Margin = new System.Windows.Forms.Padding(4);
            this.bDownload.Name = "bDownload";
            this.bDownload.Size = new System.Drawing.Size(88, 26);
            this.bDownload.TabIndex = 5;
            this.bDownload.Text = "Start";
            this.bDownload.UseVisualStyleBackColor = true;
            this.bDownload.Click += new System.EventHandler(this.bDownload_Click);
            // 
            // bClose
            // 
            this.bClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.bClose.Image = ((System.Drawing.Image)(resources.GetObject("bClose.Image")));
            this.bClose.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.bClose.Location = new System.Drawing.Point(123, 232);
            this.bClose.Margin = new System.Windows.Forms.Padding(4);
            this.bClose.Name = "bClose";
            this.bClose.Size = new System.Drawing.Size(88, 26);
            this.bClose.TabIndex = 6;
            this.bClose.Text = "Close";
            this.bClose.UseVisualStyleBackColor = true;
            this.bClose.Click += new System.EventHandler(this.bClose_Click);
            // 
            // pbProcess
            // 
            this.pbProcess.Image = ((System.Drawing.Image)(resources.GetObject("pbProcess.Image")));
            this.pbProcess.Location = new System.Drawing.Point(131, 163);
            this.pbProcess.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.pbProcess.Name = "pbProcess";
            this.pbProcess.Size = new System.Drawing.Size(73, 63);
            this.pbProcess.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pbProcess.TabIndex = 11;
            this.pbProcess.TabStop = false;
            this.pbProcess.Visible = false;
            // 
            // tcComm
            // 
            this.tcComm.Controls.Add(this.tpRS232);
            this.tcComm.Controls.Add(this.tpModem);
            this.tcComm.Controls.Add(this.tpUSB);
            this.tcComm.Controls.Add(this.tpTcp);
            this.tcComm.Controls.Add(this.tpAJAXRS);
            this.tcComm.Location = new System.Drawing.Point(4, 1);
            this.tcComm.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.tcComm.Name = "tcComm";
            this.tcComm.SelectedIndex = 0;
            this.tcComm.Size = new System.Drawing.Size(332, 158);
            this.tcComm.TabIndex = 12;
            // 
            // tpRS232
            // 
            this.tpRS232.BackColor = System.Drawing.Color.White;
            this.tpRS232.Controls.Add(this.ddlRSComPort);
            this.tpRS232.Controls.Add(this.ddlRSStopBits);
            this.tpRS232.Controls.Add(this.nuRSDatabits);
            this.tpRS232.Controls.Add(this.ddlRSBaudRate);
            this.tpRS232.Controls.Add(this.ddlRSParity);
            this.tpRS232.Controls.Add(this.lRSDataBits);
            this.tpRS232.Controls.Add(this.lRSStopBits);
            this.tpRS232.Controls.Add(this.lRSBaudRate);
            this.tpRS232.Controls.Add(this.lRSParity);
            this.tpRS232.Controls.Add(this.lRSComPort);
            this.tpRS232.Location = new System.Drawing.Point(4, 24);
            this.tpRS232.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.tpRS232.Name = "tpRS232";
            this.tpRS232.Padding = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.tpRS232.Size = new System.Drawing.Size(324, 130);
            this.tpRS232.TabIndex = 0;
            this.tpRS232.Text = "RS232";
            // 
            // ddlRSComPort
            // 
            this.ddlRSComPort.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlRSComPort.FormattingEnabled = true;
            this.ddlRSComPort.Location = new System.Drawing.Point(71, 4);
            this.ddlRSComPort.Name = "ddlRSComPort";
            this.ddlRSComPort.Size = new System.Drawing.Size(95, 23);
            this.ddlRSComPort.TabIndex = 11;
            // 
            // ddlRSStopBits
            // 
            this.ddlRSStopBits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlRSStopBits.FormattingEnabled = true;
            this.ddlRSStopBits.Items.AddRange(new object[] {
            "0",
            "1",
            "1.5",
            "2"});
            this.ddlRSStopBits.Location = new System.Drawing.Point(71, 83);
            this.ddlRSStopBits.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.ddlRSStopBits.Name = "ddlRSStopBits";
            this.ddlRSStopBits.Size = new System.Drawing.Size(95, 23);
            this.ddlRSStopBits.TabIndex = 10;
            // 
            // nuRSDatabits
            // 
            this.nuRSDatabits.Location = new System.Drawing.Point(235, 6);
            this.nuRSDatabits.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.nuRSDatabits.Name = "nuRSDatabits";
            this.nuRSDatabits.Size = new System.Drawing.Size(77, 21);
            this.nuRSDatabits.TabIndex = 9;
            // 
            // ddlRSBaudRate
            // 
            this.ddlRSBaudRate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlRSBaudRate.FormattingEnabled = true;
            this.ddlRSBaudRate.Items.AddRange(new object[] {
            "2400",
            "4800",
            "9600",
            "19200",
            "38400",
            "57600",
            "115200"});
            this.ddlRSBaudRate.Location = new System.Drawing.Point(71, 56);
            this.ddlRSBaudRate.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.ddlRSBaudRate.Name = "ddlRSBaudRate";
            this.ddlRSBaudRate.Size = new System.Drawing.Size(95, 23);
            this.ddlRSBaudRate.TabIndex = 7;
            // 
            // ddlRSParity
            // 
            this.ddlRSParity.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlRSParity.FormattingEnabled = true;
            this.ddlRSParity.Items.AddRange(new object[] {
            "None",
            "Even",
            "Mark",
            "Odd",
            "Space"});
            this.ddlRSParity.Location = new System.Drawing.Point(71, 30);
            this.ddlRSParity.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.ddlRSParity.Name = "ddlRSParity";
            this.ddlRSParity.Size = new System.Drawing.Size(95, 23);
            this.ddlRSParity.TabIndex = 6;
            // 
            // lRSDataBits
            // 
            this.lRSDataBits.AutoSize = true;
            this.lRSDataBits.Location = new System.Drawing.Point(170, 7);
            this.lRSDataBits.Name = "lRSDataBits";
            this.lRSDataBits.Size = new System.Drawing.Size(53, 15);
            this.lRSDataBits.TabIndex = 4;
            this.lRSDataBits.Text = "DataBits";
            // 
            // lRSStopBits
            // 
            this.lRSStopBits.AutoSize = true;
            this.lRSStopBits.Location = new System.Drawing.Point(4, 83);
            this.lRSStopBits.Name = "lRSStopBits";
            this.lRSStopBits.Size = new System.Drawing.Size(52, 15);
            this.lRSStopBits.TabIndex = 3;
            this.lRSStopBits.Text = "StopBIts";
            // 
            // lRSBaudRate
            // 
            this.lRSBaudRate.AutoSize = true;
            this.lRSBaudRate.Location = new System.Drawing.Point(3, 56);
            this.lRSBaudRate.Name = "lRSBaudRate";
            this.lRSBaudRate.Size = new System.Drawing.Size(56, 15);
            this.lRSBaudRate.TabIndex = 2;
            this.lRSBaudRate.Text = "baudrate";
            // 
            // lRSParity
            // 
            this.lRSParity.AutoSize = true;
            this.lRSParity.Location = new System.Drawing.Point(3, 31);
            this.lRSParity.Name = "lRSParity";
            this.lRSParity.Size = new System.Drawing.Size(36, 15);
            this.lRSParity.TabIndex = 1;
            this.lRSParity.Text = "parity";
            // 
            // lRSComPort
            // 
            this.lRSComPort.AutoSize = true;
            this.lRSComPort.Location = new System.Drawing.Point(3, 7);
            this.lRSComPort.Name = "lRSComPort";
            this.lRSComPort.Size = new System.Drawing.Size(55, 15);
            this.lRSComPort.TabIndex = 0;
            this.lRSComPort.Text = "ComPort";
            // 
            // tpModem
            // 
            this.tpModem.BackColor = System.Drawing.Color.White;
            this.tpModem.Controls.Add(this.ddlMComPort);
            this.tpModem.Controls.Add(this.tbInitString);
            this.tpModem.Controls.Add(this.lInitString);
            this.tpModem.Controls.Add(this.nuMRetry);
            this.tpModem.Controls.Add(this.lMRetry);
            this.tpModem.Controls.Add(this.tbMNumber);
            this.tpModem.Controls.Add(this.lMNumber);
            this.tpModem.Controls.Add(this.ddlMStopBits);
            this.tpModem.Controls.Add(this.nuMDataBits);
            this.tpModem.Controls.Add(this.ddlMBaudRate);
            this.tpModem.Controls.Add(this.ddlMParity);
            this.tpModem.Controls.Add(this.lMDataBits);
            this.tpModem.Controls.Add(this.lMStopBits);
            this.tpModem.Controls.Add(this.lMBaudRate);
            this.tpModem.Controls.Add(this.lMParity);
            this.tpModem.Controls.Add(this.lMComPort);
            this.tpModem.Location = new System.Drawing.Point(4, 24);
            this.tpModem.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.tpModem.Name = "tpModem";
            this.tpModem.Padding = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.tpModem.Size = new System.Drawing.Size(324, 130);
            this.tpModem.TabIndex = 1;
            this.tpModem.Text = "Modem";
            // 
            // ddlMComPort
            // 
            this.ddlMComPort.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlMComPort.FormattingEnabled = true;
            this.ddlMComPort.Location = new System.Drawing.Point(71, 3);
            this.ddlMComPort.Name = "ddlMComPort";
            this.ddlMComPort.Size = new System.Drawing.Size(95, 23);
            this.ddlMComPort.TabIndex = 27;
            // 
            // tbInitString
            // 
            this.tbInitString.Location = new System.Drawing.Point(235, 81);
            this.tbInitString.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.tbInitString.Name = "tbInitString";
            this.tbInitString.Size = new System.Drawing.Size(78, 21);
            this.tbInitString.TabIndex = 26;
            // 
            // lInitString
            // 
            this.lInitString.AutoSize = true;
            this.lInitString.Location = new System.Drawing.Point(170, 82);
            this.lInitString.Name = "lInitString";
            this.lInitString.Size = new System.Drawing.Size(61, 15);
            this.lInitString.TabIndex = 25;
            this.lInitString.Text = "Init. String";
            // 
            // nuMRetry
            // 
            this.nuMRetry.Location = new System.Drawing.Point(236, 55);
            this.nuMRetry.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.nuMRetry.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nuMRetry.Name = "nuMRetry";
            this.nuMRetry.Size = new System.Drawing.Size(77, 21);
            this.nuMRetry.TabIndex = 24;
            this.nuMRetry.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // lMRetry
            // 
            this.lMRetry.AutoSize = true;
            this.lMRetry.Location = new System.Drawing.Point(171, 56);
            this.lMRetry.Name = "lMRetry";
            this.lMRetry.Size = new System.Drawing.Size(53, 15);
            this.lMRetry.TabIndex = 23;
            this.lMRetry.Text = "DataBits";
            // 
            // tbMNumber
            // 
            this.tbMNumber.Location = new System.Drawing.Point(235, 30);
            this.tbMNumber.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.tbMNumber.Name = "tbMNumber";
            this.tbMNumber.Size = new System.Drawing.Size(78, 21);
            this.tbMNumber.TabIndex = 22;
            // 
            // lMNumber
            // 
            this.lMNumber.AutoSize = true;
            this.lMNumber.Location = new System.Drawing.Point(170, 31);
            this.lMNumber.Name = "lMNumber";
            this.lMNumber.Size = new System.Drawing.Size(52, 15);
            this.lMNumber.TabIndex = 21;
            this.lMNumber.Text = "Number";
            // 
            // ddlMStopBits
            // 
            this.ddlMStopBits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlMStopBits.FormattingEnabled = true;
            this.ddlMStopBits.Items.AddRange(new object[] {
            "0",
            "1",
            "1.5",
            "2"});
            this.ddlMStopBits.Location = new System.Drawing.Point(71, 81);
            this.ddlMStopBits.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.ddlMStopBits.Name = "ddlMStopBits";
            this.ddlMStopBits.Size = new System.Drawing.Size(95, 23);
            this.ddlMStopBits.TabIndex = 20;
            // 
            // nuMDataBits
            // 
            this.nuMDataBits.Location = new System.Drawing.Point(235, 6);
            this.nuMDataBits.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.nuMDataBits.Name = "nuMDataBits";
            this.nuMDataBits.Size = new System.Drawing.Size(77, 21);
            this.nuMDataBits.TabIndex = 19;
            // 
            // ddlMBaudRate
            // 
            this.ddlMBaudRate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlMBaudRate.FormattingEnabled = true;
            this.ddlMBaudRate.Items.AddRange(new object[] {
            "2400",
            "4800",
            "9600",
            "19200",
            "38400",
            "57600",
            "115200"});
            this.ddlMBaudRate.Location = new System.Drawing.Point(71, 54);
            this.ddlMBaudRate.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.ddlMBaudRate.Name = "ddlMBaudRate";
            this.ddlMBaudRate.Size = new System.Drawing.Size(95, 23);
            this.ddlMBaudRate.TabIndex = 18;
            // 
            // ddlMParity
            // 
            this.ddlMParity.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlMParity.FormattingEnabled = true;
            this.ddlMParity.Items.AddRange(new object[] {
            "None",
            "Even",
            "Mark",
            "Odd",
            "Space"});
            this.ddlMParity.Location = new System.Drawing.Point(71, 28);
            this.ddlMParity.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.ddlMParity.Name = "ddlMParity";
            this.ddlMParity.Size = new System.Drawing.Size(95, 23);
            this.ddlMParity.TabIndex = 17;
            // 
            // lMDataBits
            // 
            this.lMDataBits.AutoSize = true;
            this.lMDataBits.Location = new System.Drawing.Point(170, 7);
            this.lMDataBits.Name = "lMDataBits";
            this.lMDataBits.Size = new System.Drawing.Size(53, 15);
            this.lMDataBits.TabIndex = 15;
            this.lMDataBits.Text = "DataBits";
            // 
            // lMStopBits
            // 
            this.lMStopBits.AutoSize = true;
            this.lMStopBits.Location = new System.Drawing.Point(4, 83);
            this.lMStopBits.Name = "lMStopBits";
            this.lMStopBits.Size = new System.Drawing.Size(52, 15);
            this.lMStopBits.TabIndex = 14;
            this.lMStopBits.Text = "StopBIts";
            // 
            // lMBaudRate
            // 
            this.lMBaudRate.AutoSize = true;
            this.lMBaudRate.Location = new System.Drawing.Point(3, 56);
            this.lMBaudRate.Name = "lMBaudRate";
            this.lMBaudRate.Size = new System.Drawing.Size(56, 15);
            this.lMBaudRate.TabIndex = 13;
            this.lMBaudRate.Text = "baudrate";
            // 
            // lMParity
            // 
            this.lMParity.AutoSize = true;
            this.lMParity.Location = new System.Drawing.Point(3, 31);
            this.lMParity.Name = "lMParity";
            this.lMParity.Size = new System.Drawing.Size(36, 15);
            this.lMParity.TabIndex = 12;
            this.lMParity.Text = "parity";
            // 
            // lMComPort
            // 
            this.lMComPort.AutoSize = true;
            this.lMComPort.Location = new System.Drawing.Point(3, 7);
            this.lMComPort.Name = "lMComPort";
            this.lMComPort.Size = new System.Drawing.Size(55, 15);
            this.lMComPort.TabIndex = 11;
            this.lMComPort.Text = "ComPort";
            // 
            // tpUSB
            // 
            this.tpUSB.BackColor = System.Drawing.Color.White;
            this.tpUSB.Location = new System.Drawing.Point(4, 24);
            this.tpUSB.Name = "tpUSB";
            this.tpUSB.Padding = new System.Windows.Forms.Padding(3);
            this.tpUSB.Size = new System.Drawing.Size(324, 130);
            this.tpUSB.TabIndex = 2;
            this.tpUSB.Text = "USB";
            // 
            // tpTcp
            // 
            this.tpTcp.BackColor = System.Drawing.Color.White;
            this.tpTcp.Controls.Add(this.lTPort);
            this.tpTcp.Controls.Add(this.nuTPort);
            this.tpTcp.Controls.Add(this.ipTHost);
            this.tpTcp.Controls.Add(this.lTHost);
            this.tpTcp.Location = new System.Drawing.Point(4, 24);
            this.tpTcp.Name = "tpTcp";
            this.tpTcp.Padding = new System.Windows.Forms.Padding(3);
            this.tpTcp.Size = new System.Drawing.Size(324, 130);
            this.tpTcp.TabIndex = 3;
            this.tpTcp.Text = "TCP";
            // 
            // lTPort
            // 
            this.lTPort.AutoSize = true;
            this.lTPort.Location = new System.Drawing.Point(192, 28);
            this.lTPort.Name = "lTPort";
            this.lTPort.Size = new System.Drawing.Size(29, 15);
            this.lTPort.TabIndex = 17;
            this.lTPort.Text = "Port";
            // 
            // nuTPort
            // 
            this.nuTPort.Location = new System.Drawing.Point(234, 26);
            this.nuTPort.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this.nuTPort.Name = "nuTPort";
            this.nuTPort.Size = new System.Drawing.Size(83, 21);
            this.nuTPort.TabIndex = 16;
            // 
            // ipTHost
            // 
            this.ipTHost.AllowInternalTab = false;
            this.ipTHost.AutoHeight = true;
            this.ipTHost.BackColor = System.Drawing.SystemColors.Window;
            this.ipTHost.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.ipTHost.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.ipTHost.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.ipTHost.Location = new System.Drawing.Point(61, 26);
            this.ipTHost.MinimumSize = new System.Drawing.Size(114, 24);
            this.ipTHost.Name = "ipTHost";
            this.ipTHost.ReadOnly = false;
            this.ipTHost.Size = new System.Drawing.Size(126, 24);
            this.ipTHost.TabIndex = 15;
            this.ipTHost.Text = "...";
            // 
            // lTHost
            // 
            this.lTHost.AutoSize = true;
            this.lTHost.Location = new System.Drawing.Point(12, 28);
            this.lTHost.Name = "lTHost";
            this.lTHost.Size = new System.Drawing.Size(32, 15);
            this.lTHost.TabIndex = 14;
            this.lTHost.Text = "Host";
            // 
            // tpAJAXRS
            // 
            this.tpAJAXRS.Controls.Add(this.ddlRSAJComPort);
            this.tpAJAXRS.Controls.Add(this.ddlRSAJStopBits);
            this.tpAJAXRS.Controls.Add(this.nuRSAJDataBits);
            this.tpAJAXRS.Controls.Add(this.ddlRSAJBaudRate);
            this.tpAJAXRS.Controls.Add(this.ddlRSAJParity);
            this.tpAJAXRS.Controls.Add(this.lRSAJDataBits);
            this.tpAJAXRS.Controls.Add(this.lRSAJStopBits);
            this.tpAJAXRS.Controls.Add(this.lRSAJBaudRate);
            this.tpAJAXRS.Controls.Add(this.lRSAJParity);
            this.tpAJAXRS.Controls.Add(this.lRSAJComPort);
            this.tpAJAXRS.Location = new System.Drawing.Point(4, 24);
            this.tpAJAXRS.Name = "tpAJAXRS";
            this.tpAJAXRS.Padding = new System.Windows.Forms.Padding(3);
            this.tpAJAXRS.Size = new System.Drawing.Size(324, 130);
            this.tpAJAXRS.TabIndex = 4;
            this.tpAJAXRS.Text = "AjaxRS232";
            this.tpAJAXRS.UseVisualStyleBackColor = true;
            // 
            // ddlRSAJComPort
            // 
            this.ddlRSAJComPort.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlRSAJComPort.FormattingEnabled = true;
            this.ddlRSAJComPort.Location = new System.Drawing.Point(76, 14);
            this.ddlRSAJComPort.Name = "ddlRSAJComPort";
            this.ddlRSAJComPort.Size = new System.Drawing.Size(95, 23);
            this.ddlRSAJComPort.TabIndex = 21;
            // 
            // ddlRSAJStopBits
            // 
            this.ddlRSAJStopBits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlRSAJStopBits.FormattingEnabled = true;
            this.ddlRSAJStopBits.Items.AddRange(new object[] {
            "0",
            "1",
            "1.5",
            "2"});
            this.ddlRSAJStopBits.Location = new System.Drawing.Point(76, 93);
            this.ddlRSAJStopBits.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.ddlRSAJStopBits.Name = "ddlRSAJStopBits";
            this.ddlRSAJStopBits.Size = new System.Drawing.Size(95, 23);
            this.ddlRSAJStopBits.TabIndex = 20;
            // 
            // nuRSAJDataBits
            // 
            this.nuRSAJDataBits.Location = new System.Drawing.Point(240, 16);
            this.nuRSAJDataBits.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.nuRSAJDataBits.Name = "nuRSAJDataBits";
            this.nuRSAJDataBits.Size = new System.Drawing.Size(77, 21);
            this.nuRSAJDataBits.TabIndex = 19;
            // 
            // ddlRSAJBaudRate
            // 
            this.ddlRSAJBaudRate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlRSAJBaudRate.FormattingEnabled = true;
            this.ddlRSAJBaudRate.Items.AddRange(new object[] {
            "2400",
            "4800",
            "9600",
            "19200",
            "38400",
            "57600",
            "115200"});
            this.ddlRSAJBaudRate.Location = new System.Drawing.Point(76, 66);
            this.ddlRSAJBaudRate.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.ddlRSAJBaudRate.Name = "ddlRSAJBaudRate";
            this.ddlRSAJBaudRate.Size = new System.Drawing.Size(95, 23);
            this.ddlRSAJBaudRate.TabIndex = 18;
            // 
            // ddlRSAJParity
            // 
            this.ddlRSAJParity.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ddlRSAJParity.FormattingEnabled = true;
            this.ddlRSAJParity.Items.AddRange(new object[] {
            "None",
            "Even",
            "Mark",
            "Odd",
            "Space"});
            this.ddlRSAJParity.Location = new System.Drawing.Point(76, 40);
            this.ddlRSAJParity.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.ddlRSAJParity.Name = "ddlRSAJParity";
            this.ddlRSAJParity.Size = new System.Drawing.Size(95, 23);
            this.ddlRSAJParity.TabIndex = 17;
            // 
            // lRSAJDataBits
            // 
            this.lRSAJDataBits.AutoSize = true;
            this.lRSAJDataBits.Location = new System.Drawing.Point(175, 17);
            this.lRSAJDataBits.Name = "lRSAJDataBits";
            this.lRSAJDataBits.Size = new System.Drawing.Size(53, 15);
            this.lRSAJDataBits.TabIndex = 16;
            this.lRSAJDataBits.Text = "DataBits";
            // 
            // lRSAJStopBits
            // 
            this.lRSAJStopBits.AutoSize = true;
            this.lRSAJStopBits.Location = new System.Drawing.Point(9, 93);
            this.lRSAJStopBits.Name = "lRSAJStopBits";
            this.lRSAJStopBits.Size = new System.Drawing.Size(52, 15);
            this.lRSAJStopBits.TabIndex = 15;
            this.lRSAJStopBits.Text = "StopBIts";
            // 
            // lRSAJBaudRate
            // 
            this.lRSAJBaudRate.AutoSize = true;
            this.lRSAJBaudRate.Location = new System.Drawing.Point(8, 66);
            this.lRSAJBaudRate.Name = "lRSAJBaudRate";
            this.lRSAJBaudRate.Size = new System.Drawing.Size(56, 15);
            this.lRSAJBaudRate.TabIndex = 14;
            this.lRSAJBaudRate.Text = "baudrate";
            // 
            // lRSAJParity
            // 
            this.lRSAJParity.AutoSize = true;
            this.lRSAJParity.Location = new System.Drawing.Point(8, 41);
            this.lRSAJParity.Name = "lRSAJParity";
            this.lRSAJParity.Size = new System.Drawing.Size(36, 15);
            this.lRSAJParity.TabIndex = 13;
            this.lRSAJParity.Text = "parity";
            // 
            // lRSAJComPort
            // 
            this.lRSAJComPort.AutoSize = true;
            this.lRSAJComPort.Location = new System.Drawing.Point(8, 17);
            this.lRSAJComPort.Name = "lRSAJComPort";
            this.lRSAJComPort.Size = new System.Drawing.Size(55, 15);
            this.lRSAJComPort.TabIndex = 12;
            this.lRSAJComPort.Text = "ComPort";
            // 
            // bLoad
            // 
            this.bLoad.Image = ((System.Drawing.Image)(resources.GetObject("bLoad.Image")));
            this.bLoad.Location = new System.Drawing.Point(4, 164);
            this.bLoad.Name = "bLoad";
            this.bLoad.Size = new System.Drawing.Size(43, 39);
            this.bLoad.TabIndex = 13;
            this.bLoad.UseVisualStyleBackColor = true;
            this.bLoad.Click += new System.EventHandler(this.bLoad_Click);
            // 
            // bSave
            // 
            this.bSave.Image = ((System.Drawing.Image)(resources.GetObject("bSave.Image")));
            this.bSave.Location = new System.Drawing.Point(53, 165);
            this.bSave.Name = "bSave";
            this.bSave.Size = new System.Drawing.Size(43, 38);
            this.bSave.TabIndex = 14;
            this.bSave.UseVisualStyleBackColor = true;
            this.bSave.Click += new System.EventHandler(this.bSave_Click);
            // 
            // odConfiguration
            // 
            this.odConfiguration.DefaultExt = "XML";
            this.odConfiguration.Filter = "*.XML|*.XML";
            // 
            // sdConfiguration
            // 
            this.sdConfiguration.DefaultExt = "XML";
            this.sdConfiguration.Filter = "*.XML|*.XML";
            // 
            // bHelp
            // 
            this.bHelp.Image = ((System.Drawing.Image)(resources.GetObject("bHelp.Image")));
            this.bHelp.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.bHelp.Location = new System.Drawing.Point(218, 232);
            this.bHelp.Name = "bHelp";
            this.bHelp.Size = new System.Drawing.Size(88, 26);
            this.bHelp.TabIndex = 15;
            this.bHelp.Text = "Help";
            this.bHelp.UseVisualStyleBackColor = true;
            this.bHelp.Click += new System.EventHandler(this.bHelp_Click);
            // 
            // lPort
            // 
            this.lPort.AutoSize = true;
            this.lPort.Location = new System.Drawing.Point(237, 22);
            this.lPort.Name = "lPort";
            this.lPort.Size = new System.Drawing.Size(26, 13);
            this.lPort.TabIndex = 17;
            this.lPort.Text = "Port";
            // 
            // tbPort
            // 
            this.tbPort.Location = new System.Drawing.Point(279, 20);
            this.tbPort.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this.tbPort.Name = "tbPort";
            this.tbPort.Size = new System.Drawing.Size(83, 20);
            this.tbPort.TabIndex = 16;
            // 
            // tbHost
            // 
            this.tbHost.AllowInternalTab = false;
            this.tbHost.AutoHeight = true;
            this.tbHost.BackColor = System.Drawing.SystemColors.Window;
            this.tbHost.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.tbHost.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.tbHost.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.tbHost.Location = new System.Drawing.Point(106, 20);
            this.tbHost.MinimumSize = new System.Drawing.Size(114, 24);
            this.tbHost.Name = "tbHost";
            this.tbHost.ReadOnly = false;
            this.tbHost.Size = new System.Drawing.Size(126, 24);
            this.tbHost.TabIndex = 15;
            this.tbHost.Text = "...";
            // 
            // lHost
            // 
            this.lHost.AutoSize = true;
            this.lHost.Location = new System.Drawing.Point(57, 22);
            this.lHost.Name = "lHost";
            this.lHost.Size = new System.Drawing.Size(29, 13);
            this.lHost.TabIndex = 14;
            this.lHost.Text = "Host";
            // 
            // comboBox1
            // 
            this.comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox1.FormattingEnabled = true;
            this.comboBox1.Location = new System.Drawing.Point(71, 4);
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.Size = new System.Drawing.Size(95, 21);
            this.comboBox1.TabIndex = 11;
            // 
            // comboBox2
            // 
            this.comboBox2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox2.FormattingEnabled = true;
            this.comboBox2.Items.AddRange(new object[] {
            "0",
            "1",
            "1.5",
            "2"});
            this.comboBox2.Location = new System.Drawing.Point(71, 83);
            this.comboBox2.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.comboBox2.Name = "comboBox2";
            this.comboBox2.Size = new System.Drawing.Size(95, 21);
            this.comboBox2.TabIndex = 10;
            // 
            // numericUpDown1
            // 
            this.numericUpDown1.Location = new System.Drawing.Point(235, 6);
            this.numericUpDown1.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.numericUpDown1.Name = "numericUpDown1";
            this.numericUpDown1.Size = new System.Drawing.Size(77, 20);
            this.numericUpDown1.TabIndex = 9;
            // 
            // comboBox3
            // 
            this.comboBox3.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox3.FormattingEnabled = true;
            this.comboBox3.Items.AddRange(new object[] {
            "2400",
            "4800",
            "9600",
            "19200",
            "38400",
            "57600",
            "115200"});
            this.comboBox3.Location = new System.Drawing.Point(71, 56);
            this.comboBox3.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.comboBox3.Name = "comboBox3";
            this.comboBox3.Size = new System.Drawing.Size(95, 21);
            this.comboBox3.TabIndex = 7;
            // 
            // comboBox4
            // 
            this.comboBox4.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox4.FormattingEnabled = true;
            this.comboBox4.Items.AddRange(new object[] {
            "None",
            "Even",
            "Mark",
            "Odd",
            "Space"});
            this.comboBox4.Location = new System.Drawing.Point(71, 30);
            this.comboBox4.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.comboBox4.Name = "comboBox4";
            this.comboBox4.Size = new System.Drawing.Size(95, 21);
            this.comboBox4.TabIndex = 6;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(170, 7);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(47, 13);
            this.label1.TabIndex = 4;
            this.label1.Text = "DataBits";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(4, 83);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(47, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "StopBIts";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(3, 56);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(49, 13);
            this.label3.TabIndex = 2;
            this.label3.Text = "baudrate";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(3, 31);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(32, 13);
            this.label4.TabIndex = 1;
            this.label4.Text = "parity";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(3, 7);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(47, 13);
            this.label5.TabIndex = 0;
            this.label5.Text = "ComPort";
            // 
            // fCommunicate
            // 
            this.AcceptButton = this.bDownload;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.CancelButton = this.bClose;
            this.ClientSize = new System.Drawing.Size(337, 304);
            this.Controls.Add(this.bHelp);
            this.Controls.Add(this.bSave);
            this.Controls.Add(this.bLoad);
            this.Controls.Add(this.tcComm);
            this.Controls.Add(this.pbProcess);
            this.Controls.Add(this.bClose);
            this.Controls.Add(this.bDownload);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "fCommunicate";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Network";
            ((System.ComponentModel.ISupportInitialize)(this.pbProcess)).EndInit();
            this.tcComm.ResumeLayout(false);
            this.tpRS232.ResumeLayout(false);
            this.tpRS232.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nuRSDatabits)).EndInit();
            this.tpModem.ResumeLayout(false);
            this.tpModem.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nuMRetry)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nuMDataBits)).EndInit();
            this.tpTcp.ResumeLayout(false);
            this.tpTcp.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nuTPort)).EndInit();
            this.tpAJAXRS.ResumeLayout(false);
            this.tpAJAXRS.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nuRSAJDataBits)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tbPort)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown1)).EndInit();
            this.ResumeLayout(false);

        }
		#endregion
	}
}
