/*
 * Provides a device link that records every frame a driver sends and answers each one through a
 * replaceable function. Attach wires it into a driver through its private media field. Create and
 * Hex build drivers and frames for the tests.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using Devices;
using Medias;

namespace Tests
{
    // A link for the tests: records each frame a driver sends and answers through a function.
    class TestLink : TTMedia
    {
        public readonly List<byte[]> Sent = new List<byte[]>();
        /// <summary>
        /// By default there is no answer, so every read returns null until a test assigns its own
        /// function.
        /// </summary>
        public Func<byte[], byte[]> Answer = c => null;
        byte[] pending;

        public override event EventHandler OnConnected;
        public override event EventHandler OnSent;
        public override event EventHandler OnDisconnected;
        public override event ErrorOccuredEvent OnError;

        public override CommunicationStatus Connect(XmlDocument connectionProperties) { isConnected = true; return CommunicationStatus.OK; }
        public override void Disconnect() { isConnected = false; }
        public override byte[] SendCommand(byte[] command, int timeout) { Sent.Add(command); return Answer(command); }
        public override void SendCommandNoResponse(byte[] command) { Sent.Add(command); }
        /// <summary>
        /// The answer is worked out at send time and held until JustReadResult collects it.
        /// </summary>
        public override void JustSendCommand(byte[] command, int timeout) { Sent.Add(command); pending = Answer(command); }
        /// <summary>
        /// The held answer is returned once and then cleared, so a second read without a new send
        /// gets null.
        /// </summary>
        public override byte[] JustReadResult(int timeout) { byte[] r = pending; pending = null; return r; }

        // Puts the link under a driver, as its Connect would put a real one.
        public static TestLink Attach(TTDevice device)
        {
            var link = new TestLink();
            // The private media field is set by reflection, and IsConnected is set directly, so no
            // Connect on a real link is needed.
            typeof(TTDevice).GetField("media", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(device, link);
            device.IsConnected = true;
            return link;
        }

        public static TTDevice Create(string type)
        {
            // Passing true lets Activator use a non-public parameterless constructor of the named
            // type in the Devices namespace.
            return (TTDevice)Activator.CreateInstance(typeof(TTDevice).Assembly.GetType("Devices." + type), true);
        }

        public static byte[] Hex(string hex)
        {
            // Spaces are stripped first, so frames can be written in groups such as "01 02 0A".
            return ReadWrite.TTMemoryOperations.String2ByteArray(hex.Replace(" ", ""));
        }
    }
}
