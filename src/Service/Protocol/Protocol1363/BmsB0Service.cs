/*
 * Builds and sends the B0 module-parameter request from a JSON body. ParamsOptModuleOperation puts
 * the four header bytes into INFO. For a set of a production parameter, it also adds a length byte
 * and the field bytes that _MfgData picks by functionId. After the send it copies the request and
 * send result into the shared ProtocolB0Model instance, which BmsSc1363 returns for a B0 reply. It
 * returns that model as JSON, or null when the send fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BmsApplication.Model;
using BmsApplication.Util;
using Newtonsoft.Json;

namespace BmsApplication.Service.Protocol.Protocol1363
{
    /// <summary>
    /// B0 module parameters. The request INFO is commandGroup, operation (1 get, 2 set), module,
    /// functionId; a set of a production parameter (module 3) adds the length and the data:
    /// ASCII text for the ids, names and barcodes, two big-endian bytes per value for the date.
    /// </summary>
    public class BmsB0Service
    {
        private static readonly log4net.ILog logger = LogUtil.GetLogInstance(typeof(BmsB0Service));

        public static string ParamsOptModuleOperation(string json)
        {
            var root = JsonConvert.DeserializeObject<ProtocolB0Model.ModuleMfgParams>(json);
            var content = root.content;
            // Without a function the header is still sent, with functionId taken from a fresh
            // Function.
            var function = content.function ?? new ProtocolB0Model.Function();
            var commandInfo = new List<byte> { content.commandGroup, content.operation, content.module, function.functionId };
            // Gets, and sets of other modules, send the four header bytes alone.
            if (content.operation == 2 && content.module == (byte)ProtocolB0Model.ModuleEnum.Module_MFG_params)
            {
                byte[] data = _MfgData(function);
                if (function.functionLen > 0)
                {
                    // A fixed-size field: padded with zeros or cut to functionLen.
                    Array.Resize(ref data, function.functionLen);
                }
                // Example: functionLen 8 and packSn "AB12" give four ASCII bytes padded to eight,
                // so INFO ends 08, 41 42 31 32, then four zeros.
                commandInfo.Add((byte)data.Length);
                commandInfo.AddRange(data);
            }
            bool rs = ProtocolTxRx.GetInstance().Tx(root.Protocol, root.VER, root.ADR, root.CID1, root.CID2, commandInfo.ToArray());
            var model = ProtocolB0Model.GetInstance();
            model.moduleMfgParams = root;
            // Always "1363", whatever root.Protocol held.
            model.Protocol = "1363";
            model.Addr = root.ADR;
            model.Cid2 = root.CID2.Bytes2HexString();
            model.commandGroup = content.commandGroup;
            model.operation = content.operation;
            model.module = content.module;
            model.Result = rs;
            // The model is filled even when the send fails, with Result false.
            if (!rs)
            {
                return null;
            }
            return JSONUtil.Convert2Json(model);
        }

        private static byte[] _MfgData(ProtocolB0Model.Function function)
        {
            switch ((ProtocolB0Model.Module_MFG_params_Enum)function.functionId)
            {
                case ProtocolB0Model.Module_MFG_params_Enum.cell_ID_List:
                    return _Ascii(function.packSn);
                case ProtocolB0Model.Module_MFG_params_Enum.product_barcode_List:
                    return _Ascii(function.productId);
                case ProtocolB0Model.Module_MFG_params_Enum.BMS_barcode_List:
                    return _Ascii(function.bmsId);
                case ProtocolB0Model.Module_MFG_params_Enum.bron_date_List:
                    // Null bornData gives no bytes; each value gives two, so three values give
                    // six.
                    return (function.bornData ?? new ushort[0]).SelectMany(v => ConvertUtil.Int16ToHex8(v)).ToArray();
                case ProtocolB0Model.Module_MFG_params_Enum.factory_name_List:
                    return _Ascii(function.menufactory);
                default:
                    // An unknown id sends length 0, or functionLen zeros.
                    logger.Info("There is not function id matched!");
                    return new byte[0];
            }
        }

        private static byte[] _Ascii(string text)
        {
            // Null counts as empty text; non-ASCII characters encode as '?'.
            return Encoding.ASCII.GetBytes(text ?? "");
        }
    }
}
