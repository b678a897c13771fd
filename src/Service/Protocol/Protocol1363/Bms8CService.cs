/*
 * Sends the 8C request that reads a battery pack's identifier and decodes the reply into the
 * shared Protocol8CModel singleton. GetBatID transmits the command group and records the send
 * result, CID2 and group on that model, and SM_Response_8C_Service later writes the decoded ID
 * onto the same object.
 */
using System;
using BmsApplication.Model;
using BmsApplication.Util;

namespace BmsApplication.Service.Protocol.Protocol1363
{
    public class Bms8CService
    {
        // Singleton instance for Bms8CService
        private static volatile Bms8CService _bms8CService;
        /// <summary>
        /// The volatile field lets the unlocked null test skip the lock once built, and the locked
        /// re-test stops two racing callers from both constructing one.
        /// </summary>
        public static Bms8CService GetInstance()
        {
            if (_bms8CService == null)
            {
                lock (Locker)
                {
                    if (_bms8CService == null)
                    {
                        _bms8CService = new Bms8CService();
                    }
                }
            }
            return _bms8CService;
        }
        private static readonly Object Locker = new Object();
        private Bms8CService()
        {

        }

        //This command 8c mainly obtain the identifier of the battery pack
        public static byte[] SU_sent_8C_Service(byte commandGroup)
        {
            return new byte[] { commandGroup };
        }

        public static string GetBatID(string protocol, byte ver, byte adr, byte cid1, byte cid2, byte commandGroup)
        {
            // The model is updated whether or not Tx succeeds. The method returns "success" on
            // true and null otherwise.
            bool rs = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2, new byte[]{commandGroup});
            Protocol8CModel.GetInstance().Result = rs;
            Protocol8CModel.GetInstance().Cid2 = ConvertUtil.Bytes2HexString(cid2);
            Protocol8CModel.GetInstance().CommandGroup = commandGroup;
            if (rs)
            {
                return "success";
            }
            return null;
        }

        public Protocol8CModel SM_Response_8C_Service(byte[] rep,byte[] originalData)
        {
            
            // Takes 60 characters from character 15 of the reply text, which is twice the 30-byte
            // ID that 8D writes. It converts them with HexAscii2Ascii and strips NUL padding, and
            // a reply under 75 characters makes Substring throw.
            Protocol8CModel.GetInstance().BatteryId = ConvertUtil.HexAscii2Ascii(ConvertUtil.Ascii_2_String(originalData).Substring(15, 60)).Replace("\0", "");
            return Protocol8CModel.GetInstance();
        }
    }
}
