/*
 * Changed-property record exposing its repository key, effect parameter id, value and feature id.
 */
namespace Talrerio.Platform.Devices.Features
{
    public interface IPropertyChangedEvent
    {
        IDeviceRepositoryKey GetRepositoryKey();
        string GetEffectParameterId();
        object GetValue();
        string GetFeatureId();
    }
}
