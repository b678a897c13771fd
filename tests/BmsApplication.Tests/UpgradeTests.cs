using System;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using BmsApplication.Model;
using BmsApplication.Model.UpGrade;
using BmsApplication.Service;
using BmsApplication.Service.UpGrade;
using Newtonsoft.Json.Linq;
using Xunit;

namespace BmsApplication.Tests
{
    /// <summary>
    /// Firmware upgrade: a 2500-byte file (3 packs of 1024, the last padded with 0xFF) sent
    /// over CAN to the BMS stand-in and over the serial line stand-in (run the tests through
    /// stubs/serial/with-line.sh), whose replies the test gives to the receive path; and protocol 1
    /// over serial with files of whole packs.
    /// </summary>
    [Collection("serial")]
    public class UpgradeTests : IDisposable
    {
        private static readonly string HostEnd = Environment.GetEnvironmentVariable("BMS_SERIAL_HOST") ?? "/tmp/ttyBMS-host";
        private static readonly string DevEnd = Environment.GetEnvironmentVariable("BMS_SERIAL_DEV") ?? "/tmp/ttyBMS-dev";
        private static readonly byte[] Firmware = Enumerable.Range(0, 2500).Select(i => (byte)(i * 7 + i / 256)).ToArray();

        public UpgradeTests()
        {
            TestHost.Clear();
        }

        public void Dispose()
        {
            BmsUpGrade.GetInstance().SendReadFile?.Abort(); // a transfer left unfinished would reopen the port
            BmsUpGrade.status = BmsUpGrade.command.Run; // a protocol 1 upgrade left unfinished would take every reply
            if (SerialService.GetInstance().IsOpen()) SerialService.GetInstance().CloseSerialPort();
            for (int i = 0; i < 50 && SerialService.GetInstance().IsOpen(); i++) Thread.Sleep(20);
        }

        /// <summary>What the program's web task does with a page message: OnMessage, then WebSocketProcess.</summary>
        private static void Page(string json)
        {
            TestHost.Send(json);
            for (int i = 0; i < 100 && WebService.webRecData != json; i++) Thread.Sleep(20);
            Assert.Equal(json, WebService.webRecData);
            WebService.GetInstance().WebSocketProcess(json);
        }

        /// <summary>The next upgrade message to the page with this CurrentPack, as a JObject.</summary>
        private static JObject Progress(int currentPack, Action poll = null)
        {
            JObject found = null;
            for (int i = 0; i < 200 && found == null; i++)
            {
                poll?.Invoke();
                TestHost.Next(m =>
                {
                    var data = JObject.Parse(m)["data"];
                    if (data?.Type != JTokenType.String || !((string)data).Contains("CurrentPack")) return false;
                    var up = JObject.Parse((string)data);
                    if ((int)up["CurrentPack"] != currentPack) return false;
                    found = up;
                    return true;
                }, 50);
            }
            Assert.NotNull(found);
            return found;
        }

        private static void LoadAndStart(int usbType, byte[] file = null, int protocolID = 0)
        {
            file = file ?? Firmware;
            Page("{\"Protocol\":\"update\",\"ADR\":1,\"CID2\":0,\"commandInfo\":{\"fileName\":\"bms.bin\",\"fileContent\":\""
                 + Convert.ToBase64String(file) + "\",\"sentDelay\":0}}");
            var loaded = Progress(0);
            Assert.Equal(("00", (file.Length + 1023) / 1024, file.Length, true), ((string)loaded["Cid2"], (int)loaded["TotalPack"], (int)loaded["TotalFrame"], (bool)loaded["Result"]));
            Page("{\"Protocol\":\"update\",\"ADR\":1,\"CID2\":1,\"commandInfo\":{\"protocolID\":" + protocolID + ",\"usbType\":" + usbType
                 + ",\"serialBaudRate\":0,\"sentDelay\":0}}");
        }

        private static byte[] Pack(int no) =>
            new[] { (byte)0, (byte)no }.Concat(Firmware.Skip((no - 1) * 1024).Take(1024))
                .Concat(Enumerable.Repeat((byte)0xFF, Math.Max(0, no * 1024 - Firmware.Length))).ToArray();

        private static int Crc(byte[] b, int len)
        {
            int crc = 0xFFFF;
            for (int i = 0; i < len; i++)
            {
                crc ^= b[i];
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xA001 : crc >> 1;
            }
            return crc;
        }

