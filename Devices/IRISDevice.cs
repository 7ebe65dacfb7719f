/*
 * Provides an IRIS device on top of TTDevice: Connect creates a USB or TCP media according to
 * CommunicationType, hooks its events to private relays that re-raise them on this class's own
 * events, and records whether the connection succeeded. SendCommand uses the media Connect
 * created, so Connect has to come first; it fills in a zero length byte, sends, copies the reply
 * and reports failures through OnError. IrisLogLine and IRIS_LOG read log entries one index at a
 * time and build an HTML table from them. The remaining static helpers convert between hex
 * strings, byte arrays and UTF-16 hex, and map two-character hex type codes to type names.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Windows;
using System.Text;
using Medias;

namespace Devices
{
    class IRISDevice : TTDevice
    {
        /// <summary>
        /// Each call builds a new media object. An unsupported communication type leaves media
        /// null, attaches no handlers and returns COMMONERROR without touching isConnected.
        /// </summary>
        public override CommunicationStatus Connect(XmlDocument connectionProperties)
        {
            switch (CommunicationType)
            {
                case TTCommunicationType.USB: media = new IRIS_USB(); break;
                case TTCommunicationType.TCP: media = new TCP();      break;
                default: media = null; return CommunicationStatus.COMMONERROR;
            }

            // Handlers are attached before media.Connect, so events the media raises while
            // connecting already reach this class's subscribers.
            media.OnConnected    += new EventHandler(MediaConnected);
            media.OnDisconnected += new EventHandler(MediaDisconnected);
            media.OnError        += new ErrorOccuredEvent(MediaError);
            media.OnSent         += new EventHandler(MediaSent);
            CommunicationStatus status = media.Connect(connectionProperties);
            isConnected = (status == CommunicationStatus.OK);
            return status;
        }
        /// <summary>
        /// The media relays pass on the media's sender unchanged, while SendCommand raises OnSent
        /// and OnError itself, with this device as sender for OnSent.
        /// </summary>
        public event EventHandler OnConnected;
        public event EventHandler OnSent;
        public event EventHandler OnDisconnected;
        public event ErrorOccuredEvent OnError;
        /// <summary>
        /// Does nothing for this device type.
        /// </summary>
        public override void InitBases(string bases)
        {
        }

        /// <summary>
        /// The null checks keep an event with no subscribers from being invoked.
        /// </summary>
        void MediaSent(object sender, EventArgs e)
        {
            if (OnSent != null) OnSent(sender, e);
        }
        void MediaError(string operation, CommunicationStatus status)
        {
            if (OnError != null) OnError(operation, status);
        }
        void MediaDisconnected(object sender, EventArgs e)
        {
            if (OnDisconnected != null) OnDisconnected(sender, e);
        }
        void MediaConnected(object sender, EventArgs e)
        {
            if (OnConnected != null) OnConnected(sender, e);
        }

        public override void Disconnect()
        {
            // Disconnect is only passed on when there is a media and it reports it is connected.
            if (media != null && media.IsConnected) media.Disconnect();
            // Cleared even when there is no media or it reports it is not connected.
            isConnected = false;
        }
        public override byte[] SendCommand(byte[] command)
        {
            // A zero first byte asks for the length to be filled in as the total length minus 3,
            // so a 4-byte command gets 1. The caller's array is changed in place, and
            // Convert.ToByte throws OverflowException when the result falls outside 0 to 255.
            if (command[0] == 0)     command[0] = Convert.ToByte(command.Length - 3);
            byte[] response = media.SendCommand(command,40);
            // A missing reply raises OnError and returns null; OnSent is raised only once a reply
            // has arrived.
            if (response == null)
            {
                if (OnError != null) OnError("Response not valid", CommunicationStatus.COMMONERROR);
                return null;
            }
            int rsize = response.Length;
            if (OnSent != null) OnSent(this, new EventArgs());
            // Copies the reply into a new array, so the caller gets its own buffer rather than the
            // media's.
            byte[] res = new byte[rsize];
            Array.Copy(response, 0, res, 0, rsize);
            if (!ValidAnswer(res))
            {
                if (OnError != null) OnError("Response not valid", CommunicationStatus.COMMONERROR);
                return null;
            }
            return res;
        }

        private bool ValidAnswer(byte[] buf)
        {
            return true;
        }


        //logging public function
        public static string IrisLogLine(TTDevice device, short messageIdx)
        {
            // Request is a length byte, command type 0xff, then the log index big-endian: index
            // 258 gives 0x01, 0x02 in bytes 2 and 3.
            byte[] cmd = new byte[4];
            cmd[0] = 1; // message length
            cmd[1] = 0xff; // command type
            cmd[2] = (byte)((messageIdx & 0xff00) >> 8);
            cmd[3] = (byte)((messageIdx & 0x00ff));
            string result = "";
            byte[] response = device.SendCommand(cmd);
            // A reply counts only if it has a nonzero first byte and its second byte is not 0x11;
            // anything else gives an empty string.
            if (response != null && response.Length >= 2 && (response[0] != 0) && (response[1] != 0x11))
            {
                // Text begins at offset 6 and runs response[0] - 3 bytes, capped by what the
                // buffer really holds. With response[0] = 13 and a 20-byte reply, count is min(10,
                // 14) = 10 bytes, decoded as 5 UTF-16 little-endian characters.
                int count = Math.Min(response[0] + 1 - 4, response.Length - 6);
                if (count > 0)
                {
                    byte[] some = new byte[count];
                    Array.Copy(response, 6, some, 0, some.Length);
                    result = System.Text.Encoding.Unicode.GetString(some);
                    // Embedded NUL characters become spaces, so padding in the reply shows as
                    // blanks.
                    result = result.Replace("\0", " ");
                }
            }
            return result;
        }
        public static void IRIS_LOG(TTDevice device,StringBuilder result)
        {
            result.Append("<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=UTF-8\" /></head><body>");
            result.Append("<table width=\"100%\" border=\"0\">");
            // Reads indices 0 to 10000 and stops at the first empty line, so an empty or rejected
            // reply ends the log. Rows are appended to the caller's builder after any content it
            // already holds.
            for (short idx = 0; idx <= 10000; idx++)
            {
                string res = IrisLogLine(device,idx);
                if (res == "") 
                {
                    break;
                }
                result.Append("<tr><td>");
                result.Append(res);
                result.Append("</td></tr>");
            }
            result.Append("</table></body></html>");
        }

        /// <summary>
        /// Two uppercase hex digits per byte, so {0x0A, 0xFF} gives "0AFF". pos + size must not run
        /// past the end of the array.
        /// </summary>
        static string ByteArray2Hex(byte[] inarr, int pos, int size)
        {
            string strResult = "";
            string strTmp = "";
            for (int i = pos; i < pos + size; i++)
            {
                strTmp = Convert.ToString(inarr[i], 16);
                if (strTmp.Length == 1)
                    strTmp = "0" + strTmp;
                strResult += strTmp;
            }
            return strResult.ToUpper();
        }
        //转换类函数
        public static byte[] String2ByteArray(string ins)
        {
            // Each pair of hex digits becomes one byte; with an odd length the last character is
            // dropped, so "0AFF1" gives {0x0A, 0xFF}. A non-hex pair makes Convert.ToByte throw
            // FormatException.
            byte[] outarr = new byte[ins.Length / 2];
            for (int i = 0; i < ins.Length - 1; i = i + 2)
            {
                string strTmp = ins.Substring(i, 1) + ins.Substring(i + 1, 1);
                outarr[i/2] = Convert.ToByte(strTmp, 16);
            }
            return outarr;
        }
        //转换类函数
        private static string GetUnicodeValue(string s)
        {
            // Re-encodes the string as UTF-16 little-endian and hex-dumps it, so "A" gives "4100".
            byte[] tmp = Encoding.UTF8.GetBytes(s);
            byte[] converted = Encoding.Convert(Encoding.UTF8, Encoding.Unicode, tmp);
            return ByteArray2Hex(converted, 0, converted.Length);
        }
        public static void BYTE2HEX(byte[] data, int bytePos, int length, ref string result)
        {
            string t = "";
            for (int bc = bytePos; bc < (bytePos + length); bc++)
            {
                // Two lowercase digits a byte, so 0x05 gives "05" and 0x1A gives "1a". Each of those
                // characters is then hex-encoded as UTF-16 by GetUnicodeValue, so {0x1A} ends as
                // "31006100".
                t += data[bc].ToString("x2");

            }
            // result is overwritten, not appended to.
            result = GetUnicodeValue(t);
        }
        /// <summary>
        /// Matching is exact and case-sensitive, so "0b" falls through to IRIS_NONE while "0B"
        /// gives IRIS_LOOP; ByteArray2Hex's uppercase output matches these labels. The same code
        /// can mean a different type in each of these lookup methods, so the caller must pick the
        /// right one.
        /// </summary>
        public static void GETPERIPHERIALTYPE(string typeValue, ref string result)
        {
            switch (typeValue)
            {
                case "01":
                    result = "IRIS_INPUT4_OUTREL4_OUTMON4";
                    break;
                case "02":
                    result = "IRIS_INPUT4_OUTREL20_OUTMON4";
                    break;
                case "03":
                    result = "IRIS_INPUT0_OUTREL0_OUTMON4";
                    break;
                case "04":
                    result = "IRIS_INPUT0_OUTREL4_OUTMON4";
                    break;
                case "05":
                    result = "IRIS_INPUT4_OUTREL0_OUTMON4";
                    break;
                case "0B":
                    result = "IRIS_LOOP";
                    break;
                case "0C":
                    result = "IRIS_TTELOOP";
                    break;
                case "0F":
                    result = "IRIS_LOOP1_OUTREL4";
                    break;
                case "10":
                    result = "IRIS_LOOP1_INPUT4";
                    break;
                case "15":
                    result = "IRIS_POWER_SUPPLY";
                    break;
                default:
                    result = "IRIS_NONE";
                    break;
            }
        }
        /// <summary>
        /// "00" and any unknown code both give IRIS_SNONE.
        /// </summary>
        public static void GETLOOPSENSORTYPE(string typeValue, ref string result)
        {
            switch (typeValue)
            {
                case "00":
                    result = "IRIS_SNONE";
                    break;
                case "01":
                    result = "IRIS_S1251E";
                    break;
                case "02":
                    result = "IRIS_S2251EM";
                    break;
                case "03":
                    result = "IRIS_S2251EIS";
                    break;
                case "04":
                    result = "IRIS_S6200";
                    break;
                case "05":
                    result = "IRIS_SFTXP1";
                    break;
                case "06":
                    result = "IRIS_S6500";
                    break;
                case "07":
                    result = "IRIS_S5251EM";
                    break;
                case "08":
                    result = "IRIS_S5251REM";
                    break;
                case "09":
                    result = "IRIS_S5251HTEM";
                    break;
                case "0A":
                    result = "IRIS_S2251TEM";
                    break;
                case "0B":
                    result = "IRIS_SLZR1M";
                    break;
                case "0C":
                    result = "IRIS_S7251";
                    break;
                default:
                    result = "IRIS_SNONE";
                    break;
            }
        }
        /// <summary>
        /// Labels are not in numeric order here; "00" and unknown codes both give IRIS_TTENONE.
        /// </summary>
        public static void GETTTEDEVICETYPE(string typeValue, ref string result)
        {
            switch (typeValue)
            {
                case "00":
                    result = "IRIS_TTENONE";
                    break;
                case "19":
                    result = "IRIS_ADDR.BASEB24A";
                    break;
                case "1A":
                    result = "IRIS_CALLPOINTMCP50";
                    break;
                case "1D":
                    result = "IRIS_INPUT/OUTPUTM22";
                    break;
                case "1E":
                    result = "IRIS_SOUNDERWSOU";
                    break;
                case "1F":
                    result = "IRIS_ZONEMONITORMC";
                    break;
                case "1B":
                    result = "IRIS_MIO40";
                    break;
                case "1C":
                    result = "IRIS_MIO04";
                    break;
                case "20":
                    result = "IRIS_MCP150";
                    break;
                case "21":
                    result = "IRIS_MIO22";
                    break;
                case "22":
                    result = "IRIS_MINP";
                    break;
                case "23":
                    result = "IRIS_MOUT";
                    break;
                case "24":
                    result = "IRIS_T110";
                    break;
                case "25":
                    result = "IRIS_T110_I";
                    break;
                case "26":
                    result = "IRIS_S130";
                    break;
                case "27":
                    result = "IRIS_S130_I";
                    break;
                case "28":
                    result = "IRIS_M140";
                    break;
                case "29":
                    result = "IRIS_M140_I";
                    break;
                default:
                    result = "IRIS_TTENONE";
                    break;
            }
        }
        /// <summary>
        /// "00" and unknown codes both give IRIS_MNONE.
        /// </summary>
        public static void GETLOOPMODULETYPE(string typeValue, ref string result)
        {
            switch (typeValue)
            {
                case "00":
                    result = "IRIS_MNONE";
                    break;
                case "0D":
                    result = "IRIS_MM210E";
                    break;
                case "0E":
                    result = "IRIS_MM220E";
                    break;
                case "0F":
                    result = "IRIS_MM221EINPUT";
                    break;
                case "10":
                    result = "IRIS_MM221EOUTPUT";
                    break;
                case "11":
                    result = "IRIS_MM201E";
                    break;
                case "12":
                    result = "IRIS_MM501ME";
                    break;
                case "13":
                    result = "IRIS_MM503ME";
                    break;
                case "14":
                    result = "IRIS_MM500KAC";
                    break;
                case "15":
                    result = "IRIS_MM512ME";
                    break;
                case "16":
                    result = "IRIS_MM201E_240";
                    break;
                case "17":
                    result = "IRIS_MDBS24/EMA24";
                    break;
                case "18":
                    result = "IRIS_MM210E_CZ";
                    break;
                case "19":
                    result = "IRIS_M10-2251TEM";
                    break;
                default:
                    result = "IRIS_MNONE";
                    break;
            }
        }

        public static void MAKEINT16(string data, ref byte[] result)
        {
            // data holds four hex digits with the low byte first: "3412" gives 0x1234.
            // BitConverter then writes it in the machine's byte order, which is {0x34, 0x12} on a
            // little-endian machine.
            short res = Convert.ToInt16(data.Substring(2, 2), 16);
            res = (short)((res * 256) + Convert.ToInt16(data.Substring(0, 2), 16));
            result = BitConverter.GetBytes(res);
        }
        public static void SWITCHBYTES(string data, ref byte[] result)
        {
            // Swaps the two digit pairs before parsing, so "3412" also becomes 0x1234 and gives
            // the same bytes as MAKEINT16.
            short res = Convert.ToInt16(data.Substring(2, 2) + data.Substring(0, 2), 16);
            result = BitConverter.GetBytes(res);
        }
        public static void YEAR2BYTES(string data, ref byte[] result)
        {
            // The whole string is parsed as hex and only its low 16 bits are kept, written
            // big-endian: "1234" gives {0x12, 0x34}.
            int value = Convert.ToInt32(data, 16);
            result = new byte[2];
            result[0] = (byte)((value & 0xff00) >> 8);
            result[1] = (byte)(value & 0x00ff);
        }
        public static void TEXT2BYTES(string data, ref byte[] result)
        {
            List<byte> value = new List<byte>();
            // Each character becomes two bytes, a zero followed by its digit value; characters
            // byte.Parse rejects give 0, so "4a" gives {0, 4, 0, 0}.
            for (int i = 0; i < data.Length; i++)
            {
                value.Add(0);
                try
                {
                    value.Add(byte.Parse(data.Substring(i, 1)));
                }
                catch
                {
                    value.Add(0);
                }
            }
            result = value.ToArray();
        }
    }
}
