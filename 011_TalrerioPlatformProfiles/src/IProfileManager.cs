/*
 * Manages the collection of profiles for a device. It enumerates and lists them, reads or sets the
 * active profile by id, and saves, replaces, reverts, deletes and edits stored profiles, with an
 * optional default profile id to fall back on. It also checks an incoming profile before import
 * and returns the result as an ImportProfileStatusCode.
 */
using System.Collections.Generic;
using Talrerio.Platform.Devices.Models;

namespace Talrerio.Platform.Profiles
{
    public interface IProfileManager
    {
        void EnumProfileList();
        List<IBaseProfile> GetProfileList();
        IBaseProfile GetActiveProfile();
        string GetActiveProfileId();
        void SetActiveProfileId(string Id, bool onlySetCurrentProfile);
        void SetDefaultProfile(string defaultProfileId);
        void Restore();
        void SetDevice(Device device);
        IBaseProfile SaveNewProfile(string name, string imageSmall, string imageLarge, IBaseProfile profile);
        void DeleteProfile(string Id, string defaultProfileId = null);
        void UpdateProfileInfo(string id, string imageSmall, string imageLarge, string name, string descriptionShort, string descriptionLong);
        void ReplaceExistProfile(IBaseProfile newProfile);
        void RevertProfile(string Id, bool isOnlyRevert);
        void SaveProfile(IBaseProfile profile);
        ImportProfileStatusCode CheckImportProfile(IBaseProfile newProfile);
    }
}
