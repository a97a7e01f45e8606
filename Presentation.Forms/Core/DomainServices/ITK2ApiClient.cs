using System.Threading.Tasks;

namespace Core.DomainServices
{
	/// <summary>
	/// JSON over HTTP against the session's municipality address, with the session's cookies.
	/// A status other than success throws.
	/// </summary>
	public interface ITK2ApiClient
	{
		Task<T> GetAsync<T>(string requestUri);
		/// <summary>
		/// Sends the content as JSON.
		/// </summary>
		Task<T> PostAsync<T>(string requestUri, object content);
	}
}
