using System.Configuration;

namespace Security.Tests
{
    /// <summary>
    /// Changes an appSettings value of the test host's config file, as an administrator would.
    /// </summary>
    public static class AppSettings
    {
        public static void Set(string key, string value)
        {
            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            config.AppSettings.Settings.Remove(key);
            config.AppSettings.Settings.Add(key, value);
            config.Save(ConfigurationSaveMode.Modified);
            ConfigurationManager.RefreshSection("appSettings");
        }
    }
}
