// Stand-in for the Talrerio account service (a sign-in service, not rebuilt): a small HttpListener
// server on 127.0.0.1 keeping the users and registered products it is given, answering the user and
// product paths the WebService part calls (a GET of its base address answers 200, for connectivity
// checks); a product registers only under a SKU of its catalogue, whose name and model it keeps.
// Social and SXFI sign-in and password reset are not served. Started by itself
// ("TalrerioAccountServer.exe <port>") it starts with no users and an empty catalogue and serves
// until it is stopped (Ctrl+C or killed).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;
using Newtonsoft.Json.Linq;

namespace TalrerioAccountServer
{
    public class AccountServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly Dictionary<string, string> passwords = new Dictionary<string, string>(), tokens = new Dictionary<string, string>();

        public string BaseUrl { get; }
        /// <summary>Users by email, in the shape GET /users returns them.</summary>
        public readonly Dictionary<string, JObject> Users = new Dictionary<string, JObject>();
        /// <summary>Registered products by user email.</summary>
        public readonly Dictionary<string, List<JObject>> Products = new Dictionary<string, List<JObject>>();
        /// <summary>The product catalogue that /products/mappings/{modelNumber prefix} searches.</summary>
        public readonly List<JObject> Mappings = new List<JObject>();
        public int WarrantyYears = 1;

        /// <summary>Listens on the given port, or on a free one when it is 0.</summary>
        public AccountServer(int port = 0)
        {
            var probe = new TcpListener(IPAddress.Loopback, port);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            BaseUrl = $"http://127.0.0.1:{port}/v1";
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Dispose() => listener.Close();

        static void Main(string[] args)
        {
            Console.WriteLine($"Account service at {new AccountServer(int.Parse(args[0])).BaseUrl}; Ctrl+C stops it.");
            Thread.Sleep(Timeout.Infinite);
        }

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext c;
                try { c = listener.GetContext(); } catch { return; }
                object reply;
                try { lock (Users) reply = Handle(c.Request); } catch (Exception) { reply = 500; }
                var bytes = new byte[0];
                if (reply is int status) c.Response.StatusCode = status;
                else
                {
                    c.Response.ContentType = "application/json";
                    bytes = Encoding.UTF8.GetBytes(reply.ToString());
                }
                c.Response.ContentLength64 = bytes.Length;
                c.Response.OutputStream.Write(bytes, 0, bytes.Length);
                c.Response.Close();
            }
        }

        string Login(string email)
        {
            var token = Guid.NewGuid().ToString("N");
            tokens[token] = email;
            return token;
        }

        static JObject Token(string token) => new JObject { ["token"] = token };

        /// <summary>Returns a status code or a JSON body (200).</summary>
        object Handle(HttpListenerRequest rq)
        {
            string m = rq.HttpMethod, p = rq.Url.AbsolutePath.TrimEnd('/');
            if (p.StartsWith("/v1")) p = p.Substring(3);
            NameValueCollection f = HttpUtility.ParseQueryString(rq.HasEntityBody ? new StreamReader(rq.InputStream).ReadToEnd() : "");
            string email = f["email"];
            tokens.TryGetValue(rq.Headers["x-access-token"] ?? "", out string me);

            if (m == "POST" && p == "/users")
            {
                if (string.IsNullOrEmpty(email) || Users.ContainsKey(email)) return 400;
                Users[email] = new JObject { ["email"] = email, ["firstName"] = f["firstName"], ["lastName"] = f["lastName"], ["dateOfBirth"] = f["dateOfBirth"],
                    ["country"] = f["country"], ["wantsEmail"] = bool.Parse(f["wantsEmail"] ?? "false"), ["facebookId"] = f["facebookId"], ["isGuest"] = false,
                    ["hasPassword"] = !string.IsNullOrEmpty(f["password"]) };
                passwords[email] = f["password"];
                return Token(Login(email));
            }
            if (m == "POST" && p == "/users/login")
                return email != null && Users.ContainsKey(email) && !string.IsNullOrEmpty(f["password"]) && passwords[email] == f["password"] ? Token(Login(email)) : (object)401;
            if (m == "POST" && p == "/users/checkEmailExists") return new JObject { ["emailExists"] = email != null && Users.ContainsKey(email) };
            if (m == "GET" && p.StartsWith("/products/mappings"))
            {
                string prefix = p.Substring("/products/mappings".Length).TrimStart('/');
                return new JArray(Mappings.Where(x => ((string)x["modelNumber"] ?? "").StartsWith(prefix)));
            }
            if (m == "GET" && p == "") return new JObject();
            if (me == null) return 401;
            if (m == "GET" && p == "/users") return Users[me];
            if (m == "PUT" && p == "/users")
            {
                if (email != null && email != me)
                {
                    if (Users.ContainsKey(email)) return 400;
                    Users[email] = Users[me]; passwords[email] = passwords[me]; Users.Remove(me); passwords.Remove(me);
                    if (Products.TryGetValue(me, out var owned)) { Products[email] = owned; Products.Remove(me); }
                    foreach (var t in tokens.Where(t => t.Value == me).ToList()) tokens[t.Key] = email;
                    me = email;
                }
                foreach (string key in f.AllKeys.Where(k => k != "password")) Users[me][key] = key == "wantsEmail" ? (JToken)bool.Parse(f[key]) : f[key];
                return new JObject();
            }
            if (m == "PUT" && p == "/users/password")
            {
                if (passwords[me] != f["oldPassword"] || string.IsNullOrEmpty(f["newPassword"])) return 400;
                passwords[me] = f["newPassword"];
                return new JObject();
            }
            if (m == "POST" && p == "/products/register")
            {
                string serial = f["serialNumber"];
                JObject known = Mappings.FirstOrDefault(x => (string)x["sku"] == f["sku"]);
                if (string.IsNullOrEmpty(serial) || known == null || Products.Values.Any(l => l.Any(x => (string)x["serialNumber"] == serial))) return 400;
                DateTime purchase = DateTime.Parse(f["dateOfPurchase"]), expiry = purchase.AddYears(WarrantyYears);
                if (!Products.ContainsKey(me)) Products[me] = new List<JObject>();
                Products[me].Add(new JObject { ["productID"] = f["productId"], ["sku"] = f["sku"], ["productName"] = known["productName"], ["modelNumber"] = known["modelNumber"],
                    ["masterProductID"] = f["productId"], ["serialNumber"] = serial, ["dateOfPurchase"] = purchase,
                    ["dateRegistered"] = DateTime.UtcNow.Date, ["warrantyUntil"] = expiry, ["country"] = f["country"] });
                return new JObject { ["warrantyExpiry"] = new DateTime(expiry.Ticks, DateTimeKind.Utc) };
            }
            if (m == "GET" && p == "/products/registered-products") return new JArray(Products.TryGetValue(me, out var list) ? list : new List<JObject>());
            return 404;
        }
    }
}
