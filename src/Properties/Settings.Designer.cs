// User settings of StepGo, written by hand; Save keeps them per user.
using System.Configuration;

namespace StepGo.Properties
{
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("User")]
        public ViewLevel ViewLevel
        {
            get { return (ViewLevel)this["ViewLevel"]; }
            set { this["ViewLevel"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string RecentFile0
        {
            get { return (string)this["RecentFile0"]; }
            set { this["RecentFile0"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string RecentFile1
        {
            get { return (string)this["RecentFile1"]; }
            set { this["RecentFile1"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string RecentFile2
        {
            get { return (string)this["RecentFile2"]; }
            set { this["RecentFile2"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string RecentFile3
        {
            get { return (string)this["RecentFile3"]; }
            set { this["RecentFile3"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string RecentFile4
        {
            get { return (string)this["RecentFile4"]; }
            set { this["RecentFile4"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string RecentFile5
        {
            get { return (string)this["RecentFile5"]; }
            set { this["RecentFile5"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string RecentFile6
        {
            get { return (string)this["RecentFile6"]; }
            set { this["RecentFile6"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string RecentFile7
        {
            get { return (string)this["RecentFile7"]; }
            set { this["RecentFile7"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string RecentFile8
        {
            get { return (string)this["RecentFile8"]; }
            set { this["RecentFile8"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string RecentFile9
        {
            get { return (string)this["RecentFile9"]; }
            set { this["RecentFile9"] = value; }
        }
    }
}
