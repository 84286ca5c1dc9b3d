/*
 * Internal contract for posting one debug-log entry, identified by log ID and index plus app and
 * device details, returning a string.
 */
using System.Threading.Tasks;

using RestSharp;
using RestSharp.Serialization.Json;


namespace Talrerio.SuperXFi.CloudSDK.CloudServices
{
    internal interface IAppDebugLog
    {
        Task<string> AddAppDebugLog(
            string sLoginToken, string logId, string logIdx
            , string app, string appVer, string device, string devOS, string devOSVer
            , string data, string info
            );
    }
}
