using System;
using System.Xml;
using ReadWrite;

namespace RallaTro.Desktop.classes
{
    /// <summary>
    /// What fCommunicate hands the worker thread, and what the worker hands back: xml and result
    /// (0 running, 1 done, 2 failed).
    /// </summary>
    public class CommunicationData
    {
        public string DeviceClass;
        public string LogXml;
        public string ReadXml;
        public string TimeXml;
        public string WriteXml;
        public string BasePath;
        public string xml;
        public int Operation;
        public int CommType;
        public volatile int result;
        public XmlDocument ConnectionProperties;
        public XmlDocument AdditionalParams;
    }

    /// <summary>
    /// Runs one operation (1 read, 2 write, 3 set clock, 4 log) of the memory engine on a thread.
    /// </summary>
    public class Communication
    {
        private TTMemoryOperations operations;

        public void Communicate(object data)
        {
            CommunicationData cd = (CommunicationData)data;
            int result = 2;
            try
            {
                operations = new TTMemoryOperations(cd.BasePath, LoadConfig(cd, cd.ReadXml), LoadConfig(cd, cd.WriteXml),
                    LoadConfig(cd, cd.LogXml), LoadConfig(cd, cd.TimeXml), cd.DeviceClass, cd.ConnectionProperties, cd.CommType, cd.AdditionalParams);
                if (operations.Connect())
                {
                    switch (cd.Operation)
                    {
                        case 1:
                            XmlDocument read = operations.ProcessReading();
                            if (read != null) { cd.xml = read.OuterXml; result = 1; }
                            break;
                        case 2:
                            if (operations.ProcessWriting(LoadXml(cd.xml))) result = 1;
                            break;
                        case 3:
                            if (operations.ProcessTime(LoadXml(cd.xml))) result = 1;
                            break;
                        case 4:
                            string log = operations.ProcessLog();
                            if (log != null) { cd.xml = log; result = 1; }
                            break;
                    }
                }
            }
            catch (Exception) { result = 2; }
            finally
            {
                try { Disconnect(); } catch (Exception) { }
                cd.result = result;
            }
        }

        public void Disconnect()
        {
            if (operations != null) operations.Disconnect();
        }

        static XmlDocument LoadConfig(CommunicationData cd, string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            XmlDocument doc = new XmlDocument();
            doc.Load(cd.BasePath + "readwrite\\" + name);
            return doc;
        }

        static XmlDocument LoadXml(string xml)
        {
            XmlDocument doc = new XmlDocument();
            if (!string.IsNullOrEmpty(xml)) doc.LoadXml(xml);
            return doc;
        }
    }
}
