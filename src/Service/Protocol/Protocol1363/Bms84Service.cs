/*
 * Transmits a one-byte payload, just the command group, through ProtocolTxRx and stores the send
 * result and Cid2 on the shared Protocol84Model instance. OptWarningCnt returns "success" when the
 * transmit reports true and null otherwise.
 */
using BmsApplication.Model;
using BmsApplication.Util;

namespace BmsApplication.Service.Protocol.Protocol1363
{
    public class Bms84Service
    {
        private static volatile Bms84Service _bms84Service;

        private Bms84Service()
        {
        }

        public static Bms84Service GetInstance()
        {
            if (_bms84Service == null)
            {
                lock (Locker)
                {
                    if (_bms84Service == null)
                    {
                        _bms84Service = new Bms84Service();
                    }
                }
            }
            return _bms84Service;
        }

        //发送响应
        public static byte[] SU_sent_84_Service(byte commandGroup)
        {
            // Builds the same single-byte layout that OptWarningCnt transmits.
            return new byte[] { commandGroup };
        }

        #region 控制柜模式下操作
        //84非故障性操作
        public static string OptWarningCnt(string protocol, byte ver, byte adr, byte cid1, byte cid2
            , byte commandGroup)
        {
            bool result = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2
                               , new byte[] { commandGroup });

            // Written even when sending fails, so the model reflects the latest attempt rather
            // than an earlier success.
            Model.Protocol84Model.GetInstance().Result = result;
            Model.Protocol84Model.GetInstance().Cid2 = Util.ConvertUtil.Bytes2HexString(cid2);
            if (result)
                return "success";
            return null;
        }
        #endregion

        //接收命令
        public Model.Protocol84Model SM_Response_84_Service(byte[] rep)
        {
            #region 84非故障性操作
            return null;
            #endregion
        }
        private static readonly object Locker = new object();
    }
}
