/*
 * Process-wide singleton keeping a CommandGroup byte and the Result and Cid2 values of a command,
 * with no request shape of its own.
 */
namespace BmsApplication.Model
{
    public class Protocol86Model
    {
        public byte CommandGroup; //Y: for master, N: for slave
        private static readonly object Locker = new object();
        private static volatile Protocol86Model _protocol86Model;
        /// <summary>
        /// Creates the single instance on first use with a second null check under the lock, then
        /// shares it with every caller.
        /// </summary>
        public static Protocol86Model GetInstance()
        {
            if (_protocol86Model == null)
            {
                lock (Locker)
                {
                    if (_protocol86Model == null)
                    {
                        _protocol86Model = new Protocol86Model();
                    }
                }
            }
            return _protocol86Model;
        }
        #region 属性

        public bool Result { get; set; }
        public string Cid2 { get; set; }
        #endregion
    }
}
