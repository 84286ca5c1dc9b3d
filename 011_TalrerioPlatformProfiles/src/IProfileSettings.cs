/*
 * Covers one group of profile settings. As AudioProfileSettings shows, BuildFeatureList comes
 * first; bind, commit, retrieve and listen follow, and one change event is raised.
 */
using Talrerio.Platform.Devices.Models;

namespace Talrerio.Platform.Profiles
{
    public interface IProfileSettings
    {
        void SetDevice(Device device);
        void Commit();
        void Retrieve();
        void Listen(bool bListen);      // indicate listening on event handlers
        void BuildFeatureList(Device device);
        event ProfileSettingsChangedDelegate ProfileSettingsChangedHandler;
    }
}
