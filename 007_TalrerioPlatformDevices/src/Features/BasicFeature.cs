/*
 * Base layer for device features: the common base registers each instance with its endpoint,
 * filters repository-key changes through InterestedKeys and IsListening, and turns a change into a
 * DevicePropertyChangedEvent raised to subscribers. BasicFeature adds a list of effect parameters
 * found by id, typed get and set calls that dispatch on whether a parameter is indexed or not, and
 * a Restore that cascades to parameters and sub-features. Parameters added through
 * AddEffectParameter have their change events re-raised as the feature's
 * EffectParameterValueChangedHandler.
 */
using Talrerio.Platform.Devices.Features.Effects;
using System;
using System.Collections.Generic;
using System.Linq;
using Talrerio.Platform.Devices.Features.CDCDevices;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;

namespace Talrerio.Platform.Devices.Features
{
    /// <summary>
    /// Constructing any subclass registers it with the endpoint before the derived constructor body
    /// runs. Keys added to InterestedKeys after that still count, because IsInterested reads the
    /// list on every call.
    /// </summary>
    public abstract class DevicePropertySupportedCommonBase : IDevicePropertySupported, IRestoreable, IDevicePropertyNotifiable
    {

        public DeviceEndpoint DeviceEndpoint { get; set; }
        public IDeviceRepository DeviceRepository { get; set; }

        /// <summary>
        /// If a feature is not interested in any key for now, just init the InterestedKeys as an empty list to avoid null.
        /// </summary>
        public List<IDeviceRepositoryKey> InterestedKeys { get; set; } = new List<IDeviceRepositoryKey>();


        /// <summary>
        ///     Whether a device property is listening to the OnPropertyValueChanged call for setting up new property value.
        /// </summary>
        protected bool IsListeningForPropertyChange = true;

        #region "Events"

        /// <summary>
        /// Raised from OnPropertyValueChanged. AddEffectParameter and the
        /// BasicToggleableFeatureAsync constructor subscribe to it to re-raise changes under other
        /// events.
        /// </summary>
        public event DevicePropertyChangedEventDelegate DevicePropertyChangedEventHandler;

        #endregion

        protected DevicePropertySupportedCommonBase(DeviceEndpoint deviceEndpoint, IDeviceRepository deviceRepository)
        {
            this.DeviceEndpoint = deviceEndpoint;
            this.DeviceRepository = deviceRepository;
            deviceEndpoint.RegisterDevicePropertyNotifiable(this);
        }

        public abstract void Restore();

        /// <summary>
        /// The event is built first, and the callback value is attached only when the key carries a
        /// non-null one, so GetValue on the event returns null for plain keys. With no subscribers
        /// the event is built and dropped.
        /// </summary>
        public virtual void OnPropertyValueChanged(IDeviceRepositoryKey propertykey)
        {
            var keyWithEvent = propertykey as IDeviceRepositoryKeyWithEvent;
            var deviceProperyChangedEvent = new DevicePropertyChangedEvent(this, propertykey);
            if (keyWithEvent != null && keyWithEvent.CallbackValue != null)
            {
                deviceProperyChangedEvent.Parameters.Add(DevicePropertyChangedEvent.EVENT_PARAM_CALLBACKVALUE, keyWithEvent.CallbackValue);
            }
            DevicePropertyChangedEventHandler?.Invoke(deviceProperyChangedEvent);
        }

        /// <summary>
        /// Matching relies on the key type's Equals through List.Contains. An empty list, the
        /// default, means no key is of interest.
        /// </summary>
        public virtual bool IsInterested(IDeviceRepositoryKey key)
        {
            return this.InterestedKeys.Contains(key);
        }

        public virtual bool IsListening()
        {
            return IsListeningForPropertyChange;
        }
    }

    public class DevicePropertyChangedEvent : IPropertyChangedEvent
    {
        public const string EVENT_PARAM_CALLBACKVALUE = "CALLBACKVALUE";

        public IDeviceRepositoryKey Key { get; }

        public DevicePropertySupportedCommonBase Originator { get; }

        /// <summary>
        /// Lazy creates the dictionary on first access, so an event that never gets parameters
        /// allocates none. GetParamValue also triggers that creation.
        /// </summary>
        public Dictionary<string, object> Parameters => parametersLazy.Value;

        private Lazy<Dictionary<string, object>> parametersLazy = new Lazy<Dictionary<string, object>>();

        public DevicePropertyChangedEvent(DevicePropertySupportedCommonBase originator, IDeviceRepositoryKey key)
        {
            this.Originator = originator;
            this.Key = key;
        }

        /// <summary>
        /// Returns null both for a missing key and for a key stored with a null value.
        /// </summary>
        public object GetParamValue(string Key)
        {
            object value = null;
            if (this.Parameters.ContainsKey(Key))
            {
                value = this.Parameters[Key];
            }
            return value;
        }

