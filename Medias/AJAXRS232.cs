/*
 * Talks to a device over a serial port using length-prefixed frames. PutWrapper adds the device
 * type byte and a two-byte length to each outgoing command. port_DataReceived assembles incoming
 * bytes on the port's event thread, RemoveWrapper strips them to their payload, and the result is
 * pushed onto the shared Responses stack. SendCommand and JustSendCommand first empty that stack
 * and then write the frame; SendCommand, or a later JustReadResult, then polls the stack through
 * GetFromStack. Connect must succeed before any send, because the device type byte and the port
 * settings come from the connection XML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.IO.Ports;
using System.Threading;
using System.Collections;

namespace Medias
{

    public class AJAXRS232 : TTMedia
    {

        /// <summary>
        /// Its settings are set twice: ConnectToPort replaces the constructor's 2000 ms timeouts
        /// with a 50 ms read timeout and an unlimited write timeout.
        /// </summary>
        protected SerialPort port;
        /// <summary>
        /// Shared between the port event thread, which pushes decoded payloads, and the caller's
        /// thread, which pops or clears them; every access locks the stack object itself.
        /// </summary>
        Stack<byte[]> Responses;
        /// <summary>
        /// Set from the DEVICETYPE attribute in ConnectToPort and written as the first byte of
        /// every outgoing frame.
        /// </summary>
        private byte deviceType;
        private byte[] midResult;
        List<byte> errors = new List<byte>{ 0, 0xf3, 0xf5, 0xf7, 0xfd, 0xff };
        /// <summary>
        /// GetFromStack checks the stack every WaitPause ms for at most WaitTimeOut ms, about 2000
        /// / 10 = 200 checks, before it returns null; the timeout arguments of the public methods
        /// do not change this.
        /// </summary>
        int WaitTimeOut = 2000; // мсек
        int WaitPause = 10; //мсек
        public override event EventHandler OnConnected;
        public override event EventHandler OnSent;
        public override event EventHandler OnDisconnected;
        private event ErrorOccuredEvent _OnError;
        public override event ErrorOccuredEvent OnError
        {
            add { _OnError += value; }
            remove { _OnError -= value; }
        }
        public AJAXRS232()
        {
            //свойства порта
            port = new SerialPort();
            port.DataReceived += new SerialDataReceivedEventHandler(port_DataReceived);
            port.ReadTimeout = 2000;
            port.WriteTimeout = 2000;
            Responses = new Stack<byte[]>();
        }
        
        /// <summary>
        /// Prints the direction label in upper case, then the bytes as unbroken two-digit
        /// upper-case hex; for example, {0x0A, 0xFF} prints 0AFF.
        /// </summary>
        private void OutputConsole(string dir, byte[] buffer)
        {
            Console.WriteLine(dir.ToUpper());
            foreach (byte b in buffer)
            {
                Console.Write(b.ToString("x2").ToUpper());
            }
            Console.WriteLine();
        }
        /// <summary>
        /// Runs on the serial port's event thread; chunks are held in midResult and joined until
        /// the frame is whole: its 4-byte header, then as many bytes as bytes 2 and 3 give.
        /// </summary>
        void port_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            byte[] readBuffer = new byte[4096];
            // Read returns whatever has arrived, up to 4096 bytes, so one event may carry only
            // part of a frame; dataBuffer is trimmed to the count actually read.
            int length = port.Read(readBuffer, 0, readBuffer.Length);
            byte[] dataBuffer = new byte[length];
            Array.Copy(readBuffer, dataBuffer, length);

            byte[] joined = midResult == null ? dataBuffer : midResult.Concat(dataBuffer).ToArray();
            // A frame whose header or payload has not all come in waits for more data.
            if (joined.Length < 4 || joined.Length < 4 + BitConverter.ToInt16(joined, 2))
            {
                // Example: on a little-endian machine, a header 07 00 03 00 declares 3 payload
                // bytes, so the frame is complete only at 7 bytes; if only 5 have arrived, they
                // are stored here for the next event.
                var list1 = new List<byte>();
                if (midResult != null)
                {
                    list1.AddRange(midResult);
                }
                list1.AddRange(dataBuffer);
                midResult = list1.ToArray();
            }
            else
            {
                // The stored head and the new chunk are merged into one frame, and midResult is
                // cleared so the next frame starts empty; bytes beyond the declared length stay on
                // the end of this frame.
                if (midResult != null)
                {
                    var list1 = new List<byte>();
                    list1.AddRange(midResult);
                    list1.AddRange(dataBuffer);
                    dataBuffer = list1.ToArray();
                    midResult = null;
                }
                // A frame that RemoveWrapper rejects is dropped without notice, so a waiting
                // caller sees no reply and GetFromStack returns null after its wait.
                dataBuffer=RemoveWrapper(dataBuffer);
                if (dataBuffer != null)
                {
                    lock (Responses)
                    {
                        Responses.Push(dataBuffer);
                    }
                }
            }

        }

        private CommunicationStatus ConnectToPort(System.Xml.XmlDocument connectionProperties)
        {
            // Every setting is an attribute of the XML's last child; a missing attribute throws
            // here, before the port is opened.
            port.PortName = connectionProperties.LastChild.Attributes["COM"].Value;
            switch (connectionProperties.LastChild.Attributes["PARITY"].Value)
            {
                case "Space":
                    port.Parity = Parity.Space;
                    break;
                case "None":
                    port.Parity = Parity.None;
                    break;
                case "Odd":
                    port.Parity = Parity.Odd;
                    break;
                case "Even":
                    port.Parity = Parity.Even;
                    break;
                case "Mark":
                    port.Parity = Parity.Mark;
                    break;
                default:
                    port.Parity = Parity.None;
                    break;
            }

            // DTR and RTS stay low, and DiscardNull is off so that 0x00 bytes, such as the high
            // byte of a short length, reach port_DataReceived.
            port.DtrEnable = false;
            port.DiscardNull = false;
            port.RtsEnable = false;

            port.BaudRate = Convert.ToInt32(connectionProperties.LastChild.Attributes["BAUDRATE"].Value);
            port.DataBits = Convert.ToInt32(connectionProperties.LastChild.Attributes["DATABITS"].Value);
            // byte.Parse accepts only 0 to 255; any other value throws before the port is opened.
            deviceType = byte.Parse(connectionProperties.LastChild.Attributes["DEVICETYPE"].Value);
            // A STOPBITS value not listed here leaves the port's current stop bits unchanged.
            switch (connectionProperties.LastChild.Attributes["STOPBITS"].Value)
            {
                case "0":
                    port.StopBits = StopBits.None;
                    break;
                case "1":
                    port.StopBits = StopBits.One;
                    break;
                case "1.5":
                    port.StopBits = StopBits.OnePointFive;
                    break;
                case "2":
                    port.StopBits = StopBits.Two;
                    break;
            }
            port.ReadTimeout = 50;
            port.WriteTimeout = -1;
            
            try
            {
                port.Open();
            }
            catch
            {
                // A failed Open reports the error and returns without touching isConnected.
                if (_OnError != null) _OnError("Connection", CommunicationStatus.COMMONERROR);
                return CommunicationStatus.COMMONERROR;
            }
            if (!port.IsOpen) if (_OnError != null) _OnError("Connection", CommunicationStatus.COMMONERROR);
            isConnected = port.IsOpen;

            if (!port.IsOpen) return CommunicationStatus.COMMONERROR;
            // OnConnected is raised only when the port is actually open.
            if (OnConnected != null) OnConnected(this, new EventArgs());

            return CommunicationStatus.OK;
        }

        public override CommunicationStatus Connect(XmlDocument connectionProperties)
        {
            return ConnectToPort(connectionProperties);
        }




        /// <summary>
        /// Closing is skipped when the port is not open, but isConnected is cleared and
        /// OnDisconnected is raised either way.
        /// </summary>
        public override void Disconnect()
        {
            if (port.IsOpen) port.Close();
            isConnected = false;
            if (OnDisconnected != null) OnDisconnected(this, new EventArgs());
        }

        /// <summary>
        /// Locking Responses keeps this from interleaving with a push from port_DataReceived;
        /// clearing midResult also discards any half-received frame.
        /// </summary>
        private void ClearResponses()
        {
            lock (Responses)
            {
                Responses.Clear();
                midResult = null;
            }
        }

// Ожидание в сутаке ответа
        private byte[] GetFromStack()
        {

            DateTime Start = DateTime.Now;
            // Ждем ответа столько, сколько положено
            byte[] ret = null;
            while ((DateTime.Now - Start).TotalMilliseconds < WaitTimeOut)
            {
                lock (Responses)
                {
                    // A stack gives the newest reply first, so if several replies piled up the
                    // older ones stay until the next command is sent.
                    if (Responses.Count > 0)
                        ret = Responses.Pop();
                }
                if (ret != null)
                {
                    break;
                }
                Thread.Sleep(WaitPause); // ждем пока...              
            }
            return ret;
        }

        //Послать команду и получить ответ (команда без заголовка)
        public override byte[] SendCommand(byte[] command, int timeout)
        {

            // The timeout argument is not used, and the wait is fixed by WaitTimeOut. Returns the
            // unwrapped payload, or null when the write fails, when no accepted reply arrives in
            // time, or when the read fails; OnError is raised for a failed write or read but not
            // for a timeout.
            byte[] frame;

            // A reply that came after its command gave up belongs to no later command.
            ClearResponses();
            try
            {
                frame = PutWrapper(command);
                port.Write(frame, 0, frame.Length);

            }
            catch
            {
                if (_OnError != null) _OnError("send", CommunicationStatus.COMMONERROR);
                return null;
            }

            try
            {
                return GetFromStack();
            }
            catch
            {
                if (_OnError != null) _OnError("receive", CommunicationStatus.COMMONERROR);
                return null;
            }
        }
        /// <summary>
        /// Unlike JustSendCommand, this neither clears pending replies nor raises OnSent, so a
        /// later JustReadResult can still pop this command's reply.
        /// </summary>
        public override void SendCommandNoResponse(byte[] command)
        {
            try
            {
                byte[] frame = PutWrapper(command);
                port.Write(frame, 0, frame.Length);
            }
            catch
            {
                if (_OnError != null) _OnError("send", CommunicationStatus.COMMONERROR);
            }
        }
        //Считать ответ при ожидании
        public override byte[] JustReadResult(int timeout)
        {
            // Returns the newest reply pushed since the last clear, waiting up to WaitTimeOut; the
            // timeout argument is ignored.
            return GetFromStack();
        }

        //Только послать, не дожидаясь результата
        public override void JustSendCommand(byte[] command, int timeout)
        {
            byte[] frame;

            // A reply that came after its command gave up belongs to no later command.
            ClearResponses();
            try
            {
                frame = PutWrapper(command);
                port.Write(frame, 0, frame.Length);

            }
            catch
            {
                if (_OnError != null) _OnError("send", CommunicationStatus.COMMONERROR);
                return;
            }
            // OnSent fires only after the frame was written without an exception.
            if (OnSent != null) OnSent(this, new EventArgs());
        }
        /// <summary>
        /// The outgoing header is three bytes, while replies are parsed with a four-byte header.
        /// Example: deviceType 5 and a 3-byte command give 05 03 00 followed by the command on a
        /// little-endian machine. Convert.ToInt16 throws OverflowException for commands longer than
        /// 32767 bytes.
        /// </summary>
        private byte[] PutWrapper(byte[] command)
        {
            List<byte> list = new List<byte>();
            list.Add(deviceType);
            list.AddRange(BitConverter.GetBytes(Convert.ToInt16(command.Length)));
            list.AddRange(command);
            return list.ToArray();

        }
        /// <summary>
        /// Accepts a reply only if byte 1 is zero, then returns everything after the four-byte
        /// header. port_DataReceived calls this only with at least four bytes, so a four-byte reply
        /// yields an empty array, not null.
        /// </summary>
        private byte [] RemoveWrapper(byte [] command)
        {
            if (command.Length < 2)
                return null;
            if (command[1] != 0)
                return null;
            List <byte> result=new List<byte>();
            for (int i = 4; i < command.Length; i++)
                result.Add(command[i]);
            return result.ToArray();

        }


    }
}
