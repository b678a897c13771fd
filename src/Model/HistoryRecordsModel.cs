using System;
using System.Globalization;
using System.Windows.Forms;
using BmsApplication.Util;
using log4net;

namespace BmsApplication.Model
{
    /// <summary>
    /// Flat storage form of one reading: every list and nested status is kept as text, so the
    /// record has only scalar columns. Transfer fills it from a Protocol42Model but never assigns
    /// Result or the status fields from _V_status_list through _IO_status_list, so those stay false
    /// or null.
    /// </summary>
    [Serializable]
    public class HistoryRecordsModel
    {
        /// <summary>
        /// Transfer does not assign this, so records built there always carry false.
        /// </summary>
        public bool Result { get; set; }

        /// <summary>
        /// id: 000002,
        /// </summary>
        public long id { get; set; }

        /// <summary>
        /// pack: 1,#积木编号1-16
        /// </summary>
        public int pack { get; set; }

        /// <summary>
        /// Cid2: 46, #0x46表示设备已经过充电或放电保护，无论当前是充电流还是放电流；0x64表示设备正在放电，或已经放电保护；0x66表示设备正在充电，或已经充电保护；0x67表示设备满电，平衡过程中
        /// </summary>
        public string Cid2 { get; set; }

        /// <summary>
        /// D0WarningFlag: false, #0x80 D0 bit0:1手动关机标志，当远程关机，手动关机才会改变这个标志位；D0 bit5: 1有变化；D0 bit6:1刚开机状态；D0 bit7: 1充电预放电已完成 其他位暂时为0
        /// </summary>
        public string D0WarningFlag { get; set; }

        /// <summary>
        /// D4SwitchFlag: false, #0x80 D4 bit3:1系统休眠；0x81为1开机  0x80为0关机
        /// </summary>
        public string D4SwitchFlag { get; set; }

        /// <summary>
        /// Time: 2023-11-21 17:12:57, #日期和时间
        /// </summary>
        public string Time { get; set; }

        /// <summary>
        /// TOT_Vs: 53.839, #B3-B4:总电压
        /// </summary>
        public decimal TOT_Vs { get; set; }

        /// <summary>
        /// TOT_C: 0.0, #B12-B13:实时电流
        /// </summary>
        public decimal TOT_C { get; set; }

        /// <summary>
        /// SOC: 100, #B20: 荷电状态
        /// </summary>
        public decimal SOC { get; set; }

        /// <summary>
        /// SOH: 100.0, #B21:健康状态
        /// </summary>
        public decimal SOH { get; set; }

        /// <summary>
        /// ENV_TEMP: 27.2, #B26:环境温度
        /// </summary>
        public decimal ENV_TEMP { get; set; }

        /// <summary>
        /// pack_TEMP: 25.6, #B27:电池包电芯表面温度
        /// </summary>
        public decimal pack_TEMP { get; set; }

        /// <summary>
        /// MOS_TEMP: 25.8, #B28:MOS的温度
        /// </summary>
        public decimal MOS_TEMP { get; set; }

        /// <summary>
        /// pack_inter_RES: 0.0, #B29:均衡电阻温度
        /// </summary>
        public string pack_inter_RES { get; set; }

        /// <summary>
        /// user_costum: 0, #B30:用户自定义字段
        /// </summary>
        public string user_costum { get; set; }

