// Stand-in for an IRIS alarm panel (a device), for the TCP link and, through stubs/Dll_USB.c, the
// USB link. It keeps a 64 KiB memory and an event log while it runs and answers the frames the
// files in configuration/IRIS/readwrite send, each [length-3][command][...]:
//   10 login   [00][PIN as TEXT2BYTES makes it]        -> [03][10][00 accepted | 01 refused][00 00 00]
//   01 read    [addr hi][addr lo][count]         -> [count+3][01][addr hi][addr lo][count][00][data]
//   02 write   [addr hi][addr lo][count][data]   -> [03][02][addr hi][addr lo][count][00]
//   03 clock   [year hi][year lo][mo][d][h][mi][s] -> [03][03][00 00 00 00]
//   FF log     [index hi][index lo]              -> [2k+3][12][index hi][index lo][00 00][k UTF-16 chars], or [03][11]... past the end
// Start: mono IrisPanel.exe [port]   (default 4001, loopback only)
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace IrisPanel
{
    public class Panel
    {
        const int CodeAddress = 0xC0;
        readonly byte[] memory = new byte[0x10000];
        readonly List<string> log = new List<string>();
        TimeSpan clockOffset = TimeSpan.Zero;
        TcpListener listener;

        public Panel()
        {
            memory[0x22] = 0x01; // firmware version 1.5
            memory[0x23] = 0x05;
            Record("Panel started");
        }

        public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

        public void Start(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Stop();
        }

        void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException) { }
        }

        void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                try
                {
                    while (true)
                    {
                        int first = stream.ReadByte();
                        if (first < 0) return;
                        byte[] frame = new byte[first + 3];
                        frame[0] = (byte)first;
                        for (int got = 1; got < frame.Length; )
                        {
                            int n = stream.Read(frame, got, frame.Length - got);
                            if (n <= 0) return;
                            got += n;
                        }
                        byte[] reply = Answer(frame);
                        stream.Write(reply, 0, reply.Length);
                    }
                }
                catch (IOException) { }
            }
        }

        public byte[] Answer(byte[] frame)
        {
            lock (memory)
            {
                switch (frame[1])
                {
                    case 0x10: return Login(frame);
                    case 0x01: return Read(frame);
                    case 0x02: return Write(frame);
                    case 0x03: return SetClock(frame);
                    case 0xFF: return LogLine(frame);
                }
                return new byte[] { 3, (byte)(frame[1] | 0x80), 0, 0, 0, 0 };
            }
        }

        byte[] Login(byte[] frame)
        {
            // The PIN arrives as TEXT2BYTES made it: [0][digit] for each character of its UTF-16 hex.
            StringBuilder hex = new StringBuilder();
            for (int i = 4; i < frame.Length; i += 2)
                hex.Append(frame[i]);
            byte[] pin = new byte[8];
            for (int i = 0; i + 1 < hex.Length && i / 2 < pin.Length; i += 2)
                pin[i / 2] = Convert.ToByte(hex.ToString(i, 2), 16);
            bool noCode = true, same = true;
            for (int i = 0; i < pin.Length; i++)
            {
                if (memory[CodeAddress + i] != 0) noCode = false;
                if (memory[CodeAddress + i] != pin[i]) same = false;
            }
            bool accepted = noCode || same;
            Record(accepted ? "Access granted" : "Access refused");
            return new byte[] { 3, 0x10, (byte)(accepted ? 0 : 1), 0, 0, 0 };
        }

        byte[] Read(byte[] frame)
        {
            int address = frame[2] << 8 | frame[3], count = frame[4];
            byte[] reply = new byte[6 + count];
            reply[0] = (byte)(count + 3);
            Array.Copy(frame, 1, reply, 1, 4);
            Array.Copy(memory, address, reply, 6, Math.Min(count, memory.Length - address));
            return reply;
        }

        byte[] Write(byte[] frame)
        {
            int address = frame[2] << 8 | frame[3], count = frame.Length - 5;
            Array.Copy(frame, 5, memory, address, Math.Min(count, memory.Length - address));
            Record(string.Format("Memory written: {0} bytes at {1:X4}", count, address));
            return new byte[] { 3, 0x02, frame[2], frame[3], frame[4], 0 };
        }

        byte[] SetClock(byte[] frame)
        {
            DateTime set = new DateTime(frame[2] << 8 | frame[3], frame[4], frame[5], frame[6], frame[7], frame[8]);
            clockOffset = set - DateTime.Now;
            Record("Clock set");
            return new byte[] { 3, 0x03, 0, 0, 0, 0 };
        }

        byte[] LogLine(byte[] frame)
        {
            int index = frame[2] << 8 | frame[3];
            if (index >= log.Count)
                return new byte[] { 3, 0x11, frame[2], frame[3], 0, 0 };
            byte[] text = Encoding.Unicode.GetBytes(log[index]);
            byte[] reply = new byte[6 + text.Length];
            reply[0] = (byte)(text.Length + 3);
            reply[1] = 0x12;
            reply[2] = frame[2];
            reply[3] = frame[3];
            Array.Copy(text, 0, reply, 6, text.Length);
            return reply;
        }

        void Record(string text)
        {
            string line = (DateTime.Now + clockOffset).ToString("yyyy-MM-dd HH:mm:ss") + " " + text;
            log.Add(line.Length > 120 ? line.Substring(0, 120) : line);
        }

        static void Main(string[] args)
        {
            Panel panel = new Panel();
            panel.Start(args.Length > 0 ? int.Parse(args[0]) : 4001);
            Console.WriteLine("IRIS panel stand-in listening on 127.0.0.1:" + panel.Port);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
