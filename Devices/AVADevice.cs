/*
 * Implements a TTDevice that talks to an AVA panel over an RS232 or AJAXRS232 media, which Connect
 * creates and which must exist before SendCommand, Disconnect or any event forwarding is used.
 * SendCommand is the path for all traffic. It patches certain commands, then FormCommand frames
 * them with a start byte, length, 0xAA escaping and a checksum, and the frame is sent. Reads then
 * repeat until something other than a time broadcast arrives, and the reply is unescaped by
 * RemoveAAs, checked by ValidAnswer and patched again. AVA_LOG uses any TTDevice's SendCommand to
 * read the panel's event log into an HTML table. The static converters translate field values
 * between bytes and strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Medias;

namespace Devices
{
    // AVA command and reply codes (the first payload byte of a frame); the log requests are
    // answered with the matching reply code, TIME is the panel's own time broadcast.
    public enum Command : byte
    {
        /// <summary>
        /// Each reply code is its request code with bit 0x40 set: GET_ROW 0x83 is answered by ROW
        /// 0xC3, and likewise 0x84 by 0xC4 and 0x85 by 0xC5.
        /// </summary>
        GET_ROW = 0x83,
        ROW = 0xC3,
        GET_ROWRP = 0x84,
        ROWRP = 0xC4,
        GET_RLINE = 0x85,
        RLINE = 0xC5,
        PAROL = 0xC8,
        /// <summary>
        /// SET_BRIGHTNESS commands of one exact shape are packed by FixDeviceCommand before
        /// framing.
        /// </summary>
        SET_BRIGHTNESS = 0x8A,
        /// <summary>
        /// A frame that starts with this code is stripped by RemoveTimeBroadCasting before the
        /// reply is examined.
        /// </summary>
        TIME = 0xC0
    }

    //AVA класс устройства  
    public class AVADevice : TTDevice
    {
        /// <summary>
        /// Chooses the media from CommunicationType, and for any other type returns COMMONERROR
        /// with media left null. RETRYCOUNT on the last child element sets how many tries AVA_LOG
        /// makes per request. It defaults to 1, and Int32.Parse throws on a non-numeric value.
        /// Media events are re-raised through this device's own events, and isConnected records
        /// whether media.Connect returned OK.
        /// </summary>
        public override CommunicationStatus Connect(XmlDocument connectionProperties)
        {
            switch (CommunicationType)
            {
                case TTCommunicationType.RS232:
                    media = new RS232();
                    break;
                case TTCommunicationType.AJAXRS232:
                    media = new AJAXRS232();
                    // The AJAX media gets DEVICETYPE="2" appended to the last child element of the
                    // caller's document, so the caller's XmlDocument is changed before it is
                    // passed on.
                    XmlAttribute atr = connectionProperties.CreateAttribute("DEVICETYPE");
                    atr.Value = "2";
                    connectionProperties.LastChild.Attributes.Append(atr);
                    break;
                default:
                    media = null;
                    return CommunicationStatus.COMMONERROR;
            }
            RetryCount = 1;
            if (connectionProperties.LastChild.Attributes["RETRYCOUNT"] != null)
                RetryCount = Int32.Parse(connectionProperties.LastChild.Attributes["RETRYCOUNT"].Value);
            media.OnConnected += new EventHandler(MediaConnected);
            media.OnDisconnected += new EventHandler(MediaDisconnected);
            media.OnError += new ErrorOccuredEvent(MediaError);
            media.OnSent += new EventHandler(MediaSent);

            CommunicationStatus ret = media.Connect(connectionProperties);
            isConnected = (ret == CommunicationStatus.OK);
            return ret;
        }


        public override void InitBases(string bases)
        {
        }

        /// <summary>
        /// The four Media* handlers re-raise media events to subscribers of OnSent, OnError,
        /// OnDisconnected and OnConnected, and do nothing when no handler is attached.
        /// </summary>
        private void MediaSent(object sender, EventArgs e)
        {
            if (Sent != null)
                Sent(sender, e);
        }

        private void MediaError(string operation, CommunicationStatus status)
        {
            if (Error != null)
                Error(operation, status);
        }

        private void MediaDisconnected(object sender, EventArgs e)
        {
            if (Disconnected != null)
                Disconnected(sender, e);
        }

        private void MediaConnected(object sender, EventArgs e)
        {
            if (Connected != null)
                Connected(sender, e);
        }

        /// <summary>
        /// Reads the event log and appends it to result as HTML rows. It asks for the last row
        /// index with GET_ROW and the starting index with GET_ROWRP, then walks downward from the
        /// row before the start, wrapping to rowLast + 1 below zero, until it reaches rowLast. Each
        /// request is tried up to device.RetryCount times, and a null reply or one with the wrong
        /// code counts as a failed try. When all tries fail, the method returns, keeping whatever
        /// it has already appended.
        /// </summary>
        public static void AVA_LOG(TTDevice device, StringBuilder result)
        {
            byte[] cmd = new byte[1];
            byte[] response = null;

            //получение GET ROW
            cmd[0] = (byte)Command.GET_ROW;
            for (int i = 0; i < device.RetryCount; i++)
            {
                response = device.SendCommand(cmd);
                // response[2] is the reply code, because bytes 0 and 1 are the 0xAA start byte and
                // the length byte, which SendCommand leaves in place.
                if (response != null && response[2] == (byte)Command.ROW)
                {
                    break;
                }
            }
            if ((response == null) || (response[2] != (byte)Command.ROW))
                return;
            byte[] tmpdata = new byte[2];
            tmpdata[0] = response[3];
            tmpdata[1] = response[4];
            // Bytes 3 and 4 form a 16-bit index in host byte order as BitConverter reads it; on a
            // little-endian host 0x0A 0x00 gives 10.
            short rowLast = BitConverter.ToInt16(tmpdata, 0);

            //получение RPS ROW
            cmd[0] = (byte)Command.GET_ROWRP;
            for (int i = 0; i < device.RetryCount; i++)
            {
                response = device.SendCommand(cmd);
                if (response != null && response[2] == (byte)Command.ROWRP)
                {
                    break;
                }
            }
            if ((response == null) || (response[2] != (byte)Command.ROWRP))
                return;
            byte[] tmpdata1 = new byte[2];
            tmpdata1[0] = response[3];
            tmpdata1[1] = response[4];
            short rowRP = BitConverter.ToInt16(tmpdata1, 0);

            result.AppendLine("<table width=\"100%\">");
            result.AppendLine("<tr>");
            result.AppendLine("<td>Code</td>");
            result.AppendLine("<td>Area</td>");
            result.AppendLine("<td>Device</td>");
            result.AppendLine("<td>User</td>");
            result.AppendLine("<td>Month</td>");
            result.AppendLine("<td>Day</td>");
            result.AppendLine("<td>Hour</td>");
            result.AppendLine("<td>Minutes</td>");
            result.AppendLine("</tr>");
            // Worked trace with rowRP 3 and rowLast 10: rows 2, 1 and 0 are read, then -1 wraps to
            // 11 and row 11 is read, and the next step reaches 10 and ends the loop. If rowRP
            // starts at rowLast + 1, the first decrement already equals rowLast and no rows are
            // read.
            rowRP--;
            // Convert.ToInt16 throws OverflowException when rowLast is 32767, since rowLast + 1 no
            // longer fits in a short.
            if (rowRP < 0) rowRP = Convert.ToInt16(rowLast + 1);
            while (rowRP != rowLast)
            {
                // The request is the GET_RLINE code followed by the row index as two bytes in
                // BitConverter order, giving a 3-byte payload.
                cmd = new byte[3];
                cmd[0] = (byte)Command.GET_RLINE; ;
                Array.Copy(BitConverter.GetBytes(rowRP), 0, cmd, 1, 2);
                for (int i = 0; i < device.RetryCount; i++)
                {
                    response = device.SendCommand(cmd);
                    if (response != null && response[2] == (byte)Command.RLINE)
                    {
                        break;
                    }
                }
                if ((response == null) || (response[2] != (byte)Command.RLINE))
                    return;
                string eventCode = "";
                // response[5] holds the event code; values 0 to 60 map to names, and any other
                // value leaves the Code cell empty.
                switch (response[5])
                {
                    case 0:
                        eventCode = "EV_ERROR";
                        break;
                    case 1:
                        eventCode = "EV_BURG_ALARM";
                        break;
                    case 2:
                        eventCode = "EV_BURG_ALARM_REST";
                        break;
                    case 3:
                        eventCode = "EV_FIRE";
                        break;
                    case 4:
                        eventCode = "EV_FIRE_REST";
                        break;
                    case 5:
                        eventCode = "EV_PANIC";
                        break;
                    case 6:
                        eventCode = "EV_PANIC_REST";
                        break;
                    case 7:
                        eventCode = "EV_TAMPER";
                        break;
                    case 8:
                        eventCode = "EV_TAMPER_REST";
                        break;
                    case 9:
                        eventCode = "EV_MEDICAL";
                        break;
                    case 10:
                        eventCode = "EV_MEDICAL_REST";
                        break;
                    case 11:
                        eventCode = "EV_SENSOR_BPS";
                        break;
                    case 12:
                        eventCode = "EV_SENSOR_BPS_R";
                        break;
                    case 13:
                        eventCode = "EV_WATER_ALARM";
                        break;
                    case 14:
                        eventCode = "EV_WATER_ALARM_R";
                        break;
                    case 15:
                        eventCode = "EV_FIRE_BPS";
                        break;
                    case 16:
                        eventCode = "EV_FIRE_BPS_REST";
                        break;
                    case 17:
                        eventCode = "EV_HEAT_ALARM";
                        break;
                    case 18:
                        eventCode = "EV_HEAT_ALARM_R";
                        break;
                    case 19:
                        eventCode = "EV_TAMP_BPS";
                        break;
                    case 20:
                        eventCode = "EV_TAMP_BPS_REST";
                        break;
                    case 21:
                        eventCode = "EV_FREEZE_ALARM";
                        break;
                    case 22:
                        eventCode = "EV_FREEZE_ALARM_R";
                        break;
                    case 23:
                        eventCode = "EV_DISARM_USER";
                        break;
                    case 24:
                        eventCode = "EV_DISARM_REMOTE";
                        break;
                    case 25:
                        eventCode = "EV_DISARM_KEY";
                        break;
                    case 26:
                        eventCode = "EV_ARM_USER";
                        break;
                    case 27:
                        eventCode = "EV_ARM_REMOTE";
                        break;
                    case 28:
                        eventCode = "EV_ARM_KEY";
                        break;
                    case 29:
                        eventCode = "EV_QUICK_ARM";
                        break;
                    case 30:
                        eventCode = "EV_PROG_ENG";
                        break;
                    case 31:
                        eventCode = "EV_PROG_ENG_END";
                        break;
                    case 32:
                        eventCode = "EV_DURESS";
                        break;
                    case 33:
                        eventCode = "EV_COMM_LINE";
                        break;
                    case 34:
                        eventCode = "EV_COMM_LINE_REST";
                        break;
                    case 35:
                        eventCode = "EV_COMM_FAIL";
                        break;
                    case 36:
                        eventCode = "EV_TEST_AUTO";
                        break;
                    case 37:
                        eventCode = "EV_TEST_MANUAL";
                        break;
                    case 38:
                        eventCode = "EV_FUSE";
                        break;
                    case 39:
                        eventCode = "EV_FUSE_REST";
                        break;
                    case 40:
                        eventCode = "EV_SYSTEM_RESET";
                        break;
                    case 41:
                        eventCode = "EV_AC_LOSS";
                        break;
                    case 42:
                        eventCode = "EV_AC_REST";
                        break;
                    case 43:
                        eventCode = "EV_BAT_LOW";
                        break;
                    case 44:
                        eventCode = "EV_BAT_REST";
                        break;
                    case 45:
                        eventCode = "EV_ARM_FAILED";
                        break;
                    case 46:
                        eventCode = "EV_SENSOR_TAMPER";
                        break;
                    case 47:
                        eventCode = "EV_SENSOR_TAMPER_R";
                        break;
                    case 48:
                        eventCode = "EV_RF_BATT";
                        break;
                    case 49:
                        eventCode = "EV_RF_BATT_R";
                        break;
                    case 50:
                        eventCode = "EV_RF_INTERF";
                        break;
                    case 51:
                        eventCode = "EV_RF_INTERF_R";
                        break;
                    case 52:
                        eventCode = "EV_HI_SENS";
                        break;
                    case 53:
                        eventCode = "EV_HI_SENS_R";
                        break;
                    case 54:
                        eventCode = "EV_LOW_SENS";
                        break;
                    case 55:
                        eventCode = "EV_LOW_SENS_R";
                        break;
                    case 56:
                        eventCode = "EV_BELL_FAULT";
                        break;
                    case 57:
                        eventCode = "EV_BELL_FAULT_R";
                        break;
                    case 58:
                        eventCode = "EV_SENSOR_LOST";
                        break;
                    case 59:
                        eventCode = "EV_SENSOR_LOST_R";
                        break;
                    case 60:
                        eventCode = "EV_CLEAN_SENSOR";
                        break;
                }
                // Bytes 6 to 8 fill the Area, Device and User cells as plain numbers. Bytes 9 to
                // 12 are formatted with "d2", so 5 becomes "05" in the Month, Day, Hour and
                // Minutes cells.
                result.AppendLine(String.Format("<tr><td>{0}</td><td>{1}</td><td>{2}</td><td> {3}</td><td>{4}</td><td>{5}</td><td>{6}</td><td>{7}</td></tr>"
                    , new object[] { eventCode, response[6], response[7]
                                                    , response[8], response[9].ToString("d2"), response[10].ToString("d2"), response[11].ToString("d2"), response[12].ToString("d2") }));
                rowRP--;
                if (rowRP < 0) rowRP = Convert.ToInt16(rowLast + 1);
            }
            result.AppendLine("</table>");
        }

        #region except communication all is empty

        /// <summary>
        /// Closes the media only while it reports a connection; media must have been created by
        /// Connect.
        /// </summary>
        public override void Disconnect()
        {
            if (media.IsConnected)
                media.Disconnect();
        }

        /// <summary>
        /// Prints the label on its own line, then each byte as two lowercase hex digits followed by
        /// a space, so {0xAA, 0x05} prints "aa 05 ".
        /// </summary>
        private static void OutputConsole(byte[] command, string cmd)
        {
            Console.WriteLine(cmd);
            foreach (byte b in command)
                Console.Write(b.ToString("x2") + " ");
            Console.WriteLine();
        }

        /// <summary>
        /// Rewrites one 9-byte PAROL reply whose bytes 3, 5 and 6 are 2, 0 and 1: byte 7 is split
        /// into three bytes and the checksum is recomputed, giving an 11-byte reply. Any other
        /// reply, including null, is returned unchanged.
        /// </summary>
        private byte[] FixDeviceResponse(byte[] response)
        {
            if (response == null || response.Length != 9) return response;
            if (response[2] == (byte)Command.PAROL && response[3] == 2 && response[5] == 0 && response[6] == 1)
            {
                byte tmp = response[7];

                // Mask 252 keeps bits 2 to 7, mask 1 keeps bit 0 and mask 2 keeps bit 1 without
                // shifting it. For byte 0x07 the three values are 0x04, 0x01 and 0x02.
                byte pauk = Convert.ToByte(252 & tmp);

                byte panic = Convert.ToByte(1 & tmp);

                byte log = Convert.ToByte(2 & tmp);

                List<byte> arr = new List<byte>();
                arr.AddRange(response);
                arr.RemoveAt(7);
                // Each Insert at index 7 pushes the earlier insert right, so inserting log, then
                // panic, then pauk leaves them in the order pauk, panic, log.
                arr.Insert(7, log);
                arr.Insert(7, panic);
                arr.Insert(7, pauk);
                // The last byte is the old checksum; it is dropped and GetCRC computes a new one
                // over the rebuilt bytes.
                arr.RemoveAt(arr.Count - 1);
                arr.Add(GetCRC(arr));
                return arr.ToArray();
            }
            return response;
        }

        /// <summary>
        /// When a read starts with a TIME frame, its first 6 bytes are dropped and the rest is
        /// returned. If nothing follows, it returns null so SendCommand reads again. Replies
        /// shorter than 3 bytes or with another code pass through unchanged. It runs before
        /// RemoveAAs, so the 6 bytes are counted in raw, escaped form.
        /// </summary>
        private byte[] RemoveTimeBroadCasting(byte[] response)
        {
            if (response.Length < 3) return response;
            if (response[2] == (byte)Command.TIME)
            {
                if (response.Length > 6)
                {
                    byte[] retVal = new byte[response.Length - 6];
                    Array.Copy(response, 6, retVal, 0, retVal.Length);

                    return retVal;
                }
                else return null;
            }
            else return response;
        }

        /// <summary>
        /// Rewrites one 8-byte SET_BRIGHTNESS command whose bytes 1, 3 and 4 are 2, 0 and 1: bytes
        /// 5 to 7 are ORed into one byte, giving a 6-byte command. For 0x00, 0x40, 0x00 the single
        /// byte is 0x40. Other commands, including null, pass through unchanged.
        /// </summary>
        private byte[] FixDeviceCommand(byte[] command)
        {
            if ((command == null) || (command.Length != 8))
                return command;
            if (command[0] == (byte)Command.SET_BRIGHTNESS && command[1] == 2 && command[3] == 0 && command[4] == 1)
            {
                byte bValue = Convert.ToByte(command[5] | command[6] | command[7]);

                List<byte> arr = new List<byte>();
                arr.AddRange(command);
                arr.RemoveAt(5);
                // Each RemoveAt(5) removes the byte that has just shifted into index 5, so three
                // calls remove the original bytes 5, 6 and 7.
                arr.RemoveAt(5);
                arr.RemoveAt(5);
                arr.Insert(5, bValue);
                return arr.ToArray();
            }
            return command;
        }


        /// <summary>
        /// Sends one payload and returns the unescaped reply, or null when the start byte or
        /// checksum is wrong. The command is patched before framing so that the checksum covers the
        /// patched bytes. Reads repeat until one leaves a non-null result after time broadcasts are
        /// stripped.
        /// </summary>
        public override byte[] SendCommand(byte[] command)
        {
            command = FixDeviceCommand(command);
            byte[] result = null;

            FixSendLength(command);

            command = FormCommand(command);
            media.JustSendCommand(command, 100);
            if (Sent != null)
                Sent(this, new EventArgs());
            do
            {
                result = media.JustReadResult(100);
                result = RemoveTimeBroadCasting(result);
            } while (result == null);
            result = RemoveAAs(result);
            // Error is raised and null returned; AVA_LOG counts that null as a failed try and
            // sends again.
            if (!ValidAnswer(result))
            {
                if (Error != null)
                    Error("Response not valid", CommunicationStatus.COMMONERROR);
                return null;
            }
            else
            {
                result = FixDeviceResponse(result);
                OutputConsole(result, "RECEIVE:");
                return result;
            }
        }

        /// <summary>
        /// Builds the wire frame: a 0xAA start byte, a length byte, the payload, then a checksum.
        /// Any 0xAA after the start byte is sent twice, so a single 0xAA always marks a frame
        /// start. For example, payload {0x10, 0xAA} becomes AA 02 10 AA AA BC.
        /// </summary>
        private byte[] FormCommand(byte[] command)
        {
            List<byte> arr = new List<byte>();
            arr.Add(0xAA);
            // The length counts payload bytes before escaping. Convert.ToByte throws
            // OverflowException for a payload over 255 bytes, and a length of exactly 0xAA is
            // itself doubled.
            byte len = Convert.ToByte(command.Length);
            if (len == 0xAA)
                arr.Add(0xAA);
            arr.Add(len);
            foreach (byte p in command)
            {
                if (p == 0xAA)
                {
                    arr.Add(0xAA);
                    arr.Add(0xAA);
                }
                else
                    arr.Add(p);
            }
            // GetCRC skips index 0 and the second byte of each doubled 0xAA, so the checksum is
            // the sum of the length and payload bytes as unescaped values.
            byte crcValue = GetCRC(arr);
            arr.Add(crcValue);
            // The checksum byte itself is escaped too. RemoveAAs turns the pair back into one
            // byte on receive.
            if (crcValue == 0xAA)
                arr.Add(crcValue);
            return arr.ToArray();
        }

        /// <summary>
        /// Returns false when the start byte is not 0xAA, and otherwise compares the last byte with
        /// GetCRC of everything before it. Example: AA 02 10 AA BC is rebuilt as AA 02 10 AA AA,
        /// whose checksum is 0x02 + 0x10 + 0xAA = 0xBC, so it passes.
        /// </summary>
        private bool ValidAnswer(byte[] buf)
        {
            if (buf[0] != 0xAA) return false;
            else
            {
                List<byte> data = new List<byte>();
                // GetCRC steps over the duplicate after each 0xAA, so the doubling that RemoveAAs
                // took off is put back for it.
                for (int i = 0; i < buf.Length - 1; i++)
                {
                    data.Add(buf[i]);
                    if (i > 0 && buf[i] == 0xAA) data.Add(buf[i]);
                }
                return GetCRC(data) == buf[buf.Length - 1];
            }
        }

        /// <summary>
        /// Undoes the doubling of 0xAA. Each AA AA pair, taken from the left, becomes one AA, so
        /// AA AA AA AA becomes AA AA, and the start byte followed by an escaped length AA AA
        /// becomes AA AA. A lone 0xAA, such as the start byte, is kept because its follower differs.
        /// </summary>
        private byte[] RemoveAAs(byte[] cmd)
        {
            if (cmd == null)
                return cmd;
            List<byte> result = new List<byte>();
            int i = 0;
            for (; i < cmd.Length - 1; i++)
            {
                result.Add(cmd[i]);
                if (cmd[i] == 0xAA && cmd[i + 1] == 0xAA)
                    i++;
            }
            // When the final pair was merged, i already equals cmd.Length and the last byte was
            // consumed. Otherwise the last byte is still pending, so AA 05 stays AA 05.
            if (i < cmd.Length)
                result.Add(cmd[i]);
            return result.ToArray();
        }

        /// <summary>
        /// Sums the bytes from index 1, skipping the byte after each 0xAA, and keeps the low 8
        /// bits. For AA 03 80 90 AA AA 01 the sum 0x03 + 0x80 + 0x90 + 0xAA + 0x01 = 0x1BE gives
        /// 0xBE. The list is read as escaped data, so a lone 0xAA makes the byte after it be
        /// skipped.
        /// </summary>
        private byte GetCRC(List<byte> arr)
        {
            int crc = 0;
            int i = 1;
            while (i < arr.Count)
            {
                crc += arr[i];
                if (arr[i] == 0xAA) i++;
                i++;
            }
            crc = crc % 256;
            return Convert.ToByte(crc);
        }

        #endregion

        #region device event

        /// <summary>
        /// The public events add and remove handlers on the private delegate fields below.
        /// MethodImplOptions.Synchronized locks the instance for each add or remove, so concurrent
        /// subscriptions do not lose handlers.
        /// </summary>
        public event EventHandler OnConnected
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                this.Connected += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                this.Connected -= value;
            }
        }

        #endregion

        #region media event

        public event EventHandler OnSent
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                this.Sent += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                this.Sent -= value;
            }
        }

        public event EventHandler OnDisconnected
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                this.Disconnected += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                this.Disconnected -= value;
            }
        }

        public event ErrorOccuredEvent OnError
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                this.Error += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                this.Error -= value;
            }
        }

        /// <summary>
        /// Backing delegates for the On* events; each stays null until a handler is added, which is
        /// why every raise checks for null first.
        /// </summary>
        private EventHandler Connected;
        private EventHandler Sent;
        private EventHandler Disconnected;
        private ErrorOccuredEvent Error;

        #endregion

        #region АВА converters

        /// <summary>    Convert BYTES to HEX
        /// </summary>   Parameters: data - data for conversion, bytePos - first byte position to convert, length - the quantity of bytes to convert, result - converted values
        public static void BYTES2HEX(byte[] data, int bytePos, int length, ref string result)
        {
            // Joins length bytes from bytePos as two uppercase hex digits each, so {0x0A, 0xFF}
            // becomes "0AFF", then passes the text through CommonFuncs.GetUnicodeValue. A range
            // past the array's end throws IndexOutOfRangeException.
            string tmp = "";
            for (int i = bytePos; i < bytePos + length; i++)
            {
                tmp += data[i].ToString("x2").ToUpper();
            }
            result = CommonFuncs.GetUnicodeValue(tmp);
        }

        /// <summary>    Convert BYTES to PASS
        /// </summary>   Parameters: data - data for conversion, bytePos - first byte position to convert, length - the quantity of bytes to convert, result - converted values
        public static void BYTES2PASS(byte[] data, int bytePos, int length, ref string result)
        {
            string tmp = "";
            for (int i = bytePos; i < bytePos + length; i++)
            {
                // Only the low nibble of each byte is kept and written in decimal, so 0x37 gives
                // "7" while 0x0C gives the two characters "12".
                byte par = Convert.ToByte(data[i] & 0X0F);
                tmp += par.ToString().ToUpper();
            }
            result = CommonFuncs.GetUnicodeValue(tmp);
        }

        /// <summary>    Convert BYTES to BACKLIGHTIN
        /// </summary>   Parameters: data - data for conversion, bytePos - first byte position to convert, length - the quantity of bytes to convert, result - converted values
        public static void BACKLIGHTIN(byte[] data, int bytePos, int length, ref string result)
        {
            // length is not used. The two bytes at bytePos are read in host byte order, and
            // integer division by 0x100 keeps the high byte for non-negative values. On a
            // little-endian host, bytes 00 05 are 0x0500 = 1280, giving 5. Division truncates
            // toward zero, so -128 gives 0.
            Int16 retVal = BitConverter.ToInt16(data, bytePos);

            Int16 coef = 0x100;
            retVal /= coef;
            result = CommonFuncs.ByteArray2Hex(BitConverter.GetBytes(retVal), 0, 2);
        }

        /// <summary>    Convert ASCII to TEXT
        /// </summary>   Parameters: data - data for conversion, bytePos - first byte position to convert, length - the quantity of bytes to convert, result - converted values
        public static void ASCII2TEXT(byte[] data, int bytePos, int length, ref string result)
        {
            byte[] tmp = new byte[length];
            Array.Copy(data, bytePos, tmp, 0, length);
            // Code page 1251 is a single-byte encoding, so each copied byte decodes to exactly one
            // character before GetUnicodeValue is applied.
            result = Encoding.GetEncoding(1251).GetString(tmp);
            result = CommonFuncs.GetUnicodeValue(result);
        }

        /// <summary>    Convert TEXT to ASCII
        /// </summary>   Parameters: result - values for conversion, data - converted values
        public static void TEXT2ASCII(string data, ref Byte[] result)
        {
            // Encoding.Unicode reads the bytes from String2ByteArray as UTF-16LE text, which is
            // then encoded in code page 1251 at one byte per character.
            string tmp = Encoding.Unicode.GetString(CommonFuncs.String2ByteArray(data));
            result = Encoding.GetEncoding(1251).GetBytes(tmp);
        }

        /// <summary>    Convert HEX to BYTES
        /// </summary>   Parameters: result - values for conversion, data - converted values
        public static void HEX2BYTES(string data, ref byte[] result)
        {
            data = Encoding.Unicode.GetString(CommonFuncs.String2ByteArray(data));
            // Each pair of hex digits becomes one byte, so "0A1F" gives {0x0A, 0x1F}. An odd
            // trailing digit is dropped, and a non-hex pair makes Convert.ToByte throw
            // FormatException.
            result = new byte[data.Length / 2];
            for (int i = 0; i < data.Length - 1; i += 2)
                result[i / 2] = Convert.ToByte(data.Substring(i, 2), 16);
        }

        /// <summary>    Convert PASS to BYTES
        /// </summary>   Parameters: result - values for conversion, data - converted values
        public static void PASS2BYTES(string data, ref byte[] result)
        {
            data = Encoding.Unicode.GetString(CommonFuncs.String2ByteArray(data));
            // Each character is parsed as a base-10 digit into its own byte, so "1904" gives {1,
            // 9, 0, 4}; any non-digit throws FormatException.
            result = new byte[data.Length];
            for (int i = 0; i < data.Length; i++)
            {
                result[i] = Convert.ToByte(data.Substring(i, 1), 10);
            }
        }

        private void FixSendLength(byte[] cmd)
        {
            if (cmd[0] == 0x89)
            {
            }
        }
        /// <summary>    Convert BACKLIGHTOUT to BYTES
        /// </summary>   Parameters: result - values for conversion, data - converted values
        public static void BACKLIGHTOUT(string data, ref Byte[] result)
        {
            // Parses the text as base-16 into a 16-bit value, where "FFFF" is accepted as -1. It
            // returns the two bytes in host byte order, so "0500" gives 00 05 on a little-endian
            // host.
            Int16 value = Convert.ToInt16(data, 16);
            result = BitConverter.GetBytes(value);
        }

        /// <summary>    Convert BYTE to HEX
        /// </summary>   Parameters: data - data for conversion, bytePos - first byte position to convert, length - the quantity of bytes to convert, result - converted values
        public static void BYTE2HEX(byte[] data, int bytePos, int length, ref string result)
        {
            string tmp = "";
            for (int i = bytePos; i < bytePos + length; i++)
            {
                // Same as BYTES2HEX except the hex digits stay lowercase, so 0xFF gives "ff"
                // before GetUnicodeValue is applied.
                tmp += data[i].ToString("x2");
            }
            result = CommonFuncs.GetUnicodeValue(tmp);
        }


        #endregion
    }
}
