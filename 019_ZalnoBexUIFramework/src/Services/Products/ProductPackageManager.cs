/*
 * Installs, loads and updates per-device product modules, and downloads firmware, driver and
 * application update files. LoadProductViewModel reads a device's config from ConfigService and
 * passes it to CheckAndUpdateProductPackage. That method compares the installed module's file
 * version with the config, applies app and firmware version constraints and, when an update is
 * due, downloads the zip, checks its hash and extracts it, moving the old DLL to a backup that is
 * restored if extraction fails. The module's DLLs are then loaded and the configured view model
 * type is activated. An extraction that throws UpdateExistingLibraryFailedException leaves a .upd
 * copy, which CheckAndUpdatePendigInstalls extracts on a later call.
 */
using log4net;

using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;

using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Network;

using ZalnoBex.UI.Framework.Services.Update;
using ZalnoBex.UI.Framework.ViewModels;
using ZalnoBex.UI.Framework.Utils;

using Talrerio.Platform.Devices.Selections;
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.Storage.Utils;
using Talrerio.Platform.Analytics;

namespace ZalnoBex.UI.Framework.Services.Products
{
    /// <summary>
    /// All file, web, version, extraction and activation work goes through the settable
    /// collaborator properties, so an instance's behaviour depends on whatever was assigned to them
    /// before a call.
    /// </summary>
    public class ProductPackageManager : IProductPackageManager, IUpdater
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// A shared instance; the internal constructor still lets other instances be built with
        /// different collaborators.
        /// </summary>
        public static ProductPackageManager Instance { get; } = new ProductPackageManager();
        /// <summary>
        /// Source of ProductViewModelConfig per device or software id, and of the LastUpdated time
        /// exposed as LastChecked.
        /// </summary>
        internal IProductConfigService ConfigService { get; set; }
        /// <summary>
        /// Backing field for FeatureGetter; it stays null until the getter first runs or a value is
        /// set.
        /// </summary>
        private IAggregatedFeatureGetterAsync featureGetter;

        /// <summary>
        /// Wires the default implementation of every collaborator; each can be replaced afterwards
        /// through its property.
        /// </summary>
        internal ProductPackageManager()
        {
            ConfigService = ProductConfigService.Instance;
            FileRetriever = new WebFileRetriever();
            VersionChecker = new VersionChecker();
            FileUtil = new FileUtil();
            LibraryUtil = new LibraryUtil();
            ZipExtractor = new ProductPackageZipExtractor();
            ProductViewModelActivator = new ProductViewModelActivator();
        }

        public VersionChecker VersionChecker { get; set; }
        public IFileUtil FileUtil { get; set; }
        public ILibraryUtil LibraryUtil { get; set; }
        public IProductPackageZipExtractor ZipExtractor { get; set; }
        public IProductViewModelActivator ProductViewModelActivator { get; set; }
        public IWebFileRetriever FileRetriever { get; set; }
        /// <summary>
        /// Kept by ConfigService, not by this class, so it changes whenever the config service
        /// refreshes.
        /// </summary>
        public DateTime LastChecked { get { return ConfigService.LastUpdated; } }


        /// <summary>
        /// Lazy: the first get stores DeviceEndpointSelectionService.Instance unless a value was
        /// set earlier; setting null makes the next get fall back to that instance again.
        /// </summary>
        internal IAggregatedFeatureGetterAsync FeatureGetter
        {
            get
            {
                if (featureGetter == null) {
                    featureGetter = GetFeatureGetter();
                }
                return featureGetter;
            }
            set
            {
                featureGetter = value;
            }
        }

        private IAggregatedFeatureGetterAsync GetFeatureGetter()
        {
            return DeviceEndpointSelectionService.Instance;
        }

        /// <summary>
        /// Looked up on every call with the key "FirmwareFeatureId"; the caller that tests the
        /// result for null skips its firmware check when no feature is found.
        /// </summary>
        private IAggregatedFeatureAsync GetFirmwareFeature(Device device)
        {
            return FeatureGetter.GetAggregatedFeatureAsync(device, "FirmwareFeatureId");
        }

        /// <summary>
        /// Add and remove go to the FileRetriever current at that moment, so handlers attached
        /// before FileRetriever is replaced stay on the old retriever.
        /// </summary>
        public event DownloadProgressChangedEventHandler DownloadProgressChanged
        {
            add { FileRetriever.DownloadProgressChanged += value; }
            remove { FileRetriever.DownloadProgressChanged -= value; }
        }

