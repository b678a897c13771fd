/*
 * Frames outgoing requests and checks incoming frames for an ASCII-hex serial protocol whose
 * frames start with '~' (0x7E) and end with CR (0x0D). requestSM lays out VER, ADR, CID1, CID2, a
 * LENGTH field holding a 12-bit length plus a 4-bit checksum, the INFO bytes and a 16-bit CHKSUM,
 * then hex-encodes everything between head and tail. On receive, CheckFrame cuts one complete,
 * checksum-verified frame out of an ASCII buffer, and CheckRtn reads the return code from the
 * decoded header. SmResponse then routes the reply by CID2 to the 0x42 or 0x44 service and
 * broadcasts the JSON result over WebService.
 */
#region

using System;
using System.Collections;
using System.Linq;
using log4net;
using BmsApplication.Model;
using BmsApplication.Service.Protocol.GartaRix;
using BmsApplication.Util;
using Newtonsoft.Json;
using WebSocketSharp;

#endregion

namespace BmsApplication.Service.Protocol.GartaRix
{
    public class PyLonSc1363
    {
        #region 单例模式

        /// 实现线程安全单例模式，可延时加载
        private static volatile PyLonSc1363 _pyLonSc1363;
        private static readonly object Locker = new object();

        /// <summary>
        /// Lazily creates the single instance. The second null test inside the lock keeps two
        /// racing threads from each constructing one.
        /// </summary>
        public static PyLonSc1363 GetInstance()
        {
            if (_pyLonSc1363 == null)
            {
                lock (Locker)
                {
                    if (_pyLonSc1363 == null)
                    {
                        _pyLonSc1363 = new PyLonSc1363();
                    }
                }
            }
            return _pyLonSc1363;
        }

        /// <summary>
        ///     构造函数
        /// </summary>
        private PyLonSc1363()
        {
        }

        #endregion

        #region 日志对象

        private static readonly ILog logger = LogUtil.GetLogInstance(typeof(PyLonSc1363));

        #endregion

        #region 常用常量

        public const int LINIDStart = 6;

        #endregion

        #region SM协议发送

        /// <summary>
        /// SM协议，包装协议并返回byte[]
        /// </summary>
        /// <param name="ver">协议版本</param>
        /// <param name="adr">地址</param>
        /// <param name="cid1">设备</param>
        /// <param name="cid2">命令</param>
        /// <param name="commandInfo">命令包</param>
        /// <returns>返回byte[]</returns>
        public static byte[] requestSM(byte ver, byte adr, byte cid1, byte cid2, byte[] commandInfo)
        {
            // Fields are added in wire order. Each one is a raw byte here and becomes two ASCII
            // characters only in the final conversion.
            var tempPiece = new ArrayList();
            tempPiece.Add(ver);
            tempPiece.Add(adr);
            tempPiece.Add(cid1);
            tempPiece.Add(cid2);
            //LENGTH
            var lenHex = _LENGTH_generate(commandInfo.Length * 2);
            tempPiece.Add(lenHex[0]);
            tempPiece.Add(lenHex[1]);
            //把CommandInfo也放进去
            foreach (byte b in commandInfo)
            {
                tempPiece.Add(b);
            }
            //CHKSUM
            var chksumHex = _CHKSUM_generate(ConvertUtil.Hex_2_Ascii(tempPiece.ToArray(typeof(byte)) as byte[]));
            tempPiece.Add(chksumHex[0]);
            tempPiece.Add(chksumHex[1]);
            //ADD HEAD
            tempPiece.Insert(0, protocolHead);
            //ADD TAIL
            tempPiece.Add(protocolTail);
            //转换成ASCII
            return _Hex_2_Ascii_1363(tempPiece.ToArray(typeof(byte)) as byte[]);
        }
        #endregion

        #region SM response handle

