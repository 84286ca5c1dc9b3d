/*
 * Change-notification contract: IsInterested filters keys, OnPropertyValueChanged receives them,
 * and IsListening reports listening state.
 */
namespace Talrerio.Platform.Devices.Features
{
    public interface IDevicePropertyNotifiable
    {
        void OnPropertyValueChanged(IDeviceRepositoryKey key);
        bool IsInterested(IDeviceRepositoryKey key);
        bool IsListening();
    }
}
