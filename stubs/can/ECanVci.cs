// Stand-in for GCAN's ECanVci API (ECanVci.dll of the USBCAN adapters), which no package registry
// serves. Only the calls CanService makes: open/close the device, read its board info, init and
// start a channel, transmit, receive, and read the error info. One USBCAN-II device (index 0,
// channel 0) is plugged in, wired to the stand-in CAN bus (stubs/can/CanBus.cs).
using BmsApplication.Stubs.Can;

namespace BmsApplication.Service.CAN.GCAN
{
    /// <summary>Channel settings: acceptance filter, bit timing registers, mode (0 normal).</summary>
    public struct INIT_CONFIG
    {
        public uint AccCode;
        public uint AccMask;
        public byte Filter;
        public byte Timing0;
        public byte Timing1;
        public byte Mode;
    }

    /// <summary>One CAN frame: identifier, remote/extended flags, DLC and 8 data bytes.</summary>
    public struct CAN_OBJ
    {
        public uint ID;
        public byte RemoteFlag;
        public byte ExternFlag;
        public byte DataLen;
        public byte[] Data;
    }

    /// <summary>What the device tells about itself.</summary>
    public struct BOARD_INFO
    {
        public string str_hw_Type;
        public string str_Serial_Num;
        public byte can_Num;
    }

    public static class ECanVci
    {
        /// <summary>Device type code of the USBCAN-II.</summary>
        public const uint USBCAN2 = 4;

        private static readonly CanBusPort Channel0 = CanBus.Attach();
        private static readonly object Locker = new object();
        private static bool _deviceOpen;
        private static bool _initialized;

        private static bool _isOurs(uint deviceType, uint deviceInd, uint canInd)
        {
            return deviceType == USBCAN2 && deviceInd == 0 && canInd == 0;
        }

        public static ECANStatus OpenDevice(uint deviceType, uint deviceInd, uint reserved)
        {
            lock (Locker)
            {
                if (!_isOurs(deviceType, deviceInd, 0) || _deviceOpen) return ECANStatus.STATUS_ERR;
                _deviceOpen = true;
                return ECANStatus.STATUS_OK;
            }
        }

        public static ECANStatus CloseDevice(uint deviceType, uint deviceInd)
        {
            lock (Locker)
            {
                if (!_isOurs(deviceType, deviceInd, 0) || !_deviceOpen) return ECANStatus.STATUS_ERR;
                _deviceOpen = false;
                _initialized = false;
                Channel0.Online = false;
                Channel0.Clear();
                return ECANStatus.STATUS_OK;
            }
        }

        public static ECANStatus ReadBoardInfo(uint deviceType, uint deviceInd, out BOARD_INFO info)
        {
            info = new BOARD_INFO();
            if (!_isOurs(deviceType, deviceInd, 0) || !_deviceOpen) return ECANStatus.STATUS_ERR;
            info.str_hw_Type = "USBCAN-II";
            info.str_Serial_Num = "GC0000000001";
            info.can_Num = 1;
            return ECANStatus.STATUS_OK;
        }

        public static ECANStatus InitCAN(uint deviceType, uint deviceInd, uint canInd, ref INIT_CONFIG config)
        {
            lock (Locker)
            {
                if (!_isOurs(deviceType, deviceInd, canInd) || !_deviceOpen) return ECANStatus.STATUS_ERR;
                // A bit time needs nonzero segment fields in Timing1.
                if (config.Timing1 == 0 || config.Mode > 2) return ECANStatus.STATUS_ERR;
                _initialized = true;
                return ECANStatus.STATUS_OK;
            }
        }

        public static ECANStatus StartCAN(uint deviceType, uint deviceInd, uint canInd)
        {
            lock (Locker)
            {
                if (!_isOurs(deviceType, deviceInd, canInd) || !_initialized) return ECANStatus.STATUS_ERR;
                Channel0.Clear();
                Channel0.AckErrors = 0;
                Channel0.Online = true;
                return ECANStatus.STATUS_OK;
            }
        }

        /// <summary>Sends the first <paramref name="length"/> frames of the array.</summary>
        public static ECANStatus Transmit(uint deviceType, uint deviceInd, uint canInd, CAN_OBJ[] send, ushort length)
        {
            if (!_isOurs(deviceType, deviceInd, canInd) || !Channel0.Online) return ECANStatus.STATUS_ERR;
            for (int i = 0; i < length; i++)
            {
                if (send[i].DataLen > 8 || send[i].Data == null || send[i].Data.Length < send[i].DataLen) return ECANStatus.STATUS_ERR;
                // An 11-bit frame cannot carry a larger id.
                if (send[i].ExternFlag == 0 && send[i].ID > 0x7FF) return ECANStatus.STATUS_ERR;
                var data = new byte[send[i].DataLen];
                System.Array.Copy(send[i].Data, data, data.Length);
                Channel0.Send(new CanBusFrame
                {
                    Id = send[i].ID,
                    Extended = send[i].ExternFlag != 0,
                    Remote = send[i].RemoteFlag != 0,
                    Data = data
                });
            }
            return ECANStatus.STATUS_OK;
        }

        public static uint GetReceiveNum(uint deviceType, uint deviceInd, uint canInd)
        {
            if (!_isOurs(deviceType, deviceInd, canInd) || !Channel0.Online) return 0;
            return (uint)Channel0.Pending;
        }

        /// <summary>Takes the oldest received frame; STATUS_ERR when none is queued.</summary>
        public static ECANStatus Receive(uint deviceType, uint deviceInd, uint canInd, out CAN_OBJ receive, uint length, int waitTime)
        {
            receive = new CAN_OBJ { Data = new byte[8] };
            if (!_isOurs(deviceType, deviceInd, canInd) || !Channel0.Online || length < 1) return ECANStatus.STATUS_ERR;
            if (!Channel0.TryTake(out var frame)) return ECANStatus.STATUS_ERR;
            receive.ID = frame.Id;
            receive.ExternFlag = (byte)(frame.Extended ? 1 : 0);
            receive.RemoteFlag = (byte)(frame.Remote ? 1 : 0);
            receive.DataLen = (byte)frame.Data.Length;
            System.Array.Copy(frame.Data, receive.Data, frame.Data.Length);
            return ECANStatus.STATUS_OK;
        }

        /// <summary>
        /// Error state of the channel since the last read (ErrCode 0: none; 0x0400 bit: frames
        /// not acknowledged); reading clears it.
        /// </summary>
        public static ECANStatus ReadErrInfo(uint deviceType, uint deviceInd, uint canInd, out CAN_ERR_INFO errInfo)
        {
            errInfo = new CAN_ERR_INFO { Passive_ErrData = new byte[3] };
            if (!_isOurs(deviceType, deviceInd, canInd) || !_deviceOpen) return ECANStatus.STATUS_ERR;
            if (Channel0.AckErrors > 0)
            {
                errInfo.ErrCode = 0x0400;
                errInfo.Passive_ErrData[2] = (byte)System.Math.Min(Channel0.AckErrors, 255);
                Channel0.AckErrors = 0;
            }
            return ECANStatus.STATUS_OK;
        }
    }
}
