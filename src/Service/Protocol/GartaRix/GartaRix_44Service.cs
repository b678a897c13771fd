/*
 * Decodes 0x44 warning and status replies from a battery pack into the GartaRix_44Model instance
 * and mirrors the results as protection, FET and status flags on the Protocol42Model instance.
 * GetWarningStatus sends the request through ProtocolTxRx and records the address, the outcome and
 * a CID2 tag on Protocol42Model. SM_Response_44_Service later walks the decoded reply byte by byte
 * and hands its five trailing status bytes to _getStatus, which fills status1 to status5 and sets
 * the flags. Both models are reached through GetInstance, so every reply overwrites the values
 * that the previous reply left there.
 */
#region

using System;
using System.Collections.Generic;
using log4net;
using BmsApplication.Model;
using BmsApplication.Model.Protocol;
using BmsApplication.Model.Protocol.GartaRix;
using BmsApplication.Util;
using Newtonsoft.Json;
using WebSocketSharp;

#endregion

namespace BmsApplication.Service.Protocol.GartaRix
{
    /// <summary>
    /// Singleton that decodes 0x44 (warning/status) responses into the shared GartaRix_44Model and
    /// the flags of Protocol42Model.
    /// </summary>
    public class GartaRix_44Service
    {
        #region 单例模式

        /// 实现线程安全单例模式，可延时加载
        private static volatile GartaRix_44Service _pyLon44Service;
        private static readonly object Locker = new object();

        /// <summary>
        /// Double-checked locking: the unlocked null test skips the lock once the instance exists,
        /// and the second test inside the lock stops two threads that both saw null from each
        /// building an instance.
        /// </summary>
        public static GartaRix_44Service GetInstance()
        {
            if (_pyLon44Service == null)
            {
                lock (Locker)
                {
                    if (_pyLon44Service == null)
                    {
                        _pyLon44Service = new GartaRix_44Service();
                    }
                }
            }
            return _pyLon44Service;
        }

        /// <summary>
        ///     构造函数
        /// </summary>
        private GartaRix_44Service()
        {
        }

        #endregion

        #region SU send

        /// <summary>
        /// Returns a one-byte array holding only the command group, which is the INFO payload of a
        /// 0x44 request.
        /// </summary>
        public static byte[] SU_sent_44_Service(byte commandGroup)
        {
            var info = new byte[1];

            info[0] = commandGroup;
            return info;
        }


        public static string GetWarningStatus(string protocol, byte ver, byte adr, byte cid1, byte cid2,
            byte commandGroup)
        {

            // The command group is sent as the only INFO byte, and the bool from Tx becomes both
            // the stored Result and the deciding value for what this method returns.
            bool Result = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2, new byte[] { commandGroup });
            // The address is stored one lower than the one sent, so adr 2 is recorded as Addr 1.
            // The model is then tagged with the hex text of 0x42.
            Protocol42Model.GetInstance().Addr = adr - 1;
            Protocol42Model.GetInstance().Result = Result;
            Protocol42Model.GetInstance().Cid2 = ConvertUtil.Bytes2HexString((byte)0x42);
            // Returns "success" when Tx reports true and null otherwise. No reply is read here;
            // the reply is decoded later by SM_Response_44_Service.
            if (Result)
            {
                return "success";
            }
            return null;
        }
        #endregion

        #region SM receive

