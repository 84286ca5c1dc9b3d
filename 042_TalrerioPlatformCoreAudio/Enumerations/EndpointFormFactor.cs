namespace Talrerio.Platform.CoreAudio.Enumerations
{
    /// <summary>
    /// Value of PKEY_AudioEndpoint_FormFactor (mmdeviceapi.h EndpointFormFactor).
    /// </summary>
    public enum EndpointFormFactor
    {
        RemoteNetworkDevice,
        Speakers,
        LineLevel,
        Headphones,
        Microphone,
        Headset,
        Handset,
        UnknownDigitalPassthrough,
        SPDIF,
        DigitalAudioDisplayDevice,
        UnknownFormFactor,
        // Not a Windows value: the capture endpoint of a circular-buffer side data path.
        CircularBufferSideDataPath,
        // Not a Windows value: the capture endpoint of a wireless headset's receiver.
        Wireless,

        // Other names callers use for the same values.
        Unknown = UnknownFormFactor,
        Speaker = Speakers,
        eSpeakers = Speakers,
        Headphone = Headphones,
        eMicrophone = Microphone,
        eAttachedMicrophone = Microphone,
        eSPDIF = SPDIF
    }
}
