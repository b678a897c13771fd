/*
 * Singleton model for calibration-style commands. It keeps Result, Cid2, loc, type and isCalibrate
 * and exposes two shared two-byte constants. It also nests the request shape, whose CommandInfo
 * carries current values, capacity figures, and per-cell and per-sensor readings.
 */
using System;
using System.Collections.Generic;

namespace BmsApplication.Model
{
    public class Protocol82Model
    {
        /// <summary>
        /// Both arrays are static and shared by every user of the class. AdjustReset starts as two
        /// zero bytes. Like NotAdjust, it can be written into, which changes it for all callers.
        /// </summary>
        public static byte[] AdjustReset = new byte[2]; //调整复位指令
        public static byte[] NotAdjust = new byte[2] { 0x7F, 0xFF };//不调整
        private static readonly object Locker = new object();
        private static volatile Protocol82Model _protocol82Model;
        public static Protocol82Model GetInstance()
        {
            if (_protocol82Model == null)
            {
                lock (Locker)
                {
                    if (_protocol82Model == null)
                    {
                        _protocol82Model = new Protocol82Model();
                    }
                }
            }
            return _protocol82Model;
        }
        #region 属性

        public bool Result { get; set; }
        public string Cid2 { get; set; }

        public string loc { get; set; }
        public string type { get; set; }
        public bool isCalibrate { get; set; }

        #endregion

        /// <summary>
        /// Current values are doubles, while capacities and counts are 16-bit shorts limited to
        /// -32768 to 32767.
        /// </summary>
        public class CommandInfo
        {
            public string loc { get; set; }
            public string type { get; set; }

            public bool isCalibrate { get; set; }
            public double zero_C { get; set; }
            public double CHG_C_1_less_5A { get; set; }
            public double CHG_C_2_greater_5A { get; set; }
            public double DISCH_C_1_less_5A { get; set; }
            public double DISCH_C_2_greater_5A { get; set; }

            public short Design_capacity { get; set; }
           
            public short Full_CHG_capacity { get; set; }
            public short Remaining_capacity { get; set; }
            public short num_of_CHG_and_DISCH_cycles { get; set; }
            public short num_of_cells { get; set; }

            /// <summary>
            /// This list has no initializer, so it is null until set. Its length is not tied to
            /// num_of_cells by this class; likewise TEMP_list stands apart from num_of_TEMPs.
            /// </summary>
            public List<Int16> cell_V_list { get; set; }
            public short num_of_TEMPs { get; set; }
          
            public List<Int16> TEMP_list { get; set; }
              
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
