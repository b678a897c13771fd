/*
 * Holds one shared record for a response: a result flag, a Cid2 string, a commandType string and
 * an opt byte array. GetInstance creates it on first use and returns the same object after that.
 * Two other types sit beside it: the nested CommandInfo, which pairs a group byte with a
 * byte-array commandType, and CommandType, which holds one option byte per named operation. No
 * code here converts between these forms.
 */
namespace BmsApplication.Model
{
    public class Protocol45Model
    {
        private static volatile Protocol45Model _protocol45Model;

        /// <summary>
        /// 创建单例模式
        /// </summary>
        public static Protocol45Model GetInstance()
        {
            // The outer test skips the lock once the instance exists; the inner test, under the
            // lock, keeps two racing threads from both creating one.
            if (_protocol45Model == null)
            {
                lock (Locker)
                {
                    if (_protocol45Model == null)
                    {
                        _protocol45Model = new Protocol45Model();
                    }
                }
            }
            return _protocol45Model;
        }


        public bool Result { get; set; }

        public string Cid2 { get; set; }

        /// <summary>
        /// This is a string, while CommandInfo.commandType is a byte array, so the two need
        /// separate handling.
        /// </summary>
        public string commandType { get; set; }

        /// <summary>
        /// The empty constructor leaves this null until it is assigned.
        /// </summary>
        public byte[] opt { get; set; }

        public Protocol45Model() { }

        /// <summary>
        /// 获取lock对象
        /// </summary>
        private static readonly object Locker = new object();





        #region 命令 信息
        public class CommandInfo
        {
            public byte commandGroup { get; set; }

            public byte[] commandType { get; set; }

            public CommandInfo() { }

        }

        public class RootObject
        {
            public string Protocol { get; set; }

            public byte VER { get; set; }

            public byte ADR { get; set; }

            public byte CID1 { get; set; }

            public byte CID2 { get; set; }

            public Protocol45Model.CommandInfo commandInfo { get; set; }

            public RootObject() { }

        }
        #endregion

    }

    /// <summary>
    /// Each property is a byte that defaults to zero, so a new instance reads as zero for every
    /// option until it is set.
    /// </summary>
    public class CommandType
    {
        public byte CHG_MOS_OPT { get; set; }

        public byte DISCH_MOS_OPT { get; set; }

        public byte buzzer_OPT { get; set; }

        public byte AI_Intermittent_CHG_OPT { get; set; }

        public byte limit_CHG_OPT { get; set; }

        public byte heating_OPT { get; set; }

        public byte alarm_LED_OPT { get; set; }

        public byte sleep_OPT { get; set; }

        public byte clear_history_recording { get; set; }

        public byte restore_default_basic_param { get; set; }

        public byte restore_default_adjust_param { get; set; }

        public byte clear_alarm_cnt { get; set; }

        public byte restore_Factory { get; set; }

        public byte fun_OPT { get; set; }

        public byte signal_point_1 { get; set; }

        public byte signal_point_2 { get; set; }

        public byte factory_sleep { get; set; }

        public byte factory_mode { get; set; }

        public byte pre_DISCH_MOS_OPT { get; set; }


        public byte heating_control_OPT { get; set; }



        public byte balance_OPT { get; set; }


        public byte yi_xian_tong_OPT { get; set; }

        public byte staticBalanceOpt { get; set; }

        public CommandType() { }
    }
}
