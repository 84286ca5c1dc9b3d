/*
 * Loads a COM object from CTHIDRpA.dll in the application folder, initializes it and, on request,
 * registers for device arrival and removal notifications. The bHasInitialized flag gates the query
 * methods: IsDeviceAvailable and GetFirmwareVersionStringEx each open a device by vendor and
 * product ID, read strings from it and close it again, and return false without touching the
 * device if setup did not complete. Notifications are copied into managed structs and queued on
 * the WPF dispatcher, where subscribers added through SetCBFnDeviceChange receive state 1 for
 * arrival or 0 for removal. Uninitialize unregisters, shuts down and releases the object; the
 * finalizer only logs.
 */
using CTHIDRpALibrary;
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Threading;

namespace Talrerio.SBConnect2.AE9.Library
{
	public class HIDMonitorControl
	{
		public delegate void PFNCBDeviceMonitorCtrl(int iDeviceState, CTHIDDEVICECHANGESTATUS_DeviceInfo AData);

		private delegate void funcCTHIDRpANotifyDeviveDeviceArrival(CTHIDDEVICECHANGESTATUS_DeviceInfo AData);

		private delegate void funcCTHIDRpANotifyDeviveDeviceRemoval(CTHIDDEVICECHANGESTATUS_DeviceInfo AData);

		private const string Guid_CCTHIDRpA = "335871C5-0D55-4FF6-9CE9-F5A3479F1D1F";

		private const string Guid_ICTHIDRpA = "66DE3850-3DBF-4FD7-956F-3B0E0A5AD56C";

		private const string CTHIDRpA_DLL = "CTHIDRpA.dll";

		/// <summary>
		/// Null until CTCreateInstanceEx succeeds, and set back to null on release.
		/// </summary>
		public ICTHIDRpA HIDCtrl;

		/// <summary>
		/// Raw interface pointer; it is released with Marshal.Release and reset to zero so it
		/// cannot be released twice.
		/// </summary>
		private IntPtr Ptr_Interface = IntPtr.Zero;

		private bool DemoMode;

		private bool bHasInitialized;

		private IntPtr lparamUserData = IntPtr.Zero;

		/// <summary>
		/// Held in a field so the delegate stays reachable while the native library holds its
		/// callback; it is set only when the constructor's bCallback is true, and null here means
		/// no registration is attempted.
		/// </summary>
		private PFNCTHIDRPANOTIFYPROC CTHIDRpANotifyProc;

		private PFNCBDeviceMonitorCtrl CBDeviceMonitorCtrl;

		/// <summary>
		/// Creates and initializes the COM object immediately; errors are logged rather than
		/// thrown, so a failed setup shows up only as the query methods returning false.
		/// </summary>
		public HIDMonitorControl(bool ADemoMode, bool bCallback)
		{
			DemoMode = ADemoMode;
			if (bCallback)
			{
				CTHIDRpANotifyProc = OnCTHIDRpANotify;
			}
			Util.PrintDebug("Create HIDMonitorControl");
			CreateComObject(Guid_CCTHIDRpA, Guid_ICTHIDRpA);
		}

		~HIDMonitorControl()
		{
			Util.PrintDebug("Release HIDMonitorControl");
		}

		/// <summary>
		/// ReleaseComObject does nothing unless initialization completed, so repeated calls are
		/// no-ops.
		/// </summary>
		public void Uninitialize()
		{
			ReleaseComObject();
		}

		/// <summary>
		/// The DLL is passed as a full path built from the application base directory.
		/// bHasInitialized becomes true only when both instance creation and InitializeHIDCtrl
		/// succeed.
		/// </summary>
		private void CreateComObject(string ACLSGUID, string AIGUID)
		{
			Util.PrintDebug("Create COM GUID: " + ACLSGUID.ToString());
			try
			{
				Guid ACLSID = new Guid(ACLSGUID);
				Guid AIID = new Guid(AIGUID);
				string dllPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, CTHIDRpA_DLL);
				if (CTIntrfuLibrary.CTCreateInstanceEx(ref ACLSID, IntPtr.Zero, 0u, ref AIID, null, null, dllPath, null, ref Ptr_Interface) == CTIntrfuLibrary.CTINTRFCRESULT.CTINTRFCRESULT_Success)
				{
					HIDCtrl = (ICTHIDRpA)Marshal.GetObjectForIUnknown(Ptr_Interface);
					if (InitializeHIDCtrl())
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
				Util.PrintDebug("COM initialization fail: " + ex.Message);
			}
		}

