/*
 * Contract for a component that keeps announcing itself until stopped, plus a factory that builds
 * one from loose parameters.
 */
namespace Talrerio.Platform.Communication.Connection
{
    public interface IBroadCaster
    {
        void StartBroadCasting();
        bool IsBroadCasting();
        void StopBrodCasting();
    }

    public interface IBroadCasterFactory
    {
        IBroadCaster CreateBroadCaster(object[] parameters);
    }
}
