/*
 * Uploads one debug log record to the analytics endpoint, and defines an exception type that
 * carries the HTTP status code of a failed SDK request.
 */
using System;
using System.Threading.Tasks;
using RestSharp;

namespace Talrerio.SuperXFi.CloudSDK.CloudServices
{
	internal class AppDebugLog : ManagementBase, IAppDebugLog
	{
		public AppDebugLog(string appAccessToken, bool debugMode = false, int debugLogLevel = 0) : base(appAccessToken, debugMode, debugLogLevel)
		{

		}
		
		const string ADD_APP_DEBUG_LOG_PATH = "/appdebuglogs/";
		public async Task<string> AddAppDebugLog(string sLoginToken, string logId, string logIdx, string app, string appVer, string device, string devOS, string devOSVer, string data, string info)
		{
			// The login token only selects the analytics base URL; unlike the app-data calls, the
			// request carries just the x-appid header.
			var client = new RestClient(await GetBaseAnalyticsUrlAsync(sLoginToken));
			var request = new RestRequest(ADD_APP_DEBUG_LOG_PATH, Method.POST);
			request.AddHeader("x-appid", AccessToken);
			// Anonymous-type members take the parameter names, so the JSON keys are logId, logIdx,
			// app, appVer and so on.
			request.AddJsonBody(new
			{
				logId,
				logIdx,
				app,
				appVer,
				device,
				devOS,
				devOSVer,
				data,
				info
			});
			IRestResponse<string> response = await client.ExecuteTaskAsync<string>(request);
			ThrowIfError(response, nameof(AddAppDebugLog));
			// Returns the raw body text rather than the deserialized Data.
			return response.Content;
		}
	}

	public class CloudSDKRequestException : Exception
	{
		/// <summary>
		/// Public field holding the HTTP status that accompanies the message.
		/// </summary>
		public System.Net.HttpStatusCode StatusCode;

        public CloudSDKRequestException(string message,System.Net.HttpStatusCode statusCode)
            : base(message)
        {
			StatusCode = statusCode;
        }
	}
}
