/*
 * Drives a device through a serial media object and turns the device's replies into text and HTML.
 * Connect picks the media from CommunicationType, tags the connection XML, reads the retry count
 * and subscribes to the media's events; the forwarders re-raise them as this class's own events.
 * SendCommand is the single entry for commands: special three-byte prefixes divert to the file
 * routines, and anything else goes straight to the media. CA62SE_LOG builds on SendCommand to page
 * through a log. The static helpers convert between raw byte fields and strings that carry text as
 * hex digits of UTF-16 bytes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Medias;
using System.Xml;


namespace Devices
{
    /// <summary>
    /// Connect below accepts only AJAXRS232; every other value makes it fail with COMMONERROR.
    /// </summary>
    public enum TTCommunicationType
    {
        RS232,
        MODEM,
        USB,
        TCP,
        AJAXRS232
    }

    public class AjaxDevice : TTDevice
    {

        public AjaxDevice()
        {
        }

        /// <summary>
        /// Changes the caller's document: a DEVICETYPE attribute is appended to its last child
        /// before the media sees it, so the media reads the tagged XML.
        /// </summary>
        public override Medias.CommunicationStatus Connect(System.Xml.XmlDocument connectionProperties)
        {
            XmlAttribute xa;
            switch (CommunicationType)
            {
                case TTCommunicationType.AJAXRS232:
                    media = new AJAXRS232();
                    xa = connectionProperties.CreateAttribute("DEVICETYPE");
                    xa.Value = "1";
                    connectionProperties.LastChild.Attributes.Append(xa);
                    break;
                // No media is created here, so RetryCount and the event wiring are left untouched.
                default:
                    media = null;
                    return CommunicationStatus.COMMONERROR;
            }
            // One attempt unless RETRYCOUNT is present; int.Parse throws on a non-numeric value,
            // and 0 makes the retry loops in CA62SE_LOG send nothing.
            RetryCount = 1;
            if (connectionProperties.LastChild.Attributes["RETRYCOUNT"] != null)
                RetryCount = int.Parse(connectionProperties.LastChild.Attributes["RETRYCOUNT"].Value);
            
            // Subscriptions belong to the freshly created media, so each Connect call wires a new
            // object.
            media.OnConnected += new EventHandler(MediaConnected);
            media.OnDisconnected += new EventHandler(MediaDisconnected);
            media.OnError += new Medias.ErrorOccuredEvent(MediaError);
            media.OnSent += new EventHandler(MediaSent);

            // isConnected becomes true only when the media reports OK.
            CommunicationStatus status = media.Connect(connectionProperties);
            isConnected = (status == CommunicationStatus.OK);
            return status;

        }

        /// <summary>
        /// These four handlers re-raise media events through the private delegates, and do nothing
        /// when no one has subscribed.
        /// </summary>
        private void MediaSent(object sender, EventArgs e)
        {
            if (onSent != null)
                onSent(sender, e);
        }

        private void MediaError(string operation, Medias.CommunicationStatus status)
        {
            if (onError != null)
                onError(operation, status);
        }

        private void MediaDisconnected(object sender, EventArgs e)
        {
            if (onDisconnected != null)
                onDisconnected(sender, e);
        }

        private void MediaConnected(object sender, EventArgs e)
        {
            if (onConnected != null)
                onConnected(sender, e);
        }

        /// <summary>
        /// Makes three kinds of request, each sent through SendCommand with up to RetryCount
        /// attempts. A reply counts only when its byte 3 equals the request code plus 0x40 (0x83
        /// gives 0xC3). The first reply gives an entry count and the second a start position; the
        /// code then reads that many entries backwards from that position and writes one HTML table
        /// row per entry into result. Any failed step returns early and leaves a partly built
        /// table.
        /// </summary>
        public static void CA62SE_LOG(TTDevice device, StringBuilder result)
        {
            byte[] bb = new byte[1];
            byte[] response = null;
            bb[0] = 0x83;
            // The loop stops at the first matching reply; if the last attempt returns null or a
            // wrong code, the checks below end the method.
            for (int i = 0; i < device.RetryCount; i++)
            {
                response = device.SendCommand(bb);
                if (response != null)
                    if (response[3] == 0xC3)
                    {
                        break;
                    }
            }
            if (response == null)
                return;
            if (response[3] != 0xC3)
                return;

            // Bytes 4–5 are read as a 16-bit value in the machine's byte order and give the number
            // of entries to walk.
            byte[] resBytes = {response[4], response[5]};
            Int16 LogEntriesCount = BitConverter.ToInt16(resBytes, 0);

            bb = new byte[1];
            bb[0] = 0x84;
            for (int i = 0; i < device.RetryCount; i++)
            {
                response = device.SendCommand(bb);
                if (response != null)
                    if (response[3] == 0xC4)
                    {
                        break;
                    }
            }
            if (response == null)
                return;
            if (response[3] != 0xC4)
                return;

            // Bytes 4–5 of the second reply give the index just past the newest entry; the walk
            // starts one below it.
            byte[] resBytes2 = { response[4], response[5] };
            Int16 LogEntryPointer = BitConverter.ToInt16(resBytes2, 0);
            result.AppendLine("<table width=\"100%\">");
            result.AppendLine("<tr>");
            result.AppendLine("<td>Action</td>");
            result.AppendLine("<td>Date</td>");
            result.AppendLine("<td>Time</td>");
            result.AppendLine("<td>Zone/User</td>");
            result.AppendLine("<td>Group</td>");
            result.AppendLine("</tr>");
            // The pointer wraps within 0..count-1. Example: count 5, pointer 2 reads entries 1, 0,
            // 4, 3, 2.
            LogEntryPointer--;
            if (LogEntryPointer < 0)
                LogEntryPointer = Convert.ToInt16(LogEntriesCount - 1);
            int remainingEntries = LogEntriesCount;
            // A count of zero, or a negative count from a high bit in byte 5, skips the loop and
            // yields a header-only table.
            while (remainingEntries > 0)
            {
                bb = new byte[3];
                bb[0] = 0x85;
                // The request is the code followed by the two pointer bytes in the machine's byte
                // order.
                Array.Copy(BitConverter.GetBytes(LogEntryPointer), 0, bb, 1, 2);
                for (int i = 0; i < device.RetryCount; i++)
                {
                    response = device.SendCommand(bb);
                    if (response != null)
                        if (response[3] == 0xC5)
                        {
                            break;
                        }
                }
                if (response == null)
                    return;
                if (response[3] != 0xC5)
                    return;


                // An unlisted code in byte 4 leaves the Action cell empty.
                string actionText = "";
                switch (response[4])
                {
                    case 0x01: actionText = "ALARM_BURGLARY";break;
                    case 0x81: actionText = "ALARM_BURGLARY_1";break;
                    case 0x02: actionText = "RECOVERY_BURGLARY"; break;
                    case 0x03: actionText = "ALARM_FIRE"; break;
                    case 0x04: actionText = "RECOVERY_FIRE"; break;
                    case 0x05: actionText = "ALARM_PANIC"; break;
                    case 0x06: actionText = "RECOVERY_PANIC"; break;
                    case 0x07: actionText = "ALARM_TAMPER"; break;
                    case 0x08: actionText = "RECOVERY_TAMPER"; break;
                    case 0x09: actionText = "ALARM_MEDICAL"; break;
                    case 0x0A: actionText = "RECOVERY_MEDICAL"; break;
                    case 0x0B: actionText = "BYPASS_BURGLARY"; break;
                    case 0x0C: actionText = "BYPASS_RECOVERY_BURGLARY"; break;
                    case 0x0D: actionText = "BYPASS_FIRE"; break;
                    case 0x0E: actionText = "BYPASS_RECOVERY_FIRE"; break;
                    case 0x0F: actionText = "BYPASS_PANIC"; break;
                    case 0x10: actionText = "BYPASS_RECOVERY_PANIC"; break;
                    case 0x11: actionText = "BYPASS_TAMPER"; break;
                    case 0x12: actionText = "BYPASS_RECOVERY_TAMPER"; break;
                    case 0x13: actionText = "BYPASS_MEDICAL"; break;
                    case 0x14: actionText = "BYPASS_RECOVERY_MEDICAL"; break;
                    case 0x15: actionText = "DISARM_USER"; break;
                    case 0x16: actionText = "DISARM_REMOTE_USER"; break;
                    case 0x17: actionText = "DISARM_SWITCH"; break;
                    case 0x18: actionText = "ARM_USER"; break;
                    case 0x19: actionText = "ARM_REMOTE_USER"; break;
                    case 0x1A: actionText = "ARM_SWITCH"; break;
                    case 0x1B: actionText = "ARM_QUICK"; break;
                    case 0x1C: actionText = "ENGINEER_ENTER"; break;
                    case 0x1D: actionText = "ENGINEER_EXIT"; break;
                    case 0x1E: actionText = "AMBUSH_USER"; break;
                    case 0x1F: actionText = "PHONE_LINE_CORRUPTION"; break;
                    case 0x20: actionText = "PHONE_LINE_RECOVERY"; break;
                    case 0x21: actionText = "UNSUCCESSFUL_COMMUNICATION"; break;
                    case 0x22: actionText = "PERIODICAL_TEST"; break;
                    case 0x23: actionText = "MANUAL_TEST"; break;
                    case 0x24: actionText = "FUSE_BLOWN"; break;
                    case 0x25: actionText = "FUSE_RECOVERY"; break;
                    case 0x26: actionText = "SYSTEM_RESET"; break;
                    case 0x27: actionText = "AC_LOSS_EVENT"; break;
                    case 0x28: actionText = "AC_RECOVERY_EVENT"; break;
                    case 0x29: actionText = "BATT_LOW_EVENT"; break;
                    case 0x2A: actionText = "BATT_RECOVERY_EVENT"; break;
                    case 0x2B: actionText = "ZONE_OPEN_EVENT"; break;
                    case 0x2C: actionText = "ZONE_CLOSE_EVENT"; break;
                }
                // The reply must hold at least 12 bytes. Bytes 8–9 fill the Date cell and bytes
                // 10–11 the Time cell, each padded to two digits (7 becomes "07"). Byte 5 goes to
                // Zone/User and byte 7 to Group.
                result.AppendLine(
                    string.Format(
                    "<tr><td>{0}</td><td>{1:d2}.{2:d2}</td><td>{3:d2}:{4:d2}</td><td> {5}</td><td>{7}</td></tr>",
                    actionText, 
                    response[8],
                    response[9],
                    response[10],
                    response[11],
                    response[5],
                    response[6],
                    response[7]
                    ));
                LogEntryPointer--;
                remainingEntries--;
                if (LogEntryPointer < 0)
                    LogEntryPointer = Convert.ToInt16(LogEntriesCount - 1);
            }
            result.AppendLine("</table>");
        }

        /// <summary>
        /// Any exception is swallowed, so a call before Connect, when media is still null, returns
        /// quietly.
        /// </summary>
        public override void Disconnect()
        {
            try
            {
                if (media.IsConnected)
                    media.Disconnect();
            }
            catch {}
        }

        public override void InitBases(string bases)
        {
        }

        /// <summary>
        /// Returns a copy of the reply, or null after raising OnError. OnSent fires for every
        /// non-null reply, in addition to any forwarded media send event.
        /// </summary>
        public override byte[] SendCommand(byte[] command)
        {
            byte[] result=null;

            // The && checks short-circuit on the first byte, so the one- and three-byte log
            // requests never index past their end.
            if ((command[0] == 0xFF) && (command[1] == 0xFF) && (command[2] == 0xFF))
                result = WriteFile(command);
            else if ((command[0] == 0xEE) && (command[1] == 0xEE) && (command[2] == 0xEE))
                result = ReadFile(command[3]);
            else
                result = media.SendCommand(command, 0);
            
            if (result == null)
            {
                if (onError != null)
                    onError.Invoke("Response not valid", CommunicationStatus.COMMONERROR);
                return null;

            }
            else
            {
                int pCount = result.Length;
                if (onSent != null)
                    onSent(this, new EventArgs());

                byte[] packet = new byte[pCount];
                Array.Copy(result, 0, packet, 0, pCount);
                
                if (!ValidAnswer(packet))
                {
                    if (onError != null)
                        onError.Invoke("Response not valid", CommunicationStatus.COMMONERROR);
                    return null;
                }
                
                return packet;
            }
        }
        #region "File functions"

        /// <summary>
        /// The 0x33 request is the same size query that ReadFile uses. A 32-bit value of -1 at
        /// reply offset 8 means there is nothing to remove; otherwise a 0x32 request with the same
        /// file id follows. Neither reply is checked further.
        /// </summary>
        private void DeleteFile(byte fileId)
        {
            byte[] cmd2 = new byte[8];
            cmd2[0] = 0x00;
            cmd2[1] = 0x05;
            cmd2[2] = 0x00;
            cmd2[3] = 0x33;
            cmd2[4] = 0x00;
            cmd2[5] = 0x01;
            cmd2[6] = (byte)fileId;
            cmd2[7] = 0x00;
            byte[] Response = media.SendCommand(cmd2, 0);

            int pfileSize;
            pfileSize = BitConverter.ToInt32(Response, 8);
            if (pfileSize == -1)
                return;

            cmd2 = new byte[8];
            cmd2[0] = 0x00;
            cmd2[1] = 0x05;
            cmd2[2] = 0x00;
            cmd2[3] = 0x32;
            cmd2[4] = 0x00;
            cmd2[5] = 0x01;
            cmd2[6] = (byte)fileId;
            cmd2[7] = 0x00;
            byte[] Response2 = media.SendCommand(cmd2, 0);
        }

        /// <summary>
        /// The command layout is FF FF FF, the file id, then the data. A single 0x00 data byte
        /// deletes the file instead of writing it. Both paths return five zero bytes, so
        /// SendCommand sees a non-null reply whether or not the device accepted it.
        /// </summary>
        private byte[] WriteFile(byte[] command)
        {
            byte[] pFileData = new byte[command.Length - 4];
            Array.Copy(command, 4, pFileData, 0, pFileData.Length);
            if ((pFileData.Length == 1) && (pFileData[0] == 0x00))
            {
                DeleteFile(command[3]);
                return new byte[5];
            }
            else
            {
                // Bytes 8–11 of the 15-byte header carry the total data length; bytes 12–14 stay
                // zero.
                byte[] cmdOpen = new byte[15];
                cmdOpen[0] = 0x00;
                cmdOpen[1] = 0x09;
                cmdOpen[2] = 0x00;
                cmdOpen[3] = 0x30;
                cmdOpen[4] = 0x00;
                cmdOpen[5] = 0x01;
                cmdOpen[6] = command[3];
                cmdOpen[7] = 0x00;
                byte[] fileLen = BitConverter.GetBytes(pFileData.Length);
                cmdOpen[8] = fileLen[0];
                cmdOpen[9] = fileLen[1];
                cmdOpen[10] = fileLen[2];
                cmdOpen[11] = fileLen[3];
                media.SendCommand(cmdOpen, 0);
                int pointer = 0;
                Int16 packetSize = 0x100;

                // Data goes out in 256-byte parts at increasing offsets. Example: 600 bytes are
                // sent as 256 at 0, 256 at 256 and 88 at 512. Empty data sends only the header.
                while (pointer < pFileData.Length)
                {
                    if ((pFileData.Length - pointer) < packetSize)
                        packetSize = Convert.ToInt16((pFileData.Length - pointer));
                    byte[] pFileDataChunk = new byte[packetSize];
                    Array.Copy(pFileData, pointer, pFileDataChunk, 0, packetSize);
                    WriteFilePart(command[3], pFileDataChunk, pointer, packetSize);
                    pointer = pointer + packetSize;
                }
                return new byte[5];
            }
        }

        /// <summary>
        /// The frame is a 12-byte header followed by file_len data bytes, with the file offset in
        /// bytes 8–11. The device's reply is not inspected.
        /// </summary>
        private void WriteFilePart(byte file_id, byte[] data, int file_addr, Int16 file_len)
        {
            byte[] cmdWrite = new byte[12 + file_len];
            cmdWrite[0] = 0x00;
            // Holds the frame length minus its first three bytes. Example: 256 data bytes make a
            // 268-byte frame that carries 265 here, in bytes 1–2.
            byte[] packetSize = BitConverter.GetBytes((file_len + 9));
            cmdWrite[1] = packetSize[0];
            cmdWrite[2] = packetSize[1];
            cmdWrite[3] = 0x31;
            cmdWrite[4] = 0x00;
            cmdWrite[5] = 0x01;
            cmdWrite[6] = file_id;
            cmdWrite[7] = 0x00;
            byte[] fileAddr = BitConverter.GetBytes(file_addr);
            cmdWrite[8] = fileAddr[0];
            cmdWrite[9] = fileAddr[1];
            cmdWrite[10] = fileAddr[2];
            cmdWrite[11] = fileAddr[3];
            for (int i = 0; i < file_len; i++)
                cmdWrite[12 + i] = data[i];
            byte[] Response = media.SendCommand(cmdWrite, 0);
        }

        /// <summary>
        /// Asks for the size first, then reads in parts of up to 512 bytes and concatenates them. A
        /// size of -1 returns a single zero byte, and a size of 0 returns an empty array.
        /// </summary>
        public byte[] ReadFile(byte file_id)
        {
            byte[] cmd2 = new byte[8];
            cmd2[0] = 0x00;
            cmd2[1] = 0x05;
            cmd2[2] = 0x00;
            cmd2[3] = 0x33;
            cmd2[4] = 0x00;
            cmd2[5] = 0x01;
            cmd2[6] = (byte)file_id;
            cmd2[7] = 0x00;
            byte[] Response = media.SendCommand(cmd2, 0);

            int pfileSize;
            pfileSize = BitConverter.ToInt32(Response, 8);
            if (pfileSize == -1)
                return new byte[0x01];

            List<byte> result = new List<byte>();

            int pointer = 0;

            // Example: 1300 bytes are read as 512 at 0, 512 at 512 and 276 at 1024. The offset
            // always advances by 512, while the remainder shrinks by the bytes actually copied.
            while (pfileSize > 0)
            {
                byte[] data = ReadFilePart(file_id, pointer, (pfileSize > 0x200)?0x200:pfileSize);
                pointer += 0x200;
                pfileSize -= data.Length;
                result.AddRange(data);
            }
            return result.ToArray();
        }

        /// <summary>
        /// The request carries only the file id and the offset. The size only sets how many reply
        /// bytes are copied, starting at reply offset 12, so the reply must be at least 12 + size
        /// bytes long.
        /// </summary>
        public byte[] ReadFilePart(byte file_id, int addr, int size)
        {
            byte[] cmdRead = new byte[12];
            cmdRead[0] = 0x00;
            cmdRead[1] = 0x09;
            cmdRead[2] = 0x00;
            cmdRead[3] = 0x34;
            cmdRead[4] = 0x00;
            cmdRead[5] = 0x01;
            cmdRead[6] = file_id;
            cmdRead[7] = 0x00;
            byte[] filePos = BitConverter.GetBytes(addr);
            cmdRead[8] = filePos[0];
            cmdRead[9] = filePos[1];
            cmdRead[10] = filePos[2];
            cmdRead[11] = filePos[3];
            List<byte> result = new List<byte>();
            byte[] Response = media.SendCommand(cmdRead, 0);
            for (int i = 12; i < (12+size); i++)
                result.Add(Response[i]);
            return result.ToArray();
        }

        #endregion

        private bool ValidAnswer(byte[] buf)
        {
            return true;
        }

        //Event Variables
        #region Event Variables

        private EventHandler onConnected;
        /// <summary>
        /// Ajax cihaz baglaninca tetiklenir
        /// </summary>
        public event EventHandler OnConnected
        {
            add
            {
                onConnected += value;
            }
            remove
            {
                onConnected -= value;
            }
        }

        /// <summary>
        /// Invoked both from SendCommand after each non-null reply and from MediaSent.
        /// </summary>
        private EventHandler onSent;
        /// <summary>
        /// Ajax cihaza komut gonderilince tetiklenir
        /// </summary>
        public event EventHandler OnSent
        {
            add
            {
                onSent += value;
            }
            remove
            {
                onSent -= value;
            }
        }

        private EventHandler onDisconnected;
        /// <summary>
        /// Ajax cihaz baglantisi kesilince tetiklenir
        /// </summary>
        public event EventHandler OnDisconnected
        {
            add
            {
                onDisconnected += value;
            }
            remove
            {
                onDisconnected -= value;
            }
        }

        /// <summary>
        /// Invoked from MediaError and from SendCommand with "Response not valid" whenever a
        /// command returns null.
        /// </summary>
        private Medias.ErrorOccuredEvent onError;
        /// <summary>
        /// Ajax cihazdan deger okunurken hata varsa tetiklenir
        /// </summary>
        public event Medias.ErrorOccuredEvent OnError
        {
            add
            {
                onError += value;

            }
            remove
            {
                onError -= value;
            }
        }
        #endregion
        #region helper functions
        /// <summary>
        /// Writes each byte as two uppercase hex digits: bytes 0x0A, 0xFF at pos 0 with size 2 give
        /// "0AFF".
        /// </summary>
        private static string ByteArray2Hex(byte[] inarr, int pos, int size)
        {
            string result = "";
            string temp = "";
            for (int i = pos; i < (pos + size); i++)
            {
                temp = Convert.ToString(inarr[i],16);
                if (temp.Length == 1)
                    temp = "0" + temp;
                result+=temp;
            }
            return result.ToUpper();
        }

        /// <summary>
        /// Gives the form in which every *2TEXT helper returns text: the string's UTF-16
        /// little-endian bytes in hex, so "12" becomes "31003200". The TEXT2* helpers undo it by
        /// parsing hex pairs and decoding UTF-16.
        /// </summary>
        private static string GetUnicodeValue(string s)
        {
            //ilk ibyte arrayi al
            byte[] b=Encoding.UTF8.GetBytes(s);
            //unicodea cevir
            byte[] u = Encoding.Convert(Encoding.UTF8, Encoding.Unicode, b);
            //hex a cevir
            return ByteArray2Hex(u, 0, u.Length);
        }

        /// <summary>
        /// data[bytePos] is a digit count. The low nibble of each following byte becomes one
        /// lowercase hex digit. Example: 3, 0x01, 0x02, 0x0B gives "12b" before encoding.
        /// </summary>
        public static void PHONE2TEXT(byte[] data, int bytePos, int length, ref string result)
        {
            string str = "";
            byte tmp;
            for (int bytePtr = data[bytePos], i = (bytePos + 1); !(i > (bytePos + bytePtr)); i++)
            {
                // low nibble
                tmp = Convert.ToByte(data[i] & 0x0F);
                str += Convert.ToString(tmp, 16);
            }
            result = GetUnicodeValue(str);
        }

        /// <summary>
        /// Pads on the right with '0' to at least six characters and turns each character into one
        /// byte holding its hex value: "12" gives 1,2,0,0,0,0. A non-hex character throws.
        /// </summary>
        public static void TEXT2NUMBER(string data, ref byte[] result)
        {
            string str = Encoding.Unicode.GetString(Devices.CommonFuncs.String2ByteArray(data));
            while (str.Length < 6)
            {
                str = str + "0";
            }

            byte[] p = new byte[str.Length];
            for (int i = 0; i < str.Length; i++)
                p[i] = Convert.ToByte(str.Substring(i,1),16);

            result = p;
        }

        /// <summary>
        /// Pads on the left to at least four characters: "12" becomes "0012" and then 0,0,1,2.
        /// </summary>
        public static void TEXT2NUMBER_SIZE4(string data, ref byte[] result)
        {
            string str = Encoding.Unicode.GetString(Devices.CommonFuncs.String2ByteArray(data));
            while (str.Length < 4)
            {
                str = "0" + str;
            }

            byte[] p = new byte[str.Length];
            for (int i = 0; i < str.Length; i++)
                p[i] = Convert.ToByte(str.Substring(i, 1), 16);

            result = p;
        }

        /// <summary>
        /// The reverse of PHONE2TEXT: a count byte and then one byte per hex digit, so "1A" gives
        /// 2,1,10. Convert.ToByte throws when there are more than 255 digits.
        /// </summary>
        public static void TEXT2PHONE(string data, ref byte[] result)
        {
            string str = Encoding.Unicode.GetString(Devices.CommonFuncs.String2ByteArray(data));
            byte[] p = new byte[str.Length + 1];
            p[0]=Convert.ToByte(p.Length - 1);

            for (int i = 0; i < str.Length; i++)
                p[i + 1] = Convert.ToByte(str.Substring(i, 1), 16);

            result = p;
        }

        /// <summary>
        /// Each character must be a decimal digit: "305" gives 3,0,5.
        /// </summary>
        public static void TEXT2BYTES(string data,ref byte[] result)
        {
            string str = Encoding.Unicode.GetString(String2ByteArray(data));
            byte[] p = new byte[str.Length];

            for (int i = 0; i < str.Length; i++)
                p[i] = byte.Parse(str.Substring(i, 1));

            result = p;
        }

        /// <summary>
        /// Takes the digits as given, without the hex/UTF-16 decoding the other TEXT2* helpers
        /// apply.
        /// </summary>
        public static void TEXT2NUM(string data, ref byte[] result)
        {
            string str = data;
            byte[] p = new byte[str.Length];

            for (int i = 0; i < str.Length; i++)
                p[i] = byte.Parse(str.Substring(i, 1));

            result = p;
        }
        
        /// <summary>
        /// Each low nibble is written in decimal, so a nibble of 12 contributes two characters.
        /// Bytes 0x31, 0x25 give "15".
        /// </summary>
        public static void BYTES2TEXT(byte[] data, int bytePos, int length, ref string result)
        {
            string str = "";
            byte tmp;
            for (int i = bytePos; i < (bytePos + length); i++)
            {
                // low nibble
                tmp = Convert.ToByte(data[i] & 0x0F);
                str += Convert.ToString(tmp);
            }
            result = GetUnicodeValue(str);
        }

        /// <summary>
        /// Joins the bytes as decimal numbers with dots: 1, 2, 30 gives "1.2.30".
        /// </summary>
        public static void VER2TEXT(byte[] data, int bytePos, int length, ref string result)
        {
            List<string> l = new List<string>();

            for (int i = bytePos; i < (bytePos + length); i++)
                l.Add(Convert.ToString(data[i]));
            string str = GetUnicodeValue(String.Join(".", l.ToArray()));
            result = str;
        }

        /// <summary>
        /// Copies up to four bytes into a zeroed buffer and reads an Int32 in the machine's byte
        /// order. On a little-endian machine, 0x10, 0x27 gives "10000". A length above 4 throws.
        /// </summary>
        public static void INT2TEXT(byte[] data, int bytePos, int length, ref string result)
        {
            byte[] p = new byte[4];
            Array.Copy(data, bytePos, p, 0, length);

            string str = BitConverter.ToInt32(p, 0).ToString();
           
            result = GetUnicodeValue(str);
        }

        /// <summary>
        /// Decodes the bytes as Windows code page 1251, then hex-encodes them as UTF-16 like the
        /// other helpers.
        /// </summary>
        public static void ASCII2TEXT(byte[] data, int bytePos, int length, ref string result)
        {
            byte[] p = new byte[length];
            Array.Copy(data, bytePos, p, 0, length);
            p = Encoding.Convert(Encoding.GetEncoding(1251), Encoding.Unicode, p);

            result = ByteArray2Hex(p, 0, p.Length);
        }

        /// <summary>
        /// First writes two uppercase hex digits per byte, then hex-encodes that text, so 0xAB
        /// becomes "AB" and then "41004200".
        /// </summary>
        public static void ENCKEY2TEXT(byte[] data, int bytePos, int length, ref string result)
        {
            string str = "";
            for (int i = bytePos; i < bytePos + length; i++)
            {
                str += data[i].ToString("x2").ToUpper();
            }
            result = GetUnicodeValue(str);
        }

        /// <summary>
        /// The reverse of ASCII2TEXT: decodes the hex UTF-16 text and encodes it with code page
        /// 1251.
        /// </summary>
        public static void TEXT2ASCII(string data, ref byte[] result)
        {
            string pData = Encoding.Unicode.GetString(String2ByteArray(data));
            result = Encoding.GetEncoding(1251).GetBytes(pData);
        }

        /// <summary>
        /// Parses a decimal number and keeps its four machine-order bytes without the trailing
        /// zeros. On a little-endian machine, "300" gives 0x2C,0x01 and "0" keeps one zero byte.
        /// </summary>
        public static void TEXT2INT(string data, ref byte[] result)
        {
            string pData = Encoding.Unicode.GetString(String2ByteArray(data));
            byte[] dTemp = BitConverter.GetBytes(int.Parse(pData));
            List<byte> rValue = new List<byte>();
            rValue.AddRange(dTemp);
            // Stops at the first non-zero byte from the end, so a negative number keeps all four
            // bytes.
            for (int i = (dTemp.Length - 1); i >= 0; i--)
            {
                if (dTemp[i] == 0)
                {
                    rValue.RemoveAt(rValue.Count - 1);
                    continue;
                }
                break;
            }
            if (rValue.Count == 0)
                rValue.Add(0);
            result = rValue.ToArray();
        }

        /// <summary>
        /// The reverse of ENCKEY2TEXT: reads hex pairs, and a lone final character is ignored, so
        /// "ABC" gives just 0xAB.
        /// </summary>
        public static void TEXT2ENCKEY(string data, ref byte[] result)
        {
            string pData = Encoding.Unicode.GetString(String2ByteArray(data));
            List<byte> rValue = new List<byte>();
            for (int i = 0; i < (pData.Length - 1); i += 2) {
				rValue.Add(Convert.ToByte(pData.Substring(i, 2), 16));
			}
            result = rValue.ToArray();
        }

        /// <summary>
        /// Parses consecutive hex pairs: "0A1F" gives 0x0A,0x1F. An odd final character is dropped
        /// because the buffer holds Length/2 bytes.
        /// </summary>
        public static byte[] String2ByteArray(string ins)
        {
            byte[] buffer = new byte[(ins.Length / 2)];
            for (int i = 0; i < (ins.Length - 1); i += 2)
            {
                string s = ins.Substring(i, 1);
                s += ins.Substring(i + 1, 1);
                buffer[i / 2] = Convert.ToByte(s, 0x10);
            }
            return buffer;
        }
        #endregion
    }
}
