namespace Talrerio.Platform.Mixer
{
    public delegate void AGCChangedDelegate(bool isOn);

    /// <summary>
    /// An automatic gain control switch.
    /// </summary>
    public interface IAGC
    {
        event AGCChangedDelegate AGCChangedHandler;

        bool GetState();
        void SetState(bool agc);
    }
}
