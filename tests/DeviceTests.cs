/*
 * Checks the device classes' framing, checksums, escaping and caching against a TestLink that
 * records each sent frame in Sent and replies with whatever its Answer function returns. Ava, Ca40
 * and Frame build the expected frames independently of the device code, so checksums are computed
 * here rather than copied. Some devices are created by type name through TestLink.Create, and
 * their static helpers are called by reflection with InvokeMember. The last tests use a real
 * loopback socket and round-trip the conversion pairs that property files use.
 */
using System;
using System.Linq;
using System.Text;
using Devices;
using Xunit;

namespace Tests
{
    public class DeviceTests
    {
        /// <summary>
        /// The frame is AA [len][payload][sum], where sum is len plus every payload byte mod 256.
        /// For Ava(0xC8, 2, 1, 0, 1, 7): len 6, and 6+200+2+1+0+1+7 = 217 = 0xD9, giving AA 06 C8
        /// 02 01 00 01 07 D9.
        /// </summary>
        static byte[] Ava(params byte[] payload)
        {
            byte sum = (byte)payload.Length;
            foreach (byte b in payload) sum += b;
            return new byte[] { 0xAA, (byte)payload.Length }.Concat(payload).Concat(new[] { sum }).ToArray();
        }

        static byte[] Ca40(params byte[] payload)
        {
            // The XOR of all payload bytes is appended, and the whole is written as uppercase hex
            // ASCII between bytes 2 and 3. For 17 1D, 17^1D = 0A, giving "171D0A". An empty
            // payload throws at payload[0].
            byte xor = payload[0];
            for (int i = 1; i < payload.Length; i++) xor ^= payload[i];
            string hex = BitConverter.ToString(payload.Concat(new[] { xor }).ToArray()).Replace("-", "");
            return new byte[] { 2 }.Concat(Encoding.ASCII.GetBytes(hex)).Concat(new byte[] { 3 }).ToArray();
        }

        [Fact]
        public void CA62SEFramesCommandWithCcittCrcAndAcceptsOnlyValidReplies()
        {
            var device = new CA62SEDevice();
            var link = TestLink.Attach(device);
            link.Answer = c => TestLink.Hex("AA 55 01 C3 02 00 48 18 AA 03");

            byte[] reply = device.SendCommand(new byte[] { 0x83 });

            // The expected frame, CRC included, is fixed in hex.
            Assert.Equal(TestLink.Hex("AA 55 00 83 00 03 75 AA 03"), link.Sent[0]);
            Assert.Equal(TestLink.Hex("AA 55 01 C3 02 00 48 18 AA 03"), reply);
            // Changing one CRC bit (18 to 19) must make SendCommand return null.
            link.Answer = c => TestLink.Hex("AA 55 01 C3 02 00 48 19 AA 03");
            Assert.Null(device.SendCommand(new byte[] { 0x83 }));
        }

        [Fact]
        public void CA62SEEscapesAAInDataAndServesBlockReadsFromItsBases()
        {
            var device = new CA62SEDevice();
            var link = TestLink.Attach(device);
            link.Answer = c => TestLink.Hex("AA 55 01 C8 AA AA 01 3C 1F AA 03");
            // The reply's doubled AA comes back as a single data byte.
            Assert.Equal(TestLink.Hex("AA 55 01 C8 AA 01 3C 1F AA 03"), device.SendCommand(new byte[] { 0x86, 0x00, 0x00, 0xAA }));
            // The command's AA data byte goes out doubled.
            Assert.Equal(TestLink.Hex("AA 55 02 86 00 00 AA AA"), link.Sent[0].Take(8).ToArray());

            // A block of 3 bytes is read once with [88 block 00 offset count]; later reads never reach the panel.
            link.Sent.Clear();
            link.Answer = c => TestLink.Hex("AA 55 02 C8 01 02 03 2E 50 AA 03");
            device.InitBases("3");
            Assert.Single(link.Sent);
            // Asks for offset 1, count 2 of block 0; the data is served from the block already
            // loaded.
            byte[] cached = device.SendCommand(new byte[] { 0x88, 0x00, 0x00, 0x01, 0x02 });
            Assert.Single(link.Sent);
            // Offsets 1 and 2 of the cached 01 02 03 give 02 03, placed after the 82 marker.
            Assert.Equal(new byte[] { 0x82, 0x02, 0x03 }, cached.Skip(3).Take(3).ToArray());

            // A block the panel does not give is not loaded, and reading it is refused.
            link.Answer = c => null;
            device.InitBases("3");
            Assert.Null(device.SendCommand(new byte[] { 0x88, 0x01, 0x00, 0x00, 0x01 }));
            // A frame with nothing between its header and trailer is refused as null.
            link.Answer = c => TestLink.Hex("AA 55 AA 03");
            Assert.Null(device.SendCommand(new byte[] { 0x83 }));
        }

