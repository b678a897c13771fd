using System;
using System.Diagnostics;
using BmsApplication.Util;
using log4net;

namespace BmsApplication.Service
{
    /// <summary>
    /// Frees the websocket port (Program.portNum) on Windows by ending whatever other process
    /// holds it, so the server can bind.
    /// </summary>
    public class KillWebSocketPortService
    {
        private static readonly ILog logger = LogUtil.GetLogInstance(typeof(KillWebSocketPortService));
        private static readonly object Locker = new object();
        private static volatile KillWebSocketPortService _service;

        public static KillWebSocketPortService GetInstance()
        {
            if (_service == null)
            {
                lock (Locker)
                {
                    if (_service == null)
                    {
                        _service = new KillWebSocketPortService();
                    }
                }
            }
            return _service;
        }

        /// <summary>
        /// Ends every other process holding the port; failures are logged, never thrown.
        /// </summary>
        public void KillPort()
        {
            try
            {
                int self = Process.GetCurrentProcess().Id;
                foreach (int pid in WindowsCmd.ListeningPids(Program.portNum))
                {
                    if (pid == self)
                    {
                        continue;
                    }
                    logger.Info("port " + Program.portNum + " taken by process " + pid + ", killing it");
                    WindowsCmd.Run("taskkill /F /PID " + pid);
                }
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
        }
    }
}
