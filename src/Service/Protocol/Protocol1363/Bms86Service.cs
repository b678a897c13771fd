/*
 * Transmits a payload made only of the command group via ProtocolTxRx and saves the transmit flag
 * and cid2, as a hex string, on the shared Protocol86Model instance. OptWarningCnt reports
 * "success" when that flag is true and null when it is false.
 */
using BmsApplication.Model;
using BmsApplication.Util;

namespace BmsApplication.Service.Protocol.Protocol1363
{
    public class Bms86Service
    {
        private static volatile Bms86Service _bms86Service;

        private Bms86Service()
        {
        }

        public static Bms86Service GetInstance()
        {
            if (_bms86Service == null)
            {
                lock (Locker)
                {
                    if (_bms86Service == null)
                    {
                        _bms86Service = new Bms86Service();
                    }
                }
            }
            return _bms86Service;
        }

        //发送响应
        public static byte[] SU_sent_86_Service(byte commandGroup)
        {
            // Returns a new array whose single byte is commandGroup.
            return new byte[] { commandGroup };
        }

        #region 控制柜模式下操作
        //86 Ptemp1预设值放电过温故障
        public static string OptWarningCnt(string protocol, byte ver, byte adr, byte cid1, byte cid2
            , byte commandGroup)
        {
            bool result = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2
                               , new byte[] { commandGroup });

            // Updated whether or not the send worked, so the model always holds the most recent
            // attempt.
            Model.Protocol86Model.GetInstance().Result = result;
            Model.Protocol86Model.GetInstance().Cid2 = Util.ConvertUtil.Bytes2HexString(cid2);
            if (result)
                return "success";
            return null;
        }
        #endregion


        //接收命令
        public Model.Protocol86Model SM_Response_86_Service(byte[] rep)
        {
            #region 86 Ptemp1预设值放电过温故障
            return null;
            #endregion
        }
        private static readonly object Locker = new object();
    }
}
