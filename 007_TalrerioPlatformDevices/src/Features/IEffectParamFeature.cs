using Talrerio.Platform.Devices.Selections;

namespace Talrerio.Platform.Devices.Features
{
    /// <summary>
    /// A feature that reports value changes of its effect parameters.
    /// </summary>
    public interface IEffectParamFeature
    {
        string FeatureId { get; }

        event EffectParameterValueChangedDelegate EffectParameterValueChangedHandler;
    }
}
