/*
 * Defines an internal device-bound profile contract with commit, retrieve and a change event.
 */
using Talrerio.Platform.Devices.Models;

namespace Talrerio.Platform.Profiles.Features
{
    internal interface IProfile
    {
        void SetDevice(Device device);
        void Commit();
        void Retrieve();

        event ProfileFeatureChangedDelegate ProfileFeatureChangedHandler;
    }

    /// <summary>
    /// Passes no arguments, so subscribers learn only that something changed.
    /// </summary>
    public delegate void ProfileFeatureChangedDelegate();
}
