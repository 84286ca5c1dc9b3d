/*
 * Wraps a native macro-manager COM component and a HID control interface so callers can record
 * keyboard and mouse macros, edit their steps, move raw macro buffers between files, the recorder
 * and a device slot, and bind device keys to stored macros. The constructor only creates the COM
 * object. InitializeMacroMgrCtrl must run before other calls that go through it: it initializes
 * the component, registers the notification callback and opens the device. Uninitialize undoes
 * those steps. Native notifications reach OnCTMacroMgrNotify, which copies each payload into a
 * managed struct and posts it to the WPF dispatcher, where the static hook and status delegates
 * fire. Most operations copy a struct into a freshly allocated unmanaged block, run ExecuteCommand
 * or a HIDCtrl call on it, read the struct back and free the block.
 */
using CTMacroMgr;
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Threading;
using CTHIDRpALibrary;

namespace Talrerio.Platform.HIDMgr
{
    /// <summary>
    /// One instance serves one opened device (vendor and product ID). It holds the COM interface,
    /// its raw pointer and the recorder settings last read or set.
    /// </summary>
    public class MacrosMgr
    {
        /// <summary>
        /// Signature for subscribers to recorded input events.
        /// HandleMacroRecHookEventNotifyCallback fills it from the event struct: dwIndex, then
        /// eHookType, then dwEventCode as uintKeyIdx, then dwEventPreviousDelayMs as
        /// dPreviousDelay, then eEventAction.
        /// </summary>
        public delegate void PFNCBMacroHookEvent(uint dwIndex, CTMACROMGRHOOKTYPE eHookType, uint uintKeyIdx, double dPreviousDelay, CTMACROMGREVENTACTION eEventAction);
        /// <summary>
        /// Signature for subscribers to hook status changes. It receives the device kind and the
        /// new hook state taken from CTMACROMGRHOOKSTATUS.
        /// </summary>
        public delegate void PFNCBMacroStatusEvent(CTMACROMGRHOOKTYPE eDevice, CTMACROMGRHOOKSTATE eState);

        /// <summary>
        /// Class ID handed to CreateCTMacroMgrComObject by the constructor and printed in the
        /// teardown log.
        /// </summary>
        private const string Guid_CCTMacroMgr = "665eebe1-f3fc-4278-a740-a93e8b3e3be5";
        /// <summary>
        /// Interface ID requested together with the class ID above when the instance is created.
        /// </summary>
        private const string Guid_ICTMacroMgr = "667cc034-b6a4-4bf5-9b0b-ab5f27737d02";
        /// <summary>
        /// The DLL file name is joined to CTMacroMgr_DLL_Path under the application base directory
        /// to form the load path passed to CTCreateInstanceEx.
        /// </summary>
        private const string CTMacroMgr_DLL = "CTMacroMgr.dll";
        private const string CTMacroMgr_DLL_Path = "Platform";

        /// <summary>
        /// Runtime callable wrapper over the created interface. It stays null when creation fails,
        /// and InitializeMacroMgrCtrl then ends in its catch block and returns false.
        /// ReleaseComObject sets it back to null.
        /// </summary>
        private ICTMacroMgr MacroMgrCtrl;
        /// <summary>
        /// Set once the notification callback is registered, even if Open later fails, so
        /// ReleaseComObject still unregisters and shuts down. ReleaseComObject clears it again.
        /// </summary>
        private bool bHasInitialized;
        /// <summary>
        /// Holds the delegate handed to native code. Keeping it in a field keeps it reachable, so
        /// the garbage collector cannot reclaim it while the component may still call it.
        /// </summary>
        private PFNCTMACROMGRNOTIFYPROC CTMacroMgrNotifyProc;
        /// <summary>
        /// HID interface supplied by the caller. Key-assignment reads and writes and macro key map
        /// uploads go through it instead of the macro manager.
        /// </summary>
        public ICTHIDRpA HIDCtrl;
        /// <summary>
        /// Static, so handlers added through any instance are shared by all instances, and every
        /// instance's notifications reach all of them.
        /// </summary>
        private static PFNCBMacroHookEvent CBMacroHookEvent;
        /// <summary>
        /// Static for the same reason as CBMacroHookEvent. Status handlers are shared across all
        /// instances.
        /// </summary>
        private static PFNCBMacroStatusEvent CBMacroStatusEvent;
        /// <summary>
        /// Milliseconds elapsed since DateTime.MinValue at construction time. Two instances built
        /// within the same millisecond get the same value.
        /// </summary>
        private long _UniqueID;
        private uint nVenderID;
        private uint nProductID;

        /// <summary>
        /// Recorder configuration mirror. GetCurrentDefaultSettings fills it, and
        /// SetRecordingSettings and SetDelay push it to the component.
        /// </summary>
        public CTMACROMGRCFGEXECUTIONTYPE eExecutionType { get; set; }
        public CTMACROMGRCFGDELAYTYPE eDelayType { get; set; }
        public uint dwConstantDelayInMs { get; set; }
        /// <summary>
        /// Loop count sent with the other recording settings. GetCurrentDefaultSettings overwrites
        /// it with the component's value.
        /// </summary>
        public uint dwNumLoops { get; set; }
        /// <summary>
        /// Filled only by GetCurrentDefaultSettings. SetRecordingSettings leaves the component's
        /// own value in place.
        /// </summary>
        public uint dwMaxNumMacro { get; set; }
        /// <summary>
        /// Name placed in szMacroName by ExportToFile before it requests the recorder's raw data.
        /// </summary>
        public string strMacroName { get; set; }


        /// <summary>
        /// Multicast add. Adding the same handler twice makes it run twice per event, and each
        /// Un-call removes one occurrence.
        /// </summary>
        public void SetCBFnMacroHookEvent(PFNCBMacroHookEvent ACBFn)
        {
            CBMacroHookEvent += ACBFn;
        }
        public void UnSetCBFnMacroHookEvent(PFNCBMacroHookEvent ACBFn)
        {
            CBMacroHookEvent -= ACBFn;
        }

        /// <summary>
        /// Same multicast behaviour as the hook-event registration, applied to the static status
        /// delegate.
        /// </summary>
        public void SetCBFnMacroStatusEvent(PFNCBMacroStatusEvent ACBFn)
        {
            CBMacroStatusEvent += ACBFn;
        }

        public void UnSetCBFnMacroStatusEvent(PFNCBMacroStatusEvent ACBFn)
        {
            CBMacroStatusEvent -= ACBFn;
        }

        public long GetUniqueID()
        {
            return _UniqueID;
        }

        public uint GetVendorID()
        {
            return nVenderID;
        }

        public uint GetProductID()
        {
            return nProductID;
        }

        public const int nNumTotalKeyboardKeys = 127;

        /// <summary>
        /// Stores the IDs and the HID interface and binds the notification delegate. It then
        /// creates the COM object but does not initialize or open it; InitializeMacroMgrCtrl takes
        /// its own vendor and product IDs for that.
        /// </summary>
        public MacrosMgr(uint uVID, uint uPID, CTHIDRpALibrary.ICTHIDRpA hidCtrl)
        {
            /* Create a uniqueID for the instance */
            _UniqueID = (long)(DateTime.UtcNow - DateTime.MinValue).TotalMilliseconds;

            nVenderID = uVID;
            nProductID = uPID;
            // The method group becomes one delegate instance here. The same instance is later
            // registered, and the field keeps it alive.
            CTMacroMgrNotifyProc = OnCTMacroMgrNotify;
            HIDCtrl = hidCtrl;

            Util.PrintDebug("Create MacrosMgr");
            // A creation failure is only logged, so construction succeeds with MacroMgrCtrl still
            // null.
            CreateCTMacroMgrComObject(Guid_CCTMacroMgr, Guid_ICTMacroMgr);
        }

