/*
 * Reads and writes the dialog advantage mode, and the per-effect modes of IMode, through the
 * feature stored under FeatureId on the first selected endpoint. The dialog methods need that
 * feature to implement IDialogAdvantageModeFeature, and the IMode methods need it to implement
 * IMode. A missing or mismatched feature gives Off, -1 or 0 on reads and makes writes do nothing.
 */
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Models;
using System.Collections.Generic;

namespace Talrerio.Platform.Devices.Selections
{
    public class AggregatedDialogAdvantageFeature
        : AggregatedFeature, IAggregatedDialogAdvantageFeature, IMode
    {
        /// <summary>
        /// No arguments are passed here, so the endpoint list and FeatureId read by the methods
        /// come from the base's parameterless constructor.
        /// </summary>
        public AggregatedDialogAdvantageFeature() {}

        public AggregatedDialogAdvantageFeature(List<Models.DeviceEndpoint> selecteDeviceEndpoints)
            : base(selecteDeviceEndpoints, "DialogAdvantageFeatureId")
        {}

        public DialogAdvantageMode GetDialogAdvantageMode()
        {
            var feature = SelecteDeviceEndpoints[0].GetFeature(FeatureId) as IDialogAdvantageModeFeature;
            return feature == null ? DialogAdvantageMode.Off : feature.GetDialogAdvantageMode();
        }

        public void SetDialogAdvantageMode(DialogAdvantageMode mode)
        {
            var feature = SelecteDeviceEndpoints[0].GetFeature(FeatureId) as IDialogAdvantageModeFeature;

            if (feature != null)
            {
                feature.SetDialogAdvantageMode(mode);
            }
        }

        /// <summary>
        /// Returns -1 for a missing feature, which differs from any non-negative mode value. This
        /// method, SetMode and GetModeCount are virtual, so subclasses can replace the lookup.
        /// </summary>
        public virtual int GetMode(string effectId)
        {
            var feature = SelecteDeviceEndpoints[0].GetFeature(FeatureId) as IMode;
            return feature == null ? -1 : feature.GetMode(effectId);
        }

        public virtual void SetMode(string effectId, int mode)
        {
            var feature = SelecteDeviceEndpoints[0].GetFeature(FeatureId) as IMode;

            if (feature != null)
            {
                feature.SetMode(effectId, mode);
            }
        }

        public virtual int GetModeCount(string effectId)
        {
            var feature = SelecteDeviceEndpoints[0].GetFeature(FeatureId) as IMode;
            return feature == null ? 0 : feature.GetModeCount(effectId);
        }
    }
}
