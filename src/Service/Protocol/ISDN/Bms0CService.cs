/*
 * Creates one shared Bms0CService on first use and returns it on every GetInstance call after
 * that.
 */
namespace BmsApplication.Service.Protocol.ISDN
{
    public class Bms0CService
    {
        #region 内部字段

        private static volatile Bms0CService _bms0CService;
        private static readonly object Locker = new object();

        #endregion


        #region 构造方法

        private Bms0CService()
        {

        }

        public static Bms0CService GetInstance()
        {
            if (_bms0CService == null)
            {
                lock (Locker)
                {
                    // If two threads pass the outer check together, this second test stops the one
                    // that locks later from replacing the instance.
                    if (_bms0CService == null)
                    {
                        _bms0CService = new Bms0CService();
                    }
                }
            }
            return _bms0CService;
        }

        #endregion

    }
}
