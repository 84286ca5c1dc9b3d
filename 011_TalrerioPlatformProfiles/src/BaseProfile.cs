/*
 * Holds a profile's descriptive data and gives subclasses a base for device-specific behaviour.
 * The properties are virtual, and Listen, Commit, Retrieve and InitSpeakerFeature are empty hooks
 * here. SetDevice stores the device and then calls InitSpeakerFeature. The speaker helpers read
 * speakerFeature or outputModeFeature, which an override is expected to fill in, and they fall
 * back to None or Stereo values when those fields are null.
 */
using Talrerio.Platform.Devices.Features.SpeakerConfigs;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;
using log4net;
using System.Reflection;
using System.Threading;

namespace Talrerio.Platform.Profiles
{
    public class BaseProfile : IBaseProfile
    {
        /// <summary>
        /// Selects which feature field IsSpeakerAvailable checks.
        /// </summary>
        public enum SpeakerAcquireMethod
        {
            Default,
            MultiplexOutput
        }
        protected static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public virtual string Name { get; set; }
        public virtual long Order { get; set; }
        public virtual ProfileType Type { get; set; }
        public virtual string Id { get; set; }
        public virtual string FilePath { get; set; }
        public virtual string ImageSmall { get; set; }
        public virtual string ImageLarge { get; set; }
        public virtual string Product { get; set; }
        public virtual string CreatorName { get; set; }
        public virtual string CreatorProfession { get; set; }
        public virtual string DescriptionShort { get; set; }
        public virtual string DescriptionLong { get; set; }

        public virtual string Version { get; set; }

        public virtual SpeakerAcquireMethod SpeakerMethod { get; set; }

        public virtual event ProfileChangedDelegate ProfileFeatureChangedHandler;

        protected Device device;

        protected bool isListening = false;

        /// <summary>
        /// Starts with the same Stereo and uint.MaxValue pair that GetSpeakerConfig returns when no
        /// speaker feature is set.
        /// </summary>
        protected SpeakerConfig lastSpeakerConfig = new SpeakerConfig(SpeakerMode.Stereo, uint.MaxValue);
        protected internal SpeakerMode lastSpeakerMode = SpeakerMode.Stereo;
        protected AggregatedSpeakerConfigFeature speakerFeature;
        protected AggregatedFeature outputModeFeature;
        protected AggregatedHeadphoneOutputFeature headphoneOutputFeature;
        protected bool isHPLineOut = false;
        protected AggregatedFeature aggregatedSpeakerHRTFFeature;

        /// <summary>
        /// Ignores all three arguments and returns a new, empty BaseProfile. RevertProfile falls
        /// back to this call when NewProfile gives null.
        /// </summary>
        IBaseProfile IBaseProfile.FromJson(Device device, string filePath, bool valuesOnly)
        {
            //returns concrete class instance
            return new BaseProfile();
        }

        public virtual void Listen(bool bListen)
        {
        }

        public virtual void SetDevice(Device device)
        {
            // The device is stored before InitSpeakerFeature runs, so an override can use either
            // this.device or the parameter.
            this.device = device;
            InitSpeakerFeature(device);
        }

        public virtual void Commit()
        {
        }

        public virtual void Retrieve()
        {
        }

        protected virtual void InitSpeakerFeature(Device device)
        {
        }

        protected virtual SpeakerMode GetSpeakerMode()
        {
            // Returns None both when no feature is set and when the feature returns a null config.
            // By contrast, GetSpeakerConfig falls back to Stereo.
            SpeakerMode speakerMode = SpeakerMode.None;
            if (speakerFeature != null)
            {
                var config = speakerFeature.GetSpeakerConfig();
                speakerMode = config != null ? config.SpeakerMode : SpeakerMode.None;
            }
            return speakerMode;
        }

        protected SpeakerConfig GetSpeakerConfig()
        {
            // The Stereo fallback is used only when speakerFeature is null. Otherwise the
            // feature's result is returned as it is.
            if (speakerFeature != null)
            {
                return speakerFeature.GetSpeakerConfig();
            }
            else
            {
                return new SpeakerConfig(SpeakerMode.Stereo, uint.MaxValue);
            }
        }

        protected bool IsSpeakerAvailable()
        {
            // With MultiplexOutput only outputModeFeature counts, and any other method checks
            // speakerFeature.
            if (SpeakerMethod == SpeakerAcquireMethod.MultiplexOutput)
            {
                return outputModeFeature != null;
            }
            else
            {
                return speakerFeature != null;
            }
        }

        protected void WaitG6DeviceUpdate()
        {
            // Blocks the calling thread for 100 ms only when the device name equals this exact
            // literal. If SetDevice has not run yet, device is null and this throws
            // NullReferenceException.
            if (this.device.DeviceName == "G6")
            {
                Thread.Sleep(100);
            }
        }
    }
}
