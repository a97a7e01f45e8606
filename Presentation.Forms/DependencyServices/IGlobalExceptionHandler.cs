/*
 * Contract that receives an exception described as global and terminating.
 */
using System;

namespace Presentation.Forms.DependencyServices
{
	public interface IGlobalExceptionHandler
	{
		void HandleGlobalTerminatingException(Exception exception);
	}
}
