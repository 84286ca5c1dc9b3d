using Talrerio.Platform.Devices.Features.CDCDevices;
using Talrerio.Platform.Devices.Models;
using System.Threading.Tasks;

namespace Talrerio.Platform.Devices.Features
{
    /// <summary>
    /// A listener for SXFI enable and restriction changes; HasFeatureBeenRestricted reports the
    /// restriction state.
    /// </summary>
    public interface ISXFIFeatureListener
    {
        void OnSXFIEnableChanged(bool isEnabled);
        void OnSXFIRestricted(bool isRestricted);
        bool HasFeatureBeenRestricted { get; }
    }

    /// <summary>
    /// A ApoCDCSxfiFeature class combined 2 feature logics:
    /// setting superx for cdc repository
    /// setting superx for apo repository
    /// </summary>
    public class ApoCDCSxfiFeature : BasicValueToggleableFeatureAsync
    {
        IDeviceRepository ApoRepository;
        public ApoCDCSxfiFeature(DeviceEndpoint deviceEndpoint, IDeviceRepository cdcRepository, IDeviceRepository apoRepository, string featureId,
            IDeviceRepositoryKey enableKey,
            bool isEnabledDefault)
            : base(deviceEndpoint, cdcRepository, featureId, enableKey, isEnabledDefault)
        {
            ApoRepository = apoRepository;
        }

        /// <summary>
        /// enable the base feature, then set superx for the apo repository
        /// </summary>
        public async override Task Enable()
        {
            // The CDC side is awaited first, so the APO flag is set only after the base enable
            // completes without throwing.
            await base.Enable();
            ApoRepository.SetValue(ApoRepository.GetKey("SuperXFiFeatureId"), true, DeviceRepositoryLocation.Talrerio);
        }
            
        /// <summary>
        /// disable the base feature, then disable superx for the apo repository
        /// </summary>
        public async override Task Disable()
        {
            await base.Disable();
            ApoRepository.SetValue(ApoRepository.GetKey("SuperXFiFeatureId"), false, DeviceRepositoryLocation.Talrerio);
        }

        /// <summary>
        /// Call back function when device endpoint properties value is changed
        /// set superx for the apo repository based on the callback value from cdc repository,
        /// except when it is enabled on a capture endpoint
        /// </summary>
        /// <param name="propertykey">the key of the property that has a value changed</param>
        public override void OnPropertyValueChanged(IDeviceRepositoryKey propertykey)
        {
            IDeviceRepositoryKeyWithEvent sourcePropertyKey = propertykey as IDeviceRepositoryKeyWithEvent;
            if (sourcePropertyKey != null)
            {
                if (sourcePropertyKey.CallbackValue is bool value)
                {
                    // A true value on a capture endpoint is not mirrored to the APO repository;
                    // the base handler still runs for that change.
                    if (!value || DeviceEndpoint.DataFlow != CoreAudio.Enumerations.EDataFlow.eCapture)
                    {
                        ApoRepository.SetValue(ApoRepository.GetKey("SuperXFiFeatureId"), value, DeviceRepositoryLocation.Talrerio);
                    }
                }
            }
            base.OnPropertyValueChanged(propertykey);
        }
    }
}
