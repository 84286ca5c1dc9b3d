using System;

namespace Talrerio.Platform.CoreAudio.Constants
{
    /// <summary>
    /// Format GUIDs (fmtid) of the Core Audio property keys (mmdeviceapi.h, functiondiscoverykeys_devpkey.h).
    /// </summary>
    public static class PropertyKeys
    {
        private static readonly Guid AudioEndpoint = new Guid("1da5d803-d492-4edd-8c23-e0c0ffee7f0e");

        public static readonly Guid PKEY_AudioEndpoint_FormFactor = AudioEndpoint;
        public static readonly Guid PKEY_AudioEndpoint_ControlPanelPageProvider = AudioEndpoint;
        public static readonly Guid PKEY_AudioEndpoint_Association = AudioEndpoint;
        public static readonly Guid PKEY_AudioEndpoint_PhysicalSpeakers = AudioEndpoint;
        public static readonly Guid PKEY_AudioEndpoint_GUID = AudioEndpoint;
        public static readonly Guid PKEY_AudioEndpoint_Disable_SysFx = AudioEndpoint;
        public static readonly Guid PKEY_AudioEndpoint_FullRangeSpeakers = AudioEndpoint;
        public static readonly Guid PKEY_AudioEndpoint_Supports_EventDriven_Mode = AudioEndpoint;
        public static readonly Guid PKEY_AudioEndpoint_JackSubType = AudioEndpoint;
        public static readonly Guid PKEY_AudioEngine_DeviceFormat = new Guid("f19f064d-082c-4e27-bc73-6882a1bb8e4c");
        public static readonly Guid PKEY_AudioEngine_OEMFormat = new Guid("e4870e26-3cc5-4cd2-ba46-ca0a9a70ed04");
        public static readonly Guid PKEY_DeviceInterface_FriendlyName = new Guid("026e516e-b814-414b-83cd-856d6fef4822");
    }
}