        [Fact]
        public void AvaFramesWithSumChecksumAndSplitsAndMergesKeyParameters()
        {
            var device = new AVADevice();
            var link = TestLink.Attach(device);
            link.Answer = c => Ava(0xC8, 2, 1, 0, 1, 0x07);

            byte[] reply = device.SendCommand(new byte[] { 0x88, 2, 1, 0, 1 });

            Assert.Equal(Ava(0x88, 2, 1, 0, 1), link.Sent[0]);
            // The reply's single byte 07 is returned split into 04 01 02 from offset 7.
            Assert.Equal(new byte[] { 0x04, 0x01, 0x02 }, reply.Skip(7).Take(3).ToArray());

            link.Answer = c => Ava(0xCA);
            device.SendCommand(new byte[] { (byte)Command.SET_BRIGHTNESS, 2, 1, 0, 1, 0x04, 0x01, 0x02 });
            // On the way out, the three bytes 04 01 02 are merged back into the one byte 07.
            Assert.Equal(Ava((byte)Command.SET_BRIGHTNESS, 2, 1, 0, 1, 0x07), link.Sent[1]);

            // Bumping the last byte breaks the sum, so the reply is refused.
            link.Answer = c => { byte[] r = Ava(0xC1, 5); r[r.Length - 1]++; return r; };
            Assert.Null(device.SendCommand(new byte[] { 0x81 }));

            // Two escaped AAs in a row are two data bytes, each counted once in the checksum.
            link.Answer = c => TestLink.Hex("AA 03 C1 AA AA AA AA 18");
            // The checksum 18 is 3 + C1 + AA + AA = 536, and 536 mod 256 = 24 = 0x18.
            Assert.Equal(TestLink.Hex("AA 03 C1 AA AA 18"), device.SendCommand(new byte[] { 0x81 }));
        }

        [Fact]
        public void AvaDropsThePanelsTimeBroadcastInFrontOfAReply()
        {
            var device = new AVADevice();
            var link = TestLink.Attach(device);
            link.Answer = c => TestLink.Hex("AA 04 C0 01 02 03").Concat(Ava(0xC1, 9)).ToArray();
            // Only the C1 reply is returned; the leading C0 frame is skipped.
            Assert.Equal(Ava(0xC1, 9), device.SendCommand(new byte[] { 0x81 }));
        }

        [Fact]
        public void CA40SendsHexTextWithXorAndCachesTheSettingBlock()
        {
            TTDevice device = TestLink.Create("CA40Device");
            var link = TestLink.Attach(device);
            link.Answer = c => Ca40(0x17, 0x1D, 0x03);

            // Only the reply's own bytes are returned, without the hex text, the XOR and the
            // framing.
            Assert.Equal(new byte[] { 0x17, 0x1D, 0x03 }, device.SendCommand(new byte[] { 0x17, 0x1D }));
            Assert.Equal(new byte[] { 2, (byte)'1', (byte)'7', (byte)'1', (byte)'D', (byte)'0', (byte)'A', 3 }, link.Sent[0]);

            // r[6] is the second digit of the data byte 03; changing it makes the byte 0B, so the
            // XOR digits 09 no longer fit.
            link.Answer = c => { byte[] r = Ca40(0x17, 0x1D, 0x03); r[6] = (byte)'B'; return r; };
            Assert.Null(device.SendCommand(new byte[] { 0x17, 0x1D }));

            byte[] block = new byte[73];
            block[0] = 0x24;
            block[43] = 0x05;
            link.Answer = c => Ca40(block);
            byte[] read = device.SendCommand(new byte[] { 0x24 });
            // A 73-byte 24 block is returned in a 111-byte layout, with block byte 43 landing at
            // index 34.
            Assert.Equal(111, read.Length);
            Assert.Equal(0x05, read[34]);
            int sent = link.Sent.Count;
            // The same array object comes back and no frame is sent, so the second read came from
            // the cache.
            Assert.Same(read, device.SendCommand(new byte[] { 0x24 }));
            Assert.Equal(sent, link.Sent.Count);

            // After a write the block is read from the panel again.
            link.Answer = c => Ca40(0x25);
            // The write uses the 111-byte layout with 25 in front; block byte 43, changed to 06,
            // must then appear at index 34 of the next read.
            byte[] write = new byte[111];
            write[0] = 0x25;
            device.SendCommand(write);
            block[43] = 0x06;
            link.Answer = c => Ca40(block);
            Assert.Equal(0x06, device.SendCommand(new byte[] { 0x24 })[34]);
        }

