/*
 * Writes a new time to the device. SetDeviceTime parses a date-time string, packs it into a
 * seven-byte body, sends it once through ProtocolTxRx and records the outcome on the
 * Protocol4EModel singleton. The response parser returns that singleton without reading the reply.
 */
using System;
using BmsApplication.Model;
using LogUtil = BmsApplication.Util.LogUtil;
using ConvertUtil = BmsApplication.Util.ConvertUtil;

namespace BmsApplication.Service.Protocol.Protocol1363
{
    public class Bms4EService
    {
        #region singleton
        private static volatile Bms4EService _bms4EService = null;
        public static Bms4EService GetInstance()
        {
            if (_bms4EService == null)
            {
                lock (Locker)
                {
                    if (_bms4EService == null)
                    {
                        _bms4EService = new Bms4EService();
                    }
                }
            }
            return _bms4EService;
        }
        #endregion
        private Bms4EService() { }

        private static readonly object Locker = new object();

        //获取4E读取升级状态
        public static byte[] SU_sent_4E_Service()
        {
            return null;
        }

        /// <summary>
        /// SM编码 配置时间写
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public static string SetDeviceTime(string protocol, byte ver, byte adr,
          byte cid1, byte cid2, string time)
        {
            // DateTime.TryParse uses the current culture. If parsing fails, nothing is sent, the
            // model is left unchanged and null is returned.
            if (DateTime.TryParse(time, out var dateTime))
            {
                var dYear = ConvertUtil.Int16ToHex8(dateTime.Year);
                var dMon = ConvertUtil.Int16ToHex8(dateTime.Month);
                var dDay = ConvertUtil.Int16ToHex8(dateTime.Day);

                var dtHour = ConvertUtil.Int16ToHex8(dateTime.Hour);
                var dtMinute = ConvertUtil.Int16ToHex8(dateTime.Minute);
                var dtSecond = ConvertUtil.Int16ToHex8(dateTime.Second);

                // Body layout: both year bytes, then the second byte of each two-byte conversion
                // for month, day, hour, minute and second, seven bytes in all.
                byte[] value = new byte[] { dYear[0], dYear[1], dMon[1], dDay[1], dtHour[1], dtMinute[1], dtSecond[1] };

                bool rslt = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2, value);

                Protocol4EModel.GetInstance().Result = rslt;
                Protocol4EModel.GetInstance().Cid2 = ConvertUtil.Bytes2HexString(cid2);

                return rslt ? "success" : null;
            }

            return null;

        }

        /// <summary>
        /// SM编码 BMS响应4E读取升级状态
        /// </summary>
        /// <param name="rep"></param>
        /// <returns></returns>
        public Protocol4EModel SM_Response_4E_Service(byte[] rep)
        {
            // rep is not read; the caller gets the model as last set by SetDeviceTime.
            return Protocol4EModel.GetInstance();
        }
    }
}
