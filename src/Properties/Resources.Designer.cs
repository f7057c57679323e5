// Strongly typed access to Resources.resx, written by hand so that the XAML pass sees it.
namespace StepGo.Properties
{
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new global::System.Resources.ResourceManager("StepGo.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        internal static string AppUpdateAvailable
        {
            get { return ResourceManager.GetString("AppUpdateAvailable", Culture); }
        }

        internal static string AppUpdateLatestVersion
        {
            get { return ResourceManager.GetString("AppUpdateLatestVersion", Culture); }
        }

        internal static string AxisName
        {
            get { return ResourceManager.GetString("AxisName", Culture); }
        }

        internal static string CommAbnormalPacketChecksum
        {
            get { return ResourceManager.GetString("CommAbnormalPacketChecksum", Culture); }
        }

        internal static string Default
        {
            get { return ResourceManager.GetString("Default", Culture); }
        }

        internal static string DifferentConfigurationFiles
        {
            get { return ResourceManager.GetString("DifferentConfigurationFiles", Culture); }
        }

        internal static string FileExt
        {
            get { return ResourceManager.GetString("FileExt", Culture); }
        }

        internal static string FileExtCsv
        {
            get { return ResourceManager.GetString("FileExtCsv", Culture); }
        }

        internal static string FileIsNathing
        {
            get { return ResourceManager.GetString("FileIsNathing", Culture); }
        }

        internal static string GraphEdit
        {
            get { return ResourceManager.GetString("GraphEdit", Culture); }
        }

        internal static string Info
        {
            get { return ResourceManager.GetString("Info", Culture); }
        }

        internal static string Lower
        {
            get { return ResourceManager.GetString("Lower", Culture); }
        }

        internal static string Monitor
        {
            get { return ResourceManager.GetString("Monitor", Culture); }
        }

        internal static string Name
        {
            get { return ResourceManager.GetString("Name", Culture); }
        }

        internal static string NoExecComm
        {
            get { return ResourceManager.GetString("NoExecComm", Culture); }
        }

        internal static string Note
        {
            get { return ResourceManager.GetString("Note", Culture); }
        }

        internal static string NoValidCannotSaveData
        {
            get { return ResourceManager.GetString("NoValidCannotSaveData", Culture); }
        }

        internal static string Parameter
        {
            get { return ResourceManager.GetString("Parameter", Culture); }
        }

        internal static string SettingLimitedMessage
        {
            get { return ResourceManager.GetString("SettingLimitedMessage", Culture); }
        }

        internal static string Unit
        {
            get { return ResourceManager.GetString("Unit", Culture); }
        }

        internal static string UpdateError
        {
            get { return ResourceManager.GetString("UpdateError", Culture); }
        }

        internal static string UpdateExit
        {
            get { return ResourceManager.GetString("UpdateExit", Culture); }
        }

        internal static string UpdateStart
        {
            get { return ResourceManager.GetString("UpdateStart", Culture); }
        }

        internal static string Upper
        {
            get { return ResourceManager.GetString("Upper", Culture); }
        }

        internal static string Value
        {
            get { return ResourceManager.GetString("Value", Culture); }
        }

        internal static string Wait
        {
            get { return ResourceManager.GetString("Wait", Culture); }
        }

        internal static string Warning
        {
            get { return ResourceManager.GetString("Warning", Culture); }
        }
    }
}