        /// <summary>
        /// Only logs. Native resources are freed only through Uninitialize.
        /// </summary>
        ~MacrosMgr()
        {
            Util.PrintDebug("Release MacrosMgr");
        }

        /// <summary>
        /// Raw interface pointer written by CTCreateInstanceEx. It is released separately from the
        /// wrapper in ReleaseComObject, and a non-zero value also lets teardown run when
        /// initialization never completed.
        /// </summary>
        IntPtr Ptr_InterfaceForCTMacroMgr = IntPtr.Zero;
        /// <summary>
        /// Parses both GUID strings, builds the DLL path and asks CTCreateInstanceEx for the
        /// interface. On success the pointer is wrapped as ICTMacroMgr. Any exception, such as a
        /// malformed GUID string, is logged and swallowed.
        /// </summary>
        private void CreateCTMacroMgrComObject(string ACLSGUID, string AIGUID)
        {
            Util.PrintDebug("Create COM GUID: " + ACLSGUID.ToString());
            try
            {
                Guid CLSGUID = new Guid(ACLSGUID);
                Guid IIDGUID = new Guid(AIGUID);
                // Example: with base directory D plus the separator, the path becomes D, then
                // "Platform", the separator and "CTMacroMgr.dll" joined in that order.
                // BaseDirectory normally ends with a separator, so no extra one is added before
                // the folder.
                string PluginsPath = AppDomain.CurrentDomain.BaseDirectory + CTMacroMgr_DLL_Path + Path.DirectorySeparatorChar + CTMacroMgr_DLL;
                // The pointer is wrapped only on a Success result. Any other result leaves both
                // the wrapper and the pointer as they were.
                if (CTIntrfuLibrary.CTCreateInstanceEx(ref CLSGUID, IntPtr.Zero, 0, ref IIDGUID, null, null, PluginsPath, null, ref Ptr_InterfaceForCTMacroMgr) == CTIntrfuLibrary.CTINTRFCRESULT.CTINTRFCRESULT_Success)
                {
                    // GetObjectForIUnknown returns a managed wrapper around the same object. The
                    // raw pointer keeps its own reference, which is why Marshal.Release runs on it
                    // during teardown.
                    MacroMgrCtrl = (ICTMacroMgr)Marshal.GetObjectForIUnknown(Ptr_InterfaceForCTMacroMgr);
                }
                else
                {
                    Util.PrintDebug("CTCreateInstanceEx fail");
                }
            }
            catch (Exception ex)
            {
                Util.PrintDebug("COM initialization fail: " + ex.Message);
            }
        }
        /// <summary>
        /// Passed as the user-data argument to RegisterNotificationCallback. It is always zero, and
        /// OnCTMacroMgrNotify's parameter of the same name hides this field.
        /// </summary>
        IntPtr lparamUserData = IntPtr.Zero;
        /// <summary>
        /// Teardown runs once InitializeMacroMgrCtrl has got as far as registering the callback, or
        /// while the interface pointer is still held after an earlier failure.
        /// </summary>
        private void ReleaseComObject()
        {
            Util.PrintDebug("Release COM: " + Guid_CCTMacroMgr.ToString());
            // When neither initialization nor creation left anything behind, the whole body is
            // skipped, so repeated calls after a full teardown do nothing.
            if (bHasInitialized || Ptr_InterfaceForCTMacroMgr != IntPtr.Zero)
            {
                if (Ptr_InterfaceForCTMacroMgr != IntPtr.Zero)
                {
                    if (MacroMgrCtrl != null)
                    {
                        // The order matters. The callback is unregistered first so no
                        // notifications arrive during teardown, then Close undoes Open, then
                        // Shutdown undoes Initialize.
                        uint dwDummy = 0;
                        MacroMgrCtrl.UnregisterNotificationCallback(dwDummy);

                        MacroMgrCtrl.Close(dwDummy);
                        Util.PrintDebug("MacroMgrCtrl.Close()");
                        MacroMgrCtrl.Shutdown(dwDummy);
                        MacroMgrCtrl = null;
                    }

                    // Drops the reference obtained from CTCreateInstanceEx and zeroes the pointer,
                    // so a second pass skips this block.
                    Marshal.Release(Ptr_InterfaceForCTMacroMgr);
                    Ptr_InterfaceForCTMacroMgr = IntPtr.Zero;
                }

                // Asks the loader library to unload component DLLs that no longer have live
                // objects, once this instance's reference is gone.
                CTIntrfuLibrary.CTFreeUnusedLibrariesEx();
                // Cleared after the unregister step. The constructor is the only place that
                // assigns it, so this instance cannot register a callback again afterwards.
                if (CTMacroMgrNotifyProc != null)
                {
                    CTMacroMgrNotifyProc = null;
                }

                bHasInitialized = false;
            }
        }

        public void Uninitialize()
        {
            Util.PrintDebug("MacrosMgr Uninitialize()");
            ReleaseComObject();
        }

