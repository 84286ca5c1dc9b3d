/*
 * Keeps a fixed table of device view model configurations and installs or upgrades each device's
 * view model assembly. An update compares the installed DLL's file version against the table
 * through VersionChecker and moves the old DLL aside. It then fetches a zip through FileRetriever,
 * extracts it into the product folder and restores the backup if extraction fails.
 * CreateDeviceViewModel runs that update, loads the folder's DLLs through LibraryUtils and builds
 * the configured type by reflection. The names IsSBConV1 accepts share the SBConV1 folder.
 */
using log4net;
using System;
using System.Diagnostics;
using System.Linq;
using Talrerio.Platform.Devices.Models;
using ZalnoBex.UI.Framework.ViewModels;
using System.Collections.Generic;
using System.Threading.Tasks;
using ZalnoBex.DeviceLibrary;
using System.IO;
using System.Reflection;
using System.IO.Compression;

namespace ZalnoBex.Services
{
    public interface IProductViewModelLibraryService
    {
        Task<List<DeviceViewModelConfig>> GetAllProductViewModelConfigsTaskAsync(string deviceName);
        Task<DeviceViewModelConfig> GetProductViewModelConfigTaskAsync(string deviceName);
        Task UpdateProductViewModelLibrariesAsync();
        Task UpdateProductViewModelLibrariesAsync(List<string> deviceNames);
        Task UpdateProductViewModelLibraryAsync(string deviceName);

        Task<ProductViewModel> CreateDeviceViewModel(Device device);
    }
    
    public class DefaultProductViewModelLibraryService : IProductViewModelLibraryService
    {
        #region Attributes
        private static readonly ILog Logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// The constructor is private, so this shared instance is the only one, and its configList
        /// is filled once when it is built.
        /// </summary>
        public static readonly DefaultProductViewModelLibraryService Instance = new DefaultProductViewModelLibraryService();
        /// <summary>
        /// Both collaborators can be replaced; each update reads them at call time, so a new value
        /// affects later updates.
        /// </summary>
        public VersionChecker VersionChecker { get; set; } = new VersionChecker();
        public IFileRetriever FileRetriever { get; set; } = new DefaultFileRetriever();
        private List<DeviceViewModelConfig> configList = new List<DeviceViewModelConfig>();
        #endregion




        #region Methods
        /// <summary>
        /// Private constructor
        /// </summary>
        private DefaultProductViewModelLibraryService()
        {
            // Eleven entries. The six names IsSBConV1 accepts all use the ZalnoBex.SBConV1
            // assembly, view model type and package.
            configList.Add(new DeviceViewModelConfig("AE5", "ZalnoBex.AE5", "1.0.0.0", "ZalnoBex.AE5.ViewModels.AE5ViewModel", @"C:\Dev\VS2015\ElroVan\MockUpdates\AE5\ZalnoBex.AE5.zip"));
            configList.Add(new DeviceViewModelConfig("SBXProStudio", "ZalnoBex.SBXProStudio", "1.0.0.0", "ZalnoBex.SBXProStudio.ViewModels.SBXProStudioViewModel", @"C:\Dev\VS2015\ElroVan\MockUpdates\Malcolm\ZalnoBex.SBXProStudio.zip"));
            configList.Add(new DeviceViewModelConfig("SBX360", "ZalnoBex.SBX360", "1.0.0.0", "ZalnoBex.SBX360.ViewModels.SBX360ViewModel", @"C:\Dev\VS2015\ElroVan\MockUpdates\SBX360\ZalnoBex.SBX360.zip"));
            configList.Add(new DeviceViewModelConfig("SBX720", "ZalnoBex.SBX720", "1.0.0.0", "ZalnoBex.SBX720.ViewModels.SBX720ViewModel", @"C:\Dev\VS2015\ElroVan\MockUpdates\SBX720\ZalnoBex.SBX720.zip"));
            configList.Add(new DeviceViewModelConfig("Appo", "ZalnoBex.SBConV1", "1.0.0.0", "ZalnoBex.SBConV1.ViewModels.SBConV1ViewModel", @"C:\Dev\VS2015\ElroVan\MockUpdates\SBConV1\ZalnoBex.SBConV1.zip"));
            configList.Add(new DeviceViewModelConfig("AppoGer", "ZalnoBex.SBConV1", "1.0.0.0", "ZalnoBex.SBConV1.ViewModels.SBConV1ViewModel", @"C:\Dev\VS2015\ElroVan\MockUpdates\SBConV1\ZalnoBex.SBConV1.zip"));
            configList.Add(new DeviceViewModelConfig("AppoNor", "ZalnoBex.SBConV1", "1.0.0.0", "ZalnoBex.SBConV1.ViewModels.SBConV1ViewModel", @"C:\Dev\VS2015\ElroVan\MockUpdates\SBConV1\ZalnoBex.SBConV1.zip"));
            configList.Add(new DeviceViewModelConfig("Cody", "ZalnoBex.SBConV1", "1.0.0.0", "ZalnoBex.SBConV1.ViewModels.SBConV1ViewModel", @"C:\Dev\VS2015\ElroVan\MockUpdates\SBConV1\ZalnoBex.SBConV1.zip"));
            configList.Add(new DeviceViewModelConfig("Kratos2", "ZalnoBex.SBConV1", "1.0.0.0", "ZalnoBex.SBConV1.ViewModels.SBConV1ViewModel", @"C:\Dev\VS2015\ElroVan\MockUpdates\SBConV1\ZalnoBex.SBConV1.zip"));
            configList.Add(new DeviceViewModelConfig("Avenger", "ZalnoBex.SBConV1", "1.0.0.0", "ZalnoBex.SBConV1.ViewModels.SBConV1ViewModel", @"C:\Dev\VS2015\ElroVan\MockUpdates\SBConV1\ZalnoBex.SBConV1.zip"));
            configList.Add(new DeviceViewModelConfig("SBXOffline", "ZalnoBex.SBXOffline", "1.0.0.0", "ZalnoBex.SBXOffline.ViewModels.SBXOfflineViewModel", @"C:\Dev\VS2015\ElroVan\MockUpdates\SBXOffline\ZalnoBex.SBXOffline.zip"));
        }

