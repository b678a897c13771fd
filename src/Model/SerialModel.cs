/*
 * Wraps one static SerialPort behind a lazily created singleton. Open configures and opens the
 * port and attaches DataReceived, which reads the buffered bytes and raises ComReceiveDataEvent.
 * Send writes raw bytes, and Close shuts the port on a new thread and then raises ComCloseEvent.
 * The port is created together with the instance inside GetInstance, so GetInstance must run
 * before any instance method touches _serialPort. Sending and reading catch their exceptions and
 * report false or drop the chunk.
 */
using System;
using System.IO.Ports;
using System.Collections.Generic;
using System.Threading;
using log4net;
using BmsApplication.Util;
namespace BmsApplication.Model
{
    public class SerialPortEventArgs : EventArgs
    {
        public bool isOpend;
        public byte[] receivedBytes;
    }

    [Obsolete]
    class SerialModel
    {
        /// <summary>
        ///  双重锁解决对象线程安全问题
        /// </summary>
        private static readonly ILog logger = LogUtil.GetLogInstance(typeof(SerialModel));
        /// <summary>
        /// Static running total of the BytesToRead counts seen by every DataReceived call. The
        /// number actually read can be lower.
        /// </summary>
        public static int dataReceivedLen=0;
        private static volatile SerialModel _serialModel;
        private static readonly object Locker = new object();
        /// <summary>
        /// Created once, next to the instance in GetInstance, and shared by every caller.
        /// </summary>
        private static volatile SerialPort _serialPort;

        public class CommandInfo
        {
            public string portName { get; set; }
            public string baudRate { get; set; }
            public int address { get; set; }
            public string interval { get; set; }
        }
        public class RootObject
        {
            public string Protocol { get; set; }
            public CommandInfo commandInfo { get; set; }
        }
        public static SerialModel GetInstance()
        {
            if (_serialModel == null)
            {
                lock (Locker)
                {
                    if (_serialModel == null)
                    {
                        _serialModel = new SerialModel();
                        _serialPort = new SerialPort();
                    }
                }
            }
            return _serialModel;
        }

        public event SerialPortEventHandler ComReceiveDataEvent;
        public event SerialPortEventHandler ComCloseEvent;
        /// <summary>
        /// One args object is reused for every received chunk, so a handler that keeps the object
        /// rather than its byte array sees receivedBytes replaced on the next read.
        /// </summary>
        private SerialPortEventArgs args = new SerialPortEventArgs();
        private object thisLock = new object();
        /// <summary>
        /// Stays empty until Open passes its null checks, then holds the baud rate string as the
        /// caller gave it.
        /// </summary>
        private string _currentBaudRate = string.Empty;

        public String SerialBaudRate()
        {
            return _currentBaudRate;
        }
        /// <summary>
        /// Takes the count from BytesToRead, allocates that many bytes and reads. Read may return
        /// fewer, so the array is shrunk to the real count: 12 available and 9 read gives a 9-byte
        /// array. If the read throws, the chunk is dropped and no event is raised.
        /// </summary>
        private void DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            if (_serialPort.BytesToRead <= 0)
            {
                return;
            }
           
