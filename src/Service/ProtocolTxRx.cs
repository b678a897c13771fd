/*
 * Sends BMS requests over a serial port or CAN and parses the replies that build up in a shared
 * static receive buffer. Serial receive events append bytes to RxTxList, stamp rxTs and release a
 * semaphore, and checkProtocol then tries to decode a snapshot of that buffer. Requests carry the
 * upgrade, 1363, NMEA, ISDN, gartarix or BackupPower protocols. Before sending, the serial path
 * saves the request's address and command codes in static fields, and the parse path hands these
 * to the response handlers, so each reply is decoded against the last request sent. One instance
 * is shared through GetInstance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using log4net;
using System.Text;
using System.Windows.Forms;
using BmsApplication.Config;
using BmsApplication.Constant;
using BmsApplication.Enum1363;
using BmsApplication.Interface;
using BmsApplication.Model;
using BmsApplication.Service.Protocol.ISDN;
using BmsApplication.Service.Props;
using BmsApplication.Util;
using BmsApplication.Service.Protocol.Protocol1363;
using BmsApplication.Service.Protocol.GartaRix;
using BmsApplication.Service.Protocol.NMEA;
using BmsApplication.EnumBus;
using BmsApplication.Properties;
using BmsApplication.Service.Serial;
using BmsApplication.Service.UpGrade;
using BmsApplication.Model.UpGrade;

namespace BmsApplication.Service
{
    /// <summary>
    /// Implements ISerialView so that SerialService can give it a reference to itself and subscribe
    /// its close and receive handlers to the serial model's events.
    /// </summary>
    class ProtocolTxRx : ISerialView
    {
        private static readonly ILog logger = LogUtil.GetLogInstance(typeof(ProtocolTxRx));
        public static bool parseOk = false;                                     //解析成功
        /// <summary>
        /// Holds the bytes of the reply currently being received. SerialService clears it before
        /// every send. CheckFrame swaps in a new list instead of changing the old one in place, so
        /// anyone holding the old reference keeps the old bytes.
        /// </summary>
        public static LinkedList<byte> RxTxList = new LinkedList<byte>();       //一帧Buffer
        public static bool isRxing = false;                                     //是否正在接收
        /// <summary>
        /// FILETIME value: 100-nanosecond ticks since 1601 UTC, refreshed on every receive event.
        /// </summary>
        public static long rxTs = DateTime.UtcNow.ToFileTimeUtc();                          //接收时间戳
        public static long rxTsBak = DateTime.UtcNow.ToFileTimeUtc();                      //上次超时结束的时间戳
        public static LinkedList<byte> ReceivedFrames = new LinkedList<byte>(); //存储当前已接收的所有帧
        private SerialService _serialService;
        /// <summary>
        /// Address and CID2 of the last 1363-family or gartarix request; WhichProtocol passes them
        /// to the 1363 response handlers.
        /// </summary>
        private static byte _protocol1363Adr;
        private static byte _protocol1363Cid2;
        /// <summary>
        /// CID1 of the last ISDN request; the ISDN reply parser uses it to interpret the frame.
        /// </summary>
        private static byte _protocolIsdnCid1;
        private static readonly object Locker = new object();
        /// <summary>
        /// volatile keeps the double-checked lock in GetInstance from returning a partly built
        /// instance to another thread.
        /// </summary>
        private static volatile ProtocolTxRx _txRx;

        public static ProtocolTxRx GetInstance()
        {
            if (_txRx == null)
            {
                lock (Locker)
                {
                    // ReSharper disable once UseNullPropagation
                    if (_txRx == null)
                        _txRx = new ProtocolTxRx();
                }
            }
            return _txRx;
        }

        public static void BufferClear()
        {
            RxTxList.Clear();
        }

        public static bool _waitSignal = false;                     //当前帧结束
        public static bool recivedSignal = false;

        /// <summary>
        /// Returns 0 when a frame was recognised and handled and 1 otherwise, including when an
        /// exception is caught. The order is upgrade mode first, then web "update" mode, then 1363,
        /// then NMEA/ISDN by their head byte.
        /// </summary>
        public static int checkProtocol()
        {
            // Takes a snapshot array, so the whole parse works on fixed data even if a receive
            // event replaces RxTxList in the meantime.
            var received = RxTxList.ToArray();
            try
            {
                // When the UPGRADE bit is set in BmsUpGrade.status, only the upgrade frame check
                // runs and no other protocol is tried.
                if ((BmsUpGrade.status & (UInt64)PROTOCOL_STS.UPGRADE) != 0)
                {
                    //如果是升级协议
                    if (BmsUpGrade.GetInstance().CheckFrame(received)) 
                    {
                        logger.Info(Resources.DEBUG__Update_protocol_received);
                        BmsUpGrade.GetInstance().UpDataProcessing();
                        return 0;
                    }
                    return 1;
                }
                else
                {
                    // Extracted before the mode is known, but used only in the "update" branch
                    // below.
                    byte[] data = ProtocolOPT.getOneFrame(received, ProtocolNameEnum.ProtocolupGrade);
                    // In web "update" mode, a buffer without a valid upgrade frame returns 1 and
                    // the 1363/NMEA/ISDN parsers are skipped.
                    if (WebService.GetInstance().ReceivedProtocol == "update")
                    {
                        if (data != null && WhichProtocol(data, ProtocolNameEnum.ProtocolupGrade))
                        {
                            SerialUpGradeProcessService.Update();
                            return 0;
                        }
                        return 1;
                    }
                    var data1363 = BmsSc1363.CheckFrame(received);
                    if (data1363 != null && WhichProtocol(data1363, ProtocolNameEnum.Protocol1363))
                    {
                        // A 1363 reply that parses correctly marks the BLE/1363 send as
                        // acknowledged in the upgrade button status.
                        UpGradeModel.BtnStatus.CurStatus = (ulong)BLE_1363_STS.SEND_OK;
                        if (MonitorConfig.serialProtocolParseEnable)
                        {
                            logger.Info(Resources.DEBUG__1363_protocol_received);
                        }
                        // The NMEA/ISDN check below runs only when no 1363 frame was found. A 1363
                        // frame that fails to parse falls through to return 1.
                        return 0;
                    }
                    // Not 1363: NMEA and ISDN replies are told apart by their head.
                    if (data1363 == null && WhichProtocol(received))
                    {
                        return 0;
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
            return 1;
        }

        /**
         * @param milliSecond 延时ms
         */
        public static void Delay(int milliSecond)
        {
            // Busy-waits while pumping UI messages, so the window stays responsive during the
            // delay; the thread is kept busy rather than sleeping.
            var start = Environment.TickCount;
            while ((Math.Abs(Environment.TickCount - start)) < milliSecond)
            {
                Application.DoEvents();
            }
        }

        /// <summary>
        /// Picks the transport from the configured device type. For an unknown type it logs the
        /// error and returns false without sending.
        /// </summary>
        public bool Tx(string protocol, byte ver, byte adr, byte cid1, byte cid2, byte[] commandInfo) {
            bool success = false;   //发送是否成功
            switch(DeviceTypeService.GetDeviceType()) {
                case (int)DeviceTypeModel.DeviceTypeEnum.SerialEnum:
                    success = _protocolTxSerial(protocol, ver, adr, cid1, cid2, commandInfo);
                    break;
                case (int)DeviceTypeModel.DeviceTypeEnum.CanEnum:
                    success = _protocolTxCan(protocol, ver, adr, cid1, cid2, commandInfo);
                    break;
                default:
                    logger.Error("DeviceType is null");
                    break;
            }
            return success;
        }

        /**
         * <summary>通过RS232、RS485发送报文</summary>
         * @param protocol 通讯协议
         * @param ver 版本
         * @param adr 地址
         * @param cid1 命令码
         * @param cid2 数据标识
         * @param commandInfo 数据
         */
        private bool _protocolTxSerial(string protocol, byte ver, byte adr, byte cid1, byte cid2, byte[] commandInfo) {
            // The 1363, 1363_7E, BackupPower, gartarix and ISDN requests are framed by
            // BmsSc1363.requestSM, and NMEA commandInfo is sent as is. The reply context is saved
            // before sending, so it is overwritten even if the send fails.
            bool success = false;
            switch (protocol)
            {
                case "BackupPower":
                case "1363_7E":
                case "1363":
                    _protocol1363Adr = adr;
                    _protocol1363Cid2 = cid2;
                    success = _serialService.SendDataToCom(BmsSc1363.requestSM(ver, adr, cid1, cid2, commandInfo));   //写通讯缓冲,等待回复
                    break;
                case "NMEA":
                    success = _serialService.SendDataToCom(commandInfo);
                    break;
                case "ISDN":
                    _protocolIsdnCid1 = cid1;
                    success = _serialService.SendDataToCom(BmsSc1363.requestSM(ver, adr, cid1, cid2, commandInfo));
                    break;
                case "gartarix":
                    _protocol1363Adr = adr;
                    _protocol1363Cid2 = cid2;
                    success = _serialService.SendDataToCom(BmsSc1363.requestSM(ver, adr, cid1, cid2, commandInfo));   //写通讯缓冲,等待回复
                    break;
                default:
                    return false;
            }
            return success;
        }

        /**
         * <summary>通过CAN发送报文</summary>
         * @param protocol，request报文内容，应答与请求的通讯地址与功能码相反
         */
        private bool _protocolTxCan(string protocol, byte ver, byte adr, byte cid1, byte cid2, byte[] commandInfo) {
            //报文拼接
            uint canSendId = generateCanId(adr, cid2);
            // The request is framed the same way as on serial and then split into CAN frames: a
            // start frame holding the frame count, followed by data frames that each begin with a
            // sequence number.
            byte[] request = BmsSc1363.requestSM(ver, adr, cid1, cid2, commandInfo);
            StringBuilder sb = new StringBuilder("request Record:");
            for (int i = 0; i <= request.Length - 1; i++)
            {
                sb.Append(string.Format("{0:X2} ", request[i]));
            }
            logger.Info(sb);
            int len = request.Length;                                            //报文长度
            // Counts one start frame plus the data frames. For example, if FrameLength is 8 and
            // SequenceSeat is 1, an 18-byte request gives ceil(18/7)=3 data frames plus 1 start
            // frame, so frameNumber is 4.
            int frameNumber = Convert.ToInt32(Math.Round(Math.Ceiling((double)len / (UpgradeConfig.FrameLength - UpgradeConfig.SequenceSeat)))) + 1; //需要的总帧数
            byte[] CmdStart = new byte[8];
            // The frame count goes into byte 1 as a single byte, or into bytes 2–3 big-endian when
            // the sequence number takes two bytes; the other bytes of the start frame stay zero.
            if (UpgradeConfig.SequenceSeat == 1)
            {
                CmdStart[1] = (byte)frameNumber;
            }else
            {
                CmdStart[2] = (byte)(frameNumber >> 8);
                CmdStart[3] = (byte)(frameNumber);
            }
            CanService.CanTx(canSendId, UpgradeConfig.FrameLengthHex, CmdStart, 1, 0); //发送for循环内先置i=1
            int commandStart = 0;
            //分帧写缓冲发送
            for (int i = 1; i <= frameNumber - 1; i++)
            {
                // Data frames are numbered 1 to frameNumber−1, matching the count sent in the
                // start frame, with the sequence number written in the same width the start frame
                // uses.
                ArrayList frameBytes = new ArrayList();
                if (UpgradeConfig.SequenceSeat == 1)
                {
                    frameBytes.Add((byte)(i));
                }
                else
                {
                    frameBytes.Add((byte)(i >> 8));
                    frameBytes.Add((byte)(i));
                }
                // The last data frame can be shorter than 8 bytes, because frameBytes.Count sets
                // the CAN DLC.
                for (int j = 1; j <= 8 - UpgradeConfig.SequenceSeat; j++)
                {
                    if (commandStart < len)
                    {
                        frameBytes.Add(request[commandStart++]);
                    }
                }
                var sendArray = frameBytes.ToArray(typeof(byte)) as byte[];
                // For a protocol outside the 1363 family, false is returned after the start frame
                // has already gone out.
                if (protocol == "BackupPower" || protocol == "1363_7E" || protocol == "1363")
                {
                    _protocol1363Adr = adr;
                    _protocol1363Cid2 = cid2;
                    CanService.CanTx(canSendId, Convert.ToByte(frameBytes.Count), sendArray, 1, 0);   //写通讯缓冲,等待回复
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        public void SetService(SerialService service)
        {
            this._serialService = service;
        }

        /**
         * <summary>从报文中读取帧ID</summary>
         */
        private static uint _getFrameId(byte[] receiveData) {
            // Reads bytes 2–5 most-significant first on a little-endian host, e.g. 00 00 01 02
            // gives 0x102. Throws if fewer than 6 bytes are present.
            int idOffset = 2;
            return BitConverter.ToUInt32(new byte[] { receiveData[idOffset + 3], receiveData[idOffset + 2], receiveData[idOffset + 1], receiveData[idOffset] }, 0);
        }

        public void OpenComEvent(object sender, SerialPortEventArgs e)
        {
            // Only logs; SerialService subscribes the close and receive handlers but not this one.
            logger.Info("System.NotImplementedException");
        }

        public void CloseComEvent(object sender, SerialPortEventArgs e)
        {
            logger.Info("Serial closed");
        }

        /**
         * <summary>检查并组帧。从缓冲中解析出一帧协议,并通知上层解析。</summary>
         */
        public void CheckFrame(byte[] data)
        {
            // Appends each chunk received to RxTxList. The 2000-byte cap below keeps a buffer that
            // never yields a frame from growing without limit.
            try
            {
                //如果检测到意外增长,那么清空数组接收
                if (RxTxList.Count > 2000)
                {
                    // Once more than 2000 bytes are held, the old bytes are dropped and the buffer
                    // restarts with just this chunk.
                    RxTxList.Clear();
                    RxTxList = new LinkedList<byte>();
                    foreach (byte d in data)
                    {
                        RxTxList.AddLast(d);
                    }
                }
                else
                {
                    // Builds a new list of old bytes followed by new ones, so the order of arrival
                    // is kept.
                    RxTxList = new LinkedList<byte>(RxTxList.ToArray().Concat(data).ToArray());
                }
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
        }

        /**
         * <summary>接收到消息处理</summary>
         */
        public void ComReceiveDataEvent(object sender, SerialPortEventArgs e)
        {
            // Appends the chunk, marks reception as active, stamps the time and wakes the waiting
            // parser through the semaphore.
            var data = e.receivedBytes;
            CheckFrame(data);
            isRxing = true;
            rxTs = DateTime.UtcNow.ToFileTimeUtc();
            //只要接收到串口数据,程序就解析
            try
            {
                // Any exception from Release is swallowed so that the serial event handler never
                // throws.
                Program.semSerialComIn.Release();
            }
            catch (Exception) { }
            return;
        }

        /**
         * <summary>根据CID1生成canId</summary>
         * CAN帧ID可以使用0X00~0X7FF（11位ID）或者0X00~0X1FFFFFFF（29位ID）的CAN帧ID。
         */
        public uint generateCanId(byte addr, byte cid2)
        {
            // Builds the CAN ID from the fixed byte 0x10, cid2, the address and
            // CommonConstant.ProtocolHead using ConvertUtil's combiners. The same ID is used for
            // the start frame and every data frame.
            return ConvertUtil.Hex16Combine(
                    ConvertUtil.Hex8Combine(0x10, cid2),
                    ConvertUtil.Hex8Combine(addr, CommonConstant.ProtocolHead));
        }

        public static bool WhichProtocol(byte[] data)
        {
            // Chooses the protocol whose head byte appears earliest in data; e.g. an ISDN head at
            // index 0 wins over an NMEA head at index 5. If no head is found, index stays 65535
            // and the default branch returns false.
            bool returnStatus = false;
            byte[] frame = null;
            int index = 65535;
            int foundIndex = 65535;
            for (int i = 0; i < ProtocolOPT.protocolHeadArray.Length; i++)
            {
                int headIndex = Array.IndexOf(data, ProtocolOPT.protocolHeadArray[i]);
                if (headIndex != -1)
                {
                    if (headIndex < foundIndex)
                    {
                        foundIndex = headIndex;
                        index = i;
                    }
                }
            }
            switch (index)
            {
                case (int)ProtocolNameEnum.ProtocolNMEA:
                    // The NMEA branch logs and parses from its own frame source rather than from
                    // data.
                    logger.Info(Encoding.Default.GetString(RxTxList.ToArray()));
                    try
                    {
                        var tmpInfo = BmsScNMEA.SmResponse(BmsScNMEA.GetOneFrame);
                        if (tmpInfo != null)
                        {
                            returnStatus = true;
                        }
                    }
                    catch (Exception e)
                    {
                        logger.Error(e);
                    }
                    break;
                case (int)ProtocolNameEnum.ProtocolISDN:
                    // Cuts the frame between the ISDN head and tail, validates it, and then
                    // decodes it with the CID1 saved when the request was sent.
                    frame = ProtocolOPT.getOneFrame(data, ProtocolOPT.protocolHeadArray[index],
                        ProtocolOPT.protocolHeadTail[index]);
                    try
                    {
                        if (BmsScIsdn.CheckRtn(frame))
                        {
                            var tmpInfo = BmsScIsdn.SmResponse(_protocolIsdnCid1, frame);
                            if (tmpInfo != null)
                            {
                                returnStatus = true;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        logger.Error(e);
                    }
                    break;
                default:
                    logger.Info("暂时不支持此协议!");
                    break;
            }
            return returnStatus;
        }

        /// <summary>
        /// 根据指定通讯协议解析串口收到的有效数据包
        /// </summary>
        /// <param name="originalData">收到的原始byte[]数据</param>
        /// <param name="protocolName">指定的通讯协议</param>
        public static bool WhichProtocol(byte[] originalData, ProtocolNameEnum protocolName)
        {
            // Returns true only when the chosen protocol's handler accepts the frame; exceptions
            // are logged and leave false.
            bool returnStatus = false;
            switch (protocolName)
            {
                case ProtocolNameEnum.Protocol1363:
                    try
                    {
                        // The 1363 frame travels as ASCII hex, so it is converted to bytes first.
                        // Byte 1 of the converted frame then selects the PyLon handler (0x20) or
                        // the generic BmsSc1363 handler (0x22); any other value returns false.
                        byte[] asciiValue = ConvertUtil.Ascii2Hex1363(originalData);
                        if (BmsSc1363.CheckRtn(asciiValue))
                        {
                            switch (asciiValue[1])
                            {
                                case 0x20:
                                    if (PyLonSc1363.SmResponse(_protocol1363Adr, _protocol1363Cid2, asciiValue, originalData) != null)
                                    {
                                        returnStatus = true;
                                    }
                                    break;
                                case 0x22:
                                    if (BmsSc1363.SmResponse(_protocol1363Adr, _protocol1363Cid2, asciiValue, originalData) != null)
                                    {
                                        returnStatus = true;
                                    }
                                    break;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        logger.Info("rec：" + ConvertUtil.bytes2string(originalData));
                        logger.Error("通讯报文解析异常", e);
                    }
                    break;
                case ProtocolNameEnum.ProtocolupGrade:
                    // Upgrade frame layout: frame ID in bytes 2–5 and payload length in bytes 6–7,
                    // both big-endian, then the payload from byte 8. For example, length bytes 00
                    // 10 give 16 payload bytes.
                    byte payloadOffset = 8;
                    int lengthOffset = 6;
                    try
                    {
                        
                        uint frameId = _getFrameId(originalData);
                        byte[] pLen = new byte[2] { originalData[lengthOffset], originalData[lengthOffset + 1] };
                        if (BitConverter.IsLittleEndian)
                        {
                            Array.Reverse(pLen);
                        }
                        short len = BitConverter.ToInt16(pLen, 0);
                        // Take stops at the end of the array, so a length larger than the bytes
                        // received yields a shorter payload rather than an exception.
                        byte[] pData = originalData.Skip(payloadOffset).Take(len).ToArray();
                        returnStatus = SerialUpGradeProcessService.CheckFrame((UpGradeModel.ID_BMS_Enum)frameId, pData);
                        if (returnStatus)
                        {
                            logger.Info("Check Frame success!");
                        }else
                        {
                            logger.Error("Check Frame error!");
                        }
                    }
                    catch (Exception e)
                    {
                        logger.Error(e);
                    }
                    break;
                default:
                    logger.Info("暂时不支持此协议!");
                    break;
            }
            return returnStatus;
        }
    }
}
