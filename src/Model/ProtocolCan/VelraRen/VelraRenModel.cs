/*
 * Holds the values of a CAN-based battery protocol as strings, plus a BmsStatus set of flags, in
 * one lazily created shared instance. The constructor builds BmsStatus, so callers can set its
 * fields without a null check; the strings stay null until assigned. ID_BMS_Enum names two int
 * identifiers, and CommandInfo and RootObject follow the shape of the other protocol models.
 */
using Dapper;
using log4net;
using Newtonsoft.Json;
using System.Data.SQLite;
using BmsApplication.Util;

namespace BmsApplication.Model.ProtocolCan.VelraRen
{
    /// <summary>
    /// Public fields rather than properties, all false until set.
    /// </summary>
    public class BmsStatus
    {
        //bit0：预留
        //bit1：充电过温，
        //0：未发生，1：发生，此时电池包停止充电
        public bool ReservedBit0;

        public bool ChgOverTemp;

        //bit2：充电欠温，
        //0：未发生，1：发生，此时电池包停止充电
        public bool ChgUnderTemp;
        //bit3：充电过流，
        //0：未发生，1：发生
        public bool ChgOverCurrent;
        // bit4：绝缘故障，
        // 0：未故障，1：故障
        public bool InsulationFailure;
        // bit5：通信正常，0：异常
        public bool CommunicationIsOk;
        //bit6：故障等级
        //0：无故障
        //1：告警
        public bool FaultFlag;
        //bit7：预留
        public bool ReservedBit7;
    }

    public class VelraRenModel
    {
        //充电总压
        public string ChargeVoltageMax { get; set; }

        public string ChargeVoltageMin { get; set; }

        public bool Control { get; set; }

        //电池状态
        public BmsStatus BmsStatus { get; set; }
        /// <summary>
        /// Runs for GetInstance and for any direct new, so every instance starts with its own
        /// BmsStatus.
        /// </summary>
        public VelraRenModel()
        {
            BmsStatus = new BmsStatus();
        }

        public string CellVoltageMax { get; set; }
        public string CellVoltageMin { get; set; }
        public string Soc { get; set; }

        public string TempMax { get; set; }

        // 单体总压
        public string PackVoltage { get; set; }

        //bms地址
        public int Addr { get; set; }

        public bool Result { get; set; }

        public string Cid2 { get; set; }


        /// <summary>
        /// The underlying type is int, so members cast directly to and from an int identifier.
        /// </summary>
        public enum ID_BMS_Enum:int
        {
            BMSSentStatusAndCfg = 403105268, // 0x18071CF4 TYPE=403105268
            BMSSentVoltageAndSoc = 402718708, // 0x18011A34 TYPE=402718708
        }

        // 单例
        private static volatile VelraRenModel _velraRenModel;
        private static readonly object Locker = new object();
        /// <summary>
        /// Double-checked creation on a volatile field; later calls return the same object, so all
        /// callers share one set of values.
        /// </summary>
        public static VelraRenModel GetInstance()
        {
            if (_velraRenModel == null)
            {
                lock (Locker)
                {
                    if (_velraRenModel == null)
                    {
                        _velraRenModel = new VelraRenModel();
                    }
                }
            }

            return _velraRenModel;
        }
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
    }
}