            int dataLen = _serialPort.BytesToRead;
            dataReceivedLen += dataLen;
            byte[] readBytes = new byte[dataLen];
            try
            {
                dataLen = _serialPort.Read(readBytes, 0, dataLen);
                Array.Resize(ref readBytes, dataLen);
            }
            catch (Exception)
            {
                return;
            }
            args.receivedBytes = readBytes;
            if (ComReceiveDataEvent != null)
            {
                ComReceiveDataEvent(this, args);
            }
        }
        /// <summary>
        /// When the port is closed, this overload also starts the asynchronous Close, so
        /// ComCloseEvent fires; the offset overload only returns false.
        /// </summary>
        public Boolean Send(byte[] bytes)
        {
            if (!_serialPort.IsOpen)
            {
                Close();
                return false;
            }
            try
            {
                _serialPort.Write(bytes, 0, bytes.Length);
            }
            catch (Exception e)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Logs each byte as two uppercase hex digits plus a space, so 0x01, 0xAB logs "01 AB ".
        /// The loop sits inside the try, so an offset plus len past the array end is caught and
        /// returns false.
        /// </summary>
        public Boolean Send(byte[] bytes, int offset, int len)
        {
            if (!_serialPort.IsOpen)
            {
                return false;
            }

            try
            {
               

                String msg = "";
                for(int i=offset;i< offset + len; i++)
                {
                    msg += bytes[i].ToString("X2") +" ";
                }
                logger.Info( "Sent:");
                logger.Info(msg);
                _serialPort.Write(bytes, offset, len);
            }
            catch (Exception e)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// An open port is closed with CloseSpThread rather than Close, so it is shut before it is
        /// reconfigured. Only baudRate, portName and dataBits are null-checked. Their numeric
        /// conversions run outside the try and can throw, while bad stopBits, parity or handshake
        /// names fail Enum.Parse inside the try and return false.
        /// </summary>
        public bool Open(string portName, string baudRate, string dataBits, string stopBits, string parity, string handshake)
        {
            if (_serialPort.IsOpen)
            {
                CloseSpThread();
            }
            if (baudRate == null || portName == null || dataBits == null)
            {
                return false;
            }
            _currentBaudRate = baudRate;
            _serialPort.PortName = portName;
            _serialPort.BaudRate = Convert.ToInt32(baudRate);
            _serialPort.DataBits = Convert.ToInt16(dataBits);
            // Only the literal "None" turns off the RTS and DTR lines; any other value leaves them
            // as they are.
            if (handshake == "None")
            {
                _serialPort.RtsEnable = false;
                _serialPort.DtrEnable = false;
            }
            SerialPortEventArgs args = new SerialPortEventArgs();
            try
            {
                _serialPort.StopBits = (StopBits)Enum.Parse(typeof(StopBits), stopBits);
                _serialPort.Parity = (Parity)Enum.Parse(typeof(Parity), parity);
                _serialPort.Handshake = (Handshake)Enum.Parse(typeof(Handshake), handshake);
                _serialPort.WriteTimeout = 100;
                _serialPort.ReadTimeout = 100;
                _serialPort.ReadBufferSize = 2048;
                _serialPort.Open();
                // The handler is attached only after Open succeeds, so a failed open leaves no
                // handler.
                _serialPort.DataReceived += new SerialDataReceivedEventHandler(DataReceived);
                args.isOpend = true;

            }
            catch (Exception e)
            {
                logger.Error(e);
                args.isOpend = false;
            }
            // This is logged even when opening failed; the return value tells which happened.
            logger.Info("Serial opened");
            return args.isOpend;
        }
        /// <summary>
        /// Returns at once; ComCloseEvent is raised later from the new thread.
        /// </summary>
        public void Close()
        {
            Thread closeThread = new Thread(new ThreadStart(this.CloseSpThread));
            closeThread.Start();
        }

        /// <summary>
        /// isOpend in the event args is true only when closing threw.
        /// </summary>
        private void CloseSpThread()
        {
            SerialPortEventArgs args = new SerialPortEventArgs();
            args.isOpend = false;
            try
            {
                _serialPort.Close();
                // Removing a newly built delegate works because delegates compare equal by target
                // and method.
                _serialPort.DataReceived -= new SerialDataReceivedEventHandler(DataReceived);
            }
            catch (Exception e)
            {
                args.isOpend = true;
            }
            if (ComCloseEvent != null)
            {
                ComCloseEvent(this, args);
            }
        }
        public List<string> GetAllComPort()
        {
            return new List<string>(SerialPort.GetPortNames());
        }

        public bool IsOpen()
        {
            if (_serialPort.IsOpen)
            {
                return true;
            }
            return false;
        }
    }
}
