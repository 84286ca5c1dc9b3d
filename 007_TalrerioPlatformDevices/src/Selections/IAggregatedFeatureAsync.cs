/*
 * Extends IAggregatedFeature with Task-returning forms of the enable, toggle and value operations,
 * each marked new to hide the synchronous member. Which form a call binds to depends on the
 * reference's static type.
 */
using System.Threading.Tasks;

namespace Talrerio.Platform.Devices.Selections
{
    /// <summary>
    /// An implementer must supply both forms, and since each pair differs only in return type, one
    /// of them must be implemented explicitly.
    /// </summary>
    public interface IAggregatedFeatureAsync : IAggregatedFeature
    {
        new Task<bool> IsEnabled();

        new Task<bool> IsEnabled_FCFE();

        new Task SetEnabled(bool enabled);

        new Task SetEnabled_FCFE(bool enabled);

        new Task Toggle();

        new Task Toggle_FCFE();

        new Task<T> GetValue<T>(string effectId);

        new Task<T> GetValue_FCFE<T>(string effectId);

        new Task<T> GetValue<T>(string effectId, int index);

        new Task<T> GetValue_FCFE<T>(string effectId, int index);

        new Task SetValue<T>(T newValue, string effectId);

        new Task SetValue_FCFE<T>(T newValue, string effectId);

        new Task SetValue<T>(T newValue, string effectId, int index);

        new Task SetValue_FCFE<T>(T newValue, string effectId, int index);
    }
}
