/*
 * Makes sure a device's product module is installed at the version its configuration names, then
 * loads it and creates its view model. LoadProductViewModel gets the configuration from
 * ProductConfigService. CheckAndUpdateProductPackage compares the installed assembly and, when
 * needed, downloads the package zip, checks its hash, backs up the old assembly and extracts the
 * zip into the products folder. LoadProductLibrary then loads the signature-checked assemblies and
 * instantiates the configured view model type. Files that cannot be replaced leave the zip behind
 * as a .upd file for CheckAndUpdatePendigInstalls.
 */
using ZalnoBex.UI.Framework.Utils;
using ZalnoBex.UI.Framework.ViewModels;
using Talrerio.Platform.Analytics;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Network;
using Talrerio.Platform.Storage.Utils;
using Talrerio.SXFiConnect.DeviceLibrary;
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Threading.Tasks;

namespace Talrerio.SXFiConnect.Services
{
    public class ProductPackageManager : IProductPackageManager
    {
        private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public static ProductPackageManager Instance { get; } = new ProductPackageManager();

        public VersionChecker VersionChecker { get; set; } = new VersionChecker();

        public IFileRetriever FileRetriever { get; set; } = new WebFileRetriever();

        /// <summary>
        /// Extracts in two passes over the same archive: first the DLLs already on disk, then
        /// everything else. The first pass decides whether existing files get overwritten.
        /// </summary>
        private void ExtractProductPackage(string extractFoler, string bundleFile)
        {
            using (var zip = ZipFile.OpenRead(bundleFile))
            {
                bool overwriteAll = InstallProductDLLs(extractFoler, zip);
                InstallRemainingDependencies(extractFoler, zip, overwriteAll);
            }
        }



