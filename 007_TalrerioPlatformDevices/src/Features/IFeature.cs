/*
 * Feature identified by FeatureId that holds effect parameters, which are added and looked up by
 * id. It reads and writes their values generically, optionally at an index. SetValue takes the new
 * value first and the id second.
 */
using Talrerio.Platform.Devices.Features.Effects;

namespace Talrerio.Platform.Devices.Features
{
    public interface IFeature : IDevicePropertySupported
    {
        string FeatureId { get; set; }

        void AddEffectParameter(IEffectParameter effectParameter);
        IEffectParameter GetEffectParameter(string effectParameterId);

        T GetValue<T>(string effectId);
        T GetValue<T>(string effectId, int index);

        void SetValue<T>(T newValue, string effectId);
        void SetValue<T>(T newValue, string effectId, int index);
    }
}
