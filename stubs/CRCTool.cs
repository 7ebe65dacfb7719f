// Stand-in for the third-party rs232CRC library, which no package registry serves.
// Written from its callers (ArgusDevice, CA62SEDevice): a 16-bit CCITT CRC (polynomial 0x1021,
// start value 0xFFFF, no reflection, no final xor) over the bytes handed in, computed bit by bit.
namespace rs232CRC
{
    public class CRCTool
    {
        public enum CRCCode { CRC_CCITT }

        private ushort polynomial;
        private ushort initial;

        public void Init(CRCCode code)
        {
            polynomial = 0x1021;
            initial = 0xFFFF;
        }

        public ulong crcbitbybit(byte[] data)
        {
            ushort crc = initial;
            foreach (byte b in data)
            {
                crc ^= (ushort)(b << 8);
                for (int bit = 0; bit < 8; bit++)
                    crc = (crc & 0x8000) != 0 ? (ushort)((crc << 1) ^ polynomial) : (ushort)(crc << 1);
            }
            return crc;
        }
    }
}
