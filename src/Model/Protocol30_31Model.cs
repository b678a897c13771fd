using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace BmsApplication.Model
{
    /// <summary>
    /// 模块网络
    /// </summary>
    public class ModuleNetworkFunction
    {
        /// <summary>
        /// Wifi阴阳码（4）
        /// </summary>
        public List<string> wifi_mac_list { get; set; }
        /// <summary>
        /// snmp_trap_ADDR_1阴阳码（30）
        /// </summary>
        public List<string> snmp_trap_addr_1_list { get; set; }
        /// <summary>
        /// snmp_trap_ADDR_2 阴阳码（31）
        /// </summary>
        public List<string> snmp_trap_addr_2_list { get; set; }
        /// <summary>
        /// mac阴阳码（33）
        /// </summary>
        public List<string> mac_list { get; set; }
        /// <summary>
        /// 服务器域名阴阳码（34）
        /// </summary>
        public List<string> server_domain_list { get; set; }
        /// <summary>
        /// 服务器域名阴阳码（35）
        /// </summary>
        public List<string> server_port_list { get; set; }
        /// <summary>
        /// IP地址阴阳码（36）
        /// </summary>
        public List<string> ip_addr_list { get; set; }
        /// <summary>
        /// 子网掩码阴阳码（37）
        /// </summary>
        public List<string> subnet_mask_list { get; set; }
        /// <summary>
        /// Unlike the other lists here, this one has no numbered code in its comment.
        /// </summary>
        public List<string> urlList { get; set; }
    }

    /// <summary>
    /// 模块GPS
    /// </summary>
    public class ModuleGpsFunction
    {
        /// <summary>
        /// 经度阴阳码（42）
        /// </summary>
        public List<string> longitude_list { get; set; }
        /// <summary>
        /// 纬度阴阳码（43）
        /// </summary>
        public List<string> latitude_list { get; set; }
    }

    /// <summary>
    /// 模块蓝牙
    /// </summary>
    public class ModuleBluetoothFunction
    {
        /// <summary>
        /// mac列表阴阳码（47）
        /// </summary>
        public List<string> mac_list { get; set; }
        /// <summary>
        /// 蓝牙配对密码列表（48）
        /// </summary>
        public List<string> pass_word_list { get; set; }
    }

    /// <summary>
    /// 模块陀螺仪震动
    /// </summary>
    public class ModuleGyroFunction
    {
        /// <summary>
        /// The constructor of ProtocolA0Model always creates this object, so the flags can be read
        /// without a null check. All flags start false.
        /// </summary>
        public enable_status _enableStatus { get; set; }

        public List<string> gyro_coordinate_list { get; set; }
        /// <summary>
        /// 通讯超时阴阳码（50）
        /// </summary>
        public List<string> communication_timeout_list { get; set; }

        /// <summary>
        /// x轴方向阴阳码（51）
        /// </summary>
        public List<string> x_axis_list { get; set; }

        /// <summary>
        /// These follow x_axis_list in ModuleGyroEnum order (XAxisList, YAxisList, ZAxisList = 4,
        /// 5, 6).
        /// </summary>
        public List<string> y_axis_list { get; set; }
        public List<string> z_axis_list { get; set; }

        /// <summary>
        /// 本机倾斜角度阴阳码（54）
        /// </summary>
        public List<string> slop_angle { get; set; }

        /// <summary>
        /// 本机倾斜超时时间阴阳码（55）
        /// </summary>
        public List<string> slop_angle_time_out { get; set; }
    }

    /// <summary>
    /// These are plain public fields rather than properties. The 0x.. values in the field comments
    /// give each flag's bit weight. clear_anti_theft_flag has no bit given.
    /// </summary>
    public class enable_status
    {
        /// <summary>
        /// 清除防盗
        /// </summary>
        public bool clear_anti_theft_flag;
        /// <summary>
        /// 0x01：通信防盗功能使能标志位
        /// </summary>
        public bool communication_anti_theft_bit;

        /// <summary>
        /// 0x02：物理防盗功能使能标志位
        /// </summary>
        public bool physical_anti_theft_bit;
        /// <summary>
        /// 0x04：充电激活功能使能标志位
        /// </summary>
        public bool charging_activated_bit;
        /// <summary>
        /// 0x08：休眠电压防盗功能使能标志位
        /// </summary>
        public bool sleep_voltage_anti_theft_bit;
    }
}
