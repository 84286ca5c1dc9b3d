/*
 * Holds the type rules shared by the effect parameter classes: a static set of types a parameter
 * may be created with, plus per-type tables that restore a default or check a value against its
 * range. The static constructor fills all three tables once, before any instance is built, and the
 * instance constructor rejects any type outside the set. Subclasses store their own keys and range
 * configs, call MatchConfiguredType before each typed access, and look up the tables by the
 * configured type, passing the range config as a plain object that the numeric lambdas cast back.
 */
using System;
using System.Collections.Generic;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Models.CDCDevices.CDCRawLibrary;

namespace Talrerio.Platform.Devices.Features.Effects
{
    public class BasicEffectParameter : DevicePropertySupportedCommonBase, IEffectParameter
    {
        public string EffectParameterId { get; set; }

        /// <summary>
        /// Fixed at construction after ValidateType; every typed accessor in the subclasses
        /// compares its generic argument to this exact Type.
        /// </summary>
        public Type ScalableType { get; }

        /// <summary>
        /// Gate for the constructor: only these types may be configured. Restore and boundary
        /// entries exist for fewer of them, so a supported type can still lack a table entry.
        /// </summary>
        protected static HashSet<Type> SupportedTypes = new HashSet<Type>();
        /// <summary>
        /// Keyed by value type; each action writes the Default of the given range config to the key
        /// at the Talrerio repository location.
        /// </summary>
        protected static Dictionary<Type, Action<IDeviceRepository, IDeviceRepositoryKey, object>> EffectParamRestoreActionDict =
            new Dictionary<Type, Action<IDeviceRepository, IDeviceRepositoryKey, object>>();
        /// <summary>
        /// Each numeric function returns true when the boxed value lies within Min and Max
        /// inclusive; with Min 0 and Max 10, a value of 10 passes and 10.5 fails. The value is
        /// unboxed with a direct cast, so it must be boxed as exactly the keyed type.
        /// </summary>
        protected static Dictionary<Type, Func<object, object, bool>> EffectParamBoundaryCheckFuncDict =
            new Dictionary<Type, Func<object, object, bool>>();

        static BasicEffectParameter()
        {
            SupportedTypes.Add(typeof(float));
            SupportedTypes.Add(typeof(Int64));
            SupportedTypes.Add(typeof(UInt64));
            SupportedTypes.Add(typeof(int));
            SupportedTypes.Add(typeof(uint));
            SupportedTypes.Add(typeof(double));
            SupportedTypes.Add(typeof(EaxVector));
            SupportedTypes.Add(typeof(DeviceProfileDataFormat));

            EffectParamRestoreActionDict[typeof(float)] = (psw, pk, config) =>
            {
                psw.SetValue(pk, ((EffectParameterRangeConfig<float>)config).Default,
                        DeviceRepositoryLocation.Talrerio);
            };

            EffectParamRestoreActionDict[typeof(double)] = (psw, pk, config) =>
            {
                psw.SetValue(pk, ((EffectParameterRangeConfig<double>)config).Default,
                        DeviceRepositoryLocation.Talrerio);
            };

            EffectParamRestoreActionDict[typeof(int)] = (psw, pk, config) =>
            {
                psw.SetValue(pk, ((EffectParameterRangeConfig<int>)config).Default,
                        DeviceRepositoryLocation.Talrerio);
            };

            EffectParamRestoreActionDict[typeof(Int64)] = (psw, pk, config) =>
            {
                psw.SetValue(pk, ((EffectParameterRangeConfig<Int64>)config).Default,
                        DeviceRepositoryLocation.Talrerio);
            };
            EffectParamBoundaryCheckFuncDict[typeof(float)] = (val, config) =>
            {
                var castVal = (float)val;
                var castConfig = (EffectParameterRangeConfig<float>)config;
                return castVal >= castConfig.Min && castVal <= castConfig.Max;
            };
            EffectParamBoundaryCheckFuncDict[typeof(double)] = (val, config) =>
            {
                var castVal = (double)val;
                EffectParameterRangeConfig<double> castConfig = (EffectParameterRangeConfig<double>)config;
                return castVal >= castConfig.Min && castVal <= castConfig.Max;
            };
            EffectParamBoundaryCheckFuncDict[typeof(int)] = (val, config) =>
            {
                var castVal = (int)val;
                EffectParameterRangeConfig<int> castConfig = (EffectParameterRangeConfig<int>)config;
                return castVal >= castConfig.Min && castVal <= castConfig.Max;
            };
            EffectParamBoundaryCheckFuncDict[typeof(Int64)] = (val, config) =>
            {
                var castVal = (Int64)val;
                EffectParameterRangeConfig<Int64> castConfig = (EffectParameterRangeConfig<Int64>)config;
                return castVal >= castConfig.Min && castVal <= castConfig.Max;
            };
            // No range check for this type: any value is accepted.
            EffectParamBoundaryCheckFuncDict[typeof(DeviceProfileDataFormat)] = (val, config) =>
            {
                return true;
            };
        }

        public BasicEffectParameter(DeviceEndpoint deviceEndpoint, IDeviceRepository deviceRepository, Type scalableType, string effectParameterId) : base(deviceEndpoint, deviceRepository)
        {
            ValidateType(scalableType);

            this.ScalableType = scalableType;
            this.EffectParameterId = effectParameterId;

        }

        /// <summary>
        /// Exact Type equality with no conversion: a parameter configured as float throws
        /// NotSupportedException for GetValue&lt;double&gt;, even though float widens to double.
        /// </summary>
        protected void MatchConfiguredType(Type type)
        {
            if (type != this.ScalableType)
            {
                throw new NotSupportedException(
                    $"Type {type} does not match configured type {ScalableType} in BasicScalableFeature!");
            }
        }

        protected static void ValidateType(Type type)
        {
            if (!SupportedTypes.Contains(type))
            {
                throw new NotSupportedException($"Type {type} is not supported in BasicScalableFeature!");
            }
        }

        public override void Restore()
        {

        }
    }
}
