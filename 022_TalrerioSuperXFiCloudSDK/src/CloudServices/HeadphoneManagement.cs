/*
 * Fetches headphone information from the cloud service. It gets a per-headphone binary profile for
 * a chosen sampling rate and EQ gain type, the time of the last catalogue update, and the
 * optionally sorted headphone list. Each method resolves the base URL from the login token, builds
 * a fresh RestClient, sets the x-appid and x-auth headers, and passes the response to ThrowIfError
 * before reading it. The two data methods share one flow and differ only in route and identifier:
 * the obsolete one addresses a headphone by id, while the other addresses it by hpid under
 * /headphones/hpid.
 */
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Talrerio.SuperXFi.CloudSDK.CloudServices
{
    internal class HeadphoneManagement : ManagementBase, IHeadphoneManagement
    {
        private const string HEADPHONES_PATH = "/headphones";
        private const string HEADPHONES_STATUS_PATH = "/headphones/status";

        /// <summary>
        /// {id}, {comp} and {type} are URL segments filled from the identifier, the converted EQ
        /// gain type and the converted sampling rate.
        /// </summary>
        private const string HEADPHONE_DATA_PATH = "/headphones/{id}/{comp}/{type}";
        private const string HEADPHONE_DATA_BY_HPID_PATH = "/headphones/hpid/{id}/{comp}/{type}";

        public HeadphoneManagement(string appAccessToken, bool debugMode = false, int debugLogLevel = 0) : base(appAccessToken, debugMode, debugLogLevel)
        {
        }

        [Obsolete("Use GetHeadphoneDataByHpid() instead. Pass in hpid instead of id.")]
        public async Task<HeadphoneData> GetHeadphoneData(string loginToken, string productAuthId, string id, SamplingRate samplingRate = SamplingRate.SamplingRate48k, EQGainType eqGainType = EQGainType.EQGainEx)
        {
            var client = new RestClient(await GetBaseUrlAsync(loginToken));
            var request = new RestRequest(HEADPHONE_DATA_PATH, Method.GET);
            request.AddHeader("x-appid", this.AccessToken);
            request.AddHeader("x-auth", loginToken);
            request.AddHeader("x-product-auth-id", productAuthId);
            request.AddHeader("Accept", OCTET_STREAM);
            request.AddParameter("id", id, ParameterType.UrlSegment);
            request.AddParameter("comp", Types.ConvertEQGain(eqGainType), ParameterType.UrlSegment);
            request.AddParameter("type", Types.ConvertSamplingRate(samplingRate), ParameterType.UrlSegment);

            var response = await client.ExecuteTaskAsync(request);
            this.ThrowIfError(response, "GetHeadphoneData");

            if (response.ContentType != OCTET_STREAM)
            {
                return null;
            }

            var key = response.Headers.FirstOrDefault(header => header.Name.Equals("x-content-key", StringComparison.OrdinalIgnoreCase))?.Value as string;
            if (!string.IsNullOrEmpty(id) && response.RawBytes != null)
            {
                return new HeadphoneData(id, response.RawBytes, key);
            }

            return null;
        }

        /// <summary>
        /// Same flow as GetHeadphoneData, but routed through /headphones/hpid/{id}, so the service
        /// looks the headphone up by hpid; the result carries hpid as its identifier.
        /// </summary>
        public async Task<HeadphoneData> GetHeadphoneDataByHpid(string loginToken, string productAuthId, string hpid, SamplingRate samplingRate = SamplingRate.SamplingRate48k, EQGainType eqGainType = EQGainType.EQGainEx)
        {
            var client = new RestClient(await GetBaseUrlAsync(loginToken));
            var request = new RestRequest(HEADPHONE_DATA_BY_HPID_PATH, Method.GET);
            request.AddHeader("x-appid", this.AccessToken);
            request.AddHeader("x-auth", loginToken);
            request.AddHeader("x-product-auth-id", productAuthId);
            request.AddHeader("Accept", OCTET_STREAM);
            request.AddParameter("id", hpid, ParameterType.UrlSegment);
            request.AddParameter("comp", Types.ConvertEQGain(eqGainType), ParameterType.UrlSegment);
            request.AddParameter("type", Types.ConvertSamplingRate(samplingRate), ParameterType.UrlSegment);

            var response = await client.ExecuteTaskAsync(request);
            this.ThrowIfError(response, "GetHeadphoneDataByHpid");

            // A reply of another content type, such as a JSON error body, returns null rather than
            // being treated as profile bytes.
            if (response.ContentType != OCTET_STREAM)
            {
                return null;
            }

            var key = response.Headers.FirstOrDefault(header => header.Name.Equals("x-content-key", StringComparison.OrdinalIgnoreCase))?.Value as string;
            if (!string.IsNullOrEmpty(hpid) && response.RawBytes != null)
            {
                return new HeadphoneData(hpid, response.RawBytes, key);
            }

            return null;
        }

        /// <summary>
        /// Reads StatusInfo.Status.LastUpdated from the typed status response with no null checks,
        /// so a body missing any of these levels raises NullReferenceException.
        /// </summary>
        public async Task<long> GetHeadphoneUpdateStatus(string loginToken)
        {
            var client = new RestClient(await GetBaseUrlAsync(loginToken));
            var request = new RestRequest(HEADPHONES_STATUS_PATH, Method.GET);
            request.AddHeader("x-appid", this.AccessToken);
            request.AddHeader("x-auth", loginToken);

            var response = await client.ExecuteTaskAsync<HeadphoneStatusResult>(request);
            this.ThrowIfError(response, "GetHeadphoneUpdateStatus");

            return response.Data.StatusInfo.Status.LastUpdated;
        }

        public async Task<List<Headphone>> EnumHeadphones(string loginToken, Dictionary<string, SortingOrder> sortby = null)
        {
            var client = new RestClient(await GetBaseUrlAsync(loginToken));
            var request = new RestRequest(HEADPHONES_PATH, Method.GET);
            request.AddHeader("x-appid", this.AccessToken);
            request.AddHeader("x-auth", loginToken);

            if (sortby != null)
            {
                // format is - key:value 
                // multiple entries is delinated by comma
                var sortQuery = sortby.Select(kvp => kvp.Key + ":" + (int)kvp.Value).Aggregate((s1, s2) => s1 + "," + s2);
                request.AddParameter("sortBy", sortQuery, ParameterType.QueryString);
            }

            var response = await client.ExecuteTaskAsync<HeadphoneResult>(request);
            this.ThrowIfError(response, "EnumHeadphones");

            // The typed HeadphoneResult nests the list under Headphones.Headphones; only that
            // inner list is returned.
            return response.Data.Headphones.Headphones;
        }
    }
}