        /// <summary>
        /// Runs three steps in order: Initialize, RegisterNotificationCallback, then Open. Each
        /// step runs only if the previous one returned S_OK. The return value reflects only the
        /// Open result, and exceptions, including a null MacroMgrCtrl, are logged and turned into
        /// false.
        /// </summary>
        public bool InitializeMacroMgrCtrl(uint AVenderID, uint AProductID, string ADeviceSerialNumber)
        {
            bool bHasSuccessInit = false;
            uint dwDummy = 0;
            try
            {
                if (MacroMgrCtrl.Initialize((uint)CTMACROMGR_INIT_TYPE.CTMACROMGR_INIT_COMMON, dwDummy) == HRes.S_OK)
                {
                    if (MacroMgrCtrl.RegisterNotificationCallback(CTMacroMgrNotifyProc, lparamUserData, dwDummy) == HRes.S_OK)
                    {
                        // The IDs are narrowed to ushort. Example: 0x10041 becomes 0x0041, because
                        // the upper bits are dropped in an unchecked context.
                        uint hrCTMacroMgrOpen = MacroMgrCtrl.Open((ushort)AVenderID, (ushort)AProductID, null, dwDummy);
                        Util.PrintDebug("MacroMgrCtrl.Open(" + AProductID.ToString() + "), hr = " + hrCTMacroMgrOpen.ToString());

                        // S_FALSE also counts as success here, alongside S_OK.
                        bHasSuccessInit = (hrCTMacroMgrOpen == HRes.S_OK || hrCTMacroMgrOpen == HRes.S_FALSE);

                        // Set after registration whatever Open returned, so Uninitialize
                        // unregisters the callback and shuts the component down even when this
                        // method returns false.
                        bHasInitialized = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Util.PrintDebug(ex.Message);
            }

            return bHasSuccessInit;
        }


        /// <summary>
        /// Sends a zeroed configuration struct with GetMacroCfg and copies five of the returned
        /// fields into the properties. strMacroName is not touched.
        /// </summary>
        public void GetCurrentDefaultSettings()
        {
            CTMACROMGRMACROCONFIGURATION dataGetMacroCfg = new CTMACROMGRMACROCONFIGURATION();
            IntPtr intptrGetMacroCfg = Marshal.AllocHGlobal(Marshal.SizeOf(dataGetMacroCfg));
            // fDeleteOld is false because the block was just allocated and holds nothing to free.
            Marshal.StructureToPtr(dataGetMacroCfg, intptrGetMacroCfg, false);

            MacroMgrCtrl.ExecuteCommand(CTMACROMGRCMD.CTMACROMGRCMD_GetMacroCfg, intptrGetMacroCfg, 0);
            dataGetMacroCfg = (CTMACROMGRMACROCONFIGURATION)Marshal.PtrToStructure(intptrGetMacroCfg, typeof(CTMACROMGRMACROCONFIGURATION));
            // The block can be freed here because PtrToStructure has already produced a managed
            // copy.
            Marshal.FreeHGlobal(intptrGetMacroCfg);

            eExecutionType = dataGetMacroCfg.eExecutionType;
            eDelayType = dataGetMacroCfg.eDelayType;
            dwConstantDelayInMs = dataGetMacroCfg.dwConstantDelayInMs;
            dwNumLoops = dataGetMacroCfg.dwNumLoops;
            dwMaxNumMacro = dataGetMacroCfg.dwMaxNumMacro;
        }

        /// <summary>
        /// Read-modify-write. It fetches the current configuration first, so fields not set here,
        /// such as dwMaxNumMacro, keep the component's values. It then overwrites execution type,
        /// loop count, delay type and constant delay and writes the struct back with SetMacroCfg.
        /// </summary>
        public void SetRecordingSettings()
        {
            CTMACROMGRMACROCONFIGURATION dataGetMacroCfg = new CTMACROMGRMACROCONFIGURATION();
            IntPtr intptrGetMacroCfg = Marshal.AllocHGlobal(Marshal.SizeOf(dataGetMacroCfg));
            Marshal.StructureToPtr(dataGetMacroCfg, intptrGetMacroCfg, false);

            MacroMgrCtrl.ExecuteCommand(CTMACROMGRCMD.CTMACROMGRCMD_GetMacroCfg, intptrGetMacroCfg, 0);
            dataGetMacroCfg = (CTMACROMGRMACROCONFIGURATION)Marshal.PtrToStructure(intptrGetMacroCfg, typeof(CTMACROMGRMACROCONFIGURATION));

            dataGetMacroCfg.eExecutionType = eExecutionType;
            dataGetMacroCfg.dwNumLoops = dwNumLoops;
            dataGetMacroCfg.eDelayType = eDelayType;
            dataGetMacroCfg.dwConstantDelayInMs = dwConstantDelayInMs;

            // The same block is reused for the write, so the SetMacroCfg payload is the fetched
            // configuration with the four property values applied.
            Marshal.StructureToPtr(dataGetMacroCfg, intptrGetMacroCfg, false);
            MacroMgrCtrl.ExecuteCommand(CTMACROMGRCMD.CTMACROMGRCMD_SetMacroCfg, intptrGetMacroCfg, 0);
            Marshal.FreeHGlobal(intptrGetMacroCfg);
        }

        /// <summary>
        /// Updates both properties, then does a read-modify-write of the component configuration.
        /// The delay type is always written, but the constant delay is written only for the
        /// Enforced type.
        /// </summary>
        public void SetDelay(CTMACROMGRCFGDELAYTYPE aDelayType, uint aConstantDelay)
        {
            this.eDelayType = aDelayType;
            this.dwConstantDelayInMs = aConstantDelay;
            CTMACROMGRMACROCONFIGURATION dataGetMacroCfg = new CTMACROMGRMACROCONFIGURATION();
            IntPtr intptrGetMacroCfg = Marshal.AllocHGlobal(Marshal.SizeOf(dataGetMacroCfg));
            Marshal.StructureToPtr(dataGetMacroCfg, intptrGetMacroCfg, false);

            MacroMgrCtrl.ExecuteCommand(CTMACROMGRCMD.CTMACROMGRCMD_GetMacroCfg, intptrGetMacroCfg, 0);
            dataGetMacroCfg = (CTMACROMGRMACROCONFIGURATION)Marshal.PtrToStructure(intptrGetMacroCfg, typeof(CTMACROMGRMACROCONFIGURATION));

            dataGetMacroCfg.eDelayType = eDelayType;

            // Example: SetDelay(Enforced, 50) sends 50 ms. With any other type, the property
            // becomes the new value but the component keeps its previously stored constant delay.
            if (eDelayType == CTMACROMGRCFGDELAYTYPE.CTMACROMGRCFGDELAYTYPE_Enforced)
            {
                dataGetMacroCfg.dwConstantDelayInMs = dwConstantDelayInMs;
            }

            Marshal.StructureToPtr(dataGetMacroCfg, intptrGetMacroCfg, false);
            MacroMgrCtrl.ExecuteCommand(CTMACROMGRCMD.CTMACROMGRCMD_SetMacroCfg, intptrGetMacroCfg, 0);
            Marshal.FreeHGlobal(intptrGetMacroCfg);
        }

        /// <summary>
        /// Runs on the dispatcher thread, where OnCTMacroMgrNotify posts it. The null check skips
        /// the call when no handler is subscribed.
        /// </summary>
        private void HandleMacroRecHookEventNotifyCallback(CTMACROMGRMACRORECEVENTDATA AData)
        {
            if (CBMacroHookEvent != null)
            {
                CBMacroHookEvent(AData.dwIndex, AData.eHookType, AData.dwEventCode, AData.dwEventPreviousDelayMs, AData.eEventAction);
            }
        }

        /// <summary>
        /// Dispatcher-side half of status delivery. It forwards device and state only when some
        /// handler is subscribed.
        /// </summary>
        private void HandleMacroRecStatusEventNotifyCallback(CTMACROMGRHOOKSTATUS AData)
        {
            if (CBMacroStatusEvent != null)
            {
                CBMacroStatusEvent(AData.eDevice, AData.eState);
            }
        }

        /// <summary>
        /// Delegate types for Dispatcher.BeginInvoke, which takes a Delegate plus its argument.
        /// Each matches one handler's single-struct signature.
        /// </summary>
        private delegate void funcCTMacroMgrNotifyMacroRecHookEvent(CTMACROMGRMACRORECEVENTDATA AData);
        private delegate void funcCTMacroMgrNotifyMacroRecStatusEvent(CTMACROMGRHOOKSTATUS AData);
        /// <summary>
        /// Native notification entry point. It copies the payload that
        /// lparamCTMacroMgrNotifyProcData points to into a managed struct, then posts the matching
        /// handler to Application.Current.Dispatcher, so subscribers run on the WPF UI thread and
        /// not on the calling thread. It returns 0 for every message.
        /// </summary>
        private int OnCTMacroMgrNotify(CTMACROMGRNOTIFYPROCMSG msgCTMacroMgrNotifyProc, IntPtr lparamCTMacroMgrNotifyProcData, IntPtr lparamUserData)
        {
            Util.PrintDebug("Opened class: " + msgCTMacroMgrNotifyProc.ToString());
            switch (msgCTMacroMgrNotifyProc)
            {
                case CTMACROMGRNOTIFYPROCMSG.CTMACROMGRNOTIFYPROCMSG_HookStatusChange:
                       CTMACROMGRHOOKSTATUS evtHookStatus = new CTMACROMGRHOOKSTATUS();
                    // The payload is copied right away, and the managed copy is what gets posted,
                    // so the handler does not read native memory later.
                    evtHookStatus = (CTMACROMGRHOOKSTATUS)Marshal.PtrToStructure(lparamCTMacroMgrNotifyProcData, typeof(CTMACROMGRHOOKSTATUS));
                        // If the recorder reports a full buffer while a recording is active, both
                        // hooks are switched off and the status is forwarded. A full buffer
                        // outside a recording is ignored.
                        if (evtHookStatus.eState == CTMACROMGRHOOKSTATE.CTMACROMGRHOOKSTATE_BufferFull && fRecording)
                         {
                            StopRecording();

                            fRecording = false;
                            // BeginInvoke returns at once, so subscribers see the status after
                            // this callback has returned, in dispatcher order.
                            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new funcCTMacroMgrNotifyMacroRecStatusEvent(HandleMacroRecStatusEventNotifyCallback), evtHookStatus);
                         }
                        // The only other status forwarded is the mouse hook becoming installed.
                        // BufferFull and Installed are different states, so one message posts at
                        // most once.
                        if (evtHookStatus.eDevice == CTMACROMGRHOOKTYPE.CTMACROMGRHOOKTYPE_Mouse && evtHookStatus.eState == CTMACROMGRHOOKSTATE.CTMACROMGRHOOKSTATE_Installed)
                        {
                        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new funcCTMacroMgrNotifyMacroRecStatusEvent(HandleMacroRecStatusEventNotifyCallback), evtHookStatus);
                    }
                       
                    break;

                // Both recorded-event message kinds fall through to the same handling.
                case CTMACROMGRNOTIFYPROCMSG.CTMACROMGRNOTIFYPROCMSG_MacroRecHookEvent:
                      
                case CTMACROMGRNOTIFYPROCMSG.CTMACROMGRNOTIFYPROCMSG_MacroRecHookEventChanged:
                    CTMACROMGRMACRORECEVENTDATA evtMacroRecHookEvent = new CTMACROMGRMACRORECEVENTDATA();
                    evtMacroRecHookEvent = (CTMACROMGRMACRORECEVENTDATA)Marshal.PtrToStructure(lparamCTMacroMgrNotifyProcData, typeof(CTMACROMGRMACRORECEVENTDATA));

                    // Each recorded input event is posted separately, so subscribers receive
                    // events in the order the component reported them.
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new funcCTMacroMgrNotifyMacroRecHookEvent(HandleMacroRecHookEventNotifyCallback), evtMacroRecHookEvent);

                    break;

                // Any other message is ignored.
                default:
                    break;
            }

