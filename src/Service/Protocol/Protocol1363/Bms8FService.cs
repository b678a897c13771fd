/*
 * Sends the 8F request that writes a battery pack's server domain, zero-padded to 64 bytes,
 * through ProtocolTxRx. SetServiceDomain builds the payload from the command group, the ASCII
 * bytes of the domain and the padding, then transmits it. It records the send result and CID2 on
 * the shared Protocol8FModel, which SM_Response_8F_Service returns as is.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BmsApplication.Model;
using BmsApplication.Util;

namespace BmsApplication.Service.Protocol.Protocol1363
{
    public class Bms8FService
    {
        // Singleton instance for Bms8FService
        private static volatile Bms8FService _bms8FService;
        public static Bms8FService GetInstance()
        {
            if (_bms8FService == null)
            {
                lock (Locker)
                {
                    if (_bms8FService == null)
                    {
                        _bms8FService = new Bms8FService();
                    }
                }
            }
            return _bms8FService;
        }
        private static readonly Object Locker = new Object();
        private Bms8FService()
        {

        }
        //8f set the server_domain of the battery pack, 64 bytes long
        private static int _ServiceDomainLimitLen = 64;
        public static byte[] SU_sent_8F_Service()
        {
            // Returns null, because SetServiceDomain builds the 8F payload itself.
            return null;
        }
        public static string SetServiceDomain(string protocol, byte ver, byte adr, byte cid1, byte cid2, byte commandGroup, string commandDataI)
        {
            List<byte> req = new List<byte>();
            req.Add(commandGroup);

            foreach (var t in ConvertUtil.String_2_Ascii(commandDataI))
            {
                req.Add(t);
            }
            // Padding counts characters and applies only when the domain is at most 64 characters.
            // A 10-character domain yields 1 + 10 + 54 = 65 bytes, while a 70-character one is
            // sent as 71 bytes with no zeros.
            if (commandDataI.Length <= _ServiceDomainLimitLen)
            {
                for (var i = commandDataI.Length; i < _ServiceDomainLimitLen; i++)
                {
                    req.Add(0);
                }
            }

            bool rs = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2, req.ToArray());
            Protocol8FModel.GetInstance().Result = rs;
            Protocol8FModel.GetInstance().Cid2 = ConvertUtil.Bytes2HexString(cid2);
            if (rs)
            {
                return "success";
            }
            return null;
        }
        public Protocol8FModel SM_Response_8F_Service(byte[] rep)
        {
            return Protocol8FModel.GetInstance();
        }
    }
}
