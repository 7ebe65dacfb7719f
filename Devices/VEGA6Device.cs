/*
 * Talks to a device over an RS232 link. Connect creates the link and passes its connection, send
 * and error events on, and SendCommand frames each command, sends it, then unpacks and checks the
 * reply. A frame gets an XOR check byte, then every byte is written as two uppercase ASCII hex
 * digits, and the text is wrapped in 0x02 and 0x03; replies go through the same steps in reverse.
 * Replies to codes 0x24, 0x15 and 0x56 are cached and returned on later calls without device
 * traffic, and a 0x25 write drops the cached 0x24 reply. Codes 0x24 and 0x25 also convert between
 * the device's packed 111-byte image and a flat 307-entry array with one field per entry.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using Medias;

namespace Devices
{
    /// <summary>
    /// media and isConnected are set by Connect, and SendCommand and Disconnect use media, so
    /// Connect must run first.
    /// </summary>
    class VEGA6Device:TTDevice
    {
        #region fields

        /// <summary>
        /// Replies cached by command code (the first command byte). Entries are added only for
        /// 0x24, 0x15 and 0x56, after a reply passes its XOR check, and the 0x24 entry is removed
        /// when a 0x25 write is sent. SendCommand returns early for a cached code, so Add never
        /// meets an existing key.
        /// </summary>
        SortedDictionary<byte, byte[]> bases = new SortedDictionary<byte, byte[]>();

        #endregion

        #region methods

        /// <summary>
        /// Ignores its argument; the reply cache is filled only by SendCommand.
        /// </summary>
        public override void InitBases(string bases)
        { }

        #region connection

        #region events

        /// <summary>
        /// Raised from the link's own event through MediaConnected, with the link's sender passed
        /// on.
        /// </summary>
        public event EventHandler OnConnected;

        /// <summary>
        /// Raised both from the link and directly by SendCommand, which passes this device as
        /// sender once any reply arrives.
        /// </summary>
        public event EventHandler OnSent;

        public event EventHandler OnDisconnected;

        /// <summary>
        /// Receives an operation text and a status, from the link or from SendCommand when a reply
        /// is missing or fails its XOR check.
        /// </summary>
        public event ErrorOccuredEvent OnError;

        #endregion

        #region functions

        /// <summary>
        /// Only RS232 is supported. Any other CommunicationType leaves media null and returns
        /// COMMONERROR without trying to connect. The handlers are attached before media.Connect,
        /// so any event the link raises while connecting is already passed on. isConnected becomes
        /// true only when the link returns OK.
        /// </summary>
        public override CommunicationStatus Connect(XmlDocument connectionProperties)
        {
            switch (this.CommunicationType)
            {
                case TTCommunicationType.RS232:
                    this.media = new RS232();
                    break;
                default:
                    this.media = null;
                    return CommunicationStatus.COMMONERROR;
            }
            this.media.OnConnected += new EventHandler(MediaConnected);
            this.media.OnDisconnected += new EventHandler(MediaDisconnected);
            this.media.OnError += new ErrorOccuredEvent(MediaError);
            this.media.OnSent += new EventHandler(MediaSent);
            CommunicationStatus result = this.media.Connect(connectionProperties);
            this.isConnected = result == CommunicationStatus.OK;
            return result;
        }

        /// <summary>
        /// Passes the link's send event on unchanged; the null check keeps it quiet when nobody has
        /// subscribed.
        /// </summary>
        void MediaSent(object sender, EventArgs e)
        {
            if (OnSent != null)
                OnSent(sender, e);
        }

        /// <summary>
        /// Passes the link's operation text and status straight to OnError.
        /// </summary>
        void MediaError(string operation, CommunicationStatus status)
        {
            if (OnError != null)
                OnError(operation, status);
        }

        /// <summary>
        /// Passes the link's disconnect on with the same sender and arguments.
        /// </summary>
        void MediaDisconnected(object sender, EventArgs e)
        {
            if (OnDisconnected != null)
                OnDisconnected(sender, e);
        }

        /// <summary>
        /// Passes the link's connect event on with the same sender and arguments.
        /// </summary>
        void MediaConnected(object sender, EventArgs e)
        {
            if (OnConnected != null)
                OnConnected(sender, e);
        }

        /// <summary>
        /// Disconnects only when the link reports itself connected, so a second call does nothing;
        /// isConnected is not changed here.
        /// </summary>
        public override void Disconnect()
        {
            if (this.media.IsConnected)
                this.media.Disconnect();
        }

        /// <summary>
        /// Gives the length between bars, then each byte in unpadded lowercase hex. Example: {0x05,
        /// 0x1A} gives "|2|   5; 1a; ".
        /// </summary>
        public string DisplayArray(byte[] buf)
        {
            string str = String.Format("|{0}|   ", buf.Length);
            for (int i = 0; i < buf.Length; i++)
                str += Convert.ToString(buf[i], 16) + "; ";
            return str;
        }
        #endregion
        #endregion

        #region sending commands

        /// <summary>
        /// command[0] is the command code; it decides caching and conversion. Returns the reply
        /// with the framing, hex text and check byte removed. Returns null after raising OnError
        /// when no reply comes or the reply fails its XOR check. A cached reply is returned without
        /// sending and without raising OnSent.
        /// </summary>
        public override byte[] SendCommand(byte[] command)
        {
            byte code = command[0];

            #region obtain from predefined bases

            if (this.bases.ContainsKey(code))
            {
                return this.bases[code];
            }

            #endregion

            #region prepare cmd for sending

            // A 0x25 write drops the cached 0x24 reply so the next read asks the device again. It
            // then packs the flat 307-entry array into the 111-byte image.
            if (code == 0x25)
            {// transmitter write
                this.bases.Remove(0x24);
                command = PreformatTransmitterWriteArray(command);
            }
            // These steps must run in this order, and the reply is unwrapped in reverse. Example:
            // {0x15, 0x01} gets check byte 0x15^0x01 = 0x14, becomes the text "150114" (bytes 0x31
            // 0x35 0x30 0x31 0x31 0x34), and is then framed by 0x02 and 0x03.
            command = AddXOR(command);
            command = GetAsciiRepresentation(command);
            command = AddControlBytes(command);
            
            #endregion

            #region sending and get response

            // 300 goes to the link's SendCommand with the frame; a null return is reported as an
            // invalid response.
            byte[] answer = this.media.SendCommand(command, 300);
            if (answer == null)
            {
                if (this.OnError != null)
                    this.OnError("Response not valid", CommunicationStatus.COMMONERROR);
                return null;
            }
            
            #endregion

            #region prepare response for return

            // OnSent fires as soon as any reply arrives, even one that then fails the check below.
            if (this.OnSent != null)
                this.OnSent(this, new EventArgs());
            answer = RemoveControlBytes(answer);
            answer = ReverseAsciiRepresentation(answer);

            // The check runs on the decoded bytes while the XOR byte is still at the end.
            if (!ValidAnswer(answer))
            {
                if (this.OnError != null)
                    this.OnError("Response not valid", CommunicationStatus.COMMONERROR);
                return null;
            }

            answer = RemoveXOR(answer);
            
            // Only 0x24 replies are unpacked into the flat array; other codes return the raw reply
            // bytes.
            if (code == 0x24)
            {// transmitter read
                answer = PreformatTransmitterReadArray(answer);
            }

            // Caching comes after conversion, so a cached 0x24 entry already holds the flat array.
            switch (code)
            {
                case 0x24:
                case 0x15:
                case 0x56:
                    {
                        this.bases.Add(code, answer);
                        break;
                    }
            }

            return answer;

            #endregion
        }

        /// <summary>
        /// Packs a flat array, laid out as PreformatTransmitterReadArray produces it, into the
        /// 111-byte image. The input needs at least 307 entries, because the highest index read is
        /// 306. Many flag entries are ORed in unshifted, so they must keep the bit position the
        /// read side gave them, for example 0x10 rather than 1. Convert.ToByte throws
        /// OverflowException if any packed value passes 255.
        /// </summary>
        private byte[] PreformatTransmitterWriteArray(byte[] input)
        {
            byte[] output = new byte[111];
            output[0] = input[0];
            output[1] = input[1];

            // The read side returns entry 2 as bit 0x01 of byte 9 and entry 281 as bit 0x02.
            output[9] = Convert.ToByte(input[2] | input[281]); //0x86h

            output[65] = input[3];
            output[66] = input[4];
            output[67] = input[5];
            output[68] = input[6];
            output[69] = input[7];
            output[70] = input[8];
            output[71] = input[9];
            output[72] = input[10]; //tel num 2

            output[52] = input[11];
            output[53] = input[12];
            output[54] = input[13];
            output[55] = input[14];
            output[56] = input[15];
            output[57] = input[16];
            output[58] = input[17];
            output[59] = input[18]; //tel num 1

            // Byte 51 merges the format bits of entry 19 (read back with mask 0x30), entry 28 (bit
            // 0x08) and entry 282 (bit 0x04).
            output[51] = Convert.ToByte(input[19] | input[28] | input[282]); //0x64h

            // mode can only be 0x00, 0x10, 0x20 or 0x30, so every value has a case below.
            byte mode = Convert.ToByte(input[19] & 0x30);//format tel1 & format tel2

            // Entries 20-21 and 23-24 each hold a 16-bit number in the machine's byte order, as
            // BitConverter wrote it on the read side; entries 22 and 25 are single bytes.
            short num1 = BitConverter.ToInt16(input, 20);
            short num2 = BitConverter.ToInt16(input, 23);
            short pr1 = input[22];
            short pr2 = input[25];
            short num1ext = input[109];
            short num2ext = input[110];

            switch (mode)
            {
                case 0x00:
                    Array.Copy(BitConverter.GetBytes(num1), 0, output, 12, 2);
                    Array.Copy(BitConverter.GetBytes(num2), 0, output, 14, 2);
                    output[16] = Convert.ToByte(pr1);
                    output[17] = Convert.ToByte(pr2);
                    break;
                // The number moves up one nibble and its extension (entry 109 or 110, 0-15) fills
                // the low nibble. Example: 0x123 with extension 5 becomes 0x1235. Convert.ToInt16
                // throws if the shifted value passes 32767.
                case 0x10:
                    num1 = Convert.ToInt16((num1 << 4) | num1ext);
                    num2 = Convert.ToInt16((num2 << 4) | num2ext);
                    Array.Copy(BitConverter.GetBytes(num1), 0, output, 12, 2);
                    Array.Copy(BitConverter.GetBytes(num2), 0, output, 14, 2);
                    output[16] = Convert.ToByte(pr1);
                    output[17] = Convert.ToByte(pr2);
                    break;
                case 0x20:
                    Array.Copy(BitConverter.GetBytes(num1), 0, output, 12, 2);
                    Array.Copy(BitConverter.GetBytes(num2), 0, output, 14, 2);
                    output[16] = Convert.ToByte(pr1);
                    output[17] = Convert.ToByte(pr2);
                    break;
                case 0x30:
                    Array.Copy(BitConverter.GetBytes(num1), 0, output, 12, 2);
                    Array.Copy(BitConverter.GetBytes(num2), 0, output, 14, 2);
                    output[16] = Convert.ToByte(pr1);
                    output[17] = Convert.ToByte(pr2);
                    break;
            }
            
            // The read side takes entry 26 from bits 0x30 and entry 29 from bits 0x0F, so each
            // must stay within those bits.
            output[46] = Convert.ToByte(input[26] | input[29]);//test report & Time limit next testreport in month
            
            // Stored multiplied by 0x24 and divided back on read, so entry 27 must be 0-7.
            // Example: 3 is stored as 108, while 8 would give 288 and Convert.ToByte throws.
            output[60] = Convert.ToByte(input[27] * 0x24);//test time day
            
            // Two nibbles: entry 30 is the low one and entry 31 the high one; each must be 0-15.
            output[61] = Convert.ToByte(input[30] | (input[31] << 4));//report disarm & obj number low

            // Entries 32-39 go to bytes 47, 48, 43, 42, 45, 44, 49, 50, the order in which the
            // read side emits them back.
            output[47] = input[32];
            output[48] = input[33];
            output[43] = input[34];
            output[42] = input[35];
            output[45] = input[36];
            output[44] = input[37];
            output[49] = input[38];
            output[50] = input[39]; // disarm & alarm report stuffs
            output[48] = input[33];

            output[7] = input[40]; // time date changed

            // filter cnt & pir cnt
            
            output[32] = Convert.ToByte(input[41] & 0xFC);
            // With the line above, keeps bits 2-7 of entries 41, 42 and 43; their low two bits are
            // stored in byte 64 below.
            output[31] = Convert.ToByte(input[42] & 0xFC);
            output[33] = Convert.ToByte(input[43] & 0xFC);

            // Eight channel blocks of 8 entries each start at entry 44. The first five entries of
            // block k are ORed unshifted into byte 23+k, together with entry 283+k (a 0-7 value in
            // the low three bits). The sixth is copied to byte 34+k, and the last two become a bit
            // pair in byte 62 or 63. Example: channel 2 uses entries 60-67, bytes 25 and 36, and
            // bits 4-5 of byte 62.
            for (int pos = 0, j = 0; pos < 8; pos++, j += 8)
            {
                output[23 + pos] = Convert.ToByte(input[44 + j] | input[45 + j] | input[46 + j] | input[47 + j] | input[48 + j] | input[283 + pos]);
                output[34 + pos] = input[49 + j];
            }

            // Each pair holds 0/1 and 0/2 and fills one two-bit slot: bits 0-1 belong to channel 0
            // and bits 6-7 to channel 3. Byte 63 does the same for channels 4-7.
            output[62] = Convert.ToByte(input[50] | input[51] | input[58] << 2 | input[59] << 2 | input[66] << 4 | input[67] << 4 | input[74] << 6 | input[75] << 6);

            output[63] = Convert.ToByte(input[82] | input[83] | input[90] << 2 | input[91] << 2 | input[98] << 4 | input[99] << 4 | input[106] << 6 | input[107] << 6);

            // Byte 64 gathers the low two bits of entry 42 (bits 0-1), entry 41 (bits 2-3), entry
            // 43 (bits 4-5) and entry 108 (bits 6-7).
            output[64] = Convert.ToByte (((input[41] & 0x01) << 2) | ((input[41] & 0x02) << 2) | (input[42] & 0x01) | (input[42] & 0x02) | ((input[43] & 0x01) << 4) | ((input[43] & 0x02)<< 4) | ((input[108] & 0x01) << 6) | ((input[108] & 0x02) << 6));

            // Entries from 111 on are read in order. Seven bytes of four bit pairs use entries
            // 111-166, then 19 bytes of six fields use entries 167-280.
            int sourceStart = 111;

            for (int i = 85; i < 92; i++)
            {
                // As in bytes 62 and 63, each pair is 0/1 then 0/2 before shifting.
                output[i] = Convert.ToByte(input[sourceStart] | input[sourceStart + 1] | input[sourceStart + 2] << 2 | input[sourceStart + 3] << 2 | input[sourceStart + 4] << 4 | input[sourceStart + 5] << 4 | input[sourceStart + 6] << 6 | input[sourceStart + 7] << 6);
                sourceStart += 8;
            }

            for (int i = 92; i < 111; i++)
            {
                // The first entry of each group is a 0-7 value; the other five are flags at 0x08
                // to 0x80, all ORed unshifted.
                output[i] = Convert.ToByte(input[sourceStart] | input[sourceStart + 1] | input[sourceStart + 2] | input[sourceStart + 3] | input[sourceStart + 4] | input[sourceStart + 5]);
                sourceStart += 6;
            }


            // Entries 291-298 are bits 0 to 7 and each must be 0 or 1. They are added, not ORed,
            // so a larger value would spill into the next bit or overflow.
            output[6] = Convert.ToByte(input[291] +
                                        (input[292] << 1) +
                                        (input[293] << 2) +
                                        (input[294] << 3) +
                                        (input[295] << 4) +
                                        (input[296] << 5) +
                                        (input[297] << 6) +
                                        (input[298] << 7));

            // Entries 299-302, and 303-306 below, are two-bit values (0-3) packed low first into
            // bytes 18 and 19.
            output[18] = Convert.ToByte(input[299] +
                                        (input[300] << 2) +
                                        (input[301] << 4) +
                                        (input[302] << 6));

            output[19] = Convert.ToByte(input[303] +
                                        (input[304] << 2) +
                                        (input[305] << 4) +
                                        (input[306] << 6));

            return output;
        }

        /// <summary>
        /// Unpacks the 111-byte image into a 307-entry list with one field per entry. The indexes
        /// match those PreformatTransmitterWriteArray reads, so the write reverses this for values
        /// within the ranges it expects. The input needs at least 111 bytes. Several flags keep
        /// their bit position, for example 0x10, instead of being shifted down to 1.
        /// </summary>
        private byte[] PreformatTransmitterReadArray(byte[] input)
        {
            List<byte> output = new List<byte>();
            output.Add(input[0]);
            output.Add(input[1]);

            output.Add(Convert.ToByte(input[9] & 0x01));
            // Bytes 65-72 become entries 3-10, masked to 6 bits, and bytes 52-59 become entries
            // 11-18.
            output.Add(Convert.ToByte(input[65] & 0x3F));
            output.Add(Convert.ToByte(input[66] & 0x3F));
            output.Add(Convert.ToByte(input[67] & 0x3F));
            output.Add(Convert.ToByte(input[68] & 0x3F));
            output.Add(Convert.ToByte(input[69] & 0x3F));
            output.Add(Convert.ToByte(input[70] & 0x3F));
            output.Add(Convert.ToByte(input[71] & 0x3F));
            output.Add(Convert.ToByte(input[72] & 0x3F));
            output.Add(input[52]);
            output.Add(input[53]);
            output.Add(input[54]);
            output.Add(input[55]);
            output.Add(input[56]);
            output.Add(input[57]);
            output.Add(input[58]);
            output.Add(input[59]);

            // These are the same two format bits as on the write side. mode is stored as entry 19
            // and decides how bytes 12-15 are split.
            byte mode = Convert.ToByte(input[51] & 0x30);//format tel1 & format tel2

            output.Add(mode);

            short num1 = 0;
            short num2 = 0;
            byte pr1 = 0;
            byte pr2 = 0;
            byte num1ext = 0;
            byte num2ext = 0;

            switch (mode)
            {
                // Modes 0x00 and 0x20 keep 13 bits, mode 0x30 keeps all 16, and each leaves both
                // extensions 0.
                case 0x00:
                    num1 = Convert.ToInt16(BitConverter.ToInt16(input, 12) & 0x1FFF);
                    num2 = Convert.ToInt16(BitConverter.ToInt16(input, 14) & 0x1FFF);
                    
                    pr1 = input[16];
                    pr2 = input[17];
                    num1ext = 0x00;
                    num2ext = 0x00;
                    break;
                // Example: 0x1235 masked with 0x1FF0 and shifted gives the number 0x123, and the
                // low nibble gives extension 5.
                case 0x10:
                    num1 = Convert.ToInt16(BitConverter.ToInt16(input, 12) & 0x1FF0);
                    num2 = Convert.ToInt16(BitConverter.ToInt16(input, 14) & 0x1FF0);
                    num1 = Convert.ToInt16(num1 >> 4);
                    num2 = Convert.ToInt16(num2 >> 4);
                    pr1 = input[16];
                    pr2 = input[17];
                    num1ext = Convert.ToByte(BitConverter.ToInt16(input, 12) & 0x0F);
                    num2ext = Convert.ToByte(BitConverter.ToInt16(input, 14) & 0x0F);
                    break;
                case 0x20:
                    num1 = Convert.ToInt16(BitConverter.ToInt16(input, 12) & 0x1FFF);
                    num2 = Convert.ToInt16(BitConverter.ToInt16(input, 14) & 0x1FFF);
                    
                    pr1 = input[16];
                    pr2 = input[17];
                    num1ext = 0x00;
                    num2ext = 0x00;
                    break;
                case 0x30:
                    num1 = Convert.ToInt16(BitConverter.ToInt16(input, 12));
                    num2 = Convert.ToInt16(BitConverter.ToInt16(input, 14));
                    
                    pr1 = input[16];
                    pr2 = input[17];
                    num1ext = 0x00;
                    num2ext = 0x00;
                    break;
            }


            // Each number is two bytes followed by its prefix byte, giving entries 20-25.
            output.AddRange(BitConverter.GetBytes(num1));
            output.Add(pr1);
            output.AddRange(BitConverter.GetBytes(num2));
            output.Add(pr2);
            
            // Entries 26-31: bits 0x30 of byte 46, byte 60 divided by 0x24, bit 0x08 of byte 51,
            // the low nibble of byte 46, then both nibbles of byte 61.
            output.Add(Convert.ToByte(input[46] & 0x30));
            output.Add(Convert.ToByte(input[60] / 0x24));
            output.Add(Convert.ToByte(input[51] & 0x08));
            
            output.Add(Convert.ToByte(input[46] & 0x0F));
            
            output.Add(Convert.ToByte(input[61] & 0x0F));
            output.Add(Convert.ToByte((input[61] & 0xF0) >> 4));
            
            // Entries 32-39; bytes 47 and 48 are masked to 7 bits, and entry 40 below is byte 7.
            output.Add(Convert.ToByte(input[47] & 0x7F));
            output.Add(Convert.ToByte(input[48] & 0x7F));
            
            output.Add(input[43]);
            output.Add(input[42]);
            output.Add(input[45]);
            output.Add(input[44]);
            output.Add(input[49]);
            output.Add(input[50]);
            
            output.Add(input[7]);


            // t1-t3 become entries 41-43 and restore the low two bits from byte 64: bits 2-3 for
            // byte 32, bits 0-1 for byte 31 and bits 4-5 for byte 33.
            byte t1 = Convert.ToByte(input[32] | ((input[64] & 0x04) >> 2) | ((input[64] & 0x08) >> 2));
            
            byte t2 = Convert.ToByte(input[31] | (input[64] & 0x01) | (input[64] & 0x02));
            
            byte t3 = Convert.ToByte(input[33] | ((input[64] & 0x10) >> 4) | ((input[64] & 0x20) >> 4));

            output.Add(t1);
            output.Add(t2);
            output.Add(t3);//cnt

            // Channel 0 is entries 44-51: five flags of byte 23 left in place, byte 34, then bits
            // 0 and 1 of byte 62 as 0/1 and 0/2.
            output.Add(Convert.ToByte(input[23] & 0x08));
            output.Add(Convert.ToByte(input[23] & 0x10));
            output.Add(Convert.ToByte(input[23] & 0x20));
            output.Add(Convert.ToByte(input[23] & 0x40));
            output.Add(Convert.ToByte(input[23] & 0x80));
            
            output.Add(input[34]);
            
            output.Add(Convert.ToByte(input[62] & 0x01));
            output.Add(Convert.ToByte(input[62] & 0x02));



            // Channel 1 is entries 52-59 and uses byte 24, byte 35 and bits 2-3 of byte 62 shifted
            // down by 2.
            output.Add(Convert.ToByte(input[24] & 0x08));
            output.Add(Convert.ToByte(input[24] & 0x10));
            output.Add(Convert.ToByte(input[24] & 0x20));
            output.Add(Convert.ToByte(input[24] & 0x40));
            output.Add(Convert.ToByte(input[24] & 0x80));
            
            output.Add(input[35]);
            
            output.Add(Convert.ToByte((input[62] & 0x04) >> 2));
            output.Add(Convert.ToByte((input[62] & 0x08) >> 2));

            output.Add(Convert.ToByte(input[25] & 0x08));
            output.Add(Convert.ToByte(input[25] & 0x10));
            output.Add(Convert.ToByte(input[25] & 0x20));
            output.Add(Convert.ToByte(input[25] & 0x40));
            output.Add(Convert.ToByte(input[25] & 0x80));

            output.Add(input[36]);

            output.Add(Convert.ToByte((input[62] & 0x10) >> 4));
            output.Add(Convert.ToByte((input[62] & 0x20) >> 4));

            output.Add(Convert.ToByte(input[26] & 0x08));
            output.Add(Convert.ToByte(input[26] & 0x10));
            output.Add(Convert.ToByte(input[26] & 0x20));
            output.Add(Convert.ToByte(input[26] & 0x40));
            output.Add(Convert.ToByte(input[26] & 0x80));
            
            output.Add(input[37]);
            
            output.Add(Convert.ToByte((input[62] & 0x40) >> 6));
            output.Add(Convert.ToByte((input[62] & 0x80) >> 6));



            // Channels 4-7 take their bit pairs from byte 63 instead of 62.
            output.Add(Convert.ToByte(input[27] & 0x08));
            output.Add(Convert.ToByte(input[27] & 0x10));
            output.Add(Convert.ToByte(input[27] & 0x20));
            output.Add(Convert.ToByte(input[27] & 0x40));
            output.Add(Convert.ToByte(input[27] & 0x80));

            output.Add(input[38]);

            output.Add(Convert.ToByte(input[63] & 0x01));
            output.Add(Convert.ToByte(input[63] & 0x02));



            output.Add(Convert.ToByte(input[28] & 0x08));
            output.Add(Convert.ToByte(input[28] & 0x10));
            output.Add(Convert.ToByte(input[28] & 0x20));
            output.Add(Convert.ToByte(input[28] & 0x40));
            output.Add(Convert.ToByte(input[28] & 0x80));

            output.Add(input[39]);

            output.Add(Convert.ToByte((input[63] & 0x04) >> 2));
            output.Add(Convert.ToByte((input[63] & 0x08) >> 2));

            output.Add(Convert.ToByte(input[29] & 0x08));
            output.Add(Convert.ToByte(input[29] & 0x10));
            output.Add(Convert.ToByte(input[29] & 0x20));
            output.Add(Convert.ToByte(input[29] & 0x40));
            output.Add(Convert.ToByte(input[29] & 0x80));

            output.Add(input[40]);
            
            output.Add(Convert.ToByte((input[63] & 0x10) >> 4));
            output.Add(Convert.ToByte((input[63] & 0x20) >> 4));

            output.Add(Convert.ToByte(input[30] & 0x08));
            output.Add(Convert.ToByte(input[30] & 0x10));
            output.Add(Convert.ToByte(input[30] & 0x20));
            output.Add(Convert.ToByte(input[30] & 0x40));
            output.Add(Convert.ToByte(input[30] & 0x80));

            output.Add(input[41]);
            
            output.Add(Convert.ToByte((input[63] & 0x40) >> 6));
            output.Add(Convert.ToByte((input[63] & 0x80) >> 6));//channels
            
            // Entry 108 turns bits 6-7 of byte 64 back into a 0-3 value; entries 109 and 110 are
            // the mode 0x10 extensions.
            byte tt = Convert.ToByte(((input[64] & 0x40) >> 6) | ((input[64] & 0x80) >> 6));

            output.Add(tt);
            output.Add(num1ext);
            output.Add(num2ext);


            // Entries 111-166: each of bytes 85-91 gives four pairs of 0/1 and 0/2.
            for (int i = 85; i < 92; i++)
            {
                output.Add(Convert.ToByte((input[i] & 0x01)));
                output.Add(Convert.ToByte((input[i] & 0x02)));
                output.Add(Convert.ToByte((input[i] & 0x04) >> 2));
                output.Add(Convert.ToByte((input[i] & 0x08) >> 2));
                output.Add(Convert.ToByte((input[i] & 0x10) >> 4));
                output.Add(Convert.ToByte((input[i] & 0x20) >> 4));
                output.Add(Convert.ToByte((input[i] & 0x40) >> 6));
                output.Add(Convert.ToByte((input[i] & 0x80) >> 6));
            }

            // Entries 167-280: for each byte, the low three bits as 0-7, then five flags left in
            // place.
            for (int i = 92; i < 111; i++)
            {
                output.Add(Convert.ToByte((input[i] & 0x07)));
                output.Add(Convert.ToByte((input[i] & 0x08)));
                output.Add(Convert.ToByte((input[i] & 0x10)));
                output.Add(Convert.ToByte((input[i] & 0x20)));
                output.Add(Convert.ToByte((input[i] & 0x40)));
                output.Add(Convert.ToByte((input[i] & 0x80)));
            }

            // Entries 281 and 282, followed by entries 283-290, the low three bits of bytes 23-30.
            output.Add(Convert.ToByte(input[9] & 0x02));
            
            output.Add(Convert.ToByte(input[51] & 0x04));

            for (int i = 23; i < 31; i++)
                output.Add(Convert.ToByte(input[i] & 0x07));



            // Entries 291-298 are bits 0-7 of byte 6, each as 0 or 1; entries 299-306 are the
            // two-bit fields of bytes 18 and 19.
            output.Add(Convert.ToByte(input[6] & 0x01));
            output.Add(Convert.ToByte((input[6] & 0x02) >> 1));
            output.Add(Convert.ToByte((input[6] & 0x04) >> 2));
            output.Add(Convert.ToByte((input[6] & 0x08) >> 3));
            output.Add(Convert.ToByte((input[6] & 0x10) >> 4));
            output.Add(Convert.ToByte((input[6] & 0x20) >> 5));
            output.Add(Convert.ToByte((input[6] & 0x40) >> 6));
            output.Add(Convert.ToByte((input[6] & 0x80) >> 7));

            output.Add(Convert.ToByte(input[18] & 0x03));
            output.Add(Convert.ToByte((input[18] & 0x0C) >> 2));
            output.Add(Convert.ToByte((input[18] & 0x30) >> 4));
            output.Add(Convert.ToByte((input[18] & 0xC0) >> 6));

            output.Add(Convert.ToByte(input[19] & 0x03));
            output.Add(Convert.ToByte((input[19] & 0x0C) >> 2));
            output.Add(Convert.ToByte((input[19] & 0x30) >> 4));
            output.Add(Convert.ToByte((input[19] & 0xC0) >> 6));

            return output.ToArray();
        }

        /// <summary>
        /// XORs every byte except the last and compares the result with the last byte, the same
        /// check byte AddXOR appends. Example: {0x15, 0x01, 0x14} passes because 0x15^0x01 = 0x14.
        /// </summary>
        private bool ValidAnswer(byte[] buf)
        {
            byte tempXOR = buf[0];
            for (int i = 1; i < buf.Length - 1; i++)
                tempXOR = Convert.ToByte(tempXOR ^ buf[i]);
            if (tempXOR == buf[buf.Length - 1])
                return true;
            else
                return false;
        }

        #endregion

        #region KTZ files specific functions

        #region CA-40
        /// <summary>
        /// Works through any TTDevice's SendCommand. Command 0x17 0x1D returns the event count in
        /// byte 2. Each event is then requested with 0x19 0x1D and its index, from count-1 down to
        /// 0, one row each; a count of 3 requests indexes 2, 1, 0. A failed count request leaves an
        /// empty table, and a failed event request ends the loop but still closes the table.
        /// </summary>
        public static void CA40_LOG(TTDevice device, StringBuilder result)
        {
            result.Append("<table width=\"100%\">");
            result.Append("<tr><td>Event</td><td>Zone</td><td>User</td><td>Month</td><td>Day</td><td>Hour</td><td>Mins</td>");
            byte[] command = new byte[2];
            command[0] = 0x17;
            command[1] = 0x1D;
            byte[] res = device.SendCommand(command);
            if (res == null)
            {
                result.Append("</table>");
                return;
            }
            int eventCntr = Convert.ToInt16(res[2]);
            eventCntr--;
            while (eventCntr >= 0)
            {
                byte[] cmdP = new byte[3];
                cmdP[0] = 0x19;
                cmdP[1] = 0x1D;
                cmdP[2] = Convert.ToByte(eventCntr);
                byte[] resP = device.SendCommand(cmdP);
                if (resP == null)
                    break;
                // Cells come from reply bytes 2, 3, 4 and 6 to 9; byte 5 is not shown, and an
                // unknown event code gives an empty cell.
                result.Append(String.Format("<tr><td>{0}</td><td>{1}</td><td>{2}</td><td>{3}</td><td>{4}</td><td>{5}</td><td>{6}</td>",
                    EventCode(resP[2]), resP[3], resP[4], resP[6], resP[7], resP[8], resP[9]));
                eventCntr--;
            }
            result.Append("</table>");
        }

        /// <summary>
        /// Maps codes 0x00-0x2A to event names; any other value gives an empty string.
        /// </summary>
        static string EventCode(byte b)
        {
            switch (b)
            {
                case 0x00:
                    return "EV_ERROR";
                case 0x01:
                    return "EV_BURG_ALARM";
                case 0x02:
                    return "EV_BURG_ALARM_REST";
                case 0x03:
                    return "EV_FIRE";
                case 0x04:
                    return "EV_FIRE_REST";
                case 0x05:
                    return "EV_PANIC";
                case 0x06:
                    return "EV_PANIC_REST";
                case 0x07:
                    return "EV_TAMPER";
                case 0x08:
                    return "EV_TAMPER_REST";
                case 0x09:
                    return "EV_MEDICAL";
                case 0x0A:
                    return "EV_MEDICAL_REST";
                case 0x0B:
                    return "EV_BURG_BPS";
                case 0x0C:
                    return "EV_BURG_BPS_REST";
                case 0x0D:
                    return "EV_FIRE_BPS";
                case 0x0E:
                    return "EV_FIRE_BPS_REST";
                case 0x0F:
                    return "EV_PANIC_BPS";
                case 0x10:
                    return "EV_PANIC_BPS_REST";
                case 0x11:
                    return "EV_TAMPER_BPS";
                case 0x12:
                    return "EV_TAMPER_BPS_REST";
                case 0x13:
                    return "EV_TAMP_BPS";
                case 0x14:
                    return "EV_TAMP_BPS_REST";
                case 0x15:
                    return "EV_DISARM_USER";
                case 0x16:
                    return "EV_DISARM_REMOTE";
                case 0x17:
                    return "EV_DISARM_KEY";
                case 0x18:
                    return "EV_ARM_USER";
                case 0x19:
                    return "EV_ARM_REMOTE";
                case 0x1A:
                    return "EV_ARM_KEY";
                case 0x1B:
                    return "EV_QUICK_ARM";
                case 0x1C:
                    return "EV_PROG_ENG";
                case 0x1D:
                    return "EV_PROG_ENG_END";
                case 0x1E:
                    return "EV_DURESS";
                case 0x1F:
                    return "EV_COMM_LINE";
                case 0x20:
                    return "EV_COMM_LINE_REST";
                case 0x21:
                    return "EV_COMM_FAIL";
                case 0x22:
                    return "EV_TEST_AUTO";
                case 0x23:
                    return "EV_TEST_MANUAL";
                case 0x24:
                    return "EV_FUSE";
                case 0x25:
                    return "EV_FUSE_REST";
                case 0x26:
                    return "EV_SYSTEM_RESET";
                case 0x27:
                    return "EV_AC_LOSS";
                case 0x28:
                    return "EV_AC_REST";
                case 0x29:
                    return "EV_BAT_LOW";
                case 0x2A:
                    return "EV_BAT_REST";

                default: return "";
            }
        }
        #endregion

        #region VEGA6

        /// <summary>
        /// Returns a new array one byte longer, whose last byte is the XOR of all input bytes; the
        /// input needs at least one byte.
        /// </summary>
        private byte[] AddXOR(byte[] cmd)
        {
            int length = cmd.Length;
            byte[] cmdNew = new byte[cmd.Length + 1];
            cmdNew[length] = cmd[0];
            for (int i = 1; i < cmd.Length; i++)
                cmdNew[length] = Convert.ToByte(cmdNew[length] ^ cmd[i]);
            Array.Copy(cmd, 0, cmdNew, 0, length);
            return cmdNew;
        }

        /// <summary>
        /// Drops the last byte without checking it; SendCommand runs ValidAnswer first.
        /// </summary>
        private byte[] RemoveXOR(byte[] cmd)
        {
            byte[] cmdNew = new byte[cmd.Length - 1];
            Array.Copy(cmd, 0, cmdNew, 0, cmdNew.Length);
            return cmdNew;
        }

        /// <summary>
        /// Example: {0x0A, 0xFF} becomes "0AFF". The padding keeps every byte at exactly two
        /// characters, so the reverse can split the text into pairs.
        /// </summary>
        private byte[] GetAsciiRepresentation(byte[] cmd)
        {
            string response = "";
            foreach (byte b in cmd)
            {
                string tmp = Convert.ToString(b, 16).ToUpper();
                if (tmp.Length == 1)
                    tmp = "0" + tmp;
                response += tmp;
            }
            return Encoding.ASCII.GetBytes(response);
        }

        /// <summary>
        /// Parses the text two characters at a time as hex; the result is half the input length.
        /// </summary>
        private byte[] ReverseAsciiRepresentation(byte[] cmd)
        {
            byte[] result = new byte[cmd.Length / 2];
            string cmdString = Encoding.ASCII.GetString(cmd);
            for (int i = 0; i < cmdString.Length; i += 2)
                result[i / 2] = Convert.ToByte(cmdString.Substring(i, 2), 16);
            return result;
        }

        /// <summary>
        /// Wraps the bytes between 0x02 and 0x03, making the array two bytes longer.
        /// </summary>
        private byte[] AddControlBytes(byte[] cmd)
        {
            byte[] cmdNew = new byte[cmd.Length + 2];
            cmdNew[0] = 0x02;
            cmdNew[cmdNew.Length - 1] = 0x03;
            Array.Copy(cmd, 0, cmdNew, 1, cmd.Length);
            return cmdNew;
        }

        /// <summary>
        /// Drops the first and last byte without checking their values.
        /// </summary>
        private byte[] RemoveControlBytes(byte[] cmd)
        {
            byte[] cmdNew = new byte[cmd.Length - 2];
            Array.Copy(cmd, 1, cmdNew, 0, cmd.Length - 2);
            return cmdNew;
        }
        #endregion

        #region posted function

        /// <summary>
        /// Parses pairs of hex digits and ignores an odd trailing character, so "1A3" gives {0x1A}.
        /// </summary>
        public static byte[] String2ByteArray(string ins)
        {
            byte[] bt = new byte[ins.Length / 2];
            for (int i = 0; i < ins.Length - 1; i += 2)
            {
                string val = ins.Substring(i, 1) + ins.Substring(i + 1, 1);
                bt[i / 2] = Convert.ToByte(val, 16);
            }
            return bt;
        }

        /// <summary>
        /// Takes length bytes from bytePos, writes them as lowercase hex and passes the text to
        /// CommonFuncs.GetUnicodeValue; the result replaces the ref string.
        /// </summary>
        public static void BYTE2HEX(byte[] data, int bytePos, int length, ref string result)
        {
            string temp = "";
            for (int i = bytePos; i < bytePos+length; i++)
            {
                // Two digits a byte, so 0x05 becomes "05" and 0x15 becomes "15".
                temp += data[i].ToString("x2");
            }
            result = CommonFuncs.GetUnicodeValue(temp);
        }

        /// <summary>
        /// One byte per character, each parsed as a decimal digit; any character byte.Parse rejects
        /// becomes 0. Example: "4a7" gives {4, 0, 7}.
        /// </summary>
        public static void TEXT2BYTES(string data, ref byte[] result)
        {
            byte[] ret = new byte[data.Length];
            for (int i = 0; i < data.Length; i++)
            {
                try
                {
                    ret[i] = byte.Parse(data.Substring(i, 1));
                }
                catch
                {
                    ret[i] = 0;
                }
            }
            result = ret;
        }

        /// <summary>
        /// Turns the hex text into bytes, reads those as UTF-16 little-endian characters, then
        /// parses each character as a hex digit. Example: "310032004100" gives bytes 31 00 32 00 41
        /// 00, the text "12A" and {1, 2, 10}. A character outside 0-9 and A-F throws
        /// FormatException.
        /// </summary>
        public static void TEXT2NUMBER(string data, ref byte[] result)
        {
            string res = Encoding.Unicode.GetString(String2ByteArray(data));
            byte[] temp = new byte[res.Length];
            for (int i = 0; i < res.Length; i++)
                temp[i] = Convert.ToByte(res.Substring(i, 1), 16);
            result = temp;
        }

        /// <summary>
        /// Runs the same steps as TEXT2NUMBER.
        /// </summary>
        public static void TEXT2NUMBERF(string data, ref byte[] result)
        {
            string res = Encoding.Unicode.GetString(String2ByteArray(data));
            byte[] temp = new byte[res.Length];
            for (int i = 0; i < res.Length; i++)
                temp[i] = Convert.ToByte(res.Substring(i, 1), 16);
            result = temp;
        }

        /// <summary>
        /// Keeps only the low nibble of each byte and writes it as one lowercase hex digit before
        /// passing the text to CommonFuncs.GetUnicodeValue. Example: {0x31, 0x0A} gives "1a".
        /// </summary>
        public static void NUMBER2TEXT(byte[] data, int bytePos, int length, ref string result)
        {
            string temp = "";
            for (int i = bytePos; i < bytePos + length; i++)
            {
                byte tmp = Convert.ToByte(data[i] & 0x0F);
                temp += Convert.ToString(tmp, 16);
            }
            result = CommonFuncs.GetUnicodeValue(temp);
        }

        /// <summary>
        /// Like NUMBER2TEXT, but uppercase, and any F digit (a low nibble of 15) empties the whole
        /// text before GetUnicodeValue. Example: {0x01, 0x02, 0x0F} gives "".
        /// </summary>
        public static void NUMBER2TEXTF(byte[] data, int bytePos, int length, ref string result)
        {
            string temp = "";
            for (int i = bytePos; i < bytePos + length; i++)
            {
                byte tmp = Convert.ToByte(data[i] & 0x0F);
                temp += Convert.ToString(tmp, 16).ToUpper();
            }
            if (temp.IndexOf("F") > -1)
                temp = "";
            result = CommonFuncs.GetUnicodeValue(temp);
        }

        #endregion

        #endregion
        #endregion
    }
}
