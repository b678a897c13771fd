/*
 * Holds one shared record with a result flag and a Cid2 string, which GetInstance creates on first
 * use. The nested CommandInfo carries a single Data string, and RootObject wraps that with the
 * header bytes.
 */
namespace BmsApplication.Model
{
    public class Protocol4EModel
    {
        private static volatile Protocol4EModel _protocol4EModel;

        /// <summary>
        /// 创建单例模式
        /// </summary>
        public static Protocol4EModel GetInstance()
        {
            // This is double-checked locking: the lock is taken only while the instance is null,
            // and the inner test prevents a second instance.
            if (_protocol4EModel == null)
            {
                lock (Locker)
                {
                    if (_protocol4EModel == null)
                    {
                        _protocol4EModel = new Protocol4EModel();
                    }
                }
            }
            return _protocol4EModel;
        }


        public bool Result { get; set; }

        public string Cid2 { get; set; }


        public Protocol4EModel() { }

        /// <summary>
        /// 获取lock对象
        /// </summary>
        private static readonly object Locker = new object();

        #region 内容 信息
        public class CommandInfo
        {
            /// <summary>
            /// The payload is kept as one string, and this class neither parses it nor limits its
            /// length.
            /// </summary>
            public string Data { get; set; }

            public CommandInfo() { }

        }

        public class RootObject
        {
            public string Protocol { get; set; }

            public byte VER { get; set; }

            public byte ADR { get; set; }

            public byte CID1 { get; set; }

            public byte CID2 { get; set; }

            public Protocol4EModel.CommandInfo commandInfo { get; set; }

            public RootObject() { }
        }
        #endregion
    }
}
