using Talrerio.Platform.Network;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Storage.Utils;
using ZalnoBex.UI.Framework.Services.Products;
using ZalnoBex.UI.Framework.Utils;
using ZalnoBex.UI.Framework.ViewModels;
using Talrerio.SBConnect2.DeviceLibrary;
using ProductViewModelConfig = Talrerio.SBConnect2.DeviceLibrary.ProductViewModelConfig;
using log4net;
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;

namespace Talrerio.SBConnect2.Services
{
	/// <summary>
	/// Singleton instance for Downloading, updating, existing or saving the product view model packages
	/// </summary>
	public class ProductPackageManager : IProductPackageManager
	{
		private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		public static ProductPackageManager Instance { get; } = new ProductPackageManager();

		public event DownloadProgressChangedEventHandler DownloadProgressChanged;

		public VersionChecker VersionChecker { get; set; } = new VersionChecker();

		public IFileRetriever FileRetriever { get; set; } = new WebFileRetriever();

		/// <summary>
		/// Creates the Product View Model class based on class name in the device config file.
		/// This method will first look for the DeviceViewModel dll in the product libraries folder, on the user's computer
		/// If not found, or the version is too old, go to server and retrieve device config file and DeviceViewModel dll, save to file system
		/// Then create a view model using reflection, and return it
		/// </summary>
		/// <exception>Reflection errors, Network errors</exception>
		public async Task<ProductViewModel> LoadProductViewModel(Device device)
		{
			IProductConfigService configService = ProductConfigService.Instance;

			Logger.Info($"Load product view model for device {device}");
			ProductViewModelConfig config = await configService.GetProductConfigAsync(device.DeviceName);

			if (config != null)
			{
                // if there is no device assemblyversion the user has done something bad to the products.json, and we cancel
                if (String.IsNullOrEmpty(config.DeviceAssemblyVersion))
                {
                    // Without a module version, no comparison against the installed library is
                    // possible, so the device is treated as unsupported.
                    return null;
                }

				// A false result falls through to the "not supported" log and returns null.
				bool successPackageLoad = await CheckAndUpdateProductPackage(config);

				if (successPackageLoad)
				{
					try
					{
						Logger.Info($"Package found, load package.");
						ProductViewModel viewModel = LoadProductLibrary(device, config);
						return viewModel;
					}
					catch (TargetInvocationException tie)
					{
						// Activator wraps constructor exceptions in TargetInvocationException. A
						// version mismatch is unwrapped and rethrown so callers can react to it,
						// while any other failure yields null.
						if (tie.InnerException != null && tie.InnerException is VersionMismatchException)
						{
							VersionMismatchException vme = (VersionMismatchException)tie.InnerException;
							Logger.Error($"Module version doesn't match: {vme}");
							throw vme;
						}
						else
						{
							Logger.Error($"Unknown Error initializing ProductViewModel, returning null, exception is {tie}, stacktrace is {tie.StackTrace}");
							return null;
						}
					}
					catch (Exception e)
					{
						Logger.Error($"Unknown Error initializing ProductViewModel, returning null, exception is {e}, stacktrace is {e.StackTrace}");
						return null;
					}
				}
			}
			Logger.Info($"Could not find product config, device {device} not supported.");
			return null;
		}
		