        /// <summary>
        /// _V_status_list: {
        /// },#cell_OVV_PROT_(瞬时)单体过压保护 true bit0   1   过压保护，过压释放也是1
        /// cell_UNDV_PROT_(瞬时)单体欠压保护 true    bit1   1   欠压保护，欠压释放也是1
        /// TOT_OVV_PROT：（延时）总电压过压保护true bit2 1 过压保护，延时释放也是1
        /// TOT_UNDV_PROT：（延时）总电压欠压保护true bit3  1   欠压保护，延时释放也是1
        /// cell_OVV_alarm：（瞬时） 单体过压报警true bit4      1   过压告警
        /// cell_UNDV_alarm：（瞬时）单体欠压报警true bit5       1   欠压告警
        /// TOT_OVV_alarm：（延时）总电压过压报警true bit6   1   过压告警
        /// TOT_UNDV_alarm：（延时）总电压欠压报警true bit7   1   欠压告警
        /// V_DIF_alarm：（延时）压差异常报警 true bit8： 1    电池板电芯之间压差超标
        /// OVV_PROT_10：（延时）超级单体充电过压保护 bit9：1 充电过压
        /// UNDV_PROT_10：（延时）超级单体放电欠压保护true bit10：1   放电欠压保护
        /// TEMP_DIF_alarm：（延时）温差异常报警bit11    为1电池板电芯之间温差超出设定值
        /// cell_fail：（延时）断线检测bit12 （暂时未确定），有时会误报
        /// blown_fuse：熔断器熔断bit13
        /// V_DIF_PROT：（延时）压差异常保护bit14
        /// SYS_sleep：系统休眠bit 15 是否进入睡眠
        /// </summary>
        public string _V_status_list { get; set; }

        /// <summary>
        /// _C_status_list: {
        /// },#B32 bit0：充电状态bit1：放电状态 bit2:（瞬时）正向短路保护 bit3：充电过流保护 bit4： 放电过流保护1
        /// bit5：放电过流保护2
        /// bit6    充电过流报警
        /// bit7    放电过流告警
        /// bit8    充电、放电过流10秒内再次保护告警
        /// bit9    反接保护
        /// bit10_12    充电/放电电流以及限流倍数设定
        /// bit13   放电限流保护
        /// bit14   放电充电
        /// bit15   系统不在线,有通讯
        /// </summary>
        public string _C_status_list { get; set; }

        /// <summary>
        /// _TEMP_status_list: {
        /// },#充电高温保护true bit0    1=保护启动
        /// 充电低温保护bit1放电高温保护bit2放电低温保护bit3 环境高温保护bit4环境低温保护bit5 MOS高温保护bit6 电池包电芯低温保护bit7充电高温告警bit8充电低温告警bit9放电高温告警bit10放电低温告警bit11环境高温告警bit12环境低温告警bit13MOS高温告警bit14MOS低温告警bit15
        /// </summary>
        public string _TEMP_status_list { get; set; }

        /// <summary>
        /// _warning_status_list: {
        /// }#rvdbit0 rvdbit1     --guard放电控制故障报警bit2 rvdbit3 rvdbit4 rvdbit5 低电量报警真有低电压时候才会报，panel是根据电池数量*2.5V计算出总电压，然后如果小于这个值就报A0低电量SOH更新告警bit6 Ntc故障报警bit7 rvdbit8 rvdbit10 rvdbit11 加热膜故障bit12 采样芯片故障检测bit13 16串电芯时，断线误报警可能
        /// </summary>
        public string _warning_status_list { get; set; }

        /// <summary>
        /// _FET_status_list: {
        /// },#充电MOS bit0    放电MOS激活bit1   充电MOS模块状态bit2：放电MOS模块状态bit3   硬件限流设置0bit4    硬件限流设置10A：为1bit5    硬件限流设置20A：为10bit6   硬件限流设置25A：为11bit7   加热膜bit8   长时间持续电流控制MOS切断状态bit9   4G关闭状态位bit10    充电信号检测bit11    当作电源状态反馈bit12  LED报警指示灯状态bit13 蜂鸣器状态bit14  AFE芯片状态故障检测bit15    AFE告警引脚状态报错检测
        /// </summary>
        public string _FET_status_list { get; set; }

        /// <summary>
        /// _machine_status_list: {}
        /// #初始化bit0    自检中bit1  就绪bit2 放电状态bit3 放电状态bit4   保护bit5  关机bit6 工厂模式bit7
        /// </summary>
        public string _machine_status_list { get; set; }

        /// <summary>
        /// _IO_status_list: {},
        /// #充电器是否在线Bit0
        /// ACC信号Bit1
        /// ON信号Bit2
        /// 宠物咬线防盗锁定电池放电Bit3
        /// 防盗锁定电池电机输出上锁Bit4
        /// 防盗锁定电池充电上锁Bit5
        /// 气溶胶检测Bit6
        /// 预放电MOSBit7
        /// 晶振故障Bit8
        /// EEPBit9
        /// 系统上锁故障Bit10
        /// #B31：状态指示灯
        /// #喂狗Bit11
        /// </summary>
        public string _IO_status_list { get; set; }

