/*
 * Wraps a native HID control COM component for one USB device, loaded from CTHIDRpA.dll in a
 * Platform folder under the application base directory. The constructor stores the product info,
 * serial number and demo flag, creates the notification delegate, then creates the COM object.
 * Creation runs Initialize, RegisterNotificationCallback and Open on the device's vendor and
 * product IDs, and caches the device's feature masks. The other methods each copy a parameter
 * struct into unmanaged memory, pass it to GetDeviceControlParam or SetDeviceControlParam, copy
 * any result back and free the buffer. HIDCtrl, Ptr_Interface and bHasInitialized carry the
 * connection state until Uninitialize tears it down.
 */
using System;
using System.IO;
using System.Windows.Input;
using System.Runtime.InteropServices;



namespace Talrerio.Platform.HIDMgr
{
    public partial class HIDControl
    {
        public const int nNumTotalKeyboardKeys = 127;
        public const int nNumTotalMouseLEDs = 11;

        public UInt32 RetCode = HRes.S_OK;
        /// <summary>
        /// Class ID and interface ID that the constructor passes to CreateComObject; both are
        /// parsed with new Guid, so a malformed string throws inside CreateComObject's try and is
        /// only logged.
        /// </summary>
        private const string Guid_CCTHIDRpA = "335871C5-0D55-4FF6-9CE9-F5A3479F1D1F";
        private const string Guid_ICTHIDRpA = "66DE3850-3DBF-4FD7-956F-3B0E0A5AD56C";
        /// <summary>
        /// The DLL name and its subfolder are joined to the application base directory in
        /// CreateComObject, giving a path of the form base + "Platform" + separator +
        /// "CTHIDRpA.dll".
        /// </summary>
        private const string CTHIDRpA_DLL = "CTHIDRpA.dll";
        private const string CTHIDRpA_DLL_Path = "Platform";

        /// <summary>
        /// Supplies the USB vendor and product IDs used by the constructor's log line, by
        /// CreateComObject when opening the device, and by the finalizer's log line.
        /// </summary>
        protected MalcolmLegacy.CTPRODUCTIDINFO HWProductInfo;

        /// <summary>
        /// Non-null only between a successful COM creation and ReleaseComObject; if
        /// InitializeHIDCtrl fails, ReleaseComObject sets it back to null. Every device method
        /// calls through it inside a try block, so on a null value the NullReferenceException is
        /// caught and logged.
        /// </summary>
        public CTHIDRpALibrary.ICTHIDRpA HIDCtrl;

        private string DeviceSerialNumber;
        private bool DemoMode;
        /// <summary>
        /// Set only when InitializeHIDCtrl returns true and cleared by ReleaseComObject;
        /// DeviceOpenSucceeded reports it.
        /// </summary>
        private bool bHasInitialized = false;

        /// <summary>
        /// Set by InitializeHIDCtrl when Open succeeds with detail error code 101. NeedFWUpdate
        /// returns it only for keyboards, mice and product 0x30CA.
        /// </summary>
        private bool bNeedFWUpdate = false;
        /// <summary>
        /// Stays Not_Supported unless InitializeHIDCtrl matches vendor 0x041E with one of the
        /// product IDs in its switch. The match runs before Initialize and Open, so the category is
        /// set even when the device fails to open.
        /// </summary>
        private DeviceCategory nDeviceCategory = DeviceCategory.Not_Supported;
        /// <summary>
        /// Both IDs stay 0 until Open returns S_OK or S_FALSE, so GetVendorID and GetProductID
        /// return 0 for a device that never opened.
        /// </summary>
        protected ushort nVendorID = 0;
        protected ushort nProductID = 0;
        
        /// <summary>
        /// Holding the delegate in a field keeps it reachable by the garbage collector while native
        /// code holds the callback pointer passed to RegisterNotificationCallback. It must be
        /// created before CreateComObject runs, and ReleaseComObject clears it only after the
        /// callback has been unregistered.
        /// </summary>
        private CTHIDRpALibrary.PFNCTHIDRPANOTIFYPROC CTHIDRpANotifyProc;
        private PFNCBAudioPromptCtrl CBAudioPromptCtrl;
        private PFNCBAutoSleepMode CBAutoSleepMode;
        private PFNCBOutputTargetCtrl CBOutputTargetCtrl;
        private PFNActiveProfile CBActiveProfile;
        private PFNProfileInfo CBProfileInfo;
        private PFNAudioSlotProfileName CBAudioSlotProfileName;
        private PFNVT1728MalcolmSCPQueryParam CBVT1728MalcolmSCPQueryParam;
        /// <summary>
        /// Filled by InitializeHIDCtrl from the GetFeatureMask query. If that query fails, it keeps
        /// its default all-zero contents, and IsFeatureAvailable then returns false for any nonzero
        /// mask.
        /// </summary>
        private CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetFeatureMask FeatureMask;

        private PFNLEDONOFMode CBLEDonoff;
        private PFNLEDActiveSlotMode CBLEDActiveSlot;
        private PFNLEDActivePatternMode CBLEDActivePattern;
        private PFNLEDActivePatternModeTiming CBLEDActivePatternTiming;
        private PFNLEDActiveWavePatternModeDirection CBLEDActivePatternDirection;
        private PFNLEDSlotProfileName CBLEDSlotProfileName;
        private PFNLEDSlotColor CBLEDColor;
        private PFNLEDSlotColorPattern CBLEDColorPattern;
        private PFNLEDV2ProfileParam LEDV2ProfileParam;
        private PFNLEDV2SettingsParamChange LEDV2SettingsParamChange;
        private PFNPerformanceActiveDpiPreset CBPerformanceActiveDpiPreset;
        private PFNRestoreProfile CBRestoreProfile;
        private PFNRestoreDefault CBRestoreDefault;
        private PFNKEYBOARD_PERKEYINFO CBKeyboardPerKeyInfo;
        private PFNMOUSE_PERKEYINFO CBMousePerKeyInfo;
        private PFNMOUSE_XLOGO CBMouseXLogo;
        private PFNSTOPKEYBORDMOUSESIMULATIONTIMER CBStopSimulateTimer;
        
