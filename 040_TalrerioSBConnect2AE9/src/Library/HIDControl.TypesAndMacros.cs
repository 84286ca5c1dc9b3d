/*
 * Declares the feature-ID and mode enums and the public callback delegate types for this partial
 * class, along with methods that add or remove subscribers on multicast callback fields and
 * handlers that forward device notification data to them. The macro methods each copy a control
 * struct into an unmanaged buffer, pass it to a general-control get or set call on HIDCtrl, copy
 * results back where needed and free the buffer. Subscribers receive a notification only if they
 * were registered before it arrives.
 */
using CTHIDRpALibrary;
using System;

namespace Talrerio.SBConnect2.AE9.Library
{
	public partial class HIDControl
	{
		/// <summary>
		/// Members without an explicit value take the previous value plus one, so DialogPlus is 2,
		/// Roar is 5, MicSmartVolume is 1001 and DeviceDisplayTime is 2004.
		/// </summary>
		public enum MainFeatureID : uint
		{
			Surround = 1u,
			DialogPlus,
			SmartVolumePlus,
			GraphicEQ,
			Roar,
			SpeakerProfile = 101u,
			XVoice = 1000u,
			MicSmartVolume,
			VoiceFocus,
			VoiceFX,
			Firmware = 2000u,
			Restore,
			ControlPermission,
			AudioPromptControl,
			DeviceDisplayTime,
			Device = 2999u,
			LEDDevice = 3000u
		}

		/// <summary>
		/// Each value is a group number times 100 plus a sub-index, with the group matching
		/// MainFeatureID where one is listed: GraphicEQ 4 gives GraphicEQEnable 401, and counting
		/// up, GraphicEQBand1Gain is 407 and GraphicEQTrebleGain is 418; SpeakerProfile 101 gives
		/// 10101.
		/// </summary>
		public enum FeatureID : uint
		{
			SurroundMode = 102u,
			DialogPlusEnable = 201u,
			DialogPlusValue,
			DialogPlusMode,
			SmartVolumePlusMode = 301u,
			GraphicEQEnable = 401u,
			GraphicEQActivePreset,
			GraphicEQEnumPreset,
			GraphicEQSavePreset,
			GraphicEQRemovePreset,
			GraphicEQPreampGain,
			GraphicEQBand1Gain,
			GraphicEQBand2Gain,
			GraphicEQBand3Gain,
			GraphicEQBand4Gain,
			GraphicEQBand5Gain,
			GraphicEQBand6Gain,
			GraphicEQBand7Gain,
			GraphicEQBand8Gain,
			GraphicEQBand9Gain,
			GraphicEQBand10Gain,
			GraphicEQBassGain,
			GraphicEQTrebleGain,
			RoarEnable = 501u,
			SpeakerActiveProfile = 10101u,
			SpeakerEnumProfile = 10102u,
			XVoiceMasterEnable = 100001u,
			MicSmartVolumeEnable = 100101u,
			MicSmartVolumeValue = 100102u,
			MicSmartVolumeMode = 100103u,
			VoiceFocusButtonEnable = 100201u,
			VoiceFXActivePreset = 100301u,
			VoiceFXEnumPreset = 100302u,
			VoiceFXPlayVoice = 100303u,
			FirmwareVersion = 200001u,
			RestoreDefault = 200101u,
			ControlPermissionEnable = 200201u,
			AudioPromptControlEnumMode = 200301u,
			AudioPromptControlActiveMode = 200302u,
			DeviceDisplayTimeGetTime = 200401u,
			DeviceDisplayTimeSetTime = 200402u,
			AutoSleepModeEnumMode = 200501u,
			AutoSleepModeActiveMode = 200502u,
			DeviceReset = 299901u,
			LEDOnOffMode = 300001u
		}

		public enum FeatureValueType
		{
			Boolean,
			UnsignedInteger,
			Float,
			List,
			Long,
			String,
			Command
		}

		public enum FeatureAvailability
		{
			Supported,
			NotSupported,
			Hidden,
			CurrentlyUnavailable
		}

