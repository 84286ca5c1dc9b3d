/*
 * Keeps two smart volume settings as uint codes: SVMMode under SvmModePropKey and SVMPlusMode
 * under SvmPlusModePropKey, each translated through its own dictionary. The IMode calls pick the
 * setting by id, "SvmModeId" or "SvmPlusModeAttributeId", and throw ArgumentException for any
 * other id. Both keys must be assigned before use.
 */
using Talrerio.Platform.Devices.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Talrerio.Platform.Devices.Features
{
    public class SoundCoreSmartVolumeFeature : BasicToggleableFeature, ISmartVolumeFeature, IMode
    {
        const float SvmModeComparisonTolerance = 0.0000001f;

        public IDeviceRepositoryKey SvmModePropKey { get; set; }

        public IDeviceRepositoryKey SvmPlusModePropKey { get; set; }

        /// <summary>
        /// Codes run from 0 to 2. The SVMPlusMode table below also uses 0 to 2, so the same stored
        /// number means different things under the two keys.
        /// </summary>
        private readonly Dictionary<SVMMode, UInt32> SvmModeDict = new Dictionary<SVMMode, uint>
        {
            { SVMMode.Normal, 0 },
            { SVMMode.Loud, 1},
            { SVMMode.Night, 2}
        };

        private readonly Dictionary<SVMPlusMode, UInt32> SvmPlusModeDict = new Dictionary<SVMPlusMode, uint>
        {
            { SVMPlusMode.Off, 0 },
            { SVMPlusMode.Auto, 1},
            { SVMPlusMode.Night, 2 }
        };

        public SoundCoreSmartVolumeFeature(DeviceEndpoint deviceEndpoint, IDeviceRepository deviceRepository, string featureId, IDeviceRepositoryKey enableKey, bool isEnabledDefault) : base(deviceEndpoint, deviceRepository, featureId, enableKey, isEnabledDefault)
        {
        }

        public virtual SVMMode GetSvmMode()
        {
            var svmModeInt = DeviceRepository.GetValue<uint>(SvmModePropKey);
            // This is a reverse lookup: a stored 1 gives Loud. A code with no entry yields the Key
            // of a default pair, which is the enum's zero value.
            var mode = SvmModeDict.Where(x => x.Value == svmModeInt).FirstOrDefault().Key;
            return mode;
        }

        public virtual void SetSvmMode(SVMMode mode)
        {
            // Throws KeyNotFoundException if the mode has no entry.
            DeviceRepository.SetValue<uint>(SvmModePropKey, SvmModeDict[mode]);
        }

        public virtual SVMPlusMode GetSvmPlusMode()
        {
            var modeInt = DeviceRepository.GetValue<uint>(SvmPlusModePropKey);
            // Same reverse lookup as GetSvmMode; a stored 2 gives SVMPlusMode.Night.
            var mode = SvmPlusModeDict.Where(x => x.Value == modeInt).FirstOrDefault().Key;
            return mode;
        }

        public virtual void SetSvmPlusMode(SVMPlusMode mode)
        {
            DeviceRepository.SetValue<uint>(SvmPlusModePropKey, SvmPlusModeDict[mode]);
        }

        public int GetMode(string effectId)
        {
            if ("SvmModeId".Equals(effectId))
            {
                return (int)GetSvmMode();
            }
            else if ("SvmPlusModeAttributeId".Equals(effectId))
            {
                // Returns the enum's numeric value, not the device code.
                return (int)GetSvmPlusMode();
            }
            else
            {
                throw new ArgumentException("Unsupported effectId");
            }
        }

        public void SetMode(string effectId, int mode)
        {
            if ("SvmModeId".Equals(effectId))
            {
                // The int is cast without a check. An unlisted value then fails in the dictionary
                // indexer inside the setter.
                SetSvmMode((SVMMode)mode);
            }
            else if ("SvmPlusModeAttributeId".Equals(effectId))
            {
                SetSvmPlusMode((SVMPlusMode)mode);
            }
            else
            {
                throw new ArgumentException("Unsupported effectId");
            }
        }

        public int GetModeCount(string effectId)
        {
            if ("SvmModeId".Equals(effectId))
            {
                // Both ids give 3, the entry count of their dictionary.
                return SvmModeDict.Count;
            }
            else if ("SvmPlusModeAttributeId".Equals(effectId))
            {
                return SvmPlusModeDict.Count;
            }
            else
            {
                throw new ArgumentException("Unsupported effectId");
            }
        }
    }
}
