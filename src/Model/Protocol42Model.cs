/*
 * Holds one shared record of battery readings and status objects, reached through GetInstance,
 * which creates the instance on first use and then returns that same object to every caller.
 * Delete and DeleteProtocol1363_42Service both clear the static reference, so the next GetInstance
 * call builds a fresh record with empty lists and new status objects. The nested CommandInfo and
 * RootObject classes are plain containers for header bytes and a command group byte, with no
 * logic.
 */
namespace BmsApplication.Model
{
    using BmsApplication.Model;
    using System;
    using System.Collections.Generic;

    public class Protocol42Model
    {
        /// <summary>
        /// Volatile so a thread reading it outside the lock in GetInstance sees the published
        /// reference and not a cached null.
        /// </summary>
        private static volatile Protocol42Model _protocol42Model;

        /// <summary>
        ///创建单例模式
        /// </summary>
        public static Protocol42Model GetInstance()
        {
            // The outer null test skips the lock once the instance exists; the inner test, under
            // the lock, stops two threads that both saw null from each creating an instance and
            // the later one replacing the first.
            if (_protocol42Model == null)
            {
                lock (Locker)
                {
                    if (_protocol42Model == null)
                    {
                        _protocol42Model = new Protocol42Model();
                    }

                }
            }
            return _protocol42Model;
        }

        /// <summary>
        /// Callers that already hold the old instance keep using it; only later GetInstance calls
        /// receive a new one.
        /// </summary>
        public static void Delete()
        {
            _protocol42Model = null;
        }

        /// <summary>
        /// Same effect as Delete: the reference is cleared and the next GetInstance call creates a
        /// new instance.
        /// </summary>
        public static void DeleteProtocol1363_42Service()
        {
            _protocol42Model = null;
        }

        public Int32 Addr { get; set; }

        public Boolean Result { get; set; }

        public String Cid2 { get; set; }

        public Boolean D0WarningFlag { get; set; }

        public Boolean D4SwitchFlag { get; set; }

        #region 基本参数
        public String SOC { get; set; }

        public String TOT_Vs { get; set; }

        public String num_of_cells { get; set; }

        public List<string> cell_list { get; set; }

        public String ENV_TEMP { get; set; }

        public String pack_TEMP { get; set; }

        public String MOS_TEMP { get; set; }

        public String TOT_TEMPs { get; set; }

        /// <summary>
        /// The constructor does not create this list, so it is null until something assigns it,
        /// unlike cell_list.
        /// </summary>
        public List<string> TEMP_list { get; set; }

        public String TOT_C { get; set; }

        public String pack_inter_RES { get; set; }

        public String SOH { get; set; }

        public String user_costum { get; set; }

        public String full_CAP { get; set; }

        public String remaining_CAP { get; set; }

        public String Cycles { get; set; }

        public VStatus _V_status_list { get; set; }

        public CStatus _C_status_list { get; set; }

        public TempStatus _TEMP_status_list { get; set; }

        public WarningStatus _warning_status_list { get; set; }

        public FETStatus _FET_status_list { get; set; }

        public List<String> OVV_PROT_status_list { get; set; }

        public List<string> UNDV_PROT_status_list { get; set; }

        public List<string> high_V_alarm_status_list { get; set; }

        public List<string> low_V_alarm_status_list { get; set; }

        public List<string> balance_status_status_list { get; set; }

        public MachineStatus _machine_status_list { get; set; }

        public IOStatus _IO_status_list { get; set; }

        /// <summary>
        /// Creates every list and status object except TEMP_list, so a new or freshly reset
        /// instance has empty collections, while its string properties stay null and Addr stays
        /// zero.
        /// </summary>
        public Protocol42Model()
        {
            cell_list = new List<string>();

            _V_status_list = new VStatus();

            _C_status_list = new CStatus();

            _TEMP_status_list = new TempStatus();

            _warning_status_list = new WarningStatus();

            _FET_status_list = new FETStatus();

            OVV_PROT_status_list = new List<String>();

            UNDV_PROT_status_list = new List<String>();

            high_V_alarm_status_list = new List<String>();

            low_V_alarm_status_list = new List<String>();

            balance_status_status_list = new List<String>();

            _machine_status_list = new MachineStatus();

            _IO_status_list = new IOStatus();

            #endregion
        }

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

            public Protocol42Model.CommandInfo commandInfo { get; set; }

            public RootObject() { }

        }

        /// <summary>
        /// 获取lock对象
        /// </summary>
        private static readonly object Locker = new object();
    }
}
