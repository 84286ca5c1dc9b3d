/*
 * Adds awaitable toggle and effect-parameter methods on top of BasicToggleableFeature. Methods
 * named like the synchronous ones hide them, so a BasicToggleableFeature-typed reference still
 * reaches the synchronous versions. Toggle state goes through the async repository held in this
 * class's DeviceRepository property, effect-parameter calls go to an internal BasicFeatureAsync
 * helper, and Restore uses the synchronous repository. Every change event this feature raises is
 * re-raised as FeatureToggledHandler.
 */
using Talrerio.Platform.Devices.Features.Effects;
using System;
using System.Threading.Tasks;
using Talrerio.Platform.Devices.Selections;
using Talrerio.Platform.Devices.Models;

namespace Talrerio.Platform.Devices.Features
{
    public class BasicToggleableFeatureAsync : BasicToggleableFeature, IFeatureToggleableAsync, IValueToggleFeature
    {
        private BasicFeatureAsync basicFeatureAsync;

        /// <summary>
        /// Hides the base property. Inherited synchronous code keeps using the base repository, and
        /// assigning this property does not change it.
        /// </summary>
        public new IDeviceRepositoryAsync DeviceRepository { get; set; }

        public BasicToggleableFeatureAsync(DeviceEndpoint deviceEndpoint, IDeviceRepository deviceRepository, string featureId, IDeviceRepositoryKey enableKey, bool isEnabledDefault) : base(deviceEndpoint, deviceRepository, featureId, enableKey, isEnabledDefault)
        {
            // The helper shares this object's EffectParameters list, so parameters added with
            // AddEffectParameter are seen by the async GetValue/SetValue below. Its constructor
            // also registers it with the endpoint.
            basicFeatureAsync = new BasicFeatureAsync(deviceEndpoint, deviceRepository, featureId);
            // The list is shared by reference at construction, so replacing EffectParameters on
            // either object afterwards splits the two.
            basicFeatureAsync.EffectParameters = EffectParameters;
            // When the repository does not implement IDeviceRepositoryAsync, this property stays
            // null and the async Enable, Disable and IsEnabled cannot run. Restore and the
            // inherited synchronous methods are unaffected.
            if (base.DeviceRepository is IDeviceRepositoryAsync)
            {
                DeviceRepository = (IDeviceRepositoryAsync)base.DeviceRepository;
            }
            // A change of the enable key arrives as this feature's property change.
            DevicePropertyChangedEventHandler += e => FeatureToggledHandler?.Invoke(e);
        }

        public event FeatureToggledDelegate FeatureToggledHandler;

        /// <summary>
        /// IToggleFeature forms of the async IsEnabled and SetEnabled below.
        /// </summary>
        public virtual Task<bool> IsEnabledAsync(bool isDryRun = false) => IsEnabled();

        public virtual Task SetEnabledAsync(bool enabled, bool isDryRun = false) => SetEnabled(enabled);

        /// <summary>
        /// IValueFeature forms of the async GetValue and SetValue below.
        /// </summary>
        public virtual Task<T> GetValueAsync<T>(string effectId, bool isDryRun = false) => GetValue<T>(effectId);

        public virtual Task SetValueAsync<T>(T value, string effectId, bool isDryRun = false) => SetValue(value, effectId);

        /// <summary>
        /// The endpoint owns this feature and releases it with itself; a viewer's Dispose leaves
        /// it in place.
        /// </summary>
        public virtual void Dispose()
        {
        }

        #region IFeatureToggleableAsync Members   

        /// <summary>
        /// Disable and Enable return void in the base class. These same-signature versions write
        /// through the async repository and hide them.
        /// </summary>
        public virtual async Task Disable()
        {
            IDeviceRepositoryKey EnablePropertykey = GetEnablePropertykey();
            await DeviceRepository.SetValue<bool>(EnablePropertykey, false, DeviceRepositoryLocation.Talrerio);
        }

        public virtual async Task Enable()
        {
            IDeviceRepositoryKey EnablePropertykey = GetEnablePropertykey();
            await DeviceRepository.SetValue<bool>(EnablePropertykey, true, DeviceRepositoryLocation.Talrerio);
        }

        public virtual async Task<bool> IsEnabled()
        {
            IDeviceRepositoryKey enabledPk = GetEnablePropertykey();
            // Same fallback as the synchronous IsEnabled, except the failure is logged at debug
            // level and the default is written through the async repository.
            try
            {
                bool val = await DeviceRepository.GetValue<bool>(enabledPk, DeviceRepositoryLocation.Talrerio);
                return val;

            }
            catch (FeatureCallFailedException fcfe)
            {
                throw fcfe;
            }
            catch (Exception e)
            {
                Logger.Debug($"Exception occurred when trying to  determine whether key {enabledPk} is enabled or not", e);
                await DeviceRepository.SetValue<bool>(enabledPk, IsEnabledDefault, DeviceRepositoryLocation.Talrerio);
                return IsEnabledDefault;
            }
        }

        public async Task SetEnabled(bool enabled)
        {
            if (enabled)
            {
                await Enable();
            }
            else
            {
                await Disable();
            }
        }

        /// <summary>
        /// The read is awaited before the write, so a failed read toggles from IsEnabledDefault, as
        /// in the synchronous Toggle.
        /// </summary>
        public async Task Toggle()
        {
            bool prevEnabled = await IsEnabled();
            await SetEnabled(!prevEnabled);
        }

        #endregion
        /// <summary>
        /// base. selects the synchronous repository, since this class's DeviceRepository property
        /// is the async one and may be null.
        /// </summary>
        public override void Restore()
        {
            base.DeviceRepository.SetValue<bool>(this.EnableKey, this.IsEnabledDefault, DeviceRepositoryLocation.Talrerio);
        }

        #region IFeatureAsync Members



        /// <summary>
        /// All four methods forward to the helper. It throws EffectParameterNotSupportedException
        /// on gets and ignores sets when no async parameter of the right kind has the id.
        /// </summary>
        public virtual async Task<T> GetValue<T>(string effectId)
        {
            T val = await this.basicFeatureAsync.GetValue<T>(effectId);
            return val;
        }



        public virtual async Task<T> GetValue<T>(string effectId, int index)
        {
            T val = await this.basicFeatureAsync.GetValue<T>(effectId, index);
            return val;
        }



        public virtual async Task SetValue<T>(T newValue, string effectId)
        {
            await this.basicFeatureAsync.SetValue<T>(newValue, effectId);
        }



        public virtual async Task SetValue<T>(T newValue, string effectId, int index)
        {
            await this.basicFeatureAsync.SetValue<T>(newValue, effectId, index);
        }








        #endregion

    }
}
