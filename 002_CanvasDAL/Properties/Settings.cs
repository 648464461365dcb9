namespace CanvasDAL.Properties
{
    using System.Configuration;

    /// <summary>
    /// The data layer's settings. DB_PASSWORD keys the SQLCipher database and must not be empty.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        [ApplicationScopedSetting]
        [DefaultSettingValue("CanvasLocalData")]
        public string DB_PASSWORD
        {
            get { return (string)this["DB_PASSWORD"]; }
        }
    }
}
