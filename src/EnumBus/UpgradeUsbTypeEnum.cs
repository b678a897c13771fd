/*
 * Two upgrade transport codes, with Serial as zero and Can as one.
 */
namespace BmsApplication.EnumBus
{
    public enum UpgradeUsbTypeEnum
    {
        Serial = 0,
        Can = 1
    };
}
