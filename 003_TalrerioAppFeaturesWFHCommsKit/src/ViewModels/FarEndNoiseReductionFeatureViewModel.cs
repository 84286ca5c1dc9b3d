/*
 * Presents one device's far-end noise reduction as an on/off toggle with a float level, plus an
 * auto-adjust flag and an optional boolean "smart cleaning" feature. The outer view model handles
 * the level and enabled state through its base class and the auto flag through a separate
 * parameter on the same feature. It creates the nested V2 view model only when the device exposes
 * that feature as a toggle. The V2 model writes its boolean to two effect parameters and starts or
 * stops the CTNC assistant on the device's endpoints. When switched on while a registry entry is
 * missing, it offers to download and install a package described in the package configuration.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Talrerio.App.Features.WFHCommsKit.Properties;
using Talrerio.App.UI.Framework.Dialogs;
using Talrerio.App.UI.Framework.Services;
using Talrerio.App.Features.WFHCommsKit.Library;
using Talrerio.App.UI.Framework.Utils;
using Talrerio.App.UI.Framework.ViewModels;
using Talrerio.Platform.Analytics.AnalyticsLibrary;
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;
using Talrerio.Platform.Storage;
using Talrerio.Platform.Storage.UserSettings;
using GalaSoft.MvvmLight;
using Microsoft.Win32;
using Talrerio.Platform.CoreAudio.Enumerations;
using UpdateService = Talrerio.App.UI.Framework.Services.UpdateService;

namespace Talrerio.App.Features.WFHCommsKit.ViewModels
{
    public class FarEndNoiseReductionFeatureViewModel : SingleValueToggleFeatureViewModel<float>,
                                                            IWFHEnvironmentAdvancedFeatureViewModel,
                                                            IAnalyticsData<Event_smartcomms_kit_adv>
    {
        /// <summary>
        /// Binds to the auto-enabled parameter of the same feature object that carries the level,
        /// so both values live on one device feature.
        /// </summary>
        private SingleValueFeatureViewModel<bool> _AutoAdjust;
        public SingleValueFeatureViewModel<bool> AutoAdjust
        {
            get { return _AutoAdjust; }
            set { if (_AutoAdjust != value) { _AutoAdjust = value; RaisePropertyChanged(() => AutoAdjust); } }
        }

        /// <summary>
        /// Stays null on devices without the V2 feature, so every use below checks for null first.
        /// </summary>
        private FarEndNoiseReductionV2FeatureViewModel _SmartCleaning;
        public FarEndNoiseReductionV2FeatureViewModel SmartCleaning
        {
            get { return _SmartCleaning; }
            set { if (_SmartCleaning != value) { _SmartCleaning = value; RaisePropertyChanged(() => SmartCleaning); } }
        }

        public FarEndNoiseReductionFeatureViewModel(IDevice device, IValueToggleFeature feature)
            : base(device, feature, "FarEndNoiseReductionEffectParameterId", "/Talrerio.App.Features.WFHCommsKit;component/Views/FarEndNoiseReductionFeatureResources.xaml", true)
        {
            Order = 10;
            AutoAdjust = new SingleValueFeatureViewModel<bool>(device, feature, "FarEndNoiseReductionAutoEnabledEffectParameterId", null, false);
            // The `as` cast yields null when the lookup returns nothing or a feature of another
            // kind; in that case SmartCleaning is never created.
            var farEndNoiseReductionV2Feature = DeviceEndpointSelectionService.Instance.GetFeature(device, "FarEndNoiseReductionV2FeatureId") as IValueToggleFeature;
            if (farEndNoiseReductionV2Feature != null)
            {
                SmartCleaning = new FarEndNoiseReductionV2FeatureViewModel(device, farEndNoiseReductionV2Feature);
            }
        }

        /// <summary>
        /// Syncs the toggle, the value delegate (when it logs analytics values) and AutoAdjust
        /// before reading, so the event carries current device values rather than stale cached
        /// ones.
        /// </summary>
        public async Task<Event_smartcomms_kit_adv> GetAnalyticsData()
        {
            await SyncSettings();
            await ((SingleValueViewModelDelegate as IAnalyticsValueLogger<float>)?.SyncSettings());
            await (AutoAdjust?.SyncSettings());
            var result = new Event_smartcomms_kit_adv
            {
                noiseclean_in = IsEnabled,
                noiseclean_in_auto = AutoAdjust?.Value,
                noiseclean_in_level = Value,
            };
            return result;
        }

        /// <summary>
        /// Child view models are disposed only on an explicit dispose, and before the base, so they
        /// release their resources ahead of the parent.
        /// </summary>
        public override void OnDispose(bool isDisposing)
        {
            if (isDisposing)
            {
                AutoAdjust?.Dispose();
                SmartCleaning?.Dispose();
            }
            base.OnDispose(isDisposing);
        }

        /// <summary>
        /// Initialization order is the base toggle, then AutoAdjust, then SmartCleaning if present.
        /// </summary>
        public override async Task OnViewInitialized()
        {
            await base.OnViewInitialized();
            await AutoAdjust.OnViewInitialized();
            if (SmartCleaning != null)
            {
                await SmartCleaning.OnViewInitialized();
            }
        }

        /// <summary>
        /// Advanced mode means manual control, so the auto flag is written inverted: passing true
        /// writes false to the auto-enabled parameter. The write goes straight to the feature,
        /// bypassing the AutoAdjust view model.
        /// </summary>
        public async Task SetAdvancedModeAsync(bool isAdvancedMode)
        {
            await valueFeature.SetValueAsync(!isAdvancedMode, "FarEndNoiseReductionAutoEnabledEffectParameterId");
        }

        protected override void OnToggled(object parameters)
        {
            base.OnToggled(parameters);

            // IsEnabled is read after the base handler has run. When it is true and the per-device
            // first-popup setting is set, the popup box is checked and the setter is then called
            // for the same device name.
            if (SmartCleaning != null && IsEnabled && UserManager.Instance.UserSettingsIO.GetFirstPopNoiseCleanin(device.DeviceName))
            {
                SmartCleaning.IsPopSmartCleaningChecked = true;
                UserManager.Instance.UserSettingsIO.SetFirstPopNoiseCleanin(device.DeviceName);
            }
        }
    }


    /// <summary>
    /// Boolean view model for the V2 comm-audio enable parameter; IsPopSmartCleaningChecked is set
    /// from the outer view model when it is first toggled on.
    /// </summary>
    public class FarEndNoiseReductionV2FeatureViewModel : SingleValueFeatureViewModel<bool>
    {
        private bool _IsPopSmartCleaningChecked;
        public bool IsPopSmartCleaningChecked
        {
            get { return _IsPopSmartCleaningChecked; }
            set { if (_IsPopSmartCleaningChecked != value) { _IsPopSmartCleaningChecked = value; RaisePropertyChanged(() => IsPopSmartCleaningChecked); } }
        }

        public FarEndNoiseReductionV2FeatureViewModel(IDevice device, IValueToggleFeature feature)
            : base(device, feature, "FarEndNoiseReductionV2CommAudioEnableEffectParameterId", "/Talrerio.App.Features.WFHCommsKit;component/Views/FarEndNoiseReductionFeatureResources.xaml", true)
        {

        }

        public override async Task OnViewInitialized()
        {
            // Without the extension, both V2 parameters are forced to false before the base reads
            // its values. The view therefore starts off, and the assistant below is stopped.
            if (!IsNoiseCleaninExtensionInstalled())
            {
                await valueFeature.SetValueAsync(false, effectId);
                await valueFeature.SetValueAsync(false, "FarEndNoiseReductionV2SpeechDetectEffectParameterId");
            }
            await base.OnViewInitialized();
            UpdateNoiseCleanAssistant(Value);
        }

        protected override async void ChangeValue()
        {
            // valueCached suppresses repeat writes when Value has not changed since the last push.
            if (!valueCached.Equals(Value))
            {
                valueCached = Value;
                await valueFeature.SetValueAsync(Value, effectId);
                // The speech-detect parameter is always kept equal to the enable parameter.
                await valueFeature.SetValueAsync(Value, "FarEndNoiseReductionV2SpeechDetectEffectParameterId");
                UpdateNoiseCleanAssistant(Value);
                // The install prompt appears only when switching on while the extension is absent.
                // Switching off never prompts.
                if (Value && !IsNoiseCleaninExtensionInstalled())
                {
                    await PromptNoiseCleaninExtensionInstallationAsync();
                }
            }
        }

        private bool IsNoiseCleaninExtensionInstalled()
        {
            var ncieKey = new RegistryUtil
            {
                BaseRegistryKey = Registry.LocalMachine,
                SubKey = @"Software\Talrerio Tech\Software Installed\NoiseClean-in Extension\1033",
            };
            var keyValue = ncieKey.Read("DLLVersion");
            // Counts the extension as installed whenever a DLLVersion value exists under that HKLM
            // key; its content is not examined.
            return keyValue != null;
        }

        /// <summary>
        /// Flow: confirm dialog, then read the AIPackage entry, build an update module, check
        /// availability, download under a progress dialog and install only if that dialog reports
        /// success.
        /// </summary>
        private async Task PromptNoiseCleaninExtensionInstallationAsync()
        {
            var dialogViewModel = new SimpleMessageDialogViewModel
            {
                Title = nameof(UIStrings.NCIInstallationNeeded),
                Message = nameof(UIStrings.NCIInstallationNeeded),
                ConfirmCommandText = "Download"
            };
            var result = new DialogWindow(dialogViewModel).ShowDialog();
            if (result == true)
            {
                var packageConfig = await PackageConfigService.Instance.GetPackageConfigAsync("WFHCommsKit");
                var aiPackageInfo = default(AIPackageInfo);
                // Leaves aiPackageInfo null when the entry cannot be read; then nothing is
                // downloaded.
                packageConfig.GetAdditionalPackageInformationAs("AIPackage", ref aiPackageInfo);
                if (aiPackageInfo == null)
                {
                    return;
                }

                var filePath = Path.Combine(ProductFolderLocatorFactory.GetFolderLocator().GetProductsFolder(), "NCIEUpdate.exe");
                var updateModule = new UpdateService.SCKAIUpdateModule(device,
                                                                       new System.Version("0.0.0.0"),
                                                                       new System.Version(aiPackageInfo.Version),
                                                                       new Uri(aiPackageInfo.PackageUrl),
                                                                       new UpdateService.AppUpdateHelper(),
                                                                       filePath,
                                                                       aiPackageInfo.PackageHash);
                if (await updateModule.IsUpdateAvailableAsync(false))
                {
                    var downloadingDialogViewModel = new ProgressDialogViewModel()
                    {
                        Title = nameof(UIStrings.NCIInstallationNeeded),
                    };
                    // The download task runs while the progress dialog is shown; each progress
                    // callback rewrites the dialog message from the localized format string.
                    if (await new DialogWindow(downloadingDialogViewModel).ShowDialogWithResultAsync(updateModule.DownloadAsync(progress =>
                    {
                        var progressMessage = string.Format(Utility.GetLocalizedValue<string>("resFormatDownloadingProgress"), progress);
                        downloadingDialogViewModel.Message = progressMessage;
                    }))) 
                    {
                        // Installation runs only when the dialog's awaited result is true; a
                        // cancelled or failed download skips it.
                        await updateModule.UpdateAsync();
                    }                    
                    updateModule = null;
                }
            }
        }

        private void UpdateNoiseCleanAssistant(bool start)
        {
            // Capture endpoints count only when their form factor is microphone or headset, while
            // every render endpoint counts. Either list may be empty and is still passed on.
            var inputDeviceId = Device.DeviceEndpoints.Where(x => 
                                                             x.DeviceInformation.DataFlow == EDataFlow.eCapture && 
                                                             (x.DeviceInformation.EndpointFormFactor == EndpointFormFactor.eMicrophone || 
                                                             x.DeviceInformation.EndpointFormFactor == EndpointFormFactor.Headset)).Select(r => r.DeviceInformation.DeviceEndpointId).ToList();
            var outPutDeviceId = Device.DeviceEndpoints.Where(x => x.DeviceInformation.DataFlow == EDataFlow.eRender).Select(r => r.DeviceInformation.DeviceEndpointId).ToList();
            if (start)
                CTNC.Instance.Start(inputDeviceId, outPutDeviceId);
            else
                CTNC.Instance.Stop(inputDeviceId, outPutDeviceId);
        }
    }
}
