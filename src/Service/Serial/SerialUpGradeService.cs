/*
 * Builds one serial frame and passes it to SerialModel for sending. The frame holds a start byte,
 * the shared address, a 4-byte id, a 2-byte length, the payload, a Modbus CRC-16 and an end byte.
 * Addr can be changed globally, and the change affects every later frame.
 */
using System;
using System.Collections.Generic;
using BmsApplication.Service.Protocol.Modbus;
using BmsApplication.Util;

namespace BmsApplication.Service.Serial
{
    public class SerialUpGradeService
    {
        private static volatile SerialUpGradeService _serialUpGrade;
        private static readonly object Locker = new object();

        private static readonly log4net.ILog logger =
            BmsApplication.Util.LogUtil.GetLogInstance(typeof(SerialUpGradeService));

        private static readonly byte soi = 0x3F;
        private static byte addr = 0x01;
        /// <summary>
        /// Read once when the type is initialized, so later changes to EachFrameLength do not reach
        /// FrameLen.
        /// </summary>
        private static readonly int frameLen = Model.UpGrade.UpGradeModel.Param.EachFrameLength;
        private static readonly byte eoi = 0x0D;

        public static SerialUpGradeService GetInstance()
        {
            if (_serialUpGrade == null)
            {
                lock (Locker)
                {
                    if (_serialUpGrade == null)
                    {
                        _serialUpGrade = new SerialUpGradeService();
                    }
                }
            }

            return _serialUpGrade;
        }

        public static byte Addr
        {
            get => SerialUpGradeService.addr;
            set => SerialUpGradeService.addr = value;
        }

        public static int FrameLen => SerialUpGradeService.frameLen;

        /// <summary>
        /// The id is written big-endian whatever the host byte order. The CRC covers every byte
        /// from the start byte through the payload, and crc[1] is appended before crc[0]. info must
        /// hold at least bufLen bytes. For example, id 0x102 with bufLen 3 starts 3F 01 00 00 01 02
        /// 00 03 at address 1. It always returns 0.
        /// </summary>
        public static byte _carTx(uint id, int bufLen, byte[] info)
        {
            var buf = new List<byte>();
            buf.Add(soi);
            buf.Add(addr);

            var idBytes = BitConverter.GetBytes(id);
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(idBytes);
            }

            foreach (var t in idBytes)
            {
                buf.Add(t);
            }

            buf.Add((byte) ((bufLen >> 8) & 0xff));
            buf.Add((byte) (bufLen & 0xff));
            for (var i = 0; i < bufLen; i++)
            {
                buf.Add(info[i]);
            }

            var crc = ModbusService.ModbusCrc16(buf.ToArray());
            buf.Add(crc[1]);
            buf.Add(crc[0]);
            buf.Add(eoi);

            logger.Info("CrcL: 0x" + crc[1].ToString("x02") + "   CrcH: 0x" + crc[0].ToString("x02"));

            var enqueframe = buf.ToArray();
            Model.SerialModel.GetInstance().Send(enqueframe, 0, enqueframe.Length);

            return 0;
        }

        public static void SerialPortRead()
        {
        }
    }
}