        [Fact]
        public void CA40AndVEGA6LogsEndTheirTableWhenThePanelDoesNotAnswer()
        {
            foreach (string type in new[] { "CA40Device", "VEGA6Device" })
            {
                TTDevice device = TestLink.Create(type);
                TestLink.Attach(device);
                var log = new StringBuilder();
                // Both types are reached by name through a static CA40_LOG that takes the device
                // and the builder. No Answer is set, and the log must still close its table.
                device.GetType().InvokeMember("CA40_LOG", System.Reflection.BindingFlags.InvokeMethod, null, null, new object[] { device, log });
                Assert.EndsWith("</table>", log.ToString());
            }
        }

        [Fact]
        public void CA40WriteBlockReadsBackTheSameApplicationFields()
        {
            TTDevice device = TestLink.Create("CA40Device");
            var link = TestLink.Attach(device);
            byte[] app = new byte[111];
            app[0] = 0x25;
            app[34] = 1; app[35] = 2; app[36] = 3; app[37] = 4; app[32] = 5; app[33] = 6;
            byte[] written = null;
            link.Answer = c => { written = c; return Ca40(0x25); };
            device.SendCommand(app);

            // What the panel stored comes back as the 24 reply.
            string hex = Encoding.ASCII.GetString(written, 1, written.Length - 2);
            // hex.Length / 2 bytes, minus one, keeps everything but the trailing XOR byte.
            byte[] panel = TestLink.Hex(hex).Take(hex.Length / 2 - 1).ToArray();
            panel[0] = 0x24;
            // A fresh device is used, so the writer's cache cannot supply the answer.
            TTDevice reader = TestLink.Create("CA40Device");
            TestLink.Attach(reader).Answer = c => Ca40(panel);
            byte[] back = reader.SendCommand(new byte[] { 0x24 });
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, back.Skip(34).Take(4).ToArray());
            Assert.Equal(new byte[] { 5, 6 }, back.Skip(32).Take(2).ToArray());
        }

        [Fact]
        public void IrisFillsTheLengthByteOfACommandAndRefusesALinkItHasNot()
        {
            TTDevice device = TestLink.Create("IRISDevice");
            var link = TestLink.Attach(device);
            link.Answer = c => new byte[] { 3, 0x02, 0, 0, 0, 0 };
            // The length byte is left 0; the device fills it with the frame length minus 3, so 7 -
            // 3 = 4.
            device.SendCommand(new byte[] { 0, 0x02, 0x00, 0x10, 2, 0xAB, 0xCD });
            Assert.Equal(4, link.Sent[0][0]);

            device.CommunicationType = TTCommunicationType.RS232;
            // Connect on RS232 must return COMMONERROR.
            Assert.Equal(Medias.CommunicationStatus.COMMONERROR, device.Connect(new System.Xml.XmlDocument()));
        }

