/*
 * Holds one process-wide set of battery-management parameters, reached through GetInstance, plus
 * two nested classes that give the shape of a request. RootObject carries Protocol, VER, ADR, CID1
 * and CID2, and wraps a CommandInfo that holds only commandGroup. Most parameters come in threes:
 * a threshold, a delay and a _REL value. The protection limits come first, then the alarm limits,
 * then single int settings. The class does no checking or conversion, so any range rules belong to
 * whoever writes the properties.
 */
namespace BmsApplication.Model
{
    public class Protocol80Model
    {
        /// <summary>
        /// Shared lock object, used only by GetInstance, so that at most one thread creates the
        /// instance.
        /// </summary>
        private static readonly object Locker = new object();
        /// <summary>
        /// Marked volatile so that a thread reading it outside the lock in GetInstance sees either
        /// null or the fully built instance.
        /// </summary>
        private static volatile Protocol80Model _protocol80Model;
        /// <summary>
        /// Lazily creates the single instance with double-checked locking and returns the same
        /// object on every later call. All callers share the same property values and can overwrite
        /// them.
        /// </summary>
        public static Protocol80Model GetInstance()
        {
            // Fast path: once the instance exists, calls return it without taking the lock.
            if (_protocol80Model == null)
            {
                lock (Locker)
                {
                    // Checked again under the lock because two threads can both pass the outer
                    // test. Only the first to enter creates the object; the second finds it
                    // already set.
                    if (_protocol80Model == null)
                    {
                        _protocol80Model = new Protocol80Model();
                    }
                }
            }
            return _protocol80Model;
        }
        #region 属性
        public int Addr { get; set; }

        /// <summary>
        /// Result and Cid2 are plain settable values, and nothing in this class sets them.
        /// </summary>
        public bool Result { get; set; }
        public string Cid2 { get; set; }

        /// <summary>
        /// Protection thresholds start here. In the voltage and current groups the delay member is
        /// an int, while the threshold and _REL values are double.
        /// </summary>
        public double cell_OVV_PROT { get; set; }
        public int cell_OVV_delay { get; set; }
        public double cell_OVV_PROT_REL { get; set; }

        public double cell_UNDV_PROT { get; set; }
        public int cell_UNDV_PROT_delay { get; set; }
        public double cell_UNDV_PROT_REL { get; set; }

        public double V_DIF_PROT { get; set; }
        public int V_DIF_PROT_delay { get; set; }
        public double V_DIF_PROT_REL { get; set; }


        public double TOT_OVV_PROT { get; set; }
        public int TOT_OVV_PROT_delay { get; set; }
        public double TOT_OVV_PROT_REL { get; set; }

        public double TOT_UNDV_PROT { get; set; }
        public int TOT_UNDV_PROT_delay { get; set; }
        public double TOT_UNDV_PROT_REL { get; set; }

        public double CHG_OC_PROT { get; set; }
        public int CHG_OC_PROT_delay { get; set; }
        public double CHG_OC_PROT_REL { get; set; }

        public double CHG_OC2_PROT { get; set; }
        public int CHG_OC2_PROT_delay { get; set; }
        public double CHG_OC2_PROT_REL { get; set; }

        public double DISCH_OC_1_PROT { get; set; }
        public int DISCH_OC_1_PROT_delay { get; set; }
        public double DISCH_OC_1_PROT_REL { get; set; }

        public double DISCH_OC_2_PROT { get; set; }
        public int DISCH_OC_2_PROT_delay { get; set; }
        public double DISCH_OC_2_PROT_REL { get; set; }


        /// <summary>
        /// In the temperature protection groups the delay is a double, unlike the int delays above.
        /// Code that fills a whole group generically must handle both types.
        /// </summary>
        public double CHG_H_TEMP_PROT { get; set; }
        public double CHG_H_TEMP_PROT_delay { get; set; }
        public double CHG_H_TEMP_PROT_REL { get; set; }

        public double CHG_L_TEMP_PROT { get; set; }
        public double CHG_L_TEMP_PROT_delay { get; set; }
        public double CHG_L_TEMP_REL { get; set; }

        public double DISCH_H_TEMP_PROT { get; set; }
        public double DISCH_H_TEMP_PROT_delay { get; set; }
        public double DISCH_H_TEMP_REL { get; set; }

        public double DISCH_L_TEMP_PROT { get; set; }
        public double DISCH_L_TEMP_PROT_delay { get; set; }
        public double DISCH_L_TEMP_REL { get; set; }

        public double MOS_H_TEMP_PROT { get; set; }
        public double MOS_H_TEMP_PROT_delay { get; set; }
        public double MOS_H_TEMP_REL { get; set; }

