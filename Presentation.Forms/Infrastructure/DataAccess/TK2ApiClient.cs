using Core.DomainServices;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace Infrastructure.DataAccess
{
    /// <summary>
    /// Every request creates a new HttpClient with the session's municipality address as base
    /// address and the session's cookie container, so the backend's session cookie is kept and
    /// sent. A non-success status throws HttpRequestException.
    /// </summary>
    public class TK2ApiClient : ITK2ApiClient
    {
        #region Constructor

        public TK2ApiClient(ITK2UserSession userSession)
        {
            UserSession = userSession;
        }

        #endregion Constructor

        #region Properties

        public ITK2UserSession UserSession { get; }

        #endregion Properties

        public async Task<T> GetAsync<T>(string requestUri)
        {
            using (var client = CreateClient())
            {
                return await ReadAsync<T>(await client.GetAsync(requestUri));
            }
        }

        public async Task<T> PostAsync<T>(string requestUri, object content)
        {
            using (var client = CreateClient())
            {
                var json = new StringContent(JsonConvert.SerializeObject(content), Encoding.UTF8, "application/json");
                return await ReadAsync<T>(await client.PostAsync(requestUri, json));
            }
        }

        private HttpClient CreateClient()
        {
            // The cookie container lives on the concrete session (SetupBase sets it there).
            var httpClientHandler = new HttpClientHandler { CookieContainer = ((TK2UserSession)UserSession).CookieContainer };
            return new HttpClient(httpClientHandler) { BaseAddress = new Uri(UserSession.MunicipalityBaseAddress) };
        }

        private static async Task<T> ReadAsync<T>(HttpResponseMessage response)
        {
            response.EnsureSuccessStatusCode();
            return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
        }
    }
}
