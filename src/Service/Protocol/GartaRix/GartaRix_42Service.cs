/*
 * Sends the 42 command to a battery management device and decodes its reply bytes into the shared
 * Protocol42Model singleton. GetDeviceInfo transmits through ProtocolTxRx and records the address,
 * the result and Cid2 on the model. One of the two SM_Response methods then walks the reply with a
 * running index, turning high/low byte pairs into scaled strings and status flags. Byte 9 holds
 * the cell count and the temperature count follows the cells, so every later field is offset by
 * both. The status helpers write into the objects the model already holds and return those same
 * objects; the static Clear methods reset those objects in place.
 */
using BmsApplication.Util;
using BmsApplication.Model;
using System;
using System.Collections.Generic;
using System.Globalization;
using log4net;
using System.IO.Ports;
using BmsApplication.Util.Constant;
namespace BmsApplication.Service.Protocol.GartaRix
{
    /// <summary>
    /// 42 command
    /// </summary>
    public class GartaRix_42Service
    {
        /// <summary>
        /// Shared log4net logger; SM_Response_42_Service uses it to record a decoding failure
        /// before rethrowing it.
        /// </summary>
        private static readonly ILog logger = LogUtil.GetLogInstance(typeof(GartaRix_42Service));

        /// <summary>
        /// Lazily created singleton. It is volatile so the unlocked first check in GetInstance
        /// cannot observe a reference before construction has finished.
        /// </summary>
        private static volatile GartaRix_42Service _pyLon42Service;

        /// <summary>
        /// Lock object that guards creation of the singleton.
        /// </summary>
        private static readonly object Locker = new object();

        /// <summary>
        /// 获取单例
        /// </summary>
        /// <returns></returns>
        public static GartaRix_42Service GetInstance()
        {
            // Fast path: once the instance exists, callers return without taking the lock.
            if (_pyLon42Service == null)
            {
                lock (Locker)
                {
                    // Checked again under the lock because another thread may have created the
                    // instance between the first check and acquiring Locker; without this check
                    // two instances could be built.
                    if (_pyLon42Service == null)
                    {
                        _pyLon42Service = new GartaRix_42Service();
                    }
                }
            }

            return _pyLon42Service;
        }

        /// <summary>
        /// Private, so GetInstance is the only way to obtain an instance.
        /// </summary>
        private GartaRix_42Service() { }

        /// <summary>
        /// 让接口出入的参数和返回值与实际定义一直，方便
        /// </summary>
        /// <param name="commandGroup"></param>
        /// <returns></returns>
        public static byte[] SU_sent_42_Service(byte commandGroup)
        {
            // Wraps the command-group byte as a one-byte payload, the same shape GetDeviceInfo
            // hands to Tx as its data.
            return new byte[] { commandGroup };
        }

        /// <summary>
        /// 发送42命令
        /// </summary>
        /// <param name="protocol"></param>
        /// <param name="ver"></param>
        /// <param name="adr"></param>
        /// <param name="cid1"></param>
        /// <param name="cid2"></param>
        /// <param name="commandGroup"></param>
        public static string GetDeviceInfo(string protocol, byte ver, byte adr, byte cid1, byte cid2, byte commandGroup)
        {
            // Tx's boolean is the only outcome this method sees; the reply itself is decoded
            // separately by the SM_Response methods.
            bool result = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2, new byte[] { commandGroup });
            // The model stores the address one lower than the adr that was sent, e.g. adr 1
            // becomes Addr 0. These three model writes happen whether or not Tx succeeded, so
            // Result is what tells the two cases apart.
            Model.Protocol42Model.GetInstance().Addr = adr - 1;
            Model.Protocol42Model.GetInstance().Result = result;
            Model.Protocol42Model.GetInstance().Cid2 = ConvertUtil.Bytes2HexString(cid2);

            // Returns the literal "success" when Tx returns true and null otherwise, so callers
            // test for null rather than catch an exception.
            if (result)
            {
                return "success";
            }
            else
                return null;
        }


        #region 解析数值

        /// <summary>
        /// Divides the value Hex8toInt10 builds from the pair by shift and formats it with two
        /// decimals, e.g. 1234 with shift 10 gives "123.40". The fixed zh-CN culture keeps the
        /// decimal separator a period whatever the machine culture is.
        /// </summary>
        private string _Parse2String_int_dot0(byte highBit, byte lowBit, double shift)
        {
            return (ConvertUtil.Hex8toInt10(highBit, lowBit) / shift).ToString("F2", new CultureInfo("zh-CN"));
        }
        /// <summary>
        /// Same as above with one decimal, e.g. 253 with shift 10 gives "25.3".
        /// </summary>
        private string _Parse2String_int_dot1(byte highBit, byte lowBit, double shift)
        {
            return (ConvertUtil.Hex8toInt10(highBit, lowBit) / shift).ToString("F1", new CultureInfo("zh-CN"));
        }
        /// <summary>
        /// Adds add before dividing, so an offset raw reading can become a negative result: with
        /// add -2731 and shift 10, raw 2981 gives (2981 - 2731) / 10 = "25.0", and raw 2631 gives
        /// "-10.0".
        /// </summary>
        private string _Parse2String_int_dot1(byte highBit, byte lowBit, int add, double shift)
        {
            return ((ConvertUtil.Hex8toInt10(highBit, lowBit) + add) / shift).ToString("F1", new CultureInfo("zh-CN"));
        }
        /// <summary>
        /// Two decimals, giving the same output as the first helper for the same inputs.
        /// </summary>
        private string _Parse2String_int_dot2(byte highBit, byte lowBit, double shift)
        {
            return (ConvertUtil.Hex8toInt10(highBit, lowBit) / shift).ToString("F2", new CultureInfo("zh-CN"));
        }
        /// <summary>
        /// Calls Hex8toInt10 and formats with plain ToString, which uses the current culture and no
        /// fixed decimals, so 95 with shift 1 yields "95". SOH in the longer reply is the only
        /// caller shown.
        /// </summary>
        private string _Parse2String_uint_dot0(byte highBit, byte lowBit, double shift)
        {
            return (ConvertUtil.Hex8toInt10(highBit, lowBit) / shift).ToString();
        }
        /// <summary>
        /// Built on Hex8toUint10 with one decimal. Cycles use shift 1, so 120 gives "120.0"; pack
        /// resistance uses shift 10.
        /// </summary>
        private string _Parse2String_uint_dot1(byte highBit, byte lowBit, double shift)
        {
            return (ConvertUtil.Hex8toUint10(highBit, lowBit) / shift).ToString("F1", new CultureInfo("zh-CN"));
        }
        /// <summary>
        /// Built on Hex8toUint10 with two decimals; the capacities use it, e.g. 50000 with shift
        /// 1000 gives "50.00".
        /// </summary>
        private string _Parse2String_uint_dot2(byte highBit, byte lowBit, double shift)
        {
            return (ConvertUtil.Hex8toUint10(highBit, lowBit) / shift).ToString("F2", new CultureInfo("zh-CN"));
        }

