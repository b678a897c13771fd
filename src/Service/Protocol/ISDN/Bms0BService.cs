/*
 * Lazily builds one Bms0BService and returns that same object from every GetInstance call.
 */
namespace BmsApplication.Service.Protocol.ISDN
{
    public class Bms0BService
    {
        #region 内部字段

        private static volatile Bms0BService _bms0BService;
        /// <summary>
        /// Private lock object used only by GetInstance, so code outside the class cannot hold it
        /// and stall creation.
        /// </summary>
        private static readonly object Locker = new object();

        #endregion


        #region 构造方法

        private Bms0BService()
        {

        }

        public static Bms0BService GetInstance()
        {
            if (_bms0BService == null)
            {
                lock (Locker)
                {
                    if (_bms0BService == null)
                    {
                        _bms0BService = new Bms0BService();
                    }
                }
            }
            return _bms0BService;
        }

        #endregion

    }
}
