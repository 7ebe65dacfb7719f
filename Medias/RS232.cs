using System;
using System.IO.Ports;
using System.Xml;
using System.Threading;
namespace Medias
{
    /// <summary>
    /// Класс для связи по COM порту
    /// </summary>
    public class RS232 :TTMedia
    {
        /// <summary>
        /// Инструмент для работы с COM-портом (Подключён к автомату)
        /// </summary>
        protected SerialPort port;
        //Events

        /// <summary>
        /// Событие произошедшее после подключения к нужному COM-порту
        /// </summary>
        public override event EventHandler OnConnected;

        /// <summary>
        /// Событие произошедшее после отправки @Param
        /// </summary>
        public override event EventHandler OnSent;

        /// <summary>
        /// Событие, произошедшее после отключения от COM-порта
        /// </summary>
        public override event EventHandler OnDisconnected;

        /// <summary>
        /// Событие, произошедщая при возникновенни ошибки
        /// </summary>
        public override event ErrorOccuredEvent OnError;


       //Constructor

        /// <summary>
        /// Обьявляется SerialPort, время ожидания считывания данных и время ожидания записи данных.
        /// </summary>
        public RS232()
        {
            // These 2000 ms timeouts apply only until ConnectToPort runs, which replaces them with
            // a 50 ms read timeout and an infinite write timeout.
            port = new SerialPort();
            port.ReadTimeout = 2000;
            port.WriteTimeout = 2000;
        }

        //private methods

        /// <summary>
        /// Метод подключения к COM порту согласно настройкам в @param. Может вызвать событие OnError, OnConnected
        /// </summary>
        /// <param name="connectionProperties">настройки подключения XMLDocument</param>
        /// <returns>Код информирующий о возните или успешном подключении</returns>
        private CommunicationStatus ConnectToPort(XmlDocument connectionProperties)
        {   
            //Задание всех нужных параметров подключения
            port.PortName = connectionProperties.LastChild.Attributes["COM"].Value;
            // An unknown or misspelled PARITY value falls through to no parity rather than
            // failing. A missing attribute throws NullReferenceException here, outside the try
            // around Open, so OnError is not raised.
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

            port.DtrEnable = false;
            port.DiscardNull = false;
            port.RtsEnable = false;           
            // Convert.ToInt32 throws on a non-numeric BAUDRATE or DATABITS, and no try block
            // covers it, so the caller gets the exception instead of COMMONERROR.
            port.BaudRate = Convert.ToInt32(connectionProperties.LastChild.Attributes["BAUDRATE"].Value);
            port.DataBits = Convert.ToInt32(connectionProperties.LastChild.Attributes["DATABITS"].Value);
            // An unrecognised STOPBITS value leaves whatever stop bits the port already had. "0"
            // maps to StopBits.None, which SerialPort rejects with an exception when it is
            // assigned.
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
                default:
                    break;
            }

            // The 50 ms read timeout means a Read with no data throws TimeoutException quickly.
            // The caller's own Sleep is what gives the device time to answer. A write timeout of
            // -1 blocks until all bytes are written.
            port.ReadTimeout = 50;
            port.WriteTimeout = -1;
            //Попытка подключиться
            try
            {
                // Any failure to open, such as a busy or nonexistent port, is reported as
                // COMMONERROR. IsConnected is not updated on this path.
                port.Open();
            }
            catch
            {
                if (OnError != null)
                    OnError("Connection", CommunicationStatus.COMMONERROR);
                return CommunicationStatus.COMMONERROR;
            }

            // IsConnected is refreshed only after a successful Open. OnConnected fires only when
            // the port really is open.
            if (!port.IsOpen && OnError!=null)
                OnError("Connection", CommunicationStatus.COMMONERROR);
            IsConnected = port.IsOpen;

            if (!port.IsOpen)
                return CommunicationStatus.COMMONERROR;
            if (OnConnected != null)
                OnConnected(this,new EventArgs() );
            return CommunicationStatus.OK;
        }
        //public methods

        /// <summary>
        /// Метод для соединения. Может вызвать событие OnConnected, OnError
        /// </summary>
        /// <param name="connectionProperties">Параметры соединения указанные в XML</param>
        /// <returns>Код завершения операции</returns>
        public override CommunicationStatus Connect(XmlDocument connectionProperties)
        {
            return ConnectToPort(connectionProperties);
        }

