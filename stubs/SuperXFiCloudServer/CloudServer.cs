// Stand-in for the SuperXFi cloud service, which cannot be had: a small HttpListener server on
// 127.0.0.1 answering the paths the SDK's CloudServices call, from the data it is given.
// Started by itself (SuperXFiCloudServer.exe <port>) it begins with no users: sign up with POST /v1/users.
// Its QR login websocket (the "qrlogin" url) sends each client the QrLoginMessages, then closes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace SuperXFiCloudServer
{
    /// <summary>Binary content served as application/octet-stream, with its x-content-key.</summary>
    public class Blob
    {
        public byte[] Data;
        public string Key;
    }

    public class CloudServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly TcpListener qrLogin = new TcpListener(IPAddress.Loopback, 0);
        readonly Dictionary<string, string> passwords = new Dictionary<string, string>(), tokens = new Dictionary<string, string>();
        readonly Dictionary<string, Dictionary<string, JObject>> userAppData = new Dictionary<string, Dictionary<string, JObject>>();

        /// <summary>App ids (x-appid) whose requests it takes.</summary>
        public string[] AppIds { get; }
        public string BaseUrl { get; }
        /// <summary>Users by email or phone, in the shape /users/me returns them.</summary>
        public readonly Dictionary<string, JObject> Users = new Dictionary<string, JObject>();
        public readonly List<JObject> Firmwares = new List<JObject>(), Headphones = new List<JObject>(), HeadProfileClusters = new List<JObject>(), DebugLogs = new List<JObject>();
        public long HeadphonesUpdatedAt;
        /// <summary>Shared app data (/appdata/{key}), each in the appData shape.</summary>
        public readonly Dictionary<string, JObject> AppData = new Dictionary<string, JObject>();
        /// <summary>Binary downloads by path below the gateway, e.g. "firmwares/{id}" or "headphones/hpid/{id}/{comp}/{type}".</summary>
        public readonly Dictionary<string, Blob> Files = new Dictionary<string, Blob>();
        public long MaxAppDataSize = 65536;
        /// <summary>Text messages the QR login websocket sends each client before it closes.</summary>
        public readonly List<string> QrLoginMessages = new List<string>();
        public string QrLoginUrl { get; }

        public CloudServer(string appId) : this(0, appId) { }

        /// <summary>Serves at the given port (0: a free one of its choosing).</summary>
        public CloudServer(int port, params string[] appIds)
        {
            AppIds = appIds;
            var probe = new TcpListener(IPAddress.Loopback, port);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            BaseUrl = $"http://127.0.0.1:{port}/v1";
            new Thread(Serve) { IsBackground = true }.Start();
            qrLogin.Start();
            QrLoginUrl = $"ws://127.0.0.1:{((IPEndPoint)qrLogin.LocalEndpoint).Port}/qrlogin";
            new Thread(ServeQrLogin) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            listener.Close();
            qrLogin.Stop();
        }

        /// <summary>The websocket handshake and frames written by hand, as Mono's HttpListener has no websockets.</summary>
        void ServeQrLogin()
        {
            while (true)
            {
                TcpClient client;
                try { client = qrLogin.AcceptTcpClient(); } catch { return; }
                using (client)
                using (var stream = client.GetStream())
                {
                    string line, key = null;
                    var reader = new StreamReader(stream, Encoding.ASCII);
                    while (!string.IsNullOrEmpty(line = reader.ReadLine()))
                        if (line.StartsWith("Sec-WebSocket-Key:", StringComparison.OrdinalIgnoreCase)) key = line.Substring(18).Trim();
                    var accept = Convert.ToBase64String(SHA1.Create().ComputeHash(Encoding.ASCII.GetBytes(key + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11")));
                    var reply = new List<byte>(Encoding.ASCII.GetBytes($"HTTP/1.1 101 Switching Protocols\r\nUpgrade: websocket\r\nConnection: Upgrade\r\nSec-WebSocket-Accept: {accept}\r\n\r\n"));
                    foreach (var data in QrLoginMessages.ToList().Select(Encoding.UTF8.GetBytes))
                    {
                        // one unmasked text frame each, with a 16-bit length from 126 bytes on
                        reply.AddRange(data.Length < 126 ? new byte[] { 0x81, (byte)data.Length } : new byte[] { 0x81, 126, (byte)(data.Length >> 8), (byte)data.Length });
                        reply.AddRange(data);
                    }
                    reply.AddRange(new byte[] { 0x88, 2, 0x03, 0xE8 }); // close, 1000
                    stream.Write(reply.ToArray(), 0, reply.Count);
                    client.ReceiveTimeout = 2000;
                    try { stream.Read(new byte[256], 0, 256); } catch (IOException) { } // the client's close
                }
            }
        }

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext c;
                try { c = listener.GetContext(); } catch { return; }
                object reply;
                try { lock (Users) reply = Handle(c.Request, c.Response); } catch (Exception) { reply = 500; }
                var bytes = new byte[0];
                if (reply is int status) c.Response.StatusCode = status;
                else if (reply is Blob blob)
                {
                    c.Response.ContentType = "application/octet-stream";
                    if (blob.Key != null) c.Response.AddHeader("x-content-key", blob.Key);
                    bytes = blob.Data;
                }
                else if (reply is JToken json)
                {
                    c.Response.ContentType = "application/json";
                    bytes = Encoding.UTF8.GetBytes(json.ToString());
                }
                c.Response.ContentLength64 = bytes.Length;
                c.Response.OutputStream.Write(bytes, 0, bytes.Length);
                c.Response.Close();
            }
        }

        static JObject Results(object o) => new JObject { ["results"] = JToken.FromObject(o) };
        static long Now() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

        string Login(HttpListenerResponse rs, string user)
        {
            var token = Guid.NewGuid().ToString("N");
            tokens[token] = user;
            rs.AddHeader("x-auth", token);
            return token;
        }

        /// <summary>Returns a status code, a JSON body (200) or a Blob.</summary>
        object Handle(HttpListenerRequest rq, HttpListenerResponse rs)
        {
            string m = rq.HttpMethod, p = rq.Url.AbsolutePath.TrimEnd('/');
            if (p.StartsWith("/v1")) p = p.Substring(3);
            var q = rq.QueryString;
            var body = rq.HasEntityBody ? JObject.Parse(new StreamReader(rq.InputStream).ReadToEnd()) : new JObject();
            Match r = null;
            bool At(string method, string pattern) => m == method && (r = Regex.Match(p, "^" + pattern + "$")).Success;
            string id = (string)body["email"] ?? (string)body["phone"];

            if (!AppIds.Contains(rq.Headers["x-appid"])) return 403;
            if (At("GET", "/licenses")) return 403; // licence stand-in: always refuses
            if (At("POST", "/appdebuglogs")) { DebugLogs.Add(body); return 201; }
            if (At("POST", "/users"))
            {
                if (id == null || (string)body["password"] == null) return 400;
                if (Users.ContainsKey(id)) return 409;
                var products = q["productId"] == null ? new JArray() : new JArray(new JObject { ["name"] = q["prodName"], ["code"] = q["prodCode"], ["id"] = q["productId"] });
                Users[id] = new JObject { ["email"] = body["email"], ["phone"] = body["phone"], ["firstName"] = body["firstName"], ["lastName"] = body["lastName"],
                    ["country"] = body["country"], ["consent"] = new JObject { ["promo"] = body["consentPromo"] }, ["verified"] = false, ["products"] = products };
                passwords[id] = (string)body["password"];
                Login(rs, id);
                return 201;
            }
            if (At("POST", "/users/login"))
            {
                if (id == null || !passwords.TryGetValue(id, out var pw) || pw != (string)body["password"]) return 401;
                Login(rs, id);
                return 200;
            }
            if (At("POST", "/users/verifyEmail") || At("POST", "/users/password/reset")) return id != null && Users.ContainsKey(id) ? 200 : 404;
            if (At("GET", "/users/isexist")) return Results(new { isExist = Users.ContainsKey(q["email"] ?? q["phone"] ?? "") });
            if (At("GET", "/urls/base")) return Results(new { urls = new { resource = BaseUrl, analytics = BaseUrl, qrlogin = QrLoginUrl } });
            if (At("GET", "/productjsons")) return Files.TryGetValue("productjsons", out var pj) ? (object)pj : 404;

            // everything below is for a signed-in user
            if (!tokens.TryGetValue(rq.Headers["x-auth"] ?? "", out var uid)) return 401;
            var user = Users[uid];
            if (!userAppData.TryGetValue(uid, out var data)) userAppData[uid] = data = new Dictionary<string, JObject>();

            if (At("GET", "/urls/me/base")) return Results(new { urls = new { resource = BaseUrl, analytics = BaseUrl } });
            if (At("GET", "/users/me")) return Results(user);
            if (At("GET", "/users/validatetoken")) return 200;
            if (At("DELETE", "/users/me/token")) { tokens.Remove(rq.Headers["x-auth"]); return 200; }
            if (At("DELETE", "/users/me"))
            {
                Users.Remove(uid);
                foreach (var t in tokens.Where(t => t.Value == uid).ToList()) tokens.Remove(t.Key);
                return 200;
            }
            if (At("PUT", "/users/me/password"))
            {
                if (passwords[uid] != (string)body["oldPassword"]) return 400;
                passwords[uid] = (string)body["newPassword"];
                return 200;
            }
            if (At("PUT", "/users/me/product"))
            {
                var products = (JArray)user["products"];
                foreach (var pr in body["data"]) if (!products.Any(e => (string)e["id"] == (string)pr["id"])) products.Add(pr);
                return 200;
            }
            if (At("GET", "/users/me/headprofilecluster")) return Results(new { headProfileCluster = user["headProfileCluster"] });
            if (At("PUT", "/users/me/headprofilecluster")) { user["headProfileCluster"] = body; return 200; }
            if (At("GET", "/users/me/personalheadprofilecluster"))
                return Results(new { headProfileClusters = (user["personalHeadProfileClusters"] ?? new JArray()).Where(e => q["mrrVer"] == null || (long)e["mrrVer"] <= long.Parse(q["mrrVer"])) });

            if (At("GET", "/headphones/status")) return Results(new { status = new { lastUpdated = HeadphonesUpdatedAt } });
            if (At("GET", "/headphones"))
            {
                IEnumerable<JObject> list = Headphones;
                // stable sorts from the last key to the first give the key order asked for
                foreach (var s in (q["sortBy"] ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Reverse())
                {
                    var kv = s.Split(':');
                    list = kv[1] == "-1" ? list.OrderByDescending(h => h[kv[0]] as JValue) : list.OrderBy(h => h[kv[0]] as JValue);
                }
                return Results(new { headphones = list, status = new { lastUpdated = HeadphonesUpdatedAt } });
            }
            if (At("GET", "/headprofileclusters/updatedat"))
            {
                var ids = (q["ids"] ?? "").Split(',');
                return Results(new { headProfileClusters = HeadProfileClusters.Where(e => ids.Contains((string)e["id"])) });
            }
            if (At("GET", "/headprofileclusters"))
                return Results(new { headprofileclusters = HeadProfileClusters.Where(e => (q["index"] == null || (string)e["index"] == q["index"]) && (string)e["demo"] == q["demo"]) });
            if (At("GET", "/firmwares"))
            {
                var product = Firmwares.Where(f => q["productId"] == null || (string)f["productId"] == q["productId"]).OrderByDescending(f => (int)f["verCode"]);
                return Results(new
                {
                    firmwares = product.Where(f => q["verCode"] == null || (int)f["verCode"] > int.Parse(q["verCode"])),
                    requestFirmwares = product.Where(f => (string)f["verCode"] == q["requestVerCode"])
                });
            }

            if (At("GET", "/appdata/user/status"))
                return Results(new { status = new { lastUpdated = data.Values.Select(e => (long)e["updatedAt"]).DefaultIfEmpty().Max(), totalSize = data.Values.Sum(e => (long)e["size"]), maxSize = MaxAppDataSize } });
            if (At("PUT", "/appdata/user/(.+)"))
            {
                var value = (string)body["value"] ?? "";
                long size = Encoding.UTF8.GetByteCount(value);
                if (data.Where(e => e.Key != r.Groups[1].Value).Sum(e => (long)e.Value["size"]) + size > MaxAppDataSize) return 413;
                data[r.Groups[1].Value] = new JObject { ["key"] = r.Groups[1].Value, ["size"] = size, ["dataStr"] = value, ["updatedAt"] = Now() };
                return 200;
            }
            if (At("GET", "/appdata/user/(.+)")) return data.TryGetValue(r.Groups[1].Value, out var v) ? Results(new { appData = v }) : (object)404;
            if (At("DELETE", "/appdata/user/(.+)")) return data.Remove(r.Groups[1].Value) ? 200 : 404;
            if (At("GET", "/appdata/([^/]+)")) return AppData.TryGetValue(r.Groups[1].Value, out var a) ? Results(new { appData = a }) : (object)404;

            if (m == "GET" && Files.TryGetValue(p.TrimStart('/'), out var file)) return file;
            return 404;
        }
    }

    static class Program
    {
        /// <summary>Takes the app keys the programs pass: 019's Constants.SxfiAppAccessToken (sign-in)
        /// and 026's SuperXFiPageViewModel (the signed-in user's data). Serves until stopped.</summary>
        static void Main(string[] args)
        {
            var server = new CloudServer(int.Parse(args[0]), "YOUR_SXFI_CLOUD_ACCESS_TOKEN", "YOUR_SUPERXFI_CLOUD_API_KEY");
            Console.WriteLine(server.BaseUrl);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
