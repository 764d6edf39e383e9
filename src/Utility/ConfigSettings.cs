/*
 * Reads values by key from the appSettings of the calling program's configuration file.
 */
using System;
using System.Configuration;

namespace ZALNERA.SSO.Utility
{
    /// <summary>
    /// 读取调用程序配置文件 appSettings 中的设置
    /// </summary>
    public static class ConfigSettings
    {
        public static string GetAppSetting(string key)
        {
            return ConfigurationManager.AppSettings[key];
        }

        /// <summary>
        /// 短信验证码有效时间（分钟）
        /// </summary>
        public static int SMS_ExpireTimeOut
        {
            // Convert.ToInt32 turns a missing setting (null) into 0 and throws FormatException on
            // text that is not a number.
            get { return Convert.ToInt32(GetAppSetting("SMS_ExpireTimeOut")); }
        }
    }
}
