using System;
using System.Xml;

namespace Medias
{
    /// <summary>
    /// The operation string identifies the failed step. The values used by the implementations are
    /// "Connection", "send" and "receive".
    /// </summary>
    public delegate void ErrorOccuredEvent(string operation, CommunicationStatus status);
    /// <summary>
    /// Код информацией завершении операции
    /// </summary>
    public enum CommunicationStatus
    { 
        /// <summary>
        /// OK means success, and COMMONERROR is what every failure path shown here reports. TIMEOUT
        /// is returned by Modem when no CONNECT answer comes in time.
        /// </summary>
        OK,
        COMMONERROR,
        TIMEOUT
    }
    /// <summary>
    /// Класс-предок для всех типов коммуникаций с устройствами, реализующими тест-триплеты.
    /// Содержит сообщения о возникновении различных событий.
	/// Base for interchangeable links to field equipment; callers connect with an XML document
	/// whose last child carries the link settings as attributes.
    /// </summary>
    public abstract class TTMedia
    {
        protected bool isConnected;
        /// <summary>
        /// Событие, возникающее после успешного подключения
        /// </summary>        
        public abstract event EventHandler OnConnected;
        
        /// <summary>
        /// Событие, произошедшее после отправки данных
        /// </summary>
        public abstract event EventHandler OnSent;

        /// <summary>
        /// Событие, возобновляющие после отключения
        /// </summary>
        public abstract event EventHandler OnDisconnected;
        
        /// <summary>
        /// Колбек
        /// </summary>
        public abstract event ErrorOccuredEvent OnError;                
    
        /// <summary>
        /// Признак установленного соединения
        /// </summary>
        public bool IsConnected
        {
            get { return isConnected; }
            set { isConnected = value; }
        }

        //Методы
       
        /// <summary>
        /// Соединение
        /// </summary>
        /// <param name="connectionProperties">Настройки соединения в формате XML</param>
        /// <returns>Код информирующий о возните или успешном подключении</returns>
        public abstract CommunicationStatus Connect(XmlDocument connectionProperties);
        
        /// <summary>
        /// Разьединение
        /// </summary>
        public abstract void Disconnect();

        /// <summary>
        /// Отправка команды, возвращает прочитанные данные в массиве байт
        /// </summary>
        /// <param name="command">Передаваемый массив байт</param>
        /// <param name="timeout">Время ответа в миллисекундах</param>
        /// <returns>Данные полученные в ответе</returns>
        public abstract byte[] SendCommand(byte[] command, int timeout);
        
        /// <summary>
        /// Отправка команды, без ответа
        /// </summary>
        public abstract void SendCommandNoResponse(byte[] command);

        //Чтение результатов
        /// <summary>
        /// Метод чтения данных синхронный
        /// </summary>
        /// <param name="timeout">Время ожидания чтения(В таймауте SendCommand)</param>
        /// <returns>Данные считанные</returns>
        public abstract byte[] JustReadResult(int timeout); // только чтение ответа после предыдущей JustSendCommand

        /// <summary>
        /// Метод посылок команд синхронный
        /// </summary>
        /// <param name="command">Команда в байтах</param>
        /// <param name="timeout">Таймаут ответа</param>
		/// Pairs with JustReadResult: send first, then read the reply in a separate call.
        public abstract void JustSendCommand(byte[] command, int timeout); // только послать команду, без ожидания результата
    }
}
