/*
 * Implements the TTMedia transport over a native USB library. Connect and Disconnect touch no
 * device. SendCommand writes the whole command, then reads in 200-byte chunks and collects them
 * into a 4096-byte buffer. It raises OnSent after a completed exchange and OnError on a failure.
 * The other transfer methods throw.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Xml;
using System.Threading;
namespace Medias
{
    /// <summary>
    /// Static P/Invoke bindings. Each takes a length and a buffer and returns an Int32; SendCommand
    /// treats the read's return value as the number of bytes placed in the buffer.
    /// </summary>
    class Usb
    {
        /// <summary>
        /// The native entry points are bound by their decorated C++ names, so the names must match
        /// the DLL's exports exactly; "YA" in them marks the cdecl convention. The path is relative
        /// to the process working directory.
        /// </summary>
        [DllImport(@"./lib/Dll_USB.dll",
        EntryPoint = "?fWriteToAFP@@YAHHPAD@Z",
        ExactSpelling = true,
        CallingConvention = CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurityAttribute()]
        public static extern Int32 fWriteToAFP(Int32 Len, byte[] DataToSend);


        [DllImport(@"./lib/Dll_USB.dll",
        EntryPoint = "?fReadFromAFP@@YAHHPAD@Z",
        ExactSpelling = true,
        CallingConvention = CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurityAttribute()]
        public static extern Int32 fReadFromAFP(Int32 Len, byte[] ReceivedData);
    }

    public class IRIS_USB: TTMedia
    {
        public override event EventHandler OnConnected;
        public override event EventHandler OnSent;
        public override event EventHandler OnDisconnected;
        public override event ErrorOccuredEvent OnError;

        /// <summary>
        /// Ignores the properties, opens nothing and raises no OnConnected, so the reported OK says
        /// nothing about the device.
        /// </summary>
        public override CommunicationStatus Connect(XmlDocument connectionProperties)
        {
            return CommunicationStatus.OK;
        }

        /// <summary>
        /// Only notifies subscribers; no native call is made.
        /// </summary>
        public override void Disconnect()
        {
            if (OnDisconnected != null)
                OnDisconnected(this, new EventArgs());
        }

        /// <summary>
        /// Hex digits are not zero-padded, so {0x0A, 0xFF} gives "a; ff; ".
        /// </summary>
        public string DisplayArray(byte[] buf)
        {
            string StringToDisplay = "";
            for (int i = 0; i < buf.Length; i++)
                StringToDisplay = StringToDisplay + Convert.ToString(buf[i], 16) + "; ";
            return StringToDisplay;
        }

        /// <summary>
        /// The returned array is always the whole 4096-byte buffer; bytes past the received data
        /// stay zero. The timeout argument is not used.
        /// </summary>
        public override byte[] SendCommand(byte[] command, int timeout)
        {            
                byte[] buf = new byte[4096];
                byte[] temp = new byte[200];
                try
                {
                    Usb.fWriteToAFP(command.Length, command);
                    int length = temp.Length;
                    int j = 0;
                    // Reading continues while each read fills the 200-byte chunk, so reads of 200,
                    // 200 and 57 bytes end with j = 457. A reply ending exactly on a chunk
                    // boundary costs one extra read.
                    while (length == temp.Length)
                    {
                        // A 40 ms pause comes before every read attempt, including the first.
                        Thread.Sleep(40);
                        try
                        {
                            length = Usb.fReadFromAFP(temp.Length, temp);
                        }
                        catch
                        {
                            // A read failure is reported as "receive" and returns directly, so the
                            // outer "send" handler is not also raised.
                            if (OnError != null)
                                OnError("receive", CommunicationStatus.COMMONERROR);
                            return null;
                        }
                        for (int i = 0; i < length; i++)
                            buf[j + i] = temp[i];
                        j += length;
                    }
                    if (OnSent != null)
                        OnSent(this, new EventArgs());
                    return buf;
                }
                catch
                {
                    if (OnError != null)
                        OnError("send", CommunicationStatus.COMMONERROR);
                    return null;
                }  
        }

        public override byte[] JustReadResult(int timeout)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override void JustSendCommand(byte[] command, int timeout)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override void SendCommandNoResponse(byte[] command)
        {
            throw new Exception("The method or operation is not implemented.");
        }
    }
}