        /// <summary>
        /// Expands one status byte into eight entries with ConvertUtil.HexOneSeat, copies them into
        /// the matching statusN array of GartaRix_44Model, and then sets flags on Protocol42Model.
        /// statusIdx is expected to run from 1 to 5; any other value does nothing.
        /// </summary>
        private static void _getStatus(int statusIdx, byte statusData)
        {
            int[] toListHighFiLow = ConvertUtil.HexOneSeat(statusData, 8);
            bool read_fail_warning = false;
            bool cell_warning = false;

            switch (statusIdx)
            {
                // Group 1 maps its entries to protection flags, where any nonzero entry means that
                // protection is active. Entry 3 is stored in status1 but sets no flag.
                case 1:
                    for (int i = 0; i < 8; i++)
                        GartaRix_44Model.GetInstance().status1[i] = (byte)toListHighFiLow[i];
                    byte[] status1 = GartaRix_44Model.GetInstance().status1;
                    Protocol42Model.GetInstance()._V_status_list.TOT_UNDV_PROT = _checkStatus(status1[7]);
                    Protocol42Model.GetInstance()._TEMP_status_list.CHG_H_TEMP_PROT = _checkStatus(status1[6]);
                    Protocol42Model.GetInstance()._TEMP_status_list.DISCH_H_TEMP_PROT = _checkStatus(status1[5]);
                    Protocol42Model.GetInstance()._C_status_list.DISCH_OC_1_PROT = _checkStatus(status1[4]);
                    Protocol42Model.GetInstance()._C_status_list.CHG_OC_PROT = _checkStatus(status1[2]);
                    Protocol42Model.GetInstance()._V_status_list.cell_UNDV_PROT = _checkStatus(status1[1]);
                    Protocol42Model.GetInstance()._V_status_list.TOT_OVV_PROT = _checkStatus(status1[0]);
                    break;
                // Groups 2 and 3 set a flag only when an entry is exactly 1; any other value
                // leaves the flag false.
                case 2:
                    for (int i = 0; i < 8; i++)
                        GartaRix_44Model.GetInstance().status2[i] = (byte)toListHighFiLow[i];
                    byte[] status2 = GartaRix_44Model.GetInstance().status2;
                    Protocol42Model.GetInstance()._FET_status_list.DISCH_FET_status = status2[2] == 1;
                    Protocol42Model.GetInstance()._FET_status_list.CHG_FET_status = status2[1] == 1;
                    Protocol42Model.GetInstance()._IO_status_list.pre_DISCH_MOS = status2[0] == 1;
                    break;
                case 3:
                    for (int i = 0; i < 8; i++)
                        GartaRix_44Model.GetInstance().status3[i] = (byte)toListHighFiLow[i];
                    byte[] status3 = GartaRix_44Model.GetInstance().status3;
                    Protocol42Model.GetInstance()._C_status_list.charging = status3[7] == 1;
                    Protocol42Model.GetInstance()._C_status_list.discharging = status3[6] == 1;
                    Protocol42Model.GetInstance()._FET_status_list.heating_film = status3[5] == 1;
                    Protocol42Model.GetInstance()._FET_status_list.buzzer_status = status3[0] == 1;
                    break;
                // Group 4 sets cell_fail when any of its eight entries equals 1 or 2, and clears
                // it otherwise. It must therefore run before group 5, which can only add to
                // cell_fail.
                case 4:
                    for (int i = 0; i < 8; i++)
                    {
                        GartaRix_44Model.GetInstance().status4[i] = (byte)toListHighFiLow[i];
                        if (toListHighFiLow[i] == 1)
                        {
                            cell_warning = true;
                        }
                        if (toListHighFiLow[i] == 2)
                        {
                            read_fail_warning = true;
                        }
                    }
                    Protocol42Model.GetInstance()._V_status_list.cell_fail = read_fail_warning || cell_warning;
                    break;
                case 5:
                    for (int i = 0; i < 8; i++)
                    {
                        GartaRix_44Model.GetInstance().status5[i] = (byte)toListHighFiLow[i];
                        // The locals start false on every call; group 4's result is kept below by
                        // or-ing into cell_fail, which group 4 set just before.
                        if (!cell_warning && !read_fail_warning)
                        {
                            if (toListHighFiLow[i] == 1)
                            {
                                cell_warning = true;
                            }
                            if (toListHighFiLow[i] == 2)
                            {
                                read_fail_warning = true;
                            }
                        }
                    }
                    Protocol42Model.GetInstance()._V_status_list.cell_fail |= read_fail_warning || cell_warning;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Maps zero to false and every nonzero value to true.
        /// </summary>
        private static bool _checkStatus(byte status)
        {
            if (status == 0)
            {
                return false;
            }
            return true;
        }
        #endregion
        #region SM rec 0x44
        /// <summary>
        /// Reads the reply from rep[9] onward with a pre-incremented cursor, so the positions of
        /// later fields depend on the counts inside the reply. For 2 cells and 3 temperatures: the
        /// cell count is at 9, cell states at 10 to 11, the temperature count at 12, the BMS
        /// temperature at 13, two more temperatures at 14 to 15, charge current at 16, module
        /// voltage at 17, discharge current at 18, and status bytes at 19 to 23. A shorter buffer
        /// throws IndexOutOfRangeException.
        /// </summary>
        public GartaRix_44Model SM_Response_44_Service(byte[] rep)
        {
            var sm = GartaRix_44Model.GetInstance();
            int index = 8;
            sm.numOfCell = rep[++index];
            byte cellState = 0;
            bool cellUndervoltage = false;
            bool cellOvervoltage = false;
            // The lists are cleared first because the same model instance is filled again on every
            // reply.
            sm.cellVoltageList.Clear();
            for (var i = 0; i < sm.numOfCell; i++)
            {
                cellState = rep[++index];
                sm.cellVoltageList.Add(cellState);
                // Each cell state byte is stored unchanged. 0x01 marks undervoltage and 0x02
                // overvoltage, and a single such cell is enough to set the pack-wide flag below.
                if (cellState == 0x01)
                {
                    cellUndervoltage = true;
                }
                if (cellState == 0x02)
                {
                    cellOvervoltage = true;
                }
            }
            Protocol42Model.GetInstance()._V_status_list.cell_UNDV_PROT = cellUndervoltage;
            Protocol42Model.GetInstance()._V_status_list.cell_OVV_PROT = cellOvervoltage;
            sm.numOfTemp = rep[++index];
            sm.bmsTemp = rep[++index];
            sm.cellTempList.Clear();
            // The BMS temperature counts as one of numOfTemp, so only numOfTemp - 1 more readings
            // follow. A count of 0 or 1 adds none.
            for (var i = 0; i < sm.numOfTemp - 1; i++)
            {
                sm.cellTempList.Add(rep[++index]);
            }
            sm.chgCurrent = rep[++index];
            sm.moduleVoltage = rep[++index];
            sm.dischCurrent = rep[++index];
            // Status groups are decoded in order from 1 to 5, and the cell_fail handling in
            // _getStatus depends on group 4 coming before group 5.
            for (byte i = 1; i < 6; i++)
            {
                _getStatus(i, rep[++index]);
            }
            return sm;

        }

        /// <summary>
        /// Builds a No_alarm from fifteen consecutive bytes after index. It then adds per-cell and
        /// per-temperature lists whose lengths come from count bytes read from inside the same
        /// buffer.
        /// </summary>
        private No_alarm _Collect_No_alarm_List(byte[] rep, int index)
        {
            var recoveryMessageModel = new No_alarm
            {
                pack_OVCHG_alarm = rep[++index],
                pack_OVC_alarm = rep[++index],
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
            int lengthCell = recoveryMessageModel.monitor_cells_num;
            // index is the slot of the count byte, so the cell lists start one byte after it. For
            // example, with the count at 20 and 3 cells, the lists start at 21, 24 and 27.
            recoveryMessageModel.cell_No_CHG_OV_alarm_list = _CollectCellStatusList(rep, index + 1, lengthCell);
            recoveryMessageModel.cell_No_DISCH_UNDV_alarm_list = _CollectCellStatusList(rep, index + 1 + lengthCell, lengthCell);
            recoveryMessageModel.cell_No_fail_alarm_list = _CollectCellStatusList(rep, index + 1 + lengthCell * 2, lengthCell);
            // The temperature count is read from index+1+3*cells, which is startIndex, so the
            // temperature lists begin one byte after it.
            recoveryMessageModel.monitor_TEMPs_num = rep[++index + lengthCell * 3];
            int startIndex = index + lengthCell * 3;
            int lengthTemp = recoveryMessageModel.monitor_TEMPs_num;
            recoveryMessageModel.cell_No_H_TEMP_alarm_list = _CollectCellStatusList(rep, startIndex + 1, lengthTemp);
            recoveryMessageModel.cell_No_TEMP_Senor_fail_alarm_list = _CollectCellStatusList(rep, startIndex + 1 + lengthTemp, lengthTemp);
            return recoveryMessageModel;
        }

        /// <summary>
        /// Returns length entries as decimal strings, starting at rep[index]. A length of 0 gives
        /// an empty list.
        /// </summary>
        private List<string> _CollectCellStatusList(byte[] rep, int index, int length)
        {
            var list = new List<string>();
            for (var i = 0; i < length; i++)
            {
                list.Add(Convert.ToString(rep[index + i], 10));
            }
            return list;
        }
        #endregion
    }
}
