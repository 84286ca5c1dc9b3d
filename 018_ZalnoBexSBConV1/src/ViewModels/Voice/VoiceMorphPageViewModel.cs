/*
 * Backs a voice-effect page for one device. It locates the capture-side voice effect feature,
 * lists its system presets under localized names, applies the chosen preset and mirrors the
 * feature's on/off state. It also runs a voice test that routes the microphone to playback. On
 * devices with hardware monitoring, the test unmutes the device's own input monitoring; otherwise
 * it starts software monitoring from the recording endpoint to a playback endpoint. The
 * constructor sets up the feature, the presets and the recording handles in that order. Endpoint
 * changes re-query the feature on the UI dispatcher, and ReleaseControl stops monitoring and
 * closes the native handles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Storage.Preset;
using Talrerio.Platform.Devices.Selections;
using ZalnoBex.UI.Framework.ViewModels;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight;
using System.Windows.Threading;
using ZalnoBex.MB.Utilities;
using System.Runtime.InteropServices;
using Talrerio.Platform.CoreAudio.Enumerations;

namespace ZalnoBex.SBConV1.ViewModels.Voice
{
    public class VoiceMorphPageViewModel : ProductPageViewModel
    {
        private bool isVoiceTesting;
        public bool HasVoiceMorphFeature { get; private set; }
        private List<IdNamePair> presetIdNamesForDisplay;
        private IdNamePair selectedVoiceFxPreset;
        private IPresetService presetService;
        private AggregatedFeature voiceFxFeature;
        private string sectionId = "VoiceFx";
        private bool isEnabled;

        /// <summary>
        /// Captured at construction, so it is the dispatcher of the thread that built the view
        /// model; OnSelectedEndpointsChanged runs its re-query on it.
        /// </summary>
        protected readonly Dispatcher mainThreadDispatcher = Dispatcher.CurrentDispatcher;

        public IdNamePair SelectedVoiceFxPreset
        {
            get { return selectedVoiceFxPreset; }
            set
            {
                if (selectedVoiceFxPreset != value)
                {
                    // A value not found in the current list is ignored, and no preset is applied.
                    int index = PresetIdNamesForDisplay.IndexOf(value);
                    if (index < 0)
                    {
                        return;
                    }

                    // Choosing a preset turns the effect on first when it is off, then applies the
                    // preset by id through the preset service.
                    if (!isEnabled)
                    {
                        voiceFxFeature?.SetEnabled(true);
                    }
                    presetService?.SetPreset(PresetIdNamesForDisplay[index].Id);

                    selectedVoiceFxPreset = value;
                    RaisePropertyChanged(() => SelectedVoiceFxPreset);
                }
            }
        }

        public List<IdNamePair> PresetIdNamesForDisplay
        {
            get
            {
                return presetIdNamesForDisplay;
            }
            set
            {
                presetIdNamesForDisplay = value;
                RaisePropertyChanged(() => PresetIdNamesForDisplay);
            }
        }

        public bool IsVoiceTesting
        {
            get { return isVoiceTesting; }
            set
            {
                if (isVoiceTesting != value)
                {
                    isVoiceTesting = value;

                    if (isVoiceTesting)
                    {
                        StartTest();
                    }
                    else
                    {
                        StopTest();
                    }
                }

                // The start or stop runs only on a real change, but this notification is raised
                // every time. StartTest and StopTest may reset isVoiceTesting through
                // UpdateTestButtonStatus, and this publishes the state they left.
                RaisePropertyChanged(() => IsVoiceTesting);
            }
        }
        
        public bool IsEnabled
        {
            get { return isEnabled; }
            // No equality check: every assignment is pushed to the feature, even an unchanged
            // value.
            set
            {
                    isEnabled = value;
                    voiceFxFeature?.SetEnabled(isEnabled);
                    RaisePropertyChanged(() => IsEnabled);
            }
        }

        public virtual RelayCommand ClickToEnableCommand { get; set; }

        /// <summary>
        /// Order matters here. The preset service must exist before the list is read from it, and
        /// the list must be filled before InitializeCurrentPreset looks up the current id. The
        /// preset service is set up even when the feature is missing, in which case its Feature is
        /// null.
        /// </summary>
        public VoiceMorphPageViewModel(Device device)
            : base(device)
        {
            var selectionService = DeviceEndpointSelectionService.Instance;
            voiceFxFeature = selectionService.GetAggregatedFeature(device, "VoiceFxFeatureId", EDataFlow.EDataFlow_capture);

            IsPageAvailable = (voiceFxFeature != null);

            HasVoiceMorphFeature = IsPageAvailable;
            InitializePresetService(voiceFxFeature);
            InitializePresetList();
            InitializeCurrentPreset();

            GetFeatureStateAndSubscribeToggleEvent();

            #region recording device control
            InitializeRecordingControls();
            UpdateRecordingControls();
            #endregion
        }
        /// <summary>
        /// Reads the state into the field without notifying; OnSelectedEndpointsChanged
        /// unsubscribes from the old feature before calling this again, so the handler is not
        /// attached twice.
        /// </summary>
        private void GetFeatureStateAndSubscribeToggleEvent()
        {
            if (voiceFxFeature != null)
            {
                isEnabled = voiceFxFeature.IsEnabled();
                voiceFxFeature.FeatureToggledHandler += OnFeatureToggled;
            }
        }
        /// <summary>
        /// Keeps isEnabled in step with toggles made outside this page and refreshes the binding.
        /// </summary>
        private void OnFeatureToggled(object paras)
        {
            isEnabled = voiceFxFeature.IsEnabled();
            RaisePropertyChanged(() => IsEnabled);
        }
        /// <summary>
        /// Leaving the page's grid stops a running voice test.
        /// </summary>
        private void OnLostFocus(RoutedEventArgs e)
        {
            if (e.Source is Grid)
            {
                IsVoiceTesting = false;
            }
        }

        /// <summary>
        /// Presets are loaded from a file under the application path, in a folder named after the
        /// device. Later preset changes update the selection through OnPresetChanged, and list
        /// changes rebuild the list.
        /// </summary>
        private void InitializePresetService(IAggregatedFeature feature)
        {
            presetService = PresetServicePool.Instance.GetPresetService(device, this.sectionId);
            presetService.ConfigType = Constants.DefaultPresetConfigType;
            presetService.Feature = feature;
            presetService.LoadPresets(Utility.GetAppDomainPath(
                Constants.DefaultPresetFilePathPrefix + "\\" + device.DeviceName + "\\" + Constants.DefaultPresetFileName));
            presetService.PresetChangedEventHandler += OnPresetChanged;
            presetService.PresetListChangedEventHandler += new PresetListChangedEvent(() => { InitializePresetList(); });
        }

        /// <summary>
        /// Writes the field, not the property, so the preset is not sent back to the service; ids
        /// not in the list are ignored.
        /// </summary>
        private void OnPresetChanged(object sender, PresetEventArgs e)
        {
            var value = GetPresetIndex(e.PresetId);
            if (value >= 0)
            {
                selectedVoiceFxPreset = PresetIdNamesForDisplay[value];
                RaisePropertyChanged(() => SelectedVoiceFxPreset);
            }
        }

        /// <summary>
        /// Only system presets are listed.
        /// </summary>
        private void InitializePresetList()
        {
            List<IdNamePair> presetIdNamePair = presetService?.GetPresets(PresetType.PresetType_System);
            PresetIdNamesForDisplay = GetPresetNames(presetIdNamePair);
        }

        /// <summary>
        /// Sets the field without notification; callers that need the UI refreshed raise the change
        /// themselves, as OnUILanguageChanged does.
        /// </summary>
        private void InitializeCurrentPreset()
        {
            var value = GetPresetIndex(presetService.CurrentPresetId);
            if (value >= 0)
            {
                selectedVoiceFxPreset = PresetIdNamesForDisplay[value];
            }
        }

        /// <summary>
        /// Returns -1 when the id is not in the displayed list, which callers treat as no match.
        /// </summary>
        private int GetPresetIndex(string presetId)
        {
            var presetIds = from c in PresetIdNamesForDisplay select c.Id;
            return presetIds.ToList().IndexOf(presetId);
        }

        /// <summary>
        /// GetPresetNames builds new pair objects, so the selection is re-resolved by id against
        /// the new list rather than kept as the old object.
        /// </summary>
        protected override void OnUILanguageChanged()
        {
            PresetIdNamesForDisplay = GetPresetNames(PresetIdNamesForDisplay);
            InitializeCurrentPreset();
            RaisePropertyChanged(() => SelectedVoiceFxPreset);
        }

        /// <summary>
        /// Stops software monitoring if it is running, then unregisters the mute callback and
        /// closes the hardware mute handle.
        /// </summary>
        public void ReleaseControl()
        {
            if (bIsInputMonitoring)
            {
                StartStopInputMonitoring(false);
            }

            CloseMicMonitoringHandle();
        }

        /// <summary>
        /// Each display name is the localized resource for the preset id, falling back to the id
        /// itself; the result holds new objects in the same order. A null input list throws at the
        /// foreach.
        /// </summary>
        private List<IdNamePair> GetPresetNames(List<IdNamePair> presetIdNamePair)
        {
            List<IdNamePair> targetList = new List<IdNamePair>();
            foreach (IdNamePair pair in presetIdNamePair)
            {
                IdNamePair targetPair = new IdNamePair();
                targetPair.Id = pair.Id;
                targetPair.Name = Utility.GetResourceString(pair.Id, "");
                if (string.IsNullOrEmpty(targetPair.Name))
                {
                    targetPair.Name = pair.Id;
                }
                targetList.Add(targetPair);
            }
            return targetList;
        }

        /// <summary>
        /// On the hardware path, stopping means muting the device's input monitoring (true = mute).
        /// </summary>
        private void StopTest()
        {
            if (bHWMicMonitoringSupported)
            {
                StartStopHWMonitoring(true);
            }
            else
            {
                if (bIsInputMonitoring)
                {
                    StartStopInputMonitoring(false);
                }
            }
        }

        /// <summary>
        /// The software path needs the recording endpoint id found by InitializeRecordingControls;
        /// with none found, nothing starts.
        /// </summary>
        private void StartTest()
        {
            if (!isEnabled)
            {
                voiceFxFeature?.SetEnabled(true);
            }

            if (bHWMicMonitoringSupported)
            {
                StartStopHWMonitoring(false);
            }
            else
            {
                if (CurrentRecordingEndptID != "")
                {
                    StartStopInputMonitoring(true); //pass in record device ID
                }
            }
        }

        #region recording device control

        // Main input monitoring 
        private bool bIsInputMonitoring = false;
        /// <summary>
        /// True only for a device named "Avenger" whose hardware mute handle opened; otherwise the
        /// voice test uses software input monitoring.
        /// </summary>
        private bool bHWMicMonitoringSupported = false;
        private string CurrentRecordingEndptID = "";

        /// <summary>
        /// The control-change callback ignores events whose context guid equals this one.
        /// </summary>
        Guid guidHWInputMonitoring = Guid.NewGuid();
        /// <summary>
        /// Opened in InitializeRecordingControls and closed in CloseMicMonitoringHandle;
        /// IntPtr.Zero means not open.
        /// </summary>
        IntPtr HWInputMonitoringMuteHandle = IntPtr.Zero;

        IntPtr OutputMuteOfAudioInputEndpointChangeHandle = IntPtr.Zero;

        /// <summary>
        /// Non-zero while software monitoring runs; StartMonitorAudioInputEndpoint refuses to start
        /// again until StopMonitorAudioInputEndpoint clears it.
        /// </summary>
        IntPtr MonitorHandle = IntPtr.Zero;

        /// <summary>
        /// bMute true silences hardware monitoring and false opens it; each call uses a fresh
        /// event-context guid, and the result is only logged.
        /// </summary>
        private void StartStopHWMonitoring(bool bMute)
        {
            Guid guidEventContext = Guid.NewGuid();
            if (MalcolmLegacy.CSCTSetMuteForTheOutputVolumeOfAudioInputEndpoint(HWInputMonitoringMuteHandle, bMute, ref guidEventContext)
                == MalcolmLegacy.CTAUDENDPOINTRESULT.CT_RESULT_SUCCEED)
            {
                Util.PrintDebug("****** StartStopHWMonitoring() succeeded");
            }

            else
            {
                Util.PrintDebug("****** StartStopHWMonitoring() failed");
            }
        }

        /// <summary>
        /// Prefers the device's endpoint that is also the system default for the flow; failing
        /// that, it takes the device's first endpoint of that flow. It returns null when the device
        /// has no endpoints, when none match, or when the system has no default for the flow, even
        /// if the device has matching endpoints.
        /// </summary>
        private Talrerio.Platform.Devices.Models.DeviceEndpoint FindEndpoint(EDataFlow flow)
        {
            Talrerio.Platform.Devices.Models.DeviceEndpoint defaultCapturePoint = null;   // Return value
            Talrerio.Platform.Devices.Models.DeviceEndpoint PriorityEndpoint;  // Endpoint to be taken if found: default endpoint -> Any endpoint with the desired dataflow

            if (device.DeviceEndpoints == null || device.DeviceEndpoints.Count == 0)
            {
                return null;
            }


            // Get the system's default dataflow endpoint 
            Talrerio.Platform.Devices.Models.DeviceEndpoint defaultEndpoint = Talrerio.Platform.Devices.Models.DeviceManager.Instance.GetDefaultEndpoint(flow);

            if (defaultEndpoint != null)
            {
                // Then check if current device contains the system's default endpoint
                if (device.DeviceEndpoints.Any(c => c.DeviceEndpointId == defaultEndpoint.DeviceEndpointId))
                {
                    PriorityEndpoint = device.DeviceEndpoints.First(c => c.DeviceEndpointId == defaultEndpoint.DeviceEndpointId);
                }
                else
                {
                    PriorityEndpoint = device.DeviceEndpoints.FirstOrDefault(c => c.DataFlow == flow);
                }

                defaultCapturePoint = PriorityEndpoint;
            }

            return defaultCapturePoint;
        }

        /// <summary>
        /// A disconnect releases monitoring and handles first. The re-query then runs synchronously
        /// on the UI dispatcher at DataBind priority. The toggle handler moves to the newly
        /// returned feature, and the preset service is pointed at it. A page event is raised only
        /// when availability actually changes.
        /// </summary>
        protected override void OnSelectedEndpointsChanged(DeviceEvent deviceEvent)
        {
            if (DeviceEventType.DeviceEndpointDisconnected == deviceEvent.EventType)
            {
                ReleaseControl();
            }
            mainThreadDispatcher.Invoke(() =>
            {
                var selectionService = DeviceEndpointSelectionService.Instance;
                if (voiceFxFeature != null)
                {
                    voiceFxFeature.FeatureToggledHandler -= OnFeatureToggled;
                }
                voiceFxFeature = selectionService.GetAggregatedFeature(device, "VoiceFxFeatureId", EDataFlow.EDataFlow_capture);
                GetFeatureStateAndSubscribeToggleEvent();
                presetService.Feature = voiceFxFeature;

                bool isPageAvailable = (voiceFxFeature != null);

                HasVoiceMorphFeature = isPageAvailable;
                if (this.IsPageAvailable != isPageAvailable)
                {
                    IsPageAvailable = isPageAvailable;
                    var eventType = (isPageAvailable) ? 
                        ProductPageViewModelEventType.PAGE_AVAILABLE : ProductPageViewModelEventType.PAGE_UNAVAILABLE;
                    ProductPageViewModelEventOccurred(this, new ProductPageViewModelEvent(eventType, "resVoiceMorphUpperCase"));
                }
                
                RaisePropertyChanged(() => HasVoiceMorphFeature);
            }, DispatcherPriority.DataBind);

        }

        /// <summary>
        /// Without a capture endpoint, this returns early and leaves CurrentRecordingEndptID empty,
        /// so StartTest cannot start software monitoring. A failed open leaves the handle zero,
        /// which rules out hardware monitoring. On the hardware path the mute-change callback is
        /// registered; otherwise the test button is shown as off.
        /// </summary>
        private void InitializeRecordingControls()
        {
            Talrerio.Platform.Devices.Models.DeviceEndpoint endpoint = FindEndpoint(EDataFlow.EDataFlow_capture);
            if (endpoint == null)   // Malcolm disconnected
            {
                return;
            }
            CurrentRecordingEndptID = endpoint.DeviceEndpointId;  
            
            if (MalcolmLegacy.CSCTOpenMuteForTheOutputVolumeOfAudioInputEndpoint(CurrentRecordingEndptID, ref HWInputMonitoringMuteHandle) != MalcolmLegacy.CTAUDENDPOINTRESULT.CT_RESULT_SUCCEED)
            {
                HWInputMonitoringMuteHandle = IntPtr.Zero;
            }

            bHWMicMonitoringSupported = device.DeviceName == "Avenger" && HWInputMonitoringMuteHandle != IntPtr.Zero;

            if (bHWMicMonitoringSupported)
            {
                OutputVolumeOfAudioInputEndpointControlChangeCallbackProc = OnOutputVolumeOfAudioInputEndpointControlChangeCallback;
                MalcolmLegacy.CSCTRegisterControlChangeCallback(
                    CurrentRecordingEndptID,
                    MalcolmLegacy.CTPARTSUBTYPE.CT_PART_SUBTYPE_MUTE,
                    OutputVolumeOfAudioInputEndpointControlChangeCallbackProc,
                    0,
                    ref OutputMuteOfAudioInputEndpointChangeHandle);
            }
            else
            {
                UpdateTestButtonStatus(true);
            }
        }

        /// <summary>
        /// The callback is unregistered before the mute handle is closed. Each handle is cleared
        /// only on success, so a failed release is tried again on the next call.
        /// </summary>
        private void CloseMicMonitoringHandle()
        {
            // Uninstall outputmute of the recording device
            if (OutputMuteOfAudioInputEndpointChangeHandle != IntPtr.Zero)
            {
                if (MalcolmLegacy.CSCTUnregisterControlChangeCallback(OutputMuteOfAudioInputEndpointChangeHandle)
                    == MalcolmLegacy.CTAUDENDPOINTRESULT.CT_RESULT_SUCCEED)
                {
                    OutputMuteOfAudioInputEndpointChangeHandle = IntPtr.Zero;
                }
            }

            // cleanup local resource
            // Close the volume and mute endpoint of the recording device
            if (HWInputMonitoringMuteHandle != IntPtr.Zero)
            {
                if (MalcolmLegacy.CSCTCloseMuteForTheOutputVolumeOfAudioInputEndpoint(HWInputMonitoringMuteHandle)
                    == MalcolmLegacy.CTAUDENDPOINTRESULT.CT_RESULT_SUCCEED)
                {
                    HWInputMonitoringMuteHandle = IntPtr.Zero;
                }
            }
        }

        private MalcolmLegacy.PFNCTREGISTERCONTROLCHANGEPROC OutputVolumeOfAudioInputEndpointControlChangeCallbackProc;   // Read listen mute control of audio input. The delegate shall be declared as a member 
                                                            // or at least remain referenced "by C# code" to prevent GC
        private MalcolmLegacy.CTAUDENDPOINTRESULT OnOutputVolumeOfAudioInputEndpointControlChangeCallback(
            IntPtr pCTRegisterControlChangeProcData, IntPtr lparamUserData)
        {
            MalcolmLegacy.CTREGISTERCONTROLCHANGEPROC_DATA pProcData = new MalcolmLegacy.CTREGISTERCONTROLCHANGEPROC_DATA();
            pProcData = (MalcolmLegacy.CTREGISTERCONTROLCHANGEPROC_DATA)Marshal.PtrToStructure(
                        pCTRegisterControlChangeProcData, typeof(MalcolmLegacy.CTREGISTERCONTROLCHANGEPROC_DATA));

            // Only mute changes not tagged with guidHWInputMonitoring are handled, and they are
            // posted to the application's UI dispatcher without waiting; the native caller gets 0
            // back either way.
            if (pProcData.guidEventContext != guidHWInputMonitoring && pProcData.subtypePart == MalcolmLegacy.CTPARTSUBTYPE.CT_PART_SUBTYPE_MUTE)
            {
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                    new OutputVolumeOfAudioInputEndpointControlChangeCallbackFunction(
                        this.HandleOutputVolumeOfAudioInputEndpointControlChangeCallback), pProcData.subtypePart);
            }

            return 0;

        }

        delegate void OutputVolumeOfAudioInputEndpointControlChangeCallbackFunction(MalcolmLegacy.CTPARTSUBTYPE APARTSUBTYPE);

        /// <summary>
        /// Runs on the UI thread and re-reads the hardware mute, so the test button follows mute
        /// changes the device reports.
        /// </summary>
        private void HandleOutputVolumeOfAudioInputEndpointControlChangeCallback(MalcolmLegacy.CTPARTSUBTYPE APARTSUBTYPE)
        {
            if (APARTSUBTYPE == MalcolmLegacy.CTPARTSUBTYPE.CT_PART_SUBTYPE_MUTE)
            {
                UpdateRecordingControls();
            }

        }

        /// <summary>
        /// Starting routes the recording endpoint to a playback endpoint. When the device's render
        /// endpoint has an empty id, the system default multimedia render endpoint is used instead
        /// and released after its id is copied. Hardware monitoring is muted for the test and
        /// restored if starting fails or when monitoring stops.
        /// </summary>
        private void StartStopInputMonitoring(bool AStart)
        {
            if (AStart)      // Turn on input monitoring
            {
                Talrerio.Platform.Devices.Models.DeviceEndpoint endpoint = FindEndpoint(EDataFlow.EDataFlow_render);
                if (endpoint == null)   // Malcolm disconnected
                {
                    return;
                }
                string CurrentPlaybackEndptID = endpoint.DeviceEndpointId;
                if (string.IsNullOrEmpty(CurrentPlaybackEndptID))
                {
                    MalcolmLegacy.CTAUDENDPOINT DefaultPlaybackEndpoint = new MalcolmLegacy.CTAUDENDPOINT();
                    DefaultPlaybackEndpoint.dwSize = (uint)Marshal.SizeOf(DefaultPlaybackEndpoint);

                    if (MalcolmLegacy.CSCTGetDefaultAudioEndpointEx(MalcolmLegacy.CTAUDENDPOINTDATAFLOW.CT_AUDENDPOINTFLOW_RENDER,
                        MalcolmLegacy.CTAUDENDPOINTROLE.CT_AUDENDPOINTROLE_MULTIMEDIA,
                        0x04000000u, ref DefaultPlaybackEndpoint)
                        == MalcolmLegacy.CTAUDENDPOINTRESULT.CT_RESULT_SUCCEED)
                    {
                        CurrentPlaybackEndptID = DefaultPlaybackEndpoint.lpwszID;
                        MalcolmLegacy.CSCTReleaseAudioEndpoint(ref DefaultPlaybackEndpoint);
                    }
                }

                TurnOffEffectForMicrophoneTest(true);
                if (StartMonitorAudioInputEndpoint(CurrentPlaybackEndptID, CurrentRecordingEndptID, 1.0f))
                {
                    bIsInputMonitoring = true;
                }
                else
                {
                    TurnOffEffectForMicrophoneTest(false);
                }
            }
            else  // Turn off input monitoring
            {
                bIsInputMonitoring = false;
                StopMonitorAudioInputEndpoint();
                TurnOffEffectForMicrophoneTest(false);
            }

            // Reached on every path except the missing-render-endpoint return, so the button
            // follows whether monitoring actually runs.
            UpdateTestButtonStatus(!bIsInputMonitoring);
        }

        /// <summary>
        /// bMute true shows the test as off. The field is written directly, so the IsVoiceTesting
        /// setter does not start or stop anything again.
        /// </summary>
        private void UpdateTestButtonStatus(bool bMute)
        {
            isVoiceTesting = !bMute;
            RaisePropertyChanged(() => IsVoiceTesting);
        }

        /// <summary>
        /// Records whether hardware input monitoring was on when a test began, so the restore only
        /// unmutes what the test muted.
        /// </summary>
        private bool IsHWInputMonitoringEnable = false;

        private void TurnOffEffectForMicrophoneTest(bool AMicTestStart)
        {
            TempTurnOffInputMonitoring(AMicTestStart);
        }

        private void TempTurnOffInputMonitoring(bool AMicTestStart)
        {
            TurnOffHardwareInputMonitoring(AMicTestStart);
            TurnOffProprietryInputMonitoring(AMicTestStart);
        }

        private void TurnOffProprietryInputMonitoring(bool AMicTestStart)
        {
        }

        /// <summary>
        /// On start, it reads the hardware mute and mutes only if it was off; a missing handle or a
        /// failed read records it as off. On stop, it unmutes only if recorded as on, clearing the
        /// record first so a second stop does nothing.
        /// </summary>
        private void TurnOffHardwareInputMonitoring(bool AMicTestStart)
        {
            Guid guidEventContext = Guid.NewGuid();
            if (AMicTestStart)
            {
                if (HWInputMonitoringMuteHandle != IntPtr.Zero)
                {
                    Util.PrintDebug("Check hardware input monitoring");
                    // Save the current state.
                    bool bMute = false;
                    if (MalcolmLegacy.CSCTGetMuteForTheOutputVolumeOfAudioInputEndpoint(HWInputMonitoringMuteHandle, ref bMute) == MalcolmLegacy.CTAUDENDPOINTRESULT.CT_RESULT_SUCCEED)
                    {
                        IsHWInputMonitoringEnable = !bMute;
                        // Turn off only if the input monitoring is turned on.
                        if (IsHWInputMonitoringEnable)
                        {
                            MalcolmLegacy.CSCTSetMuteForTheOutputVolumeOfAudioInputEndpoint(HWInputMonitoringMuteHandle, true, ref guidEventContext);
                        }
                    }
                    else
                    {
                        IsHWInputMonitoringEnable = false;
                    }
                }
                else
                {
                    IsHWInputMonitoringEnable = false;
                }
            }
            else
            {
                // Restore the previous state.
                if (HWInputMonitoringMuteHandle != IntPtr.Zero && IsHWInputMonitoringEnable)
                {
                    IsHWInputMonitoringEnable = false;
                    MalcolmLegacy.CSCTSetMuteForTheOutputVolumeOfAudioInputEndpoint(HWInputMonitoringMuteHandle, false, ref guidEventContext);
                }

            }
        }

        /// <summary>
        /// With hardware monitoring, an unmuted input shows the test as running. A failed read
        /// turns off hardware support, so later StartTest and StopTest take the software path.
        /// </summary>
        private void UpdateRecordingControls()
        {
            if (bHWMicMonitoringSupported && HWInputMonitoringMuteHandle != IntPtr.Zero)
            {
                bool bMute = false;
                if (MalcolmLegacy.CSCTGetMuteForTheOutputVolumeOfAudioInputEndpoint(HWInputMonitoringMuteHandle, ref bMute) == MalcolmLegacy.CTAUDENDPOINTRESULT.CT_RESULT_SUCCEED)
                {
                    UpdateTestButtonStatus(bMute);
                }
                else
                    bHWMicMonitoringSupported = false;
            }
        }

        /// <summary>
        /// Returns false without calling the library when monitoring is already running;
        /// MonitorHandle is passed by ref for the library to fill, and the result is true only on
        /// CT_RESULT_SUCCEED.
        /// </summary>
        public bool StartMonitorAudioInputEndpoint(string APlaybackEndpointID, string ARecordingEndpointID, float AOutputVolume)
        {
            if (MonitorHandle != IntPtr.Zero)
                return false;
            MalcolmLegacy.CTAUDENCODING AudEncoding = new MalcolmLegacy.CTAUDENCODING();
            AudEncoding.dwSize = (uint)Marshal.SizeOf(AudEncoding);
            AudEncoding.guidCTAudEncoding = new Guid(MalcolmLegacy.CTAUDENCODING_Default);


            return MalcolmLegacy.CSCTStartMonitorAudioInputEndpointEx2(
                ARecordingEndpointID, APlaybackEndpointID, 0xFFFFFFFF, 0xFFFFFFFF,
                MalcolmLegacy.CTAUDOUTPUTMONITORINGFLAG.CT_AUDOUTPUTMONITORINGFLAG_DEFAULT, AudEncoding, IntPtr.Zero, AOutputVolume, ref MonitorHandle)
                == MalcolmLegacy.CTAUDENDPOINTRESULT.CT_RESULT_SUCCEED;
        }

        /// <summary>
        /// Does nothing when no monitor is running; clearing the handle lets the next start
        /// proceed.
        /// </summary>
        public void StopMonitorAudioInputEndpoint()
        {
            if (MonitorHandle != IntPtr.Zero)
            {
                MalcolmLegacy.CSCTStopMonitorAudioInputEndpoint(MonitorHandle);
                MonitorHandle = IntPtr.Zero;
            }
        }

        #endregion
    }
}
