/*
 * Contract for fetching a settings resource by request URI, as text or a stream.
 */
using System.IO;
using System.Threading.Tasks;

namespace Presentation.Forms.ApiClients
{
	public interface ISettingsApiClient
	{
		Task<string> GetAsync (string requestUri);
		Task<Stream> GetStreamAsync(string requestUri);
	}
}
