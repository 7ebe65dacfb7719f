using System;

namespace RallaTro.Desktop.CustomForms
{
    /// <summary>
    /// Zones Panels states
    /// </summary>
    class ZoneStates
    {
        /// <summary>
        /// If zone is open(alarmed)
        /// </summary>
        public bool IsOpen;
        /// <summary>
        /// If zone is tampered
        /// </summary>
        public bool IsTamper;
        /// <summary>
        /// If alarm in the memory for zone exist
        /// </summary>
        public bool IsMemory;
        /// <summary>
        /// If zone is bypassed
        /// </summary>
        public bool IsBypass;
        /// <summary>
        /// If zone is alarmed
        /// </summary>
        public bool IsAlarm;
    }

    /// <summary>
    /// Pairs a command identifier with one extra argument; both are bytes, so each value stays
    /// within 0 to 255.
    /// </summary>
    class CommandParams
    {
        public byte Id;
        public byte AddParam;

        public CommandParams(byte id, byte addParam)
        {
            Id = id;
            AddParam = addParam;
        }
    }

    /// <summary>
    /// Type and raw payload travel together, and the payload length is not fixed here.
    /// </summary>
    class HardwareCommunicationData
    {
        public CommandType Type;
        public byte[] Data;

    }
}
