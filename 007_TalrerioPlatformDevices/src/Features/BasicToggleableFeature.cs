/*
 * Enable, Disable and SetEnabled write the state, IsEnabled reads it with a fallback to
 * IsEnabledDefault, Toggle is a read followed by a write, and Restore writes the default back. The
 * constructor adds the enable key to InterestedKeys, so endpoint notifications for that key reach
 * OnPropertyValueChanged.
 */
using Talrerio.Platform.Devices.Features.Effects;
using System;
using System.Reflection;
using Talrerio.Platform.Devices.Models;

namespace Talrerio.Platform.Devices.Features
{
    /// <summary>
    /// On/off state kept as a bool under EnableKey in the Talrerio repository location.
    /// </summary>
    public class BasicToggleableFeature : BasicFeature, IFeatureToggleable
    {

        /// <summary>
        /// GetCurrentMethod runs in this class's static initializer, so subclasses sharing this
        /// logger log under BasicToggleableFeature's name.
        /// </summary>
        protected static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Use this key to store feature something.
        /// </summary>
        public IDeviceRepositoryKey EnableKey { get; set; }

        /// <summary>
        /// when something goes wrong when getting this key from device & driver, this default value will be used.
        /// </summary>
        public bool IsEnabledDefault { get; set; }

        public BasicToggleableFeature(DeviceEndpoint deviceEndpoint, IDeviceRepository deviceRepository, string featureId, IDeviceRepositoryKey enableKey, bool isEnabledDefault) : base(deviceEndpoint, deviceRepository, featureId)
        {
            EnableKey = enableKey;
            IsEnabledDefault = isEnabledDefault;
            InterestedKeys.Add(enableKey); // init the interested key is must for feature to get notified.
        }

        public virtual void Enable()
        {
            IDeviceRepositoryKey EnablePropertykey = GetEnablePropertykey();

            DeviceRepository.SetValue<bool>(EnablePropertykey, true, DeviceRepositoryLocation.Talrerio);
        }

        public virtual void Disable()
        {
            IDeviceRepositoryKey EnablePropertykey = GetEnablePropertykey();

            DeviceRepository.SetValue<bool>(EnablePropertykey, false, DeviceRepositoryLocation.Talrerio);
        }

        public virtual bool IsEnabled()
        {
            IDeviceRepositoryKey EnablePropertykey = GetEnablePropertykey();
            // FeatureCallFailedException is passed on unchanged. Any other exception writes
            // IsEnabledDefault back to the key and returns it, and if that write also throws, its
            // exception leaves the method.
            try
            {
                bool value = DeviceRepository.GetValue<bool>(EnablePropertykey, DeviceRepositoryLocation.Talrerio);
                return value;

            }catch (FeatureCallFailedException fcfe) {
                throw fcfe;
            }catch (Exception e)
            {
                Console.WriteLine("Exception occurred when trying to  determine whether key {0} is enabled or not, exception is {1}", EnablePropertykey, e);
                DeviceRepository.SetValue<bool>(EnablePropertykey, IsEnabledDefault, DeviceRepositoryLocation.Talrerio);
                return IsEnabledDefault;
            }
        }

        public virtual void SetEnabled(bool enable)
        {
            if (enable)
            {
                Enable();
            }
            else
            {
                Disable();
            }
        }

        public virtual void Toggle()
        {
            // A failing read still toggles from the default. With IsEnabledDefault false,
            // IsEnabled writes and returns false, then SetEnabled(true) writes true.
            SetEnabled(!this.IsEnabled());
        }

        public virtual IDeviceRepositoryKey GetEnablePropertykey()
        {
            return this.EnableKey;
        }

        /// <summary>
        /// Writes EnableKey directly rather than through GetEnablePropertykey. It does not call the
        /// base Restore, so effect parameters and sub-features are not restored here.
        /// </summary>
        public override void Restore()
        {
            DeviceRepository.SetValue<bool>(this.EnableKey, this.IsEnabledDefault, DeviceRepositoryLocation.Talrerio);
        }

    }
}
