// Stand-in for the Microsoft.AppCenter, Microsoft.AppCenter.Analytics and Microsoft.AppCenter.Crashes
// packages: nothing is sent anywhere; events are kept in memory and printed.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        /// <summary>This install's id, kept for the life of the process.</summary>
        private static readonly Guid InstallId = Guid.NewGuid();

        public static void Start(string appSecret, params Type[] services)
        {
            Console.WriteLine("[appcenter] start " + string.Join(", ", services.Select(s => s.Name)));
        }

        public static Task<Guid?> GetInstallIdAsync()
        {
            return Task.FromResult<Guid?>(InstallId);
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        /// <summary>Every tracked event, in order.</summary>
        public static List<(string Name, IDictionary<string, string> Properties)> TrackedEvents { get; } =
            new List<(string Name, IDictionary<string, string> Properties)>();

        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            lock (TrackedEvents)
            {
                TrackedEvents.Add((name, properties));
            }

            var text = properties == null ? "" : " " + string.Join(", ", properties.Select(p => p.Key + "=" + p.Value));
            Console.WriteLine("[appcenter] event " + name + text);
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    /// <summary>Only named as a service to start; crashes are not reported anywhere.</summary>
    public static class Crashes
    {
    }
}
