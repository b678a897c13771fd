/*
 * Stores and reads battery history rows in one SQLite table through the SQLiteUtil helper, exposed
 * as one lazily created shared instance. The static constructor runs before any member is used and
 * creates the database folder, file, table and Time index when they are missing, so every later
 * call assumes the schema exists. Reads build SQL text by hand and intersect a fixed
 * last-seven-days window with the caller's range, while the insert binds parameters. A successful
 * save at the turn of 00:00:00, 08:00:00 or 16:00:00 also calls DeleteBefore, which goes through
 * Delete to remove rows older than seven days and compact the file.
 */
using BmsApplication.Model;
using BmsApplication.Util;
using BmsApplication.Config;
using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Text;

namespace BmsApplication.Dao
{
    public class HistoryRecordsDao : AbstractSqliteDao
    {
        /// <summary>
        /// Used by the read queries; the insert and Delete spell the table name literally, so a
        /// rename must touch all of them.
        /// </summary>
        private static readonly string TableName = "HistoryRecords";

        /// <summary>
        /// Guards only singleton creation; the DAO methods themselves take no lock.
        /// </summary>
        private static readonly object Locker = new object();

        private static readonly ILog logger = LogUtil.GetLogInstance(typeof(HistoryRecordsDao));


        private static HistoryRecordsDao _dao;

        /// <summary>
        /// Double-checked creation: the outer test skips the lock once the instance exists, and the
        /// inner test stops two threads that both saw null from each building one.
        /// </summary>
        public static HistoryRecordsDao GetInstance()
        {
            if (_dao == null)
            {
                lock (Locker)
                {
                    if (_dao == null)
                    {
                        _dao = new HistoryRecordsDao();
                    }
                }
            }

            return _dao;
        }

        private HistoryRecordsDao()
        {
        }

