using ZalnoBex.UI.Framework.Services.Products;
using ZalnoBex.UI.Framework.Utils;
using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;

namespace ZalnoBex.UI.Framework.Services.Update
{
    public class DriverRelease
    {
        public List<string> Products { get; set; }
        public string FileName { get; set; }
        public string Version { get; set; }
        public string OSVersion { get; set; }
        public string Hash { get; set; }
        public string minReqVer { get; set; }
    }

    public class DriverReleaseCollection
    {
        public List<DriverRelease> Releases { get; set; }
    }

    /// <summary>
    /// One instance per device. GetLatestVersion fills driverRelease, and GetUpdateUrl and
    /// ValidateUpdateFile depend on it.
    /// </summary>
    public class DriverUpdateService
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public string LatestVersion { get; private set; }
        public string UpdateUrl { get; private set; }
        public string FileName { get; private set; }

        public IFileUtil FileUtil { get; set; }

        // To check if Hash of update file matches Hash value in driver-update.json
        DriverRelease driverRelease;

        private string deviceName = string.Empty;
        public DriverUpdateService(string deviceName)
        {
            this.deviceName = deviceName;
            this.FileUtil = new FileUtil();
        }

        public string GetLatestVersion()
        {
            // get OS version
            Version osVersion = Environment.OSVersion.Version;
            Logger.Info($"OSVer {osVersion}");

            // set Driver version to 0.0.0.0 as default
            LatestVersion = "0.0.0.0";

            if (!Constants.ProductToDriverType.ContainsKey(deviceName))
            {
                return LatestVersion;
            }

            string driverType = Constants.ProductToDriverType[deviceName];
            string releaseType = GetReleaseType();

            // The URL template's DRIVERTYPE and RELEASETYPE placeholders are filled from the
            // device's driver type and the app mode.
            string url = Constants.DriverUpdateFileURL;
            url = url.Replace("DRIVERTYPE", driverType);
            url = url.Replace("RELEASETYPE", releaseType);

            using (WebClient wc = new WebClient())
            {
                string driverUpdateInfo = string.Empty;
                try
                {
                    driverUpdateInfo = wc.DownloadString(url);
                }
                catch (Exception ex)
                {
                    Logger.Error($"Error downloading Driver update file. Error is {ex}");
                }
                try
                {
                    if (!string.IsNullOrEmpty(driverUpdateInfo))
                    {
                        DriverReleaseCollection coll = JsonConvert.DeserializeObject<DriverReleaseCollection>(driverUpdateInfo);
                        if (coll != null && coll.Releases.Count > 0)
                        {
                            // The first release that lists this device and meets the OS
                            // requirement wins, so order in the JSON decides precedence. A
                            // malformed OSVersion string throws inside this loop, and the outer
                            // catch ends the search.
                            for (int i = 0; i < coll.Releases.Count; i++)
                            {
                                DriverRelease release = coll.Releases[i];
                                if (release.Products.Contains(deviceName))
                                {
                                    // check OS version: If PC's OS meets Driver OS requirments, update Version and FileName
                                    // 1. OSVersion is null, also update  Version and name
                                    if (release.OSVersion == null)
                                    {
                                        LatestVersion = release.Version;
                                        FileName = release.FileName;  // FileName will be used for file downloading(filename is everytime different)
                                        driverRelease = release;
                                        break;
                                    }
                                    // 2. current OS >= minimum OS require, we still update Version and name
                                    else if (ProductConfigService.Instance.VersionChecker.CheckVersion(osVersion, new Version(release.OSVersion)) != VersionCheckResult.ExpectedHigher)
                                    {
                                        LatestVersion = release.Version;
                                        FileName = release.FileName;  // FileName will be used for file downloading(filename is everytime different)
                                        driverRelease = release;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error($"Exception when extract Driver latest version, {ex}");
                }
            }
            return LatestVersion;
        }

        /// <summary>
        /// GetLatestVersion runs only if no release is stored yet; otherwise the stored release is
        /// reused without downloading again. Returns empty when the device is unknown or no release
        /// matched.
        /// </summary>
        public string GetUpdateUrl()
        {
            string updateUrl = string.Empty;

            // 1. getLatestVersion firstly
            if (driverRelease == null)
            {
                GetLatestVersion();
            }

            // 2. Get UpdateUrl using deviceName
            if (!Constants.ProductToDriverType.ContainsKey(deviceName) || driverRelease == null)
            {
                return updateUrl;
            }

            string driverType = Constants.ProductToDriverType[deviceName];
            string releaseType = GetReleaseType();

            updateUrl = Constants.DriverInstallerURL;
            updateUrl = updateUrl.Replace("DRIVERTYPE", driverType);
            updateUrl = updateUrl.Replace("VERSION", LatestVersion);
            updateUrl = updateUrl.Replace("FILENAME", driverRelease.FileName);

            UpdateUrl = updateUrl;
            return updateUrl;
        }

        /// <summary>
        /// The JSON hash is upper-cased before comparing, so FileUtil's hash must be upper-case to
        /// match. Returns false when no release was matched.
        /// </summary>
        public bool ValidateUpdateFile(string updateFile)
        {
            bool isValid = false;
            if (driverRelease == null)
            {
                return isValid;
            }

            isValid = FileUtil.HashFromFile(updateFile).Equals(driverRelease.Hash.ToUpper());
            Logger.Info($"UpdateDriver validity is {isValid}");

            return isValid;
        }


        /// <summary>
        /// Determines what release type of the web query to use based on the Product
        /// </summary>
        /// <remarks>
        /// This is one area of REST-ful design that is lacking. Ideally we would query
        /// the release type from the target. However interface between the server and 
        /// client does not support this at the moment. 
        /// This is a temporary work-ound that should be fixed once we can support
        /// release types as part of the server interface
        /// </remarks>
        /// <returns>e.g. _internal, _external, _release</returns>
        private string GetReleaseType()
        {
            ProductConfigService.AppMode activeMode = ProductConfigService.Instance.GetActiveMode();
            string releaseType = string.Empty;
            switch (activeMode)
            {
                case ProductConfigService.AppMode.InternalBeta:
                    releaseType = "_internal";
                    break;
                case ProductConfigService.AppMode.ExternalBeta:
                    releaseType = "_external";
                    break;
                case ProductConfigService.AppMode.Public:
                    releaseType = "_release";
                    break;
            }
            return releaseType;
        }
    }
}
