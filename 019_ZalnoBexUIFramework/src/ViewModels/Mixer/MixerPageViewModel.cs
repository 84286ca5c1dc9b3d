/*
 * Drives the mixer page for an audio device: it shows a mixer menu view and exposes two device
 * features for binding, an S/PDIF source toggle and a choice between multiplexed inputs. Each
 * feature is fetched from the endpoint selection service and stays null when the device lacks it,
 * which the availability properties report. InitializeMultiplexInput relies on InitializeFeatures
 * having set the multiplex feature first, and returns early otherwise. Device changes arrive
 * through FeatureToggledHandler events, and user changes are written back through the command or
 * the property setter.
 */
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.Devices.Selections;
using Talrerio.Platform.Mixer;
using ZalnoBex.UI.Framework.Utils;
using ZalnoBex.UI.Framework.Views.Mixer;
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Windows.Threading;
using log4net;
namespace ZalnoBex.UI.Framework.ViewModels.Mixer
{
	public class MixerPageViewModel : ContentControlProductPageViewModel
	{
		/// <summary>
		/// Built only when the S/PDIF feature exists, so it stays null otherwise.
		/// </summary>
		public virtual RelayCommand SPDIFSourceSelectCommand { get; set; }

		public bool IsSPDIFSourceAvailable
		{
			get
			{
				return aggregatedSPDIFSourceSelectFeature != null;
			}
		}

		public bool IsSPDIFSourceSelected
		{
			get
			{
				return isSPDIFSourceSelected;
			}
			set
			{
				// Raises a change only when the value actually differs.
				if (isSPDIFSourceSelected != value)
				{
					isSPDIFSourceSelected = value;
					RaisePropertyChanged(() => IsSPDIFSourceSelected);
				}
			}
		}

		public bool IsMultiplexInputAvailable
		{
			get
			{
				return aggregatedMultiplexInputFeature != null;
			}
		}

		public string SelectedMultiplexInput
		{
			get
			{
				return selectedMultiplexInput;
			}

			set
			{
				// Changing the selection writes its index straight to the device.
				if (value != selectedMultiplexInput)
				{
					selectedMultiplexInput = value;
					SelectedMultiplexInputChanged();
				}
			}
		}

		/// <summary>
		/// Position in this list matches the feature's input index, so GetMultiplexInput indexes it
		/// and IndexOf maps a choice back.
		/// </summary>
		public ObservableCollection<string> MultiplexInputDisplay { get; set; } = new ObservableCollection<string>();

		MalcolmControl MalCtrl;
		private CTAudioLibrary CTAudLib;
		private MixerMenuPage mixerMenuPage;

		private bool isSPDIFSourceSelected;

		private AggregatedFeature aggregatedSPDIFSourceSelectFeature;

		private string selectedMultiplexInput;
		/// <summary>
		/// Maps each input to a resource suffix; an input missing from this table makes the lookup
		/// throw.
		/// </summary>
		readonly Dictionary<Talrerio.Platform.Devices.Features.etMultiplexInputs, string> multiplexInputToResDict = new Dictionary<Talrerio.Platform.Devices.Features.etMultiplexInputs, string>
		{
			{ Talrerio.Platform.Devices.Features.etMultiplexInputs.emiRearLineIn, "RearLineIn" },
			{ Talrerio.Platform.Devices.Features.etMultiplexInputs.emiRearMic, "RearMic" },
			{ Talrerio.Platform.Devices.Features.etMultiplexInputs.emiFrontAux, "FrontAux" },
			{ Talrerio.Platform.Devices.Features.etMultiplexInputs.emiFrontMic, "FrontMic" },
			{ Talrerio.Platform.Devices.Features.etMultiplexInputs.emiLineIn, "LineIn" },
			{ Talrerio.Platform.Devices.Features.etMultiplexInputs.emiMic, "Mic" }
		};
		const string MultiplexInputDisplayPrefix = "resMultiplexInput";

		private AggregatedMultiplexInputFeature aggregatedMultiplexInputFeature;

		public MixerPageViewModel(Talrerio.Platform.Devices.Models.Device device) : base(device)
		{
			// With no endpoints, no menu page is built and Content is left unset.
			if (device != null && device.DeviceEndpoints != null && device.DeviceEndpoints.Count > 0)
			{
				MalCtrl = new MalcolmControl();
				CTAudLib = new CTAudioLibrary();
				mixerMenuPage = new MixerMenuPage(MalCtrl, CTAudLib, device);
				Content = mixerMenuPage;
			}
		}

		private void InitializeFeatures()
		{
			try
			{
				// Looks up the feature on the render data flow.
				aggregatedSPDIFSourceSelectFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "SPDIFSourceSelectFeatureId", EDataFlow.eRender);
				if (aggregatedSPDIFSourceSelectFeature != null)
				{
					IsSPDIFSourceSelected = aggregatedSPDIFSourceSelectFeature.IsEnabled();
					// Keeps the bound flag in step when the device toggles the feature on its own.
					aggregatedSPDIFSourceSelectFeature.FeatureToggledHandler += delegate (Talrerio.Platform.Devices.Features.DevicePropertyChangedEvent e)
					{
						IsSPDIFSourceSelected = aggregatedSPDIFSourceSelectFeature.IsEnabled();
					};

					SPDIFSourceSelectCommand = new RelayCommand(delegate (object k)
					{
						// Writes the current flag, so the binding must update
						// IsSPDIFSourceSelected before the command runs.
						aggregatedSPDIFSourceSelectFeature.SetEnabled(IsSPDIFSourceSelected);
					});
				}

				aggregatedMultiplexInputFeature = DeviceEndpointSelectionService.Instance.GetAggregatedMultiplexInputFeature(device);
				if (aggregatedMultiplexInputFeature != null)
				{
					aggregatedMultiplexInputFeature.FeatureToggledHandler += OnMultiplexInputChanged;
				}
			}
			catch (Exception exception)
			{
				Logger.Warn(string.Format("Exception occurred when trying to InitializeFeatures, exception is {0}", exception));
			}
		}

		private void InitializeMultiplexInput()
		{
			if(aggregatedMultiplexInputFeature == null)
			{
				return;
			}

			var multiplexInputs = aggregatedMultiplexInputFeature.EnumMultiplexInput();
			if (multiplexInputs.Count > 0)
			{
				foreach (Talrerio.Platform.Devices.Features.etMultiplexInputs input in multiplexInputs)
				{
					// For example, a rear mic becomes the key "resMultiplexInputRearMic".
					MultiplexInputDisplay.Add(Utility.GetLocalizedValue<string>(MultiplexInputDisplayPrefix + multiplexInputToResDict[input], null));
				}

				// Sets the field rather than the property so the setter does not write the same
				// value back to the device.
				selectedMultiplexInput = MultiplexInputDisplay[aggregatedMultiplexInputFeature.GetMultiplexInput()];
				RaisePropertyChanged(() => SelectedMultiplexInput);
			}
		}

		private void OnMultiplexInputChanged(object parameters)
		{
			// Reads the new index from the device and notifies the view without writing it back.
			selectedMultiplexInput = MultiplexInputDisplay[aggregatedMultiplexInputFeature.GetMultiplexInput()];
			RaisePropertyChanged(() => SelectedMultiplexInput);
		}

		private void SelectedMultiplexInputChanged()
		{
			// If two inputs localize to the same text, IndexOf returns the first of them; an
			// unknown string gives -1.
			int newChannelSelection = MultiplexInputDisplay.IndexOf(selectedMultiplexInput);
			aggregatedMultiplexInputFeature.SetMultiplexInput(newChannelSelection);
		}

		private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
	}
}
