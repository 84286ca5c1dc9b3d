
/*
 * Answers whether audio architecture nodes are supported, one node at a time or as a batch.
 */
namespace Talrerio.Platform.Devices.Features.Apo
{
    public interface IApoInfoWrapper
    {
        bool IsSupported(EfxNodeInfo.AUDIO_ARCH_NODE node);
        bool[] IsSupported(EfxNodeInfo.AUDIO_ARCH_NODE[] nodes);
    }
}
