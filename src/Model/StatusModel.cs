namespace BmsApplication.Model
{
    /// <summary>
    /// One bool per bit 0 to 15 of the voltage status word, declared in the order of the bit list
    /// documented on _V_status_list. These are public fields, which Newtonsoft.Json serializes like
    /// properties.
    /// </summary>
    public class VStatus
    {
        // 单体过压保护
        public bool cell_OVV_PROT;

        // 单体欠压保护
        public bool cell_UNDV_PROT;

        // 总压过压保护
        public bool TOT_OVV_PROT;

        // 总压欠压保护
        public bool TOT_UNDV_PROT;

        // 单体过压报警
        public bool cell_OVV_alarm;

        // 单体欠压报警
        public bool cell_UNDV_alarm;

        // 总压过压报警
        public bool TOT_OVV_alarm;

        // 总压欠压报警
        public bool TOT_UNDV_alarm;

        // 压差报警
        public bool V_DIF_alarm;

        // 待定1
        public bool OVV_PROT_10;

        // 待定2
        public bool UNDV_PROT_10;

        // 温差报警
        public bool TEMP_DIF_alarm;

        // 预留1
        public bool cell_fail;

        // 预留2
        public bool blown_fuse;

        // 压差异常保护
        public bool V_DIF_PROT;

        // 休眠
        public bool SYS_sleep;
    }

    /// <summary>
    /// 电流状态
    /// </summary>
    public class CStatus
    {
        // 充电状态
        public bool charging;

        // 放电状态
        public bool discharging;

        // 充电过流保护
        public bool CHG_OC_PROT;

        // 正向短路保护
        public bool Short_circuit_PROT;

        // 放电过流保护1
        public bool DISCH_OC_1_PROT;

        // 放电过流保护2
        public bool DISCH_OC_2_PROT;

        // 充电过流报警
        public bool CHG_C_alarm;

        // 放电过流报警
        public bool DISCH_C_alarm;

        // 充放电过流10秒再次保护报警
        public bool OC_10;

        // 反接保护
        public bool RVS_connection;

        // 电流倍数
        public int C_multiplier;

        public bool C_limit;

        //放电状态
        public bool DISCH_status;

        //充电状态
        public bool CHG_status;

        //负载在线状态
        public bool load_online_status;

        //充电器在线状态
        public bool CHG_online_status;

        //没有负载状态
        public bool no_load_status;
    }

    /// <summary>
    /// Sixteen flags declared in the order of bits 0 to 15 documented on _TEMP_status_list, with
    /// bit 7 as power_L_TEMP_PROT.
    /// </summary>
    public class TempStatus
    {
        // 充电高温保护
        public bool CHG_H_TEMP_PROT;

        // 充电低温保护
        public bool CHG_L_TEMP_PROT;

        // 放电高温保护
        public bool DISCH_H_TEMP_PROT;

        // 放电低温保护
        public bool DISCH_L_TEMP_PROT;

        // 环境高温保护
        public bool ENV_H_TEMP_PROT;

        // 环境低温保护
        public bool ENV_L_TEMP_PROT;

        // MOS高温保护
        public bool MOS_H_TEMP_PROT;

        // 低温加热
        public bool power_L_TEMP_PROT;

        // 充电高温报警
        public bool CHG_H_TEMP_alarm;

        // 充电低温报警
        public bool CHG_L_TEMP_alarm;

        // 放电高温报警
        public bool DISCH_H_TEMP_alarm;

        // 放电低温报警
        public bool DISCH_L_TEMP_alarm;

        // 环境高温报警
        public bool ENV_H_TEMP_alarm;

        // 环境低温报警
        public bool ENV_L_TEMP_alarm;

        // MOS高温报警
        public bool MOS_H_TEMP_alarm;

        // MOS低温报警
        public bool MOS_L_TEMP_alarm;
    }

    /// <summary>
    /// 告警状态
    /// </summary>
    public class WarningStatus
    {
        /// <summary>
        /// These fields do not follow the documented warning bit positions one to one. That list
        /// has several reserved bits but here there is a single rvd, so declaration order cannot
        /// serve as a bit index.
        /// </summary>
        public bool rvd;

        // 充放电MOS管故障
        public bool CHG_FET_fail_alarm;

        // DO板外扩故障
        public bool extern_SD_fail_alarm;

        // SPI通信故障
        public bool SPI_fail_alarm;

        // E2P数据保持故障
        public bool E2P_fail_alarm;

        // LED故障
        public bool LED_alarm;

        // Buzzer故障
        public bool Buzzer_alarm;

        // 低电量报警
        public bool low_BAT_alarm;

        // MOS过温
        public bool MOS_H_TEMP_PROT;

        // 加热膜故障
        public bool heating_film_fail;

        // 限流板故障
        public bool limit_board_fail;

        // 采样芯片故障
        public bool sampling_fail;

        // 断线检测
        public bool cell_fail;

        // NTC故障
        public bool NTC_fail;

        // 充放MOS故障
        public bool CHG_MOS_fail;

        /// <summary>
        /// Together with CHG_MOS_fail, this keeps the charge and discharge MOS faults as separate
        /// flags under the one comment above.
        /// </summary>
        public bool DISCH_MOS_fail;
    }

    /// <summary>
    /// 功能状态指示
    /// </summary>
    public class FETStatus
    {
        // 充电MOS
        public bool CHG_FET_status;

        // 放电MOS
        public bool DISCH_FET_status;

        // 充电MOS模块
        public bool CHG_FET_fail;

        // 放电MOS模块
        public bool DISCH_FET_fail;

        // 硬件限流设置0
        public bool limit_C_none;

        // 硬件限流设置20A
        public bool limit_C_20A;

        // 硬件限流设置10A
        public bool limit_C_10A;

        // 硬件限流设置25A
        public bool limit_C_25A;

        // 加热膜
        public bool heating_film;

        // 长时间持续电流控制Mos切断状态
        public bool constant_C_MOS_status;

        // 4G关闭状态
        public bool close_4G;

        // 充电信号
        public bool CHG_signal;

        // 当作电源状态反馈
        public bool pack_as_power;

        // LED报警灯状态
        public bool LED_alarm_status;

        // 蜂鸣器状态
        public bool buzzer_status;

        // AFE芯片状态
        public bool AFE_chip_fail;

        // AFE告警引脚状态
        public bool AFE_alarm_pin_fail;

        // 低电量保护
        public bool low_BAT_PROT;
    }

    /// <summary>
    /// 状态机模式
    /// </summary>
    public class MachineStatus
    {
        /// <summary>
        /// Eight flags for bits 0 to 7 of the machine state, in declaration order. Each is a
        /// separate bool, so nothing here stops several from being true at once.
        /// </summary>
        public bool initialization;
        public bool self_check;
        public bool ready;
        /// <summary>
        /// Bit 3.
        /// </summary>
        public bool DISCH;
        /// <summary>
        /// Bit 4.
        /// </summary>
        public bool CHG;
        /// <summary>
        /// Bit 5, documented as protection.
        /// </summary>
        public bool fail;
        public bool power_off;
        public bool factory_mode;
    }

    /// <summary>
    /// 状态指示灯
    /// </summary>
    public class IOStatus
    {
        // 充电器是否在线
        public bool charger_online;

        // ACC信号
        public bool ACC_signal;

        // ON信号
        public bool ON_signal;

        // 宠物咬线防盗锁定电池放电
        public bool batteryDischLocked;

        // 防盗锁定电池电机输出上锁
        public bool AntiTheftLocked;

        // 防盗锁定电池充电上锁
        public bool batteryChgLocked;

        // 气溶胶检测
        public bool aerosol_detection;

        // 预放电MOS
        public bool pre_DISCH_MOS;

        // 晶振故障
        public bool crystal_oscillator_fail;

        // EEP
        public bool EEP_fail;

        // 系统上锁故障
        public bool SystemLock;
    }
}
