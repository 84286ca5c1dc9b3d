/*
 * Wraps one HID device behind a COM control interface created from a native library in the
 * application's Platform folder, and offers a feature button toggle, pass-through data blocks and
 * audio profile get/set. The constructor derives vendor and product ids, then CreateComObject
 * builds the interface and InitializeHIDCtrl initializes it, registers the notification callback
 * and opens the device. Each control method allocates unmanaged memory sized for a parameter
 * struct and hands the pointer to a Get or Set call on the shared HIDCtrl interface. On S_OK it
 * reads the struct back. Close tears the interface down, so every other call must come before it.
 */
using log4net;
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.IO;
using System.Reflection;
using Talrerio.Platform.Devices.Units;
using Talrerio.Platform.Devices.Models;

namespace Talrerio.Platform.HIDMgr.HIDDeviceUnits
{
    /// <summary>
    /// Payload type of OnHIDDeviceEvent; in this class the payload is the notification message
    /// value, boxed as object.
    /// </summary>
    public delegate void HIDDeviceEvent(object args);
    /// <summary>
    /// Carries no state; a listener must call IsSuperXFiEnabled to learn the new value.
    /// </summary>
    public delegate void SXFiStateChanged();

    public interface ISuperXFiDeviceUnit: IDeviceUnit
    {
        string DeviceSerialNumber { get; }

        long UniqueID { get; }

        uint VendorID { get; }

        uint ProductID { get; }

        event SXFiStateChanged OnStateChanged;
        void EnableSuperXFi(bool state);
        bool IsSuperXFiEnabled();

        //Pass-through Data Related Functions
        void SetRRProfileData(byte[] data);
        void SetRRProfileId(string rrid);
        void SetHPCompData(byte[] data);
        void SetHPCompID(byte[] data);
        void SetUserProfileData(byte[] data);

        string GetRRProfileId();
    }

    public class HIDDeviceUnit : ISuperXFiDeviceUnit
    {
        /// <summary>
        /// Class and interface GUIDs handed to CTCreateInstanceEx when the COM object is created.
        /// </summary>
        private const string Guid_CCTHIDRpA = "335871C5-0D55-4FF6-9CE9-F5A3479F1D1F";
        private const string Guid_ICTHIDRpA = "66DE3850-3DBF-4FD7-956F-3B0E0A5AD56C";

        /// <summary>
        /// Combined with the folder below and the application base directory, giving
        /// &lt;base&gt;\Platform\CTHIDRpA.dll.
        /// </summary>
        private const string CTHIDRpA_DLL = "CTHIDRpA.dll";
        private const string CTHIDRpA_DLL_Path = "Platform";

        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Null until CreateComObject succeeds and again after ReleaseComObject; control methods
        /// call it unchecked, so on a unit whose creation failed their catch blocks log a
        /// NullReferenceException.
        /// </summary>
        private CTHIDRpALibrary.ICTHIDRpA HIDCtrl = null;
        /// <summary>
        /// Becomes true only when InitializeHIDCtrl returns without throwing; ReleaseComObject
        /// clears it.
        /// </summary>
        private bool bHasInitialized = false;
        /// <summary>
        /// Native code holds only a function pointer to this delegate, so the field keeps it
        /// referenced until ReleaseComObject has unregistered it.
        /// </summary>
        private CTHIDRpALibrary.PFNCTHIDRPANOTIFYPROC CTHIDRpANotifyProc = null;
        private CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetFeatureMask FeatureMask;

        #region Properties
        public string DeviceSerialNumber
        {
            get;
            private set;
        }

        /// <summary>
        /// Milliseconds from DateTime.MinValue to construction time, about 6.4e13 today; it is not
        /// read from the device, and two units built in the same millisecond get equal values.
        /// </summary>
        public long UniqueID
        {
            get;
            private set;
        }

        /// <summary>
        /// Stays 0 unless Open returns S_OK or S_FALSE; ProductID follows the same rule.
        /// </summary>
        public uint VendorID
        {
            get;
            private set;
        }

        public uint ProductID
        {
            get;
            private set;
        }

        public DeviceId DeviceId
        {
            get;
            private set;
        }

        /// <summary>
        /// Set together with VendorID and ProductID in InitializeHIDCtrl.
        /// </summary>
        protected ushort nVendorID = 0x0;
        protected ushort nProductID = 0x0;

