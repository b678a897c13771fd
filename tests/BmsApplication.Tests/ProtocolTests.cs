using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Threading;
using BmsApplication.Model;
using BmsApplication.Service;
using Newtonsoft.Json.Linq;
using Xunit;

namespace BmsApplication.Tests
{
    /// <summary>
    /// The protocol commands: a command sent to WebSocketProcess puts its frame on the serial line (read on the
    /// device end of the stand-in line), and a reply fed where the transport delivers bytes ends in
    /// the broadcast of the parsed model. Needs the serial line stand-in (stubs/serial/with-line.sh).
    /// </summary>
    [Collection("serial")]
    public class ProtocolTests : IClassFixture<ProtocolTests.Line>
    {
        /// <summary>The program's serial port opened on the host end, the device end held here.</summary>
        public class Line : IDisposable
        {
            public readonly SerialPort Dev;

            public Line()
            {
                string host = Environment.GetEnvironmentVariable("BMS_SERIAL_HOST") ?? "/tmp/ttyBMS-host";
                string dev = Environment.GetEnvironmentVariable("BMS_SERIAL_DEV") ?? "/tmp/ttyBMS-dev";
                TestHost.Clear();
                TestHost.Send("{\"Protocol\":\"openSerialPort\",\"commandInfo\":{\"portName\":\"" + host + "\",\"baudRate\":\"9600\"}}");
                Assert.NotNull(TestHost.Next(m => m.Contains("SerialOpenSuccess") || m.Contains("SerialOpenAlready")));
                Dev = new SerialPort(dev, 9600) { ReadTimeout = 3000 };
                Dev.Open();
            }

            public void Dispose()
            {
                Dev.Close();
                SerialService.GetInstance().CloseSerialPort();
                for (int i = 0; i < 50 && SerialService.GetInstance().IsOpen(); i++) Thread.Sleep(20);
            }
        }

        private readonly SerialPort _dev;

        public ProtocolTests(Line line)
        {
            _dev = line.Dev;
        }

        private const string Cmd = "{{\"Protocol\":\"{0}\",\"VER\":34,\"ADR\":1,\"CID1\":70,\"CID2\":{1},\"commandInfo\":{2}}}";

        /// <summary>Runs the command as the program's web task does; returns what reached the line.</summary>
        private string Request(string json, char end = '\r')
        {
            _dev.DiscardInBuffer();
            Assert.Equal(0, WebService.GetInstance().WebSocketProcess(json));
            var got = new StringBuilder();
            char c;
            do
            {
                c = (char)_dev.ReadByte();
                got.Append(c);
            } while (c != end);
            return got.ToString();
        }

        /// <summary>Checks a 1363 frame against the protocol; returns its INFO.</summary>
        private static string Check1363(string f, char head, string verAdrCid1Cid2)
        {
            Assert.Equal(head, f[0]);
            Assert.Equal(verAdrCid1Cid2, f.Substring(1, 8));
            int length = Convert.ToInt32(f.Substring(9, 4), 16), lenId = length & 0xFFF;
            Assert.Equal(0, ((length >> 12) + (lenId >> 8) + ((lenId >> 4) & 0xF) + (lenId & 0xF)) % 16);
            Assert.Equal(18 + lenId, f.Length);
            Assert.Equal('\r', f[f.Length - 1]);
            Assert.Equal(0, (f.Substring(1, 12 + lenId).Sum(ch => ch) + Convert.ToInt32(f.Substring(13 + lenId, 4), 16)) % 0x10000);
            return f.Substring(13, lenId);
        }

        /// <summary>A 1363 reply as a BMS sends it.</summary>
        private static string Frame(char head, string verAdrCid1Rtn, string info, string length = null)
        {
            int lenId = info.Length;
            int lchk = (16 - ((lenId >> 8) + ((lenId >> 4) & 0xF) + (lenId & 0xF)) % 16) % 16;
            string body = verAdrCid1Rtn + (length ?? ((lchk << 12) | lenId).ToString("X4")) + info;
            return head + body + ((0x10000 - body.Sum(ch => ch) % 0x10000) % 0x10000).ToString("X4") + "\r";
        }

