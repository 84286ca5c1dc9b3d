/*
 * Connects the application to the HID device library for LED pattern notifications, macro key
 * settings, the macro on/off switch, device profile slots and one audio query. Device
 * notifications arrive in the private Handle… methods, which filter them and forward them to
 * multicast delegate fields. The public SetCBFn… pairs add delegates to those fields and remove
 * them. Most getters and setters follow one pattern: fill a library struct, copy it into an
 * unmanaged block with Marshal, call HIDCtrl's general or device control entry point with a
 * message id, copy the block back on S_OK, then free it. Every profile request carries the
 * instance field m_dwProfileTypeID, and slot indices are cast to byte. Exceptions caught here are
 * logged through Util.PrintDebug rather than rethrown, and most boolean results mean only that no
 * exception occurred.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Linq;
using CTHIDRpALibrary;

using Talrerio.Platform.HIDMgr;
using System.Windows;
using log4net.Config;

namespace Talrerio.Platform.HIDMgr
{
    using ULONG = UInt32;

    public partial class HIDControl
    {
        #region HID Callback
        /// <summary> With the LEDID, iLumination device will call this HID function to notify the pattern timing mode is changed.
        /// HID call-back from HID-MODULE to device control panel( app )</summary>
        private void HandleDeviceControlStatusLEDActivePatternTimingModeNotifyCallback(CTHIDDEVICECONTROL_TalrerioLedPatternTiming AData)
        {
            // Exceptions thrown by subscribers are caught and logged here. Invoking a multicast
            // delegate stops at the first handler that throws, so later subscribers do not run for
            // that notification.
            try
            {
                // Notifications with an Unknown pattern are dropped before anything is logged or
                // forwarded, so subscribers only ever see known patterns.
                if (AData.patternLed_ == CTHIDRpALibrary.CTLED_Pattern.CTLED_Pattern_Unknown)
                {
                    Util.PrintDebug("CTLED_Pattern_Unknown!!! ");
                    return;
                }

                // The pattern name and the period are joined with no separator, so the log shows
                // the period's digits right after the pattern name.
                Util.PrintDebug("Callback Set LED Active Pattern Timing Control: " + AData.patternLed_.ToString() + AData.dwPeriodicTimeInMilliseconds.ToString());

                // An event delegate field with no subscribers is null, and invoking it would throw
                // a NullReferenceException. The check skips forwarding when nobody is listening.
                if (CBLEDActivePatternTiming != null)
                {
                    // The pattern enum and the period are converted to the plain numeric types the
                    // delegate signature takes.
                    CBLEDActivePatternTiming((uint)AData.patternLed_, (int)AData.dwPeriodicTimeInMilliseconds);
                }
            }
            catch (Exception e)
            {
                Util.PrintDebug(e.Message);
            }
        }

        /// <summary> With the LEDID, iLumination device will call this HID function to notify the active pattern timing mode is changed.
        /// SetCBFnLEDActivePatternTimingMode, SetCBFnLEDActivePatternTimingMode_Unregister are used to set/remove subscriber function into/from HIDControl.d_DeviceControlStatusLEDActivePatternTimingModeNotifyCallback</summary>
        public void SetCBFnLEDActivePatternTimingMode(PFNLEDActivePatternModeTiming ledAPattern)
        {
            // += appends to the multicast list. Registering the same delegate twice makes it run
            // twice per notification.
            CBLEDActivePatternTiming += ledAPattern;
        }

        /// <summary>
        /// 2015/04, SetCBFnLEDActivePatternTimingMode_Unregister are used to remove subscriber function from HIDControl.d_DeviceControlStatusLEDActivePatternTimingModeNotifyCallback
        /// </summary>
        public void SetCBFnLEDActivePatternTimingMode_Unregister(PFNLEDActivePatternModeTiming ledAPattern)
        {
            // -= removes the last registered occurrence of the delegate. Removing one that was
            // never added leaves the list unchanged.
            CBLEDActivePatternTiming -= ledAPattern;
        }

        /// <summary>
        /// With the LEDID, iLumination device will call this HID function to notify the pattern timing mode is changed.
        /// </summary>
        /// <param name="AData"></param>
        private void HandleDeviceControlStatusLEDActivePatternDirectionModeNotifyCallback(CTHIDDEVICECONTROL_TalrerioLedPatternDirection AData)
        {
            try
            {
                // Unlike the timing handler, this one logs before the Unknown check, so Unknown
                // notifications still appear in the log.
                Util.PrintDebug("Callback Set LED Active Pattern Direction Control: " + AData.patternLed_.ToString() + AData.flagLedPatternDirection.ToString() + AData.directionLed.ToString());

                // Unknown patterns stop here, and subscribers are not called for them.
                if (AData.patternLed_ == CTHIDRpALibrary.CTLED_Pattern.CTLED_Pattern_Unknown)
                {
                    Util.PrintDebug("CTLED_Pattern_Unknown!!! ");
                    return;
                }

                if (CBLEDActivePatternDirection != null)
                {
                    // Pattern, direction flag and direction are forwarded in that order, each cast
                    // to uint.
                    CBLEDActivePatternDirection((uint)AData.patternLed_, (uint)AData.flagLedPatternDirection, (uint)AData.directionLed);
                }
            }
            catch (Exception e)
            {
                Util.PrintDebug(e.Message);
            }
        }

        /// <summary>
        ///With the LEDID, iLumination device will call this HID function to callback active pattern direction is to be changed.
        /// </summary>
        public void SetCBFnLEDActiveWavePatternDirectionMode(PFNLEDActiveWavePatternModeDirection ledAPattern)
        {
            // The delegate is appended to the same list that the direction handler above invokes.
            CBLEDActivePatternDirection += ledAPattern;
        }

        /// <summary>
        ///With the LEDID, iLumination device will call this HID function to callback active pattern direction is to be changed.
        /// </summary>
        public void SetCBFnLEDActiveWavePatternDirectionMode_Unregister(PFNLEDActiveWavePatternModeDirection ledAPattern)
        {
            // A delegate that was never registered is ignored, and the list stays as it was.
            CBLEDActivePatternDirection -= ledAPattern;
        }

        /// <summary>
        /// Virtual Port notification for device control to update Slot profile device name
        /// </summary>
        /// <param name="AData"></param>
        private void HandleDeviceControlStatusLedSlotProfileNameNotifyCallback(CTHIDRpALibrary.CTHIDDEVICECONTROL_TalrerioLedSlotProfileName AData)
        {
            // This handler has no try/catch, so an exception from a subscriber propagates back to
            // whoever invoked the handler.
            Util.PrintDebug("Callback Set Led Slot Profile Name ");

            if (CBLEDSlotProfileName != null)
            {
                // Only dwIndex from the notification is forwarded. No other field of AData reaches
                // the subscribers.
                CBLEDSlotProfileName(AData.dwIndex);
            }
        }

        /// <summary>
        /// 2015/04, Subscriber function set into HIDControl.d_DeviceControlStatusLedSlotProfileNameNotifyCallback
        /// </summary>
        public void SetCBFnLEDSlotProfileName(PFNLEDSlotProfileName AFunction)
        {
            // Adds to the list invoked by the slot profile name handler above. Duplicate
            // registrations run once each.
            CBLEDSlotProfileName += AFunction;
        }

        /// <summary>
        /// 2015/04, Subscriber function removed from HIDControl.d_DeviceControlStatusLedSlotProfileNameNotifyCallback
        /// </summary>
        public void SetCBFnLEDSlotProfileName_Unregister(PFNLEDSlotProfileName AFunction)
        {
            // Removes the last matching registration, if there is one.
            CBLEDSlotProfileName -= AFunction;
        }

        /// <summary>
        ///This function is used while call back of Keyboard per key (Form MainForm.cs)
        /// </summary>
        public void SetCBFnKeyboardPerKeyInfo(PFNKEYBOARD_PERKEYINFO AFunction)
        {
            // These methods only add to or remove from the delegate lists. Nothing in this file
            // invokes the keyboard, mouse, logo or simulation-stop lists.
            CBKeyboardPerKeyInfo += AFunction;
        }

        /// <summary>
        ///This function is used while call back of Keyboard per key (Form MainForm.cs)
        /// </summary>
        public void SetCBFnKeyboardPerKeyInfo_Unregister(PFNKEYBOARD_PERKEYINFO AFunction)
        {
            // Removing a delegate that is not registered has no effect.
            CBKeyboardPerKeyInfo -= AFunction;
        }

        /// <summary>
        ///This function is used while call back of Mouse per key (Form MainForm.cs)
        /// </summary>
        public void SetCBFnMousePerKeyInfo(PFNMOUSE_PERKEYINFO AFunction)
        {
            // Appends the mouse per-key subscriber. Registering it twice means two calls per
            // event.
            CBMousePerKeyInfo += AFunction;
        }

        /// <summary>
        ///This function is used while call back of Mouse per key (Form MainForm.cs)
        /// </summary>
        public void SetCBFnMousePerKeyInfo_Unregister(PFNMOUSE_PERKEYINFO AFunction)
        {
            // Removes the last matching mouse per-key registration.
            CBMousePerKeyInfo -= AFunction;
        }

        /// <summary>
        ///This function is used while call back of Mouse XLogo  (Form MainForm.cs)
        /// </summary>
        public void SetCBFnMouseXLogo(PFNMOUSE_XLOGO AFunction)
        {
            // Appends the logo subscriber to its multicast list.
            CBMouseXLogo += AFunction;
        }

        /// <summary>
        ///This function is used while call back of Mouse XLogo  (Form MainForm.cs)
        /// </summary>
        public void SetCBFnMouseXLogo_Unregister(PFNMOUSE_XLOGO AFunction)
        {
            // Removes the last matching logo registration.
            CBMouseXLogo -= AFunction;
        }

        /// <summary>
        ///This function is used while call back of Keyboard/Mouse the simulator close event from the simulator.(Form MainForm.cs)
        /// </summary>
        public void SetCBFnStopKeyboardSimulateTimer(PFNSTOPKEYBORDMOUSESIMULATIONTIMER AFunction)
        {
            // Appends the subscriber for the simulator close event.
            CBStopSimulateTimer += AFunction;
        }

        /// <summary>
        ///This function is used while call back of Keyboard/Mouse the simulator close event from the simulator.(Form MainForm.cs)
        /// </summary>
        public void SetCBFnStopKeyboardSimulateTimer_Unregister(PFNSTOPKEYBORDMOUSESIMULATIONTIMER AFunction)
        {
            // Removes the last matching simulator close registration.
            CBStopSimulateTimer -= AFunction;
        }
        #endregion //HID Callback

        #region Utilities
        // General Control               
        public void GetMacroKeyAssignment(UInt32 uintAKey, ref CTHIDRpALibrary.CTKEYANDBUTTON_FunctionId idFunction, ref UInt32 dwParam1, ref UInt32 dwParam2, ref UInt32 dwParam3, ref UInt32 dwParam4)
        {

            // Reads the function id and four parameters assigned to one macro index. It follows
            // the fill, marshal, call and read-back pattern, and writes the ref outputs only when
            // the call returns S_OK.
            CTHIDRpALibrary.GETGENERALCONTROLPARAM_GetMacroKeyAssignment stuGetDynamicKeyAssgiment = new CTHIDRpALibrary.GETGENERALCONTROLPARAM_GetMacroKeyAssignment();

            // The flag is set to true for every lookup made through this method.
            stuGetDynamicKeyAssgiment.fGetFromCacheIfAvailableInsteadOfFromDevice = true;
            stuGetDynamicKeyAssgiment.dwMacroIndex = uintAKey;
            // A target of 0 is passed here and in the other general and device control calls. The
            // audio query at the end of the file passes TARGET_HARDWARE instead.
            UInt32 dwTarget = 0;
            // The block is sized with Marshal.SizeOf, the unmanaged layout size of the struct,
            // which can differ from its managed size.
            IntPtr pstuGetDynamicKeyAssgiment = Marshal.AllocHGlobal(Marshal.SizeOf(stuGetDynamicKeyAssgiment));
            // fDeleteOld is false because a freshly allocated block holds no earlier structure.
            // Passing true would try to release whatever bytes happen to be there.
            Marshal.StructureToPtr(stuGetDynamicKeyAssgiment, pstuGetDynamicKeyAssgiment, false);                         //transform stuGetDynamicKeyAssgiment from Struct to IntPtr

            try
            {
                //getMacroKeyAssignment
                if (HIDCtrl.GetGeneralControlParam(GETGENERALCONTROL_Msg.GETGENERALCONTROL_Msg_MacroKeyAssignment, pstuGetDynamicKeyAssgiment, dwTarget) == HRes.S_OK) 
                {
                    // The library writes its answer into the same block, so reading it back gives
                    // the filled-in struct. On any other result the caller's ref values stay
                    // exactly as passed in.
                    stuGetDynamicKeyAssgiment = (CTHIDRpALibrary.GETGENERALCONTROLPARAM_GetMacroKeyAssignment)Marshal.PtrToStructure(pstuGetDynamicKeyAssgiment, typeof(CTHIDRpALibrary.GETGENERALCONTROLPARAM_GetMacroKeyAssignment));
                    idFunction = stuGetDynamicKeyAssgiment.idFunction;
                    dwParam1 = stuGetDynamicKeyAssgiment.dwParam1;
                    dwParam2 = stuGetDynamicKeyAssgiment.dwParam2;
                    dwParam3 = stuGetDynamicKeyAssgiment.dwParam3;
                    dwParam4 = stuGetDynamicKeyAssgiment.dwParam4;
                }
            }
            catch (Exception e)
            {
                // The exception is logged and swallowed. The caller cannot tell a failure from an
                // unchanged result, because the method returns nothing.
                Util.PrintDebug(e.Message);
            }
            finally
            {
                // The finally block frees the unmanaged block on every path, including after an
                // exception.
                Marshal.FreeHGlobal(pstuGetDynamicKeyAssgiment);
            }

            return;
        }

        public void SetMacroKeyAssignment(UInt32 uintAKey, CTHIDRpALibrary.CTKEYANDBUTTON_FunctionId idFunction, UInt32 dwParam1, UInt32 dwParam2, UInt32 dwParam3, UInt32 dwParam4)
        {
            // Packs the macro index, function id and four parameters into one request, with
            // fApplySettings set to true.
            CTHIDRpALibrary.SETGENERALCONTROLPARAM_SetMacroKeyAssignment stuSetDynamicKeyAssgiment = new CTHIDRpALibrary.SETGENERALCONTROLPARAM_SetMacroKeyAssignment();

            stuSetDynamicKeyAssgiment.fApplySettings = true;
            stuSetDynamicKeyAssgiment.dwMacroIndex = uintAKey;
            stuSetDynamicKeyAssgiment.idFunction = idFunction;
            stuSetDynamicKeyAssgiment.dwParam1 = dwParam1;
            stuSetDynamicKeyAssgiment.dwParam2 = dwParam2;
            stuSetDynamicKeyAssgiment.dwParam3 = dwParam3;
            stuSetDynamicKeyAssgiment.dwParam4 = dwParam4;
            UInt32 dwTarget = 0;
            IntPtr pstuSetDynamicKeyAssgiment = Marshal.AllocHGlobal(Marshal.SizeOf(stuSetDynamicKeyAssgiment));
            Marshal.StructureToPtr(stuSetDynamicKeyAssgiment, pstuSetDynamicKeyAssgiment, false);

            try
            {
                // The result code is stored in dwRes but never examined, so the caller gets no
                // indication of success.
                UInt32 dwRes = HIDCtrl.SetGeneralControlParam(CTHIDRpALibrary.SETGENERALCONTROL_Msg.SETGENERALCONTROL_Msg_MacroKeyAssignment, pstuSetDynamicKeyAssgiment, dwTarget);
            }
            catch(Exception e)
            {
                Util.PrintDebug(e.Message);
            }
            finally
            {
                // Freed in finally, so the block is released even if the library call throws.
                Marshal.FreeHGlobal(pstuSetDynamicKeyAssgiment);
            }
        }

        /// <summary>
        /// Fetches the raw macro bytes for one macro index. It returns a copy of the struct's byte
        /// array, or null when the call throws.
        /// </summary>
        public byte[] GetMacroBuffer(uint macroKeyIndex)
        {
            CTHIDGENERALCONTROL_MacroKeyMap macroKeyMap = new CTHIDGENERALCONTROL_MacroKeyMap();
            macroKeyMap.dwMacroIndex = macroKeyIndex;
            IntPtr pMacroKeyMap = Marshal.AllocHGlobal(Marshal.SizeOf(macroKeyMap));
            Marshal.StructureToPtr(macroKeyMap, pMacroKeyMap, false);

            try
            {
                if (HIDCtrl.GetGeneralControlParam(GETGENERALCONTROL_Msg.GETGENERALCONTROL_Msg_MacroKeyMap, pMacroKeyMap, 0) == HRes.S_OK)
                {
                    // Only an S_OK result replaces macroKeyMap. Otherwise the returned bytes come
                    // from the struct as it was constructed.
                    macroKeyMap = (CTHIDRpALibrary.CTHIDGENERALCONTROL_MacroKeyMap)Marshal.PtrToStructure(pMacroKeyMap, typeof(CTHIDRpALibrary.CTHIDGENERALCONTROL_MacroKeyMap));
                }
            }
            catch (Exception e)
            {
                Util.PrintDebug(e.Message);
                // Null is the only signal of an exception, so callers must check for it before
                // using the buffer.
                return null;
            }

            // The block is freed after the try block, on the path that reaches this line.
            Marshal.FreeHGlobal(pMacroKeyMap);

            CTMacroMgr.CTMACROMGRMACRORAWDATA macroRawData = new CTMacroMgr.CTMACROMGRMACRORAWDATA();
            // ToArray creates a new array, so changes the caller makes to the result do not touch
            // macroKeyMap. The raw-data wrapper only carries the buffer through to the return.
            macroRawData.buffer = macroKeyMap.bDataArray.ToArray<byte>();

            return macroRawData.buffer;
        }

        /// <summary>
        /// Writes a raw macro byte buffer for one macro index. The input is copied with ToArray, so
        /// later changes to the caller's array do not affect the data already marshalled.
        /// </summary>
        public void SetMacroBuffer(uint macroKeyIndex, byte[] macroBuffer)
        {
            CTHIDGENERALCONTROL_MacroKeyMap macroKeyMap = new CTHIDGENERALCONTROL_MacroKeyMap();
            macroKeyMap.dwMacroIndex = macroKeyIndex;
            macroKeyMap.bDataArray = macroBuffer.ToArray<byte>();
            IntPtr pMacroKeyMap = Marshal.AllocHGlobal(Marshal.SizeOf(macroKeyMap));
            // The copy into unmanaged memory includes the byte array field set just above.
            Marshal.StructureToPtr(macroKeyMap, pMacroKeyMap, false);

            try
            {
                // The struct is read back on S_OK, but the method is void and nothing from the
                // read-back reaches the caller.
                if (HIDCtrl.SetGeneralControlParam(SETGENERALCONTROL_Msg.SETGENERALCONTROL_Msg_MacroKeyMap, pMacroKeyMap, 0) == HRes.S_OK)
                {
                    macroKeyMap = (CTHIDRpALibrary.CTHIDGENERALCONTROL_MacroKeyMap)Marshal.PtrToStructure(pMacroKeyMap, typeof(CTHIDRpALibrary.CTHIDGENERALCONTROL_MacroKeyMap));
                }
            }
            catch (Exception e)
            {
                Util.PrintDebug(e.Message);
                // After an exception the method returns with nothing reported except the log line.
                return;
            }

            Marshal.FreeHGlobal(pMacroKeyMap);
        }

        /// <summary>
        /// Reports the macro switch: true only when the device answers with dwData1 equal to 1.
        /// </summary>
        public bool GetMacroOnOff()
        {
            CTHIDGENERALCONTROL_Data generalControl = new CTHIDGENERALCONTROL_Data();
            IntPtr pGeneralControl = Marshal.AllocHGlobal(Marshal.SizeOf(generalControl));
            Marshal.StructureToPtr(generalControl, pGeneralControl, false);
            uint dwTarget = 0;

            try
            {
                // The request goes out with a zeroed struct, and only the answer's dwData1 is
                // used.
                if (HIDCtrl.GetGeneralControlParam(GETGENERALCONTROL_Msg.GETGENERALCONTROL_Msg_MacroOnOff, pGeneralControl, dwTarget) == HRes.S_OK)
                {
                    generalControl = (CTHIDRpALibrary.CTHIDGENERALCONTROL_Data)Marshal.PtrToStructure(pGeneralControl, typeof(CTHIDRpALibrary.CTHIDGENERALCONTROL_Data));
                }
            }
            catch(Exception e)
            {
                Util.PrintDebug(e.Message);
                // An exception yields false, the same value as "off", so callers cannot tell the
                // two apart.
                return false;
            }

            Marshal.FreeHGlobal(pGeneralControl);

            // For example, a dwData1 of 1 gives true, while 0, 2, or the untouched zero left by a
            // failed call all give false.
            if (generalControl.dwData1 == 1)
                return true;

            return false;
        }

        public void SetMacroOnOff(bool bOnOff)
        {
            CTHIDGENERALCONTROL_Data generalControl = new CTHIDGENERALCONTROL_Data();
            // true is sent as 1 and false as 0, the same encoding the getter tests for.
            generalControl.dwData1 = (uint)(bOnOff == true ? 1 : 0);
            IntPtr pGeneralControl = Marshal.AllocHGlobal(Marshal.SizeOf(generalControl));
            Marshal.StructureToPtr(generalControl, pGeneralControl, false);
            uint dwTarget = 0;

            try
            {
                // The library's result is not checked. The method is void and reports nothing.
                HIDCtrl.SetGeneralControlParam(SETGENERALCONTROL_Msg.SETGENERALCONTROL_Msg_MacroOnOff, pGeneralControl, dwTarget);
            }
            catch(Exception e)
            {
                Util.PrintDebug(e.Message);
                return;
            }

            Marshal.FreeHGlobal(pGeneralControl);
        }

        /// <summary>
        /// Device control HID param. get number of profile
        /// </summary>
        /// <param name="dwNum">the number of profile </param>
        /// <returns>if the function success or not</returns>
        public bool GetNumProfile(ref uint dwNum)
        {
            // dwNum is cleared first, so a device call that does not return S_OK leaves it 0 while
            // the method still returns true.
            dwNum = 0;

            CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetNumProfile Param = new
                CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetNumProfile();

            // Every profile request in this file carries the same instance field as its profile
            // type id.
            Param.paramProfileTypeID = m_dwProfileTypeID;
            Param.bNum = 0;

            IntPtr ptrParam = Marshal.AllocHGlobal(Marshal.SizeOf(Param));
            Marshal.StructureToPtr(Param, ptrParam, false);
            UInt32 dwTarget = 0;

            try
            {
                if (HIDCtrl.GetDeviceControlParam(CTHIDRpALibrary.GETDEVICECONTROL_Msg.GETDEVICECONTROL_Msg_GetNumProfile, ptrParam, dwTarget) == HRes.S_OK)
                {
                    Param = (CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetNumProfile)Marshal.PtrToStructure(ptrParam, typeof(CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetNumProfile));
                    // The count is copied out only on S_OK. The method returns true whenever no
                    // exception occurred, whatever the device answered.
                    dwNum = Param.bNum;
                }
            }
            catch (Exception e)
            {
                Util.PrintDebug(e.Message);
                return false;
            }
            finally
            {
                Marshal.FreeHGlobal(ptrParam);
            }

            Util.PrintDebug("GetNumProfile, dwNum = " + dwNum.ToString());
            return true;
        }

        /// <summary>
        /// Device control HID param. get profile info
        /// </summary>
        /// <param name="hidParam">the profile param</param>
        /// <returns>if the function success or not</returns>
        public bool GetProfileInfo(ref CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetProfileInfo hidParam)
        {
            // The caller fills in the request fields, such as bIndex, which the log below reports
            // as the slot index. Only the type id is overwritten here.
            hidParam.paramProfileTypeID = m_dwProfileTypeID;

            IntPtr ptrParam = Marshal.AllocHGlobal(Marshal.SizeOf(hidParam));
            Marshal.StructureToPtr(hidParam, ptrParam, false);
            UInt32 dwTarget = 0;

            try
            {
                if (HIDCtrl.GetDeviceControlParam(CTHIDRpALibrary.GETDEVICECONTROL_Msg.GETDEVICECONTROL_Msg_GetProfileInfo, ptrParam, dwTarget) == HRes.S_OK)
                {
                    // On S_OK the whole struct is replaced by the device's answer. Otherwise the
                    // caller keeps their own values, with only the type id changed.
                    hidParam = (CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetProfileInfo)Marshal.PtrToStructure(ptrParam, typeof(CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetProfileInfo));
                }
            }
            catch (Exception e)
            {
                Util.PrintDebug(e.Message);
                return false;
            }
            finally
            {
                Marshal.FreeHGlobal(ptrParam);
            }

            Util.PrintDebug("GetProfileInfo, SlotIndex=" + hidParam.bIndex.ToString());
            // The logged slot index comes from hidParam after the call, whether or not it was
            // refreshed.
            return true;
        }

        /// <summary>
        /// Device control HID param. set profile info
        /// </summary>
        /// <param name="hidParam">the profile param</param>
        /// <returns>if the function success or not</returns>
        public bool SetProfileInfo(ref CTHIDRpALibrary.SETDEVICECONTROLPARAM_SetProfileInfo hidParam)
        {
            // The caller's category, subcategory and index are sent as given, with the type id
            // forced to the instance's value.
            hidParam.paramProfileTypeID = m_dwProfileTypeID;

            IntPtr ptrParam = Marshal.AllocHGlobal(Marshal.SizeOf(hidParam));
            Marshal.StructureToPtr(hidParam, ptrParam, false);
            UInt32 dwTarget = 0;

            try
            {
                // dwRes is ignored, so true means only that the call did not throw.
                UInt32 dwRes = HIDCtrl.SetDeviceControlParam(CTHIDRpALibrary.SETDEVICECONTROL_Msg.SETDEVICECONTROL_Msg_SetProfileInfo, ptrParam, dwTarget);
            }
            catch (Exception e)
            {
                Util.PrintDebug(e.Message);
                return false;
            }
            finally
            {
                Marshal.FreeHGlobal(ptrParam);
            }

            // Logs the values that were sent, not anything confirmed by the device.
            Util.PrintDebug("SetProfileInfo, SlotIndex=" + hidParam.bIndex.ToString() + ", MainID=" + hidParam.bCategory.ToString() + ", SubID=" + hidParam.bSubCategory.ToString());
            return true;
        }
        
        /// <summary>
        /// Device control HID param. get active profile
        /// </summary>
        /// <param name="dwProfileIndex">the profile index</param>
        /// <param name="isDirty">true if dirty</param>
        /// <returns>if the function success or not</returns>
        public bool GetActiveProfile(ref uint dwProfileIndex, ref bool isDirty)
        {
            CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetActiveProfile Param = new
                CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetActiveProfile();

            Param.paramProfileTypeID = m_dwProfileTypeID;
            // The incoming value is truncated to a byte and sent with the request. For example,
            // 257 becomes 1.
            Param.bIndex = (byte)dwProfileIndex;

            IntPtr ptrParam = Marshal.AllocHGlobal(Marshal.SizeOf(Param));
            Marshal.StructureToPtr(Param, ptrParam, false);
            UInt32 dwTarget = 0;

            try
            {
                if (HIDCtrl.GetDeviceControlParam(CTHIDRpALibrary.GETDEVICECONTROL_Msg.GETDEVICECONTROL_Msg_GetActiveProfile, ptrParam, dwTarget) == HRes.S_OK)
                {
                    Param = (CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetActiveProfile)Marshal.PtrToStructure(ptrParam, typeof(CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetActiveProfile));
                    // The index and the dirty flag are updated only on S_OK. Otherwise the index
                    // stays as passed and isDirty keeps its old value.
                    dwProfileIndex = Param.bIndex;
                    isDirty = Param.fDirty;
                }
            }
            catch (Exception e)
            {
                Util.PrintDebug(e.Message);
                return false;
            }
            finally
            {
                Marshal.FreeHGlobal(ptrParam);
            }

            // True here means only that no exception occurred, even if the device call failed.
            Util.PrintDebug("GetActiveProfile, SlotIndex = " + dwProfileIndex.ToString());
            return true;
        }

        /// <summary>
        /// Device control HID param. set active profile
        /// </summary>
        /// <param name="dwProfileIndex">the profile index</param>
        /// <returns>if the function success or not</returns>
        public bool SetActiveProfile(uint dwProfileIndex)
        {
            CTHIDRpALibrary.SETDEVICECONTROLPARAM_SetActiveProfile Param = new
                CTHIDRpALibrary.SETDEVICECONTROLPARAM_SetActiveProfile();

            Param.paramProfileTypeID = m_dwProfileTypeID;
            // The slot index is truncated to a byte, so 256 would select slot 0.
            Param.bIndex = (byte)dwProfileIndex;

            IntPtr ptrParam = Marshal.AllocHGlobal(Marshal.SizeOf(Param));
            Marshal.StructureToPtr(Param, ptrParam, false);
            UInt32 dwTarget = 0;

            try
            {
                // The device result is discarded, so the return value does not reflect whether the
                // switch happened.
                UInt32 dwRes = HIDCtrl.SetDeviceControlParam(CTHIDRpALibrary.SETDEVICECONTROL_Msg.SETDEVICECONTROL_Msg_SetActiveProfile, ptrParam, dwTarget);
            }
            catch (Exception e)
            {
                Util.PrintDebug(e.Message);
                return false;
            }
            finally
            {
                Marshal.FreeHGlobal(ptrParam);
            }

            return true;
        }

        /// <summary>
        /// Device control HID param. get default profile
        /// </summary>
        /// <param name="dwProfileIndex">the profile index</param>
        /// <returns>if the function success or not</returns>
        public bool GetDefaultProfile(ref uint dwProfileIndex)
        {
            CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetDefaultProfile Param = new
                CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetDefaultProfile();

            Param.paramProfileTypeID = m_dwProfileTypeID;
            // The request is sent with index 0, and the answer's bIndex carries the default slot.
            Param.bIndex = 0;

            IntPtr ptrParam = Marshal.AllocHGlobal(Marshal.SizeOf(Param));
            Marshal.StructureToPtr(Param, ptrParam, false);
            UInt32 dwTarget = 0;

            try
            {
                if (HIDCtrl.GetDeviceControlParam(CTHIDRpALibrary.GETDEVICECONTROL_Msg.GETDEVICECONTROL_Msg_GetDefaultProfile, ptrParam, dwTarget) == HRes.S_OK)
                {
                    Param = (CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetDefaultProfile)Marshal.PtrToStructure(ptrParam, typeof(CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetDefaultProfile));
                    // The caller's dwProfileIndex stays unchanged unless the call returns S_OK.
                    dwProfileIndex = Param.bIndex;
                }
            }
            catch (Exception e)
            {
                Util.PrintDebug(e.Message);
                return false;
            }
            finally
            {
                Marshal.FreeHGlobal(ptrParam);
            }

            Util.PrintDebug("GetDefaultProfile, dwIndex = " + dwProfileIndex.ToString());
            return true;
        }

        /// <summary>
        /// Device control HID param. restore profile
        /// </summary>
        /// <param name="dwProfileIndex">the profile index</param>
        /// <returns>if the function success or not</returns>
        public bool RestoreProfile(uint dwProfileIndex)
        {
            CTHIDRpALibrary.SETDEVICECONTROLPARAM_RestoreProfile Param = new
                CTHIDRpALibrary.SETDEVICECONTROLPARAM_RestoreProfile();

            Param.paramProfileTypeID = m_dwProfileTypeID;
            // The index is narrowed to a byte in the same way as the other profile calls.
            Param.bIndex = (byte)dwProfileIndex;

            IntPtr ptrParam = Marshal.AllocHGlobal(Marshal.SizeOf(Param));
            Marshal.StructureToPtr(Param, ptrParam, false);
            UInt32 dwTarget = 0;

            try
            {
                // As with the other setters, the result code is stored but not used.
                UInt32 dwRes = HIDCtrl.SetDeviceControlParam(CTHIDRpALibrary.SETDEVICECONTROL_Msg.SETDEVICECONTROL_Msg_RestoreProfile, ptrParam, dwTarget);
            }
            catch (Exception e)
            {
                Util.PrintDebug(e.Message);
                return false;
            }
            finally
            {
                Marshal.FreeHGlobal(ptrParam);
            }

            return true;
        }

        /// <summary>
        /// Device control HID param. set profile data
        /// </summary>
        /// <param name="dwProfileIndex">the profile index</param>
        /// <param name="dwGenreBitwiseMask">the genre bit wise mask</param>
        /// <param name="miscellaneousCommandList">the miscellaneous command list</param>
        /// <returns>if the function success or not</returns>        
        public bool SetProfileDataEx(uint dwProfileIndex, uint dwGenreBitwiseMask, ref List<CTHIDRpALibrary.VT1728I2CPASSTHROUGHSCPCOMMANDPARAM> miscellaneousCommandList)
        {
            // Sends a list of passthrough commands for one profile slot, filtered by the genre
            // mask. The count is read once and used for both the allocation and the copy loop.
            int nMiscellaneousCommandListCount = miscellaneousCommandList.Count;

            CTHIDRpALibrary.SETDEVICECONTROLPARAM_SetProfileDataEx Param = new
                CTHIDRpALibrary.SETDEVICECONTROLPARAM_SetProfileDataEx();

            Param.paramProfileTypeID = m_dwProfileTypeID;
            Param.bIndex = (byte)dwProfileIndex;
            Param.dwGenreBitwiseMask = dwGenreBitwiseMask;

            Param.collectionVT1728I2CPassthroughSCPCommandParam.dwReserved = 0;
            // dwCount tells the receiver how many entries follow the array pointer set on the next
            // line.
            Param.collectionVT1728I2CPassthroughSCPCommandParam.dwCount = (uint)nMiscellaneousCommandListCount;
            // The entries sit back to back in one block. For example, three entries of 20 bytes
            // each need 60 bytes.
            Param.collectionVT1728I2CPassthroughSCPCommandParam.pVT1728I2CPassthroughSCPCommandParamArray = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(CTHIDRpALibrary.VT1728I2CPASSTHROUGHSCPCOMMANDPARAM)) * nMiscellaneousCommandListCount);

            // The cursor starts at the array base and walks one entry at a time.
            IntPtr pCommandCursor = Param.collectionVT1728I2CPassthroughSCPCommandParam.pVT1728I2CPassthroughSCPCommandParamArray;
            for (int i = 0; i < nMiscellaneousCommandListCount; ++i)
            {
                // Each list element is copied into the block at the cursor. fDeleteOld is false
                // because the block is fresh.
                Marshal.StructureToPtr(miscellaneousCommandList[i], pCommandCursor,false);
                // Continuing the example, the cursor advances 0, 20, 40. Going through long keeps
                // the address arithmetic in 64 bits.
                pCommandCursor = (IntPtr)((long)pCommandCursor + Marshal.SizeOf(miscellaneousCommandList[i]));
            }

            // Param holds only the address of the command array, so that array must stay allocated
            // until after the library call below.
            IntPtr ptrParam = Marshal.AllocHGlobal(Marshal.SizeOf(Param));
            Marshal.StructureToPtr(Param, ptrParam, false);
            ULONG dwTarget = 0; 

            try
            {
                // The result code is not checked, and true is returned unless the call throws.
                UInt32 dwRes = HIDCtrl.SetDeviceControlParam(CTHIDRpALibrary.SETDEVICECONTROL_Msg.SETDEVICECONTROL_Msg_SetProfileDataEx, ptrParam, dwTarget);
            }
            catch (Exception e)
            {
                Util.PrintDebug(e.Message);
                return false;
            }
            
            // The array pointer is read from the managed Param, which still holds the address that
            // was allocated above.
            if (Param.collectionVT1728I2CPassthroughSCPCommandParam.pVT1728I2CPassthroughSCPCommandParamArray != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(Param.collectionVT1728I2CPassthroughSCPCommandParam.pVT1728I2CPassthroughSCPCommandParamArray);
            }

            // The request block is released last, after the command array.
            if (ptrParam != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(ptrParam);
            }

            return true;         
        }

        /// <summary>
        /// Device control HID param. get profile data
        /// </summary>
        /// <param name="dwProfileIndex">the profile index</param>
        /// <param name="dwGenreBitwiseMask">the genre bit wise mask</param>
        /// <param name="miscellaneousCommandList">the miscellaneous command list</param>
        /// <returns>if the function success or not</returns>  

        public bool GetProfileDataEx(uint dwProfileIndex, uint dwGenreBitwiseMask, ref List<CTHIDRpALibrary.VT1728I2CPASSTHROUGHSCPCOMMANDPARAM> miscellaneousCommandList)
        {
            // Unlike most getters here, bResult becomes true only when the device call returns
            // S_OK, so a failed device call returns false.
            Boolean bResult = false;

            CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetProfileDataEx Param = new
                CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetProfileDataEx();

            Param.paramProfileTypeID = m_dwProfileTypeID;
            Param.bIndex = (byte)dwProfileIndex;
            Param.dwGenreBitwiseMask = dwGenreBitwiseMask;

            IntPtr ptrParam = Marshal.AllocHGlobal(Marshal.SizeOf(Param));
            Marshal.StructureToPtr(Param, ptrParam, false);

            UInt32 dwTarget = 0;

            try
            {
                if (HIDCtrl.GetDeviceControlParam(CTHIDRpALibrary.GETDEVICECONTROL_Msg.GETDEVICECONTROL_Msg_GetProfileDataEx, ptrParam, dwTarget) == HRes.S_OK)
                {
                    Param = (CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetProfileDataEx)Marshal.PtrToStructure(ptrParam, typeof(CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetProfileDataEx));

                    // dwCount entries are copied from the returned array. An index past the
                    // array's length throws, and the catch turns that into false with the earlier
                    // entries already appended.
                    for (ulong i = 0; i < Param.dwCount; ++i)
                    {
                        // The new instance is immediately replaced by the array element, so only
                        // the element's values are kept.
                        CTHIDRpALibrary.VT1728I2CPASSTHROUGHSCPCOMMANDPARAM cmdParam = new CTHIDRpALibrary.VT1728I2CPASSTHROUGHSCPCOMMANDPARAM();
                        cmdParam = Param.arrayVT1728I2CPassthroughSCPCommandParam[i];
                        // Entries are appended and the list is never cleared, so a caller wanting
                        // only this profile's commands should pass an empty list.
                        miscellaneousCommandList.Add(cmdParam);
                    }

                    bResult = true;
                }
            }
            catch (Exception e)
            {
                Util.PrintDebug(e.Message);
            }

            // The catch does not return, so this line runs and frees the block on every path.
            Marshal.FreeHGlobal(ptrParam);

            return bResult;
        }

        /// <summary>
        /// Device control HID param. copy device profile(DPI,button.....)
        /// </summary>
        /// <param name="nIndexSource">the source profile index</param>
        /// <param name="nIndexDestination">the destination profile index</param>
        /// <returns>if the function success or not</returns>        
        public bool CopyProfile(uint nIndexSource, uint nIndexDestination)
        {
            // Copies one profile slot onto another. The device's result code is not reported.
            CTHIDRpALibrary.SETDEVICECONTROLPARAM_CopyProfile Param = new
                CTHIDRpALibrary.SETDEVICECONTROLPARAM_CopyProfile();

            Param.paramProfileTypeID = m_dwProfileTypeID;
            // The destination and source are each truncated to a byte before being sent.
            Param.bIndexDestination = (byte)nIndexDestination;
            Param.bIndexSource = (byte)nIndexSource;
            IntPtr ptrParam = Marshal.AllocHGlobal(Marshal.SizeOf(Param));
            Marshal.StructureToPtr(Param, ptrParam, false);

            ULONG dwTarget = 0;

            try
            {
                UInt32 dwRes = HIDCtrl.SetDeviceControlParam(CTHIDRpALibrary.SETDEVICECONTROL_Msg.SETDEVICECONTROL_Msg_CopyProfile, ptrParam, dwTarget);
            }
            catch (Exception e)
            {
                Util.PrintDebug(e.Message);
                return false;
            }
            finally
            {
                Marshal.FreeHGlobal(ptrParam);
            }

            return true;        // the result of HID does not return.
        }

        /// <summary>
        /// Device control HID param. swap device profile
        /// </summary>
        /// <param name="nIndexA">slot A profile index</param>
        /// <param name="nIndexB">slot B profile index</param>
        /// <returns>if the function success or not</returns>        
        public bool SwapProfile(uint nIndexA, uint nIndexB)
        {
            // Exchanges two profile slots. Both indices are narrowed to a byte.
            CTHIDRpALibrary.SETDEVICECONTROLPARAM_SwapProfile Param = new
                CTHIDRpALibrary.SETDEVICECONTROLPARAM_SwapProfile();

            Param.paramProfileTypeID = m_dwProfileTypeID;
            Param.bIndexA = (byte)nIndexA;
            Param.bIndexB = (byte)nIndexB;
            IntPtr ptrParam = Marshal.AllocHGlobal(Marshal.SizeOf(Param));
            Marshal.StructureToPtr(Param, ptrParam, false);

            ULONG dwTarget = 0;

            try
            {
                // The result is ignored, and true means only that no exception occurred.
                UInt32 dwRes = HIDCtrl.SetDeviceControlParam(CTHIDRpALibrary.SETDEVICECONTROL_Msg.SETDEVICECONTROL_Msg_SwapProfile, ptrParam, dwTarget);
            }
            catch (Exception e)
            {
                Util.PrintDebug(e.Message);
                return false;
            }
            finally
            {
                Marshal.FreeHGlobal(ptrParam);
            }

            return true;
        }

        /// <summary>
        /// Get the visibility of flash profile on firmware
        /// </summary>
        /// <param name="dwProfileIndex"></param>
        /// <param name="isVisible">true if the slot is visible</param>
        /// <returns></returns>
        public bool GetFWSlotVisibility(uint dwProfileIndex, ref bool isVisible)
        {
            // isVisible defaults to true, so a query that does not return S_OK reports the slot as
            // visible while the method returns true.
            isVisible = true;


            CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetProfileVisibility Param = new
                CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetProfileVisibility();

            Param.paramProfileTypeID = m_dwProfileTypeID;
            Param.bIndex = (byte)dwProfileIndex;

            IntPtr ptrParam = Marshal.AllocHGlobal(Marshal.SizeOf(Param));
            Marshal.StructureToPtr(Param, ptrParam, false);
            UInt32 dwTarget = 0;

            try
            {
                if (HIDCtrl.GetDeviceControlParam(CTHIDRpALibrary.GETDEVICECONTROL_Msg.GETDEVICECONTROL_Msg_GetProfileVisibility, ptrParam, dwTarget) == HRes.S_OK)
                {
                    Param = (CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetProfileVisibility)Marshal.PtrToStructure(ptrParam, typeof(CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetProfileVisibility));
                    // Any nonzero byte from the device counts as visible.
                    isVisible = (Param.bProfileVisibility == 0 ? false : true);
                }
            }
            catch (Exception e)
            {
                Util.PrintDebug(e.Message);
                return false;
            }
            finally
            {
                Marshal.FreeHGlobal(ptrParam);
            }

            Util.PrintDebug("GetFWSlotVisibility, SlotIndex = " + dwProfileIndex.ToString() + ", isVisible = " + isVisible.ToString());
            return true;
        }

        /// <summary>
        /// Set the visibility of flash profile on firmware
        /// </summary>
        /// <param name="dwProfileIndex"></param>
        /// <param name="isVisible">true if visible</param>
        /// <returns></returns>
        public bool SetFWSlotVisibility(uint dwProfileIndex, bool isVisible)
        {
            // 201/04/08, Scratch Slot should be hidden by default
            if (dwProfileIndex == dwScratchSlotIndex)
                return true;

            // For every slot except the scratch slot, builds a request carrying the index and the
            // visibility byte.
            CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetProfileVisibility Param = new
                CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetProfileVisibility();

            Param.paramProfileTypeID = m_dwProfileTypeID;
            Param.bIndex = (byte)dwProfileIndex;
            // Visible is sent as 1 and hidden as 0, matching the getter's zero and nonzero test.
            Param.bProfileVisibility = (byte)(isVisible ? 1 : 0);

            IntPtr ptrParam = Marshal.AllocHGlobal(Marshal.SizeOf(Param));
            Marshal.StructureToPtr(Param, ptrParam, false);
            UInt32 dwTarget = 0;

            try
            {
                // The result code is not checked, so true means only that the call did not throw.
                UInt32 dwRes = HIDCtrl.SetDeviceControlParam(CTHIDRpALibrary.SETDEVICECONTROL_Msg.SETDEVICECONTROL_Msg_SetProfileVisibility, ptrParam, dwTarget);
            }
            catch (Exception e)
            {
                Util.PrintDebug(e.Message);
                return false;
            }
            finally
            {
                Marshal.FreeHGlobal(ptrParam);
            }

            return true;
        }
        /// <summary>
        /// Malcolm SCP Query param. get the value on firmware
        /// </summary>
        /// <param name="dwParamID">the paramID of the value should be one of</param>
        ///  VT1728MALCOLMSCPQUERY_ParamType
        ///     VT1728MALCOLMSCPQUERY_ParamType_ChannelVol      = 0,
        ///     VT1728MALCOLMSCPQUERY_ParamType_ParamIO         = 1,
        ///     VT1728MALCOLMSCPQUERY_ParamType_MuteVol         = 2,
        ///     VT1728MALCOLMSCPQUERY_ParamType_VUMeterRight    = 3,
        ///     VT1728MALCOLMSCPQUERY_ParamType_VUMeterLeft     = 4       
        /// <param name="dwSrcID">the SrcID of the value should be one of</param>
        ///VT1728MALCOLMSCPQUERY_SourceID
        ///    VT1728MALCOLMSCPQUERY_SourceID_Analog_In        = 2,
        ///    VT1728MALCOLMSCPQUERY_SourceID_Analog_Line      = 3,
        ///    VT1728MALCOLMSCPQUERY_SourceID_Chat_In          = 10,
        ///    VT1728MALCOLMSCPQUERY_SourceID_Chat_Out         = 11,
        ///    VT1728MALCOLMSCPQUERY_SourceID_Line_In          = 16,
        ///    VT1728MALCOLMSCPQUERY_SourceID_Line_Out         = 17,
        ///    VT1728MALCOLMSCPQUERY_SourceID_Mic_In           = 20,
        ///    VT1728MALCOLMSCPQUERY_SourceID_Mic_Out          = 21,
        ///    VT1728MALCOLMSCPQUERY_SourceID_Digital_In       = 39,
        ///    VT1728MALCOLMSCPQUERY_SourceID_Digital_Out      = 40,
        ///    VT1728MALCOLMSCPQUERY_SourceID_Spdif_In         = 41,
        ///    VT1728MALCOLMSCPQUERY_SourceID_Spdif_Out        = 42        
        /// <param name="fValue">the value on firmware</param>
        /// <returns>if the function success or not</returns>  
        public bool GetVT1728MalcolmSCPQuery(uint dwParamID, uint dwSrcID, ref float fValue)
        {
            // This struct is passed by ref directly to the library rather than copied through an
            // unmanaged block as in the other methods.
            CTHIDRpALibrary.VT1728MALCOLMSCPQUERYPARAM Param = new CTHIDRpALibrary.VT1728MALCOLMSCPQUERYPARAM();
            // The uint values are cast to the enums with no range check, so any value, including
            // ones not in the listed enum members, is passed on.
            Param.paramType = (CTHIDRpALibrary.VT1728MALCOLMSCPQUERY_ParamType)dwParamID;
            Param.paramSrcID = (CTHIDRpALibrary.VT1728MALCOLMSCPQUERY_SourceID)dwSrcID;

            // This call targets TARGET_HARDWARE, unlike the target of 0 used by the general and
            // device control calls.
            UInt32 dwTarget = (uint)TARGET.TARGET_HARDWARE;

            try
            {
                if (HIDCtrl.GetVT1728MalcolmSCPQueryParam(ref Param, dwTarget) == HRes.S_OK)        
                {
                    // fValue is written only on S_OK. Otherwise it keeps the caller's value, and
                    // the method still returns true.
                    fValue = Param.flValue;
                }
            }
            catch (Exception e)
            {
                Util.PrintDebug(e.Message);
                return false;
            }

            return true;
        }

        #endregion //Utilities
    }
}