        /// <summary>
        /// Raw interface pointer from CTCreateInstanceEx; ReleaseComObject drops its reference with
        /// Marshal.Release and zeroes it.
        /// </summary>
        private IntPtr Ptr_Interface = IntPtr.Zero;

        /// <summary>
        /// Passed to RegisterNotificationCallback as user data; it is never assigned, so it stays
        /// zero.
        /// </summary>
        private IntPtr lparamUserData = IntPtr.Zero;

        #endregion

        #region Constructor

        /// <summary>
        /// The serial number defaults to empty and is passed unchanged to Open.
        /// </summary>
        public HIDDeviceUnit(DeviceId deviceId, string ADeviceSerialNumber = "")
        {
            this.DeviceId = deviceId;
            this.UniqueID = (long)(DateTime.UtcNow - DateTime.MinValue).TotalMilliseconds;
            

            ushort vendorId = 0;
            ushort productId = 0;

            // With a null deviceId, vendor and product ids 0 and 0 are passed to Open.
            if (deviceId != null)
            {
                // Convert.ToUInt16 throws OverflowException for values outside 0 to 65535.
                vendorId = Convert.ToUInt16(deviceId.VendorId);
                // Keeps the low 16 bits of ProductId on a little-endian machine instead of
                // throwing, e.g. 0x12345 becomes 0x2345.
                productId = BitConverter.ToUInt16(BitConverter.GetBytes(deviceId.ProductId), 0);
            }

            this.DeviceSerialNumber = ADeviceSerialNumber;
            // Must exist before CreateComObject, because InitializeHIDCtrl registers this
            // delegate.
            CTHIDRpANotifyProc = new CTHIDRpALibrary.PFNCTHIDRPANOTIFYPROC(OnCTHIDRpANotify);
            // Failures are logged inside and not rethrown, so construction completes even when
            // HIDCtrl stays null.
            CreateComObject(HIDDeviceUnit.Guid_CCTHIDRpA, HIDDeviceUnit.Guid_ICTHIDRpA, vendorId, productId);
        }
        #endregion
        #region Public Functions

        /// <summary>
        /// ReleaseComObject does nothing unless initialization completed or the interface is still
        /// held, so calling Close twice is harmless.
        /// </summary>
        public void Close()
        {
            ReleaseComObject();
            // VendorID and ProductID are 0 here if Open never succeeded.
            Logger.Info("Release HIDControl: " + Util.GetDeviceID(VendorID,ProductID));
        }

        #region SuperXFi
        /// <summary>
        /// Sends the SuperXfi button state as byte 0 or 1, and raises OnStateChanged only when the
        /// set call returns S_OK; exceptions are logged, not rethrown.
        /// </summary>
        public void EnableSuperXFi(bool state)
        {
            CTHIDRpALibrary.SETDEVICECONTROLPARAM_SetButton setButtonParam = new CTHIDRpALibrary.SETDEVICECONTROLPARAM_SetButton();
            setButtonParam.bButtonState = Convert.ToByte(state);
            setButtonParam.bButtonID = (byte)CTHIDRpALibrary.STND_Button_ID.STND_Button_SuperXfi;

            IntPtr paramPtr = Marshal.AllocHGlobal(Marshal.SizeOf(setButtonParam));
            Marshal.StructureToPtr(setButtonParam, paramPtr, false);
            uint paramSize = 0;
            try
            {
                if (HIDCtrl.SetDeviceControlParam(CTHIDRpALibrary.SETDEVICECONTROL_Msg.STND_SetControl_Button, paramPtr, paramSize) == HRes.S_OK)
                {
                    OnStateChanged?.Invoke();
                }
            }
            catch (Exception ex)
            {
                Logger.Info(ex.Message);
            }
            // Placed after the try block; because the catch does not rethrow, the block is still
            // freed when the call throws.
            Marshal.FreeHGlobal(paramPtr);
        }

