using System.Collections.Generic;
using System.Threading.Tasks;

namespace Talrerio.Platform.Profiles
{
    /// <summary>
    /// Profiles whose settings are one T per profile, for feature groups that keep their own
    /// profiles.
    /// </summary>
    public interface ICustomProfileManager<T>
    {
        event ActiveProfileChangedDelegate ActiveProfileChangedHandler;
        string GetSelectedProfileId();
        List<IBaseProfile> GetProfileList();
        /// <summary>
        /// Without apply, the profile becomes current without being committed to the device.
        /// </summary>
        Task SelectProfileAsync(string id, bool apply = true);
        Task DeleteProfileAsync(string id);
        Task SaveAsNewProfileAsync(string name);
    }
}
