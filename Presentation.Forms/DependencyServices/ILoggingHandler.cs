/*
 * Contract for logging exceptions, information and warnings; by default, exceptions may also be
 * logged to the server.
 */
using System;

namespace Presentation.Forms.DependencyServices
{
	public interface ILoggingHandler
	{
		void LogException (Exception exception, bool allowLogToServerIfConfigured = true, string label = null);
		void LogInformation (string message);
		void LogWarning (string message);
	}
}