            return 0;
        }

        /// <summary>
        /// Reads a key's assignment through HIDCtrl and prefers cached data over a device read. The
        /// ref outputs are overwritten only when the call returns S_OK. On failure or a caught
        /// exception they keep the caller's values.
        /// </summary>
        public void GetMacroKeyAssignment(uint uintAKey, ref CTKEYANDBUTTON_FunctionId idFunction, ref uint dwParam1, ref uint dwParam2, ref uint dwParam3, ref uint dwParam4)
        {
            uint dwDummy = 0;
            GETGENERALCONTROLPARAM_GetMacroKeyAssignment data = new GETGENERALCONTROLPARAM_GetMacroKeyAssignment();
            data.fGetFromCacheIfAvailableInsteadOfFromDevice = true;
            data.dwMacroIndex = uintAKey;

            IntPtr pData = Marshal.AllocHGlobal(Marshal.SizeOf(data));
            Marshal.StructureToPtr(data, pData, false);

            try
            {
                // The struct is read back only on S_OK, because that result means the call filled
                // the block.
                if (HIDCtrl.GetGeneralControlParam(GETGENERALCONTROL_Msg.GETGENERALCONTROL_GetMacroKeyAssignment, pData, dwDummy) == HRes.S_OK)
                {
                    data = (GETGENERALCONTROLPARAM_GetMacroKeyAssignment)Marshal.PtrToStructure(pData, typeof(GETGENERALCONTROLPARAM_GetMacroKeyAssignment));
                    idFunction = data.idFunction;
                    dwParam1 = data.dwParam1;
                    dwParam2 = data.dwParam2;
                    dwParam3 = data.dwParam3;
                    dwParam4 = data.dwParam4;
                }
            }
            catch (Exception ex)
            {
                Util.PrintDebug(ex.Message);
            }

            // Freed after the try/catch, so the block is released on both the success and the
            // caught-exception paths.
            Marshal.FreeHGlobal(pData);
        }

        /// <summary>
        /// Writes a key's function and four parameters through HIDCtrl with fApplySettings set.
        /// Exceptions from the call are logged, and the block is freed afterwards on either path.
        /// </summary>
        public void SetMacroKeyAssignment(uint uintAKey, CTKEYANDBUTTON_FunctionId idFunction, uint dwParam1, uint dwParam2, uint dwParam3, uint dwParam4)
        {
            uint dwDummy = 0;
            SETGENERALCONTROLPARAM_SetMacroKeyAssignment data = new SETGENERALCONTROLPARAM_SetMacroKeyAssignment();

            data.fApplySettings = true;
            data.dwMacroIndex = uintAKey;
            data.idFunction = idFunction;
            data.dwParam1 = dwParam1;
            data.dwParam2 = dwParam2;
            data.dwParam3 = dwParam3;
            data.dwParam4 = dwParam4;

            IntPtr pData = Marshal.AllocHGlobal(Marshal.SizeOf(data));
            Marshal.StructureToPtr(data, pData, false);

            try
            {
                uint hr = HIDCtrl.SetGeneralControlParam(SETGENERALCONTROL_Msg.SETGENERALCONTROL_SetMacroKeyAssignment, pData, dwDummy);
                
            }
            catch (Exception ex)
            {
                Util.PrintDebug(ex.Message);
            }

            Marshal.FreeHGlobal(pData);
        }

        /// <summary>
        /// Set by StartRecording and cleared by StopRecording. OnCTMacroMgrNotify reads it to
        /// decide whether a full buffer should stop the recording.
        /// </summary>
        public bool fRecording = false;

        /// <summary>
        /// Sets the flag, pushes the current recorder settings, then sends one SetHookState command
        /// for the keyboard and one for the mouse. The mouse hook is enabled when either mouse flag
        /// is true. Example: bMouseBtn false and bMousePos true gives dwData2 = 1.
        /// </summary>
        public void StartRecording(bool bKeyboard, bool bMouseBtn, bool bMousePos)
        {
            // Set before the hooks are enabled, so a buffer-full notification that arrives early
            // still finds the recording marked active.
            fRecording = true;
            SetRecordingSettings();

            CTMACROMGRCMDPARAM TempUserData;
            // dwData1 selects the hook, as the enum's numeric value, and dwData2 is the on/off
            // flag, where Convert.ToUInt32 maps true to 1 and false to 0.
            TempUserData.dwData1 = Convert.ToUInt32(CTMACROMGRHOOKTYPE.CTMACROMGRHOOKTYPE_Keyboard);
            TempUserData.dwData2 = Convert.ToUInt32(bKeyboard);
            // Each command gets its own block, freed right after ExecuteCommand returns.
            IntPtr TempUserDataPtr = Marshal.AllocHGlobal(Marshal.SizeOf(TempUserData));
            Marshal.StructureToPtr(TempUserData, TempUserDataPtr, false);
            MacroMgrCtrl.ExecuteCommand(CTMACROMGRCMD.CTMACROMGRCMD_SetHookState, TempUserDataPtr, 0);
            Marshal.FreeHGlobal(TempUserDataPtr);

            TempUserData.dwData1 = Convert.ToUInt32(CTMACROMGRHOOKTYPE.CTMACROMGRHOOKTYPE_Mouse);
            TempUserData.dwData2 = Convert.ToUInt32(bMouseBtn || bMousePos);
            TempUserDataPtr = Marshal.AllocHGlobal(Marshal.SizeOf(TempUserData));
            Marshal.StructureToPtr(TempUserData, TempUserDataPtr, false);
            MacroMgrCtrl.ExecuteCommand(CTMACROMGRCMD.CTMACROMGRCMD_SetHookState, TempUserDataPtr, 0);
            Marshal.FreeHGlobal(TempUserDataPtr);
        }

