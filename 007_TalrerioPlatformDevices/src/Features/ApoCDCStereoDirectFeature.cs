using Talrerio.Platform.Devices.Features.CDCDevices;
using Talrerio.Platform.Devices.Features.Effects;
using Talrerio.Platform.Devices.Models;
using System;
using System.Linq;

namespace Talrerio.Platform.Devices.Features
{
    /// <summary>
    /// A ApoCDCStereoDirectFeature feature class combined with 2 feature logic:
    /// setting StereoDirect for cdc repository 
    /// setting StereoDirect for apo repository
    /// </summary>
    public class ApoCDCStereoDirectFeature : BasicToggleableFeature
    {
        private IDeviceRepository ApoRepository;
        /// <summary>
        /// consturctor
        /// </summary>
        /// <param name="deviceEndpoint"></param>
        /// <param name="cdcRepository"></param>
        /// <param name="apoRepository"></param>
        /// <param name="featureId"></param>
        /// <param name="enableKey"></param>
        /// <param name="isEnabledDefault"></param>
        public ApoCDCStereoDirectFeature(DeviceEndpoint deviceEndpoint, IDeviceRepository cdcRepository, IDeviceRepository apoRepository, string featureId, IDeviceRepositoryKey enableKey, bool isEnabledDefault)
            : base(deviceEndpoint, cdcRepository, featureId, enableKey, isEnabledDefault)
        {
            // The parameter key is added to the interested keys so that changes to it reach
            // OnPropertyValueChanged.
            InterestedKeys.Add(DeviceRepository.GetKey("StereoDirectParameterId"));
            ApoRepository = apoRepository;
        }

        /// <summary>
        /// enable StereoDirect
        /// </summary>
        public override void Enable()
        {
            // The overridden SetValue already mirrors the value to the APO repository, so the next
            // line writes the same flag again.
            SetValue<uint>(1, "StereoDirectParameterId");
            ApoRepository.SetValue(ApoRepository.GetKey("StereoDirectParameterId"), true, DeviceRepositoryLocation.Talrerio);
        }

        /// <summary>
        /// disable StereoDirect
        /// </summary>
        public override void Disable()
        {
            SetValue<uint>(0, "StereoDirectParameterId");
            ApoRepository.SetValue(ApoRepository.GetKey("StereoDirectParameterId"), false, DeviceRepositoryLocation.Talrerio);
        }

        /// <summary>
        /// if StereoDirect is enable or not
        /// </summary>
        /// <returns></returns>
        public override bool IsEnabled()
        {
            uint value = GetValue<uint>("StereoDirectParameterId");
            // Stereo direct counts as on when the CDC value is non-zero, matching the 1 that Enable writes.
            return value != 0;
        }

        /// <summary>
        /// This method will update apo repository Stereo Direct (bool) property value based on callback from cdc repository Stereo Direct (uint) property value.
        /// This method will also call base.OnPropertyValueChanged to allow event propagation
        /// </summary>
        /// <param name="propertykey">key of the cdc repository's properties</param>
        public override void OnPropertyValueChanged(IDeviceRepositoryKey propertykey)
        {
            IDeviceRepositoryKeyWithEvent sourcePropertyKey = propertykey as IDeviceRepositoryKeyWithEvent;
            if (sourcePropertyKey != null)
            {
                // Any non-zero uint from the CDC side counts as enabled for the APO flag, as in
                // IsEnabled.
                if (sourcePropertyKey.CallbackValue is uint value)
                {
                    bool isEnabled = value != 0;
                    ApoRepository.SetValue(ApoRepository.GetKey("StereoDirectParameterId"), isEnabled, DeviceRepositoryLocation.Talrerio);
                }
            }
            // The base handler still runs for every key, including keys without a callback value,
            // so change events keep propagating.
            base.OnPropertyValueChanged(propertykey);
        }

        /// <summary>
        /// set value by effect id on the cdc repository and mirror it to the Stereo Direct value of the apo repository
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="newValue"></param>
        /// <param name="effectId"></param>
        public override void SetValue<T>(T newValue, string effectId)
        {
            base.SetValue(newValue, effectId);
            // Convert.ToBoolean maps any non-zero number to true; a type it cannot convert throws
            // after the CDC write has already happened.
            ApoRepository.SetValue(ApoRepository.GetKey("StereoDirectParameterId"), Convert.ToBoolean(newValue), DeviceRepositoryLocation.Talrerio);
        }
    }
}
