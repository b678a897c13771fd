/*
 * Starts a bridge process. Main reads a port from the first argument, configures log4net, frees
 * the port on non-Unix systems and starts the web socket service. It then launches two endless
 * background loops and polls the CAN service every 100 ms on the main thread. One loop waits on
 * semWeb2ComOut and passes each web message in WebService.webRecData to WebSocketProcess. The
 * other decides when a serial frame held in ProtocolTxRx is complete, either on a semSerialComIn
 * signal or after a timeout. The loops share state only through static fields of WebService,
 * ProtocolTxRx and SerialModel and through the two named semaphores.
 */
using BmsApplication.Config;
using BmsApplication.Model;
using BmsApplication.Properties;
using BmsApplication.Service;
using BmsApplication.Util;
using log4net;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace BmsApplication
{
    static class Program
    {
        private static readonly ILog logger = LogUtil.GetLogInstance(typeof(Program));
        public static int openFileFlag = 0;
        public static int portNum = 0;
        /// <summary>
        /// Both semaphores start at 0 with a maximum of 1, so a wait blocks until a Release. A
        /// Release while the count is already 1 throws SemaphoreFullException, so signals never
        /// pile up.
        /// </summary>
        public static Semaphore semWeb2ComOut = new Semaphore(0, 1, "web->com out");//para2 and para1 count connot be equal
        public  static Semaphore semSerialComIn = new Semaphore(0, 1, "BMS->PC");

        static void TaskWebParseToSerial()
        {
            String taskName = "TaskWebParseToSerial";
            logger.Info("Task " + taskName + " running" +
                      String.Format("Thread id: {0}",
                                  Thread.CurrentThread.ManagedThreadId) +
                      String.Format(" is: {0}",
                                  Thread.CurrentThread.IsThreadPoolThread));
            while (true)
            {
                try
                {
                    // A timeout of -1 waits forever, so this thread sleeps until a web message is
                    // signaled.
                    semWeb2ComOut.WaitOne(-1);
                    // The payload is logged only when the protocol is not "update". The short
                    // marker below is logged for every message when web receive logging is on.
                    if(WebService.GetInstance().ReceivedProtocol != "update")
                    {
                        if (MonitorConfig.webRxLogEnable)
                        {
                            logger.Info(WebService.webRecData);
                        }
                    }
                    if (MonitorConfig.webRxLogEnable)
                    {
                        logger.Info("rec from web");
                    }
                    if (string.IsNullOrEmpty(WebService.webRecData))
                    {
                        logger.Info("webRecData");
                        continue;
                    }
                    // A return of 0 counts as sent. Any other value logs a failure whatever the
                    // log settings are.
                    if (WebService.GetInstance().WebSocketProcess(WebService.webRecData) == 0)
                    {
                        if (MonitorConfig.webTxLogEnable)
                        {
                            logger.Info("Sent success");
                        }

                    }
                    else
                    {
                        logger.Info("Sent  fail");
                    }
                }
                catch (Exception e)
                {
                    // The exception is logged and the loop goes back to waiting, so one bad
                    // message does not end the task.
                    logger.Error(e);//记录
                }

            }
        }
        static void TaskCheckSerialReceivedDone(){
            String taskName = "TaskCheckSerialReceivedDone";
            logger.Info("Task " + taskName + " running" +
                      String.Format("Thread id: {0}",
                                  Thread.CurrentThread.ManagedThreadId) +
                      String.Format(" is: {0}",
                                  Thread.CurrentThread.IsThreadPoolThread));
            // This starting value is recomputed before it is ever used in the loop.
            var timeInterval = DateTime.UtcNow.ToFileTimeUtc() - ProtocolTxRx.rxTs;
            while (true)
            {
                try
                {

                    // The 10 ms timeout keeps the loop polling, so without a signal the timeout
                    // checks below run roughly every 10 ms.
                    if (semSerialComIn.WaitOne(10))
                    {
                        // On a signal, a frame is finished only if reception is in progress and
                        // checkProtocol returns 0. The length reset and buffer clear then prepare
                        // for the next frame.
                        if (ProtocolTxRx.isRxing && ProtocolTxRx.checkProtocol() == 0)
                        {
                            ProtocolTxRx.rxTsBak = DateTime.UtcNow.ToFileTimeUtc();
                            SerialModel.dataReceivedLen = 0;
                            ProtocolTxRx.parseOk = true;
                            ProtocolTxRx.isRxing = false;
                            ProtocolTxRx.BufferClear();
                        }
                        // A signal always skips the timeout checks for this pass, even when the
                        // frame was not accepted.
                        continue;
                    }
                       
                    if (ProtocolTxRx.isRxing)
                    {
                        // ToFileTimeUtc counts 100 ns ticks, so 3100000 is 310 ms and 5000000 is
                        // 500 ms since rxTs.
                        timeInterval = DateTime.UtcNow.ToFileTimeUtc() - ProtocolTxRx.rxTs;
                        // A negative interval, with rxTs ahead of the current clock, is forced to
                        // the timeout value so the buffer is still flushed.
                        if (timeInterval < 0) timeInterval = 3100000;

                        if (timeInterval >= 3100000 )
                        {
                            ProtocolTxRx.rxTsBak = DateTime.UtcNow.ToFileTimeUtc();
                            // A frame is tried only if bytes arrived, and parseOk is set only when
                            // checkProtocol accepts it. The length is reset either way, and the
                            // buffer is cleared below in every case.
                            if (SerialModel.dataReceivedLen != 0)
                            {
                                if(ProtocolTxRx.checkProtocol() == 0)
                                {
                                    ProtocolTxRx.parseOk = true;
                                    ProtocolTxRx.BufferClear();
                                }
                                SerialModel.dataReceivedLen = 0;
                                logger.Info("BroadCast data to web");
                            }
                            ProtocolTxRx.BufferClear();
                        }
                        if (timeInterval > 5000000)
                        {
                            ProtocolTxRx.BufferClear();
                        }
                    }
                    else
                    {
                        // While idle, rxTs follows the clock and rxTsBak marks the last flush. For
                        // example, once 400 ms (4000000 ticks) have passed since rxTsBak, stale
                        // bytes are dropped and the mark restarts.
                        if (ProtocolTxRx.rxTs - ProtocolTxRx.rxTsBak > 4000000)
                        {
                            ProtocolTxRx.rxTsBak = DateTime.UtcNow.ToFileTimeUtc();
                            ProtocolTxRx.BufferClear();
                        }
                        ProtocolTxRx.rxTs = DateTime.UtcNow.ToFileTimeUtc();
                    }
                }
                catch (Exception e)
                {
                    logger.Error(e);//记录
                }

            }
        }

        static void TaskOpenWebsiteEntry()
        {
            WindowsCmd.portIsTaken(10);
            DirectoryInfo dist = new DirectoryInfo(Application.StartupPath + "..\\..\\");
            string fileStr = dist.FullName + "dist\\index.html";
            // With port 8888 this adds "#/?p=8888" after the file URI of dist\index.html.
            string para = "#/?p=" + portNum;
            // Create a Uri object.
            Uri uri = new Uri(fileStr);
            // Concatenate strings to create the Uri string.
            String uriString = uri.AbsoluteUri + para;
            logger.Info(Resources.DEBUG__this_is_the_website_path__ + uriString);
            // Edge is started by executable name, with the page URI as its argument.
            Process.Start("msedge.exe", uriString);
        }

        static void TaskWebsocketEntry()
        {
            try
            {
                // Run is called on the calling thread, so in Main the two loops start only after
                // it returns or throws.
                WebService.GetInstance().Run(portNum);
            }catch(Exception e)
            {
                logger.Error(e);
            }
        }
        static void TaskWebParseToSerialEntry()
        {
            // The Task is started on the default thread pool scheduler and never awaited. Its
            // endless loop holds one pool thread for the life of the process.
            Task taskWeb2BmsParse = new Task(TaskWebParseToSerial);
            taskWeb2BmsParse.Start();
        }
        static void TaskCheckSerialReceivedDoneEntry()
        {
            Task taskCheckCom= new Task(TaskCheckSerialReceivedDone);
            taskCheckCom.Start();
        }
        [STAThread]
        static void Main(string[] args)
        {
            try
            {
                portNum = 8888;
                if (args.Length > 0)
                {
                    // A non-numeric or out-of-range argument makes int.Parse throw, and the catch
                    // below falls back to 8888. The second argument is only printed.
                    portNum = int.Parse(args[0]);
                    Console.WriteLine("Arg0: " + args[0]);
                    if (args.Length > 1)
                    {
                        Console.WriteLine("Arg1: " + args[1]);
                    }
                }
            }
            catch (Exception e)
            {
                portNum = 8888;
                Console.WriteLine(e);
            }
            Console.WriteLine(System.Environment.OSVersion.Platform);
            // Non-Unix platforms load log4net.config with a backslash path next to the executable.
            // Unix uses a forward slash.
            if (System.Environment.OSVersion.Platform != PlatformID.Unix)
            {
                Console.WriteLine(Application.StartupPath + "\\log4net.config");
                log4net.Config.XmlConfigurator.Configure(new System.
                    IO.FileInfo(new DirectoryInfo(Application.StartupPath + "\\log4net.config").ToString()));

            }
            else
            {
                Console.WriteLine(Application.StartupPath + "/log4net.config");
                switch (System.Environment.OSVersion.Platform)
                {
                    case PlatformID.Unix:
                        log4net.Config.XmlConfigurator.Configure(new System.
                            IO.FileInfo(new DirectoryInfo(Application.StartupPath + "/log4net.config").ToString()));
                            break;
                    default:
                        log4net.Config.XmlConfigurator.Configure(new System.
                            IO.FileInfo(System.IO.Path.GetFullPath("..\\..\\") + "log4net.config"));
                            break;
                }

                
            }
            if (System.Environment.OSVersion.Platform != PlatformID.Unix)
            {
                // The port is cleared before the web socket service is started below.
                KillWebSocketPortService.GetInstance().KillPort();

            }

            Thread.Sleep(100);


            // The startup order is web socket service, then the web-to-serial loop, then the
            // serial completion loop.
            TaskWebsocketEntry();
            TaskWebParseToSerialEntry();
            TaskCheckSerialReceivedDoneEntry();

            while (true)
            {
                // CanRx and then CanError run every 100 ms while the CAN service is open. This
                // loop never ends, so Main never returns.
                if (CanService.isOpen)
                    {
                        CanService.CanRx();
                        CanService.CanError();
                    }
                 
                Thread.Sleep(100);
            }
        }
    }
}
