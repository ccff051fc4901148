using System.Net.Http.Headers;
using System.Text;
using PelveTra.Models;

namespace PelveTra.Utilities
{
    /// <summary>
    /// Sends the app's REST calls.
    /// </summary>
    public interface IWebServiceHandler
    {
        /// <summary>
        /// Sends a request to the service path on the host of the service info and returns the
        /// response as it is.
        /// </summary>
        Task<HttpResponseMessage> SendAsync(string servicePath, ServiceUrlInfo serviceUrlInfo, string requestContent);

        /// <summary>
        /// Sends a request and returns the body; a failure without a body returns its status code
        /// as text (e.g. "404").
        /// </summary>
        Task<string> RequestDataAsync(string servicePath, ServiceUrlInfo serviceUrlInfo, string requestContent);

        /// <summary>
        /// Gets an RSS feed; a failure without a body returns its status code as text.
        /// </summary>
        Task<string> RequestRSSFeedAsync(string servicePath, ServiceUrlInfo serviceUrlInfo);

        /// <summary>
        /// Downloads a file from a URL; null when it fails.
        /// </summary>
        Task<Stream> GetDataStreamAsync(string url);

        /// <summary>
        /// Downloads a file from a service; null when it fails.
        /// </summary>
        Task<Stream> GetDataStreamAsync(string servicePath, ServiceUrlInfo serviceUrlInfo, string requestContent);
    }

    /// <summary>
    /// HttpClient sender of the REST calls. The default host takes every call that names no DNS;
    /// the environment variable PELVETRA_API_URL replaces the hosts with one server, which takes
    /// the calls of each named host under a path of its own.
    /// </summary>
    public class WebServiceHandler : IWebServiceHandler
    {
        #region Private Members

        private const string API_URL_VARIABLE = "PELVETRA_API_URL";
        private const string DEFAULT_HOST = "api.insurer.example";
        private const string SESSION_ID_HEADER = "SessionID";

        /// <summary>
        /// Path under PELVETRA_API_URL of each host that calls name in ServiceUrlInfo.DNS.
        /// </summary>
        private static readonly Dictionary<string, string> HostPaths = new(StringComparer.OrdinalIgnoreCase)
        {
            { "www.insurer.example/api/auth0", "auth0-insurer" },
            { "www.customer-portal.example/api/auth0", "auth0-portal" },
            { "blog.example", "blog" },
            { "www.insurer.example/api", "docs-api" }
        };

        private static readonly HttpClient httpClient = new() { Timeout = Timeout.InfiniteTimeSpan };

        private static readonly TimeSpan DefaultTimeout = TimeSpan.FromSeconds(100);

        #endregion

        #region IWebServiceHandler

        public async Task<HttpResponseMessage> SendAsync(string servicePath, ServiceUrlInfo serviceUrlInfo, string requestContent)
        {
            var method = GetHttpMethod(serviceUrlInfo.RequestType);
            using var request = new HttpRequestMessage(method, GetServiceUrl(servicePath, serviceUrlInfo));

            var accessToken = serviceUrlInfo.AuthenticationInfo?.AccessToken;
            if (!string.IsNullOrWhiteSpace(accessToken))
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            }

            if (!string.IsNullOrWhiteSpace(serviceUrlInfo.SessionID))
            {
                request.Headers.TryAddWithoutValidation(SESSION_ID_HEADER, serviceUrlInfo.SessionID);
            }

            if (method != HttpMethod.Get && requestContent != null)
            {
                request.Content = new StringContent(requestContent, Encoding.UTF8, "application/json");
            }

            var timeout = serviceUrlInfo.Timeout is > 0 ? TimeSpan.FromMilliseconds(serviceUrlInfo.Timeout.Value) : DefaultTimeout;
            using var cancellation = new CancellationTokenSource(timeout);
            var response = await httpClient.SendAsync(request, cancellation.Token);
            // The body is read within the timeout, so the caller reads it from memory.
            await response.Content.LoadIntoBufferAsync(cancellation.Token);
            return response;
        }

        public async Task<string> RequestDataAsync(string servicePath, ServiceUrlInfo serviceUrlInfo, string requestContent)
        {
            using var response = await SendAsync(servicePath, serviceUrlInfo, requestContent);
            return await ReadResponseText(response);
        }

        public async Task<string> RequestRSSFeedAsync(string servicePath, ServiceUrlInfo serviceUrlInfo)
        {
            using var response = await SendAsync(servicePath, serviceUrlInfo, null);
            return await ReadResponseText(response);
        }

        public async Task<Stream> GetDataStreamAsync(string url)
        {
            try
            {
                using var cancellation = new CancellationTokenSource(DefaultTimeout);
                using var response = await httpClient.GetAsync(url, cancellation.Token);
                return await ReadResponseStream(response);
            }
            catch (Exception ex)
            {
                ex.LogError();
                return null;
            }
        }

        public async Task<Stream> GetDataStreamAsync(string servicePath, ServiceUrlInfo serviceUrlInfo, string requestContent)
        {
            try
            {
                using var response = await SendAsync(servicePath, serviceUrlInfo, requestContent);
                return await ReadResponseStream(response);
            }
            catch (Exception ex)
            {
                ex.LogError();
                return null;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets the URL of a service: https://{DNS or the default host}/{path}, or, when
        /// PELVETRA_API_URL is set, {PELVETRA_API_URL}/{path} for the default host and
        /// {PELVETRA_API_URL}/{path of the host}/{path} for a named one. The path (and its query)
        /// is used as it is.
        /// </summary>
        public static string GetServiceUrl(string servicePath, ServiceUrlInfo serviceUrlInfo)
        {
            var dns = serviceUrlInfo.DNS?.Trim().Trim('/');
            var apiUrl = Environment.GetEnvironmentVariable(API_URL_VARIABLE);
            string root;
            if (!string.IsNullOrWhiteSpace(apiUrl))
            {
                root = apiUrl.Trim().TrimEnd('/');
                if (!string.IsNullOrEmpty(dns))
                {
                    root += "/" + (HostPaths.TryGetValue(dns, out var hostPath) ? hostPath : dns);
                }
            }
            else
            {
                root = "https://" + (string.IsNullOrEmpty(dns) ? DEFAULT_HOST : dns);
            }

            return root + "/" + servicePath?.TrimStart('/');
        }

        private static HttpMethod GetHttpMethod(WebServiceRequestType requestType)
        {
            // Get/GET and Post/POST are the same members; WebApi calls carry a body.
            return requestType switch
            {
                WebServiceRequestType.GET => HttpMethod.Get,
                WebServiceRequestType.PUT => HttpMethod.Put,
                WebServiceRequestType.DELETE => HttpMethod.Delete,
                _ => HttpMethod.Post
            };
        }

        /// <summary>
        /// Success gives the body (often empty); a failure gives its body, or its status code as
        /// text when the body is empty.
        /// </summary>
        private static async Task<string> ReadResponseText(HttpResponseMessage response)
        {
            var body = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode || !string.IsNullOrWhiteSpace(body))
            {
                return body;
            }

            return ((int)response.StatusCode).ToString();
        }

        private static async Task<Stream> ReadResponseStream(HttpResponseMessage response)
        {
            if (!response.IsSuccessStatusCode)
            {
                return null;
            }

            var stream = new MemoryStream();
            await response.Content.CopyToAsync(stream);
            stream.Position = 0;
            return stream;
        }

        #endregion
    }
}
