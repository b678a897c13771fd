/*
 * Holds the upgrade request shapes plus the constants and shared static state for firmware
 * upgrades over CAN, serial or USB. CommandInfo carries the file bytes and transport settings.
 * Nested classes and enums give status bits, fixed CAN frames, baud rate codes, message
 * identifiers and result codes. Param and BtnStatus have mutable static fields, so every caller
 * reads and writes one shared set of progress values.
 */
using System;

namespace BmsApplication.Model.UpGrade
{
    public class UpGradeModel
    {
        /// <summary>
        ///  双重锁解决对象线程安全问题
        /// </summary>
        private static readonly object Locker = new object();
        /// <summary>
        /// The order matches the serialBaudRate enum, so (int)serialBaudRate.Bps19200, which is 1,
        /// indexes "19200".
        /// </summary>
        public static string[] serialBaudRateArray = { "9600", "19200", "38400", "57600", "115200" };
        #region 请求、响应对象封装类
        public class CommandInfo
        {
            public string fileName { get; set; }
             /// <summary>
            /// 升级文件数据
            /// </summary>
            public byte[] fileContent { get; set; }
            public int protocolID { get; set; }
            public int sentDelay { get; set; }
            public int usbType { get; set; }
            public int serialBaudRate { get; set; }
            public int canBaudRate { get; set; }
        }

        public class RootObject
        {
            public string Protocol { get; set; }
            public int ADR { get; set; }
            public int CID2 { get; set; }
            public CommandInfo commandInfo { get; set; }
        }
        #endregion

        #region 公共方法
        public static UpGradeModel GetInstance()
        {
            if (_updateModel == null)
            {
                lock (Locker)
                {

                    if (_updateModel == null)
                    {
                        _updateModel = new UpGradeModel();
                    }
                }
            }

            return _updateModel;
        }
        #endregion
        // General
        public static class Command
        {
            /// <summary>
            /// Each non-zero value is a single bit (0x10 and 0x800 are skipped), so several can be
            /// ORed into Param.UpdateStatus. Run is 0, meaning no bit is set.
            /// </summary>
            public const UInt64 Run = 0x00000000;
            public const UInt64 ResetOk = 0x00000001;
            public const UInt64 ShakeHandOk = 0x00000002;
            public const UInt64 UpDating = 0x00000004;
            public const UInt64 UpdateOk = 0x00000008;
            public const UInt64 Failed = 0x00000020;
            public const UInt64 UpdateCmd = 0x00000040;
            public const UInt64 Ok = 0x00000080;
            public const UInt64 RecOk = 0x00000100;
            public const UInt64 Error = 0x00000200;
            public const UInt64 Wait = 0x00000400;
            public const UInt64 PackNo = 0x00001000;
            public const UInt64 Final = 0x00002000;
        };

        // CAN
        public static class CanCmd
        {
            /// <summary>
            /// Each command frame is eight bytes. CMD_DoneRtn equals the first three bytes of
            /// CMD_Done.
            /// </summary>
            public static readonly byte[] CMD_Rest = { 0xA5, 0x5A, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
            public static readonly byte[] CMD_RestRtn = { 0x52, 0x53, 0x54, 0x00, 0x00, 0x00, 0x00, 0x00 };
            public static readonly byte[] CMD_Done = { 0x45, 0x4E, 0x44, 0x00, 0x00, 0x00, 0x00, 0x00 };
            public static readonly byte[] CMD_DoneRtn = { 0x45, 0x4E, 0x44 };
        };

        // COM
        public enum serialBaudRate
        {
            Bps9600,
            Bps19200,
            Bps38400,
            Bps57600,
            Bps115200
        };
        public enum canBaudRate
        {
            /// <summary>
            /// The codes start at 0x02 and rise by one per rate; they are codes, not the rates
            /// themselves.
            /// </summary>
            Bps100k = 0x02,
            Bps125k = 0x03,
            Bps200k = 0x04,
            Bps250k = 0x05,
            Bps400k = 0x06,
            Bps500k = 0x07,
            Bps800k = 0x08,
            Bps1M = 0x09
        };

