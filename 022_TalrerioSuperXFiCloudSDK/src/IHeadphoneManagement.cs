using Talrerio.SuperXFi.CloudSDK.CloudServices;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Talrerio.SuperXFi.CloudSDK
{
    /// <summary>
    /// Every call needs a login token; the hpid lookup supersedes the id-based one.
    /// </summary>
    interface IHeadphoneManagement
    {
        Task<List<Headphone>> EnumHeadphones(string loginToken, Dictionary<string, SortingOrder> sortby = null);
        
        [Obsolete("Use GetHeadphoneDataByHpid() instead. Pass in hpid instead of id.")]
        Task<HeadphoneData> GetHeadphoneData(string loginToken, string productAuthId, string id, SamplingRate samplingRate = SamplingRate.SamplingRate48k, EQGainType eqGainType = EQGainType.EQGainEx);

        /// <summary>
        /// Fetches one compensation type only; the fallback across types is done by the caller.
        /// </summary>
        Task<HeadphoneData> GetHeadphoneDataByHpid(string loginToken, string productAuthId, string hpid, SamplingRate samplingRate = SamplingRate.SamplingRate48k, EQGainType eqGainType = EQGainType.EQGainEx);

        Task<long> GetHeadphoneUpdateStatus(string loginToken);

    }
}