        /// <summary>
        /// Returns the temperature string unchanged; _GetTEMPList passes each reading through it.
        /// </summary>
        static string _NTC_Fail(string temperature)
        {
            return temperature;
        }

        #endregion

        #region 组合实体

        /// <summary>
        /// Decodes one 42 reply into the shared model, starting from a fresh instance. Every field
        /// after the cell block is read at "(dataIndex = dataIndex + 1) + cellCount * 2", so the order
        /// of the statements is the order of the bytes on the wire. Moving, adding or dropping a
        /// read shifts every field after it.
        /// </summary>
        public Protocol42Model SM_Response_42_Service(byte[] rep)
        {
            // Any exception, such as an IndexOutOfRangeException from a reply shorter than its
            // counts imply, is logged and rethrown; the bare throw keeps the original stack trace.
            try
            {
                BmsApplication.Model.Protocol42Model.Delete();
                BmsApplication.Model.Protocol42Model response = Model.Protocol42Model.GetInstance();
                response.Cid2 = "42";
                // Byte 7 is split into 8 elements, and only element 0 (warning flag) and element 4
                // (switch flag) are kept.
                int[] a = ConvertUtil.HexOneSeat(rep[7], 8);
                response.D0WarningFlag = a[0] == 1;
                response.D4SwitchFlag = a[4] == 1;
                // Byte 9 holds the cell count, and the cells follow it as two-byte pairs starting
                // at byte 10.
                int dataIndex = 9;
                int cellCount = rep[dataIndex];
                response.num_of_cells = Convert.ToString(cellCount, 10);
                // With 16 cells, the voltages occupy bytes 10 to 41.
                response.cell_list = _CollectCellList(rep, cellCount, dataIndex);
                // dataIndex becomes 10 here, so the temperature count sits at byte 10 + 2 *
                // cellCount, right after the last cell pair (byte 42 for 16 cells).
                int TOT_TEMPs = rep[(dataIndex = dataIndex + 1) + cellCount * 2];
                // The stored count is one less than sent because the first temperature is split
                // off below as the MOS temperature.
                response.TOT_TEMPs = Convert.ToString(TOT_TEMPs - 1, 10);
                // Temperature pairs start one byte after the count: with 16 cells the count is at
                // 42, so the first pair is bytes 43 and 44.
                int tempCountIndex = cellCount * 2 + dataIndex;
                List<string> TEMP_list = _GetTEMPList(rep, TOT_TEMPs, tempCountIndex);
                // Needs at least one temperature. A count of 0 leaves the list empty, so element 0
                // does not exist and the catch logs and rethrows the error.
                response.MOS_TEMP = TEMP_list[0];
                TEMP_list.RemoveAt(0);
                response.TEMP_list = TEMP_list;
                // Skips past the temperature pairs: with dataIndex 10 and 5 temperatures it
                // becomes 20, so the next read at (dataIndex + 1) + 2 * cellCount lands just after
                // the last temperature byte.
                dataIndex += TOT_TEMPs * 2;
                int TOT_Cshift = 10;
                // Each embedded assignment advances dataIndex by one before it is used, and C#
                // evaluates arguments left to right, so the first argument is the high byte and
                // the second is the byte after it. Current is divided by 10, e.g. 125 gives
                // "12.50".
                response.TOT_C = _Parse2String_int_dot2(rep[(dataIndex = dataIndex + 1) + cellCount * 2], rep[(dataIndex = dataIndex + 1) + cellCount * 2], TOT_Cshift);
                // Total voltage is divided by 1000, e.g. 52300 gives "52.30"; a raw 0x7FFF gives
                // null instead of a number.
                response.TOT_Vs = getValeAndShift(rep[(dataIndex = dataIndex + 1) + cellCount * 2], rep[(dataIndex = dataIndex + 1) + cellCount * 2], 1000);
                int C_remaining_capacity_shift = 1000;
                // Remaining capacity is divided by 1000 and shown with two decimals.
                response.remaining_CAP = _Parse2String_uint_dot2(rep[(dataIndex = dataIndex + 1) + cellCount * 2], rep[(dataIndex = dataIndex + 1) + cellCount * 2], C_remaining_capacity_shift);
                // This single byte decides whether a full-capacity pair follows it.
                int user_custom = rep[(dataIndex = dataIndex + 1) + cellCount * 2];
                response.user_costum = Convert.ToString(user_custom, 10);
                // Only value 2 carries a full capacity. For any other value no bytes are consumed
                // here, so Cycles is read directly after this byte instead of two bytes later.
                switch (user_custom)
                {
                    case 0x2:
                        int C_full_capacity_shift = 1000;
                        response.full_CAP = _Parse2String_uint_dot2(rep[(dataIndex = dataIndex + 1) + cellCount * 2], rep[(dataIndex = dataIndex + 1) + cellCount * 2], C_full_capacity_shift);
                        break;
                    default:
                        break;
                }
                // Cycle count, read with shift 1 and one decimal.
                response.Cycles = _Parse2String_uint_dot1(rep[(dataIndex = dataIndex + 1) + cellCount * 2], rep[(dataIndex = dataIndex + 1) + cellCount * 2], 1);
                // SOC is computed here, not read from the reply: remaining 25.00 over full 50.00
                // gives "50.00". A full capacity of zero does not throw, because floating-point
                // division yields infinity or NaN.
                response.SOC = ((double.Parse(response.remaining_CAP) / double.Parse(response.full_CAP)) * 100).ToString("F2", new CultureInfo("zh-CN"));
                return response;
            }
            catch (Exception e)
            {
                logger.Error(e);
                throw;
            }
        }

