/*
 * Two lazily created singletons for NMEA data. BmsSc_NMEA_Model carries only a command code enum.
 * NMEA_GPINF_Model holds the request shape, a Response whose fields are all strings, a result
 * flag, CID2, and two static tables that map status code strings to display text. Each GetInstance
 * uses double-checked locking on a volatile static field, so concurrent first calls through it
 * create only one instance.
 */
using System.Collections.Generic;

namespace BmsApplication.Model.NMEA
{
    public class BmsSc_NMEA_Model
    {
        /// <summary>
        ///  双重锁解决对象线程安全问题
        /// </summary>
        private static readonly object Locker = new object();
        public enum NMEA
        { 
            /// <summary>
            /// The only member of the enum; its value 0x40 fits in one byte, like the CID fields of
            /// the request objects.
            /// </summary>
            GPREAD = 0x40,
        }
        #region 公共方法
        /// <summary>
        /// The first null test skips the lock once the instance exists. The second test, made under
        /// Locker, stops two threads that both passed the first test from each creating an
        /// instance.
        /// </summary>
        public static BmsSc_NMEA_Model GetInstance()
        {
            if (_bmsScNmeaModel == null)
            {
                lock (Locker)
                {

                    if (_bmsScNmeaModel == null)
                    {
                        _bmsScNmeaModel = new BmsSc_NMEA_Model();
                    }
                }
            }

            return _bmsScNmeaModel;
        }
        #endregion

        /// <summary>
        /// Marked volatile so a thread that reads it outside the lock sees a fully assigned
        /// reference.
        /// </summary>
        private static volatile BmsSc_NMEA_Model _bmsScNmeaModel;
        /// <summary>
        /// The constructor is public, so new BmsSc_NMEA_Model() makes an object separate from the
        /// one GetInstance returns.
        /// </summary>
        public BmsSc_NMEA_Model() { }
    }

    public class NMEA_GPINF_Model
    {
        /// <summary>
        ///  双重锁解决对象线程安全问题
        /// </summary>
        private static readonly object Locker = new object();

        #region 请求、响应对象封装类
        public class CommandInfo
        {
            public string commandType { get; set; }
        }
        /// <summary>
        /// Request envelope: header bytes plus a nested CommandInfo that carries the command type
        /// as a string.
        /// </summary>
        public class RootObject
        {
            public string Protocol { get; set; }
            public byte VER { get; set; }
            public byte ADR { get; set; }
            public byte CID1 { get; set; }
            public byte CID2 { get; set; }
            public CommandInfo commandInfo { get; set; }
        }
        /// <summary>
        /// Every reading, including longitude, latitude, speed and mile, is kept as text, so any
        /// numeric use needs parsing by the caller.
        /// </summary>
        public class Response
        {
            public string version { get; set; }
            public string IMEI { get; set; }
            public string ICCID { get; set; }
            public string CSQ { get; set; }
            public string QENG { get; set; }
            public string GPS_status { get; set; }
            public string GPS_locate_status { get; set; }
            public string GPS_location_accuracy { get; set; }
            public string longitude { get; set; }
            public string latitude { get; set; }
            public string time { get; set; }
            public string speed { get; set; }
            public string mile { get; set; }
        }
        #endregion

        #region 公共方法
        public static NMEA_GPINF_Model GetInstance()
        {
            if (_nmeaGpinfModel == null)
            {
                lock (Locker)
                {

                    if (_nmeaGpinfModel == null)
                    {
                        _nmeaGpinfModel = new NMEA_GPINF_Model();
                    }
                }
            }

            return _nmeaGpinfModel;
        }
        #endregion
        public string Protocol { get; set; }
        public bool Result { get; set; }
        public byte CID2 { get; set; }
        /// <summary>
        /// Keys are the code strings "0" through "5". Indexing with any other key throws
        /// KeyNotFoundException, and TryGetValue avoids that.
        /// </summary>
        public static readonly Dictionary<string, string> GPRS_status = new Dictionary<string, string>
        {
            { "0", "上电检测" },
            { "1", "SIM卡在位" },
            { "2", "注册网络" },
            { "3", "激活网络" },
            { "4", "TCP连接" },
            { "5", "服务器连接" }
        };
        /// <summary>
        /// Codes "1" to "4" give the east/west and north/south pairs, "5" gives the not-located
        /// label, and "0" maps to an empty string.
        /// </summary>
        public static readonly Dictionary<string, string> GPRS_LocateStatus = new Dictionary<string, string>
        {
            { "0", "" },
            { "1", "E/N" },
            { "2", "E/S" },
            { "3", "W/N" },
            { "4", "W/S" },
            { "5", "未定位" }
        };
        public Response response { get; set; }
        private static volatile NMEA_GPINF_Model _nmeaGpinfModel;
        /// <summary>
        /// Creating the Response here means a new instance never starts with a null response,
        /// although the setter can still replace it.
        /// </summary>
        public NMEA_GPINF_Model()
        {
            response = new Response();
        } 
    }
}
