namespace BmsApplication.Enum1363
{
    /// <summary>
    /// Bits of BmsUpGrade.status; UPGRADE is the bit set while an upgrade is running (UpDating).
    /// </summary>
    public enum PROTOCOL_STS : ulong
    {
        UPGRADE = 0x04,
    }
}
