using System;
using System.IO;
using System.IO.Ports;
using System.Reflection;
using System.Text;
using System.Threading;
using BmsApplication.Model;
using BmsApplication.Service;
using Xunit;

#pragma warning disable 612, 618 // SerialModel is marked [Obsolete]

namespace BmsApplication.Tests
{
    /// <summary>
    /// The serial port commands and the serial side of the 1363 reads, on the serial line stand-in: run under
    /// stubs/serial/with-line.sh, which starts the pty pair (program end HostEnd, device end DevEnd)
    /// and preloads the modem-line shim that Mono's SerialPort needs on a pty.
    /// </summary>
    [Collection("serial")]
    public class SerialTests : IDisposable
    {
        private static readonly string HostEnd = Environment.GetEnvironmentVariable("BMS_SERIAL_HOST") ?? "/tmp/ttyBMS-host";
        private static readonly string DevEnd = Environment.GetEnvironmentVariable("BMS_SERIAL_DEV") ?? "/tmp/ttyBMS-dev";

        public SerialTests()
        {
            Assert.True(File.Exists(HostEnd) && File.Exists(DevEnd),
                "serial line not up: run the tests through stubs/serial/with-line.sh");
            TestHost.Clear();
        }

        public void Dispose()
        {
            SerialService.GetInstance().CloseSerialPort();
            for (int i = 0; i < 50 && SerialService.GetInstance().IsOpen(); i++) Thread.Sleep(20);
        }

        private static string Ask(string protocol, string port, string baud)
        {
            TestHost.Send("{\"Protocol\":\"" + protocol + "\",\"commandInfo\":{\"portName\":\"" + port +
                          "\",\"baudRate\":\"" + baud + "\"}}");
            string reply = TestHost.Next(m => m.Contains("\"Serial"));
            Assert.NotNull(reply);
            return reply;
        }

        /// <summary>The device end, opened as a BMS on the line would, with nothing pending.</summary>
        private static SerialPort Device()
        {
            var dev = new SerialPort(DevEnd, 9600) { ReadTimeout = 3000 };
            dev.Open();
            dev.DiscardInBuffer();
            return dev;
        }

        /// <summary>Bytes the device reads up to and with the 1363 end byte CR.</summary>
        private static byte[] ReadFrame(SerialPort dev)
        {
            var frame = new MemoryStream();
            int b;
            do
            {
                b = dev.ReadByte();
                frame.WriteByte((byte)b);
            } while (b != 0x0D);
            return frame.ToArray();
        }

        [Fact]
        public void OpenTwiceChangeBaudAndClose()
        {
            Assert.Contains("SerialOpenSuccess", Ask("openSerialPort", HostEnd, "9600"));
            Assert.Contains("SerialOpenAlready", Ask("openSerialPort", HostEnd, "9600"));
            Assert.Contains("SerialOpenSuccess", Ask("changeSerialPort", HostEnd, "19200"));
            Assert.Equal("19200", SerialService.GetInstance().SerialBaudRate());
            Assert.True(SerialService.GetInstance().IsOpen());
            Assert.Contains("SerialCloseSuccess", Ask("closeSerialPort", HostEnd, "19200"));
            for (int i = 0; i < 50 && SerialService.GetInstance().IsOpen(); i++) Thread.Sleep(20);
            Assert.False(SerialService.GetInstance().IsOpen());
        }

        /// <summary>Open on the open port (as BaudRateChange does when its close is slow) reopens it at the new rate.</summary>
        [Fact]
        public void OpenOnTheOpenPortReopensItAtTheNewRate()
        {
            Assert.Contains("SerialOpenSuccess", Ask("openSerialPort", HostEnd, "9600"));
            Assert.True(SerialService.GetInstance().OpenSerialPort(HostEnd, "19200", "8", "1", "None", "None"));
            Thread.Sleep(300);
            Assert.True(SerialService.GetInstance().IsOpen());
            Assert.Equal("19200", SerialService.GetInstance().SerialBaudRate());
        }

        [Fact]
        public void OpenOnAMissingPortFails()
        {
            Assert.Contains("SerialOpenFail", Ask("openSerialPort", "/tmp/ttyBMS-none", "9600"));
            Assert.False(SerialService.GetInstance().IsOpen());
        }

        [Fact]
        public void ReadRequestGoesOutOnTheLineAsA1363Frame()
        {
            Assert.Contains("SerialOpenSuccess", Ask("openSerialPort", HostEnd, "9600"));
            using (var dev = Device())
            {
                // VER 0x22, ADR 1, CID1 0x46, CID2 0x42, INFO = command group 1.
                WebService.GetInstance().WebSocketProcess(
                    "{\"Protocol\":\"1363\",\"VER\":34,\"ADR\":1,\"CID1\":70,\"CID2\":66,\"commandInfo\":{\"commandGroup\":1}}");
                Assert.Equal(Encoding.ASCII.GetBytes("~22014642E00201FD33\r"), ReadFrame(dev));
            }
        }

        [Fact]
        public void ReplyOnTheLineIsParsedAndBroadcast()
        {
            Assert.Contains("SerialOpenSuccess", Ask("openSerialPort", HostEnd, "9600"));
            using (var dev = Device())
            {
                // Protocol version request (CID2 0x4F), then the BMS's reply: VER 0x22, RTN 0, no INFO.
                WebService.GetInstance().WebSocketProcess(
                    "{\"Protocol\":\"1363\",\"VER\":34,\"ADR\":1,\"CID1\":70,\"CID2\":79}");
                ReadFrame(dev);
                byte[] reply = Encoding.ASCII.GetBytes("~220146000000FDB1\r");
                dev.Write(reply, 0, reply.Length);
            }
            // Mono never raises SerialPort.DataReceived; invoke the model's handler as the host would.
            MethodInfo dataReceived = typeof(SerialModel).GetMethod("DataReceived",
                BindingFlags.NonPublic | BindingFlags.Instance);
            for (int i = 0; i < 100 && ProtocolTxRx.RxTxList.Count < 18; i++)
            {
                dataReceived.Invoke(SerialModel.GetInstance(), new object[] { null, null });
                Thread.Sleep(20);
            }
            Assert.Equal(0, TestHost.Parse());
            string broadcast = TestHost.Next(m => m.Contains("Protocol_Ver"));
            Assert.NotNull(broadcast);
            Assert.Contains("2.2", broadcast);
        }
    }
}
