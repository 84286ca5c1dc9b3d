using System;
using System.Net;

namespace Talrerio.Platform.Cloud.Utils
{
    public static class NetWorkConnectivity
    {
        /// <summary>
        /// Connectivity means only that an HTTP response came back from this address, the API
        /// server's address from the web service settings.
        /// </summary>
        private static string SERVER => Talrerio.Platform.WebService.Utility.Server;

        /// <summary>
        /// 测试是否能连通API服务器
        /// </summary>
        /// <returns></returns>
        public static bool IsNetWorkConnected()
        {
            // WebRequest.Create is outside the try block, so an invalid address would throw to the
            // caller.
            WebRequest hRequest = WebRequest.Create(SERVER);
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
