using System;
using System.Reflection;
using System.Threading.Tasks;
using log4net;
using Talrerio.Platform.Devices.Models;

namespace Talrerio.App.UI.Framework.Services.UpdateService
{
    /// <summary>
    /// Update of one installable package for a device: from currentVersion to latestVersion,
    /// downloaded from packageUrl to filePath and checked against packageHash.
    /// </summary>
    public abstract class UpdateModule
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly IDevice device;
        private readonly Version currentVersion;
        private readonly Version latestVersion;
        private readonly Uri packageUrl;
        private readonly AppUpdateHelper helper;
        private readonly string filePath;
        private readonly string packageHash;

        protected UpdateModule(IDevice device, Version currentVersion, Version latestVersion, Uri packageUrl, AppUpdateHelper helper, string filePath, string packageHash)
        {
            this.device = device;
            this.currentVersion = currentVersion;
            this.latestVersion = latestVersion;
            this.packageUrl = packageUrl;
            this.helper = helper;
            this.filePath = filePath;
            this.packageHash = packageHash;
        }

        /// <param name="includeSameVersion">Also offers the package when it is the current version.</param>
        public Task<bool> IsUpdateAvailableAsync(bool includeSameVersion = false)
        {
            return Task.FromResult(latestVersion > currentVersion || (includeSameVersion && latestVersion == currentVersion));
        }

        public Task<bool> DownloadAsync(Action<double> progress)
        {
            Logger.Info($"{GetType().Name} for {device?.DeviceName}: downloading {latestVersion} from {packageUrl}");
            return helper.DownloadAsync(packageUrl, filePath, packageHash, progress);
        }

        public async Task<bool> UpdateAsync()
        {
            bool result = await helper.RunAsync(filePath);
            Logger.Info($"{GetType().Name} for {device?.DeviceName}: installed {latestVersion}: {result}");
            return result;
        }
    }

    /// <summary>
    /// The digital live (DDL) encoder pack.
    /// </summary>
    public class DDLEncoderUpdateModule : UpdateModule
    {
        public DDLEncoderUpdateModule(IDevice device, Version currentVersion, Version latestVersion, Uri packageUrl, AppUpdateHelper helper, string filePath, string packageHash)
            : base(device, currentVersion, latestVersion, packageUrl, helper, filePath, packageHash)
        {
        }
    }

    /// <summary>
    /// The smart comms kit's AI noise-clean extension.
    /// </summary>
    public class SCKAIUpdateModule : UpdateModule
    {
        public SCKAIUpdateModule(IDevice device, Version currentVersion, Version latestVersion, Uri packageUrl, AppUpdateHelper helper, string filePath, string packageHash)
            : base(device, currentVersion, latestVersion, packageUrl, helper, filePath, packageHash)
        {
        }
    }
}
