/*
 * Drives a device by interpreting XML configuration documents. Each public operation (reading,
 * writing, time setting, log retrieval) checks the connection, runs the matching config's
 * PREOPERATIONS, does its own work, then runs POSTOPERATIONS. Commands start as hex strings in the
 * config and can be extended with values from the additional-values document or the caller's input
 * document. They are sent through CommunicateWithDevice, which retries until the answer byte
 * matches OKVALUE. Responses tagged SAVEAS go into a shared dictionary that version checks and
 * element conditions read later. Byte translation is delegated by method name to the device class
 * through reflection, and reading builds a new XML tree of ELEMENT and PROPERTY nodes from the
 * responses.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using Devices;
using System.Reflection;

namespace ReadWrite
{
    // this class to do all operations on device and storage
    public class TTMemoryOperations
    {
        // all config files
        int RetryCount;
        /// <summary>
        /// Prefix for versioned config files; it is concatenated directly with "readwrite\", so it
        /// has to end with a path separator.
        /// </summary>
        private string BasePath;
        /// <summary>
        /// Created once by reflection in the constructor and used for every send. Its type also
        /// hosts the named translation methods that are invoked by reflection.
        /// </summary>
        private TTDevice device;
        /// <summary>
        /// Throughout the class, LastChild of each config document is treated as its root element,
        /// so anything after the root would be taken instead. ProcessPreOperations can replace this
        /// root in place when a VERSION matches, and later calls then see the replaced config.
        /// </summary>
        private XmlDocument readConfig;
        private XmlDocument writeConfig;
        private XmlDocument logConfig;
        private XmlDocument timeConfig;
        /// <summary>
        /// Holds PARAM elements with ID and VALUE attributes under its root. Commands look these up
        /// by ID through their ADDITION attribute.
        /// </summary>
        private XmlDocument AdditionalValues;
        /// <summary>
        /// Passed unchanged to device.Connect. Its root may carry a RETRYCOUNT attribute.
        /// </summary>
        private XmlDocument connectionProperties;
        // an array to save the responses on operations that needed later
        private Dictionary<string, byte[]> SavedResponses;

        /// <summary>
        /// commType maps 0–4 to a communication type; any other value leaves the device's default
        /// untouched. deviceClass must be a type name that the Devices assembly resolves. Otherwise
        /// GetType returns null and Activator.CreateInstance throws.
        /// </summary>
        public TTMemoryOperations(string basePath, XmlDocument rconfig, XmlDocument wconfig,
            XmlDocument lconfig, XmlDocument tconfig, string deviceClass, XmlDocument cProps, int commType, XmlDocument additionalValues)
        {
            BasePath = basePath;
            SavedResponses = new Dictionary<string, byte[]>();
            Assembly a = System.Reflection.Assembly.Load("Devices");            
            // The created type must derive from or be TTDevice, or the cast throws
            // InvalidCastException.
            device = (TTDevice)Activator.CreateInstance(a.GetType(deviceClass));

            switch (commType)
            {
                case 0:
                    device.CommunicationType = TTCommunicationType.RS232;
                    break;
                case 1:
                    device.CommunicationType = TTCommunicationType.MODEM;
                    break;
                case 2:
                    device.CommunicationType = TTCommunicationType.USB;
                    break;
                case 3:
                    device.CommunicationType = TTCommunicationType.TCP;
                    break;
                case 4:
                    device.CommunicationType = TTCommunicationType.AJAXRS232;
                    break;
            }

            connectionProperties = cProps;
            readConfig = rconfig;
            writeConfig = wconfig;
            logConfig = lconfig;
            timeConfig = tconfig;
            AdditionalValues = additionalValues;
            

            // Default of three attempts per command, replaced only when the connection properties
            // carry RETRYCOUNT. A non-numeric value makes int.Parse throw here. A value of zero or
            // less means commands are never sent and always count as refused.
            RetryCount = 3;

            // read retry count attribute
            if (connectionProperties.LastChild.Attributes["RETRYCOUNT"] != null)
                RetryCount = int.Parse(connectionProperties.LastChild.Attributes["RETRYCOUNT"].Value);


        }

      // convert string chracaters to bytes array
        public static byte[] String2ByteArray(string ins)
        {
            // Reads each pair of hex digits as one byte, so "0A1F" gives { 0x0A, 0x1F }. With an
            // odd length, the last digit is left out, because the array holds Length / 2 bytes and
            // the loop stops before a lone final character. Lower- and upper-case digits are both
            // accepted by Convert.ToByte with base 16.
            byte[] res = new byte[ins.Length / 2];
            for (int i = 0; i < ins.Length - 1; i += 2)
            {
                string hvalue = ins.Substring(i, 1) + ins.Substring(i + 1, 1);
                res[i / 2] = Convert.ToByte(hvalue, 16);
            }
            return res;
        }

      // call a method to do two operations
        // read some byts and operate on them then return result
        // second, it can incerement or translate the value
        private string Hw2MemoryDataOperation(byte[] data, int bytePos, int length, string operation, int inc)
        {
            // translate data
            if (operation != "")
            {
                string res = "";
                object[] arg = { data, bytePos, length, res };
                // The method is invoked without an instance, with the array as its arguments: the
                // source bytes, the start position, the length and a result string. The invoked
                // method writes its result back into arg[3] as a by-ref parameter.
                device.GetType().InvokeMember(operation, BindingFlags.InvokeMethod, null, null, arg);

                // increment data
                if (inc != 0)
                    arg[3] = Convert.ToString(Convert.ToInt32(arg[3].ToString()) + inc);

                return arg[3].ToString();
            }
            else //increment data
            {
                // Without an operation, INC is added to the first byte of the range only, in a copy,
                // so the answer and its saved response keep the panel's byte. Byte arithmetic wraps
                // silently, so 0xFF plus 1 gives 0x00.
                data = (byte[])data.Clone();
                data[bytePos]+= Convert.ToByte(inc);

                // The answer covers length bytes starting at bytePos, as uppercase hex. For
                // example, data { 0x05, 0x10 } with bytePos 0, length 2 and INC 1 gives "0610".
                return ByteArray2Hex(data, bytePos, length);
            }
        }

        // call a method that needs operations befor send to the device
        // simply it's for translation purposes
        private byte[] Memory2HwDataOperation(string data, string operation)
        {
            if (operation != "")
            {
                object[] arg = { data, new byte[1] };
                // Same reflection convention as on the read side: the invoked method fills arg[1]
                // with the bytes. The one-byte array passed in is only a placeholder that it
                // replaces or fills.
                device.GetType().InvokeMember(operation, BindingFlags.InvokeMethod, null, null, arg);

                return (byte[])arg[1];
            }
            else
                return String2ByteArray(data);

        }

      // join two arrays 
        public static byte[] AddArrays(byte[] arr1, byte[] arr2)
        {
            // The result is arr1 followed by arr2. Both must be non-null, because ProcessCommands
            // and WriteOneCommand seed their first chunk separately rather than passing null here.
            byte[] all = new byte[arr1.Length + arr2.Length];
            Array.Copy(arr1, 0, all, 0, arr1.Length);
            Array.Copy(arr2, 0, all, arr1.Length, arr2.Length);
            return all;
        }

      // convert bytes array to hex string values
        public static string ByteArray2Hex(byte[] inarr, int pos, int size)
        {
            // Each byte becomes exactly two digits, so { 0x0A, 0xFF } with pos 0 and size 2 gives
            // "0AFF". Uppercasing matters because callers compare the result with configured
            // strings. ValidateAnswer and the VERSIONING match compare case-sensitively.
            string str = "";
            string val = "";
            for (int i = pos; i < pos + size; i++)
            {
                val = Convert.ToString(inarr[i], 16);
                if (val.Length == 1)
                    val = "0" + val;
                str += val;
            }
            return str.ToUpper();
        }

      // get the right configuration to read on it
        // this configuration for reading write and addftionalvalues
        private XmlDocument GetRightConfig(int type)
        {
            // Type codes shared by the pre- and post-operation steps: 0 read, 1 write, 2 log, 3
            // time. Any other code falls back to the read config.
            switch (type)
            {
                case 0:
                    return readConfig;

                case 1:
                    return writeConfig;
                case 2:
                    return logConfig;
                case 3:
                    return timeConfig;

                default:
                    return readConfig;
            }
        }

      // validate reading from the device to with the known values
        private bool ValidateAnswer(byte[] res, XmlNode nodeCmd)
        {
            // A command without OKVALUE accepts any non-null response. When OKVALUE is present,
            // OKBYTE must also be present and numeric.
            if (nodeCmd.Attributes["OKVALUE"] == null)
                return true;
            string value = nodeCmd.Attributes["OKVALUE"].Value;
            int pos = int.Parse(nodeCmd.Attributes["OKBYTE"].Value);

            // Only one byte is checked, and the comparison is case-sensitive against two uppercase
            // digits. For example, OKVALUE "06" matches a response byte 0x06, but "6" never
            // matches.
            return (ByteArray2Hex(res, pos, 1) == value);
        }

      // with retry
        private byte[] CommunicateWithDevice(byte[] commandArgument, XmlNode validationNode, ref bool validAnswer)
        {
            byte[] res = null;
            int count = 0;
            // Each attempt sends the whole command again. The loop ends early at the first
            // non-null response that passes ValidateAnswer. After RetryCount failures, res holds
            // whatever the last attempt returned.
            while (count < RetryCount)
            {
                res = device.SendCommand(commandArgument);

                if (res != null)
                {
                    // validate answer
                    if (ValidateAnswer(res, validationNode))
                        break;
                }
                count++;
            }
            // The validity flag is worked out again from the final response. The caller therefore
            // gets the last response even when it was refused, with validAnswer telling whether it
            // passed.
            if (res == null)
                validAnswer = false;
            else
                if (ValidateAnswer(res, validationNode))
                    validAnswer = true;
                else
                    validAnswer = false;

            return res;
        }

        /// <summary>
        /// Returns false as soon as any pre-operation command is refused, so later commands and the
        /// versioning step are skipped. Commands run in document order, which lets earlier SAVEAS
        /// responses feed the VERSIONING lookup below.
        /// </summary>
        bool ProcessPreOperations(int type)
        {
            XmlDocument config = GetRightConfig(type);
            foreach (XmlNode commandNode in config.LastChild.SelectNodes("PREOPERATIONS/OPERATION"))
            {
                // the first is the command
                foreach (XmlNode cmdNode in commandNode.SelectNodes("COMMANDS/COMMAND"))
                // to made for loop on all commands
                {
                    // data sent to the device
                    byte[] commandArgument = String2ByteArray(cmdNode.Attributes["BYTES"].Value);


                    // additional value as phone number
                    // to complete command with phone number
                    string addValueTo = "";
                    if (cmdNode.Attributes["ADDITION"] != null)
                        addValueTo = cmdNode.Attributes["ADDITION"].Value;

                    string operation = "";
                    // read the additional operation to complete the command on one byte
                    // this needed when we need to turn a bit on or off in a byte
                    if (cmdNode.Attributes["ADDITIONOPERATION"] != null)
                        operation = cmdNode.Attributes["ADDITIONOPERATION"].Value;

                    // read additional value node by id from the node
                    if (addValueTo != "")
                    {
                        // The ADDITION id must match a PARAM in the additional values. Otherwise
                        // SelectSingleNode returns null and this line throws. The value is
                        // translated through ADDITIONOPERATION, if any, before being appended.
                        string addTo = AdditionalValues.LastChild.SelectSingleNode(string.Format("PARAM[@ID='{0}']", addValueTo)).Attributes["VALUE"].Value;
                        // complete the command
                        commandArgument = AddArrays(commandArgument, this.Memory2HwDataOperation(addTo, operation));
                    }

                    // send command
                    bool valid = false;
                    byte[] res = this.CommunicateWithDevice(commandArgument, cmdNode, ref valid);

                    if (!valid)
                        return false;

                    // A later command with the same SAVEAS name replaces the earlier response. The
                    // dictionary lives for the whole object, so values survive into later
                    // operations.
                    if (cmdNode.Attributes["SAVEAS"] != null)
                        if (SavedResponses.ContainsKey(cmdNode.Attributes["SAVEAS"].Value))
                            SavedResponses[cmdNode.Attributes["SAVEAS"].Value] = res;
                        else
                            SavedResponses.Add(cmdNode.Attributes["SAVEAS"].Value, res);
                }
            }

            XmlNode versioningNode = config.LastChild.SelectSingleNode("PREOPERATIONS/VERSIONING");
            if (versioningNode != null)
            {
                // The version key is LENGTH bytes from BYTE in a saved response, rendered as
                // uppercase hex. For example, a saved response { 0x00, 0x01, 0x02 } with BYTE 1
                // and LENGTH 2 gives "0102". SAVEDDATA must name a response already saved, or the
                // dictionary lookup throws.
                string v = ByteArray2Hex(SavedResponses[versioningNode.Attributes["SAVEDDATA"].Value], int.Parse(versioningNode.Attributes["BYTE"].Value), int.Parse(versioningNode.Attributes["LENGTH"].Value));
                foreach (XmlNode versionNode in versioningNode.SelectNodes("VERSION"))
                {
                    if (v == versionNode.Attributes["VALUE"].Value)
                    {
                        // On a match, the whole config root is swapped for the root of the named
                        // file. The swap happens on the same document object the field refers to,
                        // so the caller and later calls run on the versioned config. If several
                        // VERSION entries match, each one replaces the root in turn.
                        string file = BasePath + @"readwrite\" + versionNode.Attributes["FILE"].Value;

                        XmlDocument xDoc = new XmlDocument();
                        xDoc.Load(file);

                        XmlNode oldNode = config.LastChild;
                        XmlNode impNode = config.ImportNode(xDoc.LastChild, true);
                        config.ReplaceChild(impNode, oldNode);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Post-operation responses and their validity are ignored. Nothing here can make the
        /// calling operation fail, and SAVEAS is not read on this path.
        /// </summary>
        void ProcessPostOperations(int type)
        {
            XmlDocument config = GetRightConfig(type);
            foreach (XmlNode commandNode in config.LastChild.SelectNodes("POSTOPERATIONS/OPERATION"))
            // the first is the command
            {
                foreach (XmlNode cmdNode in commandNode.SelectNodes("COMMANDS/COMMAND"))
                // to made for loop on all commands
                {
                    // data sent to the device
                    byte[] commandArgument = String2ByteArray(cmdNode.Attributes["BYTES"].Value);

                    // send command
                    bool valid = false;
                    this.CommunicateWithDevice(commandArgument, cmdNode, ref valid);
                }
            }
        }
        /// <summary>
        /// Sends every COMMAND of an element in order and returns all their responses joined
        /// together. For example, responses { 0x01 } and { 0x02, 0x03 } give { 0x01, 0x02, 0x03 }.
        /// Returns null when a command is refused, and also when the element has no commands.
        /// </summary>
        byte[] ProcessCommands(XmlNode srcRoot)
        {
            byte[] res = null;
            foreach (XmlNode nodeCommand in srcRoot.SelectNodes("COMMANDS/COMMAND"))
            {
                byte[] commandArgument = String2ByteArray(nodeCommand.Attributes["BYTES"].Value);

                // additional value as phone number
                // to complete command with phone number
                string addValueTo = "";
                if (nodeCommand.Attributes["ADDITION"] != null)
                    addValueTo = nodeCommand.Attributes["ADDITION"].Value;

                string operation = "";
                // read the additional operation to complete the command on one byte
                // this needed when we need to turn a bit on or off in a byte
                if (nodeCommand.Attributes["ADDITIONOPERATION"] != null)
                    operation = nodeCommand.Attributes["ADDITIONOPERATION"].Value;

                // read additional value node by id from the node
                if (addValueTo != "")
                {
                    string addTo = AdditionalValues.LastChild.SelectSingleNode(string.Format("PARAM[@ID='{0}']", addValueTo)).Attributes["VALUE"].Value;

                    // complete the command
                    commandArgument = AddArrays(commandArgument, this.Memory2HwDataOperation(addTo, operation));
                }

                // send command and check response and retry if refused
                bool valid = false;
                byte[] r = this.CommunicateWithDevice(commandArgument, nodeCommand, ref valid);
                if (!valid)
                    return null;

                // The first response seeds the buffer so AddArrays never receives null. Property
                // BYTE offsets therefore count across all of an element's responses.
                if (res == null)
                    res = r;
                else
                    res = AddArrays(res, r);

                // get SaveAs command parameter
                string saveas = "";
                if (nodeCommand.Attributes["SAVEAS"] != null)
                    saveas = nodeCommand.Attributes["SAVEAS"].Value;
                // if SaveAs have been used, save response to SaveasResponseArrays
                if (saveas != "")
                {
                    if (SavedResponses.ContainsKey(saveas))
                        SavedResponses[saveas] = r;
                    else
                        SavedResponses.Add(saveas, r);
                }
            }
            return res;
        }

        /// <summary>
        /// Builds a PROPERTIES child under destRoot with one PROPERTY per configured property. Its
        /// ID is copied and its VALUE is derived from the element's combined response bytes.
        /// </summary>
        private void AddProperties(XmlNode srcRoot, XmlNode destRoot, byte[] data)
        {
            XmlNode propertyNodes = destRoot.OwnerDocument.CreateNode(XmlNodeType.Element, "PROPERTIES", "");
            destRoot.AppendChild(propertyNodes);

            foreach (XmlNode propertyNode in srcRoot.SelectNodes("PROPERTIES/PROPERTY"))
            {
                XmlNode property = destRoot.OwnerDocument.CreateNode(XmlNodeType.Element, "PROPERTY", "");
                propertyNodes.AppendChild(property);
                XmlAttribute attr = destRoot.OwnerDocument.CreateAttribute("ID");
                property.Attributes.Append(attr);
                attr.Value = propertyNode.Attributes["ID"].Value;
                XmlAttribute attr1 = destRoot.OwnerDocument.CreateAttribute("VALUE");
                property.Attributes.Append(attr1);

                int bytepos = int.Parse(propertyNode.Attributes["BYTE"].Value);

                int length;
                if (propertyNode.Attributes["LENGTH"] != null)
                    length = int.Parse(propertyNode.Attributes["LENGTH"].Value);
                else
                    length = data.Length - bytepos;

                string operation = "";
                if (propertyNode.Attributes["OPERATION"] != null)
                    operation = propertyNode.Attributes["OPERATION"].Value;

                int inc = 0;
                if (propertyNode.Attributes["INC"] != null)
                    inc = int.Parse(propertyNode.Attributes["INC"].Value);

                if (propertyNode.Attributes["MASK"] != null)
                {
                    // A masked property uses only the single byte at BYTE. For example, byte 0xB4
                    // with MASK "F0" gives 0xB0, and SHIFT -4 then gives 0x0B, output as "0B". A
                    // positive shift that pushes the value past 255 makes Convert.ToByte throw
                    // OverflowException.
                    byte val = Convert.ToByte(data[bytepos] & Convert.ToByte(propertyNode.Attributes["MASK"].Value, 16));
                    int shift = 0;
                    if (propertyNode.Attributes["SHIFT"] != null)
                    {
                        shift = int.Parse(propertyNode.Attributes["SHIFT"].Value);
                        if (shift < 0)
                        {
                            shift = -shift;
                            val = Convert.ToByte(val >> shift);
                        }
                        else
                            val = Convert.ToByte(val << shift);
                    }
                    byte[] maskResult = { val };

                    // The masked byte is wrapped in a one-byte array so the same
                    // translate-or-increment path as unmasked properties can run on position 0.
                    attr1.Value = Hw2MemoryDataOperation(maskResult, 0, 1, operation, inc);
                }
                else
                    attr1.Value = Hw2MemoryDataOperation(data, bytepos, length, operation, inc);
            }
        }

        /// <summary>
        /// An element with CONDITIONBYTE is included only when the named slice of a saved response
        /// equals CONDITIONVALUE, ignoring case. CONDITIONSAVEDDATA must name a response saved by
        /// an earlier command, so the conditioning command has to run before this element.
        /// </summary>
        private bool ConditionOk(XmlNode node)
        {
            if (node.Attributes["CONDITIONBYTE"] == null)
                return true;
            else
            {
                string value = ByteArray2Hex(SavedResponses[node.Attributes["CONDITIONSAVEDDATA"].Value],
                    int.Parse(node.Attributes["CONDITIONBYTE"].Value), int.Parse(node.Attributes["CONDITIONLENGTH"].Value));
                string ovalue = (node.Attributes["CONDITIONVALUE"].Value);
                return (value.ToUpper() == ovalue.ToUpper());
            }
        }


        /// <summary>
        /// With destNode null this is the top level. The first included element becomes the
        /// document root and is returned in place of an ELEMENTS wrapper. Null when the device
        /// refused a command.
        /// </summary>
        private XmlNode GetSubElements(XmlNode srcRoot, XmlDocument destDoc, XmlNode destNode)
        {
            // At the top level (destNode null), this wrapper is never attached to the document. It
            // is returned only if no element passes its condition, in which case the caller makes
            // the empty ELEMENTS the document root.
            XmlNode subNodes = destDoc.CreateNode(XmlNodeType.Element, "ELEMENTS", "");
            if (destNode != null)
                destNode.AppendChild(subNodes);
            foreach (XmlNode nodeElement in srcRoot.SelectNodes("ELEMENT"))
            {
                if (!ConditionOk(nodeElement))
                    continue;

                XmlNode nodeSubElement = destDoc.CreateNode(XmlNodeType.Element, "ELEMENT", "");
                XmlAttribute attr1 = destDoc.CreateAttribute("ID");
                attr1.Value = nodeElement.Attributes["ID"].Value;
                nodeSubElement.Attributes.Append(attr1);

                // to be added add first node as no new element is inserted to the tree,
                // just field values are added to documents
                if (destNode != null)
                    subNodes.AppendChild(nodeSubElement);
                else
                {
                    // modify subNodes to output Node
                    destDoc.AppendChild(nodeSubElement);
                    // From here on subNodes is the first included element, and that is what gets
                    // returned as the root. XMLVERSION is copied from the root of the source
                    // config, which must carry that attribute.
                    subNodes = nodeSubElement;

                    // add xml version attr
                    XmlAttribute attr2 = destDoc.CreateAttribute("XMLVERSION");
                    // get version from configuration
                    attr2.Value = srcRoot.OwnerDocument.LastChild.Attributes["XMLVERSION"].Value;
                    nodeSubElement.Attributes.Append(attr2);
                }

                // Commands run in document order while the tree is built. SAVEAS responses from
                // earlier elements are therefore available to the ConditionOk checks of later
                // elements and of nested ones.
                byte[] everything = this.ProcessCommands(nodeElement);
                // A command the device refused fails the whole read.
                if (everything == null && nodeElement.SelectSingleNode("COMMANDS/COMMAND") != null)
                    return null;

                //Add properties
                AddProperties(nodeElement, nodeSubElement, everything);

                // An element with OPERATION must also name a PROPERTY whose ID was produced just
                // above. Otherwise SelectSingleNode returns null and this throws.
                if (nodeElement.Attributes["OPERATION"] != null)
                {
                    string id = nodeElement.Attributes["PROPERTY"].Value;
                    string val = nodeSubElement.SelectSingleNode("PROPERTIES/PROPERTY[@ID='" + id + "']").Attributes["VALUE"].Value;
                    ProcessElementOperation(nodeSubElement, nodeElement.Attributes["OPERATION"].Value, val);
                }

                XmlNode elementnodes = nodeElement.SelectSingleNode("ELEMENTS");
                if (elementnodes != null)
                {
                    // Nested ELEMENTS are processed recursively under the new element. A refusal
                    // anywhere deeper propagates up as null and aborts the whole read.
                    XmlNode subElements = GetSubElements(elementnodes, destDoc, nodeSubElement);
                    if (subElements == null)
                        return null;
                    nodeSubElement.AppendChild(subElements);
                }
            }
            return subNodes;
        }

        /// <summary>
        /// Replaces the output element's ID with whatever the named device method writes into
        /// arg[1] as a by-ref result, given the property value in arg[0].
        /// </summary>
        private void ProcessElementOperation(XmlNode node, string operation, string propertyValue)
        {
            string ph = "";
            object[] arg = { propertyValue, ph };
            device.GetType().InvokeMember(operation, BindingFlags.InvokeMethod, null, null, arg);

            // The replacement has to happen after AddProperties, because the property value it
            // reads was produced there.
            node.Attributes["ID"].Value = arg[1].ToString();
        }

      // to read from device and put result on xml document
        public XmlDocument ProcessReading()
        {
            // Order matters: connection check, pre-operations, then BASES setup, element tree, and
            // post-operations. Post-operations run only when the whole read succeeded, because
            // every earlier failure returns null.
            if (!device.IsConnected)
                return null;

            if (!this.ProcessPreOperations(0))
                return null;

            // The read config root must contain an ELEMENTS node, or the attribute access below
            // throws.
            XmlNode readElementNode = readConfig.LastChild.SelectSingleNode("ELEMENTS");

            if (readElementNode.Attributes != null && readElementNode.Attributes["BASES"] != null)
                device.InitBases(readElementNode.Attributes["BASES"].Value);

            XmlDocument document = new XmlDocument();
            XmlNode root = GetSubElements(readConfig.LastChild.SelectSingleNode("ELEMENTS"), document, null);
            if (root == null)
                return null;
            // Appending the root here finishes the document in the case where GetSubElements
            // returned an unattached ELEMENTS node.
            document.AppendChild(root);

            this.ProcessPostOperations(0);
            return document;
        }

        /// <summary>
        /// Builds one command from its BYTE nodes, in document order, sends it, and returns whether
        /// the device accepted it.
        /// </summary>
        bool WriteOneCommand(XmlNode nodeCommand, XmlDocument inDoc)
        {
            byte[] commandArgument = null;

            // Each BYTE contributes one chunk of bytes. Its text comes from VALUE; a clock
            // attribute overrides it, ADDITION appends to it, MASKS overrides all of these, and
            // only when the text is still empty is it read from the input document at XPATH.
            foreach (XmlNode nodeByte in nodeCommand.SelectNodes("BYTES/BYTE"))
            {
                string atext = "";
                string addTo = "";
                string xpath = "";
                string leng = "";
                string pos = "";
                string inc = "0";
                string operation = "";
                string def = "";

                if (nodeByte.Attributes["INC"] != null)
                    inc = nodeByte.Attributes["INC"].Value;

                int incv = int.Parse(inc);

                if (nodeByte.Attributes["VALUE"] != null)
                    atext = nodeByte.Attributes["VALUE"].Value;

                if (nodeByte.Attributes["XPATH"] != null)
                    xpath = nodeByte.Attributes["XPATH"].Value;
                if (nodeByte.Attributes["OPERATION"] != null)
                    operation = nodeByte.Attributes["OPERATION"].Value;

                if (nodeByte.Attributes["LENGTH"] != null)
                    leng = nodeByte.Attributes["LENGTH"].Value;

                if (nodeByte.Attributes["POS"] != null)
                    pos = nodeByte.Attributes["POS"].Value;

                if (nodeByte.Attributes["DEFAULT"] != null)
                    def = nodeByte.Attributes["DEFAULT"].Value;

                // Clock fields are written as the plain hex of the number, not BCD. For example,
                // hour 15 with INC 0 gives "f", which is padded to "0f" below and sent as 0x0F.
                // When several clock attributes are present, the last one checked wins.
                if (nodeByte.Attributes["YEAR"] != null)
                    atext = Convert.ToString(DateTime.Now.Year + incv, 16);

                if (nodeByte.Attributes["MONTH"] != null)
                    atext = Convert.ToString(DateTime.Now.Month + incv, 16);

                if (nodeByte.Attributes["DAY"] != null)
                    atext = Convert.ToString(DateTime.Now.Day + incv, 16);

                if (nodeByte.Attributes["HOUR"] != null)
                    atext = Convert.ToString(DateTime.Now.Hour + incv, 16);

                if (nodeByte.Attributes["MINUTES"] != null)
                    atext = Convert.ToString(DateTime.Now.Minute + incv, 16);

                if (nodeByte.Attributes["SECONDS"] != null)
                    atext = Convert.ToString(DateTime.Now.Second + incv, 16);

                // additional value as phone number
                // to complete command with phone number
                if (nodeByte.Attributes["ADDITION"] != null)
                    addTo = nodeByte.Attributes["ADDITION"].Value;

                // read additional value node by id from the node

                if (addTo != "")
                {
                    atext = atext + AdditionalValues.LastChild.SelectSingleNode(string.Format("PARAM[@ID='{0}']", addTo)).Attributes["VALUE"].Value;
                }

                // Each MASK reads a value from the input document, optionally translates it,
                // shifts it, and adds it into one byte. For example, "1" with SHIFT 4 gives 0x10,
                // plus "3" with no shift gives 0x03, so the result is "13". The byte sum wraps
                // past 0xFF.
                if (nodeByte.SelectSingleNode("MASKS/MASK") != null)
                {
                    byte defr = 0;
                    foreach (XmlNode maskNode in nodeByte.SelectNodes("MASKS/MASK"))
                    {
                        string maskXPath = maskNode.Attributes["XPATH"].Value;
                        // A mask's XPATH must select a node with VALUE in the input document.
                        // Otherwise this throws, and unlike the plain XPATH read below there is no
                        // DEFAULT fallback.
                        string maskValue = inDoc.LastChild.SelectSingleNode(maskXPath).Attributes["VALUE"].Value;
                        byte maskValuebyte;
                        if (maskNode.Attributes["OPERATION"] != null)
                            maskValuebyte = this.Memory2HwDataOperation(maskValue, maskNode.Attributes["OPERATION"].Value)[0];
                        else
                            maskValuebyte = Convert.ToByte(maskValue, 16);

                        //shift
                        int shift = 0;
                        if (maskNode.Attributes["SHIFT"] != null)
                        {
                            shift = int.Parse(maskNode.Attributes["SHIFT"].Value);
                            if (shift < 0)
                            {
                                shift = -shift;
                                maskValuebyte = Convert.ToByte(maskValuebyte >> shift);
                            }
                            else
                                maskValuebyte = Convert.ToByte(maskValuebyte << shift);
                        }

                        defr += maskValuebyte;
                    }
                    atext = defr.ToString("x2");

                }

                if (atext == "")
                {
                    // read from xml document
                    try
                    {
                        // Any failure here falls back to DEFAULT. This includes a missing node or
                        // attribute, a non-hex value, and INC pushing the value outside 0–255,
                        // which makes Convert.ToByte throw.
                        atext = inDoc.LastChild.SelectSingleNode(xpath).Attributes["VALUE"].Value;
                        // Added to support TIME setting with given addition in bytes
                        if (incv != 0)
                        {
                            byte hex = Convert.ToByte((Convert.ToInt32(atext, 16) + incv));
                            atext = Convert.ToString(hex, 16);
                        }

                    }
                    catch
                    {
                        // if no value specified or if a day,month,hours or minutes are not sepcified
                        // use default values
                        atext = def;
                    }
                }

                // this to make the value length is 2 bytes so convert can work
                if (atext.Length % 2 == 1)
                    atext = "0" + atext;

                // POS is parsed but not used later in this method.
                int posb;
                if (pos == "")
                    posb = 0;
                else
                    posb = int.Parse(pos);

                byte[] res = this.Memory2HwDataOperation(atext, operation);

                int le;
                if (leng == "")
                    le = res.Length;
                else
                    le = int.Parse(leng);

                // A LENGTH longer than the converted bytes pads with trailing zero bytes. For
                // example, { 0x12 } with LENGTH 3 becomes { 0x12, 0x00, 0x00 }. A shorter LENGTH
                // leaves the bytes untouched, and the loop runs at most once.
                while (le > res.Length)
                {
                    byte[] all2 = new byte[le];
                    Array.Copy(res, 0, all2, 0, res.Length);
                    res = all2;
                }

                if (commandArgument == null)
                    commandArgument = res;
                else
                    commandArgument = AddArrays(commandArgument, res);

            }

            bool validAnswer = false;            
            byte[] result = this.CommunicateWithDevice(commandArgument, nodeCommand, ref validAnswer);           

            string saveas = "";
            if (nodeCommand.Attributes["SAVEAS"] != null)
                saveas = nodeCommand.Attributes["SAVEAS"].Value;

            // The response is saved even when it was refused, so a later reader may find a refused
            // or null response under this name.
            if (saveas != "")
            {
                if (SavedResponses.ContainsKey(saveas))
                    SavedResponses[saveas] = result;
                else
                    SavedResponses.Add(saveas, result);
            }
            return validAnswer;
        }

        /// <summary>
        /// Formats a sent/received pair as text, with each byte in lowercase hex followed by ";".
        /// The "00" format has no effect on a string argument, so single-digit bytes are not
        /// padded: 0x05 shows as "5;".
        /// </summary>
        string DisplayComm(byte[] command, byte[] result)
        {
            StringBuilder str = new StringBuilder((command.Length+result.Length) * 2);
            str.Append("send:");
            foreach (byte s in command)
                str.Append(string.Format("{0:00};", Convert.ToString(s, 16)));

            str.Append("receviced:");
            foreach (byte s in result)
                str.Append(string.Format("{0:00};", Convert.ToString(s, 16)));

            return str.ToString()+"\n";
        }

        /// <summary>
        /// A write operation without CONDITIONXPATH always runs. With it, the operation runs only
        /// when that XPath selects something under the input document's root.
        /// </summary>
        private bool ConditionXPath(XmlNode writeNode, XmlDocument inDoc)
        {
            if (writeNode.Attributes["CONDITIONXPATH"] == null)
                return true;

            return (inDoc.LastChild.SelectSingleNode(writeNode.Attributes["CONDITIONXPATH"].Value)!=null);
        }
      // write to device from xml document
        public bool ProcessWriting(XmlDocument inDoc)
        {
            // Write operations run in config order and stop at the first refusal. After a refusal,
            // post-operations are skipped and the earlier writes stay applied on the device.
            if (!device.IsConnected)
                return false;

            if (!ProcessPreOperations(1))
                return false;

            foreach (XmlNode nodeCommand in writeConfig.LastChild.SelectNodes("WRITEOPERATIONS/WRITEOPERATION"))
            {
                if (!ConditionXPath(nodeCommand, inDoc))
                    continue;

                if (!WriteOneCommand(nodeCommand, inDoc))
                    return false;
            }

            this.ProcessPostOperations(1);
            return true;
        }

      // to write the time
        public bool ProcessTime(XmlDocument inDoc)
        {
            // Uses the time config's SETOPERATIONS with the same per-byte rules as writing, so
            // clock attributes take their values from the local clock at build time. Stops at the
            // first refused command.
            if (!device.IsConnected)
                return false;

            if (!ProcessPreOperations(3))
                return false;

            foreach (XmlNode nodeCommand in timeConfig.LastChild.SelectNodes("SETOPERATIONS/OPERATION"))
            {
                if (!WriteOneCommand(nodeCommand, inDoc))
                    return false;
            }

            this.ProcessPostOperations(3);
            return true;
        }

      // get the logs from the device through the configured log function
        public string ProcessLog()
        {
            if (!device.IsConnected)
                return null;

            if (!ProcessPreOperations(2))
                return null;

            StringBuilder builder = new StringBuilder();

            // The log config's root must contain LOGOPERATIONS with LOG_FUNCTION. That method is
            // invoked without an instance and receives the device and a StringBuilder that it
            // fills.
            string methodName = logConfig.LastChild.SelectSingleNode("LOGOPERATIONS").Attributes["LOG_FUNCTION"].Value;
            object[] arg = new object[2];
            arg[0] = this.device;
            arg[1] = builder;

            device.GetType().InvokeMember(methodName, BindingFlags.InvokeMethod, null, null, arg);

            // Post-operations run after the log method returns; an exception thrown from the
            // invoked method skips them.
            ProcessPostOperations(2);
            return builder.ToString();
        }

      // disconnect from the device
        public void Disconnect()
        {
            if (device != null) { device.Disconnect(); }
        }
      // connect to the device, disconnecting first
        public bool Connect()
        {
            try
            {
                // Any error from disconnecting is swallowed so the connection attempt still takes
                // place.
                Disconnect();                
            }
            catch { }
            // Only OK counts as connected. Every other status gives false.
            return (device.Connect(connectionProperties) == Medias.CommunicationStatus.OK);
        }

        // implement at the beginning... not used now...
        private static string GetUnicodeValue(string s)
        {
            // Produces the UTF-16 little-endian bytes of the text as hex. For example, "A" gives
            // "4100".
            byte[] bytes = Encoding.UTF8.GetBytes(s);
            byte[] targetBytes = System.Text.Encoding.Convert(System.Text.Encoding.UTF8, System.Text.Encoding.Unicode, bytes);
            return ByteArray2Hex(targetBytes, 0, targetBytes.Length);
        }
    }
}