		private void ReleaseComObject()
		{
			Util.PrintDebug("HIDMonitorControl Release COM: 335871C5-0D55-4FF6-9CE9-F5A3479F1D1F");
			// The notification callback is unregistered before Shutdown and before the delegate
			// field is cleared, so the library stops calling into it before the delegate can be
			// collected.
			if (bHasInitialized)
			{
				if (Ptr_Interface != IntPtr.Zero)
				{
					if (HIDCtrl != null)
					{
						uint dwFlag = 0u;
						HIDCtrl.UnregisterDeviceChangeNotificationCallback(dwFlag);
						HIDCtrl.Shutdown(dwFlag);
						HIDCtrl = null;
					}
					Marshal.Release(Ptr_Interface);
					Ptr_Interface = IntPtr.Zero;
				}
				CTIntrfuLibrary.CTFreeUnusedLibrariesEx();
				if (CTHIDRpANotifyProc != null)
				{
					CTHIDRpANotifyProc = null;
				}
				bHasInitialized = false;
			}
		}

		/// <summary>
		/// Returns true when Initialize gives S_OK and either no callback was requested or
		/// registration also gives S_OK; the registration instance ID that is output is not kept,
		/// and exceptions are logged and yield false.
		/// </summary>
		private unsafe bool InitializeHIDCtrl()
		{
			bool result = false;
			uint dwFlag = 0u;
			try
			{
				if (HIDCtrl.Initialize(65543u, dwFlag) == HRes.S_OK)
				{
					if (CTHIDRpANotifyProc == null)
					{
						result = true;
					}
					else
					{
						ushort psRegisterNotificationCallbackInstanceID = 0;
						if (HIDCtrl.RegisterDeviceChangeNotificationCallback(CTHIDRpANotifyProc, lparamUserData, dwFlag, IntPtr.Zero, out psRegisterNotificationCallbackInstanceID) == HRes.S_OK)
						{
							result = true;
						}
					}
				}
			}
			catch (Exception ex)
			{
				Util.PrintDebug(ex.Message);
			}
			return result;
		}

		/// <summary>
		/// Probes a device by opening it, and both S_OK and S_FALSE count as available. On success
		/// ANeedUpdate is set from the detail code (101 gives true, anything else false),
		/// AStrDeviceName is filled if GetProductString succeeds, and the device is closed. If Open
		/// fails without throwing, both ref arguments keep their incoming values.
		/// </summary>
		public bool IsDeviceAvailable(uint AVenderID, uint AProductID, string ADeviceSerialNumber, ref string AStrDeviceName, ref bool ANeedUpdate)
		{
			bool result = false;
			if (bHasInitialized)
			{
				uint dwFlag = 0u;
				int PdwDetailErrorCode = 0;
				ushort psOpenDeviceIndex = 0;
				ushort psOpenInstanceID = 0;
				try
				{
					uint hr = HIDCtrl.Open((ushort)AVenderID, (ushort)AProductID, ADeviceSerialNumber, psOpenDeviceIndex, psOpenInstanceID, null, out PdwDetailErrorCode, dwFlag);
					Util.PrintDebug("WPF AAAAA HIDMonitorControl HIDCtrl.Open(" + AProductID.ToString() + "), hr = " + hr.ToString());
					result = (hr == HRes.S_OK || hr == HRes.S_FALSE);
					if (result)
					{
						Util.PrintDebug("dwDetailErrorCode = " + PdwDetailErrorCode.ToString());
						ANeedUpdate = ((PdwDetailErrorCode == 101) ? true : false);
						// Capacity is one more than the 256 passed as the buffer length.
						StringBuilder StrDeviceNameString = new StringBuilder(257);
						try
						{
							if (HIDCtrl.GetProductString(StrDeviceNameString, 256uL, dwFlag) == HRes.S_OK)
							{
								AStrDeviceName = StrDeviceNameString.ToString();
							}
						}
						catch (Exception ex)
						{
							Util.PrintDebug(ex.Message);
						}
						HIDCtrl.Close(dwFlag);
						Util.PrintDebug("WPF AAAAA HIDMonitorControl HIDCtrl.Close()");
					}
				}
				catch (Exception ex)
				{
					// After an exception, ANeedUpdate is forced to true only when the detail code
					// is 101; otherwise it keeps whatever value it already had.
					Util.PrintDebug("dwDetailErrorCode = " + PdwDetailErrorCode.ToString());
					if (PdwDetailErrorCode == 101)
					{
						ANeedUpdate = true;
					}
					Util.PrintDebug(ex.Message);
				}
			}
			return result;
		}

