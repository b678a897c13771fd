/*
 * Reads manufacturer information. GetDeviceManufacturerInfo sends one empty-bodied request and
 * stores the result and CID2 on the Protocol51Model singleton. SM_Response_51_Service decodes the
 * reply's ASCII text into hardware type, product code, project code, software version and boot
 * version. Text fields are hex-encoded ASCII converted to characters with NULs removed; version
 * fields are hex pairs joined with dots.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using BmsApplication.Model;
using BmsApplication.Util;
using log4net;
using ConvertUtil = BmsApplication.Util.ConvertUtil;

namespace BmsApplication.Service.Protocol.Protocol1363
{
    public class Bms51Service
    {
        #region singleton
        private static volatile Bms51Service _bms51Service = null;
        public static Bms51Service GetInstance()
        {
            if (_bms51Service == null)
            {
                lock (Locker)
                {
                    if (_bms51Service == null)
                    {
                        _bms51Service = new Bms51Service();
                    }
                }
            }
            return _bms51Service;
        }
        #endregion
        private Bms51Service() { }
        private static readonly ILog logger = LogUtil.GetLogInstance(typeof(Bms51Service));
        private static readonly object Locker = new object();
        private const bool p1363 = true;

        //获取51厂家信息
        public static byte[] SU_sent_51_Service()
        {
            return null;
        }


        private string _getStringManufacturerInfo(string responseString, int commandInfoStart, int length)
        {
            // length counts hex characters, so 20 characters decode to at most 10 text characters;
            // NUL padding is stripped after decoding.
            return ConvertUtil.HexAscii2Ascii(responseString.Substring(commandInfoStart, length)).Replace("\0", "");
        }
        /// <summary>
        /// SM编码 BMS响应51厂家信息
        /// </summary>
        /// <param name="rep"></param>
        /// <param name="originalData"></param>
        /// <returns></returns>
        public Protocol51Model SM_Response_51_Service( byte[] rep,byte[] originalData)
        {
            // Only originalData is decoded; rep is not read.
            string resultString = ConvertUtil.Ascii_2_String(originalData);

            Protocol51Model protocol51Model = Protocol51Model.GetInstance();
            try
            {
                // The three text fields sit back to back at character positions 13, 33 and 53, 20
                // characters each, so the versions start at position 73.
                protocol51Model.Hardware_type = _getStringManufacturerInfo(resultString, 13, 20);
                protocol51Model.Product_code = _getStringManufacturerInfo(resultString, 33, 20);
                protocol51Model.Project_code = _getStringManufacturerInfo(resultString, 53, 20);

                string sv = resultString.Substring(73, 6);
                // The lookbehind on \G splits after every two characters, so "010203" yields "01",
                // "02" and "03", giving the version text "1.2.3". Only the first three pieces are
                // used.
                List<string> csvData = new List<string>(Regex.Split(sv, "(?<=\\G.{2})", RegexOptions.Singleline));
                sv = "";
                sv += (Convert.ToInt16(csvData[0], 16)).ToString();
                sv += '.';
                sv += (Convert.ToInt16(csvData[1], 16)).ToString();
                sv += '.';
                sv += (Convert.ToInt16(csvData[2], 16)).ToString();

                protocol51Model.Software_Ver = sv;

                // The boot version is the next four characters as two hex pairs, e.g. "0A01" gives
                // "10.1".
                sv = resultString.Substring(79, 4);
                csvData = new List<string>(Regex.Split(sv, "(?<=\\G.{2})", RegexOptions.Singleline));
                sv = "";
                sv += (Convert.ToInt16(csvData[0], 16)).ToString();
                sv += '.';
                sv += (Convert.ToInt16(csvData[1], 16)).ToString();
                protocol51Model.BOOT_Ver = sv;

                return protocol51Model;
            }
            catch (Exception e)
            {
                // A short text or a non-hex pair ends up here: the error is logged and null is
                // returned. Fields set before the failure remain on the shared model.
                logger.Error(e);
            }
            return null;
        }


        public static string GetDeviceManufacturerInfo(string protocol, byte ver, byte adr,
            byte cid1, byte cid2)
        {
            bool rslt = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2, new byte[0]);

            Protocol51Model.GetInstance().Result = rslt;
            Protocol51Model.GetInstance().Cid2 = ConvertUtil.Bytes2HexString(cid2);
            return rslt ? "success" : null;
        }
    }
}
