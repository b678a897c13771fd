/*
 * Holds one shared record with a result flag, a Cid2 string and a Protocol_Ver string, which
 * GetInstance creates on first use and returns after that. RootObject carries only the header
 * bytes.
 */
namespace BmsApplication.Model
{
    public class Protocol4FModel
    {
        private static volatile Protocol4FModel _protocol4FModel;

        /// <summary>
        /// 创建单例模式
        /// </summary>
        public static Protocol4FModel GetInstance()
        {
            // The outer test avoids the lock once the instance exists, and the inner test stops a
            // racing thread from creating another instance.
            if (_protocol4FModel == null)
            {
                lock (Locker)
                {
                    if (_protocol4FModel == null)
                    {
                        _protocol4FModel = new Protocol4FModel();
                    }
                }
            }
            return _protocol4FModel;
        }

        public bool Result { get; set; }

        public string Cid2 { get; set; }

        public string Protocol_Ver { get; set; }

        public Protocol4FModel() { }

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
}