        /// <summary>
        /// Returns false when the header cannot be parsed. An error RTN code is logged, the buffer
        /// is cleared and false is returned.
        /// </summary>
        public static bool CheckRtn(byte[] protocol1363Rx, byte[] SM_response)
        {
            // The CID2 slot of a reply holds the return code, rendered as unpadded lowercase hex,
            // so 0x00 reads "0" and is the only success case.
            var model = _DealRequestData(protocol1363Rx, SM_response);
            if (model == null)
            {
                return false;
            }
            switch (model.CID2)
            {
                case "0":
                    logger.Info("Receive:");
                    return true;
                case "1":
                    logger.Info("VER error");
                    break;
                case "2":
                    logger.Info("CHKSUM error");
                    break;
                case "3":
                    logger.Info("LCHKSUM error");
                    break;
                case "4":
                    logger.Info("CID2 error");
                    break;
                case "5":
                    logger.Info("Cmd format error");
                    break;
                case "6":
                    logger.Info("Data error");
                    break;
                case "7":
                    logger.Info("TBD error code");
                    break;
                default:
                    logger.Info("not defined error code");
                    break;
            }
            // Every nonzero return code clears the receive buffer before false is returned. A
            // header that fails to parse returns false earlier, without clearing the buffer.
            ProtocolTxRx.BufferClear();
            return false;
        }

        public static Object SmResponse(byte addr, byte cid2, byte[] protocol1363Rx, byte[] SM_response)
        {
            // protocol1363Rx is the decoded frame with the head at index 0, so index 2 is ADR, and
            // a reply from another address leaves result empty. For 0x44, what gets serialized is
            // the Protocol42Model flags filled by GartaRix_44Service, tagged with Cid2 "44", not
            // the returned GartaRix_44Model.
            logger.Info(ConvertUtil.Ascii_2_String(SM_response));
            string result = string.Empty;
            if (protocol1363Rx[2] == addr)
            {
                try
                {
                    switch (cid2)
                    {
                        case 0x42:
                            result = JSONUtil.Convert2Json(GartaRix_42Service.GetInstance().SM_Response_42_Service(protocol1363Rx));
                            break;
                        case 0x44:
                            GartaRix_44Service.GetInstance().SM_Response_44_Service(protocol1363Rx);
                            Protocol42Model.GetInstance().Cid2 = "44";
                            result = JSONUtil.Convert2Json(Protocol42Model.GetInstance());
                            break;
                        default:
                            logger.Info("没有找到对应CID2");
                            break;
                    }
                }
                catch (Exception e)
                {
                    logger.Error(e);
                }
            }
            // An empty result comes from an address mismatch, an unknown CID2 or a caught
            // exception. It is broadcast with code 400 and null is returned; any other result goes
            // out as 200 and "success" is returned.
            if (String.IsNullOrEmpty(result))
            {
                WebService.GetInstance().BroadCastMsg(JsonConvert.SerializeObject(new ReturnWebData("400", "Fail", result)));
                return null;
            }
            WebService.GetInstance().BroadCastMsg(JsonConvert.SerializeObject(new ReturnWebData("200", "Success", result)));
            return "success";
        }

        private static MutiPackCommonModel _DealRequestData(byte[] protocol1363Rx, byte[] originalAsciiData)
        {
            //补充进行ASCII及校验位计算
            var model = _ParsingHeader(protocol1363Rx, originalAsciiData);
            //报文不正确，返回
            if (model == null)
            {
                logger.Info("报文不正确");
            }
            return model;
        }

