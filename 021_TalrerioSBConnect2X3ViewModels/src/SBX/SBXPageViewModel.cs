/*
 * Drives the SBX page for one device. It mirrors the acoustic engine page's availability, tracks
 * whether the headphone output is in line-out mode and whether the multiplex output target is the
 * headphone, and uses those flags to decide which stored profile (headphone or speaker) becomes
 * the selected one. After the base constructor, it copies page availability, then subscribes to
 * the aggregated headphone output feature and the output target feature. Their handlers and the
 * speaker config override share the fields isHPLineOut, isOutputHP and isHeadphone, and raise
 * property notifications. Availability changes are queued onto the dispatcher captured at
 * construction.
 */
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Features.SpeakerConfigs;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;
using ZalnoBex.UI.Framework.CMDViewModels.Login;
using ZalnoBex.UI.Framework.CMDViewModels.SBX;
using ZalnoBex.UI.Framework.Utils;
using ZalnoBex.UI.Framework.ViewModels;
using ZalnoBex.UI.Framework.ViewModels.Login;
using GalaSoft.MvvmLight;
using System;
using System.Windows;
using System.Windows.Threading;
using Feature = ZalnoBex.UI.Framework.ViewModels.FeatureGroup.Feature;

namespace Talrerio.SBConnect2.X3.ViewModels.SBX
{
	public class SBXPageViewModel : BaseSBXPageViewModel
	{
		private Feature sbxMasterFeature;

		/// <summary>
		/// Dispatcher.CurrentDispatcher belongs to the constructing thread, so queued availability
		/// updates run on the thread that created the view model.
		/// </summary>
		protected readonly Dispatcher mainThreadDispatcher = Dispatcher.CurrentDispatcher;

		private AggregatedHeadphoneOutputFeature aggregatedHeadphoneOutputFeature;

		/// <summary>
		/// True when the headphone output is line-out. It decides which profile is restored and
		/// whether isOutputHP overrides the speaker mode in GetOutputMode.
		/// </summary>
		private bool isHPLineOut;

		private AggregatedFeature outputTargetFeature;

		/// <summary>
		/// Last read multiplex output state; true only when the value equals the headphone member.
		/// </summary>
		private bool isOutputHP;

		public override string LIMGPREFIX => "ImageLargeProfileX3";

		public override string SIMGPREFIX => "ImageSmallProfileX3";

		public override string LIMGNEWPROFILE => LIMGPREFIX + "Personal";

		public override string SIMGNEWPROFILE => SIMGPREFIX + "Personal";

		public override string SBXDisabledInfo => string.Format(Utility.GetLocalizedValue<string>("resFeatureDisabledInfo"), "SBX");

		public override Feature SBXMasterFeature
		{
			get
			{
				return sbxMasterFeature;
			}
			set
			{
				// Moves the availability subscription from the old feature to the new one, so a
				// replaced feature no longer triggers UpdateFeatureAvailability. Assigning null
				// clears the field without raising a notification.
				if (sbxMasterFeature != null)
				{
					sbxMasterFeature.UpdateFeatureAvailabilityHandler -= UpdateFeatureAvailability;
				}
				sbxMasterFeature = value;
				if (sbxMasterFeature != null)
				{
					sbxMasterFeature.UpdateFeatureAvailabilityHandler += UpdateFeatureAvailability;
					RaisePropertyChanged(() => SBXMasterFeature);
				}
			}
		}

		public override bool IsX3HPLineOut
		{
			get
			{
				return isHPLineOut;
			}
			set
			{
				if (isHPLineOut != value)
				{
					isHPLineOut = value;
					RaisePropertyChanged(() => IsX3HPLineOut);
				}
			}
		}

		public SBXPageViewModel(Device device)
			: base(device)
		{
			// Starts from the acoustic engine page's value; OnProductPageViewModelEventArrived
			// keeps it in sync afterwards.
			base.IsPageAvailable = base.AcousticEnginePageViewModel.IsPageAvailable;
			InitHeadphoneVirtualization();
			InitOutputTargetFeature();
		}

