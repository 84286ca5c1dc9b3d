using System;
using System.Dynamic;
using System.Linq;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using com.talrerio.AnalyticsSDK.Client;
using com.talrerio.AnalyticsSDK.Model;

namespace com.talrerio.AnalyticsSDK.Api
{
    /// <summary>
    /// Represents a collection of functions to interact with the API endpoints
    /// </summary>
    public class AnalyticsApi : IAnalyticsApi, IAnalyticsApiSync, IApiAccessor, IAnalyticsApiAsync
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AnalyticsApi"/> class
        /// using the global configuration
        /// </summary>
        public AnalyticsApi() : this((string) null) {}

        /// <summary>
        /// Until a constructor runs, the default factory returns null for every response, so
        /// nothing is thrown. All three constructors replace it with DefaultExceptionFactory.
        /// </summary>
        private ExceptionFactory _exceptionFactory = (name, response) => null;

        /// <summary>
        /// Initializes a new instance of the <see cref="AnalyticsApi"/> class
        /// </summary>
        public AnalyticsApi(String basePath)
        {
            // The global settings are merged with a configuration that carries only the base path.
            // The parameterless constructor passes a null base path here.
            this.Configuration = com.talrerio.AnalyticsSDK.Client.Configuration.MergeConfigurations(
                GlobalConfiguration.Instance,
                new com.talrerio.AnalyticsSDK.Client.Configuration { BasePath = basePath }
            );
            // The synchronous and asynchronous paths each get their own ApiClient, built from the
            // same merged base path, so they share no client state.
            this.Client = new ApiClient(this.Configuration.BasePath);
            this.AsynchronousClient = new ApiClient(this.Configuration.BasePath);
            this.ExceptionFactory = com.talrerio.AnalyticsSDK.Client.Configuration.DefaultExceptionFactory;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AnalyticsApi"/> class
        /// </summary>
        public AnalyticsApi(com.talrerio.AnalyticsSDK.Client.Configuration configuration)
        {
            // A null configuration is rejected before merging. The other constructor always builds
            // a non-null configuration itself.
            if (configuration == null) throw new ArgumentNullException("configuration");

            // The caller's configuration is merged with the global instance rather than used
            // directly, so the stored Configuration is a different object from the one passed in.
            this.Configuration = com.talrerio.AnalyticsSDK.Client.Configuration.MergeConfigurations(
                GlobalConfiguration.Instance,
                configuration
            );
            // As with the base-path constructor, separate sync and async clients are built from
            // the merged base path.
            this.Client = new ApiClient(this.Configuration.BasePath);
            this.AsynchronousClient = new ApiClient(this.Configuration.BasePath);
            this.ExceptionFactory = com.talrerio.AnalyticsSDK.Client.Configuration.DefaultExceptionFactory;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AnalyticsApi"/> class
        /// using a Configuration object and client instance.
        /// </summary>
        /// <param name="client">The client interface for synchronous API access.</param>
        /// <param name="asyncClient">The client interface for asynchronous API access.</param>
        /// <param name="configuration">The configuration object.</param>
        public AnalyticsApi(ISynchronousClient client, IAsynchronousClient asyncClient, IReadableConfiguration configuration)
        {
            if (client == null) throw new ArgumentNullException("client");
            if (asyncClient == null) throw new ArgumentNullException("asyncClient");
            if (configuration == null) throw new ArgumentNullException("configuration");

            // With injected clients, the configuration is stored exactly as given and is not
            // merged with GlobalConfiguration.Instance. Any global API keys or headers are
            // therefore not applied unless the caller included them.
            this.Client = client;
            this.AsynchronousClient = asyncClient;
            this.Configuration = configuration;
            this.ExceptionFactory = com.talrerio.AnalyticsSDK.Client.Configuration.DefaultExceptionFactory;
        }

        /// <summary>
        /// Gets the asynchronous client
        /// </summary>
        /// <value>An instance of the IAsynchronousClient</value>
        public IAsynchronousClient AsynchronousClient { get; set; }

        /// <summary>
        /// Gets the synchronous client
        /// </summary>
        /// <value>An instance of the ISynchronousClient</value>
        public ISynchronousClient Client { get; set; }

        /// <summary>
        /// Gets the base path of the API client.
        /// </summary>
        /// <value>The base path</value>
        public String GetBasePath()
        {
            // This reads the configuration's base path, not the clients'. With injected clients
            // the two can differ.
            return this.Configuration.BasePath;
        }

        /// <summary>
        /// Gets or sets the configuration object
        /// </summary>
        /// <value>An instance of the Configuration</value>
        public IReadableConfiguration Configuration { get; set; }

        /// <summary>
        /// Provides a factory method hook for the creation of exceptions.
        /// </summary>
        public ExceptionFactory ExceptionFactory
        {
            get
            {
                // Only one exception can come back from a single factory call, so a delegate with
                // several targets is rejected. The check runs on every read, not on assignment.
                // Once such a delegate is stored, every API call on this instance fails at its
                // ExceptionFactory check.
                if (_exceptionFactory != null && _exceptionFactory.GetInvocationList().Length > 1)
                {
                    throw new InvalidOperationException("Multicast delegate for ExceptionFactory is unsupported.");
                }
                return _exceptionFactory;
            }
            // Setting null is allowed and turns off response-to-exception mapping. The request
            // methods then return whatever response the client produced.
            set { _exceptionFactory = value; }
        }

        /// <summary>
        /// Add device instance Id for push notifications Add device instance Id for
        /// push notifications This endpoint will add device instance Id mapped to
        /// hashed user Id.
        /// </summary>
        /// <exception cref="com.talrerio.AnalyticsSDK.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="postAnalyticsDeviceInstanceIdParam"></param>
        /// <returns>PostAnalyticsDeviceInstanceIdResponse</returns>
        public PostAnalyticsDeviceInstanceIdResponse AnalyticsDeviceInstanceIdPost(PostAnalyticsDeviceInstanceIdParam postAnalyticsDeviceInstanceIdParam)
        {
            // Returns only the deserialized body. Status code and headers are available through
            // the WithHttpInfo variant.
            ApiResponse<PostAnalyticsDeviceInstanceIdResponse> localVarResponse = AnalyticsDeviceInstanceIdPostWithHttpInfo(postAnalyticsDeviceInstanceIdParam);
            return localVarResponse.Data;
        }

        /// <summary>
        /// Add device instance Id for push notifications Add device instance Id for
        /// push notifications This endpoint will add device instance Id mapped to
        /// hashed user Id.
        /// </summary>
        /// <exception cref="com.talrerio.AnalyticsSDK.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="postAnalyticsDeviceInstanceIdParam"></param>
        /// <returns>ApiResponse of PostAnalyticsDeviceInstanceIdResponse</returns>
        public ApiResponse<PostAnalyticsDeviceInstanceIdResponse> AnalyticsDeviceInstanceIdPostWithHttpInfo(PostAnalyticsDeviceInstanceIdParam postAnalyticsDeviceInstanceIdParam)
        {
            // verify the required parameter 'postAnalyticsDeviceInstanceIdParam' is set
            if (postAnalyticsDeviceInstanceIdParam == null)
                throw new ApiException(400, "Missing required parameter 'postAnalyticsDeviceInstanceIdParam' when calling AnalyticsApi->AnalyticsDeviceInstanceIdPost");

            // Every call builds fresh request options, so headers and parameters never carry over
            // between requests.
            RequestOptions localVarRequestOptions = new RequestOptions();

            // Two body encodings are offered. SelectHeaderContentType chooses one, and when it
            // returns null no Content-Type header is sent.
            String[] _contentTypes = new String[] {
                "application/json",
                "application/x-www-form-urlencoded"
            };
            String localVarHttpContentType = ClientUtils.SelectHeaderContentType(_contentTypes);
            if (localVarHttpContentType != null) localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarHttpContentType);

            String[] _accepts = new String[] {
                    "application/json"
                };
            String localVarHttpHeaderAccept = ClientUtils.SelectHeaderAccept(_accepts);
            if (localVarHttpHeaderAccept != null) localVarRequestOptions.HeaderParameters.Add("Accept", localVarHttpHeaderAccept);

            // The model object becomes the request body, and the chosen content type decides how
            // the client encodes it.
            localVarRequestOptions.Data = postAnalyticsDeviceInstanceIdParam;

            // authentication (ApiKeyHeader) required
            if (!String.IsNullOrEmpty(this.Configuration.GetApiKeyWithPrefix("x-access-clientid")))
            {
                // The client-id key is read from configuration on every call, so changing it takes
                // effect on the next request. When it is null or empty the header is left out and
                // the request is still sent.
                localVarRequestOptions.HeaderParameters.Add("x-access-clientid", this.Configuration.GetApiKeyWithPrefix("x-access-clientid"));
            }

            // make the HTTP request
            var localVarResponse = this.Client.Post<PostAnalyticsDeviceInstanceIdResponse>("/analytics/deviceInstanceId", localVarRequestOptions, this.Configuration);

            // The property getter runs again for the call below, so the multicast check happens
            // twice per request.
            if (ExceptionFactory != null)
            {
                // The operation name lets the factory tell endpoints apart. A null result means
                // the response counts as success and is returned.
                Exception exception = ExceptionFactory("AnalyticsDeviceInstanceIdPost", localVarResponse);
                if (exception != null) throw exception;
            }

            return localVarResponse;
        }

        /// <summary>
        /// Add device instance Id for push notifications Add device instance Id for
        /// push notifications This endpoint will add device instance Id mapped to
        /// hashed user Id.
        /// </summary>
        /// <exception cref="com.talrerio.AnalyticsSDK.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="postAnalyticsDeviceInstanceIdParam"></param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of PostAnalyticsDeviceInstanceIdResponse</returns>
        public async System.Threading.Tasks.Task<PostAnalyticsDeviceInstanceIdResponse> AnalyticsDeviceInstanceIdPostAsync(PostAnalyticsDeviceInstanceIdParam postAnalyticsDeviceInstanceIdParam, System.Threading.CancellationToken cancellationToken = default)
        {
            // ConfigureAwait(false) keeps the continuation off the caller's synchronization
            // context, which avoids deadlocks when callers block on the task.
            ApiResponse<PostAnalyticsDeviceInstanceIdResponse> localVarResponse = await AnalyticsDeviceInstanceIdPostWithHttpInfoAsync(postAnalyticsDeviceInstanceIdParam, cancellationToken).ConfigureAwait(false);
            return localVarResponse.Data;

        }

        /// <summary>
        /// Add device instance Id for push notifications Add device instance Id for
        /// push notifications This endpoint will add device instance Id mapped to
        /// hashed user Id.
        /// </summary>
        /// <exception cref="com.talrerio.AnalyticsSDK.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="postAnalyticsDeviceInstanceIdParam"></param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of ApiResponse (PostAnalyticsDeviceInstanceIdResponse)</returns>
        public async System.Threading.Tasks.Task<ApiResponse<PostAnalyticsDeviceInstanceIdResponse>> AnalyticsDeviceInstanceIdPostWithHttpInfoAsync(PostAnalyticsDeviceInstanceIdParam postAnalyticsDeviceInstanceIdParam, System.Threading.CancellationToken cancellationToken = default)
        {
            // verify the required parameter 'postAnalyticsDeviceInstanceIdParam' is set
            if (postAnalyticsDeviceInstanceIdParam == null)
                throw new ApiException(400, "Missing required parameter 'postAnalyticsDeviceInstanceIdParam' when calling AnalyticsApi->AnalyticsDeviceInstanceIdPost");

            // This mirrors the synchronous version. Keep the two in step when changing headers,
            // path or authentication.
            RequestOptions localVarRequestOptions = new RequestOptions();

            String[] _contentTypes = new String[] {
                "application/json",
                "application/x-www-form-urlencoded"
            };
            String localVarHttpContentType = ClientUtils.SelectHeaderContentType(_contentTypes);
            if (localVarHttpContentType != null) localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarHttpContentType);

            String[] _accepts = new String[] {
                    "application/json"
                };
            String localVarHttpHeaderAccept = ClientUtils.SelectHeaderAccept(_accepts);
            if (localVarHttpHeaderAccept != null) localVarRequestOptions.HeaderParameters.Add("Accept", localVarHttpHeaderAccept);

            localVarRequestOptions.Data = postAnalyticsDeviceInstanceIdParam;

            // authentication (ApiKeyHeader) required
            if (!String.IsNullOrEmpty(this.Configuration.GetApiKeyWithPrefix("x-access-clientid")))
            {
                localVarRequestOptions.HeaderParameters.Add("x-access-clientid", this.Configuration.GetApiKeyWithPrefix("x-access-clientid"));
            }

            // make the HTTP request

            var localVarResponse = await this.AsynchronousClient.PostAsync<PostAnalyticsDeviceInstanceIdResponse>("/analytics/deviceInstanceId", localVarRequestOptions, this.Configuration, cancellationToken).ConfigureAwait(false);

            if (ExceptionFactory != null)
            {
                Exception exception = ExceptionFactory("AnalyticsDeviceInstanceIdPost", localVarResponse);
                if (exception != null) throw exception;
            }

            return localVarResponse;
        }

