using Newtonsoft.Json;

namespace com.talrerio.AnalyticsSDK.Model
{
    /// <summary>Body of the auth token request: hashed user id and device serial number.</summary>
    public class PostAnalyticsParam
    {
        [JsonProperty("hash_user_id")] public string HashUserId { get; set; }
        [JsonProperty("serial_number")] public string SerialNumber { get; set; }
    }

    public class PostAnalyticsResponse
    {
        [JsonProperty("token")] public string Token { get; set; }
    }

    /// <summary>Body of the push-notification registration: device instance id mapped to the hashed user id.</summary>
    public class PostAnalyticsDeviceInstanceIdParam
    {
        [JsonProperty("hash_user_id")] public string HashUserId { get; set; }
        [JsonProperty("device_instance_id")] public string DeviceInstanceId { get; set; }
    }

    public class PostAnalyticsDeviceInstanceIdResponse
    {
        [JsonProperty("hash_user_id")] public string HashUserId { get; set; }
        [JsonProperty("device_instance_id")] public string DeviceInstanceId { get; set; }
    }

    public class PostAnalyticsValidateLogFileResponse
    {
        [JsonProperty("log_formatter")] public string LogFormatter { get; set; }
    }

    public class GetAnalyticsHashSerialNumberResponse
    {
        [JsonProperty("hash_serial_number")] public string HashSerialNumber { get; set; }
    }
}