		protected override void InitAEPageViewModel()
		{
			if (base.AcousticEnginePageViewModel != null)
			{
				// Detaching from any previous instance before replacing it stops a repeated call
				// from leaving a handler on the old view model.
				base.AcousticEnginePageViewModel.ProductPageViewModelEventHandler -= OnProductPageViewModelEventArrived;
			}
			base.AcousticEnginePageViewModel = new AcousticEnginePageViewModel(device);
			if (base.AcousticEnginePageViewModel != null)
			{
				base.AcousticEnginePageViewModel.ProductPageViewModelEventHandler += OnProductPageViewModelEventArrived;
			}
		}

		private void InitHeadphoneVirtualization()
		{
			if (aggregatedHeadphoneOutputFeature != null)
			{
				aggregatedHeadphoneOutputFeature.FeatureToggledHandler -= OnHeadphoneOutputFeatureChange;
			}
			// Null when the device has no such feature; isHPLineOut then stays false.
			aggregatedHeadphoneOutputFeature = DeviceEndpointSelectionService.Instance.GetAggregatedHeadphoneOutputFeature(device);
			if (aggregatedHeadphoneOutputFeature != null)
			{
				aggregatedHeadphoneOutputFeature.FeatureToggledHandler += OnHeadphoneOutputFeatureChange;
				isHPLineOut = aggregatedHeadphoneOutputFeature.IsEnabled();
				RaisePropertyChanged(() => IsX3HPLineOut);
			}
		}

		private void InitOutputTargetFeature()
		{
			if (outputTargetFeature != null)
			{
				outputTargetFeature.EffectParameterValueChangedHanlder -= OnOutputTargetChanged;
			}
			// When this is null, OnSpeakerConfigFeatureChange defers to the base, and
			// OnHeadphoneOutputFeatureChange returns right after updating line-out.
			outputTargetFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "MultiplexOutputFeatureId", EDataFlow.eRender);
			if (outputTargetFeature != null)
			{
				outputTargetFeature.EffectParameterValueChangedHanlder += OnOutputTargetChanged;
				uint value = outputTargetFeature.GetValue<uint>("MultiplexOutputParameterId");
				isOutputHP = value == (uint)SoundCoreMultiplexOutput.Headphone;
				// Notifications fire only when the read value changes isHeadphone. For example, a
				// read equal to the headphone member while isHeadphone is false sets it true and
				// raises both properties.
				if (isHeadphone != isOutputHP)
				{
					isHeadphone = isOutputHP;
					RaisePropertyChanged(() => IsHeadphone);
					RaisePropertyChanged(() => IsSpeakerMode);
				}
			}
		}

		protected void OnProductPageViewModelEventArrived(object sender, ProductPageViewModelEvent args)
		{
			// Runs at DataBind priority and compares against the current value, so only a real
			// change emits PageEnabled or PageDisabled with "resSetup".
			mainThreadDispatcher.BeginInvoke(new Action(delegate
			{
				bool isPageAvailable = base.AcousticEnginePageViewModel.IsPageAvailable;
				if (base.IsPageAvailable != isPageAvailable)
				{
					base.IsPageAvailable = isPageAvailable;
					ProductPageViewModelEventType pageEventType = (isPageAvailable ? ProductPageViewModelEventType.PageEnabled : ProductPageViewModelEventType.PageDisabled);
					ProductPageViewModelEventOccurred(this, new ProductPageViewModelEvent(pageEventType, "resSetup"));
				}
			}), DispatcherPriority.DataBind);
		}

		private void UpdateFeatureAvailability()
		{
			RaisePropertyChanged(() => IsSBXAvailable);
		}

