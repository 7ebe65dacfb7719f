/*
 * Drives a dial-up modem over a serial port. The constructor loads timing, buffer, logging and
 * init settings from an XML file beside the executable. Connect opens the port, sends the init
 * string, takes the line off hook and dials, then loops until port_DataReceived has seen CONNECT
 * in the modem's text replies. After that the handler stops consuming input: SendCommand writes
 * raw command bytes, and ReadResult polls the port for a frame bounded by AA 55 and AA 03 markers.
 * The connectSeen flag and the response text are shared between the event thread and Connect under
 * connectLock.
 */
using System;
using System.IO.Ports;
using System.IO;
using System.Threading;
using System.Xml;
using System.Windows.Forms;

namespace Medias
{
    public class Modem : TTMedia
    {
        protected SerialPort port;

        /// <summary>
        /// Holds the loaded configuration; each value is found by its ELEMENT ID and read from the
        /// VALUE attribute.
        /// </summary>
        protected XmlDocument xml_conf = new XmlDocument();
        /// <summary>
        /// These defaults last only until the constructor finishes, because it overwrites each one
        /// from the configuration and throws if any element is missing.
        /// </summary>
        int Connect_TimeOut_mSec = 100000;
        int Receive_TimeOut_mSec = 10000;
        int Receive_Repeat_Count = 3;
        int RECEIVE_BUF_LEN = 4096;
        string LogFileName = "modem_log.txt";
        /// <summary>
        /// Connect replaces this with the INITSTRING attribute before it is sent, so the configured
        /// value is never the one written to the modem.
        /// </summary>
        string modem_init_string = "ATE1M1X3V1S10=255L3";
        int sleep_between_send_and_receive = 200;
        int sleep_between_receive_and_send = 200;
        public override event EventHandler OnConnected;
        public override event EventHandler OnSent;
        public override event EventHandler OnDisconnected;
        private event ErrorOccuredEvent _OnError;
        public override event ErrorOccuredEvent OnError
        {
            add { _OnError += value; }
            remove { _OnError -= value; }
        }
        public Modem()
        {
            port = new SerialPort();

            // The path is built from the executable's folder, not the current directory; a missing
            // file makes File.ReadAllText throw, and the Modem cannot be constructed.
            string fileName = System.IO.Path.GetDirectoryName(Application.ExecutablePath) + "\\config\\modem_config.xml";
            xml_conf.LoadXml(System.IO.File.ReadAllText(fileName));
            Connect_TimeOut_mSec = Convert.ToInt32(xml_conf.SelectSingleNode("/ELEMENTS/ELEMENT[@ID='CONNECT_TIMEOUT_MSECONDS']").Attributes["VALUE"].Value);
            Receive_TimeOut_mSec = Convert.ToInt32(xml_conf.SelectSingleNode("/ELEMENTS/ELEMENT[@ID='RECEIVE_TIMEOUT_MSECONDS']").Attributes["VALUE"].Value);
            Receive_Repeat_Count = Convert.ToInt32(xml_conf.SelectSingleNode("/ELEMENTS/ELEMENT[@ID='RECEIVE_REPEAT_COUNT']").Attributes["VALUE"].Value);
            RECEIVE_BUF_LEN = Convert.ToInt32(xml_conf.SelectSingleNode("/ELEMENTS/ELEMENT[@ID='RECEIVE_BUF_LEN']").Attributes["VALUE"].Value);
            LogFileName = xml_conf.SelectSingleNode("/ELEMENTS/ELEMENT[@ID='LOG_FILE_NAME']").Attributes["VALUE"].Value;
            modem_init_string = xml_conf.SelectSingleNode("/ELEMENTS/ELEMENT[@ID='INIT_STRING']").Attributes["VALUE"].Value;
            sleep_between_send_and_receive = Convert.ToInt32(xml_conf.SelectSingleNode("/ELEMENTS/ELEMENT[@ID='SLEEP_BETWEEN_SEND_AND_RECEIVE']").Attributes["VALUE"].Value);
            sleep_between_receive_and_send = Convert.ToInt32(xml_conf.SelectSingleNode("/ELEMENTS/ELEMENT[@ID='SLEEP_BETWEEN_RECEIVE_AND_SEND']").Attributes["VALUE"].Value);

            port.DataReceived += new SerialDataReceivedEventHandler(port_DataReceived);
        }

