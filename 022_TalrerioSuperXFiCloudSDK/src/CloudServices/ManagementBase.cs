/*
 * Resolves the service base URLs and turns REST responses into exceptions, as a base class for the
 * cloud management clients. The constructor fixes the gateway root and the app access token.
 * GetBaseUrlAsync and GetBaseAnalyticsUrlAsync ask that gateway for the resource or analytics URL
 * on their first call, then keep the answer in a field for later calls. Every gateway call passes
 * its response to ThrowIfError, which traces details when logging is on and throws
 * CloudSDKRequestException on any transport failure or non-2xx status.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

using System.Net;
using RestSharp;
using System.Diagnostics;

namespace Talrerio.SuperXFi.CloudSDK.CloudServices
{
	/// <summary>
	/// Instances are not shared between threads by any code here; the two cached URL fields are
	/// plain fields read and written without locking.
	/// </summary>
	internal class ManagementBase
	{
		/// <summary>
		/// Cached result of the user-token lookup; stays null until GetBaseUrlAsync succeeds once.
		/// </summary>
		private string baseResourceUrl;
		/// <summary>
		/// Cached analytics URL, filled by whichever lookup the first GetBaseAnalyticsUrlAsync call
		/// chooses.
		/// </summary>
		private string baseAnalyticsUrl;

		/// <summary>
		/// Gateway root chosen once in the constructor; every request in this class builds a new
		/// RestClient against it.
		/// </summary>
		protected string BASE_GATEWAY_URL;

		protected const string OCTET_STREAM = "application/octet-stream";
		protected const string CONTENT_TYPE = "multipart/form-data";

		/// <summary>
		/// Path of the lookup that needs a user login token in the x-auth header; it serves both
		/// the resource and the analytics URLs.
		/// </summary>
		private const string RESOURCE_USER_URL_PATH = "/urls/me/base";
		/// <summary>
		/// Path of the lookup that needs only the app id header, used for the analytics URL when no
		/// user token is given.
		/// </summary>
		protected const string RESOURCE_URL_PATH = "/urls/base";

		
		/// <summary>
		/// The token only matters on the first call: once a URL is cached, later calls return it
		/// whatever token they pass. An empty result is not cached, so the next call asks the
		/// gateway again.
		/// </summary>
		internal async Task<string> GetBaseUrlAsync(string token)
		{
			if (string.IsNullOrEmpty(this.baseResourceUrl))
			{
				this.baseResourceUrl = await GetResourceUrlByUserToken(token);
			}

			return this.baseResourceUrl;
		}

		/// <summary>
		/// An empty or null token selects the app-only lookup; a non-empty token selects the user
		/// lookup. The first successful result is kept, so a later call with a different kind of
		/// token still gets the earlier URL.
		/// </summary>
		internal async Task<string> GetBaseAnalyticsUrlAsync(string token)
		{
			if (string.IsNullOrEmpty(this.baseAnalyticsUrl))
			{
				if (string.IsNullOrEmpty(token))
				{
					this.baseAnalyticsUrl = await GetAnalyticsUrl();
				}
				else
				{
					this.baseAnalyticsUrl = await GetAnalyticsUrlByUserToken(token);
				}
			}

			return this.baseAnalyticsUrl;
		}


		/// <summary>
		/// Set from the constructor's debugMode; in this class it only affects which gateway is
		/// chosen.
		/// </summary>
		protected bool debug;
		/// <summary>
		/// Read by ThrowIfError, where only zero versus non-zero matters.
		/// </summary>
		protected int DEBUG_LOG_LEVEL;



		/// <summary>
		/// Sent as the x-appid header on every gateway request made here.
		/// </summary>
		protected string AccessToken { get; private set; }

		/// <summary>
		/// CloudSettings.GatewayUrl, when set, is the gateway; otherwise debugMode only chooses the
		/// staging or production gateway. Any non-zero debugLogLevel turns on all tracing in
		/// ThrowIfError.
		/// </summary>
		public ManagementBase(string appAccessToken, bool debugMode, int debugLogLevel)
		{
            DEBUG_LOG_LEVEL = debugLogLevel;

			debug = debugMode;

			// CloudSettings.GatewayUrl is read only here, so changing it later does not move an
			// existing instance to another gateway.
			if (!string.IsNullOrEmpty(CloudSettings.GatewayUrl))
			{
				BASE_GATEWAY_URL = CloudSettings.GatewayUrl;
			}
			else if (debug)
			{
				BASE_GATEWAY_URL = "https://api-gateway-staging.audio-service.example/v1";
			}
			else
			{
				BASE_GATEWAY_URL = "https://api-gateway.audio-service.example/v1";
			}

			AccessToken = appAccessToken;
		}

		/// <summary>
		/// Fetches the URL set for the logged-in user and returns the entry under the "resource"
		/// key. ThrowIfError runs before Data is read, so a failed or non-2xx response throws
		/// instead of reaching the lookup.
		/// </summary>
		private async Task<string> GetResourceUrlByUserToken(string loginToken)
		{
			var client = new RestClient(BASE_GATEWAY_URL);
			var request = new RestRequest(RESOURCE_USER_URL_PATH, Method.GET);

			request.AddHeader("x-appid", AccessToken);
			request.AddHeader("x-auth", loginToken);

			var response = await client.ExecuteTaskAsync<ResourceUrlResult>(request);

			ThrowIfError(response, "GetResourceUrlByUserToken");
			// The other entries in the returned URL map are ignored here; the "analytics" entry of
			// the same lookup is read by GetAnalyticsUrlByUserToken.
			return response.Data.ResourceUrlInfo.Urls["resource"];
		}

		/// <summary>
		/// App-level lookup with no user credential, reached only when GetBaseAnalyticsUrlAsync
		/// gets an empty token.
		/// </summary>
		private async Task<string> GetAnalyticsUrl()
		{
			var client = new RestClient(BASE_GATEWAY_URL);
			var request = new RestRequest(RESOURCE_URL_PATH, Method.GET);

			request.AddHeader("x-appid", AccessToken);
			
			var response = await client.ExecuteTaskAsync<ResourceUrlResult>(request);

			ThrowIfError(response, "GetAnalyticsUrl");
			return response.Data.ResourceUrlInfo.Urls["analytics"];
		}

		/// <summary>
		/// Same request as GetResourceUrlByUserToken, but it reads the "analytics" entry, so a user
		/// lookup for both URLs costs two gateway calls.
		/// </summary>
		private async Task<string> GetAnalyticsUrlByUserToken(string loginToken)
		{
			var client = new RestClient(BASE_GATEWAY_URL);
			var request = new RestRequest(RESOURCE_USER_URL_PATH, Method.GET);

			request.AddHeader("x-appid", AccessToken);
			request.AddHeader("x-auth", loginToken);

			var response = await client.ExecuteTaskAsync<ResourceUrlResult>(request);

			ThrowIfError(response, "GetAnalyticsUrlByUserToken");
			return response.Data.ResourceUrlInfo.Urls["analytics"];
		}


		/// <summary>
		/// Callers here pass their own name explicitly; when the argument is omitted, the compiler
		/// supplies the calling member's name. The caller name only labels the trace and picks how
		/// the body is printed. Whether the method throws depends on ResponseStatus and StatusCode
		/// alone.
		/// </summary>
		public void ThrowIfError(IRestResponse response, [CallerMemberName] string caller = "")
		{
			if (DEBUG_LOG_LEVEL != 0)
			{
				// Trace-only block; nothing in it affects whether an exception is thrown.
				string RequestResource = response.Request.Resource;
				string sAmznRequestId = "";
				// If the header is missing, FirstOrDefault yields null and reading Value throws.
				// The catch leaves the id as an empty string, and this one also traces the
				// exception.
				try
				{ sAmznRequestId = response.Headers.FirstOrDefault(h => h.Name.Equals("x-amzn-requestid", StringComparison.OrdinalIgnoreCase)).Value as string; }
				catch (Exception e)
				{
					Trace.WriteLine("LK: [Cloud] Setting sAmznRequestId");
					Trace.WriteLine("LK: [Cloud] [Exception] Setting sAmznRequestId => " + e);
				}

				// The rate-limit headers use the same pattern without tracing a failure. If a
				// header is absent, or its value is not a string, the trace line just shows an
				// empty or null field.
				string Rlimit = "";
				try
				{ Rlimit = response.Headers.FirstOrDefault(h => h.Name.Equals("x-ratelimit-limit", StringComparison.OrdinalIgnoreCase)).Value as string; }
				catch (Exception)
				{ }

				string Rremain = "";
				try
				{ Rremain = response.Headers.FirstOrDefault(h => h.Name.Equals("x-ratelimit-remaining", StringComparison.OrdinalIgnoreCase)).Value as string; }
				catch (Exception)
				{ }

				string Rreset = "";
				try
				{ Rreset = response.Headers.FirstOrDefault(h => h.Name.Equals("x-ratelimit-reset", StringComparison.OrdinalIgnoreCase)).Value as string; }
				catch (Exception)
				{ }

				string sRStatDescr = "null/empty";
				if (!string.IsNullOrEmpty(response.StatusDescription)) sRStatDescr = response.StatusDescription;

				string sRContent = "null/empty";
				if (!string.IsNullOrEmpty(response.Content)) sRContent = response.Content;

				// These three named callers get a fixed placeholder in place of the body, so
				// binary, encrypted or zipped content is never written to the trace. Any other
				// caller name prints the raw Content.
				if (caller.Equals("GetRoomResponseData")) //Use this when the response is binary
					Trace.WriteLine("LK: [Cloud] Caller: " + caller + "\n" +
					"    [Cloud] AmznRequestId: " + sAmznRequestId + "; RequestResource: " + RequestResource + "\n" +
					"    [Cloud] Rate Limit: Limit = " + Rlimit + "; Remaining = " + Rremain + "; Reset = " + Rreset + " seconds\n" +
					"    [Cloud] Check response for success/failure: ========\n" +
					"    [Cloud] [response.ResponseStatus] = " + response.ResponseStatus + "\n" +
					"    [Cloud] [response.StatusCode] = " + (int)response.StatusCode + ":" + response.StatusCode + "\n" +
					"    [Cloud] [response.StatusDescription] = " + sRStatDescr + "\n" + 
					"    [Cloud] [response.Content] = Binary or Encrypted Data");
				else if (caller.Equals("GetSupportedDevicesAsEncryptedData")) //Use this when the response is encrypted
					Trace.WriteLine("LK: [Cloud] Caller: " + caller + "\n" +
					"    [Cloud] AmznRequestId: " + sAmznRequestId + "; RequestResource: " + RequestResource + "\n" +
					"    [Cloud] Rate Limit: Limit = " + Rlimit + "; Remaining = " + Rremain + "; Reset = " + Rreset + " seconds\n" +
					"    [Cloud] Check response for success/failure: ========\n" +
					"    [Cloud] [response.ResponseStatus] = " + response.ResponseStatus + "\n" +
					"    [Cloud] [response.StatusCode] = " + (int)response.StatusCode + ":" + response.StatusCode + "\n" +
					"    [Cloud] [response.StatusDescription] = " + sRStatDescr + "\n" + 
					"    [Cloud] [response.Content] = Binary or Encrypted Data");
				else if (caller.Equals("GetProductJson")) //Use this when the response is JSON zip
					Trace.WriteLine("LK: [Cloud] Caller: " + caller + "\n" +
					"    [Cloud] AmznRequestId: " + sAmznRequestId + "; RequestResource: " + RequestResource + "\n" +
					"    [Cloud] Rate Limit: Limit = " + Rlimit + "; Remaining = " + Rremain + "; Reset = " + Rreset + " seconds\n" +
					"    [Cloud] Check response for success/failure: ========\n" +
					"    [Cloud] [response.ResponseStatus] = " + response.ResponseStatus + "\n" +
					"    [Cloud] [response.StatusCode] = " + (int)response.StatusCode + ":" + response.StatusCode + "\n" +
					"    [Cloud] [response.StatusDescription] = " + sRStatDescr + "\n" + 
					"    [Cloud] [response.Content] = Binary or Encrypted Data");
				else
					Trace.WriteLine("LK: [Cloud] Caller: " + caller + "\n" +
					"    [Cloud] AmznRequestId: " + sAmznRequestId + "; RequestResource: " + RequestResource + "\n" +
					"    [Cloud] Rate Limit: Limit = " + Rlimit + "; Remaining = " + Rremain + "; Reset = " + Rreset + " seconds\n" +
					"    [Cloud] Check response for success/failure: ========\n" +
					"    [Cloud] [response.ResponseStatus] = " + response.ResponseStatus + "\n" +
					"    [Cloud] [response.StatusCode] = " + (int)response.StatusCode + ":" + response.StatusCode + "\n" +
					"    [Cloud] [response.StatusDescription] = " + sRStatDescr + "\n" + 
					"    [Cloud] [response.Content] = " + sRContent);
			}

			// StatusCode is only checked when the HTTP exchange completed. Timeouts, aborted calls
			// and transport errors fall to the final else and throw whatever the status code is.
			if (response.ResponseStatus == ResponseStatus.Completed)
			{
				// The specific codes are tested before the general range check at the end. Each of
				// them is also outside 200–299, so moving the range test earlier would replace
				// their specific messages with the generic one.
				if (response.StatusCode == HttpStatusCode.Unauthorized)
				{
					if (DEBUG_LOG_LEVEL != 0)
					{
						Trace.WriteLine($"LK: [Cloud] [Failure] Unauthorized. The requested resource is not authorized: (ResponseStatus {(int)response.ResponseStatus}:{response.ResponseStatus}) (StatusCode {(int)response.StatusCode}:{response.StatusCode})");
					}
					throw new CloudSDKRequestException($"Unauthorized. The requested resource is not authorized: (ResponseStatus {(int)response.ResponseStatus}:{response.ResponseStatus}) (StatusCode {(int)response.StatusCode}:{response.StatusCode})", response.StatusCode);
				}
				else if (response.StatusCode == HttpStatusCode.Forbidden)
				{
					if (DEBUG_LOG_LEVEL != 0)
					{
						Trace.WriteLine($"LK: [Cloud] [Failure] Forbidden. The requested resource is not allowed: (ResponseStatus {(int)response.ResponseStatus}:{response.ResponseStatus}) (StatusCode {(int)response.StatusCode}:{response.StatusCode})");
					}
					throw new CloudSDKRequestException($"Forbidden. The requested resource is not allowed: (ResponseStatus {(int)response.ResponseStatus}:{response.ResponseStatus}) (StatusCode {(int)response.StatusCode}:{response.StatusCode})", response.StatusCode);
				}
				else if (response.StatusCode == HttpStatusCode.BadRequest)
				{
					// A 400 with a body appends that body to the exception message, so server-side
					// validation text reaches the caller. An empty body gives the same message
					// without it.
					if (!(string.IsNullOrEmpty(response.Content)))
					{
						if (DEBUG_LOG_LEVEL != 0)
						{ 
							Trace.WriteLine($"LK: [Cloud] [Failure] Bad request. One or more input parameters are missing or invalid: (ResponseStatus {(int)response.ResponseStatus}:{response.ResponseStatus}) (StatusCode {(int)response.StatusCode}:{response.StatusCode}) {response.Content}");
						}
						throw new CloudSDKRequestException($"Bad request. One or more input parameters are missing or invalid: (ResponseStatus {(int)response.ResponseStatus}:{response.ResponseStatus}) (StatusCode {(int)response.StatusCode}:{response.StatusCode}) {response.Content}", response.StatusCode);
					}
					else
					{
						if (DEBUG_LOG_LEVEL != 0)
						{ 
							Trace.WriteLine($"LK: [Cloud] [Failure] Bad request. One or more input parameters are missing or invalid: (ResponseStatus {(int)response.ResponseStatus}:{response.ResponseStatus}) (StatusCode {(int)response.StatusCode}:{response.StatusCode})");
						}
						throw new CloudSDKRequestException($"Bad request. One or more input parameters are missing or invalid: (ResponseStatus {(int)response.ResponseStatus}:{response.ResponseStatus}) (StatusCode {(int)response.StatusCode}:{response.StatusCode})", response.StatusCode);
					}
				}
				else if (response.StatusCode == HttpStatusCode.InternalServerError)
				{
					if (DEBUG_LOG_LEVEL != 0)
					{
						Trace.WriteLine($"LK: [Cloud] [Failure] General server error: (ResponseStatus {(int)response.ResponseStatus}:{response.ResponseStatus}) (StatusCode {(int)response.StatusCode}:{response.StatusCode})");
					}
					throw new CloudSDKRequestException($"General server error: (ResponseStatus {(int)response.ResponseStatus}:{response.ResponseStatus}) (StatusCode {(int)response.StatusCode}:{response.StatusCode})", response.StatusCode);
				}
				else if (response.StatusCode == HttpStatusCode.NotFound)
				{
					if (DEBUG_LOG_LEVEL != 0)
					{
						Trace.WriteLine($"LK: [Cloud] [Failure] Resource not found: (ResponseStatus {(int)response.ResponseStatus}:{response.ResponseStatus}) (StatusCode {(int)response.StatusCode}:{response.StatusCode})");
					}
					throw new CloudSDKRequestException($"Resource not found: (ResponseStatus {(int)response.ResponseStatus}:{response.ResponseStatus}) (StatusCode {(int)response.StatusCode}:{response.StatusCode})", response.StatusCode);
				}
				else if (response.StatusCode == HttpStatusCode.RequestEntityTooLarge)
				{
					if (DEBUG_LOG_LEVEL != 0)
					{
						Trace.WriteLine($"LK: [Cloud] [Failure] Request entity too large: (ResponseStatus {(int)response.ResponseStatus}:{response.ResponseStatus}) (StatusCode {(int)response.StatusCode}:{response.StatusCode})");
					}
					throw new CloudSDKRequestException($"Request entity too large: (ResponseStatus {(int)response.ResponseStatus}:{response.ResponseStatus}) (StatusCode {(int)response.StatusCode}:{response.StatusCode})", response.StatusCode);
				}
				else if (response.StatusCode < HttpStatusCode.OK || response.StatusCode >= HttpStatusCode.MultipleChoices)
				{
					if (DEBUG_LOG_LEVEL != 0)
					{
						Trace.WriteLine($"LK: [Cloud] [Failure] The request to SXFI Cloud API returned an error: (ResponseStatus {(int)response.ResponseStatus}:{response.ResponseStatus}) (StatusCode {(int)response.StatusCode}:{response.StatusCode})");
					}
					throw new CloudSDKRequestException($"The request to SXFI Cloud API returned an error: (ResponseStatus {(int)response.ResponseStatus}:{response.ResponseStatus}) (StatusCode {(int)response.StatusCode}:{response.StatusCode})", response.StatusCode);
				}
				else
				{
					if (DEBUG_LOG_LEVEL != 0)
					{
						Trace.WriteLine($"LK: [Cloud] [Success] Successful response from cloud server: (ResponseStatus {(int)response.ResponseStatus}:{response.ResponseStatus}) (StatusCode {(int)response.StatusCode}:{response.StatusCode})");
					}
				}
			}
			else
			{
				// Covers every ResponseStatus other than Completed, such as a timeout or network
				// error. The status code in the message is then usually not a real server answer.
				if (DEBUG_LOG_LEVEL != 0)
				{
					Trace.WriteLine($"LK: [Cloud] [Failure] The request to SXFI Cloud API returned an error: (ResponseStatus {(int)response.ResponseStatus}:{response.ResponseStatus}) (StatusCode {(int)response.StatusCode}:{response.StatusCode})");
				}
				throw new CloudSDKRequestException($"The request to SXFI Cloud API returned an error: (ResponseStatus {(int)response.ResponseStatus}:{response.ResponseStatus}) (StatusCode {(int)response.StatusCode}:{response.StatusCode})", response.StatusCode);
			}
		}
	}
}
