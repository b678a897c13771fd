#region

using System;
using System.Collections.Generic;
using System.Linq;
using BmsApplication.Model;
using BmsApplication.Service.Protocol.GartaRix;
using BmsApplication.Util;
using log4net;
using Newtonsoft.Json;

#endregion

namespace BmsApplication.Service.Protocol.Protocol1363
{
    /// <summary>
    /// Frames, checks and dispatches 1363 messages (VER 0x22). A frame is the head, then ASCII-hex of
    /// VER ADR CID1 CID2 LENGTH INFO CHKSUM, then CR. LENGTH is LCHKSUM (4 bits) + LENID (12 bits,
    /// the count of INFO characters); CHKSUM is the two's complement of the sum of the characters
    /// from VER to the end of INFO (computed as PyLonSc1363 does). The head is settable: '~' for 1363, another for BackupPower.
    /// </summary>
    public static class BmsSc1363
    {
        private static readonly ILog logger = LogUtil.GetLogInstance(typeof(BmsSc1363));

        /// <summary>
        /// 协议头, used both to frame requests and to find replies.
        /// </summary>
        public static byte ProtocolHead = 0x7E;   //'~'

        /// <summary>
        /// 协议尾
        /// </summary>
        private const byte protocolTail = 0x0D;   //CR

        /// <summary>
        /// Characters from the head to the end of LENGTH: head, 8 for VER ADR CID1 CID2, 4 for LENGTH.
        /// </summary>
        private const int HeaderChars = 13;

        /// <summary>
        /// Head, VER..LENGTH (12), CHKSUM (4) and CR: a frame is this plus LENID characters.
        /// </summary>
        private const int FrameOverhead = 18;

        #region SM协议发送

        /// <summary>
        /// SM协议，包装协议并返回ASCII帧 (head ... CR)
        /// </summary>
        public static byte[] requestSM(byte ver, byte adr, byte cid1, byte cid2, byte[] commandInfo)
        {
            if (commandInfo == null)
            {
                commandInfo = new byte[0];
            }
            var length = PyLonSc1363._LENGTH_generate(commandInfo.Length * 2);
            var body = new List<byte> { ver, adr, cid1, cid2, length[0], length[1] };
            body.AddRange(commandInfo);
            var ascii = ConvertUtil.Hex_2_Ascii(body.ToArray());
            var frame = new List<byte> { ProtocolHead };
            frame.AddRange(ascii);
            frame.AddRange(ConvertUtil.Hex_2_Ascii(PyLonSc1363._CHKSUM_generate(ascii)));
            frame.Add(protocolTail);
            return frame.ToArray();
        }

        #endregion

        #region SM response handle

        /// <summary>
        /// The first whole frame (head to CR) in the received characters, or null while it is
        /// incomplete or when its LCHKSUM, CHKSUM or CR is wrong.
        /// </summary>
        public static byte[] CheckFrame(byte[] ascii)
        {
            if (ascii == null)
            {
                return null;
            }
            int head = Array.IndexOf(ascii, ProtocolHead);
            if (head < 0 || ascii.Length - head < HeaderChars)
            {
                return null;
            }
            var length = new[]
            {
                ConvertUtil.AsciiHex2Hex(ascii[head + 9], ascii[head + 10]),
                ConvertUtil.AsciiHex2Hex(ascii[head + 11], ascii[head + 12])
            };
            if (!PyLonSc1363._LENGTH_check(length))
            {
                logger.Info("LCHKSUM error");
                return null;
            }
            int lenId = ((length[0] & 0x0F) << 8) | length[1];
            int total = FrameOverhead + lenId;
            if (ascii.Length - head < total)
            {
                return null;
            }
            if (ascii[head + total - 1] != protocolTail)
            {
                return null;
            }
            int chkPos = head + HeaderChars + lenId;
            ushort srcChksum = ConvertUtil.AsciiHex2Hex(ascii[chkPos], ascii[chkPos + 1])
                .Hex8toUint10(ConvertUtil.AsciiHex2Hex(ascii[chkPos + 2], ascii[chkPos + 3]));
            var chksum = PyLonSc1363._CHKSUM_generate(ascii.Skip(head + 1).Take(12 + lenId).ToArray());
            if (chksum[0].Hex8toUint10(chksum[1]) != srcChksum)
            {
                logger.Info("CHKSUM error");
                return null;
            }
            return ascii.Skip(head).Take(total).ToArray();
        }

        /// <summary>
        /// Reads the reply header of a hex frame (ConvertUtil.Ascii2Hex1363). Returns false only
        /// when there is no whole header; an error RTN is logged here and answered "400" by
        /// SmResponse.
        /// </summary>
        public static bool CheckRtn(byte[] protocol1363Rx)
        {
            if (protocol1363Rx == null || protocol1363Rx.Length < 7)
            {
                logger.Info("报文不正确");
                return false;
            }
            switch (protocol1363Rx[4])
            {
                case 0:
                    return true;
                case 1:
                    logger.Info("VER error");
                    break;
                case 2:
                    logger.Info("CHKSUM error");
                    break;
                case 3:
                    logger.Info("LCHKSUM error");
                    break;
                case 4:
                    logger.Info("CID2 error");
                    break;
                case 5:
                    logger.Info("Cmd format error");
                    break;
                case 6:
                    logger.Info("Data error");
                    break;
                default:
                    logger.Info("not defined error code");
                    break;
            }
            return true;
        }

