/*
 * Hands out sound core repository keys by name, delegating every request to the shared
 * SoundCoreDeviceConfigCenter table.
 */
using Talrerio.Platform.CoreAudio;

namespace Talrerio.Platform.Devices.Features.SoundCore
{
    public class SoundCoreDeviceRepoKeyFactory : IDeviceRepositoryKeyFactory
    {
        public static readonly SoundCoreDeviceRepoKeyFactory Instance = new SoundCoreDeviceRepoKeyFactory();

        protected SoundCoreDeviceRepoKeyFactory()
        {
        }

        /// <summary>
        /// The endpoint type and key type arguments are ignored. The result depends only on the
        /// name and is null for an unknown name.
        /// </summary>
        public virtual IDeviceRepositoryKey GetKey(string name, DeviceEndpointType deviceEndpointType = DeviceEndpointType.Apo, DeviceRepositoryKeyType deviceRepoKeyType = DeviceRepositoryKeyType.Feature)
        {
            return SoundCoreDeviceConfigCenter.Instance.GetKey(name);
        }
    }
}