		/// <summary>
		/// Verifies that .dll with product is on local harddrive, and is current version
		/// returns true if the product library is available
		/// </summary>
		public async Task<bool> CheckAndUpdateProductPackage(ProductViewModelConfig config)
		{
			if (config == null) throw new ArgumentNullException("Parameter config of type ProductViewModelConfig must not be null");

			string deviceName = config.DeviceName;
			// Declared outside the try so the WebException handler can delete a partial download.
			string zipFileName = String.Empty;

			try
			{
				Logger.Info("Attempt to load library for device " + deviceName);

				//change deviceName to sbconV1 manually because 1.0.2.13 will launch SB live and stuck so user can't update sbcon
				string strDeviceName = deviceName;
				// These device names share the "SBConV1" product folder. The zip and .upd file
				// names still use the original device name.
				bool isSBConV1 = IsSBConV1(deviceName);
				if (isSBConV1)
				{
					strDeviceName = "SBConV1";
					Logger.Info($"Device is a SBConV1 device");

				}

				string assemblyFolder = DeploymentUtils.GetProductFolder(strDeviceName);

				string productsFolder = DeploymentUtils.GetProductsFolder();
				if (!Directory.Exists(productsFolder))
					Directory.CreateDirectory(productsFolder);

				string assemblyPath = new FileInfo(assemblyFolder + "\\" + config.DeviceAssemblyName + ".dll").FullName;

				// Packages are extracted relative to the products folder, not the device folder,
				// so the entry paths inside the zip decide where files land.
				string extractFoler = new FileInfo(productsFolder).FullName;

				string backupFileName = assemblyPath + ".bkp";
				zipFileName = Path.Combine(extractFoler, deviceName) + ".zip";

				bool packageUpdateRequired = IsPackageUpdateRequired(config, strDeviceName, assemblyPath);

				if (packageUpdateRequired == true)
				{
					Logger.Info($"Update required, check app version { System.Reflection.Assembly.GetExecutingAssembly().GetName().Version}");
					// When the app's own version compares as InstalledVersionLess against the
					// module version, the update is skipped and true is returned, even if the
					// library file is absent.
					VersionCheckResult versionCheckResult = VersionChecker.CheckVersion(System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString(), config.DeviceAssemblyVersion);
					if (versionCheckResult == VersionCheckResult.InstalledVersionLess)
					{
						Logger.Info("Ignore update, app is not on par with the product module");
						return true;
					}
					Logger.Info("Update required, attempt to download and install package update");
					
					// The list is fetched again with forceDownload so that UpdateURL and Hash come
					// from the online list and not from the saved copy.
					config = await ProductConfigService.Instance.GetProductConfigAsync(deviceName, true);

					bool fileRetrievedOkay = await FileRetriever.RetrieveFile(config.UpdateURL, zipFileName);

					// Compared case-sensitively with the upper-cased, space-free hash from the
					// config.
					bool hashValid = FileUtils.HashFromFile(zipFileName).Equals(config.Hash);

					bool updateSuccess = false;

					if (fileRetrievedOkay & hashValid)
                    {
                        Logger.Info("Download valid, extract package");
                        // The current DLL is moved aside so it can be restored if extraction
                        // fails. Any old backup is removed first because File.Move fails when the
                        // target exists.
                        if (File.Exists(assemblyPath))
                        {
                            if (File.Exists(backupFileName))
                                File.Delete(backupFileName);
                            File.Move(assemblyPath, backupFileName);
                        }
                        try
                        {
                            ExtractProductPackage(extractFoler, zipFileName);
                            updateSuccess = true;
                        }
                        catch (UpdateExistingLibraryFailedException uelfe)
                        {
                            Logger.Error($"FAILURE: Installing product view model library for device {deviceName} failed, update after app restart");
                            // When files are locked, the zip is kept as "<device>.upd" in the
                            // products folder for CheckAndUpdatePendigInstalls at the next start.
                            // An existing .upd file is not overwritten.
                            string updateFileName = Path.Combine(extractFoler, deviceName) + ".upd";
                            if (!File.Exists(updateFileName))
                                File.Copy(zipFileName, Path.Combine(productsFolder, updateFileName));
                            if (File.Exists(zipFileName))
                                File.Delete(zipFileName);
                            throw uelfe;
                        }
                        catch (Exception e)
                        {
                            // Other extraction errors are logged only. updateSuccess stays false,
                            // so the rollback below runs.
                            Logger.Error($"Unknown Exception occurred when trying to extract product package, exception is {e}, stacktrace is {e.StackTrace}");
                        }
					}
					else
					{
						// The WebException handler below deletes the zip and rethrows.
						throw new WebException("Retrieving product package for " + deviceName + " failed. Reason: " + (!fileRetrievedOkay ? "Download failed" : "Validation failed"));
					}

                    if (!updateSuccess)
                    {
                        // Rollback removes any partly written DLL and restores the backup. A
                        // restored backup counts as success, so the previous library is loaded.
                        if (File.Exists(assemblyPath))
                            File.Delete(assemblyPath);
                        if (File.Exists(backupFileName))
                        {
                            File.Move(backupFileName, assemblyPath);
                            updateSuccess = true;
                        }
                        Logger.Error($"FAILURE: Updating product view model library for device {deviceName}");
                    }
                    else
                    {
						// Delete backup file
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
					// False only when extraction failed and no backup existed to restore.
					return updateSuccess;
				}
				return true;
			}
			catch (UpdateExistingLibraryFailedException uelfe)
			{
				// Rethrown as is so callers can tell "update after restart" apart from other
				// failures, which the last handler turns into false.
				throw uelfe;
			}
			catch(WebException wex)
			{
				if (File.Exists(zipFileName))
					File.Delete(zipFileName);
				throw wex;
			}
			catch (Exception e)
			{
				Logger.Error($"Unknown error occurred in CheckAndUpdateProductPackage, exception is {e}, stacktrace is {e.StackTrace}");
			}
			// Any other error is logged and reported as the library being unavailable.
			return false;
		}

		private bool IsPackageUpdateRequired(ProductViewModelConfig config, string deviceName, string assemblyPath)
		{
			string deviceFolder = DeploymentUtils.GetProductFolder(deviceName);

			// This makes sure we have a valid install, the Directory will exist if the dll exist
			if (File.Exists(assemblyPath) && Directory.Exists(deviceFolder))
			{
				FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(assemblyPath);
				Logger.Info("Check if package update required. Existing file: " + versionInfo.FileDescription + ", Version number: " + versionInfo.FileVersion);
				VersionCheckResult versionCheckResult = VersionChecker.CheckVersion(versionInfo.FileVersion, config.DeviceAssemblyVersion);

				// Old and Ok both keep the installed file. Any other result, including versions
				// that cannot be compared, triggers a download.
				if (versionCheckResult == VersionCheckResult.Old || versionCheckResult == VersionCheckResult.Ok)
				{
					Logger.Info($"Library version up to date, no need to do anything");
					return false;
				}
				else
				{
					Logger.Info("Update of product library required for device " + config.DeviceName + ", version: " + versionInfo.FileVersion + " < " + config.DeviceAssemblyVersion);
					return true;
				}
			}
			else
			{
				Logger.Info("Package for device " + config.DeviceName + " not found, download required!");
				return true;
			}
		}

		private ProductViewModel LoadProductLibrary(Device device, ProductViewModelConfig config)
		{
			Type viewModelType = null;

			Logger.Info("Load product package assemblies.");

			//change deviceName to sbconV1 manually because 1.0.2.13 will launch SB live and stuck so user can't update sbcon
			string strDeviceName = device.DeviceName;
			bool isSBConV1 = IsSBConV1(device.DeviceName);
			if (isSBConV1)
			{
				strDeviceName = "SBConV1";
			}

			string languageFolder = DeploymentUtils.GetProductLanguageFolder(strDeviceName);
			// Language and product folder DLLs are loaded before the view model assembly is loaded
			// from its path.
			LibraryUtils.LoadDlls(languageFolder);

			string productFolder = DeploymentUtils.GetProductFolder(strDeviceName);
			LibraryUtils.LoadDlls(productFolder);

			string assemblyPath = new FileInfo(productFolder + "\\" + config.DeviceAssemblyName + ".dll").FullName;

			// The signature is checked before LoadFrom, so a file that fails the check is never
			// loaded.
			if (FileUtils.CheckSignatureFromFile(assemblyPath) == false)
				throw new InvalidOperationException("Invalid assembly signature.");

			Assembly deviceAssembly = System.Reflection.Assembly.LoadFrom(assemblyPath);

			// GetType returns null for an unknown class path. CreateInstance then throws, and
			// LoadProductViewModel turns that into a null result.
			viewModelType = deviceAssembly.GetType(config.DeviceViewModelClassPath);

			Logger.Info("Assemblies loaded, initialize product view model");
			// The view model type must have a public constructor that takes a single Device.
			ProductViewModel viewModel = (ProductViewModel)Activator.CreateInstance(viewModelType, new object[] { device });

			return viewModel;
		}

		private static bool IsSBConV1(string deviceName)
		{
			bool isSBConV1 = false;
			// Exact, case-sensitive matches only.
			if (deviceName == "Vanguard"
					|| deviceName == "Siege"
					|| deviceName == "VanguardGer"
					|| deviceName == "VanguardNor"
					|| deviceName == "Kratos2"
					|| deviceName == "Katana" ) // Katana is the sbcon_katana version
			{
				isSBConV1 = true;// Both are the same product, display only
			}
			return isSBConV1;
		}

		/// <summary>
		/// At startup, we go through any .upd files in the Products folder, since extracting DLL's can fail on some systems
		/// that locks the view model dll's. These update files are delete thereafter.
		/// </summary>
		public async Task CheckAndUpdatePendigInstalls()
		{
			// Get folder of downloaded products
			string productsFolder = DeploymentUtils.GetProductsFolder();

			// Scan for update files
			foreach (string updateFile in Directory.EnumerateFiles(productsFolder, "*.upd"))
			{
				// Each .upd file is handled on its own. A failed one is kept and retried at the
				// next start.
				try
				{
					Logger.Info("Pending product install file " + updateFile + " found, try to install");
					ExtractProductPackage(productsFolder, updateFile);
					Logger.Info("Successfully installed " + updateFile);

					// Deleted only after a successful extraction.
					if (System.IO.File.Exists(updateFile))
					{
						System.IO.File.Delete(updateFile);
					}
				}
				catch (Exception e)
				{
					Logger.Error($"Cannot update pending update file {updateFile}, Exception is {e}");
				}
			}
			// No awaited work happens here, so the task completes synchronously.
			await System.Threading.Tasks.Task.FromResult<object>(null);
		}

		private void ExtractProductPackage(string extractFoler, string bundleFile)
		{
			// The archive is disposed in finally even when installing throws, so the .zip or .upd
			// file can be moved or deleted afterwards.
			ZipArchive zip = ZipFile.OpenRead(bundleFile);
			try
			{
				// The DLL pass runs first because its result decides whether existing non-DLL
				// files get overwritten.
				bool replaceExisting = InstallProductDLLs(extractFoler, zip);

				InstallRemainingDependencies(extractFoler, zip, replaceExisting);
			}
			finally
			{
				zip.Dispose();
			}
		}

		/// <returns>Returns true if files have been replaced</returns>
		private bool InstallProductDLLs(string extractFoler, ZipArchive zip)
		{
			// DLLs that are not on disk yet are skipped here and written by
			// InstallRemainingDependencies.
			bool replaceExisting = false;
			// First compare version numbers and replace dll DLL'S
			foreach (ZipArchiveEntry zipArchiveEntry in zip.Entries)
			{
				string filePathToExtractTo = Path.GetFullPath(Path.Combine(extractFoler, zipArchiveEntry.FullName));
				// If we have a .DLL to update..
				if (zipArchiveEntry.FullName.EndsWith(".dll", StringComparison.OrdinalIgnoreCase) && (File.Exists(filePathToExtractTo) == true))
				{
					// Retrieve version number from existing DLL
					FileVersionInfo existingFileInfo = FileVersionInfo.GetVersionInfo(filePathToExtractTo);

					// Extract new DLL to temporary file
					string tempFileName = filePathToExtractTo + ".tmp";
					try
					{
						// ExtractToFile without overwrite throws IOException if a .tmp file is
						// left over, and that becomes UpdateExistingLibraryFailedException.
						zipArchiveEntry.ExtractToFile(tempFileName);
						FileVersionInfo zipFileInfo = FileVersionInfo.GetVersionInfo(tempFileName);
						VersionCheckResult zipToInstalledResult = VersionChecker.CheckVersion(existingFileInfo.FileVersion, zipFileInfo.FileVersion);

						// Replaced only when the installed version compares lower than the
						// packaged one. An equal or newer installed DLL is kept.
						bool replaceFile = (zipToInstalledResult == VersionCheckResult.InstalledVersionLess);
						replaceExisting |= replaceFile;

						if (replaceFile)
						{
							if (File.Exists(filePathToExtractTo))
								File.Delete(filePathToExtractTo);
							File.Move(tempFileName, filePathToExtractTo);
						}
					}
					catch (IOException ioException)
					{
						// Any IOException, a locked DLL included, becomes
						// UpdateExistingLibraryFailedException, which CheckAndUpdateProductPackage
						// answers with the .upd fallback.
						throw new UpdateExistingLibraryFailedException($"The product module library file {filePathToExtractTo} could not be replaced on runtime, Error: {ioException}");
					}
					finally
					{
						// After a successful Move the temp file is already gone, and File.Delete
						// on a missing file does nothing.
						File.Delete(tempFileName);
					}
				}
			}
			return replaceExisting;
		}

		private static void InstallRemainingDependencies(string extractFoler, ZipArchive zip, bool replaceExisting)
		{
			foreach (ZipArchiveEntry zipArchiveEntry in zip.Entries)
			{
				string filePathToExtractTo = Path.GetFullPath(Path.Combine(extractFoler, zipArchiveEntry.FullName));
				bool isEntryDirectory = FileUtils.IsPathDirectory(filePathToExtractTo);

				// We must handle directories as well (for for instance audio files that are needed by UI client)
				if (isEntryDirectory == true)
				{
					if (Directory.Exists(filePathToExtractTo) == false)
						Directory.CreateDirectory(filePathToExtractTo);
					continue;
				}

				// Now extract all non dll files (we do not check module versions on these)
				if ((replaceExisting == true) || (File.Exists(filePathToExtractTo) == false))
				{
					try
					{
						FileInfo fileInfo = new FileInfo(filePathToExtractTo);
						if (fileInfo.Directory.Exists == false)
							Directory.CreateDirectory(fileInfo.Directory.FullName);
						zipArchiveEntry.ExtractToFile(filePathToExtractTo, true);
					}
					catch (IOException)
					{
						// A locked dependency takes the same restart-and-retry path as a locked
						// DLL.
						throw new UpdateExistingLibraryFailedException("The product module dependency file " + filePathToExtractTo + " could not be replaced on runtime");
					}
				}
			}
		}
	}
}
