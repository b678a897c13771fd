/*
 * Holds one shared record of an event log entry, which GetInstance creates on first use and
 * returns after that. The constructor is private, so GetInstance is the only way to get an
 * instance. The constructor also creates eventLog, whose six int values all start at zero.
 */
namespace BmsApplication.Model
{
    using System;

    public class Protocol4CModel
    {
        private static volatile Protocol4CModel _protocol4CModel;

        /// <summary>
        /// 创建单例模式
        /// </summary>
        public static Protocol4CModel GetInstance()
        {
            // This is double-checked locking: the lock is taken only while the instance is null,
            // and the second test stops a second creation.
            if (_protocol4CModel == null)
            {
                lock (Locker)
                {
                    if (_protocol4CModel == null)
                    {
                        _protocol4CModel = new Protocol4CModel();
                    }
                }
            }
            return _protocol4CModel;
        }

        public Int32 Addr { get; set; }

        public bool Result { get; set; }

        public string Cid2 { get; set; }

        public byte DATATYPE { get; set; }

        public byte DATAFLAG { get; set; }

        public string DATATIME { get; set; }


        public EventLog eventLog { get; set; }

        /// <summary>
        /// eventLog is created before GetInstance publishes the instance, so it is not null on the
        /// shared object unless it is reassigned.
        /// </summary>
        private Protocol4CModel()
        {
            eventLog = new EventLog();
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

            public Protocol4CModel.CommandInfo commandInfo { get; set; }

            public RootObject() { }
        }
        #endregion

        /// <summary>
        /// Six int properties, all zero until they are set, with no ranges checked here.
        /// </summary>
        public class EventLog
        {
            public Int32 EventStatus { get; set; }

            public Int32 EventType { get; set; }

            public Int32 EventRank { get; set; }

            public Int32 EventNo { get; set; }

            public Int32 EventData { get; set; }

            public Int32 EventReferenceVal { get; set; }
        }
    }
}
