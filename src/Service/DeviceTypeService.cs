using BmsApplication.Util;
using log4net;

namespace BmsApplication.Service
{
    /// <summary>
    /// Reads and sets the bus the requests go out on, kept in DeviceTypeModel: 0 none, 1 serial,
    /// 2 CAN (the values of DeviceTypeModel.DeviceTypeEnum).
    /// </summary>
    public static class DeviceTypeService
    {
        private static readonly ILog logger = LogUtil.GetLogInstance(typeof(DeviceTypeService));

        public static int GetDeviceType()
        {
            return DeviceTypeModel.GetInstance().DeviceType;
        }

        public static void SetDeviceType(DeviceTypeModel.DeviceTypeEnum deviceType)
        {
            logger.Info("DeviceType: " + deviceType);
            DeviceTypeModel.GetInstance().DeviceType = (int)deviceType;
        }
    }
}
