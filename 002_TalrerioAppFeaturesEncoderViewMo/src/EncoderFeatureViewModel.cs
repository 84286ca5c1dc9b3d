/*
 * Lets the user choose between the Fentetia encoder and no encoder for a device, keeping two radio
 * states in step with the audio format of the device's S/PDIF render endpoint. OnViewInitialized
 * checks the registry for the DDL pack, picks that endpoint, looks up the audio enhancement and
 * audio format features, and then reads the current format. A click writes the encoder selection
 * and an audio format to the endpoint. Format-change events come back through OnAudioFormatChanged
 * and UpdateEncoders to update the checked states. PopUpInfoAction runs VerifyErrors and shows one
 * dialog per error code, some of which offer a fix. DownloadInstallDDLAsync fetches a package
 * config, then downloads and runs the DDL installer behind a progress dialog.
 */
using Talrerio.App.UI.Framework.Dialogs;
using Talrerio.App.UI.Framework.Services;
using Talrerio.App.UI.Framework.Services.UpdateService;
using Talrerio.App.UI.Framework.Utils;
using Talrerio.App.UI.Framework.ViewModels;
using Talrerio.Platform.Devices;
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;
using Talrerio.Platform.Storage;
using Talrerio.Platform.Storage.UserSettings;
using GalaSoft.MvvmLight.Command;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using Microsoft.Win32;
using Talrerio.Platform.CoreAudio.Enumerations;
using EAudioDeviceRole = Talrerio.Platform.CoreAudio.Enumerations.ERole;
using EEndpointFormFactor = Talrerio.Platform.CoreAudio.Enumerations.EndpointFormFactor;

namespace Talrerio.App.Features.Encoder.ViewModels
{
    /// <summary>
    /// VerifyErrors produces only None, SPDIFOutDisabled, SPDIFOutNotDefault and
    /// AudioEnhancementDisabled, and PopUpInfoAction sends any other value to its empty default
    /// branch.
    /// </summary>
    public enum EncoderErrorCode
    {
        /// <summary>
        /// Zero, so a default-initialised code means no problem; the later members count up from 1
        /// in declaration order.
        /// </summary>
        None = 0,
        SPDIFOutDisabled,
        WUHDisabled,
        SPDIFOutInUse,
        AudioServiceStopped,
        SpeakerNotDefault,
        SPDIFOutNotDefault,
        MicAccesDenied,
        AudioEnhancementDisabled,
        ExclusiveModeDisabled,
        Others
    }

    /// <summary>
    /// Subscribes to the global user settings PropertyChanged event in the constructor, so each
    /// instance must go through OnDispose to remove that handler again.
    /// </summary>
    public class EncoderFeatureViewModel : SubPageViewModel, IFeatureViewModel
    {
        // Constructors
        public EncoderFeatureViewModel(
            IDevice device, IAggregatedEncoderFeature encoderFeature)
            : base("/Talrerio.App.Features.Encoder;component/Views/EncoderFeatureViewModelResources.xaml", "Encoder") // Encoder
        {
            this.AnalyticsId = "Encoder";
            this.device = device;
            this.encoderFeature = encoderFeature;
            PopUpInfoCommand = new RelayCommand(PopUpInfoAction);
            NoEncoderClickCommand = new RelayCommand(NoEncoderClick);
            FentetiaClickCommand = new RelayCommand(FentetiaClick);

            // The singleton's event keeps a reference to this view model until OnDispose removes
            // the handler.
            UserManager.Instance.UserSettingsIO.PropertyChanged += this.OnSettingsChanged;
            IsEnabledEdit = UserManager.Instance.UserSettingsIO.GetEditButtonState(device.DeviceName);
            // IsEnabledAdd is read only here, while OnSettingsChanged later refreshes only
            // IsEnabledEdit.
            IsEnabledAdd = UserManager.Instance.UserSettingsIO.GetEnabledButton_AvailableFeatureToAdd(device.DeviceName, this.Id);

            IsEnabledAddButtonCommand = new RelayCommand<object>(IsEnabledAddButton);
            // The target is async void, so executing the command returns before the download or
            // install has finished.
            DownloadDDLCommand = new RelayCommand(DownloadInstallDDLAsync);
        }

