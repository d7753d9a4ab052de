/*
 * Appends timestamped lines to a text log. The three WriteLog overloads format an exception, an
 * exception plus the frame sent, or a communication error into one message. Write then resolves
 * the path and appends under a lock, swallowing any failure.
 */
using System;
using System.IO;
using System.Text;

namespace AppHelper
{
    /// <summary>
    /// 写错误日志，在 catch 中调用，本身从不抛出异常
    /// </summary>
    public static class LogHelper
    {
        private static readonly object _lock = new object();

        /// <summary>
        /// 记录异常
        /// </summary>
        /// <param name="logFile">日志文件路径（CSysMess.DBConnecting）；相对路径以程序目录为准</param>
        public static void WriteLog(string logFile, Exception ex)
        {
            WriteLog(logFile, ex, "");
        }

        /// <summary>
        /// 记录异常及当时发送的数据帧
        /// </summary>
        public static void WriteLog(string logFile, Exception ex, string sendData)
        {
            // A null exception still writes a line with an empty message after the timestamp.
            string msg = ex == null ? "" : ex.Message + Environment.NewLine + ex.StackTrace;
            if (!string.IsNullOrEmpty(sendData)) msg += Environment.NewLine + "发送: " + sendData;
            Write(logFile, msg);
        }

        /// <summary>
        /// 记录通信错误：超时时间、发送帧、接收帧和说明
        /// </summary>
        public static void WriteLog(string logFile, int timeout, string sendData, string receiveData, string message)
        {
            Write(logFile, message + " 超时: " + timeout + "ms 发送: " + sendData + " 接收: " + receiveData);
        }

        private static void Write(string logFile, string text)
        {
            try
            {
                // An empty path falls back to Log.txt, and relative paths are resolved against the
                // program's base directory.
                string path = string.IsNullOrEmpty(logFile) ? "Log.txt" : logFile;
                if (!Path.IsPathRooted(path)) path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path);
                string dir = Path.GetDirectoryName(path);
                // Serializes appends from the sending thread and UI threads so lines do not
                // interleave.
                lock (_lock)
                {
                    if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir)) Directory.CreateDirectory(dir);
                    // Each entry is one line stamped to the millisecond and written as UTF-8.
                    File.AppendAllText(path, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + "  " + text + Environment.NewLine, Encoding.UTF8);
                }
            }
            catch
            {
            }
        }
    }
}
