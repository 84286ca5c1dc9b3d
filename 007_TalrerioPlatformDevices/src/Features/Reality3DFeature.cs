/*
 * Makes the Reality 3D feature exclusive with MasterOnOff, GraphicEqualizer, EAXEnvironment and
 * the Scout feature, and stores its mode under ModePropKey. Enable sets its own flag, then saves
 * each conflicting feature's state and turns off those that were on. Disable clears the flag and
 * turns back on those saved as on. OnPropertyValueChanged switches this feature off when another
 * key's change leaves a conflicting feature on. The three feature objects use the same last-state
 * keys that ApoScoutFeature writes, so whichever of the two features was enabled last holds those
 * saved states.
 */
using Talrerio.Platform.Devices.Models;

namespace Talrerio.Platform.Devices.Features
{
    public class Reality3DFeature : BasicToggleableFeature
    {
        public IDeviceRepositoryKey ModePropKey { get; set; }
        public BasicToggleableFeature MasterOnOff { get; set; }
        public BasicToggleableFeature GraphicEqualizer { get; set; }
        public BasicToggleableFeature EAXEnvironment { get; set; }

        public override void OnPropertyValueChanged(IDeviceRepositoryKey propertykey)
        {
            // Changes to the enable key and the mode key go to the base handler. Any other key is
            // only checked for a conflict and is not passed on.
            if (propertykey.Equals(EnableKey) || propertykey.Equals(GetKey(Constants.Reality3DModeAttributeId)))
            {
                base.OnPropertyValueChanged(propertykey);
                return;
            }

            if (IsConflictingFeatureEnabled(propertykey) && IsEnabled())
            {
                // base.Disable skips this class's Disable, so features parked by Enable are not
                // restored when a conflict turns this feature off.
                base.Disable();
            }
        }

        /// <summary>
        /// True only when the changed key is the enable key of one listed feature and that feature
        /// is now on; a null feature property never matches. Scout has no feature object here, so
        /// its flag is read from the repository. A change that leaves a feature off yields false,
        /// so the parking Enable does cannot trigger a self-disable if those changes are reported
        /// back.
        /// </summary>
        protected bool IsConflictingFeatureEnabled(IDeviceRepositoryKey propertykey)
        {
            if (propertykey.Equals(MasterOnOff?.EnableKey) && MasterOnOff != null && MasterOnOff.IsEnabled())
            {
                return true;
            }
            if (propertykey.Equals(GraphicEqualizer?.EnableKey) && GraphicEqualizer != null && GraphicEqualizer.IsEnabled())
            {
                return true;
            }
            if (propertykey.Equals(EAXEnvironment?.EnableKey) && EAXEnvironment != null && EAXEnvironment.IsEnabled())
            {
                return true;
            }
            if (propertykey.Equals(GetKey(Constants.ScoutFeatureId)) && GetFeatureEnable(GetKey(Constants.ScoutFeatureId)))
            {
                return true;
            }

            return false;
        }

        private IDeviceRepositoryKey GetKey(string keyId)
        {
            return DeviceRepository.GetKey(keyId, DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature);
        }

        public override void Disable()
        {
            bool currentState = DeviceRepository.GetValue<bool>(EnableKey, DeviceRepositoryLocation.Talrerio);
            // Skips when already off, so a repeated Disable does not run the restores a second
            // time.
            if (currentState)
            {
                DeviceRepository.SetValue(EnableKey, false, DeviceRepositoryLocation.Talrerio);

                RestoreConflictingFeatureStatus(GetKey(Constants.ScoutMasterOnOffLastStateAttributeId), MasterOnOff);
                RestoreConflictingFeatureStatus(GetKey(Constants.ScoutEqLastStateAttributeId), GraphicEqualizer);
                RestoreConflictingFeatureStatus(GetKey(Constants.ScoutReverbLastStateAttributeId), EAXEnvironment);
                // Scout is restored by writing its enable key from the state saved under
                // Reality3DScoutLastStateAttributeId.
                RestoreConflictingFeatureStatus(GetKey(Constants.ScoutFeatureId),
                                                                            GetKey(Constants.Reality3DScoutLastStateAttributeId));
            }
        }

