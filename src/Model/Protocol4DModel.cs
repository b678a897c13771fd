/*
 * Holds one shared record of a result flag, a Cid2 string and six time parts, each stored as a
 * string. GetInstance creates the record on first use and returns the same object after that. The
 * nested RootObject carries only the header bytes.
 */
namespace BmsApplication.Model
{
    public class Protocol4DModel
    {
        private static volatile Protocol4DModel _protocol4DModel;

        /// <summary>
        /// 创建单例模式
        /// </summary>
        public static Protocol4DModel GetInstance()
        {
            // The outer test skips the lock once the instance exists; the inner test keeps racing
            // threads from creating two.
            if (_protocol4DModel == null)
            {
                lock (Locker)
                {
                    if (_protocol4DModel == null)
                    {
                        _protocol4DModel = new Protocol4DModel();
                    }
                }
            }
            return _protocol4DModel;
        }


        public bool Result { get; set; }

        public string Cid2 { get; set; }

        /// <summary>
        /// Each part is a separate string with no validation, so this class does not check that the
        /// parts form a real date.
        /// </summary>
        public string Year { get; set; }

        public string Month { get; set; }

        public string Day { get; set; }

        public string Hour { get; set; }

        public string Minute { get; set; }

        public string Second { get; set; }

        public Protocol4DModel() { }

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