        /// <summary>
        /// Метод для разъединения
        /// </summary>
        public override void Disconnect()
        {
            // Closing only when open lets Disconnect be called repeatedly. OnDisconnected is
            // raised every time, even if nothing was open.
            if(port.IsOpen)
                port.Close();
            IsConnected = false;
            if (OnDisconnected != null)
                OnDisconnected(this, new EventArgs());
        }

        /// <summary>
        /// Данный метод преобразует массив байт в понятную человеку строку в виде массива байт (байты в hex-представлении)
        /// Необходимо для вывода данных пользователю для человека.
        /// </summary>
        /// <param name="buf">буфор с данными</param>
        /// <returns>Стока с функцией из массива байт</returns>
        public string DisplayArray(byte[] buf)
        {
            string StringToDisplay = "";
            // Each byte is written in lowercase hex without zero padding, followed by "; ". For
            // example {0x0A, 0xFF} gives "a; ff; ".
            for (int i = 0; i < buf.Length; i++)
                StringToDisplay = StringToDisplay+Convert.ToString(buf[i], 16) + "; ";
            return StringToDisplay;
        }

        /// <summary>
        /// Метод для чтения ответа, синхронный. Может вызвать событие OnSent
        /// </summary>
        /// <param name="response">буфер для считываемых данных</param>
        /// <returns>Считанные данные или null, если ничего не прочитано</returns>
        public virtual byte[] ReadResult(byte[] response)
        {
            // This returns whatever is already buffered, up to response.Length bytes. It is not a
            // full reply, and a longer reply is split across calls. With no data, Read throws
            // TimeoutException after ReadTimeout rather than returning 0.
            int length = port.Read(response, 0, response.Length);
            if (length == 0)
                return null;
            byte[] Reply = new byte[length];
            Array.Copy(response, 0, Reply, 0, length);
            // OnSent is raised here after a successful read, so SendCommand signals it only once a
            // reply has arrived.
            if (OnSent != null)
                OnSent(this, new EventArgs());
            
            return Reply;
        }

        /// <summary>
        /// Метод отправки команды. Может вызвать OnError, OnSent
        /// </summary>
        /// <param name="command"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        public override byte[] SendCommand(byte[] command, int timeout)
        {
            try
            {
            port.Write(command, 0, command.Length);
            }
            catch
            {
                if (OnError != null)
                    OnError("send", CommunicationStatus.COMMONERROR);
                return null;
            }
            // This is a fixed wait for the device to answer, in milliseconds. After it, one Read
            // collects at most 4096 bytes of what has arrived.
            System.Threading.Thread.Sleep(timeout);

            byte[] response = new byte[4096];
            try
            {
                // A read timeout lands in the catch below and is reported as "receive" with a null
                // result.
                return ReadResult(response);;
            }
            catch
            {
                if (OnError != null)
                    OnError("receive", CommunicationStatus.COMMONERROR);
                return null;
            }
        }

        /// <summary>
        /// Отправка команды, без ответа
        /// </summary>
        /// <param name="command"></param>
        public override void SendCommandNoResponse(byte[] command)
        {
            //Попытка записат
            try
            {
                port.Write(command, 0, command.Length);
            }
            catch
            {
                if (OnError != null)
                    OnError("send", CommunicationStatus.COMMONERROR);
            }
        }

        /// <summary>
        /// Чтение результата
        /// </summary>
        /// <param name="timeout"></param>
        /// <returns></returns>
        public override byte[] JustReadResult(int timeout)
        {
            byte[] response = new byte[4096];
            System.Threading.Thread.Sleep(timeout);
            // There is no try here. A TimeoutException from the 50 ms read timeout reaches the
            // caller, and no OnError is raised.
            int length = port.Read(response, 0, response.Length);
            //Считанные данные
            byte[] Reply = new byte[length];
            Array.Copy(response, 0, Reply, 0, length);            
            return Reply;
        }

        /// <summary>
        /// Отправка запрос
        /// </summary>
        /// <param name="command"></param>
        /// <param name="timeout"></param>
        public override void JustSendCommand(byte[] command, int timeout)
        {            
            // The delay comes before the write, so timeout spaces this command from the previous
            // one rather than waiting for a reply. OnSent is raised only when the write went out.
            System.Threading.Thread.Sleep(timeout);
            //Попытка записать данные
            try
            {
            port.Write(command, 0, command.Length);
            }
            catch
            {
                if (OnError != null)
                    OnError("send", CommunicationStatus.COMMONERROR);
                return;
            }
            if (OnSent != null)
                OnSent(this, new EventArgs());
        }       
    }
}