		/// <summary>
		/// Default and ToneAndVoice share the value 1, so a stored value cannot tell them apart,
		/// and converting 1 to a name may yield either one.
		/// </summary>
		public enum AudioPromptControlModeID : uint
		{
			Default = 1u,
			Off = 0u,
			ToneAndVoice = 1u,
			ToneOnly = 2u
		}

		/// <summary>
		/// Implicit values: Audio is 0, Keyboard 1, Mouse 2.
		/// </summary>
		public enum DeviceCategory : uint
		{
			Audio,
			Keyboard,
			Mouse
		}

		/// <summary>
		/// Public signatures for subscribers; each is stored in a multicast field and invoked by a
		/// notification handler, such as the ones below, with values taken from the device struct.
		/// </summary>
		public delegate void PFNLEDActivePatternMode(int bLEDActivePattern);

		public delegate void PFNLEDONOFMode(bool bLedONOF);

		public delegate void PFNLEDSlotProfileName(uint nSlotIndex);

		public delegate void PFNLEDV2ProfileParam();

		public delegate void PFNLEDActivePatternModeTiming(int bLEDActivePattern, int bLEDActivePatternTiming);

		public delegate void PFNLEDActiveSlotMode(int bLEDActiveSlot);

		public delegate void PFNLEDActiveWavePatternModeDirection(int bLEDActivePattern, uint bLEDActivePatternDirectionFlag, uint bLEDActivePatternDirection);

		public delegate void PFNLEDV2SettingsParamChange();

		public delegate void PFNLEDSlotColor(uint nSlotIndex);

		public delegate void PFNLEDSlotColorPattern(int bLEDActivePattern);

		public delegate void PFNPerformanceActiveDpiPreset(uint nPerformanceActiveDpiPreset);

		public delegate void PFNKEYBOARD_PERKEYINFO(CTKEYBOARD_LEDIndex nButtonID, CTLED_Pattern nPatternID, CTColour color, uint nPeriodTimeMS);

		public delegate void PFNCBOutputTargetCtrl(uint dwMask);

		public delegate void PFNCBAudioPromptCtrl(int iAudioPromptMode);

		public delegate void PFNCBAutoSleepMode(bool bAutoSleep);

		/// <summary>
		/// Private delegate types, each taking a single status struct or nothing, with signatures
		/// matching handlers such as
		/// HandleDeviceControlStatusLEDActivePatternTimingModeNotifyCallback, so a handler can be
		/// wrapped in one.
		/// </summary>
		private delegate void funcCTHIDRpANotifyDeviveControlStatusLEDONOFMode(CTHIDDEVICECONTROLSTATUS_SetTalrerioLedState AData);

		private delegate void funcCTHIDRpANotifyDeviveControlStatusOutputTarget(SETDEVICECONTROLPARAM_SetActiveSpeakersOutputTarget AData);

		private delegate void funcCTHIDRpANotifyDeviveControlStatusRestoreDefault();

		private delegate void funcCTHIDRpANotifyDeviveControlStatusSetAudioPromptControl(CTHIDVT1728MALCOLMDEVICECONTROLSTATUS_SetAudioPromptControl AData);

		private delegate void funcCTHIDRpANotifyDeviveControlStatusSetAutoSleepMode(CTHIDVT1728MALCOLMDEVICECONTROLSTATUS_SetAutoSleepMode AData);

		private delegate void funcCTHIDRpANotifyDeviveControlStatusSetTalrerioLedSlotColor(CTHIDDEVICECONTROLSTATUS_SetTalrerioLedColour AData);

		private delegate void funcCTHIDRpANotifyDeviveControlStatusSetTalrerioLedSlotProfileName(CTHIDDEVICECONTROL_TalrerioLedSlotProfileName AData);

		private delegate void funcCTHIDRpANotifyDeviveControlStatusSetLedActivePattern(SETDEVICECONTROLPARAM_SetTalrerioLedPattern AData);

		private delegate void funcCTHIDRpANotifyDeviveControlStatusSetLedActivePatternTiming(CTHIDDEVICECONTROL_TalrerioLedPatternTiming AData);

		private delegate void funcCTHIDRpANotifyDeviveControlStatusSetLedActiveSlot(SETDEVICECONTROLPARAM_SetTalrerioLedActiveSlot AData);

