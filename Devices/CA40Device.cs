/*
 * Frames commands for a panel over the base class's media object and unframes its replies.
 * SendCommand appends an XOR check byte, hex-encodes everything as ASCII and wraps it in 0x02 ...
 * 0x03; replies go through the same steps in reverse and are checked. Replies to 0x24, 0x15 and
 * 0x56 are cached per instance, and a 0x25 write clears the cached 0x24 reply. A matched pair of
 * reshaping methods converts between a 111-byte flat layout that callers use and the 77-byte
 * location frame used by 0x24 and 0x25. They split packed bits apart on read and OR them back on
 * write. A static routine builds an HTML event log through any TTDevice, and static helpers
 * convert between bytes, hex text and UTF-16 hex through CommonFuncs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Medias;
using System.Runtime.CompilerServices;

namespace Devices {
    /// <summary>
    /// Inherits media, isConnected and CommunicationType from TTDevice. The event accessors below
    /// store subscribers in private delegates, which both the media forwarders and SendCommand
    /// invoke.
    /// </summary>
    class CA40Device : TTDevice {

        /// <summary>
        /// Reply cache keyed by a command's first byte. While an entry exists, SendCommand returns
        /// that same array object on every later call with that byte, so a caller that modifies it
        /// changes what later calls receive.
        /// </summary>
        private SortedDictionary<byte, byte[]> bases;

        public CA40Device()
            : base() {
            bases = new SortedDictionary<byte, byte[]>();
        }

        public override void InitBases(string bases) {

        }

        /// <summary>
        /// Only RS232 gets a media object. Any other communication type leaves media null and
        /// fails.
        /// </summary>
        public override CommunicationStatus Connect(XmlDocument connectionProperties) {
            switch (CommunicationType) {
                case TTCommunicationType.RS232:
                    media = new Medias.RS232();
                    break;
                default:
                    media = null;
                    return CommunicationStatus.COMMONERROR;
            }
            // The four forwarders are attached before media.Connect runs, so events the media
            // raises while connecting already reach this device's subscribers.
            media.OnConnected += this.MediaConnected;
            media.OnDisconnected += this.MediaDisconnected;
            media.OnError += this.MediaError;
            media.OnSent += this.MediaSent;

            CommunicationStatus status = media.Connect(connectionProperties);
            // isConnected follows this return value only, and the status goes back to the caller
            // unchanged.
            isConnected = status == CommunicationStatus.OK;
            return status;
        }

        /// <summary>
        /// The four forwarders relay media events to this device's own subscribers, passing sender
        /// and arguments through unchanged. They do nothing when nobody is subscribed.
        /// </summary>
        private void MediaSent(object sender, EventArgs e) {
            if (sentHandler != null) sentHandler(sender, e);
        }

        void MediaError(string operation, CommunicationStatus status) {
            if (errorHandler != null) errorHandler(operation, status);
        }

        private void MediaDisconnected(object sender, EventArgs e) {
            if (disconnectedHandler != null) disconnectedHandler(sender, e);
        }

        private void MediaConnected(object sender, EventArgs e) {
            if (connectedHandler != null) connectedHandler(sender, e);
        }

        /// <summary>
        /// Calls media.Disconnect only while media reports a connection. The isConnected field is
        /// left untouched here.
        /// </summary>
        public override void Disconnect() {
            if (media.IsConnected) media.Disconnect();
        }

        /// <summary>
        /// Builds a debug string with the length between bars, then each byte in unpadded lowercase
        /// hex followed by "; ", so {0x0A, 0x03} gives "|2|   a; 3; ".
        /// </summary>
        public string DisplayArray(byte[] buf) {
            string ret = string.Format("|{0}|   ", buf.Length);
            for (int i = 0; i < buf.Length; i++) ret += Convert.ToString(buf[i], 16) + "; ";
            return ret;
        }

        /// <summary>
        /// Returns the decoded reply without its check byte. It returns null, after reporting
        /// "Response not valid" through errorHandler, when the media gives null or the XOR check
        /// fails. The first byte of command chooses caching and reshaping, so command must hold at
        /// least one byte.
        /// </summary>
        public override byte[] SendCommand(byte[] command) {
            byte base2look = command[0];
            // A cached command byte returns the stored reply without touching the line. A 0x25
            // write drops the cached 0x24 reply, so the next read asks the panel again.
            if (bases.ContainsKey(base2look)) {
                return bases[base2look];
            }
            if (base2look == 0x25) {
                bases.Remove(0x24);
                // The caller's 111-byte flat layout is packed into the 77-byte location frame
                // before framing. The rebuilt frame keeps 0x25 in its first byte.
                command = PreformatTransmitterWriteArray(command);
            }
            // Framing example for {0x17, 0x1D}: AddXOR appends 0x17 ^ 0x1D = 0x0A,
            // GetAsciiRepresentation turns the three bytes into the six characters "171D0A", and
            // AddControlBytes wraps them as 0x02 ... 0x03 for an eight-byte frame. The check byte
            // must be computed over the raw bytes before hex encoding.
            command = AddXOR(command);
            command = GetAsciiRepresentation(command);
            command = AddControlBytes(command);

            // The frame is passed to the media together with 300, and a null result counts as no
            // usable reply.
            byte[] result = media.SendCommand(command, 300);
            if (result == null) {
                if (errorHandler != null) errorHandler("Response not valid", CommunicationStatus.COMMONERROR);
                return null;
            } else {
                // sentHandler fires here for any non-null reply, before the reply is checked. This
                // is separate from any OnSent the media itself raises through MediaSent.
                if (sentHandler != null) sentHandler(this, new EventArgs());
                // Unframing reverses the framing order: drop the first and last bytes, decode the
                // hex pairs, check the XOR, then drop the check byte.
                result = RemoveControlBytes(result);
                result = ReverseAsciiRepresentation(result);
                if (!ValidAnswer(result)) {
                    if (errorHandler != null) errorHandler("Response not valid", CommunicationStatus.COMMONERROR);
                    return null;
                }
                result = RemoveXOR(result);
                // Only the 0x24 read is reshaped, into the same 111-byte flat layout that a 0x25
                // write takes. A caller can therefore read, edit and write back one array layout.
                if (base2look == 0x24) {
                    result = PreformatTransmitterReadArray(result);
                }
                if ((base2look == 0x24) || (base2look == 0x15) || (base2look == 0x56))
                    bases.Add(base2look, result);
                return result;
            }
        }

        /// <summary>
        /// Packs the 111-byte flat layout made by PreformatTransmitterReadArray back into a 77-byte
        /// frame. Input must hold at least 111 bytes because indexes up to 110 are read, and frame
        /// locations not assigned below stay zero. Fields that the read side splits into separate
        /// bytes are ORed back together, so each flat byte should only carry the bits the read side
        /// puts in it, or it spills into neighbouring fields.
        /// </summary>
        private byte[] PreformatTransmitterWriteArray(byte[] input) {
            byte[] output = new byte[77];
            output[0] = input[0];  // Reset acknowledgement
            output[1] = input[1];  // Reset acknowledgement
            output[9] = input[2];  // Transmitter prelim
            output[65] = input[3];  // Local 01
            output[66] = input[4];  // Local 02
            output[67] = input[5];  // Local 03
            output[68] = input[6];  // Local 04
            output[69] = input[7];  // Burg 01
            output[70] = input[8];  // Burg 02
            output[71] = input[9];  // Burg 03
            output[72] = input[10];  // Burg 04
            output[52] = input[11];  // Report code prelim
            output[53] = input[12];  // Report code
            output[54] = input[13];  // Report code
            output[55] = input[14];  // Report code
            output[56] = input[15];  // Report code
            output[57] = input[16];  // Report code
            output[58] = input[17];  // Report code
            output[59] = input[18];  // Report code
            // The read side splits location 51 into flat byte 19 (bits 4-5) and flat byte 28 (bit
            // 0x08), and ORing them rebuilds it. Bits 4-5 of byte 19 also choose the telephone
            // packing below.
            output[51] = Convert.ToByte(input[19] | input[28]);  // Data Code
            byte mode = Convert.ToByte(input[19] & 0x30);
            // In the flat layout, Tel no. 1 sits at bytes 20-21 with its L/B byte at 22, and Tel
            // no. 2 at 23-24 with L/B at 25. BitConverter works in machine byte order, the same
            // order the read side used.
            Int16 telno1 = BitConverter.ToInt16(input, 20);  // Tel no. 1
            Int16 telno2 = BitConverter.ToInt16(input, 23);  // Tel no. 2
            Int16 add1 = input[22];  // L/B 1
            Int16 add2 = input[25];  // L/B 2
            Int16 telno1extra = input[109];  // Tel no. 1 (extra bits)
            Int16 telno2extra = input[110];  // Tel no. 2 (extra bits)
            // mode is masked to bits 4-5, so it can only be 0x00, 0x10, 0x20 or 0x30, and each has
            // a case. Every case except 0x10 copies the numbers as they are.
            switch (mode) {
                case 0x00:
                    // Generate location 12-15
                    Array.Copy(BitConverter.GetBytes(telno1), 0, output, 12, 2);  // Location 12 and 13    Tel no. 1
                    Array.Copy(BitConverter.GetBytes(telno2), 0, output, 14, 2);  // Location 14 and 15    Tel no. 2

                    // Generate location 16-17
                    output[16] = Convert.ToByte(add1);  // L/B 1
                    output[17] = Convert.ToByte(add2);  // L/B 2
                    break;
                case 0x10:
                    // Generate location 12-15
                    telno1 = Convert.ToInt16((telno1 << 4) | telno1extra);
                    telno2 = Convert.ToInt16((telno2 << 4) | telno2extra);
                    Array.Copy(BitConverter.GetBytes(telno1), 0, output, 12, 2);  // Location 12 and 13    Tel no. 1
                    Array.Copy(BitConverter.GetBytes(telno2), 0, output, 14, 2);  // Location 14 and 15    Tel no. 2

                    // Generate location 16-17
                    output[16] = Convert.ToByte(add1);  // L/B 1
                    output[17] = Convert.ToByte(add2);  // L/B 2
                    break;
                case 0x20:
                    Array.Copy(BitConverter.GetBytes(telno1), 0, output, 12, 2);  // Location 12 and 13    Tel no. 1
                    Array.Copy(BitConverter.GetBytes(telno2), 0, output, 14, 2);  // Location 14 and 15    Tel no. 2
                    output[16] = Convert.ToByte(add1);  // L/B 1
                    output[17] = Convert.ToByte(add2);  // L/B 2
                    break;
                case 0x30:
                    Array.Copy(BitConverter.GetBytes(telno1), 0, output, 12, 2);  // Location 12 and 13    Tel no. 1
                    Array.Copy(BitConverter.GetBytes(telno2), 0, output, 14, 2);  // Location 14 and 15    Tel no. 2
                    output[16] = Convert.ToByte(add1);  // L/B 1
                    output[17] = Convert.ToByte(add2);  // L/B 2
                    break;
            }

            output[46] = Convert.ToByte(input[26] | input[29]);  // catch code nibble  91
            // PSTN delay is stored multiplied by 36. Flat 7 writes 252, while 8 or more exceeds a
            // byte and makes Convert.ToByte throw OverflowException.
            output[60] = Convert.ToByte(input[27] * 36);  // PSTN Delay   79
            // The low nibble comes from flat byte 30 and the high nibble from flat byte 31,
            // matching how the read side splits location 61.
            output[61] = Convert.ToByte(input[30] | (input[31] << 4));  // 2PSTN Delay   80
            output[47] = input[32];  // Site Code 1
            output[48] = input[33];  // Site Code 2
            // Flat account bytes 34-39 go to locations 43, 42, 45, 44, 49 and 50 in that order,
            // mirroring the order the read side takes them out.
            output[43] = input[34];  // Acc No
            output[42] = input[35];  // Acc No
            output[45] = input[36];  // Acc No
            output[44] = input[37];  // Acc No
            output[49] = input[38];  // Acc No
            output[50] = input[39];  // Acc No
            output[48] = input[33];  // Acc No
            output[7] = input[40];  // DTMF
            // Only bits 2-7 of these three bytes are kept here; their low two bits go into
            // location 64 below.
            output[32] = Convert.ToByte(input[41] & 0xFC);  // pulse ratio
            output[31] = Convert.ToByte(input[42] & 0xFC);  // pulse dialling
            output[33] = Convert.ToByte(input[43] & 0xFC);  // system tone
            // Eight flat blocks of 8 bytes, starting at 44, 52 and so on up to 100, each fill one
            // location in 23-30 and one in 34-41. The first five bytes of a block are ORed into
            // one flags byte, and the sixth is copied as it is. For bitID 2, dayCount is 16, so
            // flat 60-64 form location 25 and flat 65 becomes location 36.
            int bitID = 0;
            int dayCount = 0;
            while (bitID < 8) {
                output[23 + bitID] = Convert.ToByte(input[44 + dayCount] |
                                                    input[45 + dayCount] |
                                                    input[46 + dayCount] |
                                                    input[47 + dayCount] |
                                                    input[48 + dayCount]);
                output[34 + bitID] = input[49 + dayCount];
                bitID++;
                dayCount += 8;
            }

            // The seventh and eighth bytes of each block hold one two-bit field as 0x01 and 0x02.
            // Each pair is ORed and shifted into place: blocks 0-3 fill bits 0-1, 2-3, 4-5 and 6-7
            // of location 62, and blocks 4-7 do the same in location 63.
            output[62] = Convert.ToByte(input[50] | input[51] | (input[58] << 2) | (input[59] << 2) | (input[66] << 4) | (input[67] << 4) | (input[74] << 6) | (input[75] << 6));
            output[63] = Convert.ToByte(input[82] | input[83] | (input[90] << 2) | (input[91] << 2) | (input[98] << 4) | (input[99] << 4) | (input[106] << 6) | (input[107] << 6));
            // Location 64 collects the low two bits of pulse dialling (bits 0-1), pulse ratio
            // (bits 2-3), system tone (bits 4-5) and flat byte 108 (bits 6-7).
            output[64] = Convert.ToByte(((input[41] & 0x01) << 2) | ((input[41] & 0x02) << 2) | (input[42] & 0x01) | (input[42] & 0x02) | ((input[43] & 0x01) << 4) | ((input[43] & 0x02) << 4) | ((input[108] & 0x01) << 6) | ((input[108] & 0x02) << 6));
            return output;
        }

        /// <summary>
        /// Unpacks a 0x24 reply, after its check byte is removed, into a flat 111-byte array laid
        /// out exactly as PreformatTransmitterWriteArray reads it. The reply must reach index 72.
        /// Most fields are masked down to the bits they use, and packed bytes are split so each
        /// field gets its own byte.
        /// </summary>
        private byte[] PreformatTransmitterReadArray(byte[] input) {
            List<byte> output = new List<byte>();
            output.Add(input[0]);  // Reset acknowledgement
            output.Add(input[1]);  // Reset acknowledgement
            output.Add(Convert.ToByte(input[9] & 0x01));  // Transmitter prelim

            output.Add(Convert.ToByte(input[65] & 0x3F));  // Local 01
            output.Add(Convert.ToByte(input[66] & 0x3F));  // Local 02
            output.Add(Convert.ToByte(input[67] & 0x3F));  // Local 03
            output.Add(Convert.ToByte(input[68] & 0x3F));  // Local 04
            output.Add(Convert.ToByte(input[69] & 0x3F));  // Burg 01
            output.Add(Convert.ToByte(input[70] & 0x3F));  // Burg 02
            output.Add(Convert.ToByte(input[71] & 0x3F));  // Burg 03
            output.Add(Convert.ToByte(input[72] & 0x3F));  // Burg 04

            output.Add(input[52]);  // Report code prelim
            output.Add(input[53]);  // Report code
            output.Add(input[54]);  // Report code
            output.Add(input[55]);  // Report code
            output.Add(input[56]);  // Report code
            output.Add(input[57]);  // Report code
            output.Add(input[58]);  // Report code
            output.Add(input[59]);  // Report code

            // Only bits 4-5 of location 51 go into flat byte 19. Its 0x08 bit goes separately into
            // flat byte 28 further down.
            byte mode = Convert.ToByte(input[51] & 0x30);
            output.Add(mode);  // Data Code

            Int16 telno1 = 0;
            Int16 telno2 = 0;
            byte add1 = 0;
            byte add2 = 0;
            byte extra1 = 0;
            byte extra2 = 0;

            switch (mode) {
                case 0x00:
                    // Outside mode 0x10, each number keeps its low 13 bits and the extra bytes
                    // stay zero.
                    telno1 = Convert.ToInt16(BitConverter.ToInt16(input, 12) & 0x1FFF);
                    telno2 = Convert.ToInt16(BitConverter.ToInt16(input, 14) & 0x1FFF);
                    add1 = input[16];
                    add2 = input[17];

                    extra1 = 0;
                    extra2 = 0;
                    break;
                case 0x10:
                    // Mode 0x10 keeps bits 4-12 as the number and the low nibble as its extra
                    // bits. Location bytes 0x35, 0x12 read as 0x1235 on a little-endian host and
                    // give telno1 0x123 and extra1 0x5.
                    telno1 = Convert.ToInt16(BitConverter.ToInt16(input, 12) & 0x1FF0);
                    telno2 = Convert.ToInt16(BitConverter.ToInt16(input, 14) & 0x1FF0);
                    telno1 = Convert.ToInt16(telno1 >> 4);
                    telno2 = Convert.ToInt16(telno2 >> 4);
                    add1 = input[16];
                    add2 = input[17];
                    extra1 = Convert.ToByte(BitConverter.ToInt16(input, 12) & 0x0F);
                    extra2 = Convert.ToByte(BitConverter.ToInt16(input, 14) & 0x0F);
                    break;
                case 0x20:
                    telno1 = Convert.ToInt16(BitConverter.ToInt16(input, 12) & 0x1FFF);
                    telno2 = Convert.ToInt16(BitConverter.ToInt16(input, 14) & 0x1FFF);
                    add1 = input[16];
                    add2 = input[17];
                    extra1 = 0;
                    extra2 = 0;
                    break;
                case 0x30:
                    telno1 = Convert.ToInt16(BitConverter.ToInt16(input, 12) & 0x1FFF);
                    telno2 = Convert.ToInt16(BitConverter.ToInt16(input, 14) & 0x1FFF);
                    add1 = input[16];
                    add2 = input[17];
                    extra1 = 0;
                    extra2 = 0;
                    break;
            }

            // This fills flat bytes 20-25 with the numbers and L/B bytes in the order the write
            // side reads them back.
            output.AddRange(BitConverter.GetBytes(telno1));  // Tel no. 1
            output.Add(add1);  // L/B 1
            output.AddRange(BitConverter.GetBytes(telno2));  // Tel no. 2
            output.Add(add2);  // L/B 2
            output.Add(Convert.ToByte(input[46] & 0x30));  // catch code nibble

            // Integer division truncates, so a stored 100 reads as 2 and would write back as 72.
            output.Add(Convert.ToByte(input[60] / 36));  // PSTN Delay
            output.Add(Convert.ToByte(input[51] & 0x08));  // catch code nibble
            output.Add(Convert.ToByte(input[46] & 0x0F));  // catch code nibble
            output.Add(Convert.ToByte(input[61] & 0x0F));  // PSTN Delay
            output.Add(Convert.ToByte((input[61] & 0xF0) >> 4));  // 2PSTN Delay

            output.Add(Convert.ToByte(input[47] & 0x7F));  // Site Code 1
            output.Add(Convert.ToByte(input[48] & 0x7F));  // Site Code 2

            output.Add(input[43]);  // Acc No
            output.Add(input[42]);  // Acc No
            output.Add(input[45]);  // Acc No
            output.Add(input[44]);  // Acc No
            output.Add(input[49]);  // Acc No
            output.Add(input[50]);  // Acc No

            output.Add(input[7]); // DTMF
            // Each of these three bytes takes bits 2-7 from its own location and gets its low two
            // bits back from location 64. For pulse ratio, location 64 bits 2 and 3 land in bits 0
            // and 1.
            byte pulse_ratio = Convert.ToByte((input[32]) | ((input[64] & 0x04) >> 2) | ((input[64] & 0x08) >> 2));
            byte pulse_dialling = Convert.ToByte((input[31]) | ((input[64] & 0x01)) | ((input[64] & 0x02)));
            byte system_tone = Convert.ToByte((input[33]) | ((input[64] & 0x10) >> 4) | ((input[64] & 0x20) >> 4));
            output.Add(pulse_ratio);  // pulse ratio
            output.Add(pulse_dialling);  // pulse dialling
            output.Add(system_tone);  // system tone
            // Eight blocks of 8 bytes follow, one for each of locations 23-30. Each block has five
            // bytes holding one flag bit each (0x08 to 0x80, left in place), one byte copied from
            // locations 34-41, and two bytes holding that block's two-bit field from location 62
            // or 63, shifted down to 0x01 and 0x02.
            output.Add(Convert.ToByte(input[23] & 0x08));
            output.Add(Convert.ToByte(input[23] & 0x10));
            output.Add(Convert.ToByte(input[23] & 0x20));
            output.Add(Convert.ToByte(input[23] & 0x40));
            output.Add(Convert.ToByte(input[23] & 0x80));
            output.Add(input[34]);
            output.Add(Convert.ToByte(input[62] & 0x01));

            output.Add(Convert.ToByte(input[62] & 0x02));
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

            output.Add(Convert.ToByte((input[63] & 0x80) >> 6));
            // Bits 6 and 7 of location 64 become 0x01 and 0x02 in flat byte 108. The two extra
            // nibbles follow at flat bytes 109 and 110.
            byte telno1age = Convert.ToByte((input[64] & 0x40) >> 6 | (input[64] & 0x80) >> 6);
            output.Add(telno1age);	  // Age for telno1
            output.Add(extra1);
            output.Add(extra2);
            return output.ToArray();
        }

        /// <summary>
        /// XORs every byte except the last and compares the result with the last byte. For {0x17,
        /// 0x1D, 0x0A} the XOR is 0x0A, so it matches. A one-byte buffer passes because it is
        /// compared with itself.
        /// </summary>
        private bool ValidAnswer(byte[] buf) {
            byte check = buf[0];
            for (int i = 1; i < buf.Length - 1; i++)
                check = Convert.ToByte(check ^ buf[i]);
            return check == buf[buf.Length - 1];
        }

        #region Management events members

        /// <summary>
        /// Synchronized makes add and remove lock the instance, so subscription changes on the four
        /// events do not interleave.
        /// </summary>
        public event EventHandler OnConnected {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add {
                connectedHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove {
                connectedHandler -= value;
            }
        }

        public event EventHandler OnSent {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add {
                sentHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove {
                sentHandler -= value;
            }
        }

        public event EventHandler OnDisconnected {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add {
                disconnectedHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove {
                disconnectedHandler -= value;
            }
        }

        public event ErrorOccuredEvent OnError {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add {
                errorHandler += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove {
                errorHandler -= value;
            }
        }

        #endregion

        /// <summary>
        /// Writes the event history as an HTML table. It asks for the count with 0x17 0x1D, then
        /// fetches each entry with 0x19 0x1D and an index, from the highest index down to 0. A
        /// missing reply ends the table there.
        /// </summary>
        public static void CA40_LOG(TTDevice device, StringBuilder result) {
            result.Append("<table width=\"100%\">");
            result.Append("<tr><td>Event</td><td>Zone</td><td>User</td><td>Month</td><td>Day</td><td>Hour</td><td>Mins</td>");

            // {0x17, 0x1D} asks for the entry count, which is read from byte 2 of the reply.
            byte[] cmd = new byte[2];
            cmd[0] = 0x17;
            cmd[1] = 0x1D;
            byte[] response = device.SendCommand(cmd);
            if (response == null) {
                result.Append("</table>");
                return;
            }
            int num = Convert.ToInt16(response[2]);
            // Indexes run from count-1 down to 0, so a count of 3 requests entries 2, 1 and 0, and
            // a count of 0 leaves only the header row.
            num--;

            for (; num >= 0; num--) {
                byte[] cmd1 = new byte[3];
                cmd1[0] = 0x19;
                cmd1[1] = 0x1D;
                cmd1[2] = Convert.ToByte(num);
                // CA40Device does not cache 0x19, so each entry costs a separate exchange when
                // device is one.
                byte[] response1 = device.SendCommand(cmd1);
                if (response1 == null) break;
                // Reply bytes 2, 3 and 4 fill event, zone and user, and bytes 6-9 fill month, day,
                // hour and minutes. Byte 5 is not shown, and the reply must hold at least 10
                // bytes.
                result.Append(string.Format("<tr><td>{0}</td><td>{1}</td><td>{2}</td><td>{3}</td><td>{4}</td><td>{5}</td><td>{6}</td>",
                  EventCode(response1[2]), response1[3], response1[4], response1[6], response1[7], response1[8], response1[9]));
            }
            result.Append("</table>");
        }

        /// <summary>
        /// Event numbers 0x00 to 0x2A map to names, and any other value gives an empty cell.
        /// </summary>
        private static string EventCode(byte b) {
            switch (b) {
                case 0x00: return "EV_ERROR";
                case 0x01: return "EV_BURG_ALARM";
                case 0x02: return "EV_BURG_ALARM_REST";
                case 0x03: return "EV_FIRE";
                case 0x04: return "EV_FIRE_REST";
                case 0x05: return "EV_PANIC";
                case 0x06: return "EV_PANIC_REST";
                case 0x07: return "EV_TAMPER";
                case 0x08: return "EV_TAMPER_REST";
                case 0x09: return "EV_MEDICAL";
                case 0x0A: return "EV_MEDICAL_REST";
                case 0x0B: return "EV_BURG_BPS";
                case 0x0C: return "EV_BURG_BPS_REST";
                case 0x0D: return "EV_FIRE_BPS";
                case 0x0E: return "EV_FIRE_BPS_REST";
                case 0x0F: return "EV_PANIC_BPS";
                case 0x10: return "EV_PANIC_BPS_REST";
                case 0x11: return "EV_TAMPER_BPS";
                case 0x12: return "EV_TAMPER_BPS_REST";
                case 0x13: return "EV_TAMP_BPS";
                case 0x14: return "EV_TAMP_BPS_REST";
                case 0x15: return "EV_DISARM_USER";
                case 0x16: return "EV_DISARM_REMOTE";
                case 0x17: return "EV_DISARM_KEY";
                case 0x18: return "EV_ARM_USER";
                case 0x19: return "EV_ARM_REMOTE";
                case 0x1A: return "EV_ARM_KEY";
                case 0x1B: return "EV_QUICK_ARM";
                case 0x1C: return "EV_PROG_ENG";
                case 0x1D: return "EV_PROG_ENG_END";
                case 0x1E: return "EV_DURESS";
                case 0x1F: return "EV_COMM_LINE";
                case 0x20: return "EV_COMM_LINE_REST";
                case 0x21: return "EV_COMM_FAIL";
                case 0x22: return "EV_TEST_AUTO";
                case 0x23: return "EV_TEST_MANUAL";
                case 0x24: return "EV_FUSE";
                case 0x25: return "EV_FUSE_REST";
                case 0x26: return "EV_SYSTEM_RESET";
                case 0x27: return "EV_AC_LOSS";
                case 0x28: return "EV_AC_REST";
                case 0x29: return "EV_BAT_LOW";
                case 0x2A: return "EV_BAT_REST";
            }
            return "";
        }

        #region  Aditional Calculation Functions

        /// <summary>
        /// Returns a copy one byte longer whose last byte is the XOR of all input bytes, so {0x24}
        /// gives {0x24, 0x24}. An empty array throws because cmd[0] is read.
        /// </summary>
        private byte[] AddXOR(byte[] cmd) {
            int size = cmd.Length;
            byte[] ret = new byte[cmd.Length + 1];
            ret[size] = cmd[0];
            for (int i = 1; i < cmd.Length; i++) ret[size] = Convert.ToByte(ret[size] ^ cmd[i]);
            Array.Copy(cmd, 0, ret, 0, size);
            return ret;
        }

        /// <summary>
        /// Drops the last byte without looking at it, so ValidAnswer must pass first.
        /// </summary>
        private byte[] RemoveXOR(byte[] cmd) {
            byte[] ret = new byte[cmd.Length - 1];
            Array.Copy(cmd, 0, ret, 0, ret.Length);
            return ret;
        }

        /// <summary>
        /// Writes two uppercase hex characters per byte, so the output is twice as long: 0x0A
        /// becomes "0A", which is the bytes 0x30 0x41.
        /// </summary>
        private byte[] GetAsciiRepresentation(byte[] cmd) {
            string s = "";
            foreach (byte b in cmd) {
                string t = Convert.ToString(b, 16).ToUpper();
                if (t.Length == 1) t = "0" + t;
                s += t;
            }
            return ASCIIEncoding.ASCII.GetBytes(s);
        }

        /// <summary>
        /// Reverses GetAsciiRepresentation. Convert.ToByte with base 16 accepts either letter case,
        /// but the input needs an even length, because an odd one makes the last Substring(i, 2)
        /// throw.
        /// </summary>
        private byte[] ReverseAsciiRepresentation(byte[] cmd) {
            byte[] ret = new byte[cmd.Length / 2];
            string s = ASCIIEncoding.ASCII.GetString(cmd);
            for (int i = 0; i < s.Length; i += 2) ret[i / 2] = Convert.ToByte(s.Substring(i, 2), 16);
            return ret;
        }

        /// <summary>
        /// Wraps the bytes between 0x02 and 0x03, the ASCII STX and ETX codes. The content is hex
        /// characters only, so it cannot contain either code.
        /// </summary>
        private byte[] AddControlBytes(byte[] cmd) {
            byte[] ret = new byte[cmd.Length + 2];
            ret[0] = 0x2;
            ret[ret.Length - 1] = 0x3;
            Array.Copy(cmd, 0, ret, 1, cmd.Length);
            return ret;
        }

        /// <summary>
        /// Removes the first and last byte whatever their values, so the reply needs at least two
        /// bytes.
        /// </summary>
        private byte[] RemoveControlBytes(byte[] cmd) {
            byte[] ret = new byte[cmd.Length - 2];
            Array.Copy(cmd, 1, ret, 0, cmd.Length - 2);
            return ret;
        }

        /// <summary>
        /// Parses hex pairs; an odd-length string drops its final digit, so "1A2" gives {0x1A}.
        /// </summary>
        public static byte[] String2ByteArray(string ins) {
            byte[] outs = new byte[ins.Length / 2];
            for (int i = 0; i < ins.Length - 1; i += 2) {
                string temp = ins.Substring(i, 1) + ins.Substring(i + 1, 1);
                outs[i / 2] = Convert.ToByte(temp, 16);
            }
            return outs;

        }

        /// <summary>
        /// Two lowercase hex digits a byte, so 0x0A gives "0a".
        /// </summary>
        public static void BYTE2HEX(byte[] data, int bytePos, int length, ref string result) {
            string hexString = "";
            for (int i = bytePos; i < (bytePos + length); i++) {
                hexString += data[i].ToString("x2");
            }
            // GetUnicodeValue then re-encodes the hex text as the hex of its UTF-16 bytes, so 0x0A
            // finally yields "30006100".
            result = CommonFuncs.GetUnicodeValue(hexString);
        }

        /// <summary>
        /// Each character becomes its decimal digit value, and any character that Byte.Parse
        /// rejects becomes 0, so "4a7" gives {4, 0, 7}.
        /// </summary>
        public static void TEXT2BYTES(string data, ref byte[] result) {
            byte[] newData = new byte[data.Length];
            for (int i = 0; i < data.Length; i++) {
                try {
                    newData[i] = Byte.Parse(data.Substring(i, 1));
                } catch {
                    newData[i] = 0x00;
                }
            }
            result = newData;
        }

        public static void TEXT2NUMBER(string data, ref byte[] result) {
            // Expects the hex of UTF-16 little-endian text, the form GetUnicodeValue produces, and
            // turns each decoded character into its hex digit value. "31004100" decodes to "1A"
            // and gives {0x01, 0x0A}. A non-hex character makes Convert.ToByte throw
            // FormatException.
            string tempData = System.Text.Encoding.Unicode.GetString(String2ByteArray(data));
            byte[] finalData = new byte[tempData.Length];
            for (int i = 0; i < tempData.Length; i++) {
                finalData[i] = Convert.ToByte(tempData.Substring(i, 1), 16);
            }
            result = finalData;
        }

        /// <summary>
        /// Same steps and same result as TEXT2NUMBER.
        /// </summary>
        public static void TEXT2NUMBERF(string data, ref byte[] result) {
            string tempData = System.Text.Encoding.Unicode.GetString(String2ByteArray(data));
            byte[] finalData = new byte[tempData.Length];
            for (int i = 0; i < tempData.Length; i++) {
                finalData[i] = Convert.ToByte(tempData.Substring(i, 1), 16);
            }
            result = finalData;
        }

        /// <summary>
        /// Keeps only the low nibble of each byte, as one lowercase hex digit, before the UTF-16
        /// hex encoding. So {0x3A, 0x05} gives "a5" and then "61003500".
        /// </summary>
        public static void NUMBER2TEXT(byte[] data, int bytePos, int length, ref string result) {
            string hexString = "";
            for (int i = bytePos; i < (bytePos + length); i++) {
                byte aByte = Convert.ToByte(data[i] & 0x0F);
                hexString += Convert.ToString(aByte, 16);
            }
            result = CommonFuncs.GetUnicodeValue(hexString);
        }

        public static void NUMBER2TEXTF(byte[] data, int bytePos, int length, ref string result) {
            string hexString = "";
            for (int i = bytePos; i < (bytePos + length); i++) {
                byte aByte = Convert.ToByte(data[i] & 0x0F);
                hexString += Convert.ToString(aByte, 16).ToUpper();
            }
            // Any F nibble clears the whole digit string, so {0x01, 0x0F} produces no digits at
            // all instead of "1F".
            if (hexString.IndexOf("F") > -1)
                hexString = "";
            result = CommonFuncs.GetUnicodeValue(hexString);
        }

        #endregion



        #region Private Members

        /// <summary>
        /// Backing delegates for the four events. Null means no subscribers, and every site that
        /// invokes them checks for null first.
        /// </summary>
        private EventHandler connectedHandler;
        private EventHandler sentHandler;
        private EventHandler disconnectedHandler;
        private ErrorOccuredEvent errorHandler;

        #endregion
    }
}
