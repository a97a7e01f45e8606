/*
 * Logs exceptions, warnings and information as timestamped lines on standard error. For exceptions
 * it can also send an App Center Analytics event, but only when the caller's flag allows it and
 * the diagnostics settings, read at each call, enable it.
 */
using System;
using System.Collections.Generic;
using Microsoft.AppCenter.Analytics;
using Presentation.Forms.Configuration;
using Shared.Extensions;

namespace Presentation.Forms.DependencyServices
{
    /// <summary>
    /// Writes to the error output; exceptions also go to App Center when the diagnostics settings
    /// log them to the server.
    /// </summary>
    public class LoggingHandler : ILoggingHandler
    {
        public LoggingHandler(IDiagnosticsSettings diagnosticsSettings)
        {
            diagnosticsSettings.ThrowIfParameterIsNull(nameof(diagnosticsSettings));
            DiagnosticsSettings = diagnosticsSettings;
        }

        private IDiagnosticsSettings DiagnosticsSettings { get; }

        public void LogException(Exception exception, bool allowLogToServerIfConfigured = true, string label = null)
        {
            // Trim drops the stray space when label is null, so a null label gives only the
            // exception text. A null exception prints as empty, leaving only the label.
            Write("Error", $"{label} {exception}".Trim());

            if (allowLogToServerIfConfigured && DiagnosticsSettings.LogExceptionsToServer)
            {
                // With no label the event is named "Exception". Its single property holds the
                // exception text, or null when exception is null.
                Analytics.TrackEvent(label ?? "Exception", new Dictionary<string, string> { { "Exception", exception?.ToString() } });
            }
        }

        public void LogInformation(string message)
        {
            Write("Information", message);
        }

        public void LogWarning(string message)
        {
            Write("Warning", message);
        }

        private static void Write(string level, string message)
        {
            // The "O" round-trip format puts the local time with its offset first, then the level
            // and the message on one line.
            Console.Error.WriteLine($"{DateTime.Now:O} {level}: {message}");
        }
    }
}
