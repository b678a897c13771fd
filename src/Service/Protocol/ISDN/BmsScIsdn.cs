/*
 * Reads replies of a hex-field protocol, in which the header's address, CID1 and CID2 bytes are
 * masked and turned into hex strings. SmResponse hands a reply to a handler chosen by CID2.
 * CheckRtn reads the CID2 field from the header as a return code and reports whether it means
 * success. Instances come from a double-checked-lock singleton, but all parsing methods are
 * static.
 */
using System;
using BmsApplication.Constant;
using BmsApplication.Model.BmsScIsdnModel;
using BmsApplication.Util;

namespace BmsApplication.Service.Protocol.ISDN
{
    public class BmsScIsdn
    {
        private static readonly log4net.ILog logger = LogUtil.GetLogInstance(typeof(BmsScIsdn));
        private static volatile BmsScIsdn _bmsScIsdn;

        private static readonly object Locker = new object();

        #region 解析通讯协议

        public const int LINIDStart = 6;

        public static BmsScIsdn GetInstance()
        {
            if (_bmsScIsdn == null)
                lock (Locker)
                {
                    if (_bmsScIsdn == null)
                        _bmsScIsdn = new BmsScIsdn();
                }
            return _bmsScIsdn;
        }

        /// <summary>
        /// Bytes 1, 2 and 3 become address, CID1 and CID2. Each is masked to its low 7 bits and
        /// written as lowercase hex without padding; for example, 0x82 becomes "2". Length comes
        /// from bytes 5 and 6, and byte 4 is not read. Any exception, such as a reply under 7
        /// bytes, makes the result null.
        /// </summary>
        private static PackCommonModel _ParsingHeader(byte[] rep)
        {
            try
            {
                return new PackCommonModel
                {
                    Address = Convert.ToString(rep[1] & 0x7F, 16),
                    CID1 = Convert.ToString(rep[2] & 0x7F, 16),
                    CID2 = Convert.ToString(rep[3] & 0x7F, 16),
                    Length = ConvertUtil.Hex8toString(rep[5], rep[6])
                };
            }
            catch (Exception)
            {
                /*ignore exception*/
                return null;
            }
        }

        #endregion

        /// <summary>
        /// Only cid2 0x01 has a handler, Bms01Service. Any other value is logged and yields null.
        /// If the handler throws, ProtocolTxRx.BufferClear() runs before the error is logged, and
        /// null is returned.
        /// </summary>
        public static object SmResponse(byte cid2, byte[] SM_response)
        {
            logger.Info(ConvertUtil.Ascii_2_String(SM_response));
            try
            {
                if (cid2 == 0x01)
                {
                    return Bms01Service.GetInstance().SM_Response_01_Service(SM_response);
                }
                logger.Info("没有找到对应CID2");
            }
            catch (Exception e)
            {
                ProtocolTxRx.BufferClear();
                logger.Error(e);
            }
            return null;
        }

        /// <summary>
        /// Returns false when the header cannot be read. CID2 is compared as an unpadded hex
        /// string, so 0x02 arrives as "2". Every error code is logged and returns false.
        /// </summary>
        public static bool CheckRtn(byte[] SM_response)
        {
            var packHeader = _ParsingHeader(SM_response);
            if (packHeader == null)
                return false;

            switch (packHeader.CID2)
            {
                case "1":
                    logger.Info("CID2 normal");
                    return true;
                case "2":
                    logger.Info("命令码错误");
                    break;
                case "3":
                    logger.Info("数据长度错误");
                    break;
                case "4":
                    logger.Info("校验码错误");
                    break;
                default:
                    logger.Info("not defined error code");
                    break;
            }

            return false;
        }
    }
}
