/*
 * Contract that exposes the current platform cookies and deletes all cookies for a given site URL.
 */
namespace Presentation.Forms.DependencyServices
{
	using System.Collections.Generic;
	using System.Net;

	public interface IPlatformCookieStore
	{
		IEnumerable<Cookie> CurrentCookies { get; }

		void DeleteAllCookiesForSite (string url);
	}
}
