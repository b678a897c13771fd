/*
 * Singleton model holding a CommandGroup byte and the Result and Cid2 of a command. It declares no
 * request shape of its own.
 */
namespace BmsApplication.Model
{
    public class Protocol84Model
    {
        public byte CommandGroup; //Y: for master, N: for slave
        private static readonly object Locker = new object();
        private static volatile Protocol84Model _protocol84Model;
        /// <summary>
        /// Double-checked locking with a volatile field: the first call creates the one instance
        /// and every later call returns it.
        /// </summary>
        public static Protocol84Model GetInstance()
        {
            if (_protocol84Model == null)
            {
                lock (Locker)
                {
                    if (_protocol84Model == null)
                    {
                        _protocol84Model = new Protocol84Model();
                    }
                }
            }
            return _protocol84Model;
        }
        #region 属性

        public bool Result { get; set; }
        public string Cid2 { get; set; }
        #endregion
    }
}
