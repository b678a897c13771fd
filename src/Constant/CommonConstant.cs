namespace BmsApplication.Constant
{
    /// <summary>
    /// Constants shared by the protocol services.
    /// </summary>
    public static class CommonConstant
    {
        /// <summary>
        /// Head (SOI) of the 1363 frames; the CAN id carries it as its low byte (generateCanId).
        /// </summary>
        public static byte ProtocolHead = 0x7E;

        /// <summary>
        /// CRC-16/MODBUS lookup tables (reflected polynomial 0xA001), split the way the table-driven
        /// Modbus CRC reads them: aucCRCHi[i] is the low byte and aucCRCLo[i] the high byte of the
        /// 16-bit table entry for index i (aucCRCHi starts 0x00, 0xC1, 0x81, 0x40).
        /// </summary>
        public static readonly byte[] aucCRCHi = new byte[256];
        public static readonly byte[] aucCRCLo = new byte[256];

        static CommonConstant()
        {
            for (int i = 0; i < 256; i++)
            {
                int crc = i;
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xA001 : crc >> 1;
                }
                aucCRCHi[i] = (byte)(crc & 0xFF);
                aucCRCLo[i] = (byte)(crc >> 8);
            }
        }
    }
}