        /// <summary>
        /// Decodes the longer reply layout into the shared model without deleting it first. Status
        /// objects are taken from the model and overwritten. SOC follows the total voltage, and
        /// voltages, current and capacities are scaled by 100 here instead of 1000 and 10.
        /// </summary>
        public Protocol42Model SM_Response_42_Service1(byte[] rep)
        {
            // There is no Delete here, so any model field this layout does not write keeps its
            // earlier value.
            Protocol42Model response = Model.Protocol42Model.GetInstance();
            // Byte 7 has the same layout as in the shorter reply: element 0 is the warning flag
            // and element 4 the switch flag.
            int[] a = ConvertUtil.HexOneSeat(rep[7], 8);
            response.D0WarningFlag = a[0] == 1;
            response.D4SwitchFlag = a[4] == 1;
            int dataIndex = 9;
            int cellCount  = rep[dataIndex];
            response.num_of_cells = Convert.ToString(cellCount, 10);
            // Cell pairs start at byte 10, exactly as in the shorter layout.
            response.cell_list = _CollectCellList(rep, cellCount, dataIndex);
            int TOT_TEMPs = rep[(dataIndex = dataIndex + 1) + cellCount * 2];
            // Unlike SM_Response_42_Service, the count is stored as sent and no MOS temperature is
            // split off the list.
            response.TOT_TEMPs = Convert.ToString(TOT_TEMPs, 10);
            int tempCountIndex = cellCount * 2 + dataIndex;
            response.TEMP_list = _GetTEMPList(rep, TOT_TEMPs, tempCountIndex);
            // Skips the temperature pairs so the following reads start right after them.
            dataIndex += TOT_TEMPs * 2;
            int TOT_Vshift = 100;
            // Total voltage and the next pair both use divisor 100 and the 0x7FFF-to-null rule,
            // e.g. 5230 gives "52.30". The second pair is stored as SOC, so here SOC is read from
            // the reply rather than computed.
            response.TOT_Vs = getValeAndShift(rep[(dataIndex = dataIndex + 1) + cellCount * 2], rep[(dataIndex = dataIndex + 1) + cellCount * 2], TOT_Vshift);
            response.SOC = getValeAndShift(rep[(dataIndex = dataIndex + 1) + cellCount * 2], rep[(dataIndex = dataIndex + 1) + cellCount * 2], TOT_Vshift);
            int TOT_Cshift = 100;
            // Current is divided by 100 here, e.g. 1250 gives "12.50".
            response.TOT_C = _Parse2String_int_dot2(rep[(dataIndex = dataIndex + 1) + cellCount * 2], rep[(dataIndex = dataIndex + 1) + cellCount * 2], TOT_Cshift);
            // Pack internal resistance is divided by 10 with one decimal, e.g. 153 gives "15.3".
            response.pack_inter_RES = _Parse2String_uint_dot1(rep[(dataIndex = dataIndex + 1) + cellCount * 2], rep[(dataIndex = dataIndex + 1) + cellCount * 2], 10);
            // SOH is taken as the raw value with no decimals.
            response.SOH = _Parse2String_uint_dot0(rep[(dataIndex = dataIndex + 1) + cellCount * 2], rep[(dataIndex = dataIndex + 1) + cellCount * 2], 1);
            // Stored only; unlike the shorter layout, this byte does not decide whether full
            // capacity follows, because it always does.
            int user_custom = rep[(dataIndex = dataIndex + 1) + cellCount * 2];
            response.user_costum = Convert.ToString(user_custom, 10);
            int C_full_capacity_shift = 100;
            // Full capacity comes before remaining capacity in this layout, the reverse of the
            // shorter reply. Both are divided by 100, e.g. 10000 gives "100.00".
            response.full_CAP = _Parse2String_uint_dot2(rep[(dataIndex = dataIndex + 1) + cellCount * 2], rep[(dataIndex = dataIndex + 1) + cellCount * 2], C_full_capacity_shift);
            int C_remaining_capacity_shift = 100;
            response.remaining_CAP = _Parse2String_uint_dot2(rep[(dataIndex = dataIndex + 1) + cellCount * 2], rep[(dataIndex = dataIndex + 1) + cellCount * 2], C_remaining_capacity_shift);
            // Cycle count, read as in the shorter layout.
            response.Cycles = _Parse2String_uint_dot1(rep[(dataIndex = dataIndex + 1) + cellCount * 2], rep[(dataIndex = dataIndex + 1) + cellCount * 2], 1);
            // From here on each status word is two bytes with the high byte first, and each call's
            // two index arguments advance dataIndex by two.
            response._V_status_list = _GetVStatusList(rep, (dataIndex = dataIndex + 1) + cellCount * 2, (dataIndex = dataIndex + 1) + cellCount * 2);
            response._C_status_list = _GetCStatusList(rep, (dataIndex = dataIndex + 1) + cellCount * 2, (dataIndex = dataIndex + 1) + cellCount * 2);
            response._TEMP_status_list = GetTempStatusList(rep, (dataIndex = dataIndex + 1) + cellCount * 2, (dataIndex = dataIndex + 1) + cellCount * 2);
            response._warning_status_list = GetWarningStatusList(rep, (dataIndex = dataIndex + 1) + cellCount * 2, (dataIndex = dataIndex + 1) + cellCount * 2);
            response._FET_status_list = GetFETStatusList(rep, (dataIndex = dataIndex + 1) + cellCount * 2, (dataIndex = dataIndex + 1) + cellCount * 2);
            // Five per-cell words follow in this order: over-voltage protection, under-voltage
            // protection, high-voltage alarm, low-voltage alarm, balance. Each starts a new list.
            response.OVV_PROT_status_list = Collect_OVV_PROT_Status_List(rep, (dataIndex = dataIndex + 1) + cellCount * 2, (dataIndex = dataIndex + 1) + cellCount * 2);
            response.UNDV_PROT_status_list = Collect_UNDV_PROT_status_List(rep, (dataIndex = dataIndex + 1) + cellCount * 2, (dataIndex = dataIndex + 1) + cellCount * 2);
            response.high_V_alarm_status_list = Collect_high_V_alarm_status_List(rep, (dataIndex = dataIndex + 1) + cellCount * 2, (dataIndex = dataIndex + 1) + cellCount * 2);
            response.low_V_alarm_status_list = Collect_low_V_alarm_status_List(rep, (dataIndex = dataIndex + 1) + cellCount * 2, (dataIndex = dataIndex + 1) + cellCount * 2);
            response.balance_status_status_list = Collect_balance_status_List(rep, (dataIndex = dataIndex + 1) + cellCount * 2, (dataIndex = dataIndex + 1) + cellCount * 2);
            // The second set of five words arrives in a different order, balance first and then
            // the other four. Each is appended to the list from the first set, so every list ends
            // with entries from both words. Reordering these calls attaches words to the wrong
            // lists.
            response.balance_status_status_list = Collect_balance_status_List_High(response.balance_status_status_list, rep, (dataIndex = dataIndex + 1) + cellCount * 2, (dataIndex = dataIndex + 1) + cellCount * 2);
            response.OVV_PROT_status_list =Collect_OVV_PROT_Status_List_High(response.OVV_PROT_status_list, rep, (dataIndex = dataIndex + 1) + cellCount * 2, (dataIndex = dataIndex + 1) + cellCount * 2);
            response.UNDV_PROT_status_list = Collect_UNDV_PROT_status_List_High(response.UNDV_PROT_status_list, rep, (dataIndex = dataIndex + 1) + cellCount * 2, (dataIndex = dataIndex + 1) + cellCount * 2);
            response.high_V_alarm_status_list = Collect_high_V_alarm_status_List_High(response.high_V_alarm_status_list, rep, (dataIndex = dataIndex + 1) + cellCount * 2, (dataIndex = dataIndex + 1) + cellCount * 2);
            response.low_V_alarm_status_list = Collect_low_V_alarm_status_List_High(response.low_V_alarm_status_list, rep, (dataIndex = dataIndex + 1) + cellCount * 2, (dataIndex = dataIndex + 1) + cellCount * 2);
            // Machine status is a single byte, so this call consumes only one index.
            response._machine_status_list = _GetMachineStatusList(rep, (dataIndex = dataIndex + 1) + cellCount * 2);
            // The IO status word is the last field read from the reply.
            response._IO_status_list = GetIOStatusList(rep, (dataIndex = dataIndex + 1) + cellCount * 2, (dataIndex = dataIndex + 1) + cellCount * 2);
            return response;
        }

