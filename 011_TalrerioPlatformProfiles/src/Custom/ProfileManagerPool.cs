using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Storage;

namespace Talrerio.Platform.Profiles
{
    /// <summary>
    /// Orders applied to a profile list after the base grouping sort.
    /// </summary>
    public static class SortingAlgorithms
    {
        public static readonly Action<List<IBaseProfile>> ReversedSortingAlgo = list => list.Reverse();
    }

    /// <summary>
    /// One CustomProfileManager of T per device name, built on first request.
    /// </summary>
    public class ProfileManagerPool<T> where T : IProfileSettings, new()
    {
        public static ProfileManagerPool<T> Instance { get; } = new ProfileManagerPool<T>();

        private readonly Dictionary<string, CustomProfileManager<T>> managers = new Dictionary<string, CustomProfileManager<T>>();

        public Task<ICustomProfileManager<T>> GetProfileManager(IDevice iDevice, Action<List<IBaseProfile>> sortingAlgo = null,
            IProductFolderLocator folderLocator = null, IFileIO fileIO = null)
        {
            // Only a device of the device layer can carry profiles.
            var device = iDevice as Device;
            if (device == null)
            {
                return Task.FromResult<ICustomProfileManager<T>>(null);
            }
            lock (managers)
            {
                if (!managers.TryGetValue(device.DeviceName, out var manager))
                {
                    manager = new CustomProfileManager<T>(device, folderLocator ?? ProductFolderLocatorFactory.GetFolderLocator(), fileIO ?? new FileIO(), sortingAlgo);
                    managers[device.DeviceName] = manager;
                }
                return Task.FromResult<ICustomProfileManager<T>>(manager);
            }
        }
    }
}
