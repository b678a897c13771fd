namespace BmsApplication.Service.Props
{
    /// <summary>
    /// Send state of the last 1363 request, kept in UpGradeModel.BtnStatus.CurStatus; apart from
    /// the upgrade states CurStatus also holds (1 = Start / CanUpGrade, 2, 3), so that a 1363 reply
    /// never reads as the user's start of an upgrade.
    /// </summary>
    public enum BLE_1363_STS : ulong
    {
        SEND_OK = 0x10,
    }
}