        public static byte[] CheckFrame(byte[] ascii)
        {
            // Null covers both a frame that fails a check and a frame that has not yet fully
            // arrived.
            bool statusHeader, statusTail;
            //报文总长度为0则返回null
            if (ascii.Length == 0)
            {
                return null;
            }
            //当包含完整协议头和协议尾时进行具体内容分析
            statusHeader = ascii.Contains(protocolHead);
            statusTail = ascii.Contains(protocolTail);

            if (statusHeader && statusTail)
            {
                //头数据在数组中的位置
                int index4head = Array.IndexOf(ascii, protocolHead);
                // LENGTH begins 9 characters after '~', because VER, ADR, CID1 and CID2 each take
                // two ASCII characters. LENEnd is the last of LENGTH's four characters, and the
                // strict < test requires all four to be present.
                const int LENPos = 1 + 8 + 1 - 1;
                int LENOffset = index4head + LENPos;
                int LENEnd = LENOffset + 3;
                //数据长度是否异常
                if (LENEnd < ascii.Length)
                {
                    byte datahexHigh = ConvertUtil.AsciiHex2Hex(ascii[LENOffset], ascii[LENOffset + 1]);
                    byte datahexLow = ConvertUtil.AsciiHex2Hex(ascii[LENOffset + 2], ascii[LENOffset + 3]);
                    // A LENGTH that renders as "0" skips the length-checksum test. Any other
                    // LENGTH must carry a matching checksum nibble, or the frame is rejected.
                    if (ConvertUtil.Hex8toString(datahexHigh, datahexLow) != "0" && !_LENGTH_check(new[] { datahexHigh, datahexLow }))
                        return null;
                    //该段报文是一个完整的响应报文
                    int dataLength = _LENID_generate_int(datahexHigh, datahexLow);
                    // dataLength is the 12-bit INFO size in characters, and CHKSUM's four
                    // characters follow INFO. With the head at 0 and LENGTH E002: INFO is at 13 to
                    // 14, CHKSUM at 15 to 18, the checksum covers characters 1 to 14 (12 + 2), and
                    // 20 bytes, 0 to 19, are returned.
                    int CHKSUMPos = LENEnd + dataLength + 1;
                    // CHKSUMEnd is the last checksum character. The returned slice runs from '~'
                    // through the character after it, which is where a well-formed frame has its
                    // CR.
                    int CHKSUMEnd = CHKSUMPos + 3;
                    //数据长度是否异常
                    if (CHKSUMEnd < ascii.Length)
                    {
                        datahexHigh = ConvertUtil.AsciiHex2Hex(ascii[CHKSUMPos], ascii[CHKSUMPos + 1]);
                        datahexLow = ConvertUtil.AsciiHex2Hex(ascii[CHKSUMPos + 2], ascii[CHKSUMPos + 3]);
                        UInt16 srcChksum = ConvertUtil.Hex8toUint10(datahexHigh, datahexLow);
                        //检查VER-LEN-INFO对应的校验是否正确
                        byte[] chksum = _CHKSUM_generate(ascii.Skip(index4head + 1).Take(12 + dataLength).ToArray());
                        if (ConvertUtil.Hex8toUint10(chksum[0], chksum[1]) != srcChksum)
                            return null;
                    }
                    else
                        return null;
                    // The checksum bytes have all arrived and passed the check.
                    return ascii.Skip(index4head).Take(CHKSUMEnd + 2 - index4head).ToArray();
                }
            }
            //处于中间状态
            return null;
        }

        /// <summary>
        /// Reads the header fields by fixed position from the decoded frame. An array that is too
        /// short throws inside the try and yields null. Values are unpadded lowercase hex, so 0x0A
        /// becomes "a".
        /// </summary>
        private static MutiPackCommonModel _ParsingHeader(byte[] rep, byte[] ASCII_rep)
        {
            try
            {
                return new MutiPackCommonModel
                {
                    Version = Convert.ToString(rep[1], 16),
                    Address = Convert.ToString(rep[2], 16),
                    CID1 = Convert.ToString(rep[3], 16),
                    CID2 = Convert.ToString(rep[4], 16),
                    Length = ConvertUtil.Hex8toString(rep[5], rep[6])
                };
            }
            catch (Exception)
            {
            }
            return null;
        }
        #endregion

        #region SM request generate function

        /// <summary>
        /// LCHKSUM按位取反后加一，即得到补码
        /// </summary>
        /// <param name="input">补码生成内容</param>
        /// <returns>补码校验信息</returns>
        private static byte _LCHKSUM_generate(byte[] input)
        {
            // >> 4 & 1111 + & 1111 % 16  &1111 & 1111 + 1 ==> 0000 1111 & 1111 ==> 0000 0000 前4位不算
            const byte DEC = 15;
            // Adds the three low nibbles of the 12-bit length, takes the sum mod 16 and negates it
            // in 4 bits, so those nibbles plus the checksum add up to a multiple of 16. The top
            // nibble of input[0] is masked off, which lets the same function check a LENGTH that
            // already carries its checksum.
            return (byte)((byte)(~(byte)((byte)((byte)((input[0] & DEC) + (byte)((input[1] & 0xf0) >> 4)) + (byte)(input[1] & 0x0f)) % 16) + 1) & DEC);
        }
        /// <summary>
        /// LENID_generate
        /// </summary>
        /// <param name="len">数据域的长度</param>
        /// <returns>含长度校验的LENGTH</returns>
        private static byte[] _LENID_generate(int len)
        {
            const byte DEC = 15;
            // Keeps only the low 12 bits of len, so 0x1234 gives {0x02, 0x34}.
            return new[] { (byte)((len >> 8) & DEC), (byte)(len & 0xff) };//取后12位，前4位置0
        }
        /// <summary>
        /// LENID_generate int
        /// </summary>
        /// <param name="len">数据域的长度</param>
        /// <returns>含长度校验的LENGTH，非2字节高地位</returns>
        private int _LENID_generate_int(int len)
        {
            const byte DEC = 15;
            byte[] LENIDbyte = new[] { (byte)((len >> 8) & DEC), (byte)(len & 0xff) };//取后12位，前4位置0
            return ConvertUtil.Hex8ArraytoInt10(LENIDbyte);
        }

