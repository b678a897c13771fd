/*
 * Interop types for a CAN adapter: a status result and an error record laid out to match the
 * native one.
 */
using System;
using System.Runtime.InteropServices;

namespace BmsApplication.Service.CAN.GCAN
{
    [Flags]
    public enum ECANStatus : uint
    {
        STATUS_ERR = 0,
        STATUS_OK = 1
    }
    public struct CAN_ERR_INFO
    {
        public UInt32 ErrCode;		/* 错误类型 */
        /// <summary>
        /// Marshals Passive_ErrData as exactly three inline bytes, matching the native record's
        /// fixed array.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public byte[] Passive_ErrData;	/* 当产生的错误中有消极错误时表示为消极错误的错误标识数据 */
        public byte ArLost_ErrData;	/* 当产生的错误中有仲裁丢失错误时表示为仲裁丢失错误的错误标识数据 */
    }
}
