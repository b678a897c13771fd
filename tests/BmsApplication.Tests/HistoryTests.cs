using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using BmsApplication.Dao;
using BmsApplication.Model;
using BmsApplication.Service;
using Newtonsoft.Json.Linq;
using Xunit;

namespace BmsApplication.Tests
{
    /// <summary>
    /// History (QueryHistory / DeleteHistory through WebService) and the paging and time filters of
    /// HistoryRecordsDao on DataBase/data.db. Rows are saved through HistoryRecordsDao, since the
    /// program saves them only when not on Unix.
    /// </summary>
    [Collection("serial")]
    public class HistoryTests
    {
        private static readonly DateTime Now = DateTime.Now;
        private static HistoryRecordsDao Dao => HistoryRecordsDao.GetInstance();

        public HistoryTests()
        {
            TestHost.RequireRunnerBesideTests();
        }

        private static string At(double hours) =>
            Now.AddHours(hours).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);

        /// <summary>Empties the table, then saves one row per hour offset; Cycles holds the offset.</summary>
        private static void Rows(params int[] hours)
        {
            Dao.Delete(null, null);
            foreach (var h in hours)
                Assert.True(Dao.SaveOne(new HistoryRecordsModel { Time = At(h), Cycles = h, TOT_Vs = 53.84m, Cid2 = "42" }));
        }

        private static string Request(string protocol, double start, double end) =>
            "{\"Protocol\":\"" + protocol + "\",\"CID2\":66,\"StartTime\":\"" + At(start) + "\",\"EndTime\":\"" + At(end) +
            "\",\"Page\":1,\"Size\":20}";

        [Fact]
        public void QueryHistoryBroadcastsRowsWithTotalAndDeleteHistoryRemovesThem()
        {
            Rows(-1, -2);
            TestHost.Clear();
            Assert.Equal(0, WebService.GetInstance().WebSocketProcess(Request("QueryHistory", -3, 0.5)));
            var reply = JObject.Parse(TestHost.Next(m => m.Contains("QueryHistory")));
            Assert.Equal("200", (string)reply["code"]);
            Assert.Equal(2, (long)reply["data"]["Total"]);
            var content = (JArray)reply["data"]["Content"];
            Assert.Equal(new[] { At(-1), At(-2) }, content.Select(r => (string)r["Time"]));
            Assert.Equal(53.84m, (decimal)content[0]["TOT_Vs"]);

            Assert.Equal(0, WebService.GetInstance().WebSocketProcess(Request("DeleteHistory", -3, 0.5)));
            Assert.NotNull(TestHost.Next(m => m.Contains("DeleteHistory") && m.Contains("delete success")));
            Assert.Equal(0, Dao.Count(At(-3), At(0.5)));
        }

        /// <summary>
        /// Rows 1..5 hours old fall in the fixed 7-day window; the 8-day-old and the future row never
        /// do. Newest first; size 0 means no paging; Total counts the filter, not the page.
        /// </summary>
        [Theory]
        [InlineData(-24 * 30, 24, 1, 0, "-1,-2,-3,-4,-5", 5)]
        [InlineData(-24 * 30, 24, 1, 2, "-1,-2", 5)]
        [InlineData(-24 * 30, 24, 3, 2, "-5", 5)]
        [InlineData(-24 * 30, 24, 4, 2, "", 5)]
        [InlineData(-3.5, -1.5, 1, 20, "-2,-3", 2)]
        [InlineData(-2, -2, 1, 20, "-2", 1)]
        public void QueryPagesNewestFirstWithinBothTimeFilters(double start, double end, int page, int size, string expected, long total)
        {
            Rows(-24 * 8, -5, -4, -3, -2, -1, 2);
            var rows = Dao.QueryList(At(start), At(end), page, size);
            Assert.Equal(expected, string.Join(",", rows.Select(r => r.Cycles)));
            Assert.Equal(total, Dao.Count(At(start), At(end)));
        }

        /// <summary>
        /// A decoded reading (its numbers written as Bms42Service writes them, with a '.') is saved
        /// as Bms42Service saves it, on a PC whose culture writes decimals with a ','.
        /// </summary>
        [Fact]
        public void AReadingKeepsItsNumbersUnderACommaDecimalCulture()
        {
            Dao.Delete(null, null);
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.True(Dao.SaveOne(new Protocol42Model { Cid2 = "42", TOT_Vs = "53.84", TOT_C = "-1.50", Cycles = "12.0", ENV_TEMP = "27.2" }));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
            var row = Dao.QueryList(At(-1), At(1), 1, 0).Single();
            Assert.Equal((53.84m, -1.50m, 12, 27.2m), (row.TOT_Vs, row.TOT_C, row.Cycles, row.ENV_TEMP));
        }

        [Fact]
        public void DeleteRemovesOnlyItsRangeAndAQuoteInATimeSelectsNothing()
        {
            Rows(-3, -2, -1);
            Dao.Delete(At(-2.5), At(-1.5));
            Assert.Equal("-1,-3", string.Join(",", Dao.QueryList(At(-4), At(0.5), 1, 0).Select(r => r.Cycles)));
            Assert.Empty(Dao.QueryList("2000-01-01' or '1'='1", At(0.5), 1, 0));
            Assert.Equal(0, Dao.Count("2000-01-01' or '1'='1", At(0.5)));
        }
    }
}
