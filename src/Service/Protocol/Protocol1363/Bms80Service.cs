/*
 * Requests parameter block 80 from a BMS and decodes the reply into the shared Protocol80Model
 * instance. GetBasicParams wraps the command-group byte as the info payload, sends it through
 * ProtocolTxRx, and records address, send result and CID2 (as hex text) on the model.
 * SM_Response_80_Service later walks the reply two bytes per field from index 7 and writes every
 * threshold, delay and scaled value onto that same model object. Because both steps write to
 * Protocol80Model.GetInstance(), request metadata and decoded values end up side by side on one
 * shared object that is overwritten on each call.
 */
using BmsApplication.Model;
using BmsApplication.Util;
using log4net;
using System;

namespace BmsApplication.Service.Protocol.Protocol1363
{
    /// <summary>
    /// Lazily created singleton; the static request helpers can be called without an instance,
    /// while SM_Response_80_Service needs GetInstance().
    /// </summary>
    public class Bms80Service
    {
        /// <summary>
        /// Written to only when the reply is too short to hold the Constant_V and Constant_C
        /// fields.
        /// </summary>
        private static readonly ILog logger = LogUtil.GetLogInstance(typeof(Bms80Service));

        /// <summary>
        /// Marked volatile so a thread passing the unlocked null check sees a fully constructed
        /// instance published by another thread.
        /// </summary>
        private static volatile Bms80Service _bms80Service;

        /// <summary>
        /// Dedicated lock object guarding the one-time creation in GetInstance.
        /// </summary>
        private static readonly Object Locker = new Object();

        /// <summary>
        /// GetInstance
        /// </summary>
        /// <returns> _bms80Service</returns>
        public static Bms80Service GetInstance()
        {
            // The unlocked check skips the lock on every call after the instance exists.
            if (_bms80Service == null)
            {
                lock (Locker)
                {
                    // Checked again inside the lock so two threads that both saw null create only
                    // one instance.
                    if (_bms80Service == null)
                    {
                        _bms80Service = new Bms80Service();
                    }
                }
            }

            return _bms80Service;
        }

        /// <summary>
        /// Private so GetInstance is the only way to obtain an instance.
        /// </summary>
        private Bms80Service()
        {
        }

        private const short tempShift = 10;


        /// <summary>
        /// 发送80数据
        /// </summary>
        /// <param name="commandGroup"></param>
        /// <returns></returns>
        public static byte[] SU_sent_80_Service(byte commandGroup)
        {
            // Builds the same one-byte payload that GetBasicParams passes as info, without sending
            // it.
            return new byte[] {commandGroup};
        }

        /// <summary>
        /// 请求BMS80数据
        /// </summary>
        /// <param name="protocol"></param>
        /// <param name="ver"></param>
        /// <param name="adr"></param>
        /// <param name="cid1"></param>
        /// <param name="cid2"></param>
        /// <param name="commandGroup"></param>
        /// <returns></returns>
        public static string GetBasicParams(string protocol, byte ver, byte adr, byte cid1, byte cid2, byte commandGroup)
        {
            // The info payload is just the single command-group byte.
            var info = new byte[] {commandGroup};
            var txResult = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2, info);
            // These model fields are set after the send returns, so they reflect the most recent
            // request even when it failed.
            Protocol80Model.GetInstance().Addr = adr;
            Protocol80Model.GetInstance().Result = txResult;
            Protocol80Model.GetInstance().Cid2 = ConvertUtil.Bytes2HexString(cid2);
            // A failed send yields null rather than an error string, so callers must test for
            // null.
            return txResult ? "success" : null;
        }

        /// <summary>
        /// 返回80数据
        /// </summary>
        /// <param name="SM_response"></param>
        /// <returns></returns>
        public Protocol80Model SM_Response_80_Service(byte[] SM_response)
        {
            // Delegates all decoding to the one-pack parser and returns the shared model, not a
            // new object.
            return _collectResponseFromBMS_OnePack(SM_response);
        }

        /// <summary>
        /// 解析80数据
        /// </summary>
        /// <param name="hexH"></param>
        /// <param name="hexL"></param>
        /// <returns></returns>
        private static ushort _Parsing(byte hexH, byte hexL)
        {
            // Combines the two bytes through ConvertUtil into one unsigned 16-bit value; delays,
            // cell voltages and other unsigned fields use this overload.
            return ConvertUtil.Hex8toUint10(hexH, hexL);
        }

        // ready for Temperature
        private static short _Parsing(byte hexH, byte hexL, byte isInt16)
        {
            // The third argument only picks this overload and is never read. The unchecked cast
            // turns results above 32767 into negatives, so a raw 65436 becomes -100, and after the
            // caller's division by 10.0 it reads -10.0.
            return (short) ConvertUtil.Hex8toUint10(hexH, hexL);
        }

