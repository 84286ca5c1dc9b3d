/*
 * Internal contract for app-level data: it returns the supported-device list and its update time,
 * and reads, writes and deletes per-user shared data addressed by a string key.
 */
using System.Threading.Tasks;

using RestSharp;
using RestSharp.Serialization.Json;


namespace Talrerio.SuperXFi.CloudSDK.CloudServices
{
    internal interface IAppDataManagement
    {
        Task<long> GetSupportedDeviceUpdateTime(string sLoginToken);

        Task<string> GetSupportedDevicesAsEncryptedData(string sLoginToken);

        Task DeleteSharedUserData(string loginToken, string key);
        Task<SharedUserDataStatus> GetSharedUserDataStatus(string loginToken);
        Task<SharedUserData> GetSharedUserData(string loginToken, string key, string updatedAt = null);
        Task SetSharedUserData(string loginToken, string key, string value);
    }
}
