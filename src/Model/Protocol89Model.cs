/*
 * Singleton model with a CommandGroup byte and the Result and Cid2 of a command; it declares no
 * nested request classes.
 */
namespace BmsApplication.Model
{
    public class Protocol89Model
    {
        public byte CommandGroup; //Y: for master, N: for slave
        private static readonly object Locker = new object();
        private static volatile Protocol89Model _protocol89Model;
        /// <summary>
        /// The first call creates the instance inside the lock, and every later call returns that
        /// same shared object.
        /// </summary>
        public static Protocol89Model GetInstance()
        {
            if (_protocol89Model == null)
            {
                lock (Locker)
                {
                    if (_protocol89Model == null)
                    {
                        _protocol89Model = new Protocol89Model();
                    }
                }
            }
            return _protocol89Model;
        }
        #region 属性

        public bool Result { get; set; }
        public string Cid2 { get; set; }
        #endregion
    }
}
