namespace Talrerio.Platform.Devices.Models
{
    /// <summary>
    /// Plays a microphone back so the user hears it; StopTest ends it.
    /// </summary>
    public interface IVoiceTest
    {
        void StartTest(IDeviceInformation microphone);
        void StopTest();
    }
}
