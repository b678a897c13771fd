namespace BmsApplication.EnumBus
{
    /// <summary>
    /// The usbType of an UpsDataStart message, numbered as UpgradeUsbTypeEnum: serial 0, CAN 1.
    /// </summary>
    public enum BusDeviceTypeEnum
    {
        SERIAL = 0,
        CAN = 1
    }
}
