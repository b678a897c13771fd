/*
 * Requests a history record from a BMS and decodes the reply into the shared Protocol4BModel
 * singleton. GetHistoryData sends the request through ProtocolTxRx and stores the address, result
 * and CID2 on the model. The reply frame is then handed to SM_Response_4B_Service, which walks the
 * byte array with one running index and fills the model's pack_No_History_Data_List. Private
 * helpers expand bit fields into boolean flags, bit-position lists and comma-joined label strings.
 * The cell and temperature blocks, and the scaled two-byte readings, are delegated to
 * Bms42Service. Every parse writes into the same singleton objects, so a new reply overwrites the
 * previous one.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using BmsApplication.Model;
using BmsApplication.Util;
using log4net;
using ConvertUtil = BmsApplication.Util.ConvertUtil;

namespace BmsApplication.Service.Protocol.Protocol1363
{
    public class Bms4BService
    {
        #region singleton
        /// <summary>
        /// Double-checked locking: the volatile field lets the unlocked first check see a fully
        /// built instance. The second check inside the lock stops two threads that both saw null
        /// from each creating an instance.
        /// </summary>
        private static volatile Bms4BService _bms4BService = null;
        public static Bms4BService GetInstance()
        {
            if (_bms4BService == null)
            {
                lock (Locker)
                {
                    if (_bms4BService == null)
                    {
                        _bms4BService = new Bms4BService();
                    }
                }
            }
            return _bms4BService;
        }
        #endregion
        private Bms4BService()
        {
        }
        private static readonly ILog logger = LogUtil.GetLogInstance(typeof(Bms4BService));
        private static readonly object Locker = new object();
        /// <summary>
        /// Bms42Service is fetched once, when this singleton is built. SM_Response_4B_Service
        /// relies on it for scaled two-byte readings and for the cell and temperature lists.
        /// </summary>
        private Bms42Service _bms42 = Bms42Service.GetInstance();
        //获取4B实时数据
        public static byte[] SU_sent_4B_Service(byte commandGroup)
        {
            // The request body is just the command-group byte, e.g. 0x01 gives { 0x01 }.
            return new byte[] { commandGroup };
        }

        public static string GetHistoryData(string protocol, byte ver, byte adr,
            byte cid1, byte cid2, byte commandGroup, byte commandType)
        {
            bool rslt = false;
            // At most three sends; the loop stops at the first Tx that returns true, so rslt holds
            // the outcome of the last attempt made.
            for (int i = 0; i < 3; i++)
            {
                rslt = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2,
                    new byte[] { commandType, commandGroup });
                if (rslt)
                {
                    break;
                }
            }

            // These model fields are written whether or not any attempt succeeded, so a failed
            // request shows up on the shared model as Result false.
            Model.Protocol4BModel.GetInstance().Addr = adr;
            Model.Protocol4BModel.GetInstance().Result = rslt;
            Model.Protocol4BModel.GetInstance().Cid2 = ConvertUtil.Bytes2HexString(cid2);
            // Callers get the literal "success" or null, not the bool.
            return rslt ? "success" : null;
        }

        #region analyze 4B response data
        private string _timeConvert(byte data)
        {
            // Decimal text padded to two digits: 7 gives "07" and 23 stays "23"; values of 100 or
            // more keep all three digits.
            string result = System.Convert.ToString(data, 10);
            if (1 == result.Length)
                result = '0' + result;
            return result;
        }
        private static string _alarmFlag(uint input)
        {
            // Writes into the shared model's history object: every call overwrites all 22 alarm
            // booleans, including those for clear bits.
            Model.Protocol4BModel.Pack_No_History_Data historyData = Model.Protocol4BModel.GetInstance().pack_No_History_Data_List;
            string result = "";
            historyData.alarm_flag_list.cell_OVV_alarm = ConvertUtil.isBit(input, 0);
            historyData.alarm_flag_list.cell_UNDV_alarm = ConvertUtil.isBit(input, 1);
            historyData.alarm_flag_list.cell_abnormal = ConvertUtil.isBit(input, 2);
            historyData.alarm_flag_list.V_DIF_OH = ConvertUtil.isBit(input, 3);
            historyData.alarm_flag_list.accumulated_O_TOT_V = ConvertUtil.isBit(input, 4);
            historyData.alarm_flag_list.accumulated_UND_TOT_V = ConvertUtil.isBit(input, 5);
            historyData.alarm_flag_list.ENV_O_TEMP = ConvertUtil.isBit(input, 6);
            historyData.alarm_flag_list.ENV_UND_TEMP = ConvertUtil.isBit(input, 7);
            historyData.alarm_flag_list.MOS_O_TEMP = ConvertUtil.isBit(input, 8);
            historyData.alarm_flag_list.MOS_UND_TEMP = ConvertUtil.isBit(input, 9);
            historyData.alarm_flag_list.CHG_O_TEMP = ConvertUtil.isBit(input, 10);
            historyData.alarm_flag_list.CHG_UND_TEMP = ConvertUtil.isBit(input, 11);
            historyData.alarm_flag_list.DISCH_O_TEMP = ConvertUtil.isBit(input, 12);
            historyData.alarm_flag_list.DISCH_UND_TEMP = ConvertUtil.isBit(input, 13);
            historyData.alarm_flag_list.TEMP_DIF_OH = ConvertUtil.isBit(input, 14);
            historyData.alarm_flag_list.CHG_MOS_fail = ConvertUtil.isBit(input, 15);
            historyData.alarm_flag_list.DISCH_MOS_fail = ConvertUtil.isBit(input, 16);
            historyData.alarm_flag_list.CHG_OC = ConvertUtil.isBit(input, 17);
            historyData.alarm_flag_list.DISCH_OC = ConvertUtil.isBit(input, 18);
            historyData.alarm_flag_list.CHG_CAB_communication = ConvertUtil.isBit(input, 19);
            historyData.alarm_flag_list.GPRS_communication = ConvertUtil.isBit(input, 20);
            historyData.alarm_flag_list.fire_alarm = ConvertUtil.isBit(input, 21);

            Dictionary<int, string> codeMap = new Dictionary<int, string>{
            { 0,  "单体过高告警" }, { 1,  "单体过低告警" }, { 2,  "单体异常" }, { 3,  "压差过大" },
            { 4,  "累计总压过高" }, { 5,  "累计总压过低" }, { 6,  "环境温度过高告警" }, { 7,  "环境温度过低告警" },
            { 8,  "MOS管温度过高" }, { 9,  "MOS管温度过低" }, { 10, "电池充电高温" }, { 11,  "电池充电低温" },
            { 12,  "电池放电高温" }, { 13,  "电池放电低温" }, { 14,  "温差过大" }, { 15,  "充电MOS管故障" },
            { 16,  "放电MOS管故障" }, { 17,  "充电过流1" }, { 18,  "放电过流1" }, { 19,  "充电柜通信" },
            { 20,  "GPRS通信告警" }, { 21,  "消防告警" } };
            // Only bits 0 to 21 have labels, so set bits above 21 are left out of the string,
            // though _alarmFlagList still reports them. Each label is followed by a comma: input
            // 0x5 (bits 0 and 2) yields the bit-0 label, a comma, the bit-2 label and a trailing
            // comma. Input 0 yields an empty string.
            for (int i = 0; i <= 21; i++)
            {
                if (ConvertUtil.isBit(input, i))
                {
                    result += codeMap[i];
                    result += ",";
                }
            }

            return result;
        }

        /// <summary>
        /// 返回告警bit列表
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        private static List<int> _alarmFlagList(uint input)
        {
            // Collects the positions of set bits across the full 32-bit word, e.g. 0x00200001
            // gives [0, 21]; a zero word gives an empty list.
            List<int> result = new List<int>();
            for (int i = 0; i < 32; i++)
            {
                if (ConvertUtil.isBit(input, i))
                {
                    result.Add(i);
                }
            }

            return result;
        }

        /// <summary>
        /// 获取保护信息
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        private static string _ProtFlag(uint input)
        {
            // Like _alarmFlag, this writes into the shared model. Only bits 21 to 27 are copied
            // into the PROT_flag_list booleans, and bits 0 to 20 affect neither the booleans nor
            // the returned string.
            Model.Protocol4BModel.Pack_No_History_Data historyData = Model.Protocol4BModel.GetInstance().pack_No_History_Data_List;
            string result = "";
            historyData.PROT_flag_list.fuse = ConvertUtil.isBit(input, 21);
            historyData.PROT_flag_list.SOC_L_PROT = ConvertUtil.isBit(input, 22);
            historyData.PROT_flag_list.Short_circuit_PROT = ConvertUtil.isBit(input, 23);
            historyData.PROT_flag_list.limit_C_PROT = ConvertUtil.isBit(input, 24);
            historyData.PROT_flag_list.sample_fail = ConvertUtil.isBit(input, 25);
            historyData.PROT_flag_list.NTC_fail = ConvertUtil.isBit(input, 26);
            historyData.PROT_flag_list.SYS_fai = ConvertUtil.isBit(input, 27);
            Dictionary<int, string> codeMap = new Dictionary<int, string>{
            { 0,  "单体过压保护" }, { 1,  "单体欠压保护" }, { 2,  "总体过压保护" }, { 3,  "总压欠压保护" },
            { 4,  "充电过流 1 保护" }, { 5,  "充电过流 2 保护" }, { 6,  "放电过流 1 保护" },
            { 7,  "放电过流 2 保护" }, { 8,  "短路保护" }, { 9,  "充电过温保护" }, { 10,  "充电低温保护" },
            { 11,  "放电过温保护" }, { 12,  "放电低温保护" }, { 13, "反接保护" }, { 14, "充电 MOS 故障" },
            { 15, "放电 MOS 故障" }, { 16, "电池锁定" }, { 17, "压差过大保护" }, { 18, "AFE 故障" },
            { 19, "满充保护" }, { 20, "断线保护" }, { 21, "熔断丝烧断" }, { 22, "SOC过低保护" }, { 23, "短路保护" },
            { 24, "限流频繁保护" }, { 25, "采样故障" }, { 26, "NTC故障" }, { 27, "系统故障" } };
            // The labels of bits 21 to 27 are the ones the flags above are set from.
            for (int i = 21; i <= 27; i++)
            {
                if (ConvertUtil.isBit(input, i))
                {
                    result += codeMap[i];
                    result += ",";
                }
            }
            return result;
        }

        /// <summary>
        /// Gives the same result as _convertList(input, 32): every set bit position from 0 to 31,
        /// whichever bits _ProtFlag labels.
        /// </summary>
        private static  List<int> _ProtFlagList(uint input)
        {
            List<int> result= new List<int>();
            for (int i = 0; i < 32; i++)
            {
                if (ConvertUtil.isBit(input, i))
                {
                    result.Add(i);
                }
            }
            return result;
        }

        /// <summary>
        /// Builds text for bits 0 and 1 in turn. Each part is the keyMap label, a space, a valueMap
        /// label and a comma. j is reset to 1 on each pass and drops to 0 when the bit is clear, so
        /// a set bit picks valueMap[1] and a clear bit valueMap[0].
        /// </summary>
        private static string _MOS_Status(UInt16 input)
        {
            string result = "";
            Dictionary<int, string> keyMap = new Dictionary<int, string>{
            { 0,  "充电管状态" }, { 1,  "放电管状态" } };
            Dictionary<int, string> valueMap = new Dictionary<int, string>{
            { 0,  "断开" }, { 1,  "闭合" } };
            int j = 0;
            for (int i = 0; i <= 1; i++)
            {
                j = 1;
                result += keyMap[i];
                result += ' ';
                if (!ConvertUtil.isBit(input, i))
                {
                    j = 0;
                }

                result += valueMap[j]; result += ',';
            }

            return result;
        }

        private string _isSetNull(Byte hexHigh1, Byte hexHigh2, Byte hexLow1, Byte hexLow2)
        {
            // Returns the decimal text ConvertUtil builds from the four bytes, except that a value
            // of exactly 2147483647 (Int32.MaxValue) is returned as null.
            string result = ConvertUtil.Hex8toString(hexHigh1, hexHigh2, hexLow1, hexLow2);
            return (result == "2147483647") ? null : result;
        }

        private string _isSetNull(Byte hexHigh, Byte hexLow)
        {
            string result = ConvertUtil.Hex8toString(hexHigh, hexLow);
            // Two-byte form: text equal to "32767" (Int16.MaxValue) becomes null.
            return (result == "32767") ? null : result;
        }

        private string _isSetNull(Byte hex)
        {
            // One-byte form: the byte 127 becomes null, and any other byte becomes its decimal
            // text.
            string result = System.Convert.ToString(hex, 10);
            return (result == "127") ? null : result;
        }

        /// <summary>
        /// input to a bit list, len(bit)
        /// </summary>
        /// <param name="input"></param>
        /// <param name="len"></param>
        /// <returns></returns>
        private static List<int> _convertList(uint input, uint len)
        {
            // Checks bits 0 to len-1 only, e.g. input 0xA5 with len 8 gives [0, 2, 5, 7]; len 0
            // gives an empty list.
            List< int> result = new List<int>();
            for (int i = 0; i < len; i++)
            {
                if (ConvertUtil.isBit(input, i))
                    result.Add( i);
            }

            return result;
        }
        #endregion


        /// <summary>
        /// SM编码 BMS响应实时数据
        /// </summary>
        /// <param name="rep"></param>
        /// <returns></returns>
        public Model.Protocol4BModel SM_Response_4B_Service(byte[] rep)
        {
            // Fills and returns the singleton rather than a new object, so every holder of the
            // model sees this reply's values.
            Model.Protocol4BModel protocol4BModel = Model.Protocol4BModel.GetInstance();
            Model.Protocol4BModel.Pack_No_History_Data pack_No_History_Data_List = protocol4BModel.pack_No_History_Data_List;

            // The index starts at 6 and every read pre-increments it, so the first byte taken is
            // rep[7]. C# evaluates each argument list left to right, so the first argument gets
            // the earlier byte. Nothing checks rep's length, so a frame too short for these
            // offsets throws IndexOutOfRangeException to the caller.
            int current = 7 - 1;

            protocol4BModel.DATATYPE = rep[++current];
            protocol4BModel.DATAFLAG = rep[++current];

            // The year byte supplies the last two digits after a fixed "20", giving text of the
            // form 20yy-mm-dd hh:mm:ss.
            string data_time = "20";
            data_time += _timeConvert(rep[++current]);
            data_time += '-';

            // The month byte can also carry a record type. Any value above 12 is split: the low
            // two bits become the record type and the high nibble the month. For example, 0x31
            // (49) gives recordType 1 and month 3, while a plain 5 keeps month 5 and recordType 0.
            byte month = rep[++current];
            logger.Info("month is " + month);
            int recordType = 0;
            if (month > 12)
            {
                recordType = month & 0x03;
                month = (byte)((month >> 4) & 0x0F);
            }
            data_time += _timeConvert((byte)(month & 0x3F));
            data_time += '-';
            data_time += _timeConvert(rep[++current]);
            data_time += ' ';
            data_time += _timeConvert(rep[++current]);
            data_time += ':';
            data_time += _timeConvert(rep[++current]);
            data_time += ':';
            data_time += _timeConvert(rep[++current]);

            protocol4BModel.DATATIME = data_time;

            pack_No_History_Data_List.TOT_Vs = _bms42.getValeAndShift(rep[++current], rep[++current], 10d);
            pack_No_History_Data_List.TOT_C = _bms42.getValeAndShift(rep[++current], rep[++current], 10d);
            // These fields are reset first because each branch below fills only its own set, and
            // the model is reused between calls. Without the reset, a record of the other type
            // would keep values from an earlier reply.
            pack_No_History_Data_List.Num_CHG_CNT = "0";
            pack_No_History_Data_List.Num_DISCH_CNT = "0";
            pack_No_History_Data_List.CHG_depth = "0";
            pack_No_History_Data_List.DISCH_depth = "0";
            pack_No_History_Data_List.runnning_mile = "0";
            pack_No_History_Data_List.EventCode = pack_No_History_Data_List.EventRecover = 0;
            pack_No_History_Data_List.EventCodeList = pack_No_History_Data_List.EventRecoverList = null;
            // Both layouts take exactly 12 bytes (2+2+4+4 here, 2+2+2+2+4 below), so the fields
            // read after the branch sit at the same offsets either way.
            if (recordType == 1)
            {
                pack_No_History_Data_List.Num_CHG_CNT = _isSetNull(rep[++current], rep[++current]);
                pack_No_History_Data_List.Num_DISCH_CNT = _isSetNull(rep[++current], rep[++current]);
                pack_No_History_Data_List.EventCode = ConvertUtil.Hex8toUInt32(rep[++current], rep[++current], rep[++current], rep[++current]);
                // The raw 32-bit event and recovery words are stored alongside the positions of
                // their set bits.
                pack_No_History_Data_List.EventCodeList = _convertList(pack_No_History_Data_List.EventCode, 32);
                pack_No_History_Data_List.EventRecover = ConvertUtil.Hex8toUInt32(rep[++current], rep[++current], rep[++current], rep[++current]);
                pack_No_History_Data_List.EventRecoverList = _convertList(pack_No_History_Data_List.EventRecover, 32);
            }
            else
            {
                pack_No_History_Data_List.Num_CHG_CNT = _isSetNull(rep[++current], rep[++current]);
                pack_No_History_Data_List.Num_DISCH_CNT = _isSetNull(rep[++current], rep[++current]);
                pack_No_History_Data_List.CHG_depth = _isSetNull(rep[++current], rep[++current]);
                pack_No_History_Data_List.DISCH_depth = _isSetNull(rep[++current], rep[++current]);
                pack_No_History_Data_List.runnning_mile = _isSetNull(rep[++current], rep[++current], rep[++current], rep[++current]);
            }
            pack_No_History_Data_List.SOH = _bms42.getValeAndShift(rep[++current], rep[++current], 10d);
            pack_No_History_Data_List.SOC = _bms42.getValeAndShift(rep[++current], rep[++current], 10d);
            // A single status byte, expanded to the positions of its set bits.
            pack_No_History_Data_List.MOS_status = (_convertList(rep[++current], 8));

            pack_No_History_Data_List.rated_CAP = _isSetNull(rep[++current], rep[++current]);
            pack_No_History_Data_List.ENV_TEMP = _bms42.getValeAndShift(rep[++current], rep[++current], 10d);
            pack_No_History_Data_List.MOS_TEMP = _bms42.getValeAndShift(rep[++current], rep[++current], 10d);

            // Each 32-bit word feeds two helpers. One returns a label string and also updates the
            // model's boolean flags; the other returns every set bit position.
            uint alarm_Flag = ConvertUtil.Hex8toUInt32(rep[++current], rep[++current], rep[++current], rep[++current]);
            pack_No_History_Data_List.alarm_flag_list_string = _alarmFlag(alarm_Flag);
            pack_No_History_Data_List.alarmFlagList = _alarmFlagList(alarm_Flag);
            logger.Info("alarmFlagList:" + alarm_Flag);
            uint protect_Flag = ConvertUtil.Hex8toUInt32(rep[++current], rep[++current], rep[++current], rep[++current]);
            pack_No_History_Data_List.PROT_flag_list_string = _ProtFlag(protect_Flag);
            pack_No_History_Data_List.protectFlagList = _ProtFlagList(protect_Flag);
            logger.Info("protectFlagList:" + protect_Flag);

            // start is left on the cell-count byte, and _CollectCellList receives that index
            // together with the count.
            int num_of_cells = rep[++current];
            int start = current;
            pack_No_History_Data_List.num_of_cells = System.Convert.ToString(num_of_cells, 10);
            pack_No_History_Data_List.cell_list = _bms42._CollectCellList(rep, num_of_cells, start);

            // Cells take two bytes each after the count byte, so the temperature-count byte
            // follows them. With the count at index 60 and 16 cells, temp_start = 32 + 61 = 93.
            int temp_start = num_of_cells * 2 + (++start);
            int TOT_TEMPs = rep[temp_start];
            pack_No_History_Data_List.TOT_TEMPs = System.Convert.ToString(TOT_TEMPs, 10);
            pack_No_History_Data_List.TEMP_list = _bms42._GetTEMPList(rep, TOT_TEMPs, temp_start);

            // Temperatures also take two bytes each. With 4 of them and temp_start 93, event_start
            // is 93 + 1 + 8 = 102, so EventRecord is built from rep[102] and rep[103].
            int event_start = temp_start + 1 + TOT_TEMPs * 2;
            pack_No_History_Data_List.EventRecord = ConvertUtil.Hex8toInt10(rep[event_start], rep[event_start + 1]);

            return protocol4BModel;
        }

        /// <summary>
        /// 根据数据标识，转化数据类型
        /// </summary>
        /// <param name="high"></param>
        /// <param name="low"></param>
        /// <returns></returns>
        public string _get_Data_Type(Byte high, Byte low)
        {
            // If ConvertUtil combines the two bytes to 1234, the result is 12.34 and the text
            // "12.340". The zh-CN culture makes the decimal separator a point whatever the
            // machine's own culture is.
            Double result = ConvertUtil.Hex8toUint10(high, low) / 100.0;
            return Math.Round(result, 3).ToString("F3", new CultureInfo("zh-CN"));
        }
    }
}
