/*
 * Arms a watchdog that ends the process when the web service's connection flag is still false
 * after a delay. timeToShutDown lazily creates one shared timer whose first tick comes after 60
 * seconds. On that tick CheckConnection either exits with code 0, or disposes the timer and clears
 * the field so that a later call arms a fresh one.
 */
using System;
using System.Threading;
using BmsApplication.Service;
using log4net;

namespace BmsApplication.Util
{
    public class BmsTimer
    {
        /// <summary>
        /// Lazily set singleton; volatile so the double-checked read in GetInstance sees a fully
        /// published instance.
        /// </summary>
        private static volatile BmsTimer _bmsTimer;

        private static readonly ILog logger = LogUtil.GetLogInstance(typeof (BmsTimer));
        private static readonly object Locker = new object();
        private static readonly object TimeLocker = new object();
        private static volatile Timer _exitProgramTimer;

        private static readonly int OneSec = 1000;

        public static BmsTimer GetInstance()
        {
            if (_bmsTimer == null)
            {
                lock (Locker)
                {
                    if (_bmsTimer == null)
                    {
                        _bmsTimer = new BmsTimer();
                    }
                }
            }
            return _bmsTimer;
        }

        private static void CheckConnection(Object state)
        {
            if (!WebService.GetInstance().ConnectionFlag)
            {
                Console.WriteLine("{0} {1} out of time --> shut down.", (string)state, (string)state);
                Environment.Exit(0);
            }
            else
            {
                _exitProgramTimer?.Dispose();
                _exitProgramTimer = null;
            }
        }

        /// <summary>
        /// Double-checked lock so only one timer exists at a time. Once CheckConnection disposes it
        /// and nulls the field, a later call creates a new one.
        /// </summary>
        private static Timer TimerGetInstance()
        {
            if (_exitProgramTimer == null)
            {
                lock (TimeLocker)
                {
                    if (_exitProgramTimer == null)
                    {
                        _exitProgramTimer = new Timer(CheckConnection, "Processing timer event", 60 * OneSec, 2 * OneSec);
                    }
                }
            }

            return _exitProgramTimer;
        }

        public void timeToShutDown()
        {
            // The returned timer is not used. A call made while a timer is already pending gets
            // that same timer back, so the 60-second delay is not restarted.
            TimerGetInstance();
        }
    }
}
