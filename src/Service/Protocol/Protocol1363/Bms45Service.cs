/*
 * Sends remote-control commands to a battery unit and records each send's outcome in the shared
 * Protocol45Model instance. The Operation table maps each command name to its allowed operation
 * bytes. Most methods pick one byte from their entry, either index 0 for true and index 1 for
 * false, or by checking a caller-supplied byte against the entry. They then pass the payload {adr,
 * byte} to ProtocolTxRx.Tx. After sending, each method writes Result and Cid2 into the model and
 * returns "success" or null. SU_sent_45_Service builds its payload from a command group and type
 * bytes instead, and also stores those bytes in the model.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BmsApplication.Model;
using BmsApplication.Util;

namespace BmsApplication.Service.Protocol.Protocol1363
{
    /// <summary>
    /// 控制模块 45H类型业务处理
    /// </summary>
    public class Bms45Service
    {
        /// <summary>
        /// Created lazily and shared. Marked volatile so that a thread reading it without the lock
        /// in GetInstance sees a fully constructed object.
        /// </summary>
        private static volatile Bms45Service _bms45Service;
        /// <summary>
        /// Lock object used only to guard the one-time construction in GetInstance.
        /// </summary>
        private static readonly object Locker = new object();
        private const int RTN = 4;

        //定义遥控类型操作
        private static readonly Dictionary<string, byte[]> Operation = new Dictionary<string, byte[]>
        {
            {"CHG_MOS_OPT", new byte[] {0x00, 0x05}},
            {"DISCH_MOS_OPT", new byte[] {0xf0, 0x06}},
            {"buzzer_OPT", new byte[] {0x01, 0xf1}},
            {"AI_Intermittent_CHG_OPT", new byte[] {0x02}},
            {"limit_CHG_OPT", new byte[] {0x07, 0xf2, 0x03, 0x04}},
            {"heating_OPT", new byte[] {0x08, 0x09}},
            {"alarm_LED_OPT", new byte[] {0x0a, 0x0b}},
            {"sleep_OPT", new byte[] {0x0c, 0x0d}},
            {"clear_history_recording", new byte[] {0x0e}},
            {"restore_default_basic_param", new byte[] {0x0f}},
            {"restore_default_adjust_param", new byte[] {0x10}},
            {"clear_alarm_cnt", new byte[] {0x11}},
            {"restore_Factory", new byte[] {0x12}},
            {"fun_OPT", new byte[] {0x14, 0x13}},
            {"signal_point_1", new byte[] {0x15, 0x16}},
            {"signal_point_2", new byte[] {0x17, 0x18}},
            {"factory_sleep", new byte[] {0x19}},
            {"factory_mode", new byte[] {0x1a, 0x1b}},
            {"pre_DISCH_MOS_OPT", new byte[] {0x1c, 0x1d}},
            {"heating_control_OPT", new byte[] {0x1e, 0x1f}},
            {"balance_OPT", new byte[] {0x20}},
            {"yi_xian_tong_OPT", new byte[] {0x21, 0x22}},
            {"staticBalanceOpt", new byte[] {0x37, 0x38}},
            {"idleSleepOpt", new byte[] {0x39, 0x3A}}
        };

        /// <summary>
        /// Double-checked creation. The outer null test skips the lock once the instance exists.
        /// The inner test stops two threads that both passed the outer test from each building an
        /// instance.
        /// </summary>
        public static Bms45Service GetInstance()
        {
            if (_bms45Service == null)
            {
                lock (Locker)
                {
                    if (_bms45Service == null)
                        _bms45Service = new Bms45Service();
                }
            }
            return _bms45Service;
        }

        /// <summary>
        /// Private so that GetInstance is the only way to create an instance. Every send method is
        /// static and never uses this instance.
        /// </summary>
        private Bms45Service()
        {
        }
        /// <summary>
		/// send 45H commandGroup+commandType
		/// </summary>
		/// <param name="protocol">协议类型</param>
		/// <param name="ver">协议版本</param>
		/// <param name="adr">协议地址</param>
		/// <param name="cid1">协议cid1</param>
		/// <param name="cid2">协议cid2</param>
		/// <param name="commandGroup">命令组</param>
		/// <param name="commandType">命令类型</param>
        public static string SU_sent_45_Service(string protocol, byte ver, byte adr, byte cid1, byte cid2, byte commandGroup, byte[] commandType)
        {
            // The payload is commandGroup followed by every commandType byte in order, and adr is
            // not included. For example, commandGroup 0x01 with commandType {0x02, 0x03} sends
            // {0x01, 0x02, 0x03}. A null commandType throws in the foreach before anything is
            // sent.
            ArrayList data = new ArrayList();
            data.Add(commandGroup);
            foreach (var type in commandType)
            {
                data.Add(type);
            }
            // ToArray(typeof(byte)) returns a byte[] because every element added above is a byte,
            // so the as-cast succeeds.
            bool result = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2, data.ToArray(typeof(byte)) as byte[]);
            // Result and Cid2 are written whether or not Tx succeeds, as the other send methods do.
            Protocol45Model.GetInstance().Result = result;
            Protocol45Model.GetInstance().Cid2 = ConvertUtil.Bytes2HexString(cid2);
            if (result)
            {
                // An empty commandType gives an empty string here.
                Protocol45Model.GetInstance().commandType = ConvertUtil.Bytes2HexString(commandType.Take(1).ToArray());
                // opt is sized to the whole commandType, but the copy starts at index 1, so opt[0]
                // stays zero. For example, commandType {0x10, 0xAA, 0xBB} gives opt {0x00, 0xAA,
                // 0xBB}, with 0x10 held only in the commandType string.
                Protocol45Model.GetInstance().opt = new byte[commandType.Length];
                for (int i = 1; i < commandType.Length; i++)
                {
                    Protocol45Model.GetInstance().opt[i] = commandType[i];
                }
                // Callers tell success from failure by the return value: "success" when Tx
                // returned true, and null otherwise.
                return "success";
            }
            return null;
        }
        /// <summary>
        /// 充电mos操作
        /// </summary>
        /// <param name="protocol">协议类型</param>
        /// <param name="ver">协议版本</param>
        /// <param name="adr">协议地址</param>
        /// <param name="cid1">协议cid1</param>
        /// <param name="cid2">协议cid2</param>
        /// <param name="opt">操作位</param>
        public static string CHG_MOS_OPT(string protocol, byte ver, byte adr, byte cid1, byte cid2, bool opt)
        {
            // true takes index 0 of the entry and false takes index 1. For example, true sends
            // {adr, 0x00} and false sends {adr, 0x05}.
            var operationByte = opt ? Operation["CHG_MOS_OPT"][0] : Operation["CHG_MOS_OPT"][1];
            // adr is used twice: as the frame address argument and again as the first payload
            // byte. Every single-byte command below uses the same layout.
            bool result = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2, new byte[] { adr, operationByte });
            // Result and Cid2 are written before the outcome is checked, so a failed send still
            // overwrites the model with Result false and this call's cid2.
            Protocol45Model.GetInstance().Result = result;
            Protocol45Model.GetInstance().Cid2 = ConvertUtil.Bytes2HexString(cid2);
            if (result)
            {
                return "success";
            }
            return null;
        }

        /// <summary>
        /// 放电mos操作
        /// </summary>
        /// <param name="protocol">协议类型</param>
        /// <param name="ver">协议版本</param>
        /// <param name="adr">协议地址</param>
        /// <param name="cid1">协议cid1</param>
        /// <param name="cid2">协议cid2</param>
        /// <param name="opt">操作位</param>
        public static string DISCH_MOS_OPT(string protocol, byte ver, byte adr, byte cid1, byte cid2, bool opt)
        {
            // true takes index 0 (0xf0) and false takes index 1 (0x06), so false sends {adr,
            // 0x06}.
            var operationByte = opt ? Operation["DISCH_MOS_OPT"][0] : Operation["DISCH_MOS_OPT"][1];
            bool result = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2, new byte[] { adr, operationByte });
            Protocol45Model.GetInstance().Result = result;
            Protocol45Model.GetInstance().Cid2 = ConvertUtil.Bytes2HexString(cid2);
            if (result)
            {
                return "success";
            }
            return null;
        }
        /// <summary>
        /// 蜂鸣器操作
        /// </summary>
        /// <param name="protocol">协议类型</param>
        /// <param name="ver">协议版本</param>
        /// <param name="adr">协议地址</param>
        /// <param name="cid1">协议cid1</param>
        /// <param name="cid2">协议cid2</param>
        /// <param name="opt">操作位</param>
        public static string buzzer_OPT(string protocol, byte ver, byte adr, byte cid1, byte cid2, bool opt)
        {
            // true sends {adr, 0x01} and false sends {adr, 0xf1}.
            var operationByte = opt ? Operation["buzzer_OPT"][0] : Operation["buzzer_OPT"][1];
            bool result = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2, new byte[] { adr, operationByte });
            Protocol45Model.GetInstance().Result = result;
            Protocol45Model.GetInstance().Cid2 = ConvertUtil.Bytes2HexString(cid2);
            if (result)
            {
                return "success";
            }
            return null;
        }
        /// <summary>
        /// AI间歇性充电操作
        /// </summary>
        /// <param name="protocol">协议类型</param>
        /// <param name="ver">协议版本</param>
        /// <param name="adr">协议地址</param>
        /// <param name="cid1">协议cid1</param>
        /// <param name="cid2">协议cid2</param>
        public static string AI_Intermittent_CHG_OPT(string protocol, byte ver, byte adr, byte cid1, byte cid2)
        {
            // The entry holds one byte, so there is no choice to make. Every call sends {adr,
            // 0x02}.
            var operationByte = Operation["AI_Intermittent_CHG_OPT"][0];
            bool result = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2, new byte[] { adr, operationByte });
            Protocol45Model.GetInstance().Result = result;
            Protocol45Model.GetInstance().Cid2 = ConvertUtil.Bytes2HexString(cid2);
            if (result)
            {
                return "success";
            }
            return null;
        }
        /// <summary>
        /// 限流充电操作
        /// </summary>
        /// <param name="protocol">协议类型</param>
        /// <param name="ver">协议版本</param>
        /// <param name="adr">协议地址</param>
        /// <param name="cid1">协议cid1</param>
        /// <param name="cid2">协议cid2</param>
        /// <param name="opt">操作位</param>
        public static string limit_CHG_OPT(string protocol, byte ver, byte adr, byte cid1, byte cid2, byte opt)
        {
            // The 0x00 start value never reaches Tx, because every case that falls through to Tx
            // assigns operationByte and the default case returns first.
            byte operationByte = 0x00;

            // Each accepted opt reads the table entry at the matching position, and that entry
            // holds the same value. For example, opt 0xf2 reads index 1, which is 0xf2, and sends
            // {adr, 0xf2}.
            switch (opt)
            {
                case 0x07:
                    operationByte = Operation["limit_CHG_OPT"][0];
                    break;
                case 0xf2:
                    operationByte = Operation["limit_CHG_OPT"][1];
                    break;
                case 0x03:
                    operationByte = Operation["limit_CHG_OPT"][2];
                    break;
                case 0x04:
                    operationByte = Operation["limit_CHG_OPT"][3];
                    break;
                // Any other opt returns null before Tx and before the model is written, so
                // Protocol45Model keeps the Result and Cid2 of the previous call.
                default:
                    return null;
            }
            bool result = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2, new byte[] { adr, operationByte });
            Protocol45Model.GetInstance().Result = result;
            Protocol45Model.GetInstance().Cid2 = ConvertUtil.Bytes2HexString(cid2);
            if (result)
            {
                return "success";
            }
            return null;
        }
        /// <summary>
        /// 加热膜操作
        /// </summary>
        /// <param name="protocol">协议类型</param>
        /// <param name="ver">协议版本</param>
        /// <param name="adr">协议地址</param>
        /// <param name="cid1">协议cid1</param>
        /// <param name="cid2">协议cid2</param>
        /// <param name="opt">操作位</param>
        public static string heating_OPT(string protocol, byte ver, byte adr, byte cid1, byte cid2, bool opt)
        {
            // true sends {adr, 0x08} and false sends {adr, 0x09}.
            var operationByte = opt ? Operation["heating_OPT"][0] : Operation["heating_OPT"][1];
            bool result = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2, new byte[] { adr, operationByte });
            Protocol45Model.GetInstance().Result = result;
            Protocol45Model.GetInstance().Cid2 = ConvertUtil.Bytes2HexString(cid2);
            if (result)
            {
                return "success";
            }
            return null;
        }
        /// <summary>
        /// 告警LED操作
        /// </summary>
        /// <param name="protocol">协议类型</param>
        /// <param name="ver">协议版本</param>
        /// <param name="adr">协议地址</param>
        /// <param name="cid1">协议cid1</param>
        /// <param name="cid2">协议cid2</param>
        /// <param name="opt">操作位</param>
        public static string alarm_LED_OPT(string protocol, byte ver, byte adr, byte cid1, byte cid2, bool opt)
        {
            // true sends {adr, 0x0a} and false sends {adr, 0x0b}.
            var operationByte = opt ? Operation["alarm_LED_OPT"][0] : Operation["alarm_LED_OPT"][1];
            bool result = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2, new byte[] { adr, operationByte });
            Protocol45Model.GetInstance().Result = result;
            Protocol45Model.GetInstance().Cid2 = ConvertUtil.Bytes2HexString(cid2);
            if (result)
            {
                return "success";
            }
            return null;
        }
        /// <summary>
        /// Sleep操作
        /// </summary>
        /// <param name="protocol">协议类型</param>
        /// <param name="ver">协议版本</param>
        /// <param name="adr">协议地址</param>
        /// <param name="cid1">协议cid1</param>
        /// <param name="cid2">协议cid2</param>
        /// <param name="opt">操作位</param>
        public static string sleep_OPT(string protocol, byte ver, byte adr, byte cid1, byte cid2, byte opt)
        {
            // Unlike the bool methods, the caller passes the raw byte, and it is sent unchanged if
            // it is in the entry. Only 0x0c or 0x0d pass. Anything else returns null without
            // sending and without writing the model.
            if (!Operation["sleep_OPT"].Contains(opt))
            {
                return null;
            }
            bool result = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2, new byte[] { adr, opt });
            Protocol45Model.GetInstance().Result = result;
            Protocol45Model.GetInstance().Cid2 = ConvertUtil.Bytes2HexString(cid2);
            if (result)
            {
                return "success";
            }
            return null;
        }
        /// <summary>
        /// 清除历史记录操作
        /// </summary>
        /// <param name="protocol">协议类型</param>
        /// <param name="ver">协议版本</param>
        /// <param name="adr">协议地址</param>
        /// <param name="cid1">协议cid1</param>
        /// <param name="cid2">协议cid2</param>
        /// <param name="opt">操作位</param>
        public static string clear_history_recording(string protocol, byte ver, byte adr, byte cid1, byte cid2, byte opt)
        {
            // The entry holds a single byte, so only opt 0x0e passes. The caller must supply that
            // exact code, and any other value returns null with the model left as it was.
            if (!Operation["clear_history_recording"].Contains(opt))
            {
                return null;
            }
            bool result = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2, new byte[] { adr, opt });
            Protocol45Model.GetInstance().Result = result;
            Protocol45Model.GetInstance().Cid2 = ConvertUtil.Bytes2HexString(cid2);
            if (result)
            {
                return "success";
            }
            return null;
        }

        /// <summary>
        /// 恢复默认基本参数操作
        /// </summary>
        /// <param name="protocol">协议类型</param>
        /// <param name="ver">协议版本</param>
        /// <param name="adr">协议地址</param>
        /// <param name="cid1">协议cid1</param>
        /// <param name="cid2">协议cid2</param>
        /// <param name="opt">操作位</param>
        public static string restore_default_basic_param(string protocol, byte ver, byte adr, byte cid1, byte cid2, byte opt)
        {
            // Only opt 0x0f passes this membership check. Any other value returns null without
            // sending and without changing the model.
            if (!Operation["restore_default_basic_param"].Contains(opt))
            {
                return null;
            }
            bool result = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2, new byte[] { adr, opt });
            Protocol45Model.GetInstance().Result = result;
            Protocol45Model.GetInstance().Cid2 = ConvertUtil.Bytes2HexString(cid2);
            if (result)
            {
                return "success";
            }
            return null;
        }
        /// <summary>
        /// 恢复默认调节参数操作
        /// </summary>
        /// <param name="protocol">协议类型</param>
        /// <param name="ver">协议版本</param>
        /// <param name="adr">协议地址</param>
        /// <param name="cid1">协议cid1</param>
        /// <param name="cid2">协议cid2</param>
        /// <param name="opt">操作位</param>
        public static string restore_default_adjust_param(string protocol, byte ver, byte adr, byte cid1, byte cid2, byte opt)
        {
            // Only opt 0x10 passes. A rejected value leaves Protocol45Model holding the previous
            // call's Result and Cid2.
            if (!Operation["restore_default_adjust_param"].Contains(opt))
            {
                return null;
            }
            bool result = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2, new byte[] { adr, opt });
            Protocol45Model.GetInstance().Result = result;
            Protocol45Model.GetInstance().Cid2 = ConvertUtil.Bytes2HexString(cid2);
            if (result)
            {
                return "success";
            }
            return null;
        }
        /// <summary>
        /// 清告警计数
        /// </summary>
        /// <param name="protocol">协议类型</param>
        /// <param name="ver">协议版本</param>
        /// <param name="adr">协议地址</param>
        /// <param name="cid1">协议cid1</param>
        /// <param name="cid2">协议cid2</param>
        /// <param name="opt">操作位</param>
        public static string clear_alarm_cnt(string protocol, byte ver, byte adr, byte cid1, byte cid2, byte opt)
        {
            // Only opt 0x11 passes. Any other value returns null before Tx is attempted.
            if (!Operation["clear_alarm_cnt"].Contains(opt))
            {
                return null;
            }
            bool result = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2, new byte[] { adr, opt });
            Protocol45Model.GetInstance().Result = result;
            Protocol45Model.GetInstance().Cid2 = ConvertUtil.Bytes2HexString(cid2);
            if (result)
            {
                return "success";
            }
            return null;
        }
        /// <summary>
        /// 恢复出厂设置
        /// </summary>
        /// <param name="protocol">协议类型</param>
        /// <param name="ver">协议版本</param>
        /// <param name="adr">协议地址</param>
        /// <param name="cid1">协议cid1</param>
        /// <param name="cid2">协议cid2</param>
        /// <param name="opt">操作位</param>
        public static string restore_Factory(string protocol, byte ver, byte adr, byte cid1, byte cid2, byte opt)
        {
            // Only opt 0x12 passes. This check runs before the send, so no frame leaves for a
            // wrong code.
            if (!Operation["restore_Factory"].Contains(opt))
            {
                return null;
            }
            bool result = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2, new byte[] { adr, opt });
            Protocol45Model.GetInstance().Result = result;
            Protocol45Model.GetInstance().Cid2 = ConvertUtil.Bytes2HexString(cid2);
            if (result)
            {
                return "success";
            }
            return null;
        }
        /// <summary>
        /// 翻转显示操作
        /// </summary>
        /// <param name="protocol">协议类型</param>
        /// <param name="ver">协议版本</param>
        /// <param name="adr">协议地址</param>
        /// <param name="cid1">协议cid1</param>
        /// <param name="cid2">协议cid2</param>
        /// <param name="opt">操作位</param>
        public static string fun_OPT(string protocol, byte ver, byte adr, byte cid1, byte cid2, bool opt)
        {
            // The entry stores the higher code first, so true sends {adr, 0x14} and false sends
            // {adr, 0x13}.
            var operationByte = opt ? Operation["fun_OPT"][0] : Operation["fun_OPT"][1];
            bool result = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2, new byte[] { adr, operationByte });
            Protocol45Model.GetInstance().Result = result;
            Protocol45Model.GetInstance().Cid2 = ConvertUtil.Bytes2HexString(cid2);
            if (result)
            {
                return "success";
            }
            return null;
        }
        /// <summary>
        /// 信号点操作
        /// </summary>
        /// <param name="protocol">协议类型</param>
        /// <param name="ver">协议版本</param>
        /// <param name="adr">协议地址</param>
        /// <param name="cid1">协议cid1</param>
        /// <param name="cid2">协议cid2</param>
        /// <param name="opt">操作位</param>
        public static string signal_point_1(string protocol, byte ver, byte adr, byte cid1, byte cid2, bool opt)
        {
            // true sends {adr, 0x15} and false sends {adr, 0x16}.
            var operationByte = opt ? Operation["signal_point_1"][0] : Operation["signal_point_1"][1];
            bool result = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2, new byte[] { adr, operationByte });
            Protocol45Model.GetInstance().Result = result;
            Protocol45Model.GetInstance().Cid2 = ConvertUtil.Bytes2HexString(cid2);
            if (result)
            {
                return "success";
            }
            return null;
        }
        /// <summary>
        /// 信号点操作
        /// </summary>
        /// <param name="protocol">协议类型</param>
        /// <param name="ver">协议版本</param>
        /// <param name="adr">协议地址</param>
        /// <param name="cid1">协议cid1</param>
        /// <param name="cid2">协议cid2</param>
        /// <param name="opt">操作位</param>
        public static string signal_point_2(string protocol, byte ver, byte adr, byte cid1, byte cid2, bool opt)
        {
            // Same pattern as signal_point_1 with the next pair: true sends {adr, 0x17} and false
            // sends {adr, 0x18}.
            var operationByte = opt ? Operation["signal_point_2"][0] : Operation["signal_point_2"][1];
            bool result = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2, new byte[] { adr, operationByte });
            Protocol45Model.GetInstance().Result = result;
            Protocol45Model.GetInstance().Cid2 = ConvertUtil.Bytes2HexString(cid2);
            if (result)
            {
                return "success";
            }
            return null;
        }
        /// <summary>
        /// 工厂模式 sleep操作
        /// </summary>
        /// <param name="protocol">协议类型</param>
        /// <param name="ver">协议版本</param>
        /// <param name="adr">协议地址</param>
        /// <param name="cid1">协议cid1</param>
        /// <param name="cid2">协议cid2</param>
        /// <param name="opt">操作位</param>
        public static string factory_sleep(string protocol, byte ver, byte adr, byte cid1, byte cid2, byte opt)
        {
            // Only opt 0x19 passes. Any other value returns null and the model is not written.
            if (!Operation["factory_sleep"].Contains(opt))
            {
                return null;
            }
            bool result = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2, new byte[] { adr, opt });
            Protocol45Model.GetInstance().Result = result;
            Protocol45Model.GetInstance().Cid2 = ConvertUtil.Bytes2HexString(cid2);

            if (result)
            {
                return "success";
            }
            return null;
        }
        /// <summary>
        /// 工厂模式操作
        /// </summary>
        /// <param name="protocol">协议类型</param>
        /// <param name="ver">协议版本</param>
        /// <param name="adr">协议地址</param>
        /// <param name="cid1">协议cid1</param>
        /// <param name="cid2">协议cid2</param>
        /// <param name="opt">操作位</param>
        public static string factory_mode(string protocol, byte ver, byte adr, byte cid1, byte cid2, bool opt)
        {
            // true sends {adr, 0x1a} and false sends {adr, 0x1b}.
            var operationByte = opt ? Operation["factory_mode"][0] : Operation["factory_mode"][1];
            bool result = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2, new byte[] { adr, operationByte });
            Protocol45Model.GetInstance().Result = result;
            Protocol45Model.GetInstance().Cid2 = ConvertUtil.Bytes2HexString(cid2);
            if (result)
            {
                return "success";
            }
            return null;
        }
        /// <summary>
        /// 预放电mos操作
        /// </summary>
        /// <param name="protocol">协议类型</param>
        /// <param name="ver">协议版本</param>
        /// <param name="adr">协议地址</param>
        /// <param name="cid1">协议cid1</param>
        /// <param name="cid2">协议cid2</param>
        /// <param name="opt">操作位</param>
        public static string pre_DISCH_MOS_OPT(string protocol, byte ver, byte adr, byte cid1, byte cid2, bool opt)
        {
            // true sends {adr, 0x1c} and false sends {adr, 0x1d}.
            var operationByte = opt ? Operation["pre_DISCH_MOS_OPT"][0] : Operation["pre_DISCH_MOS_OPT"][1];
            bool result = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2, new byte[] { adr, operationByte });
            Protocol45Model.GetInstance().Result = result;
            Protocol45Model.GetInstance().Cid2 = ConvertUtil.Bytes2HexString(cid2);
            if (result)
            {
                return "success";
            }
            return null;
        }
        /// <summary>
        /// 加热控制操作
        /// </summary>
        /// <param name="protocol">协议类型</param>
        /// <param name="ver">协议版本</param>
        /// <param name="adr">协议地址</param>
        /// <param name="cid1">协议cid1</param>
        /// <param name="cid2">协议cid2</param>
        /// <param name="opt">操作位</param>
        public static string heating_control_OPT(string protocol, byte ver, byte adr, byte cid1, byte cid2, bool opt)
        {
            // true sends {adr, 0x1e} and false sends {adr, 0x1f}.
            var operationByte = opt ? Operation["heating_control_OPT"][0] : Operation["heating_control_OPT"][1];
            bool result = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2, new byte[] { adr, operationByte });
            Protocol45Model.GetInstance().Result = result;
            Protocol45Model.GetInstance().Cid2 = ConvertUtil.Bytes2HexString(cid2);
            if (result)
            {
                return "success";
            }
            return null;
        }
        /// <summary>
        /// 均衡
        /// </summary>
        /// <param name="protocol">协议类型</param>
        /// <param name="ver">协议版本</param>
        /// <param name="adr">协议地址</param>
        /// <param name="cid1">协议cid1</param>
        /// <param name="cid2">协议cid2</param>
        /// <param name="opt">操作位</param>
        public static string balance_OPT(string protocol, byte ver, byte adr, byte cid1, byte cid2, byte[] opt)
        {
            // opt must hold exactly four bytes. Any other length returns null without sending or
            // writing the model, and a null opt throws here.
            if (opt.Length != 4)
            {
                return null;
            }
            // This is the only six-byte payload in this file: adr, the single table byte, then the
            // four opt bytes in the caller's order. For example, opt {0x01, 0x02, 0x03, 0x04}
            // sends {adr, 0x20, 0x01, 0x02, 0x03, 0x04}.
            bool result = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2, new byte[] { adr, Operation["balance_OPT"][0], opt[0], opt[1], opt[2], opt[3] });
            Protocol45Model.GetInstance().Result = result;
            Protocol45Model.GetInstance().Cid2 = ConvertUtil.Bytes2HexString(cid2);

            if (result)
            {
                return "success";
            }
            return null;
        }
        /// <summary>
        /// 一线通操作
        /// </summary>
        /// <param name="protocol">协议类型</param>
        /// <param name="ver">协议版本</param>
        /// <param name="adr">协议地址</param>
        /// <param name="cid1">协议cid1</param>
        /// <param name="cid2">协议cid2</param>
        /// <param name="opt">操作位</param>
        public static string yi_xian_tong_OPT(string protocol, byte ver, byte adr, byte cid1, byte cid2, bool opt)
        {
            // true sends {adr, 0x21} and false sends {adr, 0x22}.
            var operationByte = opt ? Operation["yi_xian_tong_OPT"][0] : Operation["yi_xian_tong_OPT"][1];
            bool result = ProtocolTxRx.GetInstance().Tx(protocol, ver, adr, cid1, cid2, new byte[] { adr, operationByte });
            Protocol45Model.GetInstance().Result = result;
            Protocol45Model.GetInstance().Cid2 = ConvertUtil.Bytes2HexString(cid2);
            if (result)
            {
                return "success";
            }
            return null;
        }

        /// <summary>
        /// 协议解码45协议
        /// </summary>
        /// <param name="rep"></param>
        /// <returns></returns>
        public Protocol45Model SM_Response_45_Service(byte[] rep)
        {
            // Hands back the shared model, which holds whatever the most recent send call in this
            // file wrote into it.
            return Protocol45Model.GetInstance();
        }

    }
}
