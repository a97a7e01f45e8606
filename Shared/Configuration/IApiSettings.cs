/*
 * Read-only view of the host address, API key and trace-handler flag.
 */
namespace Shared.Configuration
{
    public interface IApiSettings
    {
        string HostUrl { get; }

        string ApiKey { get; }

        bool UseTraceHandler { get; }
    }
}
