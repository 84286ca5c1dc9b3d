// Stand-in for the analytics web service (the real one can't be had): an HttpListener on 127.0.0.1
// serving the paths com.talrerio.AnalyticsSDK's AnalyticsApi calls, answering from what it receives.
// Started by itself: AnalyticsServer.exe <port>.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace AnalyticsServer
{
    public class AnalyticsService : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        /// <summary>Base path to give the client, e.g. http://127.0.0.1:12345.</summary>
        public string BaseUrl { get; }
        /// <summary>Downloadable files by "hashUserId/filename".</summary>
        public Dictionary<string, byte[]> Files { get; } = new Dictionary<string, byte[]>();
        /// <summary>Device instance ids registered per hashed user id.</summary>
        public Dictionary<string, string> DeviceInstances { get; } = new Dictionary<string, string>();
        /// <summary>Number of requests received.</summary>
        public int RequestCount { get; private set; }

        public AnalyticsService() : this(0) { }

        /// <summary>Serves at the given port (0: a free one of its choosing).</summary>
        public AnalyticsService(int port)
        {
            var probe = new TcpListener(IPAddress.Loopback, port);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            BaseUrl = "http://127.0.0.1:" + port;
            _listener.Prefixes.Add(BaseUrl + "/");
            _listener.Start();
            Task.Run(Loop);
        }

        private async Task Loop()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = await _listener.GetContextAsync(); } catch { return; }
                lock (this)
                {
                    RequestCount++;
                    // A body that is not JSON (or lacks what a path reads) gets an error and serving goes on.
                    try { Handle(ctx); }
                    catch (Exception e) { Reply(ctx.Response, e is JsonException ? 400 : 500, new { message = e.Message }, null); }
                }
            }
        }

        private void Handle(HttpListenerContext ctx)
        {
            var req = ctx.Request;
            var body = new MemoryStream();
            req.InputStream.CopyTo(body);
            var seg = req.RawUrl.Split('?')[0].Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
            int status = 200;
            object answer = null;
            byte[] file = null;
            if (string.IsNullOrEmpty(req.Headers["x-access-clientid"])) { status = 401; answer = new { message = "missing x-access-clientid" }; }
            else if (req.HttpMethod == "POST" && seg.Length == 1 && seg[0] == "analytics")
            {
                var p = JObject.Parse(Encoding.UTF8.GetString(body.ToArray()));
                answer = new { token = Convert.ToBase64String(Encoding.UTF8.GetBytes(p.Value<string>("hash_user_id") + ":" + p.Value<string>("serial_number"))) };
            }
            else if (req.HttpMethod == "POST" && seg.Length == 2 && seg[1] == "deviceInstanceId")
            {
                var p = JObject.Parse(Encoding.UTF8.GetString(body.ToArray()));
                DeviceInstances[p.Value<string>("hash_user_id")] = p.Value<string>("device_instance_id");
                answer = new { hash_user_id = p.Value<string>("hash_user_id"), device_instance_id = p.Value<string>("device_instance_id") };
            }
            else if (req.HttpMethod == "POST" && seg.Length == 2 && seg[1] == "validateLogFile")
            {
                var log = Attachment(req.ContentType, body.ToArray());
                if (string.IsNullOrEmpty(log)) { status = 400; answer = new { message = "invalid log file" }; }
                else answer = new { log_formatter = log.Split('\n')[0].TrimEnd('\r') };
            }
            else if (req.HttpMethod == "GET" && seg.Length == 3 && seg[1] == "hashSerialNumber")
            {
                using (var sha = SHA256.Create())
                    answer = new { hash_serial_number = string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(seg[2])).Select(b => b.ToString("x2"))) };
            }
            else if (req.HttpMethod == "GET" && seg.Length == 3 && Files.TryGetValue(seg[1] + "/" + seg[2], out file)) { }
            else { status = 404; answer = new { message = "not found" }; }

            Reply(ctx.Response, status, answer, file);
        }

        private static void Reply(HttpListenerResponse res, int status, object answer, byte[] file)
        {
            res.StatusCode = status;
            res.ContentType = file != null ? "application/octet-stream" : "application/json";
            var bytes = file ?? Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(answer));
            res.OutputStream.Write(bytes, 0, bytes.Length);
            res.Close();
        }

        /// <summary>Text of the multipart part named "attachment", or null.</summary>
        private static string Attachment(string contentType, byte[] body)
        {
            var boundary = contentType?.Split(';').Select(s => s.Trim()).FirstOrDefault(s => s.StartsWith("boundary="))?.Substring(9).Trim('"');
            if (boundary == null) return null;
            var text = Encoding.GetEncoding(28591).GetString(body);
            foreach (var part in text.Split(new[] { "--" + boundary }, StringSplitOptions.None))
            {
                var split = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                if (split < 0 || !part.Substring(0, split).Contains("name=attachment") && !part.Substring(0, split).Contains("name=\"attachment\"")) continue;
                var content = part.Substring(split + 4);
                if (content.EndsWith("\r\n")) content = content.Substring(0, content.Length - 2);
                return Encoding.UTF8.GetString(Encoding.GetEncoding(28591).GetBytes(content));
            }
            return null;
        }

        public void Dispose() => _listener.Close();
    }

    static class Program
    {
        /// <summary>Serves at the port on the command line until stopped.</summary>
        static void Main(string[] args)
        {
            Console.WriteLine(new AnalyticsService(int.Parse(args[0])).BaseUrl);
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }
    }
}
