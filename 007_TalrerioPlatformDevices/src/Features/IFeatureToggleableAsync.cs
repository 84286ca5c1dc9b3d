/*
 * Async toggle contract: each toggle member becomes task-returning and hides the matching
 * synchronous IFeatureToggleable member.
 */
using System.Threading.Tasks;

namespace Talrerio.Platform.Devices.Features
{
    public interface IFeatureToggleableAsync : IFeatureToggleable, IFeatureAsync
    {
        Task Enable();
        Task Disable();
        Task Toggle();
        Task<bool> IsEnabled();
        Task SetEnabled(bool enabled);
    }
}
