/*
 * Builds the setup page's tabs for one device. A speaker configuration tab is added only when the
 * device exposes an aggregated speaker config feature, and a calibration tab only when it exposes
 * the calibration feature. The first tab added, if any, becomes the selected one, so the order of
 * the two checks sets both the tab order and the default tab.
 */
using Talrerio.Platform.CoreAudio.Enumerations;

using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;
using ZalnoBex.MB.Utilities;
using ZalnoBex.UI.Framework.Localization;
using ZalnoBex.UI.Framework.ViewModels;

namespace ZalnoBex.MB.ViewModels.Setup
{
    public class SetupPageViewModel : ProductPageContainerViewModel
    {
        SpeakerConfigViewModel speakerConfigViewModel;
        Calibration.CalibrationPageViewModel calibrationViewModel;
        TabItem calTabItem;

        public SetupPageViewModel(Device device) : base(device)
        {
            AggregatedSpeakerConfigFeature spkCfgFeature = DeviceEndpointSelectionService.Instance.GetAggregatedSpeakerConfigFeature(device);
            if (spkCfgFeature != null)
            {
                speakerConfigViewModel = new SpeakerConfigViewModel(device);
                Tabs.Add(new TabItem("resSpeakerConfigTitle", speakerConfigViewModel));
            }

            AggregatedFeature calibrationFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "CalibrationFeatureId");
            if (calibrationFeature != null)
            {
                calibrationViewModel = new Calibration.CalibrationPageViewModel(device);
                calTabItem = new TabItem("resCalibrationTitle", calibrationViewModel);
                Tabs.Add(calTabItem);
            }

            // With neither feature present, Tabs stays empty and SelectedTab is left unset.
            if (Tabs.Count > 0)
            {
                SelectedTab = Tabs[0];
            }
        }
    }
}
