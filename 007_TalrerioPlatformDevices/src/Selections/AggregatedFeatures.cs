/*
 * Three wrappers over AggregatedFeature that forward calls to the feature found on the first
 * selected endpoint, using the FeatureId that the base constructor receives as a string key. Every
 * member looks the feature up afresh and casts it to the interface or class it needs. When the
 * lookup or cast yields null, getters return a fixed fallback and setters do nothing. The members
 * shown read and write only index 0 of the endpoint list.
 */
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Models;
using System.Collections.Generic;

namespace Talrerio.Platform.Devices.Selections
{
    /// <summary>
    /// Exposes six on/off flags, each false whenever no IScoutFeature is found.
    /// </summary>
    public class AggregatedScoutFeature : AggregatedFeature
    {
        public bool SurroundEnable
        {
            get
            {
                var feature = this.SelecteDeviceEndpoints[0].GetFeature(this.FeatureId) as IScoutFeature;
                return feature != null ? feature.SurroundEnable : false;
            }
        }

        public bool CrystalizerEnable
        {
            get
            {
                var feature = this.SelecteDeviceEndpoints[0].GetFeature(this.FeatureId) as IScoutFeature;
                return feature != null ? feature.CrystalizerEnable : false;
            }
        }

        public bool XBassEnable
        {
            get
            {
                var feature = this.SelecteDeviceEndpoints[0].GetFeature(this.FeatureId) as IScoutFeature;
                return feature != null ? feature.XBassEnable : false;
            }
        }

        public bool SVMEnable
        {
            get
            {
                var feature = this.SelecteDeviceEndpoints[0].GetFeature(this.FeatureId) as IScoutFeature;
                return feature != null ? feature.SVMEnable : false;
            }
        }

        public bool DialogPlusEnable
        {
            get
            {
                var feature = this.SelecteDeviceEndpoints[0].GetFeature(this.FeatureId) as IScoutFeature;
                return feature != null ? feature.DialogPlusEnable : false;
            }
        }

        public bool GraphicsEQEnable
        {
            get
            {
                var feature = this.SelecteDeviceEndpoints[0].GetFeature(this.FeatureId) as IScoutFeature;
                return feature != null ? feature.GraphicsEQEnable : false;
            }
        }

        public AggregatedScoutFeature()
            : base()
        {
        }

        public AggregatedScoutFeature(List<DeviceEndpoint> selecteDeviceEndpoints)
            : base(selecteDeviceEndpoints, "ScoutFeatureId")
        { }

        /// <summary>
        /// Forwards all six flags in one call, in this order; nothing happens if the feature is
        /// missing.
        /// </summary>
        public void Enable(bool surround, bool crystalizer, bool xbass, bool svm, bool dialogplus, bool graphiceq)
        {
            var feature = this.SelecteDeviceEndpoints[0].GetFeature(this.FeatureId) as IScoutFeature;
            if (feature != null)
                feature.Enable(surround, crystalizer, xbass, svm, dialogplus, graphiceq);
        }

        public void Disable()
        {
            var feature = this.SelecteDeviceEndpoints[0].GetFeature(this.FeatureId) as IScoutFeature;
            if (feature != null)
                feature.Disable();
        }
    }

    /// <summary>
    /// Each member is virtual, so subclasses can replace the forwarding.
    /// </summary>
    public class AggregatedSvmFeature : AggregatedFeature, IAggregatedSvmFeature, IMode
    {
        public AggregatedSvmFeature()
            : base()
        {
        }

        public AggregatedSvmFeature(List<DeviceEndpoint> selecteDeviceEndpoints)
            : base(selecteDeviceEndpoints, "SVMFeatureId")
        { }

        public virtual SVMMode GetSvmMode()
        {
            var feature = this.SelecteDeviceEndpoints[0].GetFeature(this.FeatureId) as ISmartVolumeFeature;

            // Normal is returned when the feature is missing.
            if (feature == null)
                return SVMMode.Normal;

            return feature.GetSvmMode();
        }

        public virtual void SetSvmMode(SVMMode svmMode)
        {
            var feature = this.SelecteDeviceEndpoints[0].GetFeature(this.FeatureId) as ISmartVolumeFeature;

            if (feature != null)
                feature.SetSvmMode(svmMode);
        }

        public virtual SVMPlusMode GetSvmPlusMode()
        {
            var feature = this.SelecteDeviceEndpoints[0].GetFeature(this.FeatureId) as ISmartVolumeFeature;

            // Off is returned when the feature is missing.
            if (feature == null)
                return SVMPlusMode.Off;

            return feature.GetSvmPlusMode();
        }

        public virtual void SetSvmPlusMode(SVMPlusMode mode)
        {
            var feature = this.SelecteDeviceEndpoints[0].GetFeature(this.FeatureId) as ISmartVolumeFeature;

            if (feature != null)
                feature.SetSvmPlusMode(mode);
        }

        public virtual int GetMode(string effectId)
        {
            // Cast to IMode rather than ISmartVolumeFeature, so this uses the feature's own mode
            // implementation; -1 signals a missing feature.
            var feature = this.SelecteDeviceEndpoints[0].GetFeature(this.FeatureId) as IMode;

            if (feature == null)
                return -1;

            return feature.GetMode(effectId);
        }

        public virtual void SetMode(string effectId, int mode)
        {
            var feature = this.SelecteDeviceEndpoints[0].GetFeature(this.FeatureId) as IMode;

            if (feature != null)
                feature.SetMode(effectId, mode);
        }

        public virtual int GetModeCount(string effectId)
        {
            var feature = this.SelecteDeviceEndpoints[0].GetFeature(this.FeatureId) as IMode;

            // A missing feature reports zero modes.
            if (feature == null)
                return 0;

            return feature.GetModeCount(effectId);
        }
    }

    public class AggreatedVoicingEQFeature : AggregatedFeature, IAggregatedVoicingEQFeature
    {
        public AggreatedVoicingEQFeature()
            : base()
        {
        }

        public AggreatedVoicingEQFeature(List<DeviceEndpoint> selecteDeviceEndpoints)
            : base(selecteDeviceEndpoints, "VoicingEqFeatureId")
        { }

        public virtual VoicingEQPresets GetActiveVoicingEQPreset()
        {
            // The cast targets the concrete VoicingEQFeature class, so any other feature type
            // leads to Voicing_Undefined here.
            var feature = this.SelecteDeviceEndpoints[0].GetFeature(this.FeatureId) as VoicingEQFeature;

            if (feature == null)
                return VoicingEQPresets.Voicing_Undefined;

            return feature.GetActiveVoicingEQPresetId();
        }

        public virtual void SetActiveVoicingEQPreset(VoicingEQPresets presetId)
        {
            var feature = this.SelecteDeviceEndpoints[0].GetFeature(this.FeatureId) as VoicingEQFeature;

            // Setting a preset does nothing when the feature is missing.
            if (feature != null)
                feature.SetActiveVoicingEQPresetId(presetId);
        }
    }

}
