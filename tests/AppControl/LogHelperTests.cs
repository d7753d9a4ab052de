/*
 * Writes two entries through both WriteLog overloads into a Log folder that does not exist yet
 * inside a fresh temp folder, so the test relies on WriteLog creating it. It then reads the
 * entries back in call order and finally points WriteLog at a folder to check that a failed write
 * is swallowed.
 */
using System;
using System.IO;
using AppHelper;
using Xunit;

namespace Tests.AppControl
{
    /// <summary>
    /// 001 and 002 call LogHelper.WriteLog(CSysMess.DBConnecting, ...) from their catch blocks.
    /// </summary>
    public class LogHelperTests
    {
        [Fact]
        public void CommunicationErrorsAreAppendedAndAFailedWriteNeverThrows()
        {
            // A new GUID per run keeps parallel or repeated runs from sharing a log file.
            string dir = Path.Combine(Path.GetTempPath(), "applog-" + Guid.NewGuid().ToString("N"));
            string file = Path.Combine(dir, "Log", "err.log");
            try
            {
                LogHelper.WriteLog(file, 350, "A5 01", "5A 02", "接收超时");
                LogHelper.WriteLog(file, new InvalidOperationException("port closed"), "A5 03");
                // RemoveEmptyEntries drops blank lines, so lines[0] is the first call's entry and
                // lines[1] the exception entry.
                string[] lines = File.ReadAllText(file).Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                Assert.Contains("接收超时", lines[0]);
                Assert.Contains("350", lines[0]);
                Assert.Contains("5A 02", lines[0]);
                Assert.Contains("port closed", lines[1]);

                // the log path is a folder: nothing is written, nothing is thrown
                LogHelper.WriteLog(dir, new Exception("x"));
            }
            finally
            {
                // The recursive delete removes the Log subfolder too, and it runs even when an
                // assertion fails.
                Directory.Delete(dir, true);
            }
        }
    }
}
