using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace BmsApplication.Service.CAN.PCAN
{
    #region Enumerations

    /// <summary>
    /// Baud rate codes for the CAN controller
    /// </summary>
    public enum TPCANBaudrate : ushort
    {
        /// <summary>
        /// 1 MBit/sec
        /// </summary>
        PCAN_BAUD_1M = 0x0014,

        /// <summary>
        /// 800 kBit/sec
        /// </summary>
        PCAN_BAUD_800K = 0x0016,

        /// <summary>
        /// 500 kBit/sec
        /// </summary>
        PCAN_BAUD_500K = 0x001C,

        /// <summary>
        /// 250 kBit/sec
        /// </summary>
        PCAN_BAUD_250K = 0x011C,

        /// <summary>
        /// 125 kBit/sec
        /// </summary>
        PCAN_BAUD_125K = 0x031C,

        /// <summary>
        /// 100 kBit/sec
        /// </summary>
        PCAN_BAUD_100K = 0x432F,

        /// <summary>
        /// 95,238 kBit/sec
        /// </summary>
        PCAN_BAUD_95K = 0xC34E,

        /// <summary>
        /// 83,333 KBit/sec
        /// </summary>
        PCAN_BAUD_83K = 0x852B,

        /// <summary>
        /// 50 kBit/sec
        /// </summary>
        PCAN_BAUD_50K = 0x472F,

        /// <summary>
        /// 47,619 kBit/sec
        /// </summary>
        PCAN_BAUD_47K = 0x1414,

        /// <summary>
        /// 33,333 kBit/sec
        /// </summary>
        PCAN_BAUD_33K = 0x8B2F,

        /// <summary>
        /// 20 kBit/sec
        /// </summary>
        PCAN_BAUD_20K = 0x532F,

        /// <summary>
        /// 10 kBit/sec
        /// </summary>
        PCAN_BAUD_10K = 0x672F,

        /// <summary>
        /// 5 kBit/sec
        /// </summary>
        PCAN_BAUD_5K = 0x7F7F
    };

    /// <summary>
    /// PCAN identifier mode
    /// </summary>
    public enum TPCANMode : byte
    {
        /// <summary>
        /// Standard 11-bit identifier mode
        /// </summary>
        PCAN_MODE_STANDARD = 0x00,

        /// <summary>
        /// Extended 29-bit identifier mode
        /// </summary>
        PCAN_MODE_EXTENDED = 0x02
    }

    /// <summary>
    /// Hardware Type Codes
    /// </summary>
    public enum TPCANType : byte
    {
        /// <summary>
        /// PCAN-ISA 82C200
        /// </summary>
        PCAN_TYPE_ISA = 0x01,

        /// <summary>
        /// PCAN-ISA SJA1000
        /// </summary>
        PCAN_TYPE_ISA_SJA = 0x09,

        /// <summary>
        /// PHYTEC ISA
        /// </summary>
        PCAN_TYPE_ISA_PHYTEC = 0x04,

        /// <summary>
        /// PCAN-Dongle 82C200
        /// </summary>
        PCAN_TYPE_DNG = 0x02,

        /// <summary>
        /// PCAN-Dongle EPP 82C200
        /// </summary>
        PCAN_TYPE_DNG_EPP = 0x03,

        /// <summary>
        /// PCAN-Dongle SJA1000
        /// </summary>
        PCAN_TYPE_DNG_SJA = 0x05,

        /// <summary>
        /// PCAN-Dongle EPP SJA1000
        /// </summary>
        PCAN_TYPE_DNG_SJA_EPP = 0x06

    }

    /// <summary>
    /// Kind of PCAN device behind a channel
    /// </summary>
    public enum TPCANDevice : byte
    {
        /// <summary>
        /// No device
        /// </summary>
        PCAN_NONE = 0x00,

        /// <summary>
        /// PCAN-USB adapter
        /// </summary>
        PCAN_USB = 0x05
    }

    /// <summary>
    /// Type of a PCAN message, as flags
    /// </summary>
    [Flags]
    public enum TPCANMessageType : byte
    {
        /// <summary>
        /// Data frame with an 11-bit identifier
        /// </summary>
        PCAN_MESSAGE_STANDARD = 0x00,

        /// <summary>
        /// Remote frame
        /// </summary>
        PCAN_MESSAGE_RTR = 0x01,

        /// <summary>
        /// 29-bit identifier
        /// </summary>
        PCAN_MESSAGE_EXTENDED = 0x02
    }

    #endregion

    #region Structures

    /// <summary>
    /// The information about a hardware that is available for use
    /// also under Plug & Play conditions
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct TPCANChannelInformation
    {
        /// <summary>
        /// The handle of an available PCAN Channel
        /// </summary>
        [MarshalAs(UnmanagedType.U2)]
        public UInt16 channel_handle;

        /// <summary>
        /// The type of PCAN hardware that is represented by the PCAN-Handle
        /// </summary>
        [MarshalAs(UnmanagedType.U1)]
        public TPCANDevice device_type;

        /// <summary>
        /// The number of the channel for devices witch several channels
        /// </summary>
        public byte controller_number;

        /// <summary>
        /// Indicator of available features in the device (FD, Partial I/O, ...)
        /// </summary>
        public UInt32 device_features;

        /// <summary>
        /// Custom name for PnP devices
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
        public string device_name;

        /// <summary>
        /// The device number of the device, assigned by the user
        /// </summary>
        public UInt32 device_id;

        /// <summary>
        /// Condition of the channel (available, occupied or not available)
        /// </summary>
        public UInt32 channel_condition;
    }

    /// <summary>
    /// Represents a PCAN message
    /// </summary>
    public struct TPCANMsg
    {
        /// <summary>
        /// 11/29-bit message identifier
        /// </summary>
        public UInt32 ID;

        /// <summary>
        /// Type of the message
        /// </summary>
        [MarshalAs(UnmanagedType.U1)]
        public TPCANMessageType MSGTYPE;

        /// <summary>
        /// Data Length Code of the message (0..8)
        /// </summary>
        public byte LEN;

        /// <summary>
        /// Data of the message (DATA[0]..DATA[7])
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] DATA;
    }

    /// <summary>
    /// Represents a PCAN message from a CAN FD channel
    /// </summary>
    public struct TPCANMsgFD
    {
        /// <summary>
        /// 11/29-bit message identifier
        /// </summary>
        public UInt32 ID;

        /// <summary>
        /// Type of the message
        /// </summary>
        [MarshalAs(UnmanagedType.U1)]
        public TPCANMessageType MSGTYPE;

        /// <summary>
        /// Data Length Code of the message
        /// </summary>
        public byte DLC;

        /// <summary>
        /// Data of the message (DATA[0]..DATA[63])
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public byte[] DATA;
    }

    /// <summary>
    /// Represents a timestamp of a received PCAN message
    /// Total Microseconds = micros + 1000 * millis + 0x100000000 * 1000 * millis_overflow
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct TPCANTimestamp
    {
        /// <summary>
        /// Base-value: milliseconds: 0.. 2^32-1
        /// </summary>
        public UInt32 millis;

        /// <summary>
        /// Roll-arounds of millis
        /// </summary>
        public UInt16 millis_overflow;

        /// <summary>
        /// Microseconds: 0..999
        /// </summary>
        public UInt16 micros;
    }

    #endregion
}