        /// <summary>
        /// Returns null when the device has no config, when the config has no
        /// DeviceAssemblyVersion, when the package check returns false, or when loading fails for a
        /// reason other than a version mismatch; VersionMismatchException always reaches the
        /// caller.
        /// </summary>
        public async Task<ProductViewModel> LoadProductViewModel(Device device)
        {
            Logger.Info(string.Format("Load product view model for device {0}", device));
            ProductViewModelConfig config = await ConfigService.GetProductConfigAsync(device.DeviceName);
            if (config != null) {
                // An empty assembly version means no module is offered, so nothing is downloaded
                // or loaded.
                if (string.IsNullOrEmpty(config.DeviceAssemblyVersion)) {
                    return null;
                }
                // This call sits outside the try below, so the VersionMismatchException,
                // WebException and UpdateExistingLibraryFailedException it throws go straight to
                // the caller.
                bool continueProcess = await CheckAndUpdateProductPackage(config, device);
                if (continueProcess) {
                    try {
                        Logger.Info("Package found, load package.");
                        return await LoadProductLibrary(device, config);
                    }
                    catch (TargetInvocationException ex) {
                        // Activation through reflection wraps constructor exceptions in
                        // TargetInvocationException; the inner VersionMismatchException is
                        // unwrapped so callers see the same type as when it is thrown directly.
                        if (ex.InnerException != null && ex.InnerException is VersionMismatchException) {
                            VersionMismatchException mismatchException = (VersionMismatchException)ex.InnerException;
                            Logger.Error(string.Format("Module version doesn't match: {0}", mismatchException));
                            throw mismatchException;
                        }
                        else {
                            Logger.Error(string.Format("Unknown Error initializing ProductViewModel, returning null, exception is {0}, stacktrace is {1}", ex, ex.StackTrace));
                            return null;
                        }
                    }
                    catch (VersionMismatchException ex) {
                        Logger.Error(string.Format("Module version doesn't match: {0}", ex));
                        throw ex;
                    }
                    catch (Exception ex) {
                        // Every other failure, including the InvalidOperationException for a
                        // failed assembly signature check, is logged and turned into null.
                        Logger.Error(string.Format("Unknown Error initializing ProductViewModel, returning null, exception is {0}, stacktrace is {1}", ex, ex.StackTrace));
                        return null;
                    }
                }
            }
            // Also reached when CheckAndUpdateProductPackage returns false, so this message is
            // logged in that case too.
            Logger.Info(string.Format("Could not find product config, device {0} not supported.", device));
            return null;
        }

