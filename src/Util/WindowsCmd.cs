using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using log4net;

namespace BmsApplication.Util
{
    /// <summary>
    /// Windows command-line helpers (cmd.exe, netstat) for the websocket port.
    /// </summary>
    public static class WindowsCmd
    {
        private static readonly ILog logger = LogUtil.GetLogInstance(typeof(WindowsCmd));

        /// <summary>
        /// Waits up to the given number of seconds until Program.portNum is listened on, so the page
        /// is opened only once the server can answer. True when the port is taken.
        /// </summary>
        public static bool portIsTaken(int seconds)
        {
            for (int i = 0; i < seconds; i++)
            {
                if (ListeningPids(Program.portNum).Count > 0)
                {
                    return true;
                }
                Thread.Sleep(1000);
            }
            logger.Info("port " + Program.portNum + " is not taken");
            return false;
        }

        /// <summary>
        /// Ids of the processes listening on the TCP port, read from "netstat -ano -p tcp"
        /// (Proto, Local Address, Foreign Address, State, PID).
        /// </summary>
        internal static List<int> ListeningPids(int port)
        {
            List<int> pids = new List<int>();
            foreach (string line in Run("netstat -ano -p tcp").Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] cols = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (cols.Length == 5 && cols[1].EndsWith(":" + port) && int.TryParse(cols[4], out int pid) && pid != 0 && !pids.Contains(pid))
                {
                    pids.Add(pid);
                }
            }
            return pids;
        }

        /// <summary>
        /// Runs a command through cmd.exe and returns its standard output.
        /// </summary>
        internal static string Run(string command)
        {
            ProcessStartInfo info = new ProcessStartInfo("cmd.exe", "/c " + command)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                CreateNoWindow = true
            };
            using (Process p = Process.Start(info))
            {
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return output;
            }
        }
    }
}
