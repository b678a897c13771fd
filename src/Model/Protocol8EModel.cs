/*
 * Keeps one shared Protocol8EModel that holds Result, Cid2 and Server_Domain, created on the first
 * GetInstance call. Its nested RootObject carries the protocol name and the VER, ADR, CID1 and
 * CID2 header bytes, plus a CommandInfo with a single command group byte.
 */
using System.Windows.Forms;

namespace BmsApplication.Model
{
    public class Protocol8EModel
    {
        //单例模式
        private static volatile Protocol8EModel _protocol8EModel;
        /// <summary>
        /// The outer null check skips the lock once the instance exists. The inner check, made
        /// under the lock, stops two threads that both saw null from each building an instance.
        /// </summary>
        public static Protocol8EModel GetInstance()
        {
            if (_protocol8EModel == null)
            {
                lock (Locker)
                {
                    if (_protocol8EModel == null)
                    {
                        _protocol8EModel = new Protocol8EModel();
                    }
                }
            }
            return _protocol8EModel;
        }
        private static readonly object Locker = new object();

        //Result即true或false,本项目随机设为true
        public bool Result { get; set; }
        public string Cid2 { get; set; }

        public string Server_Domain { get; set; }

        //方法:向模块读取 保留字
        public class CommandInfo
        {
            public byte commandGroup { get; set; }
        }

        //向模块读取 保留字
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
