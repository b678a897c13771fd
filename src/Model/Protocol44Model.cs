/*
 * Holds one shared record of warning data. GetInstance creates it on first use and returns the
 * same object after that. The record itself has public fields for Dataflag and a WARNSTATE.
 * WARNSTATE wraps a total_pack count and a No_alarm object, which carries one byte per pack alarm,
 * two count bytes and several cell string lists. None of these constructors create their nested
 * objects or lists, so every reference member starts as null.
 */
namespace BmsApplication.Model
{
    using System.Collections.Generic;

    public class Protocol44Model
    {
        private static volatile Protocol44Model _protocol44Model;

        /// <summary>
        /// Dataflag and Warnstate are public fields rather than properties, and Warnstate stays
        /// null until it is assigned.
        /// </summary>
        public byte Dataflag;

        public WARNSTATE Warnstate;

        /// <summary>
        /// 创建单例模式
        /// </summary>
        public static Protocol44Model GetInstance()
        {
            // This is double-checked locking: the lock is taken only while the instance is still
            // null, and the second test stops a racing thread from creating another instance.
            if (_protocol44Model == null)
            {
                lock (Locker)
                {
                    if (_protocol44Model == null)
                    {
                        _protocol44Model = new Protocol44Model();
                    }
                }
            }
            return _protocol44Model;
        }

        public bool Result { get; set; }

        public string Cid2 { get; set; }

        public Protocol44Model()
        {
        }

        /// <summary>
        /// 获取lock对象
        /// </summary>
        private static readonly object Locker = new object();
        #region 命令 信息
        public class CommandInfo
        {
            public byte commandGroup { get; set; }

            public CommandInfo() { }

        }

        public class RootObject
        {
            public string Protocol { get; set; }

            public byte VER { get; set; }

            public byte ADR { get; set; }

            public byte CID1 { get; set; }

            public byte CID2 { get; set; }

            public Protocol44Model.CommandInfo commandInfo { get; set; }

            public RootObject() { }

        }
        #endregion
    }

    public class WARNSTATE
    {
        public int total_pack;

        /// <summary>
        /// The WARNSTATE constructor does not create this object, so it is null until it is
        /// assigned.
        /// </summary>
        public No_alarm No_alarm_list;

        public WARNSTATE() { }
    }

    /// <summary>
    /// Each alarm property is a byte that defaults to zero. The constructor creates none of the
    /// lists, so each list is null until it is assigned.
    /// </summary>
    public class No_alarm
    {
        public byte pack_OVCHG_alarm { get; set; }

        public byte pack_OVC_alarm { get; set; }

        public byte pack_DISCH_UNDV_alarm { get; set; }

        public byte pack_DISCH_OC_alarm { get; set; }

        public byte pack_polarity_reverse_alarm { get; set; }

        public byte ENV_H_TEMP_alarm { get; set; }

        public byte ENV_L_TEMP_alarm { get; set; }

        public byte pack_H_TEMP_alarm { get; set; }

        public byte PCBA_H_TEMP_alarm { get; set; }

        public byte pack_L_TEMP_alarm { get; set; }

        public byte pack_TEMP_senor_fail_alarm { get; set; }

        public byte pack_V_senor_fail_alarm { get; set; }

        public byte pack_C_senor_fail_alarm { get; set; }

        public byte pack_fail_alarm { get; set; }


        /// <summary>
        /// The two count bytes are stored apart from the lists beside them, and this class does not
        /// check whether the counts match the list lengths.
        /// </summary>
        public byte monitor_cells_num { get; set; }

        public List<string> cell_No_CHG_OV_alarm_list { get; set; }

        public List<string> cell_No_DISCH_UNDV_alarm_list { get; set; }

        public List<string> cell_No_fail_alarm_list { get; set; }

        public byte monitor_TEMPs_num { get; set; }

        public List<string> cell_No_H_TEMP_alarm_list { get; set; }

        public List<string> cell_No_TEMP_Senor_fail_alarm_list { get; set; }

        public No_alarm() { }
    }
}
