using System.Collections.Generic;

using log4net;

using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Profiles;

namespace Talrerio.Platform.Profiles.Features
{
    /// <summary>
    /// define a new EQ class as a workaround instead of reusing the generics,
    /// the bandslider already setup a binding path to PresetEQ.Bands[idx].Value,
    /// and the profile panel model EQ.EQBands[idx].IsTicked could be changed
    /// by other band slider.
    /// </summary>
    public class MicEQ : ProfileFeature
    {
        public bool Enable { get; set; }
        public float PreAmp { get; set; }
        public List<MicEQBand> Bands;

        public MicEQ() : base("MicEqFeatureId", EDataFlow.eCapture) {
            Bands = new List<MicEQBand>();
        }

        /// <summary>
        /// Clears and rebuilds Bands only when the device exposes a GraphicsEqFeature; otherwise
        /// the previous band list is kept as it was.
        /// </summary>
        public override void SetDevice(Device device) {
            base.SetDevice(device);

            if (null != device)
            {
                //Using method to enumerate EQ Bands does not work when EQ APO is
                //not installed
                GraphicsEqFeature eq = feature?.SelecteDeviceEndpoints?[0]?.GetFeature(featureId) as GraphicsEqFeature;
               
                // Bands are sized from the device's own band count, so Commit, Retrieve and the
                // change handler never index past what the device reports.
                if (null != eq) {
                    Bands.Clear();

                    int bandCount = eq.GetEqBandCount();

                    // add bands
                    for (int i = 0; i < bandCount; ++i) {
                        MicEQBand micEqBand = new MicEQBand();
                        micEqBand.Frequency = eq.GetEqBandFrequency(i);
                        Bands.Add(micEqBand);
                    }
                }
            }
        }

        /// <summary>
        /// Writes only the values that differ from the device, so an unchanged profile causes no
        /// device writes and no change events.
        /// </summary>
        public override void Commit() {
            if (Enable != feature.IsEnabled()) {
                feature.SetEnabled(Enable);
            }

            if (PreAmp != feature.GetValue<float>("MicEqPreAmpEffectParameterId")) {
                feature.SetValue<float>(PreAmp, "MicEqPreAmpEffectParameterId");
            }

            // Band i of the profile maps to band index i on the device; the list order must match
            // the order the device enumerated them in.
            for (int i = 0; i < Bands.Count; ++i) {
                if (Bands[i].Value != feature.GetValue<float>("MicEqBandLevelEffectParameterId", i)) {
                    feature.SetValue<float>(Bands[i].Value, "MicEqBandLevelEffectParameterId", i);
                }
            }
        }

        public override void Retrieve() {
            Enable = feature.IsEnabled();
            PreAmp = feature.GetValue<float>("MicEqPreAmpEffectParameterId");

            for (int i = 0; i < Bands.Count; ++i) {
                Bands[i].Value = feature.GetValue<float>("MicEqBandLevelEffectParameterId", i);
            }
        }

        // UI code could be misled by graph update
        // because the Set & Get back are non-reentrant operations
        public override void EffectParameterValueChangedHandler(object parameters) {
            // compare the new value before taking action
            bool bandValueChanged = false;
            // One differing band is enough to refresh the profile, so the scan stops at the first
            // mismatch.
            for (int i = 0; i < Bands.Count; ++i) {
                if (!Bands[i].Value.Equals(feature.GetValue<float>("MicEqBandLevelEffectParameterId", i))) {
                    // take the first change
                    bandValueChanged = true;
                    break;
                }
            }

            // Events caused by our own Commit read back equal to the profile values and are
            // ignored here, so only outside changes reach the profile.
            if (!Enable.Equals(feature.IsEnabled()) ||
                !PreAmp.Equals(feature.GetValue<float>("MicEqPreAmpEffectParameterId")) ||
                bandValueChanged) {
                // only if any value changed, take an update
                base.EffectParameterValueChangedHandler(parameters);
            }
        }
    }
}
