/*
 * Acts as a master switch over a set of toggleable sub-features, each keyed by a bit index, and
 * keeps a bit mask of which ones are on. Enable reloads the mask saved in the repository and turns
 * those sub-features back on. Disable saves the current mask, turns those sub-features off and
 * clears the mask. In between, OnPropertyValueChanged passes each sub-feature's enable-key change
 * to UpdateMasterOnOffState, which sets or clears that bit. It switches the master on when a
 * sub-feature comes on while the master is off, and off when the mask empties.
 */
using System;
using System.Collections.Generic;
using Talrerio.Platform.Devices.Features.Effects;
using Talrerio.Platform.Devices.Models;

namespace Talrerio.Platform.Devices.Features
{
    public class ApoMasterOnOffFeature : BasicToggleableFeature
    {
        private readonly uint _listofFeaturesBitMask;
        private readonly uint _listofFeaturesVIPBitMask;

        private bool _masterOnOffWithSysFx;
        private bool _masterOnOffState;
        /// <summary>
        /// Bit n stands for the sub-feature at key n in MasterOnOffSubFeatureList. The mask is
        /// saved under the MasterOnOffLastStateId key.
        /// </summary>
        private ulong _currentStateBitMask;
        private uint _lastStateBitMask;
        /// <summary>
        /// These seed values are written when no saved mask can be read: the playback value when
        /// DeviceEndpoint.DataFlow is 0, and the VIP value otherwise.
        /// </summary>
        private readonly uint _defaultPlaybackLastStateBitMask = 41;
        private readonly uint _defaultVIPLastStateBitMask = 4;

        
        private int _masterOnOffType;
        
        private int _msPhySpkConfig;
        private bool dunAffectSpeakerEQ;

        public BasicToggleableFeature SpeakerEQ { get; set; }

        public Dictionary<int, BasicToggleableFeature> MasterOnOffSubFeatureList { get; set; } = new Dictionary<int, BasicToggleableFeature>();

        public ApoMasterOnOffFeature(DeviceEndpoint deviceEndpoint,
                                        IDeviceRepository deviceRepository,
                                        string featureId,
                                        IDeviceRepositoryKey enableKey,
                                        bool isEnabledDefault = false)
                                        : base(deviceEndpoint, deviceRepository, featureId, enableKey, isEnabledDefault)
        {
            _masterOnOffState = false;
            _currentStateBitMask = 0;

            try
            {
                // If the saved mask cannot be read, the catch picks a default and writes it back,
                // so the later read in Enable finds a value.
                _currentStateBitMask = DeviceRepository.GetValue<uint>(DeviceRepository.GetKey(Constants.MasterOnOffLastStateId, 
                    DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature), DeviceRepositoryLocation.Talrerio);
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception occurred when trying to  determine whether key {0} is enabled or not, exception is {1}", EnableKey, e);
                _currentStateBitMask = DeviceEndpoint.DataFlow == 0 ? _defaultPlaybackLastStateBitMask : _defaultVIPLastStateBitMask;
                DeviceRepository.SetValue(DeviceRepository.GetKey(Constants.MasterOnOffLastStateId,
                    DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature),
                    _currentStateBitMask, DeviceRepositoryLocation.Talrerio);
            }

            // The master state starts from the saved enable flag, not from the mask.
            _masterOnOffState = DeviceRepository.GetValue<bool>(EnableKey, DeviceRepositoryLocation.Talrerio);
        }

        public override void Disable()
        {
            var currentState = DeviceRepository.GetValue<bool>(EnableKey, DeviceRepositoryLocation.Talrerio);

            // Runs only when the stored flag is true, so a second Disable does not overwrite the
            // saved mask with the cleared 0.
            if (currentState)
            {
                // The flag is cleared before the sub-features are switched off. If their changes
                // come back through OnPropertyValueChanged, UpdateMasterOnOffState returns early
                // instead of editing the mask.
                _masterOnOffState = false;
                base.Disable();
                // The mask is saved before SetFeatureGroupStatus turns the sub-features off, so
                // Enable can turn the same set back on.
                DeviceRepository.SetValue(DeviceRepository.GetKey(Constants.MasterOnOffLastStateId,
                    DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature), _currentStateBitMask, DeviceRepositoryLocation.Talrerio);

                SetFeatureGroupStatus(_currentStateBitMask, false);

                // reset the current state to 0 after save in repository
                _currentStateBitMask = 0;
            }
        }

