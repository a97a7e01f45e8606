/*
 * Fetches settings data from a remote host, either as response text or as a content stream. Each
 * call reads HostUrl and ApiKey from the injected IApiSettings at request time, so changes to
 * those settings apply to the next request. GetStreamAsync leaves the status check to
 * HandleStreamResponseAsync, which rejects a non-success response before its content is read.
 */
using Shared.Configuration;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.IO;
using Shared.Extensions;

namespace Presentation.Forms.ApiClients
{
    /// <summary>
    /// Every request creates a new HttpClient with the configured host as base address and sends
    /// the API key in the X-ApiKey header.
    /// </summary>
    public class SettingsApiClient : ISettingsApiClient
    {
        private const string ApiKeyHeaderKey = "X-ApiKey";

        #region Constructor

        public SettingsApiClient(IApiSettings apiSettings)
        {
            ApiSettings = apiSettings;
        }

        #endregion Constructor

        #region Properties

        public string BaseAddress { get; }

        public IApiSettings ApiSettings { get; }

        #endregion Properties

        /// <summary>
        /// A non-success status returns an empty string instead of throwing. Transport errors still
        /// propagate.
        /// </summary>
        public async Task<string> GetAsync(string requestUri)
        {
            HttpClientHandler httpClientHandler = new HttpClientHandler();

            using (var client = new HttpClient(httpClientHandler))
            {
                // The Uri constructor throws when HostUrl is null or not an absolute URI, so no
                // request is sent then.
                client.BaseAddress = new Uri(ApiSettings.HostUrl);
                client.DefaultRequestHeaders.Add(ApiKeyHeaderKey, ApiSettings.ApiKey);

                // A relative requestUri such as "Api/Settings/Version" is resolved against
                // BaseAddress, while an absolute one replaces it.
                HttpResponseMessage response = await client.GetAsync(requestUri);

                if (response.IsSuccessStatusCode)
                {
                    // The body is read while the client is still alive, before the using block
                    // disposes it.
                    return await response.Content.ReadAsStringAsync();
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Unlike GetAsync, a non-success status throws HttpRequestException from
        /// EnsureSuccessStatusCode.
        /// </summary>
        public async Task<Stream> GetStreamAsync(string requestUri)
        {
            HttpClientHandler httpClientHandler = new HttpClientHandler();

            using (var httpClient = new HttpClient(httpClientHandler))
            {
                httpClient.BaseAddress = new Uri(ApiSettings.HostUrl);
                httpClient.DefaultRequestHeaders.Add(ApiKeyHeaderKey, ApiSettings.ApiKey);

                HttpRequestMessage httpRequestMessage = new HttpRequestMessage(HttpMethod.Get, requestUri);
                HttpResponseMessage response = await httpClient.SendAsync(httpRequestMessage);
                return await HandleStreamResponseAsync(response);
            }
        }

        private Task<Stream> HandleStreamResponseAsync(HttpResponseMessage responseMessage)
        {
            try
            {
                // Any status outside 200–299 throws HttpRequestException here, so the content is
                // never read.
                responseMessage.EnsureSuccessStatusCode();

                // The read task is returned without awaiting it, and GetStreamAsync awaits it
                // inside its using block.
                return responseMessage.Content.ReadAsStreamAsync();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
