/*
 * Sends system-parameter-setting commands and records the outcome in the shared Protocol49Model.
 * SetSystemParams converts the caller's string value into bytes by a rule chosen from commandType:
 * a 16-bit number or 20 bytes of text. It sends commandGroup, commandType, then those bytes. A
 * commandType outside both lists, or text that does not convert to 20 bytes, is not sent and is
 * reported as failure.
 */
using System.Linq;
using BmsApplication.Model;
using BmsApplication.Util;
using System.Collections.Generic;

namespace BmsApplication.Service.Protocol.Protocol1363
{
    /// <summary>
    /// 控制模块 49H类型业务处理
    /// </summary>
    public class Bms49Service
    {
        private static volatile Bms49Service _bms49Service;
        private static readonly object Locker = new object();
        //定义设置参数类型
        private static readonly byte[] CommandType2Bytes = { 0x80, 0x81, 0x82, 0x83, 0x84, 0x85, 0x86, 0xc0, 0xc1, 0xc2, 0xc3, 0xc4 };

        /// <summary>
        /// Command types whose string value is sent as text and must convert to exactly 20 bytes.
        /// </summary>
        private static readonly byte[] CommandType20Bytes = { 0xc5, 0xc6 };

        public static Bms49Service GetInstance()
        {
            if (_bms49Service == null)
            {
                lock (Locker)
                {
                    if (_bms49Service == null)
                        _bms49Service = new Bms49Service();
                }
            }
            return _bms49Service;
        }

        private Bms49Service()
        {
        }
        /// <summary>
		/// send 49H 
		/// 友情提醒：请勿调用此方法
		/// </summary>
        public static byte[] SU_sent_49_Service()
        {
            // Builds no frame and always returns null.
            return null;
        }
        /// <summary>
        /// 设置系统参数
        /// </summary>
        /// <param name="protocol">协议类型</param>
        /// <param name="ver">协议版本</param>
        /// <param name="adr">协议地址</param>
        /// <param name="cid1">协议cid1</param>
        /// <param name="cid2">协议cid2</param>
        /// <param name="commandGroup">命令组</param>
        /// <param name="commandType">命令类型</param>
        /// <param name="commandDataI">命令和数据</param>
        public static string SetSystemParams(string protocol, byte ver, byte adr, byte cid1, byte cid2, byte commandGroup, byte commandType, string commandDataI)
        {
            // dataFlag first means the value converted correctly, and is then replaced by the Tx
            // outcome.
            byte[] commandData = null;
            bool dataFlag = false;
            if (CommandType2Bytes.Contains(commandType))
            {
                // Convert.ToInt16 throws for text that is not a number or falls outside
                // -32768..32767, and it does so before anything is sent.
                commandData = ConvertUtil.Int16ToHex8(System.Convert.ToInt16(commandDataI));
                dataFlag = true;
            }
            if (CommandType20Bytes.Contains(commandType))
            {
                commandData = ConvertUtil.String2AsciiHex(commandDataI);
                // A result of any other length leaves dataFlag false, so nothing is sent.
                if (commandData.Length == 20)
                    dataFlag = true;
            }
            if (dataFlag)
            {
                List<byte> data = commandData.ToList();
                // Frame layout: commandGroup, commandType, then the value bytes.
                data.Insert(0, commandGroup);
                data.Insert(1, commandType);

                dataFlag = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2, data.ToArray());
            }
            // Written even when validation failed, so a rejected value still sets Result to false.
            Protocol49Model.GetInstance().Result = dataFlag;
            Protocol49Model.GetInstance().Cid2 = ConvertUtil.Bytes2HexString(cid2);
            if (dataFlag)
            {
                return "success";
            }
            return null;
        }
        /// <summary>
        /// 协议解码49协议
        /// </summary>
        /// <param name="rep"></param>
        /// <returns></returns>
        public Protocol49Model SM_Response_49_Service(byte[] rep)
        {
            return Protocol49Model.GetInstance();
        }
    }
}
