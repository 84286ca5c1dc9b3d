/*
 * Effect parameter with a settable string id and a reported scalable type.
 */
namespace Talrerio.Platform.Devices.Features.Effects
{
    public interface IEffectParameter : IDevicePropertySupported
    {
        string EffectParameterId { get; set; }

        System.Type ScalableType { get; }
    }
}
