/*
 * Sends a basic-parameter command through the shared ProtocolTxRx transmitter and records the
 * outcome on the shared Protocol81Model instance. SetBasicParams then serializes that model to
 * JSON as its reply. The class holds no data of its own and is created lazily as a singleton.
 */
namespace BmsApplication.Service.Protocol.Protocol1363
{
    public class Bms81Service //配置参数
    {
        //单例
        private static volatile Bms81Service _bms81Service;

        private Bms81Service()
        {
        }

        public static Bms81Service GetInstance()
        {
            // Double-checked locking: the volatile field lets the unlocked check see a published
            // instance, and the second check under the lock stops two racing threads from each
            // creating one.
            if (_bms81Service == null)
            {
                lock (Locker)
                {
                    if (_bms81Service == null)
                    {
                        _bms81Service = new Bms81Service();
                    }
                }
            }
            return _bms81Service;
        }

        //发送响应
        public static byte[] SU_sent_81_Service(Model.Protocol80Model request_json)
        {
            return null;
        }

        //配置基本参数
        public static string SetBasicParams(string protocol, byte ver, byte adr, byte cid1, byte cid2
            , byte commandGroup, byte commandType, int commandDataI)
        {
            bool result = false;
            byte[] commandDataB = Util.ConvertUtil.Int16ToHex8(commandDataI);
            // The payload is four bytes: group, type, then the two bytes Int16ToHex8 returns for
            // commandDataI, in that order.
            result = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2
                , new byte[] { commandGroup, commandType, commandDataB[0], commandDataB[1] });
            Model.Protocol81Model.GetInstance().Result = result;
            Model.Protocol81Model.GetInstance().Cid2 = Util.ConvertUtil.Bytes2HexString(cid2);
            Model.Protocol81Model.GetInstance().commandType = commandType;
            if (result)
                return Util.JSONUtil.Convert2Json(Model.Protocol81Model.GetInstance());
            return null;
        }

        //接收命令
        public Model.Protocol81Model SM_Response_81_Service(byte[] SM_response)
        {
            return Model.Protocol81Model.GetInstance();
        }
        /// <summary>
        /// Static field initializers run before any static member is used, so Locker is set before
        /// the first lock in GetInstance even though it is declared last.
        /// </summary>
        private static readonly object Locker = new object();
    }
}
