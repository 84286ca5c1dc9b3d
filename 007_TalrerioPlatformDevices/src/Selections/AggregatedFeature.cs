/*
 * Presents one feature, chosen by its id, across a list of selected device endpoints as if it were
 * a single feature. Reads (enabled state, values, range configs, index counts) come from the first
 * endpoint only. Writes (enable, toggle, set value) go to the endpoints in list order, and after
 * the first endpoint whose feature belongs to a CDCDeviceRepository, later CDC endpoints are
 * skipped. The constructor subscribes to change events of the first endpoint's feature and its
 * effect parameters and raises them again through this object's own events; Dispose removes those
 * same subscriptions. The enable, toggle, get and set operations each have a plain form, which
 * logs a FeatureCallFailedException and goes on, and an _FCFE form, which logs it and throws it
 * again.
 */
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Features.CDCDevices;
using Talrerio.Platform.Devices.Features.Effects;
using Talrerio.Platform.Devices.Models;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Talrerio.Platform.Devices.Selections
{
    /// <summary>
    /// Both delegate types take the same event argument. FeatureToggledDelegate carries changes of
    /// the feature itself, and EffectParameterValueChangedDelegate carries changes of one of its
    /// effect parameters, as wired in the constructor.
    /// </summary>
    public delegate void FeatureToggledDelegate(DevicePropertyChangedEvent devicePropertyChangedEvent);
    public delegate void EffectParameterValueChangedDelegate(DevicePropertyChangedEvent devicePropertyChangedEvent);
    

    public class AggregatedFeature : IAggregatedFeature, IValueToggleFeature
    {
        /// <summary>
        /// One logger for the class, named after its declaring type and shared by all instances;
        /// every caught call failure in this class is written at Info level.
        /// </summary>
        protected static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// If the feature is always on, then enabled it.
        /// </summary>
        public bool BypassOnOff { get; set; }

        /// <summary>
        /// Raised with the exact event the first endpoint's feature reports, passed on unchanged by
        /// OnFeatureChange.
        /// </summary>
        public virtual event FeatureToggledDelegate FeatureToggledHandler;

        public virtual event EffectParameterValueChangedDelegate EffectParameterValueChangedHanlder;

        /// <summary>
        /// Explicit implementation that maps IEffectParamFeature's event onto the public event, so
        /// a handler added through the interface sits in the same invocation list and is removed
        /// the same way.
        /// </summary>
        event EffectParameterValueChangedDelegate IEffectParamFeature.EffectParameterValueChangedHandler
        {
            add { EffectParameterValueChangedHanlder += value; }
            remove { EffectParameterValueChangedHanlder -= value; }
        }

        /// <summary>
        /// In this class the endpoint list and FeatureId stay null and no events are joined, so
        /// calls that index SelecteDeviceEndpoints throw; a derived class can override the virtual
        /// list property.
        /// </summary>
        public AggregatedFeature()
        {

        }

        /// <summary>
        /// The list must not be null, since its Count is read. Only the first endpoint's feature is
        /// watched, so changes reported by other endpoints raise none of this object's events. With
        /// an empty list, or when the first endpoint has no BasicFeature for the id, no handler is
        /// attached and the events never fire. The effect parameter list is read once here, so
        /// parameters added to the feature later are not watched.
        /// </summary>
        public AggregatedFeature(List<DeviceEndpoint> selecteDeviceEndpoints, string featureId)
        {
            this.BypassOnOff = false;
            this.SelecteDeviceEndpoints = selecteDeviceEndpoints;
            this.FeatureId = featureId;

            BasicFeature feature = null;
            if(SelecteDeviceEndpoints.Count>0)
            {
                feature = this.SelecteDeviceEndpoints[0].GetFeature(FeatureId) as BasicFeature;
            }
            if (feature != null)
            {
                feature.DevicePropertyChangedEventHandler += OnFeatureChange;
                feature.EffectParameters.ForEach(effectParameter =>
                {
                    effectParameter.DevicePropertyChangedEventHandler += OnEffectParameterChange;
                });
            }
        }

        void OnEffectParameterChange(DevicePropertyChangedEvent devicePropertyChangedEvent)
        {
            EffectParameterValueChangedHanlder?.Invoke(devicePropertyChangedEvent);
        }

        void OnFeatureChange(DevicePropertyChangedEvent devicePropertyChangedEvent)
        {
            FeatureToggledHandler?.Invoke(devicePropertyChangedEvent);
        }

        /// <summary>
        /// Detaches from the first endpoint's feature, whose events the constructor joined.
        /// </summary>
        public virtual void Dispose()
        {
            // The feature is looked up again rather than kept from the constructor, so removing
            // the handlers only takes effect if GetFeature returns the same object the constructor
            // subscribed to. The null-conditional chain makes this a no-op for a null or empty
            // list.
            var feature = SelecteDeviceEndpoints?.FirstOrDefault()?.GetFeature(FeatureId) as BasicFeature;
            if (feature != null)
            {
                feature.DevicePropertyChangedEventHandler -= OnFeatureChange;
                feature.EffectParameters.ForEach(effectParameter => effectParameter.DevicePropertyChangedEventHandler -= OnEffectParameterChange);
            }
        }

        /// <summary>
        /// Task forms of IsEnabled, SetEnabled, GetValue and SetValue, run on the caller's thread.
        /// </summary>
        public virtual Task<bool> IsEnabledAsync(bool isDryRun = false) => Task.FromResult(IsEnabled());

        public virtual Task SetEnabledAsync(bool enabled, bool isDryRun = false)
        {
            SetEnabled(enabled);
            return Task.CompletedTask;
        }

        public virtual Task<T> GetValueAsync<T>(string effectId, bool isDryRun = false) => Task.FromResult(GetValue<T>(effectId));

        public virtual Task SetValueAsync<T>(T value, string effectId, bool isDryRun = false)
        {
            SetValue(value, effectId);
            return Task.CompletedTask;
        }


        /// <summary>
        /// Reports the first endpoint's state only, so a mixed selection shows as whatever the
        /// first endpoint is. With BypassOnOff set it answers true without touching any device. A
        /// feature that does not implement IFeatureToggleable, a FeatureCallFailedException or a
        /// NotSupportedException all give false. The list must hold at least one endpoint: indexing
        /// an empty list throws ArgumentOutOfRangeException, which is not caught here.
        /// </summary>
        public virtual bool IsEnabled()
        {
            if (!BypassOnOff)
            {
                try
                {
                    var feature = SelecteDeviceEndpoints[0].GetFeature(FeatureId) as IFeatureToggleable;
                    if (feature != null)
                        return feature.IsEnabled();
                    else
                        return false;
                }
                catch (FeatureCallFailedException e)
                {
                    Logger.Info(string.Format("IsEnabled exception {0} {1}", FeatureId, e));
                    return false;
                }
                catch (System.NotSupportedException e)
                {
                    Logger.Info(string.Format("GetValue NotSupportedException {0} {1}", FeatureId, e));
                    return false;
                }
            }
            else
                return true;

        }

        /// <summary>
        /// Same as IsEnabled, except that a FeatureCallFailedException is logged and thrown again,
        /// so the caller can tell a failed read from a feature that is off; NotSupportedException
        /// still gives false.
        /// </summary>
        public virtual bool IsEnabled_FCFE()
        {
            if (!BypassOnOff)
            {
                try
                {
                    var feature = SelecteDeviceEndpoints[0].GetFeature(FeatureId) as IFeatureToggleable;
                    if (feature != null)
                        return feature.IsEnabled();
                    else
                        return false;
                }
                catch (FeatureCallFailedException e)
                {
                    Logger.Info(string.Format("IsEnabled_FCFE exception {0} {1}", FeatureId, e));
                    throw e;
                }
                catch (System.NotSupportedException e)
                {
                    Logger.Info(string.Format("GetValue NotSupportedException {0} {1}", FeatureId, e));
                    return false;
                }
            }
            else
                return true;

        }

        /// <summary>
        /// Does nothing when BypassOnOff is set. Walks the endpoints in list order and calls
        /// SetEnabled on each one's feature, but only the first endpoint whose feature comes from a
        /// CDCDeviceRepository is called. Example: with endpoints A (CDC), B (CDC) and C (other), A
        /// and C are called. A FeatureCallFailedException stops the loop and is only logged, so
        /// endpoints before the failure keep the new state and the rest stay unchanged.
        /// </summary>
        public virtual void SetEnabled(bool enabled)
        {
            if (!BypassOnOff)
            {
                try
                {
                    bool bCDCDevice = false;
                    foreach (var selectedDevice in SelecteDeviceEndpoints)
                    {
                        //add for CDC device (include one HWM and not need do this toggle twice function)
                        IFeature feature = selectedDevice.GetFeature(FeatureId);
                        // bCDCDevice records that one CDC endpoint was already handled in this
                        // call, and non-CDC endpoints never set it. GetFeature must return
                        // non-null here, because DeviceRepository is read without a check.
                        if (feature.DeviceRepository is CDCDeviceRepository)
                        {
                            if (bCDCDevice)
                                continue;
                            else
                                bCDCDevice = true;
                        }
                        // Endpoints whose feature does not implement IFeatureToggleable are passed
                        // over silently. A CDC endpoint that is not toggleable still uses up the
                        // single CDC slot, so later CDC endpoints are skipped anyway.
                        var caller = selectedDevice.GetFeature(FeatureId) as IFeatureToggleable;
                        if (caller != null)
                            caller.SetEnabled(enabled);
                    }
                }
                catch (FeatureCallFailedException e)
                {
                    Logger.Info(string.Format("SetEnabled exception {0} {1}", FeatureId, e));
                }
            }
        }

        /// <summary>
        /// Same walk and CDC skipping as SetEnabled, but a FeatureCallFailedException is logged and
        /// thrown again; endpoints before it have already been changed by then.
        /// </summary>
        public virtual void SetEnabled_FCFE(bool enabled)
        {
            if (!BypassOnOff)
            {
                try
                {
                    bool bCDCDevice = false;
                    foreach (var selectedDevice in SelecteDeviceEndpoints)
                    {
                        //add for CDC device (include one HWM and not need do this toggle twice function)
                        IFeature feature = selectedDevice.GetFeature(FeatureId);
                        if (feature.DeviceRepository is CDCDeviceRepository)
                        {
                            if (bCDCDevice)
                                continue;
                            else
                                bCDCDevice = true;
                        }
                        var caller = selectedDevice.GetFeature(FeatureId) as IFeatureToggleable;
                        if (caller != null)
                            caller.SetEnabled(enabled);
                    }
                }
                catch (FeatureCallFailedException e)
                {
                    Logger.Info(string.Format("SetEnabled exception {0} {1}", FeatureId, e));
                    throw e;
                }
            }
        }

        /// <summary>
        /// Calls Toggle on each endpoint, with the same CDC skipping as SetEnabled. Each feature
        /// flips its own state, so endpoints that started in different states stay different;
        /// SetEnabled instead sets one state on all of them.
        /// </summary>
        public virtual void Toggle()
        {
            if (!BypassOnOff)
            {
                try
                {
                    bool bCDCDevice = false;
                    foreach (var selectedDevice in SelecteDeviceEndpoints)
                    {
                        //add for CDC device (include one HWM and not need do this toggle twice function)
                        IFeature feature = selectedDevice.GetFeature(FeatureId);
                        if (feature.DeviceRepository is CDCDeviceRepository)
                        {
                            if (bCDCDevice)
                                continue;
                            else
                                bCDCDevice = true;
                        }
                        var caller = selectedDevice.GetFeature(FeatureId) as IFeatureToggleable;
                        if (caller != null)
                            caller.Toggle();
                    }
                }
                catch (FeatureCallFailedException e)
                {
                    Logger.Info(string.Format("Toggle exception {0} {1}", FeatureId, e));
                }
            }
        }

        /// <summary>
        /// Toggle with the same walk, but a FeatureCallFailedException is rethrown after logging.
        /// </summary>
        public virtual void Toggle_FCFE()
        {
            if (!BypassOnOff)
            {
                try
                {
                    bool bCDCDevice = false;
                    foreach (var selectedDevice in SelecteDeviceEndpoints)
                    {
                        //add for CDC device (include one HWM and not need do this toggle twice function)
                        IFeature feature = selectedDevice.GetFeature(FeatureId);
                        if (feature.DeviceRepository is CDCDeviceRepository)
                        {
                            if (bCDCDevice)
                                continue;
                            else
                                bCDCDevice = true;
                        }
                        var caller = selectedDevice.GetFeature(FeatureId) as IFeatureToggleable;
                        if (caller != null)
                            caller.Toggle();
                    }
                }
                catch (FeatureCallFailedException e)
                {
                    Logger.Info(string.Format("Toggle_FCFE exception {0} {1}", FeatureId, e));
                    throw e;
                }
            }
        }

        /// <summary>
        /// Reads only from the first endpoint. Both caught exceptions yield default(T), so a failed
        /// read of an int looks like a stored 0, and a failed read of a reference type looks like
        /// null. GetValue_FCFE lets a call failure be told apart. Other exception types are not
        /// caught.
        /// </summary>
        public virtual T GetValue<T>(string effectId)
        {
            try
            {
                T value = SelecteDeviceEndpoints[0].GetFeature(FeatureId).GetValue<T>(effectId);
                return value;
            }
            catch (FeatureCallFailedException e)
            {
                Logger.Info(string.Format("GetValue exception {0} {1} {2}", FeatureId, effectId, e));
                return default(T);
            }
            catch (System.NotSupportedException e)
            {
                Logger.Info(string.Format("GetValue NotSupportedException {0} {1} {2}", FeatureId, effectId, e));
                return default(T);
            }
        }

        /// <summary>
        /// Rethrows FeatureCallFailedException after logging, while NotSupportedException still
        /// gives default(T).
        /// </summary>
        public virtual T GetValue_FCFE<T>(string effectId)
        {
            try
            {
                T value = SelecteDeviceEndpoints[0].GetFeature(FeatureId).GetValue<T>(effectId);
                return value;
            }
            catch (FeatureCallFailedException e)
            {
                Logger.Info(string.Format("GetValue_FCFE exception {0} {1} {2}", FeatureId, effectId, e));
                throw e;
            }
            catch (System.NotSupportedException e)
            {
                Logger.Info(string.Format("GetValue NotSupportedException {0} {1} {2}", FeatureId, effectId, e));
                return default(T);
            }
        }

        /// <summary>
        /// Indexed form of GetValue: the same first-endpoint read and the same default(T)
        /// fallbacks, with the index passed through to the feature.
        /// </summary>
        public virtual T GetValue<T>(string effectId, int index)
        {
            try
            {
                T value = SelecteDeviceEndpoints[0].GetFeature(FeatureId).GetValue<T>(effectId, index);
                return value;
            }
            catch (FeatureCallFailedException e)
            {
                Logger.Info(string.Format("GetValue exception {0} {1} {2} {3}", FeatureId, effectId, index, e));
                return default(T);
            }
            catch (System.NotSupportedException e)
            {
                Logger.Info(string.Format("GetValue NotSupportedException {0} {1} {2}", FeatureId, effectId, e));
                return default(T);
            }
        }

        /// <summary>
        /// Indexed read that rethrows FeatureCallFailedException and maps NotSupportedException to
        /// default(T).
        /// </summary>
        public virtual T GetValue_FCFE<T>(string effectId, int index)
        {
            try
            {
                T value = SelecteDeviceEndpoints[0].GetFeature(FeatureId).GetValue<T>(effectId, index);
                return value;
            }
            catch (FeatureCallFailedException e)
            {
                Logger.Info(string.Format("GetValue_FCFE exception {0} {1} {2} {3}", FeatureId, effectId, index, e));
                throw e;
            }
            catch (System.NotSupportedException e)
            {
                Logger.Info(string.Format("GetValue NotSupportedException {0} {1} {2}", FeatureId, effectId, e));
                return default(T);
            }
        }

        /// <summary>
        /// Writes to the endpoints in list order. A FeatureCallFailedException stops the loop and
        /// is only logged, so endpoints written before it keep the new value.
        /// </summary>
        public virtual void SetValue<T>(T newValue, string effectId)
        {
            try
            {
                // For this id every endpoint is written, CDC or not; any other id takes the CDC
                // skipping below. Example: with endpoints A (CDC) and B (CDC),
                // StereoDirectFeatureId writes A and B, while any other id writes only A.
                if (FeatureId == "StereoDirectFeatureId")
                {
                    foreach (var selectedDevice in SelecteDeviceEndpoints)
                    {
                        selectedDevice.GetFeature(FeatureId).SetValue<T>(newValue, effectId);
                    }
                }
                else
                {
                    //add for CDC device (include one HWM and not need do this toggle twice function)
                    bool bCDCDevice = false;
                    foreach (var selectedDevice in SelecteDeviceEndpoints)
                    {
                        IFeature feature = selectedDevice.GetFeature(FeatureId);
                        if (feature.DeviceRepository is CDCDeviceRepository)
                        {
                            if (bCDCDevice)
                                continue;
                            else
                                bCDCDevice = true;
                        }
                        selectedDevice.GetFeature(FeatureId).SetValue<T>(newValue, effectId);
                    }
                }
            }
            catch (FeatureCallFailedException e)
            {
                Logger.Info(string.Format("SetValue exception {0} {1} {2}", FeatureId, effectId, e));
            }
        }

        /// <summary>
        /// Unlike SetValue, this has no case for StereoDirectFeatureId, so every id goes through
        /// the CDC skipping. A FeatureCallFailedException is logged and thrown again after earlier
        /// endpoints were written.
        /// </summary>
        public virtual void SetValue_FCFE<T>(T newValue, string effectId)
        {
            try
            {
                //add for CDC device (include one HWM and not need do this toggle twice function)
                bool bCDCDevice = false;
                foreach (var selectedDevice in SelecteDeviceEndpoints)
                {
                    IFeature feature = selectedDevice.GetFeature(FeatureId);
                    if (feature.DeviceRepository is CDCDeviceRepository)
                    {
                        if (bCDCDevice)
                            continue;
                        else
                            bCDCDevice = true;
                    }
                    selectedDevice.GetFeature(FeatureId).SetValue<T>(newValue, effectId);
                }
            }
            catch (FeatureCallFailedException e)
            {
                Logger.Info(string.Format("SetValue_FCFE exception {0} {1} {2}", FeatureId, effectId, e));
                throw e;
            }
        }

        /// <summary>
        /// Indexed write with CDC skipping for every feature id, StereoDirectFeatureId included; a
        /// failure is logged and swallowed.
        /// </summary>
        public virtual void SetValue<T>(T newValue, string effectId, int index)
        {
            try
            {
                //add for CDC device (include one HWM and not need do this toggle twice function)
                bool bCDCDevice = false;
                foreach (var selectedDevice in SelecteDeviceEndpoints)
                {
                    IFeature feature = selectedDevice.GetFeature(FeatureId);
                    if (feature.DeviceRepository is CDCDeviceRepository)
                    {
                        if (bCDCDevice)
                            continue;
                        else
                            bCDCDevice = true;
                    }
                    selectedDevice.GetFeature(FeatureId).SetValue<T>(newValue, effectId, index);
                }
            }
            catch (FeatureCallFailedException e)
            {
                Logger.Info(string.Format("SetValue exception {0} {1} {2} {3}", FeatureId, effectId, index, e));
            }
        }

        /// <summary>
        /// Indexed write with CDC skipping that rethrows FeatureCallFailedException after logging.
        /// </summary>
        public virtual void SetValue_FCFE<T>(T newValue, string effectId, int index)
        {
            try
            {
                //add for CDC device (include one HWM and not need do this toggle twice function)
                bool bCDCDevice = false;
                foreach (var selectedDevice in SelecteDeviceEndpoints)
                {
                    IFeature feature = selectedDevice.GetFeature(FeatureId);
                    if (feature.DeviceRepository is CDCDeviceRepository)
                    {
                        if (bCDCDevice)
                            continue;
                        else
                            bCDCDevice = true;
                    }
                    selectedDevice.GetFeature(FeatureId).SetValue<T>(newValue, effectId, index);
                }
            }
            catch (FeatureCallFailedException e)
            {
                Logger.Info(string.Format("SetValue_FCFE exception {0} {1} {2} {3}", FeatureId, effectId, index, e));
                throw e;
            }
        }

        /// <summary>
        /// The range comes from the first endpoint's parameter only. Anything that is not an
        /// INonIndexedEffectParameter, a null lookup result included, throws
        /// EffectParameterNotSupportedException. Unlike the value calls, nothing here is caught.
        /// </summary>
        public virtual EffectParameterRangeConfig<T> GetRangeConfig<T>(string effectId)
        {
            var param = SelecteDeviceEndpoints[0].GetFeature(FeatureId).GetEffectParameter(effectId) as INonIndexedEffectParameter;
            if (param != null)
                return param.GetEffectScaleConfig<T>();
            else
                throw new EffectParameterNotSupportedException();
        }

        /// <summary>
        /// Indexed counterpart: the parameter must be an IIndexedEffectParameter, and the index
        /// selects which range is returned.
        /// </summary>
        public virtual EffectParameterRangeConfig<T> GetRangeConfig<T>(string effectId, int index)
        {
            var param = SelecteDeviceEndpoints[0].GetFeature(FeatureId).GetEffectParameter(effectId) as IIndexedEffectParameter;
            if (param != null)
                return param.GetEffectScaleConfig<T>(index);
            else
                throw new EffectParameterNotSupportedException();
        }

        /// <summary>
        /// Returns 0 when the parameter is not a BasicIndexedEffectParameter, so a caller looping
        /// from 0 to the count does no work for a non-indexed parameter instead of failing.
        /// </summary>
        public int GetNumOfIndices(string effectId)
        {
            var param = SelecteDeviceEndpoints[0].GetFeature(FeatureId).GetEffectParameter(effectId) as BasicIndexedEffectParameter;
            if (param != null)
                return param.NumIndexes;
            else
                return 0;
        }

        /// <summary>
        /// Set once by the constructor. The list object is the one the caller passed in, so changes
        /// made to it elsewhere show up here.
        /// </summary>
        public virtual List<DeviceEndpoint> SelecteDeviceEndpoints { get; }
        /// <summary>
        /// Used on every GetFeature call and fixed for the life of the object.
        /// </summary>
        public string FeatureId { get; }
    }
}