        /// <summary>
        /// Logs every outcome, including a missing config, and does not throw for failures inside
        /// the try. It returns early when the installed DLL is not older than the table's version.
        /// </summary>
        public async Task UpdateProductViewModelLibraryAsync(string deviceName)
        {
            try
            {
                Logger.Info($"Updating product view model library for device {deviceName}");


                // first find out if device is Appo, SBConV1, specific or default
                string productName = deviceName;
                // SBConV1-family devices share the "SBConV1" product folder, while their config is
                // still looked up by the original device name.
                if (IsSBConV1(deviceName))
                {
                    productName = "SBConV1";
                }
                // For "AE5" this is BaseDirectory + Product\AE5. The folder is created so the
                // first install has somewhere to copy and extract into.
                string folder = DeploymentUtils.GetProductFolder(productName);
                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }
                DeviceViewModelConfig config = await GetProductViewModelConfigTaskAsync(deviceName);
                if (config == null)
                {
                    Logger.Error($"Not able to get DeviceViewModelConfig for device {deviceName}");
                    return;
                }
                // For AE5 the DLL is ...\Product\AE5\ZalnoBex.AE5.dll, with ZalnoBex.AE5.dll.bkp
                // and ZalnoBex.AE5.dll.zip beside it.
                string assemblyPath = new FileInfo($@"{folder}\{config.DeviceAssemblyName}.dll").FullName;
                string extractFoler = new FileInfo($@"{folder}").FullName;
                string backupFileName = $"{assemblyPath}.bkp";
                string zipFileName = $"{assemblyPath}.zip";


                // With no installed DLL the version check is skipped and the package is always
                // fetched.
                if (File.Exists(assemblyPath))
                {
                    FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(assemblyPath);
                    Logger.Info($"File: { versionInfo.FileDescription}, Version number: {versionInfo.FileVersion}");
                    VersionCheckResult result = VersionChecker.CheckVersion(versionInfo.FileVersion, config.DeviceAssemblyVersion);
                    if (result == VersionCheckResult.ExpectedHigher)
                    { 
                        // Moving the DLL aside keeps it restorable and frees its name for the
                        // extracted copy; File.Move throws if a .bkp already exists.
                        File.Move(assemblyPath, backupFileName);
                        // proceed to download file, extract to deviceFolder
                    }
                    else
                    {
                        Logger.Info($"library version up to date, no need to do anything");
                        return;
                    }
                }
                // With DefaultFileRetriever, UpdateURL is a file path copied to zipFileName; false
                // skips extraction and takes the restore path.
                bool fileRetrieveSuccess = await FileRetriever.RetrieveFile(config.UpdateURL, zipFileName);
                bool fileExtractSuccess = false;
                if (fileRetrieveSuccess)
                {
                    // attempt to unzip
                    try
                    {
                        // Extracts straight into the product folder, so the package's entries land
                        // beside the backup and the zip.
                        ZipFile.ExtractToDirectory(zipFileName, extractFoler);
                        fileExtractSuccess = true;
                    }
                    catch (Exception e)
                    {
                        Logger.Error($"Exception occurred when trying to unzip file, exception is {e}, stacktrace is {e.StackTrace}");
                    }
                }
                // Any DLL at assemblyPath, such as one from a partial extraction, is deleted
                // first, because File.Move will not overwrite it when the backup is moved back.
                if (!fileExtractSuccess)
                {
                    // something is wrong, revert back to older version
                    if (File.Exists(assemblyPath))
                    {
                        File.Delete(assemblyPath);
                    }
                    if (File.Exists(backupFileName))
                    {
                        File.Move(backupFileName, assemblyPath);
                    }
                    Logger.Error($"FAILURE: Updating product view model library for device {deviceName}");
                }
                else
                {
                    // unzip success, remove backup file
                    if (File.Exists(backupFileName))
                    {
                        File.Delete(backupFileName);
                    }
                    Logger.Error($"SUCCESS: Updating product view model library for device {deviceName}");
                }
                // The zip is removed on both the success path and the failure path.
                if (File.Exists(zipFileName))
                {
                    File.Delete(zipFileName);
                } 
            }
            catch (Exception e)
            {
                // Also catches failures from File.Move, version parsing and folder creation, so
                // callers only see the log.
                Logger.Error($"Exception occurred in UpdateProductViewModelLibraryAsync, exception is {e}, stacktrace is {e.StackTrace}");
            }
        }

