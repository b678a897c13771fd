namespace BmsApplication.Service.Props
{
    /// <summary>
    /// Send state of the last 1363 request, kept in UpGradeModel.BtnStatus.CurStatus.
    /// </summary>
    public enum BLE_1363_STS : ulong
    {
        SEND_OK = 0x01,
    }
}