        /// <summary>
        /// Runs once, before the first access to any static member, GetInstance included.
        /// SQLiteUtil is pointed at the path only after the file is ensured, and the DDL runs only
        /// when ExistTable reports the table absent, so an existing table keeps its old columns
        /// even if this DDL is changed.
        /// </summary>
        static HistoryRecordsDao()
        {
            if (!File.Exists(DataBasePath))
            {
                Directory.CreateDirectory(DbDir);
                SQLiteConnection.CreateFile(DataBasePath);
            }

            SQLiteUtil<HistoryRecordsModel>.Initial(DataBasePath);
            if (!SQLiteUtil<HistoryRecordsModel>.ExistTable(TableName))
            {
                // id is filled by AUTOINCREMENT; Time is text, so range checks compare strings,
                // which order correctly only when values are stored zero-padded as yyyy-MM-dd
                // HH:mm:ss.
                SQLiteUtil<HistoryRecordsModel>.ExecuteDDLSql(@"
                    CREATE TABLE HistoryRecords (
	                    id INTEGER NOT NULL,
	                    Time VARCHAR ( 30 ),
	                    pack INTEGER DEFAULT 1,
	                    TOT_Vs DECIMAL ( 10, 2 ) DEFAULT 0.0,
	                    TOT_C DECIMAL ( 10, 2 ) DEFAULT 0.0,
	                    SOC DECIMAL ( 10, 2 ) DEFAULT 0.0,
	                    SOH DECIMAL ( 10, 2 ) DEFAULT 0.0,
	                    ENV_TEMP DECIMAL ( 10, 2 ) DEFAULT 0.0,
	                    pack_TEMP DECIMAL ( 10, 2 ) DEFAULT 0.0,
	                    MOS_TEMP DECIMAL ( 10, 2 ) DEFAULT 0.0,
	                    full_CAP DECIMAL ( 10, 2 ) DEFAULT 0.0,
	                    remaining_CAP DECIMAL ( 10, 2 ) DEFAULT 0.0,
	                    Cycles INTEGER DEFAULT 0,
	                    Cid2 VARCHAR ( 20 ) DEFAULT '',
	                    D0WarningFlag VARCHAR ( 20 ) DEFAULT '',
	                    D4SwitchFlag VARCHAR ( 20 ) DEFAULT '',
	                    pack_inter_RES VARCHAR ( 255 ) DEFAULT '',
	                    user_costum VARCHAR ( 255 ) DEFAULT '',
	                    _V_status_list VARCHAR ( 255 ) DEFAULT '',
	                    _C_status_list VARCHAR ( 255 ) DEFAULT '',
	                    _TEMP_status_list VARCHAR ( 255 ) DEFAULT '',
	                    _warning_status_list VARCHAR ( 255 ) DEFAULT '',
	                    _FET_status_list VARCHAR ( 255 ) DEFAULT '',
	                    _machine_status_list VARCHAR ( 255 ) DEFAULT '',
	                    _IO_status_list VARCHAR ( 255 ) DEFAULT '',
	                    OVV_PROT_status_list VARCHAR ( 255 ) DEFAULT '',
	                    UNDV_PROT_status_list VARCHAR ( 255 ) DEFAULT '',
	                    high_V_alarm_status_list VARCHAR ( 255 ) DEFAULT '',
	                    low_V_alarm_status_list VARCHAR ( 255 ) DEFAULT '',
	                    balance_status_status_list VARCHAR ( 255 ) DEFAULT '',
	                    TOT_TEMPs INTEGER DEFAULT 0,
	                    TEMP_list VARCHAR ( 255 ) DEFAULT '',
	                    num_of_cells INTEGER DEFAULT 0 NOT NULL,
	                    cell_list VARCHAR ( 255 ) DEFAULT '',
	                    DataLog VARCHAR ( 255 ) DEFAULT '',
	                    CONSTRAINT HistoryRecords_pk PRIMARY KEY ( ID AUTOINCREMENT ) 
                    );
                    CREATE INDEX HR_IDX_TIME ON HistoryRecords ( Time );");

            }
        }

        // 转义字符串中的单引号，防止拼接SQL时被注入
        private static string EscapeSql(string value)
        {
            // Doubling each quote keeps the value inside its SQL literal, e.g. 12'00 becomes
            // 12''00; null passes through, and StringBuilder.Append then adds nothing, leaving the
            // literal empty.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Builds the page SELECT: column list in table order, then two sets of Time filters joined
        /// by and, newest first, then optional paging. page is 1-based: size 20 and page 3 give
        /// limit 20 offset 40.
        /// </summary>
        private string CreatePageQuerySql(string startTime, string endTime, int page, int size)
        {
            StringBuilder sb = new StringBuilder(@"select
                id,
                Time,
                pack,
                TOT_Vs,
                TOT_C,
                SOC,
                SOH,
                ENV_TEMP,
                pack_TEMP,
                MOS_TEMP,
                full_CAP,
                remaining_CAP,
                Cycles,
                Cid2,
                D0WarningFlag,
                D4SwitchFlag,
                pack_inter_RES,
                user_costum,
                _V_status_list,
                _C_status_list,
                _TEMP_status_list,
                _warning_status_list,
                _FET_status_list,
                _machine_status_list,
                _IO_status_list,
                OVV_PROT_status_list,
                UNDV_PROT_status_list,
                high_V_alarm_status_list,
                low_V_alarm_status_list,
                balance_status_status_list,
                TOT_TEMPs,
                TEMP_list,
                num_of_cells,
                cell_list,
                DataLog from ");

            sb.Append(TableName);
            sb.Append(" where ");

            // Fixed window taken from the database clock in local time; because it is ANDed with
            // the caller's range below, rows older than seven days are never returned whatever
            // startTime says. Example: asking for the last thirty days yields only the last seven.
            sb.Append(" Time >= strftime('%Y-%m-%d %H:%M:%S', 'now', 'localtime', '-7 day')" +
            "\n            and Time <= strftime('%Y-%m-%d %H:%M:%S', 'now', 'localtime')");

            sb.Append(" and ");

            // The caller's strings are wrapped in strftime, which reformats parseable times; an
            // empty or unparseable value makes strftime yield NULL, and the comparison then
            // matches no row.
            sb.Append(" Time >= strftime('%Y-%m-%d %H:%M:%S', '").Append(EscapeSql(startTime)).Append("')")
                .Append(" and Time <= strftime('%Y-%m-%d %H:%M:%S', '").Append(EscapeSql(endTime)).Append("')");


            sb.Append(" order by Time desc ");
            // A size of 0 or less drops limit and offset, so every matching row is returned.
            if (size > 0)
            {
                sb.Append(" limit ").Append(size).Append(" offset ").Append(size * (page - 1));
            }

            sb.Append(";");
            return sb.ToString();
        }

        /// <summary>
        /// Rows come back newest first; pass the same range to Count to work out how many pages
        /// exist.
        /// </summary>
        public List<HistoryRecordsModel> QueryList(string startTime, string endTime, int page, int size)
        {
            return SQLiteUtil<HistoryRecordsModel>.QueryList(
                CreatePageQuerySql(startTime, endTime, page, size));
        }


        /// <summary>
        /// Converts the protocol model first; when Transfer gives null nothing is written and false
        /// is returned.
        /// </summary>
        public bool SaveOne(Protocol42Model entity)
        {
            HistoryRecordsModel record = HistoryRecordsModel.Transfer(entity);
            return record != null && SaveOne(record);
        }

        /// <summary>
        /// Every value is bound as a parameter, so quotes in strings need no escaping here, and id
        /// is left out for AUTOINCREMENT to assign. Returns true only when exactly one row was
        /// written.
        /// </summary>
        public bool SaveOne(HistoryRecordsModel entity)
        {
            int result = SQLiteUtil<HistoryRecordsModel>.ExecuteNonQuerySingleSql(
                @"insert into HistoryRecords (
                Time,
                pack,
                TOT_Vs,
                TOT_C,
                SOC,
                SOH,
                ENV_TEMP,
                pack_TEMP,
                MOS_TEMP,
                full_CAP,
                remaining_CAP,
                Cycles,
                Cid2,
                D0WarningFlag,
                D4SwitchFlag,
                pack_inter_RES,
                user_costum,
                _V_status_list,
                _C_status_list,
                _TEMP_status_list,
                _warning_status_list,
                _FET_status_list,
                _machine_status_list,
                _IO_status_list,
                OVV_PROT_status_list,
                UNDV_PROT_status_list,
                high_V_alarm_status_list,
                low_V_alarm_status_list,
                balance_status_status_list,
                TOT_TEMPs,
                TEMP_list,
                num_of_cells,
                cell_list,
                DataLog
                )
                values
                (
                @Time,
                @pack,
                @TOT_Vs,
                @TOT_C,
                @SOC,
                @SOH,
                @ENV_TEMP,
                @pack_TEMP,
                @MOS_TEMP,
                @full_CAP,
                @remaining_CAP,
                @Cycles,
                @Cid2,
                @D0WarningFlag,
                @D4SwitchFlag,
                @pack_inter_RES,
                @user_costum,
                @_V_status_list,
                @_C_status_list,
                @_TEMP_status_list,
                @_warning_status_list,
                @_FET_status_list,
                @_machine_status_list,
                @_IO_status_list,
                @OVV_PROT_status_list,
                @UNDV_PROT_status_list,
                @high_V_alarm_status_list,
                @low_V_alarm_status_list,
                @balance_status_status_list,
                @TOT_TEMPs,
                @TEMP_list,
                @num_of_cells,
                @cell_list,
                @DataLog)"
                , new SQLiteParameter("@Time", entity.Time),
                new SQLiteParameter("@pack", entity.pack),
                new SQLiteParameter("@TOT_Vs", entity.TOT_Vs),
                new SQLiteParameter("@TOT_C", entity.TOT_C),
                new SQLiteParameter("@SOC", entity.SOC),
                new SQLiteParameter("@SOH", entity.SOH),
                new SQLiteParameter("@ENV_TEMP", entity.ENV_TEMP),
                new SQLiteParameter("@pack_TEMP", entity.pack_TEMP),
                new SQLiteParameter("@MOS_TEMP", entity.MOS_TEMP),
                new SQLiteParameter("@full_CAP", entity.full_CAP),
                new SQLiteParameter("@remaining_CAP", entity.remaining_CAP),
                new SQLiteParameter("@Cycles", entity.Cycles),
                new SQLiteParameter("@Cid2", entity.Cid2),
                new SQLiteParameter("@D0WarningFlag", entity.D0WarningFlag),
                new SQLiteParameter("@D4SwitchFlag", entity.D4SwitchFlag),
                new SQLiteParameter("@pack_inter_RES", entity.pack_inter_RES),
                new SQLiteParameter("@user_costum", entity.user_costum),
                new SQLiteParameter("@_V_status_list", entity._V_status_list),
                new SQLiteParameter("@_C_status_list", entity._C_status_list),
                new SQLiteParameter("@_TEMP_status_list", entity._TEMP_status_list),
                new SQLiteParameter("@_warning_status_list", entity._warning_status_list),
                new SQLiteParameter("@_FET_status_list", entity._FET_status_list),
                new SQLiteParameter("@_machine_status_list", entity._machine_status_list),
                new SQLiteParameter("@_IO_status_list", entity._IO_status_list),
                new SQLiteParameter("@OVV_PROT_status_list", entity.OVV_PROT_status_list),
                new SQLiteParameter("@UNDV_PROT_status_list", entity.UNDV_PROT_status_list),
                new SQLiteParameter("@high_V_alarm_status_list", entity.high_V_alarm_status_list),
                new SQLiteParameter("@low_V_alarm_status_list", entity.low_V_alarm_status_list),
                new SQLiteParameter("@balance_status_status_list", entity.balance_status_status_list),
                new SQLiteParameter("@TOT_TEMPs", entity.TOT_TEMPs),
                new SQLiteParameter("@TEMP_list", entity.TEMP_list),
                new SQLiteParameter("@num_of_cells", entity.num_of_cells),
                new SQLiteParameter("@cell_list", entity.cell_list),
                new SQLiteParameter("@DataLog", entity.DataLog));
            if (1 == result)
            {
                // TimeOfDay is a TimeSpan, so hhmmss gives 24-hour hours: 16:00:00.7 formats as
                // 160000, 16:00:01 as 160001. The purge therefore fires only when a save lands
                // within the first second of 00:00, 08:00 or 16:00; with no save in that second,
                // old rows stay until the next match.
                String HHmmss = DateTime.Now.TimeOfDay.ToString("hhmmss");
                if ("080000".Equals(HHmmss) || "160000".Equals(HHmmss) || "000000".Equals(HHmmss))
                {
                    logger.Info("开始删除7天前数据");
                    // Runs on the saving thread, so this save returns only after the delete and
                    // vacuum finish.
                    DeleteBefore(7);
                    logger.Info("删除结束");
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// JSON properties are matched to model members by name; members absent from the JSON keep
        /// their default values in the inserted row.
        /// </summary>
        public bool SaveOne(String json)
        {
            return SaveOne(JsonConvert.DeserializeObject<HistoryRecordsModel>(json));
        }

        /// <summary>
        /// 根据query 查询语句section使用，
        /// 一级建立索引，可以快速获取结果
        /// </summary>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <returns></returns>
        public long Count(string startTime, string endTime)
        {
            // Same two sets of Time filters as the page query with no order or limit, so the total
            // agrees with what QueryList can page through for the same range.
            StringBuilder query = new StringBuilder("select count(*) as count from ");
            query.Append(TableName);
            query.Append(" where ");

            query.Append(" Time >= strftime('%Y-%m-%d %H:%M:%S', 'now', 'localtime', '-7 day')" +
            "\n            and Time <= strftime('%Y-%m-%d %H:%M:%S', 'now', 'localtime')");

            query.Append(" and ");

            query.Append(" Time >= strftime('%Y-%m-%d %H:%M:%S', '").Append(EscapeSql(startTime)).Append("')")
                .Append(" and Time <= strftime('%Y-%m-%d %H:%M:%S', '").Append(EscapeSql(endTime)).Append("')");
            query.Append(";");

            var dataTable = SQLiteUtil<HistoryRecordsModel>.Select(query.ToString());

            // count(*) yields one row; the loop returns its value, and the 0 below covers a result
            // table with no rows.
            foreach (DataRow row in dataTable.Rows)
            {
                return Convert.ToInt64(row["count"]);
            }

            return 0;
        }

        //删除指定时间范围内的数据， 这里的时间格式：yyyy-MM-dd HH:mm:ss
        public int Delete(String startTime, string endTime)
        {
            // where 1=1 lets each optional filter begin with and; with both times null or empty
            // every row is deleted. Unlike the read queries there is no seven-day window here.
            StringBuilder query = new StringBuilder(" delete from HistoryRecords where 1=1 ");

            if (!String.IsNullOrEmpty(startTime))
            {
                query.Append(" and Time >= strftime('%Y-%m-%d %H:%M:%S', '")
                    .Append(EscapeSql(startTime)).Append("')");
            }

            if (!String.IsNullOrEmpty(endTime))
            {
                query.Append(" and Time <= strftime('%Y-%m-%d %H:%M:%S', '")
                    .Append(EscapeSql(endTime)).Append("')");
            }

            // vacuum rebuilds the file to release the space the delete freed; it runs in the same
            // command string, after the delete.
            query.Append("; vacuum;");

            return SQLiteUtil<HistoryRecordsModel>.ExecuteNonQuerySingleSql(query.ToString());
        }

        // 删除指定天数以前的数据
        // @days 天数 从当前计算
        public int DeleteBefore(int days)
        {
            // The cutoff is written with the invariant culture in the stored Time pattern so
            // string comparison lines up: days = 7 at 09:30:00 gives 09:30:00 seven days back and
            // removes every row at or before it. A negative days moves the cutoff into the future.
            DateTime dateTime = DateTime.Now;
            dateTime = dateTime.AddDays(-days);
            return Delete(null, dateTime.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo));
        }
    }
}
