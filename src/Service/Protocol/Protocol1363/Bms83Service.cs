/*
 * Sends a protection-counter query or set command through ProtocolTxRx and parses the device's
 * reply into the shared Protocol83Model instance. OptWarningCnt picks the payload by Operation and
 * records Operation, the send result and Cid2 on the model. SM_Response_83_Service later fills
 * that same instance with eight two-byte counters from a received frame and returns it.
 */
using BmsApplication.Model;
using BmsApplication.Util;
using static BmsApplication.Model.Protocol83Model;

namespace BmsApplication.Service.Protocol.Protocol1363
{
    public class Bms83Service //软件状态保护计数器
    {
        private static volatile Bms83Service _bms83Service;

        private Bms83Service()
        {
        }

        public static Bms83Service GetInstance()
        {
            if (_bms83Service == null)
            {
                lock (Locker)
                {
                    if (_bms83Service == null)
                    {
                        _bms83Service = new Bms83Service();
                    }
                }
            }
            return _bms83Service;
        }

        //发送响应
        public static byte[] SU_sent_83_Service(byte commandGroup)
        {
            // Returns a new one-byte array holding only commandGroup.
            return new byte[] { commandGroup };
        }

        #region 控制柜模式下操作
        //查询或设置保护计数器
        //输入：Operation 操作方式，1 查询计数器，2 设置计数器
        //输出：成功返回success
        public static string OptWarningCnt(string protocol, byte ver, byte adr, byte cid1, byte cid2
            , Model.Protocol83Model.RootObject rootObject)
        {
            //发送数据帧
            bool result = false;
            Model.Protocol83Model.CommandInfo commandInfo = rootObject.commandInfo;
            // Operation 1 sends only group and operation, and 2 adds the type and two data bytes.
            // Any other value sends nothing, so result stays false and null is returned, though
            // the model is still updated.
            if (1 == rootObject.commandInfo.Operation)
                result = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2
                    , new byte[] { commandInfo.commandGroup, commandInfo.Operation });
            if (2 == rootObject.commandInfo.Operation)
            {
                //控制柜设置参数
                byte[] commandDataB = ConvertUtil.Int16ToHex8(commandInfo.commandDataI);
                result = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2
                             , new byte[] { commandInfo.commandGroup, commandInfo.Operation
                                , commandInfo.commandType,commandDataB[0], commandDataB[1] });
            }

            Model.Protocol83Model.GetInstance().Operation = commandInfo.Operation;
            Model.Protocol83Model.GetInstance().Result = result;
            Model.Protocol83Model.GetInstance().Cid2 = Util.ConvertUtil.Bytes2HexString(cid2);
            if (result)
                return "success";
            return null;
        }
        #endregion

        //接收命令
        //响应，解析接收到的数据
        public Model.Protocol83Model SM_Response_83_Service(byte[] rep)//返回数据
        {
            Protocol83Model response_json = Model.Protocol83Model.GetInstance();
            // Reads start at byte 7 because each ++pos increments before indexing: Cid2 is at 7,
            // Operation at 8, then eight counters at bytes 9–10 through 23–24, so rep must hold at
            // least 25 bytes.
            int pos = 6;
            response_json.Cid2 = ConvertUtil.Bytes2HexString(rep[++pos]);
            response_json.Operation = rep[++pos];
            // C# evaluates arguments left to right, so the two rep[++pos] reads take consecutive
            // bytes in order.
            response_json.OCHG_PROT_Cnts = ConvertUtil.Hex8toString(rep[++pos], rep[++pos]);
            response_json.ODISCH_PROT_Cnts = ConvertUtil.Hex8toString(rep[++pos], rep[++pos]);
            response_json.OC_PROT_Cnts = ConvertUtil.Hex8toString(rep[++pos], rep[++pos]);
            response_json.TEMP_PROT_Cnts = ConvertUtil.Hex8toString(rep[++pos], rep[++pos]);
            response_json.Short_circuit_PROT_Cnts = ConvertUtil.Hex8toString(rep[++pos], rep[++pos]);
            response_json.MOS_H_TEMP_PROT_Cnts = ConvertUtil.Hex8toString(rep[++pos], rep[++pos]);
            response_json.ENV_H_TEMP_PROT_Cnts = ConvertUtil.Hex8toString(rep[++pos], rep[++pos]);
            response_json.ENV_L_TEMP_PROT_Cnts = ConvertUtil.Hex8toString(rep[++pos], rep[++pos]);
            return response_json;
        }
        private static readonly object Locker = new object();
    }
}
