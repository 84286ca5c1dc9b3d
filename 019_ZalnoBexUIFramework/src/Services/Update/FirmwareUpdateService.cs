/*
 * Finds, locates and verifies firmware updates for one device. GetLatestVersion builds a JSON URL
 * from the device's firmware model and the app mode and reads latestVersion from it. GetUpdateUrl
 * then uses that version to fetch a metadata file, keeps its first entry and builds the installer
 * URL from it. ValidateUpdateFile checks a downloaded file against that entry's CRC32 checksum.
 * The calls must run in that order, because each reads state the previous one set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

using ZalnoBex.UI.Framework.Services.Products;
using ZalnoBex.UI.Framework.Utils;

using log4net;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net;

namespace ZalnoBex.UI.Framework.Services.Update
{
    /// <summary>
    /// Deserialized firmware metadata file; only the first MetaData entry is used.
    /// </summary>
    public class FirmwareMetaData
    {
        public string StructVersion { get; set; }

        public List<MetaData> MetaData { get; set; }

        public string LinkToOldRev { get; set; }
    }

    public class MetaData
    {
        public string ModuleId { get; set; }

        public string FileName { get; set; }

        public string ChipId { get; set; }

        public string Version { get; set; }

        public string FileSize { get; set; }

        public string Checksum { get; set; }

        public string MaskValue { get; set; }

        public string FileType { get; set; }

        public string MinVerReq { get; set; }
    }

    public class FirmwareUpdateService
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public string LatestVersion { get; private set; }
        public string UpdateUrl { get; private set; }

        // To check validity of Firmware upadate file (file integrity)
        MetaData metaData;

        private string deviceName = string.Empty;
        public FirmwareUpdateService(string deviceName)
        {
            this.deviceName = deviceName;
        }

        /// <summary>
        /// Download and parse errors are logged and leave the default 0.0.0.0. Example: for
        /// firmware model M in InternalBeta mode, FILENAME becomes M_internal and PRODUCT the
        /// lower-cased device name.
        /// </summary>
        public string GetLatestVersion()
        {
            // set Firmware version to 0.0.0.0
            LatestVersion = "0.0.0.0";
            if (!Constants.ProductToFirmwareModel.ContainsKey(deviceName))
            {
                return LatestVersion;
            }

            ProductConfigService.AppMode activeMode = ProductConfigService.Instance.GetActiveMode();
            string firmwareModel = Constants.ProductToFirmwareModel[deviceName];
            switch (activeMode)
            {
                case ProductConfigService.AppMode.InternalBeta:
                    firmwareModel = firmwareModel + "_internal";
                    break;
                case ProductConfigService.AppMode.ExternalBeta:
                    firmwareModel = firmwareModel + "_external";
                    break;
                case ProductConfigService.AppMode.Public:
                    firmwareModel = firmwareModel + "_release";
                    break;
            }

            string url = Constants.FirmwareUpdateFileURL;
            url = url.Replace("PRODUCT", deviceName.ToLower());
            url = url.Replace("FILENAME", firmwareModel);
            using (WebClient wc = new WebClient())
            {
                string fwUpdateInfo = string.Empty;
                try
                {
                    fwUpdateInfo = wc.DownloadString(url);
                }
                catch (Exception ex)
                {
                    Logger.Error($"Error downloading Firmware update file. Error is {ex}");
                }

                try
                {
                    if (!string.IsNullOrEmpty(fwUpdateInfo))
                    {
                        var version = JObject.Parse(fwUpdateInfo);
                        // If the JSON has no latestVersion key, the cast yields null, which
                        // replaces the default.
                        LatestVersion = (string)version["latestVersion"];
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error($"Exception when extract Firmware latest version, {ex}");
                }
            }
            return LatestVersion;
        }

        /// <summary>
        /// Returns an empty string, and sets UpdateUrl to it, when the device is unsupported, the
        /// metadata cannot be fetched or parsed, or it has no entries.
        /// </summary>
        public string GetUpdateUrl()
        {
            string updateUrl = string.Empty;

            // check if deviceName is supported or not
            if (!Constants.ProductToFirmwareModel.ContainsKey(deviceName))
            {
                return updateUrl;
            }

            // VERSION is filled from LatestVersion, so GetLatestVersion must run first; MODE gets
            // the bare firmware model without the mode suffix.
            string metaDataFileUrl = Constants.FirmwareMetaDataFileURL;
            string firmwareModel = Constants.ProductToFirmwareModel[deviceName];

            metaDataFileUrl = metaDataFileUrl.Replace("PRODUCT", deviceName.ToLower());
            metaDataFileUrl = metaDataFileUrl.Replace("VERSION", LatestVersion);
            metaDataFileUrl = metaDataFileUrl.Replace("MODE", firmwareModel);

            using (WebClient wc = new WebClient())
            {
                string fwMetaString = string.Empty;
                try
                {
                    fwMetaString = wc.DownloadString(metaDataFileUrl);
                }
                catch (Exception ex)
                {
                    Logger.Error($"Error downloading Firmware update file. Error is {ex}");
                }

                try
                {
                    if (!string.IsNullOrEmpty(fwMetaString))
                    {
                        FirmwareMetaData fwMeta = JsonConvert.DeserializeObject<FirmwareMetaData>(fwMetaString);
                        if (fwMeta.MetaData != null && fwMeta.MetaData.Count > 0)
                        {
                            // Kept for ValidateUpdateFile; a later successful call replaces it.
                            metaData = fwMeta.MetaData[0];
                            updateUrl = Constants.FirmwareInstallerURL;
                            updateUrl = updateUrl.Replace("PRODUCT", deviceName.ToLower());
                            updateUrl = updateUrl.Replace("MODULEID", metaData.ModuleId);
                            updateUrl = updateUrl.Replace("FILENAME", metaData.FileName);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error($"Excetpion when deserialize FirmwareMetaData file, {ex}");
                }
            }

            UpdateUrl = updateUrl;
            return updateUrl;
        }

        /// <summary>
        /// Returns false until GetUpdateUrl has stored metadata. Reads the whole file into memory,
        /// computes its CRC32 and compares it with Checksum parsed as hexadecimal, so "1A2B3C4D"
        /// parses to 0x1A2B3C4D; a Checksum that is not valid hex throws from Convert.ToUInt32.
        /// </summary>
        public bool ValidateUpdateFile(string updateFile)
        {
            bool isValid = false;
            if (metaData == null)
            {
                return isValid;
            }

            // Checksum is here
            byte[] data = null;
            UInt32 checksum;
            using (FileStream fs = File.OpenRead(updateFile))
            {
                using (BinaryReader reader = new BinaryReader(fs))
                {
                    data = reader.ReadBytes((int)fs.Length);
                    checksum = Force.Crc32.Crc32Algorithm.Compute(data);
                }
            }

            isValid = Convert.ToUInt32(metaData.Checksum, 16) == checksum;
            Logger.Info($"UpdateFile validity is {isValid}");

            return isValid;
        }
    }
}
