/*
 * Requests a battery pack's measurement reply and decodes it into the shared Protocol42Model
 * singleton. GetDeviceInfo sends a one-byte command-group payload through ProtocolTxRx and stores
 * the address, send result and command code on that model, and SM_Response_42_Service parses a
 * reply buffer into the same object. The parse walks the buffer with a running offset. It passes a
 * cell-voltage block and a temperature block whose lengths are counts read from the buffer, so
 * every later position depends on both counts. Byte pairs become scaled strings, and 16-bit status
 * words become flags written into sub-objects the shared model already holds.
 */
using BmsApplication.Dao;
using BmsApplication.Model;
using BmsApplication.Service.Protocol.GartaRix;
using BmsApplication.Util;
using log4net;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace BmsApplication.Service.Protocol.Protocol1363
{
    /// <summary>
    /// The class has only static fields. Its instance methods read and write the Protocol42Model
    /// singleton, so each parse overwrites the values left by the previous reply instead of
    /// producing a separate result.
    /// </summary>
    public class Bms42Service
    {
        private static readonly ILog logger = LogUtil.GetLogInstance(typeof(Bms42Service));
        private static readonly object Locker = new object();
        /// <summary>
        /// Marked volatile so that a thread passing the unlocked null check in GetInstance sees a
        /// fully constructed object, not a reference published before the constructor finished.
        /// </summary>
        private static volatile Bms42Service _bms42Service;

        /// <summary>
        /// 获取当前服务类对象
        /// </summary>
        /// <returns></returns>
        public static Bms42Service GetInstance()
        {
            // The outer null check skips the lock once the instance exists. The inner check, made
            // while holding the lock, stops two threads that both saw null from each creating an
            // instance.
            if (_bms42Service == null)
            {
                lock (Locker)
                {
                    if (_bms42Service == null)
                    {
                        _bms42Service = new Bms42Service();
                    }
                }
            }
            // Every call after the first returns the same object.
            return _bms42Service;
        }

        /// <summary>
        /// Private, so outside code can only get the instance through GetInstance.
        /// </summary>
        private Bms42Service()
        {
        }

        /// <summary>
        /// 构建bms42请求
        /// </summary>
        /// <param name="commandGroup"></param>
        /// <returns></returns>
        public static byte[] SU_sent_42_Service(byte commandGroup)
        {
            // The payload is just the command-group byte, the same single byte GetDeviceInfo
            // passes to Tx.
            return new byte[] { commandGroup };
        }

        /// <summary>
        ///  模块信息获取
        /// </summary>
        /// <param name="protocol"></param>
        /// <param name="ver"></param>
        /// <param name="adr"></param>
        /// <param name="cid1"></param>
        /// <param name="cid2"></param>
        /// <param name="commandGroup"></param>
        /// <returns></returns>
        public static string GetDeviceInfo(string protocol, byte ver, byte adr, byte cid1, byte cid2,
            byte commandGroup)
        {
            // Tx gets the header values and the one-byte payload. The send result, the address and
            // the command code (as a hex string) are then stored on the shared model, where
            // SM_Response_42_Service also writes its fields.
            var result = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2,
                new byte[] { commandGroup });
            Protocol42Model.GetInstance().Addr = adr;
            Protocol42Model.GetInstance().Result = result;
            Protocol42Model.GetInstance().Cid2 = cid2.Bytes2HexString();

            return "success";
        }

        /// <summary>
        /// 将高八位和低八位取出，拼接成字符串
        /// </summary>
        /// <param name="highBit"></param>
        /// <param name="lowBit"></param>
        /// <param name="shift"></param>
        /// <returns></returns>
        private string _Parse2String_int_dot0(byte highBit, byte lowBit, double shift)
        {
            return (highBit.Hex8toInt10(lowBit) / shift).ToString("F2", new CultureInfo("zh-CN"));
        }

        /// <summary>
        /// Each helper passes the two bytes high first to a conversion extension: Hex8toInt10 for
        /// the int forms, Hex8toUint10 for the uint forms. It divides by shift and formats with a
        /// fixed number of decimals in zh-CN culture, whose decimal separator is a period. With
        /// shift 10, raw 253 gives "25.3" and raw -15 gives "-1.5".
        /// </summary>
        private string _Parse2String_int_dot1(byte highBit, byte lowBit, double shift)
        {
            return (highBit.Hex8toInt10(lowBit) / shift).ToString("F1", new CultureInfo("zh-CN"));
        }

        private string _Parse2String_int_dot2(byte highBit, byte lowBit, double shift)
        {
            return (highBit.Hex8toInt10(lowBit) / shift).ToString("F2", new CultureInfo("zh-CN"));
        }

        private string _Parse2String_uint_dot0(byte highBit, byte lowBit, double shift)
        {
            // Uses default ToString formatting rather than a fixed decimal count. The only caller
            // passes shift 1, so the result is a whole number such as "95".
            return (highBit.Hex8toInt10(lowBit) / shift).ToString();
        }

        private string _Parse2String_uint_dot1(byte highBit, byte lowBit, double shift)
        {
            // Unsigned, so a pair with the top bit set stays positive instead of turning negative.
            // With shift 10, raw 1234 gives "123.4".
            return (highBit.Hex8toUint10(lowBit) / shift).ToString("F1", new CultureInfo("zh-CN"));
        }

        private string _Parse2String_uint_dot2(byte highBit, byte lowBit, double shift)
        {
            // With shift 100, raw 5000 gives "50.00".
            return (highBit.Hex8toUint10(lowBit) / shift).ToString("F2", new CultureInfo("zh-CN"));
        }

        private static string _NTC_Fail(string temperature)
        {
            return temperature;
        }

        /// <summary>
        /// 接收Bms返回的请求数据，解析
        /// </summary>
        /// <param name="rep"></param>
        /// <returns></returns>
        public Protocol42Model SM_Response_42_Service(byte[] rep)
        {
            // This is the shared singleton, not a new model. Values set earlier by GetDeviceInfo,
            // such as Addr and Result, are still on the object this method returns.
            var protocol42Model = Protocol42Model.GetInstance();

                // HexOneSeat splits byte 7 into 8 entries, and a flag counts as set when its entry
                // equals 1. Only entries 0 and 4 are used here.
                int[] byte_7 = ConvertUtil.HexOneSeat(rep[7], 8);
                protocol42Model.D0WarningFlag = byte_7[0] == 1;
                protocol42Model.D4SwitchFlag = byte_7[4] == 1;

                // SOC and total voltage go through getValeAndShift with offset 100, so either can
                // be null when the raw pair reads 0x7FFF.
                protocol42Model.SOC = getValeAndShift(rep[8], rep[9], 100);

                protocol42Model.TOT_Vs = getValeAndShift(rep[10], rep[11], 100);

                // offset starts on the cell count byte, 12. Each later read pre-increments offset,
                // so the read address is always cellNums * 2 + offset, which steps over the cell
                // voltage block.
                int offset = 12;
                // cellNums is a byte, so the count is 0 to 255. With n cells the voltage block
                // spans 2n bytes, and every later read adds cellNums * 2 to skip it.
                var cellNums = rep[offset];

                protocol42Model.num_of_cells = Convert.ToString(cellNums, 10); //  电芯个数

                // The voltages start one byte after the count, at byte 13, two bytes per cell.
                // offset itself stays 12 after this call.
                protocol42Model.cell_list = _CollectCellList(rep, cellNums, offset);

                // Both arguments pre-increment offset, and C# evaluates arguments left to right, so
                // the high byte comes first, then the low byte. Do not reorder them.
                protocol42Model.ENV_TEMP = _Parse2String_int_dot1(rep[cellNums * 2 + (++offset)],
                    rep[cellNums * 2 + (++offset)],
                    10);
                protocol42Model.ENV_TEMP = _NTC_Fail(protocol42Model.ENV_TEMP);
                // Pack and MOS temperatures use the same signed, scale-10, one-decimal form as
                // ENV_TEMP. Each pair advances offset by two.
                protocol42Model.pack_TEMP = _Parse2String_int_dot1(rep[cellNums * 2 + (++offset)],
                    rep[cellNums * 2 + (++offset)],
                    10);
                protocol42Model.pack_TEMP = _NTC_Fail(protocol42Model.pack_TEMP);
                protocol42Model.MOS_TEMP = _Parse2String_int_dot1(rep[cellNums * 2 + (++offset)],
                    rep[cellNums * 2 + (++offset)],
                    10);
                protocol42Model.MOS_TEMP = _NTC_Fail(protocol42Model.MOS_TEMP);
                // With 4 cells, offset is 18 here, so the temperature count is read from byte 26.
                var tempNums = rep[cellNums * 2 + (++offset)];

                // The count is kept as a string on the model and is also the loop bound for
                // _GetTEMPList.
                protocol42Model.TOT_TEMPs = Convert.ToString(tempNums, 10);
                //  核心板温度个数
                var tempIndex = cellNums * 2 + offset;
                // tempIndex is the position of the count byte. _GetTEMPList starts reading one
                // byte after it, so the first temperature pair directly follows the count.
                protocol42Model.TEMP_list = _GetTEMPList(rep, tempNums, tempIndex);

                // Skips the temperature block so that current follows it. With 4 cells and 2
                // temperatures, offset becomes 22 and current is read from bytes 31 and 32.
                offset += tempNums * 2;

                // Current is read with the signed helper and shift 100, so raw -250 gives "-2.50".
                protocol42Model.TOT_C = _Parse2String_int_dot2(rep[cellNums * 2 + (++offset)],
                    rep[cellNums * 2 + (++offset)],
                    100);
                // Internal resistance is read unsigned and scaled by 10.
                protocol42Model.pack_inter_RES = _Parse2String_uint_dot1(rep[cellNums * 2 + (++offset)],
                    rep[cellNums * 2 + (++offset)],
                    10);
                // SOH uses shift 1, so the raw value is shown unscaled.
                protocol42Model.SOH = _Parse2String_uint_dot0(rep[cellNums * 2 + (++offset)],
                    rep[cellNums * 2 + (++offset)],
                    1);

                // A single byte, not a pair, so offset moves forward by one here.
                protocol42Model.user_costum = Convert.ToString(rep[cellNums * 2 + (++offset)], 10);

                // Full and remaining capacity are unsigned pairs scaled by 100 and shown with two
                // decimals.
                protocol42Model.full_CAP = _Parse2String_uint_dot2(rep[cellNums * 2 + (++offset)],
                    rep[cellNums * 2 + (++offset)],
                    100);
                protocol42Model.remaining_CAP = _Parse2String_uint_dot2(rep[cellNums * 2 + (++offset)],
                    rep[cellNums * 2 + (++offset)],
                    100);
                // Cycles uses shift 1 with the one-decimal helper, so raw 120 gives "120.0".
                protocol42Model.Cycles = _Parse2String_uint_dot1(rep[cellNums * 2 + (++offset)],
                    rep[cellNums * 2 + (++offset)], 1);

                // 电芯电压值状态
                protocol42Model._V_status_list = _GetVStatusList(rep, cellNums * 2 + (++offset),
                    cellNums * 2 + (++offset));
                // 电流状态
                protocol42Model._C_status_list = _GetCStatusList(rep, cellNums * 2 + (++offset),
                    cellNums * 2 + (++offset));
                // 温度状态
                protocol42Model._TEMP_status_list = GetTempStatusList(rep, cellNums * 2 + (++offset),
                    cellNums * 2 + (++offset));
                // 警告状态
                protocol42Model._warning_status_list = GetWarningStatusList(rep, cellNums * 2 + (++offset),
                    cellNums * 2 + (++offset));
                // FET状态
                protocol42Model._FET_status_list = GetFETStatusList(rep, cellNums * 2 + (++offset),
                    cellNums * 2 + (++offset));

                // Five per-cell status words follow, one byte pair each, and each gets a fresh
                // list from CollectCellStatusList. In every word call below the first index is the
                // high byte and the second the low byte.
                protocol42Model.OVV_PROT_status_list = Collect_OVV_PROT_Status_List(rep, cellNums * 2 + (++offset),
                    cellNums * 2 + (++offset));
                protocol42Model.UNDV_PROT_status_list = Collect_UNDV_PROT_status_List(rep, cellNums * 2 + (++offset),
                    cellNums * 2 + (++offset));
                protocol42Model.high_V_alarm_status_list = Collect_high_V_alarm_status_List(rep,
                    cellNums * 2 + (++offset),
                    cellNums * 2 + (++offset));
                protocol42Model.low_V_alarm_status_list = Collect_low_V_alarm_status_List(rep,
                    cellNums * 2 + (++offset),
                    cellNums * 2 + (++offset));
                protocol42Model.balance_status_status_list = Collect_balance_status_List(rep,
                    cellNums * 2 + (++offset),
                    cellNums * 2 + (++offset));
                // A second round of five words follows in a different order from the first round:
                // balance, OVV, UNDV, high-voltage alarm, low-voltage alarm. Each call appends 16
                // more entries to the list built for it in the first round, giving 32 entries per
                // list. Swapping two calls here would append a word to the wrong list.
                protocol42Model.balance_status_status_list = Collect_balance_status_List_High(
                    protocol42Model.balance_status_status_list,
                    rep, cellNums * 2 + (++offset),
                    cellNums * 2 + (++offset));
                protocol42Model.OVV_PROT_status_list = Collect_OVV_PROT_Status_List_High(
                    protocol42Model.OVV_PROT_status_list,
                    rep, cellNums * 2 + (++offset),
                    cellNums * 2 + (++offset));
                protocol42Model.UNDV_PROT_status_list = Collect_UNDV_PROT_status_List_High(
                    protocol42Model.UNDV_PROT_status_list,
                    rep, cellNums * 2 + (++offset),
                    cellNums * 2 + (++offset));
                protocol42Model.high_V_alarm_status_list = Collect_high_V_alarm_status_List_High(
                    protocol42Model.high_V_alarm_status_list,
                    rep,
                    cellNums * 2 + (++offset),
                    cellNums * 2 + (++offset));
                protocol42Model.low_V_alarm_status_list = Collect_low_V_alarm_status_List_High(
                    protocol42Model.low_V_alarm_status_list,
                    rep, cellNums * 2 + (++offset),
                    cellNums * 2 + (++offset));

                // 机器状态
                protocol42Model._machine_status_list = _GetMachineStatusList(rep, cellNums * 2 + (++offset));
                // IO状态
                protocol42Model._IO_status_list = GetIOStatusList(rep, cellNums * 2 + (++offset),
                    cellNums * 2 + (++offset));
                // When the platform reports itself as Unix, the model is returned without being
                // saved to history.
                if (Environment.OSVersion.Platform != PlatformID.Unix)
                {
                    // 42协议数据写入数据库
                    HistoryRecordsDao.GetInstance().SaveOne(protocol42Model);
                }
                // This is the object Protocol42Model.GetInstance gives every caller. Holding it
                // does not keep a snapshot, because the next parse overwrites it.
                return protocol42Model;
        }

        public List<string> _CollectCellList(byte[] rep, int nums, int index0)
        {
            var list = new List<string>();
            // index0 is the cell count byte, so starting i at 1 reads pairs at index0+1 and
            // index0+2, then index0+3 and index0+4, for nums pairs in total. A nums of 0 gives an
            // empty list.
            for (var i = 1; i <= nums * 2; i += 2)
            {
                ushort value = rep[index0 + i].Hex8toUint10(rep[index0 + i + 1]);
                // Each unsigned pair is divided by 1000 and shown with three decimals, so raw 3300
                // gives "3.300".
                list.Add(Math.Round(value / 1000.0, 4).ToString("F3", new CultureInfo("zh-CN")));
            }
            return list;
        }

        /// <summary>
        /// Values are signed tenths of a degree: 0xFF9C is -100, shown as "-10.0".
        /// </summary>
        public List<string> _GetTEMPList(byte[] rep, int tempNums, int index)
        {
            // index is the temperature count byte, so the loop reads tempNums signed pairs
            // starting one byte after it. Each pair is scaled by 10 with one decimal. A tempNums
            // of 0 gives an empty list.
            var list = new List<string>();
            var temp = "";
            for (var i = 1; i <= tempNums * 2; i += 2)
            {
                temp = _Parse2String_int_dot1(rep[index + i], rep[index + i + 1], 10);
                temp = _NTC_Fail(temp);
                list.Add(temp);
            }
            return list;
        }

        /// <summary>
        /// 判断电压状态，返回 前一位高字节，后一位低字节
        /// </summary>
        /// <param name="rep"></param>
        /// <param name="beforeIndex"></param>
        /// <param name="afterIndex"></param>
        /// <returns></returns>
        public VStatus _GetVStatusList(byte[] rep, int beforeIndex, int afterIndex)
        {
            // rep[beforeIndex] is passed first as the high byte and rep[afterIndex] as the low
            // byte. HexOneSeat splits the 16-bit word into 16 entries, one for each flag set
            // below.
            int[] status =
                ConvertUtil.HexOneSeat(
                    ConvertUtil.Hex8toUint10(rep[beforeIndex],
                        rep[afterIndex]), 16);
            // Updates the V status object the shared model already holds, in place, and returns
            // that same object. The assignment in SM_Response_42_Service therefore stores a
            // reference the model already had.
            var _V_status_list = Protocol42Model.GetInstance()._V_status_list;
            _V_status_list.cell_OVV_PROT = status[0] == 1;
            _V_status_list.cell_UNDV_PROT = status[1] == 1;
            _V_status_list.TOT_OVV_PROT = status[2] == 1;
            _V_status_list.TOT_UNDV_PROT = status[3] == 1;
            _V_status_list.cell_OVV_alarm = status[4] == 1;
            _V_status_list.cell_UNDV_alarm = status[5] == 1;
            _V_status_list.TOT_OVV_alarm = status[6] == 1;
            _V_status_list.TOT_UNDV_alarm = status[7] == 1;

            _V_status_list.V_DIF_alarm = status[8] == 1;
            _V_status_list.OVV_PROT_10 = status[9] == 1;
            _V_status_list.UNDV_PROT_10 = status[10] == 1;
            _V_status_list.TEMP_DIF_alarm = status[11] == 1;

            _V_status_list.cell_fail = status[12] == 1;
            _V_status_list.blown_fuse = status[13] == 1;
            _V_status_list.V_DIF_PROT = status[14] == 1;
            _V_status_list.SYS_sleep = status[15] == 1;


            return _V_status_list;
        }

        /// <summary>
        /// 判断电流状态
        /// </summary>
        /// <param name="rep"></param>
        /// <param name="afterIndex"></param>
        /// <param name="beforeIndex"></param>
        /// <returns></returns>
        public CStatus _GetCStatusList(byte[] rep, int beforeIndex, int afterIndex)
        {
            int[] status =
                ConvertUtil.HexOneSeat(
                    ConvertUtil.Hex8toUint10(rep[beforeIndex],
                        rep[afterIndex]), 16);
            // As in _GetVStatusList, the word is read high byte first and the object already held
            // by the shared model is updated in place.
            var _C_status_list = Protocol42Model.GetInstance()._C_status_list;
            GartaRix_42Service.ClearCStatusList();

            _C_status_list.charging = status[0] == 1;
            _C_status_list.discharging = status[1] == 1;
            _C_status_list.CHG_OC_PROT = status[2] == 1;
            _C_status_list.Short_circuit_PROT = status[3] == 1;
            _C_status_list.DISCH_OC_1_PROT = status[4] == 1;
            _C_status_list.DISCH_OC_2_PROT = status[5] == 1;
            _C_status_list.CHG_C_alarm = status[6] == 1;
            _C_status_list.DISCH_C_alarm = status[7] == 1;
            _C_status_list.OC_10 = status[8] == 1;
            _C_status_list.RVS_connection = status[9] == 1;
            _C_status_list.C_multiplier = 0; //电流倍率这个不做解析了
            _C_status_list.C_limit = status[11] == 1;

            // Bits 12 to 14 form a 3-bit code. The model object is shared, so every direction
            // flag was cleared above; values 5 to 7 match no case and leave them all false.
            var binaryDirection = status[14] * 4 + status[13] * 2 + status[12];
            // Example: entries 12, 13 and 14 equal to 1, 1 and 0 give 1 + 2 + 0 = 3, which sets
            // CHG_online_status.
            switch (binaryDirection)
            {
                case 0:
                    _C_status_list.DISCH_status = true;
                    break;
                case 1:
                    _C_status_list.CHG_status = true;
                    break;
                case 2:
                    _C_status_list.load_online_status = true;
                    break;
                case 3:
                    _C_status_list.CHG_online_status = true;
                    break;
                case 4:
                    _C_status_list.no_load_status = true;
                    break;
            }
            return _C_status_list;
        }

        /// <summary>
        /// 判断温度状态
        /// </summary>
        /// <param name="rep"></param>
        /// <param name="beforeIndex"></param>
        /// <param name="afterIndex"></param>
        /// <returns></returns>
        public TempStatus GetTempStatusList(byte[] rep, int beforeIndex, int afterIndex)
        {
            int[] status =
                ConvertUtil.HexOneSeat(
                    ConvertUtil.Hex8toUint10(rep[beforeIndex],
                        rep[afterIndex]), 16);
            // Updated in place on the shared model, with the word read high byte first, like the
            // other word methods.
            var _TEMP_status_list = Protocol42Model.GetInstance()._TEMP_status_list;

            _TEMP_status_list.CHG_H_TEMP_PROT = status[0] == 1;
            _TEMP_status_list.CHG_L_TEMP_PROT = status[1] == 1;
            _TEMP_status_list.DISCH_H_TEMP_PROT = status[2] == 1;
            _TEMP_status_list.DISCH_L_TEMP_PROT = status[3] == 1;
            _TEMP_status_list.ENV_H_TEMP_PROT = status[4] == 1;
            _TEMP_status_list.ENV_L_TEMP_PROT = status[5] == 1;
            _TEMP_status_list.MOS_H_TEMP_PROT = status[6] == 1;
            _TEMP_status_list.power_L_TEMP_PROT = status[7] == 1;
            _TEMP_status_list.CHG_H_TEMP_alarm = status[8] == 1;
            _TEMP_status_list.CHG_L_TEMP_alarm = status[9] == 1;
            _TEMP_status_list.DISCH_H_TEMP_alarm = status[10] == 1;
            _TEMP_status_list.DISCH_L_TEMP_alarm = status[11] == 1;
            _TEMP_status_list.ENV_H_TEMP_alarm = status[12] == 1;
            _TEMP_status_list.ENV_L_TEMP_alarm = status[13] == 1;
            _TEMP_status_list.MOS_H_TEMP_alarm = status[14] == 1;
            _TEMP_status_list.MOS_L_TEMP_alarm = status[15] == 1;

            return _TEMP_status_list;
        }

        /// <summary>
        /// 判断警告状态
        /// </summary>
        /// <param name="rep"></param>
        /// <param name="beforeIndex"></param>
        /// <param name="afterIndex"></param>
        /// <returns></returns>
        public WarningStatus GetWarningStatusList(byte[] rep, int beforeIndex, int afterIndex)
        {
            int[] status =
                ConvertUtil.HexOneSeat(
                    ConvertUtil.Hex8toUint10(rep[beforeIndex],
                        rep[afterIndex]), 16);
            // Same pattern: the word is read high byte first and the shared object is updated and
            // returned.
            var _warning_status_list = Protocol42Model.GetInstance()._warning_status_list;

            _warning_status_list.rvd = false;
            _warning_status_list.CHG_FET_fail_alarm = status[1] == 1;
            _warning_status_list.extern_SD_fail_alarm = status[2] == 1;
            _warning_status_list.SPI_fail_alarm = status[3] == 1;
            _warning_status_list.E2P_fail_alarm = status[4] == 1;
            _warning_status_list.LED_alarm = status[5] == 1;
            _warning_status_list.Buzzer_alarm = status[6] == 1;

            _warning_status_list.low_BAT_alarm = status[7] == 1;

            _warning_status_list.MOS_H_TEMP_PROT = status[8] == 1;
            _warning_status_list.heating_film_fail = status[9] == 1;
            _warning_status_list.limit_board_fail = status[10] == 1;
            _warning_status_list.sampling_fail = status[11] == 1;
            _warning_status_list.cell_fail = status[12] == 1;
            _warning_status_list.NTC_fail = status[13] == 1;
            _warning_status_list.CHG_MOS_fail = status[14] == 1;
            _warning_status_list.DISCH_MOS_fail = status[15] == 1;

            return _warning_status_list;
        }

        /// <summary>
        /// 判断FET状态
        /// </summary>
        /// <param name="rep"></param>
        /// <param name="beforeIndex"></param>
        /// <param name="afterIndex"></param>
        /// <returns></returns>
        public FETStatus GetFETStatusList(byte[] rep, int beforeIndex, int afterIndex)
        {
            int[] status =
                ConvertUtil.HexOneSeat(
                    ConvertUtil.Hex8toUint10(rep[beforeIndex],
                        rep[afterIndex]), 16);
            // The word is read high byte first, and the FET status object held by the shared model
            // is updated in place.
            var _FET_status_list = Protocol42Model.GetInstance()._FET_status_list;

            _FET_status_list.CHG_FET_status = status[0] == 1;
            _FET_status_list.DISCH_FET_status = status[1] == 1;
            _FET_status_list.CHG_FET_fail = status[2] == 1;
            _FET_status_list.DISCH_FET_fail = status[3] == 1;

            // Entries 4 and 5 form a two-bit limit code, and exactly one of the four limit_C flags
            // ends up true for any combination. For example, entry 4 = 0 with entry 5 = 1 selects
            // limit_C_10A.
            var limitCurrent = status[4] == 1;
            var currentMid = status[5] == 1;

            _FET_status_list.limit_C_none = !limitCurrent && !currentMid;
            _FET_status_list.limit_C_20A = limitCurrent && !currentMid;
            _FET_status_list.limit_C_10A = !limitCurrent && currentMid;
            _FET_status_list.limit_C_25A = limitCurrent && currentMid;

            _FET_status_list.heating_film = status[6] == 1;
            _FET_status_list.constant_C_MOS_status = status[7] == 1;
            _FET_status_list.close_4G = status[8] == 1;
            _FET_status_list.CHG_signal = status[9] == 1;
            _FET_status_list.pack_as_power = status[10] == 1;
            _FET_status_list.LED_alarm_status = status[11] == 1;
            _FET_status_list.buzzer_status = status[12] == 1;
            _FET_status_list.AFE_chip_fail = status[13] == 1;
            _FET_status_list.AFE_alarm_pin_fail = status[14] == 1;
            _FET_status_list.low_BAT_PROT = status[15] == 1;

            return _FET_status_list;
        }

        /// <summary>
        /// 机器
        /// </summary>
        /// <param name="rep"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public MachineStatus _GetMachineStatusList(byte[] rep, int index)
        {
            // Unlike the other status methods, this reads a single byte into 8 entries, so it
            // takes one index and the caller advances offset by only one for it.
            int[] status = ConvertUtil.HexOneSeat(rep[index], 8);
            var _machine_status_list = Protocol42Model.GetInstance()._machine_status_list;

            _machine_status_list.initialization = status[0] == 1;
            _machine_status_list.self_check = status[1] == 1;
            _machine_status_list.ready = status[2] == 1;
            _machine_status_list.DISCH = status[3] == 1;
            _machine_status_list.CHG = status[4] == 1;
            _machine_status_list.fail = status[5] == 1;
            _machine_status_list.power_off = status[6] == 1;
            _machine_status_list.factory_mode = status[7] == 1;

            return _machine_status_list;
        }

        /// <summary>
        /// IO状态
        /// </summary>
        /// <param name="rep"></param>
        /// <param name="beforeIndex"></param>
        /// <param name="afterIndex"></param>
        /// <returns></returns>
        private IOStatus GetIOStatusList(byte[] rep, int beforeIndex, int afterIndex)
        {
            // The word is read high byte first, as in the other word methods. Not every one of the
            // 16 entries is mapped to a field below.
            int[] status = ConvertUtil.HexOneSeat(ConvertUtil.Hex8toUint10(rep[beforeIndex], rep[afterIndex]), 16);
            var _IO_status_list = Protocol42Model.GetInstance()._IO_status_list;

            _IO_status_list.charger_online = status[0] == 1;
            _IO_status_list.ACC_signal = status[1] == 1;
            _IO_status_list.ON_signal = status[2] == 1;
            _IO_status_list.aerosol_detection = status[3] == 1;
            _IO_status_list.batteryDischLocked = status[4] == 1;
            _IO_status_list.AntiTheftLocked = status[5] == 1;
            _IO_status_list.batteryChgLocked = status[6] == 1;
            _IO_status_list.pre_DISCH_MOS = status[8] == 1;
            _IO_status_list.crystal_oscillator_fail = status[12] == 1;
            _IO_status_list.EEP_fail = status[13] == 1;
            _IO_status_list.SystemLock = status[15] == 1;

            return _IO_status_list;
        }

        /// <summary>
        /// 取值加偏移
        /// </summary>
        /// <param name="high"></param>
        /// <param name="low"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        public string getValeAndShift(byte high, byte low, double offset)
        {
            // The pair is read signed. A raw 0x7FFF returns null, so callers must allow a null
            // string. Otherwise, raw 5025 with offset 100 rounds to 50.25 and is formatted as
            // "50.25".
            int value = high.Hex8toInt10(low);
            if (value == 0x7fff)
                return null;
            return Math.Round(value / offset, 2).ToString("F2", new CultureInfo("zh-CN"));
        }

        public string getValeAndShift(byte high, byte low)
        {
            ushort value = high.Hex8toUint10(low);
            return Math.Round(value / 1.0, 2).ToString("F2", new CultureInfo("zh-CN"));
        }

        /// <summary>
        /// 收集 OVV_PROT 状态电芯列表
        /// </summary>
        /// <param name="rep">返回数据</param>
        /// <param name="beforeIndex">前一个数据索引</param>
        /// <param name="afterIndex">后一个数据索引</param>
        /// <returns></returns>
        public List<string> Collect_OVV_PROT_Status_List(byte[] rep, int beforeIndex, int afterIndex)
        {
            // The five first-round collectors differ only in name: each forwards to
            // CollectCellStatusList and returns a new 16-entry list.
            return CollectCellStatusList(rep, beforeIndex, afterIndex);
        }

        /// <summary>
        /// 收集 OVV_PROT 状态电芯列表
        /// </summary>
        /// <param name="list">前八位</param>
        /// <param name="rep">返回数据</param>
        /// <param name="beforeIndex">前一个数据索引</param>
        /// <param name="afterIndex">后一个数据索引</param>
        /// <returns></returns>
        public List<string> Collect_OVV_PROT_Status_List_High(List<string> list, byte[] rep, int beforeIndex,
            int afterIndex)
        {
            // The _High forms forward to CollectCellStatusList4High, which appends to the list
            // passed in and returns that same list.
            return CollectCellStatusList4High(list, rep, beforeIndex, afterIndex);
        }

        /// <summary>
        /// 收集 UNDV_PROT 状态电芯列表
        /// </summary>
        /// <param name="rep">返回数据</param>
        /// <param name="beforeIndex">前一个数据索引</param>
        /// <param name="afterIndex">后一个数据索引</param>
        /// <returns></returns>
        public List<string> Collect_UNDV_PROT_status_List(byte[] rep, int beforeIndex, int afterIndex)
        {
            return CollectCellStatusList(rep, beforeIndex, afterIndex);
        }

        /// <summary>
        /// 收集 UNDV_PROT 状态电芯列表
        /// </summary>
        /// <param name="rep">返回数据</param>
        /// <param name="beforeIndex">前一个数据索引</param>
        /// <param name="afterIndex">后一个数据索引</param>
        /// <returns></returns>
        public List<string> Collect_UNDV_PROT_status_List_High(List<string> list, byte[] rep, int beforeIndex,
            int afterIndex)
        {
            return CollectCellStatusList4High(list, rep, beforeIndex, afterIndex);
        }

        /// <summary>
        /// 收集 high_V_alarm 状态电芯列表
        /// </summary>
        /// <param name="rep">返回数据</param>
        /// <param name="beforeIndex">前一个数据索引</param>
        /// <param name="afterIndex">后一个数据索引</param>
        /// <returns></returns>
        public List<string> Collect_high_V_alarm_status_List(byte[] rep, int beforeIndex, int afterIndex)
        {
            return CollectCellStatusList(rep, beforeIndex, afterIndex);
        }

        /// <summary>
        /// 收集 high_V_alarm 状态电芯列表
        /// </summary>
        /// <param name="rep">返回数据</param>
        /// <param name="beforeIndex">前一个数据索引</param>
        /// <param name="afterIndex">后一个数据索引</param>
        /// <returns></returns>
        public List<string> Collect_high_V_alarm_status_List_High(List<string> list, byte[] rep, int beforeIndex,
            int afterIndex)
        {
            return CollectCellStatusList4High(list, rep, beforeIndex, afterIndex);
        }

        /// <summary>
        /// 收集 low_V_alarm 状态电芯列表
        /// </summary>
        /// <param name="rep">返回数据</param>
        /// <param name="beforeIndex">前一个数据索引</param>
        /// <param name="afterIndex">后一个数据索引</param>
        /// <returns></returns>
        public List<string> Collect_low_V_alarm_status_List(byte[] rep, int beforeIndex, int afterIndex)
        {
            return CollectCellStatusList(rep, beforeIndex, afterIndex);
        }

        /// <summary>
        /// 收集 low_V_alarm 状态电芯列表
        /// </summary>
        /// <param name="rep">返回数据</param>
        /// <param name="beforeIndex">前一个数据索引</param>
        /// <param name="afterIndex">后一个数据索引</param>
        /// <returns></returns>
        public List<string> Collect_low_V_alarm_status_List_High(List<string> list, byte[] rep, int beforeIndex,
            int afterIndex)
        {
            return CollectCellStatusList4High(list, rep, beforeIndex, afterIndex);
        }

        /// <summary>
        /// 收集 balance_status 状态电芯列表
        /// </summary>
        /// <param name="rep">返回数据</param>
        /// <param name="beforeIndex">前一个数据索引</param>
        /// <param name="afterIndex">后一个数据索引</param>
        /// <returns></returns>
        public List<string> Collect_balance_status_List(byte[] rep, int beforeIndex, int afterIndex)
        {
            return CollectCellStatusList(rep, beforeIndex, afterIndex);
        }

        /// <summary>
        /// 收集 balance_status 状态电芯列表
        /// </summary>
        /// <param name="rep">返回数据</param>
        /// <param name="beforeIndex">前一个数据索引</param>
        /// <param name="afterIndex">后一个数据索引</param>
        /// <returns></returns>
        public List<string> Collect_balance_status_List_High(List<string> list, byte[] rep, int beforeIndex,
            int afterIndex)
        {
            return CollectCellStatusList4High(list, rep, beforeIndex, afterIndex);
        }

        /// <summary>
        /// 收集电芯状态列表
        /// </summary>
        /// <param name="rep">返回数据</param>
        /// <param name="beforeIndex">前一个数据索引</param>
        /// <param name="afterIndex">后一个数据索引</param>
        /// <returns></returns>
        public List<string> CollectCellStatusList(byte[] rep, int beforeIndex, int afterIndex)
        {
            List<string> statusList = new List<string>();
            // The bytes are stored as {after, before} because BitConverter reads in machine byte
            // order. On a little-endian machine rep[beforeIndex] becomes the high byte, matching
            // the other word methods. Example: before 0x01 and after 0x02 give 0x0102, which is
            // 258.
            var value = new[] { rep[afterIndex], rep[beforeIndex] };
            var statusWord = BitConverter.ToUInt16(value, 0);
            int[] statusBits = ConvertUtil.HexOneSeat(statusWord, 16);
            for (var j = 0; j < statusBits.Length; j++)
            {
                // Each entry is stored as its decimal string, such as "0" or "1", one per bit.
                statusList.Add(Convert.ToString(statusBits[j], 10));
            }

            return statusList;
        }

        /// <summary>
        /// 收集电芯状态列表，追加到已存在列表末尾
        /// </summary>
        /// <param name="rep">返回数据</param>
        /// <param name="beforeIndex">前一个数据索引</param>
        /// <param name="afterIndex">后一个数据索引</param>
        /// <returns></returns>
        public List<string> CollectCellStatusList4High(List<string> list, byte[] rep, int beforeIndex, int afterIndex)
        {
            // Decodes the word exactly as CollectCellStatusList does, but modifies the given list
            // instead of creating one. A first-round list grows from 16 to 32 entries, and calling
            // this again on the same list would add 16 more.
            var value = new[] { rep[afterIndex], rep[beforeIndex] };
            var statusWord = BitConverter.ToUInt16(value, 0);
            int[] statusBits = ConvertUtil.HexOneSeat(statusWord, 16);


            for (var j = 0; j < statusBits.Length; j++)
            {
                list.Add(Convert.ToString(statusBits[j], 10));
            }

            return list;
        }
    }
}