        /// <summary>
        /// Reads nums pairs starting one byte after index0: with nums 2 and index0 9, the pairs are
        /// (10, 11) and (12, 13). Each value is divided by 1000, rounded to 4 places and shown with
        /// 3 decimals, so 3312 gives "3.312". A count of 0 returns an empty list.
        /// </summary>
        public List<string> _CollectCellList(byte[] rep, int nums, int index0)
        {
            List<string> cellList = new List<string>();
            for (int i = 1; i <= nums * 2; i += 2)
            {
                // add to list
                double val = ConvertUtil.Hex8toUint10(rep[index0 + i], rep[index0 + i + 1]);
                cellList.Add((Math.Round(val / 1000, 4)).ToString("F3", new CultureInfo("zh-CN")));
            }

            return cellList;
        }

        /// <summary>
        /// index is the position of the count byte, so the first pair is at index + 1 and index +
        /// 2. Each reading is offset by -2731 and divided by 10, giving one decimal.
        /// </summary>
        public List<string> _GetTEMPList(byte[] rep, int tempNums, int index)
        {
            List<string> tempList = new List<string>();
            string temperature = "";

            for (int i = 1; i <= tempNums * 2; i += 2)
            {
                // add to list
                temperature = _Parse2String_int_dot1(rep[index + i], rep[index + i + 1], -2731, 10);
                temperature = _NTC_Fail(temperature);
                tempList.Add(temperature);
            }

            return tempList;
        }

        /// <summary>
        /// Writes 16 elements into the VStatus the model already holds and returns that same
        /// object, so the model and the caller see the same flags. It needs no clearing first
        /// because every field is assigned.
        /// </summary>
        public VStatus _GetVStatusList(byte[] rep, int beforeIndex, int afterIndex)
        {
            int[] c = ConvertUtil.HexOneSeat(ConvertUtil.Hex8toUint10(rep[beforeIndex], rep[afterIndex]), 16);
            VStatus vStatus = Protocol42Model.GetInstance()._V_status_list;
            vStatus.cell_OVV_PROT = c[0] == 1;
            vStatus.cell_UNDV_PROT = c[1] == 1;
            vStatus.TOT_OVV_PROT = c[2] == 1;
            vStatus.TOT_UNDV_PROT = c[3] == 1;
            vStatus.cell_OVV_alarm = c[4] == 1;
            vStatus.cell_UNDV_alarm = c[5] == 1;
            vStatus.TOT_OVV_alarm = c[6] == 1;
            vStatus.TOT_UNDV_alarm = c[7] == 1;
            vStatus.V_DIF_alarm = c[8] == 1;
            vStatus.OVV_PROT_10 = c[9] == 1;
            vStatus.UNDV_PROT_10 = c[10] == 1;
            vStatus.TEMP_DIF_alarm = c[11] == 1;
            vStatus.cell_fail = c[12] == 1;
            vStatus.blown_fuse = c[13] == 1;
            vStatus.V_DIF_PROT = c[14] == 1;
            vStatus.SYS_sleep = c[15] == 1;
            return vStatus;
        }

