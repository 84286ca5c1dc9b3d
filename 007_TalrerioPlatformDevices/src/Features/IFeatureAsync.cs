/*
 * Async feature whose get and set overloads return tasks and hide the synchronous IFeature members
 * that have the same parameters.
 */
using System.Threading.Tasks;

namespace Talrerio.Platform.Devices.Features
{
    public interface IFeatureAsync : IFeature
    {
        Task<T> GetValue<T>(string effectId);
        Task<T> GetValue<T>(string effectId, int index);

        Task SetValue<T>(T newValue, string effectId);
        Task SetValue<T>(T newValue, string effectId, int index);
    }
}
