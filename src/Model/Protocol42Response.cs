using System;
using System.Collections.Generic;
using System.Windows.Forms;
using BmsApplication.Util;
using log4net;

using Newtonsoft.Json;

namespace BmsApplication.Model
{
    /// <summary>
    /// Typed form of one reading: lists stay List&lt;string&gt; and status words are objects.
    /// Unlike HistoryRecordsModel, D0WarningFlag and D4SwitchFlag are bool here, and Cycles is a
    /// string here but an int there.
    /// </summary>
    public class Protocol42Response
    {
        public long id { get; set; }

        public int Addr { get; set; }

        /// <summary>
        /// pack: 1,#积木编号1-16
        /// </summary>
        public int pack { get; set; }

        /// <summary>
        /// Time: 2023-11-21 17:12:57, #日期和时间
        /// </summary>
        public string Time { get; set; }

        /// <summary>
        /// Cid2: 46, #0x46表示设备已经过充电或放电保护，无论当前是充电流还是放电流；0x64表示设备正在放电，或已经放电保护；0x66表示设备正在充电，或已经充电保护；0x67表示设备满电，平衡过程中
        /// </summary>
        public string Cid2 { get; set; }

        /// <summary>
        /// D0WarningFlag: false, #0x80 D0 bit0:1手动关机标志，当远程关机，手动关机才会改变这个标志位；D0 bit5: 1有变化；D0 bit6:1刚开机状态；D0 bit7: 1充电预放电已完成 其他位暂时为0
        /// </summary>
        public bool D0WarningFlag { get; set; }

        /// <summary>
        /// D4SwitchFlag: false, #0x80 D4 bit3:1系统休眠；0x81为1开机  0x80为0关机
        /// </summary>
        public bool D4SwitchFlag { get; set; }

        /// <summary>
        /// SOC: 100, #B20: 荷电状态
        /// </summary>
        public decimal SOC { get; set; }

        /// <summary>
        /// TOT_Vs: 53.839, #B3-B4:总电压
        /// </summary>
        public decimal TOT_Vs { get; set; }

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
        public List<string> cell_list { get; set; }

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
        public List<string> TEMP_list { get; set; }

        /// <summary>
        /// TOT_C: 0.0, #B12-B13:实时电流
        /// </summary>
        public decimal TOT_C { get; set; }

        /// <summary>
        /// pack_inter_RES: 0.0, #B29:均衡电阻温度
        /// </summary>
        public string pack_inter_RES { get; set; }

        /// <summary>
        /// SOH: 100.0, #B21:健康状态
        /// </summary>
        public decimal SOH { get; set; }

        /// <summary>
        /// user_costum: 0, #B30:用户自定义字段
        /// </summary>
        public string user_costum { get; set; }

        /// <summary>
        /// DataLog: 00000100003D0310, #完整的数据数据
        /// </summary>
        public string DataLog { get; set; }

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
        public string Cycles { get; set; }

        /// <summary>
        /// OVV_PROT_status_list: [],
        /// #cell_OVV_PROT（瞬时）单体过压保护 true 当某通道检测电压高于预设值，该位置1
        /// </summary>
        public List<string> OVV_PROT_status_list { get; set; }

        /// <summary>
        /// UNDV_PROT_status_list: [],
        /// #cell_UNDV_PROT（瞬时）单体欠压保护 true 当某通道检测电压低于预设值，该位置1
        /// </summary>
        public List<string> UNDV_PROT_status_list { get; set; }

        /// <summary>
        /// high_V_alarm_status_list: [],
        /// #cell_OVV_alarm（瞬时） 单体过压报警true 当某通道检测电压高于预设值，该位置1
        /// </summary>
        public List<string> high_V_alarm_status_list { get; set; }

        /// <summary>
        /// low_V_alarm_status_list: [],
        /// #cell_UNDV_alarm（瞬时）单体欠压报警true 当某通道检测电压低于预设值，该位置1
        /// </summary>
        public List<string> low_V_alarm_status_list { get; set; }

        /// <summary>
        /// balance_status_status_list: [],
        /// #均衡 每次低位在前，低功率从低bit开始放置，00关闭均衡，01开启均衡，10高阻状态，11状态未确定
        /// </summary>
        public List<string> balance_status_status_list { get; set; }