        private void LogData(string s)
        {
            // An empty LOG_FILE_NAME turns logging off; a relative name resolves against the
            // current directory, unlike the configuration path.
            if (LogFileName == "") return;
            File.AppendAllText(LogFileName, s);

        }
        /// <summary>
        /// connectSeen becomes 1 once "CONNECT" is seen in the modem's text replies; after that the
        /// event handler stops reading so SendCommand and ReadResult get the raw bytes.
        /// </summary>
        int connectSeen = 0;
        object connectLock = new object();
        string response = "";
        /// <summary>
        /// Shared state is guarded by connectLock because this runs on the serial port's event
        /// thread while Connect polls connectSeen.
        /// </summary>
        void port_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {

            Monitor.Enter(connectLock);
            bool flag = false;
            flag = (connectSeen == 1);
            Monitor.Exit(connectLock);
            if (flag) return;
            Monitor.Enter(connectLock);
            // Text is appended rather than replaced, so a CONNECT split across two events is still
            // matched.
            response += port.ReadExisting();
            flag = response.Contains("CONNECT");
            Monitor.Exit(connectLock);
            if (flag)
            {
                Monitor.Enter(connectLock);
                connectSeen = 1;
                Monitor.Exit(connectLock);
            }
        }

        private CommunicationStatus ConnectToPort(System.Xml.XmlDocument connectionProperties)
        {
            port.PortName = connectionProperties.LastChild.Attributes["COM"].Value;
            switch (connectionProperties.LastChild.Attributes["PARITY"].Value)
            {
                case "Space":
                    port.Parity = Parity.Space;
                    break;
                case "None":
                    port.Parity = Parity.None;
                    break;
                case "Odd":
                    port.Parity = Parity.Odd;
                    break;
                case "Even":
                    port.Parity = Parity.Even;
                    break;
                case "Mark":
                    port.Parity = Parity.Mark;
                    break;
                default:
                    port.Parity = Parity.None;
                    break;
            }

            // DTR and RTS are raised, and NewLine is a carriage return, so each WriteLine ends an
            // AT command with CR.
            port.DtrEnable = true;
            port.DiscardNull = false;
            port.RtsEnable = true;
            port.NewLine = "\r";

            port.BaudRate = Convert.ToInt32(connectionProperties.LastChild.Attributes["BAUDRATE"].Value);
            port.DataBits = Convert.ToInt32(connectionProperties.LastChild.Attributes["DATABITS"].Value);

            switch (connectionProperties.LastChild.Attributes["STOPBITS"].Value)
            {
                case "0":
                    port.StopBits = StopBits.None;
                    break;
                case "1":
                    port.StopBits = StopBits.One;
                    break;
                case "1.5":
                    port.StopBits = StopBits.OnePointFive;
                    break;
                case "2":
                    port.StopBits = StopBits.Two;
                    break;
            }
            port.ReadTimeout = 50;
            port.WriteTimeout = -1;

            try
            {

                port.Open();
            }
            catch
            {
                if (_OnError != null) _OnError("Connection", CommunicationStatus.COMMONERROR);
                // The port is closed after a failed Open; on success OnConnected is not raised
                // here, because Connect raises it only after CONNECT.
                port.Close();
                return CommunicationStatus.COMMONERROR;
            }
            if (!port.IsOpen) if (_OnError != null) _OnError("Connection", CommunicationStatus.COMMONERROR);
            isConnected = port.IsOpen;

            if (!port.IsOpen) return CommunicationStatus.COMMONERROR;
            return CommunicationStatus.OK;
        }