		private delegate void funcCTHIDRpANotifyDeviveControlStatusSetLedActiveWavePatternDirection(CTHIDDEVICECONTROL_TalrerioLedPatternDirection AData);

		private delegate void funcCTHIDRpANotifyGeneralControlStatusSetLedV2ProfileParameters();
		private delegate void funcCTHIDRpANotifyGeneralControlStatusSetLedV2SettingParameters();
		private delegate void funcCTHIDRpANotifyGeneralControlStatusSetPerformanceActiveDpiPreset(CTHIDGENERALCONTROL_Data AData);

		/// <summary>
		/// Delegate.Remove drops the last matching entry from the invocation list; removing a
		/// handler that was never added leaves the field unchanged, and removing the only one sets
		/// it to null.
		/// </summary>
		public void SetCBFnLEDActivePatternMode_Unregister(PFNLEDActivePatternMode ledAPattern)
		{
			CBLEDActivePattern = (PFNLEDActivePatternMode)Delegate.Remove(CBLEDActivePattern, ledAPattern);
		}

		private void HandleDeviceControlStatusLEDActivePatternTimingModeNotifyCallback(CTHIDDEVICECONTROL_TalrerioLedPatternTiming AData)
		{
			Util.PrintDebug("Callback Set LED Active Pattern Timing Control: " + AData.patternLed_.ToString() + AData.dwPeriodicTimeInMilliseconds.ToString());
			// The null check skips the call when nobody is subscribed; both values are converted
			// to int to fit the public delegate signature.
			if (CBLEDActivePatternTiming != null)
			{
				CBLEDActivePatternTiming(Convert.ToInt32(AData.patternLed_), Convert.ToInt32(AData.dwPeriodicTimeInMilliseconds));
			}
		}

		/// <summary>
		/// Delegate.Combine appends, so registering the same handler twice makes it run twice per
		/// notification and requires two unregister calls.
		/// </summary>
		public void SetCBFnLEDActivePatternTimingMode(PFNLEDActivePatternModeTiming ledAPattern)
		{
			CBLEDActivePatternTiming = (PFNLEDActivePatternModeTiming)Delegate.Combine(CBLEDActivePatternTiming, ledAPattern);
		}

		public void SetCBFnLEDActivePatternTimingMode_Unregister(PFNLEDActivePatternModeTiming ledAPattern)
		{
			CBLEDActivePatternTiming = (PFNLEDActivePatternModeTiming)Delegate.Remove(CBLEDActivePatternTiming, ledAPattern);
		}

		private void HandleDeviceControlStatusLEDActivePatternDirectionModeNotifyCallback(CTHIDDEVICECONTROL_TalrerioLedPatternDirection AData)
		{
			Util.PrintDebug("Callback Set LED Active Pattern Timing Control: " + AData.patternLed_.ToString() + AData.flagLedPatternDirection.ToString() + AData.directionLed.ToString());
			if (CBLEDActivePatternDirection != null)
			{
				// The pattern is converted to int while the flag and direction are cast to uint,
				// matching PFNLEDActiveWavePatternModeDirection.
				CBLEDActivePatternDirection(Convert.ToInt32(AData.patternLed_), (uint)AData.flagLedPatternDirection, (uint)AData.directionLed);
			}
		}

		public void SetCBFnLEDActiveWavePatternDirectionMode(PFNLEDActiveWavePatternModeDirection ledAPattern)
		{
			CBLEDActivePatternDirection = (PFNLEDActiveWavePatternModeDirection)Delegate.Combine(CBLEDActivePatternDirection, ledAPattern);
		}

		public void SetCBFnLEDActiveWavePatternDirectionMode_Unregister(PFNLEDActiveWavePatternModeDirection ledAPattern)
		{
			CBLEDActivePatternDirection = (PFNLEDActiveWavePatternModeDirection)Delegate.Remove(CBLEDActivePatternDirection, ledAPattern);
		}

		private void HandleDeviceControlStatusLedSlotProfileNameNotifyCallback(CTHIDDEVICECONTROL_TalrerioLedSlotProfileName AData)
		{
			Util.PrintDebug("Callback Set Led Slot Profile Name ");
			if (CBLEDSlotProfileName != null)
			{
				// Only the slot index from AData is forwarded.
				CBLEDSlotProfileName(AData.dwIndex);
			}
		}

