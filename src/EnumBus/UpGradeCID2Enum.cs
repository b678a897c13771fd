namespace BmsApplication.EnumBus
{
    /// <summary>
    /// CID2 of the page's "update" messages, numbered as UpgradeTypeEnum: load the file, then start.
    /// </summary>
    public enum UpGradeCID2Enum : byte
    {
        UpGradeFile = 0x00,
        UpsDataStart = 0x01
    }
}
