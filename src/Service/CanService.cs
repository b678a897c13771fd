/*
 * Runs one CAN adapter at a time, PCAN or GCAN, behind a single lock. Call setCanBaudRate first,
 * then CanDeviceOpt to open or close the adapter. While it is open, CanTx sends frames and CanRx
 * drains the receive queue under the lock. CanRx then routes the frames outside the lock: upgrade
 * ids go to CanUpGradeProcessService, VelraRen ids go to VelraRenSc, and every other id counts as
 * a 1363 reply segment. Those segments are reassembled and passed to ProtocolTxRx. isOpen and
 * _openName pick the driver branch in every method, and they change only inside the lock after a
 * driver call has succeeded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using log4net;
using BmsApplication.Config;
using BmsApplication.Model;
using BmsApplication.Model.ProtocolCan.VelraRen;
using BmsApplication.Model.UpGrade;
using BmsApplication.Service.CAN.GCAN;
using BmsApplication.Service.CAN.PCAN;
using BmsApplication.Service.ProtocolCan.VelraRen;
using BmsApplication.Util;

namespace BmsApplication.Service
{
    /// <summary>
    /// Drives the one CAN adapter in use, a PEAK PCAN-USB (PCAN-Basic) or a GCAN USBCAN (ECanVci),
    /// chosen by CanName. Program polls CanRx and CanError every 100 ms while isOpen.
    /// </summary>
    public static class CanService
    {
        private static readonly ILog logger = LogUtil.GetLogInstance(typeof(CanService));
        /// <summary>
        /// Serializes every driver call (open, close, send, read, error poll and the GCAN probe in
        /// CanReadInfo), because these methods share one adapter handle.
        /// </summary>
        private static readonly object Locker = new object();

        /// <summary>
        /// Volatile so that IsOpen can read it without the lock. It becomes true only after a
        /// successful open and false only after a successful close.
        /// </summary>
        public static volatile bool isOpen = false;
        /// <summary>"PCAN" or "GCAN": the adapter CanDeviceOpt opens.</summary>
        public static string CanName = "";

        /// <summary>
        /// CanReadInfo may list other channels, but opening, sending, reading and closing always
        /// address this first PCAN channel and GCAN device 0, channel 0.
        /// </summary>
        private const ushort PcanChannel = PCANBasic.PCAN_USBBUS1;
        private const uint GcanType = ECanVci.USBCAN2;
        private const uint GcanIndex = 0;
        private const uint GcanChannel = 0;

        /// <summary>
        /// UpGradeModel.canBaudRate codes to BTR0/BTR1 bit timing (16 MHz SJA1000 clock), used as
        /// the PCAN baud rate and as the GCAN Timing0/Timing1.
        /// </summary>
        private static readonly Dictionary<byte, ushort> BaudTable = new Dictionary<byte, ushort>
        {
            { (byte)UpGradeModel.canBaudRate.Bps100k, (ushort)TPCANBaudrate.PCAN_BAUD_100K },
            { (byte)UpGradeModel.canBaudRate.Bps125k, (ushort)TPCANBaudrate.PCAN_BAUD_125K },
            { (byte)UpGradeModel.canBaudRate.Bps200k, 0x81FA },
            { (byte)UpGradeModel.canBaudRate.Bps250k, (ushort)TPCANBaudrate.PCAN_BAUD_250K },
            { (byte)UpGradeModel.canBaudRate.Bps400k, 0x80FA },
            { (byte)UpGradeModel.canBaudRate.Bps500k, (ushort)TPCANBaudrate.PCAN_BAUD_500K },
            { (byte)UpGradeModel.canBaudRate.Bps800k, (ushort)TPCANBaudrate.PCAN_BAUD_800K },
            { (byte)UpGradeModel.canBaudRate.Bps1M, (ushort)TPCANBaudrate.PCAN_BAUD_1M },
        };
        /// <summary>
        /// Defaults to 250k until setCanBaudRate changes it, and it is read only by _open, so a new
        /// code takes effect at the next open.
        /// </summary>
        private static byte _baudCode = (byte)UpGradeModel.canBaudRate.Bps250k;
        /// <summary>
        /// Empty while closed, otherwise "PCAN" or "GCAN". A value that matches neither case makes
        /// CanTx, CanRx, CanError and _close do nothing.
        /// </summary>
        private static string _openName = "";

        // 1363 reply being reassembled from its CAN segments
        private static readonly List<byte> _segments = new List<byte>();
        /// <summary>
        /// The count taken from the header segment includes the header itself: a count of 3 means
        /// the header (sequence 0) plus data segments 1 and 2.
        /// </summary>
        private static int _frameCount;
        private static int _nextSeq;

        public static bool IsOpen()
        {
            return isOpen;
        }

        public static void setCanBaudRate(byte code)
        {
            // The code is stored unchecked. A code missing from BaudTable shows up only at the
            // next open, which logs it and returns 1.
            _baudCode = code;
        }

        /// <summary>
        /// Names of the CAN adapters found, e.g. "PCAN_USBBUS1" and "GCAN_USBCAN-II_0"; never throws.
        /// </summary>
        public static List<string> CanReadInfo()
        {
            var names = new List<string>();
            try
            {
                if (PCANBasic.GetAttachedChannels(out TPCANChannelInformation[] channels) == TPCANStatus.PCAN_ERROR_OK)
                {
                    foreach (var channel in channels.Where(c => c.device_type != TPCANDevice.PCAN_NONE))
                    {
                        // The name is the device type name plus BUS plus the controller number
                        // counted from 1, so controller 0 of a PCAN_USB gives "PCAN_USBBUS1".
                        names.Add(string.Format("{0}BUS{1}", channel.device_type, channel.controller_number + 1));
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
            try
            {
                lock (Locker)
                {
                    // If the GCAN device is already open here, the probe neither reopens nor
                    // closes it, so listing adapters does not break the live connection.
                    bool ours = isOpen && _openName == "GCAN";
                    if (ours || ECanVci.OpenDevice(GcanType, GcanIndex, 0) == ECANStatus.STATUS_OK)
                    {
                        if (ECanVci.ReadBoardInfo(GcanType, GcanIndex, out BOARD_INFO info) == ECANStatus.STATUS_OK)
                        {
                            names.Add("GCAN_" + info.str_hw_Type + "_" + GcanIndex);
                        }
                        if (!ours)
                        {
                            ECanVci.CloseDevice(GcanType, GcanIndex);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
            return names;
        }

        /// <summary>
        /// Opens (open true) the adapter named "PCAN" or "GCAN" at the baud code last set, or closes
        /// the open one. Returns 0 on success and 1 on failure.
        /// </summary>
        public static int CanDeviceOpt(bool open, string name)
        {
            lock (Locker)
            {
                try
                {
                    // The try sits inside the lock, so a driver exception returns 1 and the next
                    // caller can still take the lock.
                    return open ? _open(name) : _close();
                }
                catch (Exception e)
                {
                    logger.Error(e);
                    return 1;
                }
            }
        }

        private static int _open(string name)
        {
            // The baud code is checked before any device is touched, so an unknown code opens
            // nothing.
            if (!BaudTable.TryGetValue(_baudCode, out ushort btr))
            {
                logger.Error("CAN baud rate code not supported: " + _baudCode);
                return 1;
            }
            // The name is matched by substring with PCAN tested first, so "PCAN_USBBUS1" selects
            // PCAN and a name containing both words also selects PCAN. A null name, or one
            // containing neither word, reaches the default case and returns 1.
            string adapter = name != null && name.Contains("PCAN") ? "PCAN"
                : name != null && name.Contains("GCAN") ? "GCAN" : null;
            switch (adapter)
            {
                case "PCAN":
                    TPCANStatus status = PCANBasic.Initialize(PcanChannel, (TPCANBaudrate)btr);
                    if (status != TPCANStatus.PCAN_ERROR_OK)
                    {
                        logger.Error("PCAN open failed: " + _pcanErrorText(status));
                        return 1;
                    }
                    break;
                case "GCAN":
                    // An acceptance mask of all ones lets every frame through. The BTR word is
                    // split high byte to Timing0 and low byte to Timing1, so 0x81FA gives Timing0
                    // 0x81 and Timing1 0xFA.
                    var config = new INIT_CONFIG
                    {
                        AccCode = 0,
                        AccMask = 0xFFFFFFFF,
                        Filter = 0,
                        Timing0 = (byte)(btr >> 8),
                        Timing1 = (byte)btr,
                        Mode = 0
                    };
                    if (ECanVci.OpenDevice(GcanType, GcanIndex, 0) != ECANStatus.STATUS_OK)
                    {
                        logger.Error("GCAN open device failed");
                        return 1;
                    }
                    // If init or start fails, the device is closed again so that a later open
                    // begins from a closed device; isOpen stays false.
                    if (ECanVci.InitCAN(GcanType, GcanIndex, GcanChannel, ref config) != ECANStatus.STATUS_OK
                        || ECanVci.StartCAN(GcanType, GcanIndex, GcanChannel) != ECANStatus.STATUS_OK)
                    {
                        logger.Error("GCAN init/start failed");
                        ECanVci.CloseDevice(GcanType, GcanIndex);
                        return 1;
                    }
                    break;
                default:
                    logger.Error("No CAN adapter named " + name);
                    return 1;
            }
            // State is set only after the driver has succeeded. The segment buffer is cleared so
            // that half of a reply from an earlier session cannot join the new one.
            _openName = adapter;
            _resetSegments();
            isOpen = true;
            logger.Info(adapter + " opened, baud code " + _baudCode);
            return 0;
        }

        private static int _close()
        {
            // With nothing open, _openName is empty, no case matches, and close returns 0 without
            // touching a driver.
            bool closed = true;
            switch (_openName)
            {
                case "PCAN":
                    TPCANStatus status = PCANBasic.Uninitialize(PcanChannel);
                    if (status != TPCANStatus.PCAN_ERROR_OK)
                    {
                        logger.Error("PCAN close failed: " + _pcanErrorText(status));
                        closed = false;
                    }
                    break;
                case "GCAN":
                    if (ECanVci.CloseDevice(GcanType, GcanIndex) != ECANStatus.STATUS_OK)
                    {
                        logger.Error("GCAN close failed");
                        closed = false;
                    }
                    break;
            }
            // On a driver failure, isOpen and _openName are kept, so the state still names the
            // open adapter and close can be called again.
            if (!closed)
            {
                return 1;
            }
            logger.Info(_openName + " closed");
            isOpen = false;
            _openName = "";
            return 0;
        }

        /// <summary>
        /// Sends one frame: id, DLC len, data padded with zeros to 8 bytes, extended (29-bit id)
        /// and remote flags as 0/1.
        /// </summary>
        public static void CanTx(uint id, byte len, byte[] data, byte extended, byte remote)
        {
            var frame = new byte[8];
            // Copies min(data length, len, 8) bytes and leaves the rest zero: len 3 with 5 data
            // bytes sends those 3 bytes then 5 zeros. A null data array throws here, before the
            // lock is taken.
            Array.Copy(data, frame, Math.Min(Math.Min(data.Length, (int)len), 8));
            lock (Locker)
            {
                if (!isOpen)
                {
                    // The frame is dropped with only a log line; the caller gets no indication
                    // that it was not sent.
                    logger.Error("CAN is not open, frame not sent: 0x" + id.ToString("X"));
                    return;
                }
                switch (_openName)
                {
                    case "PCAN":
                        var msg = new TPCANMsg
                        {
                            ID = id,
                            LEN = len,
                            DATA = frame,
                            MSGTYPE = (extended != 0 ? TPCANMessageType.PCAN_MESSAGE_EXTENDED : TPCANMessageType.PCAN_MESSAGE_STANDARD)
                                      | (remote != 0 ? TPCANMessageType.PCAN_MESSAGE_RTR : TPCANMessageType.PCAN_MESSAGE_STANDARD)
                        };
                        TPCANStatus status = PCANBasic.Write(PcanChannel, ref msg);
                        if (status != TPCANStatus.PCAN_ERROR_OK)
                        {
                            logger.Error("PCAN send failed: " + _pcanErrorText(status));
                        }
                        break;
                    case "GCAN":
                        var obj = new CAN_OBJ
                        {
                            ID = id,
                            DataLen = len,
                            Data = frame,
                            ExternFlag = extended,
                            RemoteFlag = remote
                        };
                        if (ECanVci.Transmit(GcanType, GcanIndex, GcanChannel, new[] { obj }, 1) != ECANStatus.STATUS_OK)
                        {
                            logger.Error("GCAN send failed: 0x" + id.ToString("X"));
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Reads every queued frame and routes it: upgrade replies to CanUpGradeProcessService,
        /// VelraRen frames to VelraRenSc, the rest as 1363 reply segments.
        /// </summary>
        public static void CanRx()
        {
            var frames = new List<Tuple<uint, byte[], int>>();
            lock (Locker)
            {
                if (!isOpen)
                {
                    return;
                }
                try
                {
                    switch (_openName)
                    {
                        case "PCAN":
                            // Reads until the driver reports anything other than OK, which is
                            // normally an empty queue, all within one hold of the lock.
                            while (PCANBasic.Read(PcanChannel, out TPCANMsg msg, out TPCANTimestamp ts) == TPCANStatus.PCAN_ERROR_OK)
                            {
                                frames.Add(Tuple.Create(msg.ID, msg.DATA, (int)msg.LEN));
                            }
                            break;
                        case "GCAN":
                            // The pending count is checked before each single-frame Receive, so
                            // the loop ends when the queue is empty or a receive fails.
                            while (ECanVci.GetReceiveNum(GcanType, GcanIndex, GcanChannel) > 0
                                   && ECanVci.Receive(GcanType, GcanIndex, GcanChannel, out CAN_OBJ obj, 1, 0) == ECANStatus.STATUS_OK)
                            {
                                frames.Add(Tuple.Create(obj.ID, obj.Data, (int)obj.DataLen));
                            }
                            break;
                    }
                }
                catch (Exception e)
                {
                    // Frames read before an exception are kept and are still routed below.
                    logger.Error(e);
                }
            }
            // Routed outside the lock: the upgrade handlers answer at once through CanTx.
            foreach (var frame in frames)
            {
                try
                {
                    // Each frame has its own try, so one failing handler does not stop the frames
                    // after it.
                    _route(frame.Item1, frame.Item2, frame.Item3);
                }
                catch (Exception e)
                {
                    logger.Error(e);
                }
            }
        }

        private static void _route(uint id, byte[] data, int len)
        {
            // Routing is by exact id. Upgrade ids are tested before VelraRen ids, so an id defined
            // in both goes to the upgrade service, and any other id is treated as a 1363 segment.
            if (Enum.IsDefined(typeof(UpGradeModel.ID_BMS_Enum), (int)id))
            {
                CanUpGradeProcessService.CheckFrame((UpGradeModel.ID_BMS_Enum)id, data, len);
            }
            else if (Enum.IsDefined(typeof(VelraRenModel.ID_BMS_Enum), (int)id))
            {
                VelraRenSc.CheckFrame((VelraRenModel.ID_BMS_Enum)id, data, len);
            }
            else
            {
                _collect1363(data, len);
            }
        }

        private static void _resetSegments()
        {
            _segments.Clear();
            _frameCount = 0;
            _nextSeq = 0;
        }

        /// <summary>
        /// Joins 1363 reply segments in the framing ProtocolTxRx._protocolTxCan sends (sequence 0:
        /// header with the frame count; sequence i: data) and, once all have come, hands the frame
        /// to ProtocolTxRx as received bytes.
        /// </summary>
        private static void _collect1363(byte[] data, int len)
        {
            // The sequence field is one byte when SequenceSeat is 1 and otherwise two bytes,
            // big-endian. A frame shorter than the field is ignored without changing the assembly
            // state.
            int seat = UpgradeConfig.SequenceSeat;
            if (len < seat)
            {
                return;
            }
            int seq = seat == 1 ? data[0] : (data[0] << 8) | data[1];
            // A header always restarts assembly and drops any partial reply. With a one-byte
            // field, the header 00 03 sets the count to 3.
            if (seq == 0)
            {
                _segments.Clear();
                _frameCount = seat == 1 ? data[1] : (data[2] << 8) | data[3];
                _nextSeq = 1;
                return;
            }
            // A gap, a repeat, or a sequence at or past the count drops the whole reply. A data
            // segment that arrives before any header meets a count of 0 and is dropped as well.
            if (seq != _nextSeq || seq >= _frameCount)
            {
                logger.Warn("CAN segment " + seq + " out of order, reply dropped");
                _resetSegments();
                return;
            }
            // Continuing the example, 01 41 42 43 adds 41 42 43 and 02 44 adds 44. That makes
            // _nextSeq 3, equal to the count, so 41 42 43 44 is delivered.
            _segments.AddRange(data.Skip(seat).Take(len - seat));
            _nextSeq++;
            if (_nextSeq == _frameCount)
            {
                var received = _segments.ToArray();
                _resetSegments();
                // The joined bytes go through the same receive event as serial data, with a null
                // sender. This runs on CanRx's thread, outside Locker.
                ProtocolTxRx.GetInstance().ComReceiveDataEvent(null, new SerialPortEventArgs { receivedBytes = received });
            }
        }

        /// <summary>Reads the adapter's error state and logs it when there is an error.</summary>
        public static void CanError()
        {
            lock (Locker)
            {
                if (!isOpen)
                {
                    return;
                }
                try
                {
                    switch (_openName)
                    {
                        case "PCAN":
                            TPCANStatus status = PCANBasic.GetStatus(PcanChannel);
                            if (status != TPCANStatus.PCAN_ERROR_OK)
                            {
                                logger.Error("PCAN: " + _pcanErrorText(status));
                            }
                            break;
                        case "GCAN":
                            // Only a nonzero error code is logged, and null passive error data is
                            // printed as empty.
                            if (ECanVci.ReadErrInfo(GcanType, GcanIndex, GcanChannel, out CAN_ERR_INFO err) == ECANStatus.STATUS_OK
                                && err.ErrCode != 0)
                            {
                                logger.Error(string.Format("GCAN error 0x{0:X4}, passive {1}, arbitration lost {2}",
                                    err.ErrCode, BitConverter.ToString(err.Passive_ErrData ?? new byte[0]), err.ArLost_ErrData));
                            }
                            break;
                    }
                }
                catch (Exception e)
                {
                    logger.Error(e);
                }
            }
        }

        private static string _pcanErrorText(TPCANStatus status)
        {
            // 256 characters is the buffer given to GetErrorText. If the lookup fails, the status
            // is logged as its hex code, for example "0x4".
            var text = new StringBuilder(256);
            if (PCANBasic.GetErrorText(status, 0, text) != TPCANStatus.PCAN_ERROR_OK)
            {
                return "0x" + ((uint)status).ToString("X");
            }
            return text.ToString();
        }
    }
}