        /// <summary>
        /// Resets every field of the model's VStatus to false in place.
        /// </summary>
        public static void ClearVStatusList()
        {
            Protocol42Model.GetInstance()._V_status_list.cell_OVV_PROT = false;
            Protocol42Model.GetInstance()._V_status_list.cell_UNDV_PROT = false;
            Protocol42Model.GetInstance()._V_status_list.TOT_OVV_PROT = false;
            Protocol42Model.GetInstance()._V_status_list.TOT_UNDV_PROT = false;
            Protocol42Model.GetInstance()._V_status_list.cell_OVV_alarm = false;
            Protocol42Model.GetInstance()._V_status_list.cell_UNDV_alarm = false;
            Protocol42Model.GetInstance()._V_status_list.TOT_OVV_alarm = false;
            Protocol42Model.GetInstance()._V_status_list.TOT_UNDV_alarm = false;
            Protocol42Model.GetInstance()._V_status_list.V_DIF_alarm = false;
            Protocol42Model.GetInstance()._V_status_list.OVV_PROT_10 = false;
            Protocol42Model.GetInstance()._V_status_list.UNDV_PROT_10 = false;
            Protocol42Model.GetInstance()._V_status_list.TEMP_DIF_alarm = false;
            Protocol42Model.GetInstance()._V_status_list.cell_fail = false;
            Protocol42Model.GetInstance()._V_status_list.blown_fuse = false;
            Protocol42Model.GetInstance()._V_status_list.V_DIF_PROT = false;
            Protocol42Model.GetInstance()._V_status_list.SYS_sleep = false;
        }

        /// <summary>
        /// Elements 10 and 15 are not read, and C_multiplier is set to 0 whatever the reply holds.
        /// </summary>
        public CStatus _GetCStatusList(byte[] rep, int beforeIndex, int afterIndex)
        {
            int[] c = ConvertUtil.HexOneSeat(ConvertUtil.Hex8toUint10(rep[beforeIndex], rep[afterIndex]), 16);
            CStatus cStatus = Protocol42Model.GetInstance()._C_status_list;
            ClearCStatusList();
            cStatus.charging = c[0] == 1;
            cStatus.discharging = c[1] == 1;
            cStatus.CHG_OC_PROT = c[2] == 1;
            cStatus.Short_circuit_PROT = c[3] == 1;
            cStatus.DISCH_OC_1_PROT = c[4] == 1;
            cStatus.DISCH_OC_2_PROT = c[5] == 1;
            cStatus.CHG_C_alarm = c[6] == 1;
            cStatus.DISCH_C_alarm = c[7] == 1;
            cStatus.OC_10 = c[8] == 1;
            cStatus.RVS_connection = c[9] == 1;
            cStatus.C_multiplier = 0;
            cStatus.C_limit = c[11] == 1;
            // Elements 14, 13 and 12 form a 3-bit state from 0 to 7. For example, bits 1, 0, 0
            // give 4, which is no load. ClearCStatusList above cleared the five state flags, so an
            // older state does not stay set alongside the new one; values 5 to 7 leave them all false.
            switch (c[14] * 2 * 2 + c[13] * 2 + c[12])
            {
                case 0:
                    cStatus.DISCH_status = true;
                    break;
                case 1:
                    cStatus.CHG_status = true;
                    break;
                case 2:
                    cStatus.load_online_status = true;
                    break;
                case 3:
                    cStatus.CHG_online_status = true;
                    break;
                case 4:
                    cStatus.no_load_status = true;
                    break;
                default:
                    break;
            }
            return cStatus;
        }

        /// <summary>
        /// Resets every CStatus field, setting C_multiplier to 0. _GetCStatusList calls it before
        /// filling the object.
        /// </summary>
        public static void ClearCStatusList()
        {
            Protocol42Model.GetInstance()._C_status_list.charging = false;
            Protocol42Model.GetInstance()._C_status_list.discharging = false;
            Protocol42Model.GetInstance()._C_status_list.CHG_OC_PROT = false;
            Protocol42Model.GetInstance()._C_status_list.Short_circuit_PROT = false;
            Protocol42Model.GetInstance()._C_status_list.DISCH_OC_1_PROT = false;
            Protocol42Model.GetInstance()._C_status_list.DISCH_OC_2_PROT = false;
            Protocol42Model.GetInstance()._C_status_list.CHG_C_alarm = false;
            Protocol42Model.GetInstance()._C_status_list.DISCH_C_alarm = false;
            Protocol42Model.GetInstance()._C_status_list.OC_10 = false;
            Protocol42Model.GetInstance()._C_status_list.RVS_connection = false;
            Protocol42Model.GetInstance()._C_status_list.C_multiplier = 0;
            Protocol42Model.GetInstance()._C_status_list.C_limit = false;
            Protocol42Model.GetInstance()._C_status_list.DISCH_status = false;
            Protocol42Model.GetInstance()._C_status_list.CHG_status = false;
            Protocol42Model.GetInstance()._C_status_list.load_online_status = false;
            Protocol42Model.GetInstance()._C_status_list.CHG_online_status = false;
            Protocol42Model.GetInstance()._C_status_list.no_load_status = false;
        }


        /// <summary>
        /// All 16 elements map to fields in order, so every field is overwritten and the object
        /// needs no clearing first.
        /// </summary>
        public TempStatus GetTempStatusList(byte[] rep, int beforeIndex, int afterIndex)
        {
            int[] c = ConvertUtil.HexOneSeat(ConvertUtil.Hex8toUint10(rep[beforeIndex], rep[afterIndex]), 16);
            TempStatus tempStatus = Protocol42Model.GetInstance()._TEMP_status_list;

            tempStatus.CHG_H_TEMP_PROT = c[0] == 1;
            tempStatus.CHG_L_TEMP_PROT = c[1] == 1;
            tempStatus.DISCH_H_TEMP_PROT = c[2] == 1;
            tempStatus.DISCH_L_TEMP_PROT = c[3] == 1;
            tempStatus.ENV_H_TEMP_PROT = c[4] == 1;
            tempStatus.ENV_L_TEMP_PROT = c[5] == 1;
            tempStatus.MOS_H_TEMP_PROT = c[6] == 1;
            tempStatus.power_L_TEMP_PROT = c[7] == 1;
            tempStatus.CHG_H_TEMP_alarm = c[8] == 1;
            tempStatus.CHG_L_TEMP_alarm = c[9] == 1;
            tempStatus.DISCH_H_TEMP_alarm = c[10] == 1;
            tempStatus.DISCH_L_TEMP_alarm = c[11] == 1;
            tempStatus.ENV_H_TEMP_alarm = c[12] == 1;
            tempStatus.ENV_L_TEMP_alarm = c[13] == 1;
            tempStatus.MOS_H_TEMP_alarm = c[14] == 1;
            tempStatus.MOS_L_TEMP_alarm = c[15] == 1;
            return tempStatus;
        }

