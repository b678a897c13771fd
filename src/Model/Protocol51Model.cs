/*
 * Holds one shared record of a result flag, a Cid2 string and device identity strings such as
 * names and version strings. GetInstance creates it on first use and returns the same object after
 * that. RootObject carries only the header bytes.
 */
namespace BmsApplication.Model
{
    public class Protocol51Model
    {
        private static volatile Protocol51Model _protocol51Model;

        /// <summary>
        /// 创建单例模式
        /// </summary>
        public static Protocol51Model GetInstance()
        {
            // The outer test skips the lock once the instance exists; the inner test, under the
            // lock, prevents two instances.
            if (_protocol51Model == null)
            {
                lock (Locker)
                {
                    if (_protocol51Model == null)
                    {
                        _protocol51Model = new Protocol51Model();
                    }
                }
            }
            return _protocol51Model;
        }

        public bool Result { get; set; }

        public string Cid2 { get; set; }

        /// <summary>
        /// Every identity value is a plain string that stays null until it is set, with no format
        /// checked here.
        /// </summary>
        public string device_name { get; set; }

        public string Manufacturer_software_Ver { get; set; }

        public string Manufacturer_name { get; set; }

        public string Hardware_type { get; set; }

        public string Product_code { get; set; }

        public string Project_code { get; set; }

        public string Software_Ver { get; set; }

        public string BOOT_Ver { get; set; }

        public Protocol51Model() { }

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
