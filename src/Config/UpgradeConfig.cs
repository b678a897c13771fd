/*
 * Shared static settings for upgrade framing; FrameLength and FrameLengthHex both hold eight.
 */
namespace BmsApplication.Config
{
    public class UpgradeConfig
    {
        public static int SequenceSeat = 1;  //序列计数比较位置 >=1
        public static double FrameLength = 8;  //upgrade数据段内容
        public static byte FrameLengthHex = 0x08;
    }
}
