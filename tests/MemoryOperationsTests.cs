/*
 * Drives the read/write engine against a scripted test link instead of a real panel. Each test
 * builds an engine from inline read or write XML and pulls its private device out by reflection.
 * It then attaches a TestLink, whose Answer callback maps each sent command to reply bytes and
 * whose Sent list records every command in order. The assertions check both the bytes that reached
 * the link and the result: the XML tree from ProcessReading or the flag from ProcessWriting. The
 * RETRYCOUNT of 2 in the media configuration is why a refused command appears twice in Sent.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using Devices;
using ReadWrite;
using Xunit;

namespace Tests
{
    public class MemoryOperationsTests
    {
        /// <summary>
        /// Parses inline XML; a malformed string throws before any engine is built, failing the
        /// test there.
        /// </summary>
        static XmlDocument Xml(string xml)
        {
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            return doc;
        }

        // The engine as the worker creates it, for an IRIS panel, its device on a test link.
        static TTMemoryOperations Engine(string read, string write, out TestLink link, string additional = "<P/>")
        {
            // A null read or write script is passed on as null rather than an empty document, so a
            // test builds only the half it exercises. Tab index 3 and RETRYCOUNT 2 set the link
            // type and how often a refused command is sent.
            var ops = new TTMemoryOperations("", read == null ? null : Xml(read), write == null ? null : Xml(write), null, null,
                "Devices.IRISDevice", Xml("<MEDIACONFIGURATION TYPE='TCP' RETRYCOUNT='2'/>"), 3, Xml(additional));
            // The device lives in a private field named "device"; if that field is renamed,
            // GetField returns null and every test here fails.
            var device = (TTDevice)typeof(TTMemoryOperations).GetField("device", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ops);
            link = TestLink.Attach(device);
            return ops;
        }

        [Fact]
        public void TabIndexPicksTheLink()
        {
            // Only the tab index varies and the media XML "<M/>" carries no TYPE, so the asserted
            // communication type comes from the index alone.
            foreach (var pair in new Dictionary<int, TTCommunicationType> { { 0, TTCommunicationType.RS232 }, { 1, TTCommunicationType.MODEM },
                { 2, TTCommunicationType.USB }, { 3, TTCommunicationType.TCP }, { 4, TTCommunicationType.AJAXRS232 } })
            {
                var ops = new TTMemoryOperations("", null, null, null, null, "Devices.CA62SEDevice", Xml("<M/>"), pair.Key, null);
                var device = (TTDevice)typeof(TTMemoryOperations).GetField("device", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ops);
                Assert.Equal(pair.Value, device.CommunicationType);
            }
        }

        [Fact]
        public void ReadBuildsTheTreeWithMasksIncrementsConversionsConditionsAndRenames()
        {
            string read = @"<READ XMLVERSION='7'>
              <PREOPERATIONS><OPERATION><COMMANDS><COMMAND BYTES='10' ADDITION='PIN' SAVEAS='VER'/></COMMANDS></OPERATION></PREOPERATIONS>
              <ELEMENTS><ELEMENT ID='PANEL'>
                <COMMANDS><COMMAND BYTES='01' OKBYTE='0' OKVALUE='A1'/><COMMAND BYTES='02'/></COMMANDS>
                <PROPERTIES>
                  <PROPERTY ID='HI' BYTE='1' MASK='F0' SHIFT='-4'/><PROPERTY ID='LO' BYTE='1' MASK='0F'/>
                  <PROPERTY ID='MONTH' BYTE='2' LENGTH='1' INC='1'/><PROPERTY ID='SECOND' BYTE='3' LENGTH='2'/>
                  <PROPERTY ID='NAME' BYTE='0' LENGTH='1' OPERATION='BYTE2HEX'/>
                </PROPERTIES>
                <ELEMENTS>
                  <ELEMENT ID='SLOT' OPERATION='GETPERIPHERIALTYPE' PROPERTY='TYPE'><COMMANDS><COMMAND BYTES='03'/></COMMANDS><PROPERTIES><PROPERTY ID='TYPE' BYTE='0' LENGTH='1'/></PROPERTIES></ELEMENT>
                  <ELEMENT ID='NEVER' CONDITIONSAVEDDATA='VER' CONDITIONBYTE='0' CONDITIONLENGTH='1' CONDITIONVALUE='99'><COMMANDS><COMMAND BYTES='04'/></COMMANDS></ELEMENT>
                </ELEMENTS>
              </ELEMENT></ELEMENTS></READ>";
            TestLink link;
            var ops = Engine(read, null, out link, "<P><PARAM ID='PIN' VALUE='0102'/></P>");
            // Replies are keyed by the first command byte and command 04 has no entry, so sending
            // it would throw: the test also proves that the NEVER element's command is never sent.
            var answers = new Dictionary<byte, string> { { 0x10, "02" }, { 0x01, "A13C05" }, { 0x02, "BBCC" }, { 0x03, "0B" } };
            link.Answer = c => TestLink.Hex(answers[c[0]]);

            XmlDocument tree = ops.ProcessReading();

            // ADDITION='PIN' appends the PIN parameter's value 0102 to command 10, and the reply
            // 02 is saved under VER.
            Assert.Equal(TestLink.Hex("100102"), link.Sent[0]);
            Assert.Equal("7", tree.DocumentElement.GetAttribute("XMLVERSION"));
            string Value(string id) { return tree.SelectSingleNode("//PROPERTY[@ID='" + id + "']/@VALUE").Value; }
            // The replies to 01 and 02 join into A1 3C 05 BB CC, which BYTE indexes: HI is (3C &
            // F0) >> 4 = 03, LO is 3C & 0F = 0C, MONTH is 05 + 1 = 06, and SECOND is bytes 3 and
            // 4, BB CC.
            Assert.Equal("03", Value("HI"));
            Assert.Equal("0C", Value("LO"));
            Assert.Equal("06", Value("MONTH"));
            Assert.Equal("BBCC", Value("SECOND"));
            // BYTE2HEX turns byte A1 into the text "a1", stored as the UTF-16 bytes 61 00 31 00.
            Assert.Equal("61003100", Value("NAME"));
            // The slot's TYPE byte 0B, read through GETPERIPHERIALTYPE, renames the element from
            // SLOT to IRIS_LOOP.
            Assert.Equal("IRIS_LOOP", tree.SelectSingleNode("/ELEMENT/ELEMENTS/ELEMENT[1]/@ID").Value);
            // The condition compares byte 0 of the saved VER reply, 02, with 99, so the element is
            // left out of the tree.
            Assert.Null(tree.SelectSingleNode("//ELEMENT[@ID='NEVER']"));
        }

        [Fact]
        public void RefusedReplyStopsTheRead()
        {
            TestLink link;
            var ops = Engine("<READ XMLVERSION='1'><PREOPERATIONS><OPERATION><COMMANDS><COMMAND BYTES='10' OKBYTE='0' OKVALUE='00'/></COMMANDS></OPERATION></PREOPERATIONS><ELEMENTS/></READ>", null, out link);
            // Every reply is 01 while OKVALUE asks for 00 at byte 0, so each attempt is refused.
            link.Answer = c => new byte[] { 0x01 };
            Assert.Null(ops.ProcessReading());
            // Two sends are the first try plus the repeat that RETRYCOUNT 2 allows; after that the
            // read gives up and returns null.
            Assert.Equal(2, link.Sent.Count);

            // So does one refused inside an element, whose properties are then not read.
            ops = Engine("<READ XMLVERSION='1'><ELEMENTS><ELEMENT ID='PANEL'><COMMANDS><COMMAND BYTES='01' OKBYTE='0' OKVALUE='00'/></COMMANDS>" +
                "<PROPERTIES><PROPERTY ID='A' BYTE='0' LENGTH='1'/></PROPERTIES></ELEMENT></ELEMENTS></READ>", null, out link);
            link.Answer = c => new byte[] { 0x01 };
            Assert.Null(ops.ProcessReading());
        }

        [Fact]
        public void WriteBuildsCommandsFromTheTreeAndStopsAtARefusal()
        {
            string write = @"<WRITE XMLVERSION='1'><WRITEOPERATIONS>
              <WRITEOPERATION OKBYTE='0' OKVALUE='02'><BYTES>
                <BYTE VALUE='02'/>
                <BYTE XPATH=""PROPERTIES/PROPERTY[@ID='A']"" LENGTH='3'/>
                <BYTE XPATH=""PROPERTIES/PROPERTY[@ID='MISSING']"" DEFAULT='EE'/>
                <BYTE><MASKS><MASK XPATH=""PROPERTIES/PROPERTY[@ID='HI']"" SHIFT='4'/><MASK XPATH=""PROPERTIES/PROPERTY[@ID='LO']""/></MASKS></BYTE>
                <BYTE XPATH=""PROPERTIES/PROPERTY[@ID='MONTH']"" INC='-1'/>
                <BYTE XPATH=""PROPERTIES/PROPERTY[@ID='PORT']"" OPERATION='SWITCHBYTES'/>
              </BYTES></WRITEOPERATION>
              <WRITEOPERATION CONDITIONXPATH=""ELEMENTS/ELEMENT[@ID='ABSENT']""><BYTES><BYTE VALUE='05'/></BYTES></WRITEOPERATION>
              <WRITEOPERATION OKBYTE='0' OKVALUE='02'><BYTES><BYTE VALUE='06'/></BYTES></WRITEOPERATION>
              <WRITEOPERATION><BYTES><BYTE VALUE='07'/></BYTES></WRITEOPERATION>
            </WRITEOPERATIONS></WRITE>";
            string tree = @"<ELEMENT ID='PANEL'><PROPERTIES><PROPERTY ID='A' VALUE='abcd'/><PROPERTY ID='HI' VALUE='03'/><PROPERTY ID='LO' VALUE='0c'/>
                <PROPERTY ID='MONTH' VALUE='06'/><PROPERTY ID='PORT' VALUE='901f'/></PROPERTIES><ELEMENTS/></ELEMENT>";
            TestLink link;
            var ops = Engine(null, write, out link);
            // The link echoes each command's first byte, so an operation passes only when that
            // byte equals its OKVALUE of 02.
            link.Answer = c => new byte[] { c[0] };

            // The result is false because the third operation's reply 06 does not match OKVALUE
            // 02.
            Assert.False(ops.ProcessWriting(Xml(tree)));

            // Worked bytes: 'abcd' padded to LENGTH 3 gives AB CD 00, the missing property falls
            // back to DEFAULT EE, the masks give (03 << 4) | 0C = 3C, and MONTH 06 with INC -1
            // gives 05; lower-case hex in the tree is accepted.
            Assert.Equal(TestLink.Hex("02 ABCD00 EE 3C 05 901F"), link.Sent[0]);
            // The refused 06 is sent as often as the retry count says; 05 is skipped, 07 never sent.
            Assert.Equal(new[] { "06", "06" }, link.Sent.GetRange(1, link.Sent.Count - 1).ConvertAll(c => c[0].ToString("X2")));
        }
    }
}