        /// <summary>
        /// Resolves an entry to a full path and throws InvalidDataException for any entry that
        /// lands outside the extraction folder. The added trailing separator keeps a folder such as
        /// C:\p from matching C:\p2\x. An entry named ..\x resolves above the folder and is
        /// rejected.
        /// </summary>
        private static string GetEntryPath(string extractFoler, ZipArchiveEntry entry)
        {
            string baseFolder = Path.GetFullPath(extractFoler);
            if (!baseFolder.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                baseFolder += Path.DirectorySeparatorChar;
            }
            string entryPath = Path.GetFullPath(Path.Combine(extractFoler, entry.FullName));
            if (!entryPath.StartsWith(baseFolder, StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidDataException(string.Format("The package entry {0} points outside of the extraction folder", entry.FullName));
            }
            return entryPath;
        }

        /// <summary>
        /// Handles only DLL entries whose target file already exists; new DLLs are left to the
        /// second pass. Each one is extracted beside the original as .tmp and the two file versions
        /// are compared. The first NEW result turns on replacement for that DLL and every later
        /// one. Example: a.dll EQUAL, b.dll NEW, c.dll EQUAL replaces b and c here, and the true
        /// result makes the second pass overwrite every entry, a included.
        /// </summary>
        private bool InstallProductDLLs(string extractFoler, ZipArchive zip)
        {
            bool overwriteAll = false;
            foreach (ZipArchiveEntry entry in zip.Entries)
            {
                string entryPath = GetEntryPath(extractFoler, entry);
                if (entry.FullName.EndsWith(".dll", StringComparison.OrdinalIgnoreCase)
                    && File.Exists(entryPath))
                {
                    FileVersionInfo originalFileVersionInfo = FileVersionInfo.GetVersionInfo(entryPath);
                    string tempedEntryPath = $"{entryPath}{".tmp"}";
                    try
                    {
                        entry.ExtractToFile(tempedEntryPath);
                        FileVersionInfo extractedFileVersionInfo = FileVersionInfo.GetVersionInfo(tempedEntryPath);

                        var checkResult = VersionChecker.CheckVersion(
                            originalFileVersionInfo.FileVersion,
                            extractedFileVersionInfo.FileVersion);

                        // The flag stays set once the package holds a newer copy of any existing DLL.
                        overwriteAll = overwriteAll || checkResult == VersionCheckResult.NEW;

                        if (overwriteAll)
                        {
                            if (File.Exists(entryPath))
                            {
                                File.Delete(entryPath);
                            }
                            File.Move(tempedEntryPath, entryPath);
                        }

                    }
                    catch (IOException iox)
                    {
                        // A file that cannot be replaced surfaces as
                        // UpdateExistingLibraryFailedException, which the caller turns into a
                        // pending install.
                        throw new UpdateExistingLibraryFailedException(string.Format("The product module library file {0} could not be replaced on runtime, Error: {1}", entryPath, iox));
                    }
                    finally
                    {
                        // Also runs after a successful move; File.Delete does nothing when the
                        // file is already gone.
                        File.Delete(tempedEntryPath);
                    }

                }
            }
            return overwriteAll;
        }
        /// <summary>
        /// Creates directory entries and extracts file entries, skipping files that already exist
        /// unless replaceExisting is set, in which case they are overwritten.
        /// </summary>
        private static void InstallRemainingDependencies(string extractFoler, ZipArchive zip, bool replaceExisting)
        {
            foreach (ZipArchiveEntry entry in zip.Entries)
            {
                string entryPath = GetEntryPath(extractFoler, entry);
                if (FileUtils.IsPathDirectory(entryPath))
                {
                    if (!Directory.Exists(entryPath))
                    {
                        Directory.CreateDirectory(entryPath);
                    }
                }
                else
                {
                    if (replaceExisting || !File.Exists(entryPath))
                    {
                        try
                        {
                            FileInfo fileinfo = new FileInfo(entryPath);
                            if (!fileinfo.Directory.Exists)
                            {
                                Directory.CreateDirectory(fileinfo.Directory.FullName);
                            }
                            entry.ExtractToFile(entryPath, true);
                        }
                        catch (IOException)
                        {
                            throw new UpdateExistingLibraryFailedException(string.Format("The product module dependency file {0} could not be replaced on runtime", entryPath));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when the device has no configuration, the configuration has no assembly
        /// version, the package check returns false, or creating the view model fails for any
        /// reason other than a version mismatch. Exceptions thrown by the package check itself,
        /// such as WebException or UpdateExistingLibraryFailedException, are not caught here and
        /// reach the caller.
        /// </summary>
        public async Task<ProductViewModel> LoadProductViewModel(Device device)
        {
            IProductConfigService productService = ProductConfigService.Instance;
            Logger.Info($"Load product view model for device {device}");

            var config = await productService.GetProductConfigAsync(device.DeviceName);
            if (config != null)
            {
                if (string.IsNullOrEmpty(config.DeviceAssemblyVersion))
                {
                    return null;
                }
                var isPackageFound = await CheckAndUpdateProductPackage(config);

                if (isPackageFound)
                {
                    try
                    {
                        Logger.Info("Package found, load package.");
                        return await LoadProductLibrary(device, config);
                    }
                    catch (TargetInvocationException tie)
                    {
                        // Activator wraps exceptions from the view model constructor in
                        // TargetInvocationException, so a VersionMismatchException is unwrapped
                        // and rethrown.
                        if (tie.InnerException != null &&
                            tie.InnerException is VersionMismatchException)
                        {
                            VersionMismatchException vmx = (VersionMismatchException)tie.InnerException;
                            Logger.Error($"Module version doesn't match: {vmx}");
                            throw vmx;
                        }
                        else
                        {
                            Logger.Error($"Unknown Error initializing ProductViewModel, returning null, exception is {tie}, stacktrace is {tie.StackTrace}");
                            return null;
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Error($"Unknown Error initializing ProductViewModel, returning null, exception is {ex}, stacktrace is {ex.StackTrace}");

                        return null;
                    }
                }
            }
            Logger.Info($"Could not find product config, device {device} not supported.");
            return null;
        }

        /// <summary>
        /// Returns true when the installed module needs no update, when the app-against-module
        /// version check reports NEW, or when an update or backup restore succeeds. Returns false
        /// when an unexpected exception occurs. A failed download or hash check throws WebException
        /// after the zip is removed. Files that cannot be replaced throw
        /// UpdateExistingLibraryFailedException after the zip is kept for a pending install.
        /// </summary>
        public async Task<bool> CheckAndUpdateProductPackage(ProductViewModelConfig config)
        {
            if (config == null)
            {
                throw new ArgumentNullException("Parameter config of type ProductViewModelConfig must not be null");
            }

            string deviceName = config.DeviceName;
            string zipFileName = string.Empty;

            try
            {
                Logger.Info($"Attempt to load library for device {deviceName}");
                string strDeviceName = deviceName;
                // The six devices IsSBConV1 lists share one install folder named SBConV1, while
                // the zip is still named after the actual device.
                if (IsSBConV1(deviceName))
                {
                    strDeviceName = "SBConV1";
                    Logger.Info("Device is a SBConV1 device");
                }
                string folder = DeploymentUtils.GetProductFolder(strDeviceName);
                string productsFolder = DeploymentUtils.GetProductsFolder();
                if (!Directory.Exists(productsFolder))
                {
                    Directory.CreateDirectory(productsFolder);
                }
                string assemblyPath = new FileInfo($"{folder}\\{config.DeviceAssemblyName}.dll").FullName;
                string extractFoler = new FileInfo($"{productsFolder}").FullName;
                // The current assembly is moved here before extraction so it can be restored if
                // extraction fails.
                string backupFileName = $"{assemblyPath }.bkp";
                zipFileName = $"{Path.Combine(extractFoler, deviceName)}.zip";
                var isUpdateRequired = IsPackageUpdateRequired(config, strDeviceName, assemblyPath);
                if (isUpdateRequired)
                {
                    Logger.Info($"Update required, check app version {Assembly.GetExecutingAssembly().GetName().Version}");

                    VersionCheckResult checkResult = VersionChecker.CheckVersion(
                        Assembly.GetExecutingAssembly().GetName().Version.ToString(),
                        config.DeviceAssemblyVersion);

                    if (checkResult == VersionCheckResult.NEW)
                    {
                        Logger.Info("Ignore update, app is not on par with the product module");
                        return true;
                    }

                    Logger.Info("Update required, attempt to download and install package update");
                    // Reloads with forceDownload, so the update URL and hash come from a fresh
                    // list unless one was already downloaded.
                    config = await ProductConfigService.Instance.GetProductConfigAsync(deviceName, true);

                    var download = await FileRetriever.RetrieveFile(config.UpdateURL, zipFileName);
                    // The package is used only when the download succeeded and its hash equals the
                    // configured hash as an exact string.
                    bool hashMatch = FileUtils.HashFromFile(zipFileName).Equals(config.Hash);
                    bool updateSuccess = false;
                    if (download && hashMatch)
                    {
                        Logger.Info("Download valid, extract package");
                        if (File.Exists(assemblyPath))
                        {
                            if (File.Exists(backupFileName))
                            {
                                File.Delete(backupFileName);
                            }
                            File.Move(assemblyPath, backupFileName);
                        }
                        try
                        {
                            ExtractProductPackage(extractFoler, zipFileName);
                            GoogleAnalyticsTracker.Instance.SendEvent("Device Package", "Install", strDeviceName, 1L);
                            updateSuccess = true;
                        }
                        catch (UpdateExistingLibraryFailedException uelfex)
                        {
                            // The zip is copied to a .upd file in the products folder for
                            // CheckAndUpdatePendigInstalls, then deleted, and the exception is
                            // rethrown.
                            Logger.Error($"FAILURE: Installing product view model library for device {deviceName} failed, update after app restart");
                            string installingFile = $"{Path.Combine(extractFoler, deviceName)}.upd";
                            if (!File.Exists(installingFile))
                            {
                                File.Copy(zipFileName, Path.Combine(productsFolder, installingFile));
                            }
                            if (File.Exists(zipFileName))
                            {
                                File.Delete(zipFileName);
                            }
                            throw uelfex;
                        }
                        catch (Exception ex)
                        {
                            Logger.Error($"Unknown Exception occurred when trying to extract product package, exception is {ex}, stacktrace is {ex.StackTrace}");
                        }
                    }
                    else
                    {
                        throw new System.Net.WebException($"Retrieving product package for {deviceName} failed. Reason: " + (!download ? "Download failed" : "Validation failed"));
                    }

                    // After any other extraction failure, the assembly now at the path is deleted
                    // and the backup moved back. A restore counts as success, so the old module is
                    // loaded.
                    if (!updateSuccess)
                    {
                        if (File.Exists(assemblyPath))
                        {
                            File.Delete(assemblyPath);
                        }
                        if (File.Exists(backupFileName))
                        {
                            File.Move(backupFileName, assemblyPath);
                            updateSuccess = true;
                        }
                        Logger.Error($"FAILURE: Updating product view model library for device {deviceName}");

                    }
                    else
                    {
                        // After a successful update the backup is no longer needed.
                        if (File.Exists(backupFileName))
                        {
                            File.Delete(backupFileName);
                        }
                        Logger.Error($"SUCCESS: Updating product view model library for device {deviceName}");
                    }
                    if (File.Exists(zipFileName))
                    {
                        File.Delete(zipFileName);
                    }
                    return updateSuccess;
                }
                return true;
            }
            catch (UpdateExistingLibraryFailedException uex)
            {
                // Reports the failure to analytics with the exception's HResult before rethrowing.
                GoogleAnalyticsTracker.Instance.SendEvent("Device Package", "Error", uex.HResult + "", 1L);
                throw uex;
            }
            catch (System.Net.WebException wex)
            {
                if (File.Exists(zipFileName))
                {
                    File.Delete(zipFileName);
                }
                throw wex;
            }
            catch (Exception ex)
            {
                Logger.Error($"Unknown error occurred in CheckAndUpdateProductPackage, exception is {ex}, stacktrace is {ex.StackTrace}");
            }
            return false;
        }

        /// <summary>
        /// An update is required when the assembly or its product folder is missing, or when
        /// comparing the installed file version with the configured one gives anything but EQUAL or
        /// NEWER.
        /// </summary>
        private bool IsPackageUpdateRequired(ProductViewModelConfig config, string deviceName, string assemblyPath)
        {
            string folder = DeploymentUtils.GetProductFolder(deviceName);
            if (File.Exists(assemblyPath) && Directory.Exists(folder))
            {
                FileVersionInfo productFileVersionInfo = FileVersionInfo.GetVersionInfo(assemblyPath);
                Logger.Info($"Check if package update required. Existing file: {productFileVersionInfo.FileDescription}, Version number: {productFileVersionInfo.FileVersion}");

                var checkResult = VersionChecker.CheckVersion(productFileVersionInfo.FileVersion, config.DeviceAssemblyVersion);

                if (checkResult == VersionCheckResult.EQUAL || checkResult == VersionCheckResult.NEWER)
                {
                    Logger.Info("Library version up to date, no need to do anything");
                    return false;
                }
                Logger.Info($"Update of product library required for device {config.DeviceName}, version: {productFileVersionInfo.FileVersion} < {config.DeviceAssemblyVersion}");
                return true;
            }
            Logger.Info($"Package for device {config.DeviceName} not found, download required!");
            return true;
        }

        /// <summary>
        /// Loads assemblies on a thread-pool thread: the language folder's DLLs, then the product
        /// folder's DLLs, then the module assembly itself, each signature-checked, and takes the
        /// configured view model type by name. The instance is created afterwards with the device
        /// as its only constructor argument. A type name that is not found makes CreateInstance
        /// throw, which LoadProductViewModel turns into null.
        /// </summary>
        private async Task<ProductViewModel> LoadProductLibrary(Device device, ProductViewModelConfig config)
        {
            Type deviceViewModelType = null;
            await Task.Run(() =>
            {
                Logger.Info("Load product package assemblies.");
                string strDeviceName = device.DeviceName;
                if (IsSBConV1(device.DeviceName))
                {

                    strDeviceName = "SBConV1";
                }
                string commonFolder = DeploymentUtils.GetProductLanguageFolder(strDeviceName);

                LibraryUtils.LoadDlls(commonFolder);

                string productLocation = DeploymentUtils.GetProductFolder(strDeviceName);
                LibraryUtils.LoadDlls(productLocation);

                string assemblyPath = new FileInfo($"{productLocation}\\{config.DeviceAssemblyName}.dll").FullName;

                if (!FileUtils.CheckSignatureFromFile(assemblyPath))
                {
                    throw new InvalidOperationException("Invalid assembly signature.");
                }

                Assembly deviceViewModelAssembly = Assembly.LoadFrom(assemblyPath);
                deviceViewModelType = deviceViewModelAssembly.GetType(config.DeviceViewModelClassPath);
            });
            Logger.Info("Assemblies loaded, initialize product view model");
            var productVM = Activator.CreateInstance(deviceViewModelType, new object[] { device });
            return (ProductViewModel)productVM;
        }

        /// <summary>
        /// Exact, case-sensitive match against six device names that share the SBConV1 package
        /// folder.
        /// </summary>
        private static bool IsSBConV1(string deviceName)
        {
            bool isSbconV1Device = false;
            if (deviceName == "Vanguard" || deviceName == "Siege"
                || deviceName == "VanguardGer" || deviceName == "VanguardNor"
                || deviceName == "Kratos2" || deviceName == "Katana")
            {
                isSbconV1Device = true;
            }
            return isSbconV1Device;
        }


        /// <summary>
        /// Extracts each .upd file left by a failed in-place update into the products folder,
        /// reports the install and deletes the file. A failure is logged and reported, and the file
        /// stays for a later call. The work runs synchronously and the returned task is already
        /// complete.
        /// </summary>
        public async Task CheckAndUpdatePendigInstalls()
        {
            string productsFolder = DeploymentUtils.GetProductsFolder();
            
            foreach (string installFile in Directory.EnumerateFiles(productsFolder, "*.upd"))
            {
                try
                {
                    Logger.Info($"Pending product install file {installFile} found, try to install");
                    ExtractProductPackage(productsFolder, installFile);
                    // The analytics label is the file name without .upd, which is the device name
                    // the file was saved under.
                    GoogleAnalyticsTracker.Instance.SendEvent("Device Package", "Install", new FileInfo(installFile).Name.Replace(".upd", ""), 1L);
                    Logger.Info($"Successfully installed {installFile}");
                    if (File.Exists(installFile))
                    {
                        File.Delete(installFile);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error($"Cannot update pending update file {installFile}, Exception is {ex}");
                    GoogleAnalyticsTracker.Instance.SendEvent("Device Package", "Error", ex.HResult + "", 1L);
                }
            }
            await Task.FromResult((object)null);
        }
    }
}
