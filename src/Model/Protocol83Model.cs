/*
 * Singleton model for a counter command. It stores an Operation byte, Result, Cid2 and eight
 * hardware-response counters. It also nests the request shape, whose CommandInfo carries group,
 * operation, type and one UInt16 data value.
 */
using System;

namespace BmsApplication.Model
{
    public class Protocol83Model
    {
        private static readonly object Locker = new object();
        private static volatile Protocol83Model _protocol83Model;
        public static Protocol83Model GetInstance()
        {
            if (_protocol83Model == null)
            {
                lock (Locker)
                {
                    if (_protocol83Model == null)
                    {
                        _protocol83Model = new Protocol83Model();
                    }
                }
            }
            return _protocol83Model;
        }

        #region 属性
        /// <summary>
        /// Operation on the model and Operation on CommandInfo are separate properties; nothing
        /// here copies one into the other.
        /// </summary>
        public byte Operation { get; set; }
        public bool Result { get; set; }
        public string Cid2 { get; set; }

        /// <summary>
        /// Counters are kept as strings, so any numeric parsing or formatting happens outside this
        /// class.
        /// </summary>
        public string OCHG_PROT_Cnts { get; set; }//充电过流保护 硬件响应计数
        public string ODISCH_PROT_Cnts { get; set; }//放电过流保护 硬件响应计数
        public string OC_PROT_Cnts { get; set; }//单体/总 容量保护
        public string TEMP_PROT_Cnts { get; set; }//温度保护 硬件响应计数
        public string Short_circuit_PROT_Cnts { get; set; }//短路保护硬件响应计数H,短路保护硬件响应计数L
        public string MOS_H_TEMP_PROT_Cnts { get; set; }//MOS高温保护 硬件响应计数
        public string ENV_H_TEMP_PROT_Cnts { get; set; }//环境高温保护 硬件响应计数
        public string ENV_L_TEMP_PROT_Cnts { get; set; }//环境低温保护 硬件响应计数
        #endregion

        public class CommandInfo
        {
            public byte commandGroup { get; set; }

            public byte Operation { get; set; }
            public byte commandType { get; set; }

            /// <summary>
            /// Unsigned 16-bit, so the value ranges from 0 to 65535 and negative numbers cannot be
            /// represented.
            /// </summary>
            public UInt16 commandDataI { get; set; }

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

    }
}
