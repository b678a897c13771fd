using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using BmsApplication.Model.ProtocolCan.VelraRen;
using BmsApplication.Model.UpGrade;
using BmsApplication.Service;
using BmsApplication.Service.CAN.GCAN;
using BmsApplication.Service.CAN.PCAN;
using BmsApplication.Stubs.Can;
using Newtonsoft.Json.Linq;
using Xunit;

namespace BmsApplication.Tests
{
    /// <summary>
    /// CAN adapters, 1363 reads over CAN and CAN receive: the PCAN/GCAN adapter stand-ins and the BMS
    /// stand-in on their bus.
    /// </summary>
    [Collection("serial")]
    public class CanTests
    {
        private const string Pcan = "PCAN_USBBUS1";

        private static string Open(string portName, string baud = "5")
        {
            // Clearing first makes Next find this command's SerialOpen answer rather than one left
            // over from an earlier command.
            TestHost.Clear();
            TestHost.Send("{\"Protocol\":\"openSerialPort\",\"commandInfo\":{\"portName\":\"" + portName + "\",\"baudRate\":\"" + baud + "\"}}");
            return TestHost.Next(m => m.Contains("SerialOpen"));
        }

        private static string Close(string portName)
        {
            TestHost.Clear();
            TestHost.Send("{\"Protocol\":\"closeSerialPort\",\"commandInfo\":{\"portName\":\"" + portName + "\"}}");
            return TestHost.Next(m => m.Contains("SerialClose"));
        }

        private static List<(uint id, byte[] data)> BmsReceived(Func<uint, bool> id)
        {
            // CanBms.FromBus adds to Received under this same lock, so ToList takes a consistent
            // snapshot while the bus may still be carrying frames.
            lock (CanBms.Received) return CanBms.Received.Where(f => id(f.id)).ToList();
        }

        [Theory]
        [InlineData("PCAN")]
        [InlineData("GCAN")]
        public void ListedAdapterOpensWakesTheBmsAndCloses(string vendor)
        {
            TestHost.Clear();
            TestHost.Send("{\"Protocol\":\"getAllSerials\"}");
            var list = ((JArray)JObject.Parse(TestHost.Next(m => m.Contains("\"CAN\"")))["data"]).Select(t => (string)t).ToList();
            Assert.Contains("CAN", list);
            // Single also asserts that exactly one listed adapter name starts with the vendor
            // prefix.
            string name = list.Single(n => n.StartsWith(vendor));
            // Emptied here so that the only wake-up frame counted is the one sent by this open.
            lock (CanBms.Received) CanBms.Received.Clear();

            Assert.Contains("SerialOpenSuccess", Open(name));
            Assert.True(CanService.IsOpen());
            var wake = BmsReceived(id => id == 0x666);
            Assert.Equal(new byte[] { 0, 1, 1, 1, 1, 1, 1, 1 }, Assert.Single(wake).data);
            Assert.Contains("SerialCloseSuccess", Close(name));
            Assert.False(CanService.IsOpen());
            // Closed means released: the adapter opens again.
            Assert.Contains("SerialOpenSuccess", Open(name));
            Assert.Contains("SerialCloseSuccess", Close(name));
        }

        [Fact]
        public void Read1363OverCanGoesOutInSegmentsAndItsReplyIsParsed()
        {
            // 0x47 INFO: 25 bytes of limits, product barcode (20), BMS barcode (20)
            string info = new string('1', 50) + BitConverter.ToString(Encoding.ASCII.GetBytes("PRODUCT-BARCODE-0001BMS-BARCODE-00000001")).Replace("-", "");
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "47=" + info + "\n");
            Environment.SetEnvironmentVariable(CanBms.InfoFileVariable, file);
            Assert.Contains("SerialOpenSuccess", Open(Pcan));
            try
            {
                lock (CanBms.Received) CanBms.Received.Clear();
                ProtocolTxRx.BufferClear();
                WebService.GetInstance().WebSocketProcess("{\"Protocol\":\"1363\",\"VER\":34,\"ADR\":1,\"CID1\":70,\"CID2\":71,\"commandInfo\":{\"commandGroup\":1}}");

                // Header (sequence 0, frame count), then data frames 1..n-1 of 7 request bytes each.
                var frames = BmsReceived(id => id == 0x1047017E);
                // The frame count in the header includes the header itself, because
                // CanBms._collect expects data frames numbered 1 to count-1.
                Assert.Equal(new byte[] { 0, (byte)frames.Count, 0, 0, 0, 0, 0, 0 }, frames[0].data);
                Assert.True(frames.Count > 2);
                Assert.Equal(Enumerable.Range(1, frames.Count - 1), frames.Skip(1).Select(f => (int)f.data[0]));
                // Every data frame but the last carries its sequence byte plus 7 request bytes;
                // only the last may be shorter.
                Assert.All(frames.Skip(1).Take(frames.Count - 2), f => Assert.Equal(8, f.data.Length));
                var request = frames.Skip(1).SelectMany(f => f.data.Skip(1)).ToArray();
                // Reading the prefix: VER 22 is 34, ADR 01, CID1 46 is 70, CID2 47 is 71. The INFO
                // is the single byte 01, so the LENGTH id is 2, and the LCHKSUM is (-2)&0xF = E,
                // which gives E002.
                Assert.StartsWith("~22014647E00201", Encoding.ASCII.GetString(request));
                Assert.Equal(0x0D, request.Last());

                TestHost.Clear();
                CanService.CanRx();
                Assert.Equal(0, TestHost.Parse());
                var reply = JObject.Parse(TestHost.Next(m => m.Contains("\"code\"")));
                Assert.Equal("200", (string)reply["code"]);
                Assert.Contains("PRODUCT-BARCODE-0001", (string)reply["data"]);
            }
            finally
            {
                Environment.SetEnvironmentVariable(CanBms.InfoFileVariable, null);
                File.Delete(file);
                Close(Pcan);
            }
        }

