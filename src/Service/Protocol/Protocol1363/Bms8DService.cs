/*
 * Builds and sends the 8D request that writes a battery pack identifier, zero-padded to 30 bytes,
 * and exposes the shared Protocol8DModel as the reply result. SU_sent_8D_Service and SetBatteryId
 * assemble the same payload of command group, ASCII ID bytes and padding. Only SetBatteryId
 * transmits it and records the send result and CID2 on the model, which SM_Response_8D_Service
 * returns unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BmsApplication.Model;
using BmsApplication.Util;

namespace BmsApplication.Service.Protocol.Protocol1363
{
    public class Bms8DService
    {
        // Singleton instance for Bms8DService
        private static volatile Bms8DService _bms8DService;
        public static Bms8DService GetInstance()
        {
            if (_bms8DService == null)
            {
                lock (Locker)
                {
                    if (_bms8DService == null)
                    {
                        _bms8DService = new Bms8DService();
                    }
                }
            }
            return _bms8DService;
        }
        private static readonly Object Locker = new Object();
        private Bms8DService()
        {

        }

        /// <summary>
        /// Pad target, compared with the string's character Length, not with its encoded byte
        /// count.
        /// </summary>
        private static int _idLimitLength = 30;
        //This command 8d mainly set the identifier of the battery pack,Generally the number of the battery pack. 30 bytes long
        public static byte[] SU_sent_8D_Service(byte commandGroup,string commandDataI)
        {
            List<byte> req = new List<byte>();
            req.Add(commandGroup);
            foreach (var t in ConvertUtil.String_2_Ascii(commandDataI))
            {
                req.Add(t);
            }
            // Zeros are added only when the ID is at most 30 characters, and a longer ID is sent
            // whole with no padding. Example: "AB12" gives 1 group byte, 4 ASCII bytes and 26
            // zeros, 31 bytes in all.
            if (commandDataI.Length <= _idLimitLength)
            {
                for (var i = commandDataI.Length; i < _idLimitLength; i++)
                {
                    req.Add(0);
                }
            }
            return req.ToArray();
        }

        public static string SetBatteryId(string protocol, byte ver, byte adr, byte cid1, byte cid2, byte commandGroup, string commandDataI)
        {

            List<byte> req = new List<byte>();
            req.Add(commandGroup);
            foreach (var t in ConvertUtil.String_2_Ascii(commandDataI))
            {
                req.Add(t);
            }
            if (commandDataI.Length <= _idLimitLength)
            {
                for (var i = commandDataI.Length; i < _idLimitLength; i++)
                {
                    req.Add(0);
                }
            }
            // Returns "success" when Tx reports true and null otherwise. Result and Cid2 are
            // overwritten in both cases.
            bool rs = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2, req.ToArray());
            Protocol8DModel.GetInstance().Result = rs;
            Protocol8DModel.GetInstance().Cid2 = ConvertUtil.Bytes2HexString(cid2);
            if (rs)
            {
                return "success";
            }
            return null;
        }

        public Protocol8DModel SM_Response_8D_Service(byte[] rep)
        {
            return Protocol8DModel.GetInstance();
        }
    }
}
