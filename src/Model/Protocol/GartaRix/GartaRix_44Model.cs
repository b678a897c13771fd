using System.Collections.Generic;

namespace BmsApplication.Model.Protocol.GartaRix
{
    public class GartaRix_44Model
    {
        /// <summary>
        ///  双重锁解决对象线程安全问题
        /// </summary>
        private static readonly object Locker = new object();

        #region 请求、响应对象封装类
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

        #endregion

        #region 公共方法
        /// <summary>
        /// volatile on the field lets the unlocked first check see a fully constructed instance;
        /// only callers of GetInstance share it, since the constructor is public.
        /// </summary>
        public static GartaRix_44Model GetInstance()
        {
            if (_gartaRix_44Model == null)
            {
                lock (Locker)
                {

                    if (_gartaRix_44Model == null)
                    {
                        _gartaRix_44Model = new GartaRix_44Model();
                    }
                }
            }

            return _gartaRix_44Model;
        }
        /// <summary>
        /// Lists start empty and each status array holds eight zero bytes, so readers never see
        /// null until a setter replaces them.
        /// </summary>
        public GartaRix_44Model() 
        {
            cellVoltageList = new List<byte>();
            cellTempList = new List<byte>();
            status1 = new byte[8];
            status2 = new byte[8];
            status3 = new byte[8];
            status4 = new byte[8];
            status5 = new byte[8];
        }
        #endregion

        public bool Result { get; set; }
        public string Cid2 { get; set; }

        /// <summary>
        /// A byte, so at most 255; nothing here keeps it equal to cellVoltageList.Count, nor
        /// numOfTemp equal to cellTempList.Count.
        /// </summary>
        public byte numOfCell{ get; set; }
        public List<byte> cellVoltageList { get; set; }
        public byte numOfTemp { get; set; }
        public List<byte> cellTempList { get; set; }
        public byte bmsTemp { get; set; }
        public byte mosTemp { get; set; }
        public byte envTemp { get; set; }
        public byte chgCurrent { get; set; }
        public byte moduleVoltage { get; set; }
        public byte dischCurrent { get; set; }
        public byte[] status1 { get; set; } // cell under/over voltage, temp under/over voltage, charge over current and so on
        public byte[] status2 { get; set; } // cell under/over voltage in 5 secs, charge/discharge over temperature in 5 secs.
        public byte[] status3 { get; set; } // chage/discharge over current in 5 secs, module over voltage/under voltage in 5 secs and so on.
        public byte[] status4 { get; set; } // balance temperature too high, charge over voltage, discharge over current and so on.
        public byte[] status5 { get; set; } // mos temperature too high, PE disconnected and so on.
        private static volatile GartaRix_44Model _gartaRix_44Model;
    }
}
