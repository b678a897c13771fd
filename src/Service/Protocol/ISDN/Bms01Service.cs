using BmsApplication.Model.BmsScIsdnModel;

namespace BmsApplication.Service.Protocol.ISDN
{
    public class Bms01Service
    {
        #region 内部字段

        private static volatile Bms01Service _bms01Service;
        private static readonly object Locker = new object();

        #endregion


        #region 构造方法

        private Bms01Service()
        {

        }

        public static Bms01Service GetInstance()
        {
            if (_bms01Service == null)
            {
                lock (Locker)
                {
                    if (_bms01Service == null)
                    {
                        _bms01Service = new Bms01Service();
                    }
                }
            }
            return _bms01Service;
        }

        #endregion

        /// <summary>
        /// Reply to CID2 0x01 (GetBmsInfoI). Protocol01Model holds no data fields, so, like the
        /// other replies without a decoder, the shared model is returned as it stands.
        /// </summary>
        public Protocol01Model SM_Response_01_Service(byte[] SM_response)
        {
            return Protocol01Model.GetInstance();
        }
    }
}