        /// <summary>
        /// 返回BMS80数据
        /// </summary>
        /// <param name="rep"></param>
        /// <returns></returns>
        private Protocol80Model _collectResponseFromBMS_OnePack(byte[] rep)
        {
            // Fields are written onto the singleton, so values from the previous reply stay until
            // overwritten and callers all share one object.
            var tempResponse = Protocol80Model.GetInstance();

            // Starts at 6 with pre-increment, so the first pair read is rep[7] and rep[8]. C#
            // evaluates arguments left to right, so the lower index always goes to the first
            // parameter. Fields up to L_SOC_alarm_REL use indices 7 to 214, so rep needs at least
            // 215 bytes; a shorter or null array throws out of this method, leaving the model
            // partly updated.
            var count = 6;

            // Cell voltage values are stored raw with no scaling.
            tempResponse.cell_OVV_PROT = _Parsing(rep[++count], rep[++count]);
            tempResponse.cell_OVV_delay = _Parsing(rep[++count], rep[++count]);
            tempResponse.cell_OVV_PROT_REL = _Parsing(rep[++count], rep[++count]);
            tempResponse.cell_UNDV_PROT = _Parsing(rep[++count], rep[++count]);
            tempResponse.cell_UNDV_PROT_delay = _Parsing(rep[++count], rep[++count]);
            tempResponse.cell_UNDV_PROT_REL = _Parsing(rep[++count], rep[++count]);

            tempResponse.V_DIF_PROT = _Parsing(rep[++count], rep[++count]);
            tempResponse.V_DIF_PROT_delay = _Parsing(rep[++count], rep[++count]);
            tempResponse.V_DIF_PROT_REL = _Parsing(rep[++count], rep[++count]);

            // Total-voltage values are divided by 100, so a raw 5400 becomes 54.00.
            tempResponse.TOT_OVV_PROT = _Parsing(rep[++count], rep[++count]) / 100.0;
            // Delay fields in every group are stored raw, without scaling.
            tempResponse.TOT_OVV_PROT_delay = _Parsing(rep[++count], rep[++count]);
            tempResponse.TOT_OVV_PROT_REL = _Parsing(rep[++count], rep[++count]) / 100.0;
            tempResponse.TOT_UNDV_PROT = _Parsing(rep[++count], rep[++count]) / 100.0;
            tempResponse.TOT_UNDV_PROT_delay = _Parsing(rep[++count], rep[++count]);
            tempResponse.TOT_UNDV_PROT_REL = _Parsing(rep[++count], rep[++count]) / 100.0;

            // Current values are divided by 10, so a raw 1000 becomes 100.0.
            tempResponse.CHG_OC_PROT = _Parsing(rep[++count], rep[++count]) / 10.0;
            tempResponse.CHG_OC_PROT_delay = _Parsing(rep[++count], rep[++count]);
            tempResponse.CHG_OC_PROT_REL = _Parsing(rep[++count], rep[++count]) / 10.0;

            tempResponse.CHG_OC2_PROT = _Parsing(rep[++count], rep[++count]) / 10.0;
            tempResponse.CHG_OC2_PROT_delay = _Parsing(rep[++count], rep[++count]);
            tempResponse.CHG_OC2_PROT_REL = _Parsing(rep[++count], rep[++count]) / 10.0;

            tempResponse.DISCH_OC_1_PROT = _Parsing(rep[++count], rep[++count]) / 10.0;
            tempResponse.DISCH_OC_1_PROT_delay = _Parsing(rep[++count], rep[++count]);
            tempResponse.DISCH_OC_1_PROT_REL = _Parsing(rep[++count], rep[++count]) / 10.0;

            tempResponse.DISCH_OC_2_PROT = _Parsing(rep[++count], rep[++count]) / 10.0;
            tempResponse.DISCH_OC_2_PROT_delay = _Parsing(rep[++count], rep[++count]);
            tempResponse.DISCH_OC_2_PROT_REL = _Parsing(rep[++count], rep[++count]) / 10.0;


            // Temperatures go through the signed overload before dividing by 10, so values below
            // zero are kept.
            tempResponse.CHG_H_TEMP_PROT = _Parsing(rep[++count], rep[++count], 1) / 10.0;
            tempResponse.CHG_H_TEMP_PROT_delay = _Parsing(rep[++count], rep[++count]);
            tempResponse.CHG_H_TEMP_PROT_REL = _Parsing(rep[++count], rep[++count], 1) / 10.0;
            tempResponse.CHG_L_TEMP_PROT = _Parsing(rep[++count], rep[++count], 1) / 10.0;
            tempResponse.CHG_L_TEMP_PROT_delay = _Parsing(rep[++count], rep[++count]);
            tempResponse.CHG_L_TEMP_REL = _Parsing(rep[++count], rep[++count], 1) / 10.0;

            tempResponse.DISCH_H_TEMP_PROT = _Parsing(rep[++count], rep[++count], 1) / 10.0;
            tempResponse.DISCH_H_TEMP_PROT_delay = _Parsing(rep[++count], rep[++count]);
            tempResponse.DISCH_H_TEMP_REL = _Parsing(rep[++count], rep[++count], 1) / 10.0;
            tempResponse.DISCH_L_TEMP_PROT = _Parsing(rep[++count], rep[++count], 1) / 10.0;
            tempResponse.DISCH_L_TEMP_PROT_delay = _Parsing(rep[++count], rep[++count]);
            tempResponse.DISCH_L_TEMP_REL = _Parsing(rep[++count], rep[++count], 1) / 10.0;

            tempResponse.MOS_H_TEMP_PROT = _Parsing(rep[++count], rep[++count], 1) / 10.0;
            tempResponse.MOS_H_TEMP_PROT_delay = _Parsing(rep[++count], rep[++count]);
            tempResponse.MOS_H_TEMP_REL = _Parsing(rep[++count], rep[++count], 1) / 10.0;

            tempResponse.ENV_H_TEMP_PROT = _Parsing(rep[++count], rep[++count], 1) / 10.0;
            tempResponse.ENV_H_TEMP_PROT_delay = _Parsing(rep[++count], rep[++count]);
            tempResponse.ENV_H_TEMP_REL = _Parsing(rep[++count], rep[++count], 1) / 10.0;
            tempResponse.ENV_L_TEMP_PROT = _Parsing(rep[++count], rep[++count], 1) / 10.0;
            tempResponse.ENV_L_TEMP_PROT_delay = _Parsing(rep[++count], rep[++count]);
            tempResponse.ENV_L_TEMP_REL = _Parsing(rep[++count], rep[++count], 1) / 10.0;


            // The alarm block repeats the protection block's layout and scaling group by group,
            // read directly after it.
            tempResponse.cell_OVV_alarm = _Parsing(rep[++count], rep[++count]);
            tempResponse.cell_OVV_alarm_delay = _Parsing(rep[++count], rep[++count]);
            tempResponse.cell_OVV_alarm_REL = _Parsing(rep[++count], rep[++count]);
            tempResponse.cell_UNDV_alarm = _Parsing(rep[++count], rep[++count]);
            tempResponse.cell_UNDV_alarm_delay = _Parsing(rep[++count], rep[++count]);
            tempResponse.cell_UNDV_alarm_REL = _Parsing(rep[++count], rep[++count]);

            tempResponse.V_DIF_alarm_value = _Parsing(rep[++count], rep[++count]);
            tempResponse.V_DIF_alarm_delay = _Parsing(rep[++count], rep[++count]);
            tempResponse.V_DIF_alarm_REL_value = _Parsing(rep[++count], rep[++count]);

            tempResponse.TOT_V_H_V_alarm = _Parsing(rep[++count], rep[++count]) / 100.0;
            tempResponse.TOT_V_H_V_alarm_delay = _Parsing(rep[++count], rep[++count]);
            tempResponse.TOT_V_H_V_alarm_REL = _Parsing(rep[++count], rep[++count]) / 100.0;
            tempResponse.TOT_V_L_V_alarm = _Parsing(rep[++count], rep[++count]) / 100.0;
            tempResponse.TOT_V_L_V_alarm_delay = _Parsing(rep[++count], rep[++count]);
            tempResponse.TOT_V_L_V_alarm_REL = _Parsing(rep[++count], rep[++count]) / 100.0;

            tempResponse.CHG_C_alarm = _Parsing(rep[++count], rep[++count]) / 10.0;
            tempResponse.CHG_C_alarm_delay = _Parsing(rep[++count], rep[++count]);
            tempResponse.CHG_C_alarm_REL = _Parsing(rep[++count], rep[++count]) / 10.0;

            tempResponse.CHG_C2_alarm = _Parsing(rep[++count], rep[++count]) / 10.0;
            tempResponse.CHG_C2_alarm_delay = _Parsing(rep[++count], rep[++count]);
            tempResponse.CHG_C2_alarm_REL = _Parsing(rep[++count], rep[++count]) / 10.0;

            tempResponse.DISCH_C_alarm = _Parsing(rep[++count], rep[++count]) / 10.0;
            tempResponse.DISCH_C_alarm_delay = _Parsing(rep[++count], rep[++count]);
            tempResponse.DISCH_C_alarm_REL = _Parsing(rep[++count], rep[++count]) / 10.0;

            tempResponse.DISCH_C2_alarm = _Parsing(rep[++count], rep[++count]) / 10.0;
            tempResponse.DISCH_C2_alarm_delay = _Parsing(rep[++count], rep[++count]);
            tempResponse.DISCH_C2_alarm_REL = _Parsing(rep[++count], rep[++count]) / 10.0;


            tempResponse.CHG_H_TEMP_alarm = _Parsing(rep[++count], rep[++count]) / 10.0;
            tempResponse.CHG_H_TEMP_alarm_delay = _Parsing(rep[++count], rep[++count]);
            tempResponse.CHG_H_TEMP_alarm_REL = _Parsing(rep[++count], rep[++count]) / 10.0;
            // The low-temperature alarm values read signed so that a raw 65486 becomes -50 and
            // then -5.0.
            tempResponse.CHG_L_TEMP_alarm = _Parsing(rep[++count], rep[++count], 1) / 10.0;
            tempResponse.CHG_L_TEMP_alarm_delay = _Parsing(rep[++count], rep[++count]);
            tempResponse.CHG_L_TEMP_alarm_REL = _Parsing(rep[++count], rep[++count], 1) / 10.0;

            tempResponse.DISCH_H_TEMP_alarm = _Parsing(rep[++count], rep[++count]) / 10.0;
            tempResponse.DISCH_H_TEMP_alarm_delay = _Parsing(rep[++count], rep[++count]);
            tempResponse.DISCH_H_TEMP_alarm_REL = _Parsing(rep[++count], rep[++count]) / 10.0;
            tempResponse.DISCH_L_TEMP_alarm = _Parsing(rep[++count], rep[++count], 1) / 10.0;
            tempResponse.DISCH_L_TEMP_alarm_delay = _Parsing(rep[++count], rep[++count]);
            tempResponse.DISCH_L_TEMP_alarm_REL = _Parsing(rep[++count], rep[++count], 1) / 10.0;
            tempResponse.MOS_H_TEMP_alarm = _Parsing(rep[++count], rep[++count], 1) / 10.0;
            tempResponse.MOS_H_TEMP_alarm_delay = _Parsing(rep[++count], rep[++count]);
            tempResponse.MOS_H_TEMP_alarm_REL = _Parsing(rep[++count], rep[++count], 1) / 10.0;

            tempResponse.ENV_H_TEMP_alarm = _Parsing(rep[++count], rep[++count], 1) / 10.0;
            tempResponse.ENV_H_TEMP_alarm_delay = _Parsing(rep[++count], rep[++count]);
            tempResponse.ENV_H_TEMP_alarm_REL = _Parsing(rep[++count], rep[++count], 1) / 10.0;
            tempResponse.ENV_L_TEMP_alarm = _Parsing(rep[++count], rep[++count], 1) / 10.0;
            tempResponse.ENV_L_TEMP_alarm_delay = _Parsing(rep[++count], rep[++count]);
            tempResponse.ENV_L_TEMP_alarm_REL = _Parsing(rep[++count], rep[++count], 1) / 10.0;


            // Sleep, balance and SOC settings are stored raw with no division.
            tempResponse.cell_sleep_V = _Parsing(rep[++count], rep[++count]);
            tempResponse.cell_sleep_delay = _Parsing(rep[++count], rep[++count]);

            tempResponse.balance_H_TEMP_PROT = _Parsing(rep[++count], rep[++count]);
            // Read signed but not divided, unlike the other temperature fields.
            tempResponse.balance_L_TEMP_PROT = _Parsing(rep[++count], rep[++count], 1);

            tempResponse.balance_starting_V = _Parsing(rep[++count], rep[++count]);
            tempResponse.balance_starting_V_DIF = _Parsing(rep[++count], rep[++count]);

            tempResponse.L_SOC_alarm = _Parsing(rep[++count], rep[++count]);
            tempResponse.L_SOC_alarm_REL = _Parsing(rep[++count], rep[++count]);

            //兼容协议1.1和2.0及更高版本
            try
            {
                // These two fields need indices 215 to 218, so the full reply is 219 bytes long; a
                // 215-byte reply ends before them.
                tempResponse.Constant_V = _Parsing(rep[++count], rep[++count]);
                tempResponse.Constant_C = _Parsing(rep[++count], rep[++count]);
            }
            catch (Exception)
            {
                // Any exception here, usually an index past the end of a shorter reply, sets both
                // fields to 666666 and logs instead of propagating. If Constant_V was read before
                // the failure, it is overwritten too.
                tempResponse.Constant_V = 666666;
                tempResponse.Constant_C = 666666;
                logger.Error("Version is not contain Constant V&C");
            }

            return tempResponse;
        }
        private Protocol80Model _collectResponseFromBMS_Packs(byte[] rep)
        {
            return Protocol80Model.GetInstance();
        }
    }
}
