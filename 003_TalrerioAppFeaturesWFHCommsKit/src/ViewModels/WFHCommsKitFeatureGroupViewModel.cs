/*
 * A view model for a grouped set of device features that switches between a basic mode, where one
 * enabled flag drives the toggleable sub-features except far-end noise reduction, and an advanced
 * mode that works through a per-device profile manager. The constructor restores the per-device
 * mode and enabled flags from user settings. It adds the far-end noise reduction sub-feature when
 * the render endpoint offers it, and it subscribes to device, user-setting and voice-activity
 * events, which OnDispose removes again. OnViewInitialized must run before mode switching works,
 * because it fetches the profile manager that ToggleAdvancedMode and OnActiveProfileChanged
 * dereference. Analytics go out on an initial record, or when the mode or the payload changed
 * since the last send.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Talrerio.App.UI.Framework.Dialogs;
using Talrerio.App.UI.Framework.ViewModels;
using Talrerio.Platform.Analytics.AnalyticsLibrary;
using Talrerio.Platform.Devices;
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;
using Talrerio.Platform.Profiles;
using Talrerio.Platform.Storage;
using Talrerio.Platform.Storage.UserSettings;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using log4net;
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.App.UI.Framework.Services;
using Talrerio.App.UI.Framework.Utils;

namespace Talrerio.App.Features.WFHCommsKit.ViewModels
{
	public class WFHCommsKitFeatureGroupViewModel : FeatureGroupViewModel
	{
		private static readonly ILog Logger = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
		/// <summary>
		/// Captures the dispatcher of the constructing thread, so that device events raised
		/// elsewhere re-run the sub-feature setup on it.
		/// </summary>
		private readonly Dispatcher mainThreadDispatcher = Dispatcher.CurrentDispatcher;

		/// <summary>
		/// ToggleAdvancedMode finds, saves and deletes the profile with this name, and the
		/// basic-mode fallback selects the first profile not named this way.
		/// </summary>
		private const string AdvancedModeProfileName = "AdvancedModeProfile";

		private bool _IsAdvancedMode;
		private bool _IsEnabled;
		private bool _IsVADMicOn;
		private VoiceActivityDetectionV2FeatureViewModel _VoiceActivityDetectionV2FeatureViewModel;

		/// <summary>
		/// Profile id selected before advanced mode was entered, reselected on leaving it if it is
		/// still in the profile list.
		/// </summary>
		private string lastSelectedBasicProfile;
		private ICustomProfileManager<WFHEnvironmentSettings> profileManager;

		/// <summary>
		/// The last analytics payloads sent per mode and the mode at that send; SendAnalytics
		/// compares against them to decide whether to send again.
		/// </summary>
		private Event_smartcomms_kit_adv SCKAdvance;
		private Event_smartcomms_kit_basic SCKBasic;
		private bool SCKIsAdvance;

		/// <summary>
		/// Capture-endpoint voice-activity feature; when it is null, IsVADMicOn stays false.
		/// </summary>
		private IValueToggleFeature voiceActivityDetectionFeature;

		public bool IsAdvancedMode
		{
			get { return _IsAdvancedMode; }
			set
			{
				if (_IsAdvancedMode != value)
				{
					_IsAdvancedMode = value;

					RaisePropertyChanged(() => IsAdvancedMode);
				}
			}
		}

		/// <summary>
		/// True only after OnViewInitialized has obtained a profile manager.
		/// </summary>
		public bool IsAdvancedModeAvailable => profileManager != null;

		public bool IsEnabled
		{
			get { return _IsEnabled; }
			set
			{
				if (_IsEnabled != value)
				{
					_IsEnabled = value;

					RaisePropertyChanged(() => IsEnabled);
				}
			}
		}

		public bool IsVADMicOn
		{
			get { return _IsVADMicOn; }
			set
			{
				if (_IsVADMicOn != value)
				{
					_IsVADMicOn = value;

					RaisePropertyChanged(() => IsVADMicOn);
				}
			}
		}

		public RelayCommand ShowInfoDialogCommand { get; set; }

		public RelayCommand ToggleAdvancedModeCommand { get; set; }

		public RelayCommand ToggleCommand { get; set; }

		public VoiceActivityDetectionV2FeatureViewModel VoiceActivityDetectionV2FeatureViewModel
		{
			get => _VoiceActivityDetectionV2FeatureViewModel;
			set
			{
				if (_VoiceActivityDetectionV2FeatureViewModel != value)
				{
					_VoiceActivityDetectionV2FeatureViewModel = value;
					RaisePropertyChanged(() => VoiceActivityDetectionV2FeatureViewModel);
				}
			}
		}

		public WFHCommsKitFeatureGroupViewModel(IDevice device, string featureGroupId) : base(device, "/Talrerio.App.Features.WFHCommsKit;component/Views/WFHCommsKitFeatureGroupResources.xaml", featureGroupId)
		{
			AnalyticsId = "SmartComms Kit";

			ToggleAdvancedModeCommand = new RelayCommand(ToggleAdvancedMode);
			ShowInfoDialogCommand = new RelayCommand(ShowInfoDialog);

			ToggleCommand = new RelayCommand(Toggle);

			// The persisted flags are keyed by device name; they are set before any sub-feature
			// exists, so nothing is toggled here.
			IsAdvancedMode = UserManager.Instance.UserSettingsIO.GetLastCommsKitIsAdvanced(device.DeviceName);
			IsEnabled = UserManager.Instance.UserSettingsIO.GetLastCommsKitEnabled(device.DeviceName);

			InitializeFarEndNoiseReductionFeature();

			device.DeviceEventHandler += OnDeviceEvent;

			UserManager.Instance.UserSettingsIO.PropertyChanged += OnUserSettingsChanged;

			voiceActivityDetectionFeature =
				DeviceEndpointSelectionService.Instance.GetFeature(device, "VoiceActivityDetectionFeatureId", EDataFlow.Capture);

			// Mic feature callback
			if (voiceActivityDetectionFeature != null)
				voiceActivityDetectionFeature.FeatureToggledHandler += voiceActivityDetectionFeatureToggled;

			// The V2 view model is created only when the capture endpoint offers that feature as a
			// value toggle; it also receives the first voice-activity feature, which may be null.
			if (DeviceEndpointSelectionService.Instance.GetFeature(device, "VoiceActivityDetectionV2FeatureId",
					EDataFlow.Capture) is IValueToggleFeature captureDeviceFeature)
				VoiceActivityDetectionV2FeatureViewModel =
					new VoiceActivityDetectionV2FeatureViewModel(device, captureDeviceFeature, voiceActivityDetectionFeature);
		}

		/// <summary>
		/// In basic mode every addition pushes the group flag to each toggleable sub-feature except
		/// far-end noise reduction, then reselects the current profile so its settings are
		/// reapplied; errors from that reselection are logged and not rethrown.
		/// </summary>
		public override async void AddSubFeature(IFeatureViewModel featureViewModel)
		{
			Logger.Debug($"AddSubFeature({featureViewModel.Id}), isAdvancedMode:{IsAdvancedMode}");

			base.AddSubFeature(featureViewModel);

			if (!IsAdvancedMode)
			{
				SubFeatureViewModels.Select(e => e as IToggleFeatureViewModel)
					.Where(e => e.Id != "FarEndNoiseReductionFeatureId")
					.ToList()
					.ForEach(e => {
						e.IsEnabled = IsEnabled;
						e.ToggleCommand.Execute(null);
					});

				if (profileManager != null)
				{
					try
					{
						var activeProfileId = profileManager.GetSelectedProfileId();
						await profileManager.SelectProfileAsync(activeProfileId);
					}
					catch (Exception ex)
					{
						Logger.Error("Exception when selecting profile ", ex);
					}
				}
			}

			// Adding any other sub-feature re-checks for far-end noise reduction, and the
			// existence check there prevents a duplicate; skipping the call when the added model
			// is that feature ends the cycle through AddSubFeature.
			if (featureViewModel?.Id != "FarEndNoiseReductionFeatureId")
				InitializeFarEndNoiseReductionFeature();
		}

		public async void CheckIsVADMicOn()
		{
			if (voiceActivityDetectionFeature != null)
				IsVADMicOn = await voiceActivityDetectionFeature.IsEnabledAsync(false);
			else
				IsVADMicOn = false;
		}

		/// <summary>
		/// The profile-manager handler is removed only if a manager was obtained.
		/// </summary>
		public override void OnDispose(bool isDisposing)
		{
			if (device != null)
				device.DeviceEventHandler -= OnDeviceEvent;

			UserManager.Instance.UserSettingsIO.PropertyChanged -= OnUserSettingsChanged;

			if (profileManager != null)
				profileManager.ActiveProfileChangedHandler -= this.OnActiveProfileChanged;

			if (voiceActivityDetectionFeature != null)
				voiceActivityDetectionFeature.FeatureToggledHandler -= voiceActivityDetectionFeatureToggled;

			base.OnDispose(isDisposing);
		}

		public override async Task OnViewInitialized()
		{
			await base.OnViewInitialized();

			// Profile managers come from a shared per-device pool, using the reversed sorting
			// algorithm.
			var _profileManager =
				await ProfileManagerPool<WFHEnvironmentSettings>
					.Instance.GetProfileManager(device,
						Talrerio.Platform.Profiles.SortingAlgorithms.ReversedSortingAlgo
					);
			profileManager = _profileManager;

			if (profileManager != null)
			{
				// Removing before adding keeps a single subscription if the view is initialized
				// more than once.
				profileManager.ActiveProfileChangedHandler -= this.OnActiveProfileChanged;
				profileManager.ActiveProfileChangedHandler += this.OnActiveProfileChanged;

				// Sub-features finish initializing before the mode is applied to them below.
				await Task.WhenAll(SubFeatureViewModels.Select(e => e.OnViewInitialized()));

				if (!IsAdvancedMode)
					lastSelectedBasicProfile = profileManager.GetSelectedProfileId();
				// Reapplies the persisted mode to the profiles and sub-features.
				ToggleAdvancedMode();

				CheckIsVADMicOn();
			}
		}
		public override async Task OnViewUnloaded(ViewModelMode mode)
		{
			await base.OnViewUnloaded(mode);
		}

		public override async Task SendAnalyticsEvent()
		{
			await base.SendAnalyticsEvent();

			await SendAnalytics();
		}

		public override async Task SendInitialRecordAnalyticsEvent()
		{
			// An initial record always sends, whatever the stored payloads hold.
			await SendAnalytics(true);
		}

		/// <summary>
		/// If only far-end noise reduction is left after a removal, it is removed too, through a
		/// recursive call. Example: with two sub-features, removing one leaves a count of 1 holding
		/// that feature, so it is removed; the nested call then sees a count of 0 and stops.
		/// </summary>
		protected override void RemoveSubFeature(IFeatureViewModel subFeature)
		{
			Logger.Debug($"RemoveSubFeature({subFeature?.Id})");
			base.RemoveSubFeature(subFeature);

			var FENRvm = SubFeatureViewModels.FirstOrDefault(e => e.Id == "FarEndNoiseReductionFeatureId");
			Logger.Debug($"-- existing FENR: {FENRvm}, subvm count: {SubFeatureViewModels.Count}");

			if (SubFeatureViewModels.Count == 1 && FENRvm != null)
			{
				Logger.Debug($"-- remove existing FENR: ({FENRvm?.Id})");
				RemoveSubFeature(FENRvm);
			}
		}

		protected override async Task SendEventOnViewUnloaded()
		{
			await base.SendEventOnViewUnloaded();

			await SendAnalytics();
		}

		/// <summary>
		/// Also re-run on default-device changes, so a new render endpoint that offers the feature
		/// gets its view model.
		/// </summary>
		private void InitializeFarEndNoiseReductionFeature()
		{
			Logger.Debug("(Re)Initialize far end noise reduction");

			// Check if FENR subvm exists
			if (!SubFeatureViewModels.Any(e => e.Id == "FarEndNoiseReductionFeatureId"))
			{
				var farEndNoiseReductionFeature =
					DeviceEndpointSelectionService.Instance.GetFeature(device, "FarEndNoiseReductionFeatureId", EDataFlow.Render) as IValueToggleFeature;

				Logger.Debug($"-- get feature: {farEndNoiseReductionFeature}");

				if (farEndNoiseReductionFeature != null)
				{
					IFeatureViewModel vm = new FarEndNoiseReductionFeatureViewModel(device, farEndNoiseReductionFeature);
					Logger.Debug($"-- add viewmodel: {vm}");
					AddSubFeature(vm);
				}
			}
		}

		/// <summary>
		/// While in advanced mode, selecting any profile other than the first factory profile
		/// leaves advanced mode. Example: the user picks a custom profile, so it is remembered,
		/// both flags are persisted as false, and the basic branch of ToggleAdvancedMode turns the
		/// sub-features off and reselects that profile.
		/// </summary>
		private void OnActiveProfileChanged(string Id)
		{
			if (profileManager.GetSelectedProfileId() != profileManager.GetProfileList().Where(e => e.Type == ProfileType.Factory).FirstOrDefault()?.Id && IsAdvancedMode)
			{
				IsAdvancedMode = false;
				lastSelectedBasicProfile = profileManager.GetSelectedProfileId();
				UserManager.Instance.UserSettingsIO.SetLastCommsKitIsAdvanced(device.DeviceName, IsAdvancedMode);
				IsEnabled = false;
				UserManager.Instance.UserSettingsIO.SetLastCommsKitEnabled(device.DeviceName, IsEnabled);
				ToggleAdvancedMode();
			}
		}

		/// <summary>
		/// Task.Yield inside the dispatcher call lets UI work already queued run before the far-end
		/// noise reduction check.
		/// </summary>
		private async void OnDeviceEvent(DeviceEvent deviceEvent)
		{
			if (deviceEvent.EventType == DeviceEventType.DefaultDeviceChanged)
			{
				await mainThreadDispatcher.InvokeAsync(async () => {
					await Task.Yield(); // To ensure other UI actions are processes before continue

					InitializeFarEndNoiseReductionFeature();
				});
			}
		}

		/// <summary>
		/// Mirrors writes to the persisted settings from any source; the setters ignore unchanged
		/// values, so writes made by this class cause no extra notifications.
		/// </summary>
		private void OnUserSettingsChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "LastCommsKitEnabled")
			{
				IsEnabled = UserManager.Instance.UserSettingsIO.GetLastCommsKitEnabled(device.DeviceName);
			}
			else if (e.PropertyName == "LastCommsKitIsAdvanced")
			{
				IsAdvancedMode = UserManager.Instance.UserSettingsIO.GetLastCommsKitIsAdvanced(device.DeviceName);
			}
		}

		private async Task SendAnalytics(bool initial_record = false)
		{
			// True when the mode changed since the last send, which forces a send in either
			// branch.
			var sendAdv = SCKIsAdvance != IsAdvancedMode;

			if (IsAdvancedMode)
			{
				var advEventInfo = new Event_smartcomms_kit_adv
				{
					initial_record = initial_record
				};

				// The advanced payload is aggregated from the sub-features that supply advanced
				// analytics data.
				advEventInfo = await TalrerioAnalyticsUtility.Instance.AggregateData(advEventInfo,
					SubFeatureViewModels.Select(s => s as IAnalyticsData<Event_smartcomms_kit_adv>).ToList());

				if (initial_record || sendAdv || SCKAdvance.IsModified(advEventInfo))
				{
					await IAnalyticsUtility.SendEvent(advEventInfo);
					Logger.Info($"event_smartcomms_kit_adv send");
				}
				// The stored payload is replaced even when nothing was sent, so the next
				// comparison is against the newest state.
				SCKAdvance = advEventInfo;
			}
			else
			{
				var evenInfo = new Event_smartcomms_kit_basic(IsEnabled, initial_record);

				if (initial_record || sendAdv || SCKBasic.IsModified(evenInfo))
				{
					await IAnalyticsUtility.SendEvent(evenInfo);
					Logger.Info($"event_smartcomms_kit_basic send");
				}

				SCKBasic = evenInfo;
			}

			SCKIsAdvance = IsAdvancedMode;
		}

		private void ShowInfoDialog()
		{
			// The dialog receives the sub-feature ids ordered by descending Order.
			var subFeatureIds = SubFeatureViewModels.OrderByDescending(v => v.Order).Select(p => p.Id).ToList();
			DialogWindow dialog = new DialogWindow(new WFHCommsKitInfoDialogViewModel()
			{
				SubFeatureIds = subFeatureIds
			});
			dialog.Width = 640;
			dialog.ShowDialog();
		}

		/// <summary>
		/// Pushes the group flag to each toggleable sub-feature except far-end noise reduction,
		/// persists it, then refreshes the microphone indicator.
		/// </summary>
		private void Toggle()
		{
			SubFeatureViewModels.Select(e => e as IToggleFeatureViewModel)
				.Where(e => e.Id != "FarEndNoiseReductionFeatureId")
				.ToList()
				.ForEach(e => {
					e.IsEnabled = IsEnabled;
					e.ToggleCommand.Execute(null);
				});

			UserManager.Instance.UserSettingsIO.SetLastCommsKitEnabled(device.DeviceName, IsEnabled);

			CheckIsVADMicOn();
		}

		private async void ToggleAdvancedMode()
		{
			// The stored flag is read before the current one is written, so it still holds the
			// previous mode.
			var wasAdvancedMode = UserManager.Instance.UserSettingsIO.GetLastCommsKitIsAdvanced(device.DeviceName);
			UserManager.Instance.UserSettingsIO.SetLastCommsKitIsAdvanced(device.DeviceName, IsAdvancedMode);

			if (IsAdvancedMode)
			{
				// Entering advanced mode: if a saved advanced profile exists, it is selected
				// first, then the fixed id is selected and the saved copy is deleted.
				lastSelectedBasicProfile = profileManager.GetSelectedProfileId();

				var profile = profileManager.GetProfileList().FirstOrDefault(e => e.Name == AdvancedModeProfileName);

				if (profile != null)
				{
					await profileManager.SelectProfileAsync(profile.Id);

					await profileManager.SelectProfileAsync("00000000-0000-0000-0000-000000000000");

					await profileManager.DeleteProfileAsync(profile.Id);
				}
				else
				{
					// The saved setting, read before it is written at the top of this method, is
					// false only when this is a switch into advanced mode; on a restart
					// it is already true and sub-features keep their state.
					if (!wasAdvancedMode)
					{
						// Runs only on a real switch into advanced mode, after the sub-features
						// that support it are told to change.
						await Task.WhenAll(
							SubFeatureViewModels
								.Where(e => e is IWFHEnvironmentAdvancedFeatureViewModel)
								.Select(e => e as IWFHEnvironmentAdvancedFeatureViewModel)
								.ToList()
								.Select(e => e.SetAdvancedModeAsync(true))
						);
					}
				}
			}
			else
			{
				// Leaving advanced mode while the fixed id is selected replaces every profile with
				// the advanced name by a fresh save of the current settings. This happens before
				// the sub-features are toggled below, so the settings are saved before they
				// change.
				if (profileManager.GetSelectedProfileId() == "00000000-0000-0000-0000-000000000000")
				{
					var profiles =
						profileManager.GetProfileList()?
							.Where(e => e.Name == AdvancedModeProfileName);

					foreach (var profile in profiles)
					{
						if (profile != null)
							await profileManager.DeleteProfileAsync(profile.Id);
					}

					await profileManager.SaveAsNewProfileAsync(AdvancedModeProfileName);
				}


				SubFeatureViewModels.Select(e => e as IToggleFeatureViewModel)
					.Where(e => e.Id != "FarEndNoiseReductionFeatureId")
					.ToList()
					.ForEach(e => {
						e.IsEnabled = IsEnabled;
						e.ToggleCommand.Execute(null);
					});

				// Return to the remembered basic profile if it still exists; otherwise select the
				// first profile not named for advanced mode.
				if (!string.IsNullOrEmpty(lastSelectedBasicProfile) &&
					profileManager.GetProfileList().Any(e => e.Id == lastSelectedBasicProfile)
					)
				{
					await profileManager.SelectProfileAsync(lastSelectedBasicProfile);
				}
				else
				{
					var nonSystemProfile = profileManager.GetProfileList().FirstOrDefault(e => e.Name != AdvancedModeProfileName);
					await profileManager.SelectProfileAsync(nonSystemProfile.Id, false);
				}
			}
		}

		/// <summary>
		/// Any toggle of the voice-activity feature refreshes the microphone indicator.
		/// </summary>
		private void voiceActivityDetectionFeatureToggled(object parameter)
		{
			CheckIsVADMicOn();
		}
	}
}
