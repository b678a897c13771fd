/*
 * Reads the protocol version. GetProtocolVer sends one empty-bodied request and stores the result
 * and CID2 on the Protocol4FModel singleton. SM_Response_4F_Service turns the reply's version byte
 * into dotted text on the same model.
 */
using BmsApplication.Model;
using ConvertUtil = BmsApplication.Util.ConvertUtil;
namespace BmsApplication.Service.Protocol.Protocol1363
{
    /// <summary>
    /// 协议版本号
    /// </summary>
    public class Bms4FService
    {
        #region singleton
        private static volatile Bms4FService _bms4FService = null;
        public static Bms4FService GetInstance()
        {
            if (_bms4FService == null)
            {
                lock (Locker)
                {
                    if (_bms4FService == null)
                    {
                        _bms4FService = new Bms4FService();
                    }
                }
            }
            return _bms4FService;
        }
        #endregion
        private Bms4FService() { }

        private static readonly object Locker = new object();

        /// <summary>
        /// 获取协议版本号
        /// </summary>
        /// <returns></returns>
        public static byte[] SU_sent_4F_Service()
        {
            return null;
        }

        /// <summary>
        /// SM编码 BMS响应4F协议版本号
        /// </summary>
        /// <param name="rep"></param>
        /// <returns></returns>
        public Protocol4FModel SM_Response_4F_Service(byte[] rep)
        {
            // Only rep[1] is used: its high nibble gives the part before the dot and its low
            // nibble the part after, so 0x21 gives "2.1" and 0x10 gives "1.0".
            Protocol4FModel.GetInstance().Protocol_Ver = System.Convert.ToString(((rep[1] >> 4) & 0x0f)) + "." + System.Convert.ToString((rep[1] & 0x0f));
            return Protocol4FModel.GetInstance();
        }

        public static string GetProtocolVer(string protocol, byte ver, byte adr,
             byte cid1, byte cid2)
        {
            // No retry: a single Tx decides Result.
            bool rslt = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2, new byte[0]);

            Protocol4FModel.GetInstance().Result = rslt;
            Protocol4FModel.GetInstance().Cid2 = ConvertUtil.Bytes2HexString(cid2);
            return rslt ? "success" : null;
        }
    }
}
