/*
 * Sends commands over a TCP stream to an IPv4 address and returns the reply bytes. Connect reads
 * HOST and PORT from the XML's last child and opens the socket; SendCommand writes each command
 * and collects the reply; Disconnect shuts the socket down and raises OnDisconnected.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Xml;


namespace Medias
{
	public class TCP : TTMedia
	{
		private Socket sock;
		public override event EventHandler OnConnected ;
		public override event EventHandler OnSent;
		public override event EventHandler OnDisconnected;
		private event ErrorOccuredEvent _OnError;
		public override event ErrorOccuredEvent OnError
		{
			add { _OnError += value; }
			remove { _OnError -= value; }
		}

		public override CommunicationStatus Connect(System.Xml.XmlDocument connectionProperties)
		{
			// HOST is parsed only as a literal address, with no name lookup; a value that fails to
			// parse leaves ip null, and the IPEndPoint constructor then throws outside the try.
			String host = connectionProperties.LastChild.Attributes["HOST"].Value;
			int port = int.Parse(connectionProperties.LastChild.Attributes["PORT"].Value);
			IPAddress ip=null;
			IPAddress.TryParse(host, out ip);
			IPEndPoint h_endPoint = new IPEndPoint(ip, port);
			sock = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
			try
			{
				sock.Connect(h_endPoint);
			}
			catch(Exception)
			{
				sock.Close();
				if (_OnError != null) _OnError("Connection", CommunicationStatus.COMMONERROR);
				return CommunicationStatus.COMMONERROR;
			}

			if (!sock.Connected)
			{
				if (_OnError != null) _OnError("Connection", CommunicationStatus.COMMONERROR);
				return CommunicationStatus.COMMONERROR;
			}
			else
			{
				isConnected = true;
				return CommunicationStatus.OK;
			}
		}


		public override void Disconnect()
		{
			// Disconnect(false) marks the socket as not reusable, and Close then releases it.
			sock.Disconnect(false);
			sock.Close();
			isConnected = false;
			if(OnDisconnected != null)
				OnDisconnected(this, new EventArgs());

		}
		/// <summary>
		/// Writes each byte as hex without zero-padding, followed by "; "; for example, {0x0A,
		/// 0xFF} gives "a; ff; ".
		/// </summary>
		public string DisplayArray(byte [] buf)
		{
			string result ="";
			for(int i=0; i < buf.Length; i++)
			{
				result +=Convert.ToString(buf[i],16) + "; ";
			}
			return result;
		}

		/// <summary>
		/// Resends the command until some bytes come back, then takes what follows within timeout
		/// milliseconds of each piece; a reply longer than 4096 bytes is cut to its first 4096.
		/// </summary>
		public override byte[] SendCommand(byte[] command, int timeout)
		{
			
			byte[] buf = new byte[4096];

			// timeout is in milliseconds and is multiplied by 1000 because Socket.Poll takes
			// microseconds; for example, 500 waits up to 500000 µs for each further segment.
			int recByteCNT = 0;

			while(recByteCNT == 0)
			{
				// Each pass sends the command again, and Receive blocks until the peer sends
				// something.
				sock.Send(command, command.Length, SocketFlags.None);
				recByteCNT = sock.Receive(buf);
			}
			// A reply split over several segments: the rest follows within the timeout.
			while (recByteCNT < buf.Length && sock.Poll(timeout * 1000, SelectMode.SelectRead) && sock.Available > 0)
				recByteCNT += sock.Receive(buf, recByteCNT, buf.Length - recByteCNT, SocketFlags.None);
			if (OnSent != null)
				OnSent(this, new EventArgs());
			// The reply is cut to the count actually received.
			byte [] result = new byte[recByteCNT];
			Array.Copy(buf, 0, result, 0, result.Length);
			return result;

		}


		public override void SendCommandNoResponse(byte[] command)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public override byte[] JustReadResult(int timeout)
		{
			throw new Exception("The method or operation is not implemented.");
		}
		public override void JustSendCommand(byte[] command, int timeout)
		{
			throw new Exception("The method or operation is not implemented.");
		}
	}
}
