/*
 * Reads the device clock. GetDeviceTime sends one empty-bodied request through ProtocolTxRx and
 * stores the result and CID2 on the Protocol4DModel singleton. SM_Response_4D_Service then fills
 * that model's date and time fields from the reply. The parser reads the reply's ASCII text
 * (originalData), not the rep byte array.
 */
using System;
using BmsApplication.Model;
using BmsApplication.Util;
using log4net;
using ConvertUtil = BmsApplication.Util.ConvertUtil;

namespace BmsApplication.Service.Protocol.Protocol1363
{
    public class Bms4DService
    {
        #region singleton

        private static volatile Bms4DService _bms4DService = null;

        public static Bms4DService GetInstance()
        {
            if (_bms4DService == null)
            {
                lock (Locker)
                {
                    if (_bms4DService == null)
                    {
                        _bms4DService = new Bms4DService();
                    }
                }
            }
            return _bms4DService;
        }
        #endregion
        private Bms4DService()
        {
        }
        private static readonly ILog logger = LogUtil.GetLogInstance(typeof(Bms4DService));
        private static readonly object Locker = new object();

        //获取4D设定写时间
        public static byte[] SU_sent_4D_Service()
        {
            return null;
        }

        /// <summary>
        /// SM编码 BMS响应4D设定写时间
        /// </summary>
        /// <param name="rep"></param>
        /// <param name="originalData"></param>
        /// <returns></returns>
        public Protocol4DModel SM_Response_4D_Service(byte[] rep, byte[] originalData)
        {
            try
            {
                Protocol4DModel protocol4DModel = Protocol4DModel.GetInstance();
                string resultString = ConvertUtil.Ascii_2_String(originalData);
                // Offsets are character positions in the ASCII text. The year is four hex
                // characters at position 13. With index starting at 2, month sits at 17, day at
                // 19, hour at 21, minute at 23 and second at 25, two hex characters each; for
                // example, "0C" becomes "12".
                int start = 13;
                int index = 2;
                protocol4DModel.Year = ConvertUtil.HexString2Int(resultString.Substring(start, 4)).ToString();
                protocol4DModel.Month = ConvertUtil.HexString2Int(resultString.Substring(start + (index++ * 2), 2)).ToString();
                protocol4DModel.Day = ConvertUtil.HexString2Int(resultString.Substring(start + (index++ * 2), 2)).ToString();
                protocol4DModel.Hour = ConvertUtil.HexString2Int(resultString.Substring(start + (index++ * 2), 2)).ToString();
                protocol4DModel.Minute = ConvertUtil.HexString2Int(resultString.Substring(start + (index++ * 2), 2)).ToString();
                protocol4DModel.Second = ConvertUtil.HexString2Int(resultString.Substring(start + (index++ * 2), 2)).ToString();

                return protocol4DModel;
            }
            catch (Exception e)
            {
                // Any parse failure, such as a short text or non-hex characters, is logged and
                // null is returned. Fields set before the failure stay on the shared model.
                logger.Error(e);
            }
            return null;
        }

        public static string GetDeviceTime(string protocol, byte ver, byte adr,
          byte cid1, byte cid2)
        {
            // A single attempt with an empty body: unlike the 4B and 4C requests there is no
            // retry, and Addr is not set on the model.
            bool rslt = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2, new byte[0]);

            Protocol4DModel.GetInstance().Result = rslt;
            Protocol4DModel.GetInstance().Cid2 = ConvertUtil.Bytes2HexString(cid2);
            return rslt ? "success" : null;
        }
    }
}