        public double ENV_H_TEMP_PROT { get; set; }
        public double ENV_H_TEMP_PROT_delay { get; set; }
        public double ENV_H_TEMP_REL { get; set; }

        public double ENV_L_TEMP_PROT { get; set; }
        public double ENV_L_TEMP_PROT_delay { get; set; }
        public double ENV_L_TEMP_REL { get; set; }



        /// <summary>
        /// Alarm values follow the same threshold, delay and _REL pattern as the protection values.
        /// Here the first three delays are int.
        /// </summary>
        public double cell_OVV_alarm { get; set; }
        public int cell_OVV_alarm_delay { get; set; }
        public double cell_OVV_alarm_REL { get; set; }

        public double cell_UNDV_alarm { get; set; }
        public int cell_UNDV_alarm_delay { get; set; }
        public double cell_UNDV_alarm_REL { get; set; }

        public double V_DIF_alarm_value { get; set; }
        public int V_DIF_alarm_delay { get; set; }
        public double V_DIF_alarm_REL_value { get; set; }


        /// <summary>
        /// From the total-voltage alarms onward, every member of each alarm triple is a double, the
        /// delay included.
        /// </summary>
        public double TOT_V_H_V_alarm { get; set; }
        public double TOT_V_H_V_alarm_delay { get; set; }
        public double TOT_V_H_V_alarm_REL { get; set; }

        public double TOT_V_L_V_alarm { get; set; }
        public double TOT_V_L_V_alarm_delay { get; set; }
        public double TOT_V_L_V_alarm_REL { get; set; }


        public double CHG_C_alarm { get; set; }
        public double CHG_C_alarm_delay { get; set; }
        public double CHG_C_alarm_REL { get; set; }

        public double CHG_C2_alarm { get; set; }
        public double CHG_C2_alarm_delay { get; set; }
        public double CHG_C2_alarm_REL { get; set; }

        public double DISCH_C_alarm { get; set; }
        public double DISCH_C_alarm_delay { get; set; }
        public double DISCH_C_alarm_REL { get; set; }

        public double DISCH_C2_alarm { get; set; }
        public double DISCH_C2_alarm_delay { get; set; }
        public double DISCH_C2_alarm_REL { get; set; }


        public double CHG_H_TEMP_alarm { get; set; }
        public double CHG_H_TEMP_alarm_delay { get; set; }
        public double CHG_H_TEMP_alarm_REL { get; set; }

        public double CHG_L_TEMP_alarm { get; set; }
        public double CHG_L_TEMP_alarm_delay { get; set; }
        public double CHG_L_TEMP_alarm_REL { get; set; }

        public double DISCH_H_TEMP_alarm { get; set; }
        public double DISCH_H_TEMP_alarm_delay { get; set; }
        public double DISCH_H_TEMP_alarm_REL { get; set; }

        public double DISCH_L_TEMP_alarm { get; set; }
        public double DISCH_L_TEMP_alarm_delay { get; set; }
        public double DISCH_L_TEMP_alarm_REL { get; set; }

        public double MOS_H_TEMP_alarm { get; set; }
        public double MOS_H_TEMP_alarm_delay { get; set; }
        public double MOS_H_TEMP_alarm_REL { get; set; }

        public double ENV_H_TEMP_alarm { get; set; }
        public double ENV_H_TEMP_alarm_delay { get; set; }
        public double ENV_H_TEMP_alarm_REL { get; set; }

        public double ENV_L_TEMP_alarm { get; set; }
        public double ENV_L_TEMP_alarm_delay { get; set; }
        public double ENV_L_TEMP_alarm_REL { get; set; }

        /// <summary>
        /// The remaining settings are single int values with no paired delay or _REL member.
        /// </summary>
        public int Constant_V { get; set; }
        public int Constant_C { get; set; }
        public int cell_sleep_V { get; set; }
        public int cell_sleep_delay { get; set; }

        public int balance_H_TEMP_PROT { get; set; }
        public int balance_L_TEMP_PROT { get; set; }
        public int balance_starting_V { get; set; }
        public int balance_starting_V_DIF { get; set; }
        public int L_SOC_alarm { get; set; }
        public int L_SOC_alarm_REL { get; set; }

        public int DISCH_OC_AUTO_REL_time { get; set; }
        public int Standby_sleep_delay { get; set; }
        public int cell_OC_REL_CAP { get; set; }
        public int TOT_OC_REL_CAP { get; set; }


        #endregion
        /// <summary>
        /// Request payload body; here it carries only a commandGroup byte.
        /// </summary>
        public class CommandInfo
        {
            public byte commandGroup { get; set; }
        }

        /// <summary>
        /// Outer request shape. Protocol is a string, while VER, ADR, CID1 and CID2 are single
        /// bytes, so each is limited to 0–255.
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

    }
}