        [Fact]
        public void ArgusReadsItsMemoryOnceAndWritesItBackWhole()
        {
            var device = new ArgusDevice();
            var link = TestLink.Attach(device);
            byte[] memory = new byte[2103];
            memory[0x105] = 0x42;
            link.Answer = c =>
            {
                // [AA 55 len op page 00 offset count CRC AA 03]: answer 88 reads from memory, anything else with C9.
                byte op = c[3], page = c[4], offset = c[6], count = c[7];
                // A 89 write stores its data into the test's memory array at 256 × page + offset,
                // so the test can check what the device wrote.
                if (op == 0x89) Array.Copy(c, 8, memory, 256 * page + offset, count);
                byte[] data = op == 0x88 ? memory.Skip(256 * page + offset).Take(count).ToArray() : new byte[] { 0 };
                return Frame((byte)(op | 0x40), data);
            };

            // Page 1, offset 5, count 1 addresses 0x105, the seeded 42. Loading the 2103-byte
            // memory takes 66 frames, and the later asserts check that this count does not grow.
            byte[] read = device.SendCommand(new byte[] { 0x88, 0x01, 0x05, 0x01 });
            Assert.Equal(new byte[] { 0x82, 0x42 }, read);
            Assert.Equal(66, link.Sent.Count);

            Assert.Equal(new byte[] { 0xC9 }, device.SendCommand(new byte[] { 0x89, 0x00, 0x10, 0x07, 0x08 }));
            Assert.Equal(new byte[] { 0x82, 0x07, 0x08 }, device.SendCommand(new byte[] { 0x88, 0x00, 0x10, 0x02 }));
            // The write and the read back stayed in the device's copy, because no frame was sent
            // for them.
            Assert.Equal(66, link.Sent.Count);

            Array.Clear(memory, 0, memory.Length);
            // 69 writes the whole copy back: after the clear, memory holds both the written 07 08
            // at 0x10 and the loaded 42 at 0x105.
            Assert.Equal(new byte[] { 0xC9 }, device.SendCommand(new byte[] { 0x69 }));
            Assert.Equal(new byte[] { 0x07, 0x08 }, memory.Skip(0x10).Take(2).ToArray());
            Assert.Equal(0x42, memory[0x105]);

            // A write before any read loads the memory first, so the rest goes back as the panel holds it.
            var writer = new ArgusDevice();
            TestLink.Attach(writer).Answer = link.Answer;
            // This device first loads all of memory, then keeps the write at 0x20; the following
            // 69 sends back 09 together with the loaded 42.
            Assert.Equal(new byte[] { 0xC9 }, writer.SendCommand(new byte[] { 0x89, 0x00, 0x20, 0x09 }));
            Assert.Equal(new byte[] { 0xC9 }, writer.SendCommand(new byte[] { 0x69 }));
            Assert.Equal(new byte[] { 0x09, 0x42 }, new[] { memory[0x20], memory[0x105] });

            // A chunk the panel does not answer fails the read, and the next read loads again.
            int calls = 0;
            var reader = new ArgusDevice();
            // Only the third frame goes unanswered, because calls keeps counting, so the retried
            // load gets every chunk.
            TestLink.Attach(reader).Answer = c => ++calls == 3 ? null : link.Answer(c);
            Assert.Null(reader.SendCommand(new byte[] { 0x88, 0x01, 0x05, 0x01 }));
            Assert.Equal(new byte[] { 0x82, 0x42 }, reader.SendCommand(new byte[] { 0x88, 0x01, 0x05, 0x01 }));
        }

        // An AA 55 frame as Argus and CA62SE check it: AA 55 [data length - 1] [op] [data] [CRC hi lo] AA 03.
        internal static byte[] Frame(byte op, byte[] data)
        {
            // The length byte is the data length minus one, so one data byte gives 00. The CRC
            // covers 55 through the data but not the leading AA.
            byte[] body = new byte[] { 0x55, (byte)(data.Length - 1), op }.Concat(data).ToArray();
            var crc = new rs232CRC.CRCTool();
            crc.Init(rs232CRC.CRCTool.CRCCode.CRC_CCITT);
            ulong value = crc.crcbitbybit(body);
            // The CRC's high byte comes first in the frame.
            return new byte[] { 0xAA }.Concat(body).Concat(new[] { (byte)(value >> 8), (byte)value, (byte)0xAA, (byte)0x03 }).ToArray();
        }

        [Fact]
        public void AjaxReadsAFileInPartsAndWritesItWhole()
        {
            var device = new AjaxDevice();
            var link = TestLink.Attach(device);
            byte[] file = Enumerable.Range(0, 600).Select(i => (byte)i).ToArray();
            link.Answer = c =>
            {
                // 33 asks for the size: the reply echoes the first 8 bytes and appends 600 as an
                // Int32 in BitConverter's byte order.
                if (c[3] == 0x33) return c.Take(8).Concat(BitConverter.GetBytes(file.Length)).ToArray();
                // 34 asks for a part at the offset held in the Int32 at bytes 8 to 11; up to 512
                // bytes follow a 12-byte echo, so 600 bytes take two parts, 512 and 88.
                if (c[3] == 0x34) return c.Take(12).Concat(file.Skip(BitConverter.ToInt32(c, 8)).Take(512)).ToArray();
                // Any other command gets five zero bytes.
                return new byte[5];
            };
            // The parts must be joined into all 600 bytes.
            Assert.Equal(file, device.SendCommand(new byte[] { 0xEE, 0xEE, 0xEE, 0x01 }));

            link.Sent.Clear();
            device.SendCommand(new byte[] { 0xFF, 0xFF, 0xFF, 0x01, 0x10, 0x20 });
            // Some sent frame must be a 31 that ends in the written data 10 20.
            Assert.Contains(link.Sent, c => c[3] == 0x31 && c[c.Length - 2] == 0x10 && c[c.Length - 1] == 0x20);
        }