        public override CommunicationStatus Connect(XmlDocument connectionProperties)
        {
            // Both MYNUMBER and INITSTRING must be present in the connection XML; a missing one
            // throws before the port is touched.
            string modem_call_number = connectionProperties.LastChild.Attributes["MYNUMBER"].Value;
            modem_init_string = connectionProperties.LastChild.Attributes["INITSTRING"].Value;

            // State is reset before the port opens so that text or a CONNECT left from an earlier
            // call cannot end this call's wait early.
            Monitor.Enter(connectLock);
            response = "";
            connectSeen = 0;
            Monitor.Exit(connectLock);
            CommunicationStatus res = ConnectToPort(connectionProperties);
            if (res != CommunicationStatus.OK) return res;
            // Each one-second pause gives the modem time to answer the previous AT command before
            // the next one is written; the answers collect in response.
            System.Threading.Thread.Sleep(1000);
            port.WriteLine(modem_init_string);
            System.Threading.Thread.Sleep(1000);
            port.WriteLine("ath1");
            System.Threading.Thread.Sleep(1000);
            // The dial string is the literal ATDTt followed by MYNUMBER, ended by CR from
            // WriteLine.
            port.WriteLine("ATDTt" + modem_call_number);
            DateTime start = DateTime.Now;
            // Loops without sleeping, checking connectSeen, until CONNECT is seen or
            // Connect_TimeOut_mSec passes; for example, with 100000 ms the modem has 100 s from
            // the dial command to connect.
            while (true)
            {
                bool flag = false;
                Monitor.Enter(connectLock);
                flag = (connectSeen == 1);
                Monitor.Exit(connectLock);
                if (flag)
                {
                    if (OnConnected != null) OnConnected(this, new EventArgs());
                    break;
                }
                DateTime end = DateTime.Now;
                TimeSpan sp = end - start;
                if (sp.TotalMilliseconds > Connect_TimeOut_mSec)
                {
                    // On timeout the port is closed and TIMEOUT is returned without raising
                    // OnConnected or OnError.
                    port.Close();
                    res = CommunicationStatus.TIMEOUT;
                    break;
                }
            }
            return res;
        }

