/*
 * Hands out one shared Bms09Service, built on first request and reused by every later GetInstance
 * call.
 */
namespace BmsApplication.Service.Protocol.ISDN
{
    public class Bms09Service
    {
        #region 内部字段

        private static volatile Bms09Service _bms09Service;
        private static readonly object Locker = new object();

        #endregion


        #region 构造方法

        /// <summary>
        /// Private, so GetInstance is the only way to get an instance and no second copy can be
        /// made outside the class.
        /// </summary>
        private Bms09Service()
        {

        }

        public static Bms09Service GetInstance()
        {
            if (_bms09Service == null)
            {
                lock (Locker)
                {
                    if (_bms09Service == null)
                    {
                        _bms09Service = new Bms09Service();
                    }
                }
            }
            return _bms09Service;
        }

        #endregion

    }
}
