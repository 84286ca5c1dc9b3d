/*
 * Holds an endpoint ID, its slider control, a kind tag and four IntPtr handles. A default struct's
 * kind is MasterVolumeCtrl (0), not None (2).
 */
using System;

namespace ZalnoBex.UI.Framework.ViewModels.Mixer
{
    public struct MixerCtrlData
    {
        public string EndpointID;
        public Views.CTMixerControl MixerSlider;
        public MixerCtrlDataType CtrlDataType;

        public IntPtr CallbackHandle;
        public IntPtr MonitoringHandle;
        public IntPtr VolumeChangeHandle;
        public IntPtr MuteChangeHandle;
    }

    public enum MixerCtrlDataType
    {
        MasterVolumeCtrl,
        OutVolOfAudioInputCtrl,
        None,
    }
}
