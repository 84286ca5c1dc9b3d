/*
 * View model for a voice-focus toggle with a single float value bound to parameter id
 * VoiceFocusWedgeAngleParameterId. All of its behaviour comes from the generic base class.
 */
using Talrerio.App.UI.Framework.Enums;
using Talrerio.App.UI.Framework.ViewModels;
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Models;

namespace Talrerio.App.Features.WFHCommsKit.ViewModels
{
    public class VoiceFocusFeatureViewModel : SingleValueToggleFeatureViewModel<float>
    {
        public VoiceFocusFeatureViewModel(IDevice device, IValueToggleFeature feature) :
            base(device, feature, "VoiceFocusWedgeAngleParameterId", "/Talrerio.App.Features.WFHCommsKit;component/Views/VoiceFocusFeatureResources.xaml")
        {
        }
    }
}
