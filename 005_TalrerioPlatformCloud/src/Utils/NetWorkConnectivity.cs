using System;
using System.Configuration;
using System.Net;

namespace Talrerio.Platform.Cloud.Utils
{
    public static class NetWorkConnectivity
    {
        /// <summary>
        /// Connectivity means only that an HTTP response came back from this address. The host's
        /// appSettings key "TalrerioConnectivityCheckUrl", or the host itself, can point it elsewhere.
        /// </summary>
        public static string Server = ConfigurationManager.AppSettings["TalrerioConnectivityCheckUrl"] ?? "https://api.service.example/";

        /// <summary>
        /// 测试是否能连通API服务器
        /// </summary>
        /// <returns></returns>
        public static bool IsNetWorkConnected()
        {
            // WebRequest.Create is outside the try block, so an invalid address would throw to the
            // caller.
            WebRequest hRequest = WebRequest.Create(Server);
            try
            {
                // GetResponse throws on 4xx and 5xx statuses as well as network failure, so an
                // error status also reports false.
                hRequest.GetResponse().Close();
                hRequest = null;
                return true;
            }
            catch (Exception)
            {
                hRequest = null;
                return false;
            }
            
        }
    }
}
