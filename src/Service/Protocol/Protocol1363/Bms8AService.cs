/*
 * Sends a one-byte request through the ProtocolTxRx singleton and decodes a reply byte array into
 * named settings. Results go into the Protocol8A8BModel singleton that every method here shares.
 * SU_sent_8A_Service records the send outcome and cid2 on that model. SM_Response_8A_Service walks
 * a fixed byte layout from index 8 and stores each value on the model as culture-formatted text.
 * GetServicePort then reads the port text back from the model, so it shows whatever the last parse
 * stored there. The service itself is one lazily created instance obtained through GetInstance.
 */
using BmsApplication.Model;
using BmsApplication.Util;
using System;
using System.Globalization;
using System.Linq;
using System.Text;

namespace BmsApplication.Service.Protocol.Protocol1363
{
    /**
     * <p>
     * 8.A通信对象设定命令第一步 服务类
     * </p>
     * <p>
     * 设定远程服务器IP地址、服务端口号、WIFI广播通知等。
     * </p>
     */
    public class Bms8AService
    {

        /// <summary>
        /// Lock object used only by GetInstance, so that two threads arriving together cannot both
        /// construct an instance.
        /// </summary>
        private static readonly object Locker = new object();

        /// <summary>
        /// Volatile so that a thread passing the unlocked null check in GetInstance sees a fully
        /// published reference rather than a stale null.
        /// </summary>
        private static volatile Bms8AService _bms8AService = null;

        /**
         * <p>
         * 获取8A服务实例。
         * </p>
         * 
         * @return
         */
        public static Bms8AService GetInstance()
        {
            // The first check skips the lock on every call after the instance exists, keeping the
            // common path lock-free.
            if (_bms8AService == null)
            {
                lock (Locker)
                {
                    // The second check inside the lock catches a thread that waited on Locker
                    // while another thread was already creating the instance.
                    if (_bms8AService == null)
                    {
                        // This is the only assignment of the field, so at most one instance is
                        // ever created by this code.
                        _bms8AService = new Bms8AService();
                    }
                }
            }
            return _bms8AService;
        }

        /**
         * <p>
         * 构造方法。
         * </p>
         * 
         */
        private Bms8AService()
        {

        }

        /**
         * <p>
         * 8A通信对象设定命令第一步 发送并返回仅状态。
         * </p>
         * 
         * @param protocol
         * @param ver
         * @param adr
         * @param cid1
         * @param cid2
         * @param commandGroup
         * @return
         */
        public String SU_sent_8A_Service(String protocol, byte ver, byte adr, byte cid1, byte cid2, byte commandGroup)
        {
            // 拼接指令 0x8A设置请求第一步.
            byte[] value = { commandGroup };

            // The payload is the single commandGroup byte; protocol, ver, adr, cid1 and cid2 are
            // passed through to Tx unchanged.
            bool result = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2, value);

            // The outcome is stored on the shared model before returning, so other readers of
            // Protocol8A8BModel see it even when this method returns null.
            Protocol8A8BModel.GetInstance().Result = (result);

            // cid2 is kept on the model as text from Bytes2HexString, not as the raw byte, and is
            // recorded whether the send succeeded or failed.
            Protocol8A8BModel.GetInstance().Cid2 = (ConvertUtil.Bytes2HexString(cid2));

            // Callers tell success from failure only by a non-null return: the literal "success"
            // when Tx returned true, null otherwise.
            if (result)
            {
                return "success";
            }
            else
            {
                return null;
            }
        }

        /**
         * <p>
         * 2个字节转化成ip地址。
         * </p>
         * 
         * @param data
         * @return
         */
        private static String _ipAddrInt16ToString(short data)
        {
            // 解析需要拼接的2个字节
            byte[] bytes = ConvertUtil.Int16ToHex8(data);
            // The two bytes from Int16ToHex8 are written in decimal, in the order that method
            // returns them, and joined with one dot, for example bytes 10 and 20 give "10.20".
            return Convert.ToString(bytes[0]) + "." + Convert.ToString(bytes[1]);
        }