        /// <summary>
        /// Reads the button bitmask; if the get call fails or throws, the struct stays default, its
        /// mask is 0, and the result is false.
        /// </summary>
        public bool IsSuperXFiEnabled()
        {
            CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetButton getButtonParam = new CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetButton();
            IntPtr paramPtr = Marshal.AllocHGlobal(Marshal.SizeOf(getButtonParam));
            uint paramSize = 0;
            try
            {
                if (HIDCtrl.GetDeviceControlParam(CTHIDRpALibrary.GETDEVICECONTROL_Msg.STND_GetControl_Button, paramPtr, paramSize) == HRes.S_OK)
                {
                    getButtonParam = (CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetButton)Marshal.PtrToStructure(paramPtr, typeof(CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetButton));
                }
            }
            catch (Exception ex)
            {
                Logger.Info(ex.Message);
            }
            Marshal.FreeHGlobal(paramPtr);
            // Convert.ToBoolean on a uint is true for any nonzero value, so only the SuperXfi bit
            // decides the result.
            return Convert.ToBoolean(getButtonParam.dwButtonBitwiseMask & (UInt32)(CTHIDRpALibrary.STND_Button_Mask.STND_Button_SuperXfi));
        }

        #endregion
        #region Pass-through data
        /// <summary>
        /// Set the Room Readout profile data.
        /// </summary>
        /// <param name="data"></param>
        public void SetRRProfileData(byte[] data)
        {
            // The other setters do no null check; a null array there reaches data.Length in
            // SetPassthroughData and throws NullReferenceException outside its try.
            if(data == null)
            {
                throw new ArgumentNullException("The RRData may not be null.");
            }
            SetPassthroughData(CTHIDRpALibrary.DEFINITION_PassThroughDataType.STND_PassThroughData_RoomCalibration, data);
        }

        /// <summary>
        /// Set the Room Readout profile id.
        /// </summary>
        /// <param name="rrid"></param>
        public void SetRRProfileId(string rrid)
        {
            // Encoding.ASCII turns each non-ASCII character into '?', and a null rrid throws
            // ArgumentNullException.
            byte[] data = Encoding.ASCII.GetBytes(rrid);
            SetPassthroughData(CTHIDRpALibrary.DEFINITION_PassThroughDataType.STND_PassThroughData_RoomCalibrationID, data);
        }

        /// <summary>
        /// Set HPComp data.
        /// </summary>
        /// <param name="data"></param>
        public void SetHPCompData(byte[] data)
        {
            // The bool result of SetPassthroughData is dropped here, as in the other setters, so a
            // failure shows only in the log.
            SetPassthroughData(CTHIDRpALibrary.DEFINITION_PassThroughDataType.STND_PassThoughData_HpCompData, data);
        }

        /// <summary>
        /// Set HPComp id.
        /// </summary>
        /// <param name="data"></param>
        public void SetHPCompID(byte[] data)
        {
            SetPassthroughData(CTHIDRpALibrary.DEFINITION_PassThroughDataType.STND_PassThroughData_HpCompID, data);
        }

        public void SetUserProfileData(byte[] data)
        { 
            SetPassthroughData(CTHIDRpALibrary.DEFINITION_PassThroughDataType.STND_PassThroughData_UserProfileId, data);
        }

        /// <summary>
        /// Get the current id of stored Room Readout profile
        /// </summary>
        /// <returns></returns>
        public string GetRRProfileId()
        {
            // Returns null only when reading throws; a non-S_OK reply yields an empty array, and
            // so an empty string.
            byte[] idByte = GetPassthroughData(CTHIDRpALibrary.DEFINITION_PassThroughDataType.STND_PassThroughData_RoomCalibrationID);
            if(idByte != null)
            {
                return Encoding.ASCII.GetString(idByte);
            }
            return null;
        }
        #endregion
        #endregion
        #region Private Functions

