/*
 * Round-trips each serial panel type's configuration: values are set on a fresh tree, written,
 * read back into a new tree and compared, and then the clock file is run. Inside the nested Panel,
 * each framing method unpacks a command, records its op code in Ops, works on Memory, Files or
 * Keys, and answers in the same framing. Every engine the test creates is bound to one Panel
 * instance, so the read finds what the write stored, and Ops spans all three jobs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Devices;
using RallaTro.Desktop.classes;
using ReadWrite;
using Xunit;

namespace Tests
{
    // Each serial panel's read, write and clock files, run by the engine through the panel's driver
    // against a test panel that keeps its memory behind that driver's framing.
    public class PanelFilesTests
    {
        /// <summary>
        /// State of one simulated panel: 4 KB of Memory, Files keyed by file id with file 2
        /// preloaded as 01 02 03, and Ops, the op code of every command in arrival order, which the
        /// clock check reads.
        /// </summary>
        class Panel
        {
            public readonly byte[] Memory = new byte[0x1000];
            public readonly Dictionary<byte, byte[]> Files = new Dictionary<byte, byte[]> { { 2, new byte[] { 1, 2, 3 } } };
            public readonly List<byte> Ops = new List<byte>();

            // AA 55 [len] [op] [data] [CRC] AA 03, AA doubled inside (CA62SE, Argus)
            public byte[] Aa55(byte[] frame)
            {
                // The header AA 55 len op is copied unchanged; in the body a doubled AA is
                // collapsed to one, and the loop bound leaves out the final AA 03.
                var u = new List<byte>(frame.Take(4));
                for (int i = 4; i < frame.Length - 2; i++)
                {
                    u.Add(frame[i]);
                    if (frame[i] == 0xAA && i + 1 < frame.Length - 2 && frame[i + 1] == 0xAA) i++;
                }
                byte op = u[3];
                // p is the body after the op byte minus the last two bytes of u, the check bytes.
                // For op 88, p = 00 xx 10 04 reads four bytes from 256 * 00 + 10 = 0x10; p[1]
                // takes no part in the address, and a length of 0 still returns one byte.
                byte[] p = u.Skip(4).Take(u.Count - 6).ToArray();
                Ops.Add(op);
                byte[] data = { 0 };
                if (op == 0x88) data = Memory.Skip(256 * p[0] + p[2]).Take(Math.Max(1, (int)p[3])).ToArray();
                // Op 89 stores everything from p[4] on at the same address, so a later 88 with the
                // same p[0] and p[2] gets it back.
                if (op == 0x89) Array.Copy(p, 4, Memory, 256 * p[0] + p[2], p.Length - 4);
                // The reply carries op | 40, so 88 is answered as C8; every op other than 88 gets
                // the data 00.
                byte[] reply = DeviceTests.Frame((byte)(op | 0x40), data);
                return Escape(reply);
            }

            static byte[] Escape(byte[] frame)
            {
                var e = new List<byte>(frame.Take(4));
                // Body bytes between the four-byte header and the last two bytes get any AA
                // doubled, mirroring the collapse in Aa55, and the trailer is rebuilt as AA 03.
                for (int i = 4; i < frame.Length - 2; i++) { e.Add(frame[i]); if (frame[i] == 0xAA) e.Add(0xAA); }
                e.Add(0xAA); e.Add(0x03);
                return e.ToArray();
            }

            // AA [len] [payload] [sum], AA doubled (AVA)
            public readonly byte[] Keys = new byte[8];
            public byte[] Ava(byte[] frame)
            {
                var u = new List<byte>();
                // The first AA is the frame start; after any later AA, the next byte is taken as
                // its double and skipped. p then drops the start and length bytes and the trailing
                // sum.
                for (int i = 0; i < frame.Length; i++) { u.Add(frame[i]); if (i > 0 && frame[i] == 0xAA) i++; }
                byte[] p = u.Skip(2).Take(u.Count - 3).ToArray();
                Ops.Add(p[0]);
                var reply = new List<byte> { (byte)(p[0] | 0x40) };
                // The address is big-endian from p[1] and p[2]: 81 00 20 03 reads three bytes at
                // 0x20, and the reply echoes those three bytes before the data.
                int address = p.Length > 2 ? p[1] << 8 | p[2] : 0;
                if (p[0] == 0x81) reply.AddRange(p.Skip(1).Take(3).Concat(Memory.Skip(address).Take(p[3])));
                if (p[0] == 0x82) Array.Copy(p, 4, Memory, address, p.Length - 4);
                // Op 88 returns the Keys entry at p[2], which SET_BRIGHTNESS earlier set from
                // p[5].
                if (p[0] == 0x88) reply.AddRange(new byte[] { 2, p[2], 0, 1, Keys[p[2]] });
                if (p[0] == (byte)Command.SET_BRIGHTNESS) Keys[p[2]] = p[5];
                // The sum is the reply length plus every reply byte, mod 256; AA is doubled in the
                // data and the sum, but not in the start or length byte.
                byte sum = (byte)reply.Count;
                foreach (byte b in reply) sum += b;
                var wire = new List<byte> { 0xAA, (byte)reply.Count };
                foreach (byte b in reply.Concat(new[] { sum })) { wire.Add(b); if (b == 0xAA) wire.Add(b); }
                return wire.ToArray();
            }

            // STX [hex of payload and XOR] ETX (CA40, VEGA6): 25 stores the block that 24 gives back.
            byte[] block;
            public byte[] Hex(byte[] frame)
            {
                byte[] p = TestLink.Hex(Encoding.ASCII.GetString(frame, 1, frame.Length - 2));
                Ops.Add(p[0]);
                // Op 25 keeps its payload without the trailing XOR byte, op byte included, and 24
                // answers with that block behind its own 24, so a write followed by a read returns
                // the same data.
                if (p[0] == 0x25) block = p.Take(p.Length - 1).ToArray();
                byte[] reply = p[0] == 0x24 ? new byte[] { 0x24 }.Concat(block.Skip(1)).ToArray() : new[] { p[0] };
                byte xor = 0;
                foreach (byte b in reply) xor ^= b;
                // The reply goes out as STX 02, the upper-case hex text of the reply and its XOR,
                // then ETX 03; a reply of 25 is sent as 02 "2525" 03.
                return new byte[] { 2 }.Concat(Encoding.ASCII.GetBytes(BitConverter.ToString(reply.Concat(new[] { xor }).ToArray()).Replace("-", ""))).Concat(new byte[] { 3 }).ToArray();
            }

            // [00][length][op][00][01][file][00]... (Ajax files), other ops answered op + 40 at byte 3.
            public byte[] Ajax(byte[] c)
            {
                Ops.Add(c[3]);
                // The file id is byte 6 and the offset is a 32-bit integer that BitConverter reads
                // from bytes 8 to 11; shorter commands use 0.
                byte id = c.Length > 6 ? c[6] : (byte)0;
                int at = c.Length >= 12 ? BitConverter.ToInt32(c, 8) : 0;
                switch (c[3])
                {
                    // Op 33 echoes the first 8 bytes and then the file's length as four bytes, or
                    // -1 for an unknown id.
                    case 0x33: return c.Take(8).Concat(BitConverter.GetBytes(Files.ContainsKey(id) ? Files[id].Length : -1)).ToArray();
                    // Op 34 echoes the 12-byte header and then at most 512 bytes from the offset.
                    case 0x34: return c.Take(12).Concat(Files[id].Skip(at).Take(512)).ToArray();
                    // Op 30 replaces the file with a zero-filled one as long as the offset field
                    // says; op 31 then fills it from byte 12 of each command at that command's
                    // offset.
                    case 0x30: Files[id] = new byte[at]; return new byte[5];
                    case 0x31: Array.Copy(c, 12, Files[id], at, c.Length - 12); return new byte[5];
                }
                return new byte[] { 0, 0, 0, (byte)(c[3] | 0x40) };
            }
        }

        static XmlDocument Load(string path)
        {
            var doc = new XmlDocument();
            doc.Load(path);
            return doc;
        }

        [Theory]
        [InlineData("AVA", "Aava", 0x87, "PanelName=4C006F00620062007900 MasterCode=3100320033003400 SerialKey=41003100420032004300330044003400 Backlight=3400 Brightness=08 PanicKey=01 LogKey=02 P3=02")]
        [InlineData("AJAX", "Ajax", 0x37, "PanelName=4400650070006F007400 ReceiverPhone=35003500350031003200 Account=3000310032003300 ObjectNumber=310032003300340035003600 UserCode=3400330032003100 AjaxServerProPort=3800300038003000 EncryptionKey=300030003100310041004100")]
        [InlineData("ARGUS", "Aa55", 0x87, "Account=310032003300340035003600 Phone=35003500350031003200 SiteName=440065007000 EntryDelay=1E Volume=05 RTC_YEAR=E807 RTC_MONTH=02 RTC_DATE=1C ALARM_MONTH=03 ALARM_DATE=04")]
        [InlineData("CA40", "Hex", 0x27, "AccountNumber=3100320033003400 SiteCode=35003600")]
        [InlineData("VEGA6", "Hex", 0x27, "AccountNumber=3400330032003100 SiteCode=37003800")]
        [InlineData("CA62SE", "Aa55", 0x87, "Account=3100320033003400 ObjectNumber=310032003300340035003600 Phone=35003500350031003200 EntryDelay=2D User1=3100310031003100 User2=3200320032003200 ZoneType=02 Chime=01")]
        public void WhatAWriteStoresAReadGivesBackAndTheClockIsSet(string id, string framing, int clock, string values)
        {
            TreeNode root = TTObjectFactory.GetRootElement().treeNode;
            TTTreeElement element = TTObjectFactory.GetElementById(id, true);
            root.Nodes.Add(element.treeNode);
            // Each pair is a property ID and the hex stored as that property's data.
            var wanted = values.Split(' ').Select(v => v.Split('=')).ToDictionary(v => v[0], v => v[1]);
            TreeNode last = element.treeNode;
            while (last.Nodes.Count > 0) last = last.Nodes[last.Nodes.Count - 1];
            foreach (var v in wanted)
            {
                // A property found on neither node gives null, and the test fails at the
                // assignment below.
                TTElementProperties property = element.GetElementByID(v.Key) ?? ((TTTreeElement)last.Tag).GetElementByID(v.Key);
                property.data = TestLink.Hex(v.Value);
            }

            // The script file names come from the element, and every job loads the read, write and
            // time files anew.
            string dir = element.BasePath + "readwrite\\";
            var panel = new Panel();
            // Each job as the program runs it: its own engine and driver, linked to the same panel.
            Func<TTMemoryOperations> job = () =>
            {
                var ops = new TTMemoryOperations(element.BasePath, Load(dir + element.ReadXml), Load(dir + element.WriteXml), null, Load(dir + element.TimeXml),
                    element.DeviceClass, new XmlDocument { InnerXml = "<MEDIACONFIGURATION TYPE='RS232'/>" }, 0,
                    new XmlDocument { InnerXml = "<ADDITIONALPARAMS><PARAM ID='PIN' VALUE='3100320033003400'/></ADDITIONALPARAMS>" });
                var link = TestLink.Attach((TTDevice)typeof(TTMemoryOperations).GetField("device", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ops));
                // The framing name selects a Panel method by name; the label Aava binds to Ava.
                link.Answer = (Func<byte[], byte[]>)Delegate.CreateDelegate(typeof(Func<byte[], byte[]>), panel, framing == "Aava" ? "Ava" : framing);
                return ops;
            };

            var tree = new XmlDocument { InnerXml = TTObjectFactory.GetTreeXml(element.treeNode).OuterXml };
            // The write must run first: the read finds the values only because the write left them
            // in the shared panel.
            Assert.True(job().ProcessWriting(tree));
            XmlDocument read = job().ProcessReading();
            TreeNode loaded = TTObjectFactory.LoadTreeXml(read.OuterXml);
            TreeNode loadedLast = loaded;
            while (loadedLast.Nodes.Count > 0) loadedLast = loadedLast.Nodes[loadedLast.Nodes.Count - 1];
            foreach (var v in wanted)
            {
                TTElementProperties property = ((TTTreeElement)loaded.Tag).GetElementByID(v.Key) ?? ((TTTreeElement)loadedLast.Tag).GetElementByID(v.Key);
                // Fixed-length texts come back padded with zero bytes.
                Assert.Equal(v.Value.ToUpper(), property.GetStringData().TrimEnd('0').PadRight(v.Value.Length, '0').Substring(0, v.Value.Length));
            }

            int before = panel.Ops.Count;
            Assert.True(job().ProcessTime(new XmlDocument()));
            // Only ops sent after the write and read jobs count, and the last of them must be the
            // expected clock op for this panel type: 87, 37 or 27.
            Assert.Equal(clock, panel.Ops.Skip(before).Last());
            // Detaching the element leaves the shared root as it was for the next case.
            root.Nodes.Remove(element.treeNode);
        }
    }
}
