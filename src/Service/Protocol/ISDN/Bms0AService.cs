/*
 * Provides a single Bms0AService instance that is created on demand and then shared.
 */
namespace BmsApplication.Service.Protocol.ISDN
{
    public class Bms0AService
    {
        #region 内部字段

        private static volatile Bms0AService _bms0AService;
        private static readonly object Locker = new object();

        #endregion


        #region 构造方法

        private Bms0AService()
        {

        }

        public static Bms0AService GetInstance()
        {
            // Checked first without the lock, so calls after creation return at once without
            // waiting on Locker.
            if (_bms0AService == null)
            {
                lock (Locker)
                {
                    if (_bms0AService == null)
                    {
                        _bms0AService = new Bms0AService();
                    }
                }
            }
            return _bms0AService;
        }

        #endregion

    }
}
