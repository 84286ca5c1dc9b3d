using System;
using System.Threading.Tasks;
using Talrerio.Platform.Devices.Selections;

namespace Talrerio.Platform.Devices.Features
{
    /// <summary>
    /// Task-based on/off feature as the view models see it. isDryRun is part of the callers'
    /// contract; they pass false, the device's normal path.
    /// </summary>
    public interface IToggleFeature : IDisposable
    {
        string FeatureId { get; }

        Task<bool> IsEnabledAsync(bool isDryRun = false);

        Task SetEnabledAsync(bool enabled, bool isDryRun = false);

        event FeatureToggledDelegate FeatureToggledHandler;
    }
}
