/*
 * Holds the types shared by the HTTP client and the API classes: the response wrapper, the error
 * exception, the per-request options and the client interfaces. RequestOptions carries what
 * ApiClient.SendAsync consumes, and ApiResponse is what it returns. IApiResponse is the untyped
 * view an ExceptionFactory inspects to decide whether to throw.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace com.talrerio.AnalyticsSDK.Client
{
    public interface IApiResponse
    {
        int StatusCode { get; }
        string RawContent { get; }
    }

    /// <summary>
    /// HTTP response: status code, headers, raw body and the body deserialized as T.
    /// </summary>
    public class ApiResponse<T> : IApiResponse
    {
        public int StatusCode { get; set; }
        /// <summary>
        /// Maps each header name to all its values joined by ", ", with response and content
        /// headers merged.
        /// </summary>
        public IDictionary<string, string> Headers { get; set; }
        public string RawContent { get; set; }
        /// <summary>
        /// Stays default(T) unless the status was a success.
        /// </summary>
        public T Data { get; set; }
    }

    public class ApiException : Exception
    {
        public int ErrorCode { get; }
        /// <summary>
        /// Holds whatever the throwing code passes; the default factory passes the raw body.
        /// </summary>
        public object ErrorContent { get; }

        public ApiException(int errorCode, string message, object errorContent = null) : base(message)
        {
            ErrorCode = errorCode;
            ErrorContent = errorContent;
        }
    }

    /// <summary>
    /// Parts of one request: headers, path placeholders, files and body.
    /// </summary>
    public class RequestOptions
    {
        /// <summary>
        /// A Content-Type entry here sets the JSON body's media type instead of being sent as a
        /// request header.
        /// </summary>
        public Dictionary<string, string> HeaderParameters { get; } = new Dictionary<string, string>();
        public Dictionary<string, string> PathParameters { get; } = new Dictionary<string, string>();
        /// <summary>
        /// A non-empty set makes the request multipart, and Data is then ignored.
        /// </summary>
        public Dictionary<string, System.IO.Stream> FileParameters { get; } = new Dictionary<string, System.IO.Stream>();
        public object Data { get; set; }
    }

    public interface IApiAccessor
    {
        IReadableConfiguration Configuration { get; set; }
        string GetBasePath();
        ExceptionFactory ExceptionFactory { get; set; }
    }

    public interface ISynchronousClient
    {
        ApiResponse<T> Get<T>(string path, RequestOptions options, IReadableConfiguration configuration = null);
        ApiResponse<T> Post<T>(string path, RequestOptions options, IReadableConfiguration configuration = null);
    }

    public interface IAsynchronousClient
    {
        Task<ApiResponse<T>> GetAsync<T>(string path, RequestOptions options, IReadableConfiguration configuration = null, CancellationToken cancellationToken = default);
        Task<ApiResponse<T>> PostAsync<T>(string path, RequestOptions options, IReadableConfiguration configuration = null, CancellationToken cancellationToken = default);
    }
}
