/*
 * Keeps one shared Protocol8FModel that holds Result and Cid2, created on the first GetInstance
 * call. Its nested RootObject carries the protocol name and header bytes, plus a CommandInfo whose
 * commandDataI string travels beside the command group byte.
 */
using System.Windows.Forms;

namespace BmsApplication.Model
{
    public class Protocol8FModel
    {
        //单例模式
        private static volatile Protocol8FModel _protocol8FModel;
        public static Protocol8FModel GetInstance()
        {
            if (_protocol8FModel == null)
            {
                lock (Locker)
                {
                    if (_protocol8FModel == null)
                    {
                        _protocol8FModel = new Protocol8FModel();
                    }
                }
            }
            return _protocol8FModel;
        }
        /// <summary>
        /// Static field initializers run before GetInstance can first be called, so Locker is ready
        /// even though it is declared below the method that locks on it.
        /// </summary>
        private static readonly object Locker = new object();

        //Result即true或false,本项目随机设为true
        public bool Result { get; set; }
        public string Cid2 { get; set; }
        //方法:向模块读取 保留字中的联网鉴权码
        public class CommandInfo
        {
            public byte commandGroup { get; set; }
            public string commandDataI { get; set; }
        }

        //  向模块读取保留字中的联网鉴权码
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