        public override void Disconnect()
        {
            if (port.IsOpen)
            {

                // +++ is written without a line end and followed by a one-second pause, so the
                // modem can return to command mode before ATH hangs up.
                port.Write("+++");
                System.Threading.Thread.Sleep(1000);
                port.WriteLine("ATH");
                System.Threading.Thread.Sleep(1000);
                port.Close();
            }
            isConnected = false;
            if (OnDisconnected != null) OnDisconnected(this, new EventArgs());
        }
        /// <summary>
        /// Writes each byte as hex without zero-padding, followed by "; "; for example, {0x0A,
        /// 0xFF} gives "a; ff; ".
        /// </summary>
        public string DisplayArray(byte[] buf)
        {
            string result = "";
            for (int i = 0; i < buf.Length; i++)
            {
                result += Convert.ToString(buf[i], 16) + "; ";
            }
            return result;
        }
        /// <summary>
        /// Returns the bytes from the AA 55 start marker through the AA 03 end marker. Returns null
        /// on timeout, on a full buffer, or on an end marker with no start before it.
        /// </summary>
        private byte[] ReadResult(ref bool flag)
        {
            bool f = true;
            int ReceiveByteCNT = 0;
            int ReceiveInBufCNT = 0;
            byte[] ReadBuffer = new byte[RECEIVE_BUF_LEN];
            string Receive_string = "";
            // Both searches run on an empty string here, so both positions start at -1 and the
            // loop is entered.
            int msg_start_pos = Receive_string.IndexOf("0xaa0x55");
            int msg_end_pos = Receive_string.IndexOf("0xaa0x03");
            DateTime Start = DateTime.Now;
            // The hex text has four characters per byte, and 'x' appears only as the second
            // character of each group, so a marker can match only at a multiple of 4, and its
            // position divided by 4 is its byte index.
            while (!(msg_start_pos >= 0 && msg_end_pos >= 0 && msg_start_pos < msg_end_pos))
            {
                // An end marker found without a start before it ends the read at once with null
                // and no timeout log; an end marker at byte 0 does not trigger this, because the
                // test is > 0.
                if (msg_end_pos > 0)
                {
                    return null;
                }
                // The 2 ms pause keeps the polling loop from spinning while bytes trickle in.
                System.Threading.Thread.Sleep(2);
                ReceiveByteCNT = port.BytesToRead;
                DateTime fin = DateTime.Now;
                TimeSpan sp = fin - Start;
                if (sp.TotalMilliseconds > Receive_TimeOut_mSec)
                {
                    f = false;
                    break;
                }
                if (ReceiveByteCNT > 0)
                {
                    // No more than the buffer has room for; a full buffer ends the read below.
                    ReceiveByteCNT = Math.Min(ReceiveByteCNT, RECEIVE_BUF_LEN - ReceiveInBufCNT);
                    port.Read(ReadBuffer, ReceiveInBufCNT, ReceiveByteCNT);
                    for (int i = ReceiveInBufCNT; i < ReceiveInBufCNT + ReceiveByteCNT; i++)
                    {
                        string s = Convert.ToString(ReadBuffer[i], 16);
                        if (s.Length < 2) s = "0" + s;
                        s = "0x" + s;
                        Receive_string += s;
                    }
                    ReceiveInBufCNT += ReceiveByteCNT;
                }
                msg_start_pos = Receive_string.IndexOf("0xaa0x55");
                // Searching for the end from the start position skips end markers that come before
                // the start; when the start is at 0 or missing, the plain search is used instead.
                if (msg_start_pos > 0)
                {
                    msg_end_pos = Receive_string.IndexOf("0xaa0x03", msg_start_pos);
                }
                else
                    msg_end_pos = Receive_string.IndexOf("0xaa0x03");
                // A full buffer counts as a failure like a timeout, even if the markers would have
                // arrived later.
                if (ReceiveInBufCNT > RECEIVE_BUF_LEN - 1)
                {
                    f = false;
                    break;
                }
            }



            byte[] res;
            if (f)
            {
                // Positions count hex characters, and the +8 covers the end marker's two bytes.
                // Example: a start at 0 and an end marker at 24 (byte 6) give L = (24 + 8 - 0) / 4
                // = 8, so bytes 0 to 7 are returned. The end marker begins at least 8 characters
                // after the start, so L is always at least 4.
                int L = (msg_end_pos + 8 - msg_start_pos) / 4;
                res = new byte[L];
                ReceiveByteCNT = 0;
                for (ReceiveByteCNT = 0; ReceiveByteCNT < L; ReceiveByteCNT++)
                {
                    // Copying begins at the start byte, so any bytes before the start marker are
                    // dropped.
                    res[ReceiveByteCNT] = ReadBuffer[msg_start_pos / 4 + ReceiveByteCNT];
                }
            }
            else
            {
                byte[] d = new byte[ReceiveInBufCNT];
                Array.Copy(ReadBuffer, d, ReceiveInBufCNT);
                // Only the timeout and full-buffer paths log the raw buffer.
                LogData("timeout : buffer = " + DisplayArray(d) + "\n");
                res = null;
            }

            return res;
        }


