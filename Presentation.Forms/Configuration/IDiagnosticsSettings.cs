/*
 * Read-only diagnostics switches and a configuration name, plus a settable package version string.
 */
namespace Presentation.Forms.Configuration
{
	public interface IDiagnosticsSettings
	{
		bool ShowExceptionErrorMessage { get; }
		bool LogExceptionsToServer { get; }
		string ConfigurationName { get; }
		string PackageVersion { get; set; }
	}
}
