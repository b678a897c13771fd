/*
 * Defines the parameter shapes behind BMS module file messages and one shared ProtocolB0Model that
 * holds them. ModuleEnum numbers the module kinds 1 to 8, and each per-module enum numbers its
 * entries from 1 in declaration order. The Module_*_Function classes carry the values: strings for
 * OCV, protection, production and capacity data, and ushort or int for CAN and port data.
 * GetInstance creates one instance on the first call under a lock. Its constructor fills every
 * module property plus a ModuleMfgParams to Content to Function chain, so a fresh instance holds
 * no null module object.
 */
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BmsApplication.Model
{
    //开路电压配置
    public class OCV_cfg
    {
        /// <summary>
        /// Plain bool fields, so a new OCV_cfg has both isEnable and isDoItNow false until a caller
        /// sets them.
        /// </summary>
        public bool isEnable;
        public bool isDoItNow;
    }

    //开路电压参数
    public class Module_OCV_param_Function
    {
        /// <summary>
        /// Only _OCV_cfg is created by the ProtocolB0Model constructor. The values below are kept
        /// as text and stay null until filled, so this class does no numeric conversion.
        /// </summary>
        public OCV_cfg _OCV_cfg { get; set; }
        public string zero_point_C { get; set; }
        public string CHG_C_coefficient { get; set; }
        public string DISCH_C_coefficient { get; set; }
        public string self_DISCH_rate { get; set; }
        public string CAP_V_0 { get; set; }
        public string CAP_V_20 { get; set; }
        public string CAP_V_40 { get; set; }
        public string CAP_V_80 { get; set; }
        public string CAP_V_100 { get; set; }
        public string ratio_4_cycle { get; set; }
        public string cell_full_CHG_V { get; set; }
        public string cell_full_DISCH_V { get; set; }
        public string check_RES_value { get; set; }
    }

    //硬件保护阈
    public class Module_HW_PROT_Function
    {
        public string HW_OC_PROT { get; set; }
        public string HW_OC_PROT_delay { get; set; }
        public string HW_SC_PROT { get; set; }
        public string HW_SC_PROT_delay { get; set; }
        public string HW_SC_PROT_release { get; set; }
        public string HW_OV_PROT { get; set; }
        public string HW_OV_PROT_delay { get; set; }
        public string HW_UV_PROT { get; set; }
        public string HW_UV_PROT_delay { get; set; }
    }

    //生产参数
    public class Module_MFG_params_Function
    {
        public string cellId { get; set; }
        public string productBarcode { get; set; }
        public string bmsBarcode { get; set; }
        /// <summary>
        /// The birth date is held here as three separate strings. Module_MFG_params_Enum gives it a
        /// single code, bron_date_List (4), which is why that enum has five codes for these seven
        /// properties, and Function keeps the date as the ushort array bornData.
        /// </summary>
        public string bronYear { get; set; }
        public string bronMonth { get; set; }
        public string bronDay { get; set; }
        public string factory { get; set; }
    }

    //容量和能量参数
    public class Module_CAP_params_Function
    {
        public string remainingCap { get; set; }
        public string fullChargeCap { get; set; }
        public string designCap { get; set; }
        public string totalChargeCap { get; set; }
        public string totalDischargeCap { get; set; }
        public string totalChargeKwh { get; set; }
        public string totalDischargeKwh { get; set; }
    }

    //CAN功能
    public class Module_CAN_params_Function
    {
        /// <summary>
        /// CAN values are ushort, so each is limited to 0 through 65535, unlike the string-based
        /// modules above.
        /// </summary>
        public ushort can_fn_en { get; set; }
        public ushort CCL { get; set; }
        public ushort DCL { get; set; }
        public ushort CCL_base { get; set; }
        public ushort DCL_base { get; set; }
        public ushort CCL_now { get; set; }
        public ushort DCL_now { get; set; }
        public ushort can_fn_en_now { get; set; }
    }

    //地址识别功能
    public class Module_port_cfg_Function
    {
        public int port_bps { get; set; }
        public int port_protocol { get; set; }
        public int rvd { get; set; }
    }

    //CAN
    public class Module_func_en_Function
    {
        public ushort addr_assign { get; set; }
    }

    public class ProtocolB0Model
    {

        //枚举	协议获取模块文件类型
        public enum ModuleEnum
        {
            //开路电压参数
            Module_OCV_param = 1,
            //硬件保护阈
            Module_HW_PROT = 2,
            //生成参数
            Module_MFG_params = 3,
            //容量和能量参数
            Module_CAP_params = 4,
            //液晶参数
            Module_LCD_params = 5,
            //CAN功能
            Module_CAN_params = 6,
            //地址识别功能
            Module_port_cfg = 7,
            //CAN
            Module_func_en = 8
        }
        

        #region MFG参数保存文件枚举
        // 枚举 开路电压参数保存文件
        public enum Module_OCV_param_Enum
        {
            /// <summary>
            /// Codes count from 1 in the same order as the properties of Module_OCV_param_Function.
            /// For example, OCV_cfg_List is 1 for _OCV_cfg, zero_point_C is 2 and check_RES_value
            /// is 14.
            /// </summary>
            OCV_cfg_List = 1,
            zero_point_C,
            CHG_C_coefficient ,
            DISCH_C_coefficient,
            self_DISCH_rate ,
            CAP_V_0 ,
            CAP_V_20 ,
            CAP_V_40 ,
            CAP_V_80 ,
            CAP_V_100 ,
            ratio_4_cycle,
            cell_full_CHG_V,
            cell_full_DISCH_V,
            check_RES_value
        }

        //枚举	硬件保护阈
        public enum Module_HW_PROT_Enum
        {
            /// <summary>
            /// Follows the order of Module_HW_PROT_Function, running from HW_OC_PROT at 1 to
            /// HW_UV_PROT_delay at 9.
            /// </summary>
            HW_OC_PROT = 1,
            HW_OC_PROT_delay,
            HW_SC_PROT ,
            HW_SC_PROT_delay,
            HW_SC_PROT_release,
            HW_OV_PROT,
            HW_OV_PROT_delay,
            HW_UV_PROT,
            HW_UV_PROT_delay
        }

        //枚举	参数生成
        public enum Module_MFG_params_Enum
        {
            cell_ID_List =1,
            product_barcode_List,
            BMS_barcode_List,
            bron_date_List,
            factory_name_List
        }

        //枚举	容量和能量参数
        public enum Module_CAP_params_Enum
        {
            /// <summary>
            /// Follows Module_CAP_params_Function in order, from remaining_CAP at 1 through
            /// TOT_DISCH_KWH at 7.
            /// </summary>
            remaining_CAP=1,
            full_CAP,
            design_CAP,
            TOT_CHG_CAP,
            TOT_DISCH_CAP,
            TOT_CHG_KWH,
            TOT_DISCH_KWH
        }

        //枚举	CAN功能
        public enum Module_CAN_params_Enum
        {
            /// <summary>
            /// Matches Module_CAN_params_Function in order, so can_fn_en_now, the last property, is
            /// 8.
            /// </summary>
            can_fn_en = 1,
            CCL,
            DCL,
            CCL_base,
            DCL_base,
            CCL_now,
            DCL_now,
            can_fn_en_now
        }

        //枚举	地址识别功能
        public enum Module_port_cfg_Enum
        {
            /// <summary>
            /// These codes name ports rather than the three fields of Module_port_cfg_Function:
            /// three 485 ports at 1 to 3, then two CAN ports at 4 and 5.
            /// </summary>
            port485a = 1,
            port485b,
            port485c,
            portCan1,
            portCan2
        }

        //枚举	CAN
        public enum Module_func_en_Enum
        {
            /// <summary>
            /// The only code is 1, matching the single addr_assign field.
            /// </summary>
            E_ADDR_ASSIGN = 1
        }
        #endregion

        //单例模式
        private static volatile ProtocolB0Model _protocolB0Model;
        /// <summary>
        /// Lazily creates the single instance with double-checked locking. The volatile field lets
        /// the unlocked check see a completed object, and the locked check keeps racing threads
        /// from creating two.
        /// </summary>
        public static ProtocolB0Model GetInstance()
        {
            if (_protocolB0Model == null)
            {
                lock (Locker)
                {
                    if (_protocolB0Model == null)
                    {
                        _protocolB0Model = new ProtocolB0Model();
                    }
                }
            }
            return _protocolB0Model;
        }
        /// <summary>
        /// As a static initializer, Locker is set before any static method runs, so GetInstance
        /// always has an object to lock on.
        /// </summary>
        private static readonly object Locker = new object();

        #region 公共字段
        public string Protocol { get; set; }
        //Result即true或false,本项目随机设为true
        public bool Result { get; set; }
        public string Cid2 { get; set; }
        public int Addr { get; set; }
        //RTN是Bms有没有应答
        public string RTN { get; set; }
        public byte commandGroup { get; set; }
        public byte operation { get; set; }
        public byte module { get; set; }

        //查询
        public Function function { get; set; }
        //开路电压参数
        public Module_OCV_param_Function OCV_param_Function { get; set; }
        //硬件保护阈
        public Module_HW_PROT_Function HW_PROT_Function { get; set; }
        //生产参数
        public Module_MFG_params_Function MFG_params_Function { get; set; }
        //容量和能量参数
        public Module_CAP_params_Function CAP_params_Function { get; set; }
        //CAN功能
        public Module_CAN_params_Function CAN_params_Function { get; set; }
        //地址识别功能
        public Module_port_cfg_Function port_cfg_Function { get; set; }
        //CAN
        public Module_func_en_Function func_en_Function { get; set; }
        //生产参数相关功能
        public ModuleMfgParams moduleMfgParams { get; set; }
        /// <summary>
        /// A public instance field rather than a constant, so a change made through the shared
        /// instance is seen by every GetInstance caller.
        /// </summary>
        public byte GetAllFunc = 0xFF;
        /// <summary>
        /// Gives every module property its own new object, so code using a fresh instance does not
        /// need to guard against a null module.
        /// </summary>
        public ProtocolB0Model()
        {
            //功能
            // This Function is a separate object from the one made for moduleMfgParams.content
            // below. Writing to one does not change the other.
            this.function = new Function();
            //开路电压参数
            Module_OCV_param_Function module_OCV_param_Function = new Module_OCV_param_Function();
            // Without this the nested config would be null, and reading
            // OCV_param_Function._OCV_cfg.isEnable would throw.
            module_OCV_param_Function._OCV_cfg = new OCV_cfg();
            OCV_param_Function = module_OCV_param_Function;
            //硬件保护阈
            HW_PROT_Function = new Module_HW_PROT_Function();
            //MFG参数
            MFG_params_Function = new Module_MFG_params_Function();
            //容量和能量参数
            CAP_params_Function = new Module_CAP_params_Function();
            //CAN功能
            CAN_params_Function = new Module_CAN_params_Function();
            //地址识别功能
            port_cfg_Function = new Module_port_cfg_Function();
            //CAN
            func_en_Function = new Module_func_en_Function();

            //终端事先生成的参数类实例化
            ModuleMfgParams moduleMfgParams = new ModuleMfgParams();
            // Builds the content and function levels so callers can write fields such as
            // moduleMfgParams.content.function.packSn directly. The header fields Protocol, VER,
            // ADR, CID1 and CID2 keep their defaults: null and 0.
            moduleMfgParams.content = new Content();
            moduleMfgParams.content.function = new Function();
            this.moduleMfgParams = moduleMfgParams;
        }
        #endregion

        #region 任务A0
        //   向Bms发送 保留字中的模块文件参数 参数返回
        public class RootObject
        {
            /// <summary>
            /// Header fields only: unlike ModuleMfgParams, this RootObject carries no command body.
            /// </summary>
            public string Protocol { get; set; }
            public byte VER { get; set; }
            public byte ADR { get; set; }
            public byte CID1 { get; set; }
            public byte CID2 { get; set; }
        }
        #endregion

        #region 任务B0
        // 生产参数保存类
        public class ModuleMfgParams
        {
            public string Protocol { get; set; }
            public byte VER { get; set; }
            public byte ADR { get; set; }
            public byte CID1 { get; set; }
            public byte CID2 { get; set; }

            public Content content { get; set; }
        }

        public class Content
        {
            public byte commandGroup { get; set; }
            public byte operation { get; set; }
            public byte module { get; set; }
            public Function function { get; set; }
        }

        /// <summary>
        /// functionId and functionLen come first, followed by the production values. bornData stays
        /// null until assigned, because creating a Function does not create the array.
        /// </summary>
        public class Function
        {
            //功能码
            public byte functionId { get; set; }
            //功能码长度
            public ushort functionLen { get; set; }
            public string packSn { get; set; }
            public string productId { get; set; }
            public string bmsId { get; set; }
            public ushort[] bornData { get; set; }
            public string menufactory { get; set; }

        }
        #endregion
    }


}