        /// <summary>
        /// The *_num counts are independent properties. Nothing here keeps them equal to the Count
        /// of the matching list, so set both together.
        /// </summary>
        public int OVV_PROT_status_list_num { get; set; }

        public int UNDV_PROT_status_list_num { get; set; }
        public int high_V_alarm_status_list_num { get; set; }
        public int low_V_alarm_status_list_num { get; set; }
        public int balance_status_status_list_num { get; set; }
        /// <summary>
        /// Here the voltage status is a VStatus object, while HistoryRecordsModel keeps the same
        /// field as text.
        /// </summary>
        public VStatus _V_status_list { get; set; }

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
        public CStatus _C_status_list { get; set; }

        /// <summary>
        /// _TEMP_status_list: {
        /// },#充电高温保护true bit0    1=保护启动
        /// 充电低温保护bit1放电高温保护bit2放电低温保护bit3 环境高温保护bit4环境低温保护bit5 MOS高温保护bit6 电池包电芯低温保护bit7充电高温告警bit8充电低温告警bit9放电高温告警bit10放电低温告警bit11环境高温告警bit12环境低温告警bit13MOS高温告警bit14MOS低温告警bit15
        /// </summary>
        public TempStatus _TEMP_status_list { get; set; }

        /// <summary>
        /// }#rvdbit0 rvdbit1     --guard放电控制故障报警bit2 rvdbit3 rvdbit4 rvdbit5 低电量报警真有低电压时候才会报，panel是根据电池数量*2.5V计算出总电压，然后如果小于这个值就报A0低电量SOH更新告警bit6 Ntc故障报警bit7 rvdbit8 rvdbit10 rvdbit11 加热膜故障bit12 采样芯片故障检测bit13 16串电芯时，断线误报警可能
        /// </summary>
        public WarningStatus _warning_status_list { get; set; }

        /// <summary>
        /// _FET_status_list: {
        /// },#充电MOS bit0    放电MOS激活bit1   充电MOS模块状态bit2：放电MOS模块状态bit3   硬件限流设置0bit4    硬件限流设置10A：为1bit5    硬件限流设置20A：为10bit6   硬件限流设置25A：为11bit7   加热膜bit8   长时间持续电流控制MOS切断状态bit9   4G关闭状态位bit10    充电信号检测bit11    当作电源状态反馈bit12  LED报警指示灯状态bit13 蜂鸣器状态bit14  AFE芯片状态故障检测bit15    AFE告警引脚状态报错检测
        /// </summary>
        public FETStatus _FET_status_list { get; set; }

        /// <summary>
        /// _machine_status_list: {}
        /// #初始化bit0    自检中bit1  就绪bit2 放电状态bit3 放电状态bit4   保护bit5  关机bit6 工厂模式bit7
        /// </summary>
        public MachineStatus _machine_status_list { get; set; }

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
        public IOStatus _IO_status_list { get; set; }

        /// <summary>
        /// Converts Unix time in seconds to local time by shifting the 1970 epoch to local time and
        /// then adding the seconds. One second is 10,000,000 ticks of 100 ns, so 86400 adds
        /// 864,000,000,000 ticks, one day. Negative values give times before the epoch.
        /// </summary>
        private static DateTime GetDateTime(int timeStamp)
        {
            DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            // Cast to long before multiplying, because in int arithmetic any value above 214
            // seconds would overflow.
            long lTime = ((long)timeStamp * 10000000);
            TimeSpan toNow = new TimeSpan(lTime);
            return dtStart.Add(toNow);
        }

        /// <summary>
        /// Splits list text into items. Null or empty input returns null, not an empty list. "[]"
        /// yields a list holding one empty string. Items are not trimmed, so "[1, 2]" gives "1" and
        /// " 2".
        /// </summary>
        public static List<string> ConvertStr(string req)
        {
            if (string.IsNullOrEmpty(req))
            {
                return null;
            }

            // Quotes are stripped first so JSON string arrays and bare lists split the same way.
            // Quotes inside an item are removed as well.
            req = req.Replace("\"", "");
            if (req.StartsWith("[") || req.StartsWith("{") || req.StartsWith("("))
            {
                // Removes the enclosing pair, e.g. [3364,3361] becomes 3364,3361.
                req = req.Substring(1, req.Length - 2);
            }

            return new List<string>(req.Split(','));
        }
    }
}
