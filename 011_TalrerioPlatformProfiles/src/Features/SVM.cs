/*
 * Mirrors a render device's smart-volume feature: on/off, level, a mode and, for one device name
 * only, a plus mode. SetDevice also keeps the feature cast to its SVM-specific type, and mode
 * handling is skipped when that cast yields null. Retrieve reads device values, Commit writes only
 * those that differ, and the change handler forwards notifications when enable, level or mode
 * differ.
 */
using log4net;

using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;
using Talrerio.Platform.Profiles;

namespace Talrerio.Platform.Profiles.Features
{
    public class SVM : ProfileFeature
    {
        public bool Enable { get; set; }
        public float Level { get; set; }
        public Devices.Features.SVMMode Mode { get; set; }
        public SVMPlusMode PlusMode { get; set; }
        private AggregatedSvmFeature aggregatedSvmFeature;

        public SVM() : base("SVMFeatureId", EDataFlow.eRender) {
        }

        public override void SetDevice(Device device) {
            base.SetDevice(device);
            // The as cast leaves null when feature is null or not an AggregatedSvmFeature.
            aggregatedSvmFeature = feature as AggregatedSvmFeature;
        }

        public override void Commit() {
            Logger.Debug("Profile.SVM Get" + feature.IsEnabled().ToString() + " " +
                                              feature.GetValue<float>("SmartVolumeEffectParameterId").ToString());
            Logger.Debug("Profile.SVM Set" + Enable.ToString() + " " + Level.ToString());

            if (Enable != feature.IsEnabled()) {
                feature.SetEnabled(Enable);
            }

            // Writes go in order: enable, mode, level, then plus mode.
            if (null != aggregatedSvmFeature && Mode != aggregatedSvmFeature.GetSvmMode()) {
                aggregatedSvmFeature.SetSvmMode(Mode);
            }

            if (Level != feature.GetValue<float>("SmartVolumeEffectParameterId")) {
                feature.SetValue<float>(Level, "SmartVolumeEffectParameterId");
            }

            // Case-sensitive exact match on the device name; other devices never read or write
            // PlusMode.
            if (device.DeviceName == "Katana") {
                if (null != aggregatedSvmFeature && PlusMode != aggregatedSvmFeature.GetSvmPlusMode()) {
                    aggregatedSvmFeature.SetSvmPlusMode(PlusMode);
                }
            }
        }

        public override void Retrieve() {
            Enable = feature.IsEnabled();
            Level = feature.GetValue<float>("SmartVolumeEffectParameterId");

            if (null != aggregatedSvmFeature) {
                Mode = aggregatedSvmFeature.GetSvmMode();

                if (device.DeviceName == "Katana") {
                    PlusMode = aggregatedSvmFeature.GetSvmPlusMode();
                }
            }
        }

        public override void EffectParameterValueChangedHandler(object parameters) {
            // PlusMode is not compared, so a change to it alone raises no notification.
            if (!Enable.Equals(feature.IsEnabled()) ||
                !Level.Equals(feature.GetValue<float>("SmartVolumeEffectParameterId")) ||
                (null != aggregatedSvmFeature && !Mode.Equals(aggregatedSvmFeature.GetSvmMode()))) {
                // only if any value changed, take an update
                base.EffectParameterValueChangedHandler(parameters);
            }
        }

        public override void PropertyCopy(IProfileFeature obj) {
            // Throws InvalidCastException if obj is not an SVM.
            SVM svm = (SVM) obj;

            Enable = svm.Enable;
            Level = svm.Level;
            Mode = svm.Mode;
            PlusMode = svm.PlusMode;
        }
    }
}
