/*
 * Wraps the cloud service's head-profile-cluster endpoints over RestSharp. One call reads the
 * first cluster id from a listing, one downloads a room-response blob along with its content key,
 * and one batch-queries update metadata for several cluster ids. Each method resolves the base URL
 * from the login token and builds a fresh RestClient. It sends the app token as x-appid and the
 * login token as x-auth, and passes the response to ThrowIfError before reading it. The nested
 * json classes mirror the listing's JSON shape for the deserializer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RestSharp;

namespace Talrerio.SuperXFi.CloudSDK.CloudServices
{
    internal class HeadProfileClusterManagement : ManagementBase, IHeadProfileClusterManagement
    {
        public const string HEAD_PROFILE_CLUSTERS_PATH = "/headprofileclusters";

        public const string HEAD_PROFILE_CLUSTERS_BY_ID_PATH = HEAD_PROFILE_CLUSTERS_PATH + "/{idenum}";
        public const string PRED_VERSION_PARAM = "predVer";

        public const string RRDATA_PATH = "/headprofileclusters/rr/{id}";

        public const string HEAD_PROFILE_CLUSTERS_UPDATE_PATH = "/headprofileclusters/updatedat";

        public HeadProfileClusterManagement(string appAccessToken, bool debugMode = false, int debugLogLevel = 0) : base(appAccessToken, debugMode, debugLogLevel)
        {
        }

        /// <summary>
        /// Returns the id of the cluster at index 0, or null when the body has no results, an empty
        /// cluster list, or a first entry without an id; the demo parameter is added only for demo
        /// accounts.
        /// </summary>
        public async Task<string> GetGlobalMedianID(string loginToken, string productId, bool bDemo)
        {
            var client = new RestClient(await GetBaseUrlAsync(loginToken));

            var request = new RestRequest(HeadProfileClusterManagement.HEAD_PROFILE_CLUSTERS_PATH, Method.GET);
            request.AddHeader("x-appid", AccessToken);
            request.AddHeader("x-auth", loginToken);

            //demo account or not
            if (bDemo)
                request.AddParameter("demo", "1");
            request.AddQueryParameter("index", "0");
            client.Get(request);

            var response = await client.ExecuteTaskAsync(request);
            this.ThrowIfError(response, "GetGlobalMedianID");


            // The request is untyped, so the body is deserialized here, and the null checks below
            // guard each level of jsonRes, results and headprofileclusters.
            jsonRes json = new RestSharp.Serialization.Json.JsonDeserializer().Deserialize<jsonRes>(response);
            if (json != null && json.results != null && json.results.headprofileclusters != null && json.results.headprofileclusters.Count > 0
                && json.results.headprofileclusters[0].id != null)
            {
                return json.results.headprofileclusters[0].id;
            }
            else
                return null;
        }

        /// <summary>
        /// masterRRID defaults to rrid, so a call with only rrid "r1" yields RRData("r1", "r1",
        /// bytes, key).
        /// </summary>
        public async Task<RRData> GetRoomResponseData(string loginToken, string rrid, string productId, string masterRRID = null)
        {
            var client = new RestClient(await GetBaseUrlAsync(loginToken));
            var request = new RestRequest(RRDATA_PATH, Method.GET);
            request.AddHeader("x-appid", this.AccessToken);
            request.AddHeader("x-auth", loginToken);
            request.AddHeader("x-product-auth-id", productId);
            request.AddHeader("Accept", OCTET_STREAM);
            request.AddParameter("id", rrid, ParameterType.UrlSegment);

            var response = await client.ExecuteTaskAsync(request);
            this.ThrowIfError(response, "GetRoomResponseData");

            // A reply that is not an octet stream, such as a JSON body, yields null instead of
            // being wrapped as data; an empty rrid or a missing body also yields null below.
            if (response.ContentType != OCTET_STREAM)
            {
                return null;
            }

            // The key header is matched case-insensitively; the key is null when the header is
            // absent.
            var key = response.Headers.FirstOrDefault(header => header.Name.Equals("x-content-key", StringComparison.OrdinalIgnoreCase))?.Value as string;
            if (!string.IsNullOrEmpty(rrid) && response.RawBytes != null)
            {
                if (masterRRID == null)
                    masterRRID = rrid;
                return new RRData(masterRRID, rrid, response.RawBytes, key);
            }

            return null;
        }

        public async Task<Dictionary<string, HeadProfileInfo>> GetHeadProfileClustersUpdateInfo(string loginToken, params string[] ids)
        {
            var client = new RestClient(await GetBaseUrlAsync(loginToken));

            var request = new RestRequest(HeadProfileClusterManagement.HEAD_PROFILE_CLUSTERS_UPDATE_PATH, Method.GET);
            request.AddHeader("x-appid", AccessToken);
            request.AddHeader("x-auth", loginToken);

            // Joins ids with commas, so {"a","b","c"} becomes "a,b,c"; Aggregate without a seed
            // throws InvalidOperationException when ids is empty.
            request.AddQueryParameter("ids", ids.Aggregate((e1, e2) => e1 + "," + e2));

            var response = await client.ExecuteTaskAsync<HeadProfileClustersUpdatedAtResult>(request);
            this.ThrowIfError(response, "GetHeadProfileClustersUpdateInfo");

            Dictionary<string, HeadProfileInfo> result = new Dictionary<string, HeadProfileInfo>();
            // A null Data or StatusInfo short-circuits the chain and returns an empty dictionary;
            // Add throws ArgumentException if two clusters share an Id.
            response.Data?.StatusInfo?.HeadProfileClusters.ForEach(cluster =>
            {
                result.Add(cluster.Id, new HeadProfileInfo()
                {
                    Id = cluster.Id,
                    MasterRRVersion = cluster.MrrVer,
                    RRGen = cluster.RrGen,
                    UpdatedAt = cluster.UpdatedAt
                });
            });

            return result;
        }

        //json convert classes

        public class jsonHeadProfileClusters
        {
            /// <summary>
            /// Lowercase names match the JSON keys the deserializer binds by name; only id is read
            /// in this file.
            /// </summary>
            public string id { get; set; }
            public string headVer { get; set; }
            public string predVer { get; set; }
            public string index { get; set; }
            public string file { get; set; }
            public long createdAt { get; set; }
            public long updatedAt { get; set; }
            public string mrrVer { get; set; }
            public string rrGen { get; set; }
        }

        public class jsonResult
        {
            public List<jsonHeadProfileClusters> headprofileclusters { get; set; }
        }

        public class jsonRes
        {
            public jsonResult results { get; set; }
        }
    }
}
