/*
 * Queries the setting status of a command. GetSettingStatus sends a command group and type, taken
 * from a RootObject, through ProtocolTxRx and stores the outcome on the Protocol50Model singleton.
 * SM_Response_50_Service copies the reply's address and command bytes back onto that model.
 */
using System.Collections.Generic;
using BmsApplication.Model;
using BmsApplication.Util;

namespace BmsApplication.Service.Protocol.Protocol1363
{
    public class Bms50Service
    {
        #region singleton
        private static volatile Bms50Service _bms50Service = null;
        public static Bms50Service GetInstance()
        {
            if (_bms50Service == null)
            {
                lock (Locker)
                {
                    if (_bms50Service == null)
                    {
                        _bms50Service = new Bms50Service();
                    }
                }
            }
            return _bms50Service;
        }
        #endregion
        private Bms50Service() { }

        private static readonly object Locker = new object();

        //获取50设置状态
        public static byte[] SU_sent_50_Service()
        {
            return null;
        }

        /// <summary>
        /// SM编码 BMS响应50设置状态
        /// </summary>
        /// <param name="rep"></param>
        /// <returns></returns>
        public Protocol50Model SM_Response_50_Service(byte[] rep)
        {
            Protocol50Model protocol50Model = Protocol50Model.GetInstance();
            // Fixed positions: rep[2] becomes the address as hex text, rep[7] the command group,
            // and rep[8] and rep[9] a two-byte command-type list. A frame shorter than ten bytes
            // throws.
            protocol50Model.Addr = ConvertUtil.Bytes2HexString(rep[2]);
            protocol50Model.commandInfo.commandGroup = rep[7];
            List<byte> list = new List<byte>();
            list.Add(rep[8]);
            list.Add(rep[9]);
            protocol50Model.commandInfo.commandType = list;
            return protocol50Model;
        }

        public static string GetSettingStatus(Protocol50Model.RootObject root)
        {
            // The body is the group byte followed by only the first command-type byte, so
            // commandType must hold at least one element. This order is the reverse of the 4B and
            // 4C request bodies.
            bool rslt  = ProtocolTxRx.GetInstance().Tx(root.Protocol, root.VER, root.ADR, root.CID1, root.CID2,
                        new byte[] { root.commandInfo.commandGroup, root.commandInfo.commandType[0] });

            Protocol50Model.GetInstance().Result = rslt;
            Protocol50Model.GetInstance().Cid2 = ConvertUtil.Bytes2HexString( root.CID2);
            return rslt ? "success" : null;
        }
    }
}