        [Fact]
        public void TcpTakesAReplyThatComesInTwoSegments()
        {
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            var panel = System.Threading.Tasks.Task.Run(() =>
            {
                using (var socket = listener.AcceptSocket())
                {
                    // Reads the command, then answers 01 02 and, 10 ms later, 03 in a second send,
                    // so the reply can arrive split.
                    socket.Receive(new byte[16]);
                    socket.Send(new byte[] { 1, 2 });
                    System.Threading.Thread.Sleep(10);
                    socket.Send(new byte[] { 3 });
                    // This second Receive keeps the socket open until the client disconnects.
                    socket.Receive(new byte[16]);
                }
            });
            var tcp = new Medias.TCP();
            var settings = new System.Xml.XmlDocument();
            settings.LoadXml("<MEDIACONFIGURATION HOST='127.0.0.1' PORT='" + ((System.Net.IPEndPoint)listener.LocalEndpoint).Port + "'/>");
            Assert.Equal(Medias.CommunicationStatus.OK, tcp.Connect(settings));
            // SendCommand must keep reading until all three bytes have arrived.
            Assert.Equal(new byte[] { 1, 2, 3 }, tcp.SendCommand(new byte[] { 9 }, 40));
            tcp.Disconnect();
            // The wait is capped at 2 seconds, so a stuck listener thread cannot hang the test.
            panel.Wait(2000);
            listener.Stop();
        }

        [Fact]
        public void ConversionPairsTheFilesUseGiveBackWhatTheyStore()
        {
            // Property values are hex; texts are UTF-16.
            string text = "3100320033003400";
            // "3100320033003400" is "1234" as UTF-16 hex; each writer fills bytes that are then
            // padded or cut to the field length, and the reader must give the text back.
            Assert.Equal(text, RoundTrip(typeof(CA62SEDevice), "TEXT2NUMBER_SIZE4", "NUMBER2TEXT", text, 4));
            Assert.Equal(text, RoundTrip(typeof(AjaxDevice), "TEXT2PHONE", "PHONE2TEXT", text, 5));
            Assert.Equal(text, RoundTrip(typeof(ArgusDevice), "TEXT2ASCII", "ASCII2TEXT", text, 6));
            // The hex comes back in upper case, so "1e" returns as "1E".
            Assert.Equal("1E", RoundTrip(typeof(ArgusDevice), "NUM32ASCII", "ASCII2NUM", "1e", 3));
            Assert.Equal(text, RoundTrip(typeof(AVADevice), "PASS2BYTES", "BYTES2PASS", text, 4));
            Assert.Equal("3400", RoundTrip(typeof(AVADevice), "BACKLIGHTOUT", "BACKLIGHTIN", "3400", 2));
            Assert.Equal("32003500", RoundTrip(typeof(AjaxDevice), "TEXT2INT", "INT2TEXT", "32003500", 4));
            // YEAR2BYTES has no reader here, so its two bytes are compared as hex: "e807" stores
            // E8 07.
            Assert.Equal("E807", RoundTrip(TestLink.Create("IRISDevice").GetType(), "YEAR2BYTES", null, "e807", 2));

            // Each byte is two digits, so 01 23 is "0123".
            object[] hex = { new byte[] { 0x01, 0x23 }, 0, 2, "" };
            TestLink.Create("IRISDevice").GetType().InvokeMember("BYTE2HEX", System.Reflection.BindingFlags.InvokeMethod, null, null, hex);
            // BYTE2HEX writes into the fourth argument; "0123" comes back as UTF-16 hex, 30 00 31
            // 00 32 00 33 00.
            Assert.Equal("3000310032003300", hex[3]);
        }

        static string RoundTrip(Type device, string write, string read, string value, int length)
        {
            byte[] bytes = new byte[1];
            object[] args = { value, bytes };
            // args[1] is read back after the call because the writer may hand back a new array
            // there.
            device.InvokeMember(write, System.Reflection.BindingFlags.InvokeMethod, null, null, args);
            // Padded with zeros and cut to length, so the reader sees exactly the field size.
            bytes = ((byte[])args[1]).Concat(new byte[length]).Take(length).ToArray();
            if (read == null) return BitConverter.ToString(bytes).Replace("-", "");
            // The reader takes the buffer, start 0 and length, and returns its text in the fourth
            // argument.
            object[] back = { bytes, 0, length, "" };
            device.InvokeMember(read, System.Reflection.BindingFlags.InvokeMethod, null, null, back);
            return (string)back[3];
        }
    }
}