        /// <summary>
        /// Hashed Serial number for device. Hashed Serial number for device. This
        /// endpoint will return hashed serial number of device.
        /// </summary>
        /// <exception cref="com.talrerio.AnalyticsSDK.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="serialNumber">serial number of device.</param>
        /// <returns>GetAnalyticsHashSerialNumberResponse</returns>
        public GetAnalyticsHashSerialNumberResponse AnalyticsHashSerialNumberSerialNumberGet(string serialNumber)
        {
            // A null serial number throws ApiException with status 400 before any request is made.
            // An empty string passes the check and is sent as an empty path segment.
            ApiResponse<GetAnalyticsHashSerialNumberResponse> localVarResponse = AnalyticsHashSerialNumberSerialNumberGetWithHttpInfo(serialNumber);
            return localVarResponse.Data;
        }

        /// <summary>
        /// Hashed Serial number for device. Hashed Serial number for device. This
        /// endpoint will return hashed serial number of device.
        /// </summary>
        /// <exception cref="com.talrerio.AnalyticsSDK.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="serialNumber">serial number of device.</param>
        /// <returns>ApiResponse of GetAnalyticsHashSerialNumberResponse</returns>
        public ApiResponse<GetAnalyticsHashSerialNumberResponse> AnalyticsHashSerialNumberSerialNumberGetWithHttpInfo(string serialNumber)
        {
            // verify the required parameter 'serialNumber' is set
            if (serialNumber == null)
                throw new ApiException(400, "Missing required parameter 'serialNumber' when calling AnalyticsApi->AnalyticsHashSerialNumberSerialNumberGet");

            RequestOptions localVarRequestOptions = new RequestOptions();

            // With an empty list there is no body type for a GET. The null check below then keeps
            // Content-Type off the request.
            String[] _contentTypes = new String[] {
            };
            String localVarHttpContentType = ClientUtils.SelectHeaderContentType(_contentTypes);
            if (localVarHttpContentType != null) localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarHttpContentType);

