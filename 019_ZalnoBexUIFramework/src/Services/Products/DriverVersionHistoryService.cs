/*
 * Supplies the driver-specific paths and URLs used by the base version-history flow. The stored
 * file goes under the product folder for the device name. The download URLs are built from the
 * driver type mapped to that device, the release-type suffix and the server language code.
 */
using Talrerio.Platform.Devices.Models;
using ZalnoBex.UI.Framework.Utils;
using System.IO;

namespace ZalnoBex.UI.Framework.Services.Products
{
    public class DriverVersionHistoryService : ComponentVersionHistoryService
    {
        public DriverVersionHistoryService(Device device) : base(device)
        {
        }

        protected override string GetReleaseNoteFilePath()
        {
            // Release type is part of the file name, so each app mode keeps its own stored
            // history.
            var productPath = DeploymentUtils.GetProductsFolder() + "\\" + deviceName;
            string releaseType = GetReleaseType();
            var releaseNoteFileName = "sbcommand_driverRELEASETYPE.json".Replace("RELEASETYPE", releaseType);

            return Path.Combine(productPath, releaseNoteFileName);
        }

        public override void SetFileUrl()
        {
            // Devices with no driver type mapping return early, leaving EnFileUrl and LanFileUrl
            // as they were, which is unset on a new instance.
            if (!Constants.ProductToDriverType.ContainsKey(deviceName))
            {
                return;
            }
            var driverType = Constants.ProductToDriverType[deviceName];
            string releaseType = GetReleaseType();
            // DRIVERTYPE, RELEASETYPE and then LANGUAGE are filled in. The English URL always uses
            // the server code mapped from "en-US", and the other URL uses the current culture's
            // code.
            var baseFileUrl = "http://files.vendor.example/res/driver/releasenotes/DRIVERTYPE/LANGUAGE/releasenotesRELEASETYPE.json".Replace("DRIVERTYPE", driverType);
            baseFileUrl = baseFileUrl.Replace("RELEASETYPE", releaseType);

            EnFileUrl = baseFileUrl.Replace("LANGUAGE", Constants.AppLanCodeToServerLanCode["en-US"]);
            var culture = GetCurrentLanguage();
            LanFileUrl = baseFileUrl.Replace("LANGUAGE", culture);
        }

        protected override string GetOutputFile()
        {
            // Temp names start with the device name, and the localized one adds the culture name,
            // so devices and languages do not share temp files.
            return Path.Combine(Path.GetTempPath(), deviceName + "_sbcommand_driverRELEASETYPE.json");
        }

        protected override string GetLocalizedOutputFile(string lan)
        {
            return Path.Combine(Path.GetTempPath(), deviceName + "_" + lan + "_sbcommand_driverRELEASETYPE.json");
        }
    }
}
