/*
 * Declares command codes and data-holder classes for a family of numbered protocols, each with a
 * lazily created shared instance. BmsScIsdnModel carries the PIsdn code list and PackCommonModel
 * holds four string fields. Protocol01Model through Protocol0CModel each repeat one layout: a
 * nested CommandInfo with one byte, a nested RootObject grouping a Protocol string, four byte
 * fields and a CommandInfo, and a double-checked GetInstance. The classes share no state: each has
 * its own lock object and instance field, so building one never blocks another.
 */
using BmsApplication.Util;

namespace BmsApplication.Model.BmsScIsdnModel
{
    /// <summary>
    /// Has no instance members; the shared instance only gives callers one object, and PIsdn is
    /// reached as BmsScIsdnModel.PIsdn whether or not an instance exists.
    /// </summary>
    public class BmsScIsdnModel
    {
        /// <summary>
        /// Private to this class; the Protocol classes below each lock their own object.
        /// </summary>
        private static readonly object Locker = new object();

        /// <summary>
        /// GetBasicParams has no explicit value, so it takes the next integer after GetBmsInfoI,
        /// 0x02. The rest run without gaps from 0x81 to 0x91, so a member added without a value
        /// takes the following code, e.g. after GetUpDataProgramStatus it would be 0x92.
        /// </summary>
        public enum PIsdn : int {
            GetBmsInfoI = 0x01,   // 获取BMS数量1
            GetBasicParams,
            SetBasicParams = 0x81,
            DataAdjust = 0x82,
            OptWarningCnt = 0x83,
            GetRtInfoSnmp = 0x84,
            GetRtInfoRtnSnmp = 0x85, // 应答
            GetIpInfoSnmp = 0x86,
            SetIpInfoSnmp = 0x87,
            GetMacAddrSnmp = 0x88,
            SetMacAddrSnmp = 0x89, // 设置MAC地址
            GetExpendParams = 0x8A, // 获取扩展配置
            SetExpendParams = 0x8B, // 设置扩展配置
            GetBatteryId = 0x8C, // 电池ID获取（识别）
            SetBatteryId = 0x8D, // 设置电池ID
            GetServerAddr = 0x8E, // 获取服务器地址
            SetServerAddr = 0x8F, // 设置服务器地址
            UpDataProgram = 0x90, // 升级程序  程序文件上传
            GetUpDataProgramStatus = 0x91, // 查询升级程序状态
        }
        /// <summary>
        /// volatile makes a thread that reads a non-null reference also see the finished object,
        /// which the unlocked first check in GetInstance relies on.
        /// </summary>
        private static volatile BmsScIsdnModel _bmsScIsdnModel;
        /// <summary>
        /// Checks without the lock first so later calls cost only a read; the second check inside
        /// the lock stops two threads that both saw null from creating two instances.
        /// </summary>
        public static BmsScIsdnModel GetInstance()
        {
            if (_bmsScIsdnModel == null)
            {
                lock (Locker)
                {
                    if (_bmsScIsdnModel == null)
                    {
                        _bmsScIsdnModel = new BmsScIsdnModel();
                    }
                }
            }

            return _bmsScIsdnModel;
        }


    }

    /// <summary>
    /// Four string properties, all null until set; nothing in this class parses or checks them.
    /// </summary>
    public class PackCommonModel
    {
        public string Address { get; set; }
        public string CID1 { get; set; }


        public string CID2 { get; set; }

        public string Length { get; set; }



    }

    /// <summary>
    /// The implicit public constructor stays available, so new Protocol01Model() makes a separate
    /// object; only GetInstance returns the shared one.
    /// </summary>
    public class Protocol01Model
    {
        private static readonly object Locker = new object();
        /// <summary>
        /// Nested types are reached through the class name, as Protocol01Model.CommandInfo, and are
        /// distinct from the same-named types in the other Protocol classes, so values cannot be
        /// assigned across them.
        /// </summary>
        public class CommandInfo
        {
            public byte commandGroup { get; set; }

        }

        /// <summary>
        /// commandInfo starts null; assign a CommandInfo before reading commandGroup through it.
        /// </summary>
        public class RootObject
        {
            public string Protocol { get; set; }
            public byte VER { get; set; }
            public byte ADR { get; set; }
            public byte CID1 { get; set; }
            public byte CID2 { get; set; }
            public CommandInfo commandInfo { get; set; }
        }


        //单例
        private static volatile Protocol01Model _protocol01Model;
        public static Protocol01Model GetInstance()
        {
            if (_protocol01Model == null)
            {
                lock (Locker)
                {
                    if (_protocol01Model == null)
                    {
                        _protocol01Model = new Protocol01Model();
                    }
                }
            }

            return _protocol01Model;
        }
    }

    /// <summary>
    /// Same layout and creation path as Protocol01Model; its RootObject is a separate type with
    /// identical members, so data moves between the two only by copying each property.
    /// </summary>
    public class Protocol02Model
    {
        private static readonly object Locker = new object();
        public class CommandInfo
        {
            public byte commandGroup { get; set; }

        }