        private static void Receive(string bytes)
        {
            ProtocolTxRx.GetInstance().ComReceiveDataEvent(null, new SerialPortEventArgs { receivedBytes = Encoding.ASCII.GetBytes(bytes) });
        }

        /// <summary>Feeds a reply and runs the parse step; the broadcast it gave, or null.</summary>
        private static JObject Reply(string frame, int timeoutMs = 3000)
        {
            TestHost.Clear();
            Receive(frame);
            TestHost.Parse();
            var msg = TestHost.Next(m => m.Contains("\"code\""), timeoutMs);
            return msg == null ? null : JObject.Parse(msg);
        }

        private static JObject Data(JObject broadcast)
        {
            Assert.NotNull(broadcast);
            Assert.Equal("200", (string)broadcast["code"]);
            return JObject.Parse((string)broadcast["data"]);
        }

        [Theory]
        // 0x44: the parser takes the INFO bytes; 0x4D: hex and ASCII frame; 0x4F: the hex frame.
        [InlineData(0x44, "{\"commandGroup\":1}", "01", "110102000000000000000000000000000000", "Warnstate.No_alarm_list.pack_OVCHG_alarm", "2")]
        [InlineData(0x4D, "{}", "", "07E80C0D0E0F10", "Year", "2024")]
        [InlineData(0x4F, "{}", "", "", "Protocol_Ver", "2.2")]
        // 0x43: DATAFLAG, then pack count and one status per pack; 0x44 with 2 cells and 1
        // temperature: each list starts after its count.
        [InlineData(0x43, "{}", "", "00020103", "_Runstate.No_CHG_DISCH_status_list[1]", "3")]
        [InlineData(0x44, "{\"commandGroup\":1}", "01", Alarm44, "Warnstate.No_alarm_list.cell_No_CHG_OV_alarm_list[0]", "1")]
        [InlineData(0x44, "{\"commandGroup\":1}", "01", Alarm44, "Warnstate.No_alarm_list.cell_No_fail_alarm_list[1]", "6")]
        [InlineData(0x44, "{\"commandGroup\":1}", "01", Alarm44, "Warnstate.No_alarm_list.cell_No_TEMP_Senor_fail_alarm_list[0]", "8")]
        public void Read_IsFramedAndItsReplyBroadcast(int cid2, string commandInfo, string info, string replyInfo, string path, string value)
        {
            var req = Request(string.Format(Cmd, "1363", cid2, commandInfo));
            Assert.Equal(info, Check1363(req, '~', "220146" + cid2.ToString("X2")));
            var data = Data(Reply(Frame('~', "22014600", replyInfo)));
            Assert.Equal(value, (string)data.SelectToken(path));
        }

        private const string Alarm44 = "0001" + "0000000000000000000000000000" + "02010203040506" + "010708";

        [Theory]
        [InlineData(0x45, "{\"commandGroup\":1,\"commandType\":[32,1]}", "012001", "commandType", "20")]
        [InlineData(0x45, "{\"commandGroup\":1,\"commandType\":[]}", "01", "commandType", "")]
        // 0x82: 1.15 A is sent as 115 (0x0073), not 114 from the double 114.99999999999999.
        [InlineData(0x82, "{\"zero_C\":1.15}", "010073" + "0000000000000000000000000000000000000000", "Cid2", "82")]
        public void Write_IsFramedFromTheFieldsAndAcknowledged(int cid2, string commandInfo, string info, string path, string value)
        {
            var req = Request(string.Format(Cmd, "1363", cid2, commandInfo));
            Assert.Equal(info, Check1363(req, '~', "220146" + cid2.ToString("X2")));
            var data = Data(Reply(Frame('~', "22014600", "")));
            Assert.Equal(value, (string)data.SelectToken(path));
        }

