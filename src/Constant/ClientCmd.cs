namespace BmsApplication.Constant
{
    /// <summary>
    /// CID2 of the upgrade messages sent to the page. CurrentVersion carries the progress of a
    /// transfer, the code BmsUpGrade's serial transfer sends as 2 (UpgradeTypeEnum.UpDateProcessing).
    /// </summary>
    public enum ClientCmd : byte
    {
        CurrentVersion = 0x02
    }
}