        public class RootObject
        {
            public string Protocol { get; set; }
            public byte VER { get; set; }
            public byte ADR { get; set; }
            public byte CID1 { get; set; }
            public byte CID2 { get; set; }
            public CommandInfo commandInfo { get; set; }
        }


        // 单例
        private static volatile Protocol02Model _protocol02Model;
        public static Protocol02Model GetInstance()
        {
            if (_protocol02Model == null)
            {
                lock (Locker)
                {
                    if (_protocol02Model == null)
                    {
                        _protocol02Model = new Protocol02Model();
                    }
                }
            }

            return _protocol02Model;
        }
    }

    /// <summary>
    /// Byte fields hold 0 to 255 and default to 0, so an unset VER, ADR, CID1 or CID2 reads as 0
    /// rather than as missing.
    /// </summary>
    public class Protocol03Model
    {
        private static readonly object Locker = new object();
        public class CommandInfo
        {
            public byte commandGroup { get; set; }

        }

        public class RootObject
        {
            public string Protocol { get; set; }
            public byte VER { get; set; }
            public byte ADR { get; set; }
            public byte CID1 { get; set; }
            public byte CID2 { get; set; }
            public CommandInfo commandInfo { get; set; }
        }


        //单例
        private static volatile Protocol03Model _protocol03Model;
        /// <summary>
        /// Returns the same object on every call after the first; a first call made from several
        /// threads at once still builds only one.
        /// </summary>
        public static Protocol03Model GetInstance()
        {
            if (_protocol03Model == null)
            {
                lock (Locker)
                {
                    if (_protocol03Model == null)
                    {
                        _protocol03Model = new Protocol03Model();
                    }
                }
            }

            return _protocol03Model;
        }
    }


    /// <summary>
    /// Lock and instance field are static and private to this class, so its first GetInstance call
    /// waits only on other Protocol04Model callers.
    /// </summary>
    public class Protocol04Model
    {
        private static readonly object Locker = new object();
        public class CommandInfo
        {
            public byte commandGroup { get; set; }

        }

        public class RootObject
        {
            public string Protocol { get; set; }
            public byte VER { get; set; }
            public byte ADR { get; set; }
            public byte CID1 { get; set; }
            public byte CID2 { get; set; }
            public CommandInfo commandInfo { get; set; }
        }

        //单例
        private static volatile Protocol04Model _protocol04Model;
        public static Protocol04Model GetInstance()
        {
            if (_protocol04Model == null)
            {
                lock (Locker)
                {
                    if (_protocol04Model == null)
                    {
                        _protocol04Model = new Protocol04Model();
                    }
                }
            }

            return _protocol04Model;
        }
    }

    /// <summary>
    /// The Protocol string defaults to null, unlike the byte fields, so check it before calling
    /// string methods on it.
    /// </summary>
    public class Protocol05Model
    {
        private static readonly object Locker = new object();
        public class CommandInfo
        {
            public byte commandGroup { get; set; }

        }

        public class RootObject
        {
            public string Protocol { get; set; }
            public byte VER { get; set; }
            public byte ADR { get; set; }
            public byte CID1 { get; set; }
            public byte CID2 { get; set; }
            public CommandInfo commandInfo { get; set; }
        }

        // 单例
        private static volatile Protocol05Model _protocol05Model;
        public static Protocol05Model GetInstance()
        {
            if (_protocol05Model == null)
            {
                lock (Locker)
                {
                    if (_protocol05Model == null)
                    {
                        _protocol05Model = new Protocol05Model();
                    }
                }
            }

            return _protocol05Model;
        }
    }

    /// <summary>
    /// Carries no instance fields, so the shared instance holds no data; values belong in
    /// RootObject and CommandInfo objects, which GetInstance does not create.
    /// </summary>
    public class Protocol06Model
    {
        private static readonly object Locker = new object();
        public class CommandInfo
        {
            public byte commandGroup { get; set; }

        }

        public class RootObject
        {
            public string Protocol { get; set; }
            public byte VER { get; set; }
            public byte ADR { get; set; }
            public byte CID1 { get; set; }
            public byte CID2 { get; set; }
            public CommandInfo commandInfo { get; set; }
        }

        // 单例
        private static volatile Protocol06Model _protocol06Model;
        public static Protocol06Model GetInstance()
        {
            if (_protocol06Model == null)
            {
                lock (Locker)
                {
                    if (_protocol06Model == null)
                    {
                        _protocol06Model = new Protocol06Model();
                    }
                }
            }

            return _protocol06Model;
        }
    }

    /// <summary>
    /// commandGroup is a single byte, so one CommandInfo holds exactly one value from 0 to 255.
    /// </summary>
    public class  Protocol07Model
    {
        private static readonly object Locker = new object();
        public class CommandInfo
        {
            public byte commandGroup { get; set; }
 
        }

        public class RootObject
        {
            public string Protocol { get; set; }
            public byte VER { get; set; }
            public byte ADR { get; set; }
            public byte CID1 { get; set; }
            public byte CID2 { get; set; }
            public CommandInfo commandInfo { get; set; }
        }

