/*
 * Integer mode get, set and count, each keyed by an effect id.
 */
namespace Talrerio.Platform.Devices.Features
{
    public interface IMode
    {
        int GetMode(string effectId);
        void SetMode(string effectId, int mode);
        int GetModeCount(string effectId);
    }
}