        /// <summary>
        /// OVV_PROT_status_list: [],
        /// #cell_OVV_PROT（瞬时）单体过压保护 true 当某通道检测电压高于预设值，该位置1
        /// </summary>
        public string OVV_PROT_status_list { get; set; }

        /// <summary>
        /// UNDV_PROT_status_list: [],
        /// #cell_UNDV_PROT（瞬时）单体欠压保护 true 当某通道检测电压低于预设值，该位置1
        /// </summary>
        public string UNDV_PROT_status_list { get; set; }

        /// <summary>
        /// high_V_alarm_status_list: [],
        /// #cell_OVV_alarm（瞬时） 单体过压报警true 当某通道检测电压高于预设值，该位置1
        /// </summary>
        public string high_V_alarm_status_list { get; set; }

        /// <summary>
        /// low_V_alarm_status_list: [],
        /// #cell_UNDV_alarm（瞬时）单体欠压报警true 当某通道检测电压低于预设值，该位置1
        /// </summary>
        public string low_V_alarm_status_list { get; set; }

        /// <summary>
        /// balance_status_status_list: [],
        /// #均衡 每次低位在前，低功率从低bit开始放置，00关闭均衡，01开启均衡，10高阻状态，11状态未确定
        /// </summary>
        public string balance_status_status_list { get; set; }

        /// <summary>
        /// full_CAP: 1812.806, #B14-B17:累计充电容量
        /// </summary>
        public decimal full_CAP { get; set; }

        /// <summary>
        /// remaining_CAP: -137.19499, #B18-B19:剩余容量
        /// </summary>
        public decimal remaining_CAP { get; set; }

        /// <summary>
        /// Cycles: 0.339, #B22-B23:循环次数
        /// </summary>
        public int Cycles { get; set; }

        /// <summary>
        /// TOT_TEMPs: 4, #温度列表长度
        /// </summary>
        public int TOT_TEMPs { get; set; }

        /// <summary>
        /// TEMP_list: [
        /// 30.9,
        /// 25.9,
        /// 25.6,
        /// 25.9
        /// ],
        /// </summary>
        public string TEMP_list { get; set; }

        /// <summary>
        /// num_of_cells: 16, #电芯数据
        /// </summary>
        public int num_of_cells { get; set; }

        /// <summary>
        /// cell_list: [
        /// 3364,
        /// 3361,
        /// 3361,
        /// 3364,
        /// 3364,
        /// 3365,
        /// 3367,
        /// 3366,
        /// 3364,
        /// 3366,
        /// 3365,
        /// 3366,
        /// 3367,
        /// 3366,
        /// 3356,
        /// 3356
        /// ]
        /// </summary>
        public string cell_list { get; set; }

        /// <summary>
        /// DataLog: 00000100003D0310, #完整的数据数据
        /// </summary>
        public string DataLog { get; set; }