        /// <summary>
        /// LENID_generate int
        /// </summary>
        /// <param name="hexHigh">hex高位</param>
        /// <param name="hexLow">hex低位</param>
        /// <returns>含长度校验的LENGTH，非2字节高地位</returns>
        private static int _LENID_generate_int(byte hexHigh, byte hexLow)
        {
            const byte DEC = 15;

            // Drops the checksum nibble from a received LENGTH, so the bytes E0 02 give 2.
            int ID = ConvertUtil.Hex8toUint10(hexHigh, hexLow);
            byte[] LENIDbyte = new[] { (byte)((ID >> 8) & DEC), (byte)(ID & 0xff) };//取后12位，前4位置0
            return ConvertUtil.Hex8ArraytoInt10(LENIDbyte);
        }
        /// <summary>
        /// Generate LENGTH = LENID + LENCHKSUM
        /// </summary>
        /// <param name="len">数据域的长度</param>
        /// <returns>含长度校验的LENGTH</returns>
        internal static byte[] _LENGTH_generate(int len)
        {
            var LENID = _LENID_generate(len);
            var LCHSUM = _LCHKSUM_generate(LENID);
            // The checksum goes into the top four bits of the first byte, which _LENID_generate
            // left at zero.
            LENID[0] |= (byte)((LCHSUM & 0x0f) << 4);
            return LENID;
        }

        /// <summary>
        /// LENGTH check
        /// </summary>
        /// <returns>check flow</returns>
        internal static bool _LENGTH_check(byte[] buf)
        {
            // True when the stored top nibble equals the checksum recomputed from the lower 12
            // bits.
            return (byte)((buf[0] & 0xf0) >> 4) == _LCHKSUM_generate(buf);
        }

        internal static byte[] _CHKSUM_generate(byte[] buf)
        {
            var CHKSUM = new byte[2];
            int tmp = 0;
            for (int i = 0; i < buf.Length; i++)
            {
                tmp += buf[i];
            }
            // Negates the byte sum modulo 65536 and keeps 16 bits, so the sum plus the checksum is
            // 0 mod 65536. A sum of 0x0100 gives 0xFF00, returned high byte first.
            tmp = ~(tmp % 65536) + 1;
            CHKSUM[0] = (byte)((tmp >> 8) & 0xff);
            CHKSUM[1] = (byte)(tmp & 0xff);
            return CHKSUM;
        }
        /// <summary>
        /// data hex -> ascii FC string data
        /// </summary>
        /// <param name="data">hex data</param>
        /// <returns>ascii FC string data</returns>
        private static byte[] _Hex_2_Ascii_1363(byte[] data)
        {
            // len excludes the head and tail bytes. The output is sized for two ASCII characters
            // per remaining byte, plus the raw head and tail.
            int len = data.Length - 2;
            //alloc mem
            var ascii = new byte[len * 2 + 2];
            //add prefix '~'
            ascii[0] = protocolHead;
            int i = 1;
            foreach (var hexChar in ConvertUtil.Hex_2_Ascii(data.Skip(1).Take(len).ToArray()))
                ascii[i++] = hexChar;
            //add CR
            ascii[ascii.Length - 1] = protocolTail;
            return ascii;
        }

        /// <summary>
        /// 协议头
        /// </summary>
        private static byte protocolHead = 0x7E;   //'~'
        /// <summary>
        /// 协议尾
        /// </summary>
        private static byte protocolTail = 0x0D;   //CR
        #endregion
    }
}
