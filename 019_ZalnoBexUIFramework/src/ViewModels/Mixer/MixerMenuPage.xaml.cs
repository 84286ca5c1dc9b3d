using System;
using System.Runtime.InteropServices;
using System.Windows.Controls;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Mixer;
using Talrerio.Platform.Mixer.Library;
using ZalnoBex.UI.Framework.ViewModels.Mixer;
using static Talrerio.Platform.Mixer.MalcolmLegacy;

namespace ZalnoBex.UI.Framework.Views.Mixer
{
    /// <summary>
    /// The mixer panel of a device: one mixer line for each endpoint of the device's adapter, kept
    /// in step with volume and monitoring changes made outside the application.
    /// </summary>
    public partial class MixerMenuPage : UserControl
    {
        private readonly MalcolmControl malcolmControl;
        private readonly CTAudioMixerMgr mixerMgr;

        /// <summary>
        /// Kept in a field while registered, so the native side never calls a collected delegate.
        /// </summary>
        private readonly PFNCTREGISTERCONTROLCHANGEPROC controlChangeProc;

        public MixerMenuPage(MalcolmControl malCtrl, CTAudioLibrary audioLib, Device device)
        {
            InitializeComponent();
            malcolmControl = malCtrl;
            controlChangeProc = OnMonitoringControlChanged;
            mixerMgr = new CTAudioMixerMgr(audioLib, controlChangeProc, audioLib.CTAppGUID);
            mixerMgr.RegisterAudioMixerVolumeCallback((data, channels) => Dispatcher.BeginInvoke(new Action(() => mixerMgr.UpdateAudLibVolumeCallback(data))));
            mixerMgr.InitializeMixerControls(device.DeviceEndpoints[0].AdapterFriendlyName);
            foreach (MixerCtrlData ctrlData in mixerMgr.AudioMixerCtrlDataList)
            {
                panelMixer.Children.Add(ctrlData.MixerSlider);
            }

            Unloaded += (sender, e) => mixerMgr.UnregisterAllMixerCallback();
        }

        private CTAUDENDPOINTRESULT OnMonitoringControlChanged(IntPtr pCTRegisterControlChangeProcData, IntPtr lparamUserData)
        {
            CTMalLgcyLibrary.CTREGISTERCONTROLCHANGEPROC_DATA data = Marshal.PtrToStructure<CTMalLgcyLibrary.CTREGISTERCONTROLCHANGEPROC_DATA>(pCTRegisterControlChangeProcData);
            Dispatcher.BeginInvoke(new Action(() => mixerMgr.UpdateAudioMonitoringControl(data.lpcwszAudEndpointID, (CTPARTSUBTYPE)data.subtypePart, lparamUserData)));
            return CTAUDENDPOINTRESULT.AUDENDPOINTRESULT_SUCCESS;
        }
    }
}
