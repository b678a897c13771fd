/*
 * Transmits the command group as a one-byte payload with ProtocolTxRx and writes the send flag and
 * cid2 as hex onto the shared Protocol89Model instance. OptWarningCnt answers "success" when the
 * flag is true and null when it is false.
 */
using BmsApplication.Model;
using BmsApplication.Util;

namespace BmsApplication.Service.Protocol.Protocol1363
{
    public class Bms89Service //PCell1pre电池欠压预设值
    {
        private static volatile Bms89Service _bms89Service;

        private Bms89Service()
        {
        }

        public static Bms89Service GetInstance()
        {
            if (_bms89Service == null)
            {
                lock (Locker)
                {
                    if (_bms89Service == null)
                    {
                        _bms89Service = new Bms89Service();
                    }
                }
            }
            return _bms89Service;
        }

        //发送响应
        public static byte[] SU_sent_89_Service(byte commandGroup)
        {
            // Returns a new array with commandGroup as its only byte.
            return new byte[] { commandGroup };
        }

        #region 控制柜模式下操作   PCell1pre电池欠压预设值
        public static string OptWarningCnt(string protocol, byte ver, byte adr, byte cid1, byte cid2
            , byte commandGroup)
        {

            bool result = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2
                               , new byte[] { commandGroup });

            // Assigned on every call, so a failed send overwrites whatever result the model held
            // before.
            Model.Protocol89Model.GetInstance().Result = result;
            Model.Protocol89Model.GetInstance().Cid2 = Util.ConvertUtil.Bytes2HexString(cid2);
            if (result)
                return "success";
            return null;
        }
        #endregion

        //接收命令
        public Model.Protocol89Model SM_Response_89_Service(byte[] rep)
        {
            #region 89 PCell1pre电池欠压预设值
            return null;
            #endregion
        }
        private static readonly object Locker = new object();
    }
}
