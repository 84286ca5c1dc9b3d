/*
 * Builds aggregated feature objects over a device's audio endpoints and turns endpoint
 * notifications into one parameterless event. Each feature getter filters the device's endpoints,
 * by data flow, by whether they report the feature as Supported, or both, and wraps the ones left
 * in a feature type. An empty result gives null. GetUserSelections does the flow filtering for the
 * generic getters. The selection update methods store nothing and only raise
 * DeviceEndpointSelectionUpdatedHandler. Constructing an instance, including the lazily created
 * Instance, registers it with DeviceManager.Instance for notification callbacks.
 */
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.CoreAudio.Externals;
using Talrerio.Platform.CoreAudio.Interfaces;
using log4net;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Talrerio.Platform.Devices.Selections
{
    /// <summary>
    /// Carries no arguments, so subscribers learn only that something changed and must query the
    /// endpoints again.
    /// </summary>
    public delegate void DeviceEndpointSelectionUpdatedDelegate();
    public class DeviceEndpointSelectionService : IAggregatedFeatureGetter, IAggregatedFeatureGetterAsync, IMMNotificationClient
    {
        /// <summary>
        /// Logger is named after the declaring type, found through reflection.
        /// </summary>
        static private readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private static DeviceEndpointSelectionService _instance;
        public static DeviceEndpointSelectionService Instance
        {
            get
            {
                // The instance is created on first access, and its constructor registers it for
                // notifications at that moment.
                if (_instance == null)
                {
                    _instance = new DeviceEndpointSelectionService();
                }

                return _instance;
            }
        }

        /// <summary>
        /// Raised by both UpdateUserSelections overloads and by four notification callbacks;
        /// OnPropertyValueChanged does not raise it.
        /// </summary>
        public event DeviceEndpointSelectionUpdatedDelegate DeviceEndpointSelectionUpdatedHandler;

        public DeviceEndpointSelectionService()
        {
            // Each instance registers itself, including any made with new directly rather than
            // through Instance.
            DeviceManager.Instance.RegisterMMNotificationClient(this);
        }

        /// <summary>
        /// Takes endpoints from GetUserSelections and keeps those reporting featureId as Supported.
        /// It then picks a wrapper by an exact, case-sensitive match on featureId. For example,
        /// "ScoutFeatureId" on a device with two render endpoints, one supporting it, gives an
        /// AggregatedScoutFeature over that one endpoint. An id not listed falls through to a plain
        /// AggregatedFeature.
        /// </summary>
        public virtual AggregatedFeature GetAggregatedFeature(Device device, string featureId, EDataFlow dataFlow = EDataFlow.eRender)
        {
            if (device == null)
            {
                Logger.Error($"Device is null, return null.");
                return null;
            }

            List<DeviceEndpoint> selecteDeviceEndpoints = GetUserSelections(device, dataFlow);
            // The null-conditional covers GetUserSelections returning null, which happens for eAll
            // when the device has no endpoint list. Endpoints in any support state other than
            // Supported are dropped.
            selecteDeviceEndpoints = selecteDeviceEndpoints?.Where(ep => ep.IsFeatureSupported(featureId) == FeatureSupportState.Supported).ToList();
            // Null means either no endpoints for the flow or none supporting the feature; callers
            // cannot tell which.
            if (selecteDeviceEndpoints == null || selecteDeviceEndpoints.Count == 0)
            {
                return null;
            }

            // The literal is the receiver, so a null featureId compares false here instead of
            // throwing.
            if ("SVMFeatureId".Equals(featureId))
            {
                return new AggregatedSvmFeature(selecteDeviceEndpoints);
            }
            else if ("Reality3DFeatureId".Equals(featureId))
            {
                return new AggregatedReality3DFeature(selecteDeviceEndpoints);
            }
            else if ("CMSSSurroundFeatureId".Equals(featureId))
            {
                return new AggregatedCMSSFeature(selecteDeviceEndpoints);
            }
            else if ("DialogAdvantageFeatureId".Equals(featureId))
            {
                return new AggregatedDialogAdvantageFeature(selecteDeviceEndpoints);
            }
            else if ("VoicingEqFeatureId".Equals(featureId))
            {
                return new AggreatedVoicingEQFeature(selecteDeviceEndpoints);
            }
            else if ("DTSInteractiveFeatureId".Equals(featureId))
            {
                return new AggregatedDTSInteractiveFeature(selecteDeviceEndpoints);
            }
            else if ("ScoutFeatureId".Equals(featureId))
            {
                return new AggregatedScoutFeature(selecteDeviceEndpoints);
            }
            else if ("MasterOnOffFeatureId".Equals(featureId))
            {
                return new AggregatedSBXMasterFeature(selecteDeviceEndpoints);
            }
            else if ("AudioEnhancementFeatureId".Equals(featureId))
            {
                // Unlike the other branches, this one can still return null after the support
                // check passed.
                return GetAudioEnhancementFeature(selecteDeviceEndpoints);
            }

            return new AggregatedFeature(selecteDeviceEndpoints, featureId);
        }

        /// <summary>
        /// The aggregated feature for a device given through IDevice; null unless it is a Device.
        /// </summary>
        public virtual AggregatedFeature GetFeature(IDevice device, string featureId, EDataFlow dataFlow = EDataFlow.eRender)
        {
            // Null, or any IDevice that is not a Device, becomes null here and is logged as an
            // error by GetAggregatedFeature.
            return GetAggregatedFeature(device as Device, featureId, dataFlow);
        }

        /// <summary>
        /// Same filtering as GetAggregatedFeature, but with no per-feature wrappers: every
        /// supported id gets a generic AggregatedFeatureAsync.
        /// </summary>
        public virtual IAggregatedFeatureAsync GetAggregatedFeatureAsync(Device device, string featureId, EDataFlow dataFlow = EDataFlow.eRender)
        {
            if (device == null)
            {
                Logger.Error($"Device is null, return null.");
                return null;
            }

            List<DeviceEndpoint> selecteDeviceEndpoints = GetUserSelections(device, dataFlow);
            selecteDeviceEndpoints = selecteDeviceEndpoints?.Where(ep => ep.IsFeatureSupported(featureId) == FeatureSupportState.Supported).ToList();
            if (selecteDeviceEndpoints == null || selecteDeviceEndpoints.Count == 0)
            {
                return null;
            }

            return new AggregatedFeatureAsync(selecteDeviceEndpoints, featureId);
        }

        /// <summary>
        /// Same filtering as GetAggregatedFeature, always wrapped in the generic
        /// AggregatedEnumerableFeature.
        /// </summary>
        public virtual AggregatedEnumerableFeature GetAggregatedEnumerableFeature(Device device, string featureId, EDataFlow dataFlow = EDataFlow.eRender)
        {
            if (device == null)
            {
                Logger.Error($"Device is null, return null.");
                return null;
            }

            List<DeviceEndpoint> selecteDeviceEndpoints = GetUserSelections(device, dataFlow);
            selecteDeviceEndpoints = selecteDeviceEndpoints?.Where(ep => ep.IsFeatureSupported(featureId) == FeatureSupportState.Supported).ToList();
            if (selecteDeviceEndpoints == null || selecteDeviceEndpoints.Count == 0)
            {
                return null;
            }

            return new AggregatedEnumerableFeature(selecteDeviceEndpoints, featureId);
        }

        /// <summary>
        /// Skips GetUserSelections and the support check: it takes every render endpoint, and
        /// SoundCore endpoints of another flow are left out.
        /// </summary>
        public virtual AggregatedSpeakerConfigFeature GetAggregatedSpeakerConfigFeature(Device device)
        {
            if (device == null)
            {
                Logger.Error($"Device is null, return null.");
                return null;
            }

            if (device.DeviceEndpoints == null)
            {
                return null;
            }

            // FindAll returns a new list, so the feature does not share the device's own list.
            List<DeviceEndpoint> selecteDeviceEndpoints = device.DeviceEndpoints.FindAll(endpoint => endpoint.DataFlow == EDataFlow.eRender);
            if (selecteDeviceEndpoints.Count == 0)
            {
                return null;
            }
            return new AggregatedSpeakerConfigFeature(selecteDeviceEndpoints);
        }

        public virtual AggregatedSpeakerEqFeature GetAggregatedSpeakerEqFeature(Device device)
        {
            if (device == null)
            {
                Logger.Error($"Device is null, return null.");
                return null;
            }

            // The null-conditional and the ?? turn a missing endpoint list into an empty one. Only
            // render endpoints that report speaker EQ as Supported are kept.
            List<DeviceEndpoint> selecteDeviceEndpoints = device.DeviceEndpoints?.FindAll(
                ep => ep.IsFeatureSupported("SpeakerEqFeatureId") == FeatureSupportState.Supported && (ep.DataFlow == EDataFlow.eRender)).ToList() ?? new List<DeviceEndpoint>();
            if (selecteDeviceEndpoints.Count == 0)
            {
                return null;
            }

            return new AggregatedSpeakerEqFeature(selecteDeviceEndpoints);
        }

        public virtual AggregatedHeadphoneLoadFeature GetAggregatedHeadphoneLoadFeature(Device device)
        {
            if (device == null)
            {
                Logger.Error($"Device is null, return null.");
                return null;
            }

            List<DeviceEndpoint> selecteDeviceEndpoints = device.DeviceEndpoints?.FindAll(
                ep => ep.IsFeatureSupported("HeadphoneLoadFeatureId") == FeatureSupportState.Supported && (ep.DataFlow == EDataFlow.eRender)).ToList() ?? new List<DeviceEndpoint>();
            // The count is logged before the empty check, so a zero is logged as well.
            Logger.Info(string.Format("GetAggregatedHeadphoneLoadFeature, num support {0}.", selecteDeviceEndpoints.Count));
            if (selecteDeviceEndpoints.Count == 0)
            {
                return null;
            }

            return new AggregatedHeadphoneLoadFeature(selecteDeviceEndpoints);
        }

        public virtual AggregatedHeadphoneOutputFeature GetAggregatedHeadphoneOutputFeature(Device device)
        {
            if (device == null)
            {
                Logger.Error($"Device is null, return null.");
                return null;
            }

            List<DeviceEndpoint> selecteDeviceEndpoints = device.DeviceEndpoints?.FindAll(
                ep => ep.IsFeatureSupported("HeadphoneOutputFeatureId") == FeatureSupportState.Supported && (ep.DataFlow == EDataFlow.eRender)).ToList() ?? new List<DeviceEndpoint>();
            Logger.Info(string.Format("GetAggregatedHeadphoneOutputFeature, num support {0}.", selecteDeviceEndpoints.Count));
            if (selecteDeviceEndpoints.Count == 0)
            {
                return null;
            }

            return new AggregatedHeadphoneOutputFeature(selecteDeviceEndpoints);
        }

        public virtual AggregatedMultiplexInputFeature GetAggregatedMultiplexInputFeature(Device device)
        {
            if (device == null)
            {
                Logger.Error($"Device is null, return null.");
                return null;
            }

            List<DeviceEndpoint> selecteDeviceEndpoints = device.DeviceEndpoints?.FindAll(
                ep => ep.IsFeatureSupported("MultiplexInputFeatureId") == FeatureSupportState.Supported && ep.DataFlow == EDataFlow.eRender).ToList() ?? new List<DeviceEndpoint>();
            Logger.Info(string.Format("GetAggregatedMultiplexInputFeature, num support {0}.", selecteDeviceEndpoints.Count));
            if (selecteDeviceEndpoints.Count == 0)
            {
                return null;
            }

            return new AggregatedMultiplexInputFeature(selecteDeviceEndpoints);
        }

        public virtual AggregatedDACFilterFeature GetAggregatedDACFilterFeature(Device device)
        {
            if (device == null)
            {
                Logger.Error($"Device is null, return null.");
                return null;
            }

            List<DeviceEndpoint> selecteDeviceEndpoints = device.DeviceEndpoints?.FindAll(
                ep => ep.IsFeatureSupported("DACFilterFeatureId") == FeatureSupportState.Supported && (ep.DataFlow == EDataFlow.eRender)).ToList() ?? new List<DeviceEndpoint>();
            Logger.Info(string.Format("GetAggregatedDACFilterFeature, num support {0}.", selecteDeviceEndpoints.Count));
            if (selecteDeviceEndpoints.Count == 0)
            {
                return null;
            }

            return new AggregatedDACFilterFeature(selecteDeviceEndpoints);
        }

        public virtual AggregatedEncoderFeature GetAggregatedEncoderFeature(Device device)
        {
            if (device == null)
            {
                Logger.Error($"Device is null, return null.");
                return null;
            }

            // No endpoint filtering: any non-null device yields a feature built from the device
            // itself.
            return new AggregatedEncoderFeature(device);
        }

        public virtual AggregatedSPDIFSourceSelectFeature GetAggregatedSPDIFSourceSelectFeature(Device device)
        {
            if (device == null)
            {
                Logger.Error($"Device is null, return null.");
                return null;
            }

            // Like the encoder getter, it never returns null for a non-null device.
            return new AggregatedSPDIFSourceSelectFeature(device);
        }

        public virtual bool HasUserSelectedAllEndpoints()
        {
            // Always true, whatever the device state.
            return true;
        }

        public virtual bool HasUserSelectedAllEndpoints(EDataFlow dataFlow)
        {
            // Always true for every data flow.
            return true;
        }

        public virtual void UpdateUserSelections(Device device, List<DeviceEndpoint> endpoints)
        {
            // The endpoints argument is not stored, so later GetUserSelections results are
            // unchanged; this only notifies subscribers.
            DeviceEndpointSelectionUpdatedHandler?.Invoke();
        }

        public virtual void UpdateUserSelections(Device device, List<DeviceEndpoint> endpoints, EDataFlow dataFlow)
        {
            // Like the two-argument overload, it ignores its arguments and only raises the event.
            DeviceEndpointSelectionUpdatedHandler?.Invoke();
        }

        /// <summary>
        /// eAll returns the device's own list reference, unfiltered, and null if the device or its
        /// list is null. Any other flow returns a new list of matching endpoints plus every
        /// SoundCore endpoint whatever its flow. For example, eCapture over [render speaker,
        /// capture mic, SoundCore] gives [mic, SoundCore]. A null device or list then gives an
        /// empty list rather than null.
        /// </summary>
        public virtual List<DeviceEndpoint> GetUserSelections(Device device, EDataFlow dataFlow = EDataFlow.eRender)
        {
            if (dataFlow == EDataFlow.eAll)
            {
                return device?.DeviceEndpoints;
            }

            return device?.DeviceEndpoints?.FindAll(
                    endpoint => endpoint.DataFlow == dataFlow || endpoint.DeviceEndpointType == DeviceEndpointType.SoundCore
                    )
                   ?? new List<DeviceEndpoint>();
        }

        #region IMMNotificationClient
        public void OnDeviceStateChanged(string deviceId, uint newState)
        {
            // The device id and new state are ignored; subscribers get only the bare event.
            DeviceEndpointSelectionUpdatedHandler?.Invoke();
        }

        public void OnDeviceAdded(string deviceId)
        {
            // Additions are forwarded without the device id.
            DeviceEndpointSelectionUpdatedHandler?.Invoke();
        }

        public void OnDeviceRemoved(string deviceId)
        {
            // Removals are forwarded the same way, without the device id.
            DeviceEndpointSelectionUpdatedHandler?.Invoke();
        }

        public void OnDefaultDeviceChanged(EDataFlow dataFlow, ERole deviceRole, string defaultDeviceId)
        {
            // A default device change for any flow or role raises the event.
            DeviceEndpointSelectionUpdatedHandler?.Invoke();
        }

        /// <summary>
        /// Property value changes are not forwarded to subscribers.
        /// </summary>
        public void OnPropertyValueChanged(string deviceId, PROPERTYKEY propertyKey)
        {
        }
        #endregion

        /// <summary>
        /// Called with endpoints already filtered for support. It keeps only Headphone form-factor
        /// endpoints and returns a feature only when exactly one remains. Two headphone endpoints,
        /// or none, give null.
        /// </summary>
        private AggregatedFeature GetAudioEnhancementFeature(List<DeviceEndpoint> selecteDeviceEndpoints)
        {
            selecteDeviceEndpoints = selecteDeviceEndpoints.FindAll(e => e.EndpointFormFactor == EndpointFormFactor.Headphone);
            if (selecteDeviceEndpoints.Count == 1)
                return new AggregatedFeature(selecteDeviceEndpoints, "AudioEnhancementFeatureId");
            else
                return null;
        }
    }
}
