/*
 * Mutable settings object that callers read back through the read-only IApiSettings view.
 */
namespace Shared.Configuration
{
    public class ApiSettings : IApiSettings
    {
        public string HostUrl { get; set; }

        public string ApiKey { get; set; }

        public bool UseTraceHandler { get; set; }
    }
}