        /**
         * <p>
         * 8A通信对象设定命令第一步 获取远程服务器IP地址。
         * </p>
         * 
         * @param protocol
         * @param ver
         * @param adr
         * @param cid1
         * @param cid2
         * @return
         */
        public static String GetServerIpAddr(String protocol, byte ver, byte adr, byte cid1, byte cid2)
        {
            // 发送第一步指令。
            if (ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2, new byte[] { 1 }))
            {
                int ipAddr1 = 0;
                int ipAddr2 = 0;

                return ipAddr1 + "." + ipAddr2;
            }
            // A false result from Tx yields null rather than an address string.
            return null;
        }

        /**
         * <p>
         * 8A通信对象设定命令第一步 获取远程服务器端口号。
         * </p>
         * 
         * @param protocol
         * @param ver
         * @param adr
         * @param cid1
         * @param cid2
         * @return
         */
        public static String GetServicePort(String protocol, byte ver, byte adr, byte cid1, byte cid2)
        {
            // 发送第一步指令。
            if (ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2, new byte[] { 1 }))
            {
                // 解析
                return Protocol8A8BModel.GetInstance().Remote_service_port_Num.ToString();
            }
            // As in SU_sent_8A_Service, a failed Tx is reported by returning null, not by
            // throwing.
            return null;
        }

        /**
         * <p>
         * 解析数据为组合值。
         * 备注：全部需求的值解析完成，暂时不需要组合，直接记录2字节高低位的值。
         * </p>
         * 
         * @param commandType
         * @param hexH
         * @param hexL
         * @return
         */
        private static String _Parsing(byte commandType, byte hexH, byte hexL)
        {
            String valueS = "";
            switch (commandType)
            {
                case 1: // 充电电流基值
                    int baseCurrent = ConvertUtil.Hex8toUint10(hexH, hexL);
                    break;
                case 2: // 短路保护电流值
                    int shortCurrent = ConvertUtil.Hex8toUint10(hexH, hexL);
                    break;
                case 3: // 波特率
                    int shortTime = ConvertUtil.Hex8toUint10(hexH, hexL);
                    break;
                case 4: // 加热启动温度
                    int heatingBeginTemp = ConvertUtil.Hex8toUint10(hexH, hexL);
                    break;
                case 5: // 加热结束（解除）温度
                    int heatingEndTemp = ConvertUtil.Hex8toUint10(hexH, hexL);
                    break;
                case 6: // 加热启动电压
                    int heatingOpenVoltageX100 = ConvertUtil.Hex8toUint10(hexH, hexL);
                    break;
                case 7: // 加热结束（解除）电压
                    int heatingCloseVoltageX100 = ConvertUtil.Hex8toUint10(hexH, hexL);
                    break;
                case 8: // NTC温差值（保护：NTC温度最大值与最小值的差值大于此值时会提示报警）
                    int NTCTemp = ConvertUtil.Hex8toUint10(hexH, hexL);
                    break;
                case 9: // 串联电池组最大值与最小值的压差保护值
                    int battOVGroupDifferValue = ConvertUtil.Hex8toUint10(hexH, hexL);
                    break;
                case 10: // 受信任的SNMP Trap服务器1.1IP地址
                    int snmpTrapIp1_1 = ConvertUtil.Hex8toUint10(hexH, hexL);
                    break;
                case 11: // 受信任的SNMP Trap服务器1.2IP地址
                    int snmpTrapIp1_2 = ConvertUtil.Hex8toUint10(hexH, hexL);
                    break;
                case 12: // 受信任的SNMP Trap服务器2.1IP地址
                    int snmpTrapIp2_1 = ConvertUtil.Hex8toUint10(hexH, hexL);
                    break;
                case 13: // 受信任的SNMP Trap服务器2.2IP地址
                    int snmpTrapIp2_2 = ConvertUtil.Hex8toUint10(hexH, hexL);
                    break;
                case 14: // 远程服务器IP地址
                    int remoteServerIpAddr = ConvertUtil.Hex8toUint10(hexH, hexL);
                    break;
                case 15: // 远程服务器端口号
                    int remotePortNum = ConvertUtil.Hex8toUint10(hexH, hexL);
                    break;
                case 16: // GPS经度参数值
                    int GPSlongHighNum = ConvertUtil.Hex8toUint10(hexH, hexL);
                    break;
                case 17: // GPS经度参数值（低2字节）
                    int GPSlongLowNum = ConvertUtil.Hex8toUint10(hexH, hexL);
                    break;
                case 18: // GPS纬度参数值
                    int GPSLatitudeHighNum = ConvertUtil.Hex8toUint10(hexH, hexL);
                    break;
                case 19: // GPS纬度参数值（低2字节）
                    int GPSLatitudeLowNum = ConvertUtil.Hex8toUint10(hexH, hexL);
                    break;
                case 20: // 陀螺仪安装方式设定
                    int gyroStting = ConvertUtil.Hex8toUint10(hexH, hexL);
                    break;
                case 21: // 陀螺仪X轴复位位置信息
                    int gyroXLocation = ConvertUtil.Hex8toUint10(hexH, hexL);
                    break;
                case 22: // 陀螺仪Y轴复位位置信息
                    int gyroYLocation = ConvertUtil.Hex8toUint10(hexH, hexL);
                    break;
                case 23: // 陀螺仪Z轴复位位置信息
                    int gyroZLocation = ConvertUtil.Hex8toUint10(hexH, hexL);
                    break;
                case 24: // 蓄总里程数
                    int accumulatedMileageHigh = ConvertUtil.Hex8toUint10(hexH, hexL);
                    break;
                case 25: // 蓄总里程数（2字节中间部分）
                    int accumulatedMileageCenter = ConvertUtil.Hex8toUint10(hexH, hexL);
                    break;
                case 26: // 蓄总里程数（2字节低部分）
                    int accumulatedMileageLow = ConvertUtil.Hex8toUint10(hexH, hexL);
                    break;
                case 27: // 累积充电容量
                    int chargeCapacityHigh = ConvertUtil.Hex8toUint10(hexH, hexL);
                    break;
                case 28: // 累积充电容量（2字节中间部分）01107A58 （底部0.01Ah单位,Hex 01 10 7A 58 ＝ Decimal 17971288）
                    int chargeCapacityCenter = ConvertUtil.Hex8toUint10(hexH, hexL);
                    break;
                case 29: // 累积充电容量（2字节底部部分）17.97kAh
                    int chargeCapacityLow = ConvertUtil.Hex8toUint10(hexH, hexL);
                    break;
                case 30: // 累积放电容量
                    int dischCapacityHigh = ConvertUtil.Hex8toUint10(hexH, hexL);
                    break;
                case 31: // 累积放电容量（2字节中间部分）01107A58
                    int dischCapacityCenter = ConvertUtil.Hex8toUint10(hexH, hexL);
                    break;
                case 32: // 累积放电容量（2字节底部部分）17.97kAh
                    int dischCapacityLow = ConvertUtil.Hex8toUint10(hexH, hexL);
                    break;
                case 33: // 行驶时单片机上传信息的频率
                    int trvFrequency = ConvertUtil.Hex8toUint10(hexH, hexL);
                    break;
                case 34: // 静止时单片机上传信息的频率
                    int stopFrequency = ConvertUtil.Hex8toUint10(hexH, hexL);
                    break;
                case 35: // 保管时单片机上传信息的频率
                    int storagenFrequency = ConvertUtil.Hex8toUint10(hexH, hexL);
                    break;
                case 36: // 预估的可放电时间
                    int dischTimePrediction = ConvertUtil.Hex8toUint10(hexH, hexL);
                    break;
                case 37: // 充电过流2保护电流值
                    int over2ChargeCurrent = ConvertUtil.Hex8toUint10(hexH, hexL);
                    break;
                case 38: // 充电过流2延时动作时间
                    int over2ChargeTime = ConvertUtil.Hex8toUint10(hexH, hexL);
                    break;
                case 39: // 电池满充截止电压
                    int battFullChargeEndVoltage = ConvertUtil.Hex8toUint10(hexH, hexL);
                    break;
                case 40: // 电池满充截止电流
                    int battFullChargeEndCurrent = ConvertUtil.Hex8toUint10(hexH, hexL);
                    break;
                case 41: // 进入自然休眠延时时间
                    int enterSleepDelayTime = ConvertUtil.Hex8toUint10(hexH, hexL);
                    break;
                case 42: // 自然休眠中常规唤醒间隔时间
                    int sleepCommonWakeUpTime = ConvertUtil.Hex8toUint10(hexH, hexL);
                    break;
                case 43: // 放电唤醒后到放电MOS管导通的延时时间
                    int dischargeWakeUpDelayTime = ConvertUtil.Hex8toUint10(hexH, hexL);
                    break;
                case 44: // 通信控制充电功能(0:无效，1:有效)
                    int commucationChargeValid = ConvertUtil.Hex8toUint10(hexH, hexL);
                    break;
                case 45: // 故障触发保护动作的单体电压值低位
                    int battExceptionLowVoltage = ConvertUtil.Hex8toUint10(hexH, hexL);
                    break;
                case 46: // 故障触发保护动作的单体电压值高位
                    int battExceptionHighVoltage = ConvertUtil.Hex8toUint10(hexH, hexL);
                    break;
                case 47: // 深睡眠延时时间（0:不进入深睡眠，大于0：进入深睡模式的延时时间
                    int deepSleepTime = ConvertUtil.Hex8toUint10(hexH, hexL);
                    break;
                case 48: // 电池温度过高(第二级)保护温度值
                    int battHeatLevel2ProtectTemperature = ConvertUtil.Hex8toUint10(hexH, hexL);
                    break;
                case 49: // SOC低保护值
                    int SOCLowestProtectValue = ConvertUtil.Hex8toUint10(hexH, hexL);
                    break;
                case 50: // 限流电流值起始值
                    int flowingCurrent = ConvertUtil.Hex8toUint10(hexH, hexL);
                    break;
            }
            return valueS;
        }

        /**
         * <p>
         * 解析方法，数据解析为单个数值。
         * </p>
         * 
         * @param highBit
         * @param lowBit
         * @param shift
         * @return
         */
        private String _Parse2String(byte highBit, byte lowBit, double shift)
        {
            // Hex8toUint10 joins the high and low bytes into one unsigned 16-bit value, so raw
            // values lie between 0 and 65535 before scaling.
            int value = ConvertUtil.Hex8toUint10(highBit, lowBit);
            // The division is done in double, so a shift of 10 turns raw 250 into "25" and raw 253
            // into "25.3". Current-culture formatting means the decimal separator can be a comma
            // on some systems. A shift of 0 would produce infinity text rather than throw.
            return (value / shift).ToString(CultureInfo.CurrentCulture);
        }

        /**
         * <p>
         * 解析方法，数据解析为单个数值。
         * </p>
         * 
         * @param highBit
         * @param lowBit
         * @return
         */
        private String _Parse2String(byte highBit, byte lowBit)
        {
            // This unscaled overload formats the raw 16-bit value directly, for example 1200
            // becomes "1200".
            int value = ConvertUtil.Hex8toUint10(highBit, lowBit);
            return value.ToString(CultureInfo.CurrentCulture);
        }


        /**
         * <p>
         * 合并4个数据为IP对象。
         * </p>
         * 
         * @param ip1
         * @param ip2
         * @param ip3
         * @param ip4
         * @return
         */
        private static String _toIpAddr(byte ip1, byte ip2, byte ip3, byte ip4)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(Convert.ToString(ip1)).Append(".").Append(Convert.ToString(ip2)).Append(".").Append(Convert.ToString(ip3)).Append(".").Append(Convert.ToString(ip4));

            return builder.ToString();
        }

        /**
         * <p>
         * 合并4个字节为32位整数。
         * </p>
         * 
         * @param byte1
         * @param byte2
         * @param byte3
         * @param byte4
         * @return
         */
        private static uint _4bytesCombain(byte byte1, byte byte2, byte byte3, byte byte4)
        {
            // The first two bytes form the high 16 bits and the last two the low 16 bits, each
            // paired through Hex8toUint10 in the same high-then-low order as the two-byte fields.
            ushort high16 = ConvertUtil.Hex8toUint10(byte1, byte2);
            ushort low16 = ConvertUtil.Hex8toUint10(byte3, byte4);
            // Hex16Combine merges the two halves into one uint, so these fields can exceed the
            // 65535 limit of the two-byte fields.
            return ConvertUtil.Hex16Combine(high16, low16);
        }

        /**
         * <p>
         * 获取电瓶8A指令。
         * </p>
         * 
         * @param rep
         * @return
         */
        public Protocol8A8BModel SM_Response_8A_Service(byte[] rep)
        {
            // The model singleton is filled in place and returned, so every holder of
            // Protocol8A8BModel sees these values. If rep is too short, the index exception leaves
            // the fields assigned before it already overwritten.
            Protocol8A8BModel protocol = Protocol8A8BModel.GetInstance();
            // Because each read uses ++j, the first byte consumed is rep[8], not rep[7]. The walk
            // ends at rep[107], so rep needs at least 108 bytes. That covers 100 payload bytes: 42
            // two-byte fields and 4 four-byte fields.
            int j = 7;
            // C# evaluates arguments left to right, so the first ++j supplies the high byte at
            // rep[8] and the second the low byte at rep[9]. Every later field relies on this same
            // ordering.
            protocol.Start_C_limit = (_Parse2String(rep[++j], rep[++j]));

            protocol.Short_circuit_gear = (_Parse2String(rep[++j], rep[++j]));
            // Dividing by 0.01 scales the raw value up about a hundredfold, so a raw 96 reads as
            // roughly 9600, subject to double rounding.
            protocol.Baud_rate = (_Parse2String(rep[++j], rep[++j], 0.01));

            // This field and the next, plus the NTC difference below, are divided by 10, so raw
            // 455 is stored as "45.5".
            protocol.Heating_start_TEMP = (_Parse2String(rep[++j], rep[++j], 10));
            protocol.Heating_release_TEMP = (_Parse2String(rep[++j], rep[++j], 10));
            protocol.Heating_start_V = (_Parse2String(rep[++j], rep[++j]));
            protocol.Heating_release_V = (_Parse2String(rep[++j], rep[++j]));
            protocol.NTC_TEMP_DIF_alarm = (_Parse2String(rep[++j], rep[++j], 10));
            protocol.Parallel_pack_V_DIF = (_Parse2String(rep[++j], rep[++j]));
            protocol.SNMP_trap_addr_1_1 = (_Parse2String(rep[++j], rep[++j]));
            protocol.SNMP_trap_addr_1_2 = (_Parse2String(rep[++j], rep[++j]));
            protocol.SNMP_trap_addr_2_1 = (_Parse2String(rep[++j], rep[++j]));
            protocol.SNMP_trap_addr_2_2 = (_Parse2String(rep[++j], rep[++j]));
            // The server address takes four single bytes, rep[34] to rep[37], each becoming one
            // dotted part rather than a combined number.
            protocol.Remote_server_IP_addr = (_toIpAddr(rep[++j], rep[++j], rep[++j], rep[++j]));
            // The port is read from rep[38] and rep[39]. This is the text GetServicePort later
            // returns from the model.
            protocol.Remote_service_port_Num = (_Parse2String(rep[++j], rep[++j]));

            protocol.GPS_longitude_value_H = (_Parse2String(rep[++j], rep[++j]));
            protocol.GPS_longitude_value_L = (_Parse2String(rep[++j], rep[++j]));

            protocol.GPS_latitude_value_H = (_Parse2String(rep[++j], rep[++j]));
            protocol.GPS_latitude_value_L = (_Parse2String(rep[++j], rep[++j]));

            protocol.Gyro_Instl_settings = (_Parse2String(rep[++j], rep[++j]));
            protocol.Gyro_X_axis_restoration_position = (_Parse2String(rep[++j], rep[++j]));
            protocol.Gyro_Y_axis_restoration_position = (_Parse2String(rep[++j], rep[++j]));
            protocol.Gyro_Z_axis_restoration_position = (_Parse2String(rep[++j], rep[++j]));

            // The three four-byte totals occupy rep[56] to rep[67]. Appending "" turns the uint
            // into its plain decimal text.
            protocol.TOT_mileage = (_4bytesCombain(rep[++j], rep[++j], rep[++j], rep[++j]) + "");
            protocol.TOT_charge_CAP = (_4bytesCombain(rep[++j], rep[++j], rep[++j], rep[++j]) + "");
            protocol.TOT_DISCH_CAP = (_4bytesCombain(rep[++j], rep[++j], rep[++j], rep[++j]) + "");
            protocol.Report_frequency_when_moving = (_Parse2String(rep[++j], rep[++j]));
            protocol.Report_frequency_when_stationary = (_Parse2String(rep[++j], rep[++j]));
            protocol.Report_frequency_during_storage = (_Parse2String(rep[++j], rep[++j]));

            protocol.Estimated_DISCH_time = (_Parse2String(rep[++j], rep[++j]));
            protocol.Charge_OC_PROT_2_C_value = (_Parse2String(rep[++j], rep[++j]));
            protocol.Charge_OC_PROT_2_delay_time = (_Parse2String(rep[++j], rep[++j]));
            // Divided by 100, so raw 3650 is stored as "36.5".
            protocol.Battery_full_charge_cut_off_V = (_Parse2String(rep[++j], rep[++j], 100));
            protocol.Battery_full_charge_cut_off_C = (_Parse2String(rep[++j], rep[++j]));
            protocol.Enter_normal_sleep_delay_time = (_Parse2String(rep[++j], rep[++j]));
            protocol.Regular_wake_up_time_during_normal_sleep = (_Parse2String(rep[++j], rep[++j]));
            protocol.DISCH_wakeup_turn_on_DISCH_MOS_delay = (_Parse2String(rep[++j], rep[++j]));

            protocol.Communication_CHG_enable = (_Parse2String(rep[++j], rep[++j]));
            protocol.Cell_fail_L_V = (_Parse2String(rep[++j], rep[++j]));
            protocol.Cell_fail_H_V = (_Parse2String(rep[++j], rep[++j]));

            protocol.Deep_sleep_delay = (_Parse2String(rep[++j], rep[++j]));
            protocol.Battery_H_TEMP_2_PROT = (_Parse2String(rep[++j], rep[++j]));
            protocol.SOC_L_PROT = (_Parse2String(rep[++j], rep[++j]));

            // Divided by 10, as with the temperature fields above.
            protocol.C_limit_starting_C = (_Parse2String(rep[++j], rep[++j], 10));
            // Divided by 1000, so raw 1234 is stored as "1.234", or "1,234" where the current
            // culture uses a comma.
            protocol.C_coefficient = (_Parse2String(rep[++j], rep[++j], 1000));
            protocol.Num_of_TEMPs = (_Parse2String(rep[++j], rep[++j]));

            // commandType is set to 0 only after every field has been assigned. A parse that
            // throws partway leaves it unchanged.
            protocol.commandType = 0;
            // The returned object is the singleton itself, not a copy, so a later call overwrites
            // the values a caller is still holding.
            return protocol;
        }
    }
}