            String[] _accepts = new String[] {
                    "application/json"
                };
            String localVarHttpHeaderAccept = ClientUtils.SelectHeaderAccept(_accepts);
            if (localVarHttpHeaderAccept != null) localVarRequestOptions.HeaderParameters.Add("Accept", localVarHttpHeaderAccept);

            // The key "serial_number" must match the {serial_number} placeholder in the path
            // passed to Get, or the placeholder is not filled.
            localVarRequestOptions.PathParameters.Add("serial_number", ClientUtils.ParameterToString(serialNumber)); // path parameter

            // authentication (ApiKeyHeader) required
            if (!String.IsNullOrEmpty(this.Configuration.GetApiKeyWithPrefix("x-access-clientid")))
            {
                localVarRequestOptions.HeaderParameters.Add("x-access-clientid", this.Configuration.GetApiKeyWithPrefix("x-access-clientid"));
            }

            // make the HTTP request
            var localVarResponse = this.Client.Get<GetAnalyticsHashSerialNumberResponse>("/analytics/hashSerialNumber/{serial_number}", localVarRequestOptions, this.Configuration);

            // The factory also sees GET responses, so status-based failures surface here rather
            // than as a null Data.
            if (ExceptionFactory != null)
            {
                Exception exception = ExceptionFactory("AnalyticsHashSerialNumberSerialNumberGet", localVarResponse);
                if (exception != null) throw exception;
            }

