/*
 * Wraps one COM sound-control object bound to a single audio endpoint and exposes its contexts,
 * features and parameters as typed calls. The constructor parses the CLSID and creates the object.
 * It then binds the endpoint, enumerates contexts, reads the current one, lists its features and
 * registers an event sink; only after that is bIsInitialized set, and nearly every call checks it.
 * Public calls turn a MalcolmControlID into a _stParam through NewParamID, which stamps
 * CurrentContext and picks a mapping method by the ID divided by 100. Values travel as a tagged
 * scalar or as a struct marshalled into an unmanaged buffer that is freed after the call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using System.Threading;
using Microsoft.Win32;
using VellaZa;

namespace Talrerio.SBConnect2.AE9.Library
{
    /// <summary>
    /// Holds every handle and cache for one endpoint. A failed construction is not thrown to the
    /// caller: the instance still exists, IsInitialized stays false and the gated methods simply
    /// return false, so callers check IsInitialized or BindHardwareSuccess after new.
    /// </summary>
    public class SoundCoreObject
    {
        /// <summary>
        /// Element count of the endpointId buffer filled in InitializeSoundCore. Each UTF-16 code
        /// unit of the endpoint ID takes one element, so IDs of up to 260 units fit. A longer ID
        /// makes Buffer.BlockCopy throw ArgumentException, which the outer catch there turns into a
        /// failed initialization with nothing bound.
        /// </summary>
        const int MAX_PATH = 260;

        // feature carrying the active surround type
        private const _etFeature SurroundTypeFeature = unchecked((_etFeature)0x80000001);
        // feature carrying the microphone reverb parameters
        private const _etFeature MicReverbFeature = (_etFeature)0x30000004;

        #region Variable Declaration

        /// <summary>
        /// Listener set by the owner. HandleEventCallback calls it with this object's EndpointID
        /// and the raw event info. While it is null, or while DeviceControlPermitted is false,
        /// events are dropped. It is a plain public delegate field, so assigning replaces any
        /// earlier listener instead of adding another.
        /// </summary>
        public SoundCoreCallbackHandler evtSoundCoreCallbackHandler;

        /// <summary>
        /// Stays null when creation fails; ReleaseComObject tests it to decide whether there is
        /// anything to release. The ISoundCore and IEventNotify fields below are casts of this same
        /// object.
        /// </summary>
        private object scMgr = null;        // member object for SoundCore
        /// <summary>
        /// Interface through which every context, feature and parameter call goes. It is assigned
        /// only after the cast succeeds, so it is null whenever creation failed; most methods avoid
        /// touching it by checking bIsInitialized first.
        /// </summary>
        private VellaZa.ISoundCore scCtrl = null;
        /// <summary>
        /// Managed sink handed to RegisterEventCallback; it raises CallbackHandler, to which
        /// evtCallbackHandler is attached. Keeping it in a field holds a reference for as long as
        /// this object lives.
        /// </summary>
        private EventMonitor scEventMonitor = null;
        /// <summary>
        /// Non-null only after RegisterEventCallback returned without throwing, so ReleaseComObject
        /// unregisters only a registration that actually took place.
        /// </summary>
        private VellaZa.IEventNotify scIEventNotify = null;
        /// <summary>
        /// Delegate bound to HandleEventCallback. It is created in the constructor before the COM
        /// object, so InitializeSoundCore can attach it to the event monitor while construction is
        /// still running.
        /// </summary>
        private EventCallbackHandler evtCallbackHandler = null;
        /// <summary>
        /// Endpoint string given to the constructor. It is copied into the hardware binding
        /// structure and passed back as the first argument of every forwarded event, so a listener
        /// shared by several objects can tell them apart.
        /// </summary>
        private string EndpointID = null;
        /// <summary>
        /// Context used for every parameter request: NewParamID and the profile and command setters
        /// copy it into _stParam.contextId. GetContext in InitializeSoundCore and RefreshContext
        /// update it, as does a successful LoadFeatureSet. SetContext does not.
        /// </summary>
        private VellaZa._etContext CurrentContext;
        /// <summary>
        /// Changes the failure paths. When it is set, CreateComObject forces CurrentContext to
        /// (_etContext)1, and LoadFeatureSet on an uninitialized object accepts the requested
        /// context and returns true. ValidateFeature also returns true for features that have no
        /// parameter table.
        /// </summary>
        private bool bInternalTest = false;
        /// <summary>
        /// Main gate for the public calls. It becomes true only after binding, context enumeration
        /// and GetContext have all succeeded, and nothing in this class sets it back to false.
        /// </summary>
        private bool bIsInitialized = false;
        /// <summary>
        /// Set on the line before bIsInitialized with nothing in between that can throw, and never
        /// cleared, so in this class it always reads the same as IsInitialized.
        /// </summary>
        private bool bGetContextSuccess = false;
        /// <summary>
        /// True as soon as BindHardware returns; it can be true while bIsInitialized is false when
        /// context enumeration or GetContext later throws.
        /// </summary>
        private bool bBindHardwareSuccess = false;
        /// <summary>
        /// Only HandleEventCallback consults it; parameter reads and writes ignore it.
        /// </summary>
        private bool bDeviceControlPermitted = true;
        /// <summary>
        /// EQ style of the first context that listed an EQ feature. LoadFeatureSet examines it only
        /// while it is still eEQType_None, and nothing resets it, so the first detection is kept
        /// for the life of the object.
        /// </summary>
        private etEQType dwEQType = etEQType.eEQType_None;
        /// <summary>
        /// Context IDs returned by EnumContexts during initialization, in enumeration order.
        /// SetContext refuses any context not in this list, and GetContextList hands out this same
        /// instance.
        /// </summary>
        private List<_etContext> mModeIDList = new List<_etContext>();
        /// <summary>
        /// Feature cache for the current context. Keys are _etFeature values. A value stays null
        /// until LoadFeatureInfo enumerates that feature's parameters and stores a Hashtable
        /// mapping the int from GetUnionParamID to the boxed _stParamInfo. LoadFeatureSet clears
        /// the whole cache each time it runs.
        /// </summary>
        private Hashtable mFeatureInfoList = new Hashtable();
        /// <summary>
        /// Cache for multiplex output items. It stays null until InitializeMultiplexOutputsList
        /// first runs, which then forces one fill.
        /// </summary>
        private List<_stEnumMultiplexOutputsItemsData> EnumMultiOutputsList;
        #endregion

        #region SoundCore Initialization

        /// <summary>
        /// Releases memory that the COM side handed back inside a result structure, namely the
        /// EffectsParamDetail arrays read by GetProfileEffectList and GetProfileEffectListEx.
        /// </summary>
        [DllImport("ole32.dll")]
        public static extern void CoTaskMemFree(IntPtr ptr);

        /// <summary>
        /// Never throws for a failed device: creation and initialization errors are caught inside,
        /// and the caller learns the outcome from IsInitialized and the other flags. An empty
        /// string for either argument skips COM creation entirely. A null is not filtered here, and
        /// any exception it causes is caught by the same handlers.
        /// </summary>
        public SoundCoreObject(string ACLSID, string AEndpointID)
        {
            // constructor, initialize SoundCore manager if internal test is off
            dwEQType = etEQType.eEQType_None;
            // Created before the COM object because InitializeSoundCore, reached from
            // CreateComObject, subscribes this delegate to the event monitor.
            evtCallbackHandler = new EventCallbackHandler(this.HandleEventCallback);
            EndpointID = AEndpointID;            
            // Both strings must be non-empty; for example a CLSID of "" only prints the debug
            // message and leaves every flag false.
            if (AEndpointID != "" && ACLSID != "")
            {
                // Creation and event registration happen inside the constructor, so an event can
                // arrive before the owner has set evtSoundCoreCallbackHandler; such an event meets
                // a null listener and is dropped.
                CreateComObject(ACLSID);
            }
            else            
                Util.PrintDebug("Empty Endpoint ID or ClSID");
        }

        /// <summary>
        /// Returns the constructor's endpoint string even when binding failed, so a non-null value
        /// does not mean the device was reached.
        /// </summary>
        public string GetEndpointID
        {
            // get receiver's endpoint ID
            get { return EndpointID; }
        }

        /// <summary>
        /// Check before use: when false, the gated methods return false without contacting the
        /// device.
        /// </summary>
        public bool IsInitialized
        {
            // is SoundCore ready for communication
            get { return bIsInitialized; }
        }

        public bool GetContextSuccess
        {
            // is the first GetContext() success
            get { return bGetContextSuccess; }
        }

        /// <summary>
        /// Lets a caller tell a device that could not be bound apart from one that was bound but
        /// failed later in initialization.
        /// </summary>
        public bool BindHardwareSuccess
        {
            // is the instance EndpointID is valid
            get { return bBindHardwareSuccess; }
        }

        /// <summary>
        /// Setting false silences forwarded events without touching the device; the change takes
        /// effect on the next event.
        /// </summary>
        public bool DeviceControlPermitted
        {
            get { return bDeviceControlPermitted; }
            set { bDeviceControlPermitted = value; }
        }

        /// <summary>
        /// Holds the last value read from the device or accepted by LoadFeatureSet. After
        /// SetContext, call RefreshContext so that this value and the feature cache follow the new
        /// context.
        /// </summary>
        public _etContext CurrentContextID
        {
            // return current mode ID
            get { return CurrentContext; }
        }

        /// <summary>
        /// Unregisters the event sink and releases the COM object. Flags, caches and the interface
        /// fields keep their values, so the instance should not be used for further calls
        /// afterwards.
        /// </summary>
        public void Uninitialize()
        {
            // release SoundCore instance
            ReleaseComObject();
        }

        // check if the SoundCore object implement the context
        private bool HasContext(_etContext AContext)
        {
            // Checks only the list built at initialization, so a context the device adds later is
            // not accepted.
            return (mModeIDList.Contains(AContext));
        }

        /// <summary>
        /// Returns the internal list itself, not a copy; changes made by the caller alter what
        /// SetContext will accept.
        /// </summary>
        public List<_etContext> GetContextList()
        {
            return mModeIDList;
        }

        // set and increment SoundCore's context, the features of SoundCore will be default
        public bool SetContext(_etContext AContext, _etRestoreState ARestoreState)
        {
            // Both checks guard the call: an uninitialized object, or a context that
            // initialization did not enumerate, gives false without a COM call.
            if (bIsInitialized == true && HasContext(AContext))
            {
                try
                {
                    // Only switches the device; CurrentContext and the feature cache still
                    // describe the old context until RefreshContext runs.
                    scCtrl.SetContext(AContext, ARestoreState);
                    return true;
                }
                catch (Exception e)
                {
                    // Any exception, COM or otherwise, is logged by type only and reported as
                    // false.
                    Util.PrintDebug("Fail to set context: " + e.GetType());
                }
            }
            return false;
        }        

        /// <summary>
        /// Looks only at the keys from the last LoadFeatureSet; it is true even when that feature's
        /// parameters have never been enumerated.
        /// </summary>
        public bool HasFeatureID(_etFeature AFeatureID)
        {
            return (mFeatureInfoList.ContainsKey(AFeatureID));
        }

        /// <summary>
        /// Sets the entry to null rather than removing it. The feature stays known to HasFeatureID,
        /// and the next LoadFeatureInfo re-enumerates its parameters from the device. Unknown IDs
        /// are ignored.
        /// </summary>
        public void RemoveFeatureInfo(_etFeature AFeatureID)
        {
            // release stored feature paramater info
            if (mFeatureInfoList.ContainsKey(AFeatureID))
                mFeatureInfoList[AFeatureID] = null;
        }

        #endregion

        #region Internal Functions

        /// <summary>
        /// Turns the CLSID string into a Guid, asks for the COM type, creates an instance and hands
        /// over to InitializeSoundCore. Every exception in these steps is swallowed, including a
        /// malformed GUID string, an unregistered class or a failed cast. scMgr or scCtrl may then
        /// be null and the object stays uninitialized.
        /// </summary>
        private void CreateComObject(string AGUID)
        {
            // create SoundCoreManager object
            Util.PrintDebug("Create COM GUID: " + AGUID);
            try
            {
                // GuidConverter accepts the textual forms Guid parsing supports; a malformed
                // string throws here and lands in the catch below.
                GuidConverter gc = new GuidConverter();
                Type comObjectType = Type.GetTypeFromCLSID((Guid)gc.ConvertFromString(AGUID));
                // Activator creates the COM instance; a class that is not registered makes this
                // call throw, not GetTypeFromCLSID.
                scMgr = Activator.CreateInstance(comObjectType);

                // The cast queries for ISoundCore and throws InvalidCastException if the object
                // does not support it; scMgr is already set, so ReleaseComObject can still release
                // it.
                scCtrl = (ISoundCore)scMgr;
                // Runs only after the cast succeeded, so InitializeSoundCore may use scCtrl
                // without a null check.
                InitializeSoundCore();
            }
            catch (Exception e)
            {
                // Outside the internal-test mode the failure is silent: no log line is written and
                // the flags simply stay false.
                if (bInternalTest)
                {
                    Util.PrintDebug("COM initialization fail: " + e.GetType());
                    CurrentContext = (_etContext)1;
                }
            }
        }

        /// <summary>
        /// Unregistration comes first because scIEventNotify is a view of the same object that
        /// Marshal.ReleaseComObject is about to release.
        /// </summary>
        private void ReleaseComObject()
        {
            if (scMgr != null)
            {
                // Skipped when registration never succeeded, which InitializeSoundCore marks by
                // leaving the field null or setting it back to null.
                if (scIEventNotify != null)
                    scIEventNotify.UnregisterEventCallback();
                // Decrements the runtime wrapper's reference count; the fields keep their
                // references after this call.
                Marshal.ReleaseComObject(scMgr);
            }
        }

        // initialize SoundCore and update context-feature-param list
        private void InitializeSoundCore()
        {
            // Binds this object to one endpoint, enumerates the device's contexts, reads the
            // current one, lists its features and registers for events. The outer try catches
            // everything, so a failure at any step keeps the flags set so far and skips the
            // remaining steps.
            _stHardwareInfo stHardwareInfo = new VellaZa._stHardwareInfo();  
            try
            {
                Util.PrintDebug("Bind Hardware ID: " + EndpointID);
                // Selects the endpoint-ID member of the info union, which is why only
                // info.endpointId is filled below.
                stHardwareInfo.infoType = _etHardwareInfoType.ehwEndpointID;
                stHardwareInfo.info = new VellaZa._utInfo();
                // A fresh array of MAX_PATH zeros; every element past the copied characters stays
                // zero, so the text is followed by zeros.
                stHardwareInfo.info.endpointId = new ushort[MAX_PATH];
                var arrBuf = EndpointID.ToCharArray();
                // Copies raw bytes: each UTF-16 char is two bytes and lands in one ushort element.
                // For "abc" that is 6 bytes filling elements 0 to 2, with elements 3 to 259 left
                // zero. An ID longer than MAX_PATH makes the copy throw, and the outer catch
                // handles it.
                Buffer.BlockCopy(arrBuf, 0, stHardwareInfo.info.endpointId, 0, Buffer.ByteLength(arrBuf));
                // A COMException here means the endpoint could not be bound; the outer catch logs
                // it and bBindHardwareSuccess stays false.
                scCtrl.BindHardware(ref stHardwareInfo);
                bBindHardwareSuccess = true;

                // Context enumeration walks index 0, 1, 2 and so on until the call throws
                // COMException, which marks the end. With three contexts, indexes 0 to 2 fill the
                // list and index 3 ends the loop.
                uint i = 0;
                // Cleared so the list holds only this enumeration's results.
                mModeIDList.Clear();                
                // One structure is reused by reference for every index; each successful call
                // overwrites it before it is read.
                _stContextInfo stContextInfo = new _stContextInfo();                
                while (true)
                {                    
                    try
                    {
                        // Only COMException ends the loop; any other exception leaves the loop and
                        // the method through the outer catch, so initialization stops with the
                        // contexts found so far.
                        scCtrl.EnumContexts(i, ref stContextInfo);                       
                        string description = Util.ConvertToString(stContextInfo.szDescription);                        
                        mModeIDList.Add(stContextInfo.contextId);
                        Util.PrintDebug(stContextInfo.contextId.ToString() + ": " + description);
                    }
                    catch (COMException)
                    {
                        // exit loop if parameter is not available
                        // use COMException too indicate end of enumeration  
                        break;
                    }

                    i += 1;
                }
                
                // assign current context
                scCtrl.GetContext(out CurrentContext);
                // Both flags are set only after GetContext returned, so a device that cannot
                // report its current context is never treated as initialized.
                bGetContextSuccess = true;
                bIsInitialized = true;
                // Loads the feature keys of the current context without switching it (ASetContext
                // false). The returned bool is ignored, so feature enumeration problems do not
                // undo initialization. A duplicate feature ID throws ArgumentException from
                // Hashtable.Add, which reaches the outer catch after the flags are true and skips
                // event registration.
                LoadFeatureSet(CurrentContext, false);

                // Event registration has its own try, so a device without event support still
                // counts as initialized.
                try
                {                    
                    // create scEventMonitor instance
                    scEventMonitor = new EventMonitor();                    
                    // The handler is attached before RegisterEventCallback, so an event raised
                    // right after registration already has somewhere to go.
                    scEventMonitor.CallbackHandler += evtCallbackHandler;

                    // register event callback
                    scIEventNotify = (IEventNotify)scMgr;
                    // The first argument is the bitwise OR of the four EventType flags listed;
                    // event kinds outside this mask are not requested. The cast above throws if
                    // the object lacks IEventNotify, and the catch below absorbs it.
                    scIEventNotify.RegisterEventCallback((uint)EventType.eWeb_Profile |  // pass all events from Pro
                        (uint)EventType.eWeb_FXState |          // pass FXState change event from Cinema, Music, Karaoke
                        (uint)EventType.eWeb_FwUpdate |         // pass F/W Update, Device Changed event
                        (uint)EventType.eWeb_Language,          // language change
                        scEventMonitor);                   
                }
                catch
                {
                    // Marks the registration as absent so ReleaseComObject will not try to
                    // unregister.
                    scIEventNotify = null;
                }
            }
            catch (Exception e)
            {
                // Reached for failures in binding, enumeration or GetContext. Flags set before the
                // failure keep their values, for example BindHardwareSuccess true with
                // IsInitialized false.
                Util.PrintDebug("COM initialization fail: " + e.GetType());
            }
        }

        // called after receiving context change event
        public bool RefreshContext()
        {
            // Meant for context-change events: rereads the current context from the device and
            // rebuilds the feature cache, discarding any parameter tables loaded so far. There is
            // no initialization check; if scCtrl is null the resulting exception is caught and
            // false is returned.
            try
            {
                scCtrl.GetContext(out CurrentContext);                
                // LoadFeatureSet's result is not checked, so true means the context was read, not
                // that its features were enumerated. A duplicate feature ID still throws, and the
                // catch below turns it into false.
                LoadFeatureSet(CurrentContext, false);
                return true;
            }
            catch (Exception e)
            {
                Util.PrintDebug("Callback get context fail: " + e.GetType());
                return false;
            }
        }

        /// <summary>
        /// Reports the EQ style detected when features were loaded, or eEQType_None if no loaded
        /// context listed a graphic or custom EQ.
        /// </summary>
        public etEQType GetEqualizerType()
        {
            return dwEQType;
        }

        // call SetContext together if ASetContext is true
        private bool LoadFeatureSet(_etContext AContext, bool ASetContext)
        {
            // When asked to switch into the context that is already current, returns false at once
            // and keeps the existing cache.
            if ((ASetContext) && (AContext == CurrentContext))
            {
                return false;
            }

            // The cache is emptied before the initialization check, so even a failing call leaves
            // no feature known.
            mFeatureInfoList.Clear();

            // Without a device, only the internal-test mode accepts the context; normally the call
            // fails with the cache empty.
            if (bIsInitialized == false)
            {
                if (bInternalTest)
                {
                    CurrentContext = AContext;
                    return true;
                }
                return false;
            }

            try
            {
                // Switching uses the erlConfig restore state; the info and feature reads below
                // then describe the new context.
                if (ASetContext)
                    scCtrl.SetContext(AContext, VellaZa._etRestoreState.erlConfig);
                    

                _stContextInfo stContextInfo = new _stContextInfo();
                // Confirms the context exists before anything else changes: a COMException here
                // returns false with CurrentContext unchanged. If SetContext above succeeded, the
                // device has switched while CurrentContext has not.
                scCtrl.GetContextInfo(AContext, ref stContextInfo);

                string description = Util.ConvertToString(stContextInfo.szDescription);                
                Util.PrintDebug(description);

                // CurrentContext changes only after GetContextInfo succeeded, so later NewParamID
                // calls target the loaded context.
                CurrentContext = AContext;                
                
                // Features are enumerated by index like contexts, ending at the first
                // COMException. Each becomes a key with a null value, and its parameters are
                // fetched only when first asked for.
                uint i = 0;
                // Reused across indexes and filled through an out parameter on each call.
                _stFeatureInfo stFeatureInfo = new _stFeatureInfo();
                while (true)
                {
                    try
                    {
                        scCtrl.EnumFeatures(AContext, i, out stFeatureInfo);                        
                                                
                        // check if this context supports equalizer implementation
                        if (dwEQType == etEQType.eEQType_None)
                        {
                            // Only the first EQ feature ever seen sets the type. If an earlier
                            // context listed efxCustomEQ, a later context offering efxGraphicEQ
                            // still reports eEQType_CustomEQ.
                            if (stFeatureInfo.featureId == _etFeature.efxGraphicEQ)
                                dwEQType = etEQType.eEQType_GraphicEQ;
                            else if (stFeatureInfo.featureId == _etFeature.efxCustomEQ)
                                dwEQType = etEQType.eEQType_CustomEQ;
                        }
                        
                        // Hashtable.Add throws ArgumentException if the device lists the same
                        // feature twice. That is not a COMException, so it escapes both catches in
                        // this method and reaches the caller.
                        mFeatureInfoList.Add(stFeatureInfo.featureId, null);            // load as empty hashtable

                        description = Util.ConvertToString(stFeatureInfo.szDescription);
                        Util.PrintDebug(description);
                    }
                    catch (COMException)
                    {
                        // exit loop if parameter is not available
                        // use COMException too indicate end of enumeration
                        Util.PrintDebug("Total features: " + i);
                        // A context with no features ends the loop on the very first call and
                        // leaves the cache empty, which is still reported as success.
                        break;
                    }

                    i += 1;
                }
            }
            catch (COMException ce)
            {
                // Failures of SetContext or GetContextInfo end here. The cache was already
                // cleared, so the object is left with no features until the next successful load.
                Util.PrintDebug("COM initialization fail: " + ce.GetType());                
                return false;
            }

            return true;
        }
        
        // load parameters into an internal list if it is not loaded
        private Hashtable LoadFeatureInfo(_etFeature AFeatureID)
        {
            // Returns null for a feature the current context does not list. That null is what
            // makes ValidateFeature, HasMalcolmControlID and the param-info lookups report
            // absence.
            if (mFeatureInfoList.ContainsKey(AFeatureID))
            {                
                // A stored table, even an empty one, is returned as it is, so parameters are
                // enumerated at most once per feature load.
                if ((mFeatureInfoList[AFeatureID] == null) && bIsInitialized)
                {
                    Hashtable aFeatureHashTable = new Hashtable();
                    // Parameter index for EnumParams, which passes 0 as its first argument and,
                    // like contexts and features, ends at the first COMException.
                    uint ii = 0;
                    while (true)
                    {
                        // A fresh structure per index, so a call that fails part-way cannot leave
                        // fields from the previous parameter.
                        _stParamInfo stParamInfo = new _stParamInfo();
                        try
                        {
                            scCtrl.EnumParams(0, ii, AFeatureID, ref stParamInfo);
                            Util.PrintDebug(Util.ConvertToString(stParamInfo.szDescription));
                            // Keys are the feature-specific union value from GetUnionParamID, so
                            // later lookups must build the same key from a _stParam. A repeated
                            // key makes Hashtable.Add throw ArgumentException, which this loop
                            // does not catch.
                            aFeatureHashTable.Add(GetUnionParamID(stParamInfo.paramId), stParamInfo);
                        }
                        catch (COMException)
                        {
                            // exit enum loop
                            Util.PrintDebug(ii.ToString());
                            break;
                        }
                        ii += 1;
                    }
                    // Stored even when empty; a Count of 0 is what ValidateFeature reads as not
                    // supported.
                    mFeatureInfoList[AFeatureID] = aFeatureHashTable;
                }
                return ((Hashtable)mFeatureInfoList[AFeatureID]);
            }
            return null;
        }
        #endregion

        #region Event Callback

        /// <summary>
        /// Forwards device events to the owner's delegate and adds this object's EndpointID. Events
        /// are discarded while device control is not permitted or while no listener is set.
        /// </summary>
        private void HandleEventCallback(_stEventInfo AEventInfo)
        {
            if (!bDeviceControlPermitted)
                return;

            if (evtSoundCoreCallbackHandler != null)
            {
                // The delegate runs on whatever thread the event monitor raises its callback on;
                // nothing here moves the call to another thread.
                evtSoundCoreCallbackHandler(EndpointID, AEventInfo);
            }            
        }
        #endregion

        #region SoundCore Functions
        
        /// <summary>
        /// Resets the current context to factory defaults by re-entering it with erlFactoryDefault.
        /// The feature cache and its parameter tables are kept as they were. Any exception gives
        /// false.
        /// </summary>
        public bool RestoreDefault()
        {
            // restore current mode to default
            if (!bIsInitialized)
                return false;

            try
            {                
                scCtrl.SetContext(CurrentContext, _etRestoreState.erlFactoryDefault);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Answers whether the current context exposes a control. It builds the _stParam, loads
        /// that feature's parameter table (enumerating it on first use) and looks for the union
        /// key. An ID with no mapping gets featureId 0, which is found only if the context lists a
        /// feature with that value.
        /// </summary>
        public bool HasMalcolmControlID(MalcolmControlID AID)
        {
            bool result = false;
            _stParam stParamID = NewParamID(AID);
            Hashtable aFeatureHashTable = LoadFeatureInfo(stParamID.featureId);
            if (aFeatureHashTable != null)
            {
                int iParamID = GetUnionParamID(stParamID);
                if (aFeatureHashTable.ContainsKey(iParamID))
                {
                    result = true;
                }
            }
            return result;
        }
        #endregion

        #region Malcolm Control

        /// <summary>
        /// Re-reads one parameter's info from the device into the cache. Only parameters already in
        /// the feature's table are refreshed. Unknown parameters, and any exception from
        /// GetParamInfo, give false with the cache unchanged.
        /// </summary>
        private bool UpdateParamInfo(_stParam AParamID)
        {
            bool result = false;
            Hashtable aFeatureHashTable = LoadFeatureInfo(AParamID.featureId);

            if (aFeatureHashTable != null)
            {
                int iParamID = GetUnionParamID(AParamID);
                if (aFeatureHashTable.ContainsKey(iParamID))
                {
                    try
                    {
                        _stParamInfo aParamInfo = new _stParamInfo();
                        scCtrl.GetParamInfo(AParamID, ref aParamInfo);
                        // Replaces the boxed entry under the same key, so later GetParamInfo calls
                        // see the refreshed info.
                        aFeatureHashTable[iParamID] = aParamInfo;
                        result = true;
                    }
                    catch
                    { }
                }
            }
            return result;
        }

        /// <summary>
        /// Serves parameter info from the cache only; the device is contacted only if the feature's
        /// table must first be enumerated. AParamInfo is left unchanged when false is returned.
        /// </summary>
        private bool GetParamInfo(_stParam AParamID, ref _stParamInfo AParamInfo)
        {
            // fill up paramInfo struct by stParamID
            bool result = false;
            Hashtable aFeatureHashTable = LoadFeatureInfo(AParamID.featureId);

            if (aFeatureHashTable != null)
            {
                int iParamID = GetUnionParamID(AParamID);
                if (aFeatureHashTable.ContainsKey(iParamID))
                {
                    try
                    {
                        // Unboxes the cached value; the try turns an unexpected entry type into a
                        // false result instead of an exception.
                        AParamInfo = (_stParamInfo)aFeatureHashTable[iParamID];
                        result = true;
                    }
                    catch
                    { }
                }
            }
            
            return result;
        }

        /// <summary>
        /// Reads a typed scalar value. The ref argument is passed as out to the COM call, which
        /// treats it purely as output and fills it on success.
        /// </summary>
        private bool GetParamValue(_stParam AParamID, ref _stParamValue AParamValue)
        {
            if (!bIsInitialized)
                return false;
            try
            {
                scCtrl.GetParamValue(AParamID, out AParamValue);
                return true;
            }
            catch (Exception e)
            {
                // Exceptions of any kind are logged by type only and reported as false.
                Util.PrintDebug("Fail to get param value: " + e.GetType());
                return false;
            }
        }

        /// <summary>
        /// Writes a typed scalar value. Nothing checks that the feature or parameter exists, so an
        /// unsupported control shows up only as the COM error.
        /// </summary>
        private bool SetParamValue(_stParam AParamID, _stParamValue AParamValue)
        {
            if (!bIsInitialized)
                return false;
            try
            {
                scCtrl.SetParamValue(AParamID, AParamValue);
                return true;
            }
            catch (Exception e)
            {
                Util.PrintDebug("Fail to set param value: " + e.GetType());
                return false;
            }
        }

        /// <summary>
        /// Extended read through a caller-owned unmanaged buffer. ParamData carries the pointer and
        /// size; the caller writes any request fields into the buffer first and reads the result
        /// from it after true. Exceptions are swallowed without logging.
        /// </summary>
        private bool GetParamValueEx(_stParam AParamID, ref _PARAM_DATA ParamData)
        {
            if (!bIsInitialized)
                return false;

            try
            {
                scCtrl.GetParamValueEx_unsafe(AParamID, ref ParamData);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Extended write. The buffer only has to stay valid for the length of this call, since
        /// every caller frees it right after.
        /// </summary>
        private bool SetParamValueEx(_stParam AParamID, ref _PARAM_DATA ParamData)
        {
            if (!bIsInitialized)
                return false;

            try
            {
                scCtrl.SetParamValueEx_unsafe(AParamID, ref ParamData);
                return true;
            }
            catch
            {
                return false;
            }
        }

        // combine the 8-bit paramID and 24 bit feature id into one dword
        private int GetUnionParamID(_stParam AParam)
        {
            // Returns the parameter member of the union that belongs to this feature, cast to int;
            // the feature ID itself does not enter the result. Keys only need to be unique within
            // one feature's table, which LoadFeatureInfo keeps per feature.
            switch (AParam.featureId)
            {
                // Device-control parameters, used by the multiplex, jack, Bluetooth and firmware
                // requests, are keyed by paramIdMalcolmDeviceControl.
                case _etFeature.efxMalcolmDeviceControl:
                    return ((int)AParam.paramId.paramIdMalcolmDeviceControl);

                case _etFeature.efxProcessingControl:
                    return ((int)AParam.paramId.paramIdProcessingControl);

                case _etFeature.efxHWProfileControl:
                    return ((int)AParam.paramId.paramIdHWProfileControl);

                case _etFeature.efxCMSS3D:
                    return ((int)AParam.paramId.paramIdCMSS3D);

                case _etFeature.efxDialogPlus:
                    return ((int)AParam.paramId.paramIdDialogPlus);

                case _etFeature.efxSmartVolume:
                    return ((int)AParam.paramId.paramIdSmartVolume);

                case _etFeature.efxCrystalizer:
                    return ((int)AParam.paramId.paramIdCrystalizer);

                case _etFeature.efxGraphicEQ:
                    return ((int)AParam.paramId.paramIdGraphicEQ);

                case _etFeature.efxCustomEQ:
                    return ((int)AParam.paramId.paramIdCustomEQ);

                case _etFeature.efxXBassControl:
                    return ((int)AParam.paramId.paramIdXBass);

                case _etFeature.efxBassManagement:
                    return ((int)AParam.paramId.paramIdBassManagement);

                case _etFeature.efxSpeakerEnhancement:
                    return ((int)AParam.paramId.paramIdSpeakerEnhancement);

                case _etFeature.efxSpeakerCalibrator:
                    return ((int)AParam.paramId.paramIdSpeakerCalibrator);

                case _etFeature.efxSimpleSurround:
                    return ((int)AParam.paramId.paramIdSimpleSurround);

                case _etFeature.efxEAXEnvironment:
                    return ((int)AParam.paramId.paramIdEAXEnvironment);

                case _etFeature.efxEAX3:
                    return ((int)AParam.paramId.paramIdEAX3);

                case _etFeature.efxVIP_VoiceFX:
                    return ((int)AParam.paramId.paramIdVIP_VoiceFX);

                case _etFeature.efxVIP_Silencer:
                    return ((int)AParam.paramId.paramIdVIP_Silencer);

                case _etFeature.efxVIP_NoiseReduction:
                    return ((int)AParam.paramId.paramIdVIP_NoiseReduction);

                case _etFeature.efxVIP_AEC:
                    return ((int)AParam.paramId.paramIdVIP_AEC);

                case _etFeature.efxVIP_MicArray:
                    return ((int)AParam.paramId.paramIdVIP_MicArray);

                case _etFeature.efxVIP_MicEQ:
                    return ((int)AParam.paramId.paramIdVIP_MicEQ);

                case _etFeature.efxVIP_MicSmartVolume:
                    return ((int)AParam.paramId.paramIdVIP_MicSmartVolume);

                case _etFeature.efxReverb:
                    return ((int)AParam.paramId.paramIdReverb);

                case _etFeature.efxPitchShift:
                    return ((int)AParam.paramId.paramIdPitchShift);

                case _etFeature.efxFentetiaDigital:
                    return ((int)AParam.paramId.paramIdFentetiaDigital);

                case _etFeature.efxDTS:
                    return ((int)AParam.paramId.paramIdDTS);

                case _etFeature.efxFentetiaTrueHD:
                    return ((int)AParam.paramId.paramIdFentetiaTrueHD);

                case _etFeature.efxDDLive:
                    return ((int)AParam.paramId.paramIdDDLive);

                case _etFeature.efxDTSInteractive:
                    return ((int)AParam.paramId.paramIdDTSInteractive);

                case _etFeature.efxEfxMasterControl:
                    return ((int)AParam.paramId.paramIdEfxMasterControl);

                case _etFeature.efxUSBPowerOverdrive:
                    return ((int)AParam.paramId.paramIdUSBPowerOverdrive);

                case _etFeature.efxBluetoothAutoConnect:
                    return ((int)AParam.paramId.paramIdBluetoothAutoConnect);

                case _etFeature.efxDeviceControlPermission:
                    return ((int)AParam.paramId.paramIdDeviceControlPermission);

                case _etFeature.efxLEDControl:
                    return ((int)AParam.paramId.paramIdLEDControl);

                case _etFeature.efxSirenControl:
                    return ((int)AParam.paramId.paramIdSirenControl);

                case _etFeature.efxMiscellaneous:
                    return ((int)AParam.paramId.paramIdMiscellaneous);

                // SurroundTypeFeature is a constant, so it can serve as a case label. The compiler
                // rejects duplicate label values, so its value differs from every named feature
                // listed above.
                case SurroundTypeFeature:
                    return ((int)AParam.paramId.paramIdSurroundType);

                // Any feature without a label, such as efxEffectsProfile used by the profile
                // setters, is keyed by the paramIdInvalid member.
                default:
                    return ((int)AParam.paramId.paramIdInvalid);
            }
        }

        /// <summary>
        /// True when the current context lists the feature and it has at least one parameter; the
        /// parameters are enumerated on first use. A feature that is not listed gives false unless
        /// the internal-test mode is on.
        /// </summary>
        public bool ValidateFeature(_etFeature AFeatureID)
        {
            // check if the feature is in this context
            Hashtable aFeatureHashTable = LoadFeatureInfo(AFeatureID);
            if (aFeatureHashTable != null)
                return (aFeatureHashTable.Count > 0);
            else
                return (bInternalTest);
        }
								   
        /// <summary>
        /// Returns the cached table itself, keyed by union param ID with boxed _stParamInfo values.
        /// Edits by the caller change the cache, and null means the current context does not list
        /// the feature.
        /// </summary>
        public Hashtable GetFeatureInfo(_etFeature AFeatureID)
        {
            return LoadFeatureInfo(AFeatureID);
        }

        /// <summary>
        /// Sends AValue tagged as eDWORD. The value is not checked against the parameter's info
        /// before it is sent.
        /// </summary>
        public bool SetParamInt(MalcolmControlID AID, uint AValue)
        {
            if (!bIsInitialized)
                return false;
            _stParam stParamID = NewParamID(AID);
            _stParamValue stParamValue = new _stParamValue();
            stParamValue.paramType = _etParamType.eDWORD;
            stParamValue.paramVal.dwordVal = AValue;

            Util.PrintDebug("Set Param " + AID.ToString() + " " + AValue.ToString());
            return SetParamValue(stParamID, stParamValue);
        }
        #endregion

        #region Param Management

        /// <summary>
        /// Gets the param float.
        /// </summary>
        /// <param name="AID">The control ID</param>
        /// <param name="AValue">The return value</param>
        /// <returns>True or false which depends on whether it is success or not.</returns>
        public bool GetParamFloat(MalcolmControlID AID, out float AValue)
        {
            // AValue starts at 0, so it is defined on every false path. A successful read whose
            // type is not eFLOAT is reported as a type mismatch rather than converted.
            AValue = 0;
            _stParam stParamID = NewParamID(AID);
            _stParamValue stParamValue = new _stParamValue();
            if (GetParamValue(stParamID, ref stParamValue))
            {
                if (stParamValue.paramType == _etParamType.eFLOAT)
                {
                    AValue = stParamValue.paramVal.floatVal;
                    Util.PrintDebug("Get Param Value as float: " + AValue.ToString());
                    return true;
                }
                else
                {
                    Util.PrintDebug("Type mis-match: " + AID.ToString());
                    return false;
                }
            }
            else
            {
                Util.PrintDebug("Fail to get Param Value as float: " + AID.ToString());
                return false;
            }
        }

        /// <summary>
        /// Tagged eFLOAT; like SetParamInt, only IsInitialized is checked before the call.
        /// </summary>
        public bool SetParamFloat(MalcolmControlID AID, float AValue)
        {
            if (!bIsInitialized)
                return false;
            _stParam stParamID = NewParamID(AID);
            _stParamValue stParamValue = new _stParamValue();
            stParamValue.paramType = _etParamType.eFLOAT;
            stParamValue.paramVal.floatVal = AValue;

            Util.PrintDebug("Set Param " + AID.ToString() + " " + AValue.ToString());
            return SetParamValue(stParamID, stParamValue);                
        }

        /// <summary>
        /// String form of GetActivePreset: preset 3 becomes "3". Any failure yields "0" together
        /// with false, so callers need the return value to tell a failure from preset 0.
        /// </summary>
        public bool GetActivePresetAsString(MalcolmControlID AID, out string AStrValue)
        {
            uint iValue;
            if (GetActivePreset(AID, out iValue))
            {
                AStrValue = iValue.ToString();
                return true;
            }
            else
            {
                AStrValue = "0";
                return false;
            }
        }

        /// <summary>
        /// Reads the active preset through an extended buffer the size of stPresetData; presetId is
        /// read back only on success, and failure returns false with AIndex 0. The initialization
        /// gate is the one inside GetParamValueEx.
        /// </summary>
        public bool GetActivePreset(MalcolmControlID AID, out uint AIndex)
        {
            AIndex = 0;
            bool bSuccess = false;
            _stParam stParamID = NewParamID(AID);
            stPresetData stData = new stPresetData();
            _PARAM_DATA aParamData = new _PARAM_DATA();

            // The allocation and the paramSize given to the device use the same Marshal.SizeOf
            // value, so the device is told exactly how large the buffer is.
            aParamData.paramData = Marshal.AllocHGlobal(Marshal.SizeOf<stPresetData>(stData));
            aParamData.paramSize = (uint)Marshal.SizeOf<stPresetData>(stData);
            if (GetParamValueEx(stParamID, ref aParamData))
            {
                stData = (stPresetData)Marshal.PtrToStructure(aParamData.paramData, typeof(stPresetData));
                AIndex = stData.presetId;
                Util.PrintDebug("Get Active Preset " + AID.ToString() + ": " + AIndex.ToString());
                bSuccess = true;
            }
            else
            {
                Util.PrintDebug("Active Preset Error: " + AID.ToString());
            }
            // Freed on both paths; GetParamValueEx catches everything, so this line is always
            // reached.
            Marshal.FreeHGlobal(aParamData.paramData);
            return bSuccess;
        }

        /// <summary>
        /// Speaker-enhancement variant: the buffer is pre-filled with speakerConfig and index 0 as
        /// the request, and the index the device writes back is returned. AIndex is 0 on failure.
        /// </summary>
        public bool GetParamSpkEnhancementPreset(MalcolmControlID AID, uint ASpeakerConfig, out uint AIndex)
        {
            AIndex = 0;
            bool bSuccess = false;
            _stParam paramID = NewParamID(AID);
            _stSpeakerEnhancementPreset dat = new _stSpeakerEnhancementPreset();
            dat.index = AIndex;
            dat.speakerConfig = ASpeakerConfig;
            _PARAM_DATA paramData = new _PARAM_DATA();

            paramData.paramData = Marshal.AllocHGlobal(Marshal.SizeOf<_stSpeakerEnhancementPreset>(dat));
            paramData.paramSize = (uint)Marshal.SizeOf<_stSpeakerEnhancementPreset>(dat);
            // The request has to be in the buffer before the call because speakerConfig selects
            // which preset is read.
            Marshal.StructureToPtr(dat, paramData.paramData, false);
            if (GetParamValueEx(paramID, ref paramData))
            {
                dat = (_stSpeakerEnhancementPreset)Marshal.PtrToStructure(paramData.paramData, typeof(_stSpeakerEnhancementPreset));
                AIndex = dat.index;
                Util.PrintDebug("Get Active Preset " + AID.ToString() + ": " + AIndex.ToString());
                bSuccess = true;
            }
            else
            {
                Util.PrintDebug("Active Preset Error: " + AID.ToString());
            }
            Marshal.FreeHGlobal(paramData.paramData);
            return bSuccess;
        }

        /// <summary>
        /// Writes presetId into an unmanaged stPresetData buffer and sends it as an extended set;
        /// the buffer is freed whether or not the set worked.
        /// </summary>
        public bool SetActivePreset(MalcolmControlID AID, uint AIndex)
        {
            if (!bIsInitialized)
                return false;

            _stParam stParamID = NewParamID(AID);
            stPresetData stData = new stPresetData();
            stData.presetId = AIndex;

            _PARAM_DATA aParamData = new _PARAM_DATA();
            aParamData.paramData = Marshal.AllocHGlobal(Marshal.SizeOf<stPresetData>(stData));
            // StructureToPtr with false writes over freshly allocated memory, so nothing
            // previously marshalled there needs releasing.
            Marshal.StructureToPtr(stData, aParamData.paramData, false);
            aParamData.paramSize = (uint)Marshal.SizeOf<stPresetData>(stData);

            Util.PrintDebug("Set Param Ex" + AID.ToString() + " " + AIndex.ToString());

            bool result = SetParamValueEx(stParamID, ref aParamData);
            
            Marshal.FreeHGlobal(aParamData.paramData);
            return result;
        }

        /// <summary>
        /// Sets the enhancement preset index for one speaker configuration; both fields travel
        /// together in one _stSpeakerEnhancementPreset.
        /// </summary>
        public bool SetParamSpkEnhancementPreset(MalcolmControlID AID, uint AIndex, uint ASpeakerConfig)
        {
            if (!bIsInitialized)
                return false;
            _stParam paramID = NewParamID(AID);
            _stSpeakerEnhancementPreset dat = new _stSpeakerEnhancementPreset();
            dat.index = AIndex;
            dat.speakerConfig = ASpeakerConfig;

            _PARAM_DATA paramData = new _PARAM_DATA();
            paramData.paramData = Marshal.AllocHGlobal(Marshal.SizeOf<_stSpeakerEnhancementPreset>(dat));
            Marshal.StructureToPtr(dat, paramData.paramData, false);
            paramData.paramSize = (uint)Marshal.SizeOf<_stSpeakerEnhancementPreset>(dat);

            Util.PrintDebug("Set Param Ex" + AID.ToString() + " " + AIndex.ToString());

            bool result = SetParamValueEx(paramID, ref paramData);

            Marshal.FreeHGlobal(paramData.paramData);
            return result;
        }

        /// <summary>
        /// Enumerates presets. The request holds an index rising from 0, the device fills the same
        /// buffer with the entry, and the first failing index ends the list. The caller's list is
        /// emptied first, even when uninitialized. Returns true even when no preset was found.
        /// </summary>
        public bool GetPresetList(MalcolmControlID AID, List<stEnumPresetData> APresetList)
        {
            APresetList.Clear();
            if (!bIsInitialized)
                return false;
            _stParam stParamID = NewParamID(AID);
            stEnumPresetData stData = new stEnumPresetData();
            stData.index = 0;

            _PARAM_DATA aParamData = new _PARAM_DATA();
            aParamData.paramData = Marshal.AllocHGlobal(Marshal.SizeOf<stEnumPresetData>(stData));
            aParamData.paramSize = (uint)Marshal.SizeOf<stEnumPresetData>(stData);            

            uint i = 0;
            while (true)
            {
                stEnumPresetData stEnumData = new stEnumPresetData();
                // The request is rewritten on each pass because the previous result overwrote the
                // buffer; only the index field of stData changes between passes.
                Marshal.StructureToPtr(stData, aParamData.paramData, false);
                if (!GetParamValueEx(stParamID, ref aParamData))
                    break;               

                stEnumData = (stEnumPresetData)Marshal.PtrToStructure(aParamData.paramData, typeof(stEnumPresetData));
                Util.PrintDebug(Util.ConvertToUnicodeString(stEnumData.presetInfo.presetName));
                APresetList.Add(stEnumData);
                // Four presets give successful requests at indexes 0 to 3 and a failing one at 4,
                // leaving four entries in the list.
                stData.index += 1;
                i += 1;
            }
            Marshal.FreeHGlobal(aParamData.paramData);
            return true;
        }

        /// <summary>
        /// Saves the current settings as a named preset. The name is cut to MaxPresetChars UTF-16
        /// units and encoded into a zeroed array of twice that many bytes, so any bytes past the
        /// name stay zero. A null name throws NullReferenceException before any unmanaged memory is
        /// allocated.
        /// </summary>
        public bool SavePreset(MalcolmControlID AID, String AName)
        {
            if (!bIsInitialized)
                return false;
            _stParam stParamID = NewParamID(AID);
            stSavePresetData stData = new stSavePresetData();            
            stData.presetName = new byte[MalcolmControl.MaxPresetChars * 2];
            // A name one character longer than MaxPresetChars loses its last character; shorter
            // names are kept whole.
            if (AName.Length > MalcolmControl.MaxPresetChars)
                AName = AName.Substring(0, MalcolmControl.MaxPresetChars);
            // Encoding.Unicode writes two bytes per UTF-16 unit, so the truncated name always fits
            // the array of twice MaxPresetChars bytes.
            Encoding.Unicode.GetBytes(AName, 0, AName.Length, stData.presetName, 0);

            _PARAM_DATA aParamData = new _PARAM_DATA();
            aParamData.paramData = Marshal.AllocHGlobal(Marshal.SizeOf<stSavePresetData>(stData));
            Marshal.StructureToPtr(stData, aParamData.paramData, false);
            aParamData.paramSize = (uint)Marshal.SizeOf<stSavePresetData>(stData);

            Util.PrintDebug("Save Preset " + AID.ToString() + " " + AName);

            bool result = SetParamValueEx(stParamID, ref aParamData);

            Marshal.FreeHGlobal(aParamData.paramData);
            return result;
        }

        /// <summary>
        /// The int preset ID is cast to uint for the request; a negative value wraps, for example
        /// -1 becomes 4294967295.
        /// </summary>
        public bool RemovePreset(MalcolmControlID AID, int APresetID)
        {
            if (!bIsInitialized)
                return false;
            _stParam stParamID = NewParamID(AID);
            stPresetData stData = new stPresetData();
            stData.presetId = (uint)APresetID;

            _PARAM_DATA aParamData = new _PARAM_DATA();
            aParamData.paramData = Marshal.AllocHGlobal(Marshal.SizeOf<stPresetData>(stData));
            Marshal.StructureToPtr(stData, aParamData.paramData, false);
            aParamData.paramSize = (uint)Marshal.SizeOf<stPresetData>(stData);

            Util.PrintDebug("Remove Preset " + AID.ToString() + " " + APresetID.ToString());

            bool result = SetParamValueEx(stParamID, ref aParamData);

            Marshal.FreeHGlobal(aParamData.paramData);
            return result;
        }

        /// <summary>
        /// Speaker configurations, enumerated with the same rising-index loop as GetPresetList.
        /// Returns true even for an empty list and false only when uninitialized.
        /// </summary>
        public bool GetSpkConfigList(MalcolmControlID AID, List<_stEnumSpeakerConfigData> ASpkConfigList)
        {
            ASpkConfigList.Clear();
            if (!bIsInitialized)
                return false;
            _stParam stParamID = NewParamID(AID);
            _stEnumSpeakerConfigData stData = new _stEnumSpeakerConfigData();
            stData.index = 0;

            _PARAM_DATA aParamData = new _PARAM_DATA();
            aParamData.paramData = Marshal.AllocHGlobal(Marshal.SizeOf<_stEnumSpeakerConfigData>(stData));
            aParamData.paramSize = (uint)Marshal.SizeOf<_stEnumSpeakerConfigData>(stData);
            
            uint i = 0;
            while (true)
            {
                _stEnumSpeakerConfigData stEnumData = new _stEnumSpeakerConfigData();
                Marshal.StructureToPtr(stData, aParamData.paramData, false);
                if (!GetParamValueEx(stParamID, ref aParamData))
                    break;

                stEnumData = (_stEnumSpeakerConfigData)Marshal.PtrToStructure(aParamData.paramData, typeof(_stEnumSpeakerConfigData));
                Util.PrintDebug("Speaker Config " + i.ToString() + ": 0x" + stEnumData.speakerMask.ToString("X"));
                ASpkConfigList.Add(stEnumData);
                stData.index += 1;
                i += 1;
            }
            Marshal.FreeHGlobal(aParamData.paramData);
            return true;
        }

        /// <summary>
        /// Enhancement presets for one speaker configuration: speakerConfig stays fixed in the
        /// nested SEPreset while its index walks up from 0 until the device refuses.
        /// </summary>
        public bool GetSpkEnhancementList(MalcolmControlID AID, List<_stEnumSpeakerEnhancementPreset> ASpkConfigList, uint ASpeakerConfig)
        {
            ASpkConfigList.Clear();
            if (!bIsInitialized)
                return false;
            _stParam stParamID = NewParamID(AID);
            _stEnumSpeakerEnhancementPreset stData = new _stEnumSpeakerEnhancementPreset();
            stData.SEPreset.index = 0;
            stData.SEPreset.speakerConfig = ASpeakerConfig;

            _PARAM_DATA aParamData = new _PARAM_DATA();
            aParamData.paramData = Marshal.AllocHGlobal(Marshal.SizeOf<_stEnumSpeakerEnhancementPreset>(stData));
            aParamData.paramSize = (uint)Marshal.SizeOf<_stEnumSpeakerEnhancementPreset>(stData);

            uint i = 0;
            while (true)
            {
                _stEnumSpeakerEnhancementPreset stEnumData = new _stEnumSpeakerEnhancementPreset();
                Marshal.StructureToPtr(stData, aParamData.paramData, false);
                if (!GetParamValueEx(stParamID, ref aParamData))
                    break;

                stEnumData = (_stEnumSpeakerEnhancementPreset)Marshal.PtrToStructure(aParamData.paramData, typeof(_stEnumSpeakerEnhancementPreset));
                Util.PrintDebug("Speaker Config " + i.ToString() + ": 0x" + stEnumData.SEPreset.speakerConfig.ToString("X"));
                ASpkConfigList.Add(stEnumData);
                stData.SEPreset.index += 1;
                i += 1;
            }
            Marshal.FreeHGlobal(aParamData.paramData);
            return true;
        }

        /// <summary>
        /// Speaker EQ entries for one configuration, collected with the rising SEPreset.index loop.
        /// Unlike GetPresetList, the result is true only when at least one entry was found.
        /// </summary>
        public bool GetSpeakerEQList(MalcolmControlID AID, uint ASpeakerConfig, List<_stEnumSpeakerEnhancementPresetV2> ASpeakerEQList)
        {
            ASpeakerEQList.Clear();
            if (!bIsInitialized)
                return false;
            _stParam stParamID = NewParamID(AID);
            _stEnumSpeakerEnhancementPresetV2 stData = new _stEnumSpeakerEnhancementPresetV2();
            // SEPreset gets a fresh structure before its fields are set, so every other field of
            // the request starts at its default.
            stData.SEPreset = new _stSpeakerEnhancementPreset();            
            stData.SEPreset.index = 0;
            stData.SEPreset.speakerConfig = ASpeakerConfig;
            _PARAM_DATA aParamData = new _PARAM_DATA();
            aParamData.paramData = Marshal.AllocHGlobal(Marshal.SizeOf<_stEnumSpeakerEnhancementPresetV2>(stData));
            aParamData.paramSize = (uint)Marshal.SizeOf<_stEnumSpeakerEnhancementPresetV2>(stData);

            uint i = 0;
            while (true)
            {
                _stEnumSpeakerEnhancementPresetV2 stEnumData = new _stEnumSpeakerEnhancementPresetV2();
                Marshal.StructureToPtr(stData, aParamData.paramData, false);
                if (!GetParamValueEx(stParamID, ref aParamData))
                    break;

                stEnumData = (_stEnumSpeakerEnhancementPresetV2)Marshal.PtrToStructure(aParamData.paramData, typeof(_stEnumSpeakerEnhancementPresetV2));
                Util.PrintDebug("Speaker EQ " + i.ToString() + ": " + stEnumData.presetId +
                    " / " + Util.ConvertToString(stEnumData.displayName) +
                    " / " + Util.ConvertToString(stEnumData.imageFile));
                ASpeakerEQList.Add(stEnumData);
                stData.SEPreset.index += 1;
                i += 1;
            }
            Marshal.FreeHGlobal(aParamData.paramData);
            Util.PrintDebug("Speaker EQ Total: " + ASpeakerEQList.Count);
            return (ASpeakerEQList.Count > 0);
        }

        /// <summary>
        /// Reads the selected speaker EQ index for a configuration. ASpeakerEQIndex is written only
        /// on success, so a failed read leaves the caller's previous value.
        /// </summary>
        public bool GetCurrentSpeakerEQ(MalcolmControlID AID, uint ASpeakerConfig, ref uint ASpeakerEQIndex)
        {
            if (!bIsInitialized)
                return false;
            
            _stParam stParamID = NewParamID(AID);
            _stSpeakerEnhancementPreset stData = new _stSpeakerEnhancementPreset();
            stData.speakerConfig = ASpeakerConfig;
            _PARAM_DATA aParamData = new _PARAM_DATA();
            aParamData.paramData = Marshal.AllocHGlobal(Marshal.SizeOf<_stSpeakerEnhancementPreset>(stData));
            aParamData.paramSize = (uint)Marshal.SizeOf<_stSpeakerEnhancementPreset>(stData);

            bool bSuccess = false;
            
            Marshal.StructureToPtr(stData, aParamData.paramData, false);
            if (GetParamValueEx(stParamID, ref aParamData))
            {   
                _stSpeakerEnhancementPreset stDat = (_stSpeakerEnhancementPreset)Marshal.PtrToStructure(aParamData.paramData, typeof(_stSpeakerEnhancementPreset));
                ASpeakerEQIndex = stDat.index;
                Util.PrintDebug("Current Speaker EQ Index: " + stDat.index);
                bSuccess = true;
            }
            else
            {
                Util.PrintDebug("Fail to get current Speaker EQ Index");
            }
            Marshal.FreeHGlobal(aParamData.paramData);
            return bSuccess;
        }

        /// <summary>
        /// Writes the speaker EQ index for a configuration in one extended set; the buffer is freed
        /// whatever the result.
        /// </summary>
        public bool SetCurrentSpeakerEQ(MalcolmControlID AID, uint ASpeakerConfig, uint ASpeakerEQIndex)
        {
            if (!bIsInitialized)
                return false;

            _stParam stParamID = NewParamID(AID);
            _stSpeakerEnhancementPreset stData = new _stSpeakerEnhancementPreset();
            stData.speakerConfig = ASpeakerConfig;
            stData.index = ASpeakerEQIndex;

            _PARAM_DATA aParamData = new _PARAM_DATA();
            aParamData.paramData = Marshal.AllocHGlobal(Marshal.SizeOf<_stSpeakerEnhancementPreset>(stData));
            aParamData.paramSize = (uint)Marshal.SizeOf<_stSpeakerEnhancementPreset>(stData);
            Marshal.StructureToPtr(stData, aParamData.paramData, false);

            Util.PrintDebug("Set Current Speaker EQ: " + stData.index + " / " + stData.speakerConfig);

            bool result = SetParamValueEx(stParamID, ref aParamData);

            Marshal.FreeHGlobal(aParamData.paramData);
            return result;
        }

        /// <summary>
        /// VIP input sources by rising index; true only if at least one source was returned. Each
        /// entry's deviceId is turned into a string only for the log.
        /// </summary>
        public bool GetVIPSourceList(MalcolmControlID AID, List<stVIPInputSourceInfo> AVIPSourceList)
        {
            AVIPSourceList.Clear();
            if (!bIsInitialized)
                return false;

            _stParam stParamID = NewParamID(AID);
            stVIPInputSourceInfo stData = new stVIPInputSourceInfo();
            stData.index = 0;

            _PARAM_DATA aParamData = new _PARAM_DATA();
            aParamData.paramData = Marshal.AllocHGlobal(Marshal.SizeOf<stVIPInputSourceInfo>(stData));
            aParamData.paramSize = (uint)Marshal.SizeOf<stVIPInputSourceInfo>(stData);

            Util.PrintDebug("Enum VIP Input Source");

            uint i = 0;
            while (true)
            {
                stVIPInputSourceInfo stEnumData = new stVIPInputSourceInfo();
                Marshal.StructureToPtr(stData, aParamData.paramData, false);
                if (!GetParamValueEx(stParamID, ref aParamData))
                    break;

                stEnumData = (stVIPInputSourceInfo)Marshal.PtrToStructure(aParamData.paramData, typeof(stVIPInputSourceInfo));
                Util.PrintDebug("VIP Input Source " + i.ToString() + ": " + new string(stEnumData.deviceId));
                AVIPSourceList.Add(stEnumData);
                stData.index += 1;
                i += 1;
            }
            Marshal.FreeHGlobal(aParamData.paramData);
            return (AVIPSourceList.Count > 0);
        }

        /// <summary>
        /// Jack configurations by rising index; returns true whenever initialized, even with no
        /// entries.
        /// </summary>
        public bool GetJackDeviceConfigList(MalcolmControlID AID, List<stEnumDeviceConfigurationData> ADeviceConfigList)
        {
            ADeviceConfigList.Clear();
            if (!bIsInitialized)
                return false;
            _stParam stParamID = NewParamID(AID);
            stEnumDeviceConfigurationData stData = new stEnumDeviceConfigurationData();
            stData.index = 0;

            _PARAM_DATA aParamData = new _PARAM_DATA();
            aParamData.paramData = Marshal.AllocHGlobal(Marshal.SizeOf<stEnumDeviceConfigurationData>(stData));
            aParamData.paramSize = (uint)Marshal.SizeOf<stEnumDeviceConfigurationData>(stData);

            uint i = 0;
            while (true)
            {
                stEnumDeviceConfigurationData stEnumData = new stEnumDeviceConfigurationData();
                Marshal.StructureToPtr(stData, aParamData.paramData, false);
                if (!GetParamValueEx(stParamID, ref aParamData))
                    break;

                stEnumData = (stEnumDeviceConfigurationData)Marshal.PtrToStructure(aParamData.paramData, typeof(stEnumDeviceConfigurationData));
                Util.PrintDebug("Jack Device Config: 0x" + stEnumData.jackUsageConfig.ToString("X"));
                ADeviceConfigList.Add(stEnumData);
                stData.index += 1;
                i += 1;
            }
            Marshal.FreeHGlobal(aParamData.paramData);
            return true;
        }

        /// <summary>
        /// Public entry that fills the caller's list from the cached multiplex outputs. With
        /// AForceUpdateCache false, only the first call queries the device and later calls copy the
        /// cache. The caller's list is emptied even when false is returned.
        /// </summary>
        public bool GetMultiplexOutputsList(MalcolmControlID AID, List<_stEnumMultiplexOutputsItemsData> AMultiOutputsList, bool AForceUpdateCache)
        {
            AMultiOutputsList.Clear();
            if (InitializeMultiplexOutputsList(AID, AForceUpdateCache))
            {
                // AddRange copies the entries into the caller's list, so the cache list itself is
                // never handed out.
                AMultiOutputsList.AddRange(EnumMultiOutputsList);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Always refreshes the cache from the device, then scans it for an item whose dwItem
        /// equals the requested enum value.
        /// </summary>
        public bool HasMultiplexOutputs(MalcolmControlID AID, etMultiplexOutputs AMultiplexOutputs)
        {
            if (InitializeMultiplexOutputsList(AID, true))
            {
                // Linear scan over the freshly filled cache; the first match returns true, and an
                // empty cache gives false.
                for (int i = 0; i < EnumMultiOutputsList.Count; ++i)
                {
                    if (EnumMultiOutputsList[i].dwItem == (uint)AMultiplexOutputs)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Creates the cache on first use and forces a fill then, whatever the caller asked. A
        /// refresh that fails returns false after the private overload has already cleared the
        /// cache, so later non-forced reads see an empty list.
        /// </summary>
        private bool InitializeMultiplexOutputsList(MalcolmControlID AID, bool AForceUpdateCache)
        {
            if (EnumMultiOutputsList == null)
            {
                EnumMultiOutputsList = new List<_stEnumMultiplexOutputsItemsData>();
                AForceUpdateCache = true;
            }
            // Short-circuit order matters: the device is queried only when a refresh is forced.
            if ((AForceUpdateCache) &&
                (!GetMultiplexOutputsList(AID, EnumMultiOutputsList)))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Fills the given list, which is the cache when called from
        /// InitializeMultiplexOutputsList, by rising index. Returns false only when uninitialized.
        /// </summary>
        private bool GetMultiplexOutputsList(MalcolmControlID AID, List<_stEnumMultiplexOutputsItemsData> AMultiOutputsList)
        {
            AMultiOutputsList.Clear();
            if (!bIsInitialized)
                return false;
            _stParam stParamID = NewParamID(AID);
            _stEnumMultiplexOutputsItemsData stData = new _stEnumMultiplexOutputsItemsData();
            stData.index = 0;

            _PARAM_DATA aParamData = new _PARAM_DATA();
            aParamData.paramData = Marshal.AllocHGlobal(Marshal.SizeOf<_stEnumMultiplexOutputsItemsData>(stData));
            aParamData.paramSize = (uint)Marshal.SizeOf<_stEnumMultiplexOutputsItemsData>(stData);

            uint i = 0;
            while (true)
            {
                _stEnumMultiplexOutputsItemsData stEnumData = new _stEnumMultiplexOutputsItemsData();
                Marshal.StructureToPtr(stData, aParamData.paramData, false);
                if (!GetParamValueEx(stParamID, ref aParamData))
                    break;

                stEnumData = (_stEnumMultiplexOutputsItemsData)Marshal.PtrToStructure(aParamData.paramData, typeof(_stEnumMultiplexOutputsItemsData));
                Util.PrintDebug("Enum Multiplex Outputs " + i.ToString() + ": " + stEnumData.dwItem.ToString());
                AMultiOutputsList.Add(stEnumData);
                stData.index += 1;
                i += 1;
            }
            Marshal.FreeHGlobal(aParamData.paramData);
            return true;
        }

        /// <summary>
        /// Multiplex inputs by rising index; not cached, and true whenever initialized.
        /// </summary>
        public bool GetMultiplexInputsList(MalcolmControlID AID, List<_stEnumMultiplexInputItemsData> AMultiInputsList)
        {
            AMultiInputsList.Clear();
            if (!bIsInitialized)
                return false;
            _stParam stParamID = NewParamID(AID);
            _stEnumMultiplexInputItemsData stData = new _stEnumMultiplexInputItemsData();
            stData.index = 0;

            _PARAM_DATA aParamData = new _PARAM_DATA();
            aParamData.paramData = Marshal.AllocHGlobal(Marshal.SizeOf<_stEnumMultiplexInputItemsData>(stData));
            aParamData.paramSize = (uint)Marshal.SizeOf<_stEnumMultiplexInputItemsData>(stData);

            uint i = 0;
            while (true)
            {
                _stEnumMultiplexInputItemsData stEnumData = new _stEnumMultiplexInputItemsData();
                Marshal.StructureToPtr(stData, aParamData.paramData, false);
                if (!GetParamValueEx(stParamID, ref aParamData))
                    break;

                stEnumData = (_stEnumMultiplexInputItemsData)Marshal.PtrToStructure(aParamData.paramData, typeof(_stEnumMultiplexInputItemsData));
                Util.PrintDebug("Enum Multiplex Inputs " + i.ToString() + ": " + stEnumData.dwItem.ToString());
                AMultiInputsList.Add(stEnumData);
                stData.index += 1;
                i += 1;
            }
            Marshal.FreeHGlobal(aParamData.paramData);
            return true;
        }

        /// <summary>
        /// Direct-monitor input sources by rising index; names and device IDs are converted only
        /// for logging.
        /// </summary>
        public bool GetDirectMonitorInputSourceList(MalcolmControlID AID, List<_stDirectMonitorInputSourceInfo> ADirectMonitorList)
        {
            ADirectMonitorList.Clear();
            if (!bIsInitialized)
                return false;
            _stParam stParamID = NewParamID(AID);
            _stDirectMonitorInputSourceInfo stData = new _stDirectMonitorInputSourceInfo();
            stData.index = 0;

            _PARAM_DATA aParamData = new _PARAM_DATA();
            aParamData.paramData = Marshal.AllocHGlobal(Marshal.SizeOf<_stDirectMonitorInputSourceInfo>(stData));
            aParamData.paramSize = (uint)Marshal.SizeOf<_stDirectMonitorInputSourceInfo>(stData);
            
            uint i = 0;
            while (true)
            {
                _stDirectMonitorInputSourceInfo stEnumData = new _stDirectMonitorInputSourceInfo();
                Marshal.StructureToPtr(stData, aParamData.paramData, false);
                if (!GetParamValueEx(stParamID, ref aParamData))
                    break;

                stEnumData = (_stDirectMonitorInputSourceInfo)Marshal.PtrToStructure(aParamData.paramData, typeof(_stDirectMonitorInputSourceInfo));
                Util.PrintDebug("Enum Direct Monitor Input Source " + i.ToString() + ": " + stEnumData.source.ToString() + " / " + 
                    Util.ConvertToString(stEnumData.DeviceName) + " / " + 
                    Util.ConvertToString(stEnumData.deviceId));
                ADirectMonitorList.Add(stEnumData);
                stData.index += 1;
                i += 1;
            }
            Marshal.FreeHGlobal(aParamData.paramData);
            return true;
        }

        /// <summary>
        /// Associated devices by rising index; true only when at least one was found.
        /// </summary>
        public bool GetAssociatedDeviceList(MalcolmControlID AID, List<_stAssociatedDeviceInfo> AAssociatedDeviceList)
        {
            AAssociatedDeviceList.Clear();
            if (!bIsInitialized)
                return false;
            _stParam stParamID = NewParamID(AID);
            _stAssociatedDeviceInfo stData = new _stAssociatedDeviceInfo();
            stData.index = 0;

            _PARAM_DATA aParamData = new _PARAM_DATA();
            aParamData.paramData = Marshal.AllocHGlobal(Marshal.SizeOf<_stAssociatedDeviceInfo>(stData));
            aParamData.paramSize = (uint)Marshal.SizeOf<_stAssociatedDeviceInfo>(stData);

            uint i = 0;
            while (true)
            {
                _stAssociatedDeviceInfo stEnumData = new _stAssociatedDeviceInfo();
                Marshal.StructureToPtr(stData, aParamData.paramData, false);
                if (!GetParamValueEx(stParamID, ref aParamData))
                    break;

                stEnumData = (_stAssociatedDeviceInfo)Marshal.PtrToStructure(aParamData.paramData, typeof(_stAssociatedDeviceInfo));
                Util.PrintDebug("Enum Associated Device Info " + i.ToString() + ": " +
                    Util.ConvertToString(stEnumData.DeviceName) + " / " +
                    Util.ConvertToString(stEnumData.deviceId));
                AAssociatedDeviceList.Add(stEnumData);
                stData.index += 1;
                i += 1;
            }
            Marshal.FreeHGlobal(aParamData.paramData);
            return (AAssociatedDeviceList.Count > 0);
        }

        /// <summary>
        /// Microphone configuration sources by rising index; true only when at least one was found.
        /// </summary>
        public bool GetMicrophoneConfigSourceList(MalcolmControlID AID, List<_stMicrophoneConfigSourceInfo> AMicrophoneConfigSrcList)
        {
            AMicrophoneConfigSrcList.Clear();
            if (!bIsInitialized)
                return false;

            _stParam stParamID = NewParamID(AID);
            _stMicrophoneConfigSourceInfo stData = new _stMicrophoneConfigSourceInfo();
            stData.index = 0;

            _PARAM_DATA aParamData = new _PARAM_DATA();
            aParamData.paramData = Marshal.AllocHGlobal(Marshal.SizeOf<_stMicrophoneConfigSourceInfo>(stData));
            aParamData.paramSize = (uint)Marshal.SizeOf<_stMicrophoneConfigSourceInfo>(stData);

            uint i = 0;
            while (true)
            {
                _stMicrophoneConfigSourceInfo stEnumData = new _stMicrophoneConfigSourceInfo();
                Marshal.StructureToPtr(stData, aParamData.paramData, false);
                if (!GetParamValueEx(stParamID, ref aParamData))
                    break;

                stEnumData = (_stMicrophoneConfigSourceInfo)Marshal.PtrToStructure(aParamData.paramData, typeof(_stMicrophoneConfigSourceInfo));
                Util.PrintDebug("Enum Microphone Config Source: " + i.ToString() + ": " + stEnumData.source);
                AMicrophoneConfigSrcList.Add(stEnumData);
                stData.index += 1;
                i += 1;
            }
            Marshal.FreeHGlobal(aParamData.paramData);
            return (AMicrophoneConfigSrcList.Count > 0);
        }

        /// <summary>
        /// Asks which microphone types a source supports. The source is written as the request, and
        /// the returned type bitmask is copied out only on success, so ATypeBitmask stays untouched
        /// otherwise.
        /// </summary>
        public bool GetMicrophoneConfigTypeBitmask(MalcolmControlID AID, _etMicrophoneConfigSource ASourceID, ref uint ATypeBitmask)
        {
            if (!bIsInitialized)
                return false;


            bool bSuccess = false;
            _stParam stParamID = NewParamID(AID);
            _stMicrophoneConfigTypeInfo stData = new _stMicrophoneConfigTypeInfo();
            stData.source = ASourceID;

            _PARAM_DATA aParamData = new _PARAM_DATA();
            aParamData.paramData = Marshal.AllocHGlobal(Marshal.SizeOf<_stMicrophoneConfigTypeInfo>(stData));
            aParamData.paramSize = (uint)Marshal.SizeOf<_stMicrophoneConfigTypeInfo>(stData);

            Marshal.StructureToPtr(stData, aParamData.paramData, false);
            if (GetParamValueEx(stParamID, ref aParamData))
            {
                _stMicrophoneConfigTypeInfo stEnumData = new _stMicrophoneConfigTypeInfo();
                stEnumData = (_stMicrophoneConfigTypeInfo)Marshal.PtrToStructure(aParamData.paramData, typeof(_stMicrophoneConfigTypeInfo));
                ATypeBitmask = stEnumData.type;
                Util.PrintDebug("Enum Microphone Config Type Bitmask: " + 
                    stEnumData.source + " / " + stEnumData.type);
                bSuccess = true;
            }
            Marshal.FreeHGlobal(aParamData.paramData);
            return bSuccess;
        }

        /// <summary>
        /// The caller's structure is both request and result: it is marshalled into the buffer
        /// before the call and replaced with the device's answer on success, keeping its old
        /// contents on failure.
        /// </summary>
        public bool GetBatteryInfo(MalcolmControlID AID, ref stBatteryInfo ABatteryInfo)
        {
            if (!bIsInitialized)
                return false;
            bool bSuccess = false;
            _stParam stParamID = NewParamID(AID);

            _PARAM_DATA aParamData = new _PARAM_DATA();
            aParamData.paramData = Marshal.AllocHGlobal(Marshal.SizeOf<stBatteryInfo>(ABatteryInfo));
            aParamData.paramSize = (uint)Marshal.SizeOf<stBatteryInfo>(ABatteryInfo);
            
            // Marshalled before the call so any fields the caller preset reach the device with the
            // request.
            Marshal.StructureToPtr(ABatteryInfo, aParamData.paramData, false);
            if (GetParamValueEx(stParamID, ref aParamData))
            {
                ABatteryInfo = (stBatteryInfo)Marshal.PtrToStructure(aParamData.paramData, typeof(stBatteryInfo));
                Util.PrintDebug("Battery Info: Max Level " + ABatteryInfo.MaxLevel.ToString() + 
                    " / Min Level " + ABatteryInfo.MinLevel.ToString() + 
                    " / Step Size " + ABatteryInfo.StepSize.ToString());
                bSuccess = true;
            }
            Marshal.FreeHGlobal(aParamData.paramData);
            return bSuccess;
        }

        /// <summary>
        /// On success, copies only ProfileEfx and bIsValid back into the caller's structure. The
        /// return value is true whenever the object is initialized, so whether the read worked has
        /// to be judged from the returned fields.
        /// </summary>
        public bool GetProfileEfxParamData(MalcolmControlID AID, ref stProfileEfxParamData AProfileData)
        {
            if (!bIsInitialized)
                return false;
            
            _stParam stParamID = NewParamID(AID);

            _PARAM_DATA aParamData = new _PARAM_DATA();
            aParamData.paramData = Marshal.AllocHGlobal(Marshal.SizeOf<stProfileEfxParamData>(AProfileData));
            aParamData.paramSize = (uint)Marshal.SizeOf<stProfileEfxParamData>(AProfileData);

            Marshal.StructureToPtr(AProfileData, aParamData.paramData, false);

            if (GetParamValueEx(stParamID, ref aParamData))
            {
                stProfileEfxParamData a = (stProfileEfxParamData)Marshal.PtrToStructure(aParamData.paramData, typeof(stProfileEfxParamData));
                Util.PrintDebug("Profile Efx: " + a.ProfileEfx.ToString() + " Valid: " + a.bIsValid.ToString());
                AProfileData.ProfileEfx = a.ProfileEfx;
                AProfileData.bIsValid = a.bIsValid;
            }
            Marshal.FreeHGlobal(aParamData.paramData);
            return true;
        }

        /// <summary>
        /// IsAutoSave is cleared before the structure is sent as the request. On success the whole
        /// structure is replaced by the device's answer; on failure it keeps the cleared flag and
        /// false is returned.
        /// </summary>
        public bool GetProfileInfo(MalcolmControlID AID, ref stProfileInfo AProfileInfo)
        {
            if (!bIsInitialized)
                return false;
            bool bSuccess = false;
            AProfileInfo.IsAutoSave = false;
            _stParam stParamID = NewParamID(AID);

            _PARAM_DATA aParamData = new _PARAM_DATA();
            aParamData.paramData = Marshal.AllocHGlobal(Marshal.SizeOf<stProfileInfo>(AProfileInfo));
            aParamData.paramSize = (uint)Marshal.SizeOf<stProfileInfo>(AProfileInfo);

            Marshal.StructureToPtr(AProfileInfo, aParamData.paramData, false);
            if (GetParamValueEx(stParamID, ref aParamData))
            {
                AProfileInfo = (stProfileInfo)Marshal.PtrToStructure(aParamData.paramData, typeof(stProfileInfo));
                Util.PrintDebug("Profile Info: Index " + AProfileInfo.ProfileIndex.ToString() + 
                    " / MainID " + AProfileInfo.ProfileMainID.ToString() + " / SubID " + AProfileInfo.ProfileSubID.ToString() + 
                    " / IsDefault " + AProfileInfo.IsDefault.ToString() + 
                    " / IsCustomizable " + AProfileInfo.IsCustomizable.ToString() + 
                    " / IsAutoSave " + AProfileInfo.IsAutoSave.ToString()
                    );
                bSuccess = true;
            }

            Marshal.FreeHGlobal(aParamData.paramData);
            return bSuccess;
        }

        /// <summary>
        /// Builds the parameter directly as efxEffectsProfile with eProfileInfo in the current
        /// context instead of going through NewParamID; it is the same pair that the ProfileInfo
        /// control ID maps to.
        /// </summary>
        public bool SetProfileInfo(ref stProfileInfo AProfileInfo)
        {
            if (!bIsInitialized)
                return false;

            _stParam stParamID = new _stParam();
            stParamID.contextId = CurrentContext;
            stParamID.featureId = _etFeature.efxEffectsProfile;
            stParamID.paramId.paramIdEffectsProfile = _etParamEffectsProfile.eProfileInfo;

            _PARAM_DATA aParamData = new _PARAM_DATA();
            aParamData.paramData = Marshal.AllocHGlobal(Marshal.SizeOf<stProfileInfo>(AProfileInfo));
            Marshal.StructureToPtr(AProfileInfo, aParamData.paramData, false);
            aParamData.paramSize = (uint)Marshal.SizeOf<stProfileInfo>(AProfileInfo);

            bool result = SetParamValueEx(stParamID, ref aParamData);

            Marshal.FreeHGlobal(aParamData.paramData);
            return result;
        }

        /// <summary>
        /// Same direct construction with eProfileName; the name structure is sent as it is.
        /// </summary>
        public bool SetProfileName(ref stProfileName AProfileName)
        {
            if (!bIsInitialized)
                return false;

            _stParam stParamID = new _stParam();
            stParamID.contextId = CurrentContext;
            stParamID.featureId = _etFeature.efxEffectsProfile;
            stParamID.paramId.paramIdEffectsProfile = _etParamEffectsProfile.eProfileName;

            _PARAM_DATA aParamData = new _PARAM_DATA();
            aParamData.paramData = Marshal.AllocHGlobal(Marshal.SizeOf<stProfileName>(AProfileName));
            Marshal.StructureToPtr(AProfileName, aParamData.paramData, false);
            aParamData.paramSize = (uint)Marshal.SizeOf<stProfileName>(AProfileName);

            bool result = SetParamValueEx(stParamID, ref aParamData);

            Marshal.FreeHGlobal(aParamData.paramData);
            return result;
        }

        /// <summary>
        /// Reads the active profile index and dirty flag; the structure is both request and result
        /// and is replaced only on success.
        /// </summary>
        public bool GetActiveProfile(MalcolmControlID AID, ref stActiveProfile AActiveProfile)
        {
            if (!bIsInitialized)
                return false;

            bool bSuccess = false;
            _stParam stParamID = NewParamID(AID);

            _PARAM_DATA aParamData = new _PARAM_DATA();
            aParamData.paramData = Marshal.AllocHGlobal(Marshal.SizeOf<stActiveProfile>(AActiveProfile));
            aParamData.paramSize = (uint)Marshal.SizeOf<stActiveProfile>(AActiveProfile);

            Marshal.StructureToPtr(AActiveProfile, aParamData.paramData, false);
            if (GetParamValueEx(stParamID, ref aParamData))
            {
                AActiveProfile = (stActiveProfile)Marshal.PtrToStructure(aParamData.paramData, typeof(stActiveProfile));
                Util.PrintDebug("Profile Active Index: " + AActiveProfile.ProfileIndex.ToString() +
                    " / IsDirty " + AActiveProfile.IsDirty.ToString());
                bSuccess = true;
            }

            Marshal.FreeHGlobal(aParamData.paramData);
            return bSuccess;
        }

        /// <summary>
        /// Sends the copy request under eProfileCopy in the current context, passing the caller's
        /// structure unchanged.
        /// </summary>
        public bool CopyProfile(ref stCopyProfile AProfileInfo)
        {
            if (!bIsInitialized)
                return false;

            _stParam stParamID = new _stParam();
            stParamID.contextId = CurrentContext;
            stParamID.featureId = _etFeature.efxEffectsProfile;
            stParamID.paramId.paramIdEffectsProfile = _etParamEffectsProfile.eProfileCopy;

            _PARAM_DATA aParamData = new _PARAM_DATA();
            aParamData.paramData = Marshal.AllocHGlobal(Marshal.SizeOf<stCopyProfile>(AProfileInfo));
            Marshal.StructureToPtr(AProfileInfo, aParamData.paramData, false);
            aParamData.paramSize = (uint)Marshal.SizeOf<stCopyProfile>(AProfileInfo);

            bool result = SetParamValueEx(stParamID, ref aParamData);

            Marshal.FreeHGlobal(aParamData.paramData);
            return result;
        }

        /// <summary>
        /// Same pattern as CopyProfile, under eProfileSwap.
        /// </summary>
        public bool SwapProfile(ref stSwapProfile AProfileInfo)
        {
            if (!bIsInitialized)
                return false;

            _stParam stParamID = new _stParam();
            stParamID.contextId = CurrentContext;
            stParamID.featureId = _etFeature.efxEffectsProfile;
            stParamID.paramId.paramIdEffectsProfile = _etParamEffectsProfile.eProfileSwap;

            _PARAM_DATA aParamData = new _PARAM_DATA();
            aParamData.paramData = Marshal.AllocHGlobal(Marshal.SizeOf<stSwapProfile>(AProfileInfo));
            Marshal.StructureToPtr(AProfileInfo, aParamData.paramData, false);
            aParamData.paramSize = (uint)Marshal.SizeOf<stSwapProfile>(AProfileInfo);

            bool result = SetParamValueEx(stParamID, ref aParamData);

            Marshal.FreeHGlobal(aParamData.paramData);
            return result;
        }

        /// <summary>
        /// Reads the effect settings of one profile. The device returns a count and a pointer to an
        /// array, which is walked entry by entry and then released with CoTaskMemFree. The result
        /// is true whenever initialized, even if the read failed and the list is empty.
        /// </summary>
        public bool GetProfileEffectList(MalcolmControlID AID, uint AProfileIndex, List<stEffectsParamDetail> AEffectParamList)
        {
            AEffectParamList.Clear();
            if (!bIsInitialized)
                return false;

            // request param
            stProfileEffectsDetail data = new stProfileEffectsDetail();
            // ProfileIndex is the only request field; it is written into the buffer before the
            // call.
            data.ProfileIndex = AProfileIndex;
            _stParam stParamID = NewParamID(AID);

            _PARAM_DATA aParamData = new _PARAM_DATA();
            aParamData.paramData = Marshal.AllocHGlobal(Marshal.SizeOf<stProfileEffectsDetail>(data));
            aParamData.paramSize = (uint)Marshal.SizeOf<stProfileEffectsDetail>(data);

            // fill it with index to be refreshed
            Marshal.StructureToPtr(data, aParamData.paramData, false);
            if (GetParamValueEx(stParamID, ref aParamData))
            {                
                data = (stProfileEffectsDetail)Marshal.PtrToStructure(aParamData.paramData, typeof(stProfileEffectsDetail));

                uint bCount = data.NumEffectsParam;
                Util.PrintDebug("Profile Detail: Num Effects " + data.NumEffectsParam);
                IntPtr ap = data.EffectsParamDetail;
                // int i is compared with uint bCount by widening both to long, so the comparison
                // does not wrap for large counts.
                for (int i = 0; i < bCount; ++i)
                {                    
                    stEffectsParamDetail d = new stEffectsParamDetail();
                    // PtrToStructure copies each entry into a managed structure, so the list holds
                    // no pointer into the returned array.
                    d = (stEffectsParamDetail)Marshal.PtrToStructure(ap, typeof(stEffectsParamDetail));

                    Util.PrintDebug("Profile Detail: Effects " + i.ToString() + " / " +
                        "ID 0x" + d.ProfileEffectID.ToString("X") + " / " + 
                        "ParamID 0x" + d.ProfileEffectParamID.ToString("X") + " / " +
                        "Value " + Util.ConvertToStringX(d.ParamValue) + " / " +
                        "Type " + d.ParamType);

                    AEffectParamList.Add(d);
                    // Steps the pointer by one element size: with three entries of size S, the
                    // reads start at offsets 0, S and 2S from EffectsParamDetail.
                    ap = (IntPtr)((long)ap + Marshal.SizeOf<stEffectsParamDetail>(d));
                }
                // Released only after every entry has been copied out; the freed pointer is the
                // start address kept in data, not the advanced ap.
                CoTaskMemFree(data.EffectsParamDetail);
            }
            Marshal.FreeHGlobal(aParamData.paramData);
            return true;
        }

        /// <summary>
        /// Same as GetProfileEffectList, with dwGenreBitwiseMask added to the request and no
        /// per-entry logging.
        /// </summary>
        public bool GetProfileEffectListEx(MalcolmControlID AID, uint AProfileIndex, uint AGenreBitwiseMask, List<stEffectsParamDetail> AEffectParamList)
        {
            AEffectParamList.Clear();
            if (!bIsInitialized)
                return false;

            // request param
            stProfileEffectsDetailEx data = new stProfileEffectsDetailEx();
            data.ProfileIndex = AProfileIndex;
            data.dwGenreBitwiseMask = AGenreBitwiseMask;
            _stParam stParamID = NewParamID(AID);

            _PARAM_DATA aParamData = new _PARAM_DATA();
            aParamData.paramData = Marshal.AllocHGlobal(Marshal.SizeOf<stProfileEffectsDetailEx>(data));
            aParamData.paramSize = (uint)Marshal.SizeOf<stProfileEffectsDetailEx>(data);

            // fill it with index to be refreshed
            Marshal.StructureToPtr(data, aParamData.paramData, false);
            if (GetParamValueEx(stParamID, ref aParamData))
            {
                data = (stProfileEffectsDetailEx)Marshal.PtrToStructure(aParamData.paramData, typeof(stProfileEffectsDetailEx));

                uint bCount = data.NumEffectsParam;
                Util.PrintDebug("Profile DetailEx: Num Effects " + data.NumEffectsParam);
                IntPtr ap = data.EffectsParamDetail;
                for (int i = 0; i < bCount; ++i)
                {
                    stEffectsParamDetail d = new stEffectsParamDetail();
                    d = (stEffectsParamDetail)Marshal.PtrToStructure(ap, typeof(stEffectsParamDetail));
                    AEffectParamList.Add(d);
                    ap = (IntPtr)((long)ap + Marshal.SizeOf<stEffectsParamDetail>(d));
                }
                CoTaskMemFree(data.EffectsParamDetail);
            }
            Marshal.FreeHGlobal(aParamData.paramData);
            return true;
        }

        /// <summary>
        /// Reads a profile name using the fixed ProfileName control. The caller's structure is the
        /// request and is replaced on success. Returns true whenever initialized.
        /// </summary>
        public bool GetProfileName(ref stProfileName AProfileName)
        {
            if (!bIsInitialized)
                return false;
            _stParam stParamID = NewParamID(MalcolmControlID.ProfileName);

            _PARAM_DATA aParamData = new _PARAM_DATA();
            aParamData.paramData = Marshal.AllocHGlobal(Marshal.SizeOf<stProfileName>(AProfileName));
            aParamData.paramSize = (uint)Marshal.SizeOf<stProfileName>(AProfileName);

            Marshal.StructureToPtr(AProfileName, aParamData.paramData, false);
            if (GetParamValueEx(stParamID, ref aParamData))
            {
                AProfileName = (stProfileName)Marshal.PtrToStructure(aParamData.paramData, typeof(stProfileName));
                Util.PrintDebug("Profile Name: Index " + AProfileName.dwIndex.ToString() + " / Name " + AProfileName.szName.ToString());
            }
            Marshal.FreeHGlobal(aParamData.paramData);
            return true;
        }

        /// <summary>
        /// Avatar ID for a profile, with the same request-and-result pattern; true whenever
        /// initialized.
        /// </summary>
        public bool GetProfileAvatarID(MalcolmControlID AID, ref stProfileAvatarID AProfileAvatarID)
        {
            if (!bIsInitialized)
                return false;
            _stParam stParamID = NewParamID(AID);

            _PARAM_DATA aParamData = new _PARAM_DATA();
            aParamData.paramData = Marshal.AllocHGlobal(Marshal.SizeOf<stProfileAvatarID>(AProfileAvatarID));
            aParamData.paramSize = (uint)Marshal.SizeOf<stProfileAvatarID>(AProfileAvatarID);

            Marshal.StructureToPtr(AProfileAvatarID, aParamData.paramData, false);
            if (GetParamValueEx(stParamID, ref aParamData))
            {
                AProfileAvatarID = (stProfileAvatarID)Marshal.PtrToStructure(aParamData.paramData, typeof(stProfileAvatarID));
                Util.PrintDebug("Profile Avatar: Index " + AProfileAvatarID.index.ToString() + " / ID " + AProfileAvatarID.AvatarID.ToString());
            }
            Marshal.FreeHGlobal(aParamData.paramData);
            return true;
        }

        /// <summary>
        /// Splits a 32-bit jack configuration word into fields. Bits 0-3 are sequence, 4-7
        /// association, 8-11 misc, 12-15 color, 16-19 connection type, 20-23 default device and
        /// 24-27 the first location part, followed by two-bit fields at 28-29 and 30-31. 0x01014010
        /// gives 0, 1, 0, 4, 1, 0, 1, 0, 0.
        /// </summary>
        private void GetJackPinConfig(UInt32 AJackConfig, ref PinConfig APinConfig)
        {
            // Masking keeps each value within 0-15 (0-3 for the two-bit fields) before it is cast
            // to its enum.
            uint val = AJackConfig & 0x0F;
            try
            {
                APinConfig.Sequence = (PinSequence)val;
            }
            catch
            {
                APinConfig.Sequence = PinSequence.HP;
            }
            val = (AJackConfig >> 4) & 0x0F;
            try
            {
                APinConfig.DefAssociation = (PinAssociation)val;
            }
            catch
            {
                APinConfig.DefAssociation = PinAssociation.Group;
            }
            // Misc is kept as a plain number rather than an enum value.
            APinConfig.Misc = (AJackConfig >> 8) & 0x0F;
            val = (AJackConfig >> 12) & 0x0F;
            APinConfig.Color = (PinColor)val;
            val = (AJackConfig >> 16) & 0x0F;
            APinConfig.ConnType = (PinConnType)val;

            val = (AJackConfig >> 20) & 0x0F;
            APinConfig.DefDevice = (PinDefaultDevice)val;
            val = (AJackConfig >> 24) & 0x0F;
            try
            {
                APinConfig.Location1 = (PinLocation03)val;
            }
            catch
            {
                APinConfig.Location1 = PinLocation03.Front;
            }
            val = (AJackConfig >> 28) & 0x03;
            APinConfig.Location2 = (PinLocation45)val;
            val = (AJackConfig >> 30) & 0x03;
            APinConfig.Connectivity = (PinConnectivity)val;
        }

        /// <summary>
        /// Order sits in the low nibble of the extended word; 0x00000205 gives 5.
        /// </summary>
        private int GetJackPinConfigExOrder(UInt32 APinConfigEx)
        {
            return ((int)APinConfigEx & 0x0F);
        }

        /// <summary>
        /// Bits 8-11 choose the kind of extra information. 0, 1 and 2 map to their types, and any
        /// other value falls back to the headphone-combo type. For 0x00000205 the nibble is 2, a
        /// multi-jack link.
        /// </summary>
        private JackConfigExInfoType GetJackPinConfigExInfoType(UInt32 APinConfigEx)
        {
            switch ((int)(APinConfigEx >> 8) & 0x0F)
            {
                case 0:
                    return JackConfigExInfoType.configExHPComboJackInfo;
                case 1:
                    return JackConfigExInfoType.configExDuplicateJackLocationInfo;
                case 2:
                    return JackConfigExInfoType.configExMultiJackLinkInfo;
                default:
                    return JackConfigExInfoType.configExHPComboJackInfo;
            }
        }

        /// <summary>
        /// Bits 12-15 are read only when the word counts as combo-jack info, which through the
        /// fallback above also covers unknown type nibbles; otherwise the result is 0.
        /// </summary>
        private int GetJackPinConfigExCustomJack(UInt32 APinConfigEx)
        {
            if (GetJackPinConfigExInfoType(APinConfigEx) == JackConfigExInfoType.configExHPComboJackInfo)
                return (int)(APinConfigEx >> 12) & 0x0F;
            else
                return 0;
        }

        /// <summary>
        /// Bits 16-19 are read only for duplicate-location info; other types give 0.
        /// </summary>
        private int GetJackPinConfigExDuplicateLocation(UInt32 APinConfigEx)
        {
            if (GetJackPinConfigExInfoType(APinConfigEx) == JackConfigExInfoType.configExDuplicateJackLocationInfo)
                return (int)(APinConfigEx >> 16) & 0x0F;
            else
                return 0;
        }

        /// <summary>
        /// Empties the caller's list and returns false on both paths; no device query is made.
        /// </summary>
        public bool GetJackInfoList(List<JackStatus> AJackInfoList)
        {
            AJackInfoList.Clear();
            if (!bIsInitialized)
                return false;

            return false;
        }

        /// <summary>
        /// Reads Bluetooth device information with the caller's structure as request and result.
        /// The structure is replaced on success, and the method returns true whenever initialized.
        /// </summary>
        public bool GetBluetoothDeviceInfo(ref stBluetoothDeviceInfo ABluetoothDeviceInfo)
        {
            if (!bIsInitialized)
                return false;

            _stParam stParamID = NewParamID(MalcolmControlID.AdvBluetoothDeviceInfo);

            _PARAM_DATA aParamData = new _PARAM_DATA();
            aParamData.paramData = Marshal.AllocHGlobal(Marshal.SizeOf<stBluetoothDeviceInfo>(ABluetoothDeviceInfo));
            aParamData.paramSize = (uint)Marshal.SizeOf<stBluetoothDeviceInfo>(ABluetoothDeviceInfo);
            Marshal.StructureToPtr(ABluetoothDeviceInfo, aParamData.paramData, false);
            if (GetParamValueEx(stParamID, ref aParamData))
            {
                ABluetoothDeviceInfo = (stBluetoothDeviceInfo)Marshal.PtrToStructure(aParamData.paramData, typeof(stBluetoothDeviceInfo));
                Util.PrintDebug("BluetoothDeviceInfo: VID 0x" + ABluetoothDeviceInfo.VendorID.ToString("X") +
                    "/ PID 0x" + ABluetoothDeviceInfo.ProductID.ToString("X") + 
                    " / BroadcastName " + ABluetoothDeviceInfo.BluetoothBroadcastName.ToString());
            }
            Marshal.FreeHGlobal(aParamData.paramData);

            return true;
        }

        /// <summary>
        /// Same pattern as GetBluetoothDeviceInfo, but the return value reflects whether the read
        /// actually succeeded.
        /// </summary>
        public bool GetFirmwareVersionStringEx(ref stFirmwareVersionStringEx AFirmwareVersionStringEx)
        {
            if (!bIsInitialized)
                return false;
            bool result = false;
            _stParam stParamID = NewParamID(MalcolmControlID.AdvFirmwareVersionStringEx);

            _PARAM_DATA aParamData = new _PARAM_DATA();
            aParamData.paramData = Marshal.AllocHGlobal(Marshal.SizeOf<stFirmwareVersionStringEx>(AFirmwareVersionStringEx));
            aParamData.paramSize = (uint)Marshal.SizeOf<stFirmwareVersionStringEx>(AFirmwareVersionStringEx);
            Marshal.StructureToPtr(AFirmwareVersionStringEx, aParamData.paramData, false);
            if (GetParamValueEx(stParamID, ref aParamData))
            {
                AFirmwareVersionStringEx = (stFirmwareVersionStringEx)Marshal.PtrToStructure(aParamData.paramData, typeof(stFirmwareVersionStringEx));
                result = true;
            }
            Marshal.FreeHGlobal(aParamData.paramData);
            return result;
        }

        /// <summary>
        /// Sends several miscellaneous commands in one call. The commands are copied into an array
        /// and written back to back into one unmanaged block. A stMiscellaneousMultipleCommands
        /// holding the count and the block's pointer is marshalled into a second buffer and sent.
        /// An empty list sends nothing and returns false.
        /// </summary>
        public bool SetMiscellaneousMultipleCommand(ref List<stMiscellaneousSingleCommand> miscellaneousCommandList)
        {
            if (!bIsInitialized)
                return false;

            bool bSent = false;            
            int commandCount = miscellaneousCommandList.Count;
            
            if (commandCount > 0)
            {
                // Only paramType, paramSrcID and flValue are copied, so any other field of a
                // command goes out with its default value.
                stMiscellaneousSingleCommand[] miscellaneousCommand = new stMiscellaneousSingleCommand[commandCount];
                for (int i = 0; i < commandCount; i++)
                {
                    miscellaneousCommand[i] = new stMiscellaneousSingleCommand();
                    miscellaneousCommand[i].paramType = miscellaneousCommandList[i].paramType;
                    miscellaneousCommand[i].paramSrcID = miscellaneousCommandList[i].paramSrcID;
                    miscellaneousCommand[i].flValue = miscellaneousCommandList[i].flValue;
                }

                stMiscellaneousMultipleCommands miscellaneousCommandArrays = new stMiscellaneousMultipleCommands();
                miscellaneousCommandArrays.dwCount = (uint)commandCount;
                // The block holds the element size times the count; three commands of size S
                // occupy offsets 0, S and 2S.
                miscellaneousCommandArrays.ptMiscellaneousSingleCommandArray = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(stMiscellaneousSingleCommand)) * commandCount);
                // p walks the block while the structure keeps the start address needed for the
                // final free.
                IntPtr p = miscellaneousCommandArrays.ptMiscellaneousSingleCommandArray;
                for (int i = 0; i < commandCount; i++)
                {
                    Marshal.StructureToPtr(miscellaneousCommand[i], p, false);                    
                    p = (IntPtr)((long)p + Marshal.SizeOf<stMiscellaneousSingleCommand>(miscellaneousCommand[i]));
                }

                // The parameter is built directly as efxMiscellaneous with
                // eMiscellaneousMultipleCommands, the same pair that
                // AdvMiscellaneousMultipleCommands maps to.
                _stParam stParamID = new _stParam();
                stParamID.contextId = CurrentContext;
                stParamID.featureId = _etFeature.efxMiscellaneous;
                stParamID.paramId.paramIdMiscellaneous = _etParamMiscellaneous.eMiscellaneousMultipleCommands;

                _PARAM_DATA aParamData = new _PARAM_DATA();
                aParamData.paramData = Marshal.AllocHGlobal(Marshal.SizeOf<stMiscellaneousMultipleCommands>(miscellaneousCommandArrays));
                Marshal.StructureToPtr(miscellaneousCommandArrays, aParamData.paramData, false);
                aParamData.paramSize = (uint)Marshal.SizeOf<stMiscellaneousMultipleCommands>(miscellaneousCommandArrays);

                // Both buffers stay allocated until this call returns, because the outer one holds
                // the pointer to the command block.
                bSent = SetParamValueEx(stParamID, ref aParamData);

                // The outer buffer is freed first; the command block, whose address is still in
                // the managed copy of the structure, is freed next.
                Marshal.FreeHGlobal(aParamData.paramData);

                if (miscellaneousCommandArrays.ptMiscellaneousSingleCommandArray != IntPtr.Zero)
                    Marshal.FreeHGlobal(miscellaneousCommandArrays.ptMiscellaneousSingleCommandArray);
            }

            return bSent;
        }

        /// <summary>
        /// Stores a list of commands in a firmware profile slot. The two-level marshalling matches
        /// SetMiscellaneousMultipleCommand, with the slot index added and the request sent under
        /// efxEffectsProfile with eProfileDetail. An empty list sends nothing and returns false.
        /// </summary>
        public bool SaveProfileDetailToFirmware(uint ASlotIndex, ref List<stMiscellaneousSingleCommand> miscellaneousCommandList)
        {
            if (!bIsInitialized)
                return false;

            bool bSent = false;
            int commandCount = miscellaneousCommandList.Count;

            if (commandCount > 0)
            {
                stMiscellaneousSingleCommand[] miscellaneousCommand = new stMiscellaneousSingleCommand[commandCount];
                for (int i = 0; i < commandCount; i++)
                {
                    miscellaneousCommand[i] = new stMiscellaneousSingleCommand();
                    miscellaneousCommand[i].paramType = miscellaneousCommandList[i].paramType;
                    miscellaneousCommand[i].paramSrcID = miscellaneousCommandList[i].paramSrcID;
                    miscellaneousCommand[i].flValue = miscellaneousCommandList[i].flValue;
                }

                stVT1728I2CPassthroughProfileDetails passThrogh = new stVT1728I2CPassthroughProfileDetails();
                passThrogh.dwIndex = ASlotIndex;
                passThrogh.dwCount = (uint)commandCount;
                passThrogh.ptMiscellaneousSingleCommandArray = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(stMiscellaneousSingleCommand)) * commandCount);
                IntPtr p = passThrogh.ptMiscellaneousSingleCommandArray;
                for (int i = 0; i < commandCount; i++)
                {
                    Marshal.StructureToPtr(miscellaneousCommand[i], p, false);
                    p = (IntPtr)((long)p + Marshal.SizeOf<stMiscellaneousSingleCommand>(miscellaneousCommand[i]));
                }

                _stParam stParamID = new _stParam();
                stParamID.contextId = CurrentContext;
                stParamID.featureId = _etFeature.efxEffectsProfile;
                stParamID.paramId.paramIdEffectsProfile = _etParamEffectsProfile.eProfileDetail;

                _PARAM_DATA aParamData = new _PARAM_DATA();
                aParamData.paramData = Marshal.AllocHGlobal(Marshal.SizeOf<stVT1728I2CPassthroughProfileDetails>(passThrogh));
                Marshal.StructureToPtr(passThrogh, aParamData.paramData, false);
                aParamData.paramSize = (uint)Marshal.SizeOf<stVT1728I2CPassthroughProfileDetails>(passThrogh);

                bSent = SetParamValueEx(stParamID, ref aParamData);

                Marshal.FreeHGlobal(aParamData.paramData);

                if (passThrogh.ptMiscellaneousSingleCommandArray != IntPtr.Zero)
                    Marshal.FreeHGlobal(passThrogh.ptMiscellaneousSingleCommandArray);
            }

            return bSent;
        }

        /// <summary>
        /// Genre-aware variant of SaveProfileDetailToFirmware that puts dwGenreBitwiseMask in the
        /// structure and sends eProfileDetailEx as the parameter.
        /// </summary>
        public bool SaveProfileDetailToFirmwareEx(uint ASlotIndex, uint dwGenreBitwiseMask, ref List<stMiscellaneousSingleCommand> miscellaneousCommandList)
        {
            if (!bIsInitialized)
                return false;

            bool bSent = false;
            int commandCount = miscellaneousCommandList.Count;

            if (commandCount > 0)
            {
                stMiscellaneousSingleCommand[] miscellaneousCommand = new stMiscellaneousSingleCommand[commandCount];
                for (int i = 0; i < commandCount; i++)
                {
                    miscellaneousCommand[i] = new stMiscellaneousSingleCommand();
                    miscellaneousCommand[i].paramType = miscellaneousCommandList[i].paramType;
                    miscellaneousCommand[i].paramSrcID = miscellaneousCommandList[i].paramSrcID;
                    miscellaneousCommand[i].flValue = miscellaneousCommandList[i].flValue;
                }

                stVT1728I2CPassthroughProfileDetailsEx passThrogh = new stVT1728I2CPassthroughProfileDetailsEx();
                passThrogh.dwIndex = ASlotIndex;
                passThrogh.dwCount = (uint)commandCount;
                passThrogh.dwGenreBitwiseMask = dwGenreBitwiseMask;
                passThrogh.ptMiscellaneousSingleCommandArray = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(stMiscellaneousSingleCommand)) * commandCount);
                IntPtr p = passThrogh.ptMiscellaneousSingleCommandArray;
                for (int i = 0; i < commandCount; i++)
                {
                    Marshal.StructureToPtr(miscellaneousCommand[i], p, false);
                    p = (IntPtr)((long)p + Marshal.SizeOf<stMiscellaneousSingleCommand>(miscellaneousCommand[i]));
                }

                _stParam stParamID = new _stParam();
                stParamID.contextId = CurrentContext;
                stParamID.featureId = _etFeature.efxEffectsProfile;
                stParamID.paramId.paramIdEffectsProfile = _etParamEffectsProfile.eProfileDetailEx;

                _PARAM_DATA aParamData = new _PARAM_DATA();
                aParamData.paramData = Marshal.AllocHGlobal(Marshal.SizeOf<stVT1728I2CPassthroughProfileDetailsEx>(passThrogh));
                Marshal.StructureToPtr(passThrogh, aParamData.paramData, false);
                aParamData.paramSize = (uint)Marshal.SizeOf<stVT1728I2CPassthroughProfileDetailsEx>(passThrogh);

                bSent = SetParamValueEx(stParamID, ref aParamData);

                Marshal.FreeHGlobal(aParamData.paramData);

                if (passThrogh.ptMiscellaneousSingleCommandArray != IntPtr.Zero)
                    Marshal.FreeHGlobal(passThrogh.ptMiscellaneousSingleCommandArray);
            }

            return bSent;
        }

        #endregion

        /// <summary>
        /// Maps a control ID to a device parameter in the current context. The group is the ID
        /// divided by 100 with integer division, so 205 selects group 2 (AssignParamIDSpkHP) and
        /// 10150 selects group 101 (AssignParamIDMicLineIn). Groups with no case, and IDs their
        /// group method does not know, come back as featureId 0 with paramIdInvalid -1.
        /// </summary>
        private _stParam NewParamID(MalcolmControlID AID)
        {
            _stParam aMalcolmID = new _stParam();            
            aMalcolmID.contextId = CurrentContext;

            // Integer division truncates toward zero, so values from 0 to 99, and negative values
            // down to -99, land in group 0 and take the default branch.
            switch (((int)AID) / 100)
            {
                case 1:
                    AssignParamIDTHXTruStudio(ref aMalcolmID, AID);
                    break;
                case 2:
                    AssignParamIDSpkHP(ref aMalcolmID, AID);
                    break;
                case 3:
                    AssignParamIDSpkCalibrator(ref aMalcolmID, AID);
                    break;
                case 4:
                    AssignParamIDMixer(ref aMalcolmID, AID);
                    break;
                case 101:
                    AssignParamIDMicLineIn(ref aMalcolmID, AID);
                    break;
                case 102:
                    AssignParamIDMicLineIn2(ref aMalcolmID, AID);
                    break;
                case 103:
                    AssignParamIDMicReverb(ref aMalcolmID, AID);
                    break;
                case 5:
                    AssignParamIDEqualizer(ref aMalcolmID, AID);
                    break;
                case 6:
                    AssignParamIDKaraoke(ref aMalcolmID, AID);
                    break;
                case 7:
                    AssignParamIDCinematic(ref aMalcolmID, AID);
                    break;
                case 8:
                    AssignParamIDJackSetup(ref aMalcolmID, AID);
                    break;
                case 9:
                    AssignParamIDAdvance(ref aMalcolmID, AID);
                    break;
                case 11:
                    AssignParamIDEAXReverb(ref aMalcolmID, AID);
                    break;
                case 12:
                    AssignParamIDScoutMode(ref aMalcolmID, AID);
                    break;
                case 13:
                    AssignParamIDHWProfile(ref aMalcolmID, AID);
                    break;
                case 14:
                    AssignParamIDDeviceControlPermission(ref aMalcolmID, AID);
                    break;
                case 15:
                    AssignParamIDXena2Control(ref aMalcolmID, AID);
                    break;
                case 16:
                    AssignParamIDBattery(ref aMalcolmID, AID);
                    break;
                case 17:
                    AssignParamIDDeviceFeature(ref aMalcolmID, AID);
                    break;
                case 18:
                    AssignParamIDCustomEQ(ref aMalcolmID, AID);
                    break;
                default:
                    // The invalid marker is returned rather than thrown; callers still use it for
                    // lookups or send it, and it reaches the cache or the device as featureId 0.
                    aMalcolmID.featureId = 0;
                    aMalcolmID.paramId.paramIdInvalid = (_etParam)(-1);
                    Util.PrintDebug("Malcolm Control ID Not Found - " + AID.ToString());
                    break;
            }
            return aMalcolmID;
        }

        /// <summary>
        /// Maps output-effect controls to features and parameters. Several features share this one
        /// switch, and the surround IDs split across efxCMSS3D, efxSimpleSurround and the
        /// SurroundTypeFeature constant.
        /// </summary>
        private void AssignParamIDTHXTruStudio(ref _stParam AParamID, MalcolmControlID AID)
        {                        
            switch (AID)
            {
                // The master switch here is eEfxMasterControl; the microphone, scout and SBX
                // master switches use other members of the same feature.
                case MalcolmControlID.THXMasterOnOff:
                    {
                        AParamID.featureId = _etFeature.efxEfxMasterControl;
                        AParamID.paramId.paramIdEfxMasterControl = _etParamEfxMasterControl.eEfxMasterControl;
                    }
                    break;

                case MalcolmControlID.THXSurroundEnable:
                    {
                        AParamID.featureId = _etFeature.efxCMSS3D;
                        AParamID.paramId.paramIdCMSS3D = _etParamCMSS3D.eCMSS3DEnable;
                    }
                    break;

                case MalcolmControlID.THXSurroundValue:
                    {
                        AParamID.featureId = _etFeature.efxCMSS3D;
                        AParamID.paramId.paramIdCMSS3D = _etParamCMSS3D.eCMSS3DValue;
                    }
                    break;

                case MalcolmControlID.THXSurroundMode:
                    {
                        AParamID.featureId = _etFeature.efxCMSS3D;
                        AParamID.paramId.paramIdCMSS3D = _etParamCMSS3D.eCMSS3DMode;
                    }
                    break;

                case MalcolmControlID.THXSimpleSurroundEnable:
                    {
                        AParamID.featureId = _etFeature.efxSimpleSurround;
                        AParamID.paramId.paramIdSimpleSurround = _etParamSimpleSurround.eSimpleSurroundEnable;
                    }
                    break;

                case MalcolmControlID.THXSimpleSurroundValue:
                    {
                        AParamID.featureId = _etFeature.efxSimpleSurround;
                        AParamID.paramId.paramIdSimpleSurround = _etParamSimpleSurround.eSimpleSurroundValue;
                    }
                    break;

                case MalcolmControlID.THXSurroundActiveType:
                    {
                        // The surround type uses the SurroundTypeFeature constant as its feature,
                        // and GetUnionParamID has a matching case for it.
                        AParamID.featureId = SurroundTypeFeature;
                        AParamID.paramId.paramIdSurroundType = _etParamSurroundType.eMalcolmActiveSurroundType;
                    }
                    break;
                case MalcolmControlID.THXCrystalEnable:
                    {
                        AParamID.featureId = _etFeature.efxCrystalizer;
                        AParamID.paramId.paramIdCrystalizer = _etParamCrystalizer.eCrystalizerEnable;
                    }
                    break;

                case MalcolmControlID.THXCrystalValue:
                    {
                        AParamID.featureId = _etFeature.efxCrystalizer;
                        AParamID.paramId.paramIdCrystalizer = _etParamCrystalizer.eCrystalizerValue;
                    }
                    break;

                case MalcolmControlID.THXBassEnable:
                    {
                        AParamID.featureId = _etFeature.efxXBassControl;
                        AParamID.paramId.paramIdXBass = _etParamXBass.eXBassControlEnable;
                    }
                    break;

                case MalcolmControlID.THXBassValue:
                    {
                        AParamID.featureId = _etFeature.efxXBassControl;
                        AParamID.paramId.paramIdXBass = _etParamXBass.eXBassControlValue;
                    }
                    break;

                case MalcolmControlID.THXBassFreqValue:
                    {
                        AParamID.featureId = _etFeature.efxXBassControl;
                        AParamID.paramId.paramIdXBass = _etParamXBass.eXBassControlFreq;
                    }
                    break;

                case MalcolmControlID.THXDlgPlusEnable:
                    {
                        AParamID.featureId = _etFeature.efxDialogPlus;
                        AParamID.paramId.paramIdDialogPlus = _etParamDialogPlus.eDialogPlusEnable;
                    }
                    break;

                case MalcolmControlID.THXDlgPlusValue:
                    {
                        AParamID.featureId = _etFeature.efxDialogPlus;
                        AParamID.paramId.paramIdDialogPlus = _etParamDialogPlus.eDialogPlusValue;
                    }
                    break;

                case MalcolmControlID.THXDlgPlusMode:
                    {
                        AParamID.featureId = _etFeature.efxDialogPlus;
                        AParamID.paramId.paramIdDialogPlus = _etParamDialogPlus.eDialogPlusMode;
                    }
                    break;

                case MalcolmControlID.THXSmrtVolEnable:
                    {
                        AParamID.featureId = _etFeature.efxSmartVolume;
                        AParamID.paramId.paramIdSmartVolume = _etParamSmartVolume.eAdaptiveDynamicRangeControlEnable;
                    }
                    break;

                case MalcolmControlID.THXSmrtVolValue:
                    {
                        AParamID.featureId = _etFeature.efxSmartVolume;
                        AParamID.paramId.paramIdSmartVolume = _etParamSmartVolume.eAdaptiveDynamicRangeControlValue;
                    }
                    break;

                // THXSmrtVolMode maps to the release-time parameter and THXSmrtVolPlusMode to the
                // intelligent-time-constant parameter of the same smart-volume feature.
                case MalcolmControlID.THXSmrtVolMode:
                    {
                        AParamID.featureId = _etFeature.efxSmartVolume;
                        AParamID.paramId.paramIdSmartVolume = _etParamSmartVolume.eAdaptiveDynamicRangeControlReleaseTime;
                    }
                    break;

                case MalcolmControlID.THXSmrtVolPlusMode:
                    {
                        AParamID.featureId = _etFeature.efxSmartVolume;
                        AParamID.paramId.paramIdSmartVolume = _etParamSmartVolume.eAdaptiveDynamicRangeControlIntelligentTimeConstant;
                    }
                    break;

                // Uses eCurrentSpeakerEQBandLevels, a different member from the
                // eSECurrentSpeakerEQBandLevel used by SpkEQ and SpkEnhancementPreset.
                case MalcolmControlID.THXSpeakerEQ:
                    {
                        AParamID.featureId = _etFeature.efxSpeakerEnhancement;
                        AParamID.paramId.paramIdSpeakerEnhancement = _etParamSpeakerEnhancement.eCurrentSpeakerEQBandLevels;
                    }
                    break;

                // Unknown IDs in this group become the invalid marker and are logged by name.
                default:
                    {
                        AParamID.featureId = 0;
                        AParamID.paramId.paramIdInvalid = (_etParam)(-1);
                        Util.PrintDebug("Malcolm Control ID Not Found - " + AID.ToString());
                    }
                    break;
            }
        }

        /// <summary>
        /// Speaker and headphone controls, spread over the bass management, processing control,
        /// device control and speaker enhancement features.
        /// </summary>
        private void AssignParamIDSpkHP(ref _stParam AParamID, MalcolmControlID AID)
        {
            switch (AID)
            {
                case MalcolmControlID.SpkSwfMgtEnable:
                    {
                        AParamID.featureId = _etFeature.efxBassManagement;
                        AParamID.paramId.paramIdBassManagement = _etParamBassManagement.eSubWooferManageEnable;
                    }
                    break;

                case MalcolmControlID.SpkSwfMgtFreqValue:
                    {
                        AParamID.featureId = _etFeature.efxBassManagement;
                        AParamID.paramId.paramIdBassManagement = _etParamBassManagement.eSubWooferManageCutOffFrequency;
                    }
                    break;

                case MalcolmControlID.SpkSwfBoostEnable:
                    {
                        AParamID.featureId = _etFeature.efxBassManagement;
                        AParamID.paramId.paramIdBassManagement = _etParamBassManagement.eSubWooferManageBoostEnable;
                    }
                    break;

                case MalcolmControlID.SpkConfig:
                    {
                        AParamID.featureId = _etFeature.efxProcessingControl;
                        AParamID.paramId.paramIdProcessingControl = _etParamProcessingControl.eSpeakerConfig;
                    }
                    break;

                case MalcolmControlID.SpkPhysicalSpkConfig:
                    {
                        AParamID.featureId = _etFeature.efxProcessingControl;
                        AParamID.paramId.paramIdProcessingControl = _etParamProcessingControl.ePhysicalSpeakerConfig;
                    }
                    break;

                case MalcolmControlID.SpkSizeSpkConfig:
                    {
                        AParamID.featureId = _etFeature.efxProcessingControl;
                        AParamID.paramId.paramIdProcessingControl = _etParamProcessingControl.eSpeakerSizeConfig;
                    }
                    break;

                case MalcolmControlID.SpkEnumSpkConfig:
                    {
                        AParamID.featureId = _etFeature.efxProcessingControl;
                        AParamID.paramId.paramIdProcessingControl = _etParamProcessingControl.eEnumSpeakerConfig;
                    }
                    break;

                // SpkEnumMultiplexOutputs selects the enumeration parameter and SpkMultiplexOutput
                // the single-item one, both on the device-control feature.
                case MalcolmControlID.SpkEnumMultiplexOutputs:
                    {
                        AParamID.featureId = _etFeature.efxMalcolmDeviceControl;
                        AParamID.paramId.paramIdMalcolmDeviceControl = _etParamMalcolmDeviceControl.eMalcolmEnumMultiplexOutputsItemsData;
                    }
                    break;

                case MalcolmControlID.SpkMultiplexOutput:
                    {
                        AParamID.featureId = _etFeature.efxMalcolmDeviceControl;
                        AParamID.paramId.paramIdMalcolmDeviceControl = _etParamMalcolmDeviceControl.eMalcolmMultiplexOutputsItemsData;
                    }
                    break;

                case MalcolmControlID.SpkHpLoadSettings:
                    {
                        AParamID.featureId = _etFeature.efxMalcolmDeviceControl;
                        AParamID.paramId.paramIdMalcolmDeviceControl = _etParamMalcolmDeviceControl.eMalcolmManualHpLoadSettingsNow;
                    }
                    break;

                case MalcolmControlID.SpkRetainHpLoadSettings:
                    {
                        AParamID.featureId = _etFeature.efxMalcolmDeviceControl;
                        AParamID.paramId.paramIdMalcolmDeviceControl = _etParamMalcolmDeviceControl.eMalcolmRetainHpCompensationSettings;
                    }
                    break;

                case MalcolmControlID.SpkEnumSpeakerEQ:
                    {
                        AParamID.featureId = _etFeature.efxSpeakerEnhancement;
                        AParamID.paramId.paramIdSpeakerEnhancement = _etParamSpeakerEnhancement.eEnumSpeakerEQ;
                    }
                    break;
                case MalcolmControlID.SpkEnumSpkEnhancementPreset:
                    {
                        AParamID.featureId = _etFeature.efxSpeakerEnhancement;
                        AParamID.paramId.paramIdSpeakerEnhancement = _etParamSpeakerEnhancement.eSpeakerEQEnhancementPreset;
                    }
                    break;

                // SpkEnhancementPreset and SpkEQ map to the same parameter,
                // eSECurrentSpeakerEQBandLevel, so either ID produces an identical _stParam.
                case MalcolmControlID.SpkEnhancementPreset:
                    {
                        AParamID.featureId = _etFeature.efxSpeakerEnhancement;
                        AParamID.paramId.paramIdSpeakerEnhancement = _etParamSpeakerEnhancement.eSECurrentSpeakerEQBandLevel;
                    }
                    break;
                
                case MalcolmControlID.SpkEQ:
                    {
                        AParamID.featureId = _etFeature.efxSpeakerEnhancement;
                        AParamID.paramId.paramIdSpeakerEnhancement = _etParamSpeakerEnhancement.eSECurrentSpeakerEQBandLevel;
                    }
                    break;
                    
                case MalcolmControlID.SpkDirectMode:
                    {
                        AParamID.featureId = _etFeature.efxProcessingControl;
                        AParamID.paramId.paramIdProcessingControl = _etParamProcessingControl.eDirectMode;
                    }
                    break;

                case MalcolmControlID.SpkStereoDirectMode:
                    {
                        AParamID.featureId = _etFeature.efxProcessingControl;
                        AParamID.paramId.paramIdProcessingControl = _etParamProcessingControl.eStereoDirectMode;
                    }
                    break;

                case MalcolmControlID.SpkSPDIFInPassThrough:
                    {
                        AParamID.featureId = _etFeature.efxProcessingControl;
                        AParamID.paramId.paramIdProcessingControl = _etParamProcessingControl.eSpdifInPassThrough;
                    }
                    break;

                case MalcolmControlID.SpkSPDIFOutPassThrough:
                    {
                        AParamID.featureId = _etFeature.efxProcessingControl;
                        AParamID.paramId.paramIdProcessingControl = _etParamProcessingControl.eSpdifOutPassThrough;
                    }
                    break;

                case MalcolmControlID.SpkHighPowerAmplifier:
                    {
                        AParamID.featureId = _etFeature.efxProcessingControl;
                        AParamID.paramId.paramIdProcessingControl = _etParamProcessingControl.eHighPowerAmplifier;
                    }
                    break;

                case MalcolmControlID.SpkHRTFMode:
                    {
                        AParamID.featureId = _etFeature.efxProcessingControl;
                        AParamID.paramId.paramIdProcessingControl = _etParamProcessingControl.eHRTFMode;
                    }
                    break;

                default:
                    {
                        AParamID.featureId = 0;
                        AParamID.paramId.paramIdInvalid = (_etParam)(-1);
                        Util.PrintDebug("Malcolm Control ID Not Found - " + AID.ToString());
                    }
                    break;
            }
        }

        /// <summary>
        /// Per-channel calibration. Every case uses efxSpeakerCalibrator and differs only in the
        /// parameter: levels, inversions and delays per channel, then master volume, mute and
        /// maximum speaker distance.
        /// </summary>
        private void AssignParamIDSpkCalibrator(ref _stParam AParamID, MalcolmControlID AID)
        {                        
            switch (AID)
            {
                case MalcolmControlID.SpkCalibratorCenterEQ:
                    {
                        AParamID.featureId = _etFeature.efxSpeakerCalibrator;
                        AParamID.paramId.paramIdSpeakerCalibrator = _etParamSpeakerCalibrator.eCenterEQ;
                    }
                    break;

                case MalcolmControlID.SpkCalibratorFrontLeftLevel:
                    {
                        AParamID.featureId = _etFeature.efxSpeakerCalibrator;
                        AParamID.paramId.paramIdSpeakerCalibrator = _etParamSpeakerCalibrator.eFrontLeftLevel;
                    }
                    break;

                case MalcolmControlID.SpkCalibratorFrontRightLevel:
                    {
                        AParamID.featureId = _etFeature.efxSpeakerCalibrator;
                        AParamID.paramId.paramIdSpeakerCalibrator = _etParamSpeakerCalibrator.eFrontRightLevel;
                    }
                    break;

                case MalcolmControlID.SpkCalibratorFrontCenterLevel:
                    {
                        AParamID.featureId = _etFeature.efxSpeakerCalibrator;
                        AParamID.paramId.paramIdSpeakerCalibrator = _etParamSpeakerCalibrator.eFrontCenterLevel;
                    }
                    break;

                case MalcolmControlID.SpkCalibratorLFELevel:
                    {
                        AParamID.featureId = _etFeature.efxSpeakerCalibrator;
                        AParamID.paramId.paramIdSpeakerCalibrator = _etParamSpeakerCalibrator.eLFE_Level;
                    }
                    break;

                case MalcolmControlID.SpkCalibratorRearLeftLevel:
                    {
                        AParamID.featureId = _etFeature.efxSpeakerCalibrator;
                        AParamID.paramId.paramIdSpeakerCalibrator = _etParamSpeakerCalibrator.eRearLeftLevel;
                    }
                    break;

                case MalcolmControlID.SpkCalibratorRearRightLevel:
                    {
                        AParamID.featureId = _etFeature.efxSpeakerCalibrator;
                        AParamID.paramId.paramIdSpeakerCalibrator = _etParamSpeakerCalibrator.eRearRightLevel;
                    }
                    break;

                case MalcolmControlID.SpkCalibratorSurroundLeftLevel:
                    {
                        AParamID.featureId = _etFeature.efxSpeakerCalibrator;
                        AParamID.paramId.paramIdSpeakerCalibrator = _etParamSpeakerCalibrator.eSurroundLeftLevel;
                    }
                    break;

                case MalcolmControlID.SpkCalibratorSurroundRightLevel:
                    {
                        AParamID.featureId = _etFeature.efxSpeakerCalibrator;
                        AParamID.paramId.paramIdSpeakerCalibrator = _etParamSpeakerCalibrator.eSurroundRightLevel;
                    }
                    break;

                case MalcolmControlID.SpkCalibratorFrontLeftInvert:
                    {
                        AParamID.featureId = _etFeature.efxSpeakerCalibrator;
                        AParamID.paramId.paramIdSpeakerCalibrator = _etParamSpeakerCalibrator.eFrontLeftInvert;
                    }
                    break;

                case MalcolmControlID.SpkCalibratorFrontRightInvert:
                    {
                        AParamID.featureId = _etFeature.efxSpeakerCalibrator;
                        AParamID.paramId.paramIdSpeakerCalibrator = _etParamSpeakerCalibrator.eFrontRightInvert;
                    }
                    break;

                case MalcolmControlID.SpkCalibratorFrontCenterInvert:
                    {
                        AParamID.featureId = _etFeature.efxSpeakerCalibrator;
                        AParamID.paramId.paramIdSpeakerCalibrator = _etParamSpeakerCalibrator.eFrontCenterInvert;
                    }
                    break;

                case MalcolmControlID.SpkCalibratorLFEInvert:
                    {
                        AParamID.featureId = _etFeature.efxSpeakerCalibrator;
                        AParamID.paramId.paramIdSpeakerCalibrator = _etParamSpeakerCalibrator.eLFE_Invert;
                    }
                    break;

                case MalcolmControlID.SpkCalibratorRearLeftInvert:
                    {
                        AParamID.featureId = _etFeature.efxSpeakerCalibrator;
                        AParamID.paramId.paramIdSpeakerCalibrator = _etParamSpeakerCalibrator.eRearLeftInvert;
                    }
                    break;

                case MalcolmControlID.SpkCalibratorRearRightInvert:
                    {
                        AParamID.featureId = _etFeature.efxSpeakerCalibrator;
                        AParamID.paramId.paramIdSpeakerCalibrator = _etParamSpeakerCalibrator.eRearRightInvert;
                    }
                    break;

                case MalcolmControlID.SpkCalibratorSurroundLeftInvert:
                    {
                        AParamID.featureId = _etFeature.efxSpeakerCalibrator;
                        AParamID.paramId.paramIdSpeakerCalibrator = _etParamSpeakerCalibrator.eSurroundLeftInvert;
                    }
                    break;

                case MalcolmControlID.SpkCalibratorSurroundRightInvert:
                    {
                        AParamID.featureId = _etFeature.efxSpeakerCalibrator;
                        AParamID.paramId.paramIdSpeakerCalibrator = _etParamSpeakerCalibrator.eSurroundRightInvert;
                    }
                    break;

                case MalcolmControlID.SpkCalibratorFrontLeftDelay:
                    {
                        AParamID.featureId = _etFeature.efxSpeakerCalibrator;
                        AParamID.paramId.paramIdSpeakerCalibrator = _etParamSpeakerCalibrator.eFrontLeftDelay;
                    }
                    break;

                case MalcolmControlID.SpkCalibratorFrontRightDelay:
                    {
                        AParamID.featureId = _etFeature.efxSpeakerCalibrator;
                        AParamID.paramId.paramIdSpeakerCalibrator = _etParamSpeakerCalibrator.eFrontRightDelay;
                    }
                    break;

                case MalcolmControlID.SpkCalibratorFrontCenterDelay:
                    {
                        AParamID.featureId = _etFeature.efxSpeakerCalibrator;
                        AParamID.paramId.paramIdSpeakerCalibrator = _etParamSpeakerCalibrator.eFrontCenterDelay;
                    }
                    break;

                case MalcolmControlID.SpkCalibratorLFEDelay:
                    {
                        AParamID.featureId = _etFeature.efxSpeakerCalibrator;
                        AParamID.paramId.paramIdSpeakerCalibrator = _etParamSpeakerCalibrator.eLFE_Delay;
                    }
                    break;

                case MalcolmControlID.SpkCalibratorRearLeftDelay:
                    {
                        AParamID.featureId = _etFeature.efxSpeakerCalibrator;
                        AParamID.paramId.paramIdSpeakerCalibrator = _etParamSpeakerCalibrator.eRearLeftDelay;
                    }
                    break;

                case MalcolmControlID.SpkCalibratorRearRightDelay:
                    {
                        AParamID.featureId = _etFeature.efxSpeakerCalibrator;
                        AParamID.paramId.paramIdSpeakerCalibrator = _etParamSpeakerCalibrator.eRearRightDelay;
                    }
                    break;

                case MalcolmControlID.SpkCalibratorSurroundLeftDelay:
                    {
                        AParamID.featureId = _etFeature.efxSpeakerCalibrator;
                        AParamID.paramId.paramIdSpeakerCalibrator = _etParamSpeakerCalibrator.eSurroundLeftDelay;
                    }
                    break;

                case MalcolmControlID.SpkCalibratorSurroundRightDelay:
                    {
                        AParamID.featureId = _etFeature.efxSpeakerCalibrator;
                        AParamID.paramId.paramIdSpeakerCalibrator = _etParamSpeakerCalibrator.eSurroundRightDelay;
                    }
                    break;

                case MalcolmControlID.SpkCalibratorMasterVolume:
                    {
                        AParamID.featureId = _etFeature.efxSpeakerCalibrator;
                        AParamID.paramId.paramIdSpeakerCalibrator = _etParamSpeakerCalibrator.eMasterVolumeControl;
                    }
                    break;

                case MalcolmControlID.SpkCalibratorMute:
                    {
                        AParamID.featureId = _etFeature.efxSpeakerCalibrator;
                        AParamID.paramId.paramIdSpeakerCalibrator = _etParamSpeakerCalibrator.eMuteControl;
                    }
                    break;

                case MalcolmControlID.SpkCalibratorMaxSpeakerDistance:
                    {
                        AParamID.featureId = _etFeature.efxSpeakerCalibrator;
                        AParamID.paramId.paramIdSpeakerCalibrator = _etParamSpeakerCalibrator.eMax_speaker_distance;
                    }
                    break;

                default:
                    {
                        AParamID.featureId = 0;
                        AParamID.paramId.paramIdInvalid = (_etParam)(-1);                        
                        Util.PrintDebug("Malcolm Control ID Not Found - " + AID.ToString());
                    }
                    break;
            }
        }

        /// <summary>
        /// Mixer routing controls: multiplex inputs and associated devices go through the
        /// device-control feature, direct monitoring through efxDirectMonitorControl.
        /// </summary>
        private void AssignParamIDMixer(ref _stParam AParamID, MalcolmControlID AID)
        {
            switch (AID)
            {
                case MalcolmControlID.MixerEnumMultiplexInputs:
                    {
                        AParamID.featureId = _etFeature.efxMalcolmDeviceControl;
                        AParamID.paramId.paramIdMalcolmDeviceControl = _etParamMalcolmDeviceControl.eMalcolmEnumMultiplexInputItemsData;
                    }
                    break;

                case MalcolmControlID.MixerMultiplexInput:
                    {
                        AParamID.featureId = _etFeature.efxMalcolmDeviceControl;
                        AParamID.paramId.paramIdMalcolmDeviceControl = _etParamMalcolmDeviceControl.eMalcolmMultiplexInputItemsData;
                    }
                    break;

                case MalcolmControlID.MixerEnumDirectMonitorSource:
                    {
                        AParamID.featureId = _etFeature.efxDirectMonitorControl;
                        AParamID.paramId.paramIdDirectMonitorControl = _etParamDirectMonitorControl.eEnumDirectMonitorInputSourceInfo;
                    }
                    break;

                case MalcolmControlID.MixerDirectMonitorLineIn1Enable:
                    {
                        AParamID.featureId = _etFeature.efxDirectMonitorControl;
                        AParamID.paramId.paramIdDirectMonitorControl = _etParamDirectMonitorControl.eLineIn1Enable;
                    }
                    break;

                case MalcolmControlID.MixerDirectMonitorLineIn2Enable:
                    {
                        AParamID.featureId = _etFeature.efxDirectMonitorControl;
                        AParamID.paramId.paramIdDirectMonitorControl = _etParamDirectMonitorControl.eLineIn2Enable;
                    }
                    break;

                case MalcolmControlID.MixerDirectMonitorMic1Enable:
                    {
                        AParamID.featureId = _etFeature.efxDirectMonitorControl;
                        AParamID.paramId.paramIdDirectMonitorControl = _etParamDirectMonitorControl.eMic1Enable;
                    }
                    break;

                case MalcolmControlID.MixerDirectMonitorMic2Enable:
                    {
                        AParamID.featureId = _etFeature.efxDirectMonitorControl;
                        AParamID.paramId.paramIdDirectMonitorControl = _etParamDirectMonitorControl.eMic2Enable;
                    }
                    break;

                case MalcolmControlID.MixerDirectMonitorFPMic1Enable:
                    {
                        AParamID.featureId = _etFeature.efxDirectMonitorControl;
                        AParamID.paramId.paramIdDirectMonitorControl = _etParamDirectMonitorControl.eFPMic1Enable;
                    }
                    break;

                case MalcolmControlID.MixerDirectMonitorFPAux1Enable:
                    {
                        AParamID.featureId = _etFeature.efxDirectMonitorControl;
                        AParamID.paramId.paramIdDirectMonitorControl = _etParamDirectMonitorControl.eFPAux1Enable;
                    }
                    break;

                case MalcolmControlID.MixerDirectMonitorMasterMicEnable:
                    {
                        AParamID.featureId = _etFeature.efxDirectMonitorControl;
                        AParamID.paramId.paramIdDirectMonitorControl = _etParamDirectMonitorControl.eMasterMicEnable;
                    }
                    break;

                case MalcolmControlID.MixerDirectMonitorMic1Level:
                    {
                        AParamID.featureId = _etFeature.efxDirectMonitorControl;
                        AParamID.paramId.paramIdDirectMonitorControl = _etParamDirectMonitorControl.eMic1DirectMonitorLevel;
                    }
                    break;

                case MalcolmControlID.MixerDirectMonitorMic2Level:
                    {
                        AParamID.featureId = _etFeature.efxDirectMonitorControl;
                        AParamID.paramId.paramIdDirectMonitorControl = _etParamDirectMonitorControl.eMic2DirectMonitorLevel;
                    }
                    break;

                case MalcolmControlID.MixerEnumAssociatedDeviceData:
                    {
                        AParamID.featureId = _etFeature.efxMalcolmDeviceControl;
                        AParamID.paramId.paramIdMalcolmDeviceControl = _etParamMalcolmDeviceControl.eMalcolmEnumAssociatedDeviceData;
                    }
                    break;

                default:
                    {
                        AParamID.featureId = 0;
                        AParamID.paramId.paramIdInvalid = (_etParam)(-1);
                        Util.PrintDebug("Malcolm Control ID Not Found - " + AID.ToString());
                    }
                    break;
            }
        }

        /// <summary>
        /// First-microphone processing: VoiceFX, smart volume, EQ, noise reduction, echo, array,
        /// reverb, device microphone and system microphone-config features, plus two jack configs
        /// and the voice-input source list and selection.
        /// </summary>
        private void AssignParamIDMicLineIn(ref _stParam AParamID, MalcolmControlID AID)
        {
            switch (AID)
            {
                case MalcolmControlID.MicMasterOnOff:
                    {
                        AParamID.featureId = _etFeature.efxEfxMasterControl;
                        AParamID.paramId.paramIdEfxMasterControl = _etParamEfxMasterControl.eEfxMasterControl2;
                    }
                    break;

                case MalcolmControlID.MicVoiceFXEnable:
                    {
                        AParamID.featureId = _etFeature.efxVIP_VoiceFX;
                        AParamID.paramId.paramIdVIP_VoiceFX = _etParamVIP_VoiceFX.eVIP_VoiceFX_Enable;
                    }
                    break;

                case MalcolmControlID.MicVoiceFXActivePreset:
                    {
                        AParamID.featureId = _etFeature.efxVIP_VoiceFX;
                        AParamID.paramId.paramIdVIP_VoiceFX = _etParamVIP_VoiceFX.eVIP_VoiceFX_ActivePreset;
                    }
                    break;

                case MalcolmControlID.MicVoiceFXEnumPreset:
                    {
                        AParamID.featureId = _etFeature.efxVIP_VoiceFX;
                        AParamID.paramId.paramIdVIP_VoiceFX = _etParamVIP_VoiceFX.eVIP_VoiceFX_EnumPreset;
                    }
                    break;

                case MalcolmControlID.MicVoiceFXSavePreset:
                    {
                        AParamID.featureId = _etFeature.efxVIP_VoiceFX;
                        AParamID.paramId.paramIdVIP_VoiceFX = _etParamVIP_VoiceFX.eVIP_VoiceFX_SavePreset;
                    }
                    break;

                case MalcolmControlID.MicVoiceFXRemovePreset:
                    {
                        AParamID.featureId = _etFeature.efxVIP_VoiceFX;
                        AParamID.paramId.paramIdVIP_VoiceFX = _etParamVIP_VoiceFX.eVIP_VoiceFX_RemovePreset;
                    }
                    break;

                case MalcolmControlID.MicVoiceFXPitch:
                    {
                        AParamID.featureId = _etFeature.efxVIP_VoiceFX;
                        AParamID.paramId.paramIdVIP_VoiceFX = _etParamVIP_VoiceFX.eVIP_VoiceFX_Pitch;
                    }
                    break;

                case MalcolmControlID.MicVoiceFXFormats:
                    {
                        AParamID.featureId = _etFeature.efxVIP_VoiceFX;
                        AParamID.paramId.paramIdVIP_VoiceFX = _etParamVIP_VoiceFX.eVIP_VoiceFX_Formats;
                    }
                    break;

                case MalcolmControlID.MicVoiceFXF1:
                    {
                        AParamID.featureId = _etFeature.efxVIP_VoiceFX;
                        AParamID.paramId.paramIdVIP_VoiceFX = _etParamVIP_VoiceFX.eVIP_VoiceFX_F1;
                    }
                    break;

                case MalcolmControlID.MicVoiceFXF2:
                    {
                        AParamID.featureId = _etFeature.efxVIP_VoiceFX;
                        AParamID.paramId.paramIdVIP_VoiceFX = _etParamVIP_VoiceFX.eVIP_VoiceFX_F2;
                    }
                    break;

                case MalcolmControlID.MicVoiceFXF3:
                    {
                        AParamID.featureId = _etFeature.efxVIP_VoiceFX;
                        AParamID.paramId.paramIdVIP_VoiceFX = _etParamVIP_VoiceFX.eVIP_VoiceFX_F3;
                    }
                    break;

                case MalcolmControlID.MicVoiceFXQuiver:
                    {
                        AParamID.featureId = _etFeature.efxVIP_VoiceFX;
                        AParamID.paramId.paramIdVIP_VoiceFX = _etParamVIP_VoiceFX.eVIP_VoiceFX_Quiver;
                    }
                    break;

                case MalcolmControlID.MicVoiceFXModulation:
                    {
                        AParamID.featureId = _etFeature.efxVIP_VoiceFX;
                        AParamID.paramId.paramIdVIP_VoiceFX = _etParamVIP_VoiceFX.eVIP_VoiceFX_Modulation;
                    }
                    break;

                case MalcolmControlID.MicVoiceFXVariability:
                    {
                        AParamID.featureId = _etFeature.efxVIP_VoiceFX;
                        AParamID.paramId.paramIdVIP_VoiceFX = _etParamVIP_VoiceFX.eVIP_VoiceFX_Variability;
                    }
                    break;

                case MalcolmControlID.MicSmrtVolEnable:
                    {
                        AParamID.featureId = _etFeature.efxVIP_MicSmartVolume;
                        AParamID.paramId.paramIdVIP_MicSmartVolume = _etParamVIP_MicSmartVolume.eVIP_MicSmartVolumeEnable;
                    }
                    break;

                case MalcolmControlID.MicSmrtVolValue:
                    {
                        AParamID.featureId = _etFeature.efxVIP_MicSmartVolume;
                        AParamID.paramId.paramIdVIP_MicSmartVolume = _etParamVIP_MicSmartVolume.eVIP_MicSmartVolumeValue;
                    }
                    break;

                case MalcolmControlID.MicEQEnable:
                    {
                        AParamID.featureId = _etFeature.efxVIP_MicEQ;
                        AParamID.paramId.paramIdVIP_MicEQ = _etParamVIP_MicEQ.eVIP_MicEQ_Enable;
                    }
                    break;

                case MalcolmControlID.MicEQActivePreset:
                    {
                        AParamID.featureId = _etFeature.efxVIP_MicEQ;
                        AParamID.paramId.paramIdVIP_MicEQ = _etParamVIP_MicEQ.eVIP_MicEQ_ActivePreset;
                    }
                    break;

                case MalcolmControlID.MicEQEnumPreset:
                    {
                        AParamID.featureId = _etFeature.efxVIP_MicEQ;
                        AParamID.paramId.paramIdVIP_MicEQ = _etParamVIP_MicEQ.eVIP_MicEQ_EnumPreset;
                    }
                    break;

                case MalcolmControlID.MicEQSavePreset:
                    {
                        AParamID.featureId = _etFeature.efxVIP_MicEQ;
                        AParamID.paramId.paramIdVIP_MicEQ = _etParamVIP_MicEQ.eVIP_MicEQ_SavePreset;
                    }
                    break;

                case MalcolmControlID.MicEQRemovePreset:
                    {
                        AParamID.featureId = _etFeature.efxVIP_MicEQ;
                        AParamID.paramId.paramIdVIP_MicEQ = _etParamVIP_MicEQ.eVIP_MicEQ_RemovePreset;
                    }
                    break;

                case MalcolmControlID.MicEQPreampGain:
                    {
                        AParamID.featureId = _etFeature.efxVIP_MicEQ;
                        AParamID.paramId.paramIdVIP_MicEQ = _etParamVIP_MicEQ.eVIP_MicEQ_PreampGain;
                    }
                    break;

                case MalcolmControlID.MicEQBand1:
                    {
                        AParamID.featureId = _etFeature.efxVIP_MicEQ;
                        AParamID.paramId.paramIdVIP_MicEQ = _etParamVIP_MicEQ.eVIP_MicEQ_Band1;
                    }
                    break;

                case MalcolmControlID.MicEQBand2:
                    {
                        AParamID.featureId = _etFeature.efxVIP_MicEQ;
                        AParamID.paramId.paramIdVIP_MicEQ = _etParamVIP_MicEQ.eVIP_MicEQ_Band2;
                    }
                    break;

                case MalcolmControlID.MicEQBand3:
                    {
                        AParamID.featureId = _etFeature.efxVIP_MicEQ;
                        AParamID.paramId.paramIdVIP_MicEQ = _etParamVIP_MicEQ.eVIP_MicEQ_Band3;
                    }
                    break;

                case MalcolmControlID.MicEQBand4:
                    {
                        AParamID.featureId = _etFeature.efxVIP_MicEQ;
                        AParamID.paramId.paramIdVIP_MicEQ = _etParamVIP_MicEQ.eVIP_MicEQ_Band4;
                    }
                    break;

                case MalcolmControlID.MicEQBand5:
                    {
                        AParamID.featureId = _etFeature.efxVIP_MicEQ;
                        AParamID.paramId.paramIdVIP_MicEQ = _etParamVIP_MicEQ.eVIP_MicEQ_Band5;
                    }
                    break;

                case MalcolmControlID.MicEQBand6:
                    {
                        AParamID.featureId = _etFeature.efxVIP_MicEQ;
                        AParamID.paramId.paramIdVIP_MicEQ = _etParamVIP_MicEQ.eVIP_MicEQ_Band6;
                    }
                    break;

                case MalcolmControlID.MicEQBand7:
                    {
                        AParamID.featureId = _etFeature.efxVIP_MicEQ;
                        AParamID.paramId.paramIdVIP_MicEQ = _etParamVIP_MicEQ.eVIP_MicEQ_Band7;
                    }
                    break;

                case MalcolmControlID.MicEQBand8:
                    {
                        AParamID.featureId = _etFeature.efxVIP_MicEQ;
                        AParamID.paramId.paramIdVIP_MicEQ = _etParamVIP_MicEQ.eVIP_MicEQ_Band8;
                    }
                    break;

                case MalcolmControlID.MicNoiseEnable:
                    {
                        AParamID.featureId = _etFeature.efxVIP_NoiseReduction;
                        AParamID.paramId.paramIdVIP_NoiseReduction = _etParamVIP_NoiseReduction.eVIP_NoiseReductionEnable;
                    }
                    break;

                case MalcolmControlID.MicNoiseLevel:
                    {
                        AParamID.featureId = _etFeature.efxVIP_NoiseReduction;
                        AParamID.paramId.paramIdVIP_NoiseReduction = _etParamVIP_NoiseReduction.eVIP_NoiseReductionLevel;
                    }
                    break;

                case MalcolmControlID.MicEchoEnable:
                    {
                        AParamID.featureId = _etFeature.efxVIP_AEC;
                        AParamID.paramId.paramIdVIP_AEC = _etParamVIP_AEC.eVIP_AECEnable;
                    }
                    break;

                case MalcolmControlID.MicVoiceFcsEnable:
                    {
                        AParamID.featureId = _etFeature.efxVIP_MicArray;
                        AParamID.paramId.paramIdVIP_MicArray = _etParamVIP_MicArray.eVIP_MicArrayEnable;
                    }
                    break;

                case MalcolmControlID.MicVoiceFcsValue:
                    {
                        AParamID.featureId = _etFeature.efxVIP_MicArray;
                        AParamID.paramId.paramIdVIP_MicArray = _etParamVIP_MicArray.eVIP_MicArrayValue;
                    }
                    break;

                // Microphone reverb uses the MicReverbFeature constant as its feature; the reverb
                // detail controls in group 103 use the same constant.
                case MalcolmControlID.MicReverbEnable:
                    {
                        AParamID.featureId = MicReverbFeature;
                        AParamID.paramId.paramIdReverb = _etParamReverb.eReverbEnable;
                    }
                    break;

                case MalcolmControlID.MicReverbActivePreset:
                    {
                        AParamID.featureId = MicReverbFeature;
                        AParamID.paramId.paramIdReverb = _etParamReverb.eReverbActivePreset;
                    }
                    break;

                case MalcolmControlID.MicReverbEnumPreset:
                    {
                        AParamID.featureId = MicReverbFeature;
                        AParamID.paramId.paramIdReverb = _etParamReverb.eReverbEnumPreset;
                    }
                    break;

                case MalcolmControlID.MicReverbSavePreset:
                    {
                        AParamID.featureId = MicReverbFeature;
                        AParamID.paramId.paramIdReverb = _etParamReverb.eReverbSavePreset;
                    }
                    break;

                case MalcolmControlID.MicReverbRemovePreset:
                    {
                        AParamID.featureId = MicReverbFeature;
                        AParamID.paramId.paramIdReverb = _etParamReverb.eReverbRemovePreset;
                    }
                    break;

                case MalcolmControlID.MicrophoneMasterMute:
                    {
                        AParamID.featureId = _etFeature.efxDeviceMicrophoneControl;
                        AParamID.paramId.paramIdDeviceMicrophoneControl = _etParamDeviceMicrophoneControl.eDevMasterMicrophone;
                    }
                    break;

                case MalcolmControlID.MicrophoneBoost:
                    {
                        AParamID.featureId = _etFeature.efxDeviceMicrophoneControl;
                        AParamID.paramId.paramIdDeviceMicrophoneControl = _etParamDeviceMicrophoneControl.eDevMicrophoneBoost;
                    }
                    break;

                case MalcolmControlID.MicrophoneConfigEnumSource:
                    {
                        AParamID.featureId = _etFeature.efxSystemMicrophoneConfig;
                        AParamID.paramId.paramIdSystemMicrophoneConfig = _etParamSystemMicrophoneConfig.eSysMicrophoneConfigEnumSource;
                    }
                    break;

                case MalcolmControlID.MicrophoneConfigEnumType:
                    {
                        AParamID.featureId = _etFeature.efxSystemMicrophoneConfig;
                        AParamID.paramId.paramIdSystemMicrophoneConfig = _etParamSystemMicrophoneConfig.eSysMicrophoneConfigEnumType;
                    }
                    break;

                case MalcolmControlID.MicrophoneConfigMic1Type:
                    {
                        AParamID.featureId = _etFeature.efxSystemMicrophoneConfig;
                        AParamID.paramId.paramIdSystemMicrophoneConfig = _etParamSystemMicrophoneConfig.eSysMicrophoneConfigMic1Type;
                    }
                    break;

                case MalcolmControlID.MicrophoneConfigMic2Type:
                    {
                        AParamID.featureId = _etFeature.efxSystemMicrophoneConfig;
                        AParamID.paramId.paramIdSystemMicrophoneConfig = _etParamSystemMicrophoneConfig.eSysMicrophoneConfigMic2Type;
                    }
                    break;

                case MalcolmControlID.MicLineMic1Config:
                    {
                        AParamID.featureId = _etFeature.efxMalcolmDeviceControl;
                        AParamID.paramId.paramIdMalcolmDeviceControl = _etParamMalcolmDeviceControl.eMalcolmMic1JackConfig;
                    }
                    break;

                case MalcolmControlID.MicLineMic2Config:
                    {
                        AParamID.featureId = _etFeature.efxMalcolmDeviceControl;
                        AParamID.paramId.paramIdMalcolmDeviceControl = _etParamMalcolmDeviceControl.eMalcolmMic2JackConfig;
                    }
                    break;

                case MalcolmControlID.MicEnumVIPSource:
                    {
                        AParamID.featureId = _etFeature.efxProcessingControl;
                        AParamID.paramId.paramIdProcessingControl = _etParamProcessingControl.eVoiceInputSourceInfoList;
                    }
                    break;

                case MalcolmControlID.MicVIPSourceSelect:
                    {
                        AParamID.featureId = _etFeature.efxProcessingControl;
                        AParamID.paramId.paramIdProcessingControl = _etParamProcessingControl.eSelectVoiceInputSource;
                    }
                    break;

                default:
                    {
                        AParamID.featureId = 0;
                        AParamID.paramId.paramIdInvalid = (_etParam)(-1);
                        Util.PrintDebug("Malcolm Control ID Not Found - " + AID.ToString());
                    }
                    break;
            }
        }

        /// <summary>
        /// Second-microphone controls use the feature members ending in 2 while reusing the first
        /// microphone's parameter enums and union members, so parameter numbering is shared between
        /// the two microphones.
        /// </summary>
        private void AssignParamIDMicLineIn2(ref VellaZa._stParam AParamID, MalcolmControlID AID)
        {
            switch (AID)
            {
                case MalcolmControlID.Mic2VoiceFXEnable:
                    {
                        AParamID.featureId = _etFeature.efxVIP_VoiceFX2;
                        AParamID.paramId.paramIdVIP_VoiceFX = _etParamVIP_VoiceFX.eVIP_VoiceFX_Enable;
                    }
                    break;

                case MalcolmControlID.Mic2VoiceFXActivePreset:
                    {
                        AParamID.featureId = _etFeature.efxVIP_VoiceFX2;
                        AParamID.paramId.paramIdVIP_VoiceFX = _etParamVIP_VoiceFX.eVIP_VoiceFX_ActivePreset;
                    }
                    break;

                case MalcolmControlID.Mic2VoiceFXEnumPreset:
                    {
                        AParamID.featureId = _etFeature.efxVIP_VoiceFX2;
                        AParamID.paramId.paramIdVIP_VoiceFX = _etParamVIP_VoiceFX.eVIP_VoiceFX_EnumPreset;
                    }
                    break;

                case MalcolmControlID.Mic2VoiceFXSavePreset:
                    {
                        AParamID.featureId = _etFeature.efxVIP_VoiceFX2;
                        AParamID.paramId.paramIdVIP_VoiceFX = _etParamVIP_VoiceFX.eVIP_VoiceFX_SavePreset;
                    }
                    break;

                case MalcolmControlID.Mic2VoiceFXRemovePreset:
                    {
                        AParamID.featureId = _etFeature.efxVIP_VoiceFX2;
                        AParamID.paramId.paramIdVIP_VoiceFX = _etParamVIP_VoiceFX.eVIP_VoiceFX_RemovePreset;
                    }
                    break;

                case MalcolmControlID.Mic2SmrtVolEnable:
                    {
                        AParamID.featureId = _etFeature.efxVIP_MicSmartVolume2;
                        AParamID.paramId.paramIdVIP_MicSmartVolume = _etParamVIP_MicSmartVolume.eVIP_MicSmartVolumeEnable;
                    }
                    break;

                case MalcolmControlID.Mic2SmrtVolValue:
                    {
                        AParamID.featureId = _etFeature.efxVIP_MicSmartVolume2;
                        AParamID.paramId.paramIdVIP_MicSmartVolume = _etParamVIP_MicSmartVolume.eVIP_MicSmartVolumeValue;
                    }
                    break;

                case MalcolmControlID.Mic2EQEnable:
                    {
                        AParamID.featureId = _etFeature.efxVIP_MicEQ2;
                        AParamID.paramId.paramIdVIP_MicEQ = _etParamVIP_MicEQ.eVIP_MicEQ_Enable;
                    }
                    break;

                case MalcolmControlID.Mic2EQActivePreset:
                    {
                        AParamID.featureId = _etFeature.efxVIP_MicEQ2;
                        AParamID.paramId.paramIdVIP_MicEQ = _etParamVIP_MicEQ.eVIP_MicEQ_ActivePreset;
                    }
                    break;

                case MalcolmControlID.Mic2EQEnumPreset:
                    {
                        AParamID.featureId = _etFeature.efxVIP_MicEQ2;
                        AParamID.paramId.paramIdVIP_MicEQ = _etParamVIP_MicEQ.eVIP_MicEQ_EnumPreset;
                    }
                    break;

                case MalcolmControlID.Mic2EQSavePreset:
                    {
                        AParamID.featureId = _etFeature.efxVIP_MicEQ2;
                        AParamID.paramId.paramIdVIP_MicEQ = _etParamVIP_MicEQ.eVIP_MicEQ_SavePreset;
                    }
                    break;

                case MalcolmControlID.Mic2EQRemovePreset:
                    {
                        AParamID.featureId = _etFeature.efxVIP_MicEQ2;
                        AParamID.paramId.paramIdVIP_MicEQ = _etParamVIP_MicEQ.eVIP_MicEQ_RemovePreset;
                    }
                    break;

                case MalcolmControlID.Mic2EQPreampGain:
                    {
                        AParamID.featureId = _etFeature.efxVIP_MicEQ2;
                        AParamID.paramId.paramIdVIP_MicEQ = _etParamVIP_MicEQ.eVIP_MicEQ_PreampGain;
                    }
                    break;

                case MalcolmControlID.Mic2EQBand1:
                    {
                        AParamID.featureId = _etFeature.efxVIP_MicEQ2;
                        AParamID.paramId.paramIdVIP_MicEQ = _etParamVIP_MicEQ.eVIP_MicEQ_Band1;
                    }
                    break;

                case MalcolmControlID.Mic2EQBand2:
                    {
                        AParamID.featureId = _etFeature.efxVIP_MicEQ2;
                        AParamID.paramId.paramIdVIP_MicEQ = _etParamVIP_MicEQ.eVIP_MicEQ_Band2;
                    }
                    break;

                case MalcolmControlID.Mic2EQBand3:
                    {
                        AParamID.featureId = _etFeature.efxVIP_MicEQ2;
                        AParamID.paramId.paramIdVIP_MicEQ = _etParamVIP_MicEQ.eVIP_MicEQ_Band3;
                    }
                    break;

                case MalcolmControlID.Mic2EQBand4:
                    {
                        AParamID.featureId = _etFeature.efxVIP_MicEQ2;
                        AParamID.paramId.paramIdVIP_MicEQ = _etParamVIP_MicEQ.eVIP_MicEQ_Band4;
                    }
                    break;

                case MalcolmControlID.Mic2EQBand5:
                    {
                        AParamID.featureId = _etFeature.efxVIP_MicEQ2;
                        AParamID.paramId.paramIdVIP_MicEQ = _etParamVIP_MicEQ.eVIP_MicEQ_Band5;
                    }
                    break;

                case MalcolmControlID.Mic2EQBand6:
                    {
                        AParamID.featureId = _etFeature.efxVIP_MicEQ2;
                        AParamID.paramId.paramIdVIP_MicEQ = _etParamVIP_MicEQ.eVIP_MicEQ_Band6;
                    }
                    break;

                case MalcolmControlID.Mic2EQBand7:
                    {
                        AParamID.featureId = _etFeature.efxVIP_MicEQ2;
                        AParamID.paramId.paramIdVIP_MicEQ = _etParamVIP_MicEQ.eVIP_MicEQ_Band7;
                    }
                    break;

                case MalcolmControlID.Mic2EQBand8:
                    {
                        AParamID.featureId = _etFeature.efxVIP_MicEQ2;
                        AParamID.paramId.paramIdVIP_MicEQ = _etParamVIP_MicEQ.eVIP_MicEQ_Band8;
                    }
                    break;
                // For the second microphone's reverb only the enable switch is mapped, under
                // efxReverb2.
                case MalcolmControlID.Mic2ReverbEnable:
                    {
                        AParamID.featureId = _etFeature.efxReverb2;
                        AParamID.paramId.paramIdReverb = _etParamReverb.eReverbEnable;
                    }
                    break;

                default:
                    {
                        AParamID.featureId = 0;
                        AParamID.paramId.paramIdInvalid = (_etParam)(-1);
                        Util.PrintDebug("Malcolm Control ID Not Found - " + AID.ToString());
                    }
                    break;
            }
        }

        /// <summary>
        /// Reverb detail controls, all on MicReverbFeature. Most parameter values are
        /// _etParamCommonReverb members cast to _etParamReverb, a cast that keeps the numeric value
        /// unchanged.
        /// </summary>
        private void AssignParamIDMicReverb(ref _stParam AParamID, MalcolmControlID AID)
        {
            switch (AID)
            {
                case MalcolmControlID.MicReverbRoomLevel:
                    {
                        AParamID.featureId = MicReverbFeature;
                        AParamID.paramId.paramIdReverb = (_etParamReverb)_etParamCommonReverb.Reverb_Room;
                    }
                    break;

                case MalcolmControlID.MicReverbRoomHF:
                    {
                        AParamID.featureId = MicReverbFeature;
                        AParamID.paramId.paramIdReverb = (_etParamReverb)_etParamCommonReverb.Reverb_RoomHf;
                    }
                    break;

                case MalcolmControlID.MicReverbRoomLF:
                    {
                        AParamID.featureId = MicReverbFeature;
                        AParamID.paramId.paramIdReverb = (_etParamReverb)_etParamCommonReverb.Reverb_RoomLf;
                    }
                    break;

                case MalcolmControlID.MicReverbDecayTime:
                    {
                        AParamID.featureId = MicReverbFeature;
                        AParamID.paramId.paramIdReverb = (_etParamReverb)_etParamCommonReverb.Reverb_DecayTime;
                    }
                    break;

                case MalcolmControlID.MicReverbDecayHFRatio:
                    {
                        AParamID.featureId = MicReverbFeature;
                        AParamID.paramId.paramIdReverb = (_etParamReverb)_etParamCommonReverb.Reverb_DecayHfRatio;
                    }
                    break;

                case MalcolmControlID.MicReverbDecayLFRatio:
                    {
                        AParamID.featureId = MicReverbFeature;
                        AParamID.paramId.paramIdReverb = (_etParamReverb)_etParamCommonReverb.Reverb_DecayLfRatio;
                    }
                    break;

                case MalcolmControlID.MicReverbReflectionsLevel:
                    {
                        AParamID.featureId = MicReverbFeature;
                        AParamID.paramId.paramIdReverb = (_etParamReverb)_etParamCommonReverb.Reverb_ReflectionsLevel;
                    }
                    break;

                case MalcolmControlID.MicReverbReflectionsDelay:
                    {
                        AParamID.featureId = MicReverbFeature;
                        AParamID.paramId.paramIdReverb = (_etParamReverb)_etParamCommonReverb.Reverb_ReflectionsDelay;
                    }
                    break;

                case MalcolmControlID.MicReverbReverbLevel:
                    {
                        AParamID.featureId = MicReverbFeature;
                        AParamID.paramId.paramIdReverb = (_etParamReverb)_etParamCommonReverb.Reverb_ReverbLevel;
                    }
                    break;

                case MalcolmControlID.MicReverbReverbDelay:
                    {
                        AParamID.featureId = MicReverbFeature;
                        AParamID.paramId.paramIdReverb = (_etParamReverb)_etParamCommonReverb.Reverb_ReverbDelay;
                    }
                    break;

                case MalcolmControlID.MicReverbSize:
                    {
                        AParamID.featureId = MicReverbFeature;
                        // MicReverbSize is the one case written as a raw number cast instead of a
                        // named member.
                        AParamID.paramId.paramIdReverb = (_etParamReverb)11;
                    }
                    break;

                case MalcolmControlID.MicReverbDiffusion:
                    {
                        AParamID.featureId = MicReverbFeature;
                        AParamID.paramId.paramIdReverb = (_etParamReverb)_etParamCommonReverb.Reverb_Diffusion;
                    }
                    break;

                case MalcolmControlID.MicReverbAirAbsorptionHF:
                    {
                        AParamID.featureId = MicReverbFeature;
                        AParamID.paramId.paramIdReverb = (_etParamReverb)_etParamCommonReverb.Reverb_AirAbsorptionHf;
                    }
                    break;

                case MalcolmControlID.MicReverbDecayTimeScale:
                    {
                        AParamID.featureId = MicReverbFeature;
                        AParamID.paramId.paramIdReverb = (_etParamReverb)_etParamCommonReverb.Reverb_DecayTimeScale;
                    }
                    break;

                case MalcolmControlID.MicReverbDecayHFLimit:
                    {
                        AParamID.featureId = MicReverbFeature;
                        AParamID.paramId.paramIdReverb = (_etParamReverb)_etParamCommonReverb.Reverb_DecayHfLimit;
                    }
                    break;

                case MalcolmControlID.MicReverbReflectionsLevelScale:
                    {
                        AParamID.featureId = MicReverbFeature;
                        AParamID.paramId.paramIdReverb = (_etParamReverb)_etParamCommonReverb.Reverb_ReflectionsLevelScale;
                    }
                    break;

                case MalcolmControlID.MicReverbReflectionsDelayScale:
                    {
                        AParamID.featureId = MicReverbFeature;
                        AParamID.paramId.paramIdReverb = (_etParamReverb)_etParamCommonReverb.Reverb_ReflectionsDelayScale;
                    }
                    break;

                case MalcolmControlID.MicReverbReverbLevelScale:
                    {
                        AParamID.featureId = MicReverbFeature;
                        AParamID.paramId.paramIdReverb = (_etParamReverb)_etParamCommonReverb.Reverb_ReverbLevelScale;
                    }
                    break;

                case MalcolmControlID.MicReverbReverbDelayScale:
                    {
                        AParamID.featureId = MicReverbFeature;
                        AParamID.paramId.paramIdReverb = (_etParamReverb)_etParamCommonReverb.Reverb_ReverbDelayScale;
                    }
                    break;

                case MalcolmControlID.MicReverbHFCutOff:
                    {
                        AParamID.featureId = MicReverbFeature;
                        AParamID.paramId.paramIdReverb = (_etParamReverb)_etParamCommonReverb.Reverb_HFCutoff;
                    }
                    break;

                case MalcolmControlID.MicReverbLFCutOff:
                    {
                        AParamID.featureId = MicReverbFeature;
                        AParamID.paramId.paramIdReverb = (_etParamReverb)_etParamCommonReverb.Reverb_LFCutoff;
                    }
                    break;

                case MalcolmControlID.MicReverbDetuneRate:
                    {
                        AParamID.featureId = MicReverbFeature;
                        AParamID.paramId.paramIdReverb = (_etParamReverb)_etParamCommonReverb.Reverb_DetuneRate;
                    }
                    break;

                case MalcolmControlID.MicReverbDetuneDepth:
                    {
                        AParamID.featureId = MicReverbFeature;
                        AParamID.paramId.paramIdReverb = (_etParamReverb)_etParamCommonReverb.Reverb_DetuneDepth;
                    }
                    break;

                case MalcolmControlID.MicReverbEchoDepth:
                    {
                        AParamID.featureId = MicReverbFeature;
                        AParamID.paramId.paramIdReverb = (_etParamReverb)_etParamCommonReverb.Reverb_EchoDepth;
                    }
                    break;

                case MalcolmControlID.MicReverbEchoRate:
                    {
                        AParamID.featureId = MicReverbFeature;
                        AParamID.paramId.paramIdReverb = (_etParamReverb)_etParamCommonReverb.Reverb_EchoRate;
                    }
                    break;

                case MalcolmControlID.MicReverbDetuneRateScale:
                    {
                        AParamID.featureId = MicReverbFeature;
                        AParamID.paramId.paramIdReverb = (_etParamReverb)_etParamCommonReverb.Reverb_DetuneRateScale;
                    }
                    break;

                case MalcolmControlID.MicReverbEchoRateScale:
                    {
                        AParamID.featureId = MicReverbFeature;
                        AParamID.paramId.paramIdReverb = (_etParamReverb)_etParamCommonReverb.Reverb_EchoRateScale;
                    }
                    break;

                case MalcolmControlID.MicReverbReflectionsPanAzimuth:
                    {
                        AParamID.featureId = MicReverbFeature;
                        AParamID.paramId.paramIdReverb = (_etParamReverb)_etParamCommonReverb.Reverb_ReflectionsPanAzimuth;
                    }
                    break;

                case MalcolmControlID.MicReverbReflectionsPanDiverge:
                    {
                        AParamID.featureId = MicReverbFeature;
                        AParamID.paramId.paramIdReverb = (_etParamReverb)_etParamCommonReverb.Reverb_ReflectionsPanDiverge;
                    }
                    break;

                case MalcolmControlID.MicReverbReverbPanAzimuth:
                    {
                        AParamID.featureId = MicReverbFeature;
                        AParamID.paramId.paramIdReverb = (_etParamReverb)_etParamCommonReverb.Reverb_ReverbPanAzimuth;
                    }
                    break;

                case MalcolmControlID.MicReverbReverbPanDiverge:
                    {
                        AParamID.featureId = MicReverbFeature;
                        AParamID.paramId.paramIdReverb = (_etParamReverb)_etParamCommonReverb.Reverb_ReverbPanDiverge;
                    }
                    break;

                default:
                    {
                        AParamID.featureId = 0;
                        AParamID.paramId.paramIdInvalid = (_etParam)(-1);
                        Util.PrintDebug("Malcolm Control ID Not Found - " + AID.ToString());
                    }
                    break;
            }
        }

        /// <summary>
        /// Graphic EQ controls on efxGraphicEQ: enable, preset handling, preamp, ten bands, bass
        /// and treble.
        /// </summary>
        private void AssignParamIDEqualizer(ref _stParam AParamID, MalcolmControlID AID)
        {
            switch (AID)
            {
                case MalcolmControlID.EqualizerEnable:
                    {
                        AParamID.featureId = _etFeature.efxGraphicEQ;
                        AParamID.paramId.paramIdGraphicEQ = _etParamGraphicEQ.eGraphicEQEnable;
                    }
                    break;

                case MalcolmControlID.EqualizerActivePreset:
                    {
                        AParamID.featureId = _etFeature.efxGraphicEQ;
                        AParamID.paramId.paramIdGraphicEQ = _etParamGraphicEQ.eGraphicEQActivePreset;
                    }
                    break;

                case MalcolmControlID.EqualizerEnumPreset:
                    {
                        AParamID.featureId = _etFeature.efxGraphicEQ;
                        AParamID.paramId.paramIdGraphicEQ = _etParamGraphicEQ.eGraphicEQEnumPreset;
                    }
                    break;

                case MalcolmControlID.EqualizerSavePreset:
                    {
                        AParamID.featureId = _etFeature.efxGraphicEQ;
                        AParamID.paramId.paramIdGraphicEQ = _etParamGraphicEQ.eGraphicEQSavePreset;
                    }
                    break;

                case MalcolmControlID.EqualizerRemovePreset:
                    {
                        AParamID.featureId = _etFeature.efxGraphicEQ;
                        AParamID.paramId.paramIdGraphicEQ = _etParamGraphicEQ.eGraphicEQRemovePreset;
                    }
                    break;

                case MalcolmControlID.EqualizerPreamp:
                    {
                        AParamID.featureId = _etFeature.efxGraphicEQ;
                        AParamID.paramId.paramIdGraphicEQ = _etParamGraphicEQ.eGraphicEQPreamp;
                    }
                    break;

                case MalcolmControlID.EqualizerBand1:
                    {
                        AParamID.featureId = _etFeature.efxGraphicEQ;
                        AParamID.paramId.paramIdGraphicEQ = _etParamGraphicEQ.eGraphicEQBand1;
                    }
                    break;

                case MalcolmControlID.EqualizerBand2:
                    {
                        AParamID.featureId = _etFeature.efxGraphicEQ;
                        AParamID.paramId.paramIdGraphicEQ = _etParamGraphicEQ.eGraphicEQBand2;
                    }
                    break;

                case MalcolmControlID.EqualizerBand3:
                    {
                        AParamID.featureId = _etFeature.efxGraphicEQ;
                        AParamID.paramId.paramIdGraphicEQ = _etParamGraphicEQ.eGraphicEQBand3;
                    }
                    break;

                case MalcolmControlID.EqualizerBand4:
                    {
                        AParamID.featureId = _etFeature.efxGraphicEQ;
                        AParamID.paramId.paramIdGraphicEQ = _etParamGraphicEQ.eGraphicEQBand4;
                    }
                    break;

                case MalcolmControlID.EqualizerBand5:
                    {
                        AParamID.featureId = _etFeature.efxGraphicEQ;
                        AParamID.paramId.paramIdGraphicEQ = _etParamGraphicEQ.eGraphicEQBand5;
                    }
                    break;

                case MalcolmControlID.EqualizerBand6:
                    {
                        AParamID.featureId = _etFeature.efxGraphicEQ;
                        AParamID.paramId.paramIdGraphicEQ = _etParamGraphicEQ.eGraphicEQBand6;
                    }
                    break;

                case MalcolmControlID.EqualizerBand7:
                    {
                        AParamID.featureId = _etFeature.efxGraphicEQ;
                        AParamID.paramId.paramIdGraphicEQ = _etParamGraphicEQ.eGraphicEQBand7;
                    }
                    break;

                case MalcolmControlID.EqualizerBand8:
                    {
                        AParamID.featureId = _etFeature.efxGraphicEQ;
                        AParamID.paramId.paramIdGraphicEQ = _etParamGraphicEQ.eGraphicEQBand8;
                    }
                    break;

                case MalcolmControlID.EqualizerBand9:
                    {
                        AParamID.featureId = _etFeature.efxGraphicEQ;
                        AParamID.paramId.paramIdGraphicEQ = _etParamGraphicEQ.eGraphicEQBand9;
                    }
                    break;

                case MalcolmControlID.EqualizerBand10:
                    {
                        AParamID.featureId = _etFeature.efxGraphicEQ;
                        AParamID.paramId.paramIdGraphicEQ = _etParamGraphicEQ.eGraphicEQBand10;
                    }
                    break;

                case MalcolmControlID.EqualizerBassLevel:
                    {
                        AParamID.featureId = _etFeature.efxGraphicEQ;
                        AParamID.paramId.paramIdGraphicEQ = _etParamGraphicEQ.eGraphicEQBassLevel;
                    }
                    break;

                case MalcolmControlID.EqualizerTrebleLevel:
                    {
                        AParamID.featureId = _etFeature.efxGraphicEQ;
                        AParamID.paramId.paramIdGraphicEQ = _etParamGraphicEQ.eGraphicEQTrebleLevel;
                    }
                    break;

                default:
                    {
                        AParamID.featureId = 0;
                        AParamID.paramId.paramIdInvalid = (_etParam)(-1);
                        Util.PrintDebug("Malcolm Control ID Not Found - " + AID.ToString());
                    }
                    break;
            }
        }

        /// <summary>
        /// Custom EQ controls on efxCustomEQ, keeping multiband presets apart from voicing presets,
        /// with eight bands plus bass and treble.
        /// </summary>
        private void AssignParamIDCustomEQ(ref _stParam AParamID, MalcolmControlID AID)
        {
            switch (AID)
            {
                case MalcolmControlID.CustomEQEnable:
                    {
                        AParamID.featureId = _etFeature.efxCustomEQ;
                        AParamID.paramId.paramIdCustomEQ = _etParamCustomEQ.eCustomEQEnable;
                    }
                    break;

                case MalcolmControlID.CustomEQActiveMultibandPreset:
                    {
                        AParamID.featureId = _etFeature.efxCustomEQ;
                        AParamID.paramId.paramIdCustomEQ = _etParamCustomEQ.eCustomEQActiveMultibandPreset;
                    }
                    break;

                case MalcolmControlID.CustomEQEnumMultibandPreset:
                    {
                        AParamID.featureId = _etFeature.efxCustomEQ;
                        AParamID.paramId.paramIdCustomEQ = _etParamCustomEQ.eCustomEQEnumMultibandPreset;
                    }
                    break;

                case MalcolmControlID.CustomEQSaveMultibandPreset:
                    {
                        AParamID.featureId = _etFeature.efxCustomEQ;
                        AParamID.paramId.paramIdCustomEQ = _etParamCustomEQ.eCustomEQSaveMultibandPreset;
                    }
                    break;

                case MalcolmControlID.CustomEQRemoveMultibandPreset:
                    {
                        AParamID.featureId = _etFeature.efxCustomEQ;
                        AParamID.paramId.paramIdCustomEQ = _etParamCustomEQ.eCustomEQRemoveMultibandPreset;
                    }
                    break;

                case MalcolmControlID.CustomEQActiveVoicingPreset:
                    {
                        AParamID.featureId = _etFeature.efxCustomEQ;
                        AParamID.paramId.paramIdCustomEQ = _etParamCustomEQ.eCustomEQActiveVoicingPreset;
                    }
                    break;

                case MalcolmControlID.CustomEQEnumVoicingPreset:
                    {
                        AParamID.featureId = _etFeature.efxCustomEQ;
                        AParamID.paramId.paramIdCustomEQ = _etParamCustomEQ.eCustomEQEnumVoicingPreset;
                    }
                    break;

                case MalcolmControlID.CustomEQPreamp:
                    {
                        AParamID.featureId = _etFeature.efxCustomEQ;
                        AParamID.paramId.paramIdCustomEQ = _etParamCustomEQ.eCustomEQPreamp;
                    }
                    break;

                case MalcolmControlID.CustomEQBand1:
                    {
                        AParamID.featureId = _etFeature.efxCustomEQ;
                        AParamID.paramId.paramIdCustomEQ = _etParamCustomEQ.eCustomEQBand1;
                    }
                    break;

                case MalcolmControlID.CustomEQBand2:
                    {
                        AParamID.featureId = _etFeature.efxCustomEQ;
                        AParamID.paramId.paramIdCustomEQ = _etParamCustomEQ.eCustomEQBand2;
                    }
                    break;

                case MalcolmControlID.CustomEQBand3:
                    {
                        AParamID.featureId = _etFeature.efxCustomEQ;
                        AParamID.paramId.paramIdCustomEQ = _etParamCustomEQ.eCustomEQBand3;
                    }
                    break;

                case MalcolmControlID.CustomEQBand4:
                    {
                        AParamID.featureId = _etFeature.efxCustomEQ;
                        AParamID.paramId.paramIdCustomEQ = _etParamCustomEQ.eCustomEQBand4;
                    }
                    break;

                case MalcolmControlID.CustomEQBand5:
                    {
                        AParamID.featureId = _etFeature.efxCustomEQ;
                        AParamID.paramId.paramIdCustomEQ = _etParamCustomEQ.eCustomEQBand5;
                    }
                    break;

                case MalcolmControlID.CustomEQBand6:
                    {
                        AParamID.featureId = _etFeature.efxCustomEQ;
                        AParamID.paramId.paramIdCustomEQ = _etParamCustomEQ.eCustomEQBand6;
                    }
                    break;

                case MalcolmControlID.CustomEQBand7:
                    {
                        AParamID.featureId = _etFeature.efxCustomEQ;
                        AParamID.paramId.paramIdCustomEQ = _etParamCustomEQ.eCustomEQBand7;
                    }
                    break;

                case MalcolmControlID.CustomEQBand8:
                    {
                        AParamID.featureId = _etFeature.efxCustomEQ;
                        AParamID.paramId.paramIdCustomEQ = _etParamCustomEQ.eCustomEQBand8;
                    }
                    break;

                case MalcolmControlID.CustomEQMultibandBassLevel:
                    {
                        AParamID.featureId = _etFeature.efxCustomEQ;
                        AParamID.paramId.paramIdCustomEQ = _etParamCustomEQ.eCustomEQMultibandBassLevel;
                    }
                    break;

                case MalcolmControlID.CustomEQMultibandTrebleLevel:
                    {
                        AParamID.featureId = _etFeature.efxCustomEQ;
                        AParamID.paramId.paramIdCustomEQ = _etParamCustomEQ.eCustomEQMultibandTrebleLevel;
                    }
                    break;
                    
                default:
                    {
                        AParamID.featureId = 0;
                        AParamID.paramId.paramIdInvalid = (_etParam)(-1);
                        Util.PrintDebug("Malcolm Control ID Not Found - " + AID.ToString());
                    }
                    break;
            }
        }

        /// <summary>
        /// The karaoke group maps a single control, the pitch-shift factor.
        /// </summary>
        private void AssignParamIDKaraoke(ref _stParam AParamID, MalcolmControlID AID)
        {
            switch (AID)
            {
                case MalcolmControlID.PitchShiftFactor:
                    {
                        AParamID.featureId = _etFeature.efxPitchShift;
                        AParamID.paramId.paramIdPitchShift = _etParamPitchShift.ePitchShiftFactor;
                    }
                    break;

                default:
                    {
                        AParamID.featureId = 0;
                        AParamID.paramId.paramIdInvalid = (_etParam)(-1);
                        Util.PrintDebug("Malcolm Control ID Not Found - " + AID.ToString());
                    }
                    break;
            }
        }

        /// <summary>
        /// Cinematic encoder and decoder controls across efxDDLive, efxDTSInteractive and
        /// efxFentetiaDigital.
        /// </summary>
        private void AssignParamIDCinematic(ref _stParam AParamID, MalcolmControlID AID)
        {
            switch (AID)
            {
                case MalcolmControlID.CineEncDDLEnable:
                    {
                        AParamID.featureId = _etFeature.efxDDLive;
                        AParamID.paramId.paramIdDDLive = _etParamDDLive.eDDLiveEnable;
                    }
                    break;

                case MalcolmControlID.CineEncDTSEnable:
                    {
                        AParamID.featureId = _etFeature.efxDTSInteractive;
                        AParamID.paramId.paramIdDTSInteractive = _etParamDTSInteractive.eDTSInteractiveEnable;
                    }
                    break;

                case MalcolmControlID.CineEncDTSNeoPCEnable:
                    {
                        AParamID.featureId = _etFeature.efxDTSInteractive;
                        AParamID.paramId.paramIdDTSInteractive = _etParamDTSInteractive.eDTSNeoPCEnable;
                    }
                    break;

                case MalcolmControlID.CineEncDTSNeoPCMode:
                    {
                        AParamID.featureId = _etFeature.efxDTSInteractive;
                        AParamID.paramId.paramIdDTSInteractive = _etParamDTSInteractive.eDTSNeoPCMode;
                    }
                    break;

                case MalcolmControlID.CineEncDTSNeoPCLevel:
                    {
                        AParamID.featureId = _etFeature.efxDTSInteractive;
                        AParamID.paramId.paramIdDTSInteractive = _etParamDTSInteractive.eDTSNeoPCLevel;
                    }
                    break;

                case MalcolmControlID.CineDecDRCMode:
                    {
                        AParamID.featureId = _etFeature.efxFentetiaDigital;
                        AParamID.paramId.paramIdFentetiaDigital = _etParamFentetiaDigital.eDRC_Mode;
                    }
                    break;

                case MalcolmControlID.CineDecDPLMode:
                    {
                        AParamID.featureId = _etFeature.efxFentetiaDigital;
                        AParamID.paramId.paramIdFentetiaDigital = _etParamFentetiaDigital.ePLMode;
                    }
                    break;

                case MalcolmControlID.CineDecDDExMode:
                    {
                        AParamID.featureId = _etFeature.efxFentetiaDigital;
                        AParamID.paramId.paramIdFentetiaDigital = _etParamFentetiaDigital.eDDExMode;
                    }
                    break;

                default:
                    {
                        AParamID.featureId = 0;
                        AParamID.paramId.paramIdInvalid = (_etParam)(-1);
                        Util.PrintDebug("Malcolm Control ID Not Found - " + AID.ToString());
                    }
                    break;
            }
        }

        /// <summary>
        /// Jack controls, all on the device-control feature: enumeration, the single configuration,
        /// line-out config, status and jack info.
        /// </summary>
        private void AssignParamIDJackSetup(ref _stParam AParamID, MalcolmControlID AID)
        {
            switch (AID)
            {
                case MalcolmControlID.JackEnumDeviceConfig:
                    {
                        AParamID.featureId = _etFeature.efxMalcolmDeviceControl;
                        AParamID.paramId.paramIdMalcolmDeviceControl = _etParamMalcolmDeviceControl.eMalcolmEnumJackConfigurationData;
                    }
                    break;

                case MalcolmControlID.JackDeviceConfig:
                    {
                        AParamID.featureId = _etFeature.efxMalcolmDeviceControl;
                        AParamID.paramId.paramIdMalcolmDeviceControl = _etParamMalcolmDeviceControl.eMalcolmJackConfigurationData;
                    }
                    break;

                case MalcolmControlID.JackLineOutConfig:
                    {
                        AParamID.featureId = _etFeature.efxMalcolmDeviceControl;
                        AParamID.paramId.paramIdMalcolmDeviceControl = _etParamMalcolmDeviceControl.eMalcolmJackLineOutConfigNow;
                    }
                    break;

                case MalcolmControlID.JackStatus:
                    {
                        AParamID.featureId = _etFeature.efxMalcolmDeviceControl;
                        AParamID.paramId.paramIdMalcolmDeviceControl = _etParamMalcolmDeviceControl.eMalcolmJackStatus;
                    }
                    break;
                case MalcolmControlID.JackInfo:
                    {
                        AParamID.featureId = _etFeature.efxMalcolmDeviceControl;
                        AParamID.paramId.paramIdMalcolmDeviceControl = _etParamMalcolmDeviceControl.eMalcolmEnumJackInfo;
                    }
                    break;
                default:
                    {
                        AParamID.featureId = 0;
                        AParamID.paramId.paramIdInvalid = (_etParam)(-1);
                        Util.PrintDebug("Malcolm Control ID Not Found - " + AID.ToString());
                    }
                    break;
            }
        }

        /// <summary>
        /// Advanced device settings. GetBluetoothDeviceInfo and GetFirmwareVersionStringEx request
        /// entries from this group by name, and AdvMiscellaneousMultipleCommands matches the pair
        /// that SetMiscellaneousMultipleCommand builds directly.
        /// </summary>
        private void AssignParamIDAdvance(ref _stParam AParamID, MalcolmControlID AID)
        {
            switch (AID)
            {
                case MalcolmControlID.AdvBitMatch:
                    {
                        AParamID.featureId = _etFeature.efxMalcolmDeviceControl;
                        AParamID.paramId.paramIdMalcolmDeviceControl = _etParamMalcolmDeviceControl.eMalcolmVariableBlocksizePlayback_48k_192k_mode;
                    }
                    break;

                case MalcolmControlID.AdvSpdifOutSource:
                    {
                        AParamID.featureId = _etFeature.efxMalcolmDeviceControl;
                        AParamID.paramId.paramIdMalcolmDeviceControl = _etParamMalcolmDeviceControl.eSpdifTxTable;
                    }
                    break;

                case MalcolmControlID.AdvUSBPowerOverdrive:
                    {
                        AParamID.featureId = _etFeature.efxUSBPowerOverdrive;
                        AParamID.paramId.paramIdUSBPowerOverdrive = _etParamUSBPowerOverdrive.eUSBPowerOverdriveEnable;
                    }
                    break;

                case MalcolmControlID.AdvBluetoothAutoConnect:
                    {
                        AParamID.featureId = _etFeature.efxBluetoothAutoConnect;
                        AParamID.paramId.paramIdBluetoothAutoConnect = _etParamBluetoothAutoConnect.eBluetoothAutoConnectEnable;
                    }
                    break;

                case MalcolmControlID.AdvNumHWProfileTHX:
                    {
                        AParamID.featureId = _etFeature.efxHWProfileControl;
                        AParamID.paramId.paramIdHWProfileControl = _etParamHWProfileControl.eNumStudioHWProfile;
                    }
                    break;

                case MalcolmControlID.AdvSaveHWProfileTHX:
                    {
                        AParamID.featureId = _etFeature.efxHWProfileControl;
                        AParamID.paramId.paramIdHWProfileControl = _etParamHWProfileControl.eSaveStudioHWProfile;
                    }
                    break;

                case MalcolmControlID.AdvSaveHWProfileTHXValid:
                    {
                        AParamID.featureId = _etFeature.efxHWProfileControl;
                        AParamID.paramId.paramIdHWProfileControl = _etParamHWProfileControl.eSaveStudioHWProfileGetValid;
                    }
                    break;

                case MalcolmControlID.AdvLoadHWProfileTHX:
                    {
                        AParamID.featureId = _etFeature.efxHWProfileControl;
                        AParamID.paramId.paramIdHWProfileControl = _etParamHWProfileControl.eLoadStudioHWProfile;
                    }
                    break;

                case MalcolmControlID.AdvQueryHWProfileTHX:
                    {
                        AParamID.featureId = _etFeature.efxHWProfileControl;
                        AParamID.paramId.paramIdHWProfileControl = _etParamHWProfileControl.eActiveStudioHWProfile;
                    }
                    break;

                case MalcolmControlID.AdvLEDOnOff:
                    {
                        AParamID.featureId = _etFeature.efxLEDControl;
                        AParamID.paramId.paramIdLEDControl = _etParamLEDControl.eEffectsLEDState;
                    }
                    break;

                case MalcolmControlID.AdvLEDMode:
                    {
                        AParamID.featureId = _etFeature.efxLEDControl;
                        AParamID.paramId.paramIdLEDControl = _etParamLEDControl.eLEDTransitionMode;
                    }
                    break;

                case MalcolmControlID.AdvLEDIntensity:
                    {
                        AParamID.featureId = _etFeature.efxLEDControl;
                        AParamID.paramId.paramIdLEDControl = _etParamLEDControl.eLEDTransitionIntensity;
                    }
                    break;

                case MalcolmControlID.AdvLEDPulsation:
                    {
                        AParamID.featureId = _etFeature.efxLEDControl;
                        AParamID.paramId.paramIdLEDControl = _etParamLEDControl.eLEDTransitionPulsation;
                    }
                    break;

                case MalcolmControlID.AdvSirenCtrlEnable:
                    {
                        AParamID.featureId = _etFeature.efxSirenControl;
                        AParamID.paramId.paramIdSirenControl = _etParamSirenControl.eSirenEnable;
                    }
                    break;                
                case MalcolmControlID.AdvBluetoothDeviceInfo:
                    {
                        AParamID.featureId = _etFeature.efxMalcolmDeviceControl;
                        AParamID.paramId.paramIdMalcolmDeviceControl = _etParamMalcolmDeviceControl.eMalcolmBluetoothDeviceInfo;
                    }
                    break;

                case MalcolmControlID.AdvMiscellaneousSingleCommand:
                    {
                        AParamID.featureId = _etFeature.efxMiscellaneous;
                        AParamID.paramId.paramIdMiscellaneous = _etParamMiscellaneous.eMiscellaneousSingleCommand;
                    }
                    break;

                case MalcolmControlID.AdvMiscellaneousMultipleCommands:
                    {
                        AParamID.featureId = _etFeature.efxMiscellaneous;
                        AParamID.paramId.paramIdMiscellaneous = _etParamMiscellaneous.eMiscellaneousMultipleCommands;
                    }
                    break;
                case MalcolmControlID.AdvMiscellaneousXPlusModeEnable:
                    {
                        AParamID.featureId = _etFeature.efxMiscellaneous;
                        AParamID.paramId.paramIdMiscellaneous = _etParamMiscellaneous.eMiscellaneousXPlusModeEnable;
                    }
                    break;
                case MalcolmControlID.AdvMiscellaneousAPOEnable:
                    {
                        AParamID.featureId = _etFeature.efxMiscellaneous;
                        AParamID.paramId.paramIdMiscellaneous = _etParamMiscellaneous.eMiscellaneousAPOEnable;
                    }
                    break;

                case MalcolmControlID.AdvFirmwareVersionStringEx:
                    {
                        AParamID.featureId = _etFeature.efxMalcolmDeviceControl;
                        AParamID.paramId.paramIdMalcolmDeviceControl = _etParamMalcolmDeviceControl.eMalcolmFirmwareVersionStringEx;
                    }
                    break;

                default:
                    {
                        AParamID.featureId = 0;
                        AParamID.paramId.paramIdInvalid = (_etParam)(-1);
                        Util.PrintDebug("Malcolm Control ID Not Found - " + AID.ToString());
                    }
                    break;
            }
        }

        /// <summary>
        /// EAX environment enable and value, plus the EAX3 active and enumerated presets.
        /// </summary>
        private void AssignParamIDEAXReverb(ref _stParam AParamID, MalcolmControlID AID)
        {
            switch (AID)
            {
                case MalcolmControlID.EAXEnvEnable:
                   {
                       AParamID.featureId = _etFeature.efxEAXEnvironment;
                       AParamID.paramId.paramIdEAXEnvironment = _etParamEAXEnvironment.eEAX_EnvEnable;
                   }
                    break;

                case MalcolmControlID.EAXEnvValue:
                    {
                        AParamID.featureId = _etFeature.efxEAXEnvironment;
                        AParamID.paramId.paramIdEAXEnvironment = _etParamEAXEnvironment.eEAX_EnvValue;
                    }
                    break;

                case MalcolmControlID.EAX3ActivePreset:
                    {
                        AParamID.featureId = _etFeature.efxEAX3;
                        AParamID.paramId.paramIdEAX3 = _etParamEAX3.eEAX3_ActivePreset;
                    }
                    break;

                case MalcolmControlID.EAX3EnumPreset:
                    {
                        AParamID.featureId = _etFeature.efxEAX3;
                        AParamID.paramId.paramIdEAX3 = _etParamEAX3.eEAX3_EnumPreset;
                    }
                    break;

                default:
                    {
                        AParamID.featureId = 0;
                        AParamID.paramId.paramIdInvalid = (_etParam)(-1);
                        Util.PrintDebug("Malcolm Control ID Not Found - " + AID.ToString());
                    }
                    break;
            }
        }

        /// <summary>
        /// Scout mode is the eEfxMasterControl4 member of the master-control feature.
        /// </summary>
        private void AssignParamIDScoutMode(ref _stParam AParamID, MalcolmControlID AID)
        {
            switch (AID)
            {
                case MalcolmControlID.ScoutModeOnOff:
                   {
                       AParamID.featureId = _etFeature.efxEfxMasterControl;
                       AParamID.paramId.paramIdEfxMasterControl = _etParamEfxMasterControl.eEfxMasterControl4;
                   }
                    break;
                default:
                    {
                        AParamID.featureId = 0;
                        AParamID.paramId.paramIdInvalid = (_etParam)(-1);
                        Util.PrintDebug("Malcolm Control ID Not Found - " + AID.ToString());
                    }
                    break;
            }
        }

        /// <summary>
        /// SBX master switch (eEfxMasterControl3) and the effects-profile parameters. ProfileInfo
        /// and ProfileName produce the same pairs that SetProfileInfo and SetProfileName build
        /// directly, and GetProfileName asks for ProfileName by name.
        /// </summary>
        private void AssignParamIDHWProfile(ref _stParam AParamID, MalcolmControlID AID)
        {
            switch (AID)
            {
                case MalcolmControlID.SBXMasterOnOff:
                   {
                       AParamID.featureId = _etFeature.efxEfxMasterControl;
                       AParamID.paramId.paramIdEfxMasterControl =_etParamEfxMasterControl.eEfxMasterControl3;
                   }
                    break;

                case MalcolmControlID.ProfileNum:
                    {
                        AParamID.featureId = _etFeature.efxEffectsProfile;
                        AParamID.paramId.paramIdEffectsProfile = _etParamEffectsProfile.eProfileNum;
                    }
                    break;

                case MalcolmControlID.ProfileInfo:
                    {
                        AParamID.featureId = _etFeature.efxEffectsProfile;
                        AParamID.paramId.paramIdEffectsProfile = _etParamEffectsProfile.eProfileInfo;
                    }
                    break;
                
                case MalcolmControlID.ProfileSave:
                    {
                        AParamID.featureId = _etFeature.efxEffectsProfile;
                        AParamID.paramId.paramIdEffectsProfile = _etParamEffectsProfile.eProfileSave;
                    }
                    break;

                case MalcolmControlID.ProfileLoad:
                    {
                        AParamID.featureId = _etFeature.efxEffectsProfile;
                        AParamID.paramId.paramIdEffectsProfile = _etParamEffectsProfile.eProfileLoad;
                    }
                    break;

                case MalcolmControlID.ProfileActive:
                    {
                        AParamID.featureId = _etFeature.efxEffectsProfile;
                        AParamID.paramId.paramIdEffectsProfile = _etParamEffectsProfile.eProfileActive;
                    }
                    break;

                case MalcolmControlID.ProfileDetail:
                    {
                        AParamID.featureId = _etFeature.efxEffectsProfile;
                        AParamID.paramId.paramIdEffectsProfile = _etParamEffectsProfile.eProfileDetail;
                    }
                    break;

                case MalcolmControlID.ProfileAvatarID:
                    {
                        AParamID.featureId = _etFeature.efxEffectsProfile;
                        AParamID.paramId.paramIdEffectsProfile = _etParamEffectsProfile.eProfileAvatarID;
                    }
                    break;

                case MalcolmControlID.ProfileRestore:
                    {
                        AParamID.featureId = _etFeature.efxEffectsProfile;
                        AParamID.paramId.paramIdEffectsProfile = _etParamEffectsProfile.eProfileRestore;
                    }
                    break;
                
                case MalcolmControlID.ProfileLoadComplete:
                    {
                        AParamID.featureId = _etFeature.efxEffectsProfile;
                        AParamID.paramId.paramIdEffectsProfile = _etParamEffectsProfile.eProfileLoadComplete;
                    }
                    break;

                case MalcolmControlID.ProfileCopy:
                    {
                        AParamID.featureId = _etFeature.efxEffectsProfile;
                        AParamID.paramId.paramIdEffectsProfile = _etParamEffectsProfile.eProfileCopy;
                    }
                    break;

                case MalcolmControlID.ProfileSwap:
                    {
                        AParamID.featureId = _etFeature.efxEffectsProfile;
                        AParamID.paramId.paramIdEffectsProfile = _etParamEffectsProfile.eProfileSwap;
                    }
                    break;

                case MalcolmControlID.ProfileName:
                    {
                        AParamID.featureId = _etFeature.efxEffectsProfile;
                        AParamID.paramId.paramIdEffectsProfile = _etParamEffectsProfile.eProfileName;
                    }
                    break;

                case MalcolmControlID.ProfileDetailEx:
                    {
                        AParamID.featureId = _etFeature.efxEffectsProfile;
                        AParamID.paramId.paramIdEffectsProfile = _etParamEffectsProfile.eProfileDetailEx;
                    }
                    break;

                default:
                    {
                        AParamID.featureId = 0;
                        AParamID.paramId.paramIdInvalid = (_etParam)(-1);
                        Util.PrintDebug("Malcolm Control ID Not Found - " + AID.ToString());
                    }
                    break;
            }
        }

        /// <summary>
        /// A single control here, the device-control permission state.
        /// </summary>
        private void AssignParamIDDeviceControlPermission(ref _stParam AParamID, MalcolmControlID AID)
        {
            switch (AID)
            {
                case MalcolmControlID.DeviceControlPermissionState:
                    {
                        AParamID.featureId = _etFeature.efxDeviceControlPermission;
                        AParamID.paramId.paramIdDeviceControlPermission = _etParamDeviceControlPermission.eDeviceControlPermission;
                    }
                    break;

                default:
                    {
                        AParamID.featureId = 0;
                        AParamID.paramId.paramIdInvalid = (_etParam)(-1);
                        Util.PrintDebug("Malcolm Control ID Not Found - " + AID.ToString());
                    }
                    break;
            }
        }

        /// <summary>
        /// Xena2Control slot-card, headset, LED, battery, power, polling and version parameters,
        /// all on efxXena2Control.
        /// </summary>
        private void AssignParamIDXena2Control(ref VellaZa._stParam AParamID, MalcolmControlID AID)
        {
            switch (AID)
            {
                case MalcolmControlID.Xena2ControlSlotcardStatus:
                    {
                        AParamID.featureId = _etFeature.efxXena2Control;
                        AParamID.paramId.paramIdXena2Control = _etParamXena2Control.eXena2SlotCardStatus;
                    }
                    break;

                case MalcolmControlID.Xena2ControlHeadsetStatus:
                    {
                        AParamID.featureId = _etFeature.efxXena2Control;
                        AParamID.paramId.paramIdXena2Control = _etParamXena2Control.eXena2HeadsetStatus;
                    }
                    break;

                case MalcolmControlID.Xena2ControlPulsation:
                    {
                        AParamID.featureId = _etFeature.efxXena2Control;
                        AParamID.paramId.paramIdXena2Control = _etParamXena2Control.eXena2LEDTransitionPulsation;
                    }
                    break;

                case MalcolmControlID.Xena2ControlIntensity:
                    {
                        AParamID.featureId = _etFeature.efxXena2Control;
                        AParamID.paramId.paramIdXena2Control = _etParamXena2Control.eXena2LEDTransitionIntensity;
                    }
                    break;

                case MalcolmControlID.Xena2ControlBatteryLevel:
                    {
                        AParamID.featureId = _etFeature.efxXena2Control;
                        AParamID.paramId.paramIdXena2Control = _etParamXena2Control.eXena2BattLevel;
                    }
                    break;

                case MalcolmControlID.Xena2ControlBatteryLevelStepSize:
                    {
                        AParamID.featureId = _etFeature.efxXena2Control;
                        AParamID.paramId.paramIdXena2Control = _etParamXena2Control.eXena2BattLevelStepSize;
                    }
                    break;

                case MalcolmControlID.Xena2ControlBatteryChargingStatus:
                    {
                        AParamID.featureId = _etFeature.efxXena2Control;
                        AParamID.paramId.paramIdXena2Control = _etParamXena2Control.eXena2BattChargingStatus;
                    }
                    break;

                case MalcolmControlID.Xena2ControlLowBattStatus:
                    {
                        AParamID.featureId = _etFeature.efxXena2Control;
                        AParamID.paramId.paramIdXena2Control = _etParamXena2Control.eXena2LowBattStatus;
                    }
                    break;

                case MalcolmControlID.Xena2ControlUSBPowered:
                    {
                        AParamID.featureId = _etFeature.efxXena2Control;
                        AParamID.paramId.paramIdXena2Control = _etParamXena2Control.eXena2UsbPowered;
                    }
                    break;

                case MalcolmControlID.Xena2ControlPollingInterval:
                    {
                        AParamID.featureId = _etFeature.efxXena2Control;
                        AParamID.paramId.paramIdXena2Control = _etParamXena2Control.eXena2PollingInterval;
                    }
                    break;

                case MalcolmControlID.Xena2ControlTxVersion:
                    {
                        AParamID.featureId = _etFeature.efxXena2Control;
                        AParamID.paramId.paramIdXena2Control = _etParamXena2Control.eXena2TxVersion;
                    }
                    break;

                case MalcolmControlID.Xena2ControlRxVersion:
                    {
                        AParamID.featureId = _etFeature.efxXena2Control;
                        AParamID.paramId.paramIdXena2Control = _etParamXena2Control.eXena2RxVersion;
                    }
                    break;

                default:
                    {
                        AParamID.featureId = 0;
                        AParamID.paramId.paramIdInvalid = (_etParam)(-1);
                        Util.PrintDebug("Malcolm Control ID Not Found - " + AID.ToString());
                    }
                    break;
            }
        }

        /// <summary>
        /// Public, unlike most group methods, so outside code can build a battery parameter; it
        /// writes only featureId and paramId and leaves contextId as the caller set it.
        /// </summary>
        public void AssignParamIDBattery(ref VellaZa._stParam AParamID, MalcolmControlID AID)
        {
            switch (AID)
            {
                case MalcolmControlID.BatteryInfo:
                    {
                        AParamID.featureId = _etFeature.efxBattery;
                        AParamID.paramId.paramIdBattery = _etParamBattery.eBatteryInfo;
                    }
                    break;

                case MalcolmControlID.BatteryLevel:
                    {
                        AParamID.featureId = _etFeature.efxBattery;
                        AParamID.paramId.paramIdBattery = _etParamBattery.eBatteryLevel;
                    }
                    break;

                case MalcolmControlID.BatteryStatus:
                    {
                        AParamID.featureId = _etFeature.efxBattery;
                        AParamID.paramId.paramIdBattery = _etParamBattery.eBatteryStatus;
                    }
                    break;

                default:
                    {
                        AParamID.featureId = 0;
                        AParamID.paramId.paramIdInvalid = (_etParam)(-1);
                        Util.PrintDebug("Malcolm Control ID Not Found - " + AID.ToString());
                    }
                    break;
            }
        }

        /// <summary>
        /// Public like AssignParamIDBattery; maps ANCEnable to efxANC and leaves contextId
        /// untouched.
        /// </summary>
        public void AssignParamIDDeviceFeature(ref VellaZa._stParam AParamID, MalcolmControlID AID)
        {
            switch (AID)
            {
                case MalcolmControlID.ANCEnable:
                    {
                        AParamID.featureId = _etFeature.efxANC;
                        AParamID.paramId.paramIdANC = _etParamANC.eANCEnable;
                    }
                    break;

                default:
                    {
                        AParamID.featureId = 0;
                        AParamID.paramId.paramIdInvalid = (_etParam)(-1);
                        Util.PrintDebug("Malcolm Control ID Not Found - " + AID.ToString());
                    }
                    break;
            }
        }
    }
}
