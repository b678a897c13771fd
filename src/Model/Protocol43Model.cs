/*
 * Keeps one shared record for a response: a result flag, a Cid2 string, a DATA_FLAG byte and a
 * RUNSTATE with a total_pack count and a string list. GetInstance returns the same object to every
 * caller, and nothing in this file resets it.
 */
namespace BmsApplication.Model
{
    using System;
    using System.Collections.Generic;

    public class Protocol43Model
    {
        private static volatile Protocol43Model _protocol43Model;


        /// <summary>
        /// 创建单例模式
        /// </summary>
        public static Protocol43Model GetInstance()
        {
            // The outer test avoids the lock once the instance exists; the inner test keeps two
            // racing threads from each creating one.
            if (_protocol43Model == null)
            {
                lock (Locker)
                {
                    if (_protocol43Model == null)
                    {
                        _protocol43Model = new Protocol43Model();
                    }
                }
            }
            return _protocol43Model;
        }

        public bool Result { get; set; }

        public string Cid2 { get; set; }

        public byte DATA_FLAG { get; set; }

        public Protocol43Model()
        {

        }


        /// <summary>
        /// The constructor leaves this null, so a RUNSTATE must be assigned before any of its
        /// members are read.
        /// </summary>
        public RUNSTATE _Runstate { get; set; }




        /// <summary>
        /// 获取lock对象
        /// </summary>
        private static readonly object Locker = new object();

        public class RootObject
        {
            public string Protocol { get; set; }

            public byte VER { get; set; }

            public byte ADR { get; set; }

            public byte CID1 { get; set; }

            public byte CID2 { get; set; }

            public RootObject() { }

        }


    }


    public class RUNSTATE
    {
        public Int32 total_pack { get; set; }

        /// <summary>
        /// The RUNSTATE constructor does not create this list, so it is null until it is assigned.
        /// </summary>
        public List<string> No_CHG_DISCH_status_list { get; set; }

        public RUNSTATE() { }
    }
}
