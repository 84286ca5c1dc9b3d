/*
 * Switches the X-Bass feature between two keys and parameters based on the current speaker
 * configuration. When bass management applies and the speaker config is a non-headphone setup with
 * a subwoofer, the bass management toggle key and crossover parameter are used; otherwise the
 * X-Bass toggle key and the requested parameter are. The subwoofer gain parameter is read and
 * written directly on its effect parameter instead of going through the base feature.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Talrerio.Platform.Devices.Features.Effects;
using Talrerio.Platform.Devices.Features.SpeakerConfigs;
using Talrerio.Platform.Devices.Models;
using log4net;

namespace Talrerio.Platform.Devices.Features
{
    public class XBassXFi23Feature : BasicToggleableFeature
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public ISpeakerConfigFeature SpeakerConfigFeature { get; set; }
        public bool HasBassManagement { get; set; }

        private IDeviceRepositoryKey xBassTogglePropertykey;

        public IDeviceRepositoryKey XBassTogglePropertykey
        {
            get { return xBassTogglePropertykey; }
            set
            {
                // The old key is removed before the new one is added, so the feature stays
                // interested in the current toggle key alone.
                InterestedKeys.Remove(xBassTogglePropertykey);
                xBassTogglePropertykey = value;
                InterestedKeys.Add(xBassTogglePropertykey);
            }
        }

        public IDeviceRepositoryKey BassManagementToggleKey { get; set; }

        /// <summary>
        /// Falls back to the X-Bass key when bass management is off or no speaker config is
        /// available. Example: a non-headphone config with a subwoofer returns
        /// BassManagementToggleKey.
        /// </summary>
        public override IDeviceRepositoryKey GetEnablePropertykey()
        {
            if (HasBassManagement == false)
            {
                return XBassTogglePropertykey;
            }

            SpeakerConfig speakerConfig = SpeakerConfigFeature?.GetSpeakerConfig();
            if (speakerConfig == null)
            {
                return XBassTogglePropertykey;
            }

            if (speakerConfig.SpeakerMode != SpeakerMode.SpeakerModeHeadPhone && SpeakerConfig.HasSubwoofer(speakerConfig))
            {
                return BassManagementToggleKey;
            }

            return XBassTogglePropertykey;
        }

        public override IEffectParameter GetEffectParameter(string effectParameterId)
        {
            if (HasBassManagement == true)
            {
                SpeakerConfig speakerConfig = SpeakerConfigFeature?.GetSpeakerConfig();
                // Only the crossover frequency request is redirected to the bass management
                // parameter; a missing match there returns null instead of falling back to the
                // base lookup.
                if ("XBassCrossOverFrequencyEffectParameterId".Equals(effectParameterId) && speakerConfig != null
                    && speakerConfig.SpeakerMode != SpeakerMode.SpeakerModeHeadPhone
                    && SpeakerConfig.HasSubwoofer(speakerConfig))
                {
                    var effectParamId = "BassMgmtCrossOverFreqEffectParameterId";
                    return
                        EffectParameters.FirstOrDefault(effect => effect.EffectParameterId.Equals(effectParamId));
                }
            }

            return base.GetEffectParameter(effectParameterId);
        }

        public XBassXFi23Feature(DeviceEndpoint deviceEndpoint, IDeviceRepository deviceRepository, string featureId,
            IDeviceRepositoryKey enableKey, bool isEnabledDefault)
            : base(deviceEndpoint, deviceRepository, featureId, enableKey, isEnabledDefault)
        {
            // The key passed as enableKey serves as the bass management toggle, and bass
            // management starts on. XBassTogglePropertykey has to be assigned separately,
            // otherwise the fallback paths return null.
            BassManagementToggleKey = enableKey;
            HasBassManagement = true;
        }

        public override T GetValue<T>(string effectId)
        {
            if ("BassMgmtSubwooferGainId".Equals(effectId))
            {
                IEffectParameter effectParameter = GetEffectParameter(effectId);
                // When the parameter is not a ByValueEffectParameter of T, the read falls through
                // to the base GetValue.
                if (effectParameter is ByValueEffectParameter<T>)
                {
                    var effect = GetEffectParameter(effectId) as ByValueEffectParameter<T>;
                    return effect.GetValue();
                }
            }

            return base.GetValue<T>(effectId);
        }

        public override void SetValue<T>(T newValue, string effectId)
        {
            if ("BassMgmtSubwooferGainId".Equals(effectId))
            {
                IEffectParameter effectParameter = GetEffectParameter(effectId);
                // Unlike GetValue, a type mismatch here does not fall through to the base, so the
                // call writes nothing.
                if (effectParameter is ByValueEffectParameter<T>)
                {
                    var effect = effectParameter as ByValueEffectParameter<T>;
                    effect.SetValue(newValue);
                }
            }
            else
            {
                base.SetValue<T>(newValue, effectId);
            }
        }
    }
}
