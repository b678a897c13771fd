/*
 * Static helpers convert between raw bytes, hex text, ASCII bytes and decimal strings for
 * big-endian data. Two bytes are joined high byte first into a short or ushort, and the ParseHex2
 * families divide that value by a scale factor and format it with a fixed number of decimals. Hex
 * text is parsed through Hex_string_2_bytes or FromHex. Hex_2_Ascii and _Ascii_2_Hex_1363 move
 * between binary bytes and frames of ASCII hex digits, and NegativeToHexString feeds intToHex to
 * encode negative numbers as two-byte two's complement. None of the methods keep state.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

/// <summary>
/// 数据转换帮助类，包含大多数数据格式转换
///   异或/与/或等位运算类
/// 功能概述：
///            提供一些常用数据格式转换，数据帮助
/// 2013/01/11：
///            修改HexString2Int后，有些八字节HEX字符串解析不准的BUG
/// 2013/02/25:
///            增加2参数字节HEX转10进位的浮点数的方法，保留二位小数
/// 2013/03/01:
///            增加HEX2数组
/// 2013/03/02:
///            增加返回字符串类型的Hex8toInt，Hex8toUint
/// 2013/03/03
///            增加char型ascii字符串转HEX
/// 2013/03/06
///            增加4byte 转 Uint32
/// 2013/03/07
///            修改8byte转Uint对应返回类型为ulong，修正了先前的8byte换神错误
/// 2013/04/06
///            修正8Byte的转换错误
/// </summary>
/// 
namespace BmsApplication.Util
{
    public static class ConvertUtil
    {
        /// <summary>
        /// HEX字符(4byte:0~F)的最高位在转义为ascii字符时的对就值
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private static String hex_to_string(byte data)
        {
            // Maps one nibble to its hex digit: 0 to 9 through ToString, 10 to 15 through the
            // table below, so 0x0C gives "C". A value above 15 is not in the table and throws
            // KeyNotFoundException; Hex_2_Ascii only passes nibbles from Hex_split, which stay
            // within 0 to 15.
            if (data < 10) { return data.ToString(); }
            else
            {
                Dictionary<byte, String> ht_dic = new Dictionary<byte, String>() {
                    {0x0a,"A"},
                    {0x0b,"B"},
                    {0x0c,"C"},
                    {0x0d,"D"},
                    {0x0e,"E"},
                    {0x0f,"F"}
                };
                return ht_dic[data];
            }
        }

        #region object as hex,return special dot offset's string
        public static String ParseHex2String(byte highBit, byte lowBit, double shift, int dotOffset)
        {
            // dotOffset picks the number of decimals, 0 to 6, and any other value returns null.
            // The bytes are read as a signed big-endian short and divided by shift: 0x04, 0xD2 is
            // 1234, which with shift 100 and dotOffset 2 gives "12.34"; 0xFF, 0x38 is -200, which
            // with shift 10 and dotOffset 1 gives "-20.0".
            switch (dotOffset)
            {
                case 0:
                    return (Hex8toInt10(highBit, lowBit) / shift).ToString("F0", new CultureInfo("zh-CN"));
                case 1:
                    return (Hex8toInt10(highBit, lowBit) / shift).ToString("F1", new CultureInfo("zh-CN"));
                case 2:
                    return (Hex8toInt10(highBit, lowBit) / shift).ToString("F2", new CultureInfo("zh-CN"));
                case 3:
                    return (Hex8toInt10(highBit, lowBit) / shift).ToString("F3", new CultureInfo("zh-CN"));
                case 4:
                    return (Hex8toInt10(highBit, lowBit) / shift).ToString("F4", new CultureInfo("zh-CN"));
                case 5:
                    return (Hex8toInt10(highBit, lowBit) / shift).ToString("F5", new CultureInfo("zh-CN"));
                case 6:
                    return (Hex8toInt10(highBit, lowBit) / shift).ToString("F6", new CultureInfo("zh-CN"));
                default:
                    return null;
            }
        }

        /// <summary>
        /// Same scaling, rounded to no decimals: 1234 with shift 100 is 12.34 and prints "12".
        /// </summary>
        public static String ParseHex2String(byte highBit, byte lowBit, double shift)
        {
            return (Hex8toInt10(highBit, lowBit) / shift).ToString("F0", new CultureInfo("zh-CN"));
        }

        public static String ParseHex2String(byte highBit, byte lowBit)
        {
            // No scaling: the signed short prints as a whole number, so 0xFF, 0xFF gives "-1".
            return Hex8toInt10(highBit, lowBit).ToString("F0", new CultureInfo("zh-CN"));
        }
        #endregion

        #region object as hex,return uint string

        public static String ParseHex2UintString(byte highBit, byte lowBit, double shift, int dotOffset)
        {
            // Unsigned counterpart of the signed family: 0xFF, 0x38 reads as 65336, so shift 10
            // with dotOffset 1 gives "6533.6". A dotOffset outside 0 to 6 returns null.
            switch (dotOffset)
            {
                case 0:
                    return (Hex8toUint10(highBit, lowBit) / shift).ToString("F0", new CultureInfo("zh-CN"));
                case 1:
                    return (Hex8toUint10(highBit, lowBit) / shift).ToString("F1", new CultureInfo("zh-CN"));
                case 2:
                    return (Hex8toUint10(highBit, lowBit) / shift).ToString("F2", new CultureInfo("zh-CN"));
                case 3:
                    return (Hex8toUint10(highBit, lowBit) / shift).ToString("F3", new CultureInfo("zh-CN"));
                case 4:
                    return (Hex8toUint10(highBit, lowBit) / shift).ToString("F4", new CultureInfo("zh-CN"));
                case 5:
                    return (Hex8toUint10(highBit, lowBit) / shift).ToString("F5", new CultureInfo("zh-CN"));
                case 6:
                    return (Hex8toUint10(highBit, lowBit) / shift).ToString("F6", new CultureInfo("zh-CN"));
                default:
                    return null;
            }
        }

        public static String ParseHex2UintString(byte highBit, byte lowBit, double shift)
        {
            return (Hex8toUint10(highBit, lowBit) / shift).ToString("F0", new CultureInfo("zh-CN"));
        }

        public static String ParseHex2UintString(byte highBit, byte lowBit)
        {
            // 0xFF, 0xFF prints "65535" here, where the signed version prints "-1".
            return Hex8toUint10(highBit, lowBit).ToString("F0", new CultureInfo("zh-CN"));
        }

        #endregion

        /// <summary>
        /// 分割1byte的HEX数据为两个BYTE的搞低位
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static byte[] Hex_split(byte data)
        {
            // High nibble first: 0xA7 gives { 0x0A, 0x07 }.
            return new byte[] { (byte)((data >> 4) & 0x0f), (byte)(data & 0x0f) };
        }

        /// <summary>
        /// 将HL两Hex4位字符合并为1Byte
        /// </summary>
        /// <param name="H_byte">高4bit</param>
        /// <param name="L_byte">低4bit</param>
        /// <returns></returns>
        public static byte Hex4Combine(byte H_byte, byte L_byte)
        {
            // Inverse of Hex_split: 0x0A, 0x07 gives 0xA7. L_byte is not masked, so it must be 0
            // to 15 or its upper bits merge into the high nibble. Bits of H_byte shifted past bit
            // 7 are dropped by the cast.
            return (byte)((H_byte << 4) | L_byte);
        }

        /// <summary>
        /// 将HL两1Hex字节直接合并,形成1个ushort无符号数返回
        /// </summary>
        /// <param name="H_byte"></param>
        /// <param name="L_byte"></param>
        /// <returns></returns>
        public static ushort Hex8Combine(byte H_byte, byte L_byte)
        {
            // Big-endian pair to ushort: 0x12, 0x34 gives 0x1234.
            return (ushort)((H_byte << 8) | L_byte);
        }

        public static uint Hex16Combine(ushort H, ushort L)
        {
            // H << 16 is computed as an int and goes negative for H of 0x8000 or more, but the
            // cast to uint keeps the bits. For example, 0x1234, 0x5678 gives 0x12345678.
            return (uint)((H << 16) | (L));
        }

        /// <summary>
        /// 将字符串转为OPF字符Ascii字符集
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static Byte[] String_2_Ascii(String str)
        {
            // Encoding.Default depends on the runtime and the system code page, so characters
            // outside ASCII may not come out as one byte each.
            return Encoding.Default.GetBytes(str);
        }

        /// <summary>
        /// 将Ascii字符集转换为ASCII字符串
        /// </summary>
        /// <param name="buf"></param>
        /// <returns></returns>
        public static String Ascii_2_String(Byte[] buf)
        {
            // Strict ASCII decoding: any byte above 0x7F becomes '?'.
            return Encoding.ASCII.GetString(buf);
        }

        /// <summary>
        /// 将16进制字符串转成16进制数组
        /// </summary>
        /// <param name="hexString">16进制字符"E954060000000000",或者带空格的"1A 2B 3C 4D"</param>
        /// <returns></returns>
        public static Byte[] Hex_string_2_bytes(String hexString)
        {
            // Text without a space is cut into two-character groups and respaced, so "E95406"
            // becomes "E9 54 06 ". An odd length makes the last Substring run past the end and
            // throw.
            if (hexString.IndexOf(" ") == -1)
            {
                String TXString = "";
                for (Int32 i = 0; i < hexString.Length; i += 2)
                {
                    TXString += hexString.Substring(i, 2);
                    TXString += " ";
                }
                hexString = TXString;
            }
            // Trim drops the trailing space added above. Two spaces in a row still leave an empty
            // entry, which Convert.ToByte rejects with an exception.
            String[] byte_str = hexString.Trim().Split(' ');

            Int32 len = byte_str.Length;
            Byte[] returnBytes = new Byte[len];

            for (int i = 0; i < len; i++)
            {
                returnBytes[i] = Convert.ToByte(byte_str[i], 16);
            }
            return returnBytes;
        }

        /// <summary>
        /// 将HEX字符串转为int
        /// </summary>
        /// <param name="hexString"></param>
        /// <returns></returns>
        public static Int32 HexString2Int(String hexString)
        {
            // Handles one or two bytes of hex: "1234" becomes 0x12, 0x34 and combines to 4660, and
            // "7F" gives 127. Strings of six or more characters return -1 without being parsed. A
            // one- or three-character string without spaces throws inside Hex_string_2_bytes.
            if (hexString.Length < 6)
            {
                Byte[] buf = ConvertUtil.Hex_string_2_bytes(hexString);
                if (buf.Length == 2)
                {
                    return ConvertUtil.Hex8Combine(buf[0], buf[1]);
                }
                else if (buf.Length == 1)
                {
                    return ConvertUtil.Hex8Combine(0x00, buf[0]);
                }
                else { return 0x01; }
            }
            else { return -1; }

        }

        /// <summary>
        /// 转1个byte为HEX空格式字符串
        /// </summary>
        /// <param name="buf"></param>
        /// <returns></returns>
        public static String bytes2string(byte buf)
        {
            // BitConverter gives "1A-2B"; replacing the dashes yields "1A 2B", the spaced form
            // that Hex_string_2_bytes accepts.
            return BitConverter.ToString(new byte[] { buf }).Replace("-", " ");
        }
        public static String bytes2string(byte[] buf)
        {
            return BitConverter.ToString(buf).Replace("-", " ");
        }

        /// <summary>
        /// 将任意longth的数组转为ascii码字符
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static byte[] Hex_2_Ascii(byte[] data)
        {
            // Each input byte becomes two uppercase ASCII hex digits, so the result is twice as
            // long: { 0x3C, 0x05 } becomes the text "3C05", whose bytes are 0x33, 0x43, 0x30,
            // 0x35.
            byte[] ret = new byte[data.Length * 2];
            byte[] data_tmp = new byte[2];

            String ret_string = "";
            for (int i = 0; i < data.Length; i++)
            {
                data_tmp = ConvertUtil.Hex_split(data[i]);
                ret_string += hex_to_string(data_tmp[0]) + hex_to_string(data_tmp[1]);
            }
            byte[] byt = String_2_Ascii(ret_string);
            for (int i = 0; i < byt.Length; i++)
            {
                ret[i] = byt[i];
            }
            return ret;
        }

        /// <summary>
        /// 将一个2byte长的多个状态的数转为一个数组长度为长度的数
        /// </summary>
        /// <param name="temp">数据</param>
        /// <param name="len">OPF的数个数</param>
        /// <returns></returns>
        public static int[] HexOneSeat(ushort temp, int len)
        {
            // Bit i of temp goes to ret[i], least significant bit first: temp 0x0005 with len 4
            // gives { 1, 0, 1, 0 }. Positions 16 to 31 read as 0 because temp has only 16 bits.
            int[] ret = new int[len];
            for (int i = 0; i < ret.Length; i++)
            {
                ret[i] = (byte)((temp >> i) & 0x01);
            }
            return ret;
        }

        /// <summary>
        /// 检测传入数据的第loc位是否为1
        /// </summary>
        /// <param name="num"></param>
        /// <param name="loc"></param>
        /// <returns></returns>
        public static bool isBit(uint num, int loc)
        {
            // loc 0 is the least significant bit, so num 0x05 with loc 2 is true. The shift takes
            // loc modulo 32, so loc 33 tests bit 1.
            if ((num & (0x01 << loc)) > 0) { return true; }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// BigEndian to LittleEndian
        /// </summary>
        /// <param name="arr"></param>
        /// <returns></returns>
        public static ushort Hex8ArraytoInt10(byte[] arr) //8or10byte
        {
            // arr[0] is the high byte and arr[1] the low byte, so { 0x01, 0x02 } gives 258. Bytes
            // after the second are ignored, and an array shorter than two throws.
            byte hexHigh = arr[0];
            byte hexLow = arr[1];
            return Hex8toUint10(hexHigh, hexLow);
        }

        /// <summary>
        /// 将最高与最低的2byte合并，不相邻!!!!（8byte换1？）
        /// </summary>
        /// <param name="hexHigh"></param>
        /// <param name="hexLow"></param>
        /// <returns></returns>
        public static short Hex8toInt10(this byte hexHigh, byte hexLow)
        {
            // The cast to short turns bit 15 into the sign: 0x7F, 0xFF gives 32767 and 0xFF, 0xFE
            // gives -2.
            return (short)((hexHigh << 8) | hexLow);
        }

        public static ushort Hex8toUint10(this byte hexHigh, byte hexLow)
        {
            // The same bits read unsigned: 0xFF, 0xFE gives 65534.
            return (ushort)((hexHigh << 8) | hexLow);
        }

        /// <summary>
        /// 将最高4Byte共四个byte合并网名为String返回
        /// </summary>
        /// <param name="hexHigh1"></param>
        /// <param name="hexHigh2"></param>
        /// <param name="hexLow1"></param>
        /// <param name="hexLow2"></param>
        /// <returns></returns>
        public static string Hex8toString(byte hexHigh1, byte hexHigh2, byte hexLow1, byte hexLow2)
        {
            // Four bytes in big-endian order, printed in decimal: 0x00, 0x01, 0x00, 0x00 gives
            // "65536". As in Hex16Combine, h << 16 is an int that may go negative, and the cast to
            // uint restores the bit pattern.
            ushort h = (ushort)((hexHigh1 << 8) | hexHigh2);
            ushort l = (ushort)((hexLow1 << 8) | hexLow2);
            uint dLong = (uint)((h << 16) | l);
            return System.Convert.ToString(dLong, 10);
        }

        public static uint Hex8toUInt32(byte hexHigh1, byte hexHigh2, byte hexLow1, byte hexLow2)
        {
            ushort h = (ushort)((hexHigh1 << 8) | hexHigh2);
            ushort l = (ushort)((hexLow1 << 8) | hexLow2);
            return (uint)((h << 16) | l);
            
        }

        public static uint ToUInt32(byte[] bigEndian)
        {
            // BitConverter reads in the machine's byte order, so reversing makes a little-endian
            // machine treat the input as big-endian: { 0x00, 0x00, 0x01, 0x02 } gives 258. Only
            // the first four reversed bytes are read, which are the last four of the input, and
            // fewer than four throw.
            var r = bigEndian.Reverse();
            return BitConverter.ToUInt32(r.ToArray(), 0);
        }

        /// <summary>
        /// 将最高2Byte共四个byte合并网名为String返回
        /// 备注：FF FF (-1) --> 65535 (未经处理的10进制数据,用者自行判断符号)
        /// </summary>
        /// <param name="hexHigh"></param>
        /// <param name="hexLow"></param>
        /// <returns></returns>
        public static string Hex8toString(byte hexHigh, byte hexLow)
        {
            ushort l = (ushort)((hexHigh << 8) | hexLow);
            return System.Convert.ToString(l, 10);
        }

        /// <summary>
        /// 将最高1Byte共四个byte合并网名为String返回
        /// 备注：F F (-1) --> 65535 (未经处理的10进制数据,用者自行判断符号)
        /// </summary>
        /// <param name="hexHigh"></param>
        /// <param name="hexLow"></param>
        /// <returns></returns>
        public static string Hex4toString(byte hexHigh, byte hexLow)
        {
            // Joins two nibbles: 0x0A, 0x07 gives 0xA7 and prints "167". hexLow is not masked, so
            // a value above 15 overlaps the high nibble.
            ushort l = (ushort)((hexHigh << 4) | hexLow);
            return System.Convert.ToString(l, 10);
        }

        /// <summary>
        /// 将带符号的2byte数转为int32无符号数
        /// </summary>
        /// <param name="hexHigh"></param>
        /// <param name="hexLow"></param>
        /// <returns></returns>
        public static int Hex8toInt10_SIGN(byte hexHigh, byte hexLow)
        {
            // The ushort widens to int before ~, so the result is minus the low 15 bits, whatever
            // bit 15 holds. For example, 0x80, 0x05 and 0x00, 0x05 both give -5, and 0x80, 0x00
            // gives 0.
            return (~Hex8toUint10(hexHigh, hexLow) | 0x8000) + 1;
        }

        static private byte[] FromHex(string hex)
        {
            //去除横杠
            hex = hex.Replace("-", "");
            // Dashes are removed so BitConverter.ToString output such as "1A-2B" parses back. With
            // an odd length, the integer division drops the last character.
            byte[] raw = new byte[hex.Length / 2];
            for (int i = 0; i < raw.Length; i++)
            {
                // A pair that is not valid hex is skipped silently and its byte stays 0, so "1AZZ"
                // gives { 0x1A, 0x00 }.
                try
                {
                    raw[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
                }
                catch (Exception)
                {
                }
            }
            return raw;
        }

        /// <summary>
        /// HEX字符ASCII码文本换特定位码后可转义为ASCII可识别的HEX字符
        /// </summary>
        /// <param name="hex"></param>
        /// <returns></returns>
        static public String HexString2String(string hex)
        {
            byte[] raw = FromHex(hex);
            // Hex text to characters: "41-42" gives "AB", and String2HexString turns it back.
            return Encoding.Default.GetString(raw);
        }

        /// <summary>
        /// HEX字符的ASCII码字符串
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string String2HexString(string str)
        {
            return BitConverter.ToString(Encoding.Default.GetBytes(str));
        }

        /// <summary>
        /// ascii字符转16进制ascii
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static byte[] String2AsciiHex(string str)
        {
            return Encoding.Default.GetBytes(str);
        }



        /// <summary>
        /// ascii字符转16进制
        /// </summary>
        /// <param name="hex"></param>
        /// <returns></returns>
        public static byte[] Hex2Bytes(string hex)
        {
            return FromHex(hex);
        }

        /// <summary>
        /// 使用ASCII字符来表示Hex16进制数
        /// </summary>
        /// <param name="hexAscii"></param>
        /// <returns></returns>
        public static string HexAscii2Ascii(string hexAscii)
        {
            string ret = "";
            // Each two-character pair becomes one char, so "4142" gives "AB". An odd length makes
            // the last Substring throw.
            for (int i = 0; i < hexAscii.Length; i += 2)
            {
                ret += Convert.ToChar(Hex_string_2_bytes(hexAscii.Substring(i, 2))[0]).ToString();
            }
            return ret;
        }

        public static string HexString2IntString(String hexString)
        {
            // Only the first two characters are read, and the byte prints in decimal: text
            // starting "1A" gives "26".
            return Hex_string_2_bytes(hexString.Substring(0, 2))[0].ToString();
        }

        /// <summary>
        /// byte[]转换成十六进制的字符串 
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static string Bytes2HexString(byte[] bytes)
        {
            return BitConverter.ToString(bytes);
        }
        public static string Bytes2HexString(this byte bytes)
        {
            return BitConverter.ToString(new byte[] { bytes });
        }

        /// <summary>
        /// 将long格式变为小端模式下的hex16（2字节）
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static byte[] Int16ToHex8(int data)
        {
            // On a little-endian machine BitConverter.GetBytes puts the low byte first, so
            // swapping the first two bytes yields big-endian order: 0x1234 gives { 0x12, 0x34 }.
            // The upper two bytes are dropped, so 0x12345 gives { 0x23, 0x45 }.
            byte[] tmp = new byte[2];
            byte[] data1 = BitConverter.GetBytes(data);
            tmp[0] = data1[1];
            tmp[1] = data1[0];

            return tmp;
        }

        /// <summary>
        /// 将long格式变为小端模式下的hex32（4字节）
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static byte[] Int32ToHex8(int data)
        {
            byte[] tmp = new byte[4];
            byte[] data1 = BitConverter.GetBytes(data);
            // A full reversal of the four bytes, so on a little-endian machine 0x01020304 gives {
            // 0x01, 0x02, 0x03, 0x04 }.
            tmp[0] = data1[3];
            tmp[1] = data1[2];
            tmp[2] = data1[1];
            tmp[3] = data1[0];

            return tmp;
        }

        /// <summary>
        /// 将Ip地址字符串(xxx.xxx.xxx.xxx)转换为HEX数组
        /// </summary>
        /// <param name="ipString">Ip地址字符串</param>
        /// <returns></returns>
        public static byte[] Ip2Hex16Bytes(string ipString)
        {
            // The result is always four bytes, filled from the dotted parts in order. Fewer than
            // four parts leave trailing zeros, more than four throw IndexOutOfRangeException, and
            // a part outside 0 to 255 makes byte.Parse throw.
            byte[] ipAdr = new byte[4];
            string[] ipBytes = ipString.Split('.');
            for (int i = 0; i < ipBytes.Length; i++)
            {
                ipAdr[i] = byte.Parse(ipBytes[i]);
            }

            return ipAdr;
        }

        /// <summary>
        /// HEX字符的ASCII码字符串转换为1363BASE16，末位加上0X30,EC特定显示命令－－２个字节组合为１６进制格式
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private static byte[] _Ascii_2_Hex_1363(Byte[] data)
        {
            //3C 30 35 31 （Hex显示为0511）-->30 35 31 30  3X5X11X
            string EMDEvtResString = Ascii_2_String(data);
            // The first and last characters of the text are not copied. The hex digits between
            // them are read in pairs from index 1 and become bytes, placed between 0x3E at the
            // start and 0x0D at the end. For example, the six-character text "~1A2B~" gives {
            // 0x3E, 0x1A, 0x2B, 0x0D }. A non-hex character in the middle makes Convert.ToByte
            // throw FormatException.
            byte[] resBytes = new byte[EMDEvtResString.Length / 2 + 1];
            resBytes[0] = 0x3E;
            byte high, low;
            for (int i = 0; i < EMDEvtResString.Length / 2 - 1; i++)
            {
                high = Convert.ToByte(EMDEvtResString[i * 2 + 1].ToString(), 16);
                low = Convert.ToByte(EMDEvtResString[i * 2 + 2].ToString(), 16);

                resBytes[i + 1] = Hex4Combine(high, low);
            }

            resBytes[EMDEvtResString.Length / 2] = 0x0D;
            return resBytes;
        }

        public static Byte[] Ascii2Hex1363(Byte[] SM_response)
        {
            return _Ascii_2_Hex_1363(SM_response);
        }

        /// <summary>
        /// Ascii2Hex, high|low
        /// 注意参数为Hex分割后用Assci编码的字符
        /// </summary>
        /// <param name="high"></param>
        /// <param name="low"></param>
        /// <returns></returns>
        public static byte AsciiHex2Hex(byte high, byte low)
        {
            // The two bytes are ASCII codes of hex digits: 0x31 and 0x41, the characters '1' and
            // 'A', give 0x1A. A non-hex character throws FormatException.
            String text = Ascii_2_String(new byte[] { high, low });
            byte highNibble = Convert.ToByte(text[0].ToString(), 16);
            byte lowNibble = Convert.ToByte(text[1].ToString(), 16);

            return Hex4Combine(highNibble, lowNibble);
        }


        /// <summary>
        /// 将16进制转换为16进制字符串
        /// </summary>
        /// <param name="bytes">输入需要转换的16进制的字符串</param>
        /// <param name="length">输入当前需要转换的字符串长度</param>
        /// <returns></returns>
        public static string ToHexString(byte[] bytes, int length)
        {
            string str = string.Empty;
            // A null array gives an empty string. Otherwise the first length bytes are written as
            // uppercase pairs with no separator, so { 0x0A, 0xFF } gives "0AFF"; a length beyond
            // the array throws.
            if (bytes != null)
            {
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < length; i++)
                {
                    sb.Append(string.Format("{0:X2}", bytes[i]));
                }
                str = sb.ToString().Trim();
            }
            return str;
        }

        /// <summary>
        /// 将负数转换为16进制字符串。2个字节16bits。补码计算
        /// 比如负数-3.1415926 * 10000取整数-31415 = 824B -31415转换为16进制：0000 0000 0111 1011 （16Bits）
        /// 取反：1111 1111 1000 0100
        /// 加1： 1111 1111 1000 0101 转为16进制： FF 85h
        /// </summary>
        /// <param name="iNumber">输入要转换的负数</param>
        /// <returns></returns>
        public static string NegativeToHexString(int iNumber)
        {
            string strResult = string.Empty;
            // Non-negative input returns an empty string. For -1 down to -32768 the result is
            // always four hex digits, 8000 to FFFF, which intToHex relies on when it cuts the text
            // into two bytes.
            if (iNumber < 0)
            {
                iNumber = -iNumber;
                string invertedBits = string.Empty;
                //正数 取反加1
                char[] arrCharBit = Convert.ToString(iNumber, 2).PadLeft(16, '0').ToArray(); //设置2个字节16bits
                foreach (char c in arrCharBit)
                {
                    // 48 is the char code of '0', so each 0 becomes 1 and each 1 becomes 0.
                    if (Convert.ToInt32(c) == 48)
                    {
                        invertedBits += "1";
                    }
                    else
                    {
                        invertedBits += "0";
                    }
                }
                // Adding 1 to the inverted magnitude completes the two's complement. For -2, the
                // magnitude 0000000000000010 inverts to 1111111111111101, which is 65533; adding 1
                // gives 65534, printed as "FFFE".
                strResult = Convert.ToString(Convert.ToInt32(invertedBits, 2) + 1, 16).ToUpper();
            }

            return strResult;
        }

        public static byte[] intToHex(int number)
        {
            // Two bytes, high byte first. Non-negative values keep only their low 16 bits, so
            // 0x1234 gives { 0x12, 0x34 }. Negative values take their hex text from
            // NegativeToHexString, so -2 gives { 0xFF, 0xFE }.
            byte[] byteArr = new byte[2] { 0, 0 };
            if (number < 0)
            {
                String strtemp = NegativeToHexString(number);
                //定义BYTE类型的变量，与高位字节交换
                byteArr[0] = Convert.ToByte(strtemp.Substring(0,2),16);
                byteArr[1] = Convert.ToByte(strtemp.Substring(2,2),16);
            }
            else
            {
                //取整数高字节 给第一个字节赋值
                byteArr[0] = (byte)(number >> 8);
                //取整数低字节 给第二个字节赋值
                byteArr[1] = (byte)(number);
            }
            //返回字节数组
            return byteArr;
        }
    }
}