        /// <summary>
        /// Resets every field of the model's TempStatus to false in place.
        /// </summary>
        public static void ClearTempStatusList()
        {
            Protocol42Model.GetInstance()._TEMP_status_list.CHG_H_TEMP_PROT = false;
            Protocol42Model.GetInstance()._TEMP_status_list.CHG_L_TEMP_PROT = false;
            Protocol42Model.GetInstance()._TEMP_status_list.DISCH_H_TEMP_PROT = false;
            Protocol42Model.GetInstance()._TEMP_status_list.DISCH_L_TEMP_PROT = false;
            Protocol42Model.GetInstance()._TEMP_status_list.ENV_H_TEMP_PROT = false;
            Protocol42Model.GetInstance()._TEMP_status_list.ENV_L_TEMP_PROT = false;
            Protocol42Model.GetInstance()._TEMP_status_list.MOS_H_TEMP_PROT = false;
            Protocol42Model.GetInstance()._TEMP_status_list.power_L_TEMP_PROT = false;
            Protocol42Model.GetInstance()._TEMP_status_list.CHG_H_TEMP_alarm = false;
            Protocol42Model.GetInstance()._TEMP_status_list.CHG_L_TEMP_alarm = false;
            Protocol42Model.GetInstance()._TEMP_status_list.DISCH_H_TEMP_alarm = false;
            Protocol42Model.GetInstance()._TEMP_status_list.DISCH_L_TEMP_alarm = false;
            Protocol42Model.GetInstance()._TEMP_status_list.ENV_H_TEMP_alarm = false;
            Protocol42Model.GetInstance()._TEMP_status_list.ENV_L_TEMP_alarm = false;
            Protocol42Model.GetInstance()._TEMP_status_list.MOS_H_TEMP_alarm = false;
            Protocol42Model.GetInstance()._TEMP_status_list.MOS_L_TEMP_alarm = false;
        }

        /// <summary>
        /// Element 0 is ignored and rvd is forced to false; elements 1 to 15 map to the remaining
        /// fields in order.
        /// </summary>
        public WarningStatus GetWarningStatusList(byte[] rep, int beforeIndex, int afterIndex)
        {
            int[] c = ConvertUtil.HexOneSeat(ConvertUtil.Hex8toUint10(rep[beforeIndex], rep[afterIndex]), 16);
            WarningStatus warningStatus = Protocol42Model.GetInstance()._warning_status_list;
            warningStatus.rvd = false;
            warningStatus.CHG_FET_fail_alarm = c[1] == 1;
            warningStatus.extern_SD_fail_alarm = c[2] == 1;
            warningStatus.SPI_fail_alarm = c[3] == 1;
            warningStatus.E2P_fail_alarm = c[4] == 1;
            warningStatus.LED_alarm = c[5] == 1;
            warningStatus.Buzzer_alarm = c[6] == 1;
            warningStatus.low_BAT_alarm = c[7] == 1;
            warningStatus.MOS_H_TEMP_PROT = c[8] == 1;
            warningStatus.heating_film_fail = c[9] == 1;
            warningStatus.limit_board_fail = c[10] == 1;
            warningStatus.sampling_fail = c[11] == 1;
            warningStatus.cell_fail = c[12] == 1;
            warningStatus.NTC_fail = c[13] == 1;
            warningStatus.CHG_MOS_fail = c[14] == 1;
            warningStatus.DISCH_MOS_fail = c[15] == 1;
            return warningStatus;
        }

        /// <summary>
        /// Resets every field of the model's WarningStatus to false in place.
        /// </summary>
        public static void ClearWarningStatusList()
        {
            Protocol42Model.GetInstance()._warning_status_list.rvd = false;
            Protocol42Model.GetInstance()._warning_status_list.CHG_FET_fail_alarm = false;
            Protocol42Model.GetInstance()._warning_status_list.extern_SD_fail_alarm = false;
            Protocol42Model.GetInstance()._warning_status_list.SPI_fail_alarm = false;
            Protocol42Model.GetInstance()._warning_status_list.E2P_fail_alarm = false;
            Protocol42Model.GetInstance()._warning_status_list.LED_alarm = false;
            Protocol42Model.GetInstance()._warning_status_list.Buzzer_alarm = false;
            Protocol42Model.GetInstance()._warning_status_list.low_BAT_alarm = false;
            Protocol42Model.GetInstance()._warning_status_list.MOS_H_TEMP_PROT = false;
            Protocol42Model.GetInstance()._warning_status_list.heating_film_fail = false;
            Protocol42Model.GetInstance()._warning_status_list.limit_board_fail = false;
            Protocol42Model.GetInstance()._warning_status_list.sampling_fail = false;
            Protocol42Model.GetInstance()._warning_status_list.cell_fail = false;
            Protocol42Model.GetInstance()._warning_status_list.NTC_fail = false;
            Protocol42Model.GetInstance()._warning_status_list.CHG_MOS_fail = false;
            Protocol42Model.GetInstance()._warning_status_list.DISCH_MOS_fail = false;
        }

