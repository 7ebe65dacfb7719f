using System;
using System.Xml;

namespace Medias
{
	/// <summary>
	/// Base for interchangeable links to field equipment; callers connect with an XML document
	/// whose last child carries the link settings as attributes.
	/// </summary>
	public abstract class TTMedia
	{
		protected bool isConnected;
		public abstract CommunicationStatus Connect( XmlDocument connectionProperties);
		public abstract void Disconnect( );
		public abstract byte[] SendCommand(byte[] command, int timeout); 
		public abstract void SendCommandNoResponse(byte[] command);
		/// <summary>
		/// Pairs with JustReadResult: send first, then read the reply in a separate call.
		/// </summary>
		public abstract void JustSendCommand(byte[] command, int timeout); // только послать команду, без ожидания результата
		public abstract byte[] JustReadResult(int timeout); // только чтение ответа после предыдущей JustSendCommand

		public abstract event EventHandler OnConnected;
		public abstract event EventHandler OnSent;
		public abstract event EventHandler OnDisconnected;
		public abstract event ErrorOccuredEvent OnError;

		public bool IsConnected
		{
			get { return isConnected; }
			set { isConnected = value; }
		}
	}
}
