/*
 * Exposes the smart volume mode, stored in the repository as a float code under SvmModePropKey. It
 * maps that code to and from SVMMode both directly and through the generic IMode calls keyed by
 * effect id.
 */
using System;
using System.Collections.Generic;
using Talrerio.Platform.Devices.Models;

namespace Talrerio.Platform.Devices.Features
{
    public class ApoSmartVolumeFeature : BasicToggleableFeature, ISmartVolumeFeature, IMode
    {
        public IDeviceRepositoryKey SvmModePropKey { get; set; }

        /// <summary>
        /// These are the float codes written for each mode; GetSvmMode reads back the same three
        /// values.
        /// </summary>
        private readonly Dictionary<SVMMode, float> SvmModeDict = new Dictionary<SVMMode, float>
        {
            { SVMMode.Normal, 0.0f },
            { SVMMode.Loud, 1.0f },
            { SVMMode.Night, 2.0f }
        };

        private const float SvmModeComparisonTolerance = 0.0000001f; // Threshold for comparing floats.

        public ApoSmartVolumeFeature(DeviceEndpoint deviceEndpoint, IDeviceRepository deviceRepository, string featureId, IDeviceRepositoryKey enableKey, bool isEnabledDefault)
            : base(deviceEndpoint, deviceRepository, featureId, enableKey, isEnabledDefault)
        {
        }

        public virtual SVMMode GetSvmMode()
        {
            var svmModeFloat = DeviceRepository.GetValue<float>(SvmModePropKey, DeviceRepositoryLocation.Talrerio);

            // Each code is matched within 1e-7 rather than by exact float equality. Example: a
            // stored 1.5 matches no code, so Normal's 0.0 is written back and Normal is returned.
            if (Math.Abs(svmModeFloat) < SvmModeComparisonTolerance)
            {
                return SVMMode.Normal;
            }

            if (Math.Abs(svmModeFloat - 1.0f) < SvmModeComparisonTolerance)
            {
                return SVMMode.Loud;
            }

            if (Math.Abs(svmModeFloat - 2.0f) < SvmModeComparisonTolerance)
            {
                return SVMMode.Night;
            }

            //If invalid value is read, default will be used.
            SetSvmMode(SVMMode.Normal);
            return SVMMode.Normal;
        }

        public virtual void SetSvmMode(SVMMode mode)
        {
            // A mode with no entry in SvmModeDict, such as an out-of-range int cast in SetMode,
            // makes the dictionary indexer throw KeyNotFoundException.
            DeviceRepository.SetValue(SvmModePropKey, SvmModeDict[mode], DeviceRepositoryLocation.Talrerio);
        }

        public virtual SVMPlusMode GetSvmPlusMode()
        {
            throw new NotImplementedException();
        }

        public virtual void SetSvmPlusMode(SVMPlusMode mode)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// GetMode, SetMode and GetModeCount accept only Constants.SvmModeId and throw
        /// ArgumentException for any other effect id.
        /// </summary>
        public int GetMode(string effectId)
        {
            if (Constants.SvmModeId.Equals(effectId))
            {
                return (int)GetSvmMode();
            }
            throw new ArgumentException("Unsupported effectId");
        }

        public void SetMode(string effectId, int mode)
        {
            if (Constants.SvmModeId.Equals(effectId))
            {
                SetSvmMode((SVMMode)mode);
                return;
            }
            throw new ArgumentException("Unsupported effectId");
        }

        public int GetModeCount(string effectId)
        {
            if (Constants.SvmModeId.Equals(effectId))
            {
                // Returns three, one per entry in SvmModeDict.
                return SvmModeDict.Count;
            }
            throw new ArgumentException("Unsupported effectId");
        }
    }
}
