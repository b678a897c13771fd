/*
 * Holds one shared record with a result flag, a Cid2 string, an address stored as a string and a
 * CommandInfo. GetInstance creates the record on first use and returns it after that. The
 * constructor creates commandInfo but not the byte list inside it.
 */
namespace BmsApplication.Model
{
    using System;
    using System.Collections.Generic;

    public class Protocol50Model
    {
        private static volatile Protocol50Model _protocol50Model;

        /// <summary>
        /// 创建单例模式
        /// </summary>
        public static Protocol50Model GetInstance()
        {
            // This is double-checked locking: the lock is taken only while the instance is null.
            if (_protocol50Model == null)
            {
                lock (Locker)
                {
                    if (_protocol50Model == null)
                    {
                        _protocol50Model = new Protocol50Model();
                    }
                }
            }
            return _protocol50Model;
        }

        public bool Result { get; set; }

        public string Cid2 { get; set; }


        /// <summary>
        /// Unlike the Int32 Addr in other models, this is a string, so values need converting when
        /// they move between the two.
        /// </summary>
        public string Addr { get; set; }


        public CommandInfo commandInfo { get; set; }

        public Protocol50Model()
        {
            // commandInfo is created here, but its commandType list stays null until it is
            // assigned.
            this.commandInfo = new CommandInfo();
        }

        /// <summary>
        /// 获取lock对象
        /// </summary>
        private static readonly object Locker = new object();

        #region 命令 信息
        public class CommandInfo
        {
            public byte commandGroup { get; set; }

            public List<Byte> commandType { get; set; }

            public CommandInfo() { }

        }

        public class RootObject
        {
            public string Protocol { get; set; }

            public byte VER { get; set; }

            public byte ADR { get; set; }

            public byte CID1 { get; set; }

            public byte CID2 { get; set; }

            public Protocol50Model.CommandInfo commandInfo { get; set; }

            public RootObject() { }

        }
        #endregion
    }
}
