/*
 * Abstract base for panel devices: it holds the media, the connection flag, the communication type
 * and the retry count, and leaves connecting, disconnecting, sending commands and loading cached
 * blocks to subclasses. CA62SEDevice picks its media from CommunicationType in Connect.
 */
using System;
using System.Xml;

namespace Devices
{
	public abstract class TTDevice
	{
        protected bool isConnected;
		protected Medias.TTMedia media;
        private TTCommunicationType communicationType;
		public bool IsConnected
		{
			get { return isConnected;}
			set{this.isConnected = value;}
		}
		public TTCommunicationType CommunicationType
		{
			get{return communicationType;}
			set{communicationType = value;}
		}
		/// <summary>
		/// Tries per command in CA62SE_LOG; CA62SEDevice.Connect resets it to 1 or the RETRYCOUNT
		/// attribute.
		/// </summary>
		public int RetryCount = 1;

		public abstract Medias.CommunicationStatus Connect(System.Xml.XmlDocument connectionProperties);
		public abstract void Disconnect  ();
		public abstract byte [] SendCommand(byte [] command);
		public abstract void InitBases(string bases);
		#region --------------EVENTS---------------
		public event EventHandler OnConnected;
		public event EventHandler OnSent;
		public event EventHandler OnDisconnected;
		public event Medias.ErrorOccuredEvent OnError;
		#endregion
	}
}
