using System.Text;
using BmsApplication.Model.NMEA;
using BmsApplication.Util;
using log4net;

namespace BmsApplication.Service.Protocol.NMEA
{
    /// <summary>
    /// Position/status query of the NMEA module: sends "$GPREAD,&lt;commandType&gt;*hh\r\n" (GPREAD is
    /// CID2 0x40); the module answers with a "$GPINF,..." sentence, read by BmsScNMEA.
    /// </summary>
    public static class NMEA_GPINF
    {
        private static readonly ILog logger = LogUtil.GetLogInstance(typeof(NMEA_GPINF));

        public static string Get_GPINF(string protocol, byte ver, byte adr, byte cid1, byte cid2, string commandType)
        {
            string sentence = ((BmsSc_NMEA_Model.NMEA)cid2) + "," + commandType;
            string frame = "$" + sentence + "*" + BmsScNMEA.Checksum(sentence).ToString("X2") + "\r\n";
            logger.Info(frame);
            bool result = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2, Encoding.ASCII.GetBytes(frame));
            NMEA_GPINF_Model.GetInstance().Protocol = protocol;
            NMEA_GPINF_Model.GetInstance().CID2 = cid2;
            NMEA_GPINF_Model.GetInstance().Result = result;
            return result ? "success" : null;
        }
    }
}
