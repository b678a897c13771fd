/*
 * Enumerates protocol kinds, with values running from zero in declaration order.
 */
namespace BmsApplication.EnumBus
{
    public enum ProtocolNameEnum
    {
        Protocol1363,
        ProtocolNMEA,
        ProtocolISDN,
        ProtocolupGrade,
    };
}
