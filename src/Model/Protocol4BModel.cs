/*
 * Holds one shared history record, which GetInstance creates on first use and returns after that.
 * The record's Pack_No_History_Data nests the pack totals, the cell and temperature lists, two
 * flag objects (alarmFlagList and PROT_FlagList) and event codes. The constructor builds only the
 * pieces that other code writes into directly, and leaves the rest for callers to assign. The
 * nested CommandInfo and RootObject classes carry header bytes, a command group byte and a command
 * type byte.
 */
namespace BmsApplication.Model
{
    using System;
    using System.Collections.Generic;

    public class Protocol4BModel
    {
        /// <summary>
        /// Volatile so a thread reading it outside the lock in GetInstance sees the published
        /// reference and not a cached null.
        /// </summary>
        private static volatile Protocol4BModel _protocol4BModel;

        /// <summary>
        /// 创建单例模式
        /// </summary>
        public static Protocol4BModel GetInstance()
        {
            // The outer test skips the lock once the instance exists; the inner test stops two
            // threads that both saw null from each creating an instance.
            if (_protocol4BModel == null)
            {
                lock (Locker)
                {
                    if (_protocol4BModel == null)
                    {
                        _protocol4BModel = new Protocol4BModel();
                    }
                }
            }
            return _protocol4BModel;
        }

        public Int32 Addr { get; set; }

        public bool Result { get; set; }

        public string Cid2 { get; set; }

        public byte DATATYPE { get; set; }

        public byte DATAFLAG { get; set; }

        /// <summary>
        /// The time is kept as a string, so this class applies no date parsing or validation.
        /// </summary>
        public string DATATIME { get; set; }


        public Pack_No_History_Data pack_No_History_Data_List { get; set; }

        public Protocol4BModel()
        {
            // The record must be created before Bms4BService sets its members, or it throws on a
            // null reference.
            pack_No_History_Data_List = new Pack_No_History_Data();
            // Only cell_list, alarm_flag_list and PROT_flag_list are created here. MOS_status,
            // alarmFlagList, protectFlagList, TEMP_list, EventCodeList and EventRecoverList stay
            // null until they are assigned.
            pack_No_History_Data_List.cell_list = new List<string>();
            pack_No_History_Data_List.alarm_flag_list = new alarmFlagList();
            pack_No_History_Data_List.PROT_flag_list = new PROT_FlagList();
        }

        /// <summary>
        /// 获取lock对象
        /// </summary>
        private static readonly object Locker = new object();

        #region 内容 信息
        public class CommandInfo
        {
            public byte commandGroup { get; set; }

            public byte commandType { get; set; }

            public CommandInfo() { }

        }

        public class RootObject
        {
            public string Protocol { get; set; }

            public byte VER { get; set; }

            public byte ADR { get; set; }

            public byte CID1 { get; set; }

            public byte CID2 { get; set; }

            public Protocol4BModel.CommandInfo commandInfo { get; set; }

            public RootObject() { }
        }
        #endregion

        /// <summary>
        /// These are plain public bool fields, and all of them start false. The Attribute fields
        /// are used by name as written.
        /// </summary>
        public class alarmFlagList
        {
            public bool cell_OVV_alarm;

            public bool cell_UNDV_alarm;

            public bool cell_abnormal;

            public bool V_DIF_OH;

            public bool accumulated_O_TOT_V;

            public bool accumulated_UND_TOT_V;

            public bool ENV_O_TEMP;

            public bool ENV_UND_TEMP;

            public bool MOS_O_TEMP;

            public bool MOS_UND_TEMP;

            public bool CHG_O_TEMP;

            public bool CHG_UND_TEMP;

            public bool DISCH_O_TEMP;

            public bool DISCH_UND_TEMP;

            public bool TEMP_DIF_OH;

            public bool CHG_MOS_fail;

            public bool DISCH_MOS_fail;

            public bool CHG_OC;

            public bool DISCH_OC;

            public bool CHG_CAB_communication;

            public bool GPRS_communication;

            public bool fire_alarm;

            public bool Attribute2;

            public bool Attribute3;

            public bool Attribute4;

            public bool Attribute5;

            public bool Attribute6;

            public bool Attribute7;
        }

        /// <summary>
        /// These are plain public bool fields, and all of them start false on each new instance.
        /// </summary>
        public class PROT_FlagList
        {
            public bool Attribute1;

            public bool Attribute2;

            public bool Attribute3;

            public bool Attribute4;

            public bool Attribute5;

            public bool Attribute6;

            public bool Attribute7;

            public bool Attribute8;

            public bool Attribute9;

            public bool Attribute10;

            public bool Attribute11;

            public bool Attribute12;

            public bool Attribute13;

            public bool Attribute14;

            public bool Attribute15;

            public bool Attribute16;

            public bool Attribute17;

            public bool Attribute18;

            public bool Attribute19;

            public bool Attribute20;

            public bool Attribute21;

            public bool fuse;           //保险丝

            public bool SOC_L_PROT;

            public bool Short_circuit_PROT;

            public bool limit_C_PROT;

            public bool sample_fail;

            public bool NTC_fail;


            public bool SYS_fai;
        }

        public class Pack_No_History_Data
        {
            public string TOT_Vs { get; set; }

            public string TOT_C { get; set; }

            public string Num_CHG_CNT { get; set; }

            public string Num_DISCH_CNT { get; set; }

            public string CHG_depth { get; set; }

            public string DISCH_depth { get; set; }

            public string runnning_mile { get; set; }

            public string SOC { get; set; }

            public string SOH { get; set; }

            public List<int> MOS_status { get; set; }

            public string rated_CAP { get; set; }

            public string ENV_TEMP { get; set; }

            public string MOS_TEMP { get; set; }

            /// <summary>
            /// Each flag set is held in three forms: a raw string, an object of bools and a list of
            /// ints. Nothing here keeps the three forms in step, so the code that writes one form
            /// must update the others itself.
            /// </summary>
            public string alarm_flag_list_string { get; set; }

            public alarmFlagList alarm_flag_list { get; set; }

            public List<int> alarmFlagList { get; set; }

            public string PROT_flag_list_string { get; set; }

            public PROT_FlagList PROT_flag_list { get; set; }

            public List<int> protectFlagList { get; set; }


            public string num_of_cells { get; set; }

            public List<string> cell_list { get; set; }

            public string TOT_TEMPs { get; set; }

            public List<string> TEMP_list { get; set; }

            public Int32 EventRecord { get; set; }

            /// <summary>
            /// EventCode and EventRecover are unsigned values, and they sit beside separate int
            /// lists that are null until assigned.
            /// </summary>
            public uint EventCode { get; set; }

            public List<int> EventCodeList { get; set; }

            public uint EventRecover { get; set; }

            public List<int> EventRecoverList { get; set; }
        }





    }
}
