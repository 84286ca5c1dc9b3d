/*
 * Supplies the firmware-specific paths and URLs used by the base version-history flow. URLs are
 * built from the lowercased device name, the release-type suffix and a server language code, and
 * the stored file goes under the product folder.
 */
using Talrerio.Platform.Devices.Models;
using ZalnoBex.UI.Framework.Utils;
using System.IO;

namespace ZalnoBex.UI.Framework.Services.Products
{
    public class FirmwareVersionHistoryService : ComponentVersionHistoryService
    {
        public FirmwareVersionHistoryService(Device device) : base(device)
        {
        }
        protected override string GetReleaseNoteFilePath()
        {
            var deviceNameTemp = deviceName;
            // "x3_china" stores its history in the "x3" product folder. Its URL and temp file
            // names still use the full device name.
            if (deviceName == "x3_china")
            {
                deviceNameTemp = "x3";
            }

            var productPath = DeploymentUtils.GetProductsFolder() + "\\" + deviceNameTemp;
            string releaseType = GetReleaseType();
            var releaseNoteFileName = "sbcommand_firmwareRELEASETYPE.json".Replace("RELEASETYPE", releaseType);
            return Path.Combine(productPath, releaseNoteFileName);
        }

        public override void SetFileUrl()
        {
            string releaseType = GetReleaseType();
            // The device name is lowercased for the URL only. The stored and temp file names keep
            // its original casing.
            var baseFileUrl = "https://files.vendor.example/res/firmware/releasenotes/PRODUCT/LANGUAGE/releasenotesRELEASETYPE.json".Replace("PRODUCT", deviceName.ToLower());
            baseFileUrl = baseFileUrl.Replace("RELEASETYPE", releaseType);

            EnFileUrl = baseFileUrl.Replace("LANGUAGE", Constants.AppLanCodeToServerLanCode["en-US"]);
            var culture = GetCurrentLanguage();
            // An unmapped culture gives "en", so LanFileUrl then matches EnFileUrl when that
            // mapping is also "en".
            LanFileUrl = baseFileUrl.Replace("LANGUAGE", culture);
        }

        protected override string GetOutputFile()
        {
            return Path.Combine(Path.GetTempPath(), deviceName + "_sbcommand_firmwareRELEASETYPE.json");
        }

        protected override string GetLocalizedOutputFile(string lan)
        {
            return Path.Combine(Path.GetTempPath(), deviceName + "_" + lan + "_sbcommand_firmwareRELEASETYPE.json");
        }
    }
}
