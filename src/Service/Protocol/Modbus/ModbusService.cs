using BmsApplication.Constant;

namespace BmsApplication.Service.Protocol.Modbus
{
    /// <summary>
    /// CRC-16/MODBUS of the upgrade frames, table-driven as BmsUpGrade.ModbusCrc16.
    /// </summary>
    public class ModbusService
    {
        /// <summary>
        /// CRC of the whole array as {high byte, low byte}; the wire order of Modbus is low byte
        /// first, so senders append [1] then [0].
        /// </summary>
        public static byte[] ModbusCrc16(byte[] data)
        {
            return ModbusCrc8Array(data, data.Length);
        }

        /// <summary>
        /// CRC of the first len bytes, as {high byte, low byte}. 0x01 0x03 0x00 0x00 0x00 0x01 gives
        /// 0x0A84, that is {0x0A, 0x84}, sent as 84 0A.
        /// </summary>
        public static byte[] ModbusCrc8Array(byte[] data, int len)
        {
            byte crcHi = 0xFF;
            byte crcLo = 0xFF;
            for (int i = 0; i < len; i++)
            {
                byte index = (byte)(crcLo ^ data[i]);
                crcLo = (byte)(crcHi ^ CommonConstant.aucCRCHi[index]);
                crcHi = CommonConstant.aucCRCLo[index];
            }

            return new byte[] { crcHi, crcLo };
        }
    }
}
