// Stand-in for the product list and package server (the maker's download service, not rebuilt): a
// small HttpListener server on 127.0.0.1 serving a product list at any path ending in ".json" and,
// for each device it lists, a package zipped from a plug-in's build output: the plug-in assemblies
// in the device's product folder with its Lang folder, listed with the package's MD5 hash. The
// programs reach it through the "ProductsConfigUrl" setting.
// Started by itself ("TalrerioProductServer.exe <port>") it lists each device named in the Devices.txt
// beside this file, one a line: device name, product folder, the plug-in's part folder (its build
// output is that folder's bin/<the configuration this exe was built in>), view-model class path and
// the assemblies as AddDevice takes them. It serves until it is stopped (Ctrl+C or killed).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace TalrerioProductServer
{
    public class ProductServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();

        public string BaseUrl { get; }
        /// <summary>The list's address, for the "ProductsConfigUrl" setting.</summary>
        public string ListUrl => BaseUrl + "/Products.json";
        /// <summary>The listed devices, in the shape the product list gives them.</summary>
        public readonly List<JObject> Configs = new List<JObject>();
        /// <summary>The package served for each listed device.</summary>
        public readonly Dictionary<string, byte[]> Packages = new Dictionary<string, byte[]>();

        /// <summary>Listens on the given port, or on a free one when it is 0.</summary>
        public ProductServer(int port = 0)
        {
            var probe = new TcpListener(IPAddress.Loopback, port);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            BaseUrl = $"http://127.0.0.1:{port}";
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Dispose() => listener.Close();

        static void Main(string[] args)
        {
            var output = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            string repo = output.Parent.Parent.Parent.Parent.FullName;
            var server = new ProductServer(int.Parse(args[0]));
            foreach (string line in File.ReadAllLines(Path.Combine(repo, "stubs", "TalrerioProductServer", "Devices.txt")))
            {
                string[] f = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                server.AddDevice(f[0], f[1], Path.Combine(repo, f[2], "bin", output.Name), f[3], f.Skip(4).ToArray());
            }
            Console.WriteLine($"Product list at {server.ListUrl} ({server.Configs.Count} devices); Ctrl+C stops it.");
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Lists a device whose package holds the named assemblies from the plug-in's build output
        /// (the first one is the module the list names, its version the listed version) and the
        /// output's Lang folder, empty when the build has none, all under productFolder.
        /// </summary>
        public void AddDevice(string deviceName, string productFolder, string outputFolder, string viewModelClassPath, params string[] assemblyNames)
        {
            var package = new MemoryStream();
            using (var zip = new ZipArchive(package, ZipArchiveMode.Create, true))
            {
                foreach (string name in assemblyNames)
                    zip.CreateEntryFromFile(Path.Combine(outputFolder, name + ".dll"), $"{productFolder}/{name}.dll");
                string lang = Path.Combine(outputFolder, "Lang");
                zip.CreateEntry($"{productFolder}/Lang/");
                if (Directory.Exists(lang))
                    foreach (string file in Directory.GetFiles(lang))
                        zip.CreateEntryFromFile(file, $"{productFolder}/Lang/{Path.GetFileName(file)}");
            }
            byte[] bytes = package.ToArray();
            string hash;
            using (var md5 = MD5.Create()) hash = BitConverter.ToString(md5.ComputeHash(bytes)).Replace("-", "");
            lock (Configs)
            {
                Packages[deviceName] = bytes;
                Configs.Add(new JObject
                {
                    ["DeviceName"] = deviceName, ["DeviceAssemblyName"] = assemblyNames[0],
                    ["DeviceAssemblyVersion"] = AssemblyName.GetAssemblyName(Path.Combine(outputFolder, assemblyNames[0] + ".dll")).Version.ToString(),
                    ["DeviceViewModelClassPath"] = viewModelClassPath, ["UpdateURL"] = $"{BaseUrl}/packages/{deviceName}.zip", ["Hash"] = hash
                });
            }
        }

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext c;
                try { c = listener.GetContext(); } catch { return; }
                string p = c.Request.Url.AbsolutePath;
                byte[] bytes = null;
                lock (Configs)
                {
                    if (p.EndsWith(".json"))
                        bytes = Encoding.UTF8.GetBytes(new JObject { ["LastUpdated"] = DateTime.Now, ["Configs"] = new JArray(Configs) }.ToString());
                    else if (p.StartsWith("/packages/") && p.EndsWith(".zip"))
                        Packages.TryGetValue(p.Substring("/packages/".Length, p.Length - "/packages/".Length - 4), out bytes);
                }
                if (bytes == null) c.Response.StatusCode = 404;
                c.Response.ContentLength64 = bytes?.Length ?? 0;
                if (bytes != null && c.Request.HttpMethod != "HEAD") c.Response.OutputStream.Write(bytes, 0, bytes.Length);
                c.Response.Close();
            }
        }
    }
}
