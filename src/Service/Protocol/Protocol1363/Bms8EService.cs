/*
 * Sends the 8E request that reads a battery pack's server domain and decodes the reply into the
 * shared Protocol8EModel singleton. GetServiceDomain transmits only the command group and stores
 * the send result and CID2. SM_Response_8E_Service then fills Server_Domain on that same model and
 * returns it.
 */
using System;
using BmsApplication.Model;
using BmsApplication.Util;

namespace BmsApplication.Service.Protocol.Protocol1363
{
    public class Bms8EService
    {
        // Singleton instance for Bms8EService
        private static volatile Bms8EService _bms8EService;
        public static Bms8EService GetInstance()
        {
            if (_bms8EService == null)
            {
                lock (Locker)
                {
                    if (_bms8EService == null)
                    {
                        _bms8EService = new Bms8EService();
                    }
                }
            }
            return _bms8EService;
        }
        private static readonly Object Locker = new Object();
        private Bms8EService()
        {

        }
        //This command 8e mainly obtain the server domain of the battery pack.
        public static byte[] SU_sent_8E_Service()
        {
            // Builds no payload and returns null, while GetServiceDomain assembles its own
            // one-byte request.
            return null;
        }

        public static string GetServiceDomain(string protocol, byte ver, byte adr, byte cid1, byte cid2, byte commandGroup)
        {
            bool rs = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2, new byte[]{commandGroup});
            Protocol8EModel.GetInstance().Result = rs;
            Protocol8EModel.GetInstance().Cid2 = ConvertUtil.Bytes2HexString(cid2);

            if (rs)
            {
                return "success";
            }
            return null;
        }

        public Protocol8EModel SM_Response_8E_Service(byte[] rep, byte[] originalData)
        {
            // The reply text must hold at least 143 characters (offset 15 plus 128) or Substring
            // throws. NUL padding is removed only after conversion.
            Protocol8EModel.GetInstance().Server_Domain = ConvertUtil.HexAscii2Ascii(ConvertUtil.Ascii_2_String(originalData).Substring(15, 128)).Replace("\0",""); //128/2 = 64
            return Protocol8EModel.GetInstance();
        }
    }
}