		/// <summary>
		/// Follows the same open, query and close pattern as IsDeviceAvailable, passing an empty
		/// serial number. Returns true once the firmware string is read; the product name and
		/// serial number are filled only when their own calls succeed, and failures there do not
		/// change the result.
		/// </summary>
		public bool GetFirmwareVersionStringEx(uint AVenderID, uint AProductID, ref string AStrFirmwareVersion, ref string AStrDeviceDisplayName, ref string AStrSerialNumber)
		{
			bool result = false;
			if (bHasInitialized)
			{
				uint dwFlag = 0u;
				int PdwDetailErrorCode = 0;
				ushort psOpenDeviceIndex = 0;
				ushort psOpenInstanceID = 0;
				string ADeviceSerialNumber = "";
				try
				{
					uint hr = HIDCtrl.Open((ushort)AVenderID, (ushort)AProductID, ADeviceSerialNumber, psOpenDeviceIndex, psOpenInstanceID, null, out PdwDetailErrorCode, dwFlag);
					Util.PrintDebug("WPF AAAAA HIDMonitorControl HIDCtrl.Open(" + AProductID.ToString() + "), hr = " + hr.ToString());
					if (hr == HRes.S_OK || hr == HRes.S_FALSE)
					{
						GETDEVICECONTROLPARAM_GetFirmwareVersionString structure = default(GETDEVICECONTROLPARAM_GetFirmwareVersionString);
						IntPtr pParam = Marshal.AllocHGlobal(Marshal.SizeOf(structure));
						Marshal.StructureToPtr(structure, pParam, fDeleteOld: false);
						try
						{
							if (HIDCtrl.GetDeviceControlParam(GETDEVICECONTROL_Msg.CTHIDDEVICECONTROLSTATUSPROCMSG_GetFirmwareVersionString, pParam, dwFlag) == HRes.S_OK)
							{
								structure = (GETDEVICECONTROLPARAM_GetFirmwareVersionString)Marshal.PtrToStructure(pParam, typeof(GETDEVICECONTROLPARAM_GetFirmwareVersionString));
								// The char array is converted with its trailing nulls, so for
								// example "1.02" followed by nulls is cut at the first null to
								// "1.02".
								AStrFirmwareVersion = new string(structure.szFirmwareVersionString);
								int nullIndex = AStrFirmwareVersion.IndexOf("\0");
								// The check is nullIndex > 0, not >= 0, so a string that begins with a
								// null is left untrimmed.
								if (nullIndex > 0)
								{
									AStrFirmwareVersion = AStrFirmwareVersion.Substring(0, nullIndex);
								}
								Util.PrintDebug("GetFirmwareVersionString: " + AStrFirmwareVersion);
								result = true;
								StringBuilder productNameBuilder = new StringBuilder(257);
								try
								{
									if (HIDCtrl.GetProductString(productNameBuilder, 256uL, dwFlag) == HRes.S_OK)
									{
										AStrDeviceDisplayName = productNameBuilder.ToString();
									}
								}
								catch (Exception ex)
								{
									Util.PrintDebug(ex.Message);
								}
								StringBuilder serialNumberBuilder = new StringBuilder(257);
								try
								{
									if (HIDCtrl.GetSerialNumberString(serialNumberBuilder, 256uL, dwFlag) == HRes.S_OK)
									{
										AStrSerialNumber = serialNumberBuilder.ToString();
									}
								}
								catch (Exception ex)
								{
									Util.PrintDebug(ex.Message);
								}
							}
						}
						catch (Exception ex)
						{
							Util.PrintDebug(ex.Message);
						}
						// Freeing the buffer and closing the device come after the inner catch, so
						// a query that fails or throws still leaves the device closed.
						Marshal.FreeHGlobal(pParam);
						HIDCtrl.Close(dwFlag);
						Util.PrintDebug("WPF AAAAA HIDMonitorControl HIDCtrl.Close()");
					}
				}
				catch (Exception ex)
				{
					Util.PrintDebug("dwDetailErrorCode = " + PdwDetailErrorCode.ToString());
					Util.PrintDebug(ex.Message);
				}
			}
			return result;
		}

