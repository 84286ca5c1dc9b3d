using System.Configuration;

namespace Talrerio.SuperXFi.CloudSDK
{
    /// <summary>
    /// Gateway address of the cloud service, read from the host's appSettings key
    /// "SuperXFiCloudGatewayUrl" or set by the host before a SuperXFiCloud is made. Left empty,
    /// the debug flag picks the staging or production gateway.
    /// </summary>
    public static class CloudSettings
    {
        public static string GatewayUrl { get; set; } = ConfigurationManager.AppSettings["SuperXFiCloudGatewayUrl"];
    }
}
