/*
 * Singleton model storing a CommandGroup byte together with the Result and Cid2 of a command. It
 * nests no request classes.
 */
namespace BmsApplication.Model
{
    public class Protocol87Model
    {
        public byte CommandGroup; //Y: for master, N: for slave
        private static readonly object Locker = new object();
        private static volatile Protocol87Model _protocol87Model;
        /// <summary>
        /// Lazily built once under the lock; the volatile field lets later callers read it without
        /// locking.
        /// </summary>
        public static Protocol87Model GetInstance()
        {
            if (_protocol87Model == null)
            {
                lock (Locker)
                {
                    if (_protocol87Model == null)
                    {
                        _protocol87Model = new Protocol87Model();
                    }
                }
            }
            return _protocol87Model;
        }
        #region 属性

        public bool Result { get; set; }
        public string Cid2 { get; set; }
        #endregion

    }
}
