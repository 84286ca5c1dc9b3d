/*
 * Sends API calls over one shared HttpClient and wraps each reply in an ApiResponse. The
 * synchronous Get and Post block on GetAsync and PostAsync, which both funnel into SendAsync.
 * SendAsync fills path placeholders from RequestOptions and builds a multipart body when files are
 * given or a JSON body from Data. It then copies the other headers and reads the whole reply into
 * memory. Status codes are not turned into exceptions here: Data is filled only for success codes,
 * and callers decide what an error means.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace com.talrerio.AnalyticsSDK.Client
{
    public static class ClientUtils
    {
        /// <summary>
        /// Formats with the invariant culture, so 1.5 becomes "1.5" whatever the machine's locale;
        /// a null object gives an empty string.
        /// </summary>
        public static string ParameterToString(object obj) => Convert.ToString(obj, CultureInfo.InvariantCulture);

        /// <summary>JSON if offered, else the first type; null when none.</summary>
        public static string SelectHeaderContentType(string[] contentTypes) =>
            contentTypes.FirstOrDefault(t => t.StartsWith("application/json", StringComparison.OrdinalIgnoreCase)) ?? contentTypes.FirstOrDefault();

        /// <summary>All accepted types in their order of preference; null when none.</summary>
        public static string SelectHeaderAccept(string[] accepts) => accepts.Length == 0 ? null : string.Join(", ", accepts);
    }

    /// <summary>
    /// Sends requests to the API over HTTP, JSON bodies via Newtonsoft.Json, files as multipart form data.
    /// </summary>
    public class ApiClient : ISynchronousClient, IAsynchronousClient
    {
        /// <summary>
        /// One static HttpClient is shared by every ApiClient instance, while the base URL is kept
        /// per instance.
        /// </summary>
        private static readonly HttpClient Http = new HttpClient();
        private readonly string _baseUrl;

        public ApiClient(string basePath)
        {
            _baseUrl = basePath;
        }

        /// <summary>
        /// Blocks the calling thread until the async call completes; the configuration argument
        /// takes no part in building the request.
        /// </summary>
        public ApiResponse<T> Get<T>(string path, RequestOptions options, IReadableConfiguration configuration = null) =>
            GetAsync<T>(path, options, configuration).GetAwaiter().GetResult();

        public ApiResponse<T> Post<T>(string path, RequestOptions options, IReadableConfiguration configuration = null) =>
            PostAsync<T>(path, options, configuration).GetAwaiter().GetResult();

        public Task<ApiResponse<T>> GetAsync<T>(string path, RequestOptions options, IReadableConfiguration configuration = null, CancellationToken cancellationToken = default) =>
            SendAsync<T>(HttpMethod.Get, path, options, cancellationToken);

        public Task<ApiResponse<T>> PostAsync<T>(string path, RequestOptions options, IReadableConfiguration configuration = null, CancellationToken cancellationToken = default) =>
            SendAsync<T>(HttpMethod.Post, path, options, cancellationToken);

        private async Task<ApiResponse<T>> SendAsync<T>(HttpMethod method, string path, RequestOptions options, CancellationToken cancellationToken)
        {
            // Each {name} in the path is replaced by its escaped value, so {serialNumber} set to
            // a/b gives a%2Fb; placeholders with no entry stay as written.
            foreach (var p in options.PathParameters) path = path.Replace("{" + p.Key + "}", Uri.EscapeDataString(p.Value));
            var request = new HttpRequestMessage(method, _baseUrl.TrimEnd('/') + path);
            // Content-Type is taken from the header parameters only to type the JSON body below;
            // the header loop skips it.
            options.HeaderParameters.TryGetValue("Content-Type", out var contentType);
            // Files take precedence: when any are given, Data is not sent.
            if (options.FileParameters.Count > 0)
            {
                var form = new MultipartFormDataContent();
                foreach (var f in options.FileParameters)
                    form.Add(new StreamContent(f.Value), f.Key, (f.Value as System.IO.FileStream)?.Name ?? f.Key);
                request.Content = form;
            }
            else if (options.Data != null)
            {
                request.Content = new StringContent(JsonConvert.SerializeObject(options.Data));
                request.Content.Headers.ContentType = new MediaTypeHeaderValue(contentType ?? "application/json");
            }
            foreach (var h in options.HeaderParameters.Where(h => h.Key != "Content-Type"))
                request.Headers.TryAddWithoutValidation(h.Key, h.Value);

            using (var response = await Http.SendAsync(request, cancellationToken).ConfigureAwait(false))
            {
                // The body is read once as bytes, so it serves both as RawContent text and, for
                // Stream results, as a MemoryStream.
                var bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                var result = new ApiResponse<T>
                {
                    StatusCode = (int)response.StatusCode,
                    Headers = response.Headers.Concat(response.Content.Headers).ToDictionary(h => h.Key, h => string.Join(", ", h.Value)),
                    RawContent = System.Text.Encoding.UTF8.GetString(bytes)
                };
                // Error replies keep Data at default(T), while RawContent still holds their body.
                if (response.IsSuccessStatusCode)
                    result.Data = typeof(T) == typeof(System.IO.Stream)
                        ? (T)(object)new System.IO.MemoryStream(bytes)
                        : JsonConvert.DeserializeObject<T>(result.RawContent);
                return result;
            }
        }
    }
}
