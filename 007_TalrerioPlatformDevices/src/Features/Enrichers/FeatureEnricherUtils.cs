/*
 * Describes a toggle feature and its float parameters as plain config objects, then builds the
 * feature from them. The toggle is created by reflection as the requested BasicToggleableFeature
 * subtype. Each parameter config then becomes a non-indexed float parameter on it, in list order.
 * All four public build entry points end in the same generic method.
 */
using Talrerio.Platform.Devices.Features.Effects;
using Talrerio.Platform.Devices.Models;
using System;
using System.Collections.Generic;

namespace Talrerio.Platform.Devices.Features.Enrichers
{
    /// <summary>
    /// One float effect parameter: its id, its store key and its range.
    /// </summary>
    public class SimpleEffectParamConfig
    {
        public string EffectParameterId { get; set; }
        public IDeviceRepositoryKey EffectParamPropKey { get; set; }
        public EffectParameterRangeConfig<float> EffectParamRangeConfig { get; set; }
    }

    public class SimpleToggleableFeatureEnrichConfig
    {
        public FeatureEnrichTarget Target { get; set; }
        public string FeatureId { get; set; }
        public IDeviceRepositoryKey TogglePropKey { get; set; }
        /// <summary>
        /// May be null; the builder then adds no parameters.
        /// </summary>
        public List<SimpleEffectParamConfig> EffectParamConfigs { get; set; }
    }

    public static class FeatureEnricherUtils
    {
        public static BasicToggleableFeature EnrichSimpleSupportedToggleableFeature(SimpleToggleableFeatureEnrichConfig config)
        {
            return EnrichSimpleSupportedToggleableFeature<BasicToggleableFeature>(config);
        }

        public static BasicToggleableFeature EnrichSimpleSupportedToggleableFeature<T>
            (SimpleToggleableFeatureEnrichConfig config) where T : BasicToggleableFeature
        {
            // Activator.CreateInstance needs T to have a public constructor accepting (endpoint,
            // repo, string, key, bool). Without one, the failure shows up only at run time as an
            // exception.
            var feature = (BasicToggleableFeature)Activator.CreateInstance(typeof(T),
                config.Target.DeviceEndpoint, config.Target.DeviceRepo, config.FeatureId, config.TogglePropKey, false);
            // Parameters are added in list order, each against the config's own target and
            // therefore the same store as the toggle.
            config.EffectParamConfigs?.ForEach(effectParamConfig =>
            {
                feature.AddEffectParameter(CreateSimpleEffectParam(config.Target, effectParamConfig));
            });
            return feature;
        }

        public static BasicNonIndexedEffectParameter CreateSimpleEffectParam(FeatureEnrichTarget featureTarget,
            SimpleEffectParamConfig paramConfig)
        {
            // Every simple parameter is typed as float and is non-indexed.
            return new BasicNonIndexedEffectParameter(featureTarget.DeviceEndpoint, featureTarget.DeviceRepo,
                typeof(float), paramConfig.EffectParameterId, paramConfig.EffectParamPropKey, paramConfig.EffectParamRangeConfig);
        }

        /// <summary>
        /// This and the generic overload below only forward to
        /// EnrichSimpleSupportedToggleableFeature, so either name builds the same feature.
        /// </summary>
        public static BasicToggleableFeature EnrichSimpleToggleableFeature(SimpleToggleableFeatureEnrichConfig config)
        {
            return EnrichSimpleSupportedToggleableFeature<BasicToggleableFeature>(config);
        }

        public static BasicToggleableFeature EnrichSimpleToggleableFeature<T>
            (SimpleToggleableFeatureEnrichConfig config) where T : BasicToggleableFeature
        {
            return EnrichSimpleSupportedToggleableFeature<T>(config);
        }

    }
}