        [Fact]
        public void AnalogData_DirectionFlagsFollowTheLatestReply()
        {
            Request(string.Format(Cmd, "1363", 0x42, "{\"commandGroup\":1}"));
            // No cells or temperatures; the current status word (bytes 28-29) carries the direction in bits 12-14.
            Func<string, JObject> reply = c => Data(Reply(Frame('~', "22014600", new string('0', 56) + c + new string('0', 58))));
            Assert.True((bool)reply("1000").SelectToken("_C_status_list.CHG_status"));
            var data = reply("0000");
            Assert.True((bool)data.SelectToken("_C_status_list.DISCH_status"));
            Assert.False((bool)data.SelectToken("_C_status_list.CHG_status"));
        }

        [Fact]
        public void HistoryData_FlagsAndRecordTypeAreDecoded()
        {
            Request(string.Format(Cmd, "1363", 0x4B, "{\"commandGroup\":1,\"commandType\":0}"));
            // Month byte 0x51: record type 1 (event code 5); alarm bit 8 (MOS over-temperature); protection bit 21 (fuse).
            Func<string, string, JToken> reply = (month, counts) => Data(Reply(Frame('~', "22014600",
                "000118" + month + "01000000" + "00000000" + counts + "00000000" + "00" + "000000000000" + "00000100" + "00200000" + "00000000")))["pack_No_History_Data_List"];
            var rec = reply("51", "000000000000000500000000");
            Assert.Equal("MOS管温度过高,", (string)rec["alarm_flag_list_string"]);
            Assert.Equal("熔断丝烧断,", (string)rec["PROT_flag_list_string"]);
            Assert.True((bool)rec.SelectToken("PROT_flag_list.fuse"));
            Assert.Equal(5, (int)rec["EventCode"]);
            Assert.Equal(0, (int)reply("05", "000000000000000000000000")["EventCode"]);
        }

        [Theory]
        [InlineData(2, "GpsFunction.longitude_list")]
        [InlineData(3, "BluetoothFunction.mac_list")]
        public void ExternModule_ARepeatedReadReplacesTheList(int module, string path)
        {
            Request(string.Format(Cmd, "1363", 0xA0, "{\"commandGroup\":1,\"operation\":1,\"module\":" + module + ",\"function\":[1,0]}"));
            string info = "A00101" + module.ToString("X2") + "01020A0B";
            Data(Reply(Frame('~', "22014600", info)));
            Assert.Equal(new[] { "10", "11" }, Data(Reply(Frame('~', "22014600", info))).SelectToken(path).Select(t => (string)t));
        }

        [Fact]
        public void B0_ModuleParamsAreFramedAndAcknowledged()
        {
            var req = Request("{\"Protocol\":\"1363\",\"VER\":34,\"ADR\":1,\"CID1\":70,\"CID2\":176,\"content\":{\"commandGroup\":1,\"operation\":2,\"module\":3,\"function\":{\"functionId\":3,\"bmsId\":\"AB\"}}}");
            Assert.Equal("01020303024142", Check1363(req, '~', "220146B0"));
            var data = Data(Reply(Frame('~', "22014600", "")));
            Assert.Equal("AB", (string)data.SelectToken("moduleMfgParams.content.function.bmsId"));
        }

        [Fact]
        public void BackupPowerAnd1363_7E_UseTheHeadTheySelect()
        {
            try
            {
                TestHost.Clear();
                TestHost.Send("{\"Protocol\":\"SetPageConfig\",\"config\":{\"Protocol\":\"BackupPower\"}}");
                Assert.NotNull(TestHost.Next(m => m.Contains("SetPageConfigReturn")));
                var req = Request(string.Format(Cmd, "BackupPower", 0x4F, "{}"));
                char head = req[0];
                Assert.NotEqual('~', head);
                Check1363(req, head, "2201464F");
                Assert.Equal("2.2", (string)Data(Reply(Frame(head, "22014600", "")))["Protocol_Ver"]);
                Assert.Null(Reply(Frame('~', "22014600", ""), 300));

                Check1363(Request(string.Format(Cmd, "1363_7E", 0x4F, "{}")), '~', "2201464F");
                Assert.Equal("2.2", (string)Data(Reply(Frame('~', "22014600", "")))["Protocol_Ver"]);
            }
            finally
            {
                TestHost.Send("{\"Protocol\":\"SetPageConfig\",\"config\":{\"Protocol\":\"1363\"}}");
                Assert.NotNull(TestHost.Next(m => m.Contains("SetPageConfigReturn")));
            }
        }

