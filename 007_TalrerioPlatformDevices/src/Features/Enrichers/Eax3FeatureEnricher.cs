/*
 * Builds the EAX3 reverb feature as a plain BasicFeature, filled from a table of parameter
 * descriptions. EnrichUndetermined walks the table row by row and looks up an Apo feature key for
 * each row's id. It then wraps that key in a non-indexed effect parameter through
 * CreateNonIndexedEffectParam. Unlike the other enrichers here, none of these parameters gets a
 * range config. The featureId argument is ignored.
 */
using Talrerio.Platform.Devices.Features.Effects;
using Talrerio.Platform.Devices.Features.PropKeys;
using System;

namespace Talrerio.Platform.Devices.Features.Enrichers
{
    /// <summary>
    /// Builder of the EAX3 feature.
    /// </summary>
    public class Eax3FeatureEnricher : AbstractFeatureEnricher
    {
        /// <summary>
        /// Each of the 24 rows holds a value type, an id string and a property key constant. Row
        /// order becomes the order in which the parameters are added to the feature. The types mix
        /// UInt64, Int64, Single and EaxVector.
        /// </summary>
        readonly object[,] eax3EffectParams = new object[,]
        {
            { typeof(UInt64), "Eax3EnvironmentEffectParameterId", CTPropKeys.CTPKEY_EAX3Reverb_Environment},
            { typeof(Single), "Eax3EnvironmentSizeEffectParameterId", CTPropKeys.CTPKEY_EAX3Reverb_Environmentsize},
            { typeof(Single), "Eax3EnvironmentDiffusionEffectParameterId", CTPropKeys.CTPKEY_EAX3Reverb_EnvironmentDiffusion},
            { typeof(Int64), "Eax3RoomEffectParameterId", CTPropKeys.CTPKEY_EAX3Reverb_Room},
            { typeof(Int64), "Eax3RoomHfEffectParameterId", CTPropKeys.CTPKEY_EAX3Reverb_RoomHF},
            { typeof(Int64), "Eax3RoomLfEffectParameterId", CTPropKeys.CTPKEY_EAX3Reverb_RoomLF},
            { typeof(Single), "Eax3DecayTimeEffectParameterId", CTPropKeys.CTPKEY_EAX3Reverb_DecayTime},
            { typeof(Single), "Eax3DecayHfRatioEffectParameterId", CTPropKeys.CTPKEY_EAX3Reverb_DecayHFRatio},
            { typeof(Single), "Eax3DecayLfRatioEffectParameterId", CTPropKeys.CTPKEY_EAX3Reverb_DecayLFRatio},
            { typeof(Int64), "Eax3ReflectionEffectParameterId", CTPropKeys.CTPKEY_EAX3Reverb_Reflections},
            { typeof(Single), "Eax3ReflectionsDelayEffectParameterId", CTPropKeys.CTPKEY_EAX3Reverb_ReflectionsDelay},
            { typeof(EaxVector), "Eax3ReflectionsPanEffectParameterId", CTPropKeys.CTPKEY_EAX3Reverb_ReflectionsPan},
            { typeof(Int64), "Eax3ReverbEffectParameterId", CTPropKeys.CTPKEY_EAX3Reverb_Reverb},
            { typeof(Single), "Eax3ReverbDelayEffectParameterId", CTPropKeys.CTPKEY_EAX3Reverb_ReverbDelay},
            { typeof(EaxVector), "Eax3ReverbPanEffectParameterId", CTPropKeys.CTPKEY_EAX3Reverb_ReverbPan},
            { typeof(Single), "Eax3EchoTimeEffectParameterId", CTPropKeys.CTPKEY_EAX3Reverb_EchoTime},
            { typeof(Single), "Eax3EchoDepthEffectParameterId", CTPropKeys.CTPKEY_EAX3Reverb_EchoDepth},
            { typeof(Single), "Eax3ModulationTimeEffectParameterId", CTPropKeys.CTPKEY_EAX3Reverb_ModulationTime},
            { typeof(Single), "Eax3ModulationDepthEffectParameterId", CTPropKeys.CTPKEY_EAX3Reverb_ModulationDepth},
            { typeof(Single), "Eax3AirAbsorptionEffectParameterId", CTPropKeys.CTPKEY_EAX3Reverb_AirAbsorptionHF},
            { typeof(Single), "Eax3HfReferenceEffectParameterId", CTPropKeys.CTPKEY_EAX3Reverb_HFReference},
            { typeof(Single), "Eax3LfReferenceEffectParameterId", CTPropKeys.CTPKEY_EAX3Reverb_LFReference},
            { typeof(Single), "Eax3RoomRolloffFactorParameterId", CTPropKeys.CTPKEY_EAX3Reverb_RoomRolloffFactor},
            { typeof(UInt64), "Eax3FlagsParameterId", CTPropKeys.CTPKEY_EAX3Reverb_Flags},
        };

        /// <summary>
        /// Builds the EAX3 feature and applies the repo to the feature.
        /// </summary>
        /// <param name="featureId">
        /// The id of the feature to build.
        /// </param>
        public override IFeature EnrichUndetermined(FeatureEnrichTarget target, string featureId)
        {
            // No toggle key is given, so unlike the toggleable features here, this one has no
            // on/off key of its own.
            BasicFeature feature = new BasicFeature(target.DeviceEndpoint, target.DeviceRepo, "Eax3FeatureId");            

            // GetLength(0) counts rows, so this loop runs 24 times. Adding a row to the table adds
            // a parameter with no other change needed.
            for (int i = 0; i < this.eax3EffectParams.GetLength(0); i++)
            {
                // Column 0 must hold a Type and column 1 a string, or these casts throw
                // InvalidCastException.
                Type type = (Type)this.eax3EffectParams[i, 0];
                string id = (string)this.eax3EffectParams[i, 1];

                // The key is resolved by id against the Apo endpoint type, whatever type the
                // target's own endpoint has.
                IDeviceRepositoryKey propKey = target.DeviceRepo.GetKey(id, DeviceEndpointType.Apo, DeviceRepositoryKeyType.Feature);
                feature.AddEffectParameter(this.CreateNonIndexedEffectParam(target, type, id, propKey));            
            }

            return feature;
        }

        /// <summary>
        /// Builds a parameter from the endpoint, repository, value type, id and key only, without
        /// any range configuration.
        /// </summary>
        private BasicNonIndexedEffectParameter CreateNonIndexedEffectParam(FeatureEnrichTarget target, Type type, string effectParamId, IDeviceRepositoryKey pk)
        {
            return new BasicNonIndexedEffectParameter(target.DeviceEndpoint, target.DeviceRepo, type, effectParamId, pk);
        }
    }
}
