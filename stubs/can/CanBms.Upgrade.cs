// Stand-in for the BMS on the CAN bus, its firmware-upgrade part (the bootloader side of the
// upgrade steps): it answers the PC's reset, size, data and end frames on the BMS ids the
// program's CanUpGradeProcessService listens for, from what it has received. The rest of the BMS
// stand-in (1363 replies, the bus, ToAdapter) is in the other CanBms files.
using System;
using BmsApplication.Model.UpGrade;

namespace BmsApplication.Stubs.Can
{
    static partial class CanBms
    {
        private static readonly object UpgradeLocker = new object();
        private static int _packLength;     // bytes per pack, from the size frame
        private static int _totalPacks;     // packs announced by the size frame
        private static int _packsDone;      // packs received in order with a good CRC
        private static int _packNo;         // pack being received (1-based), 0 before its number
        private static byte[] _pack = new byte[0];
        private static int _nextSub;        // sub-frame number expected next (1-based)
        private static bool _subLost;       // a sub-frame came out of order

        static partial void OnUpgradeFrame(uint id, byte[] data, ref bool handled)
        {
            switch ((UpGradeModel.ID_PC_Enum)id)
            {
                case UpGradeModel.ID_PC_Enum.PCStartUpDate:
                case UpGradeModel.ID_PC_Enum.PCSentBinSize:
                case UpGradeModel.ID_PC_Enum.PCSentBinData:
                case UpGradeModel.ID_PC_Enum.PCSentOverCmd:
                    break;
                default:
                    return;
            }
            handled = true;
            lock (UpgradeLocker)
            {
                switch ((UpGradeModel.ID_PC_Enum)id)
                {
                    case UpGradeModel.ID_PC_Enum.PCStartUpDate:
                        if (StartsWith(data, UpGradeModel.CanCmd.CMD_Rest, 2))
                        {
                            _packLength = _totalPacks = _packsDone = _packNo = 0;
                            ToAdapter((uint)UpGradeModel.ID_BMS_Enum.BMSStartUpDate, Frame(UpGradeModel.CanCmd.CMD_RestRtn));
                        }
                        break;
                    case UpGradeModel.ID_PC_Enum.PCSentBinSize:
                        _packLength = (data[0] << 8) | data[1];
                        _totalPacks = (data[2] << 8) | data[3];
                        _packsDone = _packNo = 0;
                        var size = _packLength > 0 && _totalPacks > 0 ? UpGradeModel.Info2Msg.EOK : UpGradeModel.Info2Msg.ESIZE;
                        ToAdapter((uint)UpGradeModel.ID_BMS_Enum.BMSSentBinSize, Frame(new[] { (byte)size }));
                        break;
                    case UpGradeModel.ID_PC_Enum.PCSentBinData:
                        BinData(data);
                        break;
                    case UpGradeModel.ID_PC_Enum.PCSentOverCmd:
                        if (StartsWith(data, UpGradeModel.CanCmd.CMD_DoneRtn, 3))
                        {
                            var end = _totalPacks > 0 && _packsDone == _totalPacks ? UpGradeModel.Info2Msg.EOK : UpGradeModel.Info2Msg.ETIMEOUT;
                            // The PC takes the end as confirmed after three good replies in a row
                            // (CanUpGradeProcessService._BMSSentOverCmd), so it is answered three times.
                            for (int i = 0; i < 3; i++)
                            {
                                ToAdapter((uint)UpGradeModel.ID_BMS_Enum.BMSSentOverCmd, Frame(new byte[] { 0x45, 0x4E, 0x44, (byte)end }));
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Byte 0 tells the data frames apart: 0x00 starts a pack (its number in bytes 1-2), 1..n
        /// carry 7 bytes each, 0xFF ends the pack with its CRC-16/MODBUS in bytes 1 (high) and 2 (low).
        /// </summary>
        private static void BinData(byte[] data)
        {
            switch (data[0])
            {
                case (byte)UpGradeModel.BinDataCmd_Enum.PackNo:
                    _packNo = (data[1] << 8) | data[2];
                    _pack = new byte[_packLength];
                    _nextSub = 1;
                    _subLost = false;
                    break;
                case (byte)UpGradeModel.BinDataCmd_Enum.PackCrc:
                    var code = UpGradeModel.Info2Msg.EOK;
                    int crc = Crc16(_pack);
                    if (_packNo == 0 || _subLost || _nextSub - 1 < (_packLength + 6) / 7
                        || ((data[1] << 8) | data[2]) != crc)
                    {
                        code = UpGradeModel.Info2Msg.ECRC;
                    }
                    else if (_packNo > _packsDone + 1)
                    {
                        code = UpGradeModel.Info2Msg.ETIMEOUT; // a pack before it never arrived
                    }
                    else if (_packNo == _packsDone + 1)
                    {
                        _packsDone++;
                    }
                    ToAdapter((uint)UpGradeModel.ID_BMS_Enum.BMSSentBinData,
                        Frame(new[] { (byte)(_packNo >> 8), (byte)_packNo, (byte)code }));
                    _packNo = 0;
                    break;
                default:
                    if (data[0] != _nextSub)
                    {
                        _subLost = true;
                    }
                    for (int i = 1; i < 8; i++)
                    {
                        int at = (data[0] - 1) * 7 + i - 1;
                        if (at < _pack.Length)
                        {
                            _pack[at] = data[i];
                        }
                    }
                    _nextSub = data[0] + 1;
                    break;
            }
        }

        /// <summary>CRC-16/MODBUS, bit by bit: polynomial 0xA001 reflected, start 0xFFFF.</summary>
        private static int Crc16(byte[] bytes)
        {
            int crc = 0xFFFF;
            foreach (var b in bytes)
            {
                crc ^= b;
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xA001 : crc >> 1;
                }
            }
            return crc;
        }

        private static bool StartsWith(byte[] data, byte[] head, int count)
        {
            if (data.Length < count) return false;
            for (int i = 0; i < count; i++)
            {
                if (data[i] != head[i]) return false;
            }
            return true;
        }

        private static byte[] Frame(byte[] head)
        {
            var frame = new byte[8];
            Array.Copy(head, frame, Math.Min(head.Length, 8));
            return frame;
        }
    }
}
