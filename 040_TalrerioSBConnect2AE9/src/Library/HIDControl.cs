/*
 * Wraps a native HID control COM object for one USB device. The constructor loads the CTHIDRpA
 * library from the Platform subfolder beside the executable and gets its interface. It then
 * initializes the object, registers a notification callback and opens the device by vendor ID,
 * product ID and serial number. A successful open records whether a firmware update is flagged and
 * caches the device's feature mask, which IsFeatureAvailable and NeedFWUpdate read later. The LED
 * pattern, timing and direction methods each copy a request struct into unmanaged memory, pass it
 * to GetDeviceControlParam or SetDeviceControlParam, read any reply back and free the buffer.
 * Uninitialize must be called to close the device and release the COM reference, because the
 * finalizer only logs.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;

namespace Talrerio.SBConnect2.AE9.Library
{
    public partial class HIDControl
    {
        //
        // Dll for COM Class
        //
        private const string Guid_CCTHIDRpA = "335871C5-0D55-4FF6-9CE9-F5A3479F1D1F"; // Class ID from CTHIDRpA.IDL
        /// <summary>
        /// Class and interface identifiers handed to CTCreateInstanceEx; they select which COM
        /// class is instantiated and which interface pointer comes back in Ptr_Interface.
        /// </summary>
        private const string Guid_ICTHIDRpA = "66DE3850-3DBF-4FD7-956F-3B0E0A5AD56C"; // Interface ID from CTHIDRpA.IDL
        /// <summary>
        /// Library file name that CreateComObject loads from the Platform subfolder under the
        /// application base directory.
        /// </summary>
        private const string CTHIDRpA_DLL = "CTHIDRpA.dll";

        //
        // Dll Path for COM Class
        //
        private const string CTHIDRpA_DLL_Path = "Platform";

        //
        // HW Info
        //
        protected MalcolmLegacy.CTPRODUCTIDINFO HWProductInfo;

        //
        // COM Interface
        //
        public CTHIDRpALibrary.ICTHIDRpA HIDCtrl;

        //
        // HID Interface
        //
        private IntPtr Ptr_Interface = IntPtr.Zero;
        /// <summary>
        /// Passed unchanged as the user-data argument when the notification callback is registered;
        /// nothing in this class assigns it, so it stays IntPtr.Zero.
        /// </summary>
        private IntPtr lparamUserData = IntPtr.Zero;

        //
        // Device Serial Number
        //
        private string DeviceSerialNumber;

        //
        // Demo Mode
        //
        private bool DemoMode = false;

        //
        // Open Result
        //
        private bool bHasInitialized;

        /// <summary>
        /// Cleared at the start of each initialize attempt and set only by an open that succeeds
        /// with detail code 101; NeedFWUpdate reports it for keyboards and mice.
        /// </summary>
        private bool bNeedFWUpdate;

        //
        // Device Category
        //
        private DeviceCategory nDeviceCategory;

        //
        // CT_HIDMalcolmRpA
        //
        private CTHIDRpALibrary.PFNCTHIDRPANOTIFYPROC CTHIDRpANotifyProc;
        public const int nNumTotalKeyboardKeys = 127;

        // Callback for User
        private PFNCBAudioPromptCtrl CBAudioPromptCtrl;

        // Callback AutoSleepMode for User
        private PFNCBAutoSleepMode CBAutoSleepMode;

        // Callback OutputTargetCtrl for User
        private PFNCBOutputTargetCtrl CBOutputTargetCtrl;

        // Device Control
        private CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetFeatureMask FeatureMask;

        // Callback NLEDOnOff for User
        private PFNLEDONOFMode CBLEDonoff;

        // Callback NLEDActiveSlot for User
        private PFNLEDActiveSlotMode CBLEDActiveSlot;

        // Callback NLEDActivePattern for User
        private PFNLEDActivePatternMode CBLEDActivePattern;

        // Callback NLEDActivePatternTiming for User
        private PFNLEDActivePatternModeTiming CBLEDActivePatternTiming;

        // Callback NLEDActivePatternDirection for User
        private PFNLEDActiveWavePatternModeDirection CBLEDActivePatternDirection;

        // Callback NLEDSlotProfileName for User
        private PFNLEDSlotProfileName CBLEDSlotProfileName;

        // Callback for LEDSlotColor (LED 0)
        private PFNLEDSlotColor CBLEDColor;

        // Callback for LEDSlotColorPattern
        private PFNLEDSlotColorPattern CBLEDColorPattern;

        // Callback for LEDSlotProfile
        private PFNLEDV2ProfileParam LEDV2ProfileParam;

        // Callback for Triggering LED Settings
        private PFNLEDV2SettingsParamChange LEDV2SettingsParamChange;

        // Callback for TalrerioPerformance
        private PFNPerformanceActiveDpiPreset CBPerformanceActiveDpiPreset;

        // Callback for KBPerKeyPerKeyInfo
        private PFNKEYBOARD_PERKEYINFO CBKeyboardPerKeyInfo;

        /// <summary>
        /// Eight colour sets, group 0 (no suffix) through group 7, each made of alpha, red, green
        /// and blue bytes from 0x00 to 0xFF; Rainbow fills all of them.
        /// </summary>
        public byte GroupAlpha;
        public byte GroupRed;
        public byte GroupGreen;
        public byte GroupBlue;
        public byte GroupAlpha1;
        public byte GroupRed1;
        public byte GroupGreen1;
        public byte GroupBlue1;
        public byte GroupAlpha2;
        public byte GroupRed2;
        public byte GroupGreen2;
        public byte GroupBlue2;
        public byte GroupAlpha3;
        public byte GroupRed3;
        public byte GroupGreen3;
        public byte GroupBlue3;
        public byte GroupAlpha4;
        public byte GroupRed4;
        public byte GroupGreen4;
        public byte GroupBlue4;
        public byte GroupAlpha5;
        public byte GroupRed5;
        public byte GroupGreen5;
        public byte GroupBlue5;
        public byte GroupAlpha6;
        public byte GroupRed6;
        public byte GroupGreen6;
        public byte GroupBlue6;
        public byte GroupAlpha7;
        public byte GroupRed7;
        public byte GroupGreen7;
        public byte GroupBlue7;

        /// <summary>
        /// The two unmanaged pointers start as IntPtr.Zero, and the three limit fields start at 8,
        /// 8 and 2.
        /// </summary>
        public uint NumLEDGroup;
        private IntPtr pArray_LedGrouping;
        private IntPtr pArray_LedColourLayer;
        private int iRow_MaxNumLedGroup = 8;
        private int iCol_MaxNumLedPerGroup = 8;
        private int iCol_MaxNumColourLayer = 2;

        /// <summary>
        /// Keyboard colour defaults: one solo colour and eight group colours, each stored as alpha,
        /// red, green and blue bytes. Groups 0 to 6 hold the same values that Rainbow writes. Group
        /// 7 here is 0x00, 0xFF, 0xFF, while Rainbow writes 0xFF, 0xFF, 0xFF.
        /// </summary>
        public byte KBSoloAlpha0 = 0xFF;
        public byte KBSoloRed0 = 0xFF;
        public byte KBSoloGreen0 = 0x00;
        public byte KBSoloBlue0 = 0xFF;
        public byte KBGroup0Alpha0 = 0xFF;
        public byte KBGroup0Red0 = 0xFF;
        public byte KBGroup0Green0 = 0x00;
        public byte KBGroup0Blue0 = 0x00;
        public byte KBGroup0Alpha1 = 0xFF;
        public byte KBGroup0Red1 = 0xFF;
        public byte KBGroup0Green1 = 0x7F;
        public byte KBGroup0Blue1 = 0x00;
        public byte KBGroup0Alpha2 = 0xFF;
        public byte KBGroup0Red2 = 0xFF;
        public byte KBGroup0Green2 = 0xFF;
        public byte KBGroup0Blue2 = 0x00;
        public byte KBGroup0Alpha3 = 0xFF;
        public byte KBGroup0Red3 = 0x00;
        public byte KBGroup0Green3 = 0xFF;
        public byte KBGroup0Blue3 = 0x00;
        public byte KBGroup0Alpha4 = 0xFF;
        public byte KBGroup0Red4 = 0x00;
        public byte KBGroup0Green4 = 0x00;
        public byte KBGroup0Blue4 = 0xFF;
        public byte KBGroup0Alpha5 = 0xFF;
        public byte KBGroup0Red5 = 0x4B;
        public byte KBGroup0Green5 = 0x00;
        public byte KBGroup0Blue5 = 0x82;
        public byte KBGroup0Alpha6 = 0xFF;
        public byte KBGroup0Red6 = 0x94;
        public byte KBGroup0Green6 = 0x00;
        public byte KBGroup0Blue6 = 0xD3;
        public byte KBGroup0Alpha7 = 0xFF;
        public byte KBGroup0Red7 = 0x00;
        public byte KBGroup0Green7 = 0xFF;
        public byte KBGroup0Blue7 = 0xFF;

        //
        // Get and Set for HW Device
        //
        private const int OffsetToGetColour = 0x4c;
        /// <summary>
        /// The get and set offsets hold the same value, 0x4c.
        /// </summary>
        private const int OffsetToSetColour = 0x4c;

        private UInt32 dwFlagForApplySettings = 1;
        public UInt32 activeKBTimingBPM;
        /// <summary>
        /// The active keyboard pattern, direction and direction flag start as all-bits-set values
        /// cast to their enums (UInt32.MaxValue and -1) instead of zero.
        /// </summary>
        public CTHIDRpALibrary.CTLED_Pattern activeKBPattern = (CTHIDRpALibrary.CTLED_Pattern)UInt32.MaxValue;
        public CTHIDRpALibrary.CTLED_PatternDirection activeKBPatternDirection = (CTHIDRpALibrary.CTLED_PatternDirection)(-1);
        public CTHIDRpALibrary.CTLED_PatternDirectionFlag activeKBDirectionFlag = (CTHIDRpALibrary.CTLED_PatternDirectionFlag)(-1);
        public Boolean bGlobalPatternMode = false;
        public Boolean bKeyboardOnOffAvailable = false;

        //
        // Profile IDs
        //
        uint nProfileMainID = UInt32.MaxValue;
        /// <summary>
        /// Both profile IDs start at UInt32.MaxValue, and bSetProfileID starts false.
        /// </summary>
        uint nProfileSubID = UInt32.MaxValue;

        Boolean bSetProfileID = false;
        

        //
        // Constructor
        //
        public HIDControl(MalcolmLegacy.CTPRODUCTIDINFO AProductInfo, string ADeviceSerialNumber, UInt32 LedFlag, UInt32 TotalLeds, Boolean ADemoMode)
        {
            // These fields must be set before CreateComObject runs, because InitializeHIDCtrlEx
            // opens the device using the vendor and product IDs from HWProductInfo and the stored
            // serial number.
            HWProductInfo = AProductInfo;
            DeviceSerialNumber = ADeviceSerialNumber;
            DemoMode = ADemoMode;

            // The LED flag and total are passed through to Open, which receives them cut to 16
            // bits.
            UInt32 UniqueFlag = LedFlag;
            UInt32 UniqueLeds = TotalLeds;

            // Register Call Back
            CTHIDRpANotifyProc = OnCTHIDRpANotify;

            // Create Interface
            Util.PrintDebug("Create HIDControl: " + Util.GetDeviceID(HWProductInfo.infoProduct.infoProductUSB.dwVendorID, HWProductInfo.infoProduct.infoProductUSB.dwProductID));

            // The callback delegate is assigned before this call because InitializeHIDCtrlEx
            // registers CTHIDRpANotifyProc. Holding it in a field also keeps the delegate
            // reachable by the garbage collector while native code may call it. Failures are
            // caught inside, so construction completes even when the device does not open; check
            // DeviceOpenSucceeded afterwards.
            CreateComObject(Guid_CCTHIDRpA, Guid_ICTHIDRpA, UniqueFlag, UniqueLeds);
        }

        //
        // Indicate if firmware need to be updated
        //
        public Boolean NeedFWUpdate()
        {
            // Keyboards and mice report the flag recorded at open time. For any other category,
            // having bit 0x2 set in feature group 2 means no update is needed; without it the
            // method returns true.
            if (nDeviceCategory == DeviceCategory.Keyboard || nDeviceCategory == DeviceCategory.Mouse)
            {
                return bNeedFWUpdate;
            }
            else if (IsFeatureAvailable(2, 2))
            {
                return false;
            }
            return true;
            
        }

        /// <summary>
        /// True only for the Keyboard and Mouse categories, the same test that HasMacrosFeature
        /// uses.
        /// </summary>
        public Boolean HasPerformanceFeature()
        {
            if (nDeviceCategory == DeviceCategory.Keyboard || nDeviceCategory == DeviceCategory.Mouse)
            {
                return true;
            }
            return false;
        }

        public Boolean HasMacrosFeature()
        {
            if (nDeviceCategory == DeviceCategory.Keyboard || nDeviceCategory == DeviceCategory.Mouse)
            {
                return true;
            }
            return false;
        }

        

        //
        // Uninitialize
        //
        ~HIDControl()
        {
            // The finalizer only logs; it neither closes the device nor releases the COM
            // reference, so Uninitialize has to be called explicitly.
            Util.PrintDebug("Release HIDControl: " + Util.GetDeviceID(HWProductInfo.infoProduct.infoProductUSB.dwVendorID, HWProductInfo.infoProduct.infoProductUSB.dwProductID));
        }

        public void Uninitialize()
        {
            // After this call HIDCtrl is null and DeviceOpenSucceeded returns false, so the device
            // control methods below can no longer reach the device.
            ReleaseComObject();
        }

        //
        // COM
        //
        private void CreateComObject(String ACLSGUID, String AIGUID, UInt32 LedFlag, UInt32 TotalLeds)
        {
            // Any exception from GUID parsing, library loading or interface wrapping is caught and
            // logged. In that case bHasInitialized stays false.
            Util.PrintDebug("Create COM GUID: " + ACLSGUID.ToString());

            try
            {
                Guid ClassID = new Guid(ACLSGUID);
                Guid InterfaceID = new Guid(AIGUID);
                UInt32 UniqueFlag = LedFlag;
                UInt32 UniqueLeds = TotalLeds;
                // Absolute path of the COM library; for example, a base directory of C:\App\ gives
                // C:\App\Platform\CTHIDRpA.dll.
                String AdllPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, CTHIDRpA_DLL_Path + System.IO.Path.DirectorySeparatorChar + CTHIDRpA_DLL);

                //
                // Call COM CreateInstanceEx
                //
                CTIntrfuLibrary.CTINTRFCRESULT nHR = CTIntrfuLibrary.CTCreateInstanceEx(
                                                        ref ClassID,
                                                        IntPtr.Zero,
                                                        0,
                                                        ref InterfaceID,
                                                        null,
                                                        null,
                                                        AdllPath,
                                                        null,
                                                        ref Ptr_Interface);

                // Only on success is the raw IUnknown pointer in Ptr_Interface wrapped as the
                // managed interface. On any other result nothing further happens, and the object
                // stays uninitialized with HIDCtrl null.
                if (nHR == CTIntrfuLibrary.CTINTRFCRESULT.CTINTRFCRESULT_Success)
                {
                    //
                    // Get Interface
                    //
                    HIDCtrl = (CTHIDRpALibrary.ICTHIDRpA)Marshal.GetObjectForIUnknown(Ptr_Interface);

                    // If initialize, callback registration or open fails, the partly built object
                    // is torn down at once. bHasInitialized is still false at that point, so
                    // ReleaseComObject skips Close and Shutdown.
                    if (InitializeHIDCtrlEx(HWProductInfo.infoProduct.infoProductUSB.dwVendorID, HWProductInfo.infoProduct.infoProductUSB.dwProductID, DeviceSerialNumber, UniqueFlag, UniqueLeds))
                    {
                        bHasInitialized = true;
                    }
                    else
                    {
                        ReleaseComObject();
                    }

                }
            }
            catch (Exception ex)
            {
                // Only the message is logged; the caller learns of the failure through
                // DeviceOpenSucceeded.
                Util.PrintDebug("COM initialization fail: " + ex.Message);
            }
        }

        //
        // Release COM object
        //
        private void ReleaseComObject()
        {
            // Teardown runs in this order: unregister the callback, then Close and Shutdown only
            // if the open succeeded, drop the managed wrapper and release the raw pointer. After
            // that, unused libraries are freed and the state is reset.
            Util.PrintDebug("HIDControl Release COM: " + Guid_CCTHIDRpA);

            // With no interface pointer, as after a failed create or a second call, the COM steps
            // are skipped, but library freeing and the flag reset still run.
            if (Ptr_Interface != IntPtr.Zero)
            {
                if (HIDCtrl != null)
                {
                    // Unregister call back
                    UInt32 dwTimeoutMilliseconds = 0;
                    // The timeout of 0 used here is passed to every device call in this class.
                    HIDCtrl.UnregisterNotificationCallback(dwTimeoutMilliseconds);

                    // Close this API on stop
                    if (bHasInitialized)
                    {
                        // Close and Shutdown are paired and run only for an object whose open
                        // succeeded; a failed open skips both.
                        HIDCtrl.Close(dwTimeoutMilliseconds);

                        Util.PrintDebug("WPF AAAAA HIDControl HIDCtrl.Close()");
                        HIDCtrl.Shutdown(dwTimeoutMilliseconds);
                    }

                    //
                    // Release Interface
                    //
                    HIDCtrl = null;
                }

                // Release the reference
                Marshal.Release(Ptr_Interface);
                // Zeroing the pointer makes any later call skip the release, so the reference is
                // released once.
                Ptr_Interface = IntPtr.Zero;
            }

            // The call will free unused libraries
            CTIntrfuLibrary.CTFreeUnusedLibrariesEx();

            if (CTHIDRpANotifyProc != null)
            {
                // The delegate is dropped only after the callback has been unregistered above.
                CTHIDRpANotifyProc = null;
            }

            // Resets the state that DeviceOpenSucceeded reports.
            bHasInitialized = false;
        }

        //
        // Initialize HIDControl interface
        //
        private bool InitializeHIDCtrlEx(UInt32 AVenderID, UInt32 AProductID, string ADeviceSerialNumber, UInt32 LedInfoFlag, UInt32 TotalNumLeds)
        {
            // The steps are Initialize, RegisterNotificationCallback, Open and then the
            // feature-mask query, and each runs only if the one before it succeeded. The result is
            // true only when Open returned S_OK or S_FALSE.
            bNeedFWUpdate = false;
            Boolean bOpenResult = false;
            UInt32 dwTimeoutMilliseconds = 0;
            int dwDetailErrorCode = 0;
            ushort wCallbackId = 0;
            // The LED flag and count are truncated to 16 bits for Open; for example, 0x00010005
            // becomes 0x0005.
            ushort UniqueFlag = (ushort)LedInfoFlag;
            ushort UniqueLeds = (ushort)TotalNumLeds;

            try
            {
                // The fixed value 0x00010007 is passed as the first Initialize argument; any other
                // status ends the sequence with false.
                uint hr = HIDCtrl.Initialize(0x00010007, dwTimeoutMilliseconds);
                if (hr == HRes.S_OK)
                {
                    // wCallbackId receives the ID from the registration but is not kept after this
                    // method returns.
                    if (HIDCtrl.RegisterNotificationCallback(CTHIDRpANotifyProc, lparamUserData, dwTimeoutMilliseconds, (IntPtr)0, ref wCallbackId) == HRes.S_OK)
                    {
                        // The vendor and product IDs are also cut to 16 bits. dwDetailErrorCode is
                        // filled in alongside hresult and is checked even when the open succeeded.
                        uint hresult = HIDCtrl.Open((ushort)AVenderID, (ushort)AProductID, ADeviceSerialNumber, UniqueFlag, UniqueLeds, null, out dwDetailErrorCode, dwTimeoutMilliseconds);

                        Util.PrintDebug("WPF AAAAA HIDControl HIDCtrl.Open(" + AProductID.ToString() + "), hr = " + hresult.ToString());

                        //
                        // Open Result
                        //
                        bOpenResult = (hresult == HRes.S_OK) || (hresult == HRes.S_FALSE);
                        // S_FALSE counts as an open too, so the detail code and feature mask are
                        // still read in that case.
                        if (bOpenResult)
                        {
                            Util.PrintDebug("dwDetailErrorCode = " + dwDetailErrorCode.ToString());

                            // Detail code 101 on an otherwise successful open marks the device as
                            // needing a firmware update.
                            if (dwDetailErrorCode == 101)
                            {
                                bNeedFWUpdate = true;
                            }
                            //
                            // Device Control
                            //
                            // The sizeof operator may not be used. Use the System.Runtime.InteropServices.Marshal.SizeOf method instead.
                            IntPtr pFeatureMask = Marshal.AllocHGlobal(Marshal.SizeOf(FeatureMask));
                            // The buffer is handed to the device without being filled first. Its
                            // contents are copied into FeatureMask only when the query returns
                            // S_OK; otherwise FeatureMask keeps its earlier value.
                            try
                            {
                                uint devControlResult = HIDCtrl.GetDeviceControlParam(CTHIDRpALibrary.GETDEVICECONTROL_Msg.GETDEVICECONTROL_FEATUREMASK, pFeatureMask, dwTimeoutMilliseconds);
                                if (devControlResult == HRes.S_OK)
                                {
                                    FeatureMask = (CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetFeatureMask)Marshal.PtrToStructure(pFeatureMask, typeof(CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetFeatureMask));
                                }
                            }
                            catch (Exception e)
                            {
                                Util.PrintDebug(e.Message);
                            }

                            // Freed outside the try, so the buffer is released whether the query
                            // succeeded, failed or threw.
                            Marshal.FreeHGlobal(pFeatureMask);
                        }

                    }

                }
            }
            catch (Exception ex)
            {
                Util.PrintDebug(ex.Message);
            }
            // The outcome of the feature-mask query does not change the result; only the open
            // status decides it.
            return bOpenResult;
        }



        //
        // Initialize HIDControl interface
        //
        private bool InitializeHIDCtrl(UInt32 AVenderID, UInt32 AProductID, string ADeviceSerialNumber)
        {
            // Same sequence as InitializeHIDCtrlEx, except that Open receives 0 for both the LED
            // flag and the LED count.
            bNeedFWUpdate = false;
            Boolean bOpenResult = false;
            UInt32 dwTimeoutMilliseconds = 0;
            int dwDetailErrorCode = 0;
            ushort wCallbackId = 0;
            ushort UniqueFlag = 0;
            ushort UniqueLeds = 0;
            try
            {
                uint hr = HIDCtrl.Initialize(0x00010007, dwTimeoutMilliseconds);
                if (hr == HRes.S_OK)
                {
                    if (HIDCtrl.RegisterNotificationCallback(CTHIDRpANotifyProc, lparamUserData, dwTimeoutMilliseconds, (IntPtr)0, ref wCallbackId) == HRes.S_OK)
                    {
                        uint hresult = HIDCtrl.Open((ushort)AVenderID, (ushort)AProductID, ADeviceSerialNumber, UniqueFlag, UniqueLeds, null, out dwDetailErrorCode, dwTimeoutMilliseconds);

                        Util.PrintDebug("WPF AAAAA HIDControl HIDCtrl.Open(" + AProductID.ToString() + "), hr = " + hresult.ToString());

                        //
                        // Open Result
                        //
                        bOpenResult = (hresult == HRes.S_OK) || (hresult == HRes.S_FALSE);
                        if (bOpenResult)
                        {
                            Util.PrintDebug("dwDetailErrorCode = " + dwDetailErrorCode.ToString());

                            if (dwDetailErrorCode == 101)
                            {
                                bNeedFWUpdate = true;
                            }
                            //
                            // Device Control
                            //
                            // The sizeof operator may not be used. Use the System.Runtime.InteropServices.Marshal.SizeOf method instead.
                            IntPtr pFeatureMask = Marshal.AllocHGlobal(Marshal.SizeOf(FeatureMask));
                            try
                            {
                                uint devControlResult = HIDCtrl.GetDeviceControlParam(CTHIDRpALibrary.GETDEVICECONTROL_Msg.GETDEVICECONTROL_FEATUREMASK, pFeatureMask, dwTimeoutMilliseconds);
                                if (devControlResult == HRes.S_OK)
                                {
                                    FeatureMask = (CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetFeatureMask)Marshal.PtrToStructure(pFeatureMask, typeof(CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetFeatureMask));
                                }
                            }
                            catch (Exception e)
                            {
                                Util.PrintDebug(e.Message);
                            }

                            Marshal.FreeHGlobal(pFeatureMask);
                        }

                    }

                }
            }
            catch (Exception ex)
            {
                Util.PrintDebug(ex.Message);
            }
            return bOpenResult;
        }



        /// <summary>
        /// True only after CreateComObject has completed the full initialize-and-open sequence, and
        /// false again once Uninitialize has run.
        /// </summary>
        public Boolean DeviceOpenSucceeded()
        {
            return bHasInitialized;
        }

        //
        // Feature check
        // AGroupNum:   Feature mask group number, 0 ~ 15
        // AFeatureMask: Please refer to CTHIDRpA_WPF.idl  GETDEVICECONTROL_FEATUREMASK_Group0~ GETDEVICECONTROL_FEATUREMASK_Group15
        //
        public Boolean IsFeatureAvailable(uint AGroupNum, uint AFeatureMask)
        {
            // Group numbers above 15 leave the mask at 0, so for those groups only an empty
            // AFeatureMask is reported as available.
            UInt32 dwExtentedFeatureMask = 0;
            switch (AGroupNum)
            {
                case 0:
                    dwExtentedFeatureMask = FeatureMask.maskFeature0.dwSupportedFeatureBitwiseMask;
                    break;

                case 1:
                    dwExtentedFeatureMask = FeatureMask.maskFeature1.dwSupportedFeatureBitwiseMask;
                    break;

                case 2:
                    dwExtentedFeatureMask = FeatureMask.maskFeature2.dwSupportedFeatureBitwiseMask;
                    break;

                case 3:
                    dwExtentedFeatureMask = FeatureMask.maskFeature3.dwSupportedFeatureBitwiseMask;
                    break;

                case 4:
                    dwExtentedFeatureMask = FeatureMask.maskFeature4.dwSupportedFeatureBitwiseMask;
                    break;

                case 5:
                    dwExtentedFeatureMask = FeatureMask.maskFeature5.dwSupportedFeatureBitwiseMask;
                    break;

                case 6:
                    dwExtentedFeatureMask = FeatureMask.maskFeature6.dwSupportedFeatureBitwiseMask;
                    break;

                case 7:
                    dwExtentedFeatureMask = FeatureMask.maskFeature7.dwSupportedFeatureBitwiseMask;
                    break;

                case 8:
                    dwExtentedFeatureMask = FeatureMask.maskFeature8.dwSupportedFeatureBitwiseMask;
                    break;

                case 9:
                    dwExtentedFeatureMask = FeatureMask.maskFeature9.dwSupportedFeatureBitwiseMask;
                    break;

                case 10:
                    dwExtentedFeatureMask = FeatureMask.maskFeature10.dwSupportedFeatureBitwiseMask;
                    break;

                case 11:
                    dwExtentedFeatureMask = FeatureMask.maskFeature11.dwSupportedFeatureBitwiseMask;
                    break;

                case 12:
                    dwExtentedFeatureMask = FeatureMask.maskFeature12.dwSupportedFeatureBitwiseMask;
                    break;

                case 13:
                    dwExtentedFeatureMask = FeatureMask.maskFeature13.dwSupportedFeatureBitwiseMask;
                    break;

                case 14:
                    dwExtentedFeatureMask = FeatureMask.maskFeature14.dwSupportedFeatureBitwiseMask;
                    break;

                case 15:
                    dwExtentedFeatureMask = FeatureMask.maskFeature15.dwSupportedFeatureBitwiseMask;
                    break;


                default:
                    break;
            }

            // Every requested bit must be set. With a group mask of 0x6, asking for 0x2 gives true
            // and asking for 0x3 gives false. An AFeatureMask of 0 is true for any group.
            if ((dwExtentedFeatureMask & AFeatureMask) == AFeatureMask)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Fills the caller's struct with the device's supported pattern list and returns whether
        /// the list holds at least one pattern.
        /// </summary>
        public Boolean EnumActiveLEDPattern(ref CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetSupportedTalrerioLedPattern GetSupportedLEDPatternCtrl)
        {
            // The caller's struct is not copied into the buffer before the call, so only the
            // device writes it.
            IntPtr pGetSupportedLEDPatternCtrl = Marshal.AllocHGlobal(Marshal.SizeOf(GetSupportedLEDPatternCtrl));
            UInt32 dwTimeoutMilliseconds = 0;

            try
            {
                if (HIDCtrl.GetDeviceControlParam(CTHIDRpALibrary.GETDEVICECONTROL_Msg.GETDEVICECONTROL_GET_SUPPORTED_TALRERIOLEDPATTERNS, pGetSupportedLEDPatternCtrl, dwTimeoutMilliseconds) == HRes.S_OK)
                {
                    GetSupportedLEDPatternCtrl = (CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetSupportedTalrerioLedPattern)Marshal.PtrToStructure(pGetSupportedLEDPatternCtrl, typeof(CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetSupportedTalrerioLedPattern));
                }
                else
                {
                    // A non-S_OK status forces the count to 0, so the method returns false. If the
                    // call throws, the count the caller passed in is left unchanged and decides
                    // the result.
                    GetSupportedLEDPatternCtrl.dwTotalNumberOfLedPattern = 0;
                }
            }
            catch (Exception e)
            {
                Util.PrintDebug(e.Message);
            }

            // The buffer is freed after the catch, so it is released on the exception path as
            // well.
            Marshal.FreeHGlobal(pGetSupportedLEDPatternCtrl);
            return (GetSupportedLEDPatternCtrl.dwTotalNumberOfLedPattern != 0);
        }

        public int GetCurrentActiveLEDPattern()
        {
            // The pattern of whichever slot GetCurrentLEDActiveSlot reports is returned, with the
            // slot number cast to uint.
            uint idx = (uint)GetCurrentLEDActiveSlot();
            int activePattern = GetLEDPatternBySlotIndex(idx);
            return activePattern;
        }

        public int GetLEDPatternBySlotIndex(uint ASlotIndex)
        {
            // The slot index is written into the request buffer before the call so the device
            // knows which slot to report.
            CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetTalrerioLedPattern GetLEDPatternCtrl = new CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetTalrerioLedPattern();
            uint activeSlot = ASlotIndex;
            Util.PrintDebug("ActiveSlot" + activeSlot);
            GetLEDPatternCtrl.dwIndexSlotProfile = activeSlot;
            IntPtr pGetLEDPatternCtrl = Marshal.AllocHGlobal(Marshal.SizeOf(GetLEDPatternCtrl));
            Marshal.StructureToPtr(GetLEDPatternCtrl, pGetLEDPatternCtrl, false);
            UInt32 dwTimeoutMilliseconds = 0;
            try
            {
                if (HIDCtrl.GetDeviceControlParam(CTHIDRpALibrary.GETDEVICECONTROL_Msg.GETDEVICECONTROL_GET_TALRERIOLEDPATTERN, pGetLEDPatternCtrl, dwTimeoutMilliseconds) == HRes.S_OK)
                {
                    GetLEDPatternCtrl = (CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetTalrerioLedPattern)Marshal.PtrToStructure(pGetLEDPatternCtrl, typeof(CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetTalrerioLedPattern));
                }
            }
            catch (Exception e)
            {
                Util.PrintDebug(e.Message);
            }
            Marshal.FreeHGlobal(pGetLEDPatternCtrl);
            // On a non-S_OK status or an exception, the pattern field of the freshly constructed
            // request is returned instead of a value read from the device.
            return Convert.ToInt32(GetLEDPatternCtrl.patternLed_);

        }

        public void SetCurrentActiveLEDPattern(CTHIDRpALibrary.CTLED_Pattern AName)
        {
            // The pattern is written into whichever slot is active at the time of the call.
            uint idx = (uint)GetCurrentLEDActiveSlot();
            SetLEDPatternBySlotIndex(AName, idx);
        }

        public void SetLEDPatternBySlotIndex(CTHIDRpALibrary.CTLED_Pattern AName, uint ASlotIndex)
        {
            CTHIDRpALibrary.SETDEVICECONTROLPARAM_SetTalrerioLedPattern SetLEDPatternCtrl = new CTHIDRpALibrary.SETDEVICECONTROLPARAM_SetTalrerioLedPattern();
            SetLEDPatternCtrl.dwIndexSlotProfile = ASlotIndex;
            SetLEDPatternCtrl.patternLed_ = AName;
            IntPtr pSetLEDPatternCtrl = Marshal.AllocHGlobal(Marshal.SizeOf(SetLEDPatternCtrl));
            // The slot index and pattern travel together in one request buffer, which is freed
            // after the catch on every path.
            Marshal.StructureToPtr(SetLEDPatternCtrl, pSetLEDPatternCtrl, false);
            UInt32 dwTimeoutMilliseconds = 0;


            try
            {
                // The returned status is held only in hr, and the method returns nothing to its
                // caller.
                UInt32 hr = HIDCtrl.SetDeviceControlParam(CTHIDRpALibrary.SETDEVICECONTROL_Msg.SETDEVICECONTROL_TALRERIOLEDPATTERN, pSetLEDPatternCtrl, dwTimeoutMilliseconds);
            }
            catch (Exception e)
            {
                Util.PrintDebug(e.Message);
            }
            Marshal.FreeHGlobal(pSetLEDPatternCtrl);

        }

        /// <summary>
        /// Reads the timing range the device supports for the given pattern, independent of slot;
        /// the range is delivered through the three ref parameters.
        /// </summary>
        public bool GetCurrentActiveLEDPatternMaxMinStep(CTHIDRpALibrary.CTLED_Pattern AName, ref UInt32 min, ref UInt32 max, ref UInt32 step)
        {
            CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetSupportedTalrerioLedPatternTiming GetLEDPatternRter = new CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetSupportedTalrerioLedPatternTiming();
            GetLEDPatternRter.patternLed = AName;
            // The range is preset to zero, so a non-S_OK status yields 0 for min, max and step.
            GetLEDPatternRter.rangeTiming.dwMin = 0;
            GetLEDPatternRter.rangeTiming.dwMax = 0;
            GetLEDPatternRter.rangeTiming.dwStep = 0;
            IntPtr pGetLEDPatternRter = Marshal.AllocHGlobal(Marshal.SizeOf(GetLEDPatternRter));
            Marshal.StructureToPtr(GetLEDPatternRter, pGetLEDPatternRter, false);
            UInt32 dwTimeoutMilliseconds = 0;
            try
            {
                if (HIDCtrl.GetDeviceControlParam(CTHIDRpALibrary.GETDEVICECONTROL_Msg.GETDEVICECONTROL_GET_SUPPORTED_TALRERIOLEDPATTERNTIMINGS, pGetLEDPatternRter, dwTimeoutMilliseconds) == HRes.S_OK)
                {
                    GetLEDPatternRter = (CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetSupportedTalrerioLedPatternTiming)Marshal.PtrToStructure(pGetLEDPatternRter, typeof(CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetSupportedTalrerioLedPatternTiming));
                }

                min = GetLEDPatternRter.rangeTiming.dwMin;
                max = GetLEDPatternRter.rangeTiming.dwMax;
                step = GetLEDPatternRter.rangeTiming.dwStep;
                // True means only that no exception was thrown; a non-S_OK status still returns
                // true with the zero range.
                return true;
            }
            catch (Exception e)
            {
                Util.PrintDebug(e.Message);
                return false;
            }
            finally
            {
                // The finally block frees the buffer on both the return and the exception paths.
                Marshal.FreeHGlobal(pGetLEDPatternRter);
            }
        }

        public bool GetCurrentActiveLEDPatternTiming(CTHIDRpALibrary.CTLED_Pattern AName, ref UInt32 Timing)
        {
            // Reads the period in milliseconds that the device holds for the given pattern in the
            // active slot.
            CTHIDRpALibrary.CTHIDDEVICECONTROL_TalrerioLedPatternTiming GetLEDPatternTimer = new CTHIDRpALibrary.CTHIDDEVICECONTROL_TalrerioLedPatternTiming();
            // Target 0 and the active slot are written into the request before the call, and the
            // device reads the pattern from the same buffer.
            GetLEDPatternTimer.dwIndexSlotProfile = (uint)GetCurrentLEDActiveSlot();
            GetLEDPatternTimer.dwTarget = 0;
            GetLEDPatternTimer.patternLed_ = AName;
            IntPtr pGetLEDPatternTimer = Marshal.AllocHGlobal(Marshal.SizeOf(GetLEDPatternTimer));
            Marshal.StructureToPtr(GetLEDPatternTimer, pGetLEDPatternTimer, false);
            UInt32 dwTimeoutMilliseconds = 0;
            try
            {
                if (HIDCtrl.GetDeviceControlParam(CTHIDRpALibrary.GETDEVICECONTROL_Msg.GETDEVICECONTROL_GET_TALRERIOLEDPATTERNTIMING, pGetLEDPatternTimer, dwTimeoutMilliseconds) == HRes.S_OK)
                {
                    GetLEDPatternTimer = (CTHIDRpALibrary.CTHIDDEVICECONTROL_TalrerioLedPatternTiming)Marshal.PtrToStructure(pGetLEDPatternTimer, typeof(CTHIDRpALibrary.CTHIDDEVICECONTROL_TalrerioLedPatternTiming));
                }
                // Timing comes from the reply on S_OK; on any other status it is the request's
                // unset field, and true is still returned.
                Timing = GetLEDPatternTimer.dwPeriodicTimeInMilliseconds;
                return true;
            }
            catch (Exception e)
            {
                Util.PrintDebug(e.Message);
                return false;
            }
            finally
            {
                Marshal.FreeHGlobal(pGetLEDPatternTimer);
            }
        }

        /// <summary>
        /// Sets the period for the given pattern in the active slot on target 0. It returns true
        /// once the call returns without throwing, whatever status the device gives.
        /// </summary>
        public bool SetCurrentActiveLEDPatternTiming(CTHIDRpALibrary.CTLED_Pattern AName, UInt32 Timing)
        {
            CTHIDRpALibrary.CTHIDDEVICECONTROL_TalrerioLedPatternTiming SetLEDPatternTimer = new CTHIDRpALibrary.CTHIDDEVICECONTROL_TalrerioLedPatternTiming();
            SetLEDPatternTimer.dwIndexSlotProfile = (uint)GetCurrentLEDActiveSlot();
            SetLEDPatternTimer.dwTarget = 0;
            SetLEDPatternTimer.patternLed_ = AName;
            SetLEDPatternTimer.dwPeriodicTimeInMilliseconds = Timing;
            IntPtr pSetLEDPatternTimer = Marshal.AllocHGlobal(Marshal.SizeOf(SetLEDPatternTimer));
            Marshal.StructureToPtr(SetLEDPatternTimer, pSetLEDPatternTimer, false);
            UInt32 dwTimeoutMilliseconds = 0;
            try
            {
                UInt32 hr = HIDCtrl.SetDeviceControlParam(CTHIDRpALibrary.SETDEVICECONTROL_Msg.SETDEVICECONTROL_TALRERIOLEDPATTERNTIMING, pSetLEDPatternTimer, dwTimeoutMilliseconds);
                return true;
            }
            catch (Exception e)
            {
                Util.PrintDebug(e.Message);
                return false;
            }
            finally
            {
                Marshal.FreeHGlobal(pSetLEDPatternTimer);
            }
        }

        public bool GetCurrentActiveLEDPatternDirectionFlag(CTHIDRpALibrary.CTLED_Pattern AName, ref UInt32 DirectionFlag, ref UInt32 Direction)
        {
            // Addresses the active slot on target 0 with the given pattern, as the timing methods
            // do, and reads back the direction flag and direction.
            CTHIDRpALibrary.CTHIDDEVICECONTROL_TalrerioLedPatternDirection GetLEDPatternTiming = new CTHIDRpALibrary.CTHIDDEVICECONTROL_TalrerioLedPatternDirection();
            GetLEDPatternTiming.dwIndexSlotProfile = (uint)GetCurrentLEDActiveSlot();
            GetLEDPatternTiming.dwTarget = 0;
            GetLEDPatternTiming.patternLed_ = AName;
            IntPtr pGetLEDPatternTiming = Marshal.AllocHGlobal(Marshal.SizeOf(GetLEDPatternTiming));
            Marshal.StructureToPtr(GetLEDPatternTiming, pGetLEDPatternTiming, false);
            UInt32 dwTimeoutMilliseconds = 0;

            try
            {
                if (HIDCtrl.GetDeviceControlParam(CTHIDRpALibrary.GETDEVICECONTROL_Msg.GETDEVICECONTROL_GET_TALRERIOLEDPATTERNDIRECTION, pGetLEDPatternTiming, dwTimeoutMilliseconds) == HRes.S_OK)
                {
                    GetLEDPatternTiming = (CTHIDRpALibrary.CTHIDDEVICECONTROL_TalrerioLedPatternDirection)Marshal.PtrToStructure(pGetLEDPatternTiming, typeof(CTHIDRpALibrary.CTHIDDEVICECONTROL_TalrerioLedPatternDirection));
                }
                // Both enum values are converted to UInt32 for the caller. On a non-S_OK status
                // they are the request's unset fields, and true is still returned.
                DirectionFlag = Convert.ToUInt32(GetLEDPatternTiming.flagLedPatternDirection);
                Direction = Convert.ToUInt32(GetLEDPatternTiming.directionLed);
                return true;
            }
            catch (Exception e)
            {
                Util.PrintDebug(e.Message);
                return false;
            }
            finally
            {
                Marshal.FreeHGlobal(pGetLEDPatternTiming);
            }
        }

        /// <summary>
        /// Writes the pattern, direction flag and direction for the active slot in one request. It
        /// returns false only when an exception occurs.
        /// </summary>
        public bool SetCurrentActiveLEDPatternDirection(CTHIDRpALibrary.CTLED_Pattern AName, CTHIDRpALibrary.CTLED_PatternDirectionFlag DirectionFlag, CTHIDRpALibrary.CTLED_PatternDirection Direction)
        {
            CTHIDRpALibrary.CTHIDDEVICECONTROL_TalrerioLedPatternDirection SetLEDPatternTiming = new CTHIDRpALibrary.CTHIDDEVICECONTROL_TalrerioLedPatternDirection();
            SetLEDPatternTiming.dwIndexSlotProfile = (uint)GetCurrentLEDActiveSlot();
            SetLEDPatternTiming.dwTarget = 0;
            SetLEDPatternTiming.patternLed_ = AName;
            SetLEDPatternTiming.flagLedPatternDirection = DirectionFlag;
            SetLEDPatternTiming.directionLed = Direction;
            IntPtr pSetLEDPatternTiming = Marshal.AllocHGlobal(Marshal.SizeOf(SetLEDPatternTiming));
            Marshal.StructureToPtr(SetLEDPatternTiming, pSetLEDPatternTiming, false);
            UInt32 dwTimeoutMilliseconds = 0;
            try
            {
                UInt32 hr = HIDCtrl.SetDeviceControlParam(CTHIDRpALibrary.SETDEVICECONTROL_Msg.SETDEVICECONTROL_TALRERIOLEDPATTERNDIRECTION, pSetLEDPatternTiming, dwTimeoutMilliseconds);
                return true;
            }
            catch (Exception e)
            {
                Util.PrintDebug(e.Message);
                return false;
            }
            finally
            {
                Marshal.FreeHGlobal(pSetLEDPatternTiming);
            }
        }
        /// <summary>
        /// Overwrites all eight group colours with fixed values, each with alpha 0xFF. Groups 0 to
        /// 6 equal the KBGroup0 defaults, and group 7 gets 0xFF for red, green and blue. Only these
        /// fields change; nothing is sent to the device here.
        /// </summary>
        public void Rainbow()
        {
            GroupAlpha = 0xFF;
            GroupRed = 0xFF; // Red
            GroupGreen = 0x00;
            GroupBlue = 0x00;
            GroupAlpha1 = 0xFF;
            GroupRed1 = 0xFF;
            GroupGreen1 = 0x7F;
            GroupBlue1 = 0x00;
            GroupAlpha2 = 0xFF;
            GroupRed2 = 0xFF;
            GroupGreen2 = 0xFF;
            GroupBlue2 = 0x00;
            GroupAlpha3 = 0xFF;
            GroupRed3 = 0x00;
            GroupGreen3 = 0xFF;
            GroupBlue3 = 0x00;
            GroupAlpha4 = 0xFF;
            GroupRed4 = 0x00;
            GroupGreen4 = 0x00;
            GroupBlue4 = 0xFF;
            GroupAlpha5 = 0xFF;
            GroupRed5 = 0x4B;
            GroupGreen5 = 0x00;
            GroupBlue5 = 0x82;
            GroupAlpha6 = 0xFF;
            GroupRed6 = 0x94;
            GroupGreen6 = 0x00;
            GroupBlue6 = 0xD3;
            GroupAlpha7 = 0xFF;
            GroupRed7 = 0xFF;
            GroupGreen7 = 0xFF;
            GroupBlue7 = 0xFF;
        }
       
    }
}
