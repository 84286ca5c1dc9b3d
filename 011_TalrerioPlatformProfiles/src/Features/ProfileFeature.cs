/*
 * Base for profile features: binds one aggregated device feature by id and data flow, subscribes
 * to its events, and re-raises them as ProfileFeatureParamChangedHandler. A subclass copies values
 * with Retrieve and Commit and usually overrides the change handler to filter out notifications
 * that match its properties. The usual order is SetDevice, then Listen(true), then Retrieve or
 * Commit.
 */
using log4net;

using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;

namespace Talrerio.Platform.Profiles.Features
{
    public abstract class ProfileFeature : IProfileFeature
    {
        protected static readonly ILog Logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        protected IAggregatedFeatureGetter featureGetter;
        protected string featureId;
        protected EDataFlow flow;
        protected AggregatedFeature feature;
        protected bool bypassOnOff;
        protected Device device;

        /// <summary>
        /// Defaults to the selection service singleton; a different getter assigned through
        /// AggregatedFeatureGetter takes effect at the next SetDevice.
        /// </summary>
        public ProfileFeature(string featureId, EDataFlow flow) {
            featureGetter = DeviceEndpointSelectionService.Instance;
            this.featureId = featureId;
            this.flow = flow;
        }

        public IAggregatedFeatureGetter AggregatedFeatureGetter {
            set {
                featureGetter = value;
            }
        }

        public virtual void SetDevice(Device device) {
            this.device = device;

            // Remove Listener
            Listen(false);
            // Handlers were detached from the previous feature just above; listening is not
            // restored here, so callers needing events call Listen(true) afterwards.
            feature = featureGetter.GetAggregatedFeature(device, featureId, flow);

            if (null != feature) {
                // bypassOnOff is copied onto every newly fetched feature.
                feature.BypassOnOff = bypassOnOff;
            }
        }

        public virtual bool IsFeatureAvailable() {
            return (null != feature);
        }

        /// <summary>
        /// Both toggle and parameter events go to one handler; calling Listen(true) twice
        /// subscribes it twice.
        /// </summary>
        public virtual void Listen(bool bListen) {
            if (null != feature) {
                if (bListen) {
                    feature.FeatureToggledHandler += EffectParameterValueChangedHandler;
                    feature.EffectParameterValueChangedHanlder += EffectParameterValueChangedHandler;
                } 
                else {
                    feature.FeatureToggledHandler -= EffectParameterValueChangedHandler;
                    feature.EffectParameterValueChangedHanlder -= EffectParameterValueChangedHandler;
                }
            }
        }

        public virtual void EffectParameterValueChangedHandler(object parameters) {
            Logger.Debug("Profile.EffectParameterValueChangedHandler " + featureId);
            // Raised only when there are subscribers.
            ProfileFeatureParamChangedHandler?.Invoke();
        }

        public virtual void PropertyCopy(IProfileFeature obj) {
        }

        public abstract void Commit();
        public abstract void Retrieve();

        public virtual event ProfileFeatureParamChangedDelegate ProfileFeatureParamChangedHandler;
    }
}
