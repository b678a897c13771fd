/*
 * Fixed integer status codes running from 0x00 to 0x0B, where EOK is zero and each other value is
 * a distinct nonzero code.
 */
namespace BmsApplication.Constant
{
    /// <summary>
    /// These are static readonly fields rather than const, so they cannot serve as switch case
    /// labels.
    /// </summary>
    public class ErrorCode
    {
        //general status code
        public static readonly int EOK = 0x00;
        public static readonly int ERROR = 0x01;  //Generic status code, not recommended to use
        public static readonly int ETIMEOUT = 0x02;
        public static readonly int EFULL = 0x03;
        public static readonly int EEMPTY = 0x04;
        public static readonly int ENOMEM = 0x05;
        public static readonly int ENOSYS = 0x06;
        public static readonly int EBUSY = 0x07;
        public static readonly int EIO = 0x08;
        public static readonly int EINTR = 0x09;
        public static readonly int EINVAL = 0x0A;
        public static readonly int ECRC = 0x0B;
    }
}
