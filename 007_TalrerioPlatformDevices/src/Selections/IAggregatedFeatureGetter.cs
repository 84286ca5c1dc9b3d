/*
 * Looks up aggregated features on a device. The generic and enumerable lookups take a feature id
 * and a Core Audio data-flow direction. Each specialized getter takes only the device and returns
 * a concrete aggregated type for one fixed feature.
 */
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Models;

namespace Talrerio.Platform.Devices.Selections
{
    public interface IAggregatedFeatureGetter
    {
        /// <summary>
        /// The same feature id is passed together with an EDataFlow direction, so render and
        /// capture are requested separately.
        /// </summary>
        AggregatedFeature GetAggregatedFeature(Device device, string featureId, EDataFlow dataFlow);

        AggregatedEnumerableFeature GetAggregatedEnumerableFeature(Device device, string featureId, EDataFlow dataFlow);

        AggregatedSpeakerConfigFeature GetAggregatedSpeakerConfigFeature(Device device);

        AggregatedSpeakerEqFeature GetAggregatedSpeakerEqFeature(Device device);

        AggregatedHeadphoneLoadFeature GetAggregatedHeadphoneLoadFeature(Device device);

        AggregatedHeadphoneOutputFeature GetAggregatedHeadphoneOutputFeature(Device device);

        AggregatedMultiplexInputFeature GetAggregatedMultiplexInputFeature(Device device);

        AggregatedDACFilterFeature GetAggregatedDACFilterFeature(Device device);

        AggregatedEncoderFeature GetAggregatedEncoderFeature(Device device);

        AggregatedSPDIFSourceSelectFeature GetAggregatedSPDIFSourceSelectFeature(Device device);
    }
}
