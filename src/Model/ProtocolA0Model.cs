/*
 * Describes module read requests and the shared state that holds their answers. Nested enums
 * number the modules (network, GPS, Bluetooth, gyro), and each module's functions from 1.
 * CommandInfo pairs a module byte with an int array of function codes inside a RootObject header.
 * GetInstance returns one lazily created ProtocolA0Model whose properties keep the protocol name,
 * result, address, RTN, command bytes, function list and four module objects. Its constructor
 * gives every list of those module objects an empty list, so all callers of GetInstance read and
 * write the same lists.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BmsApplication.Model
{
    public class ProtocolA0Model
    {
        //枚举	模块
        public enum ModuleEnum
        {
            //网络
            ModuleNetwork = 1,
            //GPS
            ModuleGps,
            //蓝牙
            ModuleBluetooth,
            //陀螺仪/震动
            ModuleGyro
        }

        //枚举	网络模块功能
        public enum ModuleNetworkEnum
        {
            //wifi mac list
            WifiMacList = 1,
            //Snmp Trap ADDR 1
            SnmpTrapAddr1List,
            //Snmp Trap ADDR 2
            SnmpTrapAddr2List,
            //模块mac地址
            MacList,
            //服务器域名
            ServerIpList,
            //服务器端口
            ServerPortList,
            //IP地址
            IpAddrList,
            //子网掩码
            SubnetMaskList,
            //网关
            GatewayList,
            //URL
            UrlList
        }
      
        //枚举	蓝牙设置
        public enum ModuleBluetoothEnum
        {
            //MAC
            MacList = 1,
            //蓝牙配对密码
            PassWordList
        }

        //枚举	陀螺仪/震动
        public enum ModuleGyroEnum
        {
            //陀螺仪使能状态
            EnableStatus =1,
            //陀螺仪坐标系
            GyroCoordinateList,
            //通信超时时间
            CommunicationTimeoutList,
            //X轴方向
            XAxisList,
            //Y轴方向
            YAxisList,
            //Z轴方向
            ZAxisList,
            //倾斜角度阈值
            SlopAngle,
            //本机倾斜报警超时时长
            SlopAngleTimeOut,
            /// <summary>
            /// Takes the value 9 implicitly, one after SlopAngleTimeOut at 8, because EnableStatus
            /// is the only member given an explicit value.
            /// </summary>
            OptPassWord
        }
        //枚举	GPS/基站
        public enum ModuleGpsEnum
        {
            /// <summary>
            /// Starting at 1 makes LatitudeList 2, in line with the other module enums here, none
            /// of which has a member equal to 0.
            /// </summary>
            LongitudeList = 1,
            LatitudeList
        }

        //	向模块读取 保留字中的设备防盗设置相关功能
        public class CommandInfo
        {
            public byte commandGroup { get; set; }
            public byte operation { get; set; }
            public byte module { get; set; }
            /// <summary>
            /// An int array rather than a single byte, so one request can name several function
            /// codes of the chosen module at once.
            /// </summary>
            public int[] function { get; set; }
        }

        // 	向模块读取 保留字中的设备防盗设置相关功能
        public class RootObject
        {
            public string Protocol { get; set; }
            public byte VER { get; set; }
            public byte ADR { get; set; }
            public byte CID1 { get; set; }
            public byte CID2 { get; set; }

            public CommandInfo commandInfo { get; set; }
        }

        //单例模式
        private static volatile ProtocolA0Model _protocolA0Model;
        /// <summary>
        /// Double-checked locking: the unlocked null test avoids the lock after creation, and the
        /// second test inside the lock keeps two racing threads from both constructing. Because the
        /// field is volatile, the first test sees a fully written reference.
        /// </summary>
        public static ProtocolA0Model GetInstance()
        {
            if (_protocolA0Model == null)
            {
                lock (Locker)
                {
                    if (_protocolA0Model == null)
                    {
                        _protocolA0Model = new ProtocolA0Model();
                    }
                }
            }
            return _protocolA0Model;
        }
        private static readonly object Locker = new object();



        public string Protocol { get; set; }
        //Result即true或false,本项目随机设为true
        public bool Result { get; set; }
        public string Cid2 { get; set; }
        public int Addr { get; set; }
        //RTN是Bms有没有应答
        public string RTN { get; set; }
        public byte commandGroup { get; set; }
        public byte operation { get; set; }
        public byte module { get; set; }

        /// <summary>
        /// 功能存储变量列表 文件名 数组下标 对应枚举
        /// </summary>
        public List<int> function { get; set; }

        /// <summary>
        /// All four are assigned by the constructor, so none is null on a new instance. Replacing
        /// one through the shared instance replaces it for every GetInstance caller.
        /// </summary>
        public ModuleNetworkFunction NetworkFunction { get; set; }
        public ModuleGpsFunction GpsFunction { get; set; }
        public ModuleBluetoothFunction BluetoothFunction { get; set; }
        public ModuleGyroFunction GyroFunction { get; set; }


        public ProtocolA0Model()
        {
            //页面跳转时有些字段用不到，需要实例化
            ModuleNetworkFunction moduleNetworkFunction = new ModuleNetworkFunction();
            moduleNetworkFunction.wifi_mac_list = new List<string>();
            moduleNetworkFunction.snmp_trap_addr_1_list = new List<string>();
            moduleNetworkFunction.snmp_trap_addr_2_list = new List<string>();
            moduleNetworkFunction.mac_list = new List<string>();
            moduleNetworkFunction.server_domain_list = new List<string>();
            moduleNetworkFunction.server_port_list = new List<string>();
            moduleNetworkFunction.ip_addr_list = new List<string>();
            moduleNetworkFunction.subnet_mask_list = new List<string>();
            moduleNetworkFunction.urlList = new List<string>();
            // Assigned only after all nine lists exist, so NetworkFunction is never exposed by
            // this constructor with a null list inside it.
            NetworkFunction = moduleNetworkFunction;

            ModuleGpsFunction moduleGpsFunction = new ModuleGpsFunction();
            moduleGpsFunction.longitude_list = new List<string>();
            moduleGpsFunction.latitude_list = new List<string>();
            GpsFunction = moduleGpsFunction;

            ModuleBluetoothFunction moduleBluetoothFunction = new ModuleBluetoothFunction();
            moduleBluetoothFunction.mac_list = new List<string>();
            moduleBluetoothFunction.pass_word_list = new List<string>();
            BluetoothFunction = moduleBluetoothFunction;


            ModuleGyroFunction moduleGyroFunction = new ModuleGyroFunction();
            // enable_status holds plain bool fields, so the new object starts with all five flags
            // false, clear_anti_theft_flag included.
            moduleGyroFunction._enableStatus = new enable_status();
            moduleGyroFunction.gyro_coordinate_list = new List<string>();
            moduleGyroFunction.communication_timeout_list = new List<string>();
            moduleGyroFunction.x_axis_list = new List<string>();
            moduleGyroFunction.y_axis_list = new List<string>();
            moduleGyroFunction.z_axis_list = new List<string>();
            moduleGyroFunction.slop_angle = new List<string>();
            moduleGyroFunction.slop_angle_time_out = new List<string>();
            GyroFunction = moduleGyroFunction;

        }
    }
}
