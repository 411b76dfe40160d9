using System.Configuration;

namespace ValteRo.Properties
{
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("En")]
        public string BDMLan
        {
            get { return (string)this["BDMLan"]; }
            set { this["BDMLan"] = value; }
        }
    }
}
