/*
 * Upgrade stage codes with explicit values: OpenBinFile zero, StartUpDate one, UpDateProcessing
 * two.
 */
namespace BmsApplication.EnumBus
{
    public enum UpgradeTypeEnum
    {
        OpenBinFile = 0,
        StartUpDate = 0x01,
        UpDateProcessing = 0x02
    };
}
