/*
 * Static factory that builds API settings and a configuration name. The host URL comes from the
 * SETTINGS_HOST_URL environment variable, with a fixed fallback address when that is unset. The
 * key is a fixed literal, and UseTraceHandler is left at false.
 */
using System;

namespace Shared.Configuration
{
    public static class SharedConfigurationFactory
    {
        public static TimeSpan InactivityMinutesBeforeLogout = TimeSpan.FromMinutes(5);

        public static string TK2TestApiAddress = "https://webdemo.example/Umbraco/Surface/BorgerBookingAppV1/";

        public static string TK2TestApiAddress24 = "https://webdemo24.example/Umbraco/Surface/BorgerBookingApp/";

        public static string ConfigurationNameBasedOnConditionalCompiling()
        {
            return "Production" + DebugTextIfDebugBuild();
        }

        public static IApiSettings CreateApiSettings()
        {
            return new ApiSettings
                {
                    HostUrl = HostUrlBasedOnConditionalCompiling(),
                    ApiKey = "YOUR_API_KEY"
                };
        }

        static string HostUrlBasedOnConditionalCompiling()
        {
            // The fallback applies only when the lookup returns null, meaning the variable is not
            // set.
            return Environment.GetEnvironmentVariable("SETTINGS_HOST_URL") ?? "https://settings-prod.example";
        }

        static string DebugTextIfDebugBuild()
        {
            return string.Empty;

        }
    }
}
