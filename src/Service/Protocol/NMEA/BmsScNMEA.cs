using System;
using System.Globalization;
using System.Linq;
using System.Text;
using BmsApplication.EnumBus;
using BmsApplication.Model;
using BmsApplication.Model.NMEA;
using BmsApplication.Util;
using log4net;
using Newtonsoft.Json;

namespace BmsApplication.Service.Protocol.NMEA
{
    /// <summary>
    /// Reads NMEA replies: one sentence '$' ... LF, "$GPINF,version,IMEI,ICCID,CSQ,QENG,GPS status,
    /// locate status,accuracy,longitude,latitude,time,speed,mile*hh" (the checksum, XOR of the
    /// characters between '$' and '*', is checked when present).
    /// </summary>
    public static class BmsScNMEA
    {
        private static readonly ILog logger = LogUtil.GetLogInstance(typeof(BmsScNMEA));

        private const string Talker = "GPINF";
        private const int FieldCount = 13;

        /// <summary>
        /// One '$' sentence from the receive buffer, or null while none is complete.
        /// </summary>
        public static byte[] GetOneFrame()
        {
            int idx = (int)ProtocolNameEnum.ProtocolNMEA;
            return ProtocolOPT.getOneFrame(ProtocolTxRx.RxTxList.ToArray(),
                ProtocolOPT.protocolHeadArray[idx], ProtocolOPT.protocolHeadTail[idx]);
        }

        /// <summary>
        /// Parses the sentence getFrame gives into NMEA_GPINF_Model and broadcasts it ("200").
        /// Null when there is no sentence yet; a sentence that is not a valid GPINF broadcasts
        /// "400" and gives null.
        /// </summary>
        public static object SmResponse(Func<byte[]> getFrame)
        {
            byte[] frame = getFrame();
            if (frame == null)
            {
                return null;
            }
            string sentence = Encoding.ASCII.GetString(frame).Trim('$', '\r', '\n');
            logger.Info(sentence);
            string[] fields = _Fields(sentence);
            if (fields == null || fields[0] != Talker || fields.Length < FieldCount + 1)
            {
                logger.Info("NMEA sentence error");
                WebService.GetInstance().BroadCastMsg(JsonConvert.SerializeObject(new ReturnWebData("400", "Fail", null)));
                return null;
            }
            var model = NMEA_GPINF_Model.GetInstance();
            var rs = new NMEA_GPINF_Model.Response
            {
                version = fields[1],
                IMEI = fields[2],
                ICCID = fields[3],
                CSQ = fields[4],
                QENG = fields[5],
                GPS_status = _Lookup(NMEA_GPINF_Model.GPRS_status, fields[6]),
                GPS_locate_status = _Lookup(NMEA_GPINF_Model.GPRS_LocateStatus, fields[7]),
                GPS_location_accuracy = fields[8],
                longitude = fields[9],
                latitude = fields[10],
                time = fields[11],
                speed = fields[12],
                mile = fields[13]
            };
            model.response = rs;
            model.Protocol = "NMEA";
            model.CID2 = (byte)BmsSc_NMEA_Model.NMEA.GPREAD;
            model.Result = true;
            WebService.GetInstance().BroadCastMsg(JsonConvert.SerializeObject(new ReturnWebData("200", "Success", JSONUtil.Convert2Json(model))));
            return model;
        }

        /// <summary>
        /// XOR of the characters of a sentence body (between '$' and '*').
        /// </summary>
        public static byte Checksum(string body)
        {
            byte cs = 0;
            foreach (char c in body)
            {
                cs ^= (byte)c;
            }
            return cs;
        }

        /// <summary>
        /// Fields of the sentence body, or null when its checksum is wrong.
        /// </summary>
        private static string[] _Fields(string sentence)
        {
            int star = sentence.LastIndexOf('*');
            if (star >= 0)
            {
                string body = sentence.Substring(0, star);
                string cs = sentence.Substring(star + 1);
                if (cs.Length != 2 || !byte.TryParse(cs, NumberStyles.HexNumber, null, out var value) || value != Checksum(body))
                {
                    return null;
                }
                sentence = body;
            }
            return sentence.Split(',');
        }

        private static string _Lookup(System.Collections.Generic.Dictionary<string, string> table, string key)
        {
            return table.TryGetValue(key, out var text) ? text : key;
        }
    }
}