        /// <summary>
        /// Returns true when the installed module may be loaded, either unchanged, freshly
        /// extracted, or restored from its backup; returns false after an unexpected error. Version
        /// constraints that block loading throw VersionMismatchException carrying the required
        /// product or firmware version.
        /// </summary>
        public async Task<bool> CheckAndUpdateProductPackage(ProductViewModelConfig config, Device device)
        {
            if (config == null) {
                throw new ArgumentNullException("Parameter config of type ProductViewModelConfig must not be null");
            }

            string deviceName = config.DeviceName;
            // Declared before the try so the WebException handler can delete a partial download.
            string zipFileName = string.Empty;
            try {
                Logger.Info("Attempt to load library for device " + deviceName);
                string productDeviceName = deviceName;
                // For example "Katana" uses the "SBConV1" product folder, while the zip and .upd
                // file names below still use the real name, giving Katana.zip.
                if (IsSBConV1(deviceName)) {
                    productDeviceName = "SBConV1";
                    Logger.Info("Device is a SBConV1 device");
                }
                // The module's own folder holds the DLL being versioned and replaced; the shared
                // products folder receives the downloaded zip and is the extraction target.
                string oldProductFolder = DeploymentUtils.GetProductFolder(productDeviceName);
                string productFolder = DeploymentUtils.GetProductsFolder();
                if (!FileUtil.DirectoryExists(productFolder)) {
                    FileUtil.DirectoryCreate(productFolder);
                }

                // Gives <product folder>\<DeviceAssemblyName>.dll; the backup is that full path
                // with ".bkp" appended.
                string assemblyPath = new FileInfo(oldProductFolder + @"\" + config.DeviceAssemblyName + ".dll").FullName;
                string extractFolder = new FileInfo(productFolder).FullName;

                string backupFileName = assemblyPath + ".bkp";
                zipFileName = Path.Combine(extractFolder, deviceName) + ".zip";

                // Null when the DLL or the product folder is missing; IsPackageUpdateAvailable
                // treats that as an update, so a first install also goes through the download
                // path.
                string currentProductVersion = GetCurrentProductVersion(productDeviceName, assemblyPath);
                bool hasUpdate = IsPackageUpdateAvailable(config, currentProductVersion);
                if (hasUpdate) {
                    Logger.Info(string.Format("Update available, check version constraints, App version: {0}",
                        Assembly.GetExecutingAssembly().GetName().Version));
                    // The app must reach MinAppVersion, or DeviceAssemblyVersion when
                    // MinAppVersion is null. If the app is too old, the installed module is kept
                    // and loaded, unless IsFWVerReqNeedUpdate finds that the device firmware needs
                    // a newer product than the installed one, in which case the exception carries
                    // MinProductVersion.
                    if (IsRequiresAppUpdate(config, config.MinAppVersion != null ? config.MinAppVersion : config.DeviceAssemblyVersion)) {
                        bool isUpdtReqd = await IsFWVerReqNeedUpdate(config, device, assemblyPath);
                        if (isUpdtReqd) {
                            throw new VersionMismatchException("Firmware for device " + device.DeviceName + " requires an product update.") { RequiredVersion = new Version(config.FirmwareVersionRequirement.MinProductVersion) };
                        }
                        Logger.Info("Ignore update, app is not on par with the product module");
                        return true;
                    }

                    // The device firmware is below the module's MinFirmwareVersion. When the app
                    // would also be too old for DeviceAssemblyVersion, the current module is kept;
                    // otherwise the exception carries RequiredFirmwareVersion. With MinAppVersion
                    // unset, that app test repeats the earlier one, which already returned false,
                    // so the throw is taken.
                    bool isFirmwareVerReqd = await IsRequiresFirmwareUpdate(config, device);
                    if (isFirmwareVerReqd) {
                        if (IsRequiresAppUpdate(config, config.DeviceAssemblyVersion)) {
                            return true;
                        }
                        else {
                            throw new VersionMismatchException("Product of version " + config.DeviceAssemblyVersion + " requires minimum firmware version of " + config.MinFirmwareVersion) { RequiredFirmwareVersion = new Version(config.MinFirmwareVersion) };
                        }
                    }
                    Logger.Info("Update available, attempt to download and install package update");
                    // Refetched with forceDownload, so UpdateURL and Hash come from the newest
                    // remote config; this fresh config is used for the rest of the method.
                    config = await ConfigService.GetProductConfigAsync(deviceName, forceDownload: true);

                    bool retrieveSuccess = await FileRetriever.RetrieveFile(config.UpdateURL, zipFileName);
                    // Ordinal, case-sensitive comparison of FileUtil's hash text with config.Hash
                    // as stored.
                    bool validationSuccess = FileUtil.HashFromFile(zipFileName).Equals(config.Hash);
                    bool extractSuccess = false;
                    if (retrieveSuccess && validationSuccess) {
                        Logger.Info("Download valid, extract package");
                        // The current module is moved aside only now, so a failed download or
                        // validation leaves it in place. The rollback below restores it if
                        // extraction fails.
                        if (FileUtil.FileExists(assemblyPath)) {
                            // A stale backup from an earlier run is removed first, so the move has
                            // a free target.
                            if (FileUtil.FileExists(backupFileName)) {
                                FileUtil.FileDelete(backupFileName);
                            }
                            FileUtil.FileMove(assemblyPath, backupFileName);
                        }
                        try {
                            // Extracts into the shared products folder; the install event is sent
                            // only after the extractor returns without throwing.
                            ZipExtractor.ExtractProductPackage(extractFolder, zipFileName);
                            GoogleAnalyticsTracker.Instance.SendEvent("Device Package", "Install", productDeviceName, 0L);
                            extractSuccess = true;
                        }
                        catch (UpdateExistingLibraryFailedException ex) {
                            // The zip is kept as <device>.upd for CheckAndUpdatePendigInstalls,
                            // unless such a file already exists. The zip is then deleted and the
                            // exception is rethrown to the outer handler, which records an error
                            // event. Because the exception leaves the method, the rollback below
                            // does not run on this path.
                            Logger.Error("FAILURE: Installing product view model library for device " + deviceName + " failed, update after app restart");
                            string updateFile = Path.Combine(extractFolder, deviceName) + ".upd";
                            if (!FileUtil.FileExists(updateFile)) {
                                FileUtil.FileCopy(zipFileName, Path.Combine(productFolder, updateFile));
                            }

                            if (FileUtil.FileExists(zipFileName)) {
                                FileUtil.FileDelete(zipFileName);
                            }
                            throw ex;
                        }
                        catch (Exception ex) {
                            // Any other extraction error is only logged; extractSuccess stays
                            // false, so the rollback below runs.
                            Logger.Error(string.Format("Unknown Exception occurred when trying to extract product package, exception is {0}, stacktrace is {1}", ex, ex.StackTrace));
                        }
                    }
                    else {
                        // Raised before the current module is moved aside; the WebException
                        // handler below deletes the zip.
                        throw new WebException("Retrieving product package for " + deviceName + " failed. Reason: " + (!retrieveSuccess ? "Download failed" : "Validation failed"));
                    }

                    // Rollback: any partly extracted DLL is removed and the backup is moved back.
                    // The result is true when a backup existed, so the old module still loads. On
                    // a first install there is no backup and the result is false.
                    if (!extractSuccess) {
                        if (FileUtil.FileExists(assemblyPath)) {
                            FileUtil.FileDelete(assemblyPath);
                        }

                        if (FileUtil.FileExists(backupFileName)) {
                            FileUtil.FileMove(backupFileName, assemblyPath);
                            extractSuccess = true;
                        }
                        Logger.Error("FAILURE: Updating product view model library for device " + deviceName);
                    }
                    else {
                        // The backup is kept only until a successful extraction.
                        if (FileUtil.FileExists(backupFileName)) {
                            FileUtil.FileDelete(backupFileName);
                        }
                        Logger.Error("SUCCESS: Updating product view model library for device " + deviceName);
                    }

                    // The zip is removed after either outcome; a retry downloads it again.
                    if (FileUtil.FileExists(zipFileName)) {
                        FileUtil.FileDelete(zipFileName);
                    }

                    return extractSuccess;
                }
                else {
                    // With no update due, the installed module must still meet MinFirmwareVersion
                    // before it is loaded.
                    bool isFirmwareVerReqd = await IsRequiresFirmwareUpdate(config, device);
                    if (isFirmwareVerReqd) {
                        throw new VersionMismatchException("Product of version " + config.DeviceAssemblyVersion + " requires minimum firmware version of " + config.MinFirmwareVersion) { RequiredFirmwareVersion = new Version(config.MinFirmwareVersion) };
                    }
                    else {
                        return true;
                    }
                }
            }
            catch (UpdateExistingLibraryFailedException ex) {
                // Records an error event with the exception's HResult, then rethrows.
                Talrerio.Platform.Analytics.GoogleAnalyticsTracker.Instance.SendEvent("Device Package", 
                    "Error", ex.HResult.ToString() ?? "", 0L);
                throw ex;
            }
            catch (WebException ex) {
                // Removes a partial or unvalidated download before rethrowing.
                if (FileUtil.FileExists(zipFileName)) {
                    FileUtil.FileDelete(zipFileName);
                }

                throw ex;
            }
            catch (VersionMismatchException ex) {
                throw ex;
            }
            catch (Exception ex) {
                // Unexpected errors are swallowed, so the method returns false and
                // LoadProductViewModel returns null.
                Logger.Error(string.Format("Unknown error occurred in CheckAndUpdateProductPackage, exception is {0}, stacktrace is {1}", ex, ex.StackTrace));
            }
            return false;
        }

        /// <summary>
        /// Only applies when the config has a FirmwareVersionRequirement. Returns true when
        /// CheckVersion(firmware, ComponentVersion) is anything other than ExpectedHigher and
        /// CheckVersion(installed product version, MinProductVersion) is ExpectedHigher, the result
        /// CheckHasUpdate logs as current &lt; available. Example: firmware 3.0 against 2.5 passes
        /// the first test, and installed 1.0 against 1.2 gives true.
        /// </summary>
        private async Task<bool> IsFWVerReqNeedUpdate(ProductViewModelConfig config,
           Device device, string assemblyPath)
        {
            if (config.FirmwareVersionRequirement != null) {
                string firmwareStr = await GetFirmwareFeature(device).GetValue<string>("FirmwareVersionParameterId");
                // Keeps the text before the first space, so a value such as "2.1.0 rc" becomes
                // "2.1.0"; a value with no space is used whole.
                string firmwareVersion = firmwareStr.Split(' ')[0];
                string firmwareComponentReqVer = config.FirmwareVersionRequirement.ComponentVersion;
                bool isUpdtReqd = VersionChecker.CheckVersion(firmwareVersion, firmwareComponentReqVer) != VersionCheckResult.ExpectedHigher;
                if (isUpdtReqd) {
                    // Uses the same SBConV1 folder mapping as CheckAndUpdateProductPackage, so the
                    // version is read from the same module.
                    string currentProductVersion = GetCurrentProductVersion(IsSBConV1(device.DeviceName) ? "SBConV1" : device.DeviceName, assemblyPath);
                    if (VersionChecker.CheckVersion(currentProductVersion, config.FirmwareVersionRequirement.MinProductVersion) == VersionCheckResult.ExpectedHigher) {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// False when MinFirmwareVersion is empty or no firmware feature is found; otherwise true
        /// when CheckVersion(device firmware, MinFirmwareVersion) reports ExpectedHigher.
        /// </summary>
        private async Task<bool> IsRequiresFirmwareUpdate(ProductViewModelConfig config, Device device)
        {
            string requiredFWVersion = config.MinFirmwareVersion;
            if (!string.IsNullOrEmpty(requiredFWVersion)) {
                IAggregatedFeatureAsync firmwareFeature = GetFirmwareFeature(device);
                if (firmwareFeature != null) {
                    string firmwareStr = await firmwareFeature.GetValue<string>("FirmwareVersionParameterId");
                    string firmwareVersion = firmwareStr.Split(' ')[0];
                    VersionCheckResult result = VersionChecker.CheckVersion(firmwareVersion, requiredFWVersion);
                    return result == VersionCheckResult.ExpectedHigher;
                }
            }
            return false;
        }

        /// <summary>
        /// Compares the running assembly version reported by LibraryUtil with requiredVersion; true
        /// means the app falls short of it.
        /// </summary>
        private bool IsRequiresAppUpdate(ProductViewModelConfig config, string requiredVersion)
        {
            string appVersion = LibraryUtil.GetExecutingAssemblyVersion().ToString();
            VersionCheckResult result = VersionChecker.CheckVersion(appVersion, requiredVersion);
            return result == VersionCheckResult.ExpectedHigher;
        }

        /// <summary>
        /// Returns the local file for a validated update, or null. Which branch runs depends on the
        /// config: a Firmware or Driver component with an UpdateURL; no Firmware component, which
        /// falls back to the firmware update service; or no Driver component, which falls back to
        /// the driver service. A null config, a component without a URL, or any other component
        /// type gives null.
        /// </summary>
        public async Task<FileInfo> UpdateComponentAsync(string deviceId, EComponent eComponent)
        {
            ProductViewModelConfig config = await ConfigService.GetProductConfigAsync(deviceId);
            if (config != null) {
                var component = GetComponent(config, eComponent);
                if (component != null && !string.IsNullOrEmpty(component.UpdateURL)) {
                    // The local name is the URL's last path segment, e.g. ".../pkg/fw_2.zif"
                    // becomes <products folder>\fw_2.zif.
                    string outputFile = Path.Combine(DeploymentUtils.GetProductsFolder(), Path.GetFileName(component.UpdateURL));
                    bool ret = true;
                    // An existing file is reused when its signature checks out; otherwise it is
                    // downloaded and compared with the upper-cased component hash.
                    if (!FileUtil.FileExists(outputFile) || !FileUtils.CheckSignatureFromFile(outputFile)) {
                        try {
                            bool result = await FileRetriever.RetrieveFile(component.UpdateURL, outputFile);
                            ret = result;
                            if (ret) {
                                ret = FileUtil.HashFromFile(outputFile).Equals(component.Hash.ToUpper());
                            }
                            else {
                                FileUtil.FileDelete(outputFile);
                            }
                        }
                        catch (Exception ex) {
                            ret = false;
                            Logger.Debug(ex.ToString());
                        }
                    }

                    // For .zif files only the download and hash result and a non-empty size are
                    // checked, never the signature. Any other extension also needs a passing
                    // signature check, and a file that fails it is deleted.
                    if (Path.GetExtension(outputFile) == ".zif") {
                        if (!ret) {
                            if (FileUtil.FileExists(outputFile)) {
                                FileUtil.FileDelete(outputFile);
                            }

                            return null;
                        }

                        if (new FileInfo(outputFile).Length == 0 &&
                            FileUtil.FileExists(outputFile)) {
                            FileUtil.FileDelete(outputFile);

                            return null;
                        }

                        return new FileInfo(outputFile);
                    }
                    else if (ret && FileUtil.FileExists(outputFile)) {
                        bool isValid = FileUtil.CheckSignatureFromFile(outputFile);
                        if (isValid) {
                            return new FileInfo(outputFile);
                        }
                        else if (FileUtil.FileExists(outputFile)) {
                            FileUtil.FileDelete(outputFile);
                        }
                    }
                }
                else if (component == null && eComponent == EComponent.Firmware) {
                    // Uses the service's cached UpdateUrl, falling back to GetUpdateUrl when it is
                    // empty.
                    var updateUrl = ComponentUpdateServicePool.Instance.GetFirmwareUpdateService(deviceId).UpdateUrl;
                    if (string.IsNullOrEmpty(updateUrl)) {
                        updateUrl = ComponentUpdateServicePool.Instance.GetFirmwareUpdateService(deviceId).GetUpdateUrl();
                    }
                    string outputFile = Path.Combine(DeploymentUtils.GetProductsFolder(), Path.GetFileName(updateUrl));
                    bool ret = true;
                    // An existing file is returned without running ValidateUpdateFile again. A
                    // fresh download that is empty is deleted and gives null, and a failed
                    // download is deleted.
                    if (!FileUtil.FileExists(outputFile)) {
                        try {
                            ret = await FileRetriever.RetrieveFile(updateUrl, outputFile);
                            var fileInfo = new FileInfo(outputFile);
                            if (fileInfo.Length == 0 &&
                                FileUtil.FileExists(outputFile)) {
                                FileUtil.FileDelete(outputFile);

                                return null;
                            }
                            if (ret) {
                                ret = ComponentUpdateServicePool.Instance.GetFirmwareUpdateService(deviceId).ValidateUpdateFile(outputFile);
                            }
                            else {
                                FileUtil.FileDelete(outputFile);
                            }
                        }
                        catch (Exception ex) {
                            ret = false;
                            Logger.Debug(ex.ToString());
                        }
                    }
                    if (ret && FileUtil.FileExists(outputFile)) {
                        return new FileInfo(outputFile);
                    }
                }
                else if (component == null && eComponent == EComponent.Driver) {
                    // Same flow as the firmware fallback, but through the driver update service.
                    var updateUrl = ComponentUpdateServicePool.Instance.GetDriverUpdateService(deviceId).UpdateUrl;
                    if (string.IsNullOrEmpty(updateUrl)) {
                        updateUrl = ComponentUpdateServicePool.Instance.GetDriverUpdateService(deviceId).GetUpdateUrl();
                    }
                    if (string.IsNullOrEmpty(updateUrl)) {
                        Logger.Info("Driver updateUrl is invalid: " + updateUrl);
                    }
                    string outputFile = Path.Combine(DeploymentUtils.GetProductsFolder(), Path.GetFileName(updateUrl));
                    bool ret = true;
                    if (!FileUtil.FileExists(outputFile)) {
                        try {
                            ret = await FileRetriever.RetrieveFile(updateUrl, outputFile);
                            var fileInfo = new FileInfo(outputFile);
                            if (fileInfo.Length == 0 &&
                                FileUtil.FileExists(outputFile)) {
                                FileUtil.FileDelete(outputFile);

                                return null;
                            }
                            if (ret) {
                                ret = ComponentUpdateServicePool.Instance.GetDriverUpdateService(deviceId).ValidateUpdateFile(outputFile);
                            }
                            else {
                                FileUtil.FileDelete(outputFile);
                            }
                        }
                        catch (Exception ex) {
                            ret = false;
                            Logger.Debug(ex.ToString());
                        }
                    }
                    if (ret && FileUtil.FileExists(outputFile)) {
                        return new FileInfo(outputFile);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the signed application file, or null. When requiredVersion is given and
        /// CheckVersion(DeviceAssemblyVersion, requiredVersion) reports ExpectedHigher, the offered
        /// version falls short and nothing is downloaded.
        /// </summary>
        public async Task<FileInfo> UpdateApplicationAsync(string softwareId, string requiredVersion = null)
        {
            ProductViewModelConfig config = await ConfigService.GetProductConfigAsync(softwareId);
            if (config != null) {
                if (!string.IsNullOrEmpty(requiredVersion)) {
                    VersionCheckResult versionRet = VersionChecker.CheckVersion(config.DeviceAssemblyVersion, requiredVersion);
                    if (versionRet == VersionCheckResult.ExpectedHigher) {
                        return null;
                    }
                }

                // Named after DeviceAssemblyName as is, with no extension added.
                string outputFile = Path.Combine(DeploymentUtils.GetProductsFolder(), config.DeviceAssemblyName);
                bool ret = true;
                // A file that is already present and signed is reused; otherwise it is downloaded,
                // compared with the upper-cased config hash, and deleted on any failure.
                if (!FileUtil.FileExists(outputFile) || !FileUtil.CheckSignatureFromFile(outputFile)) {
                    try {
                        bool result = await FileRetriever.RetrieveFile(config.UpdateURL, outputFile);
                        ret = result;
                        if (ret) {
                            ret = FileUtil.HashFromFile(outputFile).Equals(config.Hash.ToUpper());
                        }

                        if (!ret) {
                            FileUtil.FileDelete(outputFile);
                        }
                    }
                    catch (Exception ex) {
                        ret = false;
                        Logger.Debug(ex.ToString());
                    }
                }

                // The signature is checked even after a fresh download; a file that fails is
                // deleted and gives null.
                if (ret && FileUtil.FileExists(outputFile)) {
                    bool isValid = FileUtil.CheckSignatureFromFile(outputFile);
                    if (isValid) {
                        return new FileInfo(outputFile);
                    }
                    else if (FileUtil.FileExists(outputFile)) {
                        FileUtil.FileDelete(outputFile);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Defaults to the config's UpdateURL. A component's own URL overrides it, and a missing
        /// Firmware or Driver component uses its update service's URL instead. ProductModule has no
        /// component, so it keeps UpdateURL. Returns 0 when there is no config or no URL.
        /// </summary>
        public async Task<long> GetUpdateFileSizeAsync(string productId, EComponent eComponent = EComponent.ProductModule)
        {
            ProductViewModelConfig config = await ConfigService.GetProductConfigAsync(productId);
            Component component = config != null ? GetComponent(config, eComponent) : null;
            if (config != null) {
                string webFileURL = config.UpdateURL;

                if (component != null && !string.IsNullOrEmpty(component.UpdateURL)) {
                    webFileURL = component.UpdateURL;
                }
                else if (eComponent == EComponent.Firmware && component == null) {
                    webFileURL = ComponentUpdateServicePool.Instance.GetFirmwareUpdateService(config.DeviceName).GetUpdateUrl();
                }
                else if (eComponent == EComponent.Driver && component == null) {
                    webFileURL = ComponentUpdateServicePool.Instance.GetDriverUpdateService(config.DeviceName).GetUpdateUrl();
                }

                if (!string.IsNullOrEmpty(webFileURL)) {
                    return await FileUtil.GetWebFileSizeAsync(webFileURL);
                }
            }
            return 0;
        }

        /// <summary>
        /// Null means not installed: the DLL and the device's product folder must both exist before
        /// the file version is read.
        /// </summary>
        private string GetCurrentProductVersion(string deviceName, string assemblyPath)
        {
            string productLibraryPath = DeploymentUtils.GetProductFolder(deviceName);
            if (FileUtil.FileExists(assemblyPath) && FileUtil.DirectoryExists(productLibraryPath)) {
                string libraryVersion = FileUtil.GetFileVersionInfo(assemblyPath);
                return libraryVersion;
            }
            return null;
        }

        private bool IsPackageUpdateAvailable(ProductViewModelConfig config, string currentProductVersion)
        {
            // An empty current version counts as an update, so a missing module gets installed.
            if (!string.IsNullOrEmpty(currentProductVersion)) {
                Logger.Info("Check if package update required. Current Version number: " + currentProductVersion);
                return CheckHasUpdate(config.DeviceName, currentProductVersion, config.DeviceAssemblyVersion);
            }
            else {
                // assembly not found in product library folder or version file not found
                // Product not installed previously
                Logger.Info("Package for device " + config.DeviceName + " not found, download required!");
                return true;
            }
        }

        /// <summary>
        /// Compares against the component's Version when both versions are known. A missing
        /// Firmware or Driver component falls back to the service's latest version. An empty
        /// currentVersion, or any other case, reports no update.
        /// </summary>
        private bool IsComponentUpdateAvailable(ProductViewModelConfig config, EComponent eComponent, string currentVersion)
        {
            Component component = GetComponent(config, eComponent);
            if (!string.IsNullOrEmpty(currentVersion) && component != null && !string.IsNullOrEmpty(component.Version)) {
                Logger.Info(string.Format("Check if component {0} update required. Current Version number: {1}", eComponent, currentVersion));
                return CheckHasUpdate(config.DeviceName, currentVersion, component.Version);
            }
            else if (component == null && eComponent == EComponent.Firmware && !string.IsNullOrEmpty(currentVersion)) {
                var databaseVersion = ComponentUpdateServicePool.Instance.GetFirmwareUpdateService(config.DeviceName).GetLatestVersion();
                return CheckHasUpdate(config.DeviceName, currentVersion, databaseVersion);
            }
            else if (component == null && eComponent == EComponent.Driver && !string.IsNullOrEmpty(currentVersion)) {
                var databaseVersion = ComponentUpdateServicePool.Instance.GetDriverUpdateService(config.DeviceName).GetLatestVersion();
                return CheckHasUpdate(config.DeviceName, currentVersion, databaseVersion);
            }
            else {
                Logger.Info(string.Format("Update of component {0} for device {1} not found", eComponent, config.DeviceName));
                return false;
            }
        }

        /// <summary>
        /// Only Firmware and Driver map to config entries; every other value, ProductModule
        /// included, yields null.
        /// </summary>
        private Component GetComponent(ProductViewModelConfig config, EComponent eComponent)
        {
            switch (eComponent) {
                case EComponent.Firmware:
                    return config.Firmware;
                case EComponent.Driver:
                    return config.Driver;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Only Equal and CurrentHigher mean up to date; any other result counts as an update, e.g.
        /// current "1.2" against available "1.3".
        /// </summary>
        private bool CheckHasUpdate(string softwareId, string currentVersion, string availableVersion)
        {
            VersionCheckResult versionCheck = VersionChecker.CheckVersion(currentVersion, availableVersion);
            if (versionCheck == VersionCheckResult.Equal || versionCheck == VersionCheckResult.CurrentHigher) {
                Logger.Info("Library version up to date, no need to do anything");
                return false;
            }
            else {
                Logger.Info("Update available for " + softwareId + ", version: " + currentVersion + " < " + availableVersion);
                return true;
            }
        }

        /// <summary>
        /// currentVersion must be non-null, since it is converted to text; checkOnline is passed on
        /// to ConfigService as its second argument.
        /// </summary>
        public async Task<bool> HasUpdateAsync(string softwareId, Version currentVersion, bool checkOnline = false)
        {
            ProductViewModelConfig config = await ConfigService.GetProductConfigAsync(softwareId, checkOnline);
            return config != null && IsPackageUpdateAvailable(config, currentVersion.ToString());
        }

        public async Task<bool> HasComponentUpdateAsync(string softwareId, EComponent eComponent, string currentDriverVersion, bool checkOnline = false)
        {
            ProductViewModelConfig config = await ConfigService.GetProductConfigAsync(softwareId, checkOnline);
            return config != null && IsComponentUpdateAvailable(config, eComponent, currentDriverVersion);
        }

        /// <summary>
        /// Loading and the signature check run on a thread-pool thread; activation runs after the
        /// await. Exceptions from inside Task.Run surface at the await and reach
        /// LoadProductViewModel's catch blocks.
        /// </summary>
        private async Task<ProductViewModel> LoadProductLibrary(Device device, ProductViewModelConfig config)
        {
            Type deviceViewModelType = null;
            await Task.Run(() =>
            {
                Logger.Info("Load product package assemblies.");
                string productDevice = device.DeviceName;
                if (IsSBConV1(device.DeviceName)) {
                    productDevice = "SBConV1";
                }

                // Load product language dlls first.
                string productFolder = DeploymentUtils.GetProductLanguageFolder(productDevice);
                LibraryUtil.LoadDlls(productFolder);

                // load Product Assembly later on.
                productFolder = DeploymentUtils.GetProductFolder(productDevice);
                LibraryUtil.LoadDlls(productFolder);

                // Same DLL path form as in CheckAndUpdateProductPackage, so the signature is
                // checked on the file that method installed.
                string assemblyPath = new FileInfo(productFolder + @"\" + config.DeviceAssemblyName + ".dll").FullName;
                if (!FileUtil.CheckSignatureFromFile(assemblyPath)) {
                    throw new InvalidOperationException("Invalid assembly signature.");
                }
                deviceViewModelType = LibraryUtil.GetTypeFromAssembly(assemblyPath, config.DeviceViewModelClassPath);
            });
            Logger.Info("Assemblies loaded, initialize product view model");
            // ProductViewModelActivator creates the view model from the resolved type and the
            // device.
            ProductViewModel deviceViewModel = ProductViewModelActivator.ProductForType(deviceViewModelType, device);
            return deviceViewModel;
        }

        /// <summary>
        /// These device names share the single "SBConV1" product folder; the match is exact and
        /// case-sensitive.
        /// </summary>
        private static bool IsSBConV1(string deviceName)
        {
            var isV1 = false;
            if (deviceName == "Vanguard"
                || deviceName == "Siege"
                || deviceName == "VanguardGer"
                || deviceName == "VanguardNor"
                || deviceName == "Kratos2"
                || deviceName == "Katana") {
                isV1 = true;
            }
            return isV1;
        }

        public async Task CheckAndUpdatePendigInstalls()
        {
            string packageFolder = DeploymentUtils.GetProductsFolder();
            // Each *.upd file is extracted into the products folder and deleted only after
            // success, so a failed file is retried on the next call. One failure does not stop the
            // others.
            foreach (string pkgUpdateFile in FileUtil.DirectoryEnumerateFiles(packageFolder, "*.upd")) {
                try {
                    Logger.Info("Pending product install file " + pkgUpdateFile + " found, try to install");
                    ZipExtractor.ExtractProductPackage(packageFolder, pkgUpdateFile);
                    // The event label is the file name without ".upd", e.g. "Vanguard.upd" gives
                    // "Vanguard".
                    GoogleAnalyticsTracker.Instance.SendEvent("Device Package", "Install", new FileInfo(pkgUpdateFile).Name.Replace(".upd", ""), 0L);
                    Logger.Info("Successfully installed " + pkgUpdateFile);
                    if (FileUtil.FileExists(pkgUpdateFile)) {
                        FileUtil.FileDelete(pkgUpdateFile);
                    }
                }
                catch (Exception ex) {
                    Logger.Error(string.Format("Cannot update pending update file {0}, Exception is {1}",
                        pkgUpdateFile, ex));
                    Talrerio.Platform.Analytics.GoogleAnalyticsTracker.Instance.SendEvent("Device Package", "Error", ex.HResult.ToString() ?? "", 0L);
                }
            }
            // The only await in the method; the task is already complete.
            await Task.FromResult<object>(null);
        }
    }
}
