/*
 * Wraps one repository key as a strongly typed parameter whose type is fixed by the generic
 * argument, so no runtime type or range checks apply. The async subclass reaches the same key
 * through an IDeviceRepositoryAsync view of the repository passed to the base constructor.
 */
using System;
using System.Threading.Tasks;
using Talrerio.Platform.Devices.Models;

namespace Talrerio.Platform.Devices.Features.Effects
{
    public class ByValueEffectParameter<T> : DevicePropertySupportedCommonBase, IEffectParameter
    {
        public string EffectParameterId { get; set; }
        public IDeviceRepositoryKey RepoKey { get; }

        /// <summary>
        /// Set from the generic argument, so it always equals typeof(T).
        /// </summary>
        public Type ScalableType { get; } = typeof(T);

        public ByValueEffectParameter(DeviceEndpoint deviceEndpoint, IDeviceRepository deviceRepository, string effectParameterId,
            IDeviceRepositoryKey repositoryKey) : base(deviceEndpoint, deviceRepository)
        {
            this.EffectParameterId = effectParameterId;
            this.RepoKey = repositoryKey;
            InterestedKeys.Add(repositoryKey);
        }

        public override void Restore()
        {
        }

        public virtual T GetValue()
        {
            return DeviceRepository.GetValue<T>(RepoKey, DeviceRepositoryLocation.Talrerio);
        }

        public virtual void SetValue(T value)
        {
            DeviceRepository.SetValue(RepoKey, value, DeviceRepositoryLocation.Talrerio);
        }

    }

    public class ByValueEffectParameterAsync<T>:ByValueEffectParameter<T>
    {
        /// <summary>
        /// Hides the base DeviceRepository; it is assigned only when the supplied repository
        /// implements IDeviceRepositoryAsync and otherwise stays null.
        /// </summary>
        public IDeviceRepositoryAsync DeviceRepository { get; set; }
        public ByValueEffectParameterAsync(DeviceEndpoint deviceEndpoint, IDeviceRepository deviceRepository, string effectParameterId,
           IDeviceRepositoryKey repositoryKey):base(deviceEndpoint,deviceRepository,effectParameterId,repositoryKey)
        {
            if(base.DeviceRepository is IDeviceRepositoryAsync)
            {
                DeviceRepository = (IDeviceRepositoryAsync)base.DeviceRepository;
            }
        }
        /// <summary>
        /// Hides the synchronous GetValue and SetValue of the base class rather than overriding
        /// them; which pair runs depends on the static type of the reference.
        /// </summary>
        public virtual async Task<T> GetValue()
        {
            T result =await DeviceRepository.GetValue<T>(RepoKey, DeviceRepositoryLocation.Talrerio);
            return result;
        }
        public virtual async Task SetValue(T value)
        {
            await DeviceRepository.SetValue<T>(RepoKey, value, DeviceRepositoryLocation.Talrerio);
        }
    }

}