		public void SetCBFnLEDSlotProfileName(PFNLEDSlotProfileName AFunction)
		{
			CBLEDSlotProfileName = (PFNLEDSlotProfileName)Delegate.Combine(CBLEDSlotProfileName, AFunction);
		}

		public void SetCBFnLEDSlotProfileName_Unregister(PFNLEDSlotProfileName AFunction)
		{
			CBLEDSlotProfileName = (PFNLEDSlotProfileName)Delegate.Remove(CBLEDSlotProfileName, AFunction);
		}

		public void SetCBFnKeyboardPerKeyInfo(PFNKEYBOARD_PERKEYINFO AFunction)
		{
			CBKeyboardPerKeyInfo = (PFNKEYBOARD_PERKEYINFO)Delegate.Combine(CBKeyboardPerKeyInfo, AFunction);
		}

		public void SetCBFnKeyboardPerKeyInfo_Unregister(PFNKEYBOARD_PERKEYINFO AFunction)
		{
			CBKeyboardPerKeyInfo = (PFNKEYBOARD_PERKEYINFO)Delegate.Remove(CBKeyboardPerKeyInfo, AFunction);
		}

		/// <summary>
		/// Reads the function and four parameters bound to a macro slot. On S_OK the struct is
		/// copied back from the buffer into the ref arguments; on any other result or a caught
		/// exception those arguments keep the values the caller passed in. The buffer is freed in
		/// finally whether or not the call succeeds.
		/// </summary>
		public void GetMacroKeyAssignment(uint uintAKey, ref CTKEYANDBUTTON_FunctionId idFunction, ref uint dwParam1, ref uint dwParam2, ref uint dwParam3, ref uint dwParam4)
		{
			uint dwFlag = 0u;
			GETGENERALCONTROLPARAM_GetMacroKeyAssignment macroAssignment = default(GETGENERALCONTROLPARAM_GetMacroKeyAssignment);
			macroAssignment.fGetFromCacheIfAvailableInsteadOfFromDevice = true;
			macroAssignment.dwMacroIndex = Convert.ToUInt32(uintAKey);
			// The buffer is sized from the struct's marshaled layout and filled by StructureToPtr
			// so the native call sees dwMacroIndex and the flag; fDeleteOld is false because the
			// fresh block holds no earlier struct to free.
			IntPtr pParam = System.Runtime.InteropServices.Marshal.AllocHGlobal(System.Runtime.InteropServices.Marshal.SizeOf(macroAssignment));
			System.Runtime.InteropServices.Marshal.StructureToPtr(macroAssignment, pParam, fDeleteOld: false);
			try
			{
				if (HIDCtrl.GetGeneralControlParam(GETGENERALCONTROL_Msg.CTHIDGENERALCONTROLSTATUSPROCMSG_GetMacroKeyAssignment, pParam, dwFlag) == HRes.S_OK)
				{
					macroAssignment = (GETGENERALCONTROLPARAM_GetMacroKeyAssignment)System.Runtime.InteropServices.Marshal.PtrToStructure(pParam, typeof(GETGENERALCONTROLPARAM_GetMacroKeyAssignment));
					idFunction = macroAssignment.idFunction;
					dwParam1 = macroAssignment.dwParam1;
					dwParam2 = macroAssignment.dwParam2;
					dwParam3 = macroAssignment.dwParam3;
					dwParam4 = macroAssignment.dwParam4;
				}
			}
			catch (Exception ex)
			{
				Util.PrintDebug(ex.Message);
			}
			finally
			{
				System.Runtime.InteropServices.Marshal.FreeHGlobal(pParam);
			}
		}

