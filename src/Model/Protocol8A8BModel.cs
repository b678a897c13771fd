/*
 * Singleton model for the extended parameter set. The CommandTypeMask enum numbers each parameter,
 * the commandType field holds the selected code, and one string property per parameter keeps its
 * value. The nested CommandDataF, wrapped by CommandInfo and RootObject, gives the request shape
 * with the same parameters as strings. Several enum codes come in H/L or 1/2 pairs that the
 * properties store differently. SNMP trap addresses and GPS values keep one model property per
 * code. The remote server IP, total mileage and total charge and discharge capacity each keep one
 * property for two codes.
 */
namespace BmsApplication.Model
{
    public class Protocol8A8BModel
    {
        #region 枚举

        /// <summary>
        /// Codes start at 0x01 and run without gaps to 0x32 (50). Unlike Protocol81Model, there is
        /// no code 0.
        /// </summary>
        public enum CommandTypeMask
        {
            StartCLimit = 0x01,
            ShortCircuitGear = 0x02,
            BaudRate = 0x03,
            HeatingStartTemperature = 0x04,
            HeatingReleaseTemperature = 0x05,
            HeatingStartV = 0x06,
            HeatingReleaseV = 0x07,
            NtcTemperatureDifAlarm = 0x08,
            ParallelPackVDif = 0x09,
            /// <summary>
            /// Four codes for two SNMP trap addresses. The outer model keeps four matching
            /// properties, SNMP_trap_addr_1_1 to _2_2. CommandDataF keeps only SNMP_trap_addr_1 and
            /// SNMP_trap_addr_2, so the two shapes do not line up one to one.
            /// </summary>
            SnmpTrapAddr11 = 0x0A,
            SnmpTrapAddr12 = 0x0B,
            SnmpTrapAddr21 = 0x0C,
            SnmpTrapAddr22 = 0x0D,
            /// <summary>
            /// Two codes, 0x0E and 0x0F, but both the model and CommandDataF have a single
            /// Remote_server_IP_addr property.
            /// </summary>
            RemoteServerIpAddr1 = 0x0E,
            RemoteServerIpAddr2 = 0x0F,
            RemoteServicePortNum = 0x10,
            /// <summary>
            /// GPS values are split into H and L codes. The model mirrors that split, while
            /// CommandDataF has one longitude property and one latitude property.
            /// </summary>
            GpsLongitudeValueH = 0x11,
            GpsLongitudeValueL = 0x12,
            GpsLatitudeValueH = 0x13,
            GpsLatitudeValueL = 0x14,
            GyroInstallSettings = 0x15,
            GyroXAxisRestorationPosition = 0x16,
            GyroYAxisRestorationPosition = 0x17,
            GyroZAxisRestorationPosition = 0x18,
            /// <summary>
            /// Mileage and total charge and discharge capacity each span an H code and an L code,
            /// but have one property on both the model and CommandDataF.
            /// </summary>
            TotalMileageH = 0x19,
            TotalMileageL = 0x1A,
            TotalChargeCapH = 0x1B,
            TotalChargeCapL = 0x1C,
            TotalDischargeCapH = 0x1D,
            TotalDischargeCapL = 0x1E,
            ReportFrequencyWhenMoving = 0x1F,
            ReportFrequencyWhenStationary = 0x20,
            ReportFrequencyDuringStorage = 0x21,
            EstimatedDischargeTime = 0x22,
            ChargeOcProtection2CValue = 0x23,
            ChargeOcProtection2DelayTime = 0x24,
            BatteryFullChargeCutOffV = 0x25,
            BatteryFullChargeCutOffC = 0x26,
            EnterNormalSleepDelayTime = 0x27,
            RegularWakeUpTimeDuringNormalSleep = 0x28,
            DischargeWakeupTurnOnDischargeMosDelay = 0x29,
            CommunicationChgEnable = 0x2A,
            CellFailLowV = 0x2B,
            CellFailHighV = 0x2C,
            DeepSleepDelay = 0x2D,
            BatteryHTemperature2Protection = 0x2E,
            SocLProtection = 0x2F,
            CLimitStartingC = 0x30,
            CCoefficient = 0x31,
            NumOfTemperatures = 0x32,
        }
        #endregion



        /// <summary>
        /// Lock and volatile instance field for the double-checked creation in GetInstance.
        /// </summary>
        private static readonly object Locker = new object();
        private static volatile Protocol8A8BModel _protocol8A8BModel;
        /// <summary>
        /// A public byte field, not a property. Casting a CommandTypeMask member to it loses
        /// nothing, since the largest code is 0x32.
        /// </summary>
        public byte commandType;
        /// <summary>
        /// Returns the one shared instance, creating it under the lock only if no thread has yet
        /// done so. Every caller then reads and writes the same commandType and parameter strings.
        /// </summary>
        public static Protocol8A8BModel GetInstance()
        {
            if (_protocol8A8BModel == null)
            {
                lock (Locker)
                {
                    if (_protocol8A8BModel == null)
                    {
                        _protocol8A8BModel = new Protocol8A8BModel();
                    }
                }
            }
            return _protocol8A8BModel;
        }
        #region 属性

        /// <summary>
        /// Result and Cid2 sit alongside the parameter strings; nothing in this class sets them.
        /// </summary>
        public bool Result { get; set; }
        public string Cid2 { get; set; }