        // 单例
        private static volatile Protocol07Model _protocol07Model;
        public static Protocol07Model GetInstance()
        {
            if (_protocol07Model == null)
            {
                lock (Locker)
                {
                    if (_protocol07Model == null)
                    {
                        _protocol07Model = new Protocol07Model();
                    }
                }
            }

            return _protocol07Model;
        }
    }

    /// <summary>
    /// Once created, the instance stays in a static field for the life of the application domain
    /// and is never replaced.
    /// </summary>
    public class Protocol08Model
    {
        private static readonly object Locker = new object();
        public class CommandInfo
        {
            public byte commandGroup { get; set; }

        }

        public class RootObject
        {
            public string Protocol { get; set; }
            public byte VER { get; set; }
            public byte ADR { get; set; }
            public byte CID1 { get; set; }
            public byte CID2 { get; set; }
            public CommandInfo commandInfo { get; set; }
        }

        // 单例
        private static volatile Protocol08Model _protocol08Model;
        public static Protocol08Model GetInstance()
        {
            if (_protocol08Model == null)
            {
                lock (Locker)
                {
                    if (_protocol08Model == null)
                    {
                        _protocol08Model = new Protocol08Model();
                    }
                }
            }

            return _protocol08Model;
        }
    }

    /// <summary>
    /// The field is checked twice, first outside the lock and then inside it, because another
    /// thread may have created the object while this one waited.
    /// </summary>
    public class Protocol09Model
    {
        private static readonly object Locker = new object();
        public class CommandInfo
        {
            public byte commandGroup { get; set; }

        }

        public class RootObject
        {
            public string Protocol { get; set; }
            public byte VER { get; set; }
            public byte ADR { get; set; }
            public byte CID1 { get; set; }
            public byte CID2 { get; set; }
            public CommandInfo commandInfo { get; set; }
        }

        // 单例
        private static volatile Protocol09Model _protocol09Model;
        public static Protocol09Model GetInstance()
        {
            if (_protocol09Model == null)
            {
                lock (Locker)
                {
                    if (_protocol09Model == null)
                    {
                        _protocol09Model = new Protocol09Model();
                    }
                }
            }

            return _protocol09Model;
        }
    }
    /// <summary>
    /// Same members as the numbered classes above; changing one of these copies does not change the
    /// others.
    /// </summary>
    public class Protocol0AModel
    {
        private static readonly object Locker = new object();
        public class CommandInfo
        {
            public byte commandGroup { get; set; }


        }

        public class RootObject
        {
            public string Protocol { get; set; }
            public byte VER { get; set; }
            public byte ADR { get; set; }
            public byte CID1 { get; set; }
            public byte CID2 { get; set; }

            public CommandInfo commandInfo { get; set; }
        }


        // 单例
        private static volatile Protocol0AModel _protocol0AModel;
        public static Protocol0AModel GetInstance()
        {
            if (_protocol0AModel == null)
            {
                lock (Locker)
                {
                    if (_protocol0AModel == null)
                    {
                        _protocol0AModel = new Protocol0AModel();
                    }
                }
            }

            return _protocol0AModel;
        }
    }

    /// <summary>
    /// Since the instance field is volatile, the object can be read from any thread after creation
    /// without taking the lock.
    /// </summary>
    public class Protocol0BModel
    {
        private static readonly object Locker = new object();

        public class CommandInfo
        {
            public byte commandGroup { get; set; }


        }

        public class RootObject
        {
            public string Protocol { get; set; }
            public byte VER { get; set; }
            public byte ADR { get; set; }
            public byte CID1 { get; set; }
            public byte CID2 { get; set; }
            public CommandInfo commandInfo { get; set; }
        }

        //单例
        private static volatile Protocol0BModel _protocol0BModel;
        public static Protocol0BModel GetInstance()
        {
            if (_protocol0BModel == null)
            {
                lock (Locker)
                {
                    if (_protocol0BModel == null)
                    {
                        _protocol0BModel = new Protocol0BModel();
                    }
                }
            }

            return _protocol0BModel;
        }
    }

    /// <summary>
    /// Last class in the series; a new class copied from this one needs its own Locker and a
    /// volatile field of its own type for GetInstance to work the same way.
    /// </summary>
    public class Protocol0CModel
    {
        private static readonly object Locker = new object();
        public class CommandInfo
        {
            public byte commandGroup { get; set; }

        }

        public class RootObject
        {
            public string Protocol { get; set; }
            public byte VER { get; set; }
            public byte ADR { get; set; }
            public byte CID1 { get; set; }
            public byte CID2 { get; set; }
            public CommandInfo commandInfo { get; set; }
        }

        // 单例
        private static volatile Protocol0CModel _protocol0CModel;
        public static Protocol0CModel GetInstance()
        {
            if (_protocol0CModel == null)
            {
                lock (Locker)
                {
                    if (_protocol0CModel == null)
                    {
                        _protocol0CModel = new Protocol0CModel();
                    }
                }
            }

            return _protocol0CModel;
        }
    }

}