        /// <summary>
        /// Milliseconds since DateTime.MinValue at construction, truncated to long; two objects
        /// created within the same millisecond get the same value, and the parameterless
        /// constructor leaves it 0.
        /// </summary>
        private long _UniqueID;
        private bool bSetProfileID = false;

        /// <summary>
        /// Raw interface pointer returned by CTCreateInstanceEx. This object owns one reference to
        /// it, which ReleaseComObject drops once with Marshal.Release before resetting the field to
        /// zero.
        /// </summary>
        private IntPtr Ptr_Interface = IntPtr.Zero;
        /// <summary>
        /// Passed as the user-data argument to RegisterNotificationCallback; it is zero and nothing
        /// here changes it.
        /// </summary>
        private IntPtr lparamUserData = IntPtr.Zero;

        //when the object is instantiated  
        public long GetUniqueID() { return _UniqueID; }

        public uint GetVendorID() { return nVendorID; }
        public uint GetProductID() { return nProductID; }

        #region public variables
        /// <summary>
        /// Eight ARGB colour sets, suffixed none and 1 to 7; all channels start at 0 until Rainbow
        /// assigns them.
        /// </summary>
        public byte GroupAlpha = 0;
        public byte GroupRed = 0;
        public byte GroupGreen = 0;
        public byte GroupBlue = 0;
        
        public byte GroupAlpha1 = 0;
        public byte GroupRed1 = 0;
        public byte GroupGreen1 = 0;
        public byte GroupBlue1 = 0;
        
        public byte GroupAlpha2 = 0;
        public byte GroupRed2 = 0;
        public byte GroupGreen2 = 0;
        public byte GroupBlue2 = 0;
        
        public byte GroupAlpha3 = 0;
        public byte GroupRed3 = 0;
        public byte GroupGreen3 = 0;
        public byte GroupBlue3 = 0;
        
        public byte GroupAlpha4 = 0;
        public byte GroupRed4 = 0;
        public byte GroupGreen4 = 0;
        public byte GroupBlue4 = 0;
        
        public byte GroupAlpha5 = 0;
        public byte GroupRed5 = 0;
        public byte GroupGreen5 = 0;
        public byte GroupBlue5 = 0;
        
        public byte GroupAlpha6 = 0;
        public byte GroupRed6 = 0;
        public byte GroupGreen6 = 0;
        public byte GroupBlue6 = 0;
        
        public byte GroupAlpha7 = 0;
        public byte GroupRed7 = 0;
        public byte GroupGreen7 = 0;
        public byte GroupBlue7 = 0;

        public uint NumLEDGroup = 0;
        /// <summary>
        /// Both table pointers start at zero; no method here allocates or frees them.
        /// </summary>
        private IntPtr pArray_LedGrouping = IntPtr.Zero;
        private IntPtr pArray_LedColourLayer = IntPtr.Zero;
        
        /// <summary>
        /// Table dimensions: 8 groups of up to 8 LEDs, giving 8 × 8 = 64 grouping cells, with 2
        /// colour layers per LED.
        /// </summary>
        private int iRow_MaxNumLedGroup = 8;
        private int iCol_MaxNumLedPerGroup = 8;
        private int iCol_MaxNumColourLayer = 2;
        
        /// <summary>
        /// Default keyboard colours. KBGroup0 entries 0 to 6 hold the same channel values that
        /// Rainbow writes to groups 0 to 6, but entry 7 has red 0 where Rainbow's group 7 has 0xff.
        /// The solo and group fields are declared in alpha, green, red, blue order for entry 0 and
        /// alpha, red, green, blue order after that, so match them by name rather than by position.
        /// </summary>
        public byte KBSoloAlpha0 = 0xff;
        public byte KBSoloGreen0 = 0;
        public byte KBSoloRed0 = 0xff;
        public byte KBSoloBlue0 = 0xff;
        public byte KBGroup0Alpha0 = 0xff;
        public byte KBGroup0Green0 = 0;
        public byte KBGroup0Red0 = 0xff;
        public byte KBGroup0Blue0 = 0;
        public byte KBGroup0Alpha1 = 0xff;
        public byte KBGroup0Red1 = 0xff;
        public byte KBGroup0Green1 = 127;
        public byte KBGroup0Blue1 = 0;
        public byte KBGroup0Alpha2 = 0xff;
        public byte KBGroup0Red2 = 0xff;
        public byte KBGroup0Green2 = 0xff;
        public byte KBGroup0Blue2 = 0;
        public byte KBGroup0Alpha3 = 0xff;
        public byte KBGroup0Red3 = 0;
        public byte KBGroup0Green3 = 0xff;
        public byte KBGroup0Blue3 = 0;
        public byte KBGroup0Alpha4 = 0xff;
        public byte KBGroup0Red4 = 0;
        public byte KBGroup0Green4 = 0;
        public byte KBGroup0Blue4 = 0xff;
        public byte KBGroup0Alpha5 = 0xff;
        public byte KBGroup0Red5 = 75;
        public byte KBGroup0Green5 = 0;
        public byte KBGroup0Blue5 = 130;
        public byte KBGroup0Alpha6 = 0xff;
        public byte KBGroup0Red6 = 148;
        public byte KBGroup0Green6 = 0;
        public byte KBGroup0Blue6 = 211;
        public byte KBGroup0Alpha7 = 0xff;
        public byte KBGroup0Red7 = 0;
        public byte KBGroup0Green7 = 0xff;
        public byte KBGroup0Blue7 = 0xff;
        /// <summary>
        /// Defaults to the GROUP0 target-info flag.
        /// </summary>
        private uint dwFlagForApplySettings = CTHIDRpALibrary.CTLED_TargetInfo.CTLED_TARGETINFO_GROUP0;

