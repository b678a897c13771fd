/*
 * Keeps a single lazily created Bms08Service that GetInstance returns to all callers.
 */
namespace BmsApplication.Service.Protocol.ISDN
{
    public class Bms08Service
    {
        #region 内部字段

        /// <summary>
        /// Volatile, so a thread reading it outside the lock does not see the reference before the
        /// object is fully constructed.
        /// </summary>
        private static volatile Bms08Service _bms08Service;
        private static readonly object Locker = new object();

        #endregion


        #region 构造方法

        private Bms08Service()
        {

        }

        public static Bms08Service GetInstance()
        {
            if (_bms08Service == null)
            {
                lock (Locker)
                {
                    if (_bms08Service == null)
                    {
                        _bms08Service = new Bms08Service();
                    }
                }
            }
            return _bms08Service;
        }

        #endregion

    }
}
