/*
 * Builds and keeps a list of mixer control records, each tying a slider control to an audio
 * endpoint and to the native callback handles registered for it. InitializeMixerControls first
 * releases every earlier registration, then lists the active endpoints of an adapter, sorts them
 * and creates a master volume control for each one; playback endpoints also get a monitoring title
 * and one monitoring control per handle that the native open call returns. Native volume and
 * monitoring change notifications flow back in through UpdateAudLibVolumeCallback and
 * UpdateAudioMonitoringControl, which write into the sliders while bUpdateUI is set so the slider
 * handlers do not send those values back out. User changes to sliders and mute buttons go the
 * other way, routed by control type to the matching native setter. The unregister methods must run
 * before records or handle collections are dropped, because the native library keeps each
 * registration until it is removed explicitly.
 */
namespace ZalnoBex.UI.Framework.ViewModels.Mixer
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using global::Talrerio.Platform.Mixer;
    using static global::Talrerio.Platform.Mixer.MalcolmLegacy;
    using global::ZalnoBex.UI.Framework.Utils;
    using global::ZalnoBex.UI.Framework.Views;

    /// <summary>
    /// CTAudioMixerMgr
    /// </summary>
    public class CTAudioMixerMgr
    {
        /// <summary>
        /// Audio library
        /// </summary>
        private CTAudioLibrary AudioLibrary;

        /// <summary>
        ///  When update the UI, self can't operate UI.
        /// </summary>
        private bool bUpdateUI;

        /// <summary>
        /// For Audio Library Callback
        /// </summary>
        private PFNCTREGISTERVOLUMEPROC MixerVolumeCallbackProc;

        /// <summary>
        /// Audio library event
        /// </summary>
        private event AudioLibAVolumeCallbackHandle AudioLibMixerVolumeCallback;

        /// <summary>
        ///For Monitoring Control
        /// </summary>
        private PFNCTREGISTERCONTROLCHANGEPROC MonitoringControlChangeCallbackProc;

        /// <summary>
        /// Slider GUID
        /// </summary>
        private Guid SliderGuid;

        /// <summary>
        /// List of CloseMonitoringControl handle variables
        /// </summary>
        private Dictionary<string, CTHANDLECOLLECTION> CTHandleCollectionList = new Dictionary<string, CTHANDLECOLLECTION>();

        /// <summary>
        /// List of Mixer Controls
        /// </summary>
        private List<MixerCtrlData> MixerCtrlDataList = new List<MixerCtrlData>();

        /// <summary>
        /// Initializes a new instance of the CTAudioMixerMgr class.
        /// </summary>
        public CTAudioMixerMgr(CTAudioLibrary AAudioLib, PFNCTREGISTERCONTROLCHANGEPROC AControlChangeCallbackProc, Guid ASliderGuid)
        {
            // The library supplies the playback endpoint ID used to order the playback controls,
            // the mic boost and AGC probes, and the application GUID passed to every native
            // setter.
            this.AudioLibrary = AAudioLib;
            // The delegate is created once and kept in a field, so every volume registration made
            // by InitializeMasterVolumeControl shares this one instance and it stays reachable for
            // as long as native code may call it.
            this.MixerVolumeCallbackProc = new PFNCTREGISTERVOLUMEPROC(this.MixerVolumeCallbackProcedure);
            // The caller's change callback is handed to every monitoring registration, with the
            // monitoring handle as user data; UpdateAudioMonitoringControl later finds the record
            // by comparing that same handle.
            this.MonitoringControlChangeCallbackProc = AControlChangeCallbackProc;
            this.SliderGuid = ASliderGuid;
        }

        /// <summary>
        /// Returns the live list itself, so callers see every record added or removed by the
        /// initialize, add and remove methods, including title records whose CtrlDataType is None.
        /// </summary>
        public List<MixerCtrlData> AudioMixerCtrlDataList
        {
            get
            {
                return this.MixerCtrlDataList;
            }
        }

        /// <summary>
        /// This function will called when the volume is changed
        /// </summary>
        /// <param name="CTRegisterVolumeProcData">CTRegisterVolumeProcData</param>
        /// <param name="lparamUserData">lparamUserData</param>
        /// <returns>CTAUDENDPOINTRESULT</returns>
        private CTAUDENDPOINTRESULT MixerVolumeCallbackProcedure(IntPtr CTRegisterVolumeProcData, int lparamUserData)
        {
            CTREGISTERVOLUMEPROC_DATA VolumeProcData = new CTREGISTERVOLUMEPROC_DATA();
            // The native pointer is read into a managed struct, which replaces the empty value
            // built on the line above.
            VolumeProcData = (CTREGISTERVOLUMEPROC_DATA)System.Runtime.InteropServices.Marshal.PtrToStructure(CTRegisterVolumeProcData, typeof(CTREGISTERVOLUMEPROC_DATA));
            // The array is sized from the channel count reported by the native data, so a stereo
            // endpoint with uiChannels of 2 yields a two element array.
            float[] ChannelsArray = new float[VolumeProcData.uiChannels];
            // Exactly uiChannels floats are copied from the native channel volume pointer; the
            // unsigned count is cast to int for Marshal.Copy.
            System.Runtime.InteropServices.Marshal.Copy(VolumeProcData.pflChannelVolumesArray, ChannelsArray, 0, (int)VolumeProcData.uiChannels);
            // The event is null when no handler has been registered, and the check keeps the
            // callback from throwing in that case.
            if (this.AudioLibMixerVolumeCallback != null)
            {
                // Handlers get both the raw struct, which carries the endpoint ID, master volume
                // and mute flag read by UpdateAudLibVolumeCallback, and the per-channel volumes.
                this.AudioLibMixerVolumeCallback(VolumeProcData, ChannelsArray);
            }

            // Success is returned whether or not any handler was subscribed.
            return CTAUDENDPOINTRESULT.AUDENDPOINTRESULT_SUCCESS;
        }

        /// <summary>
        /// Register Audiolib Mixer Volume callback.
        /// </summary>
        public void RegisterAudioMixerVolumeCallback(AudioLibAVolumeCallbackHandle AVolumeCallback)
        {
            // Handlers accumulate with +=, so registering the same handler twice makes it run
            // twice for each notification; this class offers no matching removal.
            this.AudioLibMixerVolumeCallback += AVolumeCallback;
        }

        /// <summary>
        /// The CSCT APIs can support multiple registrations of callbacks.
        /// So when you use these APIs, you need to explicitly unregister callbacks
        ///  before exiting process to make sure everything is cleaned up.
        ///  This function handles callback un-registration for volume and monitoring controls.
        /// </summary>
        /// <param name="ACtrlData">MixerCtrlData</param>
        public void UnregisterMixerCtrlCallback(MixerCtrlData ACtrlData)
        {
            // The handles to release depend on the record type: master volume records hold one
            // CallbackHandle, monitoring records hold separate volume and mute change handles, and
            // title records (type None) hold nothing and match neither branch.
            if (ACtrlData.CtrlDataType == MixerCtrlDataType.MasterVolumeCtrl)
            {
                // Unregister Volume callback
                if (CSCTUnregisterVolumeCallback(ACtrlData.CallbackHandle) != CTAUDENDPOINTRESULT.AUDENDPOINTRESULT_SUCCESS)
                {
                    // A failed unregister is only logged; the record is left unchanged and the
                    // caller goes on.
                    Util.PrintDebug("Error: Unregister Volume Callback Failed");
                }
            }
            else if (ACtrlData.CtrlDataType == MixerCtrlDataType.OutVolOfAudioInputCtrl)
            {
                // Unregister ControlChange callback for Volume
                if ((ACtrlData.VolumeChangeHandle != IntPtr.Zero) &&
                    (CSCTUnregisterMonitoringControlChangeCallback(ACtrlData.VolumeChangeHandle) != CTAUDENDPOINTRESULT.AUDENDPOINTRESULT_SUCCESS))
                {
                    // A zero handle marks a registration that failed when the control was built,
                    // and the && skips the native call for it, so only a nonzero handle that fails
                    // to unregister reaches this log.
                    Util.PrintDebug("Error: UnregisterControlChangeCallback for Volume");
                }

                // Unregister ControlChange callback for Mute
                if ((ACtrlData.MuteChangeHandle != IntPtr.Zero) &&
                    (CSCTUnregisterMonitoringControlChangeCallback(ACtrlData.MuteChangeHandle) != CTAUDENDPOINTRESULT.AUDENDPOINTRESULT_SUCCESS))
                {
                    // Same rule as the volume handle: a zero mute handle is skipped and only a
                    // failed unregister of a real handle is logged.
                    Util.PrintDebug("Error: UnregisterControlChangeCallback for Mute");
                }
            }
        }

        /// <summary>
        /// When the device is removed this would not work.
        /// It will show Error: audioclient uninitialized
        /// fFunction failed CloseController
        /// </summary>
        public void UnregisterCTHandleCollection(string AKey)
        {
            // An unknown key is ignored, so calling this for an endpoint that has no open
            // monitoring collection does nothing.
            if (this.CTHandleCollectionList.ContainsKey(AKey))
            {
                CTHANDLECOLLECTION CTHandleCollection = this.CTHandleCollectionList[AKey];
                // A collection equal to the default value was never filled by an open call, so the
                // native close is skipped for it.
                if (!CTHandleCollection.Equals(default(CTHANDLECOLLECTION)))
                {
                    // The collection is passed by ref so the native close can write back into the
                    // variable it releases.
                    CSCTCloseMonitoringControl(ref CTHandleCollection);
                    // The stored entry is replaced with an empty value before the key is removed
                    // just below.
                    this.CTHandleCollectionList[AKey] = new CTHANDLECOLLECTION();
                }

                // The key is removed whether or not a close was needed, so a later
                // InitializeInputMonitoringForEndpoint for this endpoint opens the controls again
                // instead of returning early.
                this.CTHandleCollectionList.Remove(AKey);
            }
        }

        /// <summary>
        /// Unregiste all of the registered mixer callback
        /// </summary>
        public void UnregisterAllMixerCallback()
        {
            // Callbacks are released for every record, but the records stay in MixerCtrlDataList;
            // InitializeMixerControls clears the list after calling this method.
            for (int i = 0; i < this.MixerCtrlDataList.Count; i++)
            {
                this.UnregisterMixerCtrlCallback(this.MixerCtrlDataList[i]);
            }

            // The keys are copied first because UnregisterCTHandleCollection removes entries, and
            // removing from a Dictionary while enumerating its Keys collection throws
            // InvalidOperationException.
            List<string> keys = new List<string>(this.CTHandleCollectionList.Keys);
            foreach (string strKey in keys)
            {
                this.UnregisterCTHandleCollection(strKey);
            }
        }

        /// <summary>
        /// EndpointComparisonFunction used to sort EndpointList
        /// </summary>
        private int EndpointComparisonFunction(CTAUDENDPOINT p1, CTAUDENDPOINT p2)
        {
            // Endpoints are ordered by type first and then by description, so two endpoints of the
            // same type described as "B" and "A" sort as "A", "B".
            if (p1.typeAudEndpoint == p2.typeAudEndpoint)
            {
                // string.CompareTo compares using the current culture.
                return p1.lpwszDesc.CompareTo(p2.lpwszDesc);
            }
            else
            {
                // Returns -1 or 1 from the type order alone and never 0 when the types differ.
                return (p1.typeAudEndpoint < p2.typeAudEndpoint) ? -1 : 1;
            }
        }

        /// <summary>
        /// Initializes the mixer controls.
        /// </summary>
        public void InitializeMixerControls(string AAdapterName)
        {
            // Set the Update source
            this.bUpdateUI = true;

            // Clear previously registered Callback and CSCT Handles
            this.UnregisterAllMixerCallback();

            // store audio endpoint info in list
            List<CTAUDENDPOINT> EndpointList = new List<CTAUDENDPOINT>();
            EndpointList.Clear();

            // Clear MixerControls
            this.MixerCtrlDataList.Clear();

            // bUpdateUI stays set for the whole rebuild, so if a new slider raises ValueChanged
            // while its first values are assigned, HandleSliderValueChanged ignores it; when the
            // endpoint query fails, the mixer list stays empty.
            if (MalcolmUtil.GetMalcolmEndpointList(AAdapterName, EndpointList, CTAUDENDPOINTSTATE.AUDENDPOINTSTATE_ACTIVE))
            {
                // Sorting here fixes the order inside each group the loops below produce.
                EndpointList.Sort(this.EndpointComparisonFunction);

                // Initialize the whole playback Master Volume Controls if there are some
                for (int i = 0; i < EndpointList.Count; i++)
                {
                    CTAUDENDPOINT Endpoint = EndpointList[i];
                    // The first pass looks for the render endpoint whose ID equals the library's
                    // playback endpoint, and the break means at most one control comes from this
                    // pass.
                    if ((Endpoint.dataflowAudEndpoint == CTAUDENDPOINTDATAFLOW.AUDENDPOINTDATAFLOW_RENDER) &&
                        (Endpoint.lpwszID == this.AudioLibrary.PlaybackEndpointID))
                    {
                        // Passing a null list means any monitoring controls are still recorded in
                        // MixerCtrlDataList but are not collected for a caller.
                        this.InitializeAudioControl(Endpoint, CTMixerControl.CTMixerControlType.CTMixerPlayback, null);
                        break;
                    }
                }

                // Initialize for Other playback devices Master Volume Controls
                for (int i = 0; i < EndpointList.Count; i++)
                {
                    CTAUDENDPOINT Endpoint = EndpointList[i];
                    // The second pass adds headphone render endpoints other than the playback
                    // endpoint.
                    if ((Endpoint.dataflowAudEndpoint == CTAUDENDPOINTDATAFLOW.AUDENDPOINTDATAFLOW_RENDER) &&
                        (Endpoint.typeAudEndpoint == CTAUDENDPOINTTYPE.AUDENDPOINTTYPE_HEADPHONE) &&
                        (Endpoint.lpwszID != this.AudioLibrary.PlaybackEndpointID))
                    {
                        this.InitializeAudioControl(Endpoint, CTMixerControl.CTMixerControlType.CTMixerPlayback, null);
                    }
                }

                for (int i = 0; i < EndpointList.Count; i++)
                {
                    CTAUDENDPOINT Endpoint = EndpointList[i];
                    // The third pass takes the remaining render endpoints, so the three passes
                    // cover every render endpoint once; for example a playback speaker, a
                    // headphone H and a line out L come out as speaker, H, L.
                    if ((Endpoint.dataflowAudEndpoint == CTAUDENDPOINTDATAFLOW.AUDENDPOINTDATAFLOW_RENDER) &&
                        (Endpoint.typeAudEndpoint != CTAUDENDPOINTTYPE.AUDENDPOINTTYPE_HEADPHONE) &&
                        (Endpoint.lpwszID != this.AudioLibrary.PlaybackEndpointID))
                    {
                        this.InitializeAudioControl(Endpoint, CTMixerControl.CTMixerControlType.CTMixerPlayback, null);
                    }
                }

                // Initialize for all capture devices
                for (int i = 0; i < EndpointList.Count; i++)
                {
                    // Recording Master Volume
                    CTAUDENDPOINT Endpoint = EndpointList[i];
                    // Capture endpoints become recording controls; InitializeAudioControl opens
                    // monitoring only for playback, so none is opened for these.
                    if ((Endpoint.dataflowAudEndpoint == CTAUDENDPOINTDATAFLOW.AUDENDPOINTDATAFLOW_CAPTURE))
                    {
                        this.InitializeAudioControl(Endpoint, CTMixerControl.CTMixerControlType.CTMixerRecording, null);
                    }
                }
            }

            // Reset the update source
            this.bUpdateUI = false;
        }

        /// <summary>
        /// Initialize for Input Monitoring.
        /// </summary>
        private void InitializeInputMonitoringForEndpoint(string AEndpointID, List<CTMixerControl> AMixerControlList)
        {
            if (AMixerControlList != null)
            {
                // The caller's list is cleared before the early return below, so an endpoint whose
                // monitoring is already open gives the caller an empty list.
                AMixerControlList.Clear();
            }

            // Do nothing if the control is already there
            if (this.CTHandleCollectionList.ContainsKey(AEndpointID))
            {
                // The dictionary key keeps a collection from being opened twice for one endpoint.
                return;
            }

            // 0 means "Open All" Hard/Software/KX
            UInt32 uiFlags = 0;
            CTHANDLECOLLECTION ahc = new CTHANDLECOLLECTION();
            // When the open fails nothing is stored, so a later call for the same endpoint tries
            // again.
            if (CSCTOpenMonitoringControl(AEndpointID, uiFlags, ref ahc) == CTAUDENDPOINTRESULT.AUDENDPOINTRESULT_SUCCESS)
            {
                // MalcolmRouter and all other clients must call CloseMonitoringControl() to release all controllers.
                IntPtr[] arrayCTHandles = new IntPtr[ahc.dwCount];
                // The handle count and array pointer come from the collection that the open call
                // filled; the collection itself is kept in CTHandleCollectionList after the loop,
                // for UnregisterCTHandleCollection to close.
                System.Runtime.InteropServices.Marshal.Copy(ahc.pHandleArray, arrayCTHandles, 0, (int)ahc.dwCount);

                // Add Monitoring Title if there are some monitoring controller handle
                if (arrayCTHandles.Length > 0)
                {
                    // The title is added only when at least one handle exists, so an endpoint with
                    // zero monitoring handles gets neither a title nor controls.
                    CTMixerControl titleControl = InitializeAudioMonitoringTitle(Utility.GetLocalizedValue<string>("resStrMonitoring"), AEndpointID, CTMixerControl.CTMixerControlType.CTMixerTitle);
                    if (AMixerControlList != null)
                    {
                        AMixerControlList.Add(titleControl);
                    }
                }

                // Initialize for Monitoring controller
                for (int i = 0; i < arrayCTHandles.Length; i++)
                {
                    // Add the monitoring controller to the mixer list
                    CTMixerControl monitoringControl = InitializeAudioMonitoringControl(arrayCTHandles[i], AEndpointID, CTMixerControl.CTMixerControlType.CTMixerOutVolOfAudioInput);
                    // Each handle from the collection gives one monitoring control, placed after
                    // the title in the caller's list.
                    if (AMixerControlList != null)
                    {
                        AMixerControlList.Add(monitoringControl);
                    }
                }

                // Add to the list for management
                this.CTHandleCollectionList.Add(AEndpointID, ahc);
            }
        }

        /// <summary>
        /// Add one monitoring title.
        /// </summary>
        private CTMixerControl InitializeAudioMonitoringTitle(string AMonitoringTitle, string AMonitoringEndpointID, CTMixerControl.CTMixerControlType AMixerControlType)
        {
            MixerCtrlData MixerCtrlData = new MixerCtrlData();
            MixerCtrlData.EndpointID = AMonitoringEndpointID;
            // Type None makes UnregisterMixerCtrlCallback skip this record, since no native
            // callback was registered for a title.
            MixerCtrlData.CtrlDataType = MixerCtrlDataType.None;
            MixerCtrlData.MixerSlider = new CTMixerControl();
            MixerCtrlData.MixerSlider.MixerControlType = AMixerControlType;
            MixerCtrlData.MixerSlider.MixerEndpointID = AMonitoringEndpointID;
            MixerCtrlData.MixerSlider.MixerTitle = AMonitoringTitle;
            // A title has no settings to open, so its settings flag is turned off.
            MixerCtrlData.MixerSlider.EnableMixerSettings = false;
            this.MixerCtrlDataList.Add(MixerCtrlData);

            return MixerCtrlData.MixerSlider;
        }

        /// <summary>
        /// Intialize one Moniotring CTMixerControl.
        /// </summary>
        private CTMixerControl InitializeAudioMonitoringControl(IntPtr AMonitoringHandle, string AMonitoringEndpointID, CTMixerControl.CTMixerControlType AMixerControlType)
        {
            string strConnectorName = string.Empty;
            // A record is created only when the connector name can be read; otherwise the method
            // returns null and no callbacks are registered for the handle.
            if (CSCTGetNameOfConnectorOfMonitoringControl(AMonitoringHandle, ref strConnectorName) == CTAUDENDPOINTRESULT.AUDENDPOINTRESULT_SUCCESS)
            {
                Util.PrintDebug("Audio monitoring for :" + strConnectorName);

                // Set Volume and Mute data
                MixerCtrlData MixerCtrlData = new MixerCtrlData();
                MixerCtrlData.EndpointID = AMonitoringEndpointID;
                MixerCtrlData.CtrlDataType = MixerCtrlDataType.OutVolOfAudioInputCtrl;
                // The handle is kept on the record for UpdateAudioMonitoringControl matching and
                // on the slider for the slider and mute handlers.
                MixerCtrlData.MonitoringHandle = AMonitoringHandle;
                MixerCtrlData.MixerSlider = new CTMixerControl();
                MixerCtrlData.MixerSlider.MixerControlType = AMixerControlType;
                MixerCtrlData.MixerSlider.MixerEndpointID = AMonitoringEndpointID;
                MixerCtrlData.MixerSlider.MonitoringHandle = AMonitoringHandle;
                MixerCtrlData.MixerSlider.MixerTitle = strConnectorName;
                // Handlers are attached before the volume and mute values are set, so any change
                // event raised by those writes reaches HandleSliderValueChanged.
                MixerCtrlData.MixerSlider.ValueChanged += this.HandleSliderValueChanged;
                MixerCtrlData.MixerSlider.MuteButtonClick += this.HandleMuteButtonClick;

                // Get Volume Value
                float MasterVolumeValue = 0;
                if (CSCTGetHighestVolumeLevelOfMonitoringControl(AMonitoringHandle, true, ref MasterVolumeValue) == CTAUDENDPOINTRESULT.AUDENDPOINTRESULT_SUCCESS)
                {
                    // When the level query fails the slider keeps its default volume.
                    MixerCtrlData.MixerSlider.MasterVolume = MasterVolumeValue;
                }

                // Get Mute value
                bool bMute = false;
                if (CSCTGetMuteOfMonitoringControl(AMonitoringHandle, ref bMute) == CTAUDENDPOINTRESULT.AUDENDPOINTRESULT_SUCCESS)
                {
                    MixerCtrlData.MixerSlider.IsMute = bMute;
                }

                // Register Volume level callback
                IntPtr VolumeChangeHandle = IntPtr.Zero;
                // The monitoring handle is passed as user data, so the change callback gets it
                // back and UpdateAudioMonitoringControl can find this record by it.
                if (CSCTRegisterMonitoringControlChangeCallback(AMonitoringHandle, CTPARTSUBTYPE.CT_SUBTYPE_VOLUME_LEVEL_CHANGE, this.MonitoringControlChangeCallbackProc, AMonitoringHandle, ref VolumeChangeHandle) == CTAUDENDPOINTRESULT.AUDENDPOINTRESULT_SUCCESS)
                {
                    MixerCtrlData.VolumeChangeHandle = VolumeChangeHandle;
                }
                else
                {
                    // A zero handle is stored on failure, and UnregisterMixerCtrlCallback skips
                    // zero handles.
                    MixerCtrlData.VolumeChangeHandle = IntPtr.Zero;
                }

                // Register Mute callback
                IntPtr MuteChangeHandle = IntPtr.Zero;
                if (CSCTRegisterMonitoringControlChangeCallback(AMonitoringHandle, CTPARTSUBTYPE.CT_SUBTYPE_MUTE_CHANGE, this.MonitoringControlChangeCallbackProc, AMonitoringHandle, ref MuteChangeHandle) == CTAUDENDPOINTRESULT.AUDENDPOINTRESULT_SUCCESS)
                {
                    // Volume and mute changes are registered separately, and each handle is
                    // released on its own when the record is unregistered.
                    MixerCtrlData.MuteChangeHandle = MuteChangeHandle;
                }
                else
                {
                    MixerCtrlData.MuteChangeHandle = IntPtr.Zero;
                }

                // Check Monitoring Settings support
                MixerCtrlData.MixerSlider.EnableMixerSettings = this.CheckEnableMonitoringSettings(AMonitoringHandle, MixerCtrlData.MixerSlider);

                // Add the slider to the list
                this.MixerCtrlDataList.Add(MixerCtrlData);

                // The slider is returned only after the record is in MixerCtrlDataList, so the
                // update and remove methods can find it.
                return MixerCtrlData.MixerSlider;
            }

            return null;
        }

        /// <summary>
        /// Check if Monitoring Settings are enabled.
        /// </summary>
        private bool CheckEnableMonitoringSettings(IntPtr AMonitoringHandle, CTMixerControl AMixerControl)
        {
            // The four features a monitoring control never offers are all marked not supported
            // before the balance check.
            AMixerControl.MixerListenToDevice = CTMixerControl.CTMixerListenToDeviceFlag.CTMixerNotSupported;
            AMixerControl.MixerMicBoost = CTMixerControl.CTMixerSupportFlag.CTMixerNotSupported;
            AMixerControl.MixerMicAGC = CTMixerControl.CTMixerSupportFlag.CTMixerNotSupported;
            AMixerControl.MixerDeviceRetask = CTMixerControl.CTMixerSupportFlag.CTMixerNotSupported;

            // Monitoring device No stereo Balance Control
            UInt32 uiChannelCount = 0;
            if (CSCTGetVolumeChannelCountOfMonitoringControl(AMonitoringHandle, ref uiChannelCount) == CTAUDENDPOINTRESULT.AUDENDPOINTRESULT_SUCCESS)
            {
                // Balance needs more than one channel: a count of 2 gives supported and a count of
                // 1 gives not supported.
                AMixerControl.MixerBalance = (uiChannelCount > 1) ? CTMixerControl.CTMixerSupportFlag.CTMixerSupported : CTMixerControl.CTMixerSupportFlag.CTMixerNotSupported;
            }
            else
            {
                // A failed channel count query is treated like a mono control.
                AMixerControl.MixerBalance = CTMixerControl.CTMixerSupportFlag.CTMixerNotSupported;
            }

            // The settings flag tracks balance alone, so for example a two channel monitoring
            // control returns true and a one channel control returns false.
            return AMixerControl.MixerBalance == CTMixerControl.CTMixerSupportFlag.CTMixerSupported;
        }

        /// <summary>
        /// Called when user is opened the Window.The User would like to see the current value.
        /// Update Monitoring Control change callback here.
        /// </summary>
        public void UpdateAudioMonitoringControl(string AEndpointID, CTPARTSUBTYPE APARTSUBTYPE, IntPtr lparamUserData)
        {
            // Find out the monitoring's CTMixerControl first, and then update it.
            for (int i = 0; i < this.MixerCtrlDataList.Count; i++)
            {
                MixerCtrlData MixerCtrlData = this.MixerCtrlDataList[i];
                // A record matches when both the endpoint ID and the monitoring handle equal what
                // the change callback delivered as user data.
                if ((MixerCtrlData.EndpointID == AEndpointID) && (MixerCtrlData.MonitoringHandle == lparamUserData))
                {
                    // bUpdateUI is set while the slider is written, so HandleSliderValueChanged
                    // ignores any change event and does not send the value back to the device.
                    this.bUpdateUI = true;

                    // Volume change callback procedure
                    if (APARTSUBTYPE == CTPARTSUBTYPE.CT_SUBTYPE_VOLUME_LEVEL_CHANGE)
                    {
                        float VolumeValue = 0;
                        // The current level is queried again from the handle instead of being
                        // taken from the notification.
                        if (CSCTGetHighestVolumeLevelOfMonitoringControl(MixerCtrlData.MonitoringHandle, true, ref VolumeValue) == CTAUDENDPOINTRESULT.AUDENDPOINTRESULT_SUCCESS)
                        {
                            MixerCtrlData.MixerSlider.MasterVolume = VolumeValue;
                        }
                    }
                    else if (APARTSUBTYPE == CTPARTSUBTYPE.CT_SUBTYPE_MUTE_CHANGE)
                    {
                        // Mute Toggle change callback procedure
                        bool Mute = false;
                        if (CSCTGetMuteOfMonitoringControl(MixerCtrlData.MonitoringHandle, ref Mute) == CTAUDENDPOINTRESULT.AUDENDPOINTRESULT_SUCCESS)
                        {
                            // Change the mute status
                            MixerCtrlData.MixerSlider.IsMute = Mute;
                        }
                    }

                    // The flag is cleared and the method returns after the first match; a subtype
                    // other than volume or mute changes nothing but still ends the search.
                    this.bUpdateUI = false;
                    return;
                }
            }
        }

        /// <summary>
        /// Update Individual Device Screen for Master Volume.
        /// Add Master Volume Mixer Control if it's not there
        /// </summary>
        public CTMixerControl AddMasterVolumeMixerControl(string AAudEndpointID, string ACurrentAdapterName, List<CTMixerControl> AMixerControlList)
        {
            CTMixerControl NewMixerControl = null;
            bool MasterVolumeExists = false;

            // Check if Master Volume exists
            for (int i = 0; i < this.MixerCtrlDataList.Count; i++)
            {
                // Only a master volume record for the endpoint counts; monitoring or title records
                // for the same endpoint do not stop a new master control from being created.
                if ((MixerCtrlDataList[i].EndpointID == AAudEndpointID) && (MixerCtrlDataList[i].CtrlDataType == MixerCtrlDataType.MasterVolumeCtrl))
                {
                    MasterVolumeExists = true;
                    break;
                }
            }

            // Create Control if Master Volume does not exists
            if (!MasterVolumeExists)
            {
                CTAUDENDPOINT AudEndpoint = new CTAUDENDPOINT();
                // dwSize is set to the marshalled size of the struct before the native query fills
                // it in.
                AudEndpoint.dwSize = (UInt32)System.Runtime.InteropServices.Marshal.SizeOf<CTAUDENDPOINT>(AudEndpoint);
                if (CSCTGetAudioEndpointInfoEx(AAudEndpointID, 0, ref AudEndpoint) == CTAUDENDPOINTRESULT.AUDENDPOINTRESULT_SUCCESS)
                {
                    // A control is built only for an endpoint on the current adapter, by friendly
                    // name, or one that MalcolmUtil reports as associated; otherwise null is
                    // returned.
                    if ((AudEndpoint.lpwszAudioAdapterFriendlyName == ACurrentAdapterName) || MalcolmUtil.CheckIfAssociatedDevice(AudEndpoint.lpwszID))
                    {
                        // Render endpoints become playback controls and any other data flow
                        // becomes a recording control, and the caller's list receives any
                        // monitoring controls.
                        NewMixerControl = this.InitializeAudioControl(AudEndpoint, (AudEndpoint.dataflowAudEndpoint == CTAUDENDPOINTDATAFLOW.AUDENDPOINTDATAFLOW_RENDER) ? CTMixerControl.CTMixerControlType.CTMixerPlayback : CTMixerControl.CTMixerControlType.CTMixerRecording, AMixerControlList);
                    }

                    // The endpoint info is released after each successful query, whether or not a
                    // control was built from it.
                    CSCTReleaseAudioEndpoint(ref AudEndpoint);
                }
            }

            // Null is returned when a master control already exists, when the query fails, when
            // the endpoint is filtered out, or when the volume callback cannot be registered.
            return NewMixerControl;
        }

        /// <summary>
        /// Remove Master Volume Mixer Control
        /// Remove Master Volume Mixer Control if it's there
        /// </summary>
        public void RemoveMasterVolumeMixerControl(string AAudEndpointID)
        {
            // Remove Master Volume
            for (int i = (this.MixerCtrlDataList.Count - 1); i >= 0; i--)
            {
                // Iterating from the end lets RemoveAt shift only entries already visited; every
                // record for the endpoint is removed, including master, title and monitoring
                // records.
                if (MixerCtrlDataList[i].EndpointID == AAudEndpointID)
                {
                    // Native callbacks are released before their record is dropped, since the
                    // record holds the only copy of the handles.
                    this.UnregisterMixerCtrlCallback(MixerCtrlDataList[i]);
                    // After the loop, UnregisterCTHandleCollection closes the endpoint's
                    // monitoring collection and removes it from the dictionary.
                    this.MixerCtrlDataList.RemoveAt(i);
                }
            }

            // Remove CSCT handle collections
            this.UnregisterCTHandleCollection(AAudEndpointID);
        }

        /// <summary>
        /// Intialize one CTMixerControl.
        /// </summary>
        private CTMixerControl InitializeAudioControl(CTAUDENDPOINT AudEndpoint, CTMixerControl.CTMixerControlType AMixerControlType, List<CTMixerControl> AMixerControlList)
        {
            // Initialize Master Volume
            CTMixerControl MasterCtrl = this.InitializeMasterVolumeControl(AudEndpoint, AMixerControlType);

            // Initialize Audio Input Monitoring
            if (AMixerControlType == CTMixerControl.CTMixerControlType.CTMixerPlayback)
            {
                // Monitoring is opened even when the master control above returned null, and the
                // returned value is still the master control.
                this.InitializeInputMonitoringForEndpoint(AudEndpoint.lpwszID, AMixerControlList);
            }

            return MasterCtrl;
        }

        /// <summary>
        /// Intialize one Master Volume CTMixerControl.
        /// </summary>
        private CTMixerControl InitializeMasterVolumeControl(CTAUDENDPOINT AudEndpoint, CTMixerControl.CTMixerControlType AMixerControlType)
        {
            MixerCtrlData MixerCtrlData = new MixerCtrlData();
            // The record is only added to the list if the volume callback registers; on failure it
            // is dropped.
            MixerCtrlData.EndpointID = AudEndpoint.lpwszID;

            // Register Volume callback
            IntPtr RegisterHandle = IntPtr.Zero;
            // User data is 0 for every endpoint, so the shared callback tells endpoints apart by
            // the endpoint ID in its data, which UpdateAudLibVolumeCallback matches.
            if (CSCTRegisterVolumeCallback(AudEndpoint.lpwszID, this.MixerVolumeCallbackProc, 0, ref RegisterHandle) == CTAUDENDPOINTRESULT.AUDENDPOINTRESULT_SUCCESS)
            {
                MixerCtrlData.CtrlDataType = MixerCtrlDataType.MasterVolumeCtrl;
                MixerCtrlData.CallbackHandle = RegisterHandle;
                MixerCtrlData.MixerSlider = new CTMixerControl();
                MixerCtrlData.MixerSlider.MixerControlType = AMixerControlType;
                MixerCtrlData.MixerSlider.MixerEndpointID = AudEndpoint.lpwszID;
                MixerCtrlData.MixerSlider.MixerTitle = AudEndpoint.lpwszDesc;
                MixerCtrlData.MixerSlider.MixerEndpointType = (int)AudEndpoint.typeAudEndpoint;
                MixerCtrlData.MixerSlider.ValueChanged += this.HandleSliderValueChanged;
                MixerCtrlData.MixerSlider.MuteButtonClick += this.HandleMuteButtonClick;

                // Master volume controls show a mute button; monitoring controls leave this
                // setting unchanged.
                MixerCtrlData.MixerSlider.ShowMuteButton = true;

                // Update the volume status
                float MasterVolumeValue = 0;
                if (CSCTGetMasterVolume(AudEndpoint.lpwszID, true, ref MasterVolumeValue) == CTAUDENDPOINTRESULT.AUDENDPOINTRESULT_SUCCESS)
                {
                    // When the master volume query fails the slider keeps its default volume; mute
                    // below follows the same rule.
                    MixerCtrlData.MixerSlider.MasterVolume = MasterVolumeValue;
                }

                // Update Mute status
                bool bMute = false;
                if (CSCTGetMute(AudEndpoint.lpwszID, ref bMute) == CTAUDENDPOINTRESULT.AUDENDPOINTRESULT_SUCCESS)
                {
                    MixerCtrlData.MixerSlider.IsMute = bMute;
                }

                // CheckEnableMixerSettings
                MixerCtrlData.MixerSlider.EnableMixerSettings = this.CheckEnableMixerSettings(AudEndpoint, MixerCtrlData.MixerSlider);

                // Add the slider to the list
                this.MixerCtrlDataList.Add(MixerCtrlData);

                // Only successfully registered records reach the list, so each master volume
                // record in it has a callback handle for UnregisterMixerCtrlCallback.
                return MixerCtrlData.MixerSlider;
            }

            // On failure the error is logged and null is returned; InitializeAudioControl still
            // opens monitoring for a playback endpoint.
            Util.PrintDebug("Error: Can not register Master Volume Callback for :" + AudEndpoint.lpwszID);

            return null;
        }

        /// <summary>
        /// Check if Mixer Settings are enabled.
        /// </summary>
        private bool CheckEnableMixerSettings(CTAUDENDPOINT AudEndpoint, CTMixerControl AMixerControl)
        {
            // Listen to this device is turned off for every endpoint that is not capture, and for
            // remote network devices.
            if ((AudEndpoint.dataflowAudEndpoint != CTAUDENDPOINTDATAFLOW.AUDENDPOINTDATAFLOW_CAPTURE) || (AudEndpoint.typeAudEndpoint == CTAUDENDPOINTTYPE.AUDENDPOINTTYPE_REMOTE_NETWORKDEVICE))
            {
                AMixerControl.MixerListenToDevice = CTMixerControl.CTMixerListenToDeviceFlag.CTMixerNotSupported;
            }

            // Mic boost and AGC stay possible only for microphone and line in endpoints.
            if ((AudEndpoint.typeAudEndpoint != CTAUDENDPOINTTYPE.AUDENDPOINTTYPE_MICROPHONE) &&
                (AudEndpoint.typeAudEndpoint != CTAUDENDPOINTTYPE.AUDENDPOINTTYPE_LINEIN_JACK))
            {
                AMixerControl.MixerMicBoost = CTMixerControl.CTMixerSupportFlag.CTMixerNotSupported;
                AMixerControl.MixerMicAGC = CTMixerControl.CTMixerSupportFlag.CTMixerNotSupported;
            }

            // Device retask is marked not supported here, before its check further down.
            AMixerControl.MixerDeviceRetask = CTMixerControl.CTMixerSupportFlag.CTMixerNotSupported;

            // Each feature not already marked unsupported is probed in order: balance, mic boost,
            // AGC, listen to device, retask; the method returns true at the first supported one,
            // so later flags are not probed in that call.
            if (AMixerControl.MixerBalance != CTMixerControl.CTMixerSupportFlag.CTMixerNotSupported)
            {
                int nChannels = 0;
                // Balance needs a successful channel count above 1; for example a count of 2 sets
                // supported and returns true at once.
                if (CSCTGetChannelCount(AudEndpoint.lpwszID, ref nChannels) == CTAUDENDPOINTRESULT.AUDENDPOINTRESULT_SUCCESS && (nChannels > 1))
                {
                    AMixerControl.MixerBalance = CTMixerControl.CTMixerSupportFlag.CTMixerSupported;
                    return true;
                }
                else
                {
                    AMixerControl.MixerBalance = CTMixerControl.CTMixerSupportFlag.CTMixerNotSupported;
                }
            }

            if (AMixerControl.MixerMicBoost != CTMixerControl.CTMixerSupportFlag.CTMixerNotSupported)
            {
                // Mic boost is supported through either the MalcolmUtil feature check or, failing
                // that, a trial callback registration.
                if (MalcolmUtil.CheckHasMalcolmControlFeature(AudEndpoint.lpwszID, MalcolmControlID.MalCapFET_Mic))
                {
                    AMixerControl.MixerMicBoost = CTMixerControl.CTMixerSupportFlag.CTMixerSupported;
                    return true;
                }
                else if (this.CheckIfMicBoostSupported(AudEndpoint.lpwszID))
                {
                    AMixerControl.MixerMicBoost = CTMixerControl.CTMixerSupportFlag.CTMixerSupported;
                    return true;
                }
                else
                {
                    AMixerControl.MixerMicBoost = CTMixerControl.CTMixerSupportFlag.CTMixerNotSupported;
                }
            }

            if (AMixerControl.MixerMicAGC != CTMixerControl.CTMixerSupportFlag.CTMixerNotSupported)
            {
                // AGC support is decided by the trial registration in CheckIfMicAGCSupported
                // alone.
                if (this.CheckIfMicAGCSupported(AudEndpoint.lpwszID))
                {
                    AMixerControl.MixerMicAGC = CTMixerControl.CTMixerSupportFlag.CTMixerSupported;
                    return true;
                }
                else
                {
                    AMixerControl.MixerMicAGC = CTMixerControl.CTMixerSupportFlag.CTMixerNotSupported;
                }
            }

            if (AMixerControl.MixerListenToDevice != CTMixerControl.CTMixerListenToDeviceFlag.CTMixerNotSupported)
            {
                MalcolmControlID malControlID = MalcolmControlID.MalcolmControlID_INVALID;
                // CheckIfOutputVolumeOfAudioInputEndpointSupported returns false for every
                // endpoint, so this branch goes on to the proprietary monitoring query, whose
                // control ID is stored on the slider when it succeeds.
                if (this.CheckIfOutputVolumeOfAudioInputEndpointSupported(AudEndpoint.lpwszID))
                {
                    AMixerControl.MixerListenToDevice = CTMixerControl.CTMixerListenToDeviceFlag.CTMixerHardwareMonitoring;
                    return true;
                }
                else if (MalcolmUtil.CheckIfSoundcoreProprietryInputMonitoringSupported(AudEndpoint.lpwszID, ref malControlID))
                {
                    AMixerControl.MixerListenToDevice = CTMixerControl.CTMixerListenToDeviceFlag.CTMixerSoundcoreMonitoring;
                    AMixerControl.MalControlID = malControlID;
                    return true;
                }
                else
                {
                    AMixerControl.MixerListenToDevice = CTMixerControl.CTMixerListenToDeviceFlag.CTMixerNotSupported;
                }
            }

            if (AMixerControl.MixerDeviceRetask != CTMixerControl.CTMixerSupportFlag.CTMixerNotSupported)
            {
                if (MalcolmUtil.CheckHasMalcolmControlFeature(AudEndpoint.lpwszID, MalcolmControlID.MalCap_FD_Retask))
                {
                    AMixerControl.MixerDeviceRetask = CTMixerControl.CTMixerSupportFlag.CTMixerSupported;
                    return true;
                }
                else
                {
                    AMixerControl.MixerDeviceRetask = CTMixerControl.CTMixerSupportFlag.CTMixerNotSupported;
                }
            }

            // False means no feature was found supported, so EnableMixerSettings is turned off for
            // the control.
            return false;
        }

        /// <summary>
        /// Update Audlib Volume Callbak
        /// </summary>
        public void UpdateAudLibVolumeCallback(CTREGISTERVOLUMEPROC_DATA VolumeProcData)
        {
            for (int i = 0; i < this.MixerCtrlDataList.Count; i++)
            {
                MixerCtrlData MixerCtrlData = this.MixerCtrlDataList[i];
                // Only master volume records are matched, using the endpoint ID carried by the
                // native volume notification.
                if ((MixerCtrlData.CtrlDataType == MixerCtrlDataType.MasterVolumeCtrl) && (MixerCtrlData.EndpointID == VolumeProcData.lpcwszAudEndpointID))
                {
                    // The specific audio endpoint is found, then update the Mixer UI
                    this.bUpdateUI = true;

                    // The writes happen while bUpdateUI is set, so any slider change event they
                    // raise is ignored instead of being sent back to the endpoint.
                    MixerCtrlData.MixerSlider.MasterVolume = VolumeProcData.flMasterVolume;
                    MixerCtrlData.MixerSlider.IsMute = VolumeProcData.fMuted;

                    this.bUpdateUI = false;
                    // The search stops at the first match and the flag is cleared first, so an
                    // unmatched endpoint leaves the UI and the flag untouched.
                    return;
                }
            }
        }

        /// <summary>
        /// Audio mixer value changed event handler
        /// </summary>
        public void HandleSliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // This guard is what keeps values pushed in by the update methods, such as
            // UpdateAudLibVolumeCallback, from being written back to the device.
            if (this.bUpdateUI)
            {
                // UpdateUI procedure, so this HandleSliderValueChanged will ignore
                return;
            }

            // Events from any sender other than a mixer control are ignored.
            if (!(sender is CTMixerControl))
            {
                return;
            }

            CTMixerControl MixerSlider = sender as CTMixerControl;
            // The value is read from the slider's MasterVolume, not from the event arguments, and
            // narrowed from double to float.
            float VolumeValue = (float)MixerSlider.MasterVolume;

            if (MixerSlider.MixerControlType == CTMixerControl.CTMixerControlType.CTMixerPlayback ||
                MixerSlider.MixerControlType == CTMixerControl.CTMixerControlType.CTMixerRecording)
            {
                // Change Master Volume
                Util.PrintDebug("Change Master Volume: " + VolumeValue.ToString());
                // Playback and recording controls both set the endpoint master volume through the
                // endpoint ID.
                CSCTSetMasterVolume(MixerSlider.MixerEndpointID, true, VolumeValue, ref AudioLibrary.CTAppGUID);
            }
            else if (MixerSlider.MixerControlType == CTMixerControl.CTMixerControlType.CTMixerOutVolOfAudioInput)
            {
                // Change Monitoring Volume
                Util.PrintDebug("Change Audio Monitoring Volume: " + VolumeValue.ToString());
                // Monitoring controls set one uniform level through the monitoring handle stored
                // on the slider; title controls match neither branch and do nothing.
                CSCTSetVolumeLevelUniformOfMonitoringControl(MixerSlider.MonitoringHandle, true, VolumeValue, ref AudioLibrary.CTAppGUID);
            }
        }

        /// <summary>
        /// Mute button click event handler
        /// </summary>
        private void HandleMuteButtonClick(object sender, RoutedEventArgs e)
        {
            // Unlike the slider handler there is no bUpdateUI check here; the slider's current
            // IsMute value is sent as it stands.
            if (!(sender is CTMixerControl))
            {
                return;
            }

            CTMixerControl MixerSlider = sender as CTMixerControl;
            if (MixerSlider.MixerControlType == CTMixerControl.CTMixerControlType.CTMixerPlayback || MixerSlider.MixerControlType == CTMixerControl.CTMixerControlType.CTMixerRecording)
            {
                // set mute for Audlib
                CSCTSetMute(MixerSlider.MixerEndpointID, MixerSlider.IsMute, ref AudioLibrary.CTAppGUID);
            }
            else if (MixerSlider.MixerControlType == CTMixerControl.CTMixerControlType.CTMixerOutVolOfAudioInput)
            {
                // set mute for Monitoring
                CSCTSetMuteOfMonitoringControl(MixerSlider.MonitoringHandle, MixerSlider.IsMute, ref AudioLibrary.CTAppGUID);
            }
        }

        /// <summary>
        /// Check Mic Boost functionality
        /// Mic Boost Support PASS"0x00000000"
        /// Mic Boost Support NOTSUPPORTED"0xC00AFFFF"
        /// Mic Boost Support VIRTUALDEVANDTHRUDEVONLY"0xC00AFF23"
        /// </summary>
        /// <returns>result of check</returns>
        private bool CheckIfMicBoostSupported(string AEndpointID)
        {
            IntPtr AHandle = IntPtr.Zero;
            // Support is probed by registering a callback with a null handler: success means the
            // endpoint supports mic boost.
            if (this.AudioLibrary.RegisterMicBoostCallback(AEndpointID, null, ref AHandle))
            {
                // Remember to unregister this callback
                this.AudioLibrary.UnregisterMicBoostCallback(AHandle);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Check Mic AGC functionality
        /// Mic AGC Support PASS 0x00000000
        /// Mic AGC Support NOTSUPPORTED "0xC00AFFFF"
        /// Mic AGC Support VIRTUALDEVANDTHRUDEVONLY"0xC00AFF23"
        /// </summary>
        /// <returns>result of check</returns>
        private bool CheckIfMicAGCSupported(string AEndpointID)
        {
            IntPtr AHandle = IntPtr.Zero;
            // Same probe as mic boost: a successful trial registration for AGC means supported,
            // and the handle is released right away.
            if (this.AudioLibrary.RegisterMicAGCCallback(AEndpointID, null, ref AHandle))
            {
                // Remember to unregister this callback
                this.AudioLibrary.UnregisterMicAGCCallback(AHandle);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Check [Listen to this device] functionality
        /// Monitoring Control Support PASS"0x00000000"
        /// Monitoring Control Support NOTSUPPORTED"0xC00AFFFF"
        /// Monitoring Control Support VIRTUALDEVANDTHRUDEVONLY"0xC00AFF23"
        /// </summary>
        /// <returns>result</returns>
        private bool CheckIfOutputVolumeOfAudioInputEndpointSupported(string AEndpointID)
        {
            // Returns false for every endpoint ID, so CheckEnableMixerSettings never selects
            // hardware monitoring.
            return false;
        }
    }
}
