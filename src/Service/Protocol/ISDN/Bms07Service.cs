/*
 * Lazily creates one shared Bms07Service on the first GetInstance call and returns that same
 * object afterwards.
 */
namespace BmsApplication.Service.Protocol.ISDN
{
    public class Bms07Service
    {
        #region 内部字段

        private static volatile Bms07Service _bms07Service;
        private static readonly object Locker = new object();

        #endregion


        #region 构造方法

        private Bms07Service()
        {

        }

        public static Bms07Service GetInstance()
        {
            if (_bms07Service == null)
            {
                lock (Locker)
                {
                    // Checked again under the lock, because another thread may have created the
                    // instance while this one waited.
                    if (_bms07Service == null)
                    {
                        _bms07Service = new Bms07Service();
                    }
                }
            }
            return _bms07Service;
        }

        #endregion

    }
}