        /// <summary>
        /// Decodes a reply from address adr to the request cid2 with that CID2's parser and
        /// broadcasts the model ("200"). A wrong address, an error RTN, a CID2 without parser or a
        /// decode failure broadcasts "400" and returns null.
        /// </summary>
        /// <param name="adr">address of the request</param>
        /// <param name="cid2">CID2 of the request</param>
        /// <param name="protocol1363Rx">the reply as hex (0x3E, VER, ADR, CID1, RTN, LENGTH, INFO, CHKSUM, 0x0D)</param>
        /// <param name="SM_response">the reply as received (ASCII, head to CR)</param>
        public static object SmResponse(byte adr, byte cid2, byte[] protocol1363Rx, byte[] SM_response)
        {
            logger.Info(ConvertUtil.Ascii_2_String(SM_response));
            string result = string.Empty;
            if (protocol1363Rx[2] == adr && protocol1363Rx[4] == 0)
            {
                try
                {
                    var model = _Dispatch(cid2, protocol1363Rx, SM_response);
                    if (model != null)
                    {
                        result = JSONUtil.Convert2Json(model);
                    }
                }
                catch (Exception e)
                {
                    result = string.Empty;
                    logger.Error(e);
                }
            }
            else
            {
                logger.Info("ADR or RTN error");
            }
            if (string.IsNullOrEmpty(result))
            {
                WebService.GetInstance().BroadCastMsg(JsonConvert.SerializeObject(new ReturnWebData("400", "Fail", null)));
                return null;
            }
            WebService.GetInstance().BroadCastMsg(JsonConvert.SerializeObject(new ReturnWebData("200", "Success", result)));
            return "success";
        }

        private static object _Dispatch(byte cid2, byte[] rep, byte[] ascii)
        {
            switch (cid2)
            {
                case 0x42: return Bms42Service.GetInstance().SM_Response_42_Service(rep);
                case 0x43: return Bms43Service.GetInstance().SM_Response_43_Service(_Info(rep));
                case 0x44: return Bms44Service.GetInstance().SM_Response_44_Service(_Info(rep));
                case 0x45: return Bms45Service.GetInstance().SM_Response_45_Service(rep);
                case 0x47: return Bms47Service.GetInstance().SM_Response_47_Service(rep);
                case 0x49: return Bms49Service.GetInstance().SM_Response_49_Service(rep);
                case 0x4B: return Bms4BService.GetInstance().SM_Response_4B_Service(rep);
                case 0x4C: return Bms4CService.GetInstance().SM_Response_4C_Service(rep);
                case 0x4D: return Bms4DService.GetInstance().SM_Response_4D_Service(rep, ascii);
                case 0x4E: return Bms4EService.GetInstance().SM_Response_4E_Service(rep);
                case 0x4F: return Bms4FService.GetInstance().SM_Response_4F_Service(rep);
                case 0x50: return Bms50Service.GetInstance().SM_Response_50_Service(rep);
                case 0x51: return Bms51Service.GetInstance().SM_Response_51_Service(rep, ascii);
                case 0x80: return Bms80Service.GetInstance().SM_Response_80_Service(rep);
                case 0x81: return Bms81Service.GetInstance().SM_Response_81_Service(rep);
                case 0x82: return Bms82Service.GetInstance().SM_Response_82_Service(rep);
                case 0x83: return Bms83Service.GetInstance().SM_Response_83_Service(rep);
                case 0x84: return Bms84Service.GetInstance().SM_Response_84_Service(rep);
                case 0x85: return Bms85Service.GetInstance().SM_Response_85_Service(rep);
                case 0x86: return Bms86Service.GetInstance().SM_Response_86_Service(rep);
                case 0x87: return Bms87Service.GetInstance().SM_Response_87_Service(rep);
                case 0x88: return Bms88Service.GetInstance().SM_Response_88_Service(rep);
                case 0x89: return Bms89Service.GetInstance().SM_Response_89_Service(rep);
                case 0x8A: return Bms8AService.GetInstance().SM_Response_8A_Service(rep);
                case 0x8B: return Bms8BService.GetInstance().SM_Response_8B_Service(rep);
                case 0x8C: return Bms8CService.GetInstance().SM_Response_8C_Service(rep, ascii);
                case 0x8D: return Bms8DService.GetInstance().SM_Response_8D_Service(rep);
                case 0x8E: return Bms8EService.GetInstance().SM_Response_8E_Service(rep, ascii);
                case 0x8F: return Bms8FService.GetInstance().SM_Response_8F_Service(rep);
                case 0xA0: return BmsA0Service.GetInstance().SM_Response_A0_Service(rep);
                // No decoder for B0: like the other writes, the acknowledged request's model.
                case 0xB0: return ProtocolB0Model.GetInstance();
                default:
                    logger.Info("没有找到对应CID2");
                    return null;
            }
        }

        /// <summary>
        /// INFO of a hex frame: LENID/2 bytes after the 7-byte header.
        /// </summary>
        private static byte[] _Info(byte[] rep)
        {
            int lenId = ((rep[5] & 0x0F) << 8) | rep[6];
            return rep.Skip(7).Take(lenId / 2).ToArray();
        }

        #endregion
    }
}
