using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using BmsApplication.Service;
using WebSocketSharp;
using Xunit;

namespace BmsApplication.Tests
{
    /// <summary>
    /// Starts the program's WebSocket server once for all tests and keeps one page-like client on
    /// /serial that records every text it is sent (replies and broadcasts).
    /// </summary>
    public static class TestHost
    {
        public const int Port = 18899;
        private static readonly object Locker = new object();
        private static WebSocket _client;
        public static readonly BlockingCollection<string> Received = new BlockingCollection<string>();

        public static WebSocket Client
        {
            get
            {
                lock (Locker)
                {
                    if (_client == null)
                    {
                        WebService.GetInstance().Run(Port);
                        _client = new WebSocket("ws://127.0.0.1:" + Port + "/serial");
                        _client.OnMessage += (s, e) => Received.Add(e.Data);
                        _client.Connect();
                        Assert.NotNull(Next(m => m.Contains("CAN")));
                    }
                    return _client;
                }
            }
        }

        /// <summary>Drops what the client has received so far.</summary>
        public static void Clear()
        {
            _ = Client;
            while (Received.TryTake(out _)) { }
        }

        /// <summary>Sends text as the page does, through OnMessage.</summary>
        public static void Send(string json) => Client.Send(json);

        /// <summary>Next received text that matches, or null after the timeout.</summary>
        public static string Next(Func<string, bool> match, int timeoutMs = 5000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (true)
            {
                var left = (int)(end - DateTime.UtcNow).TotalMilliseconds;
                if (left <= 0 || !Received.TryTake(out var msg, left)) return null;
                if (match(msg)) return msg;
            }
        }

        /// <summary>
        /// The program keeps DataBase/ (page config, history) beside Application.ExecutablePath: with the
        /// xunit console runner copied beside the tests that is this output folder, where the build copies
        /// DataBase/; under `dotnet test` it is the SDK's testhost folder. Tests touching DataBase/ call this.
        /// </summary>
        public static void RequireRunnerBesideTests()
        {
            string exeDir = Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);
            Assert.True(Path.GetFullPath(exeDir).TrimEnd('/', '\\') == Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory).TrimEnd('/', '\\'),
                "the program's folder is " + exeDir + ": run the tests with xunit.console.exe from their output folder");
        }

        /// <summary>
        /// Runs the program's parse step on what the receive path has buffered, as
        /// Program.TaskCheckSerialReceivedDone does once the line is quiet.
        /// </summary>
        public static int Parse()
        {
            int r = ProtocolTxRx.checkProtocol();
            ProtocolTxRx.BufferClear();
            return r;
        }
    }

    [CollectionDefinition("serial", DisableParallelization = true)]
    public class SerialCollection { }
}
