/*
 * Singleton model that keeps Result and Cid2. It nests a request shape whose CommandInfo pairs a
 * commandGroup byte with a commandDataI value.
 */
namespace BmsApplication.Model
{
   public  class Protocol8DModel
    {
        private static readonly object Locker = new object();
        private static volatile Protocol8DModel _protocol8DModel;
        /// <summary>
        /// Same double-checked locking as the other models: one instance, built on the first call.
        /// </summary>
        public static Protocol8DModel GetInstance()
        {
            if (_protocol8DModel == null)
            {
                lock (Locker)
                {
                    if (_protocol8DModel == null)
                    {
                        _protocol8DModel = new Protocol8DModel();
                    }
                }
            }
            return _protocol8DModel;
        }
        #region 属性

        public bool Result { get; set; }
        public string Cid2 { get; set; }
        #endregion
        public class CommandInfo
        {
            public byte commandGroup { get; set; }
            /// <summary>
            /// A string here, where Protocol83Model uses a UInt16 of the same name. Values are
            /// passed as text and not checked for range.
            /// </summary>
            public string commandDataI { get; set; }
        }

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