        public uint activeKBTimingBPM;
        /// <summary>
        /// The active keyboard pattern, direction and direction flag start with all bits set
        /// (0xffffffff, or -1 cast to the enum) rather than the enums' zero value.
        /// </summary>
        public CTHIDRpALibrary.CTLED_Pattern activeKBPattern = (CTHIDRpALibrary.CTLED_Pattern)0xffffffff;
        public CTHIDRpALibrary.CTLED_PatternDirection activeKBPatternDirection = (CTHIDRpALibrary.CTLED_PatternDirection)(-1);
        public CTHIDRpALibrary.CTLED_PatternDirectionFlag activeKBDirectionFlag = (CTHIDRpALibrary.CTLED_PatternDirectionFlag)(-1);
        public bool bGlobalPatternMode = false;
        
        private const int OffsetToGetColour = 76;
        private const int OffsetToSetColour = 76;
        
        /// <summary>
        /// Both profile IDs start at uint.MaxValue rather than 0.
        /// </summary>
        private uint nProfileMainID = uint.MaxValue;
        private uint nProfileSubID = uint.MaxValue;
        public bool bKeyboardOnOffAvailable = false;
        private CTHIDRpALibrary.PROFILETYPEID m_dwProfileTypeID = CTHIDRpALibrary.PROFILETYPEID.PROFILETYPE_CONFIG;
        private uint dwScratchSlotIndex = 5;
        #endregion

        #region AIO public functions
        /// <summary>
        /// Creates no COM object, so HIDCtrl stays null, OpenSucceeded returns false and every
        /// device call fails into its catch block.
        /// </summary>
        public HIDControl()
        {
        }

        /// <summary>
        /// Construction order matters: the notification delegate must exist before CreateComObject,
        /// because InitializeHIDCtrl registers it with the native side. Failures inside
        /// CreateComObject are logged, not thrown, so callers must check OpenSucceeded or
        /// DeviceOpenSucceeded after constructing.
        /// </summary>
        public HIDControl(MalcolmLegacy.CTPRODUCTIDINFO AProductInfo, string ADeviceSerialNumber, bool ADemoMode)
        {
            _UniqueID = (long)((System.DateTime.UtcNow - DateTime.MinValue).TotalMilliseconds);

            HWProductInfo = AProductInfo;
            DeviceSerialNumber = ADeviceSerialNumber;
            DemoMode = ADemoMode;

            CTHIDRpANotifyProc = new CTHIDRpALibrary.PFNCTHIDRPANOTIFYPROC(OnCTHIDRpANotify);
            
            Util.PrintDebug("Create HIDControl: " + Util.GetDeviceID(HWProductInfo.infoProduct.infoProductUSB.dwVendorID, HWProductInfo.infoProduct.infoProductUSB.dwProductID));

            CreateComObject(Guid_CCTHIDRpA, Guid_ICTHIDRpA);
        }

        /// <summary>
        /// True while the interface wrapper is held, meaning COM creation and device initialization
        /// both succeeded and Uninitialize has not run since.
        /// </summary>
        public bool OpenSucceeded()
        {
            return (HIDCtrl != null);
        }