        public IDeviceRepositoryKey GetRepositoryKey()
        {
            return this.Key;
        }

        /// <summary>
        /// Null when the originator is not an effect parameter, the counterpart of GetFeatureId.
        /// </summary>
        public string GetEffectParameterId()
        {
            return (this.Originator as IEffectParameter)?.EffectParameterId;
        }

        public object GetValue()
        {
            return GetParamValue(EVENT_PARAM_CALLBACKVALUE);
        }

        public string GetFeatureId()
        {
            // Null when the originator is not a feature (an effect parameter's event).
            return (this.Originator as IFeature)?.FeatureId;
        }

    }


    /// <summary>
    /// Common abstract Feature implementation, all "common behaviours" for Features should be implemented in this class.
    /// Right now all Features should extends this class, not commonBase.
    /// </summary>
    public class BasicFeature : DevicePropertySupportedCommonBase, IFeature, IEffectParamFeature
    {
        /// <summary>
        /// EffectParameters starts empty. SubFeatures stays null until assigned, which Restore
        /// tolerates.
        /// </summary>
        public BasicFeature(DeviceEndpoint deviceEndpoint, IDeviceRepository deviceRepository, string featureId) : base(deviceEndpoint, deviceRepository)
        {
            FeatureId = featureId;
            EffectParameters = new List<IEffectParameter>();
        }

        /// <summary>
        /// Restores parameters in list order, skipping null entries, then restores sub-features
        /// when that list exists.
        /// </summary>
        public override void Restore() {
            EffectParameters.ForEach((effectParameter) => {
                effectParameter?.Restore();
            });
            SubFeatures?.ForEach((feature) => {
                feature?.Restore();
            });
        }

        public List<IEffectParameter> EffectParameters { get; set; }

        public List<IFeature> SubFeatures { get; set; }

        public string FeatureId { get; set; }

        /// <summary>
        /// Throws EffectParameterNotSupportedException both when no parameter has the id and when
        /// the match is indexed rather than non-indexed. The index overload below has the reverse
        /// requirement.
        /// </summary>
        public virtual T GetValue<T>(string effectId)
        {
            INonIndexedEffectParameter NonIndexEffectParameter = GetEffectParameter(effectId) as INonIndexedEffectParameter;
            if (NonIndexEffectParameter != null)
            {
                return NonIndexEffectParameter.GetValue<T>();
            }
            else
            {
                throw new EffectParameterNotSupportedException();
            }
        }

        public virtual T GetValue<T>(string effectId, int index)
        {
            IIndexedEffectParameter IndexedEffectParameter = GetEffectParameter(effectId) as IIndexedEffectParameter;

            if (IndexedEffectParameter != null)
            {
                return IndexedEffectParameter.GetValue<T>(index);
            }
            else
            {
                throw new EffectParameterNotSupportedException();
            }
        }

        /// <summary>
        /// Unlike GetValue, a missing or wrong-kind parameter makes both SetValue overloads return
        /// with no effect and no exception.
        /// </summary>
        public virtual void SetValue<T>(T newValue, string effectId)
        {
            INonIndexedEffectParameter NonIndexEffectParameter = GetEffectParameter(effectId) as INonIndexedEffectParameter;
            if (NonIndexEffectParameter != null)
            {
                NonIndexEffectParameter.SetValue<T>(newValue);
            }
        }

        public virtual void SetValue<T>(T newValue, string effectId, int index)
        {
            IIndexedEffectParameter IndexedEffectParameter = GetEffectParameter(effectId) as IIndexedEffectParameter;

            if (IndexedEffectParameter != null)
            {
                IndexedEffectParameter.SetValue<T>(index, newValue);
            }
        }

        /// <summary>
        /// Raised when one of the parameters added through AddEffectParameter reports a change.
        /// </summary>
        public event EffectParameterValueChangedDelegate EffectParameterValueChangedHandler;

        /// <summary>
        /// The parameter is listed even when null, but only a non-null one gets its change event
        /// forwarded. Adding the same parameter twice lists it twice and forwards each change
        /// twice.
        /// </summary>
        public virtual void AddEffectParameter(IEffectParameter effectParameter)
        {
            EffectParameters.Add(effectParameter);
            if (effectParameter != null)
            {
                effectParameter.DevicePropertyChangedEventHandler += e => EffectParameterValueChangedHandler?.Invoke(e);
            }
        }

        /// <summary>
        /// Returns the first parameter whose id equals the argument, or null. The argument must not
        /// be null, since Equals is called on it.
        /// </summary>
        public virtual IEffectParameter GetEffectParameter(string effectParameterId)
        {
            return EffectParameters.FirstOrDefault((effect) => {
                return effectParameterId.Equals(effect.EffectParameterId);
            });
        }
    }
}
