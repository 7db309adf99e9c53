using System;
using System.IO;

namespace CdrCloudPlugin
{
    /// <summary>
    /// 安装日志：每次运行写一个日志文件，保存在 CcpPathConstant.CCP_LOG_PATH 下。
    /// The background scan thread may log before InitLog, so every write locks and creates the
    /// folder itself. A failure to write is swallowed.
    /// </summary>
    public class LogUtil
    {
        private static readonly object locker = new object();

        /// <summary>
        /// 本次运行的日志文件
        /// </summary>
        private static readonly string logFilePath = CcpPathConstant.CCP_LOG_PATH + "\\install_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".log";

        /// <summary>
        /// 创建日志目录和本次运行的日志文件
        /// </summary>
        public static void InitLog()
        {
            Append(string.Empty);
        }

        /// <summary>
        /// 追加一行带时间的日志
        /// </summary>
        public static void LogMessage(string message)
        {
            Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + message + Environment.NewLine);
        }

        private static void Append(string text)
        {
            lock (locker)
            {
                try
                {
                    Directory.CreateDirectory(CcpPathConstant.CCP_LOG_PATH);
                    File.AppendAllText(logFilePath, text);
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