        // IDisposeable
        public override void OnDispose(bool isDisposing)
        {
            // Detaches the format handler before disposing the feature, so its events no longer
            // reach UpdateEncoders.
            if (audioFormatFeature != null)
            {
                audioFormatFeature.EffectParameterValueChangedHandler -= OnAudioFormatChanged;
                audioFormatFeature?.Dispose();
            }

            audioEnhancementFeature?.Dispose();

            //erase the event-Handler
            UserManager.Instance.UserSettingsIO.PropertyChanged -= OnSettingsChanged;
            base.OnDispose(isDisposing);
        }

        public override async Task OnViewInitialized()
        {
            await base.OnViewInitialized();
            // IsDDLInstalled has a private auto-property setter that raises nothing, so the change
            // is raised here by hand.
            IsDDLInstalled = IsDDLPackageInstalled();
            this.RaisePropertyChanged(() => IsDDLInstalled);
            // Must run before InitAudioFormatFeature and UpdateEncoders, which both read
            // playbackEndpoint; with no S/PDIF render endpoint those two calls do nothing.
            InitEndpoint();
            InitAudioEnhancementFeature();
            InitAudioFormatFeature();

            // Syncs the radio states with the format already on the endpoint, because the
            // subscription made just above only catches later changes.
            UpdateEncoders();
        }

		public void UpdateFeature(IFeature feature)
		{

		}

        /// <summary>
        /// Keeps the first error found, since every later check writes only while the code is still
        /// None. For example, with Fentetia checked, no S/PDIF render endpoint and enhancement
        /// reporting enabled, the result stays SPDIFOutDisabled.
        /// </summary>
        private async Task<EncoderErrorCode> VerifyErrors()
        {
            EncoderErrorCode errorCode = EncoderErrorCode.None;

            if (IsFentetiaChecked)
            {
                // When the device lists no endpoints at all, this check is skipped and reports
                // nothing.
                if (device.DeviceEndpoints.Count() != 0)
                {
                    var spdifOut = device.DeviceEndpoints.FirstOrDefault(p => (p.DeviceInformation.DataFlow == EDataFlow.eRender) &&
                                                               (p.DeviceInformation.EndpointFormFactor == EEndpointFormFactor.eSPDIF));
                    if (spdifOut == null)
                    {
                        errorCode = EncoderErrorCode.SPDIFOutDisabled;
                    }
                }
            }

            if (IsFentetiaChecked)
            {
                // playbackEndpoint is null when no S/PDIF render endpoint exists, so in that case
                // only SPDIFOutDisabled can come from the Fentetia checks.
                if (playbackEndpoint != null)
                {
                    bool isDefault = playbackEndpoint.DeviceInformation.IsDefaultEndpoint(EAudioDeviceRole.eConsole);
                    if (isDefault == false)
                    {
                        errorCode = errorCode == EncoderErrorCode.None ?
                            EncoderErrorCode.SPDIFOutNotDefault : errorCode;
                    }
                }
            }

            // Runs whatever the encoder choice is, and also when the S/PDIF endpoint is missing,
            // because the feature is looked up at device level.
            if (audioEnhancementFeature != null)
            {
                if (await audioEnhancementFeature.IsEnabledAsync(isDryRun: false))
                {
                    errorCode = errorCode == EncoderErrorCode.None ?
                          EncoderErrorCode.AudioEnhancementDisabled : errorCode;
                }
            }

            return errorCode;
        }

        /// <summary>
        /// Writes the backing field instead of the setter so the Fentetia state follows the endpoint
        /// without running the FentetiaClick path; the change is still raised so the view updates. The
        /// two options are kept mutually exclusive.
        /// </summary>
        private void AudioFormatChanged(Platform.Devices.Features.AudioFormat newFormat)
        {
            // Any format that does not equal DDLAudioFormat selects no encoder.
            if (newFormat.Equals(DDLAudioFormat))
            {
                _IsFentetiaChecked = true;
                this.RaisePropertyChanged(() => IsFentetiaChecked);
                // Goes through the setter, which raises a change only when the value actually
                // differs.
                IsNoEncoderChecked = false;
            }
            else
            {
                _IsFentetiaChecked = false;
                this.RaisePropertyChanged(() => IsFentetiaChecked);
                IsNoEncoderChecked = true;
            }
        }

        private void NotifyFeatureStateChanged(IAggregatedFeature aggregatedFeature, bool valid)
        {
            FeatureSupportedStateChanged?.Invoke(this, valid);
        }

        private void OnAudioFormatChanged(object parameters)
        {
            IPropertyChangedEvent propertyChangedEvent = parameters as IPropertyChangedEvent;
            // Ignores arguments that are not an IPropertyChangedEvent, as well as changes to any
            // other effect parameter.
            if ((propertyChangedEvent != null) && (propertyChangedEvent.GetEffectParameterId() == "AudioFormatParameterId"))
            {
                UpdateEncoders();
            }
        }

