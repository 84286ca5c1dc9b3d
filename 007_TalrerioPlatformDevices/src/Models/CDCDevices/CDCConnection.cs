/*
 * Wraps a native CDC COM control for one device and turns its commands and notifications into
 * typed values and events. Each connection starts its own background thread running a WPF
 * Dispatcher, and every call into the COM object is marshalled onto that thread with Invoke or
 * InvokeAsync. The nested Manager creates one connection per DeviceId, keeps it only if Open
 * succeeds, and releases it when the device is removed. Reads and writes go through CallGetValue
 * and CallSetValue, which copy a parameter struct to unmanaged memory and call ExecuteCommand. The
 * Raw methods layer a start-id, command-id and length packet format on top through Write and Read,
 * while OnChanged raises OnCDCDeviceEvent only for states that differ from those recorded in
 * lastCallbackStates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using Talrerio.Platform.Devices.Features;
using Talrerio.Platform.Devices.Units;
using static CTCDCLibrary;
using Talrerio.Platform.Devices.Models.CDCDevices.CDCRawLibrary;
using System.Reflection;

namespace Talrerio.Platform.Devices.Models.CDCDevices
{
    /// <summary>
    /// Instances come only from Manager because the constructor is private. The constructor blocks
    /// until the dispatcher thread has published its Dispatcher, so the dispatcher field is set
    /// before any method can use it.
    /// </summary>
    public class CDCConnection : IDeviceUnit
    {
        #region logger
        private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        #endregion

        /// <summary>
        /// The class id and interface id that AcquireCDCConnection parses into Guids and passes to
        /// CTCreateInstanceEx.
        /// </summary>
        private const string Guid_CCTCDC = "66FC4CF0-56C8-4523-A92B-CE69FCD7556A";
        private const string Guid_ICTCDC = "669E9C0E-AD66-48C3-8228-29A55C2E9977";
        /// <summary>
        /// Combined with the application base directory in AcquireCDCConnection, giving a path of
        /// the form BaseDirectory\Platform\CTCDC.dll.
        /// </summary>
        private const string CTCDC_DLL = "CTCDC.dll";
        private const string CTCDC_DLL_Path = "Platform";

        /// <summary>
        /// Runtime wrapper for the COM interface. It stays null until AcquireCDCConnection succeeds
        /// or a caller passes a control to Open, and ReleaseComObject sets it back to null.
        /// </summary>
        private CTCDCLibrary.ICTCDC CDCCtrl = null;
        /// <summary>
        /// Raw interface pointer filled by CTCreateInstanceEx. ReleaseComObject hands it to
        /// Marshal.Release and resets it to zero, so a second release is skipped.
        /// </summary>
        private System.IntPtr Ptr_Interface = (System.IntPtr)0;                //PC interface

        /// <summary>
        /// Set from AcquireCDCConnection's result and cleared at the end of ReleaseComObject.
        /// ReleaseComObject does nothing while it is false, so a control that Open received from a
        /// caller is not closed or shut down there.
        /// </summary>
        bool bHasInitialized = false;
        IntPtr lparamUserData = IntPtr.Zero;

        // The function pointer passed via RegisterNotificationCallback() for the device.
        private PFNCTCDCNOTIFYPROC CTCDCNotifyProc;

        //Because the the call order between RegisterNotificationCallback/UnregisterNotificationCallback
        //and OnChanged() is indeterminate, some sequence of call could cause device to lock up.
        //Thus, we use a separate thread (dispatcher) to handle COM messages between CTAL and CTCDC.
        private Thread dispatcherThread;
        /// <summary>
        /// Assigned on dispatcherThread itself from Dispatcher.CurrentDispatcher, so work queued
        /// through it runs on the thread that owns the COM calls.
        /// </summary>
        private System.Windows.Threading.Dispatcher dispatcher;

        public string DeviceSerialNumber { get; private set; }
        public long UniqueID { get; private set; }
        public DeviceId DeviceId { get; }

        /// <summary>
        /// Returns true at once when the device is still open. Otherwise it reopens with the vendor
        /// and product ids from DeviceId and reuses the current CDCCtrl; if that is null, Open
        /// acquires a new control.
        /// </summary>
        public virtual bool AttemptReopen()
        {
            return dispatcher.Invoke(() => { return IsOpen || Open((ushort)DeviceId.VendorId, (ushort)DeviceId.ProductId, CDCCtrl); });
        }

        /// <summary>
        /// Set to true only after TryOpen has registered for notifications. ReleaseConnection and
        /// ReleaseComObject set it back to false.
        /// </summary>
        private bool IsOpen { get; set; }

        /// <summary>
        /// Filled by QueryFeatures while opening. Position i in this array names the button whose
        /// state is bit i of a HardwareButtonTriggered bitmask.
        /// </summary>
        ushort[] SupportedHardwareButtons;

        /// <summary>
        /// Lazily created singleton: the first read of Instance constructs it through the ??
        /// assignment.
        /// </summary>
        public class Manager : DeviceUnitManager<CDCConnection>
        {
            private static Manager instance;
            public static Manager Instance
            {
                get { return instance ?? (instance = new Manager()); }
            }

            private Manager()
            {
            }

            /// <summary>
            /// Returns a list holding one open connection, or an empty list when Open fails. A
            /// failed connection is closed so that its COM state is released.
            /// </summary>
            protected override List<CDCConnection> CreateDeviceUnits(DeviceId deviceId)
            {
                List<CDCConnection> deviceUnits = new List<CDCConnection>();

                var connection = new CDCConnection(deviceId);

                // Convert.ToUInt16 checks the range and throws when the value lies outside
                // 0..65535. The product id instead takes the first two bytes of its byte form,
                // which on a little-endian machine are the low 16 bits, so 0x12345678 becomes
                // 0x5678 rather than throwing.
                var vendorId = Convert.ToUInt16(deviceId.VendorId);
                var productId = BitConverter.ToUInt16(BitConverter.GetBytes(deviceId.ProductId), 0);
                if (connection.Open(vendorId, productId))
                {
                    deviceUnits.Add(connection);
                }
                else
                {
                    // Close tears down any COM state that was acquired and raises
                    // DeviceUnitRemoved for the failed connection.
                    connection.Close();
                }

                return deviceUnits;
            }

            protected override void RegisterEvents()
            {
                base.RegisterEvents();

                // Adds the global device event stream to whatever the base class subscribes to, so
                // that a physical removal releases this manager's units.
                DeviceManager.Instance.DeviceEventHandler += OnDeviceEvent;
            }

            private void OnDeviceEvent(DeviceEvent deviceEvent)
            {
                // Only DeviceRemoved events that carry a DeviceId lead to a release; every other
                // event type is ignored.
                if (DeviceEventType.DeviceRemoved.Equals(deviceEvent.EventType) && deviceEvent.DeviceId != null)
                {
                    ReleaseDeviceUnits(deviceEvent.DeviceId);
                }
            }
        }

        /// <summary>
        /// Maps each notification message to the last state raised per id, and OnChanged uses it to
        /// drop repeats. Access is locked on the dictionary itself because OnChanged, the
        /// dispatcher thread and the callers of the Set methods all read or write it.
        /// </summary>
        private Dictionary<CTCDCNOTIFYPROCMSG, Dictionary<uint, object>> lastCallbackStates = new Dictionary<CTCDCNOTIFYPROCMSG, Dictionary<uint, object>>();

        /// <summary>
        /// The AutoResetEvent makes the constructor wait until the new thread has stored its
        /// Dispatcher; without it the first dispatcher.Invoke could see null. Dispatcher.Run then
        /// pumps that thread's queue until shutdown, and IsBackground keeps the thread from holding
        /// the process open.
        /// </summary>
        private CDCConnection(DeviceId deviceId, string ADeviceSerialNumber = "")
        {
            var threadInitializeCheck = new AutoResetEvent(false);
            dispatcherThread = new Thread(() =>
            {
                dispatcher = Dispatcher.CurrentDispatcher;
                threadInitializeCheck.Set();

                Dispatcher.Run();
            });
            dispatcherThread.IsBackground = true;
            dispatcherThread.Start();

            threadInitializeCheck.WaitOne();

            DeviceId = deviceId;
            // Milliseconds elapsed from DateTime.MinValue to the current UTC time, so the value
            // reflects when the connection was created.
            UniqueID = (long)(DateTime.UtcNow - DateTime.MinValue).TotalMilliseconds;
            DeviceSerialNumber = ADeviceSerialNumber;
        }

        /// <summary>
        /// Runs on the dispatcher thread. A supplied control is used as given; when it is null,
        /// AcquireCDCConnection creates and initializes one. The method returns false if no control
        /// results, and otherwise returns the result of TryOpen.
        /// </summary>
        public virtual bool Open(ushort vendorId, ushort productId, CTCDCLibrary.ICTCDC cdcCtrl = null)
        {
            return dispatcher.Invoke(() =>
            {
                uint hr = 0;

                // Passing null drops the reference to any previous control before a new one is
                // acquired, whereas AttemptReopen passes the current CDCCtrl to keep it.
                CDCCtrl = cdcCtrl;
                if (CDCCtrl == null)
                {
                    bHasInitialized = AcquireCDCConnection();
                }
                if (CDCCtrl == null)
                    return false;

                return TryOpen(vendorId, productId, ref hr);
            });
        }

        /// <summary>
        /// Unregisters the callback and closes the device but keeps CDCCtrl and Ptr_Interface, so
        /// AttemptReopen can reopen with the same control. Close, by contrast, also shuts the
        /// control down and releases it.
        /// </summary>
        public void ReleaseConnection()
        {
            dispatcher.Invoke(() =>
            {
                if (CDCCtrl != null)
                {
                    CDCCtrl.UnregisterNotificationCallback(0);
                    CDCCtrl.Close(0);
                    IsOpen = false;
                    Logger.Info("Close CDC connection: " + DeviceId?.ToString());
                }
            });
        }

        /// <summary>
        /// Makes up to five attempts. A COMException is logged and followed by a 200 ms pause
        /// before the next try, and a failing HRESULT without an exception moves straight to the
        /// next try. Any other exception, including one from QueryFeatures, ends the method through
        /// the outer catch. Every failure path releases the COM object and returns false.
        /// </summary>
        private bool TryOpen(ushort vendorId, ushort productId, ref uint hr)
        {
            CTCDCERROR cdcError = CTCDCERROR.CTCDCERROR_Reserved;
            uint openFlags = 0;

            try
            {
                for (var i = 0; i < 5; i++)
                {
                    try
                    {
                        hr = CDCCtrl.Open(vendorId, productId, null, null, ref cdcError, openFlags);

                        // S_FALSE counts as success just like S_OK.
                        if (hr == HRes.S_OK || hr == HRes.S_FALSE)
                        {
                            // Features are queried before notifications are registered, so
                            // SupportedHardwareButtons is already filled when a
                            // HardwareButtonTriggered notification indexes it. Both calls use
                            // dispatcher.Invoke from the dispatcher thread itself, which WPF runs
                            // inline.
                            QueryFeatures();
                            RegisterNotification();

                            // Handlers run on the dispatcher thread, before IsOpen is set.
                            DeviceUnitStateChangedHandler?.Invoke(DeviceUnitState.DeviceUnitAdded);
                            IsOpen = true;
                            return true;
                        }
                    }
                    catch (COMException e)
                    {
                        Logger.Info($"Failed to open CDC for endpoint {vendorId} {productId}, try again. Attempt {i + 1}. Exception {e}");
                        Thread.Sleep(200);
                    }
                }

                // cdcError holds the value that the last Open call wrote through its ref
                // parameter.
                Logger.Error($"Unable to Open CDC device, error is {cdcError}");

                ReleaseComObject();
                return false;
            }
            catch (Exception e)
            {
                Logger.Error($"Unable to Open CDC device, exception is {e}");

                ReleaseComObject();
                return false;
            }
        }

        public event CDCDeviceEvent OnCDCDeviceEvent;
        public event DeviceUnitStateChangedDelegate DeviceUnitStateChangedHandler;

        /// <summary>
        /// Releases the COM object on the dispatcher thread and then raises DeviceUnitRemoved. The
        /// event is raised even when no control was ever acquired.
        /// </summary>
        public void Close()
        {
            dispatcher.Invoke(() =>
            {
                ReleaseComObject();
                Logger.Info("Release CDCControl: " + DeviceId?.ToString());
                DeviceUnitStateChangedHandler?.Invoke(DeviceUnitState.DeviceUnitRemoved);
                
            });
        }

        /// <summary>
        /// Sends the raw HardwareButton query. A NotSupportedException, which RawGetValue raises
        /// for a status of 0x81, leaves an empty array, so button bitmasks produce no events. Any
        /// other exception propagates and makes TryOpen fail.
        /// </summary>
        private void QueryFeatures()
        {
            try
            {
                SupportedHardwareButtons = RawGetValue<ushort[], byte, RawResHardwareButtonSupport>(new RawCmd5A<byte>(CDCRawCommand.HardwareButton, 5));
            }
            catch (NotSupportedException)
            {
                SupportedHardwareButtons = new ushort[0];
                Logger.Info("SupportedHardwareButtons not supported");
            }
        }

        /// <summary>
        /// The delegate is stored in CTCDCNotifyProc before it is passed to native code, so the
        /// field keeps it alive for as long as the registration lasts.
        /// </summary>
        private void RegisterNotification()
        {
            dispatcher.Invoke(() =>
            {
                CTCDCNotifyProc = OnChanged;
                CDCCtrl.RegisterNotificationCallback(CTCDCNotifyProc, IntPtr.Zero, 0);
            });
        }

        private void UnregisterNotification()
        {
            dispatcher.Invoke(() =>
            {
                CDCCtrl.UnregisterNotificationCallback(0);
            });
        }

        /// <summary>
        /// Converters from a native notification payload to CallbackArgs, one per message. Messages
        /// without an entry are ignored in both the PassthroughData branch and the default branch.
        /// </summary>
        internal Dictionary<CTCDCNOTIFYPROCMSG, Func<System.IntPtr, CallbackArgs>> CallbackFields { get; set; }

        /// <summary>
        /// Returns 0 for every message. Resume is forwarded as the bare message, and
        /// DeviceRemoveComplete releases this device through Manager. The other messages are
        /// converted and raised only when their id and state differ from the last ones recorded.
        /// </summary>
        private int OnChanged(CTCDCNOTIFYPROCMSG msg, IntPtr lparamCTCDCNotifyProcData, IntPtr lparamUserData)
        {
            switch (msg)
            {
                case CTCDCNOTIFYPROCMSG.CTCDCNOTIFYPROCMSG_SystemPowerBroadcast_Resume:
                    OnCDCDeviceEvent?.Invoke(msg);
                    break;
                case CTCDCNOTIFYPROCMSG.CTCDCNOTIFYPROCMSG_DeviceRemoveComplete:
                    Manager.Instance.ReleaseDeviceUnits(DeviceId);
                    break;
                // A single passthrough buffer can hold several packets. GetNotificationPacket
                // splits it into separately allocated descriptors, and each descriptor goes
                // through the converter and is then freed.
                case CTCDCNOTIFYPROCMSG.CTCDCNOTIFYPROCMSG_PassthroughData:
                    if (CallbackFields?.ContainsKey(msg) ?? false)
                    {
                        List<IntPtr> passThroughBufferList = GetNotificationPacket(lparamCTCDCNotifyProcData);

                        foreach (IntPtr ptrBuf in passThroughBufferList)
                        {
                            var callbackArgs = CallbackFields[msg].Invoke(ptrBuf);

                            if (callbackArgs != null)
                            {
                                var GroupId_ = callbackArgs.Id.GetValueOrDefault();
                                var State_Value = callbackArgs.State;
                                // Profile data carries a list of parameters. Each one that
                                // converts becomes its own event, deduplicated by its command id;
                                // parameters that convert to null are dropped.
                                if (GroupId_ == (uint)CDCRawCommand.MalcolmProfileData)
                                {
                                    var deviceParams = State_Value as List<DeviceProfileDataParameter>;
                                    if (deviceParams != null)
                                    {
                                        foreach (var deviceParam in deviceParams)
                                        {
                                            var _callbackArgs = DeviceProfileDataParameterToCallbackArgs(deviceParam);
                                            // A null conversion gives id 0, but the null check
                                            // below skips such parameters anyway.
                                            var Id_index = _callbackArgs?.Id.GetValueOrDefault() ?? 0u;
                                            var State_index = _callbackArgs?.State;
                                            if (_callbackArgs != null && !HasCallbackState(msg, Id_index, State_index))
                                            {
                                                OnCDCDeviceEvent?.Invoke(_callbackArgs);
                                                SetCallbackState(msg, Id_index, State_index);
                                            }
                                        }
                                    }
                                }
                                else if (GroupId_ == (uint)CDCRawCommand.HardwareButtonTriggered)
                                {
                                    // Bit i gives the state of SupportedHardwareButtons[i]. For
                                    // example, mask 0b101 with buttons [A, B, C] raises A as true,
                                    // B as false and C as true, unless a button already had that
                                    // state. The events carry the ButtonState message but are
                                    // recorded under the PassthroughData entry of
                                    // lastCallbackStates.
                                    var buttonBitmask = Convert.ToUInt32(State_Value);
                                    for (var i = 0; i < SupportedHardwareButtons.Length; i++)
                                    {
                                        CallbackArgs _callbackArgs = new ButtonCallbackArgs { Msg = CTCDCNOTIFYPROCMSG.CTCDCNOTIFYPROCMSG_ButtonState };
                                        _callbackArgs.Id = SupportedHardwareButtons[i];
                                        // The state is a boxed bool, and Equals on boxed values
                                        // compares the values, so an unchanged button is not
                                        // raised again.
                                        _callbackArgs.State = (buttonBitmask & (1 << i)) != 0;
                                        var Id_index = _callbackArgs.Id.GetValueOrDefault();
                                        var State_index = _callbackArgs.State;
                                        if (!HasCallbackState(msg, Id_index, State_index))
                                        {
                                            OnCDCDeviceEvent?.Invoke(_callbackArgs);
                                            SetCallbackState(msg, Id_index, State_index);
                                        }
                                    }
                                }
                                else
                                {
                                    // Any other group is deduplicated by its group id and the
                                    // converter's state object.
                                    if (!HasCallbackState(msg, GroupId_, State_Value))
                                    {
                                        OnCDCDeviceEvent?.Invoke(callbackArgs);
                                        SetCallbackState(msg, GroupId_, State_Value);
                                    }
                                }
                            }

                            // Frees only the descriptor made by GetNotificationPacket. Its lpvBuf
                            // points into the native notification buffer and is not freed here.
                            Marshal.FreeHGlobal(ptrBuf);
                        }
                    }
                    break;
                default:
                    // Other messages pass the native payload pointer straight to their converter.
                    if (CallbackFields?.ContainsKey(msg) ?? false)
                    {
                        var callbackArgs = CallbackFields[msg]
                            .Invoke(lparamCTCDCNotifyProcData);


                        if (callbackArgs != null)
                        {
                            var CommandId_ = callbackArgs.Id.GetValueOrDefault();
                            var State_ = callbackArgs.State;
                            if (!HasCallbackState(msg, CommandId_, State_))
                            {
                                OnCDCDeviceEvent?.Invoke(callbackArgs);
                                SetCallbackState(msg, CommandId_, State_);
                            }
                        }
                    }
                    break;
            }
            return 0;
        }

        /// <summary>
        /// Walks packets laid out as start id, command id, length byte and payload, each taking
        /// length + 3 bytes. With dwSize 10 and packets of lengths 2 and 3, the first uses 5 bytes
        /// and leaves 5, and the second needs 6, so the walk stops. Packets with another start id
        /// are skipped but still advance the offset. Each returned descriptor points into the
        /// original buffer without copying, and the caller must free each one.
        /// </summary>
        private List<IntPtr> GetNotificationPacket(IntPtr buffer)
        {
            var passThroughData = (CTCDCNOTIFYPROCMSGPARAM_PassthroughData)Marshal.PtrToStructure(buffer, typeof(CTCDCNOTIFYPROCMSGPARAM_PassthroughData));
            IntPtr pOff = passThroughData.lpvBuf;
            uint length = passThroughData.dwSize;

            List<IntPtr> bufferList = new List<IntPtr>();

            do
            {
                // Fewer than 3 bytes cannot hold a header, so any trailing bytes are ignored.
                if (length < 3)
                    break;

                //Read the fields separately to skip the padding added by the marshaller
                byte startId = Marshal.ReadByte(pOff);
                var commandId_ = (CDCRawCommand)Marshal.ReadByte(pOff + 1);
                byte length_ = Marshal.ReadByte(pOff + 2);


                // A length byte of 4 gives a total of 7 bytes.
                uint totalLength = 1 + 1 + 1 + (uint)length_;

                // A packet that claims more bytes than remain is dropped along with everything
                // after it.
                if (length < totalLength)
                    break;

                if (startId == 0x5A)    //0x5A: Out-Start-ID
                {
                    var tempPassThroughData = new CTCDCNOTIFYPROCMSGPARAM_PassthroughData()
                    {
                        lpvBuf = pOff,
                        dwSize = totalLength
                    };

                    var buf = Marshal.AllocHGlobal(Marshal.SizeOf(tempPassThroughData));
                    Marshal.StructureToPtr(tempPassThroughData, buf, false);
                    bufferList.Add(buf);
                }

                pOff += (int)totalLength;
                // length cannot wrap below zero because totalLength was checked against it above.
                length -= totalLength;
            } while (length > 0);

            return bufferList;
        }

        /// <summary>
        /// Only PlaybackManager parameters map to events; every other module returns null.
        /// </summary>
        private CallbackArgs DeviceProfileDataParameterToCallbackArgs(DeviceProfileDataParameter deviceParam)
        {
            if (deviceParam.ModuleId == MalcolmModuleId.PlaybackManager)
            {
                return new CallbackArgs
                {
                    Msg = CTCDCNOTIFYPROCMSG.CTCDCNOTIFYPROCMSG_PassthroughData,
                    Id = deviceParam.CommandId,
                    State = deviceParam.Value
                };
            }
            return null;
        }

        /// <summary>
        /// Creates the inner dictionary the first time a message is seen and overwrites any earlier
        /// state for the same id.
        /// </summary>
        private void SetCallbackState(CTCDCNOTIFYPROCMSG msg, uint callbackId, object callbackState)
        {
            lock (lastCallbackStates)
            {
                if (lastCallbackStates.ContainsKey(msg))
                    lastCallbackStates[msg][callbackId] = callbackState;
                else
                {
                    var dictionary = new Dictionary<uint, object> { { callbackId, callbackState } };
                    lastCallbackStates[msg] = dictionary;
                }
            }
        }

        /// <summary>
        /// True only when the message, the id and a state equal by Equals are all already recorded;
        /// a new id or a changed state returns false.
        /// </summary>
        private bool HasCallbackState(CTCDCNOTIFYPROCMSG msg, uint callbackId, object callbackState)
        {
            lock (lastCallbackStates)
            {
                return lastCallbackStates.ContainsKey(msg) && lastCallbackStates[msg].ContainsKey(callbackId) && lastCallbackStates[msg][callbackId].Equals(callbackState);
            }
        }

        /// <summary>
        /// Must run on the dispatcher thread, which every caller in this class ensures. The method
        /// builds C with prepare and optionally prepareIndex, copies it to unmanaged memory, runs
        /// ExecuteCommand, reads the struct back and applies field. Any failure, including its own
        /// FeatureCallFailedException, is logged and rethrown as a new FeatureCallFailedException.
        /// The buffer is freed in finally.
        /// </summary>
        private T CallGetValue<T, C>(CTCDCCMD cmd,
            Func<C, C> prepare,
            Func<C, int, C> prepareIndex,
            int indexOffset,
            Func<C, T> field)
            where C : new()
        {
            var hr = 0u;

            var cdcParam = new C();
            cdcParam = prepare(cdcParam);
            if (prepareIndex != null)
            {
                cdcParam = prepareIndex(cdcParam, indexOffset);
            }

            var pBufPointer = Marshal.AllocHGlobal(Marshal.SizeOf(cdcParam));
            Marshal.StructureToPtr(cdcParam, pBufPointer, false);
            try
            {

                Logger.Debug(">>>>CallGetValue Enter");
               bool isCompleted = true;
                T value = default(T);
                // For profile-get results, the command is reissued until a packet reports
                // completion, and invalid packets force another pass. The same unmanaged buffer is
                // reused, so later passes send what the previous call wrote back.
                do
                {
                    hr = CDCCtrl.ExecuteCommand(cmd, pBufPointer, 0);

                    if (hr == HRes.S_OK)
                    {
                        cdcParam = (C)Marshal.PtrToStructure(pBufPointer, typeof(C));
                    }
                    else
                    {
                        throw new FeatureCallFailedException($"Call to CDC command function failed. Msg: {cmd}");
                    }

                    T tempResult = field(cdcParam);
                    if (tempResult is RawRes5A<RawResMalcolmProfileGet>)
                    {
                        var tempValue = ((RawRes5A<RawResMalcolmProfileGet>)(object)tempResult).Data as IPacket<RawResMalcolmProfileGet>;
                        if (tempValue != null)
                        {
                            if (tempValue.IsValid())
                            {
                                isCompleted = tempValue.IsCompleted();

                                if (value.Equals(default(T)))
                                {
                                    value = tempResult;
                                    // continue jumps to the while test, so a first packet that is
                                    // already complete ends the loop with that packet as the
                                    // result.
                                    continue;
                                }

                                // Appends the new packet's data to the accumulated data. StartId,
                                // CommandId and Length are taken from the newest packet.
                                var tempMerge = RawResMalcolmProfileGet.Merge(((RawRes5A<RawResMalcolmProfileGet>)(object)value).Data, ((RawRes5A<RawResMalcolmProfileGet>)(object)tempResult).Data);
                                var _mergeValue = (RawRes5A<RawResMalcolmProfileGet>)(object)tempResult;
                                RawRes5A<RawResMalcolmProfileGet> _tempValue = new RawRes5A<RawResMalcolmProfileGet>() { StartId = _mergeValue.StartId, CommandId = _mergeValue.CommandId, Length = _mergeValue.Length, Data = tempMerge };
                                value = (T)(object)_tempValue;;
                                Logger.Debug(BitConverter.ToString(((RawRes5A<RawResMalcolmProfileGet>)(object)value).Data.DataBytes) ?? "");
                            }
                            else
                                isCompleted = false;
                        }
                        else
                        {
                            value = tempResult;
                        }
                    }
                    else
                    {
                        value = tempResult;
                    }
                } while (!isCompleted);

                return value;
            }
            catch (Exception e)
            {
                Logger.Debug($"Error reading value from CDC {cmd}: {e}");

                throw new FeatureCallFailedException($"Call to CDC command function failed. Msg: {cmd}");
            }
            finally
            {
                Marshal.FreeHGlobal(pBufPointer);
                Logger.Debug("<<<<CallGetValue Exit");
            }
        }

        /// <summary>
        /// Queues CallGetValue on the dispatcher without blocking the caller. A
        /// TargetInvocationException is unwrapped so callers see the underlying exception.
        /// </summary>
        public async Task<T> GetValueAsync<T, C>(CTCDCCMD cmd,
            Func<C, C> prepare,
            Func<C, int, C> prepareIndex,
            int indexOffset,
            Func<C, T> field)
            where C : new()
        {
            try
            {
                return await dispatcher.InvokeAsync(() =>
                {
                    return CallGetValue<T, C>(cmd, prepare, prepareIndex, indexOffset, field);
                });
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        /// <summary>
        /// Blocking form of GetValueAsync. Called from the dispatcher thread itself, the Invoke
        /// runs inline.
        /// </summary>
        public T GetValue<T, C>(CTCDCCMD cmd,
            Func<C, C> prepare,
            Func<C, int, C> prepareIndex,
            int indexOffset,
            Func<C, T> field)
            where C : new()
        {
            try
            {
                return dispatcher.Invoke(() =>
                 {
                     return CallGetValue<T, C>(cmd, prepare, prepareIndex, indexOffset, field);
                 });
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        /// <summary>
        /// Builds and sends a command struct on the dispatcher thread. HRESULT E_PENDING counts as
        /// success whether it is returned or thrown as a COMException. Other failures become
        /// FeatureCallFailedException, and cleanup then receives the struct as read back, or as
        /// prepared if the read-back did not happen.
        /// </summary>
        private void CallSetValue<T, C>(CTCDCCMD cmd,
            Func<C, T, C> prepare,
            Func<C, int, C> prepareIndex,
            int indexOffset,
            Action<C> cleanup,
            T value)
            where C : new()
        {
            var hr = 0u;

            var cdcParam = new C();
            cdcParam = prepare(cdcParam, value);
            if (prepareIndex != null)
            {
                cdcParam = prepareIndex(cdcParam, indexOffset);
            }

            // Button and LED commands record the state being set before sending. A notification
            // echoing that same state is then dropped until the public Set wrapper clears the
            // cache after the call.
            if (cdcParam is CTCDCCMDPARAM_SetButtonState)
            {
                var setButtonState = (CTCDCCMDPARAM_SetButtonState)(object)cdcParam;
                SetCallbackState(CTCDCNOTIFYPROCMSG.CTCDCNOTIFYPROCMSG_ButtonState, (uint)setButtonState.id, setButtonState.state);
            }
            else if (cdcParam is CTCDCCMDPARAM_SetLedState)
            {
                var setLedState = (CTCDCCMDPARAM_SetLedState)(object)cdcParam;
                // An LED command is recorded twice: as the Led button state and under LedState
                // with id 0.
                SetCallbackState(CTCDCNOTIFYPROCMSG.CTCDCNOTIFYPROCMSG_ButtonState, (uint)CTCDCBUTTON_ID.CTCDCBUTTON_ID_Led, (CTCDCBUTTON_STATE)setLedState.state);
                SetCallbackState(CTCDCNOTIFYPROCMSG.CTCDCNOTIFYPROCMSG_LedState, 0, setLedState.state);
            }

            var pBufPointer = Marshal.AllocHGlobal(Marshal.SizeOf(cdcParam));
            Marshal.StructureToPtr(cdcParam, pBufPointer, false);
            try
            {
                Logger.Debug(">>>>CallSetValue Enter");

                hr = CDCCtrl.ExecuteCommand(cmd, pBufPointer, 0);
                if (hr == HRes.S_OK || hr == HRes.E_PENDING)
                {
                    cdcParam = (C)Marshal.PtrToStructure(pBufPointer, typeof(C));
                }
                else
                {
                    // This exception is caught by the general catch below and wrapped again, with
                    // itself as the inner exception.
                    throw new FeatureCallFailedException(
                        $"Call to CDC command function failed. Msg: {cmd}, Value: {value}");
                }
            }
            catch (COMException e)
            {
                if (e.HResult != (int)HRes.E_PENDING)
                {
                    Logger.Debug($"Error reading value from CDC {cmd}: {e}");
                    throw new FeatureCallFailedException(
                        $"Call to CDC command function failed. Msg: {cmd}, Value: {value}", e);
                }
            }
            catch (Exception e)
            {
                Logger.Debug($"Error reading value from CDC {cmd}: {e}");

                throw new FeatureCallFailedException(
                    $"Call to CDC command function failed. Msg: {cmd}, Value: {value}", e);
            }
            finally
            {
                if (cleanup != null)
                {
                    cleanup(cdcParam);
                }
                Marshal.FreeHGlobal(pBufPointer);

                Logger.Debug("<<<<CallSetValue Exit");
            }
        }

        /// <summary>
        /// After a successful set, the whole deduplication cache is cleared, so the next
        /// notification for any id is raised even if its state has not changed. When the call
        /// throws, the clear is skipped.
        /// </summary>
        public void SetValue<T, C>(CTCDCCMD cmd,
            Func<C, T, C> prepare,
            Func<C, int, C> prepareIndex,
            int indexOffset,
            Action<C> cleanup,
            T value)
            where C : new()
        {
            try
            {
                dispatcher.Invoke(() =>
                {
                    CallSetValue(cmd, prepare, prepareIndex, indexOffset, cleanup, value);
                });

                lock (lastCallbackStates) lastCallbackStates.Clear();
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        public async Task SetValueAsync<T, C>(CTCDCCMD cmd,
            Func<C, T, C> prepare,
            Func<C, int, C> prepareIndex,
            int indexOffset,
            Action<C> cleanup,
            T value)
            where C : new()
        {
            try
            {
                await dispatcher.InvokeAsync(() =>
                {
                    CallSetValue(cmd, prepare, prepareIndex, indexOffset, cleanup, value);
                });
                lock (lastCallbackStates) lastCallbackStates.Clear();
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        /// <summary>
        /// Reads one status packet after a raw write. Status 0x00 passes and 0x82 throws
        /// InvalidOperationException; any other status, or a reply that is not an
        /// IResponse&lt;byte&gt;, is only logged.
        /// </summary>
        private void CheckResponse()
        {
            //Read response
            var response = (Read<RawResSet>().Data as IResponse<byte>);
            if (response != null)
            {
                var status = response.GetValue();
                switch (status)
                {
                    case 0x00:  //Success
                        break;
                    case 0x82:  //Invalid parameter
                        throw new InvalidOperationException();

                    default:
                        Logger.Error($"Write returned status {response.GetValue()}");
                        break;
                }
            }
            else
            {
                Logger.Error("Invalid response");
            }
        }

        /// <summary>
        /// Sends the command and checks its status reply in one dispatcher call, so no other queued
        /// COM call can run between the write and the read.
        /// </summary>
        public void RawSetValue<C>(RawCmd5A<C> command)
        {
            try
            {
                dispatcher.Invoke(() =>
                {
                    Write<C>(command); //Send Command
                    CheckResponse();
                });
                lock (lastCallbackStates) lastCallbackStates.Clear();
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        public async Task RawSetValueAsync<C>(RawCmd5A<C> command)
        {
            try
            {
                await dispatcher.InvokeAsync(() =>
                {
                    Write<C>(command); //Send Command
                    CheckResponse();
                });
                lock (lastCallbackStates) lastCallbackStates.Clear();
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        /// <summary>
        /// The header is written byte by byte and Data is placed at offset 3, which keeps
        /// marshaller padding out of the three-byte header. dwSize reports the full Marshal.SizeOf
        /// size of cmd, and Write's cleanup frees the buffer allocated here.
        /// </summary>
        private static CTCDCCMDPARAM_WritePassthroughData PrepareWriteData<T>(CTCDCCMDPARAM_WritePassthroughData data, RawCmd5A<T> cmd)
        {
            var size = Marshal.SizeOf(cmd);
            data.lpvBuf = Marshal.AllocHGlobal(size);
            Marshal.WriteByte(data.lpvBuf, cmd.StartId);
            Marshal.WriteByte(data.lpvBuf + 1, (byte)cmd.CommandId);
            Marshal.WriteByte(data.lpvBuf + 2, cmd.Length);
            Marshal.StructureToPtr(cmd.Data, data.lpvBuf + 3, false);
            data.dwSize = Convert.ToUInt32(size);
            return data;
        }

        private void Write<T>(RawCmd5A<T> cmd)
        {
            Func<CTCDCCMDPARAM_WritePassthroughData, RawCmd5A<T>, CTCDCCMDPARAM_WritePassthroughData> prepare = PrepareWriteData<T>;
            // The cleanup lambda frees lpvBuf in CallSetValue's finally block, so the write buffer
            // is released whether the send succeeds or fails.
            CallSetValue(CTCDCCMD.CTCDCCMD_WritePassthroughData, prepare, null, 0, c => Marshal.FreeHGlobal(c.lpvBuf), cmd);
        }

        /// <summary>
        /// Writes the command and reads the reply as R. An Acknowledge reply carries a status
        /// instead of data and always throws: 0x81 gives NotSupportedException, 0x82 gives
        /// InvalidOperationException, and any other status gives FeatureCallFailedException. Data
        /// that is not an IResponse&lt;T&gt; yields default(T), and unlike RawSetValue the
        /// deduplication cache is left as it is.
        /// </summary>
        public T RawGetValue<T, C, R>(RawCmd5A<C> command)
        {
            try
            {
                return dispatcher.Invoke(() =>
                {
                    Write<C>(command); //Send Command
                    var result = Read<R>(); //Read Response
                    if (result.CommandId == CDCRawCommand.Acknowledge)
                    {
                        var rawResSet = ToAcknowledgeResponse<R>(result.Data);
                        var statusCode = rawResSet.GetValue();
                        switch (statusCode)
                        {
                            case 0x81:
                                throw new NotSupportedException();
                            case 0x82:
                                throw new InvalidOperationException();
                            default:
                                throw new FeatureCallFailedException($"Failure status code {statusCode}");
                        }
                    }

                    var tempResult = result.Data as IResponse<T>;
                    if (tempResult != null)
                    {
                        return tempResult.GetValue();
                    }

                    return default(T);
                });
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        /// <summary>
        /// Reinterprets the marshalled bytes of the reply as a RawResSet by writing R to unmanaged
        /// memory and reading RawResSet back from the same address.
        /// </summary>
        private RawResSet ToAcknowledgeResponse<T>(T response)
        {
            var size = Marshal.SizeOf(response);
            var pointer = Marshal.AllocHGlobal(size);
            Marshal.StructureToPtr(response, pointer, false);
            var result = (RawResSet)Marshal.PtrToStructure(pointer, typeof(RawResSet));
            Marshal.FreeHGlobal(pointer);

            return result;
        }

        /// <summary>
        /// Async counterpart of RawGetValue, with the same handling of Acknowledge replies and of
        /// replies that are not IResponse&lt;T&gt;.
        /// </summary>
        public async Task<T> RawGetValueAsync<T, C, R>(RawCmd5A<C> command)
        {
            try
            {
                return await dispatcher.InvokeAsync(() =>
                {
                    Write<C>(command); //Send Command
                    var result = Read<R>(); //Read Response
                    if (result.CommandId == CDCRawCommand.Acknowledge)
                    {
                        var rawResSet = ToAcknowledgeResponse<R>(result.Data);
                        var statusCode = rawResSet.GetValue();
                        switch (statusCode)
                        {
                            case 0x81:
                                throw new NotSupportedException();
                            case 0x82:
                                throw new InvalidOperationException();
                            default:
                                throw new FeatureCallFailedException($"Failure status code {statusCode}");
                        }
                    }

                    var tempResult = result.Data as IResponse<T>;
                    if (tempResult != null)
                    {
                        return tempResult.GetValue();
                    }

                    return default(T);
                });
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        private static CTCDCCMDPARAM_ReadPassthroughData PrepareReadData<T>(CTCDCCMDPARAM_ReadPassthroughData data)
        {
            // AllocHGlobal does not zero memory, so the copy from a new byte array fills the
            // buffer with zeros. dwBufSize tells the native side how much room it has.
            var size = 1024;    //fixed buffer size because malcolm passthrough data structure is dynamic
            data.lpvBuf = Marshal.AllocHGlobal(size);
            Marshal.Copy(new byte[size], 0, data.lpvBuf, size);
            data.dwBufSize = Convert.ToUInt32(size);
            return data;
        }

        /// <summary>
        /// Reads the three header bytes one at a time and marshals the payload from offset 3 into
        /// T.
        /// </summary>
        private static RawRes5A<T> ExtractResponse<T>(CTCDCCMDPARAM_ReadPassthroughData data)
        {
            return new RawRes5A<T>
            {
                StartId = Marshal.ReadByte(data.lpvBuf),
                CommandId = (CDCRawCommand)Marshal.ReadByte(data.lpvBuf + 1),
                Length = Marshal.ReadByte(data.lpvBuf + 2),
                Data = (T)Marshal.PtrToStructure(data.lpvBuf + 3, typeof(T))
            };
        }

        /// <summary>
        /// Concatenates the payloads of consecutive profile packets after their 7-byte sub-header,
        /// skipping other packet types. The sub-header fields come from the last profile packet,
        /// and the loop runs until the bytes walked reach dwActualPassthroughDataSize. For example,
        /// two packets of length 10 add 13 each and 3 payload bytes each, so an actual size of 26
        /// ends the loop with 6 bytes. If reading throws, the exception is only logged and the
        /// resize is skipped, leaving DataBytes at 256 bytes.
        /// </summary>
        private static RawRes5A<T> ExtractResponseMalcolmProfileGet<T>(CTCDCCMDPARAM_ReadPassthroughData data)
        {
            Logger.Debug("ExtractResponseMalcolmProfileGet");
            var dwActualPassthroughDataSize = data.dwActualPassthroughDataSize;
            uint reverseLength = 0;

            var result = new RawRes5A<T>
            {
                StartId = Marshal.ReadByte(data.lpvBuf),
                CommandId = (CDCRawCommand)Marshal.ReadByte(data.lpvBuf + 1),
            };

            var _packet = new RawResMalcolmProfileGet
            {
                DataBytes = new byte[256],	//We assume that the profile data lengths do not exceed a complete packet, that is: 256bytes
            };

            int off = 0;        // offset of the passthrough packet(s) 
            int off_packet = 0; // offset of the Malcolm profile data in a passthrough packet
            long bufSize = data.dwBufSize;

            try
            {
                do
                {
                    if (off + 3 > bufSize)
                        break;

                    byte startId_ = Marshal.ReadByte(data.lpvBuf + off++);
                    var commandId_ = (CDCRawCommand)Marshal.ReadByte(data.lpvBuf + off++);
                    byte length_ = Marshal.ReadByte(data.lpvBuf + off++);

                    reverseLength += length_ + 3u;
                    // A packet of another type still counts toward reverseLength, and its payload
                    // is skipped.
                    if (commandId_ != CDCRawCommand.MalcolmProfileData)
                    {
                        off += length_;
                        continue;
                    }

                    // A payload shorter than 7 bytes cannot hold the sub-header, and one that
                    // overruns the buffer would read past it.
                    if (length_ < 7 || off + length_ > bufSize)
                        break;

                    _packet.Operation = Marshal.ReadByte(data.lpvBuf + off++);
                    _packet.Type = Marshal.ReadByte(data.lpvBuf + off++);
                    _packet.Index = Marshal.ReadByte(data.lpvBuf + off++);
                    _packet.GenreMask = Marshal.ReadByte(data.lpvBuf + off++);
                    // Marshal.ReadInt16 reads the two bytes in the machine's byte order.
                    _packet.Size = (ushort)Marshal.ReadInt16(data.lpvBuf + off);
                    off += 2;
                    _packet.BlockIndex = Marshal.ReadByte(data.lpvBuf + off++);

                    Logger.Debug($"BlockIndex {_packet.BlockIndex} {length_} {off}");


                    length_ -= 7;

                    for (int i = 0; i < length_; i++)
                    {
                        _packet.DataBytes[off_packet++] = Marshal.ReadByte(data.lpvBuf + off++);
                    }

                    Logger.Debug(BitConverter.ToString(_packet.DataBytes) ?? "");

                } while (dwActualPassthroughDataSize > reverseLength);

                Array.Resize(ref _packet.DataBytes, off_packet);
            }
            catch (Exception ex)
            {
                Logger.Info($"{ex}");
            }

            // Converts the filled packet to T by marshalling it out to unmanaged memory and back
            // with the packet's own helpers.
            IntPtr ptr = RawResMalcolmProfileGet.MarshalToPtr(_packet);
            result.Data = (T)RawResMalcolmProfileGet.MarshalFromPtr(ptr, RawResMalcolmProfileGet.MarshalSize(_packet));

            return result;
        }

        /// <summary>
        /// After the 3-byte header, the count and AdditionalPacket bytes sit at offsets 3 and 4.
        /// Entries of 7 bytes begin at offset 5: index, then maximum, minimum and step as 16-bit
        /// values. The header's length byte is not stored in the result.
        /// </summary>
        private static RawRes5A<T> ExtractResponseAudioLevelRangesGet<T>(CTCDCCMDPARAM_ReadPassthroughData data)
        {
            var dwActualPassthroughDataSize = data.dwActualPassthroughDataSize;
            int off = 0;
            var result = new RawRes5A<T>
            {
                StartId = Marshal.ReadByte(data.lpvBuf),
                CommandId = (CDCRawCommand)Marshal.ReadByte(data.lpvBuf + 1),
            };
            var length = Marshal.ReadByte(data.lpvBuf + 2);
            var count = Marshal.ReadByte(data.lpvBuf + 3);
            // The count is capped so every entry fits in the buffer; a 1024-byte buffer allows
            // (1024 - 5) / 7 = 145 entries.
            var maxCount = data.dwBufSize > 5 ? (data.dwBufSize - 5) / 7 : 0;
            if (count > maxCount)
            {
                count = (byte)maxCount;
            }
            var _packet = new RawResAudioLevelRangesGet
            {
                Count = count,
                AdditionalPacket = Marshal.ReadByte(data.lpvBuf + 4),
            };

            off = 5;
            _packet.AudioLevelRanges = new AudioLevelRange[_packet.Count];
            for (int i = 0; i < _packet.Count; i++)
            {
                ref var audioLevelRange = ref _packet.AudioLevelRanges[i];
                audioLevelRange.AudioControlIndex = Marshal.ReadByte(data.lpvBuf + (off++));
                _packet.AudioLevelRanges[i].MaxValue = (ushort)Marshal.ReadInt16(data.lpvBuf + off);
                off += 2;
                _packet.AudioLevelRanges[i].MinValue = (ushort)Marshal.ReadInt16(data.lpvBuf + off);
                off += 2;
                _packet.AudioLevelRanges[i].StepValue = (ushort)Marshal.ReadInt16(data.lpvBuf + off);
                off += 2;
            }

            result.Data = (T)(object)_packet;

            return result;
        }

        /// <summary>
        /// Chooses an extractor from T and reads the reply through CallGetValue. The prepare lambda
        /// captures the buffer it allocates, so finally can free it after extraction has copied the
        /// data out. If prepare never ran, readBuf is still zero, and FreeHGlobal does nothing with
        /// IntPtr.Zero.
        /// </summary>
        private RawRes5A<T> Read<T>()
        {
            IntPtr readBuf = IntPtr.Zero;
            Func<CTCDCCMDPARAM_ReadPassthroughData, CTCDCCMDPARAM_ReadPassthroughData> prepare = d => { d = PrepareReadData<T>(d); readBuf = d.lpvBuf; return d; };
            Func<CTCDCCMDPARAM_ReadPassthroughData, RawRes5A<T>> extract;
            if ((typeof(RawResMalcolmProfileGet).IsAssignableFrom(typeof(T))))
            {
                extract = ExtractResponseMalcolmProfileGet<T>;
            }
            else if ((typeof(RawResAudioLevelRangesGet).IsAssignableFrom(typeof(T))))
            {
                extract = ExtractResponseAudioLevelRangesGet<T>;
            }
            else
            {
                extract = ExtractResponse<T>;
            }
            try
            {
                return CallGetValue(CTCDCCMD.CTCDCCMD_ReadPassthroughData, prepare, null, 0, extract);
            }
            finally
            {
                Marshal.FreeHGlobal(readBuf);
            }
        }

        /// <summary>
        /// Queries the available buttons and drops entries equal to CTCDCBUTTON_ID_UNDEFINED. A
        /// null array from the query gives null.
        /// </summary>
        public async Task<CTCDCBUTTON_ID[]> GetFeatures()
        {
            var buttons = await GetValueAsync<CTCDCBUTTON_ID[], CTCDCCMDPARAM_QueryButtonsAvailable>(
                CTCDCCMD.CTCDCCMD_QueryButtonsAvailable,
                c => c,
                (c, i) => c,
                0,
                c => c.idArray);

            return buttons?.Where(i => i != CTCDCBUTTON_ID.CTCDCBUTTON_ID_UNDEFINED).ToArray();
        }

        /// <summary>
        /// Creates the COM object from the DLL path with CTCreateInstanceEx, wraps the returned
        /// pointer in a runtime wrapper and requires Initialize to return S_OK. The result becomes
        /// bHasInitialized in Open.
        /// </summary>
        private bool AcquireCDCConnection()
        {
            CDCCtrl = null;
            try
            {
                var CLSID_CTCDC = new System.Guid(Guid_CCTCDC);
                var IID_ICTCDC = new System.Guid(Guid_ICTCDC);
                string AssemblyPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, CTCDC_DLL_Path , CTCDC_DLL);
                
                Ptr_Interface = (System.IntPtr)0;

                //Call to create a instance of CDC with new method: CTCreateInstanceEx
                //We need to call CTIntrfu.dll's method to create a instance of CDC with CTIntrfu.dll's CTCreateInstanceEx method
                if (CTIntrfuLibrary.CTCreateInstanceEx(ref CLSID_CTCDC, System.IntPtr.Zero, 0, ref IID_ICTCDC, null, null, AssemblyPath, null, ref Ptr_Interface) == CTIntrfuLibrary.CTINTRFCRESULT.CTINTRFCRESULT_Success)
                {
                    CDCCtrl = (CTCDCLibrary.ICTCDC)Marshal.GetObjectForIUnknown(Ptr_Interface);
                    if (CDCCtrl.Initialize(1, 0) == HRes.S_OK)
                    {
                        return true;
                    }
                    return false;
                }
                Logger.Error("CTCreateInstanceEx CTCDC fail!");
                return false;
            }
            catch (Exception ex)
            {
                Logger.Error($"AcquireCDCConnection Exception is {ex}");

                CDCCtrl = null;
                // After an exception, CDCCtrl is cleared and libraries that are no longer in use
                // are unloaded, so a failed creation does not keep the DLL loaded.
                CTIntrfuLibrary.CTFreeUnusedLibrariesEx();
                return false;
            }
        }

        /// <summary>
        /// Does nothing unless this instance initialized the control. The callback is unregistered
        /// before Close and Shutdown so that no notification arrives during teardown. The interface
        /// pointer is then released and unused libraries are freed. The delegate is cleared last,
        /// once native code no longer holds it.
        /// </summary>
        private void ReleaseComObject()
        {
            uint hr = HRes.S_OK;

            Logger.Info("CDCControl Release COM: 66FC4CF0-56C8-4523-A92B-CE69FCD7556A");
            if (bHasInitialized == true)
            {
                if (Ptr_Interface != IntPtr.Zero)
                {
                    if (CDCCtrl != null)
                    {
                        uint openFlags = 0;
                        CDCCtrl.UnregisterNotificationCallback(openFlags);

                        hr = CDCCtrl.Close(openFlags);
                        IsOpen = false;

                        Logger.Info("WPF AAAAA CDCControl CDCCtrl.Close()");

                        
                        CDCCtrl.Shutdown(openFlags);
                        CDCCtrl = null;
                    }

                    Marshal.Release(Ptr_Interface);
                    Ptr_Interface = (System.IntPtr)0;
                }
                //CDC has been released, so the CDC DLL should not remain loaded
                CTIntrfuLibrary.CTFreeUnusedLibrariesEx();
                if (CTCDCNotifyProc != null)
                    CTCDCNotifyProc = null;
                bHasInitialized = false;
            }
        }
    }
}
