using System;
using System.Configuration;

namespace Ellalix.ReaderService
{
    /// <summary>
    /// Reads and writes appSettings in the running executable's config file. GetValue swallows
    /// every exception; SetValue passes on a failure to open or save the file.
    /// </summary>
    public class ConfigHelper
    {
        /// <summary>
        /// 返回配置文件中的参数值
        /// </summary>
        /// <param name="key">配置参数Key</param>
        /// <returns>配置文件中的参数值</returns>
        public static string GetValue(string key)
        {
            string temp = string.Empty;
            try
            {
                // A missing key makes the indexer return null, so ToString throws and the catch
                // returns an empty string. Callers cannot tell a missing key from an empty value.
                temp = ConfigurationManager.AppSettings[key].ToString().Trim();
            }
            catch
            {
                temp = string.Empty;
            }
            return temp;
        }

        /// <summary>
        /// 设置配置文件的参数
        /// </summary>
        /// <param name="key">配置参数Key</param>
        /// <param name="value">参数值</param>
        public static void SetValue(string key, string value)
        {
            try
            {
                Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                if (config.AppSettings.Settings[key] == null)
                {
                    config.AppSettings.Settings.Add(key, value);
                }
                else
                {
                    config.AppSettings.Settings[key].Value = value;
                }
                // Only modified sections are written. RefreshSection then drops the cached section
                // so the next GetValue reads the new value.
                config.Save(ConfigurationSaveMode.Modified);
                ConfigurationManager.RefreshSection(config.AppSettings.SectionInformation.Name);
            }
            catch
            {
                throw;
            }
        }
    }
}
