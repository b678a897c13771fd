/*
 * Caches one log4net logger per type and offers thin helpers around it. Debug and Info look up the
 * logger for the given type, and WriteLine prints a time-stamped line to the console.
 * GetCurSourceFileName reports the source file of whatever calls it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;

namespace BmsApplication.Util
{
#pragma warning disable CS1591
    public class LogUtil
    {
        #region private members

        private static Dictionary<Type, log4net.ILog> LogDic = new Dictionary<Type, log4net.ILog>();
        private static object _islock = new object();
        #endregion


        /// <summary>
        /// 默认是取出当前级别的日志,根据用户操作打印出DEBUG的日志。
        /// </summary>
        public static log4net.ILog GetLogInstance(Type name)
        {
            try
            {
                if (LogDic == null)
                {
                    LogDic = new Dictionary<Type, log4net.ILog>();
                }

                // The lock keeps ContainsKey and Add together. Without it, two threads asking for
                // a new type at once could both Add, and Add throws on the duplicate key.
                lock (_islock)
                {
                    if (!LogDic.ContainsKey(name))
                    {
                        LogDic.Add(name, log4net.LogManager.GetLogger(name));
                    }
                    return LogDic[name];
                }
            }
            catch
            {
                // Any failure falls back to a logger named "Default" instead of throwing to the
                // caller.
                return log4net.LogManager.GetLogger("Default");
            }
        }

        /// <summary>
        /// 默认是取出当前级别的日志,根据用户操作打印出错误的日志。
        /// </summary> 
        public static void Debug(Type client, string name, Object message)
        {

            log4net.ILog Log = GetLogInstance(client);
            if (Log == null)
                return;
            Log.Debug(message);
        }

        public static void Info(Type client, Object message)
        {
            Info(client, "Test", message);
        }
        public static void Info(Type client, string name, Object message)
        {
            log4net.ILog Log = GetLogInstance(client);
            if (Log == null)
                return;
            Log.Info(message);
        }



        public static void WriteLine(string fileName, string level, string msg)
        {
            // Only the part of fileName after the last backslash is printed. With no backslash,
            // LastIndexOf gives -1, so the whole name is kept.
            Console.WriteLine(System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff", DateTimeFormatInfo.InvariantInfo) + " [" + level + "\t] " + fileName.Substring(fileName.LastIndexOf(@"\") + 1) + " ==================> " + msg);
        }

        /// <summary>
        /// 获取代码调用完整路径
        /// </summary>
        /// <returns></returns>
        public static string GetCurSourceFileName()
        {
            // Skipping one frame makes frame 0 the caller of this method. The file name comes from
            // debug symbols and is null without them.
            StackTrace st = new StackTrace(1, true);
            StackFrame sf = st.GetFrame(0);
            return sf.GetFileName(); 
        }
    }
#pragma warning restore CS1591
}
