using System;

namespace Devices {
    /// <summary>
    /// Driver for the Argus panel over RS232; reads and writes go to a copy of its memory
    /// </summary>
    public class ArgusDevice : TTDevice {
        /// <summary>
        /// memory "intern" för argus
        /// </summary>
        private byte[] memorybase;

        private System.EventHandler onConnected;

        private System.EventHandler onSent;

        private System.EventHandler onDisconnected;

        private Medias.ErrorOccuredEvent onError;

        private string ModemInit = "ATE1M1X3V1S10=255L3";

        /// <summary>
        /// Time to wait after each Send
        /// </summary>
        private int argusWriteTimeout = 500;

        /// <summary>
        /// Time to wait for data in Read
        /// </summary>
        private int argusReadTimeout = 150;

        /// <summary>
        /// Antal bytes som skall sparas internt i Argusacks memory, avrundas uppåt till 
        /// nästa "sida" 256 byte
        /// </summary>
        private int memoryBaseSize = 2103;

        /// <summary>
        /// Constructor
        /// </summary>
        public ArgusDevice()
        {
            memorybase = null;
        }

        /// <summary>
        /// Must be performed first time connecting or overriding base memory
        /// </summary>
        /// <param name="bases">Comma separated list of bytes with new base memory</param>
        public override void InitBases(string bases)
        {
        }

        /// <summary>
        /// Connects to the media
        /// </summary>
        /// <param name="connectionProperties">Connection properties</param>
        /// <returns></returns>
        public override Medias.CommunicationStatus Connect(System.Xml.XmlDocument connectionProperties)
        {
            Medias.CommunicationStatus status;

            switch (this.CommunicationType)
            {
                case TTCommunicationType.RS232:
                    this.media = new Medias.RS232();
                    break;

                default:
                    this.media = null;
                    return Medias.CommunicationStatus.COMMONERROR;
            }

            this.RetryCount = 1;
            // RETRYCOUNT is read from the last child of the document and defaults to 1. int.Parse
            // throws on a non-numeric value.
            if (connectionProperties.LastChild.Attributes["RETRYCOUNT"] != null)
                this.RetryCount = int.Parse(connectionProperties.LastChild.Attributes["RETRYCOUNT"].Value);
            this.media.OnConnected += new System.EventHandler(this.MediaConnected);
            this.media.OnDisconnected += new System.EventHandler(this.MediaDisconnected);
            this.media.OnError += new Medias.ErrorOccuredEvent(this.MediaError);
            this.media.OnSent += new System.EventHandler(this.MediaSent);

            status = this.media.Connect(connectionProperties);
            // isConnected reflects only the result of this Connect call.
            this.isConnected = status == Medias.CommunicationStatus.OK;

            return status;
        }

        private void MediaSent(object sender, System.EventArgs e)
        {
            if (this.onSent != null)
                this.onSent(sender, e);
        }

        private void MediaError(string operation, Medias.CommunicationStatus status)
        {
            if (this.onError != null)
                this.onError(operation, status);
        }

        private void MediaDisconnected(object sender, System.EventArgs e)
        {
            if (this.onDisconnected != null)
                this.onDisconnected(sender, e);
        }

        private void MediaConnected(object sender, System.EventArgs e)
        {
            if (this.onConnected != null)
                this.onConnected(sender, e);
        }

        /// <summary>
        /// Static function for saving trace testparserlog information
        /// </summary>
        /// <param name="device"></param>
        /// <param name="result"></param>
        public static void Argus_LOG(TTDevice device, System.Text.StringBuilder result)
        {
        }

        /// <summary>
        /// Disconnects from the media
        /// </summary>
        public override void Disconnect()
        {
            if (this.media.IsConnected)
            {
                this.media.Disconnect();
            }
        }

