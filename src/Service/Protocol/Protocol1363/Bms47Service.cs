/*
 * Requests battery system parameters with a one-byte command group and decodes the reply into the
 * shared Protocol47Model. GetSystemParams sends the request and records Result and Cid2.
 * SM_Response_47_Service stores rep[0] as total_pack, then fills the model's existing Cells_Params
 * object from fixed offsets. That object holds two-byte parameter fields followed by two 20-byte
 * ASCII barcodes. The barcode list helpers split a byte range into strings built from two-byte
 * pairs.
 */
using System.Collections.Generic;
using System.Linq;
using BmsApplication.Model;
using BmsApplication.Util;

namespace BmsApplication.Service.Protocol.Protocol1363
{
    /// <summary>
    /// 控制模块 47H类型业务处理
    /// </summary>
    public class Bms47Service
    {
        private static volatile Bms47Service _bms47Service;
        private static readonly object Locker = new object();

        /// <summary>
        /// Same double-checked lazy creation as the other protocol services. The lock is taken only
        /// while the instance is still null.
        /// </summary>
        public static Bms47Service GetInstance()
        {
            if (_bms47Service == null)
            {
                lock (Locker)
                {
                    if (_bms47Service == null)
                        _bms47Service = new Bms47Service();
                }
            }
            return _bms47Service;
        }

        private Bms47Service()
        {
        }
        /// <summary>
		/// send 47H commandGroup
		/// </summary>
		/// <param name="commandGroup">命令组</param>
        public static byte[] SU_sent_47_Service(byte commandGroup)
        {
            // Only wraps commandGroup in a one-byte array. It neither sends anything nor touches
            // the model.
            return new[] { commandGroup };
        }
        /// <summary>
        /// 获取系统参数
        /// </summary>
        /// <param name="protocol">协议类型</param>
        /// <param name="ver">协议版本</param>
        /// <param name="adr">协议地址</param>
        /// <param name="cid1">协议cid1</param>
        /// <param name="cid2">协议cid2</param>
        /// <param name="commandGroup">命令组</param>
        public static string GetSystemParams(string protocol, byte ver, byte adr, byte cid1, byte cid2, byte commandGroup)
        {
            // The payload is only commandGroup, without the adr byte that the 45H commands put in
            // front.
            bool result = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2, new[] { commandGroup });
            Protocol47Model.GetInstance().Result = result;
            Protocol47Model.GetInstance().Cid2 = ConvertUtil.Bytes2HexString(cid2);
            if (result)
            {
                return "success";
            }
            return null;
        }

        /// <summary>
        /// 协议解码47协议
        /// </summary>
        /// <param name="rep"></param>
        /// <returns></returns>
        public Protocol47Model SM_Response_47_Service(byte[] rep)
        {
            // rep[0] becomes total_pack. Field decoding starts after offset 6, because the helper
            // pre-increments index before each read.
            Protocol47Model protocol47 = Protocol47Model.GetInstance();
            protocol47.total_pack        = rep[0];
            protocol47.cells_params_list = this._Collect_cells_params_List(rep, 6);
            return protocol47;
        }

        /// <summary>
        /// C# evaluates arguments left to right, so each rep[++index], rep[++index] pair reads two
        /// consecutive bytes. Starting from 6, the seven fields read rep[7] through rep[20],
        /// leaving index at 20. The object filled here belongs to the model and is changed in
        /// place.
        /// </summary>
        private Cells_Params _Collect_cells_params_List(byte[] rep, int index)
        {
            //产品条码的长度
            int barCodeLength = 20;
            //当前类的cells_params_list
            Cells_Params cells_params = Protocol47Model.GetInstance().cells_params_list;

            //单体电压上限
            cells_params.cell_V_upper_limit               = ConvertUtil.Hex8toString(rep[++index], rep[++index]);
            cells_params.cell_V_lower_limit               = ConvertUtil.Hex8toString(rep[++index], rep[++index]);
            cells_params.upper_TEMP_limit                 = ConvertUtil.Hex8toString(rep[++index], rep[++index]);
            cells_params.lower_TEMP_limit                 = ConvertUtil.Hex8toString(rep[++index], rep[++index]);
            cells_params.upper_limit_of_CHG_C             = ConvertUtil.Hex8toString(rep[++index], rep[++index]);
            cells_params.TOT_V_upper_limit                = ConvertUtil.Hex8toString(rep[++index], rep[++index]);
            cells_params.TOT_V_lower_limit                = ConvertUtil.Hex8toString(rep[++index], rep[++index]);
            // Skips rep[21], so num_of_cells reads rep[22] and rep[23]. After the next four pairs,
            // index stands at 31.
            ++index;
            cells_params.num_of_cells                     = ConvertUtil.Hex8toString(rep[++index], rep[++index]);
            cells_params.CHG_C_limit                      = ConvertUtil.Hex8toString(rep[++index], rep[++index]);
            cells_params.design_capacity_none             = ConvertUtil.Hex8toString(rep[++index], rep[++index]);
            cells_params.historical_data_storage_interval = ConvertUtil.Hex8toString(rep[++index], rep[++index]);
            cells_params.balanced_mode                    = ConvertUtil.Hex8toString(rep[++index], rep[++index]);
            // ++index makes index 32, so the product barcode is rep[32..51] and the BMS barcode is
            // rep[52..71]. Skip/Take return fewer bytes for a short rep, but the earlier paired
            // reads throw if rep has 31 or fewer bytes.
            var product_barcode_array = rep.Skip(++index)
                .Take(barCodeLength)
                .ToArray();
            cells_params.product_barcode = ConvertUtil.Ascii_2_String(product_barcode_array);
            var bms_barcode_array = rep.Skip(index + barCodeLength)
                .Take(barCodeLength)
                .ToArray();
            cells_params.BMS_barcode = ConvertUtil.Ascii_2_String(bms_barcode_array);
            return cells_params;
        }
        /// <summary>
        /// 收集产品条码
        /// </summary>
        /// <param name="rep"></param>
        /// <param name="startIndex"></param>
        /// <param name="lenth"></param>
        /// <returns></returns>
        public List<string> _Collect_Product_Barcode_List(byte[] rep, int startIndex, int lenth)
        {
            // One string per two-byte step, each built from the pair at startIndex + i. Example:
            // startIndex 32 with lenth 4 reads (32, 33) then (34, 35).
            List<string> product_barcode_list = new List<string>();
            // lenth 0 gives an empty list.
            for (int i = 0; i < lenth; i += 2) {
                product_barcode_list.Add(ConvertUtil.Hex8toString(rep[startIndex + i], rep[startIndex + 1 + i]));
            }
            return product_barcode_list;

        }
        /// <summary>
        /// 收集BMS条码
        /// </summary>
        /// <param name="rep"></param>
        /// <param name="startIndex"></param>
        /// <param name="lenth"></param>
        /// <returns></returns>
        public List<string> _Collect_BMS_Barcode_List(byte[] rep, int startIndex, int lenth)
        {
            // Same two-byte step as the product barcode list.
            List<string> BMS_barcode_list = new List<string>();
            for (int i = 0; i < lenth; i += 2) {
                BMS_barcode_list.Add(ConvertUtil.Hex8toString(rep[startIndex + i], rep[startIndex + 1 + i]));
            }
            return BMS_barcode_list;

        }
    }
}
