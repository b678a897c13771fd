/*
 * Decodes two frame types from a battery management system into the shared VelraRenModel
 * singleton. CheckFrame picks a parser by frame id, and each parser walks the data with a running
 * index, writing formatted strings and flags into the model. A parser failure is logged and turns
 * into a false result.
 */
using BmsApplication.Model.ProtocolCan.VelraRen;
using System;
using BmsApplication.Constant;
using BmsApplication.Model;
using BmsApplication.Util;

namespace BmsApplication.Service.ProtocolCan.VelraRen
{
    public class VelraRenSc
    {
        private static volatile VelraRenSc _velraRenSc;

        private static readonly object Locker = new object();

        private static readonly log4net.ILog logger = LogUtil.GetLogInstance(typeof(VelraRenSc));

        public static VelraRenSc GetInstance()
        {

            if (_velraRenSc == null)
                lock (Locker)
                {
                    if (_velraRenSc == null)
                        _velraRenSc = new VelraRenSc();
                }
            return _velraRenSc;
        }

        /// <summary>
        /// The byte at index is split into 8 flags by HexOneSeat, and status[0] to status[7] are
        /// mapped to named fields in that order. The model's existing BmsStatus object is changed
        /// in place and returned, so the caller assigns back the same instance.
        /// </summary>
        private static BmsStatus _GetBmsStatus(byte[] rep, int index)
        {
            int[] status = ConvertUtil.HexOneSeat(rep[index], 8);
            BmsStatus ret = VelraRenModel.GetInstance().BmsStatus;
            ret.ReservedBit0 = status[0] == 1;
            ret.ChgOverTemp = status[1] == 1;
            ret.ChgUnderTemp = status[2] == 1;
            ret.ChgOverCurrent = status[3] == 1;
            ret.InsulationFailure = status[4] == 1;
            ret.CommunicationIsOk = status[5] == 1;
            ret.FaultFlag = status[6] == 1;
            ret.ReservedBit7 = status[7] == 1;
            return ret;
        }

        /// <summary>
        /// Frames over 8 bytes are ignored. C# evaluates arguments left to right, so each pair of
        /// index++ reads two consecutive bytes. Layout: bytes 0-1 are the maximum charge voltage
        /// and bytes 2-3 the minimum, both scale 10; byte 4 is the control flag, true for any
        /// nonzero value; byte 5 holds the status bits.
        /// </summary>
        private static void BMSSentStatusAndCfg(byte[] data, int len)
        {
            if (data.Length > 8)
                return;
            int index = 0;
            VelraRenModel.GetInstance().ChargeVoltageMax = ProtocolCommon.Parse2String(data[index++], data[index++], 10);
            VelraRenModel.GetInstance().ChargeVoltageMin = ProtocolCommon.Parse2String(data[index++], data[index++], 10);
            VelraRenModel.GetInstance().Control = data[index++] != 0;
            VelraRenModel.GetInstance().BmsStatus = _GetBmsStatus(data, index++);
        }


        /// <summary>
        /// Layout: bytes 0-1 are the maximum cell voltage and bytes 2-3 the minimum, both scale
        /// 1000, then byte 4 is SOC and byte 5 is the maximum temperature. Bytes 6-7 are pack
        /// voltage at scale 10. A frame shorter than 8 bytes throws partway, after the earlier
        /// fields are already stored.
        /// </summary>
        private static void BMSSentVoltageAndSoc(byte[] data, int len)
        {
            if (data.Length > 8)
                return;
            int index = 0;
            VelraRenModel.GetInstance().CellVoltageMax = ProtocolCommon.Parse2String(data[index++], data[index++], 1000);
            VelraRenModel.GetInstance().CellVoltageMin = ProtocolCommon.Parse2String(data[index++], data[index++], 1000);
            // SOC is the raw byte times 0.4; for example, raw 100 becomes "40".
            VelraRenModel.GetInstance().Soc = (data[index++] * 0.4).ToString();
            // Temperature is stored with an offset of -40; for example, raw 65 becomes "25".
            VelraRenModel.GetInstance().TempMax = (data[index++] - 40).ToString();
            VelraRenModel.GetInstance().PackVoltage = ProtocolCommon.Parse2String(data[index++], data[index++], 10);

        }

        /// <summary>
        /// Stores the parsed values in VelraRenModel as a side effect. Returns true for a known
        /// frame that parsed, false for an unknown or failed one.
        /// </summary>
        public static bool CheckFrame(VelraRenModel.ID_BMS_Enum Bms2Pc, byte[] data, int dataLen)
        {
            try
            {
                switch (Bms2Pc)
                {
                    case VelraRenModel.ID_BMS_Enum.BMSSentVoltageAndSoc:
                        BMSSentVoltageAndSoc(data, dataLen);
                        return true;
                    case VelraRenModel.ID_BMS_Enum.BMSSentStatusAndCfg:
                        BMSSentStatusAndCfg(data, dataLen);
                        return true;
                    default:
                        return false;
                }
            }
            catch (Exception e)
            {
                // Exceptions such as an index error from a short frame end here and yield false,
                // but any model fields written before the throw stay updated.
                logger.Error(e);
            }
            return false;
        }
    }
}
