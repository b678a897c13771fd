/*
 * Singleton model with a CommandGroup byte plus the Result and Cid2 of a command. No nested
 * request classes are declared here.
 */
namespace BmsApplication.Model
{
    public class Protocol85Model
    {
        public byte CommandGroup; //Y: for master, N: for slave
        private static readonly object Locker = new object();
        private static volatile Protocol85Model _protocol85Model;
        /// <summary>
        /// The first call builds the instance under the lock; later calls skip the lock and return
        /// the same object.
        /// </summary>
        public static Protocol85Model GetInstance()
        {
            if (_protocol85Model == null)
            {
                lock (Locker)
                {
                    if (_protocol85Model == null)
                    {
                        _protocol85Model = new Protocol85Model();
                    }
                }
            }
            return _protocol85Model;
        }
        #region 属性

        public bool Result { get; set; }
        public string Cid2 { get; set; }
        #endregion
    }
}
