using System;
using System.Threading.Tasks;

namespace Talrerio.Platform.Devices.Features
{
    /// <summary>
    /// Task-based access to a feature's effect parameters by effect id.
    /// </summary>
    public interface IValueFeature : IEffectParamFeature, IDisposable
    {
        Task<T> GetValueAsync<T>(string effectId, bool isDryRun = false);

        Task SetValueAsync<T>(T value, string effectId, bool isDryRun = false);
    }
}