        [Fact]
        public void CanUpgradeRunsToItsEnd()
        {
            TestHost.Send("{\"Protocol\":\"openSerialPort\",\"commandInfo\":{\"portName\":\"PCAN_USBBUS1\",\"baudRate\":\"7\"}}");
            Assert.NotNull(TestHost.Next(m => m.Contains("SerialOpenSuccess")));
            try
            {
                LoadAndStart(1);
                // The BMS stand-in checks every pack's CRC and answers a wrong one with an error,
                // which the PC answers by sending the pack again: the end is only reached when
                // all three packs went over whole.
                for (int pack = 0; pack < 3; pack++) Assert.Equal(3, (int)Progress(pack, CanService.CanRx)["TotalPack"]);
                var end = Progress(3, CanService.CanRx);
                Assert.Equal((3, "02"), ((int)end["TotalPack"], (string)end["Cid2"]));
                Assert.True(BmsUpGrade.GetInstance().SendReadFile.Join(1000), "the send thread ends with the upgrade");
            }
            finally
            {
                TestHost.Send("{\"Protocol\":\"closeSerialPort\",\"commandInfo\":{\"portName\":\"PCAN_USBBUS1\"}}");
                Assert.NotNull(TestHost.Next(m => m.Contains("SerialClose")));
            }
        }

        /// <summary>Serial: open the line, load, start; returns the device end once the three resets are on it.</summary>
        private static SerialPort StartSerial()
        {
            Assert.True(File.Exists(DevEnd), "serial line not up: run the tests through stubs/serial/with-line.sh");
            TestHost.Send("{\"Protocol\":\"openSerialPort\",\"commandInfo\":{\"portName\":\"" + HostEnd + "\",\"baudRate\":\"9600\"}}");
            Assert.NotNull(TestHost.Next(m => m.Contains("SerialOpen")));
            var dev = new SerialPort(DevEnd, 9600) { ReadTimeout = 5000 };
            dev.Open();
            dev.DiscardInBuffer();
            LoadAndStart(0);
            for (int i = 0; i < 3; i++)
            {
                Expect(dev, 0x1001F07E, 0xA5, 0x5A);
            }
            Thread.Sleep(1200); // the send thread waits 800 ms after the last reset, then counts from 0
            return dev;
        }

        /// <summary>
        /// Reads one upgrade frame from the device end (3F, address, id, length, data, CRC low
        /// first, 0D) and checks it is this id with this data.
        /// </summary>
        private static void Expect(SerialPort dev, uint id, params byte[] data)
        {
            var head = new byte[8];
            do { head[0] = (byte)dev.ReadByte(); } while (head[0] != 0x3F);
            ReadAll(dev, head, 1, 7);
            int len = (head[6] << 8) | head[7];
            var frame = head.Concat(new byte[len + 3]).ToArray();
            ReadAll(dev, frame, 8, len + 3);
            int crc = Crc(frame, 8 + len);
            Assert.Equal(new byte[] { 0x01, (byte)crc, (byte)(crc >> 8), 0x0D }, new[] { frame[1], frame[8 + len], frame[9 + len], frame[10 + len] });
            Assert.Equal(id, (uint)((head[2] << 24) | (head[3] << 16) | (head[4] << 8) | head[5]));
            Assert.Equal(data, frame.Skip(8).Take(len).ToArray());
        }

        private static void ReadAll(SerialPort dev, byte[] buf, int at, int count)
        {
            while (count > 0)
            {
                int n = dev.Read(buf, at, count);
                at += n;
                count -= n;
            }
        }

        /// <summary>A BMS reply frame handed to the receive path as the host does, then parsed.</summary>
        private static void Reply(UpGradeModel.ID_BMS_Enum id, params byte[] data)
        {
            var frame = new byte[] { 0x3F, 0x01, (byte)((uint)id >> 24), (byte)((uint)id >> 16), (byte)((uint)id >> 8), (byte)id,
                (byte)(data.Length >> 8), (byte)data.Length }.Concat(data).ToList();
            int crc = Crc(frame.ToArray(), frame.Count);
            frame.AddRange(new[] { (byte)crc, (byte)(crc >> 8), (byte)0x0D });
            ProtocolTxRx.GetInstance().ComReceiveDataEvent(null, new SerialPortEventArgs { receivedBytes = frame.ToArray() });
            Assert.Equal(0, TestHost.Parse());
        }

        private static void ToFirstPack(SerialPort dev)
        {
            Reply(UpGradeModel.ID_BMS_Enum.BMSStartUpDate, 0x52, 0x53, 0x54);
            Expect(dev, 0x1002F07E, 0x04, 0x00, 0x00, 0x03);
            Reply(UpGradeModel.ID_BMS_Enum.BMSSentBinSize, (byte)UpGradeModel.Info2Msg.EOK);
        }

        [Fact]
        public void SerialUpgradeRunsToItsEnd()
        {
            using (var dev = StartSerial())
            {
                ToFirstPack(dev);
                for (byte pack = 1; pack <= 3; pack++)
                {
                    Expect(dev, 0x1003F07E, Pack(pack));
                    Progress(pack - 1);
                    Reply(UpGradeModel.ID_BMS_Enum.BMSSentBinData, 0, pack, (byte)UpGradeModel.Info2Msg.EOK);
                }
                Expect(dev, 0x1004F07E, 0x45, 0x4E, 0x44);
                Reply(UpGradeModel.ID_BMS_Enum.BMSSentOverCmd, 0x45, 0x4E, 0x44, (byte)UpGradeModel.Info2Msg.EOK);
                Assert.Equal(3, (int)Progress(3)["TotalPack"]);
                Assert.True(BmsUpGrade.GetInstance().SendReadFile.Join(2000), "the send thread ends with the upgrade");
            }
        }

