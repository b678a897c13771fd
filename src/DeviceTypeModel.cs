/*
 * Keeps one process-wide device type setting, stored as an int and reached through a lazily
 * created shared instance. The nested enum names the values 0, 1 and 2.
 */
using BmsApplication.Model;
using log4net;
using System.IO.Ports;
using static BmsApplication.DeviceTypeModel;

namespace BmsApplication
{
    public class DeviceTypeModel
    {
        //枚举，切换设备类型
        public enum DeviceTypeEnum
        {
            Null = 0,
            SerialEnum,
            CanEnum,
        }

        private static volatile DeviceTypeModel _deviceTypeModel;
        static readonly object Locker = new object();

        public static DeviceTypeModel GetInstance()
        {
            if (_deviceTypeModel == null)
            {
                lock (Locker)
                {
                    // The second null check under the lock stops two threads that both saw null
                    // from each creating an instance. The volatile field makes the finished object
                    // visible to other threads.
                    if (_deviceTypeModel == null) _deviceTypeModel = new DeviceTypeModel();
                }
            }
            return _deviceTypeModel;
        }

        public int DeviceType { get; set; }

        public DeviceTypeModel()
        {
           
        }
    }
}