        /// <summary>
        /// Copies one decoded reading into a new record. The conversions run in order inside one
        /// try block. If one throws, the error is logged and null is returned, so a partly filled
        /// record is never stored as a reading.
        /// </summary>
        public static HistoryRecordsModel Transfer(Protocol42Model bms42)
        {
            // Created before the try; the catch path returns null instead of it.
            var historyRecordsModel = new HistoryRecordsModel();
            try
            {
                // Time is the PC clock at conversion, not a device timestamp. The invariant format
                // keeps the text the same under any UI culture, and the fixed-width year-first
                // layout sorts correctly as a plain string.
                historyRecordsModel.Time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo); //提取系统时间
                // Convert.ToDecimal returns 0 for a null source, so a missing value is stored as 0
                // rather than failing. The text is read with the '.' Bms42Service writes it with.
                historyRecordsModel.TOT_Vs = Convert.ToDecimal(bms42.TOT_Vs, CultureInfo.InvariantCulture); //总电压
                historyRecordsModel.TOT_C = Convert.ToDecimal(bms42.TOT_C, CultureInfo.InvariantCulture); //实时电流
                historyRecordsModel.SOC = Convert.ToDecimal(bms42.SOC, CultureInfo.InvariantCulture); //电池容量
                historyRecordsModel.SOH = Convert.ToDecimal(bms42.SOH, CultureInfo.InvariantCulture); //健康状态
                historyRecordsModel.full_CAP = Convert.ToDecimal(bms42.full_CAP, CultureInfo.InvariantCulture); //累计充电容量
                historyRecordsModel.remaining_CAP = Convert.ToDecimal(bms42.remaining_CAP, CultureInfo.InvariantCulture); //剩余容量
                // Going through decimal lets fractional text such as "0.339" convert.
                // Convert.ToInt32(decimal) then rounds half to even, so 0.339 becomes 0, 2.5
                // becomes 2 and 3.5 becomes 4.
                historyRecordsModel.Cycles = Convert.ToInt32(Convert.ToDecimal(bms42.Cycles, CultureInfo.InvariantCulture)); //循环次数
                historyRecordsModel.TOT_TEMPs = Convert.ToInt32(bms42.TOT_TEMPs); //温度传感器数量
                // Lists are stored as JSON array text. A null list is stored as the four-character
                // text "null", not as an empty string or null.
                historyRecordsModel.TEMP_list = Newtonsoft.Json.JsonConvert.SerializeObject(bms42.TEMP_list); //温度传感器数据
                historyRecordsModel.ENV_TEMP = Convert.ToDecimal(bms42.ENV_TEMP, CultureInfo.InvariantCulture); //NTC1-环境温度	
                historyRecordsModel.pack_TEMP = Convert.ToDecimal(bms42.pack_TEMP, CultureInfo.InvariantCulture); //NTC2-电芯温度	
                historyRecordsModel.MOS_TEMP = Convert.ToDecimal(bms42.MOS_TEMP, CultureInfo.InvariantCulture); //NTC3-MOS温度	
                historyRecordsModel.Cid2 = bms42.Cid2; //Cid2
                // Fixed at 1 regardless of the source reading.
                historyRecordsModel.pack = 1;
                historyRecordsModel.D0WarningFlag = Convert.ToString(bms42.D0WarningFlag);
                historyRecordsModel.D4SwitchFlag = Convert.ToString(bms42.D4SwitchFlag);
                historyRecordsModel.pack_inter_RES = bms42.pack_inter_RES;
                historyRecordsModel.user_costum = bms42.user_costum; //保留字段
                historyRecordsModel.OVV_PROT_status_list = Newtonsoft.Json.JsonConvert.SerializeObject(bms42.OVV_PROT_status_list); //单体过压保护
                historyRecordsModel.UNDV_PROT_status_list = Newtonsoft.Json.JsonConvert.SerializeObject(bms42.UNDV_PROT_status_list); //单体欠压保护
                historyRecordsModel.high_V_alarm_status_list = Newtonsoft.Json.JsonConvert.SerializeObject(bms42.high_V_alarm_status_list); // 单体过压报警
                historyRecordsModel.low_V_alarm_status_list = Newtonsoft.Json.JsonConvert.SerializeObject(bms42.low_V_alarm_status_list); // 单体欠压报警
                historyRecordsModel.balance_status_status_list = Newtonsoft.Json.JsonConvert.SerializeObject(bms42.balance_status_status_list); //均衡
                historyRecordsModel.num_of_cells = Convert.ToInt32(bms42.num_of_cells); //电芯数量
                historyRecordsModel.cell_list = Newtonsoft.Json.JsonConvert.SerializeObject(bms42.cell_list); //单节电芯电压
                // The raw frame is not kept, so DataLog is always empty for records made here.
                historyRecordsModel.DataLog = "";
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown; the caller gets null instead.
                LogUtil.GetLogInstance(typeof(HistoryRecordsModel)).Error(ex.Message);
                return null;
            }

            return historyRecordsModel;
        }
    }
}