        /// <summary>
        /// Keyboards, mice and product 0x30CA report the flag set from Open's detail code. Products
        /// 0x3247 and 0x30E3 instead need an update when bit value 2 is missing from feature group
        /// 2. For example, a group-2 mask of 0x5 gives 0x5 &amp; 0x2 = 0, so the method returns
        /// true. Every other device returns false.
        /// </summary>
        public bool NeedFWUpdate()
        {
            if ((nDeviceCategory == DeviceCategory.Keyboard) ||
                (nDeviceCategory == DeviceCategory.Mouse) ||
                (nProductID == 0x30CA))
            {
                return bNeedFWUpdate;
            }
            else if ((nProductID == 0x3247) ||
                     (nProductID == 0x30E3))
            {
                if (IsFeatureAvailable(2, 2) == false)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Only the keyboard and mouse categories qualify, so only vendor 0x041E products 0x3126 to
        /// 0x3129 return true; HasMacrosFeature below applies the same rule.
        /// </summary>
        public bool HasPerformanceFeature()
        {
            if ((nDeviceCategory == DeviceCategory.Keyboard) ||
                (nDeviceCategory == DeviceCategory.Mouse))
            {
                return true;
            }
            return false;
        }
        
        public bool HasMacrosFeature()
        {
            if ((nDeviceCategory == DeviceCategory.Keyboard) ||
                (nDeviceCategory == DeviceCategory.Mouse))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The finalizer only logs and releases nothing, so Uninitialize must be called to close
        /// the device and drop the COM references.
        /// </summary>
        ~HIDControl()
        {
            Util.PrintDebug("Release HIDControl: " + Util.GetDeviceID(HWProductInfo.infoProduct.infoProductUSB.dwVendorID, HWProductInfo.infoProduct.infoProductUSB.dwProductID));
        }

        /// <summary>
        /// Public entry point for teardown; it delegates to ReleaseComObject, which unregisters the
        /// callback, closes and shuts down the device, then releases the interface pointer.
        /// </summary>
        public void Uninitialize()
        {
            ReleaseComObject();
        }

        #region COM ++
        /// <summary>
        /// Creates the COM instance from the DLL path, wraps the returned pointer as ICTHIDRpA and
        /// opens the device. If the open fails, it releases everything again. Any exception is
        /// logged and swallowed, leaving bHasInitialized false.
        /// </summary>
        private void CreateComObject(string ACLSGUID, string AIGUID)
        {
            Util.PrintDebug("Create COM GUID: " + ACLSGUID.ToString());

            try
            {
                Guid CCLSGUID = new Guid(ACLSGUID);
                Guid IGUID = new Guid(AIGUID);

                string strInterFaceDllPath = System.AppDomain.CurrentDomain.BaseDirectory + CTHIDRpA_DLL_Path + Path.DirectorySeparatorChar + CTHIDRpA_DLL;

                // On success, Ptr_Interface receives the interface pointer. Any other result skips
                // initialization entirely, leaving HIDCtrl null.
                if (CTIntrfuLibrary.CTCreateInstanceEx(ref CCLSGUID, IntPtr.Zero, 0, ref IGUID, null, null, strInterFaceDllPath, null, ref Ptr_Interface) == CTIntrfuLibrary.CTINTRFCRESULT.CTINTRFCRESULT_Success)
                {
                    // The runtime wrapper returned by GetObjectForIUnknown holds its own
                    // reference, so the reference in Ptr_Interface is still released separately in
                    // ReleaseComObject.
                    HIDCtrl = (CTHIDRpALibrary.ICTHIDRpA)(Marshal.GetObjectForIUnknown(Ptr_Interface));

                    if (InitializeHIDCtrl(HWProductInfo.infoProduct.infoProductUSB.dwVendorID, HWProductInfo.infoProduct.infoProductUSB.dwProductID, DeviceSerialNumber))
                    {
                        bHasInitialized = true;
                    }
                    else
                    {
                        // If Initialize or Open fails, the interface is released here.
                        // ReleaseComObject also acts while the interface pointer is still held.
                        ReleaseComObject();
                    }
                }
            }
            catch (Exception ex)
            {
                // If the exception occurs after Ptr_Interface was assigned, the pointer stays
                // non-zero, and a later Uninitialize still releases it through ReleaseComObject's
                // pointer check.
                Util.PrintDebug("COM initialization fail: " + ex.Message);
                return;
            }
        }

        /// <summary>
        /// Teardown order: unregister the callback, then Close, then Shutdown on the interface,
        /// then drop the raw reference and ask the loader to free unused libraries.
        /// </summary>
        private void ReleaseComObject()
        {
            Util.PrintDebug("HIDControl Release COM: " + HIDControl.Guid_CCTHIDRpA);
            // All teardown is skipped unless initialization succeeded or the interface is still
            // held, so calling this a second time does nothing.
            if(bHasInitialized || Ptr_Interface != IntPtr.Zero)
            {
                if (Ptr_Interface != IntPtr.Zero)
                {
                    if (HIDCtrl != null)
                    {
                        // The callback is unregistered first, so the native side stops calling
                        // into the delegate before the device is closed and the delegate field is
                        // cleared further down.
                        uint dwFlag = 0;
                        HIDCtrl.UnregisterNotificationCallback(dwFlag);
                        HIDCtrl.Close(dwFlag);
                        Util.PrintDebug("WPF AAAAA HIDControl HIDCtrl.Close()");
                        HIDCtrl.Shutdown(dwFlag);
                        HIDCtrl = null;
                    }

                    Marshal.Release(Ptr_Interface);
                    Ptr_Interface = IntPtr.Zero;
                }

                // This runs after the last raw reference is released, so the component's DLL is no
                // longer in use by this object when unused libraries are freed.
                CTIntrfuLibrary.CTFreeUnusedLibrariesEx();

                if (CTHIDRpANotifyProc != null) CTHIDRpANotifyProc = null;

                bHasInitialized = false;
            }
        }

        /// <summary>
        /// Runs the device bring-up in order: classify the device, Initialize, register the
        /// callback, Open, then read the feature mask. Each later step runs only if the previous
        /// one returned S_OK. The result is true only when Open returns S_OK or S_FALSE, and a
        /// failed feature-mask query does not change it. Exceptions are logged and yield false.
        /// </summary>
        private bool InitializeHIDCtrl(uint AVenderID, uint AProductID, string ADeviceSerialNumber)
        {
            // Cleared first, so a failed open never leaves a firmware-update flag from an earlier
            // attempt.
            bNeedFWUpdate = false;

            bool bRet = false;
            uint dwFlag = 0;
            int dwDetailErrorCode = 0;
            ushort wProductRevision = 0;
            ushort wExtraInfo = 0;

            // For example, vendor 0x041E with product 0x3127 becomes Mouse, and product 0x3128
            // becomes Keyboard. Any other vendor or product leaves the category unchanged.
            if (AVenderID == 0x041E)
            {
                switch (AProductID)
                {
                    case 0x3126:
                    case 0x3128:
                    case 0x3129:
                        nDeviceCategory = DeviceCategory.Keyboard;
                        break;
                    case 0x3127:
                        nDeviceCategory = DeviceCategory.Mouse;
                        break;
                    default:
                        break;
                }
            }

            try
            {
                // Initialize must succeed before callback registration and Open; on any other
                // result the method returns false without touching the device.
                if (HIDCtrl.Initialize(0x00010007, dwFlag) == HRes.S_OK)
                {
                    ushort wNotificationCookie = 0;
                    if (HIDCtrl.RegisterNotificationCallback(CTHIDRpANotifyProc, lparamUserData, dwFlag, IntPtr.Zero, ref wNotificationCookie) == HRes.S_OK)
                    {
                        uint hr = HIDCtrl.Open((ushort)AVenderID, (ushort)AProductID, ADeviceSerialNumber, wProductRevision, wExtraInfo, null, out dwDetailErrorCode, dwFlag);
                        Util.PrintDebug("WPF AAAAA HIDControl HIDCtrl.Open(" + AProductID + "), hr = " + hr);
                        // S_FALSE counts as a successful open, the same as S_OK.
                        bRet = (hr == HRes.S_OK || hr == HRes.S_FALSE)? true: false;

                        if (bRet)
                        {
                            // The IDs are narrowed to ushort, matching the ushort parameters that
                            // Open was called with.
                            nVendorID = (ushort)AVenderID;
                            nProductID = (ushort)AProductID;

                            Util.PrintDebug("dwDetailErrorCode = " + dwDetailErrorCode);

                            if (dwDetailErrorCode == 101)
                            {
                                bNeedFWUpdate = true;
                            }

                            // The buffer is sized from the feature-mask struct and filled by the
                            // native call. Because the catch swallows errors, the FreeHGlobal
                            // after it is reached whether or not the query throws.
                            IntPtr GetTime = Marshal.AllocHGlobal(Marshal.SizeOf(FeatureMask));

                            try
                            {
                                if (HIDCtrl.GetDeviceControlParam(CTHIDRpALibrary.GETDEVICECONTROL_Msg.GETDEVICECONTROL_Msg_GetFeatureMask, GetTime, dwFlag) == HRes.S_OK)
                                {
                                    FeatureMask = (CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetFeatureMask)Marshal.PtrToStructure(GetTime, typeof(CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetFeatureMask));
                                }
                            }
                            catch (Exception exm)
                            {
                                Util.PrintDebug(exm.Message);
                            }
                            Marshal.FreeHGlobal(GetTime);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Util.PrintDebug(ex.Message);
            }

            return bRet;
        }

        public bool DeviceOpenSucceeded() 
        { 
            return bHasInitialized; 
        }

        /// <summary>
        /// Selects one of sixteen group masks (0 to 15) and reports whether every requested bit is
        /// set. For example, with a group mask of 0b1010, a request of 0b0010 gives true and a
        /// request of 0b0110 gives false. A group number above 15 leaves the mask at 0, so only a
        /// request of 0 succeeds there; a request of 0 returns true for any group.
        /// </summary>
        public bool IsFeatureAvailable(uint AGroupNum, uint AFeatureMask)
        {
            uint dwFeatureMask = 0;

            switch (AGroupNum)
            {
                case 0:
                    dwFeatureMask = FeatureMask.maskFeature0.dwSupportedFeatureBitwiseMask;
                    break;
                case 1:
                    dwFeatureMask = FeatureMask.maskFeature1.dwSupportedFeatureBitwiseMask;
                    break;
                case 2:
                    dwFeatureMask = FeatureMask.maskFeature2.dwSupportedFeatureBitwiseMask;
                    break;
                case 3:
                    dwFeatureMask = FeatureMask.maskFeature3.dwSupportedFeatureBitwiseMask;
                    break;
                case 4:
                    dwFeatureMask = FeatureMask.maskFeature4.dwSupportedFeatureBitwiseMask;
                    break;
                case 5:
                    dwFeatureMask = FeatureMask.maskFeature5.dwSupportedFeatureBitwiseMask;
                    break;
                case 6:
                    dwFeatureMask = FeatureMask.maskFeature6.dwSupportedFeatureBitwiseMask;
                    break;
                case 7:
                    dwFeatureMask = FeatureMask.maskFeature7.dwSupportedFeatureBitwiseMask;
                    break;
                case 8:
                    dwFeatureMask = FeatureMask.maskFeature8.dwSupportedFeatureBitwiseMask;
                    break;
                case 9:
                    dwFeatureMask = FeatureMask.maskFeature9.dwSupportedFeatureBitwiseMask;
                    break;
                case 10:
                    dwFeatureMask = FeatureMask.maskFeature10.dwSupportedFeatureBitwiseMask;
                    break;
                case 11:
                    dwFeatureMask = FeatureMask.maskFeature11.dwSupportedFeatureBitwiseMask;
                    break;
                case 12:
                    dwFeatureMask = FeatureMask.maskFeature12.dwSupportedFeatureBitwiseMask;
                    break;
                case 13:
                    dwFeatureMask = FeatureMask.maskFeature13.dwSupportedFeatureBitwiseMask;
                    break;
                case 14:
                    dwFeatureMask = FeatureMask.maskFeature14.dwSupportedFeatureBitwiseMask;
                    break;
                case 15:
                    dwFeatureMask = FeatureMask.maskFeature15.dwSupportedFeatureBitwiseMask;
                    break;
            }

            if ((dwFeatureMask & AFeatureMask) == AFeatureMask)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The range struct is passed by reference and filled in place by the native call. The
        /// method returns true only when that call returns S_OK, and exceptions are logged.
        /// </summary>
        public bool GetVT1728MalcolmSCPRange(ref CTHIDRpALibrary.VT1728MALCOLMSCPQUERYRANGE range)
        {
            bool bSucceeded = false;
            uint dwFlag = 0;
            try
            {
                if (HIDCtrl.GetVT1728MalcolmSCPQueryRange(ref range, dwFlag) == HRes.S_OK)
                {
                    bSucceeded = true;
                }
            }
            catch (Exception ex)
            {
                Util.PrintDebug(ex.Message);
            }

            return (bSucceeded);
        }

        /// <summary>
        /// The native call writes the supported-pattern struct into a buffer sized from the
        /// caller's struct, and the result is copied back over the ref argument. A non-S_OK result
        /// sets the pattern count to 0, so the return value is false. The buffer is freed after the
        /// try/catch, which swallows errors.
        /// </summary>
        public bool EnumActiveLEDPattern(ref CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetSupportedTalrerioLedPattern GetSupportedLEDPatternCtrl)
        {
            IntPtr GetTime = Marshal.AllocHGlobal(Marshal.SizeOf(GetSupportedLEDPatternCtrl));

            uint dwFlag = 0;

            try
            {
                if (HIDCtrl.GetDeviceControlParam(CTHIDRpALibrary.GETDEVICECONTROL_Msg.GETDEVICECONTROL_Msg_GetSupportedTalrerioLedPattern, GetTime, dwFlag) == HRes.S_OK)
                {
                    GetSupportedLEDPatternCtrl = (CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetSupportedTalrerioLedPattern)Marshal.PtrToStructure(GetTime, typeof(CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetSupportedTalrerioLedPattern));
                }
                else
                {
                    GetSupportedLEDPatternCtrl.dwTotalNumberOfLedPattern = 0;
                }
            }
            catch (Exception ex)
            {
                Util.PrintDebug(ex.Message);
            }

            Marshal.FreeHGlobal(GetTime);

            return (GetSupportedLEDPatternCtrl.dwTotalNumberOfLedPattern != 0);
        }

        /// <summary>
        /// Looks up the active LED slot, then reads that slot's pattern through
        /// GetLEDPatternBySlotIndex.
        /// </summary>
        public uint GetCurrentActiveLEDPattern()
        {
            uint dwSlotIndex = (uint)GetCurrentLEDActiveSlot();
            uint retValue = GetLEDPatternBySlotIndex(dwSlotIndex);
                        
            return retValue;
        }

        /// <summary>
        /// Sends the slot index in and reads the pattern back from the same buffer, which the
        /// finally block frees on every path. If the call is not S_OK, the freshly created struct's
        /// default pattern is returned; if it throws, 0 is returned.
        /// </summary>
        public uint GetLEDPatternBySlotIndex(uint ASlotIndex)
        {
            CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetTalrerioLedPattern GetLEDPatternStruct = new CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetTalrerioLedPattern();
            
            GetLEDPatternStruct.dwIndexSlotProfile = ASlotIndex;
            
            IntPtr GetLEDPatternTime = Marshal.AllocHGlobal(Marshal.SizeOf(GetLEDPatternStruct));
            // The buffer comes fresh from AllocHGlobal and holds no earlier struct, so false is
            // passed for fDeleteOld.
            Marshal.StructureToPtr(GetLEDPatternStruct, GetLEDPatternTime, false);
            
            uint dwFlag = 0;
            
            try
            {
                if (HIDCtrl.GetDeviceControlParam(CTHIDRpALibrary.GETDEVICECONTROL_Msg.GETDEVICECONTROL_Msg_GetTalrerioLedPattern, GetLEDPatternTime, dwFlag) == HRes.S_OK)
                {
                    GetLEDPatternStruct = (CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetTalrerioLedPattern)Marshal.PtrToStructure(GetLEDPatternTime, typeof(CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetTalrerioLedPattern));
                }
            }
            catch (Exception ex)
            {
                Util.PrintDebug(ex.Message);
                return 0;
            }
            finally
            {
                Marshal.FreeHGlobal(GetLEDPatternTime);
            }
            
            Util.PrintDebug("GetLEDPatternBySlotIndex, SlotIndex = " + ASlotIndex + ", Pattern = " + GetLEDPatternStruct.patternLed_);
            
            return Convert.ToUInt32(GetLEDPatternStruct.patternLed_);
        }

        /// <summary>
        /// Writes the pattern to whichever slot GetCurrentLEDActiveSlot reports at the time of the
        /// call.
        /// </summary>
        public void SetCurrentActiveLEDPattern(CTHIDRpALibrary.CTLED_Pattern APattern)
        {
            uint dwSlotIndex = (uint)GetCurrentLEDActiveSlot();
            SetLEDPatternBySlotIndex(APattern, dwSlotIndex);
        }

        /// <summary>
        /// Marshals the slot index and pattern and sends them with the pattern message. The result
        /// code is kept in a local and not returned, and the method reports nothing to its caller.
        /// </summary>
        public void SetLEDPatternBySlotIndex(CTHIDRpALibrary.CTLED_Pattern APattern, uint ASlotIndex)
        {
            CTHIDRpALibrary.SETDEVICECONTROLPARAM_SetTalrerioLedPattern SetLEDPatternStruct = new CTHIDRpALibrary.SETDEVICECONTROLPARAM_SetTalrerioLedPattern();

            SetLEDPatternStruct.dwIndexSlotProfile = ASlotIndex;
            SetLEDPatternStruct.patternLed_ = APattern;

            IntPtr SetLEDPatternTime = Marshal.AllocHGlobal(Marshal.SizeOf(SetLEDPatternStruct));
            Marshal.StructureToPtr(SetLEDPatternStruct, SetLEDPatternTime, false);

            uint dwFlag = 0;
            try
            {
                uint hr = (HIDCtrl.SetDeviceControlParam(CTHIDRpALibrary.SETDEVICECONTROL_Msg.SETDEVICECONTROL_Msg_TalrerioLedPattern, SetLEDPatternTime, dwFlag));
            }
            catch (Exception ex)
            {
                Util.PrintDebug(ex.Message);
            }

            Marshal.FreeHGlobal(SetLEDPatternTime);
        }

        /// <summary>
        /// Asks for the timing range of a pattern; only the pattern is sent, and no slot index. The
        /// method returns true whenever no exception is thrown. If the call's result is not S_OK,
        /// min, max and step come back as the zeros they were sent with.
        /// </summary>
        public bool GetCurrentActiveLEDPatternMaxMinStep(CTHIDRpALibrary.CTLED_Pattern AName, ref uint min, ref uint max, ref uint step)
        {
            CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetSupportedTalrerioLedPatternTiming GetCtrl = new CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetSupportedTalrerioLedPatternTiming();

            GetCtrl.patternLed = AName;
            GetCtrl.rangeTiming.dwMin = 0;
            GetCtrl.rangeTiming.dwMax = 0;
            GetCtrl.rangeTiming.dwStep = 0;
            
            IntPtr GetCtrlTime = Marshal.AllocHGlobal(Marshal.SizeOf(GetCtrl));
            Marshal.StructureToPtr(GetCtrl, GetCtrlTime, false);
            
            uint dwFlag = 0;
            
            try
            {
                if (HIDCtrl.GetDeviceControlParam(CTHIDRpALibrary.GETDEVICECONTROL_Msg.GETDEVICECONTROL_Msg_LedPatternTiming, GetCtrlTime, dwFlag) == HRes.S_OK)
                {
                    GetCtrl = (CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetSupportedTalrerioLedPatternTiming)Marshal.PtrToStructure(GetCtrlTime, typeof(CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetSupportedTalrerioLedPatternTiming));
                }
                
                min = GetCtrl.rangeTiming.dwMin;
                max = GetCtrl.rangeTiming.dwMax;
                step = GetCtrl.rangeTiming.dwStep;
                return true;
            }
            catch (Exception ex)
            {
                Util.PrintDebug(ex.Message);
                return false;
            }
            finally
            {
                Marshal.FreeHGlobal(GetCtrlTime);
            }
        }

        /// <summary>
        /// Reads the period, in milliseconds, for the given pattern. If the call returns a non-S_OK
        /// result, Timing is set to the new struct's default of 0 and the method still returns
        /// true; false means an exception was caught.
        /// </summary>
        public bool GetCurrentActiveLEDPatternTiming(CTHIDRpALibrary.CTLED_Pattern AName, ref uint Timing)
        {
            CTHIDRpALibrary.CTHIDDEVICECONTROL_TalrerioLedPatternTiming GetCtrl = new CTHIDRpALibrary.CTHIDDEVICECONTROL_TalrerioLedPatternTiming();

            // Target 0 is used with the active slot, the slot SetCurrentActiveLEDPatternTiming
            // writes.
            GetCtrl.dwIndexSlotProfile = (uint)GetCurrentLEDActiveSlot();
            GetCtrl.dwTarget = 0;
            GetCtrl.patternLed_ = AName;
            
            IntPtr GetCtrlTime = Marshal.AllocHGlobal(Marshal.SizeOf(GetCtrl));
            Marshal.StructureToPtr(GetCtrl, GetCtrlTime, false);
            
            uint dwFlag = 0;
            
            try
            {
                if (HIDCtrl.GetDeviceControlParam(CTHIDRpALibrary.GETDEVICECONTROL_Msg.GETDEVICECONTROL_Msg_LedPatternPeriodTiming, GetCtrlTime, dwFlag) == HRes.S_OK)
                {
                    GetCtrl = (CTHIDRpALibrary.CTHIDDEVICECONTROL_TalrerioLedPatternTiming)Marshal.PtrToStructure(GetCtrlTime, typeof(CTHIDRpALibrary.CTHIDDEVICECONTROL_TalrerioLedPatternTiming));
                }
                
                Timing = GetCtrl.dwPeriodicTimeInMilliseconds;
                return true;
            }
            catch (Exception ex)
            {
                Util.PrintDebug(ex.Message);
                return false;
            }
            finally
            {
                Marshal.FreeHGlobal(GetCtrlTime);
            }
        }

        /// <summary>
        /// Writes a pattern period for an explicit slot and target, with the target defaulting to
        /// 0. It returns true once SetDeviceControlParam returns, whatever code that returns, and
        /// false only when an exception is caught. The finally block frees the buffer on both
        /// paths.
        /// </summary>
        public bool SetLEDPatternTiming(uint ASlotIndex, CTHIDRpALibrary.CTLED_Pattern AName, uint Timing, uint dwTarget = 0)
        {
            CTHIDRpALibrary.CTHIDDEVICECONTROL_TalrerioLedPatternTiming SetCtrl = new CTHIDRpALibrary.CTHIDDEVICECONTROL_TalrerioLedPatternTiming();

            SetCtrl.dwTarget = dwTarget;
            SetCtrl.dwIndexSlotProfile = ASlotIndex;
            SetCtrl.patternLed_ = AName;
            SetCtrl.dwPeriodicTimeInMilliseconds = Timing;
            
            IntPtr SetCtrlTime = Marshal.AllocHGlobal(Marshal.SizeOf(SetCtrl));
            Marshal.StructureToPtr(SetCtrl, SetCtrlTime, false);
            
            uint dwFlag = 0;
            try
            {
                uint Ret;
                Ret = (HIDCtrl.SetDeviceControlParam(CTHIDRpALibrary.SETDEVICECONTROL_Msg.SETDEVICECONTROL_Msg_LedPatternPeriodTiming, SetCtrlTime, dwFlag));
                return true;
            }
            catch (Exception ex)
            {
                Util.PrintDebug(ex.Message);
                return false;
            }
            finally
            {
                Marshal.FreeHGlobal(SetCtrlTime);
            }
        }

        /// <summary>
        /// Takes the same struct and message as SetLEDPatternTiming with target 0. Its return value
        /// likewise reflects only whether an exception occurred.
        /// </summary>
        public bool SetCurrentActiveLEDPatternTiming(CTHIDRpALibrary.CTLED_Pattern AName, uint Timing)
        {
            CTHIDRpALibrary.CTHIDDEVICECONTROL_TalrerioLedPatternTiming SetCtrl = new CTHIDRpALibrary.CTHIDDEVICECONTROL_TalrerioLedPatternTiming();

            // Unlike SetLEDPatternTiming, this uses the active slot for dwIndexSlotProfile.
            SetCtrl.dwIndexSlotProfile = (uint)GetCurrentLEDActiveSlot();
            SetCtrl.dwTarget = 0;
            SetCtrl.patternLed_ = AName;
            SetCtrl.dwPeriodicTimeInMilliseconds = Timing;

            IntPtr SetCtrlTime = Marshal.AllocHGlobal(Marshal.SizeOf(SetCtrl));
            Marshal.StructureToPtr(SetCtrl, SetCtrlTime, false);

            uint dwFlag = 0;
            try
            {
                uint Ret;
                Ret = (HIDCtrl.SetDeviceControlParam(CTHIDRpALibrary.SETDEVICECONTROL_Msg.SETDEVICECONTROL_Msg_LedPatternPeriodTiming, SetCtrlTime, dwFlag));
                return true;
            }
            catch (Exception ex)
            {
                Util.PrintDebug(ex.Message);
                return false;
            }
            finally
            {
                Marshal.FreeHGlobal(SetCtrlTime);
            }
        }

        /// <summary>
        /// Reads the direction flag and direction for a pattern in the active slot, target 0, and
        /// widens both enum values to uint. A non-S_OK result leaves both at the struct defaults of
        /// 0 and still returns true.
        /// </summary>
        public bool GetCurrentActiveLEDPatternDirectionFlag(CTHIDRpALibrary.CTLED_Pattern AName, ref uint DirectionFlag, ref uint Direction)
        {
            CTHIDRpALibrary.CTHIDDEVICECONTROL_TalrerioLedPatternDirection GetCtrl = new CTHIDRpALibrary.CTHIDDEVICECONTROL_TalrerioLedPatternDirection();

            GetCtrl.dwIndexSlotProfile = (uint)GetCurrentLEDActiveSlot();
            GetCtrl.dwTarget = 0;
            GetCtrl.patternLed_ = AName;

            IntPtr GetCtrlTime = Marshal.AllocHGlobal(Marshal.SizeOf(GetCtrl));
            Marshal.StructureToPtr(GetCtrl, GetCtrlTime, false);

            uint dwFlag = 0;

            try
            {
                if (HIDCtrl.GetDeviceControlParam(CTHIDRpALibrary.GETDEVICECONTROL_Msg.GETDEVICECONTROL_Msg_LedPatternDirection, GetCtrlTime, dwFlag) == HRes.S_OK)
                {
                    GetCtrl = (CTHIDRpALibrary.CTHIDDEVICECONTROL_TalrerioLedPatternDirection)Marshal.PtrToStructure(GetCtrlTime, typeof(CTHIDRpALibrary.CTHIDDEVICECONTROL_TalrerioLedPatternDirection));
                }

                DirectionFlag = Convert.ToUInt32(GetCtrl.flagLedPatternDirection);
                Direction = Convert.ToUInt32(GetCtrl.directionLed);
                return true;
            }
            catch (Exception ex)
            {
                Util.PrintDebug(ex.Message);
                return false;
            }
            finally
            {
                Marshal.FreeHGlobal(GetCtrlTime);
            }
        }

        /// <summary>
        /// Writes the direction flag and direction for an explicit slot and target, with the target
        /// defaulting to 0. As with the timing setters, true means only that no exception was
        /// thrown.
        /// </summary>
        public bool SetLEDPatternDirection(uint ASlotIndex, CTHIDRpALibrary.CTLED_Pattern AName, CTHIDRpALibrary.CTLED_PatternDirectionFlag DirectionFlag, CTHIDRpALibrary.CTLED_PatternDirection Direction, uint dwTarget = 0)
        {
            CTHIDRpALibrary.CTHIDDEVICECONTROL_TalrerioLedPatternDirection SetCtrl = new CTHIDRpALibrary.CTHIDDEVICECONTROL_TalrerioLedPatternDirection();

            SetCtrl.dwTarget = dwTarget;
            SetCtrl.dwIndexSlotProfile = ASlotIndex;
            SetCtrl.patternLed_ = AName;
            SetCtrl.flagLedPatternDirection = DirectionFlag;
            SetCtrl.directionLed = Direction;

            IntPtr SetCtrlTime = Marshal.AllocHGlobal(Marshal.SizeOf(SetCtrl));
            Marshal.StructureToPtr(SetCtrl, SetCtrlTime, false);

            uint dwFlag = 0;
            try
            {
                uint Ret;
                Ret = (HIDCtrl.SetDeviceControlParam(CTHIDRpALibrary.SETDEVICECONTROL_Msg.SETDEVICECONTROL_Msg_LedPatternDirection, SetCtrlTime, dwFlag));
                return true;
            }
            catch (Exception ex)
            {
                Util.PrintDebug(ex.Message);
                return false;
            }
            finally
            {
                Marshal.FreeHGlobal(SetCtrlTime);
            }
        }

        /// <summary>
        /// Sends the same message as SetLEDPatternDirection with target 0. False means only that an
        /// exception was caught.
        /// </summary>
        public bool SetCurrentActiveLEDPatternDirection(CTHIDRpALibrary.CTLED_Pattern AName, CTHIDRpALibrary.CTLED_PatternDirectionFlag DirectionFlag, CTHIDRpALibrary.CTLED_PatternDirection Direction)
        {
            CTHIDRpALibrary.CTHIDDEVICECONTROL_TalrerioLedPatternDirection SetCtrl = new CTHIDRpALibrary.CTHIDDEVICECONTROL_TalrerioLedPatternDirection();

            // The active slot is used here. To address a specific slot, use SetLEDPatternDirection.
            SetCtrl.dwIndexSlotProfile = (uint)GetCurrentLEDActiveSlot();
            SetCtrl.dwTarget = 0;
            SetCtrl.patternLed_ = AName;
            SetCtrl.flagLedPatternDirection = DirectionFlag;
            SetCtrl.directionLed = Direction;

            IntPtr SetCtrlTime = Marshal.AllocHGlobal(Marshal.SizeOf(SetCtrl));
            Marshal.StructureToPtr(SetCtrl, SetCtrlTime, false);

            uint dwFlag = 0;
            try
            {
                uint Ret;
                Ret = (HIDCtrl.SetDeviceControlParam(CTHIDRpALibrary.SETDEVICECONTROL_Msg.SETDEVICECONTROL_Msg_LedPatternDirection, SetCtrlTime, dwFlag));
                return true;
            }
            catch (Exception ex)
            {
                Util.PrintDebug(ex.Message);
                return false;
            }
            finally
            {
                Marshal.FreeHGlobal(SetCtrlTime);
            }
        }

        /// <summary>
        /// Fills all eight colour sets with full alpha and fixed channel values. Groups 0 to 6 get
        /// the same values as the KBGroup0 defaults for entries 0 to 6, and group 7 gets 0xff on
        /// every channel. Nothing is sent to the device here.
        /// </summary>
        public void Rainbow()
        {
            GroupAlpha = 0xff;
            GroupRed = 0xff;
            GroupGreen = 0x0;
            GroupBlue = 0x0;

            GroupAlpha1 = 0xff;
            GroupRed1 = 0xff;
            GroupGreen1 = 127;
            GroupBlue1 = 0x0;

            GroupAlpha2 = 0xff;
            GroupRed2 = 0xff;
            GroupGreen2 = 0xff;
            GroupBlue2 = 0x0;

            GroupAlpha3 = 0xff;
            GroupRed3 = 0x0;
            GroupGreen3 = 0xff;
            GroupBlue3 = 0x0;

            GroupAlpha4 = 0xff;
            GroupRed4 = 0x0;
            GroupGreen4 = 0x0;
            GroupBlue4 = 0xff;

            GroupAlpha5 = 0xff;
            GroupRed5 = 75;
            GroupGreen5 = 0x0;
            GroupBlue5 = 130;

            GroupAlpha6 = 0xff;
            GroupRed6 = 148;
            GroupGreen6 = 0x0;
            GroupBlue6 = 211;

            GroupAlpha7 = 0xff;
            GroupRed7 = 0xff;
            GroupGreen7 = 0xff;
            GroupBlue7 = 0xff;
        }

        #endregion
        #endregion
    }
}