		/// <summary>
		/// Writes a macro slot with fApplySettings set to true; the comparison with S_OK is
		/// discarded, so callers receive no success signal and failures appear only as logged
		/// exceptions.
		/// </summary>
		public void SetMacroKeyAssignment(uint uintAKey, CTKEYANDBUTTON_FunctionId idFunction, uint dwParam1, uint dwParam2, uint dwParam3, uint dwParam4)
		{
			uint dwFlag = 0u;
			SETGENERALCONTROLPARAM_SetMacroKeyAssignment macroAssignment = default(SETGENERALCONTROLPARAM_SetMacroKeyAssignment);
			macroAssignment.fApplySettings = true;
			macroAssignment.dwMacroIndex = Convert.ToUInt32(uintAKey);
			macroAssignment.idFunction = idFunction;
			macroAssignment.dwParam1 = dwParam1;
			macroAssignment.dwParam2 = dwParam2;
			macroAssignment.dwParam3 = dwParam3;
			macroAssignment.dwParam4 = dwParam4;
			IntPtr pParam = System.Runtime.InteropServices.Marshal.AllocHGlobal(System.Runtime.InteropServices.Marshal.SizeOf(macroAssignment));
			System.Runtime.InteropServices.Marshal.StructureToPtr(macroAssignment, pParam, fDeleteOld: false);
			try
			{
				_ = (HIDCtrl.SetGeneralControlParam(SETGENERALCONTROL_Msg.CTHIDGENERALCONTROLPROCMSG_SetMacroKeyAssignment, pParam, dwFlag) == HRes.S_OK);
			}
			catch (Exception ex)
			{
				Util.PrintDebug(ex.Message);
			}
			finally
			{
				System.Runtime.InteropServices.Marshal.FreeHGlobal(pParam);
			}
		}

		public bool GetMacroOnOff()
		{
			CTHIDGENERALCONTROL_Data structure = default(CTHIDGENERALCONTROL_Data);
			IntPtr pParam = System.Runtime.InteropServices.Marshal.AllocHGlobal(System.Runtime.InteropServices.Marshal.SizeOf(structure));
			System.Runtime.InteropServices.Marshal.StructureToPtr(structure, pParam, fDeleteOld: false);
			uint dwFlag = 0u;
			// The return code is not checked and the buffer is read back regardless; it starts
			// zeroed from default, so if the library leaves it unwritten the result is false.
			HIDCtrl.GetGeneralControlParam(GETGENERALCONTROL_Msg.GETGENERALCONTROL_Msg_MacroOnOff, pParam, dwFlag);
			CTHIDGENERALCONTROL_Data macroState = (CTHIDGENERALCONTROL_Data)System.Runtime.InteropServices.Marshal.PtrToStructure(pParam, typeof(CTHIDGENERALCONTROL_Data));
			System.Runtime.InteropServices.Marshal.FreeHGlobal(pParam);
			// Only dwData1 equal to 1 counts as on; 0 or any other value, such as 2, returns
			// false.
			return macroState.dwData1 == 1;
		}

		public void SetMacroOnOff(bool bOnOff)
		{
			CTHIDGENERALCONTROL_Data macroState = default(CTHIDGENERALCONTROL_Data);
			// Encodes true as 1 and false as 0, the values GetMacroOnOff tests; the return value
			// of the set call is ignored.
			macroState.dwData1 = bOnOff ? 1u : 0u;
			IntPtr pParam = System.Runtime.InteropServices.Marshal.AllocHGlobal(System.Runtime.InteropServices.Marshal.SizeOf(macroState));
			System.Runtime.InteropServices.Marshal.StructureToPtr(macroState, pParam, fDeleteOld: false);
			uint dwFlag = 0u;
			HIDCtrl.SetGeneralControlParam(SETGENERALCONTROL_Msg.SETGENERALCONTROL_Msg_MacroOnOff, pParam, dwFlag);
			System.Runtime.InteropServices.Marshal.FreeHGlobal(pParam);
		}

		/// <summary>
		/// Sends a caller-built buffer with a fixed numeric message and returns the library's
		/// HRESULT, or the exception's HResult cast to uint if the call throws, so callers get a
		/// code on both paths rather than an exception; negative HResult values keep their bit
		/// pattern in the cast.
		/// </summary>
		private uint setGeneralControlParam(IntPtr param, uint dwFlag)
		{
			try
			{
				return HIDCtrl.SetGeneralControlParam((SETGENERALCONTROL_Msg)12u, param, dwFlag);
			}
			catch (Exception ex)
			{
				Util.PrintDebug(ex.Message);
				return (uint)ex.HResult;
			}
		}
	}
}
