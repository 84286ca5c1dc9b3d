using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Talrerio.UI.Framework.AppDetect;
using ZalnoBex.UI.Framework.Services.Products;
using ZalnoBex.UI.Framework.Utils;
using Newtonsoft.Json;
using Update = ZalnoBex.UI.Framework.Services.Update;

namespace ZalnoBex.UI.Framework.Services.Update
{
    /// <summary>
    /// None is the last member and means no update is required.
    /// </summary>
    public enum CompatibleUpdateResult
    {
        UpdateApp = 0,
        UpdateFirmware,
        UpdateDriver,
        None,

        // The names the SBConnect2 home page uses.
        ApplicationUpdate = UpdateApp,
        FirmwareUpdate = UpdateFirmware,
        DriverUpdate = UpdateDriver,
        NoUpdate = None
    }

    /// <summary>
    /// Chooses which part of a product an update check or download targets.
    /// </summary>
    public enum EComponent
    {
        Application = 0,
        ProductModule,
        Firmware,
        Driver,

        // The names the SBConnect2 home page uses: the app itself, and the app's package size.
        SBCMD = Application,
        Hardware = ProductModule
    }

    public interface IUpdater
    {

        // some have firmwareVersion/from OS firmware version firmware update / Driver version Driver update / SW SW update/
        // software update / hardware update. 
        Task<bool> HasUpdateAsync(string softwareId, System.Version currentVersion, bool checkOnline = false);
        /// <summary>
        /// With checkOnline false, the answer may come from data already held locally.
        /// </summary>
        Task<bool> HasComponentUpdateAsync(string productId, EComponent eComponent, string currentVersion, bool checkOnline = false);
        DateTime LastChecked { get; }
        /// <summary>
        /// The component defaults to ProductModule when none is given.
        /// </summary>
        Task<long> GetUpdateFileSizeAsync(string productId, EComponent component = EComponent.ProductModule);

        // Update app will return some Result_Infor from manifest file info.
        Task<System.IO.FileInfo> UpdateApplicationAsync(string softwareId, string requiredVersion = null);
        Task<System.IO.FileInfo> UpdateComponentAsync(string deviceId, EComponent eComponent);

        /// <summary>
        /// Progress covers downloads started by the update methods.
        /// </summary>
        event DownloadProgressChangedEventHandler DownloadProgressChanged;
    }
}
