// Stand-in for PEAK-System's PCAN-Basic API (PCANBasic.dll and its .NET class), which no package
// registry serves. Only the calls CanService makes: list the attached channels, initialize and
// uninitialize a channel, write and read messages, read the channel status and its text.
// One PCAN-USB channel is attached, wired to the stand-in CAN bus (stubs/can/CanBus.cs).
using System.Text;
using BmsApplication.Stubs.Can;

namespace BmsApplication.Service.CAN.PCAN
{
    /// <summary>Result codes of the PCAN-Basic calls.</summary>
    public enum TPCANStatus : uint
    {
        PCAN_ERROR_OK = 0x00000,
        /// <summary>Frames were sent that no node acknowledged.</summary>
        PCAN_ERROR_BUSHEAVY = 0x00008,
        /// <summary>The receive queue is empty.</summary>
        PCAN_ERROR_QRCVEMPTY = 0x00020,
        /// <summary>No such channel.</summary>
        PCAN_ERROR_ILLHW = 0x01400,
        /// <summary>A parameter value is not valid.</summary>
        PCAN_ERROR_ILLPARAMVAL = 0x08000,
        /// <summary>The channel is not initialized, or is already initialized by another user.</summary>
        PCAN_ERROR_INITIALIZE = 0x40000
    }

    public static class PCANBasic
    {
        /// <summary>Handle of the first PCAN-USB channel.</summary>
        public const ushort PCAN_USBBUS1 = 0x51;

        private static readonly CanBusPort Usb1 = CanBus.Attach();
        private static readonly object Locker = new object();

        public static TPCANStatus GetAttachedChannels(out TPCANChannelInformation[] channels)
        {
            channels = new[]
            {
                new TPCANChannelInformation
                {
                    channel_handle = PCAN_USBBUS1,
                    device_type = TPCANDevice.PCAN_USB,
                    controller_number = 0,
                    device_name = "PCAN-USB",
                    channel_condition = Usb1.Online ? 2u : 1u
                }
            };
            return TPCANStatus.PCAN_ERROR_OK;
        }

        public static TPCANStatus Initialize(ushort channel, TPCANBaudrate btr0btr1)
        {
            lock (Locker)
            {
                if (channel != PCAN_USBBUS1) return TPCANStatus.PCAN_ERROR_ILLHW;
                if (Usb1.Online) return TPCANStatus.PCAN_ERROR_INITIALIZE;
                // BTR1's segment fields must be nonzero for a bit time to exist.
                if (((ushort)btr0btr1 & 0xFF) == 0) return TPCANStatus.PCAN_ERROR_ILLPARAMVAL;
                Usb1.Clear();
                Usb1.AckErrors = 0;
                Usb1.Online = true;
                return TPCANStatus.PCAN_ERROR_OK;
            }
        }

        public static TPCANStatus Uninitialize(ushort channel)
        {
            lock (Locker)
            {
                if (channel != PCAN_USBBUS1) return TPCANStatus.PCAN_ERROR_ILLHW;
                if (!Usb1.Online) return TPCANStatus.PCAN_ERROR_INITIALIZE;
                Usb1.Online = false;
                Usb1.Clear();
                return TPCANStatus.PCAN_ERROR_OK;
            }
        }

        public static TPCANStatus Write(ushort channel, ref TPCANMsg msg)
        {
            if (channel != PCAN_USBBUS1) return TPCANStatus.PCAN_ERROR_ILLHW;
            if (!Usb1.Online) return TPCANStatus.PCAN_ERROR_INITIALIZE;
            if (msg.LEN > 8 || msg.DATA == null || msg.DATA.Length < msg.LEN) return TPCANStatus.PCAN_ERROR_ILLPARAMVAL;
            // An 11-bit frame cannot carry a larger id.
            if ((msg.MSGTYPE & TPCANMessageType.PCAN_MESSAGE_EXTENDED) == 0 && msg.ID > 0x7FF) return TPCANStatus.PCAN_ERROR_ILLPARAMVAL;
            var data = new byte[msg.LEN];
            System.Array.Copy(msg.DATA, data, msg.LEN);
            Usb1.Send(new CanBusFrame
            {
                Id = msg.ID,
                Extended = (msg.MSGTYPE & TPCANMessageType.PCAN_MESSAGE_EXTENDED) != 0,
                Remote = (msg.MSGTYPE & TPCANMessageType.PCAN_MESSAGE_RTR) != 0,
                Data = data
            });
            return TPCANStatus.PCAN_ERROR_OK;
        }

        public static TPCANStatus Read(ushort channel, out TPCANMsg msg, out TPCANTimestamp timestamp)
        {
            msg = new TPCANMsg { DATA = new byte[8] };
            timestamp = new TPCANTimestamp();
            if (channel != PCAN_USBBUS1) return TPCANStatus.PCAN_ERROR_ILLHW;
            if (!Usb1.Online) return TPCANStatus.PCAN_ERROR_INITIALIZE;
            if (!Usb1.TryTake(out var frame)) return TPCANStatus.PCAN_ERROR_QRCVEMPTY;
            msg.ID = frame.Id;
            msg.MSGTYPE = (frame.Extended ? TPCANMessageType.PCAN_MESSAGE_EXTENDED : TPCANMessageType.PCAN_MESSAGE_STANDARD)
                          | (frame.Remote ? TPCANMessageType.PCAN_MESSAGE_RTR : TPCANMessageType.PCAN_MESSAGE_STANDARD);
            msg.LEN = (byte)frame.Data.Length;
            System.Array.Copy(frame.Data, msg.DATA, frame.Data.Length);
            timestamp.millis = (uint)System.Environment.TickCount;
            return TPCANStatus.PCAN_ERROR_OK;
        }

        /// <summary>Bus state of the channel; reading it clears the ACK error count.</summary>
        public static TPCANStatus GetStatus(ushort channel)
        {
            if (channel != PCAN_USBBUS1) return TPCANStatus.PCAN_ERROR_ILLHW;
            if (!Usb1.Online) return TPCANStatus.PCAN_ERROR_INITIALIZE;
            if (Usb1.AckErrors > 0)
            {
                Usb1.AckErrors = 0;
                return TPCANStatus.PCAN_ERROR_BUSHEAVY;
            }
            return TPCANStatus.PCAN_ERROR_OK;
        }

        public static TPCANStatus GetErrorText(TPCANStatus error, ushort language, StringBuilder buffer)
        {
            buffer.Clear();
            switch (error)
            {
                case TPCANStatus.PCAN_ERROR_OK: buffer.Append("No error"); break;
                case TPCANStatus.PCAN_ERROR_BUSHEAVY: buffer.Append("Bus error: frames not acknowledged"); break;
                case TPCANStatus.PCAN_ERROR_QRCVEMPTY: buffer.Append("Receive queue is empty"); break;
                case TPCANStatus.PCAN_ERROR_ILLHW: buffer.Append("Channel handle is not valid"); break;
                case TPCANStatus.PCAN_ERROR_ILLPARAMVAL: buffer.Append("Parameter value is not valid"); break;
                case TPCANStatus.PCAN_ERROR_INITIALIZE: buffer.Append("Channel is not initialized or already in use"); break;
                default: return TPCANStatus.PCAN_ERROR_ILLPARAMVAL;
            }
            return TPCANStatus.PCAN_ERROR_OK;
        }
    }
}
