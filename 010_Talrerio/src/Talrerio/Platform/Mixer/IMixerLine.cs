namespace Talrerio.Platform.Mixer
{
    /// <summary>
    /// Raised with the master level and channel levels on the 0 to 100 scale of the line.
    /// </summary>
    public delegate void MixerChangedDelegate(float volume, bool mute, uint channels, float[] channelVolumes);

    /// <summary>
    /// One volume control: master level, mute and per-channel levels.
    /// </summary>
    public interface IMixerLine
    {
        event MixerChangedDelegate MixerChangedHandler;

        float GetLevel();
        void SetLevel(float level);
        bool GetMute();
        void SetMute(bool mute);
        uint GetChannelCount();
        float GetChannelLevel(uint channel);
        void SetChannelLevel(uint channel, float level);
    }
}