        [Fact]
        public void Nmea_QuerySentIsAnsweredWithTheParsedPosition()
        {
            var req = Request("{\"Protocol\":\"NMEA\",\"CID2\":64,\"commandInfo\":{\"commandType\":\"ALL\"}}", '\n');
            Assert.Equal("$GPREAD,ALL*" + Xor("GPREAD,ALL") + "\r\n", req);
            const string body = "GPINF,V1.2,861234567890123,89860012345678901234,23,LTE,5,2,3,113.95,22.54,120530,12.5,345";
            var data = Data(Reply("$" + body + "*" + Xor(body) + "\r\n"));
            Assert.Equal("861234567890123", (string)data.SelectToken("response.IMEI"));
            Assert.Equal("E/S", (string)data.SelectToken("response.GPS_locate_status"));
            Assert.Equal("345", (string)data.SelectToken("response.mile"));
        }

        private static string Xor(string s) => s.Aggregate(0, (a, ch) => a ^ ch).ToString("X2");

        [Fact]
        public void Gartarix_RequestUsesVer20AndItsReplyIsParsed()
        {
            var req = Request("{\"Protocol\":\"gartarix\",\"ADR\":1,\"CID2\":68}");
            Assert.Equal("01", Check1363(req, '~', "20024644"));
            // INFO: 2 bytes, 1 cell (state 2 = overvoltage), 1 temperature, currents, voltage, 5 status bytes.
            var data = Data(Reply(Frame('~', "20024600", "0000010201190A320A0000000000")));
            Assert.Equal("44", (string)data["Cid2"]);
            Assert.True((bool)data.SelectToken("_V_status_list.cell_OVV_PROT"));
            // A cell failure in status group 4 stays set when group 5 has none.
            data = Data(Reply(Frame('~', "20024600", "0000010201190A320A0000000100")));
            Assert.True((bool)data.SelectToken("_V_status_list.cell_fail"));
        }

        [Theory]
        [InlineData("chksum", null)]
        [InlineData("lchksum", null)]
        [InlineData("no-cr", null)]
        [InlineData("address", "400")]
        [InlineData("rtn", "400")]
        public void BadReply_IsRejected(string fault, string code)
        {
            Request(string.Format(Cmd, "1363", 0x4F, "{}"));
            // LENGTH "1004": LENID 4 with a wrong LCHKSUM (C), CHKSUM computed over it.
            string f = Frame('~', fault == "address" ? "22024600" : fault == "rtn" ? "22014602" : "22014600", "0102",
                fault == "lchksum" ? "1004" : null);
            if (fault == "chksum") f = f.Substring(0, f.Length - 2) + (f[f.Length - 2] == '0' ? '1' : '0') + "\r";
            if (fault == "no-cr") f = f.Substring(0, f.Length - 1) + "0";   // no CR where LENGTH puts it
            Assert.Equal(code, (string)Reply(f, 500)?["code"]);
        }

        [Fact]
        public void SplitReply_IsParsedOnceWhole()
        {
            Request(string.Format(Cmd, "1363", 0x4F, "{}"));
            string f = "\0" + Frame('~', "22014600", "");
            TestHost.Clear();
            Receive(f.Substring(0, 11));
            Assert.Equal(1, ProtocolTxRx.checkProtocol());
            Receive(f.Substring(11));
            Assert.Equal(0, ProtocolTxRx.checkProtocol());
            ProtocolTxRx.BufferClear();
            Assert.Equal("2.2", (string)Data(JObject.Parse(TestHost.Next(m => m.Contains("\"code\""))))["Protocol_Ver"]);
        }
    }
}
