using System;
using System.Collections.Generic;

namespace com.talrerio.AnalyticsSDK.Client
{
    /// <summary>
    /// Maps an API response to the exception a call throws, or null when the response counts as success.
    /// </summary>
    public delegate Exception ExceptionFactory(string methodName, IApiResponse response);

    /// <summary>
    /// Read-only view of the client settings.
    /// </summary>
    public interface IReadableConfiguration
    {
        string BasePath { get; }
        IDictionary<string, string> ApiKey { get; }
        IDictionary<string, string> ApiKeyPrefix { get; }
        string GetApiKeyWithPrefix(string apiKeyIdentifier);
    }

    /// <summary>
    /// Client settings: base path and API keys (with optional prefixes) sent as headers.
    /// </summary>
    public class Configuration : IReadableConfiguration
    {
        public static readonly ExceptionFactory DefaultExceptionFactory = (methodName, response) =>
            response.StatusCode >= 400
                ? new ApiException(response.StatusCode, string.Format("Error calling {0}: {1}", methodName, response.RawContent), response.RawContent)
                : null;

        public string BasePath { get; set; } = "http://127.0.0.1";
        public IDictionary<string, string> ApiKey { get; set; } = new Dictionary<string, string>();
        public IDictionary<string, string> ApiKeyPrefix { get; set; } = new Dictionary<string, string>();

        public string GetApiKeyWithPrefix(string apiKeyIdentifier)
        {
            if (!ApiKey.TryGetValue(apiKeyIdentifier, out var key)) return null;
            return ApiKeyPrefix.TryGetValue(apiKeyIdentifier, out var prefix) ? prefix + " " + key : key;
        }

        /// <summary>
        /// Merges two configurations; values set in the second win, a null base path keeps the first's.
        /// </summary>
        public static IReadableConfiguration MergeConfigurations(IReadableConfiguration first, IReadableConfiguration second)
        {
            var config = new Configuration { BasePath = second.BasePath ?? first.BasePath };
            foreach (var c in new[] { first, second })
            {
                foreach (var kv in c.ApiKey) config.ApiKey[kv.Key] = kv.Value;
                foreach (var kv in c.ApiKeyPrefix) config.ApiKeyPrefix[kv.Key] = kv.Value;
            }
            return config;
        }
    }

    /// <summary>
    /// The process-wide configuration merged into every API instance built without injected clients.
    /// </summary>
    public class GlobalConfiguration : Configuration
    {
        public static IReadableConfiguration Instance { get; set; } = new GlobalConfiguration();
    }
}
