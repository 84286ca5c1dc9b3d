/*
 * Exposes DTS Interactive NeoPC settings (enable flag, mode, gain) for a selection of endpoints by
 * delegating to the feature found under FeatureId on the first selected endpoint. Restore pushes a
 * fixed set of defaults through the same setters.
 */
using System.Collections.Generic;
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Models;

namespace Talrerio.Platform.Devices.Selections
{
    public class AggregatedDTSInteractiveFeature : AggregatedFeature, IAggregatedDTSInteractiveFeature
    {
        private IDTSInteractiveFeature dtsFeature;

        public AggregatedDTSInteractiveFeature()
        { }

        public AggregatedDTSInteractiveFeature(List<DeviceEndpoint> selecteDeviceEndpoints) :
            base(selecteDeviceEndpoints, "DTSInteractiveFeatureId")
        {
            // Resolved once here and cached, unlike the per-call lookups elsewhere. With the
            // parameterless constructor the field stays null, so every getter returns its fallback
            // and every setter is a no-op.
            dtsFeature = SelecteDeviceEndpoints[0].GetFeature(FeatureId) as IDTSInteractiveFeature;
        }

        public bool GetNeoPCEnable()
        {
            return dtsFeature?.GetNeoPCEnable() ?? false;
        }

        public void SetNeoPCEnable(bool enable)
        {
            dtsFeature?.SetNeoPCEnable(enable);
        }

        public NeoPCMode GetNeoPCMode()
        {
            return dtsFeature?.GetNeoPCMode() ?? NeoPCMode.NotAvailable;
        }

        public void SetNeoPCMode(NeoPCMode neoPCMode)
        {
            dtsFeature?.SetNeoPCMode(neoPCMode);
        }

        public float GetNeoPCGain()
        {
            return dtsFeature?.GetNeoPCGain() ?? 0;
        }

        public void SetNeoPCGain(float gain)
        {
            dtsFeature?.SetNeoPCGain(gain);
        }

        /// <summary>
        /// Writes enable=false, then mode Cinema, then gain 0 through the public setters; each
        /// write is skipped if no feature was found.
        /// </summary>
        public void Restore()
        {
            SetNeoPCEnable(false);
            SetNeoPCMode(NeoPCMode.Cinema);
            SetNeoPCGain(0f);
        }
    }
}
