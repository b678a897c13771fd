using BmsApplication.Util;

namespace BmsApplication.Model
{
    public class ProtocolCommon
    {
        /// <summary>
        /// 转换
        /// </summary>
        /// <param name="highBit"></param>
        /// <param name="lowBit"></param>
        /// <param name="shift">偏移量</param>
        /// <returns></returns>
        public static string Parse2String(byte highBit, byte lowBit, double shift)
        {
            // Divides the two-byte value by shift to scale it, e.g. a shift of 1000 turns 53839
            // into 53.839. The text uses the current culture, so the decimal separator may be a
            // comma. A shift of 0 gives non-numeric text rather than an exception.
            return (ConvertUtil.Hex8toUint10(highBit, lowBit) / shift).ToString(System.Globalization.CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// 转换
        /// </summary>
        /// <param name="highBit"></param>
        /// <param name="lowBit"></param>
        /// <returns></returns>
        public static string Parse2String(byte highBit, byte lowBit)
        {
            return (ConvertUtil.Hex8toUint10(highBit, lowBit)).ToString(System.Globalization.CultureInfo.CurrentCulture);
        }
    }
}
