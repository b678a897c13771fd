/*
 * Holds one shared record with only a result flag and a Cid2 string, and GetInstance creates it on
 * first use and returns it after that. The nested CommandInfo carries a group byte, a type byte
 * and a string payload, and RootObject wraps CommandInfo with the header bytes.
 */
namespace BmsApplication.Model
{
    public class Protocol49Model
    {
        private static volatile Protocol49Model _protocol49Model;

        /// <summary>
        /// 创建单例模式
        /// </summary>
        public static Protocol49Model GetInstance()
        {
            // This is double-checked locking: the outer test avoids the lock once the instance
            // exists, and the inner test prevents two instances.
            if (_protocol49Model == null)
            {
                lock (Locker)
                {
                    if (_protocol49Model == null)
                    {
                        _protocol49Model = new Protocol49Model();
                    }
                }
            }
            return _protocol49Model;
        }

        public bool Result { get; set; }

        public string Cid2 { get; set; }

        public Protocol49Model() { }

        /// <summary>
        /// 获取lock对象
        /// </summary>
        private static readonly object Locker = new object();

        #region 命令 信息
        public class CommandInfo
        {
            public byte commandGroup { get; set; }

            public byte commandType { get; set; }

            /// <summary>
            /// This is a string payload held next to the group and type bytes, with no format
            /// enforced here.
            /// </summary>
            public string commandDataI { get; set; }

            public CommandInfo() { }

        }

        public class RootObject
        {
            public string Protocol { get; set; }

            public byte VER { get; set; }

            public byte ADR { get; set; }

            public byte CID1 { get; set; }

            public byte CID2 { get; set; }

            public Protocol49Model.CommandInfo commandInfo { get; set; }

            public RootObject() { }

        }
        #endregion
    }



}
