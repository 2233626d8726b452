/*
 * Static process-wide helpers for the application folder, a daily text log, a single-instance
 * check and loading settings at start-up. Load reads the SaveLog appSetting into LogEnabled, which
 * the public SaveLog path checks before writing. Until Load runs, LogEnabled is true.
 */
using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.IO;

namespace Ellalix.ReaderService
{
    public class Global
    {
        public static bool LogEnabled { get; set; } = true;
        #region 获取运行程序的绝对路径
        /// <summary>
        /// 获取运行程序的绝对路径
        /// </summary>
        /// <returns></returns>
        public static string GetAppRunPath()
        {
            // GetExecutingAssembly is the assembly that contains this code, so the result is the
            // folder holding that file.
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        }
        #endregion 获取运行程序的绝对路径

        #region 保存日志
        private static void SaveLog(string sLog)
        {
            if (!string.IsNullOrEmpty(sLog))
            {
                string sSavePath = $@"{GetAppRunPath()}\Log";
                if (!Directory.Exists(sSavePath))
                {
                    Directory.CreateDirectory(sSavePath);
                }
                // Opens the file in append mode with UTF-8 and disposes it on each call. A new
                // file starts each day because the name is the date as yyyyMMdd.
                using (StreamWriter w = new StreamWriter(string.Format(@"{0}\{1}.txt", sSavePath, DateTime.Now.Date.ToString("yyyyMMdd")), true, System.Text.Encoding.UTF8))
                {
                    w.WriteLine("{0}:    {1}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), sLog);
                    w.Close();
                }
            }
        }

        /// <summary>
        /// 保存日志
        /// </summary>
        /// <param name="sLog">日志文件内容</param>
        /// <param name="IsTransmit">是否收发，保存在日志文件同级文件夹平台里</param>
        public static void SaveLog(string sLog, bool IsTransmit = false)
        {
            if (!string.IsNullOrEmpty(sLog))
            {
                try
                {
                    // Any failure while writing, such as a locked file or a denied folder, is
                    // swallowed, so this overload does not pass write errors on to the caller.
                    if (LogEnabled)
                    {
                        SaveLog(sLog);
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// 保存日志
        /// </summary>
        /// <param name="Context">日志文件内容前置描述</param>
        /// <param name="bLog">日志文件内容byte数组</param>
        /// <param name="IsTransmit">是否收发，保存在日志文件同级文件夹平台里</param>
        public static void SaveLog(string Context, byte[] bLog, bool IsTransmit = false)
        {
            string sLog = Context + ":";
            if (bLog.Length > 0)
            {
                try
                {
                    foreach (byte bLogContent in bLog)
                    {
                        // Each byte becomes two upper-case hex digits and a space: Context "RX"
                        // with bytes 0x0A and 0xFF gives "RX:0A FF ".
                        sLog += string.Format("{0:X2}", bLogContent) + " ";
                    }                   
                }
                catch
                {
                }
            }
            else
            {
                sLog += "数据为空...";
            }
            SaveLog(sLog, IsTransmit);
        }
        #endregion 保存日志

        /// <summary>
        /// 检查是否运行
        /// </summary>
        public static bool CheckRunning()
        {
            bool bRun = false;
            // Counts the processes that share this process's name, which includes itself, so a
            // count above 1 means another instance is running.
            int Count = System.Diagnostics.Process.GetProcessesByName(System.Diagnostics.Process.GetCurrentProcess().ProcessName).Length;
            if (Count > 1)
                bRun = true;
            return bRun;
        }

        #region 资源初始化和释放
        public static bool Load()
        {
            bool bRes = true;
            // GetValue returns an empty string for a missing key, and ToBool turns that into
            // false, so logging stays off unless the setting is "1", "是", "yes" or "true". bRes
            // never changes, so Load always returns true.
            LogEnabled = Extensions.ToBool(ConfigHelper.GetValue("SaveLog"));           
            return bRes;
        }

        public static void Release()
        {

        }
        public static bool Loaded { get; set; } = false;
        #endregion
    }
}
