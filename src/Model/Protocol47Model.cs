/*
 * Holds one shared record of pack parameters. GetInstance creates it on first use and returns the
 * same object after that. The record's constructor creates a Cells_Params, so cells_params_list is
 * present from the start, but every string inside it stays null until it is filled in. The nested
 * CommandInfo and RootObject classes carry header bytes and a command group byte.
 */
namespace BmsApplication.Model
{
    using System;

    public class Protocol47Model
    {
        public Protocol47Model()
        {

            #region 基本参数

            // This object is created before GetInstance publishes the instance, so callers can set
            // its members without a null check unless the property is later replaced.
            cells_params_list = new Cells_Params();
            #endregion
        }

        /// <summary>
        /// Volatile so a thread reading it outside the lock in GetInstance sees the published
        /// reference and not a cached null.
        /// </summary>
        private static volatile Protocol47Model _protocol47Model;
        /// <summary>
        ///创建单例模式
        /// </summary>
        public static Protocol47Model GetInstance()
        {
            // The lock is taken only while the instance is null, and the second test inside it
            // stops a second creation.
            if (_protocol47Model == null)
            {
                lock (Locker)
                {
                    if (_protocol47Model == null)
                    {
                        _protocol47Model = new Protocol47Model();
                    }

                }
            }
            return _protocol47Model;
        }



        public bool Result { get; set; }

        public string Cid2 { get; set; }

        /// <summary>
        /// This is zero until it is set.
        /// </summary>
        public Int32 total_pack { get; set; }


        public Cells_Params cells_params_list { get; set; }




        /// <summary>
        /// 获取lock对象
        /// </summary>
        private static readonly object Locker = new object();

        #region 命令 信息
        public class CommandInfo
        {
            public byte commandGroup { get; set; }

            public CommandInfo() { }

        }

        public class RootObject
        {
            public string Protocol { get; set; }

            public byte VER { get; set; }

            public byte ADR { get; set; }

            public byte CID1 { get; set; }

            public byte CID2 { get; set; }

            public Protocol47Model.CommandInfo commandInfo { get; set; }

            public RootObject() { }

        }
        #endregion

    }

    /// <summary>
    /// Every value is kept as a string, with no parsing or range checks here, so each value keeps
    /// the format of the code that writes it.
    /// </summary>
    public class Cells_Params
    {
        public String cell_V_upper_limit { get; set; }

        public String cell_V_lower_limit { get; set; }

        public String upper_TEMP_limit { get; set; }

        public String lower_TEMP_limit { get; set; }

        public String upper_limit_of_CHG_C { get; set; }

        public String TOT_V_upper_limit { get; set; }

        public String TOT_V_lower_limit { get; set; }

        public String num_of_cells { get; set; }

        public String CHG_C_limit { get; set; }

        /// <summary>
        /// 额定容量
        /// </summary>
        public String design_capacity_none { get; set; }

        /// <summary>
        /// 历史数据间隔时间
        /// </summary>
        public String historical_data_storage_interval { get; set; }

        /// <summary>
        ///均衡模式
        /// </summary>
        public String balanced_mode { get; set; }

        /// <summary>
        /// 产品条码
        /// </summary>
        public String product_barcode { get; set; }

        /// <summary>
        /// BMS条码
        /// </summary>
        public String BMS_barcode { get; set; }

        public Cells_Params() { }
    }
}
