/*
 * Encodes and decodes A0 extended-module commands for network, GPS, Bluetooth and gyro settings.
 * ExternModuleOperation turns a RootObject into a payload of command group, operation and module,
 * lets a per-module parse helper append the module's id, length and data, transmits it and returns
 * the shared ProtocolA0Model as JSON. SM_Response_A0_Service reads the reply header at fixed
 * offsets and hands the rest to a per-module decoder that refills that model's lists and, for
 * network and gyro, its function list. All results live on the ProtocolA0Model singleton, so each
 * reply overwrites the previous one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BmsApplication.Model;
using BmsApplication.Util;

namespace BmsApplication.Service.Protocol.Protocol1363
{
    public class BmsA0Service
    {
        // Singleton instance for BmsA0Service
        private static volatile BmsA0Service _bmsA0Service;
        /// <summary>
        /// The volatile field makes the unlocked null check see a fully built instance, and the
        /// locked re-check keeps two first callers from creating two.
        /// </summary>
        public static BmsA0Service GetInstance()
        {
            if (_bmsA0Service == null)
            {
                lock (Locker)
                {
                    if (_bmsA0Service == null)
                    {
                        _bmsA0Service = new BmsA0Service();
                    }
                }
            }
            return _bmsA0Service;
        }
        private static readonly Object Locker = new Object();
        private BmsA0Service()
        {

        }
        private static readonly log4net.ILog logger = LogUtil.GetLogInstance(typeof(BmsA0Service));
        /// <summary>
        /// Holds only the command group byte, while ExternModuleOperation builds the full A0
        /// request itself.
        /// </summary>
        public static byte[] SU_sent_A0_Service(byte commandGroup)
        {
            return new byte[] {commandGroup};
        }

        private static byte[] _ModuleNetworkFunction()
        {
            return null;
        }

        /// <summary>
        /// Appends one network setting to commandInfo from function laid out as [id, len, data...].
        /// Every element added must be a byte, because ExternModuleOperation converts the list with
        /// ToArray(typeof(byte)).
        /// </summary>
        private static void _ModuleNetworkParse(int[] function,byte operation, ArrayList commandInfo)
        {

            
            byte id = (byte) function[0];//RF
            byte len = (byte) function[1];//length of data to set
            switch (id)
            {
                case 1://wifi mac
                case 2://snmp trap addr1
                case 3://snmp trap addr2
                case 4://mac
                case 5://server domain
                    commandInfo.Add(id);
                    commandInfo.Add(len);
                    const int startCommandIdxNet = 2;//command data begin
                    // Copies function[2] through function[len + 1], and each int is cast to byte,
                    // so 300 becomes 44. A function with fewer than len + 2 entries throws.
                    for (int i = startCommandIdxNet; i < len + startCommandIdxNet; i++)
                    {
                        commandInfo.Add((byte)function[i]);
                    }
                    break;
                case 6://server port
                    commandInfo.Add(id);
                    commandInfo.Add(len);
                    // On a set the port is sent high byte first, so 8080 (0x1F90) becomes 0x1F,
                    // 0x90. A get sends only id and len.
                    if (operation == 2)//set operation
                    {
                        commandInfo.Add((byte)((function[2] >> 8) & 0xff));
                        commandInfo.Add((byte)((function[2]) & 0xff));
                    }
                    break;
                case 7://ip addr
                case 8://subnet_mask
                case 9://urlList
                case 10://white url list
                    commandInfo.Add(id);
                    commandInfo.Add(len);
                    const int startCommandIdxNet2 = 2;//command data begin
                    for (int i = startCommandIdxNet2; i < len + startCommandIdxNet2; i++) 
                    {
                        commandInfo.Add((byte)function[i]);
                    }
                    break;
                // An unknown id is only logged, so the request carries nothing after the module
                // byte.
                default:
                    logger.Info("There is not module id matched!");
                    break;
            }
        }
        /// <summary>
        /// Ids 1 and 2 append nothing, so a GPS request carries only the group, operation and
        /// module bytes, and any other id is logged.
        /// </summary>
        private static void _ModuleGpsParse(int[] function, byte operation, ArrayList commandInfo)
        {
            byte id = (byte)function[0];//RF
            switch (id)
            { 
                case 1://longitude
                case 2://latitude
                    break;
                 default:
                    logger.Info("There is not module id matched!");
                    break;
            }
        }
        /// <summary>
        /// As with GPS, Bluetooth ids 1 and 2 add no bytes to commandInfo.
        /// </summary>
        private static void _ModuleBluetoothParse(int[] function, byte operation, ArrayList commandInfo)
        {
            byte id = (byte)function[0];//RF
            switch (id)
            {
                 case 1://mac
                 case 2://pass_word
                    break;
                 default:
                    logger.Info("There is not module id matched!");
                    break;
            }
        }
        /// <summary>
        /// Appends one gyro setting, where len is the number of values after [id, len] in function.
        /// For most ids the length byte on the wire counts bytes and is derived from len.
        /// </summary>
        private static void _ModuleGyroParse(int[] function, byte operation, ArrayList commandInfo)
        {
            byte id = (byte) function[0];//RF 
            byte len = (byte) function[1];//length of data to set
            var commonForData = 2;
            switch (id)//First add id ,then add len
            {
                case 1://gyro_seneitive
                    {
                        // On a get, sensitivity sends id, len * 2, the len values and a trailing
                        // zero, and on a set it sends id, len and the values. For function [1, 2,
                        // 5, 9], a get gives 1, 4, 5, 9, 0 and a set gives 1, 2, 5, 9.
                        if (operation == 1)//get
                        {
                            commandInfo.Add(id);
                            commandInfo.Add((byte) (len*2));
                            commonForData = 2;
                            for (var i = commonForData; i < len + commonForData; i++)
                            {
                                commandInfo.Add((byte) function[i]);
                            }
                            commandInfo.Add((byte) 0);
                            
                        }
                        else //set
                        {
                            commandInfo.Add(id);
                            commandInfo.Add(len);
                            for (var i = 2; i < len + 2; i++)//relative
                            {
                                commandInfo.Add((byte) function[i]);
                            }
                        }
                        break;
                    }
                case 2://gyro coordinate
                case 3://communication_timeout
                case 4://x axis
                case 5://y axis
                case 6://z axis
                case 7://slop angle
                case 8://SLOP_ANGLE_TIME_OUT
                    {
                        commandInfo.Add(id);
                        // Each value takes two bytes on the wire, so the length byte is len * 2,
                        // and len 3 sends 6.
                        commandInfo.Add((byte) (len*2));
                        if (operation == 1)//get
                        {
                            // commonForData is still 2 here, so a get copies the len values, each
                            // truncated to one byte.
                            for (var i = 2; i < len + commonForData; i++)
                            {
                                commandInfo.Add((byte) function[i]);
                            }
                           
                        }
                        else //set
                        {
                            commonForData = 2;
                            for (var i = commonForData; i < len + commonForData; i++)
                            {
                                // Int16ToHex8 splits each value into two bytes, appended in the
                                // order it returns them.
                                byte[] hexInt = ConvertUtil.Int16ToHex8(function[i]);//set int to byte
                                commandInfo.Add(hexInt[0]);
                                commandInfo.Add(hexInt[1]);
                            }
                        }
                        break;
                    }
                case 9://gyro id
                {
                    commandInfo.Add(id);
                    // The length byte is len * 6 whatever the digit count. The id is the ASCII
                    // decimal text of function[2], so 4521 adds the four bytes of "4521".
                    commandInfo.Add((byte) (len*6));
                    var gyroIdByte = Encoding.ASCII.GetBytes(function[2].ToString());//Encodeing character,Converts a string to an array of bytes.
                    for (var i = 0; i < gyroIdByte.Length; i++)
                    {
                        commandInfo.Add(gyroIdByte[i]);
                    }
                    break;
                }
                default:
                    logger.Info("There is not module id matched!");
                    break;
            }
        }
        /// <summary>
        /// function must hold at least two entries, or reading function[0] and function[1] throws
        /// before anything is sent.
        /// </summary>
        public static string ExternModuleOperation(string protocol, byte ver, byte adr, byte cid1, byte cid2, ProtocolA0Model.RootObject root)
        {
            byte operation = root.commandInfo.operation;
            byte module = root.commandInfo.module;
            byte commandGroup = root.commandInfo.commandGroup;
            int[] function = root.commandInfo.function;
            var function0 = function[0];
            var function1 = function[1];
            ArrayList commandInfo = new ArrayList();
            // commandGroup, operation and module are bytes, so they box as bytes and satisfy the
            // later ToArray(typeof(byte)).
            commandInfo.Add(commandGroup);
            commandInfo.Add(operation);//operation
            commandInfo.Add(module);
            switch (module)
            {
                case (byte)ProtocolA0Model.ModuleEnum.ModuleNetwork://network 
                    _ModuleNetworkParse(function, operation, commandInfo);
                    break;
                case (byte)ProtocolA0Model.ModuleEnum.ModuleGps://gps
                   _ModuleGpsParse(function, operation, commandInfo);
                    break;
                case (byte)ProtocolA0Model.ModuleEnum.ModuleBluetooth://bluetooth
                    _ModuleBluetoothParse(function, operation, commandInfo);
                    break;
                case (byte)ProtocolA0Model.ModuleEnum.ModuleGyro://gyro
                    _ModuleGyroParse(function, operation, commandInfo);
                    break;
                // An unmatched module is only logged, and the three header bytes are still sent.
                default:
                    logger.Info("There is not module id matched!");
                    break;

            }

            // ToArray(typeof(byte)) needs every element to be a boxed byte, and a boxed int would
            // throw InvalidCastException, which is why every Add in the helpers casts to byte.
            bool rs = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2, commandInfo.ToArray(typeof(byte)) as byte[]);
            // Protocol, address and result are written to the shared model even when the send
            // fails. On success the JSON carries these plus whatever the last parsed reply left on
            // the model.
            ProtocolA0Model.GetInstance().Protocol = "1363";
            ProtocolA0Model.GetInstance().Addr = adr;
            ProtocolA0Model.GetInstance().Result = rs;
            if (!rs)
            {
                return null;
            }
            return JSONUtil.Convert2Json(ProtocolA0Model.GetInstance());
        }

        /// <summary>
        /// Decodes a network reply starting at the module's id byte, which is followed by a length
        /// byte and then len data bytes. Each case clears its list and stores every byte as a
        /// decimal string, so 0x0A and 0xFF become "10" and "255". function is rebuilt as [id, len,
        /// values...] and replaces instance.function at the end, even for an unknown id.
        /// </summary>
        private static void _ModuleNetwork(byte[] rep, int idx)//all the module return byte stream
        {
            var instance = ProtocolA0Model.GetInstance();
            List<int> function = new List<int>();

            byte idNetwork = rep[idx++];//RF
            function.Add(idNetwork);
            byte len = rep[idx++];//Length Of Data Which Want To Set
            function.Add(len);
            byte cacheLocal = 0;
            switch (idNetwork)
            {
                case 1://wifi mac
                    instance.NetworkFunction.wifi_mac_list.Clear();
                        for (var i = 0; i < len; i++)
                        {
                            cacheLocal = rep[idx++];
                            instance.NetworkFunction.wifi_mac_list.Add(cacheLocal.ToString());
                            function.Add(cacheLocal);
                        }
                    break;
                case 2://snmp trap addr1
                    instance.NetworkFunction.snmp_trap_addr_1_list.Clear();
                    for (var i = 0; i < len; i++)
                    {
                        cacheLocal = rep[idx++];
                        instance.NetworkFunction.snmp_trap_addr_1_list.Add(cacheLocal.ToString());
                        function.Add(cacheLocal);
                    }
                    break;
                case 3://snmp trap addr2
                    instance.NetworkFunction.snmp_trap_addr_2_list.Clear();
                    for (var i = 0; i < len; i++)
                    {
                        cacheLocal = rep[idx++];
                        instance.NetworkFunction.snmp_trap_addr_2_list.Add(cacheLocal.ToString());
                        function.Add(cacheLocal);
                    }
                    break;
                case 4://mac
                    instance.NetworkFunction.mac_list.Clear();
                    for (var i = 0; i < len; i++)
                    {
                        cacheLocal = rep[idx++];
                        instance.NetworkFunction.mac_list.Add(cacheLocal.ToString());
                        function.Add(cacheLocal);
                    }
                    break;
                case 5://server domain
                    instance.NetworkFunction.server_domain_list.Clear();
                    for (var i = 0; i < len; i++)
                    {
                        cacheLocal = rep[idx++];
                        instance.NetworkFunction.server_domain_list.Add(cacheLocal.ToString());
                        function.Add(cacheLocal);
                    }
                    break;
                case 6://server port
                    instance.NetworkFunction.server_port_list.Clear();
                    // The port is always two bytes whatever len says. C# evaluates arguments left
                    // to right, so the first byte read becomes the first argument of Hex8toUint10.
                    var sp = ConvertUtil.Hex8toUint10(rep[idx++], rep[idx++]);
                    instance.NetworkFunction.server_port_list.Add(sp.ToString());
                    function.Add(sp);
                    break;
                case 7://ip addr
                    instance.NetworkFunction.ip_addr_list.Clear();
                    for (var i = 0; i < len; i++)
                    {
                        cacheLocal = rep[idx++];
                        instance.NetworkFunction.ip_addr_list.Add(cacheLocal.ToString());
                        function.Add(cacheLocal);
                    }
                    break;
                case 8://subnet_mask
                    instance.NetworkFunction.subnet_mask_list.Clear();
                    for (var i = 0; i < len; i++)
                    {
                        cacheLocal = rep[idx++];
                        instance.NetworkFunction.subnet_mask_list.Add(cacheLocal.ToString());
                        function.Add(cacheLocal);
                    }
                    break;
                case 9://urlList
                    instance.NetworkFunction.urlList.Clear();
                    for (var i = 0; i < len; i++)
                    {
                        cacheLocal = rep[idx++];
                        instance.NetworkFunction.urlList.Add(cacheLocal.ToString());
                        function.Add(cacheLocal);
                    }
                    break;
                case 10://white url list
                    // White URLs go into urlList, the same list case 9 fills, so the model keeps
                    // whichever of the two was decoded last.
                    instance.NetworkFunction.urlList.Clear();
                    // SM_Response_A0_Service sets instance.operation before calling this decoder,
                    // so the get/set branch follows the current reply.
                    if (instance.operation == 1)// get value
                    {
                        int keptCount = 0;
                        for (var i = 0; i < len; i++)
                        {
                            cacheLocal = rep[idx++];
                            if (cacheLocal != 0)
                            {
                                instance.NetworkFunction.urlList.Add(cacheLocal.ToString());
                                function.Add(cacheLocal);
                                keptCount++;
                            }
                        }
                        // On a get, zero bytes are dropped and function[1] becomes the kept count.
                        // len 5 with bytes 3, 0, 7, 0, 0 leaves "3", "7" in the list and function
                        // [10, 2, 3, 7].
                        function[1] = keptCount;
                    }
                    else//set
                    {
                        for (var i = 0; i < len; i++)
                        {
                            cacheLocal = rep[idx++];
                            instance.NetworkFunction.urlList.Add(cacheLocal.ToString());
                            function.Add(cacheLocal);
                        }
                    }
                    break;
                default:
                    logger.Info("There is not module id matched!");
                    break;

            }
            instance.function = function;
        }
        /// <summary>
        /// GPS and Bluetooth lists are cleared before filling, as the network lists are. They
        /// leave instance.function untouched.
        /// </summary>
        private static void _ModuleGps(byte[] rep, int idx)
        {
            ProtocolA0Model instance = ProtocolA0Model.GetInstance();

            byte idGps = rep[idx++];//#0 -module1 ID ,0x02 for GPS (1,length of data,data0,data1,…)
            byte lenGps = rep[idx++];//# Length Of Data Which Want To Set

            // Each of the lenGps bytes after id and length is stored as its decimal string. Other
            // ids read nothing past those two bytes.
            switch (idGps)
                {
                    case 1://longitude
                        instance.GpsFunction.longitude_list.Clear();
                        for (var i = 0; i < lenGps; i++)
                        {
                            instance.GpsFunction.longitude_list.Add(rep[idx++].ToString());
                        }
                        break;
                    case 2://latitude
                        instance.GpsFunction.latitude_list.Clear();
                        for (var i = 0; i < lenGps; i++)
                        {
                            instance.GpsFunction.latitude_list.Add(rep[idx++].ToString());
                        }
                        break;
                    default:
                        logger.Info("There is not module id matched!");
                        break;
                }
        }
        private static void _ModuleBluetooth(byte[] rep, int idx)
        {
            ProtocolA0Model instance = ProtocolA0Model.GetInstance();

            byte idBluetooth = rep[idx++];//#0 -module1 ID ,0x03 for bluetooth
            byte lenBluetooth = rep[idx++];// # Length Of Data Which Want To Set

            // Each of the lenBluetooth bytes becomes a decimal string in the matching list, and
            // other ids read nothing further.
            switch (idBluetooth)
            {
                case 1://mac
                    instance.BluetoothFunction.mac_list.Clear();
                    for (var i = 0; i < lenBluetooth; i++)
                    {
                        instance.BluetoothFunction.mac_list.Add(rep[idx++].ToString());
                    }
                    break;
                case 2://pass_word
                    instance.BluetoothFunction.pass_word_list.Clear();
                    for (var i = 0; i < lenBluetooth; i++)
                    {
                        instance.BluetoothFunction.pass_word_list.Add(rep[idx++].ToString());
                    }
                    break;
                default:
                    logger.Info("There is not module id matched!");
                    break;
            }
        }
        /// <summary>
        /// Reads two bytes at idx as one value, splits it with HexOneSeat at width 16, and sets
        /// five flags on the model's shared _enableStatus from entries 0 to 4 being 1. It appends
        /// entries 0 to 5 to function, so HexOneSeat's result must hold at least six. idx is passed
        /// by value, so the caller must advance its own index by two.
        /// </summary>
        public static enable_status _EnableStatus(byte[] rep, int idx, List<int> function)
        {
            byte[] data = { rep[idx++], rep[idx++] };
            int[] dataInt = ConvertUtil.HexOneSeat(ConvertUtil.Hex8toUint10(data[0], data[1]), 16);
            var enableStatus = ProtocolA0Model.GetInstance().GyroFunction._enableStatus;
            enableStatus.clear_anti_theft_flag = (dataInt[0] == 1);
            enableStatus.communication_anti_theft_bit = (dataInt[1] == 1);
            enableStatus.physical_anti_theft_bit = (dataInt[2] == 1);
            enableStatus.charging_activated_bit = (dataInt[3] == 1);
            enableStatus.sleep_voltage_anti_theft_bit = (dataInt[4] == 1);
            function.Add(dataInt[0]);
            function.Add(dataInt[1]);
            function.Add(dataInt[2]);
            function.Add(dataInt[3]);
            function.Add(dataInt[4]);
            function.Add(dataInt[5]);
            return enableStatus;
        }
        /// <summary>
        /// Decodes a gyro reply from idx: id, byte length, then data. function[1] holds lenGyro /
        /// 2, turning the byte count back into a value count (6 bytes give 3), which mirrors the
        /// len * 2 sent in requests.
        /// </summary>
        private static void _ModuleGyro(byte[] rep, int idx)
        {
            var instance = ProtocolA0Model.GetInstance();
            List<int> function = new List<int>();

            byte idGyro = rep[idx++];//# 0 the module 4 id 
            function.Add(idGyro);
            byte lenGyro = rep[idx++];
            function.Add(lenGyro / 2);
            switch (idGyro)
            {
                case 1://gyro sensivitive
                    // Sensitivity bytes go only into function, one entry per byte, and no model
                    // list is updated.
                    for (var i = 0; i < lenGyro; i++)
                    {
                        function.Add(rep[idx++]);
                    }
                    break;
                case 2://gyro coordinate
                    instance.GyroFunction.gyro_coordinate_list.Clear();
                    // Two bytes make one value, low byte first. The first byte read is held in
                    // lowByte and passed as the second argument of Hex8Combine, and a length of 6
                    // yields three values.
                    for (var i = 0; i < lenGyro; i += 2)
                    {
                        byte lowByte = rep[idx++];
                        var coor = ConvertUtil.Hex8Combine(rep[idx++], lowByte);
                        instance.GyroFunction.gyro_coordinate_list.Add(coor.ToString());
                        function.Add(coor);
                    }
                    break;
                case 3://communication_timeout
                    instance.GyroFunction.communication_timeout_list.Clear();
                    for (var i = 0; i < lenGyro; i += 2)
                    {
                        byte lowByte = rep[idx++];
                        var comTimes = ConvertUtil.Hex8Combine(rep[idx++], lowByte);
                        instance.GyroFunction.communication_timeout_list.Add(comTimes.ToString());
                        function.Add(comTimes);
                    }
                    break;
                case 4://x axis
                    instance.GyroFunction.x_axis_list.Clear();
                    for (var i = 0; i < lenGyro; i += 2)
                    {
                        byte lowByte = rep[idx++];
                        var xAxis = ConvertUtil.Hex8Combine(rep[idx++], lowByte);
                        instance.GyroFunction.x_axis_list.Add(xAxis.ToString());
                        function.Add(xAxis);
                    }
                    break;
                case 5://y axis
                    instance.GyroFunction.y_axis_list.Clear();
                    for (var i = 0; i < lenGyro; i += 2)
                    {
                        byte lowByte = rep[idx++];
                        var yAxis = ConvertUtil.Hex8Combine(rep[idx++], lowByte);
                        instance.GyroFunction.y_axis_list.Add(yAxis.ToString());
                        function.Add(yAxis);
                    }
                    break;
                case 6://z axis
                    instance.GyroFunction.z_axis_list.Clear();
                    for (var i = 0; i < lenGyro; i += 2)
                    {
                        byte lowByte = rep[idx++];
                        var zAxis = ConvertUtil.Hex8Combine(rep[idx++], lowByte);
                        instance.GyroFunction.z_axis_list.Add(zAxis.ToString());
                        function.Add(zAxis);
                    }
                    break;
                case 7://slop angle
                    instance.GyroFunction.slop_angle.Clear();
                    for (var i = 0; i < lenGyro; i += 2)
                    {
                        byte lowByte = rep[idx++];
                        var slopAngle = ConvertUtil.Hex8Combine(rep[idx++], lowByte);
                        instance.GyroFunction.slop_angle.Add(slopAngle.ToString());
                        function.Add(slopAngle);
                    }
                    break;
                case 8://slop angle time out
                    instance.GyroFunction.slop_angle_time_out.Clear();
                    for (var i = 0; i < lenGyro; i += 2)
                    {
                        byte lowByte = rep[idx++];
                        var slopAngleTimeOut = ConvertUtil.Hex8Combine(rep[idx++], lowByte);
                        instance.GyroFunction.slop_angle_time_out.Add(slopAngleTimeOut.ToString());
                        function.Add(slopAngleTimeOut);
                    }
                    break;
                case 9://gyro id
                    // The gyro id is kept only in function as raw bytes, one entry per byte.
                    for (var i = 0; i < lenGyro; i ++)
                    {
                        function.Add(rep[idx++]);
                    }
                    break;
                default:
                    logger.Info("There is not module id matched!");
                    break;
            }
            // This runs for every id, so an unknown id still leaves [id, lenGyro / 2] as the
            // model's function.
            instance.function = function;
        }
        /// <summary>
        /// Parses an A0 reply, with RTN at byte 4 and then CID2, command group, operation and
        /// module at bytes 7 to 10. Module data starts at byte 11. The header is stored first so
        /// module decoders can read instance.operation.
        /// </summary>
        public ProtocolA0Model SM_Response_A0_Service(byte[] rep)
        {
            ProtocolA0Model instance = ProtocolA0Model.GetInstance();
            int idx = 4;//position of RTN
            instance.RTN = ConvertUtil.Bytes2HexString(rep[idx]);
            idx = 7;//position of cid2
            instance.Cid2 = ConvertUtil.Bytes2HexString(rep[idx++]);
            instance.commandGroup = rep[idx++];//the command group
            instance.operation = rep[idx++];// Operation:1 get,2 set operation
            byte module = rep[idx++];
            instance.module = module;// # 0 module-Id for the extend module 
            switch (module)
            {
                case (byte)ProtocolA0Model.ModuleEnum.ModuleNetwork://network
                    _ModuleNetwork(rep, idx);
                    break;
                case (byte)ProtocolA0Model.ModuleEnum.ModuleGps://gps
                    _ModuleGps(rep, idx);
                    break;
                case (byte)ProtocolA0Model.ModuleEnum.ModuleBluetooth://bluetooth
                    _ModuleBluetooth(rep, idx);
                    break;
                case (byte)ProtocolA0Model.ModuleEnum.ModuleGyro://gyro
                    _ModuleGyro(rep, idx);
                    break;
                default:
                    logger.Info("There is not module id matched!");
                    break;
            }
            // Returns the shared singleton itself, so the next reply overwrites the same object.
            return instance;
        }
    }
}
