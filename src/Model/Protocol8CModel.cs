/*
 * Singleton model for a battery-identifier command. It keeps a CommandGroup byte, Result, Cid2 and
 * a BatteryId string, and nests the request shape whose CommandInfo holds only commandGroup.
 */
namespace BmsApplication.Model
{
    public class Protocol8CModel
    {
        public byte CommandGroup; //Y: for master, N: for slave
        private static readonly object Locker = new object();
        private static volatile Protocol8CModel _protocol8CModel;
        /// <summary>
        /// Created once, on the first call, under the lock, then shared by every caller.
        /// </summary>
        public static Protocol8CModel GetInstance()
        {
            if (_protocol8CModel == null)
            {
                lock (Locker)
                {
                    if (_protocol8CModel == null)
                    {
                        _protocol8CModel = new Protocol8CModel();
                    }
                }
            }
            return _protocol8CModel;
        }
        #region 属性

        public bool Result { get; set; }
        public string Cid2 { get; set; }
        /// <summary>
        /// Stored as a string with no format or length check here.
        /// </summary>
        public string BatteryId { get; set; }

        #endregion

        /// <summary>
        ///  commandInfo json序列化
        /// </summary>
        public class CommandInfo
        {
            public byte commandGroup { get; set; }
        }
        /// <summary>
        /// Request root: a Protocol string, four header bytes and the CommandInfo body.
        /// </summary>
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
