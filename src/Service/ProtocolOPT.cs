using System;
using System.Collections;
using BmsApplication.EnumBus;

namespace BmsApplication.Service
{
    /// <summary>
    /// Heads and tails of the protocols the receive path tells apart, and cutting one frame out of
    /// the receive buffer. The first four entries of the head/tail tables follow ProtocolNameEnum;
    /// "BackupPower" is the 1363 framing under its own head.
    /// </summary>
    public static class ProtocolOPT
    {
        //                                            1363 '~', NMEA '$', ISDN, upgrade '?', BackupPower '<'
        public static byte[] protocolHeadArray = { 0x7E, 0x24, 0xAA, 0x3F, 0x3C };
        public static byte[] protocolHeadTail = { 0x0D, 0x0A, 0x55, 0x0D, 0x0D };

        /// <summary>
        /// Protocol name -> index into protocolHeadArray / protocolHeadTail (boxed int).
        /// </summary>
        public static Hashtable protocolTable = new Hashtable
        {
            { "1363", (int)ProtocolNameEnum.Protocol1363 },
            { "BackupPower", 4 },
        };

        /// <summary>
        /// Upgrade frame: head, address, 4-byte id, 2-byte big-endian data length, data, 2-byte CRC,
        /// tail. Returns the first whole frame from its head, or null while it is incomplete (or
        /// when it does not end on the tail); never throws.
        /// </summary>
        public static byte[] getOneFrame(byte[] data, ProtocolNameEnum protocol)
        {
            try
            {
                if (data == null)
                {
                    return null;
                }
                int idx = (int)protocol;
                if (protocol != ProtocolNameEnum.ProtocolupGrade)
                {
                    return getOneFrame(data, protocolHeadArray[idx], protocolHeadTail[idx]);
                }
                int start = Array.IndexOf(data, protocolHeadArray[idx]);
                if (start < 0 || data.Length - start < 8)
                {
                    return null;
                }
                int len = (data[start + 6] << 8) | data[start + 7];
                int total = 8 + len + 3;
                if (data.Length - start < total || data[start + total - 1] != protocolHeadTail[idx])
                {
                    return null;
                }
                byte[] frame = new byte[total];
                Array.Copy(data, start, frame, 0, total);
                return frame;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// The bytes from the first head to the first tail after it, both included; null when either
        /// is missing.
        /// </summary>
        public static byte[] getOneFrame(byte[] data, byte head, byte tail)
        {
            if (data == null)
            {
                return null;
            }
            int start = Array.IndexOf(data, head);
            if (start < 0)
            {
                return null;
            }
            int end = Array.IndexOf(data, tail, start + 1);
            if (end < 0)
            {
                return null;
            }
            byte[] frame = new byte[end - start + 1];
            Array.Copy(data, start, frame, 0, frame.Length);
            return frame;
        }
    }
}
