/*
 * One shared instance holds a CommandGroup byte and the Result and Cid2 of a command. No request
 * shape is declared here.
 */
namespace BmsApplication.Model
{
    public class Protocol88Model
    {
        public byte CommandGroup; //Y: for master, N: for slave
        private static readonly object Locker = new object();
        private static volatile Protocol88Model _protocol88Model;
        /// <summary>
        /// Double-checked creation: only the first thread to take the lock builds the instance, and
        /// all others get that same object.
        /// </summary>
        public static Protocol88Model GetInstance()
        {
            if (_protocol88Model == null)
            {
                lock (Locker)
                {
                    if (_protocol88Model == null)
                    {
                        _protocol88Model = new Protocol88Model();
                    }
                }
            }
            return _protocol88Model;
        }
        #region 属性

        public bool Result { get; set; }
        public string Cid2 { get; set; }
        #endregion
    }
}
