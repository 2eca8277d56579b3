/*
 * Compile-time settings read by EntryPoint for plugin licensing, the startup log line, and Serilog
 * and Sentry configuration.
 */
namespace Plugin
{
    public static class Consts
    {
        public const int PluginLicenseModuleId = 21016318;
        public const string SentryDsn = "https://PUBLIC_KEY@sentry.example/15";
        public const string ElkUrl = "https://crm4rest.elk.example";
        public const string ReleaseVersion = "10.9.10";
        /// <summary>
        /// Used as the Sentry environment and as the env value in the startup warning.
        /// </summary>
        public const string ReleaseType = "dev";
        public const string ProjectName = "iiko-sailplay";
        public const string SourceName = "plugin";
        public const string PluginName = "Plugin.SailPlayPlugin";
    }
}