        /// <summary>
        /// Sends SetHookState with 0 for the keyboard and then the mouse, then clears the flag.
        /// OnCTMacroMgrNotify also calls it when the buffer fills.
        /// </summary>
        public void StopRecording()
        {
            {
                CTMACROMGRCMDPARAM TempUserData;
                TempUserData.dwData1 = Convert.ToUInt32(CTMACROMGRHOOKTYPE.CTMACROMGRHOOKTYPE_Keyboard);
                TempUserData.dwData2 = Convert.ToUInt32(0);
                IntPtr TempUserDataPtr = Marshal.AllocHGlobal(Marshal.SizeOf(TempUserData));
                Marshal.StructureToPtr(TempUserData, TempUserDataPtr, false);
                MacroMgrCtrl.ExecuteCommand(CTMACROMGRCMD.CTMACROMGRCMD_SetHookState, TempUserDataPtr, 0);
                Marshal.FreeHGlobal(TempUserDataPtr);
            }

            {
                CTMACROMGRCMDPARAM TempUserData;
                TempUserData.dwData1 = Convert.ToUInt32(CTMACROMGRHOOKTYPE.CTMACROMGRHOOKTYPE_Mouse);
                TempUserData.dwData2 = Convert.ToUInt32(0);
                IntPtr TempUserDataPtr = Marshal.AllocHGlobal(Marshal.SizeOf(TempUserData));
                Marshal.StructureToPtr(TempUserData, TempUserDataPtr, false);
                MacroMgrCtrl.ExecuteCommand(CTMACROMGRCMD.CTMACROMGRCMD_SetHookState, TempUserDataPtr, 0);
                Marshal.FreeHGlobal(TempUserDataPtr);
            }

            fRecording = false;
        }

        /// <summary>
        /// Switches only the keyboard hook, using the same command as StartRecording. It neither
        /// changes fRecording nor pushes settings.
        /// </summary>
        public void SetKeyboardHook(bool aState)
        {
            CTMACROMGRCMDPARAM TempUserData;
            TempUserData.dwData1 = Convert.ToUInt32(CTMACROMGRHOOKTYPE.CTMACROMGRHOOKTYPE_Keyboard);
            TempUserData.dwData2 = Convert.ToUInt32(aState);
            IntPtr TempUserDataPtr = Marshal.AllocHGlobal(Marshal.SizeOf(TempUserData));
            Marshal.StructureToPtr(TempUserData, TempUserDataPtr, false);
            MacroMgrCtrl.ExecuteCommand(CTMACROMGRCMD.CTMACROMGRCMD_SetHookState, TempUserDataPtr, 0);
            Marshal.FreeHGlobal(TempUserDataPtr);
        }

        /// <summary>
        /// Mouse counterpart of SetKeyboardHook. It also leaves fRecording and the settings
        /// untouched.
        /// </summary>
        public void SetMouseHook(bool aState)
        {
            CTMACROMGRCMDPARAM TempUserData;
            TempUserData.dwData1 = Convert.ToUInt32(CTMACROMGRHOOKTYPE.CTMACROMGRHOOKTYPE_Mouse);
            TempUserData.dwData2 = Convert.ToUInt32(aState);
            IntPtr TempUserDataPtr = Marshal.AllocHGlobal(Marshal.SizeOf(TempUserData));
            Marshal.StructureToPtr(TempUserData, TempUserDataPtr, false);
            MacroMgrCtrl.ExecuteCommand(CTMACROMGRCMD.CTMACROMGRCMD_SetHookState, TempUserDataPtr, 0);
            Marshal.FreeHGlobal(TempUserDataPtr);
        }

        public void SaveRecordingToFile(string filename)
        {
            CTMACROMGRMACRODATA macroData = new CTMACROMGRMACRODATA();
            IntPtr pData = Marshal.AllocHGlobal(Marshal.SizeOf(macroData));
            Marshal.StructureToPtr(macroData, pData, false);
            MacroMgrCtrl.ExecuteCommand(CTMACROMGRCMD.CTMACROMGRCMD_GetMacroDataFromRecorder, pData, 0);
            macroData = (CTMACROMGRMACRODATA)Marshal.PtrToStructure(pData, typeof(CTMACROMGRMACRODATA));
            Marshal.FreeHGlobal(pData);
        }

        /// <summary>
        /// Uploads the recorder's current macro to a device slot in three steps. It fetches the raw
        /// buffer, writes it with the MacroKeyMap message at macroIndex, then assigns the
        /// UserDefinedSavedMacro function with zeroed parameters to that same index. The data is
        /// stored before the key is pointed at it.
        /// </summary>
        public void SendRecordingToDevice(uint macroIndex, string strMacroName)
        {
            CTMACROMGRMACRORAWDATA macroData = new CTMACROMGRMACRORAWDATA();
            IntPtr pData = Marshal.AllocHGlobal(Marshal.SizeOf(macroData));
            Marshal.StructureToPtr(macroData, pData, false);
            MacroMgrCtrl.ExecuteCommand(CTMACROMGRCMD.CTMACROMGRCMD_GetMacroRawDataFromRecorder, pData, 0);
            macroData = (CTMACROMGRMACRORAWDATA)Marshal.PtrToStructure(pData, typeof(CTMACROMGRMACRORAWDATA));
            Marshal.FreeHGlobal(pData);

            CTHIDGENERALCONTROL_MacroKeyMap param = new CTHIDGENERALCONTROL_MacroKeyMap();
            param.dwMacroIndex = macroIndex;
            // ToArray produces a separate copy of the fetched buffer for the key-map struct.
            param.bDataArray = macroData.buffer.ToArray();

            pData = Marshal.AllocHGlobal(Marshal.SizeOf(param));
            Marshal.StructureToPtr(param, pData, false);

            var resultII = HIDCtrl.SetGeneralControlParam(SETGENERALCONTROL_Msg.SETGENERALCONTROL_MacroKeyMap, pData, 0);
            param = (CTHIDGENERALCONTROL_MacroKeyMap)Marshal.PtrToStructure(pData, typeof(CTHIDGENERALCONTROL_MacroKeyMap));
            Marshal.FreeHGlobal(pData);

            SETGENERALCONTROLPARAM_SetMacroKeyAssignment data = new SETGENERALCONTROLPARAM_SetMacroKeyAssignment();
            data.fApplySettings = true;
            data.dwMacroIndex = macroIndex;
            data.idFunction = CTKEYANDBUTTON_FunctionId.CTBUTTON_FunctionId_UserDefinedSavedMacro;
            data.dwParam1 = 0;
            data.dwParam2 = 0;
            data.dwParam3 = 0;
            data.dwParam4 = 0;

            pData = Marshal.AllocHGlobal(Marshal.SizeOf(data));
            Marshal.StructureToPtr(data, pData, false);

            uint hr = HIDCtrl.SetGeneralControlParam(SETGENERALCONTROL_Msg.SETGENERALCONTROL_SetMacroKeyAssignment, pData, 0);

            Marshal.FreeHGlobal(pData);
        }

