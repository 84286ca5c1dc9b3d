/*
 * Toggleable surround feature whose mode is one of three CMSSMode values, stored as uints under
 * CMSSModePropKey. Enabling also writes two other repository keys. The IMode methods accept only
 * the id "CMSSModeAttributeId" and throw ArgumentException for any other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Talrerio.Platform.Devices.Models;

namespace Talrerio.Platform.Devices.Features
{
    public class CmssSurroundFeature : BasicToggleableFeature, ICMSSModeFeature, IMode
    {
        /// <summary>
        /// Not set by the constructor; it must be assigned before GetCMSSMode or SetCMSSMode is
        /// called.
        /// </summary>
        public IDeviceRepositoryKey CMSSModePropKey { get; set; }

        /// <summary>
        /// Maps each mode to its stored value. GetModeCount reports the map's size, 3.
        /// </summary>
        private readonly Dictionary<CMSSMode, uint> CMSSModeDict = new Dictionary<CMSSMode, uint>(){
            { CMSSMode.Normal, 0x00000000 },
            { CMSSMode.Wide,   0x00000001 },
            { CMSSMode.UltraWide, 0x00000002 },
        };

        public CmssSurroundFeature(DeviceEndpoint deviceEndpoint, IDeviceRepository deviceRepository, string featureId, IDeviceRepositoryKey enableKey, bool isEnabledDefault) : base(deviceEndpoint, deviceRepository, featureId, enableKey, isEnabledDefault)
        {
        }

        /// <summary>
        /// Writes the enable key first, then the two related keys. Disable is not overridden, so
        /// disabling leaves those keys as written here.
        /// </summary>
        public override void Enable()
        {
            base.Enable();
            //Disable StereoSurround fixed mode when the CMSS surround is enabled
            DeviceRepository.SetValue<bool>(DeviceRepository.GetKey("StereoSurroundFixedEnableAttributeId", DeviceEndpointType.Apo,
                    DeviceRepositoryKeyType.Feature), false, DeviceRepositoryLocation.Talrerio);
            //set surroundtype to CMSS feature
            DeviceRepository.SetValue<int>(DeviceRepository.GetKey("SurroundTypeAttributeId",
                    DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature), 1, DeviceRepositoryLocation.Talrerio);

        }

        public CMSSMode GetCMSSMode()
        {
            uint cmssModeInt = DeviceRepository.GetValue<uint>(CMSSModePropKey, DeviceRepositoryLocation.Talrerio);

            // Reverse lookup by stored value. A value missing from the map, such as 5, yields
            // default(CMSSMode).
            return CMSSModeDict.FirstOrDefault(x => x.Value == cmssModeInt).Key;
        }

        public void SetCMSSMode(CMSSMode mode)
        {
            // The indexer throws KeyNotFoundException for a mode outside the map, which SetMode
            // can reach by casting any int.
            DeviceRepository.SetValue(CMSSModePropKey, CMSSModeDict[mode], DeviceRepositoryLocation.Talrerio);
        }

        public int GetMode(string effectId)
        {
            if ("CMSSModeAttributeId".Equals(effectId))
            {
                // Returns the enum's own numeric value, not the uint stored for it.
                return (int)GetCMSSMode();
            }
            else
            {
                throw new ArgumentException("Unsupported effectId");
            }
        }

        public void SetMode(string effectId, int mode)
        {
            if ("CMSSModeAttributeId".Equals(effectId))
            {
                SetCMSSMode((CMSSMode)mode);
            }
            else
            {
                throw new ArgumentException("Unsupported effectId");
            }
        }

        public int GetModeCount(string effectId)
        {

            if ("CMSSModeAttributeId".Equals(effectId))
            {
                return CMSSModeDict.Count;
            }
            else
            {
                throw new ArgumentException("Unsupported effectId");
            }
        }
    }
}
