/*
 * Mutable static flags that choose which traffic gets logged: serial send and receive start on,
 * while network, database logging and protocol parsing start off.
 */
namespace BmsApplication.Config
{
    public class MonitorConfig
    {
        //网口报文日志输出
        public static bool webRxLogEnable = false;
        public static bool webTxLogEnable = false;

        //串口报文日志输出
        public static bool serialTxLogEnable = true;
        public static bool serialRxLogEnable = true;

        //数据库报文日志输出
        public static bool sqlLogEnable = false;

        //串口协议解析，默认关闭, A5协议
        public static bool serialProtocolParseEnable = false;
    }
}