		private void OnHeadphoneOutputFeatureChange(object parameters)
		{
			// Uses the event's value when it is a uint; otherwise, including null parameters,
			// re-reads the feature.
			object value = ((IPropertyChangedEvent)parameters)?.GetValue();
			if (value is uint)
			{
				uint hpOutput = (uint)value;
				isHPLineOut = (hpOutput == (uint)HeadphoneOutput.Lineout);
			}
			else
			{
				isHPLineOut = (aggregatedHeadphoneOutputFeature.GetHeadphoneOutput() == (uint)HeadphoneOutput.Lineout);
			}
			RaisePropertyChanged(() => IsX3HPLineOut);
			if (outputTargetFeature == null)
			{
				return;
			}
			// Only in speaker mode: switching to line-out restores the last headphone profile, and
			// switching back restores the last speaker profile. In headphone mode the selection is
			// left alone.
			if (isHPLineOut && !isHeadphone && selectedHPProfile != null)
			{
				base.SelectedProfile = selectedHPProfile;
			}
			else if (!isHPLineOut && !isHeadphone && selectedSPProfile != null)
			{
				base.SelectedProfile = selectedSPProfile;
			}
		}

		protected override void UpdateHpSpSelectedPreset()
		{
			if (isSyncSPHP)
			{
				base.SelectedHPProfile = selectedProfile;
				base.SelectedSPProfile = selectedProfile;
			}
			else
			{
				// Unsynced cases: in headphone mode the HP slot takes the current profile; in
				// speaker mode without line-out the SP slot takes it; in speaker mode with
				// line-out both slots keep their values.
				base.SelectedHPProfile = (isHeadphone ? selectedProfile : selectedHPProfile);
				if (!isHeadphone && !isHPLineOut)
				{
					base.SelectedSPProfile = selectedProfile;
				}
				else if ((!isHeadphone && isHPLineOut) || isHeadphone)
				{
					base.SelectedSPProfile = selectedSPProfile;
				}
			}
		}

		protected override void OnSpeakerConfigFeatureChange(object parameters)
		{
			if (outputTargetFeature == null)
			{
				base.OnSpeakerConfigFeatureChange(parameters);
				return;
			}
			// Refreshes isHeadphone first. Headphone mode restores the HP profile, plain speaker
			// mode restores the SP profile, and speaker mode with line-out keeps the current
			// selection.
			GetOutputMode();
			if (isHeadphone && selectedHPProfile != null)
			{
				base.SelectedProfile = selectedHPProfile;
			}
			else if (!isHeadphone && !isHPLineOut && selectedSPProfile != null)
			{
				base.SelectedProfile = selectedSPProfile;
			}
		}

		protected override void GetOutputMode()
		{
			// SpHp counts as headphone. A null config leaves isHeadphone unchanged and raises
			// nothing.
			SpeakerConfig speakerConfig = aggregatedSpeakerConfigFeature?.GetSpeakerConfig();
			if (speakerConfig != null)
			{
				if (speakerConfig.SpeakerMode == SpeakerMode.Headphone || speakerConfig.SpeakerMode == SpeakerMode.SpHp)
				{
					isHeadphone = true;
				}
				else
				{
					isHeadphone = false;
				}
				// With line-out on, the multiplex output target decides, overriding the speaker
				// mode.
				if (outputTargetFeature != null && isHPLineOut)
				{
					isHeadphone = isOutputHP;
				}
				RaisePropertyChanged(() => IsHeadphone);
				RaisePropertyChanged(() => IsSpeakerMode);
			}
		}

		private void OnOutputTargetChanged(object parameters)
		{
			IPropertyChangedEvent propertyChangedEvent = (IPropertyChangedEvent)parameters;
			// Events for this parameter are ignored here and leave the flags untouched.
			if (propertyChangedEvent?.GetEffectParameterId() == "SpeakerConfigFirmwareParameterId")
			{
				return;
			}
			object value = propertyChangedEvent?.GetValue();
			// Any other value, including null, sets both flags false.
			if (value != null && (uint)value == (uint)SoundCoreMultiplexOutput.Headphone)
			{
				isHeadphone = true;
				isOutputHP = true;
			}
			else
			{
				isHeadphone = false;
				isOutputHP = false;
			}
			RaisePropertyChanged(() => IsHeadphone);
			RaisePropertyChanged(() => IsSpeakerMode);
		}
	}
}
