/*
 * Builds the PC side of a firmware upgrade exchange and reads the device's replies to it. The Pc
 * methods build command frames and send them over serial or CAN. The transport is picked on every
 * call from DeviceTypeService.GetDeviceType(), and an unmatched device type sends nothing. The Bms
 * methods take reply bytes and map them to ErrorCode values: reset, size, data and end each have a
 * parser, while the parallel start command has none. All working methods are static, and the
 * singleton instance holds no state of its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BmsApplication.Constant;
using BmsApplication.Model.UpGrade;
using BmsApplication.Service.Serial;
using BmsApplication.Util;

namespace BmsApplication.Service.Device
{
    public class DeviceUpGradeService
    {
        private static readonly log4net.ILog logger = LogUtil.GetLogInstance(typeof(DeviceUpGradeService));
        /// <summary>
        /// volatile keeps the double-checked read in GetInstance from seeing a reference before the
        /// object is fully built.
        /// </summary>
        private static volatile DeviceUpGradeService _deviceUpGrade;

        private static readonly object Locker = new object();

        public static LinkedList<byte> RxTxList = new LinkedList<byte>();

        /// <summary>
        /// The outer null check skips the lock once the instance exists; the inner check stops two
        /// threads that both passed the outer check from each creating one.
        /// </summary>
        public static DeviceUpGradeService GetInstance()
        {
            if (_deviceUpGrade == null)
                lock (Locker)
                {
                    if (_deviceUpGrade == null)
                        _deviceUpGrade = new DeviceUpGradeService();
                }
            return _deviceUpGrade;
        }
        
        #region PC发送
        /// <summary>
        /// Only the serial transport sends this one-byte frame; on CAN nothing is sent, though the
        /// address is still stored.
        /// </summary>
        public static void PcStartParallelUpDateFunc(byte address)
        {
            SerialUpGradeService.Addr = address;
            var canId = (uint)UpGradeModel.ID_PC_Enum.PCStartParallelUpDate;
            var buffer = new byte[] {0x01};
            var deviceType = DeviceTypeService.GetDeviceType();
            switch (deviceType)
            {
                case (int)DeviceTypeModel.DeviceTypeEnum.SerialEnum:
                    SerialUpGradeService._carTx(canId, 1, buffer);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The CMD_Rest buffer goes out with length 2 over serial and as a full 8-byte frame over
        /// CAN.
        /// </summary>
        public static void PcStartUpDateFunc(byte address)
        {
            SerialUpGradeService.Addr = address;
            var canId = (uint)UpGradeModel.ID_PC_Enum.PCStartUpDate;
            var buffer = UpGradeModel.CanCmd.CMD_Rest;
            var deviceType = DeviceTypeService.GetDeviceType();
            switch (deviceType)
            {
                case (int)DeviceTypeModel.DeviceTypeEnum.SerialEnum:
                    SerialUpGradeService._carTx(canId, 2, buffer);
                    break;
                case (int)DeviceTypeModel.DeviceTypeEnum.CanEnum:
                    CanService.CanTx(canId, 8, buffer, 1, 0);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Payload layout: bytes 0-1 hold the per-frame length and bytes 2-3 hold the total pack
        /// count, both split by Int16ToHex8. Bytes 4-7 stay zero, and serial sends only the first 4
        /// bytes.
        /// </summary>
        public static void PcSentBinSizeFunc()
        {
            const uint canId = (uint)UpGradeModel.ID_PC_Enum.PCSentBinSize;
            var buffer = new byte[8];
            var ret = ConvertUtil.Int16ToHex8(UpGradeModel.Param.EachFrameLength);
            buffer[0] = ret[0];
            buffer[1] = ret[1];
            ret = ConvertUtil.Int16ToHex8(FileOpt.publicParams.TotalPack);
            buffer[2] = ret[0];
            buffer[3] = ret[1];

            var deviceType = DeviceTypeService.GetDeviceType();
            switch (deviceType)
            {
                case (int)DeviceTypeModel.DeviceTypeEnum.SerialEnum:
                    SerialUpGradeService._carTx(canId, 4, buffer);
                    break;
                case (int)DeviceTypeModel.DeviceTypeEnum.CanEnum:
                    CanService.CanTx(canId, 8, buffer, 1, 0);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Only the CAN path sends the 8-byte upgradeData built below; the serial path sends the
        /// caller's buffer with length FrameLen + 2. Byte 0 starts as the command code, and the
        /// remaining bytes depend on cmd.
        /// </summary>
        public static void PcSentBinDataFunc(UpGradeModel.BinDataCmd_Enum cmd, int serialNo, byte[] buffer,
            int length, byte[] crc)
        {
            const uint canId = (uint)UpGradeModel.ID_PC_Enum.PCSentBinData;
            var upgradeData = new byte[8];
            byte[] serialNoBytes;
            upgradeData[0] = (byte) cmd;
            switch (cmd)
            {
                case UpGradeModel.BinDataCmd_Enum.PackNo:
                    serialNoBytes = ConvertUtil.Int16ToHex8(serialNo);
                    upgradeData[1] = serialNoBytes[0];
                    upgradeData[2] = serialNoBytes[1];
                    break;
                case UpGradeModel.BinDataCmd_Enum.FrameNo:
                    // For FrameNo, byte 0 is overwritten with the low byte of serialNo, so the
                    // command code is not in the frame. Bytes 1 to length-1 are copied from the
                    // same indexes of buffer, and the rest are padded with 0xFF. For example,
                    // length 5 copies buffer[1..4] and sets bytes 5-7 to 0xFF.
                    upgradeData[0] = (byte) serialNo;
                    // NOTE: 判断帧长度，不足部分相应位置填充0xFF，满载时时直接COPY数据
                    int j;
                    for (j = 1; j < length; ++j)
                    {
                        upgradeData[j] = buffer[j];
                    }
                    for (; j < 8; ++j)
                    {
                        upgradeData[j] = 0xFF;
                    }
                    break;
                case UpGradeModel.BinDataCmd_Enum.PackCrc:
                    upgradeData[1] = crc[0];
                    upgradeData[2] = crc[1];
                    break;
                // Serial carries only the command byte; bytes 1-7 stay zero.
                case UpGradeModel.BinDataCmd_Enum.Serial:
                    break;
                default:
                    // An unmatched cmd is only logged; the frame is still sent below.
                    logger.Info("cmd not matched!!!");
                    break;
            }
            var deviceType = DeviceTypeService.GetDeviceType();
            switch (deviceType)
            {
                case (int)DeviceTypeModel.DeviceTypeEnum.SerialEnum:
                    SerialUpGradeService._carTx(canId, SerialUpGradeService.FrameLen + 2, buffer);
                    break;
                case (int)DeviceTypeModel.DeviceTypeEnum.CanEnum:
                    CanService.CanTx(canId, 8, upgradeData, 1, 0);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// CMD_Done is sent with length 3 over serial and as 8 bytes over CAN.
        /// </summary>
        public static void PcSentOverCmdFunc()
        {
            var canId = (uint)UpGradeModel.ID_PC_Enum.PCSentOverCmd;
            var buffer = UpGradeModel.CanCmd.CMD_Done;
            var deviceType = DeviceTypeService.GetDeviceType();
            switch (deviceType)
            {
                case (int)DeviceTypeModel.DeviceTypeEnum.SerialEnum:
                    SerialUpGradeService._carTx(canId, 3, buffer);
                    break;
                case (int)DeviceTypeModel.DeviceTypeEnum.CanEnum:
                    CanService.CanTx(canId, 8, buffer, 1, 0);
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region BMS解析
        /// <summary>
        /// Compares the first len bytes of the reply with CMD_RestRtn. Take never throws when len
        /// is too large, it just yields fewer bytes, so the lengths themselves affect the result.
        /// For example, len 0 gives two empty arrays and counts as success.
        /// </summary>
        public static int BmsStartUpDateFunc(byte[] buffer, int len)
        {
            var expected = UpGradeModel.CanCmd.CMD_RestRtn.Take(len).ToArray();
            var received= buffer.Take(len).ToArray();
            if (expected.SequenceEqual(received))
            {
                logger.Info("BMS->PC 复位成功");
                return ErrorCode.EOK;
            }
            logger.Info("BMS->PC 复位失败");
            return ErrorCode.ERROR;
        }

        /// <summary>
        /// The reply must equal a prefix of CMD_RestRtn as long as the reply. An empty reply
        /// therefore matches, and a reply longer than CMD_RestRtn cannot match.
        /// </summary>
        public static int BmsStartUpDateFunc(byte[] buffer)
        {
            if (UpGradeModel.CanCmd.CMD_RestRtn.Take(buffer.Length).ToArray().SequenceEqual(buffer))
            {
                logger.Info("BMS->PC 复位成功");
                return ErrorCode.EOK;
            }
            logger.Info("BMS->PC 复位失败");
            return ErrorCode.ERROR;
        }

        /// <summary>
        /// The status is read from byte 0, and ESIZE is accepted as success just like EOK; any
        /// other value, or an empty buffer throwing, is not.
        /// </summary>
        public static int BmsSentBinSizeFunc(byte[] buffer)
        {
            switch (buffer[0])
            {
                case (int)UpGradeModel.Info2Msg.EOK:
                    return ErrorCode.EOK;
                case (int)UpGradeModel.Info2Msg.ESIZE:
                    return ErrorCode.EOK;
                default:
                    return ErrorCode.ERROR;
            }
        }

        /// <summary>
        /// The status sits in byte 2, and four known codes map to their ErrorCode counterparts.
        /// Every other value becomes ERROR.
        /// </summary>
        public static int BmsSentBinDataFunc(byte[] buffer)
        {
            switch (buffer[2])
            {
                case (int)UpGradeModel.Info2Msg.EOK:
                    return ErrorCode.EOK;
                case (int)UpGradeModel.Info2Msg.ETIMEOUT:
                    return ErrorCode.ETIMEOUT;
                case (int)UpGradeModel.Info2Msg.ECRC:
                    return ErrorCode.ECRC;
                case (int)UpGradeModel.Info2Msg.EFULL:
                    return ErrorCode.EFULL;
                default:
                    return ErrorCode.ERROR;
            }
        }

        /// <summary>
        /// received is always the first 3 bytes, while expected takes up to buffer.Length bytes of
        /// CMD_DoneRtn. Because buffer.Length is at least 4 by the time they are compared, a match
        /// needs CMD_DoneRtn to supply exactly 3 bytes.
        /// </summary>
        public static int BmsSentOverCmdFunc(byte[] buffer)
        {
            var expected = UpGradeModel.CanCmd.CMD_DoneRtn.Take(buffer.Length).ToArray();
            var received = buffer.Take(3).ToArray();
            logger.Info("BMS->PC END");

            // Byte 3 carries the device's reason for ending, so a reply without it cannot be
            // judged.
            if (buffer.Length < 4)
            {
                logger.Info("没有返回跳出原因");
                return ErrorCode.ERROR;
            }

            if (expected.SequenceEqual(received))
            {
                if (buffer[3] == (int) UpGradeModel.Info2Msg.EOK)
                {
                    logger.Info("BMS->PC EOK");
                }
                else
                {
                    logger.Info("BMS->PC ETIMEOUT");
                }

                // Any reason other than EOK is reported as ETIMEOUT, whatever its actual value.
                if (buffer[3] != (int) UpGradeModel.Info2Msg.EOK)
                {
                    return ErrorCode.ETIMEOUT;
                }
                return ErrorCode.EOK;

            }
            return ErrorCode.ERROR;
        }
        #endregion

        public static void SerialPortRead()
        {
        }
    }
}
