/*
 * Makes this feature exclusive with the MasterOnOff, GraphicEqualizer and EAXEnvironment features
 * and with the Reality3D enable flag. Enable sets its own flag and saves each conflicting
 * feature's state under a last-state key. It then switches off those feature objects that were on.
 * Disable clears the flag and turns back on each one whose saved state is true. When another key
 * changes and a conflicting feature is found on, OnPropertyValueChanged switches this feature off
 * through the base class.
 */
using System;
using Talrerio.Platform.Devices.Models;

namespace Talrerio.Platform.Devices.Features
{
    public partial class ApoScoutFeature : BasicToggleableFeature
    {
        public BasicToggleableFeature MasterOnOff { get; set; }
        public BasicToggleableFeature GraphicEqualizer { get; set; }
        public BasicToggleableFeature EAXEnvironment { get; set; }

        public override void OnPropertyValueChanged(IDeviceRepositoryKey propertykey)
        {
            // Only EnableKey changes reach the base handler. Other keys are checked for a conflict
            // and not passed on.
            if (propertykey.Equals(EnableKey))
            {
                base.OnPropertyValueChanged(propertykey);
                return;
            }

            if (IsConflictingFeatureEnabled(propertykey) && IsEnabled())
            {
                // base.Disable skips this class's Disable, so the saved states are not restored
                // when a conflicting feature takes over.
                base.Disable();
            }
        }

        public override void Disable()
        {
            bool currentState = DeviceRepository.GetValue<bool>(EnableKey, DeviceRepositoryLocation.Talrerio);
            // Skips when already off, so a repeated Disable does not run the restores a second
            // time.
            if (currentState)
            {
                DeviceRepository.SetValue(EnableKey, false, DeviceRepositoryLocation.Talrerio);

                // Only features saved as on are turned back on; those saved as off are left as
                // they are.
                RestoreConflictingFeatureStatus(GetKey(Constants.ScoutMasterOnOffLastStateAttributeId), MasterOnOff);
                RestoreConflictingFeatureStatus(GetKey(Constants.ScoutEqLastStateAttributeId), GraphicEqualizer);
                RestoreConflictingFeatureStatus(GetKey(Constants.ScoutReverbLastStateAttributeId), EAXEnvironment);
                // Reality3D is restored by writing its enable key directly rather than through a
                // feature object.
                RestoreConflictingFeatureStatus(GetKey(Constants.Reality3DFeatureId),
                                                                            GetKey(Constants.ScoutReality3DLastStateAttributeId));
            }
        }

        public override void Enable()
        {
            bool currentState = DeviceRepository.GetValue<bool>(EnableKey, DeviceRepositoryLocation.Talrerio);
            if (!currentState)
            {
                DeviceRepository.SetValue(EnableKey, true, DeviceRepositoryLocation.Talrerio);

                // Each feature object's state is saved, false included, and the feature is
                // disabled only if it was on.
                StoreConflictingFeatureStatus(GetKey(Constants.ScoutMasterOnOffLastStateAttributeId), MasterOnOff);
                StoreConflictingFeatureStatus(GetKey(Constants.ScoutEqLastStateAttributeId), GraphicEqualizer);
                StoreConflictingFeatureStatus(GetKey(Constants.ScoutReverbLastStateAttributeId), EAXEnvironment);
                StoreConflictingFeatureStatus(GetKey(Constants.Reality3DFeatureId),
                                                                            GetKey(Constants.ScoutReality3DLastStateAttributeId));
            }
        }

        /// <summary>
        /// Every key this class looks up is an APO feature key.
        /// </summary>
        private IDeviceRepositoryKey GetKey(string keyId)
        {
            return DeviceRepository.GetKey(keyId, DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature);
        }

        protected void RestoreConflictingFeatureStatus(IDeviceRepositoryKey lastStatePropertykey, BasicToggleableFeature feature)
        {
            // For a null property nothing is restored and its last-state key is not read.
            if (feature == null) return;

            bool lastState = DeviceRepository.GetValue<bool>(lastStatePropertykey, DeviceRepositoryLocation.Talrerio);
            if (lastState)
            {
                feature.Enable();
            }
        }

        protected void StoreConflictingFeatureStatus(IDeviceRepositoryKey lastStatePropertykey, BasicToggleableFeature feature)
        {
            if (feature == null) return;

            bool currentState = feature.IsEnabled();
            DeviceRepository.SetValue(lastStatePropertykey, currentState, DeviceRepositoryLocation.Talrerio);
            if (currentState)
            {
                feature.Disable();
            }
        }

        /// <summary>
        /// Writes true only when the saved state is true; a saved false leaves the current enable
        /// value untouched.
        /// </summary>
        protected void RestoreConflictingFeatureStatus(IDeviceRepositoryKey featureEnablePropertykey, IDeviceRepositoryKey lastStatePropertykey)
        {
            bool lastState = DeviceRepository.GetValue<bool>(lastStatePropertykey, DeviceRepositoryLocation.Talrerio);
            if (lastState)
            {
                // restore
                DeviceRepository.SetValue(featureEnablePropertykey, lastState, DeviceRepositoryLocation.Talrerio);
            }
        }

        /// <summary>
        /// Like the feature-object overload, this always writes the last state, false included;
        /// unlike it, this does not disable the feature.
        /// </summary>
        protected void StoreConflictingFeatureStatus(IDeviceRepositoryKey featureEnablePropertykey, IDeviceRepositoryKey lastStatePropertykey)
        {
            bool currentState = DeviceRepository.GetValue<bool>(featureEnablePropertykey, DeviceRepositoryLocation.Talrerio);
            // Save last state
            DeviceRepository.SetValue(lastStatePropertykey, currentState, DeviceRepositoryLocation.Talrerio);
        }

        /// <summary>
        /// Direct read and write of any feature's enable flag in the Talrerio repository location.
        /// </summary>
        protected bool GetFeatureEnable(IDeviceRepositoryKey featureEnablePropertykey)
        {
            return DeviceRepository.GetValue<bool>(featureEnablePropertykey, DeviceRepositoryLocation.Talrerio);
        }

        protected void SetFeatureEnable(IDeviceRepositoryKey featureEnablePropertykey, bool bEnable)
        {
            DeviceRepository.SetValue(featureEnablePropertykey, bEnable, DeviceRepositoryLocation.Talrerio);
        }

        public ApoScoutFeature(DeviceEndpoint deviceEndpoint, IDeviceRepository deviceRepository,
                                                string featureId, IDeviceRepositoryKey enableKey, bool isEnabledDefault) :
                                                base(deviceEndpoint, deviceRepository, featureId, enableKey, isEnabledDefault)
        {
        }
    }
}