        /// <summary>
        /// Every parameter value is a string, so numeric conversion and range checks live with
        /// whoever reads or writes these.
        /// </summary>
        public string Start_C_limit { get; set; }
        public string Short_circuit_gear { get; set; }
        public string Baud_rate { get; set; }
        public string Heating_start_TEMP { get; set; }
        public string Heating_release_TEMP { get; set; }
        public string Heating_start_V { get; set; }
        public string Heating_release_V { get; set; }
        public string NTC_TEMP_DIF_alarm { get; set; }
        public string Parallel_pack_V_DIF { get; set; }
        public string SNMP_trap_addr_1_1 { get; set; }
        public string SNMP_trap_addr_1_2 { get; set; }
        public string SNMP_trap_addr_2_1 { get; set; }
        public string SNMP_trap_addr_2_2 { get; set; }
        public string Remote_server_IP_addr { get; set; }
        public string Remote_service_port_Num { get; set; }
        public string GPS_longitude_value_H { get; set; }
        public string GPS_longitude_value_L { get; set; }
        public string GPS_latitude_value_H { get; set; }
        public string GPS_latitude_value_L { get; set; }
        public string Gyro_Instl_settings { get; set; }
        public string Gyro_X_axis_restoration_position { get; set; }
        public string Gyro_Y_axis_restoration_position { get; set; }
        public string Gyro_Z_axis_restoration_position { get; set; }
        public string TOT_mileage { get; set; }
        public string TOT_charge_CAP { get; set; }
        public string TOT_DISCH_CAP { get; set; }
        public string Report_frequency_when_moving { get; set; }
        public string Report_frequency_when_stationary { get; set; }
        public string Report_frequency_during_storage { get; set; }
        public string Estimated_DISCH_time { get; set; }
        public string Charge_OC_PROT_2_C_value { get; set; }
        public string Charge_OC_PROT_2_delay_time { get; set; }
        public string Battery_full_charge_cut_off_V { get; set; }
        public string Battery_full_charge_cut_off_C { get; set; }
        public string Enter_normal_sleep_delay_time { get; set; }
        public string Regular_wake_up_time_during_normal_sleep { get; set; }
        public string DISCH_wakeup_turn_on_DISCH_MOS_delay { get; set; }
        public string Communication_CHG_enable { get; set; }
        public string Cell_fail_L_V { get; set; }
        public string Cell_fail_H_V { get; set; }
        public string Deep_sleep_delay { get; set; }
        public string Battery_H_TEMP_2_PROT { get; set; }
        public string SOC_L_PROT { get; set; }
        public string C_limit_starting_C { get; set; }
        public string C_coefficient { get; set; }
        public string Num_of_TEMPs { get; set; }

        #endregion

        /// <summary>
        /// Request-side copy of the parameters, mostly with the same names as the outer properties.
        /// All members are null until set.
        /// </summary>
        public class CommandDataF
        {
            public string Start_C_limit { get; set; }

            public string string_circuit_gear { get; set; }

            public string Baud_rate { get; set; }

            public string Heating_start_TEMP { get; set; }

            public string Heating_release_TEMP { get; set; }

            public string Heating_start_V { get; set; }

            public string Heating_release_V { get; set; }

            public string NTC_TEMP_DIF_alarm { get; set; }

            public string Parallel_pack_V_DIF { get; set; }

            public string SNMP_trap_addr_1 { get; set; }

            public string SNMP_trap_addr_2 { get; set; }

            public string Remote_server_IP_addr { get; set; }

            public string Remote_service_port_Num { get; set; }

            public string GPS_longitude_value { get; set; }

            public string GPS_latitude_value { get; set; }

            public string Gyro_Instl_settings { get; set; }

            public string Gyro_X_axis_restoration_position { get; set; }

            public string Gyro_Y_axis_restoration_position { get; set; }

            public string Gyro_Z_axis_restoration_position { get; set; }

            public string TOT_mileage { get; set; }

            public string TOT_charge_CAP { get; set; }

            public string TOT_DISCH_CAP { get; set; }

            public string Report_frequency_when_moving { get; set; }

            public string Report_frequency_when_stationary { get; set; }

            public string Report_frequency_during_storage { get; set; }

            public string Estimated_DISCH_time { get; set; }

            public string Charge_OC_PROT_2_C_value { get; set; }

            public string Charge_OC_PROT_2_delay_time { get; set; }

            public string Battery_full_charge_cut_off_V { get; set; }

            public string Battery_full_charge_cut_off_C { get; set; }

            public string Enter_normal_sleep_delay_time { get; set; }

            public string Regular_wake_up_time_during_normal_sleep { get; set; }

            public string DISCH_wakeup_turn_on_DISCH_MOS_delay { get; set; }

            public string Communication_CHG_enable { get; set; }

            public string Cell_fail_L_V { get; set; }

            public string Cell_fail_H_V { get; set; }

            public string Deep_sleep_delay { get; set; }

            public string Battery_H_TEMP_2_PROT { get; set; }

            public string SOC_L_PROT { get; set; }

            public string C_limit_starting_C { get; set; }

            public string C_coefficient { get; set; }

            public string Num_of_TEMPs { get; set; }
        }

        /// <summary>
        /// Pairs a commandGroup byte and a commandType byte with the CommandDataF payload.
        /// </summary>
        public class CommandInfo
        {
            public byte commandGroup { get; set; }

            public byte commandType { get; set; }

            public CommandDataF CommandDataF { get; set; }
        }
        /// <summary>
        /// Outermost request shape, laid out like the other protocol models' RootObject but
        /// wrapping this file's CommandInfo.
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
