/*
 * Runs the OAuth authorization-code sign-in through the system browser. A loopback HTTP listener
 * on a free port receives Google's redirect, and the returned state is checked against a random
 * value made for this call. The code is then posted to the token endpoint. Each call handles one
 * redirect, and the listener is closed on every path.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using log4net;

namespace ZalnoBex.UI.Framework.Utils
{
    /// <summary>
    /// Google sign-in for a desktop app: the browser shows Google's consent page, which redirects
    /// back to a listener on this machine; the code it carries is exchanged for the token JSON
    /// (access_token, id_token, ...). Null when the sign-in fails or is refused.
    /// </summary>
    public static class GoogleLoginHelper
    {
        private static readonly ILog Logger = LogManager.GetLogger(typeof(GoogleLoginHelper));
        private const string AuthorizationEndpoint = "https://accounts.google.com/o/oauth2/v2/auth";
        private const string TokenEndpoint = "https://oauth2.googleapis.com/token";

        public static async Task<string> Login(string clientId, string clientSecret)
        {
            var portListener = new TcpListener(IPAddress.Loopback, 0);
            portListener.Start();
            string redirectUri = string.Format("http://127.0.0.1:{0}/", ((IPEndPoint)portListener.LocalEndpoint).Port);
            portListener.Stop();

            var listener = new HttpListener();
            listener.Prefixes.Add(redirectUri);
            try
            {
                listener.Start();
                // A fresh value is made for each sign-in, and a redirect carrying any other state
                // is refused.
                string state = Guid.NewGuid().ToString("N");
                Process.Start(AuthorizationEndpoint + "?response_type=code&scope=openid%20email%20profile&redirect_uri="
                    + Uri.EscapeDataString(redirectUri) + "&client_id=" + Uri.EscapeDataString(clientId ?? "") + "&state=" + state);

                // Only the first request to reach the listener is handled, whatever it contains.
                HttpListenerContext context = await listener.GetContextAsync();
                string code = context.Request.QueryString["code"];
                bool accepted = code != null && context.Request.QueryString["state"] == state;
                // The browser gets the closing page whether or not the redirect was accepted, and
                // before the token request is made.
                byte[] page = Encoding.UTF8.GetBytes("<html><body>You can close this window and return to the app.</body></html>");
                context.Response.ContentType = "text/html";
                context.Response.OutputStream.Write(page, 0, page.Length);
                context.Response.Close();
                if (!accepted)
                {
                    return null;
                }

                using (var client = new HttpClient())
                {
                    var response = await client.PostAsync(TokenEndpoint, new FormUrlEncodedContent(new Dictionary<string, string>
                    {
                        { "code", code },
                        { "client_id", clientId },
                        { "client_secret", clientSecret },
                        { "redirect_uri", redirectUri },
                        { "grant_type", "authorization_code" }
                    }));
                    // On success the token JSON is returned as raw text, unparsed. An error status
                    // from the token endpoint gives null.
                    return response.IsSuccessStatusCode ? await response.Content.ReadAsStringAsync() : null;
                }
            }
            catch (Exception e)
            {
                // Failures are logged and turned into null rather than thrown, such as a listener
                // that cannot start or a network error.
                Logger.Error("Google sign-in failed", e);
                return null;
            }
            finally
            {
                listener.Close();
            }
        }
    }
}