            return localVarResponse;
        }

        /// <summary>
        /// Hashed Serial number for device. Hashed Serial number for device. This
        /// endpoint will return hashed serial number of device.
        /// </summary>
        /// <exception cref="com.talrerio.AnalyticsSDK.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="serialNumber">serial number of device.</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of GetAnalyticsHashSerialNumberResponse</returns>
        public async System.Threading.Tasks.Task<GetAnalyticsHashSerialNumberResponse> AnalyticsHashSerialNumberSerialNumberGetAsync(string serialNumber, System.Threading.CancellationToken cancellationToken = default)
        {
            ApiResponse<GetAnalyticsHashSerialNumberResponse> localVarResponse = await AnalyticsHashSerialNumberSerialNumberGetWithHttpInfoAsync(serialNumber, cancellationToken).ConfigureAwait(false);
            return localVarResponse.Data;

        }

        /// <summary>
        /// Hashed Serial number for device. Hashed Serial number for device. This
        /// endpoint will return hashed serial number of device.
        /// </summary>
        /// <exception cref="com.talrerio.AnalyticsSDK.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="serialNumber">serial number of device.</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of ApiResponse (GetAnalyticsHashSerialNumberResponse)</returns>
        public async System.Threading.Tasks.Task<ApiResponse<GetAnalyticsHashSerialNumberResponse>> AnalyticsHashSerialNumberSerialNumberGetWithHttpInfoAsync(string serialNumber, System.Threading.CancellationToken cancellationToken = default)
        {
            // verify the required parameter 'serialNumber' is set
            if (serialNumber == null)
                throw new ApiException(400, "Missing required parameter 'serialNumber' when calling AnalyticsApi->AnalyticsHashSerialNumberSerialNumberGet");

            // This mirrors the synchronous serial-number lookup and must stay in step with it.
            RequestOptions localVarRequestOptions = new RequestOptions();

            String[] _contentTypes = new String[] {
            };
            String localVarHttpContentType = ClientUtils.SelectHeaderContentType(_contentTypes);
            if (localVarHttpContentType != null) localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarHttpContentType);

            String[] _accepts = new String[] {
                    "application/json"
                };
            String localVarHttpHeaderAccept = ClientUtils.SelectHeaderAccept(_accepts);
            if (localVarHttpHeaderAccept != null) localVarRequestOptions.HeaderParameters.Add("Accept", localVarHttpHeaderAccept);

            // The placeholder name must match the async request path as well.
            localVarRequestOptions.PathParameters.Add("serial_number", ClientUtils.ParameterToString(serialNumber)); // path parameter

            // authentication (ApiKeyHeader) required
            if (!String.IsNullOrEmpty(this.Configuration.GetApiKeyWithPrefix("x-access-clientid")))
            {
                localVarRequestOptions.HeaderParameters.Add("x-access-clientid", this.Configuration.GetApiKeyWithPrefix("x-access-clientid"));
            }

            // make the HTTP request

            var localVarResponse = await this.AsynchronousClient.GetAsync<GetAnalyticsHashSerialNumberResponse>("/analytics/hashSerialNumber/{serial_number}", localVarRequestOptions, this.Configuration, cancellationToken).ConfigureAwait(false);

            if (ExceptionFactory != null)
            {
                Exception exception = ExceptionFactory("AnalyticsHashSerialNumberSerialNumberGet", localVarResponse);
                if (exception != null) throw exception;
            }

            return localVarResponse;
        }

        /// <summary>
        /// Download file by generated url from favourite API Download file by
        /// generated url from favourite API
        /// </summary>
        /// <exception cref="com.talrerio.AnalyticsSDK.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="hashUserId">hash userid</param>
        /// <param name="filename">filename</param>
        /// <returns>System.IO.Stream</returns>
        public System.IO.Stream AnalyticsHashUserIdFilenameGet(string hashUserId, string filename)
        {
            // The returned stream holds the downloaded file body. The caller owns it and should
            // dispose it.
            ApiResponse<System.IO.Stream> localVarResponse = AnalyticsHashUserIdFilenameGetWithHttpInfo(hashUserId, filename);
            return localVarResponse.Data;
        }

        /// <summary>
        /// Download file by generated url from favourite API Download file by
        /// generated url from favourite API
        /// </summary>
        /// <exception cref="com.talrerio.AnalyticsSDK.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="hashUserId">hash userid</param>
        /// <param name="filename">filename</param>
        /// <returns>ApiResponse of System.IO.Stream</returns>
        public ApiResponse<System.IO.Stream> AnalyticsHashUserIdFilenameGetWithHttpInfo(string hashUserId, string filename)
        {
            // verify the required parameter 'hashUserId' is set
            if (hashUserId == null)
                throw new ApiException(400, "Missing required parameter 'hashUserId' when calling AnalyticsApi->AnalyticsHashUserIdFilenameGet");
            // verify the required parameter 'filename' is set
            if (filename == null)
                throw new ApiException(400, "Missing required parameter 'filename' when calling AnalyticsApi->AnalyticsHashUserIdFilenameGet");

            // Both hashUserId and filename are checked for null only, and each check throws a 400
            // ApiException before anything is sent.
            RequestOptions localVarRequestOptions = new RequestOptions();

            String[] _contentTypes = new String[] {
            };
            String localVarHttpContentType = ClientUtils.SelectHeaderContentType(_contentTypes);
            if (localVarHttpContentType != null) localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarHttpContentType);

            // Binary is listed first so the file body is preferred. JSON stays acceptable, since
            // the endpoint can answer with it.
            String[] _accepts = new String[] {
                    "application/octet-stream",
                    "application/json"
                };
            String localVarHttpHeaderAccept = ClientUtils.SelectHeaderAccept(_accepts);
            if (localVarHttpHeaderAccept != null) localVarRequestOptions.HeaderParameters.Add("Accept", localVarHttpHeaderAccept);

            // Both keys must match the {hash_user_id} and {filename} placeholders.
            // ParameterToString converts each value before it is placed in the path.
            localVarRequestOptions.PathParameters.Add("hash_user_id", ClientUtils.ParameterToString(hashUserId)); // path parameter
            localVarRequestOptions.PathParameters.Add("filename", ClientUtils.ParameterToString(filename)); // path parameter

            // authentication (ApiKeyHeader) required
            if (!String.IsNullOrEmpty(this.Configuration.GetApiKeyWithPrefix("x-access-clientid")))
            {
                localVarRequestOptions.HeaderParameters.Add("x-access-clientid", this.Configuration.GetApiKeyWithPrefix("x-access-clientid"));
            }

            // make the HTTP request
            var localVarResponse = this.Client.Get<System.IO.Stream>("/analytics/{hash_user_id}/{filename}", localVarRequestOptions, this.Configuration);

            if (ExceptionFactory != null)
            {
                Exception exception = ExceptionFactory("AnalyticsHashUserIdFilenameGet", localVarResponse);
                if (exception != null) throw exception;
            }

            return localVarResponse;
        }

        /// <summary>
        /// Download file by generated url from favourite API Download file by
        /// generated url from favourite API
        /// </summary>
        /// <exception cref="com.talrerio.AnalyticsSDK.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="hashUserId">hash userid</param>
        /// <param name="filename">filename</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of System.IO.Stream</returns>
        public async System.Threading.Tasks.Task<System.IO.Stream> AnalyticsHashUserIdFilenameGetAsync(string hashUserId, string filename, System.Threading.CancellationToken cancellationToken = default)
        {
            // The stream from the async path is owned by the caller too.
            ApiResponse<System.IO.Stream> localVarResponse = await AnalyticsHashUserIdFilenameGetWithHttpInfoAsync(hashUserId, filename, cancellationToken).ConfigureAwait(false);
            return localVarResponse.Data;

        }

        /// <summary>
        /// Download file by generated url from favourite API Download file by
        /// generated url from favourite API
        /// </summary>
        /// <exception cref="com.talrerio.AnalyticsSDK.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="hashUserId">hash userid</param>
        /// <param name="filename">filename</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of ApiResponse (System.IO.Stream)</returns>
        public async System.Threading.Tasks.Task<ApiResponse<System.IO.Stream>> AnalyticsHashUserIdFilenameGetWithHttpInfoAsync(string hashUserId, string filename, System.Threading.CancellationToken cancellationToken = default)
        {
            // verify the required parameter 'hashUserId' is set
            if (hashUserId == null)
                throw new ApiException(400, "Missing required parameter 'hashUserId' when calling AnalyticsApi->AnalyticsHashUserIdFilenameGet");
            // verify the required parameter 'filename' is set
            if (filename == null)
                throw new ApiException(400, "Missing required parameter 'filename' when calling AnalyticsApi->AnalyticsHashUserIdFilenameGet");

            // This mirrors the synchronous download and must stay in step with it.
            RequestOptions localVarRequestOptions = new RequestOptions();

            String[] _contentTypes = new String[] {
            };
            String localVarHttpContentType = ClientUtils.SelectHeaderContentType(_contentTypes);
            if (localVarHttpContentType != null) localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarHttpContentType);

            String[] _accepts = new String[] {
                    "application/octet-stream",
                    "application/json"
                };
            String localVarHttpHeaderAccept = ClientUtils.SelectHeaderAccept(_accepts);
            if (localVarHttpHeaderAccept != null) localVarRequestOptions.HeaderParameters.Add("Accept", localVarHttpHeaderAccept);

            // The placeholder names must match the async path string exactly.
            localVarRequestOptions.PathParameters.Add("hash_user_id", ClientUtils.ParameterToString(hashUserId)); // path parameter
            localVarRequestOptions.PathParameters.Add("filename", ClientUtils.ParameterToString(filename)); // path parameter

            // authentication (ApiKeyHeader) required
            if (!String.IsNullOrEmpty(this.Configuration.GetApiKeyWithPrefix("x-access-clientid")))
            {
                localVarRequestOptions.HeaderParameters.Add("x-access-clientid", this.Configuration.GetApiKeyWithPrefix("x-access-clientid"));
            }

            // make the HTTP request

            var localVarResponse = await this.AsynchronousClient.GetAsync<System.IO.Stream>("/analytics/{hash_user_id}/{filename}", localVarRequestOptions, this.Configuration, cancellationToken).ConfigureAwait(false);

            if (ExceptionFactory != null)
            {
                Exception exception = ExceptionFactory("AnalyticsHashUserIdFilenameGet", localVarResponse);
                if (exception != null) throw exception;
            }

            return localVarResponse;
        }

        /// <summary>
        /// Auth token generation Auth token generation This endpoint will validate
        /// hash userid and device serial number.
        /// </summary>
        /// <exception cref="com.talrerio.AnalyticsSDK.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="postAnalyticsParam"></param>
        /// <returns>PostAnalyticsResponse</returns>
        public PostAnalyticsResponse AnalyticsPost(PostAnalyticsParam postAnalyticsParam)
        {
            // This is the only endpoint that sends the access token as well as the client id.
            ApiResponse<PostAnalyticsResponse> localVarResponse = AnalyticsPostWithHttpInfo(postAnalyticsParam);
            return localVarResponse.Data;
        }

        /// <summary>
        /// Auth token generation Auth token generation This endpoint will validate
        /// hash userid and device serial number.
        /// </summary>
        /// <exception cref="com.talrerio.AnalyticsSDK.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="postAnalyticsParam"></param>
        /// <returns>ApiResponse of PostAnalyticsResponse</returns>
        public ApiResponse<PostAnalyticsResponse> AnalyticsPostWithHttpInfo(PostAnalyticsParam postAnalyticsParam)
        {
            // verify the required parameter 'postAnalyticsParam' is set
            if (postAnalyticsParam == null)
                throw new ApiException(400, "Missing required parameter 'postAnalyticsParam' when calling AnalyticsApi->AnalyticsPost");

            // The body is the PostAnalyticsParam model, and as elsewhere a null argument fails
            // with a 400 ApiException before any request.
            RequestOptions localVarRequestOptions = new RequestOptions();

            String[] _contentTypes = new String[] {
                "application/json",
                "application/x-www-form-urlencoded"
            };
            String localVarHttpContentType = ClientUtils.SelectHeaderContentType(_contentTypes);
            if (localVarHttpContentType != null) localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarHttpContentType);

            String[] _accepts = new String[] {
                    "application/json"
                };
            String localVarHttpHeaderAccept = ClientUtils.SelectHeaderAccept(_accepts);
            if (localVarHttpHeaderAccept != null) localVarRequestOptions.HeaderParameters.Add("Accept", localVarHttpHeaderAccept);

            localVarRequestOptions.Data = postAnalyticsParam;

            // authentication (ApiKeyHeaderToken, ApiKeyHeader) required
            if (!String.IsNullOrEmpty(this.Configuration.GetApiKeyWithPrefix("x-access-token")))
            {
                // Each key is added only when configured. A missing token does not stop the
                // request, and the server sees only the client id.
                localVarRequestOptions.HeaderParameters.Add("x-access-token", this.Configuration.GetApiKeyWithPrefix("x-access-token"));
            }
            // Header order has no effect. The two keys are independent and either one can be
            // absent.
            if (!String.IsNullOrEmpty(this.Configuration.GetApiKeyWithPrefix("x-access-clientid")))
            {
                localVarRequestOptions.HeaderParameters.Add("x-access-clientid", this.Configuration.GetApiKeyWithPrefix("x-access-clientid"));
            }

            // make the HTTP request
            var localVarResponse = this.Client.Post<PostAnalyticsResponse>("/analytics", localVarRequestOptions, this.Configuration);

            if (ExceptionFactory != null)
            {
                Exception exception = ExceptionFactory("AnalyticsPost", localVarResponse);
                if (exception != null) throw exception;
            }

            return localVarResponse;
        }

        /// <summary>
        /// Auth token generation Auth token generation This endpoint will validate
        /// hash userid and device serial number.
        /// </summary>
        /// <exception cref="com.talrerio.AnalyticsSDK.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="postAnalyticsParam"></param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of PostAnalyticsResponse</returns>
        public async System.Threading.Tasks.Task<PostAnalyticsResponse> AnalyticsPostAsync(PostAnalyticsParam postAnalyticsParam, System.Threading.CancellationToken cancellationToken = default)
        {
            // The async token request returns only the body, like the synchronous form.
            ApiResponse<PostAnalyticsResponse> localVarResponse = await AnalyticsPostWithHttpInfoAsync(postAnalyticsParam, cancellationToken).ConfigureAwait(false);
            return localVarResponse.Data;

        }

        /// <summary>
        /// Auth token generation Auth token generation This endpoint will validate
        /// hash userid and device serial number.
        /// </summary>
        /// <exception cref="com.talrerio.AnalyticsSDK.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="postAnalyticsParam"></param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of ApiResponse (PostAnalyticsResponse)</returns>
        public async System.Threading.Tasks.Task<ApiResponse<PostAnalyticsResponse>> AnalyticsPostWithHttpInfoAsync(PostAnalyticsParam postAnalyticsParam, System.Threading.CancellationToken cancellationToken = default)
        {
            // verify the required parameter 'postAnalyticsParam' is set
            if (postAnalyticsParam == null)
                throw new ApiException(400, "Missing required parameter 'postAnalyticsParam' when calling AnalyticsApi->AnalyticsPost");

            // This mirrors the synchronous token request, including both authentication headers.
            RequestOptions localVarRequestOptions = new RequestOptions();

            String[] _contentTypes = new String[] {
                "application/json",
                "application/x-www-form-urlencoded"
            };
            String localVarHttpContentType = ClientUtils.SelectHeaderContentType(_contentTypes);
            if (localVarHttpContentType != null) localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarHttpContentType);

            String[] _accepts = new String[] {
                    "application/json"
                };
            String localVarHttpHeaderAccept = ClientUtils.SelectHeaderAccept(_accepts);
            if (localVarHttpHeaderAccept != null) localVarRequestOptions.HeaderParameters.Add("Accept", localVarHttpHeaderAccept);

            localVarRequestOptions.Data = postAnalyticsParam;

            // authentication (ApiKeyHeaderToken, ApiKeyHeader) required
            if (!String.IsNullOrEmpty(this.Configuration.GetApiKeyWithPrefix("x-access-token")))
            {
                // The token header is optional here in the same way.
                localVarRequestOptions.HeaderParameters.Add("x-access-token", this.Configuration.GetApiKeyWithPrefix("x-access-token"));
            }
            if (!String.IsNullOrEmpty(this.Configuration.GetApiKeyWithPrefix("x-access-clientid")))
            {
                localVarRequestOptions.HeaderParameters.Add("x-access-clientid", this.Configuration.GetApiKeyWithPrefix("x-access-clientid"));
            }

            // make the HTTP request

            var localVarResponse = await this.AsynchronousClient.PostAsync<PostAnalyticsResponse>("/analytics", localVarRequestOptions, this.Configuration, cancellationToken).ConfigureAwait(false);

            if (ExceptionFactory != null)
            {
                Exception exception = ExceptionFactory("AnalyticsPost", localVarResponse);
                if (exception != null) throw exception;
            }

            return localVarResponse;
        }

        /// <summary>
        /// Log File Validation Log File Validation This endpoint to validate log and
        /// return log formatter.
        /// </summary>
        /// <exception cref="com.talrerio.AnalyticsSDK.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="attachment">attachment</param>
        /// <returns>PostAnalyticsValidateLogFileResponse</returns>
        public PostAnalyticsValidateLogFileResponse AnalyticsValidateLogFilePost(System.IO.Stream attachment)
        {
            // The stream is read to build the upload. This method does not dispose it, so the
            // caller still owns it.
            ApiResponse<PostAnalyticsValidateLogFileResponse> localVarResponse = AnalyticsValidateLogFilePostWithHttpInfo(attachment);
            return localVarResponse.Data;
        }

        /// <summary>
        /// Log File Validation Log File Validation This endpoint to validate log and
        /// return log formatter.
        /// </summary>
        /// <exception cref="com.talrerio.AnalyticsSDK.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="attachment">attachment</param>
        /// <returns>ApiResponse of PostAnalyticsValidateLogFileResponse</returns>
        public ApiResponse<PostAnalyticsValidateLogFileResponse> AnalyticsValidateLogFilePostWithHttpInfo(System.IO.Stream attachment)
        {
            // verify the required parameter 'attachment' is set
            if (attachment == null)
                throw new ApiException(400, "Missing required parameter 'attachment' when calling AnalyticsApi->AnalyticsValidateLogFilePost");

            // The null check covers the stream reference only. An empty or already-read stream is
            // still uploaded as-is.
            RequestOptions localVarRequestOptions = new RequestOptions();

            // Multipart is the only type offered, so the file goes as a form part, not as a raw
            // body.
            String[] _contentTypes = new String[] {
                "multipart/form-data"
            };
            String localVarHttpContentType = ClientUtils.SelectHeaderContentType(_contentTypes);
            if (localVarHttpContentType != null) localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarHttpContentType);

            String[] _accepts = new String[] {
                    "application/json"
                };
            String localVarHttpHeaderAccept = ClientUtils.SelectHeaderAccept(_accepts);
            if (localVarHttpHeaderAccept != null) localVarRequestOptions.HeaderParameters.Add("Accept", localVarHttpHeaderAccept);

            // The part name "attachment" is the form field name the upload uses. The stream's
            // current position affects what gets sent.
            localVarRequestOptions.FileParameters.Add("attachment", attachment);

            // authentication (ApiKeyHeader) required
            if (!String.IsNullOrEmpty(this.Configuration.GetApiKeyWithPrefix("x-access-clientid")))
            {
                localVarRequestOptions.HeaderParameters.Add("x-access-clientid", this.Configuration.GetApiKeyWithPrefix("x-access-clientid"));
            }

            // make the HTTP request
            var localVarResponse = this.Client.Post<PostAnalyticsValidateLogFileResponse>("/analytics/validateLogFile", localVarRequestOptions, this.Configuration);

            // A failed validation surfaces through the factory like any other error status.
            if (ExceptionFactory != null)
            {
                Exception exception = ExceptionFactory("AnalyticsValidateLogFilePost", localVarResponse);
                if (exception != null) throw exception;
            }

            return localVarResponse;
        }

        /// <summary>
        /// Log File Validation Log File Validation This endpoint to validate log and
        /// return log formatter.
        /// </summary>
        /// <exception cref="com.talrerio.AnalyticsSDK.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="attachment">attachment</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of PostAnalyticsValidateLogFileResponse</returns>
        public async System.Threading.Tasks.Task<PostAnalyticsValidateLogFileResponse> AnalyticsValidateLogFilePostAsync(System.IO.Stream attachment, System.Threading.CancellationToken cancellationToken = default)
        {
            // As with the synchronous upload, the caller keeps ownership of the stream.
            ApiResponse<PostAnalyticsValidateLogFileResponse> localVarResponse = await AnalyticsValidateLogFilePostWithHttpInfoAsync(attachment, cancellationToken).ConfigureAwait(false);
            return localVarResponse.Data;

        }

        /// <summary>
        /// Log File Validation Log File Validation This endpoint to validate log and
        /// return log formatter.
        /// </summary>
        /// <exception cref="com.talrerio.AnalyticsSDK.Client.ApiException">Thrown when fails to make API call</exception>
        /// <param name="attachment">attachment</param>
        /// <param name="cancellationToken">Cancellation Token to cancel the request.</param>
        /// <returns>Task of ApiResponse (PostAnalyticsValidateLogFileResponse)</returns>
        public async System.Threading.Tasks.Task<ApiResponse<PostAnalyticsValidateLogFileResponse>> AnalyticsValidateLogFilePostWithHttpInfoAsync(System.IO.Stream attachment, System.Threading.CancellationToken cancellationToken = default)
        {
            // verify the required parameter 'attachment' is set
            if (attachment == null)
                throw new ApiException(400, "Missing required parameter 'attachment' when calling AnalyticsApi->AnalyticsValidateLogFilePost");

            // This mirrors the synchronous upload and must stay in step with it.
            RequestOptions localVarRequestOptions = new RequestOptions();

            String[] _contentTypes = new String[] {
                "multipart/form-data"
            };
            String localVarHttpContentType = ClientUtils.SelectHeaderContentType(_contentTypes);
            if (localVarHttpContentType != null) localVarRequestOptions.HeaderParameters.Add("Content-Type", localVarHttpContentType);

            String[] _accepts = new String[] {
                    "application/json"
                };
            String localVarHttpHeaderAccept = ClientUtils.SelectHeaderAccept(_accepts);
            if (localVarHttpHeaderAccept != null) localVarRequestOptions.HeaderParameters.Add("Accept", localVarHttpHeaderAccept);

            // The stream is attached under the same form field name as in the synchronous version.
            localVarRequestOptions.FileParameters.Add("attachment", attachment);

            // authentication (ApiKeyHeader) required
            if (!String.IsNullOrEmpty(this.Configuration.GetApiKeyWithPrefix("x-access-clientid")))
            {
                localVarRequestOptions.HeaderParameters.Add("x-access-clientid", this.Configuration.GetApiKeyWithPrefix("x-access-clientid"));
            }

            // make the HTTP request

            var localVarResponse = await this.AsynchronousClient.PostAsync<PostAnalyticsValidateLogFileResponse>("/analytics/validateLogFile", localVarRequestOptions, this.Configuration, cancellationToken).ConfigureAwait(false);

            if (ExceptionFactory != null)
            {
                Exception exception = ExceptionFactory("AnalyticsValidateLogFilePost", localVarResponse);
                if (exception != null) throw exception;
            }

            return localVarResponse;
        }

    }
}