        /// <summary>
        /// The timeout argument is not used; waits come from Receive_TimeOut_mSec and the
        /// configured sleeps.
        /// </summary>
        public override byte[] SendCommand(byte[] command, int timeout)
        {
            bool flag1 = false;
            // j counts failed reads across all sends; the outer loop repeats the whole exchange
            // until a read returns a frame or j reaches zero.
            int j = Receive_Repeat_Count;
            byte[] read_buf = null;
            byte[] res = null;

            while (j > 0 && !flag1)
            {
                int i;
                // The command must have at least four bytes, or this throws outside any try. When
                // byte 3 is 0x76, the first write is skipped and the method only reads; a resend
                // inside the inner loop still writes it.
                if (command[3] != 0x76)
                {
                    try
                    {

                        LogData("send: " + DisplayArray(command) + "\n");

                        port.Write(command, 0, command.Length);

                    }
                    catch
                    {
                        if (_OnError != null) _OnError("send", CommunicationStatus.COMMONERROR);
                        // A failed write closes the port, so Connect must run again before the
                        // next command.
                        port.Close();
                        return null;
                    }
                }

                // Commands with 0x60 in byte 3 allow up to five reads; all other commands get one
                // read.
                i = 5;
                if (command[3] != 0x60)
                {
                    i = 1;
                }

                while (i > 0)
                {
                    try
                    {
                        bool f = false;

                        // A frame from ReadResult always has at least four bytes, so read_buf[3]
                        // below is in range.
                        read_buf = ReadResult(ref f);
                        if (read_buf != null)
                        {
                            flag1 = true;
                            LogData("receive : " + DisplayArray(read_buf) + "\n");
                        }
                        else
                        {
                            // Any non-null read sets flag1, so the outer loop stops after this
                            // inner loop; j decides the outcome only when every read in it failed.
                            j--;
                            LogData("receive : null\n");
                        }
                        // A reply with 0x80 in byte 3 ends the reads at once; any other reply, or
                        // none, uses up one read, and a 0x61 reply is kept in res. Example: for a
                        // 0x60 command, a 0x61 reply and then a 0x80 reply take i from 5 to 4,
                        // cause a resend, then set i to 0, and the 0x61 reply is returned rather
                        // than the last one.
                        if (read_buf == null || read_buf[3] != 0x80)
                        {
                            i--;
                            if (read_buf != null)
                            {
                                if (read_buf[3] == 0x61)
                                {
                                    res = new byte[read_buf.Length];
                                    Array.Copy(read_buf, res, read_buf.Length);
                                }
                            }
                        }
                        else
                        {
                            i = 0;
                        }

                    }
                    catch
                    {
                        if (_OnError != null) _OnError("receive", CommunicationStatus.COMMONERROR);
                        port.Close();
                        return null;

                    }

                    // With i = 5 and no 0x80 reply, the reads leave i at 4, 3, 2, 1 and 0, so
                    // three resends happen and the last two reads both wait on the third resend.
                    if (i > 1)
                    {
                        System.Threading.Thread.Sleep(sleep_between_send_and_receive);
                        try
                        {
                            LogData("send: " + DisplayArray(command) + "\n");
                            port.Write(command, 0, command.Length);
                        }
                        catch
                        {
                            if (_OnError != null) _OnError("send", CommunicationStatus.COMMONERROR);
                            port.Close();
                            return null;
                        }
                    }
                }
            }



            // This pause applies on every path that reaches the end, before either result is
            // returned.
            System.Threading.Thread.Sleep(sleep_between_receive_and_send);
            if (res != null)
            {

                return res;
            }

            // Without a kept 0x61 reply, this is the last read, which is null when every attempt
            // failed.
            return read_buf;
        }
        public override void SendCommandNoResponse(byte[] command)
        {
            // Only SendCommand is usable on a modem link; these three methods always throw.
            throw new Exception("The method or operation is not implemented.");
        }
        public override byte[] JustReadResult(int timeout)
        {
            throw new Exception("The method or operation is not implemented.");
        }
        public override void JustSendCommand(byte[] command, int timeout)
        {
            throw new Exception("The method or operation is not implemented.");
        }

    }
}