        [Fact]
        public void DataReplyWithAnErrorCodeResendsTheSamePack()
        {
            using (var dev = StartSerial())
            {
                ToFirstPack(dev);
                Expect(dev, 0x1003F07E, Pack(1));
                Reply(UpGradeModel.ID_BMS_Enum.BMSSentBinData, 0, 1, (byte)UpGradeModel.Info2Msg.ECRC);
                Expect(dev, 0x1003F07E, Pack(1));
            }
        }

        [Fact]
        public void UpsDataStartWithThePortClosedSendsNothing()
        {
            Assert.True(File.Exists(DevEnd), "serial line not up: run the tests through stubs/serial/with-line.sh");
            TestHost.Send("{\"Protocol\":\"openSerialPort\",\"commandInfo\":{\"portName\":\"" + HostEnd + "\",\"baudRate\":\"9600\"}}");
            Assert.NotNull(TestHost.Next(m => m.Contains("SerialOpen")));
            TestHost.Send("{\"Protocol\":\"closeSerialPort\",\"commandInfo\":{\"portName\":\"" + HostEnd + "\"}}");
            Assert.NotNull(TestHost.Next(m => m.Contains("SerialClose")));
            for (int i = 0; i < 50 && SerialService.GetInstance().IsOpen(); i++) Thread.Sleep(20);
            using (var dev = new SerialPort(DevEnd, 9600) { ReadTimeout = 2000 })
            {
                dev.Open();
                UpGradeModel.Param.UpdateStatus = 0;
                LoadAndStart(0);
                Assert.Throws<TimeoutException>(() => dev.ReadByte());
                Assert.Equal(0ul, UpGradeModel.Param.UpdateStatus);
            }
        }

        /// <summary>
        /// Serial, protocol 1 (the BMS answers each step with one byte: 3C reset, 41 handshake, 30
        /// pack received): open the line, load this file, start; returns the device end, emptied.
        /// </summary>
        private static SerialPort StartProtocol1(byte[] file)
        {
            Assert.True(File.Exists(DevEnd), "serial line not up: run the tests through stubs/serial/with-line.sh");
            TestHost.Send("{\"Protocol\":\"openSerialPort\",\"commandInfo\":{\"portName\":\"" + HostEnd + "\",\"baudRate\":\"9600\"}}");
            Assert.NotNull(TestHost.Next(m => m.Contains("SerialOpen")));
            var dev = new SerialPort(DevEnd, 9600) { ReadTimeout = 5000 };
            dev.Open();
            try
            {
                LoadAndStart(0, file, 1);
            }
            catch (TypeInitializationException)
            {
                // The start waits in BmsUpGrade.Delay, whose Application.DoEvents throws under Mono
                // without a display; the program's web task logs that and goes on, as here.
            }
            Thread.Sleep(200);
            dev.DiscardInBuffer();
            return dev;
        }

        /// <summary>One answer byte of the protocol 1 BMS given to the receive path; returns the next count bytes the PC sends.</summary>
        private static byte[] Answer(SerialPort dev, byte answer, int count)
        {
            ProtocolTxRx.GetInstance().ComReceiveDataEvent(null, new SerialPortEventArgs { receivedBytes = new[] { answer } });
            Assert.Equal(0, TestHost.Parse());
            var sent = new byte[count];
            ReadAll(dev, sent, 0, count);
            return sent;
        }

        [Fact]
        public void Protocol1UpgradeOfWholePacksEnds()
        {
            var file = Firmware.Take(2048).ToArray();
            using (var dev = StartProtocol1(file))
            {
                Assert.Equal(new byte[] { 0x78, 0x79, 0x7A }, Answer(dev, 0x3C, 3));
                Assert.Equal(new byte[] { 2 + 100 }, Answer(dev, 0x41, 1));
                for (int pack = 0; pack < 2; pack++)
                {
                    Assert.Equal(file.Skip(pack * 1024).Take(1024), Answer(dev, 0x30, 1026).Take(1024));
                }
                var end = Progress(1);
                Assert.Equal((2, "02"), ((int)end["TotalPack"], (string)end["Cid2"]));
                Assert.Equal(BmsUpGrade.command.Run, BmsUpGrade.status);
            }
        }

        [Fact]
        public void Protocol1PackCountAboveOneByteGoesInTwo()
        {
            var file = Enumerable.Range(0, 155 * 1024).Select(i => (byte)i).ToArray();
            using (var dev = StartProtocol1(file))
            {
                Answer(dev, 0x3C, 3);
                Assert.Equal(new byte[] { 0x00, 155 + 100 }, Answer(dev, 0x41, 2));
            }
        }
    }
}