        public enum BinDataCmd_Enum
        {
            PackNo = 0x00,
            /// <summary>
            /// Has no explicit value, so it takes 0x01, the value after PackNo.
            /// </summary>
            FrameNo,
            Serial = 0x10,
            PackCrc = 0xFF
        };
        public enum ID_BMS_Enum
        {
            /// <summary>
            /// The upper 16 bits step per message kind: 0x1001 to 0x1004, then 0x1080 and 0x1081.
            /// </summary>
            BMSStartUpDate = 0x10017EF0,
            BMSSentBinSize = 0x10027EF0,
            BMSSentBinData = 0x10037EF0,
            BMSSentOverCmd = 0x10047EF0,
            BMSStartParallelUpDate = 0x10807EF0,
            BMSSentParallelHeart = 0x10817EF0
        };
        public enum ID_PC_Enum
        {
            /// <summary>
            /// Each value swaps the two low bytes of its ID_BMS_Enum partner: BMSStartUpDate
            /// 0x10017EF0 pairs with 0x1001F07E. BMSSentParallelHeart has no partner here.
            /// </summary>
            PCStartUpDate = 0x1001F07E,
            PCSentBinSize = 0x1002F07E,
            PCSentBinData = 0x1003F07E,
            PCSentOverCmd = 0x1004F07E,
            PCStartParallelUpDate = 0x1080F07E
        };
        // General Param
        public abstract class Param
        {
            public static int protocolId = 0;//0:CAN 1:COM 2:USB
            public static readonly int EachFrameLength = 1024;
            public static readonly int EachSubFrameLength = 7;
            /// <summary>
            /// Computed once at type initialization: ceiling of 1024 / 7 is 147 sub-frames per
            /// frame, and the last one holds 1024 − 146 × 7 = 2 bytes.
            /// </summary>
            public static readonly int SubPack = (int)(Math.Ceiling(
                Convert.ToDouble(EachFrameLength) / Convert.ToDouble(EachSubFrameLength)));
            public static int TotalPack = 0;
            public static int offset = 0;
            public static int EndRtnCnt = 0;
            public static byte[] ResetOk = { 0x3C, 0x5A };
            /// <summary>
            /// A 2 × 3 table: index [0, n] reads the first row and [1, n] the second.
            /// </summary>
            public static byte[,] ShakeHand = { { 0x78, 0x79, 0x7A }, { 0x89, 0x69, 0x83 } };
            public static byte[] ShakeHandOk = { 0x41, 0x84 };
            public static byte[] RecOk = { 0x30, 0x82 };
            public static byte[] UpdateOK = { 0x32, 0x79 };
            public static byte[] CRCError = { 0x43, 0x70 };
            /// <summary>
            /// Holds ORed Command and UpDateStatus_Enum bits; 0 is both Run and Blank.
            /// </summary>
            public static UInt64 UpdateStatus = 0x0;
            public static byte UpdateAddr = 0x0;
            public static int FileLength = 0;
            public static int UpdateCount = 0;
            /// <summary>
            /// A byte wraps after 255, which still covers the 147 sub-frames of one frame.
            /// </summary>
            public static byte UpdateSubCount = 0;
            public static int ProgressOpened = 0;
            public static int ProgressRefresh = 0;
        };

        // Code
        public enum BinDataErrorCode_Enum
        {
            /// <summary>
            /// Members take 0 upward, so Normal is 0 in both error enums.
            /// </summary>
            Normal,
            TimeOut,
            CrcError,
            OverFollow
        };

        public enum BinSizeErrorCode_Enum
        {
            Normal,
            Error
        };

        /// <summary>
        /// Bits of Param.UpdateStatus in the CAN upgrade, the same bits as the serial one: 1 reset
        /// answered, 0x200 pack refused, 0x400 waiting for the BMS, 0x1000 pack accepted.
        /// </summary>
        public static class UpDateStatus_Enum
        {
            public static class Blank { public const ulong Value = 0x0; }
            public static class ShakeHand { public const ulong Value = 0x1; }
            public static class AckErr { public const ulong Value = 0x200; }
            public static class BMSDateOverOk { public const ulong Value = 0x400; }
            public static class FrameNo { public const ulong Value = 0x1000; }
        }

        /// <summary>
        /// BtnStatus.CurStatus values of the CAN upgrade; CanUpGrade is the 1 startUpLoad_btn_Click
        /// sets, numbered as BtnStatus Start, Finished, NotConnect.
        /// </summary>
        public static class DeviceUpGrade_Enum
        {
            public static class CanUpGrade { public const ulong Value = 0x1; }
            public static class CheckSucceed { public const ulong Value = 0x2; }
            public static class BlankBlock { public const ulong Value = 0x3; }
        }

        /// <summary>
        /// Result codes the BMS puts in its size, data and end replies.
        /// </summary>
        public enum Info2Msg
        {
            EOK = 0x00,
            ESIZE = 0x01,
            ETIMEOUT = 0x02,
            ECRC = 0x03,
            EFULL = 0x04
        };

        /// <summary>
        /// CID2 of the progress messages to the page, the 2 of the serial transfer.
        /// </summary>
        public static class WsRecResult
        {
            public const byte Next = 0x02;
        }

        // Button Status
        public static class BtnStatus
        {
            /// <summary>
            /// The only mutable field of BtnStatus; it is 0 until something sets it.
            /// </summary>
            public static UInt64 CurStatus = 0x00;
            public const UInt64 StartUpgrade = 0x01;
            public const UInt64 CancelUpgrade = 0x02;
        }
        public bool Result { get; set; }
        public string Cid2 { get; set; }
        public string FilePath { get; set; }
        public int TotalFrame { get; set; }
        public int TotalPack { get; set; }
        public int CurrentPack { get; set; }
        private static volatile UpGradeModel _updateModel;
        /// <summary>
        /// The constructor is public, so it bypasses the singleton, but every instance still shares
        /// the static Param state.
        /// </summary>
        public UpGradeModel() { }
    }
}
