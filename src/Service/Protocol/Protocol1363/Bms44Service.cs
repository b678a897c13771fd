/*
 * Requests a pack's warning state with a one-byte command-group payload and decodes each reply
 * into a new Protocol44Model. SM_Response_44_Service reads the data flag and pack count.
 * _Collect_No_alarm_List then reads fifteen single-byte fields ending with a cell count, three
 * per-cell lists of that length, a temperature count, and two lists of that length. Every later
 * position depends on both counts taken from the reply, and each value is kept as a raw byte or
 * its decimal string.
 */
using BmsApplication.Model;
using BmsApplication.Util;
using log4net;
using System;
using System.Collections.Generic;

namespace BmsApplication.Service.Protocol.Protocol1363
{
    public class Bms44Service
    {
        private static readonly object Locker = new object();
        private static volatile Bms44Service _bms44Service;

        /// <summary>
        /// 获取当前服务类对象
        /// </summary>
        /// <returns></returns>
        public static Bms44Service GetInstance()
        {
            if (_bms44Service == null)
            {
                lock (Locker)
                {
                    if (_bms44Service == null)
                    {
                        _bms44Service = new Bms44Service();
                    }
                }
            }
            return _bms44Service;
        }

        private Bms44Service()
        {
        }

        /// <summary>
        /// 构建bms44请求
        /// </summary>
        /// <param name="commandGroup"></param>
        /// <returns></returns>
        public static byte[] SU_sent_44_Service(byte commandGroup)
        {
            // The payload is only the command-group byte, the same array GetWarningStatus sends.
            return new byte[] { commandGroup };
        }

        /// <summary>
        /// 功能预警状态
        /// </summary>
        /// <param name="commandGroup"></param>
        /// <returns></returns>
        public static string GetWarningStatus(string protocol, byte ver, byte adr, byte cid1, byte cid2,
            byte commandGroup)
        {
            var result = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2, new byte[] { commandGroup });

            Protocol44Model.GetInstance().Result = result;
            Protocol44Model.GetInstance().Cid2 = cid2.Bytes2HexString();
            // Returns "success" when Tx reports true and null otherwise.
            return result ? "success" : null;
        }

        /// <summary>
        /// 接收Bms返回的请求数据，解析
        /// </summary>
        /// <param name="rep"></param>
        /// <returns></returns>
        public Protocol44Model SM_Response_44_Service(byte[] rep)
        {
            // A new model per reply. The shared Protocol44Model instance receives only Result and
            // Cid2, set by GetWarningStatus.
            var protocol44Model = new Protocol44Model();
            var index = 0;
            protocol44Model.Dataflag = rep[index];

            var _warnstate = new WARNSTATE();
            _warnstate.total_pack = rep[++index];

            // index is 1 here, at the pack count, so the callee starts reading at byte 2. Being an
            // int, index is copied, and the increments inside the callee do not change it here.
            _warnstate.No_alarm_list = _Collect_No_alarm_List(rep, index);

            protocol44Model.Warnstate = _warnstate;
            return protocol44Model;
        }

        /// <summary>
        /// 收集预警状态列表
        /// </summary>
        /// <param name="rep"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        private No_alarm _Collect_No_alarm_List(byte[] rep, int index)
        {
            // Object initializer members are assigned in the order written, so each ++index reads
            // the next byte, bytes 2 through 16. Afterwards index is 16, the cell count byte.
            var no_alarm = new No_alarm
            {
                pack_OVCHG_alarm = rep[++index],

                pack_OVC_alarm = rep[++index], // pack_OVC_alarm

                pack_DISCH_UNDV_alarm = rep[++index],

                pack_DISCH_OC_alarm = rep[++index],

                pack_polarity_reverse_alarm = rep[++index],

                ENV_H_TEMP_alarm = rep[++index],
                ENV_L_TEMP_alarm = rep[++index],

                pack_H_TEMP_alarm = rep[++index],
                PCBA_H_TEMP_alarm = rep[++index],

                pack_L_TEMP_alarm = rep[++index],

                pack_TEMP_senor_fail_alarm = rep[++index],

                pack_V_senor_fail_alarm = rep[++index],


                pack_C_senor_fail_alarm = rep[++index],

                pack_fail_alarm = rep[++index],
                monitor_cells_num = rep[++index]
            };

            var cellCount = no_alarm.monitor_cells_num;
            // index still points at the count byte, so each cell list starts one byte after it.
            no_alarm.cell_No_CHG_OV_alarm_list = _CollectCellStatusList(rep, index + 1, cellCount);
            // With 4 cells the three cell lists cover bytes 17–20, 21–24 and 25–28.
            no_alarm.cell_No_DISCH_UNDV_alarm_list = _CollectCellStatusList(rep, index + 1 + cellCount, cellCount);
            no_alarm.cell_No_fail_alarm_list = _CollectCellStatusList(rep, index + 1 + cellCount * 2, cellCount);

            // This skips the count byte, so with cellCount = 4 the temperature count is read from byte
            // 29 (17 + 12).
            index += 1;

            no_alarm.monitor_TEMPs_num = rep[index + cellCount * 3];
            var tempCountIndex = index + cellCount * 3;
            var tempCount = no_alarm.monitor_TEMPs_num;
            // tempCountIndex points at the temperature count byte, so these lists also start one byte
            // after their count, as the cell lists do.
            no_alarm.cell_No_H_TEMP_alarm_list = _CollectCellStatusList(rep, tempCountIndex + 1, tempCount);
            // The sensor-failure list starts tempCount bytes after the high-temperature list and
            // has the same length.
            no_alarm.cell_No_TEMP_Senor_fail_alarm_list = _CollectCellStatusList(rep, tempCountIndex + 1 + tempCount, tempCount);

            return no_alarm;
        }

        /// <summary>
        /// 收集电芯状态列表
        /// </summary>
        /// <param name="rep">返回数据</param>
        /// <param name="index">数据索引</param>
        /// <param name="length">数据长度</param>
        /// <returns></returns>
        private List<string> _CollectCellStatusList(byte[] rep, int index, int length)
        {
            List<string> cell_list = new List<string>();
            for (int j = 0; j < length; j++)
            {
                // Reads length bytes starting at index as decimal strings. A length of 0 gives an
                // empty list, and a count running past the end of rep throws
                // IndexOutOfRangeException.
                cell_list.Add(Convert.ToString(rep[index + j], 10));
            }

            return cell_list;
        }
    }
}