        /// <summary>
        /// Get the device specific (DeviceViewModel) ViewModel instantiated
        /// </summary>
        /// <param name="device"> The connected product object </param>
        public async Task<ProductViewModel> CreateDeviceViewModel(Device device)
        {

            // Runs the update first so the newest available DLL is on disk before anything is
            // loaded from the folder.
            await UpdateProductViewModelLibraryAsync(device.DeviceName);

            // Returns null for names not in configList; the update above has already logged the
            // same miss.
            DeviceViewModelConfig config = await GetProductViewModelConfigTaskAsync(device.DeviceName);
            if (config == null)
            {
                Logger.Error($"Not able to retrieve DeviceViewModelConfig for device {device.DeviceName}, returning null");
                return null;
            }

            try
            {
                // common for AppoX, just use SBConV1
                // ViewModel is different for different device
                string deviceName = device.DeviceName;
                if (IsSBConV1(device.DeviceName))
                {
                    deviceName = "SBConV1";
                }

                // Language DLLs from Product\<name>\Lang load before the product DLLs.
                // Directory.GetFiles throws if that folder is missing, and the catch turns this
                // into a null result.
                string commonLanguageFolder = DeploymentUtils.GetProductLanguageFolder(deviceName);
                LibraryUtils.LoadDlls(commonLanguageFolder);

                string folder = DeploymentUtils.GetProductFolder(deviceName);

                //load Device product dll
                LibraryUtils.LoadDlls(folder);

                //  load ViewModel dll
                string path = new FileInfo($@"{folder}\{config.DeviceAssemblyName}.dll").FullName;
                Assembly viewModelAssembly = Assembly.LoadFrom(path);
                // GetType returns null for an unknown class path, so CreateInstance throws and the
                // method returns null.
                Type type = viewModelAssembly.GetType(config.DeviceViewModelClassPath);
                // The view model type needs a public constructor that accepts the Device.
                return (ProductViewModel)Activator.CreateInstance(type, new object[] { device });
            }
            catch (Exception e)
            {
                Logger.Error($"Error in creating Device View Model, returning null, exception is {e}, stacktrace is {e.StackTrace}");
                return null;
            }
        }
        
        /// <summary>
        /// Uses an exact, case-sensitive match against the six names that share the SBConV1
        /// assembly; any other name gives false.
        /// </summary>
        private static bool IsSBConV1(string ADeviceName)
        {
            bool isSBConV1 = false;
            if (ADeviceName == "Appo" || ADeviceName == "Cody"
                || ADeviceName == "AppoGer" || ADeviceName == "AppoNor"
                || ADeviceName == "Kratos2" || ADeviceName == "Avenger")
            {
                isSBConV1 = true;
            }
            return isSBConV1;
        }

        /// <summary>
        /// Uses an exact, case-sensitive DeviceName match and returns the first entry or null. It
        /// completes synchronously, since nothing is awaited.
        /// </summary>
        public async Task<DeviceViewModelConfig> GetProductViewModelConfigTaskAsync(string deviceName)
        {
            return configList.FirstOrDefault(config => config.DeviceName.Equals(deviceName));
        }

        /// <summary>
        /// Returns the live configList rather than a copy, and deviceName is not used.
        /// </summary>
        public async Task<List<DeviceViewModelConfig>> GetAllProductViewModelConfigsTaskAsync(string deviceName)
        {
            return configList;
        }

        /// <summary>
        /// Starts an update for each configured device in list order; each call's task is discarded
        /// inside the lambda.
        /// </summary>
        public async Task UpdateProductViewModelLibrariesAsync()
        {
            configList.ForEach(config =>
            {
                UpdateProductViewModelLibraryAsync(config.DeviceName);
            });
        }

        /// <summary>
        /// Does the same for the given names; an unknown name only logs an error inside its own
        /// update.
        /// </summary>
        public async Task UpdateProductViewModelLibrariesAsync(List<string> deviceNames)
        {
            deviceNames.ForEach(deviceName =>
            {
                UpdateProductViewModelLibraryAsync(deviceName);
            });
        }
        #endregion
    }
}
