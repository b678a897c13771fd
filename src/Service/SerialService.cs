/*
 * Wraps the shared SerialModel, which opens, closes and writes the port, and connects it to
 * ProtocolTxRx. The constructor gives the protocol layer this service and subscribes its close and
 * receive handlers to the model's events, so received bytes flow into ProtocolTxRx's buffer. Every
 * send clears that buffer first, so it then holds only bytes that arrive after the send. Baud-rate
 * changes close the port and reopen it with fixed 8-N-1 settings.
 */
using BmsApplication.Interface;
using BmsApplication.Model;
using BmsApplication.Util;
using log4net;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Media;
using System.Text;
using System.Threading;
using BmsApplication.Config;
namespace BmsApplication.Service
{
    /// <summary>
    /// 串口服务类
    /// </summary>
    public class SerialService
    {
        private static readonly ILog logger = LogUtil.GetLogInstance(typeof(SerialService));
        private static readonly object Locker = new object();

        private readonly ISerialView _view;
        /// <summary>
        /// volatile supports the double-checked lock in GetInstance.
        /// </summary>
        private static volatile SerialService _serialService;

        public static SerialService GetInstance()
        {
            if (_serialService == null)
            {
                lock (Locker)
                {
                    // ReSharper disable once UseNullPropagation
                    if (_serialService == null)
                        _serialService = new SerialService();
                }
            }
            return _serialService;
        }

        private SerialModel serialPortModel = SerialModel.GetInstance();
        
        /// <summary>
        /// Each construction resets the view's service reference and subscribes the handlers again;
        /// GetInstance limits this to one construction.
        /// </summary>
        public SerialService()
        {
            this._view = ProtocolTxRx.GetInstance();
            this._view.SetService(this);
            serialPortModel.ComCloseEvent += _view.CloseComEvent;
            serialPortModel.ComReceiveDataEvent += _view.ComReceiveDataEvent;
        }

       
        /// <summary>
        /// 获取所有可以使用的串口
        /// </summary>
        public static List<string> GetAllCom()
        {
            // On a Unix platform string, only /dev/tty.usbserial- devices are offered; duplicate
            // names are removed on every platform.
            string[] ports = SerialPort.GetPortNames();
            if (Environment.OSVersion.VersionString.Contains("Unix"))
            {
                List<string> usbPort = new List<string>();
                foreach (string port in ports) {
                    if (port.Contains("/dev/tty.usbserial-")) {
                        usbPort.Add(port);
                    }
                }
                ports = usbPort.ToArray();
            }
            return ports.Distinct().ToList();
        }


        /// <summary>
        /// 获取配置串口波特率
        /// </summary>
        public string SerialBaudRate()
        {
            return serialPortModel.SerialBaudRate();
        }

        public int BaudRateChange(string changeTo)
        {
            // Returns 0 when the port reopens at the new rate, and 1 when the rate is unchanged,
            // the open fails or an exception occurs. A closed port is still opened at the new
            // rate.
            try
            {
                if (changeTo == SerialBaudRate())
                {
                    logger.Info("Same baud rate!");
                    return 1;
                }
                if (IsOpen())
                {
                    CloseSerialPort();
                    Thread.Sleep(300);  // 适当延时完成波特率修改再开启串口
                }
                // Reopens WebService.portName with 8 data bits, 1 stop bit, no parity and no
                // handshake.
                if (OpenSerialPort(WebService.portName, changeTo, "8", "1", "None", "None"))
                {
                    return 0;
                }
            }
            catch
            {
                SystemSounds.Beep.Play();
                logger.Error("open " + WebService.portName + " failed");
            }
            return 1;
        }

        /// <summary>
        /// 发送数据
        /// </summary>
        /// <param name="data">发送的数据</param>
        public bool SendDataToCom(byte[] data)
        {
            // Clears the receive buffer before writing, so any leftover bytes can't be mixed into
            // the reply to this request.
            if (MonitorConfig.serialTxLogEnable)
            {
                logger.Info("Buf Len: " + ProtocolTxRx.RxTxList.Count);
                logger.Info("Sendout: ");
                logger.Info("       : " + ConvertUtil.Ascii_2_String(data));
                logger.Info("       : " + ConvertUtil.bytes2string(data));
            }
            ProtocolTxRx.BufferClear();
            return serialPortModel.Send(data);
        }

        public bool SendDataToCom(byte[] data, int offset, int len)
        {
            ProtocolTxRx.BufferClear();
            return serialPortModel.Send(data, offset, len);
        }

        /// <summary>
        /// 发送字符串
        /// </summary>
        public bool SendDataToCom(string str){
            // A null or empty string clears the buffer and reports success without writing
            // anything.
            ProtocolTxRx.BufferClear();
            return string.IsNullOrEmpty(str) || serialPortModel.Send(Encoding.Default.GetBytes(str));
        }

        /// <summary>
        /// 打开串口
        /// </summary>
        /// <param name="portName">端口号</param>
        /// <param name="baudRate">波特率</param>
        /// <param name="dataBits">数据位</param>
        /// <param name="stopBits">停止位</param>
        /// <param name="parity">校验</param>
        /// <param name="handshake">流控制</param>
        public bool OpenSerialPort(string portName, string baudRate, string dataBits, string stopBits, string parity ,string handshake) {
            // An empty or null port name returns false without touching the model.
            bool isOpen = false;
            if (!string.IsNullOrEmpty(portName)) {
                isOpen = serialPortModel.Open(portName, baudRate, dataBits, stopBits, parity, handshake);
            }
            return isOpen;
        }

        /// <summary>
        /// 关闭串口
        /// </summary>
        public bool CloseSerialPort()
        {
            // Returns false only when closing throws; the exception is logged.
            try
            {
                serialPortModel.Close();
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 判断串口是否已经打开
        /// </summary>
        public Boolean IsOpen()
        {
            if (serialPortModel.IsOpen())
            {
                return true;
            }
            return false;
        }
    }
}
