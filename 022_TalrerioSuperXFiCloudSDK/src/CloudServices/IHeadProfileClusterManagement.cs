/*
 * Internal contract for room-response and head-profile-cluster queries. Because
 * GetHeadProfileClustersUpdateInfo takes params, callers may pass any number of ID strings,
 * including none.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using RestSharp;
using RestSharp.Serialization.Json;


namespace Talrerio.SuperXFi.CloudSDK.CloudServices
{
    internal interface IHeadProfileClusterManagement
    {
        Task<RRData> GetRoomResponseData(String loginToken, String rrid, String productId, String masterRRID = null);
        Task<string> GetGlobalMedianID(string loginToken, string productId, bool bDemo);
        Task<Dictionary<string, HeadProfileInfo>> GetHeadProfileClustersUpdateInfo(string loginToken, params string[] ids);
    }
}