        [Fact]
        public void ReplySplitOverPollsIsJoinedAndALostSegmentDropsIt()
        {
            Assert.Contains("SerialOpenSuccess", Open(Pcan));
            try
            {
                ProtocolTxRx.BufferClear();
                WebService.GetInstance().WebSocketProcess("{\"Protocol\":\"1363\",\"VER\":34,\"ADR\":1,\"CID1\":70,\"CID2\":71,\"commandInfo\":{\"commandGroup\":1}}");
                // Take the BMS's reply off the adapter, to put it back piece by piece.
                var reply = new List<TPCANMsg>();
                while (PCANBasic.Read(PCANBasic.PCAN_USBBUS1, out var msg, out _) == TPCANStatus.PCAN_ERROR_OK) reply.Add(msg);
                // Resent frames come from the BMS side (Carry with a null sender), so they reach
                // the adapter without being recorded by the BMS again. Only LEN bytes are resent,
                // never the 8-byte read buffer.
                Action<IEnumerable<TPCANMsg>> put = ms => { foreach (var m in ms) CanBms.ToAdapter(m.ID, m.DATA.Take(m.LEN).ToArray()); };

                // Leaving out index 1, the first data frame, puts a gap in the sequence, so the
                // whole reply must be dropped.
                put(reply.Where((m, i) => i != 1));
                CanService.CanRx();
                Assert.Empty(ProtocolTxRx.RxTxList);

                // The header and the first data frame alone are incomplete, so nothing is
                // delivered yet.
                put(reply.Take(2));
                CanService.CanRx();
                Assert.Empty(ProtocolTxRx.RxTxList);
                put(reply.Skip(2));
                CanService.CanRx();
                // Once the rest arrives on a later poll, the delivered bytes are all the data
                // frames with their sequence bytes removed, joined in order.
                Assert.Equal(reply.Skip(1).SelectMany(m => m.DATA.Skip(1).Take(m.LEN - 1)), ProtocolTxRx.RxTxList);
                ProtocolTxRx.BufferClear();
            }
            finally
            {
                Close(Pcan);
            }
        }

        [Fact]
        public void UpgradeAndVelraRenIdsGoToTheirHandlers()
        {
            Assert.Contains("SerialOpenSuccess", Open(Pcan));
            try
            {
                // VelraRen: cell max/min mV, SOC 0.4 %/count, max temperature +40, pack voltage
                CanBms.ToAdapter((uint)VelraRenModel.ID_BMS_Enum.BMSSentVoltageAndSoc, new byte[] { 0x0C, 0xE4, 0x0C, 0x80, 250, 65, 0x02, 0x00 });
                // Upgrade: the BMS's reset answer while an upgrade waits for it; the PC goes on with the size.
                UpGradeModel.BtnStatus.CurStatus = 1;
                // These two values put the upgrade where it waits for the BMS's reset answer. The
                // finally block resets them, so later tests see no upgrade in progress.
                UpGradeModel.Param.UpdateStatus = UpGradeModel.Command.Wait;
                lock (CanBms.Received) CanBms.Received.Clear();
                CanBms.ToAdapter((uint)UpGradeModel.ID_BMS_Enum.BMSStartUpDate, UpGradeModel.CanCmd.CMD_RestRtn);

                CanService.CanRx();

                // SOC is 250 × 0.4 = 100 and the maximum temperature is 65 − 40 = 25.
                Assert.Equal(("100", "25"), (VelraRenModel.GetInstance().Soc, VelraRenModel.GetInstance().TempMax));
                // A PCSentBinSize frame on the bus shows the upgrade handler answered. The empty
                // RxTxList shows neither id reached the 1363 path.
                Assert.NotEmpty(BmsReceived(id => id == (uint)UpGradeModel.ID_PC_Enum.PCSentBinSize));
                Assert.Empty(ProtocolTxRx.RxTxList);
            }
            finally
            {
                UpGradeModel.BtnStatus.CurStatus = 0;
                UpGradeModel.Param.UpdateStatus = 0;
                Close(Pcan);
            }
        }

        [Theory]
        [InlineData(Pcan, "1", false)]               // baud code not in UpGradeModel.canBaudRate
        [InlineData("GCAN_USBCAN-II_0", "5", true)]  // device held by another program
        public void FailedOpenAnswersSerialOpenFail(string portName, string baud, bool heldElsewhere)
        {
            // With the device already open, ECanVci.OpenDevice returns STATUS_ERR for the
            // application's own open.
            if (heldElsewhere) ECanVci.OpenDevice(ECanVci.USBCAN2, 0, 0);
            try
            {
                Assert.Contains("SerialOpenFail", Open(portName, baud));
                Assert.False(CanService.IsOpen());
            }
            finally
            {
                if (heldElsewhere) ECanVci.CloseDevice(ECanVci.USBCAN2, 0);
            }
        }
    }
}
