namespace BmsApplication.EnumBus
{
    /// <summary>
    /// Command codes sent to the controller. The values must match what the controller expects, so
    /// they must stay unchanged even if members are reordered.
    /// </summary>
    public enum Protocol1363Enum
    {
        // ===command 64 ~127===
        GetBmsInfoI = 0x42,    //"GetBmsInformation."
        GetSwitchStatus = 0x43,    //"GetSwitchStatus."
        GetWarningStatus = 0x44,    //"GetWarningStatus."
        Setting = 0x45,    //"Setting."
        GetSysParamsI = 0x47,    //"GetSystemParamsI"
        SetSysParamsI = 0x49,    //"SetSystemParamsI"
        GetHistoryI = 0x4B,    //"GetHistory"
        GetHistoryWarning = 0x4C,    //"GetHistoryWarning"
        /// <summary>
        /// Here the getter 0x4D is odd and its setter 0x4E even, unlike the 0x80 block.
        /// </summary>
        GetTime = 0x4D,    //"GetTime"
        SetTime = 0x4E,    //"SetTime"
        GetProtocolVer = 0x4F,    //"GetProtocolVer"
        GetSettingStatus = 0x50,    //"GetSettingStatus"
        GetDevManufacturerInfo = 0x51,    //获取设备生产厂家和软硬件的版本信息
        // ===command 128~191===
        GetBasicParams = 0x80,    //获取BMS基本参数报文
        SetBasicParams = 0x81,    //修改BMS基本参数报文
        DataAdjust = 0x82,    //BMS主机校准信息采集端类型、设备、电池数量等校正报文
        OptWarningCnt = 0x83,    //BMS主机告警计数统计报文
        GetRtInfoSnmp = 0x84,    //获取BMS主机版时间、主机网络和有线连接信息
        GetRtInfoRtnSnmp = 0x85,    //删除后如何回传字段并未给出
        GetIpInfoSnmp = 0x86,    //查询BMS主机IP地址
        SetIpInfoSnmp = 0x87,    //设置BMS主机网络配置
        GetMacAddrSnmp = 0x88,    //查询BMS主机MAC地址
        SetMacAddrSnmp = 0x89,    //设置BMS主机MAC地址
        GetExpendParams = 0x8A,    //查询BMS主机扩展功能和是否支持CANBUS方式采集信息
        SetExpendParams = 0x8B,    //设置BMS主机扩展功能和是否支持CANBUS方式采集信息
        GetBatteryId = 0x8C,    //BMS主机获取蓄电池编号报文
        SetBatteryId = 0x8D,    //BMS主机设置蓄电池编号报文
        GetServerAddr = 0x8E,    //获取服务器地址
        SetServerAddr = 0x8F,    //设置服务器地址
        UpDataProgram = 0x90,    //BMS主机程序更新报文
        GetUpDataProgramStatus = 0x91,    //BMS主机程序更新状态报文
        // ===command 160~223===
        ExternModuleOpt = 0xA0,    //查询扩展模块操作记录
        ParamsModuleOpt = 0xB0,    //查询参数功能模块
}
}