		/// <summary>
		/// Each registration adds one call per notification; Delegate.Remove needs an equal
		/// delegate to take it off.
		/// </summary>
		public void SetCBFnDeviceChange(PFNCBDeviceMonitorCtrl ACBFn)
		{
			CBDeviceMonitorCtrl = (PFNCBDeviceMonitorCtrl)Delegate.Combine(CBDeviceMonitorCtrl, ACBFn);
		}

		public void SetCBFnDeviceChange_Unregister(PFNCBDeviceMonitorCtrl ACBFn)
		{
			CBDeviceMonitorCtrl = (PFNCBDeviceMonitorCtrl)Delegate.Remove(CBDeviceMonitorCtrl, ACBFn);
		}

		private void HandleDeviceArrivalCallback(CTHIDDEVICECHANGESTATUS_DeviceInfo AData)
		{
			Util.PrintDebug("HandleDeviceArrivalCallback: ");
			int iDeviceState = 1;
			if (CBDeviceMonitorCtrl != null)
			{
				CBDeviceMonitorCtrl(iDeviceState, AData);
			}
		}

		private void HandleDeviceRemovalCallback(CTHIDDEVICECHANGESTATUS_DeviceInfo AData)
		{
			Util.PrintDebug("HandleDeviceRemovalCallback: ");
			int iDeviceState = 0;
			if (CBDeviceMonitorCtrl != null)
			{
				CBDeviceMonitorCtrl(iDeviceState, AData);
			}
		}

		/// <summary>
		/// Runs when the library reports a device change. The struct is copied out of
		/// lparamCTHIDRpANotifyProcData before queueing, so the dispatcher handler receives a
		/// managed copy instead of the pointer. BeginInvoke returns at once, so subscribers run
		/// later on the dispatcher thread and this method returns 0 straight away. Messages other
		/// than arrival and remove-complete are only logged.
		/// </summary>
		private int OnCTHIDRpANotify(CTHIDRPANOTIFYPROCMSG msgCTHIDRpANotifyProc, IntPtr lparamCTHIDRpANotifyProcData, IntPtr lparamUserData)
		{
			Util.PrintDebug("Monitor class: " + msgCTHIDRpANotifyProc.ToString());
			switch (msgCTHIDRpANotifyProc)
			{
			case CTHIDRPANOTIFYPROCMSG.CTHIDRPANOTIFYPROCMSG_DeviceRemoveComplete:
			{
				Util.PrintDebug("Monitor class: CTHIDRPANOTIFYPROCMSG_DeviceRemoveComplete");
				CTHIDDEVICECHANGESTATUS_DeviceInfo AData = default(CTHIDDEVICECHANGESTATUS_DeviceInfo);
				AData = (CTHIDDEVICECHANGESTATUS_DeviceInfo)Marshal.PtrToStructure(lparamCTHIDRpANotifyProcData, typeof(CTHIDDEVICECHANGESTATUS_DeviceInfo));
				Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new funcCTHIDRpANotifyDeviveDeviceRemoval(HandleDeviceRemovalCallback), AData);
				break;
			}
			case CTHIDRPANOTIFYPROCMSG.CTHIDRPANOTIFYPROCMSG_DeviceArrival:
			{
				Util.PrintDebug("Monitor class: CTHIDRPANOTIFYPROCMSG_DeviceArrival");
				CTHIDDEVICECHANGESTATUS_DeviceInfo AData = default(CTHIDDEVICECHANGESTATUS_DeviceInfo);
				AData = (CTHIDDEVICECHANGESTATUS_DeviceInfo)Marshal.PtrToStructure(lparamCTHIDRpANotifyProcData, typeof(CTHIDDEVICECHANGESTATUS_DeviceInfo));
				Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new funcCTHIDRpANotifyDeviveDeviceArrival(HandleDeviceArrivalCallback), AData);
				break;
			}
			}
			return 0;
		}
	}
}
