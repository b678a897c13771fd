namespace BmsApplication.Constant
{
    /// <summary>
    /// States of the upgrade start button kept in UpGradeModel.BtnStatus.CurStatus: Start is the 1
    /// that startUpLoad_btn_Click sets, Finished ends a serial upgrade.
    /// </summary>
    public enum BtnStatus
    {
        Start = 1,
        Finished,
        NotConnect
    }
}
