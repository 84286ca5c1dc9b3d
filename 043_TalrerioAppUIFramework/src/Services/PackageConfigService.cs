using System;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Talrerio.App.UI.Framework.Services
{
    /// <summary>
    /// The entry of one package (feature or product) in the package config file.
    /// </summary>
    public class PackageConfig
    {
        private readonly JObject entry;

        public PackageConfig(JObject entry)
        {
            this.entry = entry ?? new JObject();
        }

        /// <summary>
        /// Reads entry "name" into value; false (value unchanged) when the entry is missing.
        /// </summary>
        public bool GetAdditionalPackageInformationAs<T>(string name, ref T value)
        {
            var token = entry[name];
            if (token == null)
                return false;
            value = token.ToObject<T>();
            return true;
        }
    }

    /// <summary>
    /// Reads PackageConfig.json beside the program: an object with one entry per package name.
    /// </summary>
    public class PackageConfigService
    {
        public static PackageConfigService Instance { get; } = new PackageConfigService();

        private JObject config;

        /// <param name="forceReload">Reads the file again instead of the copy read before.</param>
        /// <param name="configFilePathOverride">Another file to read; it is not kept.</param>
        /// <param name="doFallbackIfNot">Uses the "Default" entry when the package has none.</param>
        public async Task<PackageConfig> GetPackageConfigAsync(string packageName, bool forceReload = false, string configFilePathOverride = null, bool doFallbackIfNot = true)
        {
            var root = configFilePathOverride != null ? await ReadAsync(configFilePathOverride)
                : (!forceReload && config != null) ? config
                : (config = await ReadAsync(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PackageConfig.json")));
            var entry = root[packageName] as JObject;
            if (entry == null && doFallbackIfNot)
                entry = root["Default"] as JObject;
            return new PackageConfig(entry);
        }

        private static async Task<JObject> ReadAsync(string path)
        {
            if (!File.Exists(path))
                return new JObject();
            using (var reader = new StreamReader(path))
                return JObject.Parse(await reader.ReadToEndAsync());
        }
    }
}