        /// <summary>
        /// Example: the master is on with mask 5. Index 2 turning off leaves 1 and the master stays
        /// on; index 0 turning off then leaves 0 and the master is disabled. When a sub-feature
        /// turns on while the master is off, this calls base.Enable rather than Enable, so the
        /// saved mask is not reloaded and no other sub-feature is touched.
        /// </summary>
        public void UpdateMasterOnOffState(int subFeatureIndex)
        {
            if (!MasterOnOffSubFeatureList.ContainsKey(subFeatureIndex)) return;

            Boolean newState = MasterOnOffSubFeatureList[subFeatureIndex].IsEnabled();
            if (!newState && !_masterOnOffState) return;

            // For index 3, idxMask is 8.
            uint idxMask = ((uint)1) << subFeatureIndex;

            if (newState)
            {
                // update the bit corresponding to the status of the feature
                _currentStateBitMask = _currentStateBitMask | idxMask;

                if (!_masterOnOffState)
                {
                    _masterOnOffState = true;
                    base.Enable();
                }
            }

            if (!newState)
            {
                // update the bit corresponding to the status of the feature
                _currentStateBitMask = _currentStateBitMask & ~idxMask;

                if (_currentStateBitMask == 0)
                {
                    _masterOnOffState = false;
                    base.Disable();
                }
            }
        }
        public override void Enable()
        {
            var currentState = DeviceRepository.GetValue<bool>(EnableKey, DeviceRepositoryLocation.Talrerio);

            if (!currentState)
            {
                _masterOnOffState = true;
                // Replaces the mask with the one Disable saved, then switches on exactly those
                // sub-features after base.Enable.
                _currentStateBitMask = DeviceRepository.GetValue<ulong>(DeviceRepository.GetKey(Constants.MasterOnOffLastStateId,
                    DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature), DeviceRepositoryLocation.Talrerio);

                base.Enable();

                SetFeatureGroupStatus(_currentStateBitMask, true);
            }
        }

        /// <summary>
        /// Walks the mask from bit 0 upward, halving it each step. Mask 10 (binary 1010) touches
        /// indexes 1 and 3; a mask of 0 touches none.
        /// </summary>
        public void SetFeatureGroupStatus(ulong subFeatureBitMask, bool enable)
        {
            int idx = 0;
            while (subFeatureBitMask > 0)
            {
                if (subFeatureBitMask % 2 > 0)
                    SetFeatureStatus(idx, enable);

                idx++;
                subFeatureBitMask = subFeatureBitMask / 2;
            }
        }

        /// <summary>
        /// Calls SetEnabled only for a listed index whose state differs, so sub-features already in
        /// the wanted state are left alone.
        /// </summary>
        public void SetFeatureStatus(int subFeatureIndex, bool subFeatureEnable)
        {
            bool state = GetFeatureStatus(subFeatureIndex);

            if (state != subFeatureEnable && MasterOnOffSubFeatureList.ContainsKey(subFeatureIndex))
            {
                MasterOnOffSubFeatureList[subFeatureIndex].SetEnabled(subFeatureEnable);
            }
        }

        /// <summary>
        /// An index not in the list reads as false.
        /// </summary>
        public bool GetFeatureStatus(int subFeatureIndex)
        {
            return MasterOnOffSubFeatureList.ContainsKey(subFeatureIndex) && MasterOnOffSubFeatureList[subFeatureIndex].IsEnabled();
        }

        /// <summary>
        /// Rebuilds the mask only from the live state of the listed sub-features. It neither saves
        /// the mask nor changes _masterOnOffState.
        /// </summary>
        public void SyncCurrentStateBitMask()
        {
            uint newMask = 0;
            foreach (KeyValuePair<int, BasicToggleableFeature> kvp in MasterOnOffSubFeatureList)
            {
                int bitIdx = kvp.Key;
                uint idxMask = ((uint)1) << bitIdx;
                if (kvp.Value.IsEnabled())
                {
                    newMask = newMask | idxMask;
                }
            }

            _currentStateBitMask = newMask;
        }

        /// <summary>
        /// Only the first sub-feature whose enable key matches is updated. The base handler runs
        /// for every key, EnableKey included.
        /// </summary>
        public override void OnPropertyValueChanged(IDeviceRepositoryKey propertykey)
        {
            if (!propertykey.Equals(EnableKey))
            {
                foreach (KeyValuePair<int, BasicToggleableFeature> feature in MasterOnOffSubFeatureList)
                {
                    if (feature.Value.GetEnablePropertykey().Equals(propertykey))
                    {
                        UpdateMasterOnOffState(feature.Key);
                        break;
                    }
                }
            }

            base.OnPropertyValueChanged(propertykey);
        }
    }
}