        /// <summary>
        /// Läs in interna bases från Argus
        /// </summary>
        private void InitBase()
        {
            //Initiera base
            int base_adr = 0;
            this.memorybase = new byte[this.memoryBaseSize];
            byte[] command = new byte[5];
            // Memory is read in 32-byte chunks, eight per 256-byte base. With 2103 bytes, 65 full
            // chunks fill 0..2079, and the 66th request (base 8, section 1) asks for the remaining
            // 23 bytes. The method returns after that request, so the outer loop never reaches a
            // base above 8.
            int basesCount = 1 + memoryBaseSize / 256;
            for (int bas = 0; bas < memoryBaseSize; bas++)
            {
                for (int section = 0; section < 8; section++)
                {
                    // The strict < sends a last chunk whose size is the remainder. If the size
                    // were a multiple of 32, the last chunk would be a full 32 bytes sent through
                    // the else branch.
                    if (base_adr + 32 < this.memorybase.Length)
                    {
                        command[0] = 0x88;
                        command[1] = System.Convert.ToByte(bas);
                        command[2] = 0;
                        command[3] = System.Convert.ToByte(32 * section);
                        command[4] = 32;
                        byte[] answer = SendInnerCommand(command, this.argusReadTimeout);
                        // A failed chunk leaves no copy, so the next local access reads again.
                        if (answer == null)
                        {
                            this.memorybase = null;
                            return;
                        }
                        // Reply data starts at index 4 of the unescaped frame, after AA 55, the
                        // length byte and the opcode.
                        System.Array.Copy(answer, 4, memorybase, base_adr, 32);
                        base_adr += 32;
                    }
                    else
                    {
                        command[0] = 0x88;
                        command[1] = System.Convert.ToByte(bas);
                        command[2] = 0;
                        command[3] = System.Convert.ToByte(32 * section);
                        command[4] = System.Convert.ToByte(this.memorybase.Length - base_adr);
                        byte[] answer = SendInnerCommand(command, this.argusReadTimeout);
                        if (answer == null)
                        {
                            this.memorybase = null;
                            return;
                        }
                        System.Array.Copy(answer, 4, memorybase, base_adr, this.memorybase.Length - base_adr);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Returnera kommando skickat från framsidan från internt memory
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        private byte[] GetFromBases(byte[] command)
        {
            // The first local read pulls the whole memory from the device. Every later read is
            // served from the copy.
            if (this.memorybase == null)
                InitBase();
            if (this.memorybase == null)
                return null;

            int bas = command[1];
            int section = command[2];
            int size = command[3];

            byte[] answer = new byte[size + 1];
            answer[0] = 0x82;
            // A read request addresses byte 256*command[1] + command[2], and command[3] is the
            // count. For example, base 2, offset 0x40, size 16 returns bytes 576..591 behind a
            // 0x82 status byte. This only reads the local copy and never talks to the device.
            System.Array.Copy(memorybase, 256 * bas + section, answer, 1, size);
            return answer;
        }
        /// <summary>
        /// Skicka inre kommando till Argus
        /// </summary>
        /// <param name="command"></param>
        /// <param name="timeOut"></param>
        /// <returns></returns>
        private byte[] SendInnerCommand(byte[] command, int timeOut)
        {
            // längden på paketet är längd på paket i paketet
            int length = 1;
            if (command.Length > 1)
                length = command.Length - 1;

            // skapa paketbuffert
            byte[] buf = new byte[4 + length + 2 + 1 + 1];
            // Frame layout: AA 55, length byte (command length minus 2), opcode, payload, two CRC
            // bytes high byte first, then AA 03. For a 5-byte command the frame is 12 bytes:
            // length byte 3, payload at 4..7, CRC at 8..9, trailer at 10..11.
            buf[0] = 170;
            buf[1] = 85;
            if (length == 1)
                buf[2] = 0;
            else
                buf[2] = System.Convert.ToByte(command.Length - 2);
            buf[3] = command[0];
            if (command.Length == 1)
                buf[4] = 0;
            else
                System.Array.Copy(command, 1, buf, 4, command.Length - 1);

            // The CRC covers every byte from index 1 up to the end of the payload, so the leading
            // AA is excluded and the 55 is included. It is computed before escaping, so the device
            // checks it against the unescaped frame.
            AddCrc(buf, 5 + length - 1);
            buf[buf.Length - 2] = 170;
            buf[buf.Length - 1] = 3;
            // Escaping must come last, after the CRC and trailer are in place. An AA inside the
            // payload or CRC would otherwise look like a frame marker.
            buf = AddAAs(buf);

            // skicka paket
            byte[] rxBuf = this.media.SendCommand(buf, timeOut);
            if (rxBuf == null)
            {
                // Vi har tagit emot något dåligt.
                if (this.onError != null)
                    this.onError("Response not valid", Medias.CommunicationStatus.COMMONERROR);
                return null;
            }
            // Meddela att paketet skickats
            int bufsize = rxBuf.Length;
            if (this.onSent != null)
                this.onSent(this, new System.EventArgs());

            byte[] answer;

            // kopiera svaret och ta bort dubbla 0xaa
            byte[] tmppnl = new byte[bufsize];
            System.Array.Copy(rxBuf, 0, tmppnl, 0, bufsize);
            tmppnl = RemoveAAs(tmppnl);
            if (!ValidAnswer(tmppnl))
            {
                // Vi har tagit emot något dåligt.
                if (this.onError != null)
                    this.onError("Response not valid", Medias.CommunicationStatus.COMMONERROR);
                return null;
            }
            else
                answer = tmppnl;

            return answer;
        }

        /// <summary>
        /// Writes data to internal memory base
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        private byte[] WriteToBase(byte[] command)
        {
            int bas = command[1];
            int section = command[2];
            int size = command[3];

            // The local copy is loaded from the device first, so a write changes only its own
            // bytes.
            if (this.memorybase == null)
                InitBase();
            if (this.memorybase == null)
                return null;

            // Everything from command[3] to the end is copied, starting at 256*base + offset. Only
            // the local copy changes; opcode 0x69 pushes it to the device.
            System.Array.Copy(command, 3, this.memorybase, 256 * bas + section, command.Length - 3);

            byte[] answer = new byte[1];
            // 0xC9 is returned as the device's acknowledge byte without any device traffic.
            answer[0] = 0xC9;
            return answer;
        }

        /// <summary>
        /// Writes all bases to argus "hard"drive
        /// </summary>
        /// <returns></returns>
        private byte[] WriteToHardware()
        {
            int base_adr = 0;
            byte[] command = null;
            int basesCount = 1 + memoryBaseSize / 256;
            // Uses the same 32-byte chunking as InitBase, with opcode 0x89 and the longer write
            // timeout. Without a read or a local write first, the copy is loaded from the device.
            if (this.memorybase == null)
                InitBase();
            if (this.memorybase == null)
                return null;
            for (int bas = 0; bas < basesCount; bas++)
            {
                for (int section = 0; section < 8; section++)
                {
                    if (base_adr + 32 < this.memorybase.Length)
                    {
                        command = new byte[1 + 4 + 32];
                        command[0] = 0x89;
                        command[1] = System.Convert.ToByte(bas);
                        command[2] = 0;
                        command[3] = System.Convert.ToByte(32 * section);
                        command[4] = 32;
                        System.Array.Copy(this.memorybase, base_adr, command, 5, 32);
                        // The reply is not checked. The method returns 0xC9 even if the device
                        // rejected a chunk, and failures are reported only through OnError.
                        SendInnerCommand(command, this.argusWriteTimeout);
                        base_adr += 32;
                    }
                    else
                    {
                        command = new byte[5 + memorybase.Length - base_adr];
                        command[0] = 0x89;
                        command[1] = System.Convert.ToByte(bas);
                        command[2] = 0;
                        command[3] = System.Convert.ToByte(32 * section);
                        command[4] = System.Convert.ToByte(this.memorybase.Length - base_adr);
                        System.Array.Copy(this.memorybase, base_adr, command, 5, this.memorybase.Length - base_adr);
                        SendInnerCommand(command, this.argusWriteTimeout);
                        byte[] answer = new byte[1];
                        answer[0] = 0xC9;
                        return answer;
                    }
                }
            }
            byte[] okayAnswer = new byte[1];
            okayAnswer[0] = 0xC9;
            return okayAnswer;
        }

        /// <summary>
        /// Skicka kommando till Argus
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        override public byte[] SendCommand(byte[] command)
        {
            // Opcodes 0x88, 0x89 and 0x69 are handled against the local memory copy. Every other
            // opcode is framed and sent to the device.
            if (command[0] == 0x88)
            {
                // Läs från interna bases
                return GetFromBases(command);
            }
            if (command[0] == 0x89)
            {
                // Skriv till interna bases
                return WriteToBase(command);
            }
            if (command[0] == 0x69)
            {
                // Skriv interna bases till hårdvaran
                return WriteToHardware();
            }
            // Fixa längd i kommandot
            FixSendLength(command);

            // längden på paketet är längd på paket i paketet
            int length = 1;
            if (command.Length > 1)
                length = command.Length - 1;

            // skapa paketbuffert
            byte[] buf = new byte[4 + length + 2 + 1 + 1];
            buf[0] = 170;
            buf[1] = 85;
            if (length == 1)
                buf[2] = 0;
            else
                buf[2] = System.Convert.ToByte(command.Length - 2);
            buf[3] = command[0];
            if (command.Length == 1)
                buf[4] = 0;
            else
                System.Array.Copy(command, 1, buf, 4, command.Length - 1);

            AddCrc(buf, 5 + length - 1);
            buf[buf.Length - 2] = 170;
            buf[buf.Length - 1] = 3;
            buf = AddAAs(buf);

            // Ladda flash -kommandot svarar 2 ggr
            if (command[0] == 0x70)
            {
                this.media.SendCommand(buf, 700);
                if (this.onSent != null)
                    this.onSent(this, new System.EventArgs());
                return null;
                }
            // skicka paket
            byte[] rxBuf = this.media.SendCommand(buf, this.argusReadTimeout);
            if (rxBuf == null)
            {
                // Vi har tagit emot något dåligt.
                    if (this.onError != null)
                    this.onError("Response not valid", Medias.CommunicationStatus.COMMONERROR);
                return null;
                }
            // Meddela att paketet skickats
            int bufsize = rxBuf.Length;
            if (this.onSent != null)
                this.onSent(this, new System.EventArgs());

            byte[] answer;

            // kopiera svaret och ta bort dubbla 0xaa
            byte[] tmppnl = new byte[bufsize];
            System.Array.Copy(rxBuf, 0, tmppnl, 0, bufsize);
            tmppnl = RemoveAAs(tmppnl);
            if (!ValidAnswer(tmppnl))
                {
                // Vi har tagit emot något dåligt.
                    if (this.onError != null)
                    this.onError("Response not valid", Medias.CommunicationStatus.COMMONERROR);
                    return null;
                    }
                else
                    answer = tmppnl;

            return answer;
        }
        #region Help methods

        /// <summary>
        /// Kolla crc i svaret från Argus, additionen stämmer inte helt i de fall Argus svarar 0xc9 eller 
        /// 0xd0
        /// </summary>
        /// <param name="buf"></param>
        /// <returns></returns>
        private bool ValidAnswer(byte[] buf)
        {
            // A frame has at least the 9 bytes of header, opcode, CRC and trailer.
            if (buf.Length < 9)
                return false;
            if (buf[0] != 170 || buf[1] != 85)
                return false;
            if (buf[buf.Length - 2] != 170 || buf[buf.Length - 1] != 3)
                return false;
            // The length byte must equal the total frame length minus 9. That is the same value
            // the sender writes as command length minus 2; a 12-byte frame carries 3.
            if (buf[2] != System.Convert.ToByte(buf.Length - 8 - 1))
                return false;
            // The CRC input is bytes 1 to Length-5, the same span AddCrc uses. The received CRC
            // sits at Length-4 (high byte) and Length-3 (low byte).
            byte[] tmp = new byte[buf.Length - 5];
            System.Array.Copy(buf, 1, tmp, 0, tmp.Length);
            rs232CRC.CRCTool ct = new rs232CRC.CRCTool();
            ct.Init(rs232CRC.CRCTool.CRCCode.CRC_CCITT);
            byte[] bitCrc = System.BitConverter.GetBytes(ct.crcbitbybit(tmp));

            if (bitCrc[1] != buf[buf.Length - 4] || bitCrc[0] != buf[buf.Length - 3])
                return false;

            return true;
        }

        /// <summary>
        /// Lägger till crc på given array
        /// </summary>
        /// <param name="buff"></param>
        /// <param name="len"></param>
        private void AddCrc(byte[] buff, int len)
        {
            byte[] tmp = new byte[len - 1];
            System.Array.Copy(buff, 1, tmp, 0, len - 1);
            rs232CRC.CRCTool ct = new rs232CRC.CRCTool();
            ct.Init(rs232CRC.CRCTool.CRCCode.CRC_CCITT);

            byte[] bitCrc = System.BitConverter.GetBytes(ct.crcbitbybit(tmp));
            buff[len] = bitCrc[1];
            buff[len + 1] = bitCrc[0];
        }

        /// <summary>
        /// Dubblerar alla 0xaa förutom i start, längd och avslut
        /// </summary>
        /// <param name="buf"></param>
        /// <returns></returns>
        private byte[] AddAAs(byte[] buf)
        {
            // The escaped frame must fit in 4096 bytes. In the worst case every payload byte is
            // AA, which doubles the frame.
            byte[] frames = new byte[4096];

            int buflen = 0;
            int adr = 0;

            // Lägg till en 2:a komponent för varje 0xaa
            while (adr < buf.Length)
            {
                // Only an AA from index 4 up to just before the trailer is doubled. The header,
                // length byte, opcode and closing AA 03 stay single, so the receiver can still
                // find them.
                if (adr > 3 && adr < buf.Length - 2 && buf[adr] == 0xaa)
                {
                    frames[buflen] = 0xaa;
                    frames[buflen + 1] = 0xaa;
                    buflen = buflen + 1;
                }
                else
                    frames[buflen] = buf[adr];
                adr = adr + 1;
                buflen++;
            }
            byte[] tmppnl = new byte[buflen];
            System.Array.Copy(frames, 0, tmppnl, 0, buflen);
            return tmppnl;
        }

        /// <summary>
        /// Tar bort 2:a delen av alla aa aa par förutom i start, längd och avslut
        /// </summary>
        /// <param name="buf"></param>
        /// <returns></returns>
        private byte[] RemoveAAs(byte[] buf)
        {
            byte[] frames = new byte[buf.Length];

            int buflen = 0;
            int adr = 0;

            // Ta bort 2:a komponenten i 0xaa 0xaa par
            while (adr < buf.Length)
            {
                // An AA from index 4 up to the last three bytes is taken as the first half of a
                // pair, and the byte after it is skipped. The trailer is never collapsed.
                if (adr > 3 && adr < buf.Length - 3 && buf[adr] == 0xaa)
                {
                    frames[buflen] = 0xaa;
                    adr = adr + 1;
                }
                else
                    frames[buflen] = buf[adr];
                adr = adr + 1;
                buflen++;
            }
            byte[] tmppnl = new byte[buflen];
            System.Array.Copy(frames, 0, tmppnl, 0, buflen);
            return tmppnl;
        }

        /// <summary>
        /// Sätter rätt längd i kommandot för att Argus skall läsa det rätt
        /// </summary>
        /// <param name="cmd"></param>
        private void FixSendLength(byte[] cmd)
        {
            // en base
            if (cmd[0] == 0x89)
            {
                cmd[4] = Convert.ToByte(cmd.Length - 5);
            }
        }
        #endregion
        #region Events
        public event System.EventHandler OnConnected
        {
            // Synchronized accessors lock on this instance, so handler changes are serialized with
            // other code that locks this object.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                this.onConnected += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                this.onConnected -= value;
            }
        }

        public event System.EventHandler OnSent
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                this.onSent += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                this.onSent -= value;
            }
        }

        public event System.EventHandler OnDisconnected
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                this.onDisconnected += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                this.onDisconnected -= value;
            }
        }