        /// <summary>
        /// Returns true only when the dialog result is true; a null result, as when the window
        /// closes without a choice, counts as false.
        /// </summary>
        private bool ShowEncoderErrorDialog(string message, string confirmCommandText)
        {
            var messageBox = new SimpleMessageDialogViewModel
            {
                Title = "EncoderError",
                Message = message,
                ConfirmCommandText = confirmCommandText
            };

            DialogWindow window = new DialogWindow(messageBox);
            return window.ShowDialog().GetValueOrDefault();
        }

        private void UpdateEncoders()
        {
            // With no endpoint or no readable format, the radio states are left as they are.
            var newFormat = playbackEndpoint?.GetAudioFormat();
            if (newFormat != null)
            {
                AudioFormatChanged(newFormat);
            }
        }

        /// <summary>
        /// Async void behind a RelayCommand, so the command does not wait for the check or the
        /// dialog.
        /// </summary>
        private async void PopUpInfoAction()
        {
            EncoderErrorCode errorCode= EncoderErrorCode.None;
            errorCode = await VerifyErrors();

            switch (errorCode)
            {
                // Shows an informational dialog when nothing is wrong.
                case EncoderErrorCode.None:
                    {
                        var messageBox = new HyperlinkTextBlockDialogViewModel("/Talrerio.App.UI.Framework;component/Dialogs/HyperlinkTextBlockDialogResources.xaml");
                        {
                            messageBox.Title = "EncoderError";
                            messageBox.Message = Utility.GetLocalizedValue<string>("resDescNoError");
                        };
                        DialogWindow window = new DialogWindow(messageBox);
                        window.ShowDialog();
                    }
                    break;

                case EncoderErrorCode.SPDIFOutDisabled:
                    // The error code's name is passed as the dialog message.
                    if (ShowEncoderErrorDialog(EncoderErrorCode.SPDIFOutDisabled.ToString(), "Continue"))
                    {
                        // Opens the Windows Sound control panel so the user can enable the S/PDIF
                        // output there.
                        Utility.ProcessStart("mmsys.cpl", "");
                    }
                    break;

                case EncoderErrorCode.SPDIFOutNotDefault:
                    if (ShowEncoderErrorDialog(EncoderErrorCode.SPDIFOutNotDefault.ToString(), "FixForMe"))
                    {
                        // playbackEndpoint is not null here, because VerifyErrors reports
                        // SPDIFOutNotDefault only when that endpoint exists.
                        playbackEndpoint.SetAsDefault(EAudioDeviceRole.eConsole);
                        await VerifyErrors();
                    }
                    break;

                case EncoderErrorCode.AudioEnhancementDisabled:
                    if (ShowEncoderErrorDialog(EncoderErrorCode.AudioEnhancementDisabled.ToString(), "FixForMe"))
                    {
                        // Runs without being awaited, since EnableAudioEnhancement is async void.
                        EnableAudioEnhancement();
                    }
                    break;
                default:
                    break;
            }
        }

        // Commands
        public RelayCommand PopUpInfoCommand { get; set; }

        // Properties
        public IDevice Device
        {
            get
            {
                return device;
            }
        }

        public string EncoderInfo
        {
            get
            {
                // device
                string deviceName = Utility.GetLocalizedValue<string>("resDevice" + device.DeviceName);
                // The device name and the endpoint name are each passed twice to the localized
                // format. speakerEndpointName stays empty until InitEndpoint finds an S/PDIF
                // endpoint.
                return string.Format(Utility.GetLocalizedValue<string>("resEncoderDDLInfo"), deviceName, speakerEndpointName, deviceName, speakerEndpointName);
            }
        }

        public RelayCommand<object> IsEnabledAddButtonCommand { get; set; }

        private bool _IsFentetiaChecked;
        public bool IsFentetiaChecked
        {
            get
            {
                return this._IsFentetiaChecked;
            }

            set
            {
                // The equality guard stops repeated notifications when the bound value is set to
                // what it already is.
                if (this._IsFentetiaChecked != value)
                {
                    this._IsFentetiaChecked = value;
                    this.RaisePropertyChanged(() => this.IsFentetiaChecked);
                }
            }
        }