        /// <summary>
        /// Only a CTINTRFCRESULT_Success result goes on to wrap and initialize the interface. Every
        /// exception, including one rethrown from initialization, ends in the outer catch and is
        /// logged, not propagated.
        /// </summary>
        private void CreateComObject(string clsGuid, string iGuid, uint vId, uint pId)
        {
            Logger.Info("Create COM GUID: " + clsGuid.ToString());
            try
            {
                Guid tempGuidCls = new Guid(clsGuid);
                Guid tempGuidInterface = new Guid(iGuid);
                string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Path.Combine(CTHIDRpA_DLL_Path, CTHIDRpA_DLL));

                if (CTIntrfuLibrary.CTCreateInstanceEx(ref tempGuidCls, IntPtr.Zero, 0, ref tempGuidInterface, null, null, path, null, ref Ptr_Interface) == CTIntrfuLibrary.CTINTRFCRESULT.CTINTRFCRESULT_Success)
                {
                    // Marshal.GetObjectForIUnknown wraps the raw pointer in a runtime callable
                    // wrapper typed as ICTHIDRpA.
                    HIDCtrl = (CTHIDRpALibrary.ICTHIDRpA)Marshal.GetObjectForIUnknown(Ptr_Interface);
                    try
                    {
                        InitializeHIDCtrl(vId, pId, DeviceSerialNumber);
                        // Set only after InitializeHIDCtrl returns without throwing;
                        // ReleaseComObject acts while this is true or the interface is held.
                        bHasInitialized = true;
                    }
                    catch (Exception ex)
                    {
                        // Undoes the partly built state before rethrowing to the outer catch,
                        // which logs it.
                        ReleaseComObject();
                        throw ex;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Info(String.Format("HIDDevice COM initialization failed: {0}", ex));
            }
        }

        /// <summary>
        /// Acts only if initialization completed or a pointer is still held. It unregisters the
        /// callback, then calls Close and Shutdown on the interface. After that it releases the
        /// pointer and calls CTFreeUnusedLibrariesEx.
        /// </summary>
        private void ReleaseComObject()
        {
            Logger.Info("HIDControl Release COM: " + Guid_CCTHIDRpA);
            if (bHasInitialized || Ptr_Interface != IntPtr.Zero)
            {
                if (Ptr_Interface != IntPtr.Zero)
                {
                    if (HIDCtrl != null)
                    {
                        uint dwFlags = 0;
                        // Unregistered first, so native code stops calling back before the
                        // delegate reference is cleared below.
                        HIDCtrl.UnregisterNotificationCallback(dwFlags);
                        
                        HIDCtrl.Close(dwFlags);

                        Logger.Info("WPF AAAAA HIDControl HIDCtrl.Close()");

                        HIDCtrl.Shutdown(dwFlags);
                        HIDCtrl = null;
                    }
                    //release the referenced count by CCTInstrfulib
                    Marshal.Release(Ptr_Interface);
                    Ptr_Interface = IntPtr.Zero;
                }
                // Runs after the last reference is released, so the library can count as unused.
                CTIntrfuLibrary.CTFreeUnusedLibrariesEx();

                if (CTHIDRpANotifyProc != null)
                {
                    CTHIDRpANotifyProc = null;
                }

                bHasInitialized = false;
            }
        }
        /// <summary>
        /// Each step runs only when the step before it returns S_OK. A failing Initialize or
        /// RegisterNotificationCallback returns quietly, leaving the ids at 0, and CreateComObject
        /// still marks the unit initialized. Exceptions are logged and rethrown to CreateComObject.
        /// </summary>
        private unsafe void InitializeHIDCtrl(uint vendorID, uint productID, String ADeviceSerialNumber)
        {
            uint dwFlags = 0;
            Int32 dwDetailErrorCode = 0;
            ushort wNumTransferFinish = 0;
            ushort wTransferTotal = 0;

            try
            {
                // Both options are combined with a bitwise OR into a single uint.
                if (HIDCtrl.Initialize((uint)(CTHIDRpALibrary.DEFINITION_InitializeOption.STND_InitOption_RealTimeUpdateLED | CTHIDRpALibrary.DEFINITION_InitializeOption.STND_InitOption_TransferMsgInNotifyCallback), dwFlags) == HRes.S_OK)

                {
                    ushort pwCookie = 0;
                    if (HIDCtrl.RegisterNotificationCallback(CTHIDRpANotifyProc, lparamUserData, dwFlags, IntPtr.Zero, ref pwCookie) == HRes.S_OK)
                    {
                        // The uint ids are narrowed to ushort; both were built from ushort values,
                        // so nothing is lost.
                        uint nResult = HIDCtrl.Open((ushort)vendorID, (ushort)productID, ADeviceSerialNumber, wNumTransferFinish, wTransferTotal, null, out dwDetailErrorCode, dwFlags);

                        Logger.Info("WPF AAAAA HIDControl HIDCtrl.Open(" + productID.ToString()+"), hr = "+ nResult.ToString());
                        // S_FALSE is accepted as success along with S_OK.
                        if (nResult == HRes.S_OK || nResult == HRes.S_FALSE)
                        {
                            nVendorID = (ushort)vendorID;
                            nProductID = (ushort)productID;
                            VendorID = nVendorID;
                            ProductID = nProductID;

                            DeviceUnitStateChangedHandler?.Invoke(DeviceUnitState.DeviceUnitAdded);

                            Logger.Info("dwDetailErrorCode = " + dwDetailErrorCode);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Logger.Info(ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// The native side fills pbBuffer and sets dwDataSize, and dwDataSize bytes are copied out.
        /// Both unmanaged blocks are freed in finally on every path.
        /// </summary>
        private byte[] GetPassthroughData(CTHIDRpALibrary.DEFINITION_PassThroughDataType type, int bufferSize = 1024)
        {
            CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetPassthroughData getPassThroughParam = new CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetPassthroughData();
            getPassThroughParam.dwDataType = type;
            getPassThroughParam.dwTotalBufferSize = (uint)bufferSize;
            IntPtr buffer = Marshal.AllocHGlobal((int)getPassThroughParam.dwTotalBufferSize);
            getPassThroughParam.pbBuffer = buffer;
            IntPtr paramPtr = Marshal.AllocHGlobal(Marshal.SizeOf(getPassThroughParam));
            Marshal.StructureToPtr(getPassThroughParam, paramPtr, false);
            uint paramSize = 0;

            try
            {
                if (HIDCtrl.GetDeviceControlParam(CTHIDRpALibrary.GETDEVICECONTROL_Msg.STND_GetControl_PassThroughData, paramPtr, paramSize) == HRes.S_OK)
                {
                    getPassThroughParam = (CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetPassthroughData)Marshal.PtrToStructure(
                        paramPtr,
                        typeof(CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetPassthroughData));
                }
                // On a non-S_OK reply the struct is not read back, so dwDataSize keeps its initial
                // 0 and an empty array is returned.
                byte[] rawData = new byte[getPassThroughParam.dwDataSize];
                Marshal.Copy(buffer, rawData, 0, (int)getPassThroughParam.dwDataSize);
                return rawData;
            }
            catch (Exception e)
            {
                Logger.Info(e.Message);
                return null;
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
                Marshal.FreeHGlobal(paramPtr);
            }

        }

        /// <summary>
        /// Copies data into an unmanaged buffer of exactly data.Length bytes, e.g. 16 bytes give
        /// dwDataSize 16, and points the struct at it. Returns true only on S_OK, and frees both
        /// blocks in finally.
        /// </summary>
        private bool SetPassthroughData(CTHIDRpALibrary.DEFINITION_PassThroughDataType type, byte[] data)
        {
            CTHIDRpALibrary.SETDEVICECONTROLPARAM_SetPassthroughData setPassThroughParam = new CTHIDRpALibrary.SETDEVICECONTROLPARAM_SetPassthroughData();
            setPassThroughParam.dwDataType = type;
            setPassThroughParam.dwDataSize = (uint)data.Length;
            IntPtr buffer = Marshal.AllocHGlobal((int)setPassThroughParam.dwDataSize);
            Marshal.Copy(data, 0, buffer, (int)setPassThroughParam.dwDataSize);
            setPassThroughParam.pbBuffer = buffer;
            IntPtr paramPtr = Marshal.AllocHGlobal(Marshal.SizeOf(setPassThroughParam));
            Marshal.StructureToPtr(setPassThroughParam, paramPtr, false);
            uint paramSize = 0;

            try
            {
                if (HIDCtrl.SetDeviceControlParam(CTHIDRpALibrary.SETDEVICECONTROL_Msg.STND_SetControl_PassThroughData, paramPtr, paramSize) == HRes.S_OK)
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                Logger.Info(e.Message);
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
                Marshal.FreeHGlobal(paramPtr);
            }
            return false;
        }

        #endregion
        /// <summary>
        /// Logs every message. Only OtherEvent is forwarded; the data pointer is dropped, and 0 is
        /// returned for every message.
        /// </summary>
        private int OnCTHIDRpANotify(CTHIDRpALibrary.CTHIDRPANOTIFYPROCMSG msgCTHIDRpANotifyProc, IntPtr lparamCTHIDRpANotifyProcData, IntPtr lparamUserData)
        {
            Logger.Info("Opened class: " + msgCTHIDRpANotifyProc.ToString());
            switch (msgCTHIDRpANotifyProc)
            {
                case CTHIDRpALibrary.CTHIDRPANOTIFYPROCMSG.CTHIDRPANOTIFYPROC_Msg_OtherEvent:
                {
                    OnHIDDeviceEvent?.Invoke(msgCTHIDRpANotifyProc);
                    break;
                }
            }

            return 0;
        }

        public event SXFiStateChanged OnStateChanged;
        public event HIDDeviceEvent OnHIDDeviceEvent;
        public event DeviceUnitStateChangedDelegate DeviceUnitStateChangedHandler;
        #region Audio Profile

        /// <summary>
        /// Values come straight from dwData1, so a device value outside this list becomes an
        /// unnamed AudioProfile value.
        /// </summary>
        public enum AudioProfile : uint
        {
            Off = 0,
            Game = 1,
            Movie = 2,
            Music = 3,
            Default = 255
        }

        /// <summary>
        /// Both public getters share the private helper and differ only in the message they send.
        /// </summary>
        public bool GetDefaultAudioProfile(ref AudioProfile result)
        {
            return GetAudioProfile(ref result, CTHIDRpALibrary.GETGENERALCONTROL_Msg.STND_GetControl_AudioProfileDefault);
        }

        public bool GetAudioProfile(ref AudioProfile result)
        {
            return GetAudioProfile(ref result, CTHIDRpALibrary.GETGENERALCONTROL_Msg.STND_GetControl_AudioProfile);
        }

        /// <summary>
        /// A non-S_OK reply leaves the zeroed struct in place, so result becomes 0, which is Off,
        /// and the method still returns true. It returns false only when the call throws.
        /// </summary>
        private bool GetAudioProfile(ref AudioProfile result, CTHIDRpALibrary.GETGENERALCONTROL_Msg msg)
        {
            CTHIDRpALibrary.CTHIDGENERALCONTROL_Data ClassParameterParamStruct = new CTHIDRpALibrary.CTHIDGENERALCONTROL_Data();
            IntPtr ClassParameterPtr = Marshal.AllocHGlobal(Marshal.SizeOf(ClassParameterParamStruct));
            Marshal.StructureToPtr(ClassParameterParamStruct, ClassParameterPtr, false);
            uint uint_dwFlags = 0;
            try
            {
                if (HIDCtrl.GetGeneralControlParam(msg, ClassParameterPtr, uint_dwFlags) == HRes.S_OK)
                {
                    ClassParameterParamStruct = (CTHIDRpALibrary.CTHIDGENERALCONTROL_Data)Marshal.PtrToStructure(
                        ClassParameterPtr,
                        typeof(CTHIDRpALibrary.CTHIDGENERALCONTROL_Data));
                }
                result = (AudioProfile)ClassParameterParamStruct.dwData1;
            }
            catch (Exception e)
            {
                Util.PrintDebug(e.Message);
                return false;
            }
            Marshal.FreeHGlobal(ClassParameterPtr);
            return true;
        }

        /// <summary>
        /// Returns true whenever SetGeneralControlParam does not throw; its HRESULT is not checked.
        /// </summary>
        public bool SetAudioProfile(AudioProfile profile)
        {
            CTHIDRpALibrary.CTHIDGENERALCONTROL_Data ClassParameterParamStruct = new CTHIDRpALibrary.CTHIDGENERALCONTROL_Data();
            ClassParameterParamStruct.dwData1 = (uint)profile;
            IntPtr ClassParameterPtr = Marshal.AllocHGlobal(Marshal.SizeOf(ClassParameterParamStruct));
            Marshal.StructureToPtr(ClassParameterParamStruct, ClassParameterPtr, false);
            uint uint_dwFlags = 0;
            try
            {
                HIDCtrl.SetGeneralControlParam(CTHIDRpALibrary.SETGENERALCONTROL_Msg.STND_SetControl_AudioProfile, ClassParameterPtr, uint_dwFlags);
            }
            catch (Exception e)
            {
                Util.PrintDebug(e.Message);
                return false;
            }
            Marshal.FreeHGlobal(ClassParameterPtr);
            return true;
        }

        #endregion

    }
}
