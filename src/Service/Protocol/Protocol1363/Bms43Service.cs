/*
 * Requests a pack's run state with an empty payload and decodes each reply into a new
 * Protocol43Model. GetDeviceSwitchInputStatus sends through ProtocolTxRx and records the send
 * result and command code on the shared Protocol43Model instance. SM_Response_43_Service builds a
 * separate model from the reply: a data flag, a pack count, then one status byte per pack kept as
 * decimal strings.
 */
using BmsApplication.Dao;
using BmsApplication.Model;
using BmsApplication.Util;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BmsApplication.Service.Protocol.Protocol1363
{
    public class Bms43Service
    {
        private static readonly object Locker = new object();
        private static volatile Bms43Service _bms43Service;

        /// <summary>
        /// 获取当前服务类对象
        /// </summary>
        /// <returns></returns>
        public static Bms43Service GetInstance()
        {
            if (_bms43Service == null)
            {
                lock (Locker)
                {
                    if (_bms43Service == null)
                    {
                        _bms43Service = new Bms43Service();
                    }
                }
            }
            return _bms43Service;
        }

        private Bms43Service()
        {
        }

        /// <summary>
        /// 构建bms43请求
        /// </summary>
        /// <returns></returns>
        public static byte[] SU_sent_43_Service()
        {
            // Empty payload; GetDeviceSwitchInputStatus sends an equivalent empty array.
            return new byte[] { };
        }

        /// <summary>
        /// 运行状态
        /// </summary>
        /// <param name="protocol"></param>
        /// <param name="ver"></param>
        /// <param name="adr"></param>
        /// <param name="cid1"></param>
        /// <param name="cid2"></param>
        /// <returns></returns>
        public static string GetDeviceSwitchInputStatus(string protocol, byte ver, byte adr, byte cid1,
            byte cid2)
        {
            var result = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2, new byte[] { });

            Protocol43Model.GetInstance().Result = result;
            Protocol43Model.GetInstance().Cid2 = cid2.Bytes2HexString();
            // Returns "success" when Tx reports true and null otherwise, so callers test for null.
            return result ? "success" : null;
        }

        /// <summary>
        /// 接收Bms返回的请求数据，解析
        /// </summary>
        /// <param name="rep"></param>
        /// <returns></returns>
        public Protocol43Model SM_Response_43_Service(byte[] rep)
        {
            // A new model per reply, unlike the shared Protocol42Model. Later parses do not change
            // the returned object, and it does not carry the Result or Cid2 stored by the request.
            var protocol43Model = new Protocol43Model();

            // Byte 0 is the data flag; the run state (pack count, then statuses) is the rest, as
            // in the alarm reply.
            protocol43Model.DATA_FLAG = rep[0];

            protocol43Model._Runstate = _Collect_RUNSTATE_List(rep.Skip(1).ToArray());
            return protocol43Model;
        }

        /// <summary>
        /// 收集运行状态
        /// </summary>
        /// <param name="rep"></param>
        /// <returns></returns>
        private RUNSTATE _Collect_RUNSTATE_List(byte[] rep)
        {
            var runstate = new RUNSTATE();

            var packCount = rep[0];
            runstate.total_pack = rep[0];

            // Takes packCount bytes after the count byte. If fewer remain, Take yields only those,
            // so the list comes out shorter instead of throwing.
            runstate.No_CHG_DISCH_status_list = _CollectCellStatusList(rep.Skip(1).Take(packCount).ToArray());

            return runstate;
        }

        /// <summary>
        /// 收集电芯状态列表
        /// </summary>
        /// <param name="rep">返回数据</param>
        /// <returns></returns>
        private List<string> _CollectCellStatusList(byte[] rep)
        {
            List<string> cell_list = new List<string>();
            for (int j = 0; j < rep.Length; j++)
            {
                // Each byte is kept as its decimal string.
                cell_list.Add(Convert.ToString(rep[j], 10));
            }

            return cell_list;
        }
    }
}
