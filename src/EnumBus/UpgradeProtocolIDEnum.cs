/*
 * Upgrade protocol identifiers with explicit values zero to three, where DefaultId is zero.
 */
namespace BmsApplication.EnumBus
{
    public enum UpgradeProtocolIDEnum
    {
        DefaultId = 0,
        Drgk01 = 1,
        GartaRix = 2,
        Parallel = 3
    };
}
