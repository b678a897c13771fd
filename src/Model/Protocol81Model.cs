/*
 * Keeps a process-wide singleton that records the outcome of one parameter command: Result, Cid2
 * and a commandType byte. It also has an enum that numbers the parameters and a nested
 * RootObject/CommandInfo pair for the request. CommandInfo pairs a CommandType byte with one int
 * CommandDataI, so each request carries a single parameter value.
 */
namespace BmsApplication.Model
{
    public class Protocol81Model
    {
        /// <summary>
        /// Codes run without gaps from 0 to 58. Many names match Protocol80Model property names,
        /// but some, such as MOS_L_TEMP_alarm, have no counterpart there. Every value fits in a
        /// byte, so casting a member to byte for commandType or CommandType loses nothing; for
        /// example, DISCH_OC_2_PROT becomes 51.
        /// </summary>
        public enum CommandTypeMask
        {
            balance_H_TEMP_PROT=0,//均衡最高温度保护
            balance_L_TEMP_PROT=1,//均衡最低温度保护
            balance_starting_V =2,//均衡启动电压
            balance_starting_V_DIF=3,//均衡启动压差
            cell_OVV_alarm = 4, //单体过压报警
            cell_UNDV_alarm = 5,//单体欠压报警
            TOT_V_H_V_alarm = 6,//总压高压报警
            TOT_V_L_V_alarm = 7,//总压低压报警
            ENV_H_TEMP_alarm = 8,//环境高温报警
            ENV_L_TEMP_alarm = 9,//环境低温报警
            MOS_H_TEMP_alarm = 10,//MOS高温报警
            MOS_L_TEMP_alarm=11,//MOS低温报警
            CHG_H_TEMP_alarm = 12,//充电高温报警
            CHG_L_TEMP_alarm = 13,//充电低温报警
            DISCH_H_TEMP_alarm = 14,//放电高温报警
            DISCH_L_TEMP_alarm = 15,//放电低温报警
            CHG_C_alarm = 16, //充电电流报警
            DISCH_C_alarm = 17,//放电电流报警

            /// <summary>
            /// Protection entries begin at 18. The cell and total-voltage groups are ordered
            /// threshold, release, delay, while the temperature groups list only threshold and
            /// release.
            /// </summary>
            cell_OVV_PROT=18,//单体过压保护
            cell_OVV_PROT_REL =19,//单体过压保护释放
            cell_OVV_delay=20,//单体过压保护延时
            cell_UNDV_PROT=21,//单体欠压保护
            cell_UNDV_PROT_REL=22,//单体欠压保护释放
            cell_UNDV_PROT_delay=23,//单体欠压保护延时
            TOT_OVV_PROT=24,//总压过压保护
            TOT_OVV_PROT_REL=25,//总压过压保护释放
            TOT_OVV_PROT_delay=26,//总压过压保护延时
            TOT_UNDV_PROT=27,//总压欠压保护
            TOT_UNDV_PROT_REL=28,//总压欠压保护释放
            TOT_UNDV_PROT_delay=29,//总压欠压保护延时
            CHG_H_TEMP_PROT=30,//充电高温保护
            CHG_H_TEMP_PROT_REL=31,//充电高温保护释放
            CHG_L_TEMP_PROT=32,//充电低温保护
            CHG_L_TEMP_REL=33,//充电低温保护释放
            DISCH_H_TEMP_PROT=34,//放电高温保护
            DISCH_H_TEMP_REL=35,//放电高温保护释放
            DISCH_L_TEMP_PROT=36,//放电低温保护
            DISCH_L_TEMP_REL=37,//放电低温保护释放
            ENV_H_TEMP_PROT=38,//环境高温保护
            ENV_H_TEMP_REL=39,//环境高温保护释放
            ENV_L_TEMP_PROT=40,//环境低温保护
            ENV_L_TEMP_REL=41,//环境低温保护释放
            MOS_H_TEMP_PROT=42,//MOS高温保护
            MOS_H_TEMP_REL=43,//MOS高温保护释放
            V_DIF_alarm_value=44,//单体压差报警
            V_DIF_alarm_REL_value=45,//单体压差报警释放
            CHG_OC_PROT = 46,//充电过流保护/充电过流1值
            CHG_OC_PROT_delay = 47,//充电过流保护延时

            DISCH_OC_1_PROT = 48,//放电过流保护/放电过流1值
            DISCH_OC_1_PROT_delay = 49,//放电过流保护延时
            DISCH_OC_AUTO_REL_time = 50,//故障释放时间
            DISCH_OC_2_PROT = 51,//放电过流2值
            DISCH_OC_2_PROT_delay = 52,//放电过流2延时


            cell_sleep_V = 53,// 电池休眠电压
            cell_sleep_delay = 54,//电池休眠延时
            Standby_sleep_delay = 55,//设备待机休眠时间

            L_SOC_alarm = 56,//低SOC剩余容量报警
            cell_OC_REL_CAP = 57,//单体容量保护释放
            TOT_OC_REL_CAP = 58,//总容量保护释放

        }
        private static readonly object Locker = new object();
        private static volatile Protocol81Model _protocol81Model;
        /// <summary>
        /// Same double-checked locking as the other protocol models: one shared instance, created
        /// on the first call.
        /// </summary>
        public static Protocol81Model GetInstance()
        {
            if (_protocol81Model == null)
            {
                lock (Locker)
                {
                    if (_protocol81Model == null)
                    {
                        _protocol81Model = new Protocol81Model();
                    }
                }
            }
            return _protocol81Model;
        }
        #region 属性
        public bool Result { get; set; }
        public string Cid2 { get; set; }
        /// <summary>
        /// This is a byte, while CommandTypeMask is int-backed, so an explicit cast is needed when
        /// storing an enum member here.
        /// </summary>
        public byte commandType { get; set; }
        #endregion

        public class CommandInfo
        {
            public byte commandGroup { get; set; }

            public byte CommandType { get; set; }

            /// <summary>
            /// A single int that goes with the parameter code in CommandType.
            /// </summary>
            public int CommandDataI { get; set; }
        }

        public class RootObject
        {
            public string Protocol { get; set; }

            public byte VER { get; set; }

            public byte ADR { get; set; }

            public byte CID1 { get; set; }

            public byte CID2 { get; set; }

            public CommandInfo commandInfo { get; set; }
        }

    }
}