        public event Medias.ErrorOccuredEvent OnError
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                this.onError += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                this.onError -= value;
            }
        }

        #endregion

        #region Conversions and help methods
        /// <summary>
        /// Konvertera en bytearray till en hexsträng med stora bokstäver
        /// </summary>
        /// <param name="inarr"></param>
        /// <param name="pos"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        private static string ByteArray2Hex(byte[] inarr, int pos, int size)
        {
            string s = "";
            string q = "";
            for (int i = pos; i < pos + size; i++)
            {
                // Each byte becomes two upper-case hex digits, for example {0x0A, 0xFF} gives
                // "0AFF".
                q = Convert.ToString(inarr[i], 16);
                if (q.Length == 1)
                    q = "0" + q;
                s += q;
            }
            return s.ToUpper();
        }

        /// <summary>
        /// Converts a textstring to a ByteArray according to interal rules
        /// </summary>
        /// <param name="ins">String to convert i.e "01AF"</param>
        /// <returns>Converted bytearray</returns>
        public static byte[] String2ByteArray(string ins)
        {
            // Characters are read in pairs, so an odd trailing character is ignored. "01AF" gives
            // {0x01, 0xAF}.
            byte[] b = new byte[ins.Length / 2];
            for (int n = 0; n < ins.Length - 1; n += 2)
            {
                string act = ins.Substring(n, 1) + ins.Substring(n + 1, 1);
                b[n / 2] = Convert.ToByte(act, 16);
            }
            return b;
        }

        static private string GetUnicodeValue(string s)
        {
            System.Text.Encoding Utf8 = System.Text.Encoding.UTF8;
            System.Text.Encoding Unicode = System.Text.Encoding.Unicode;
            // The result is the hex of the UTF-16 little-endian bytes, for example "12" gives
            // "31003200". The text conversions below all use this form.
            byte[] utf8Bytes = Utf8.GetBytes(s);
            byte[] unicodeBytes = System.Text.Encoding.Convert(Utf8, Unicode, utf8Bytes);
            return ByteArray2Hex(unicodeBytes, 0, unicodeBytes.Length);
        }

        /// <summary>
        /// Konvertera svaret till som är ett inslag i NUMBER till textsträng
        /// </summary>
        /// <param name="data"></param>
        /// <param name="bytePos"></param>
        /// <param name="length"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        public static void NUMBER2TEXT(byte[] data, int bytePos, int length, ref string result)
        {
            string resultat = "";
            int j;
            string low;

            for (j = bytePos; j < bytePos + length; j++)
            {
                // Only the low nibble of each byte is kept, as one hex digit. {0x31, 0x02} gives
                // "12" and then "31003200".
                byte tmpdata = Convert.ToByte(data[j] & 0x0f);
                low = Convert.ToString(tmpdata, 16);
                resultat += low;
            }
            result = GetUnicodeValue(resultat);
        }

        /// <summary>
        /// Konvertera svaret till som är ett inslag i PHONE till textsträng, samma som NUMBER men första
        /// byten anger alltid längd
        /// </summary>
        /// <param name="data"></param>
        /// <param name="bytePos"></param>
        /// <param name="length"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        public static void PHONE2TEXT(byte[] data, int bytePos, int length, ref string result)
        {
            string resultat = "";
            int j;
            string low;
            // The first byte holds the digit count, and that many bytes follow it. The length
            // parameter is not used.
            int datalen = data[bytePos];
            for (j = bytePos + 1; j <= bytePos + datalen; j++)
            {
                byte tmpdata = Convert.ToByte(data[j] & 0x0f);
                low = Convert.ToString(tmpdata, 16);
                resultat += low;
            }
            result = GetUnicodeValue(resultat);
        }

        /// <summary>
        /// Konvertera textet till som skall skickas till Argus som ingår i NUMBER
        /// </summary>
        /// <param name="data"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        public static void TEXT2NUMBER(string data, ref byte[] result)
        {
            // This reverses NUMBER2TEXT: the UTF-16 hex is decoded to text, and each character
            // must be a single hex digit, which becomes one byte.
            string text = System.Text.Encoding.Unicode.GetString(String2ByteArray(data));
            byte[] tmp = new byte[text.Length];
            for (int i = 0; i < text.Length; i++)
                tmp[i] = Convert.ToByte(text.Substring(i, 1), 16);

            result = tmp;
        }

        /// <summary>
        /// Konvertera textet till som skall skickas till Argus som ingår i PHONE
        /// </summary>
        /// <param name="data"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        public static void TEXT2PHONE(string data, ref byte[] result)
        {
            string text = System.Text.Encoding.Unicode.GetString(String2ByteArray(data));
            byte[] tmp = new byte[text.Length + 1];
            // The digit count is prefixed to match what PHONE2TEXT reads.
            tmp[0] = Convert.ToByte(tmp.Length - 1);
            for (int i = 0; i < text.Length; i++)
                tmp[i + 1] = Convert.ToByte(text.Substring(i, 1), 16);

            result = tmp;
        }
        /// <summary>
        /// Tar en sträng i decimalt format och skapar en byte[] med talen
        /// </summary>
        /// <param name="data"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        public static void TEXT2BYTES(string data, ref byte[] result)
        {
            byte[] tmp = new byte[data.Length];
            for (int i = 0; i < data.Length; i++)
            {
                try
                {
                    // Each character is one decimal digit. A non-digit becomes 0 instead of
                    // failing.
                    tmp[i] = byte.Parse(data.Substring(i, 1));
                }
                catch
                {
                    tmp[i] = 0; // Generera en nolla vid fel
                }
            }
            result = tmp;
        }
        /// <summary>
        /// Konvertera svaret som är ett inslag i ASCII till ett textstring
        /// </summary>
        /// <param name="data"></param>
        /// <param name="bytePos"></param>
        /// <param name="length"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        public static void ASCII2TEXT(byte[] data, int bytePos, int length, ref string result)
        {
            byte[] tmp = new byte[length];
            System.Array.Copy(data, bytePos, tmp, 0, length);
            result = "";
            foreach (byte d in tmp)
            {
                // Zero bytes are dropped, so padded fields come back without trailing NULs.
                if (!(d == 0)) // Krävs för demo v2
                {
                    char c = Convert.ToChar(d);
                    result += c.ToString();
                }
            }
            result = GetUnicodeValue(result);
        }

        /// <summary>
        /// Konvertera textet till som skall skickas till Argus som ingår i ASCII
        /// </summary>
        /// <param name="data"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        public static void TEXT2ASCII(string data, ref byte[] result)
        {
            string text = System.Text.Encoding.Unicode.GetString(String2ByteArray(data));
            result = System.Text.Encoding.UTF8.GetBytes(text);
        }

        /// <summary>
        /// Konvertera NUM12 till ASCII
        /// </summary>
        /// <param name="data">String fron interface</param>
        /// <param name="result">ASCII in Argus</param>
        /// <returns></returns>
        public static void NUM12ASCII(string data, ref byte[] result)
        {
            result = new byte[1]; // 1 tecken
            // The input is hex and the output is its decimal text as ASCII, for example "00FF"
            // gives "255". Convert.ToInt16 with base 16 reads "FFFF" as -1.
            short i = Convert.ToInt16(data, 16);
            result = System.Text.Encoding.UTF8.GetBytes(i.ToString());
        }
        /// <summary>
        /// Konvertera NUM32 till ASCII
        /// </summary>
        /// <param name="data">String fron interface</param>
        /// <param name="result">ASCII in Argus</param>
        /// <returns></returns>
        public static void NUM32ASCII(string data, ref byte[] result)
        {
            result = new byte[3];
            short i = Convert.ToInt16(data, 16);
            string tmpdata = i.ToString();
            // The text is zero-padded to at least three digits, so "000A" gives "010".
            while (tmpdata.Length < 3)
                tmpdata = "0" + tmpdata;
            result = System.Text.Encoding.UTF8.GetBytes(tmpdata);
        }
        /// <summary>
        /// Konvertera ASCII till text
        /// </summary>
        /// <param name="data"></param>
        /// <param name="bytePos"></param>
        /// <param name="length"></param>
        /// <param name="result"></param>
        /// <returns></returns>
        public static void ASCII2NUM(byte[] data, int bytePos, int length, ref string result)
        {
            byte[] tmp = new byte[length];
            System.Array.Copy(data, bytePos, tmp, 0, length);
            string resultat = "";
            foreach (byte d in tmp)
            {
                char c = Convert.ToChar(d);
                resultat += c.ToString();
            }
            byte[] res = new byte[1];
            // The ASCII digits are parsed as a decimal byte and returned as two hex digits, so
            // "255" gives "FF". A value above 255 throws OverflowException.
            res[0] = byte.Parse(resultat); // Frågan är hur internationellt dethär är
            result = ByteArray2Hex(res, 0, 1);
        }

        #endregion
    }
}