        private bool _IsNoEncoderChecked;
        public bool IsNoEncoderChecked
        {
            get
            {
                return this._IsNoEncoderChecked;
            }

            set
            {
                if (this._IsNoEncoderChecked != value)
                {
                    this._IsNoEncoderChecked = value;
                    this.RaisePropertyChanged(() => this.IsNoEncoderChecked);
                }
            }
        }

        public RelayCommand NoEncoderClickCommand { get; set; }

        public RelayCommand FentetiaClickCommand { get; set; }

        /// <summary>
        /// Set in OnViewInitialized; DownloadInstallDDLAsync does not update it after an install.
        /// </summary>
        public bool IsDDLInstalled { get; private set; }

        public RelayCommand DownloadDDLCommand { get; set; }

        // Event
        public event FeatureSupportedStateChanged FeatureSupportedStateChanged;

        // Member Function
        private void FentetiaClick()
        {
            // Runs after the bound radio button has updated IsFentetiaChecked, so a click that leaves
            // it false does nothing.
            if (IsFentetiaChecked)
            {
                // Records the encoder selection first, then writes the DDL format. With no S/PDIF
                // endpoint, only the selection changes.
                encoderFeature.SetCurrentEncoder(Platform.Devices.Selections.Encoder.Encoder_FentetiaDigitalLive);
                playbackEndpoint?.SetAudioFormat(DDLAudioFormat);
            }
        }

        /// <summary>
        /// 2 channels, 16-bit, 48000 Hz with the DDL AC3 S/PDIF subformat; AudioFormatChanged
        /// compares incoming formats against this value to decide the Fentetia state.
        /// </summary>
        private AudioFormat DDLAudioFormat = new Platform.Devices.Features.AudioFormat(
                channel: 2,
                validBitRate: 16,
                bitRate: 16,
                samplingRate: 48000,
                subFormat: Platform.Devices.Features.SpeakerConfigs.SpeakerFormatConstants.DDLAC3SPDIF);
        /// <summary>
        /// Written by SetDefaultAudioFormat when no encoder is chosen. It has the same 2-channel,
        /// 16-bit, 48000 Hz values as DDLAudioFormat but a default Guid subformat.
        /// </summary>
        private AudioFormat DefaultAudioFormat = new Platform.Devices.Features.AudioFormat(
                channel: 2,
                validBitRate: 16,
                bitRate: 16,
                samplingRate: 48000,
                subFormat: new System.Guid());

        /// <summary>
        /// Called from PopUpInfoAction after the user confirms the AudioEnhancementDisabled dialog;
        /// as async void, the caller does not wait for it.
        /// </summary>
        private async void EnableAudioEnhancement()
        {
            await audioEnhancementFeature?.SetEnabledAsync(false);
        }

        private void InitAudioEnhancementFeature()
        {
            // Looked up per device and render data flow rather than on playbackEndpoint, so this
            // feature can exist even when playbackEndpoint is null.
            audioEnhancementFeature = DeviceEndpointSelectionService.Instance.GetFeature(
                device, "AudioEnhancementFeatureId", EDataFlow.eRender);
        }

        private void InitAudioFormatFeature()
        {
            // Removes the handler from any earlier feature first, so calling this more than once
            // does not stack handlers.
            if (audioFormatFeature != null)
            {
                audioFormatFeature.EffectParameterValueChangedHandler -= OnAudioFormatChanged;
            }

            // Null when there is no endpoint or when its feature is not an IValueFeature; in
            // either case no handler is attached.
            audioFormatFeature = playbackEndpoint?.GetFeature("AudioFormatFeatureId") as IValueFeature;
            if (audioFormatFeature != null)
            {
                audioFormatFeature.EffectParameterValueChangedHandler += OnAudioFormatChanged;
            }
        }
        private void InitEndpoint()
        {
            // Takes only the first render endpoint with the S/PDIF form factor, using the same
            // test VerifyErrors uses.
            playbackEndpoint = device.DeviceEndpoints.FirstOrDefault(
                p => (p.DeviceInformation.DataFlow == EDataFlow.eRender) &&
                (p.DeviceInformation.EndpointFormFactor == EEndpointFormFactor.eSPDIF));
            if (playbackEndpoint != null)
            {
                speakerEndpointName = playbackEndpoint.DeviceInformation.DeviceEndpointFriendlyNameShort;
            }
        }

        private void IsEnabledAddButton(object parameter)
        {
            // A parameter that is not a string becomes a null feature id.
            string featureId = parameter as string;
            UserManager.Instance.UserSettingsIO.SetEnabledButton_AvailableFeatureToAdd(device.DeviceName, featureId, IsEnabledAdd);
        }

