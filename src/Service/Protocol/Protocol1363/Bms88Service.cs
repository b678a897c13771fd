/*
 * Sends a command whose data is only the command group through ProtocolTxRx and keeps the transmit
 * outcome and hex-formatted cid2 on the shared Protocol88Model instance. OptWarningCnt maps a true
 * outcome to "success" and a false one to null.
 */
using BmsApplication.Model;
using BmsApplication.Util;

namespace BmsApplication.Service.Protocol.Protocol1363
{
    public class Bms88Service //Ptemp2预设值过放电故障
    {
        private static volatile Bms88Service _bms88Service;

        private Bms88Service()
        {
        }

        public static Bms88Service GetInstance()
        {
            if (_bms88Service == null)
            {
                lock (Locker)
                {
                    if (_bms88Service == null)
                    {
                        _bms88Service = new Bms88Service();
                    }
                }
            }
            return _bms88Service;
        }

        //发送响应
        public static byte[] SU_sent_88_Service(byte commandGroup)
        {
            // Gives back a fresh single-byte array holding commandGroup.
            return new byte[] { commandGroup };
        }

        #region 控制柜模式下操作
        //88 Ptemp2预设值过放电故障
        public static string OptWarningCnt(string protocol, byte ver, byte adr, byte cid1, byte cid2
            , byte commandGroup)
        {
            bool result = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2
                               , new byte[] { commandGroup });

            // Stored even on failure, so readers of the model see this attempt's outcome, not an
            // older one.
            Model.Protocol88Model.GetInstance().Result = result;
            Model.Protocol88Model.GetInstance().Cid2 = Util.ConvertUtil.Bytes2HexString(cid2);
            if (result)
                return "success";
            return null;
        }
        #endregion

        //接收命令
        public Model.Protocol88Model SM_Response_88_Service(byte[] rep)
        {
            #region 88 Ptemp2预设值过放电故障
            return null;
            #endregion
        }
        private static readonly object Locker = new object();
    }
}