        public override void Enable()
        {
            bool currentState = DeviceRepository.GetValue<bool>(EnableKey, DeviceRepositoryLocation.Talrerio);
            if (!currentState)
            {
                DeviceRepository.SetValue(EnableKey, true, DeviceRepositoryLocation.Talrerio);

                StoreConflictingFeatureStatus(GetKey(Constants.ScoutMasterOnOffLastStateAttributeId), MasterOnOff);
                StoreConflictingFeatureStatus(GetKey(Constants.ScoutEqLastStateAttributeId), GraphicEqualizer);
                StoreConflictingFeatureStatus(GetKey(Constants.ScoutReverbLastStateAttributeId), EAXEnvironment);
                // Unlike the matching step in ApoScoutFeature, this key overload also clears
                // Scout's enable key when it was on.
                StoreConflictingFeatureStatus(GetKey(Constants.ScoutFeatureId),
                                                                            GetKey(Constants.Reality3DScoutLastStateAttributeId));
            }
        }

        /// <summary>
        /// The mode is stored as its numeric enum value.
        /// </summary>
        public void SetMode(Reality3DMode mode)
        {
            DeviceRepository.SetValue(ModePropKey, (ulong)mode, DeviceRepositoryLocation.Talrerio);
        }

        public Reality3DMode GetMode()
        {
            return (Reality3DMode) DeviceRepository.GetValue<uint>(ModePropKey, DeviceRepositoryLocation.Talrerio);
        }

        protected void RestoreConflictingFeatureStatus(IDeviceRepositoryKey lastStatePropertykey, BasicToggleableFeature feature)
        {
            if (feature == null) return;

            bool lastState = DeviceRepository.GetValue<bool>(lastStatePropertykey, DeviceRepositoryLocation.Talrerio);
            if (lastState)
            {
                feature.Enable();
            }
        }

        /// <summary>
        /// A null feature is skipped with nothing saved. Otherwise its state is saved, false
        /// included, and it is disabled only if it was on.
        /// </summary>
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
        /// Writes true only when the saved state is true; a saved false leaves the enable key as it
        /// is.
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

        protected void StoreConflictingFeatureStatus(IDeviceRepositoryKey featureEnablePropertykey, IDeviceRepositoryKey lastStatePropertykey)
        {
            // Save last state
            bool currentState = DeviceRepository.GetValue<bool>(featureEnablePropertykey, DeviceRepositoryLocation.Talrerio);
            DeviceRepository.SetValue(lastStatePropertykey, currentState, DeviceRepositoryLocation.Talrerio);

            if (currentState)
            {
                //Disable it
                DeviceRepository.SetValue(featureEnablePropertykey, false, DeviceRepositoryLocation.Talrerio);
            }
        }

        /// <summary>
        /// Reads and writes the enable flag of any feature key; IsConflictingFeatureEnabled uses
        /// the read for Scout.
        /// </summary>
        protected bool GetFeatureEnable(IDeviceRepositoryKey featureEnablePropertykey)
        {
            return DeviceRepository.GetValue<bool>(featureEnablePropertykey, DeviceRepositoryLocation.Talrerio);
        }

        protected void SetFeatureEnable(IDeviceRepositoryKey featureEnablePropertykey, bool bEnable)
        {
            DeviceRepository.SetValue(featureEnablePropertykey, bEnable, DeviceRepositoryLocation.Talrerio);
        }

        public Reality3DFeature(DeviceEndpoint deviceEndpoint, IDeviceRepository deviceRepository,
                                                string featureId, IDeviceRepositoryKey enableKey, bool isEnabledDefault) :
                                                base(deviceEndpoint, deviceRepository, featureId, enableKey, isEnabledDefault)
        {
        }
    }
}
