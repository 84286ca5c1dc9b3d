/*
 * Declares the analytics API in paired forms. Each call returns either just the deserialized body
 * or the full ApiResponse with status, headers and raw content. Each also exists as a blocking
 * variant and as a Task-returning variant that takes a CancellationToken. IAnalyticsApi combines
 * both interfaces, so one implementation serves both calling styles.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using com.talrerio.AnalyticsSDK.Client;
using com.talrerio.AnalyticsSDK.Model;

namespace com.talrerio.AnalyticsSDK.Api
{
    /// <summary>Synchronous calls of the analytics API.</summary>
    public interface IAnalyticsApiSync
    {
        /// <summary>
        /// Maps a device instance id to a hashed user id; the response carries both fields back.
        /// </summary>
        PostAnalyticsDeviceInstanceIdResponse AnalyticsDeviceInstanceIdPost(PostAnalyticsDeviceInstanceIdParam postAnalyticsDeviceInstanceIdParam);
        /// <summary>
        /// The WithHttpInfo variants return the whole response, so callers can read the status and
        /// headers as well as Data.
        /// </summary>
        ApiResponse<PostAnalyticsDeviceInstanceIdResponse> AnalyticsDeviceInstanceIdPostWithHttpInfo(PostAnalyticsDeviceInstanceIdParam postAnalyticsDeviceInstanceIdParam);
        /// <summary>
        /// Returns the hash of the given serial number in HashSerialNumber.
        /// </summary>
        GetAnalyticsHashSerialNumberResponse AnalyticsHashSerialNumberSerialNumberGet(string serialNumber);
        ApiResponse<GetAnalyticsHashSerialNumberResponse> AnalyticsHashSerialNumberSerialNumberGetWithHttpInfo(string serialNumber);
        /// <summary>
        /// Returns the named file's content as a Stream instead of a deserialized model.
        /// </summary>
        Stream AnalyticsHashUserIdFilenameGet(string hashUserId, string filename);
        ApiResponse<Stream> AnalyticsHashUserIdFilenameGetWithHttpInfo(string hashUserId, string filename);
        /// <summary>
        /// Exchanges a hashed user id and serial number for a token.
        /// </summary>
        PostAnalyticsResponse AnalyticsPost(PostAnalyticsParam postAnalyticsParam);
        ApiResponse<PostAnalyticsResponse> AnalyticsPostWithHttpInfo(PostAnalyticsParam postAnalyticsParam);
        /// <summary>
        /// Uploads a log file stream and returns its log_formatter value.
        /// </summary>
        PostAnalyticsValidateLogFileResponse AnalyticsValidateLogFilePost(Stream attachment);
        ApiResponse<PostAnalyticsValidateLogFileResponse> AnalyticsValidateLogFilePostWithHttpInfo(Stream attachment);
    }

    /// <summary>Asynchronous calls of the analytics API.</summary>
    public interface IAnalyticsApiAsync
    {
        /// <summary>
        /// The async forms mirror the synchronous ones and take a token that can cancel the
        /// request.
        /// </summary>
        Task<PostAnalyticsDeviceInstanceIdResponse> AnalyticsDeviceInstanceIdPostAsync(PostAnalyticsDeviceInstanceIdParam postAnalyticsDeviceInstanceIdParam, CancellationToken cancellationToken = default);
        Task<ApiResponse<PostAnalyticsDeviceInstanceIdResponse>> AnalyticsDeviceInstanceIdPostWithHttpInfoAsync(PostAnalyticsDeviceInstanceIdParam postAnalyticsDeviceInstanceIdParam, CancellationToken cancellationToken = default);
        Task<GetAnalyticsHashSerialNumberResponse> AnalyticsHashSerialNumberSerialNumberGetAsync(string serialNumber, CancellationToken cancellationToken = default);
        Task<ApiResponse<GetAnalyticsHashSerialNumberResponse>> AnalyticsHashSerialNumberSerialNumberGetWithHttpInfoAsync(string serialNumber, CancellationToken cancellationToken = default);
        Task<Stream> AnalyticsHashUserIdFilenameGetAsync(string hashUserId, string filename, CancellationToken cancellationToken = default);
        Task<ApiResponse<Stream>> AnalyticsHashUserIdFilenameGetWithHttpInfoAsync(string hashUserId, string filename, CancellationToken cancellationToken = default);
        Task<PostAnalyticsResponse> AnalyticsPostAsync(PostAnalyticsParam postAnalyticsParam, CancellationToken cancellationToken = default);
        Task<ApiResponse<PostAnalyticsResponse>> AnalyticsPostWithHttpInfoAsync(PostAnalyticsParam postAnalyticsParam, CancellationToken cancellationToken = default);
        Task<PostAnalyticsValidateLogFileResponse> AnalyticsValidateLogFilePostAsync(Stream attachment, CancellationToken cancellationToken = default);
        Task<ApiResponse<PostAnalyticsValidateLogFileResponse>> AnalyticsValidateLogFilePostWithHttpInfoAsync(Stream attachment, CancellationToken cancellationToken = default);
    }

    /// <summary>The analytics API, synchronous and asynchronous.</summary>
    public interface IAnalyticsApi : IAnalyticsApiSync, IAnalyticsApiAsync
    {
    }
}
