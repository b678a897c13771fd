/*
 * Requests a history warning from a BMS and decodes one event record into the shared
 * Protocol4CModel singleton. GetHistoryWarning sends commandType then commandGroup through
 * ProtocolTxRx with up to three attempts, and stores the address, result and CID2 on the model.
 * SM_Response_4C_Service later reads the reply's timestamp and event fields from fixed offsets
 * starting at rep[7].
 */
using BmsApplication.Model;
using BmsApplication.Util;
using log4net;
using System;
using ConvertUtil = BmsApplication.Util.ConvertUtil;

namespace BmsApplication.Service.Protocol.Protocol1363
{
    public class Bms4CService
    {
        #region singleton

        private static volatile Bms4CService _bms4CService = null;

        public static Bms4CService GetInstance()
        {
            if (_bms4CService == null)
            {
                lock (Locker)
                {
                    if (_bms4CService == null)
                    {
                        _bms4CService = new Bms4CService();
                    }
                }
            }
            return _bms4CService;
        }
        #endregion
        private Bms4CService()
        {
        }
        private static readonly object Locker = new object();

        //获取4C实时告警信息
        public static byte[] SU_sent_4C_Service()
        {
            // The request bytes are assembled inside GetHistoryWarning, not here.
            return null;

        }

        public static string GetHistoryWarning(string protocol, byte ver, byte adr,
            byte cid1, byte cid2, byte commandGroup, byte commandType)
        {
            bool rslt = false;
            // Same retry rule as the 4B request: at most three sends, stopping at the first
            // success, with the model updated either way.
            for (int i = 0; i < 3; i++)
            {
                rslt = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2,
                    new byte[] { commandType, commandGroup });
                if (rslt)
                {
                    break;
                }
            }

            Model.Protocol4CModel.GetInstance().Addr = adr;
            Model.Protocol4CModel.GetInstance().Result = rslt;
            Model.Protocol4CModel.GetInstance().Cid2 = ConvertUtil.Bytes2HexString(cid2);
            return rslt ? "success" : null;
        }

        #region analyze 4C response data
        private string _timeConvert(byte data)
        {
            string result = Convert.ToString(data, 10);
            if (1 == result.Length)
                result = '0' + result;
            return result;
        }

        /// <summary>
        /// SM 编码 BMS响应实时数据
        /// </summary>
        /// <param name="rep"></param>
        /// <returns></returns>
        public Protocol4CModel SM_Response_4C_Service(byte[] rep)
        {
            Protocol4CModel protocol4CModel = Protocol4CModel.GetInstance();
            // Starts at 6 so that the first pre-incremented read is rep[7]. Unlike the 4B parser,
            // this one uses the month byte as is and splits off no record-type bits.
            int current = 7 - 1;

            protocol4CModel.DATATYPE = rep[++current];
            protocol4CModel.DATAFLAG = rep[++current];

            string data_time = "20";
            data_time += _timeConvert(rep[++current]);
            data_time += '-';
            data_time += _timeConvert(rep[++current]);
            data_time += '-';
            data_time += _timeConvert(rep[++current]);
            data_time += ' ';
            data_time += _timeConvert(rep[++current]);
            data_time += ':';
            data_time += _timeConvert(rep[++current]);
            data_time += ':';
            data_time += _timeConvert(rep[++current]);

            protocol4CModel.DATATIME = data_time;

            int statusAndRank = 0;
            protocol4CModel.eventLog.EventType = rep[++current];
            // Bit 7 of this byte is the status flag and bits 0 to 6 are the rank. For example,
            // 0x85 gives EventStatus 1 and EventRank 5, while 0x05 gives 0 and 5.
            statusAndRank = rep[++current];
            protocol4CModel.eventLog.EventStatus = ((statusAndRank & 0x80) == 0x80) ? 1 : 0;
            protocol4CModel.eventLog.EventRank = statusAndRank & 0x7F;
            protocol4CModel.eventLog.EventNo = rep[++current];
            // ConvertUtil builds each value from two consecutive bytes, passed earlier byte first.
            // Nothing is caught, so a short frame throws to the caller.
            protocol4CModel.eventLog.EventData = ConvertUtil.Hex8Combine(rep[++current], rep[++current]);
            protocol4CModel.eventLog.EventReferenceVal = ConvertUtil.Hex8Combine(rep[++current], rep[++current]);
            return protocol4CModel;
        }
        #endregion
    }
}
