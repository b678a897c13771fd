/*
 * Runs a WebSocket endpoint through which a web page drives a battery management device over a
 * serial port or a CAN adapter. OnMessage parses each incoming text message as JSON and answers
 * heartbeat, page-configuration and port-management requests at once on the same connection. Any
 * other command is stored in the static webRecData slot and announced by releasing
 * Program.semWeb2ComOut. WebSocketProcess takes such a command, frees the slot through the
 * webRecDataFree event, and routes it by its Protocol and CID2 header to the matching protocol
 * service. BroadCastMsg and SentWebSocketMsg send to every connected client, so Run must have
 * started the server first; the server, connection flag and port settings are static and shared by
 * all sessions.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading;
using BmsApplication.Config;
using BmsApplication.Model;
using BmsApplication.Service.Protocol.Protocol1363;
using WebSocketSharp;
using WebSocketSharp.Server;
using log4net;
using BmsApplication.Util;
using System.IO;
using BmsApplication.Service.Protocol.NMEA;
using BmsApplication.Model.UpGrade;
using BmsApplication.Constant;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using BmsApplication.Service.Protocol.GartaRix;
using BmsApplication.Model.NMEA;
using BmsApplication.EnumBus;
using BmsApplication.Service;
using System.Data.SQLite;
using BmsApplication.Service.UpGrade;

namespace BmsApplication.Service
{
    /// <summary>
    /// websocket-sharp creates a new instance of this behaviour for each session on the "/serial"
    /// path registered in Run. Those instances are separate from the GetInstance singleton, so
    /// anything they must share has to live in static fields.
    /// </summary>
    internal class WebService : WebSocketBehavior
    {
        /// <summary>
        /// Header fields common to every command. WebSocketProcess reads each message into this
        /// type first to pick a handler, and the handler then reads the same JSON again into its
        /// own model. The byte properties take JSON numbers from 0 to 255, so CID2 0x8B arrives as
        /// 139.
        /// </summary>
        public class RootObject
        {
            public string Protocol { get; set; }
            public byte VER { get; set; }
            public byte ADR { get; set; }
            public byte CID1 { get; set; }
            public byte CID2 { get; set; }
        }

        private static readonly ILog logger = LogUtil.GetLogInstance(typeof(WebService));

        /// <summary>
        /// Lock object used only while GetInstance creates the singleton for the first time.
        /// </summary>
        private static readonly object Locker = new object();

        /// <summary>
        /// volatile, so the unlocked first check in GetInstance sees a fully published reference.
        /// </summary>
        private static volatile WebService _webService;

        /// <summary>
        /// Created by Run and null until then. It is static so the singleton and every session
        /// instance broadcast through the same server.
        /// </summary>
        private static WebSocketServer _webSocketServer;

        /// <summary>
        /// Protocol name of the latest command whose header parsed. OnMessage resets it to null on
        /// every message, so heartbeat and page-config requests leave it null.
        /// </summary>
        private static string receivedProtocol = null;

        /// <summary>
        /// Starts signalled so the first command passes. An AutoResetEvent lets one waiter through
        /// per Set: OnMessage waits on it before filling webRecData, and WebSocketProcess sets it
        /// after emptying the slot, so at most one unread command is ever held.
        /// </summary>
        private static readonly AutoResetEvent webRecDataFree = new AutoResetEvent(true);

        /// <summary>
        /// Base folder, derived from the running executable's path, under which OnMessage looks for
        /// DataBase\webPageCfg.ini.
        /// </summary>
        private DirectoryInfo executablePath = new DirectoryInfo(System.Windows.Forms.Application.ExecutablePath + @"..\..\");
        /// <summary>
        /// Shared history-database access. Every constructor call, including the one for each new
        /// session, replaces it; the history branches also create it if it is still null.
        /// </summary>
        private static SqliteService _sqliteService;

        /// <summary>
        /// An instance property over a static field, so every instance reads the same value: true
        /// after any session opens and false after any session closes.
        /// </summary>
        public bool ConnectionFlag
        {
            get => _connectionFlag;
            set => _connectionFlag = value;
        }

        private static bool _connectionFlag = false;

        /// <summary>
        /// Double-checked locking. The outer check skips the lock once the instance exists, and the
        /// inner check stops two threads that both saw null from creating two instances.
        /// </summary>
        public static WebService GetInstance()
        {
            if (_webService == null)
            {
                lock (Locker)
                {
                    if (_webService == null)
                    {
                        _webService = new WebService();
                    }
                }
            }

            return _webService;
        }

        /// <summary>
        /// Also runs for each session the server creates, so every new connection resets the shared
        /// connection flag and replaces the shared SqliteService.
        /// </summary>
        public WebService()
        {
            _connectionFlag = false;
            _sqliteService = new SqliteService();
        }

        /// <summary>
        /// Read-only view of receivedProtocol; it is null from the moment a message arrives until
        /// its header has parsed.
        /// </summary>
        public string ReceivedProtocol => receivedProtocol;

        /// <summary>
        /// Must run before BroadCastMsg or SentWebSocketMsg, because both send through the static
        /// server created here.
        /// </summary>
        public void Run(int port)
        {
            _webSocketServer = new WebSocketServer(port);
            _webSocketServer.AddWebSocketService<WebService>("/serial");
            _webSocketServer.Start();
        }

      
        /// <summary>
        /// Single-slot hand-off buffer holding the raw JSON of a command waiting to be processed.
        /// webRecDataFree guards it, and WebSocketProcess empties it when it takes the command.
        /// </summary>
        public static string webRecData = "";

      
        /// <summary>
        /// Name and baud rate that OpenSerial last tried to open, kept as the strings from the
        /// request. Neither a close nor a failed open clears them.
        /// </summary>
        public static string portName = "";
        public static string websitBps = "";

        /// <summary>
        /// Time of the previous message in FILETIME ticks of 100 ns, which OnMessage uses to log
        /// the gap. It is zero before the first message.
        /// </summary>
        public static double webRecInterval = 0;

        /// <summary>
        /// On connect, marks the connection as open and at once sends the serial port names plus a
        /// literal "CAN" entry in a 200 Success envelope.
        /// </summary>
        protected override void OnOpen()
        {
            logger.Info("Connection Open");
            _connectionFlag = true;
            base.OnOpen();
            System.Collections.Generic.List<string> ports = SerialService.GetAllCom();
            // The CAN device names are only logged here; the getAllSerials request in OnMessage is
            // what appends them to the list sent to the page.
            System.Collections.Generic.List<string> canPorts = CanService.CanReadInfo();
            ports.Add("CAN");
            logger.Info(canPorts);

            Send(
                JsonConvert.SerializeObject(
                    new ReturnWebData(
                        "200",
                        "Success",
                        ports
                        ) 
                    )
                );
        }
        /// <summary>
        /// If any serial port is already open, returns "SerialOpenAlready" without touching
        /// portName or websitBps. Otherwise it records the requested name and baud rate, opens the
        /// port, and returns "SerialOpenSuccess" or "SerialOpenFail". OnMessage sends whichever
        /// string comes back inside a 200 Success envelope.
        /// </summary>
        private string OpenSerial(string data)
        {
            SerialModel.RootObject rootObject = JsonConvert.DeserializeObject<SerialModel.RootObject>(data);

            if (SerialService.GetInstance().IsOpen())
            {
                logger.Info("SerialOpenAlready");
                return "SerialOpenAlready";
            }
            portName = rootObject.commandInfo.portName;
            websitBps = rootObject.commandInfo.baudRate;
            // The framing arguments "8", "1", "None", "None" are fixed; only the port name and
            // baud rate come from the request.
            if (SerialService.GetInstance().OpenSerialPort(portName, websitBps, "8", "1", "None", "None"))
            {
                logger.Info("open " + rootObject.commandInfo.portName + "successed");
                return "SerialOpenSuccess";
            }
            logger.Info("open " + rootObject.commandInfo.portName + " failed");
            return "SerialOpenFail";
        }

        /// <summary>
        /// Ignores its argument, closes whatever serial port is open, and maps the boolean result
        /// to a status string.
        /// </summary>
        private string CloseSerial(string data)
        {
            if (SerialService.GetInstance().CloseSerialPort())
            {
                return "SerialCloseSuccess";
            }
            else
            {
                return "SerialCloseFail";
            }
        }

        /// <summary>
        /// Closes the current port and then reopens with the settings from the same JSON. If the
        /// close fails, no reopen is tried and "SerialCloseFail" is returned.
        /// </summary>
        private string changeSerial(string data)
        {
            SerialModel.RootObject rootObject = JsonConvert.DeserializeObject<SerialModel.RootObject>(data);
            if (SerialService.GetInstance().CloseSerialPort())
            {
                // Waits 200 ms between releasing the port and opening it again. If the port still
                // reports open at that point, OpenSerial answers "SerialOpenAlready".
                Thread.Sleep(200);
                logger.Info("change serial successed");
                return OpenSerial(data);
            }
            else
            {
                logger.Info("Close serial failed");
                return "SerialCloseFail";
            }
        }

        /// <summary>
        /// Picks the Bms8BService setter for a CID2 0x8B command by commandType, converting the
        /// value from CommandDataF first, and returns the setter's string. Types 0x01 to 0x0D and
        /// any unlisted type call nothing and return "". The 0x8B branch of WebSocketProcess does
        /// not use the result.
        /// </summary>
        private string Cid28B(byte commandType, Protocol8A8BModel.RootObject rb)
        {
            string re = "";
            switch (commandType)
            {
                //CMDTYPE_REMOTE_SERVER_ADDR
                case 0x0E:
                    re = Bms8BService.Remote_server_IP_addr(rb.Protocol, rb.VER, rb.ADR, rb.CID1, rb.CID2, rb.commandInfo.commandGroup, rb.commandInfo.commandType, rb.commandInfo.CommandDataF.Remote_server_IP_addr);
                    break;
                //CMDTYPE_REMOTE_SERVER_PORT
                case 0x10:
                    // int.Parse turns "8080" into 8080 and throws FormatException for text that is
                    // not a whole number.
                    re = Bms8BService.Remote_service_port_Num(rb.Protocol, rb.VER, rb.ADR, rb.CID1, rb.CID2, rb.commandInfo.commandGroup, rb.commandInfo.commandType, int.Parse(rb.commandInfo.CommandDataF.Remote_service_port_Num));
                    break;
                //CMDTYPE_TOT_MILEAGE
                case 0x19:
                    // The three total counters (0x19, 0x1B, 0x1D) are the only setters here that
                    // are called without commandType.
                    re = Bms8BService.TOT_mileage(rb.Protocol, rb.VER, rb.ADR, rb.CID1, rb.CID2, rb.commandInfo.commandGroup, Convert.ToDouble(rb.commandInfo.CommandDataF.TOT_mileage));
                    break;
                //CMDTYPE_TOT_CHARGE_CAP
                case 0x1B:
                    re = Bms8BService.TOT_charge_CAP(rb.Protocol, rb.VER, rb.ADR, rb.CID1, rb.CID2, rb.commandInfo.commandGroup, Convert.ToDouble(rb.commandInfo.CommandDataF.TOT_charge_CAP));
                    break;
                //CMDTYPE_TOT_DISC_CAP
                case 0x1D:
                    re = Bms8BService.TOT_DISCH_CAP(rb.Protocol, rb.VER, rb.ADR, rb.CID1, rb.CID2, rb.commandInfo.commandGroup, Convert.ToDouble(rb.commandInfo.CommandDataF.TOT_DISCH_CAP));
                    break;
                //CMDTYPE_BATT_CHG_CUTOFF_V
                case 0x25:
                    re = Bms8BService.Battery_full_charge_cut_off_V(rb.Protocol, rb.VER, rb.ADR, rb.CID1, rb.CID2, rb.commandInfo.commandGroup, rb.commandInfo.commandType, Convert.ToDouble(rb.commandInfo.CommandDataF.Battery_full_charge_cut_off_V));
                    break;
                //CMDTYPE_BATT_CHG_CUTOFF_C
                case 0x26:
                    re = Bms8BService.Battery_full_charge_cut_off_C(rb.Protocol, rb.VER, rb.ADR, rb.CID1, rb.CID2, rb.commandInfo.commandGroup, rb.commandInfo.commandType, Convert.ToDouble(rb.commandInfo.CommandDataF.Battery_full_charge_cut_off_C));
                    break;
                //CMDTYPE_C_LIMIT_STARTING_C
                case 0x30:
                    re = Bms8BService.C_limit_starting_C(rb.Protocol, rb.VER, rb.ADR, rb.CID1, rb.CID2, rb.commandInfo.commandGroup, rb.commandInfo.commandType, Convert.ToDouble(rb.commandInfo.CommandDataF.C_limit_starting_C));
                    break;
                //CMDTYPE_NUM_OF_TEMPS
                case 0x32:
                    re = Bms8BService.Num_of_TEMPs(rb.Protocol, rb.VER, rb.ADR, rb.CID1, rb.CID2, rb.commandInfo.commandGroup, rb.commandInfo.commandType, Convert.ToDouble(rb.commandInfo.CommandDataF.Num_of_TEMPs));
                    break;
                //CMDTYPE_CELL_OV_V
                case 0x01:
                    // These threshold types reach no setter, so re stays "".
                    break;
                //CMDTYPE_CELL_OV_RECOV_V
                case 0x02:
                    break;
                //CMDTYPE_CELL_UV_V
                case 0x03:
                    break;
                //CMDTYPE_CELL_UV_RECOV_V
                case 0x04:
                    break;
                //CMDTYPE_BATT_OV_V
                case 0x05:
                    break;
                //CMDTYPE_BATT_OV_RECOV_V
                case 0x06:
                    break;
                //CMDTYPE_BATT_UV_V
                case 0x07:
                    break;
                //CMDTYPE_BATT_UV_RECOV_V
                case 0x08:
                    break;
                //CMDTYPE_CHRG_O_C1
                case 0x09:
                    break;
                //CMDTYPE_CHRG_O_C2
                case 0x0A:
                    break;
                //CMDTYPE_DISCHRG_O_C1
                case 0x0B:
                    break;
                //CMDTYPE_DISCHRG_O_C2
                case 0x0C:
                    break;
                //CMDTYPE_CHG_O_TEMP
                case 0x0D:
                    break;
            }
            return re;
        }

        /// <summary>
        /// 推送信息给web端
        /// </summary>
        /// <param name="result"></param>
        public void BroadCastMsg(string result)
        {
            // Only a heading is logged when transmit logging is on; the payload itself is not
            // written.
            if (MonitorConfig.webTxLogEnable)
            {
                logger.Info("BroadCast data to web: ");
            }
            // Sends to every session of every service on the server, not only to the client that
            // asked.
            _webSocketServer.WebSocketServices.Broadcast(result);
        }

        /// <summary>
        /// Wraps the result in a ReturnWebData envelope and broadcasts it to all sessions.
        /// </summary>
        public void SentWebSocketMsg(string result)
        {
            if (MonitorConfig.webTxLogEnable)
            {
                logger.Info("\nSent data to web: ");
            }

            // A null result gives code "400" and "Fail" with null data. Anything else, including
            // an empty string, gives "200" and "Success".
            if (result == null)
            {
                _webSocketServer.WebSocketServices.Broadcast(
                    JsonConvert.SerializeObject(
                        new ReturnWebData(
                            "400",
                            "Fail",
                            result
                            )
                        )
                    );
            }
            else
            {
                _webSocketServer.WebSocketServices.Broadcast(
                    JsonConvert.SerializeObject(
                        new ReturnWebData(
                            "200",
                            "Success",
                            result
                            )
                        )
                    );
            }
        }

        /// <summary>
        /// Handles one command JSON of the kind OnMessage stores in webRecData. Returns 1 for empty
        /// input or for a CID2 the 1363 family does not know. Every other path returns 0, including
        /// protocol names or CID2 values that match nothing in the other branches.
        /// </summary>
        public int WebSocketProcess(string data)
        {
            // The command is taken: its slot is free for the next one.
            webRecData = "";
            webRecDataFree.Set();
            // Empty input returns 1 without parsing; the slot has already been freed above, so the
            // next command can still be queued.
            if (data == "")
            {
                return 1;
            }

            RootObject ro = JsonConvert.DeserializeObject<RootObject>(data);
            // Logs CID2 in hex without zero padding: 0x8B logs " 0x8B" and 0x0E logs " 0xE".
            if (MonitorConfig.webRxLogEnable)
            {
                logger.Info(
                    " 0x" +
                    Convert.ToString(ro.CID2, 16).ToUpper()
                    );
            }
            // "1363_7E" sets both static frame-head holders to 0x7E and is then handled like
            // "1363". Nothing in this method resets them for later commands; set1363protocol
            // resets only BmsSc1363.ProtocolHead.
            if (ro.Protocol == "1363_7E")
            {
                BmsSc1363.ProtocolHead = 0x7E;
                CommonConstant.ProtocolHead = 0x7E;
            }
            switch (ro.Protocol)
            {
                // Firmware upgrade. Both steps apply the send delay first. UpGradeFile stores the
                // file name and content, and UpsDataStart clears the shared Tx/Rx list and then
                // starts the upload with the protocol ID, address and command info.
                case "update":
                    UpGradeModel.RootObject rootObject = JsonConvert.DeserializeObject<UpGradeModel.RootObject>(data);
                    switch (ro.CID2)
                    {
                        case (byte)UpGradeCID2Enum.UpGradeFile:
                            FileOpt.GetInstance().SetDelay(rootObject.commandInfo.sentDelay);
                            FileOpt.GetInstance().FileInfo(rootObject.commandInfo.fileName, rootObject.commandInfo.fileContent);
                            break;
                        case (byte)UpGradeCID2Enum.UpsDataStart:
                            FileOpt.GetInstance().SetDelay(rootObject.commandInfo.sentDelay);
                            ProtocolTxRx.RxTxList.Clear();
                            BmsUpGrade.GetInstance().startUpLoad_btn_Click((UpgradeProtocolIDEnum)rootObject.commandInfo.protocolID, rootObject.ADR, rootObject.commandInfo);
                            break;
                        default:
                            logger.Info("There is no matched protocol!");
                            break;
                    }
                    break;

                // Three protocol names share one CID2 table. Each case reads the same JSON into
                // its own model to get the command-specific commandInfo, then passes the header
                // and those fields to its service.
                case "BackupPower":
                case "1363_7E":
                case "1363":
                    switch (ro.CID2)
                    {
                        // These codes are accepted but do nothing, and they return 0, not the 1
                        // that unknown codes return.
                        case 0x84:
                        case 0x85:
                        case 0x86:
                        case 0x87:
                        case 0x88:
                        case 0x89:
                            //not handle
                            break;
                        case 0x42:
                            var p42 = JsonConvert.DeserializeObject<Protocol42Model.RootObject>(data);
                            Bms42Service.GetDeviceInfo(
                                p42.Protocol,
                                p42.VER,
                                p42.ADR,
                                p42.CID1,
                                p42.CID2,
                                p42.commandInfo.commandGroup
                                );
                            break;
                        case 0x43:
                            var p43 = JsonConvert.DeserializeObject<Protocol43Model.RootObject>(data);
                            Bms43Service.GetDeviceSwitchInputStatus(p43.Protocol, p43.VER, p43.ADR, p43.CID1, p43.CID2);
                            break;
                        case 0x44:
                            var p44 = JsonConvert.DeserializeObject<Protocol44Model.RootObject>(data);
                            Bms44Service.GetWarningStatus(p44.Protocol, p44.VER, p44.ADR, p44.CID1, p44.CID2, p44.commandInfo.commandGroup);
                            break;
                        case 0x45:
                            var p45 = JsonConvert.DeserializeObject<Protocol45Model.RootObject>(data);
                            // The header comes from ro instead of p45; both were read from the
                            // same JSON, so the values match.
                            Bms45Service.SU_sent_45_Service(
                                ro.Protocol,
                                ro.VER,
                                ro.ADR,
                                ro.CID1,
                                ro.CID2,
                                p45.commandInfo.commandGroup,
                                p45.commandInfo.commandType
                                );
                            break;
                        case 0x47:
                            var p47 = JsonConvert.DeserializeObject<Protocol47Model.RootObject>(data);
                            Bms47Service.GetSystemParams(
                                p47.Protocol,
                                p47.VER,
                                p47.ADR,
                                p47.CID1,
                                p47.CID2,
                                p47.commandInfo.commandGroup
                                );
                            break;
                        case 0x49:
                            var p49 = JsonConvert.DeserializeObject<Protocol49Model.RootObject>(data);
                            Bms49Service.SetSystemParams(
                                p49.Protocol,
                                p49.VER,
                                p49.ADR,
                                p49.CID1,
                                p49.CID2,
                                p49.commandInfo.commandGroup,
                                p49.commandInfo.commandType,
                                p49.commandInfo.commandDataI
                                );
                            break;
                        case 0x4B:
                            var p4B = JsonConvert.DeserializeObject<Protocol4BModel.RootObject>(data);
                            Bms4BService.GetHistoryData(
                                p4B.Protocol,
                                p4B.VER,
                                p4B.ADR,
                                p4B.CID1,
                                p4B.CID2,
                                p4B.commandInfo.commandGroup,
                                p4B.commandInfo.commandType
                                );
                            break;
                        case 0x4C:
                            var p4C = JsonConvert.DeserializeObject<Protocol4CModel.RootObject>(data);
                            Bms4CService.GetHistoryWarning(
                                p4C.Protocol,
                                p4C.VER,
                                p4C.ADR,
                                p4C.CID1,
                                p4C.CID2,
                                p4C.commandInfo.commandGroup,
                                p4C.commandInfo.commandType
                                );
                            break;
                        case 0x4D:
                            var p4D = JsonConvert.DeserializeObject<Protocol4DModel.RootObject>(data);
                            Bms4DService.GetDeviceTime(
                                p4D.Protocol,
                                p4D.VER,
                                p4D.ADR,
                                p4D.CID1,
                                p4D.CID2
                                );
                            break;
                        case 0x4E:
                            var p4E = JsonConvert.DeserializeObject<Protocol4EModel.RootObject>(data);
                            Bms4EService.SetDeviceTime(
                                p4E.Protocol,
                                p4E.VER,
                                p4E.ADR,
                                p4E.CID1,
                                p4E.CID2,
                                p4E.commandInfo.Data
                                );
                            break;
                        case 0x4F:
                            var p4F = JsonConvert.DeserializeObject<Protocol4FModel.RootObject>(data);
                            Bms4FService.GetProtocolVer(
                                p4F.Protocol,
                                p4F.VER,
                                p4F.ADR,
                                p4F.CID1,
                                p4F.CID2
                                );
                            break;
                        case 0x50:
                            var p50 = JsonConvert.DeserializeObject<Protocol50Model.RootObject>(data);
                            Bms50Service.GetSettingStatus(p50);
                            break;
                        case 0x51:
                            var p51 = JsonConvert.DeserializeObject<Protocol51Model.RootObject>(data);
                            Bms51Service.GetDeviceManufacturerInfo(
                                p51.Protocol,
                                p51.VER,
                                p51.ADR,
                                p51.CID1,
                                p51.CID2
                                );
                            break;
                        case 0x80:
                            var p80 = JsonConvert.DeserializeObject<Protocol80Model.RootObject>(data);
                            Bms80Service.GetBasicParams(
                                p80.Protocol,
                                p80.VER,
                                p80.ADR,
                                p80.CID1,
                                p80.CID2,
                                p80.commandInfo.commandGroup
                                );
                            break;
                        case 0x81:
                            var p81 = JsonConvert.DeserializeObject<Protocol81Model.RootObject>(data);
                            Bms81Service.SetBasicParams(
                                p81.Protocol,
                                p81.VER,
                                p81.ADR,
                                p81.CID1,
                                p81.CID2,
                                p81.commandInfo.commandGroup,
                                p81.commandInfo.CommandType,
                                p81.commandInfo.CommandDataI
                                );
                            break;
                        case 0x82:
                            var p82 = JsonConvert.DeserializeObject<Protocol82Model.RootObject>(data);
                            Bms82Service.DataCalibration(
                                p82.Protocol,
                                p82.VER,
                                p82.ADR,
                                p82.CID1,
                                p82.CID2,
                                p82.commandInfo
                                );
                            break;
                        case 0x83:
                            var p83 = JsonConvert.DeserializeObject<Protocol83Model.RootObject>(data);
                            Bms83Service.OptWarningCnt(
                                p83.Protocol,
                                p83.VER,
                                p83.ADR,
                                p83.CID1,
                                p83.CID2,
                                p83
                                );
                            break;
                        case 0x8A:
                            var p8A = JsonConvert.DeserializeObject<Protocol8A8BModel.RootObject>(data);
                            Bms8AService.GetInstance().SU_sent_8A_Service(
                                p8A.Protocol,
                                p8A.VER,
                                p8A.ADR,
                                p8A.CID1,
                                p8A.CID2,
                                p8A.commandInfo.commandGroup
                                );
                            break;
                        case 0x8B:
                            var p8B = JsonConvert.DeserializeObject<Protocol8A8BModel.RootObject>(data);
                            // 0x8B covers a group of settings; Cid28B picks the one to write by
                            // commandType.
                            Cid28B(p8B.commandInfo.commandType, p8B);
                            break;
                        case 0x8C:
                            var p8C = JsonConvert.DeserializeObject<Protocol8CModel.RootObject>(data);
                            Bms8CService.GetBatID(
                                p8C.Protocol,
                                p8C.VER,
                                p8C.ADR,
                                p8C.CID1,
                                p8C.CID2,
                                p8C.commandInfo.commandGroup
                                );
                            break;
                        case 0x8D:
                            var p8D = JsonConvert.DeserializeObject<Protocol8DModel.RootObject>(data);
                            Bms8DService.SetBatteryId(
                                    p8D.Protocol,
                                    p8D.VER,
                                    p8D.ADR,
                                    p8D.CID1,
                                    p8D.CID2,
                                    p8D.commandInfo.commandGroup,
                                    p8D.commandInfo.commandDataI
                                    );

                            break;
                        case 0x8E:
                            var p8E = JsonConvert.DeserializeObject<Protocol8EModel.RootObject>(data);
                            Bms8EService.GetServiceDomain(
                                p8E.Protocol,
                                p8E.VER,
                                p8E.ADR,
                                p8E.CID1,
                                p8E.CID2,
                                p8E.commandInfo.commandGroup
                                );
                            break;
                        case 0x8F:
                            var p8F = JsonConvert.DeserializeObject<Protocol8FModel.RootObject>(data);
                            Bms8FService.SetServiceDomain(
                                p8F.Protocol,
                                p8F.VER,
                                p8F.ADR,
                                p8F.CID1,
                                p8F.CID2,
                                p8F.commandInfo.commandGroup,
                                p8F.commandInfo.commandDataI
                                );
                            break;
                        case 0xA0:
                            var pA0 = JsonConvert.DeserializeObject<ProtocolA0Model.RootObject>(data);
                            BmsA0Service.ExternModuleOperation(
                                pA0.Protocol,
                                pA0.VER,
                                pA0.ADR,
                                pA0.CID1,
                                pA0.CID2,
                                pA0
                                );
                            break;
                        // Only this case passes the raw JSON on unchanged instead of a parsed
                        // model.
                        case 0xB0:
                            //处理文件下载 文件上传
                            BmsB0Service.ParamsOptModuleOperation(data);
                            break;
                        // The only path, apart from empty input, that returns 1.
                        default:
                            return 1;
                    }
                    break;

                case "NMEA":
                    // Only CID2 0x40 is handled; any other NMEA code does nothing and returns 0.
                    if (ro.CID2 == 0x40)
                    {
                        NMEA_GPINF_Model.RootObject nmea_40 = JsonConvert.DeserializeObject<NMEA_GPINF_Model.RootObject>(data);
                        NMEA_GPINF.Get_GPINF(nmea_40.Protocol,
                                nmea_40.VER,
                                nmea_40.ADR,
                                nmea_40.CID1,
                                nmea_40.CID2,
                                nmea_40.commandInfo.commandType
                                );
                    }
                    break;

                //pylon
                case "gartarix":
                    // VER and CID1 are overwritten with 0x20 and 0x46 whatever the request
                    // carried. The address sent is ADR + 1 cut to a byte, so ADR 2 gives 3 and ADR
                    // 255 wraps to 0 unless the build turns on overflow checking. The original ADR
                    // goes along as the last argument.
                    ro.VER = 0x20;
                    ro.CID1 = 0x46;
                    byte pylonBroadcastAddr = (byte)(ro.ADR+1);
                    switch (ro.CID2)
                    {
                        // 0x42 falls through to the 0x44 handler. p44.CID2 keeps the requested
                        // value, so the service receives either 0x42 or 0x44.
                        case 0x42:
                        case 0x44:
                            var p44 = JsonConvert.DeserializeObject<Protocol44Model.RootObject>(data);
                            GartaRix_44Service.GetWarningStatus(p44.Protocol, ro.VER, pylonBroadcastAddr, ro.CID1, p44.CID2, ro.ADR);
                            break;
                    }
                    break;

                //获取历史记录
                case "QueryHistory":
                        if (null == _sqliteService)
                        {
                            _sqliteService = new SqliteService();
                        }

                        // Only CID2 0x42 queries. The records are serialized and broadcast to
                        // every connected client, not only to the requester.
                        if (ro.CID2 == 0x42)
                        {
                            string s = JsonConvert.SerializeObject(_sqliteService.LoadHistoryRecords(data));
                            BroadCastMsg(s);
                        }
                        break;

                //删除历史记录
                case "DeleteHistory":
                        if (null == _sqliteService)
                        {
                            _sqliteService = new SqliteService();
                        }

                        // Same pattern as the query: only CID2 0x42 acts, and the delete result is
                        // broadcast to all clients.
                        if (ro.CID2 == 0x42)
                        {
                            string s = JsonConvert.SerializeObject(_sqliteService.DeleteHistoryRecords(data));
                            BroadCastMsg(s);
                        }
                        break;
            }

            // Reached by every handled branch and by protocol names that match no case.
            return 0;
        }

        /// <summary>
        /// Sets BmsSc1363.ProtocolHead from the top-level Protocol of a page-config JSON.
        /// "BackupPower" takes its own entry from the ProtocolOPT tables, and every other value,
        /// "1363_7E" included, takes the "1363" entry. Null or empty text returns false and leaves
        /// the head unchanged. CommonConstant.ProtocolHead is not touched here.
        /// </summary>
        private bool set1363protocol(string json)
        {
            if ( string.IsNullOrEmpty(json) )
            {
                return false;
            }
            RootObject ro = JsonConvert.DeserializeObject<RootObject>(json);
            if (ro.Protocol == "BackupPower")
            {
                BmsSc1363.ProtocolHead = ProtocolOPT.protocolHeadArray[(int)ProtocolOPT.protocolTable["BackupPower"]];
            }
            else
            {
                BmsSc1363.ProtocolHead = ProtocolOPT.protocolHeadArray[(int)ProtocolOPT.protocolTable["1363"]];
            }
            return true;
        }
        /// <summary>
        /// Entry point for each message. It logs the gap since the last message, parses the text,
        /// answers heartbeat and page-config requests, parses the header, handles port management
        /// here, and hands everything else to the command slot. Replies made with Send go only to
        /// this session.
        /// </summary>
        protected override void OnMessage(MessageEventArgs e)
        {
            logger.Info("--------------------------------------------------------------------------------");
            // Gap in FILETIME ticks divided by 1000, which gives units of 0.1 ms: a 0.5 s gap is
            // 5,000,000 ticks and logs 5000. On the first message the previous time is 0, so the
            // whole timestamp divided by 1000 is logged.
            logger.Info((DateTime.UtcNow.ToFileTimeUtc() - webRecInterval) / 1000);
            webRecInterval = DateTime.UtcNow.ToFileTimeUtc();
            if (MonitorConfig.webRxLogEnable)
            {
                logger.Info("Receive data from web: ");
            }
            string pageConfigFileName = executablePath.FullName + "\\DataBase\\webPageCfg.ini";

            JToken jUserCfgInfo = null;
            // Cleared before parsing, so a message that fails to parse leaves it null.
            receivedProtocol = null;
            try
            {
                // Text that is not valid JSON is logged and dropped; the page gets no reply.
                jUserCfgInfo = JToken.Parse(e.Data);
            }
            catch (JsonReaderException ecp)
            {
                logger.Error(ecp);
                return;
            }

            RootObject rootObject = null;
            // A message that is a JSON string parses to a value whose ToString is the bare text,
            // so the string "HeartCheck" matches. Objects and arrays print as JSON text and fall
            // to default.
            switch (jUserCfgInfo.ToString())
            {
                // The heartbeat reply reuses the shared BmsSc1363Model singleton. serialStatus is
                // "True" or "False" for the serial port only, and config is not set, so it carries
                // whatever the previous reply left there.
                case "HeartCheck":
                    Model.BmsSc1363Model.GetInstance().rootObject.Result = true;
                    Model.BmsSc1363Model.GetInstance().rootObject.Cid2 = "HeartCheckReturn";
                    Model.BmsSc1363Model.GetInstance().rootObject.protocolVersion = "1.0.0";
                    Model.BmsSc1363Model.GetInstance().rootObject.serialStatus = SerialService.GetInstance().IsOpen().ToString();
                    Send(JSONUtil.Convert2Json(Model.BmsSc1363Model.GetInstance()));
                    return;

                // Reads the saved page config, reapplies its frame head, and sends it back. An
                // empty file gives Result false with blank fields.
                case "GetPageConfig":
                    logger.Info("GetPageConfig");
                    string configJ = JSONUtil.GetJsonFile(pageConfigFileName);
                    set1363protocol(configJ);
                    if (0 == configJ.Length)
                    {
                        Model.BmsSc1363Model.GetInstance().rootObject.Result = false;
                        Model.BmsSc1363Model.GetInstance().rootObject.Cid2 = "GetPageConfigReturn";
                        Model.BmsSc1363Model.GetInstance().rootObject.protocolVersion = "";
                        Model.BmsSc1363Model.GetInstance().rootObject.serialStatus = "";
                        Model.BmsSc1363Model.GetInstance().rootObject.config = "";
                        Send(JSONUtil.Convert2Json(Model.BmsSc1363Model.GetInstance()));
                        return;
                    }

                    // Each field is set again because the model singleton keeps the values from
                    // earlier replies.
                    Model.BmsSc1363Model.GetInstance().rootObject.Result = true;
                    Model.BmsSc1363Model.GetInstance().rootObject.Cid2 = "GetPageConfigReturn";
                    Model.BmsSc1363Model.GetInstance().rootObject.protocolVersion = "";
                    Model.BmsSc1363Model.GetInstance().rootObject.serialStatus = "";
                    Model.BmsSc1363Model.GetInstance().rootObject.config = configJ;
                    Send(JSONUtil.Convert2Json(Model.BmsSc1363Model.GetInstance()));
                    return;

                default:
                    try
                    {
                        // A header that fails to deserialize is written to the console instead of
                        // the log, and the message is dropped without a reply.
                        rootObject = JsonConvert.DeserializeObject<RootObject>(e.Data);
                    }
                    catch (Exception convErr)
                    {
                        Console.WriteLine(convErr);
                        return;
                    }
                    break;
            }

            receivedProtocol = rootObject.Protocol;
            string ret = string.Empty;
            // A second view of the same JSON that supplies the port fields. If it fails, the error
            // is only logged and jsonSerial stays null.
            SerialModel.RootObject jsonSerial = null;
            try
            {
                jsonSerial = JsonConvert.DeserializeObject<SerialModel.RootObject>(e.Data);
            }
            catch (Exception jsConvErr)
            {
                logger.Error("JsonConvert fail ", jsConvErr);
            }
            switch (rootObject.Protocol)
                {
                    // Calls Protocol42Model.DeleteProtocol1363_42Service, saves the message's
                    // config property to the page-config file, and reapplies the frame head from
                    // it. It then replies with Result true and an empty config.
                    case "SetPageConfig":
                        Protocol42Model.DeleteProtocol1363_42Service();
                        // ToString on a JSON object gives indented JSON text; on a string value it
                        // gives the bare text, and that text is what gets written.
                        string cfgJs = jUserCfgInfo["config"].ToString();
                        JSONUtil.WriteJsonFile(pageConfigFileName, cfgJs);
                        set1363protocol(cfgJs);
                        Model.BmsSc1363Model.GetInstance().rootObject.Result = true;
                        Model.BmsSc1363Model.GetInstance().rootObject.Cid2 = "SetPageConfigReturn";
                        Model.BmsSc1363Model.GetInstance().rootObject.protocolVersion = "";
                        Model.BmsSc1363Model.GetInstance().rootObject.serialStatus = "";
                        Model.BmsSc1363Model.GetInstance().rootObject.config = "";
                        Send(JSONUtil.Convert2Json(Model.BmsSc1363Model.GetInstance()));
                        return;

                    // Unlike OnOpen, appends the CAN device names after the "CAN" entry, but only
                    // when CanReadInfo returns a list.
                    case "getAllSerials":
                        List<string> msg = SerialService.GetAllCom();

                        List<string> canMsg = CanService.CanReadInfo();
                        msg.Add("CAN");
                        if (canMsg != null)
                        {
                            foreach (var canPort in canMsg)
                            {
                                msg.Add(canPort);
                            }
                        }

                        Send(
                            JsonConvert.SerializeObject(
                                new ReturnWebData(
                                    "200",
                                    "Success",
                                    msg
                                    )
                                )
                            );
                        return;

                    case "openSerialPort":
                        // Any name containing "CAN", GCAN and PCAN included, takes the CAN route.
                        // The device type is set to CAN before the open check, so it switches even
                        // when the adapter is already open.
                        if (jsonSerial.commandInfo.portName.Contains("CAN"))
                        {
                            DeviceTypeService.SetDeviceType(DeviceTypeModel.DeviceTypeEnum.CanEnum);
                            if (CanService.isOpen)
                            {
                                logger.Info("CANOpenAlready");
                                ret = "SerialOpenSuccess";
                                break;
                            }
                            else
                            {
                                // A missing baud rate fails without touching the adapter.
                                if (null == jsonSerial.commandInfo.baudRate)
                                {
                                    ret = "SerialOpenFail";
                                    break;
                                }

                                // Convert.ToByte needs text of a whole number from 0 to 255; "500"
                                // would throw OverflowException.
                                CanService.setCanBaudRate(Convert.ToByte(jsonSerial.commandInfo.baudRate));
                                // CanName changes only when the port name contains GCAN or PCAN;
                                // any other name keeps the previous adapter name.
                                if (jsonSerial.commandInfo.portName.Contains("GCAN"))
                                {
                                    CanService.CanName = "GCAN";
                                }

                                if (jsonSerial.commandInfo.portName.Contains("PCAN"))
                                {
                                    CanService.CanName = "PCAN";
                                }

                                // A return of 1 from CanDeviceOpt is treated as failure, here and
                                // on both close paths.
                                if (1 == CanService.CanDeviceOpt(true, CanService.CanName))
                                {
                                    ret = "SerialOpenFail";
                                    break;
                                }
                                else
                                {
                                    //唤醒bms
                                    CanService.CanTx(0x666, 8, new byte[] { 0, 1, 1, 1, 1, 1, 1, 1 }, 0, 0);
                                    ret = "SerialOpenSuccess";
                                    break;
                                }
                                
                            }
                        }
                        else
                        {
                            // Opening a serial port first closes an open CAN adapter. If that
                            // close fails, the serial port is not opened and "SerialOpenFail" is
                            // returned.
                            if (CanService.isOpen)
                            {
                                if (1 == CanService.CanDeviceOpt(false, CanService.CanName))
                                {
                                    ret = "SerialOpenFail";
                                    break;
                                }
                            }
                            DeviceTypeService.SetDeviceType(DeviceTypeModel.DeviceTypeEnum.SerialEnum);
                            ret = OpenSerial(e.Data);
                            break;
                        }
                        
                    // For a CAN name, success is reported even when the adapter was not open, and
                    // the serial port is left alone.
                    case "closeSerialPort":
                        if (jsonSerial.commandInfo.portName.Contains("CAN"))
                        {
                            if (CanService.isOpen)
                            {
                                if (1 == CanService.CanDeviceOpt(false, CanService.CanName))
                                {
                                    ret = "SerialCloseFail";
                                    break;
                                }
                            }

                            ret = "SerialCloseSuccess";
                            break;
                        }
                        else
                        {
                            ret = CloseSerial(e.Data);
                            break;
                        }
                        
                    case "changeSerialPort":
                        ret = changeSerial(e.Data);
                        break;

                    // Echoes the request name back as the reply data.
                    case "connectionCheck":
                        ret = "connectionCheck";
                        break;
                }
           
            
            // A non-empty ret means the request was handled here. The page gets a 200 Success
            // envelope carrying ret, even when ret is a failure string such as "SerialOpenFail".
            if (ret != string.Empty)
            {
                if (MonitorConfig.webTxLogEnable)
                {
                    logger.Info("Sent data to web: \t" + ret);
                }

                Send(JsonConvert.SerializeObject(new ReturnWebData("200", "Success", ret)));
                
            }
            else
            {
                // All other messages go to the command slot. WaitOne blocks this handler until the
                // previous command has been taken, so a second message cannot overwrite one that
                // has not been read.
                webRecDataFree.WaitOne();
                webRecData = e.Data;
                try {
                    logger.Info(webRecData);
                    logger.Info("semWeb2ComOut");
                    // Signals that a command is waiting. A failure to release is only logged; the
                    // page is not told.
                    Program.semWeb2ComOut.Release();
                }
                catch (Exception ex)
                {
                    logger.Error("Release fail", ex);
                }
            }


        }

        /// <summary>
        /// When any session closes, an open serial port is closed (a CAN adapter is not) and the
        /// shared flag is cleared, even if other sessions are still connected.
        /// </summary>
        protected override void OnClose(CloseEventArgs e)
        {
            if (SerialService.GetInstance().IsOpen())
            {
                //当用户关闭web页面时,如果串口是开启的,关闭串口。
                SerialService.GetInstance().CloseSerialPort();
            }

            logger.Info("Connection Closed");
            _connectionFlag = false;
        }

        /// <summary>
        /// Logs the error message and then leaves the rest to the base class.
        /// </summary>
        protected override void OnError(WebSocketSharp.ErrorEventArgs e)
        {
            logger.Error("Error: " + e.Message);
            base.OnError(e);
        }

        /// <summary>
        /// Returns true when the text parses as any JSON token and false, after logging, when
        /// Json.NET rejects it.
        /// </summary>
        private static bool TestJson(string json)
        {
            try
            {
                #region 可以用于判断Json格式是否错误
                JToken.Parse(json);
                return true;
            }
            catch (JsonReaderException e)
            {
                logger.Error(e);
                return false;
            }
            #endregion
        }

    }
}
