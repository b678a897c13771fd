/*
 * Passes a single byte, the command group, to ProtocolTxRx as the command data, then stores the
 * returned flag and cid2 converted to hex on the shared Protocol87Model instance. Callers get
 * "success" on a true flag and null otherwise.
 */
using BmsApplication.Model;
using BmsApplication.Util;

namespace BmsApplication.Service.Protocol.Protocol1363
{
    public class Bms87Service //Ptemp2预设值过充电故障
    {
        private static volatile Bms87Service _bms87Service;

        private Bms87Service()
        {
        }

        public static Bms87Service GetInstance()
        {
            if (_bms87Service == null)
            {
                lock (Locker)
                {
                    if (_bms87Service == null)
                    {
                        _bms87Service = new Bms87Service();
                    }
                }
            }
            return _bms87Service;
        }

        //发送响应
        public static byte[] SU_sent_87_Service(byte commandGroup)
        {
            // Produces a one-byte array containing just commandGroup.
            return new byte[] { commandGroup };
        }

        #region 控制柜模式下操作
        //87 Ptemp2预设值放电过温故障
        public static string OptWarningCnt(string protocol, byte ver, byte adr, byte cid1, byte cid2
            , byte commandGroup)
        {
            bool result = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2
                               , new byte[] { commandGroup });

            // Always assigned, so a failed transmit replaces any earlier true value held by the
            // model.
            Model.Protocol87Model.GetInstance().Result = result;
            Model.Protocol87Model.GetInstance().Cid2 = Util.ConvertUtil.Bytes2HexString(cid2);
            if (result)
                return "success";
            return null;
        }
        #endregion

        //接收命令
        public Model.Protocol87Model SM_Response_87_Service(byte[] rep)
        {
            #region 87 Ptemp2预设值放电过温故障
            return null;
            #endregion
        }
        private static readonly object Locker = new object();
    }
}