        /// <summary>
        /// Elements 4 and 5 form a two-bit current limit, so exactly one of the four limit flags
        /// ends up true: (0,0) none, (1,0) 20A, (0,1) 10A, (1,1) 25A.
        /// </summary>
        public FETStatus GetFETStatusList(byte[] rep, int beforeIndex, int afterIndex)
        {
            int[] c = ConvertUtil.HexOneSeat(ConvertUtil.Hex8toUint10(rep[beforeIndex], rep[afterIndex]), 16);
            FETStatus fetStatus = Protocol42Model.GetInstance()._FET_status_list;
            fetStatus.CHG_FET_status = c[0] == 1;
            fetStatus.DISCH_FET_status = c[1] == 1;
            fetStatus.CHG_FET_fail = c[2] == 1;
            fetStatus.DISCH_FET_fail = c[3] == 1;
            bool limit_C_1 = c[4] == 1;
            bool limit_C_2 = c[5] == 1;
            fetStatus.limit_C_none = (!limit_C_1 && !limit_C_2);
            fetStatus.limit_C_20A = (limit_C_1 && !limit_C_2);
            fetStatus.limit_C_10A = (!limit_C_1 && limit_C_2);
            fetStatus.limit_C_25A = (limit_C_1 && limit_C_2);
            fetStatus.heating_film = c[6] == 1;
            fetStatus.constant_C_MOS_status = c[7] == 1;
            fetStatus.close_4G = c[8] == 1;
            fetStatus.CHG_signal = c[9] == 1;
            fetStatus.pack_as_power = c[10] == 1;
            fetStatus.LED_alarm_status = c[11] == 1;
            fetStatus.buzzer_status = c[12] == 1;
            fetStatus.AFE_chip_fail = c[13] == 1;
            fetStatus.AFE_alarm_pin_fail = c[14] == 1;
            fetStatus.low_BAT_PROT = c[15] == 1;
            return fetStatus;
        }

        /// <summary>
        /// Resets every FET field to false in place, including all four current-limit flags.
        /// </summary>
        public static void ClearFETStatusList()
        {
            Protocol42Model.GetInstance()._FET_status_list.CHG_FET_status = false;
            Protocol42Model.GetInstance()._FET_status_list.DISCH_FET_status = false;
            Protocol42Model.GetInstance()._FET_status_list.CHG_FET_fail = false;
            Protocol42Model.GetInstance()._FET_status_list.DISCH_FET_fail = false;
            Protocol42Model.GetInstance()._FET_status_list.limit_C_none = false;
            Protocol42Model.GetInstance()._FET_status_list.limit_C_20A = false;
            Protocol42Model.GetInstance()._FET_status_list.limit_C_10A = false;
            Protocol42Model.GetInstance()._FET_status_list.limit_C_25A = false;
            Protocol42Model.GetInstance()._FET_status_list.heating_film = false;
            Protocol42Model.GetInstance()._FET_status_list.constant_C_MOS_status = false;
            Protocol42Model.GetInstance()._FET_status_list.close_4G = false;
            Protocol42Model.GetInstance()._FET_status_list.CHG_signal = false;
            Protocol42Model.GetInstance()._FET_status_list.pack_as_power = false;
            Protocol42Model.GetInstance()._FET_status_list.LED_alarm_status = false;
            Protocol42Model.GetInstance()._FET_status_list.buzzer_status = false;
            Protocol42Model.GetInstance()._FET_status_list.AFE_chip_fail = false;
            Protocol42Model.GetInstance()._FET_status_list.AFE_alarm_pin_fail = false;
            Protocol42Model.GetInstance()._FET_status_list.low_BAT_PROT = false;
        }

        /// <summary>
        /// Splits one byte into 8 elements, one per machine state field.
        /// </summary>
        public MachineStatus _GetMachineStatusList(byte[] rep, int index)
        {
            int[] a = ConvertUtil.HexOneSeat(rep[index], 8);
            MachineStatus machineStatus = Protocol42Model.GetInstance()._machine_status_list;
            machineStatus.initialization = a[0] == 1;
            machineStatus.self_check = a[1] == 1;
            machineStatus.ready = a[2] == 1;
            machineStatus.DISCH = a[3] == 1;
            machineStatus.CHG = a[4] == 1;
            machineStatus.fail = a[5] == 1;
            machineStatus.power_off = a[6] == 1;
            machineStatus.factory_mode = a[7] == 1;
            return machineStatus;
        }

        /// <summary>
        /// Resets the eight machine state fields to false in place.
        /// </summary>
        public static void ClearMachineStatusList()
        {
            Protocol42Model.GetInstance()._machine_status_list.initialization = false;
            Protocol42Model.GetInstance()._machine_status_list.self_check = false;
            Protocol42Model.GetInstance()._machine_status_list.ready = false;
            Protocol42Model.GetInstance()._machine_status_list.DISCH = false;
            Protocol42Model.GetInstance()._machine_status_list.CHG = false;
            Protocol42Model.GetInstance()._machine_status_list.fail = false;
            Protocol42Model.GetInstance()._machine_status_list.power_off = false;
            Protocol42Model.GetInstance()._machine_status_list.factory_mode = false;
        }

        /// <summary>
        /// Elements 7, 9, 10, 11 and 14 are not read; the 11 fields assigned here are the same 11
        /// that ClearIOStatusList resets.
        /// </summary>
        IOStatus GetIOStatusList(byte[] rep, int beforeIndex, int afterIndex)
        {
            int[] c = ConvertUtil.HexOneSeat(ConvertUtil.Hex8toUint10(rep[beforeIndex], rep[afterIndex]), 16);
            IOStatus ioStatus = Protocol42Model.GetInstance()._IO_status_list;
            ioStatus.charger_online = c[0] == 1;
            ioStatus.ACC_signal = c[1] == 1;
            ioStatus.ON_signal = c[2] == 1;
            ioStatus.aerosol_detection = c[3] == 1;
            ioStatus.batteryDischLocked = c[4] == 1;
            ioStatus.AntiTheftLocked = c[5] == 1;
            ioStatus.batteryChgLocked = c[6] == 1;
            ioStatus.pre_DISCH_MOS = c[8] == 1;
            ioStatus.crystal_oscillator_fail = c[12] == 1;
            ioStatus.EEP_fail = c[13] == 1;
            ioStatus.SystemLock = c[15] == 1;
            return ioStatus;
        }

