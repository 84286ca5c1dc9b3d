/*
 * Wraps a list of selected device endpoints so that one feature, named by FeatureId, can be read
 * and changed on all of them through async calls. Reads go only to the first endpoint. Writes,
 * enable and toggle walk every endpoint in list order, but they send to at most one endpoint whose
 * feature lives in a CDCDeviceRepository. Each operation comes in a pair: the plain form logs a
 * FeatureCallFailedException and then returns a default or stops quietly, while the _FCFE form
 * logs it and rethrows it. The BypassOnOff flag turns IsEnabled, SetEnabled and Toggle into
 * no-ops, and IsEnabled then reports true.
 */
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Features.CDCDevices;
using Talrerio.Platform.Devices.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Talrerio.Platform.Devices.Selections
{
    public class AggregatedFeatureAsync : AggregatedFeature, IAggregatedFeatureAsync
    {

        /// <summary>
        /// Hands the endpoint list and feature id to the base class. Every read indexes the list at
        /// 0, so an empty list makes each getter throw ArgumentOutOfRangeException, which none of
        /// the catch blocks here handle.
        /// </summary>
        public AggregatedFeatureAsync(List<DeviceEndpoint> selecteDeviceEndpoints, string featureId) : base(selecteDeviceEndpoints, featureId)
        {

        }

        /// <summary>
        /// Asks only the first selected endpoint's feature for the value of effectId. A
        /// FeatureCallFailedException or a NotSupportedException is logged and turned into
        /// default(T). A caller reading an int then gets 0, and one reading a reference type gets
        /// null, which cannot be told apart from a real value of that kind.
        /// </summary>
        public virtual async Task<T> GetValue<T>(string effectId)
        {
            try
            {
                // The feature is cast with as and its GetValue is awaited, so the caught
                // exceptions may come from the lookup or from the awaited device call.
                return await (SelecteDeviceEndpoints[0].GetFeature(FeatureId) as IFeatureAsync).GetValue<T>(effectId);
            }
            catch (FeatureCallFailedException e)
            {
                Logger.Info($"GetValue exception {FeatureId} {effectId} {e}");
                return default(T);
            }
            catch (NotSupportedException e)
            {
                Logger.Info($"GetValue NotSupportedException {FeatureId} {effectId} {e}");
                return default(T);
            }
        }

        /// <summary>
        /// Same read as GetValue, but a failed feature call is logged and rethrown, so the caller
        /// can tell a device failure from a default value. An unsupported effect still yields
        /// default(T).
        /// </summary>
        public virtual async Task<T> GetValue_FCFE<T>(string effectId)
        {
            try
            {
                return await (SelecteDeviceEndpoints[0].GetFeature(FeatureId) as IFeatureAsync).GetValue<T>(effectId);
            }
            catch (FeatureCallFailedException e)
            {
                Logger.Info($"GetValue_FCFE exception {FeatureId} {effectId} {e}");
                throw e;
            }
            catch (NotSupportedException e)
            {
                Logger.Info($"GetValue NotSupportedException {FeatureId} {effectId} {e}");
                return default(T);
            }
        }

        /// <summary>
        /// Indexed form of GetValue: the index goes straight to the feature along with effectId,
        /// and the same two exceptions map to default(T). Only the FeatureCallFailedException log
        /// line records the index.
        /// </summary>
        public virtual async Task<T> GetValue<T>(string effectId, int index)
        {
            try
            {
                return await (SelecteDeviceEndpoints[0].GetFeature(FeatureId) as IFeatureAsync).GetValue<T>(effectId, index);
            }
            catch (FeatureCallFailedException e)
            {
                Logger.Info($"GetValue exception {FeatureId} {effectId} {index} {e}");
                return default(T);
            }
            catch (NotSupportedException e)
            {
                Logger.Info($"GetValue NotSupportedException {FeatureId} {effectId} {e}");
                return default(T);
            }
        }

        /// <summary>
        /// Indexed form of GetValue_FCFE: it rethrows FeatureCallFailedException and turns
        /// NotSupportedException into default(T).
        /// </summary>
        public virtual async Task<T> GetValue_FCFE<T>(string effectId, int index)
        {
            try
            {
                return await (SelecteDeviceEndpoints[0].GetFeature(FeatureId) as IFeatureAsync).GetValue<T>(effectId, index);
            }
            catch (FeatureCallFailedException e)
            {
                Logger.Info($"GetValue_FCFE exception {FeatureId} {effectId} {index} {e}");
                throw e;
            }
            catch (NotSupportedException e)
            {
                Logger.Info($"GetValue NotSupportedException {FeatureId} {effectId} {e}");
                return default(T);
            }
        }

        /// <summary>
        /// Reports whether the feature is on, judged from the first endpoint only. With BypassOnOff
        /// set it answers true without touching any device.
        /// </summary>
        public virtual async Task<bool> IsEnabled()
        {
            if (!BypassOnOff)
            {
                try
                {
                    // The is test runs first and && short-circuits, so a feature that is not
                    // IFeatureToggleableAsync yields false and the cast is never reached.
                    // GetFeature is looked up twice, once for the test and once for the call.
                    return (SelecteDeviceEndpoints[0].GetFeature(FeatureId) is IFeatureToggleableAsync) && await ((IFeatureToggleableAsync)SelecteDeviceEndpoints[0].GetFeature(FeatureId)).IsEnabled();
                }

                catch (FeatureCallFailedException e)
                {
                    Logger.Info($"IsEnabled exception {e}");
                    // A failed device call reads as disabled rather than as an error.
                    return false;
                }
                catch (NotSupportedException e)
                {
                    Logger.Info($"GetValue NotSupportedException {FeatureId} {e}");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Like IsEnabled, except that FeatureCallFailedException reaches the caller after logging.
        /// NotSupportedException still reads as false, and bypass still returns true.
        /// </summary>
        public virtual async Task<bool> IsEnabled_FCFE()
        {
            if (!BypassOnOff)
            {
                try
                {
                    return (SelecteDeviceEndpoints[0].GetFeature(FeatureId) is IFeatureToggleableAsync) && await ((IFeatureToggleableAsync)SelecteDeviceEndpoints[0].GetFeature(FeatureId)).IsEnabled();
                }

                catch (FeatureCallFailedException e)
                {
                    Logger.Info($"IsEnabled_FCFE exception {e}");
                    throw e;
                }
                catch (NotSupportedException e)
                {
                    Logger.Info($"GetValue NotSupportedException {FeatureId} {e}");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Switches the feature on or off on each selected endpoint and skips any endpoint whose
        /// feature is not IFeatureToggleableAsync. The calls run one after another in list order,
        /// and each is awaited before the next starts.
        /// </summary>
        public virtual async Task SetEnabled(bool enabled)
        {
            if (!BypassOnOff)
            {
                // Lets only the first endpoint backed by a CDCDeviceRepository receive the call.
                // Later CDC-backed endpoints are skipped, while all the other endpoints receive
                // it. For endpoints [CDC A, other B, CDC C], the call reaches A and B only.
                bool hasCDCSet = false;
                try
                {
                    foreach (DeviceEndpoint deviceEndpoint in SelecteDeviceEndpoints)
                    {
                        IFeature feature = deviceEndpoint.GetFeature(FeatureId);
                        if (feature.DeviceRepository is CDCDeviceRepository)
                        {
                            if (hasCDCSet) { continue; }

                            // The flag is set before the toggleable test, so a CDC endpoint whose
                            // feature cannot be toggled still uses up the single CDC slot.
                            hasCDCSet = true;
                        }
                        if (deviceEndpoint.GetFeature(FeatureId) is IFeatureToggleableAsync)
                        {
                            await ((IFeatureToggleableAsync)deviceEndpoint.GetFeature(FeatureId)).SetEnabled(enabled);
                        }
                    }
                }
                catch (FeatureCallFailedException e)
                {
                    // The try wraps the whole loop, so a failure on one endpoint is logged and
                    // every later endpoint is left unchanged. The method then completes normally.
                    Logger.Info($"SetEnabled exception {e}");
                }
            }
        }

        /// <summary>
        /// Same walk as SetEnabled, but the failure is rethrown after logging. Endpoints before the
        /// failing one have already changed by then, and later ones have not.
        /// </summary>
        public virtual async Task SetEnabled_FCFE(bool enabled)
        {
            if (!BypassOnOff)
            {
                bool hasCDCSet = false;
                try
                {
                    foreach (DeviceEndpoint deviceEndpoint in SelecteDeviceEndpoints)
                    {
                        IFeature feature = deviceEndpoint.GetFeature(FeatureId);
                        if (feature.DeviceRepository is CDCDeviceRepository)
                        {
                            if (hasCDCSet) { continue; }

                            hasCDCSet = true;
                        }
                        if (deviceEndpoint.GetFeature(FeatureId) is IFeatureToggleableAsync)
                        {
                            await ((IFeatureToggleableAsync)deviceEndpoint.GetFeature(FeatureId)).SetEnabled(enabled);
                        }
                    }
                }
                catch (FeatureCallFailedException e)
                {
                    Logger.Info($"SetEnabled_FCFE exception {e}");
                    throw e;
                }
            }
        }

        /// <summary>
        /// Writes newValue for effectId to the selected endpoints, using the same
        /// one-CDC-repository rule as SetEnabled. Unlike the enable methods, it ignores BypassOnOff
        /// and does no type test; it casts every feature to IFeatureAsync. Only
        /// FeatureCallFailedException is caught, so a NotSupportedException from a device reaches
        /// the caller, unlike in GetValue.
        /// </summary>
        public virtual async Task SetValue<T>(T newValue, string effectId)
        {
            bool hasCDCSet = false;
            try
            {
                foreach (DeviceEndpoint deviceEndpoint in SelecteDeviceEndpoints)
                {
                    IFeature feature = deviceEndpoint.GetFeature(FeatureId);
                    if (feature.DeviceRepository is CDCDeviceRepository)
                    {
                        if (hasCDCSet) { continue; }

                        hasCDCSet = true;
                    }
                    await (deviceEndpoint.GetFeature(FeatureId) as IFeatureAsync).SetValue(newValue, effectId);
                }
            }
            catch (FeatureCallFailedException e)
            {
                Logger.Info($"SetValue exception {e}");
            }
        }

        /// <summary>
        /// Rethrowing form of SetValue. Endpoints written before the failure keep the new value.
        /// </summary>
        public virtual async Task SetValue_FCFE<T>(T newValue, string effectId)
        {
            bool hasCDCSet = false;
            try
            {
                foreach (DeviceEndpoint deviceEndpoint in SelecteDeviceEndpoints)
                {
                    IFeature feature = deviceEndpoint.GetFeature(FeatureId);
                    if (feature.DeviceRepository is CDCDeviceRepository)
                    {
                        if (hasCDCSet) { continue; }

                        hasCDCSet = true;
                    }
                    await (deviceEndpoint.GetFeature(FeatureId) as IFeatureAsync).SetValue(newValue, effectId);
                }
            }
            catch (FeatureCallFailedException e)
            {
                Logger.Info($"SetValue_FCFE exception {e}");
                throw e;
            }
        }

        /// <summary>
        /// Indexed form of SetValue: it passes index with effectId to each feature and applies the
        /// same CDC rule, and a failure is swallowed in the same way.
        /// </summary>
        public virtual async Task SetValue<T>(T newValue, string effectId, int index)
        {
            bool hasCDCSet = false;
            try
            {
                foreach (DeviceEndpoint deviceEndpoint in SelecteDeviceEndpoints)
                {
                    IFeature feature = deviceEndpoint.GetFeature(FeatureId);
                    if (feature.DeviceRepository is CDCDeviceRepository)
                    {
                        if (hasCDCSet) { continue; }

                        hasCDCSet = true;
                    }
                    await (deviceEndpoint.GetFeature(FeatureId) as IFeatureAsync).SetValue(newValue, effectId, index);
                }
            }
            catch (FeatureCallFailedException e)
            {
                Logger.Info($"SetValue exception {e}");
            }
        }

        /// <summary>
        /// Indexed form of SetValue_FCFE. A failure stops the walk and is rethrown after logging.
        /// </summary>
        public virtual async Task SetValue_FCFE<T>(T newValue, string effectId, int index)
        {
            bool hasCDCSet = false;
            try
            {
                foreach (DeviceEndpoint deviceEndpoint in SelecteDeviceEndpoints)
                {
                    IFeature feature = deviceEndpoint.GetFeature(FeatureId);
                    if (feature.DeviceRepository is CDCDeviceRepository)
                    {
                        if (hasCDCSet) { continue; }

                        hasCDCSet = true;
                    }
                    await (deviceEndpoint.GetFeature(FeatureId) as IFeatureAsync).SetValue(newValue, effectId, index);
                }
            }
            catch (FeatureCallFailedException e)
            {
                Logger.Info($"SetValue_FCFE exception {e}");
                throw e;
            }
        }

        /// <summary>
        /// Flips the feature on each toggleable endpoint, subject to BypassOnOff and the
        /// one-CDC-repository rule. No current state is read here; each feature's own Toggle
        /// decides its new value.
        /// </summary>
        public virtual async Task Toggle()
        {
            if (!BypassOnOff)
            {
                bool hasCDCSet = false;
                try
                {
                    foreach (DeviceEndpoint deviceEndpoint in SelecteDeviceEndpoints)
                    {
                        IFeature feature = deviceEndpoint.GetFeature(FeatureId);
                        if (feature.DeviceRepository is CDCDeviceRepository)
                        {
                            if (hasCDCSet) { continue; }

                            hasCDCSet = true;
                        }
                        if (deviceEndpoint.GetFeature(FeatureId) is IFeatureToggleableAsync)
                        {
                            await ((IFeatureToggleableAsync)deviceEndpoint.GetFeature(FeatureId)).Toggle();
                        }
                    }
                }
                catch (FeatureCallFailedException e)
                {
                    Logger.Info($"Toggle exception {e}");
                }
            }
        }
        /// <summary>
        /// Rethrowing form of Toggle: endpoints flipped before a failure stay flipped, and the
        /// exception reaches the caller.
        /// </summary>
        public virtual async Task Toggle_FCFE()
        {
            if (!BypassOnOff)
            {
                bool hasCDCSet = false;
                try
                {
                    foreach (DeviceEndpoint deviceEndpoint in SelecteDeviceEndpoints)
                    {
                        IFeature feature = deviceEndpoint.GetFeature(FeatureId);
                        if (feature.DeviceRepository is CDCDeviceRepository)
                        {
                            if (hasCDCSet) { continue; }

                            hasCDCSet = true;
                        }
                        if (deviceEndpoint.GetFeature(FeatureId) is IFeatureToggleableAsync)
                        {
                            await ((IFeatureToggleableAsync)deviceEndpoint.GetFeature(FeatureId)).Toggle();
                        }
                    }
                }
                catch (FeatureCallFailedException e)
                {
                    Logger.Info($"Toggle_FCFE exception {e}");
                    throw e;
                }
            }
        }
    }
}
