/*
 * These are plain settable flags and labels. ExceptionHandler reads ShowExceptionErrorMessage to
 * decide whether a failure shows a dialog.
 */
namespace Presentation.Forms.Configuration
{
    public class DiagnosticsSettings : IDiagnosticsSettings
    {
        public bool ShowExceptionErrorMessage { get; set; }
        public bool LogExceptionsToServer { get; set; }
        public string ConfigurationName { get; set; }
        public string PackageVersion { get; set; }
    }
}