        /// <summary>
        /// Asks the recorder for its decoded macro data through a zeroed struct and returns the
        /// filled managed copy.
        /// </summary>
        public CTMACROMGRMACRODATA GetMacroDataFromRecorder()
        {
            CTMACROMGRMACRODATA macroData = new CTMACROMGRMACRODATA();
            IntPtr pData = Marshal.AllocHGlobal(Marshal.SizeOf(macroData));
            Marshal.StructureToPtr(macroData, pData, false);
            MacroMgrCtrl.ExecuteCommand(CTMACROMGRCMD.CTMACROMGRCMD_GetMacroDataFromRecorder, pData, 0);
            macroData = (CTMACROMGRMACRODATA)Marshal.PtrToStructure(pData, typeof(CTMACROMGRMACRODATA));
            Marshal.FreeHGlobal(pData);

            return macroData;
        }

        /// <summary>
        /// Reads at most 2048 bytes from the file, fewer if it is shorter, and loads them into the
        /// recorder as raw data. It then returns the recorder's decoded macro data, so the
        /// recorder's contents are replaced as a side effect. A missing file makes File.Open throw,
        /// and nothing here catches it.
        /// </summary>
        public CTMACROMGRMACRODATA ImportFromFile(string strFilepath)
        {
            using (BinaryReader b = new BinaryReader(
                File.Open(strFilepath, FileMode.Open)))
            {
                byte[] buffer = b.ReadBytes(2048);

                CTMACROMGRMACRORAWDATA macroData = new CTMACROMGRMACRORAWDATA();
                macroData.buffer = buffer.ToArray();
                IntPtr pData = Marshal.AllocHGlobal(Marshal.SizeOf(macroData));

                Marshal.StructureToPtr(macroData, pData, false);
                // The raw load must finish before the decode request below, because that request
                // reads the recorder's new contents.
                MacroMgrCtrl.ExecuteCommand(CTMACROMGRCMD.CTMACROMGRCMD_SetMacroRawDataToRecorder, pData, 0);
                macroData = (CTMACROMGRMACRORAWDATA)Marshal.PtrToStructure(pData, typeof(CTMACROMGRMACRORAWDATA));
                Marshal.FreeHGlobal(pData);
            }

            {
                CTMACROMGRMACRODATA macroData = new CTMACROMGRMACRODATA();
                IntPtr pData = Marshal.AllocHGlobal(Marshal.SizeOf(macroData));
                Marshal.StructureToPtr(macroData, pData, false);
                MacroMgrCtrl.ExecuteCommand(CTMACROMGRCMD.CTMACROMGRCMD_GetMacroDataFromRecorder, pData, 0);
                macroData = (CTMACROMGRMACRODATA)Marshal.PtrToStructure(pData, typeof(CTMACROMGRMACRODATA));
                Marshal.FreeHGlobal(pData);

                return macroData;
            }
        }

        /// <summary>
        /// Requests the recorder's raw data with szMacroName preset from strMacroName, then writes
        /// the returned buffer to the file. OpenOrCreate writes from the start of an existing file
        /// without truncating it, so any older bytes past the buffer's length stay in place.
        /// </summary>
        public void ExportToFile(string strFilename)
        {
            CTMACROMGRMACRORAWDATA macroData = new CTMACROMGRMACRORAWDATA();
            macroData.szMacroName = strMacroName;
            IntPtr pData = Marshal.AllocHGlobal(Marshal.SizeOf(macroData));
            Marshal.StructureToPtr(macroData, pData, false);
            MacroMgrCtrl.ExecuteCommand(CTMACROMGRCMD.CTMACROMGRCMD_GetMacroRawDataFromRecorder, pData, 0);
            macroData = (CTMACROMGRMACRORAWDATA)Marshal.PtrToStructure(pData, typeof(CTMACROMGRMACRORAWDATA));
            Marshal.FreeHGlobal(pData);

            using (BinaryWriter b = new BinaryWriter(
                File.Open(strFilename, FileMode.OpenOrCreate)))
            {
                b.Write(macroData.buffer);
            }
        }

        /// <summary>
        /// Combines ImportFromFile's load with SendRecordingToDevice's upload. The file's first
        /// 2048 bytes go into the recorder, the read-back buffer is written to slot idx, and the
        /// key at idx is assigned the saved-macro function.
        /// </summary>
        public void SetFromFile(uint idx, string strFilepath)
        {
            using (BinaryReader b = new BinaryReader(
                File.Open(strFilepath, FileMode.Open)))
            {
                byte[] buffer = b.ReadBytes(2048);

                CTMACROMGRMACRORAWDATA macroData = new CTMACROMGRMACRORAWDATA();
                macroData.buffer = buffer.ToArray();
                IntPtr pData = Marshal.AllocHGlobal(Marshal.SizeOf(macroData));

                Marshal.StructureToPtr(macroData, pData, false);
                MacroMgrCtrl.ExecuteCommand(CTMACROMGRCMD.CTMACROMGRCMD_SetMacroRawDataToRecorder, pData, 0);
                macroData = (CTMACROMGRMACRORAWDATA)Marshal.PtrToStructure(pData, typeof(CTMACROMGRMACRORAWDATA));
                Marshal.FreeHGlobal(pData);

                CTHIDGENERALCONTROL_MacroKeyMap param = new CTHIDGENERALCONTROL_MacroKeyMap();
                param.dwMacroIndex = idx;
                // Uses the buffer as returned from SetMacroRawDataToRecorder, not the bytes as
                // read from the file.
                param.bDataArray = macroData.buffer.ToArray();

                pData = Marshal.AllocHGlobal(Marshal.SizeOf(param));
                Marshal.StructureToPtr(param, pData, false);

                var resultII = HIDCtrl.SetGeneralControlParam(SETGENERALCONTROL_Msg.SETGENERALCONTROL_MacroKeyMap, pData, 0);
                param = (CTHIDGENERALCONTROL_MacroKeyMap)Marshal.PtrToStructure(pData, typeof(CTHIDGENERALCONTROL_MacroKeyMap));
                Marshal.FreeHGlobal(pData);

                SETGENERALCONTROLPARAM_SetMacroKeyAssignment data = new SETGENERALCONTROLPARAM_SetMacroKeyAssignment();
                data.fApplySettings = true;
                data.dwMacroIndex = idx;
                data.idFunction = CTKEYANDBUTTON_FunctionId.CTBUTTON_FunctionId_UserDefinedSavedMacro;
                data.dwParam1 = 0;
                data.dwParam2 = 0;
                data.dwParam3 = 0;
                data.dwParam4 = 0;

                pData = Marshal.AllocHGlobal(Marshal.SizeOf(data));
                Marshal.StructureToPtr(data, pData, false);

                uint hr = HIDCtrl.SetGeneralControlParam(SETGENERALCONTROL_Msg.SETGENERALCONTROL_SetMacroKeyAssignment, pData, 0);
                data = (SETGENERALCONTROLPARAM_SetMacroKeyAssignment)Marshal.PtrToStructure(pData, typeof(SETGENERALCONTROLPARAM_SetMacroKeyAssignment));

                Marshal.FreeHGlobal(pData);
            }
        }