        private bool IsDDLPackageInstalled()
        {
            RegistryUtil regUtils = new RegistryUtil
            {
                BaseRegistryKey = Registry.LocalMachine,
                SubKey = @"Software\Talrerio Tech\Software Installed\Fentetia Digital Live Pack\1033"
            };

            // Any non-null Version value under this HKLM key counts as installed; its content is
            // not compared.
            if (regUtils.Read("Version") == null)
                return false;

            return true;
        }

        /// <summary>
        /// A config that cannot be fetched, or that lacks a URL or version, ends the method
        /// without installing; as async void no exception is returned to the command.
        /// </summary>
        private async void DownloadInstallDDLAsync()
        {
            PackageConfig packageConfig = null;
            try
            {
                // Any failure to fetch the config ends the method silently, without a dialog.
                packageConfig =
                    await PackageConfigService.Instance.GetPackageConfigAsync(
                        "Encoder", false, configFilePathOverride: null, doFallbackIfNot: false);
            }
            catch (Exception)
            {
                return;
            }
            if (packageConfig == null)
                return;

            DDLPackageInfo ddlPackage = new DDLPackageInfo();
            // Passed by ref so the call can fill in or replace the instance; the check below
            // covers a null replacement or a missing version or URL.
            packageConfig.GetAdditionalPackageInformationAs("DDLPackage", ref ddlPackage);
            if (ddlPackage == null || string.IsNullOrEmpty(ddlPackage.Version) || string.IsNullOrEmpty(ddlPackage.PackageUrl))
                return;

            // The installer is downloaded into the products folder as DDLInstaller.exe.
            var filePath = Path.Combine(ProductFolderLocatorFactory.GetFolderLocator().GetProductsFolder(), "DDLInstaller.exe");
            var installer = new DDLEncoderUpdateModule(device, new Version("0.0.0.0"), new Version(ddlPackage.Version), new Uri(ddlPackage.PackageUrl), new AppUpdateHelper(), filePath, ddlPackage.PackageHash);

            bool shouldNotify = await installer.IsUpdateAvailableAsync();
            if (shouldNotify)
            {
                var downloadingDialogViewModel = new ProgressDialogViewModel("")
                {
                    Title = "DDLInstallationNeeded",
                };

                // The dialog stays up while the download task runs, and its result says whether
                // the download succeeded.
                bool downloadSucceed = await new DialogWindow(downloadingDialogViewModel).ShowDialogWithResultAsync(
                    installer.DownloadAsync(
                        (double progress) =>
                        {
                            string resFormat = Utility.GetLocalizedValue<string>("resFormatDownloadingProgress");
                            // Each progress value the installer reports is formatted into the
                            // localized progress string and shown as the dialog message.
                            downloadingDialogViewModel.Message = string.Format(resFormat, progress);
                        }));

                if (downloadSucceed)
                {
                    // The install runs only after a successful download.
                    await installer.UpdateAsync();
                }
            }
        }

        /// <summary>
        /// Mirrors FentetiaClick: acts only when the bound state is already checked.
        /// </summary>
        private void NoEncoderClick()
        {
            if (IsNoEncoderChecked)
            {
                // Clears the encoder selection first, then writes the default format to the
                // endpoint, if one exists.
                encoderFeature.SetCurrentEncoder(Platform.Devices.Selections.Encoder.Encoder_None);
                SetDefaultAudioFormat();
            }

        }

        private void OnSettingsChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the edit button state is tracked; other settings changes are ignored.
            if (e.PropertyName == "EditButtonState")
            {
                IsEnabledEdit = UserManager.Instance.UserSettingsIO.GetEditButtonState(device.DeviceName);
            }
        }

        private void SetDefaultAudioFormat()
        {
            playbackEndpoint?.SetAudioFormat(DefaultAudioFormat);
        }

        private IDevice device = null;
        private IAggregatedEncoderFeature encoderFeature = null;
        private IToggleFeature audioEnhancementFeature = null;
        /// <summary>
        /// The first S/PDIF render endpoint, or null; most members treat null as nothing to do.
        /// </summary>
        private IDeviceEndpoint playbackEndpoint = null;
        private IValueFeature audioFormatFeature = null;
        /// <summary>
        /// Stays empty when InitEndpoint finds no S/PDIF endpoint, and EncoderInfo then formats an
        /// empty name.
        /// </summary>
        private string speakerEndpointName = string.Empty;
    }
}
