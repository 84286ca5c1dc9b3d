/*
 * Reads and writes key-value app data on the cloud service over REST, for the app identified by
 * the access token handed to the base class. Every method builds a new RestClient from the base
 * URL that GetBaseUrlAsync resolves for the login token. It sends the app token as x-appid and the
 * login token under the x-auth header. The response goes to ThrowIfError before any of its Data is
 * read. Per-user entries live under /appdata/user/{key}, with a separate status endpoint for
 * totals. The supported-devices list is one fixed shared key, read through two variants of the
 * same GET.
 */
using System;
using System.Threading.Tasks;
using RestSharp;

namespace Talrerio.SuperXFi.CloudSDK.CloudServices
{
	internal class AppDataManagement : ManagementBase, IAppDataManagement
	{
		public AppDataManagement(string appAccessToken, bool debugMode = false, int debugLogLevel = 0) : base(appAccessToken, debugMode, debugLogLevel)
		{
		}

		const string SHARED_USER_DATA_STATUS_PATH = "/appdata/user/status";
		/// <summary>
		/// {key} is a RestSharp placeholder filled by the UrlSegment parameter each per-user method
		/// adds, so key "prefs" becomes /appdata/user/prefs.
		/// </summary>
		const string SHARED_USER_DATA_PATH = "/appdata/user/{key}";
		const string SHARED_DATA = "/appdata/{key}";
		/// <summary>
		/// Const order inside the class does not matter, so this resolves to
		/// /appdata/SXFIAPP_SUPPORTED_DEVICES.
		/// </summary>
		const string SHARED_DATA_SUPPORTEDDEVICES_PATH = "/appdata/" + SUPPORTED_DEVICES_KEY;
		const string SUPPORTED_DEVICES_KEY = "SXFIAPP_SUPPORTED_DEVICES";

		public async Task<string> GetSupportedDevicesAsEncryptedData(string sLoginToken)
		{
			var client = new RestClient(await GetBaseUrlAsync(sLoginToken));
			var request = new RestRequest(SHARED_DATA_SUPPORTEDDEVICES_PATH, Method.GET);
			request.AddHeader("x-appid", AccessToken);
			request.AddHeader(AuthResultKey.AuthResultKeyLogin, sLoginToken);
			// With the default parameter type on a GET, RestSharp sends this as a query value, so
			// the key appears both in the path and as ?key=.
			request.AddParameter("key", SUPPORTED_DEVICES_KEY);
			IRestResponse<SharedUserDataResult> response = await client.ExecuteTaskAsync<SharedUserDataResult>(request);
			ThrowIfError(response, nameof(GetSupportedDevicesAsEncryptedData));
			// Yields null when the response has no Data or no SharedUserDataInfo; the string is
			// returned as received, with no decryption here.
			return response.Data?.SharedUserDataInfo?.AppData.DataStr;
		}

		public async Task<long> GetSupportedDeviceUpdateTime(string sLoginToken)
		{
			var client = new RestClient(await GetBaseUrlAsync(sLoginToken));
			var request = new RestRequest(SHARED_DATA_SUPPORTEDDEVICES_PATH, Method.GET);
			request.AddHeader("x-appid", AccessToken);
			request.AddHeader(AuthResultKey.AuthResultKeyLogin, sLoginToken);
			request.AddParameter("key", SUPPORTED_DEVICES_KEY);
			// The same request as GetSupportedDevicesAsEncryptedData plus updatedAt=1; only the
			// UpdatedAt field of the reply is used.
			request.AddQueryParameter("updatedAt", "1");
			IRestResponse<SharedUserDataResult> response = await client.ExecuteTaskAsync<SharedUserDataResult>(request);
			ThrowIfError(response, nameof(GetSupportedDeviceUpdateTime));
			return (long)response.Data?.SharedUserDataInfo?.AppData.UpdatedAt;
		}

		public async Task DeleteSharedUserData(string loginToken, string key)
		{
			var client = new RestClient(await GetBaseUrlAsync(loginToken));
			var request = new RestRequest(SHARED_USER_DATA_PATH, Method.DELETE);
			request.AddHeader("x-appid", AccessToken);
			request.AddHeader(AuthResultKey.AuthResultKeyLogin, loginToken);
			request.AddParameter("key", key, ParameterType.UrlSegment);
			// The response is untyped because only the status matters; there is no payload to
			// return.
			IRestResponse response = await client.ExecuteTaskAsync(request);
			ThrowIfError(response, nameof(DeleteSharedUserData));
		}

		public async Task<SharedUserDataStatus> GetSharedUserDataStatus(string loginToken)
		{
			var client = new RestClient(await GetBaseUrlAsync(loginToken));
			var request = new RestRequest(SHARED_USER_DATA_STATUS_PATH, Method.GET);
			request.AddHeader("x-appid", AccessToken);
			request.AddHeader(AuthResultKey.AuthResultKeyLogin, loginToken);
			IRestResponse<SharedUserDataStatusResult> response = await client.ExecuteTaskAsync<SharedUserDataStatusResult>(request);
			ThrowIfError(response, nameof(GetSharedUserDataStatus));

			// Null-conditional access returns null instead of throwing when the body lacks the
			// result wrapper.
			var data = response.Data?.SharedUserDataStatusResultInfo?.Status;
			return data;
		}

		public async Task<SharedUserData> GetSharedUserData(string loginToken, string key, string updatedAt = null)
		{
			var client = new RestClient(await GetBaseUrlAsync(loginToken));
			var request = new RestRequest(SHARED_USER_DATA_PATH, Method.GET);
			request.AddHeader("x-appid", AccessToken);
			request.AddHeader(AuthResultKey.AuthResultKeyLogin, loginToken);
			request.AddParameter("key", key, ParameterType.UrlSegment);

			// The query parameter is sent only when a value is given, and the string is passed
			// through unchanged.
			if (updatedAt != null)
			{
				request.AddQueryParameter("updatedAt", updatedAt);
			}

			IRestResponse<SharedUserDataResult> response = await client.ExecuteTaskAsync<SharedUserDataResult>(request);
			ThrowIfError(response, nameof(GetSharedUserData));

			var data = response.Data?.SharedUserDataInfo?.AppData;
			return data;
		}

		public async Task SetSharedUserData(string loginToken, string key, string value)
		{
			var client = new RestClient(await GetBaseUrlAsync(loginToken));
			var request = new RestRequest(SHARED_USER_DATA_PATH, Method.PUT);
			request.AddHeader("x-appid", AccessToken);
			request.AddHeader(AuthResultKey.AuthResultKeyLogin, loginToken);
			request.AddParameter("key", key, ParameterType.UrlSegment);
			string sJsonContent = value;
			// The value is wrapped as a JSON string property, so JSON text is sent escaped: value
			// {"a":1} becomes {"value":"{\"a\":1}"}.
			request.AddJsonBody(new
			{
				value = sJsonContent
			});
			IRestResponse response = await client.ExecuteTaskAsync(request);
			ThrowIfError(response, nameof(SetSharedUserData));
		}
	}
}