        /// <summary>
        /// Resets the 11 IO fields to false in place.
        /// </summary>
        public static void ClearIOStatusList()
        {
            Protocol42Model.GetInstance()._IO_status_list.charger_online = false;
            Protocol42Model.GetInstance()._IO_status_list.ACC_signal = false;
            Protocol42Model.GetInstance()._IO_status_list.ON_signal = false;
            Protocol42Model.GetInstance()._IO_status_list.aerosol_detection = false;
            Protocol42Model.GetInstance()._IO_status_list.batteryDischLocked = false;
            Protocol42Model.GetInstance()._IO_status_list.AntiTheftLocked = false;
            Protocol42Model.GetInstance()._IO_status_list.batteryChgLocked = false;
            Protocol42Model.GetInstance()._IO_status_list.pre_DISCH_MOS = false;
            Protocol42Model.GetInstance()._IO_status_list.crystal_oscillator_fail = false;
            Protocol42Model.GetInstance()._IO_status_list.EEP_fail = false;
            Protocol42Model.GetInstance()._IO_status_list.SystemLock = false;
        }

        /// <summary>
        /// A raw 0x7FFF marks an unavailable reading and becomes null; callers must handle that
        /// null. Any other value is divided by offset and rounded to two places, so 5230 with
        /// offset 100 gives "52.30".
        /// </summary>
        public string getValeAndShift(byte high, byte low, double offset)
        {
            int raw = ConvertUtil.Hex8toUint10(high, low);
            if (raw == 0x7fff)
            {
                return null;
            }
            else
            {
                return (Math.Round(raw / offset, 2)).ToString("F2", new CultureInfo("zh-CN"));
            }
        }

        /// <summary>
        /// There is no 0x7FFF check and the divisor is 1, so 1234 gives "1234.00" and 0x7FFF gives
        /// "32767.00".
        /// </summary>
        public string getValeAndShift(byte high, byte low)
        {
            int raw = ConvertUtil.Hex8toUint10(high, low);
            {
                return (Math.Round(raw / 1d, 2)).ToString("F2", new CultureInfo("zh-CN"));
            }
        }

        /// <summary>
        /// These Collect_ methods are thin delegates: the plain versions start a new list through
        /// CollectCellStatusList, and the _High versions append to the list they are given through
        /// CollectCellStatusList4High.
        /// </summary>
        public List<string> Collect_OVV_PROT_Status_List(byte[] rep, int beforeIndex, int afterIndex)
        {
            return CollectCellStatusList(rep, beforeIndex, afterIndex);
        }
        public List<string> Collect_OVV_PROT_Status_List_High(List<string> list, byte[] rep, int beforeIndex, int afterIndex)
        {
            return CollectCellStatusList4High(list, rep, beforeIndex, afterIndex);
        }
        public List<string> Collect_UNDV_PROT_status_List(byte[] rep, int beforeIndex, int afterIndex)
        {
            return CollectCellStatusList(rep, beforeIndex, afterIndex);
        }

        public List<string> Collect_UNDV_PROT_status_List_High(List<string> list, byte[] rep, int beforeIndex, int afterIndex)
        {
            return CollectCellStatusList4High(list, rep, beforeIndex, afterIndex);
        }

        public List<string> Collect_high_V_alarm_status_List(byte[] rep, int beforeIndex, int afterIndex)
        {
            return CollectCellStatusList(rep, beforeIndex, afterIndex);
        }
        public List<string> Collect_high_V_alarm_status_List_High(List<string> list, byte[] rep, int beforeIndex, int afterIndex)
        {
            return CollectCellStatusList4High(list, rep, beforeIndex, afterIndex);
        }
        public List<string> Collect_low_V_alarm_status_List(byte[] rep, int beforeIndex, int afterIndex)
        {
            return CollectCellStatusList(rep, beforeIndex, afterIndex);
        }
        public List<string> Collect_low_V_alarm_status_List_High(List<string> list, byte[] rep, int beforeIndex, int afterIndex)
        {
            return CollectCellStatusList4High(list, rep, beforeIndex, afterIndex);
        }

        public List<string> Collect_balance_status_List(byte[] rep, int beforeIndex, int afterIndex)
        {
            return CollectCellStatusList(rep, beforeIndex, afterIndex);
        }
        public List<string> Collect_balance_status_List_High(List<string> list, byte[] rep, int beforeIndex, int afterIndex)
        {
            return CollectCellStatusList4High(list, rep, beforeIndex, afterIndex);
        }

        /// <summary>
        /// The bytes are placed as {after, before}, and BitConverter.ToUInt16 reads the first byte
        /// as the low byte on a little-endian machine, so rep[beforeIndex] becomes the high byte:
        /// 0x01 then 0x80 gives 0x0180. Each element HexOneSeat returns becomes a decimal string in
        /// a new list.
        /// </summary>
        public List<string> CollectCellStatusList(byte[] rep, int beforeIndex, int afterIndex)
        {
            List<string> list = new List<string>();
            byte[] tempArr = { rep[afterIndex], rep[beforeIndex] };
            int[] integerArr = ConvertUtil.HexOneSeat(BitConverter.ToUInt16(tempArr, 0), 16);

            for (int i = 0; i < integerArr.Length; i++)
            {
                list.Add(Convert.ToString(integerArr[i], 10));
            }

            return list;
        }

        /// <summary>
        /// Decodes the word the same way, but appends the entries to the list passed in, which is
        /// changed in place and returned. Passing null throws.
        /// </summary>
        public List<string> CollectCellStatusList4High(List<string> list, byte[] rep, int beforeIndex, int afterIndex)
        {
            byte[] tempArr = { rep[afterIndex], rep[beforeIndex] };
            int[] integerArr = ConvertUtil.HexOneSeat(BitConverter.ToUInt16(tempArr, 0), 16);

            for (int i = 0; i < integerArr.Length; i++)
            {
                list.Add(Convert.ToString(integerArr[i], 10));
            }

            return list;
        }
        #endregion

    }
}