        /// <summary>
        /// Reads up to 2048 bytes from the file and asks the component to take the name out of that
        /// raw data. The name comes back in szMacroName of the read-back struct.
        /// </summary>
        public string GetMacroName(string strFilepath)
        {
            using (BinaryReader b = new BinaryReader(
                File.Open(strFilepath, FileMode.Open)))
            {
                byte[] buffer = b.ReadBytes(2048);

                CTMACROMGRMACRORAWDATA macroData = new CTMACROMGRMACRORAWDATA();
                macroData.buffer = buffer.ToArray();
                
                IntPtr pData = Marshal.AllocHGlobal(Marshal.SizeOf(macroData));
                Marshal.StructureToPtr(macroData, pData, false);
                MacroMgrCtrl.ExecuteCommand(CTMACROMGRCMD.CTMACROMGRCMD_GetMacroNameFromRawData, pData, 0);
                macroData = (CTMACROMGRMACRORAWDATA)Marshal.PtrToStructure(pData, typeof(CTMACROMGRMACRORAWDATA));
                Marshal.FreeHGlobal(pData);
                return macroData.szMacroName;
            }
        }

        /// <summary>
        /// Same name lookup as the file overload, applied to a copy of the caller's array.
        /// </summary>
        public string GetMacroName(byte[] macroBuffer)
        {
            CTMACROMGRMACRORAWDATA macroData = new CTMACROMGRMACRORAWDATA();
            macroData.buffer = macroBuffer.ToArray();

            IntPtr pData = Marshal.AllocHGlobal(Marshal.SizeOf(macroData));
            Marshal.StructureToPtr(macroData, pData, false);
            MacroMgrCtrl.ExecuteCommand(CTMACROMGRCMD.CTMACROMGRCMD_GetMacroNameFromRawData, pData, 0);
            macroData = (CTMACROMGRMACRORAWDATA)Marshal.PtrToStructure(pData, typeof(CTMACROMGRMACRORAWDATA));
            Marshal.FreeHGlobal(pData);
            return macroData.szMacroName;
        }

        /// <summary>
        /// The result is read back and copied into the caller's macroBuffer, so the caller sees the
        /// new name in place.
        /// </summary>
        public void SetMacroName(byte[] macroBuffer, string strNewName)
        {
            // The buffer is copied, so the native call works only on its marshalled copy. The
            // caller's array changes only through the Array.Copy at the end.
            CTMACROMGRMACRORAWDATA macroData = new CTMACROMGRMACRORAWDATA();
            macroData.buffer = macroBuffer.ToArray();
            macroData.szMacroName = strNewName;

            IntPtr pData = Marshal.AllocHGlobal(Marshal.SizeOf(macroData));
            Marshal.StructureToPtr(macroData, pData, false);
            MacroMgrCtrl.ExecuteCommand(CTMACROMGRCMD.CTMACROMGRCMD_SetMacroNameToRawData, pData, 0);
            macroData = (CTMACROMGRMACRORAWDATA)Marshal.PtrToStructure(pData, typeof(CTMACROMGRMACRORAWDATA));
            Marshal.FreeHGlobal(pData);

            // Copies only as many bytes as both arrays hold. Example: a returned buffer of 2048
            // bytes and a caller array of 1024 fills all 1024, while the reverse copies 1024.
            Array.Copy(macroData.buffer, macroBuffer, Math.Min(macroData.buffer.Length, macroBuffer.Length));
        }
        /// <summary>
        /// Read-modify-write on the recorder. It fetches the raw data, sets szMacroName and sends
        /// the struct back through the same block with SetMacroRawDataToRecorder.
        /// </summary>
        public void SetRecorderMacroName(string aName)
        {
            CTMACROMGRMACRORAWDATA macroData = new CTMACROMGRMACRORAWDATA();
            IntPtr pData = Marshal.AllocHGlobal(Marshal.SizeOf(macroData));
            Marshal.StructureToPtr(macroData, pData, false);
            MacroMgrCtrl.ExecuteCommand(CTMACROMGRCMD.CTMACROMGRCMD_GetMacroRawDataFromRecorder, pData, 0);
            macroData = (CTMACROMGRMACRORAWDATA)Marshal.PtrToStructure(pData, typeof(CTMACROMGRMACRORAWDATA));
            macroData.szMacroName = aName;
            Marshal.StructureToPtr(macroData, pData, false);
            this.MacroMgrCtrl.ExecuteCommand(CTMACROMGRCMD.CTMACROMGRCMD_SetMacroRawDataToRecorder, pData, 0);
            Marshal.FreeHGlobal(pData);

        }
        /// <summary>
        /// Asks the component to read the execution method from a copy of the raw buffer and
        /// returns it from the read-back struct.
        /// </summary>
        public CTMACROMGRCFGEXECUTIONTYPE GetExecutionMode(byte[] macroBuffer)
        {
            CTMACROMGRMACRORAWDATA macroData = new CTMACROMGRMACRORAWDATA();
            macroData.buffer = macroBuffer.ToArray();

            IntPtr pData = Marshal.AllocHGlobal(Marshal.SizeOf(macroData));
            Marshal.StructureToPtr(macroData, pData, false);
            MacroMgrCtrl.ExecuteCommand(CTMACROMGRCMD.CTMACROMGRCMD_GetMacroExecutionMethodFromRawData, pData, 0);
            macroData = (CTMACROMGRMACRORAWDATA)Marshal.PtrToStructure(pData, typeof(CTMACROMGRMACRORAWDATA));
            Marshal.FreeHGlobal(pData);

            return (macroData.eExecutionType);
        }

        /// <summary>
        /// The caller's variable is replaced with the buffer array returned by the component
        /// instead of being changed in place, unlike SetMacroName, which copies into the existing
        /// array.
        /// </summary>
        public void SetExecutionMode(ref byte[] macroBuffer, CTMACROMGRCFGEXECUTIONTYPE eType)
        {
            CTMACROMGRMACRORAWDATA macroData = new CTMACROMGRMACRORAWDATA();
            macroData.buffer = macroBuffer.ToArray();
            macroData.eExecutionType = eType;
            IntPtr pData = Marshal.AllocHGlobal(Marshal.SizeOf(macroData));
            Marshal.StructureToPtr(macroData, pData, false);
            MacroMgrCtrl.ExecuteCommand(CTMACROMGRCMD.CTMACROMGRCMD_SetMacroExecutionMethodToRawData, pData, 0);
            macroData = (CTMACROMGRMACRORAWDATA)Marshal.PtrToStructure(pData, typeof(CTMACROMGRMACRORAWDATA));
            Marshal.FreeHGlobal(pData);

            macroBuffer = macroData.buffer;
        }

