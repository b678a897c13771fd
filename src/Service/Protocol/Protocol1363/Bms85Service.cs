/*
 * Sends the command group as the whole payload through ProtocolTxRx, then records whether the
 * transmit succeeded and the hex form of cid2 on the shared Protocol85Model instance. The string
 * result is "success" or null, following that flag.
 */
using BmsApplication.Model;

namespace BmsApplication.Service.Protocol.Protocol1363
{
    public class Bms85Service //Ptemp1预设值充电过温故障
    {
        private static volatile Bms85Service _bms85Service;

        private Bms85Service()
        {
        }

        public static Bms85Service GetInstance()
        {
            if (_bms85Service == null)
            {
                lock (Locker)
                {
                    if (_bms85Service == null)
                    {
                        _bms85Service = new Bms85Service();
                    }
                }
            }
            return _bms85Service;
        }

        //发送响应
        public static byte[] SU_sent_85_Service(byte commandGroup)
        {
            // Wraps commandGroup in a fresh one-element array.
            return new byte[] { commandGroup };
        }

        #region 控制柜模式下操作
        //85Ptemp1预设值充电过温故障
        public static string OptWarningCnt(string protocol, byte ver, byte adr, byte cid1, byte cid2
            , byte commandGroup)
        {
            bool result = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2
                               , new byte[] { commandGroup });

            // Set on every call, so a failed send overwrites the model's earlier result.
            Model.Protocol85Model.GetInstance().Result = result;
            Model.Protocol85Model.GetInstance().Cid2 = Util.ConvertUtil.Bytes2HexString(cid2);
            if (result)
                return "success";
            return null;
        }
        #endregion

        //接收命令
        public Model.Protocol85Model SM_Response_85_Service(byte[] rep)
        {
            #region 85Ptemp1预设值充电过温故障
            return null;
            #endregion
        }
        private static readonly object Locker = new object();
    }
}