        /// <summary>
        /// Reads the loop count that the component takes from a copy of the raw buffer.
        /// </summary>
        public uint GetNumLoop(byte[] macroBuffer)
        {
            CTMACROMGRMACRORAWDATA macroData = new CTMACROMGRMACRORAWDATA();
            macroData.buffer = macroBuffer.ToArray();

            IntPtr pData = Marshal.AllocHGlobal(Marshal.SizeOf(macroData));
            Marshal.StructureToPtr(macroData, pData, false);
            MacroMgrCtrl.ExecuteCommand(CTMACROMGRCMD.CTMACROMGRCMD_GetMacroNumOfLoopFromRawData, pData, 0);
            macroData = (CTMACROMGRMACRORAWDATA)Marshal.PtrToStructure(pData, typeof(CTMACROMGRMACRORAWDATA));
            Marshal.FreeHGlobal(pData);

            return (macroData.dwNumLoops);
        }

        /// <summary>
        /// Passes the caller's array without ToArray, but marshalling copies it into unmanaged
        /// memory, so the native side never writes to it. The ref variable is then pointed at the
        /// returned buffer.
        /// </summary>
        public void SetNumLoop(ref byte[] macroBuffer, uint uiRep)
        {
            CTMACROMGRMACRORAWDATA macroData = new CTMACROMGRMACRORAWDATA();
            macroData.buffer = macroBuffer;
            macroData.dwNumLoops = uiRep;

            IntPtr pData = Marshal.AllocHGlobal(Marshal.SizeOf(macroData));
            Marshal.StructureToPtr(macroData, pData, false);
            MacroMgrCtrl.ExecuteCommand(CTMACROMGRCMD.CTMACROMGRCMD_SetMacroNumOfLoopToRawData, pData, 0);
            macroData = (CTMACROMGRMACRORAWDATA)Marshal.PtrToStructure(pData, typeof(CTMACROMGRMACRORAWDATA));
            Marshal.FreeHGlobal(pData);

            macroBuffer = macroData.buffer;
        }

        /// <summary>
        /// Deletes all recorded events. The command takes no parameter block, so a zero pointer is
        /// passed.
        /// </summary>
        public void ClearAllEvents()
        {
            IntPtr TempUserDataPtr = IntPtr.Zero;
            MacroMgrCtrl.ExecuteCommand(CTMACROMGRCMD.CTMACROMGRCMD_MacroDataDeleteAll, TempUserDataPtr, 0);
        }

        /// <summary>
        /// Deletes the event at eventIdx. new() leaves dwData2 at zero.
        /// </summary>
        public void DeleteStep(uint eventIdx)
        {
            CTMACROMGRCMDPARAM TempUserData = new CTMACROMGRCMDPARAM();
            TempUserData.dwData1 = eventIdx;
            IntPtr TempUserDataPtr = Marshal.AllocHGlobal(Marshal.SizeOf(TempUserData));
            Marshal.StructureToPtr(TempUserData, TempUserDataPtr, false);
            this.MacroMgrCtrl.ExecuteCommand(CTMACROMGRCMD.CTMACROMGRCMD_MacroDataDelete, TempUserDataPtr, 0);
            Marshal.FreeHGlobal(TempUserDataPtr);
        }

        /// <summary>
        /// Edits the event at eventIdx using the given edit type and event code. Fields not set
        /// here stay at their defaults from new().
        /// </summary>
        public void EditStep(uint eventIdx, CTMACROMGREDITTYPE editType, uint eventID)
        {
            CTMACROMGREDITPARAM TempUserData = new CTMACROMGREDITPARAM();
            TempUserData.dwIndex = eventIdx;
            TempUserData.eEditType = editType;
            TempUserData.dwEventCode = eventID;
            IntPtr TempUserDataPtr = Marshal.AllocHGlobal(Marshal.SizeOf(TempUserData));
            Marshal.StructureToPtr(TempUserData, TempUserDataPtr, false);
            this.MacroMgrCtrl.ExecuteCommand(CTMACROMGRCMD.CTMACROMGRCMD_MacroDataEdit, TempUserDataPtr, 0);
            Marshal.FreeHGlobal(TempUserDataPtr);
        }

        /// <summary>
        /// Sets the delay of one event. It returns false only when ExecuteCommand throws, and the
        /// block is freed on both paths.
        /// </summary>
        public bool EditDelay(uint eventIdx, uint dwDelayInMs)
        {
            CTMACROMGREDITPARAM TempUserData = new CTMACROMGREDITPARAM();
            TempUserData.eEditType = CTMACROMGREDITTYPE.CTMACROMGREDITTYPE_Delay;
            TempUserData.dwIndex = eventIdx;
            TempUserData.dwDelayInMs = dwDelayInMs;
            IntPtr TempUserDataPtr = Marshal.AllocHGlobal(Marshal.SizeOf(TempUserData));
            Marshal.StructureToPtr(TempUserData, TempUserDataPtr, false);
            try
            {
                this.MacroMgrCtrl.ExecuteCommand(CTMACROMGRCMD.CTMACROMGRCMD_MacroDataEdit, TempUserDataPtr, 0);
            }
            catch (Exception)
            {
                Marshal.FreeHGlobal(TempUserDataPtr);
                return false;
            }
            
            Marshal.FreeHGlobal(TempUserDataPtr);
            return true;
        }

        /// <summary>
        /// Inserts an event at dwIdx. The optional duration, 1 ms by default, is sent as its delay.
        /// Like EditDelay, it returns false only on an exception.
        /// </summary>
        public bool InsertStep(uint dwIdx, CTMACROMGREVENTACTION eventAct, uint eventcode, uint dwDuration = 1)
        {
            CTMACROMGRINSERTPARAM TempUserData = new CTMACROMGRINSERTPARAM();
            TempUserData.dwIndex = dwIdx;
            TempUserData.eEventAction = eventAct;
            TempUserData.dwEventCode = eventcode;
            TempUserData.dwDelayInMs = dwDuration;
            IntPtr TempUserDataPtr = Marshal.AllocHGlobal(Marshal.SizeOf(TempUserData));
            Marshal.StructureToPtr(TempUserData, TempUserDataPtr, false);
            try
            {
                this.MacroMgrCtrl.ExecuteCommand(CTMACROMGRCMD.CTMACROMGRCMD_MacroDataInsert, TempUserDataPtr, 0);
            }
            catch (Exception)
            {
                Marshal.FreeHGlobal(TempUserDataPtr);
                return false;
            }

            Marshal.FreeHGlobal(TempUserDataPtr);
            return true;
        }

        /// <summary>
        /// Sends the language string to the component with SetMacroLanguage and reads the struct
        /// back before freeing the block.
        /// </summary>
        public void SetInputLanguage(string strLang)
        {
            CTMACROMGRMACROLANGDATA dataGetMacroLang = new CTMACROMGRMACROLANGDATA();
            dataGetMacroLang.szLanguage = strLang;
            IntPtr intptrGetMacroLang = Marshal.AllocHGlobal(Marshal.SizeOf(dataGetMacroLang));
            Marshal.StructureToPtr(dataGetMacroLang, intptrGetMacroLang, false);

            MacroMgrCtrl.ExecuteCommand(CTMACROMGRCMD.CTMACROMGRCMD_SetMacroLanguage, intptrGetMacroLang, 0);
            dataGetMacroLang = (CTMACROMGRMACROLANGDATA)Marshal.PtrToStructure(intptrGetMacroLang, typeof(CTMACROMGRMACROLANGDATA));
            Marshal.FreeHGlobal(intptrGetMacroLang);
        }
    }
}
