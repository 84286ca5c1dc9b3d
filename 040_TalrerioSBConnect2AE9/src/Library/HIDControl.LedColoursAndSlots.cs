/*
 * Reads and writes LED colours, patterns and named profile slots on a HID device through HIDCtrl.
 * Every method follows the same sequence: copy a parameter struct into unmanaged memory,
 * optionally initialise a nested colour structure inside it, send a Get or Set message, read
 * results back with Retrieve calls or PtrToStructure, then release the nested structure before
 * freeing the buffer. Per-key results go either to the CBKeyboardPerKeyInfo callback or to
 * caller-supplied lists. Whole-device colours are written into the shared Group* fields and
 * NumLEDGroup. The per-key getters read bKeyboardOnOffAvailable to decide whether the master LED
 * state is ignored.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Media;
using CTHIDRpALibrary;

namespace Talrerio.SBConnect2.AE9.Library
{
    /// <summary>
    /// This is a module which manipulates HID control settings
    /// </summary>
    public partial class HIDControl
    {
        /// <summary>
        /// Gets the LED colors for each key on a connected keyboard
        /// </summary>
        /// <param name="AButtonIDList">A list of CTHIDRpALibrary.CTKEYBOARD_LEDIndex codes specifying which keys to check</param>
        /// <returns>If the operation succeeds</returns>
        public bool GetIndividualLEDColorForKeyboard(List<CTKEYBOARD_LEDIndex> AButtonIDList)
        {
            // An empty list returns false before any unmanaged memory is allocated, so this path
            // needs no cleanup. A null list throws here instead.
            int nButtonIDCount = AButtonIDList.Count;
            if (nButtonIDCount <= 0)
            {
                return false;
            }
            // nRet always holds the status of the most recent device call. The value returned at
            // the end is whichever call ran last, not a combination of all of them.
            uint nRet = HRes.E_FAIL;
            uint ProfileID = 0;
            GETGENERALCONTROLPARAM_GetLedV2Settings pLedV2Settings = new GETGENERALCONTROLPARAM_GetLedV2Settings();
            // Defaults are applied first and the per-key fields below then override them, so this
            // call must stay before those assignments.
            InitGetSetLedV2Settings(ref pLedV2Settings);
            //perkey
            pLedV2Settings.fGlobal = false;
            // Evaluates to the inverse of bKeyboardOnOffAvailable. When the keyboard supports
            // on/off, the master LED state is honoured rather than ignored.
            pLedV2Settings.fIgnoreMasterLedState = (bKeyboardOnOffAvailable == true ? false : true);
            pLedV2Settings.fIgnoreColour = false;

            // The settings are copied into unmanaged memory because the HID calls take a raw
            // pointer. This buffer is freed before each of the returns below.
            IntPtr pLedInfo = System.Runtime.InteropServices.Marshal.AllocHGlobal(Marshal.SizeOf(pLedV2Settings));
            System.Runtime.InteropServices.Marshal.StructureToPtr(pLedV2Settings, pLedInfo, false);

            // Passes the address of the PtrLedV2 field inside the unmanaged copy (base plus field
            // offset), so the library initialises the nested colour structure in place. The same
            // address goes to every later Retrieve and Release call. This call's status is
            // overwritten by the query that follows.
            nRet = this.HIDCtrl.InitialiseLedV2ColourStructure(pLedInfo + (int)Marshal.OffsetOf(typeof(GETGENERALCONTROLPARAM_GetLedV2Settings), "PtrLedV2"), ProfileID);//IGNORE the ProfileId in parent structure

            try
            {
                //get per key info
                nRet = this.HIDCtrl.GetGeneralControlParam(GETGENERALCONTROL_Msg.GETGENERALCONTROL_Msg_GetLedV2Settings, pLedInfo, ProfileID);

            }
            catch (Exception ex)
            {
                // The nested structure is released before the outer buffer is freed, because the
                // nested structure sits at an address inside that buffer.
                Util.PrintDebug(ex.Message);
                this.HIDCtrl.ReleaseLedV2ColourStructure(pLedInfo + (int)Marshal.OffsetOf(typeof(GETGENERALCONTROLPARAM_GetLedV2Settings), "PtrLedV2"), ProfileID);
                Marshal.FreeHGlobal(pLedInfo);
                return false;
            }
            // Only a successful query reaches the retrievals. Otherwise the failure is logged and
            // false is returned.
            if (nRet == HRes.S_OK)
            {
                // Copies the device-filled settings back, so the dwPeriodicTimeInMilliseconds
                // handed to the callback is the device's reply rather than the request.
                pLedV2Settings = (GETGENERALCONTROLPARAM_GetLedV2Settings)Marshal.PtrToStructure(pLedInfo, typeof(GETGENERALCONTROLPARAM_GetLedV2Settings));
                uint nNumLedV2Groups = 0;
                // Reads the group count; the loop below is driven by the caller's key list
                // instead.
                nRet = this.HIDCtrl.RetrieveNumLedV2GroupsFromColourStructure(pLedInfo + (int)Marshal.OffsetOf(typeof(GETGENERALCONTROLPARAM_GetLedV2Settings), "PtrLedV2"), ref nNumLedV2Groups, ProfileID);

                for (int i = 0; i < nButtonIDCount; ++i)
                {
                    // The key code is passed where the Retrieve calls take a group, so each key is
                    // looked up as its own group.
                    uint nButtonID = (uint)AButtonIDList[i];
                    // Starting value for the ref argument. Whatever the pattern retrieval leaves
                    // here is what the callback receives.
                    CTLED_Pattern ePattern = CTLED_Pattern.CTLED_Pattern_NoOfPattern;

                    try
                    {
                        nRet = this.HIDCtrl.RetrieveLedV2PatternOfGroupFromColourStructure(pLedInfo + (int)Marshal.OffsetOf(typeof(GETGENERALCONTROLPARAM_GetLedV2Settings), "PtrLedV2"), nButtonID, ref ePattern, ProfileID);
                        uint nNumLedV2InGroup = 0;
                        nRet = this.HIDCtrl.RetrieveNumLedV2InGroupFromColourStructure(pLedInfo + (int)Marshal.OffsetOf(typeof(GETGENERALCONTROLPARAM_GetLedV2Settings), "PtrLedV2"), nButtonID, ref nNumLedV2InGroup, ProfileID);

                        uint nLedV2Id = 0;
                        uint nNumLedV2ColourLayers;
                        // Walks every LED in the group but keeps only the ID from the last one (y
                        // = count − 1). With a count of 0, nLedV2Id stays 0 and the callback
                        // receives LED index 0.
                        for (uint y = 0; y < nNumLedV2InGroup; ++y)
                        {

                            nRet = this.HIDCtrl.RetrieveLedV2IDFromColourStructure(pLedInfo + (int)Marshal.OffsetOf(typeof(GETGENERALCONTROLPARAM_GetLedV2Settings), "PtrLedV2"), nButtonID, y, ref nLedV2Id, ProfileID);

                        }
                        //Perkey info
                        nNumLedV2ColourLayers = 0;
                        // The number of colour layers for this key decides how many colour reads,
                        // and therefore callbacks, follow.
                        nRet = this.HIDCtrl.RetrieveNumLedV2ColourLayersFromColourStructure(pLedInfo + (int)Marshal.OffsetOf(typeof(GETGENERALCONTROLPARAM_GetLedV2Settings), "PtrLedV2"), nButtonID, ref nNumLedV2ColourLayers, ProfileID);

                        for (uint z = 0; z < nNumLedV2ColourLayers; ++z)
                        {
                            CTColour ledColourGet = new CTColour();
                            // Each layer gets its own small CTColour buffer. The library fills it,
                            // the code reads it back, and it is freed in the same iteration.
                            IntPtr Col = Marshal.AllocHGlobal(Marshal.SizeOf(ledColourGet));
                            Marshal.StructureToPtr(ledColourGet, Col, false);
                            nRet = this.HIDCtrl.RetrieveLedV2ColourFromColourStructure(pLedInfo + (int)Marshal.OffsetOf(typeof(GETGENERALCONTROLPARAM_GetLedV2Settings), "PtrLedV2"), nButtonID, z, Col, ProfileID);

                            ledColourGet = (CTColour)Marshal.PtrToStructure(Col, typeof(CTColour));
                            Marshal.FreeHGlobal(Col);

                            // The callback fires once per colour layer, so a key with 2 layers
                            // produces 2 callbacks with the same LED index and pattern.
                            if (CBKeyboardPerKeyInfo != null)
                            {
                                CBKeyboardPerKeyInfo((CTKEYBOARD_LEDIndex)nLedV2Id, ePattern, ledColourGet, pLedV2Settings.dwPeriodicTimeInMilliseconds);
                            }

                        }

                    }
                    catch (Exception ex)
                    {
                        // A failure on any key abandons the remaining keys. Callbacks already
                        // fired for earlier keys stay fired.
                        Util.PrintDebug(ex.Message);
                        this.HIDCtrl.ReleaseLedV2ColourStructure(pLedInfo + (int)Marshal.OffsetOf(typeof(GETGENERALCONTROLPARAM_GetLedV2Settings), "PtrLedV2"), ProfileID);
                        Marshal.FreeHGlobal(pLedInfo);
                        return false;
                    }
                }
            }
            else
            {
                // The failure is only logged. Control falls through to the shared release and free
                // below, and nRet keeps the failing status.
                Util.PrintDebug("GETGENERALCONTROL_Msg_GetLedV2Settings FAILED.");
            }
            //only release when the pointer is from HIDCtrl.InitialiseLedV2ColourStructure
            this.HIDCtrl.ReleaseLedV2ColourStructure(pLedInfo + (int)System.Runtime.InteropServices.Marshal.OffsetOf(typeof(GETGENERALCONTROLPARAM_GetLedV2Settings), "PtrLedV2"), ProfileID);
            // Freed only after the release above, because the release works on an address inside
            // this buffer.
            Marshal.FreeHGlobal(pLedInfo);

            // With at least one key that has colour layers, the result follows the final colour
            // retrieval. For example, S_OK on the last key's last layer gives true.
            if (nRet == HRes.S_OK)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Gets the LED colors for each key on a connected keyboard
        /// </summary>
        /// <param name="AButtonIDList">A list of CTKEYBOARD_LEDIndex codes specifying which keys to check</param>
        /// <param name="AColorList">A list of Color values which is filled in by this function</param>
        /// <param name="APatternList">A list of enumeration values describing the LED pattern used for each listed key</param>
        /// <param name="bSimulateOnUI">Whether to send information to the UI to simulate an update</param>
        /// <returns>If the operation succeeds</returns>
        public bool GetIndividualLEDColorForKeyboard(List<CTKEYBOARD_LEDIndex> AButtonIDList, ref List<Color> AColorList, ref List<CTLED_Pattern> APatternList, bool bSimulateOnUI = false)
        {
            // Same guard as the callback-only overload: an empty list returns false with nothing
            // allocated and both output lists untouched.
            int nButtonIDCount = AButtonIDList.Count;
            if (nButtonIDCount <= 0)
            {
                return false;
            }
            uint nRet = HRes.E_FAIL;
            uint ProfileID = 0;
            GETGENERALCONTROLPARAM_GetLedV2Settings pLedV2Settings = new GETGENERALCONTROLPARAM_GetLedV2Settings();
            // The defaults must be set before the per-key overrides that follow.
            InitGetSetLedV2Settings(ref pLedV2Settings);
            //perkey
            pLedV2Settings.fGlobal = false;
            pLedV2Settings.fIgnoreMasterLedState = (bKeyboardOnOffAvailable == true ? false : true);
            pLedV2Settings.fIgnoreColour = false;

            // Owned by this method until the matching FreeHGlobal calls on each return path below.
            IntPtr pLedInfo = System.Runtime.InteropServices.Marshal.AllocHGlobal(Marshal.SizeOf(pLedV2Settings));
            System.Runtime.InteropServices.Marshal.StructureToPtr(pLedV2Settings, pLedInfo, false);

            // Initialises the nested structure at the PtrLedV2 field's address inside the
            // unmanaged buffer. That same address is reused by every later call.
            nRet = this.HIDCtrl.InitialiseLedV2ColourStructure(pLedInfo + (int)Marshal.OffsetOf(typeof(GETGENERALCONTROLPARAM_GetLedV2Settings), "PtrLedV2"), ProfileID);//IGNORE the ProfileId in parent structure

            try
            {
                //get per key info
                nRet = this.HIDCtrl.GetGeneralControlParam(GETGENERALCONTROL_Msg.GETGENERALCONTROL_Msg_GetLedV2Settings, pLedInfo, ProfileID);

            }
            catch (Exception ex)
            {
                // Releases the nested structure first, then the buffer that contains it, and
                // returns false with both lists unchanged.
                Util.PrintDebug(ex.Message);
                this.HIDCtrl.ReleaseLedV2ColourStructure(pLedInfo + (int)Marshal.OffsetOf(typeof(GETGENERALCONTROLPARAM_GetLedV2Settings), "PtrLedV2"), ProfileID);
                Marshal.FreeHGlobal(pLedInfo);
                return false;
            }
            if (nRet == HRes.S_OK)
            {
                // Reads the reply back so dwPeriodicTimeInMilliseconds is current for any UI
                // callback.
                pLedV2Settings = (GETGENERALCONTROLPARAM_GetLedV2Settings)Marshal.PtrToStructure(pLedInfo, typeof(GETGENERALCONTROLPARAM_GetLedV2Settings));
                uint nNumLedV2Groups = 0;

                nRet = this.HIDCtrl.RetrieveNumLedV2GroupsFromColourStructure(pLedInfo + (int)Marshal.OffsetOf(typeof(GETGENERALCONTROLPARAM_GetLedV2Settings), "PtrLedV2"), ref nNumLedV2Groups, ProfileID);

                // Results are appended rather than written by index, and the lists are never
                // cleared here. Entry i matches key i only if the lists were empty on entry.
                for (int i = 0; i < nButtonIDCount; ++i)
                {
                    uint nButtonID = (uint)AButtonIDList[i];
                    CTLED_Pattern ePattern = CTLED_Pattern.CTLED_Pattern_NoOfPattern;
                    try
                    {
                        nRet = this.HIDCtrl.RetrieveLedV2PatternOfGroupFromColourStructure(pLedInfo + (int)Marshal.OffsetOf(typeof(GETGENERALCONTROLPARAM_GetLedV2Settings), "PtrLedV2"), nButtonID, ref ePattern, ProfileID);
                        // A null pattern list only skips recording. The pattern is still read
                        // because the UI callback uses it.
                        if (APatternList != null)
                        {
                            APatternList.Add(ePattern);
                        }
                        // A null colour list skips all LED and layer reads for the key, including
                        // the UI callback, so only the pattern is fetched.
                        if (AColorList != null)
                        {
                            // A default Color has A=R=G=B=0. A key with no colour layers is still
                            // appended with this value, so the colour list grows by one per key
                            // either way.
                            Color colShow = new Color();
                            uint nNumLedV2InGroup = 0;
                            nRet = this.HIDCtrl.RetrieveNumLedV2InGroupFromColourStructure(pLedInfo + (int)Marshal.OffsetOf(typeof(GETGENERALCONTROLPARAM_GetLedV2Settings), "PtrLedV2"), nButtonID, ref nNumLedV2InGroup, ProfileID);

                            uint nLedV2Id = 0;
                            uint nNumLedV2ColourLayers;
                            // Only the last LED's ID survives the loop. It becomes the index
                            // reported to the callback.
                            for (uint y = 0; y < nNumLedV2InGroup; ++y)
                            {

                                nRet = this.HIDCtrl.RetrieveLedV2IDFromColourStructure(pLedInfo + (int)Marshal.OffsetOf(typeof(GETGENERALCONTROLPARAM_GetLedV2Settings), "PtrLedV2"), nButtonID, y, ref nLedV2Id, ProfileID);

                            }
                            //Perkey info
                            nNumLedV2ColourLayers = 0;
                            // The layer count decides how many colour reads happen. It does not
                            // change how many entries are added to AColorList.
                            nRet = this.HIDCtrl.RetrieveNumLedV2ColourLayersFromColourStructure(pLedInfo + (int)Marshal.OffsetOf(typeof(GETGENERALCONTROLPARAM_GetLedV2Settings), "PtrLedV2"), nButtonID, ref nNumLedV2ColourLayers, ProfileID);

                            for (uint z = 0; z < nNumLedV2ColourLayers; ++z)
                            {
                                CTColour ledColourGet = new CTColour();
                                // A per-layer unmanaged CTColour buffer that is filled, read back
                                // and freed within this iteration.
                                IntPtr Col = Marshal.AllocHGlobal(Marshal.SizeOf(ledColourGet));
                                Marshal.StructureToPtr(ledColourGet, Col, false);
                                nRet = this.HIDCtrl.RetrieveLedV2ColourFromColourStructure(pLedInfo + (int)Marshal.OffsetOf(typeof(GETGENERALCONTROLPARAM_GetLedV2Settings), "PtrLedV2"), nButtonID, z, Col, ProfileID);
                                ledColourGet = (CTColour)Marshal.PtrToStructure(Col, typeof(CTColour));
                                Marshal.FreeHGlobal(Col);

                                // The callback runs only when bSimulateOnUI is true, so by default
                                // this overload fills the lists without notifying the UI.
                                if (bSimulateOnUI == true)
                                {
                                    if (CBKeyboardPerKeyInfo != null)
                                    {
                                        CTKEYBOARD_LEDIndex nLedIndex = (CTKEYBOARD_LEDIndex)nLedV2Id;
                                        CBKeyboardPerKeyInfo(nLedIndex, ePattern, ledColourGet, pLedV2Settings.dwPeriodicTimeInMilliseconds);
                                    }
                                }
                                // Only layer 0 sets the colour that is returned. With 3 layers,
                                // layers 1 and 2 only feed the callback.
                                if (z == 0)
                                {
                                    colShow.A = ledColourGet.bAlpha;
                                    colShow.R = ledColourGet.bRed;
                                    colShow.G = ledColourGet.bGreen;
                                    colShow.B = ledColourGet.bBlue;
                                }
                            }
                            // Added once per key after all layers have been read.
                            AColorList.Add(colShow);
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception leaves the lists holding entries for the keys already
                        // processed. The pattern of the failing key may also be there, since it is
                        // added before its colour reads.
                        Util.PrintDebug(ex.Message);
                        this.HIDCtrl.ReleaseLedV2ColourStructure(pLedInfo + (int)Marshal.OffsetOf(typeof(GETGENERALCONTROLPARAM_GetLedV2Settings), "PtrLedV2"), ProfileID);
                        Marshal.FreeHGlobal(pLedInfo);
                        return false;
                    }
                }
            }
            else
            {
                Util.PrintDebug("GETGENERALCONTROL_Msg_GetLedV2Settings FAILED.");
            }
            //only release when the pointer is from HIDCtrl.InitialiseLedV2ColourStructure
            this.HIDCtrl.ReleaseLedV2ColourStructure(pLedInfo + (int)System.Runtime.InteropServices.Marshal.OffsetOf(typeof(GETGENERALCONTROLPARAM_GetLedV2Settings), "PtrLedV2"), ProfileID);
            // Frees the outer buffer allocated at the start; nothing allocated by this method is
            // still held after this line.
            Marshal.FreeHGlobal(pLedInfo);


            // Returns true only if the last device call made reported S_OK.
            if (nRet == HRes.S_OK)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gets the main pattern and timings for a specific key on the connected keyboard
        /// </summary>
        /// <param name="nButtonID">The enumeration value of the key to check</param>
        /// <param name="APattern">Contains the enumerated LED Pattern key for the key</param>
        /// <param name="nTimingBPS"> The speed in breaths per second of the response</param>
        /// <returns>If the operation succeeds</returns>
        public bool GetIndividualLEDPatternTimingForKeyboard(CTKEYBOARD_LEDIndex nButtonID, ref CTLED_Pattern APattern, ref uint nTimingBPS)
        {
            // Fixed at 1, so the loop below runs exactly once for the single key.
            int nButtonIDCount = 1;
            uint nRet = HRes.E_FAIL;
            uint ProfileID = 0;
            GETGENERALCONTROLPARAM_GetLedV2Settings pLedV2Settings = new GETGENERALCONTROLPARAM_GetLedV2Settings();
            // Defaults first; only fGlobal and fIgnoreMasterLedState are overridden for this first
            // query.
            InitGetSetLedV2Settings(ref pLedV2Settings);

            pLedV2Settings.fGlobal = false;
            // Same rule as the colour getters: the master LED state is ignored unless the keyboard
            // reports on/off support.
            pLedV2Settings.fIgnoreMasterLedState = (bKeyboardOnOffAvailable == true ? false : true);

            IntPtr pLedInfo = System.Runtime.InteropServices.Marshal.AllocHGlobal(Marshal.SizeOf(pLedV2Settings));
            System.Runtime.InteropServices.Marshal.StructureToPtr(pLedV2Settings, pLedInfo, false);

            // Initialises the nested colour structure at the PtrLedV2 offset inside the buffer, as
            // a prerequisite for the pattern query.
            nRet = this.HIDCtrl.InitialiseLedV2ColourStructure(pLedInfo + (int)Marshal.OffsetOf(typeof(GETGENERALCONTROLPARAM_GetLedV2Settings), "PtrLedV2"), ProfileID);//IGNORE the ProfileId in parent structure

            try
            {
                nRet = this.HIDCtrl.GetGeneralControlParam(GETGENERALCONTROL_Msg.GETGENERALCONTROL_Msg_GetLedV2Settings, pLedInfo, ProfileID);
            }
            catch (Exception ex)
            {
                // On a thrown first query, the method cleans up and returns false, leaving
                // APattern and nTimingBPS unchanged.
                Util.PrintDebug(ex.Message);
                this.HIDCtrl.ReleaseLedV2ColourStructure(pLedInfo + (int)Marshal.OffsetOf(typeof(GETGENERALCONTROLPARAM_GetLedV2Settings), "PtrLedV2"), ProfileID);
                Marshal.FreeHGlobal(pLedInfo);
                return false;
            }
            if (nRet == HRes.S_OK)
            {
                uint nNumLedV2Groups = 0;
                // Reads the group count; the single-key loop below does not depend on it.
                nRet = this.HIDCtrl.RetrieveNumLedV2GroupsFromColourStructure(pLedInfo + (int)Marshal.OffsetOf(typeof(GETGENERALCONTROLPARAM_GetLedV2Settings), "PtrLedV2"), ref nNumLedV2Groups, ProfileID);
                for (int i = 0; i < nButtonIDCount; ++i)
                {
                    uint nLedID = (uint)nButtonID;
                    CTLED_Pattern ePattern = CTLED_Pattern.CTLED_Pattern_NoOfPattern;

                    // The key code is passed as the group index, and APattern is written right
                    // away, before the second query runs.
                    nRet = this.HIDCtrl.RetrieveLedV2PatternOfGroupFromColourStructure(pLedInfo + (int)Marshal.OffsetOf(typeof(GETGENERALCONTROLPARAM_GetLedV2Settings), "PtrLedV2"), nLedID, ref ePattern, ProfileID);
                    APattern = ePattern;

                    // Reads back the reply and edits it into a second request. The request carries
                    // the pattern just read, asks for pattern and periodic time, and flags
                    // direction and colour as ignored.
                    pLedV2Settings = (GETGENERALCONTROLPARAM_GetLedV2Settings)System.Runtime.InteropServices.Marshal.PtrToStructure(pLedInfo, typeof(GETGENERALCONTROLPARAM_GetLedV2Settings));
                    pLedV2Settings.fIgnoreProfileID = true;//true
                    pLedV2Settings.fGlobal = false;
                    pLedV2Settings.fIgnorePattern = false;
                    pLedV2Settings.fIgnorePeriodicTime = false;
                    pLedV2Settings.fIgnorePatternDirection = true;
                    pLedV2Settings.fIgnorePatternDirectionFlag = true;
                    pLedV2Settings.fIgnoreColour = true;
                    pLedV2Settings.patternLed = ePattern;
                    // The first nested structure is released and its buffer freed before
                    // reallocating. Reversing these two calls would hand the library an address
                    // inside freed memory.
                    this.HIDCtrl.ReleaseLedV2ColourStructure(pLedInfo + (int)Marshal.OffsetOf(typeof(GETGENERALCONTROLPARAM_GetLedV2Settings), "PtrLedV2"), ProfileID);
                    Marshal.FreeHGlobal(pLedInfo);
                    // The new buffer replaces pLedInfo, so the release and free after the loop act
                    // on this second allocation.
                    pLedInfo = System.Runtime.InteropServices.Marshal.AllocHGlobal(Marshal.SizeOf(pLedV2Settings));
                    System.Runtime.InteropServices.Marshal.StructureToPtr(pLedV2Settings, pLedInfo, false);
                    // The nested structure is re-initialised in the new buffer, at the same field
                    // offset as before.
                    nRet = this.HIDCtrl.InitialiseLedV2ColourStructure(pLedInfo + (int)Marshal.OffsetOf(typeof(GETGENERALCONTROLPARAM_GetLedV2Settings), "PtrLedV2"), ProfileID);//IGNORE the ProfileId in parent structure
                    // The status of this second query becomes the method's return value. The first
                    // query's success only decides whether this point is reached.
                    nRet = this.HIDCtrl.GetGeneralControlParam(GETGENERALCONTROL_Msg.GETGENERALCONTROL_Msg_GetLedV2Settings, pLedInfo, ProfileID);
                    pLedV2Settings = (GETGENERALCONTROLPARAM_GetLedV2Settings)System.Runtime.InteropServices.Marshal.PtrToStructure(pLedInfo, typeof(GETGENERALCONTROLPARAM_GetLedV2Settings));
                    // The dwPeriodicTimeInCyclesPerMinute value from the reply is returned
                    // unchanged through nTimingBPS.
                    nTimingBPS = pLedV2Settings.dwPeriodicTimeInCyclesPerMinute;
                }
            }
            else
            {
                // Only logged. The release and free below still run, and false is returned.
                Util.PrintDebug("GETGENERALCONTROL_Msg_GetLedV2Settings FAILED.");
            }
            //only release when the pointer is from HIDCtrl.InitialiseLedV2ColourStructure, not when the pointer from Marshal.AllocHGlobal
            this.HIDCtrl.ReleaseLedV2ColourStructure(pLedInfo + (int)Marshal.OffsetOf(typeof(GETGENERALCONTROLPARAM_GetLedV2Settings), "PtrLedV2"), ProfileID);
            // Frees whichever buffer pLedInfo currently holds: the second one if the loop ran,
            // otherwise the first.
            Marshal.FreeHGlobal(pLedInfo);
            if (nRet == HRes.S_OK)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gets the device LED colors
        /// </summary>
        /// <returns>If the operation is successful</returns>
        public bool GetLEDColor()
        {
            uint nRet = HRes.E_FAIL;
            uint ProfileID = 0;
            GETDEVICECONTROLPARAM_GetTalrerioLedColour pGetLedColorSettings = new GETDEVICECONTROLPARAM_GetTalrerioLedColour();
            // The active pattern value is cast to uint and then to CTLED_Pattern. That pattern is
            // what the colour structure is initialised for.
            uint choosenSlotId = (uint)GetCurrentActiveLEDPattern();
            IntPtr getColourInfo = Marshal.AllocHGlobal(Marshal.SizeOf(pGetLedColorSettings));
            Marshal.StructureToPtr(pGetLedColorSettings, getColourInfo, false);
            CTLED_Pattern eCTLEDPattern = (CTLED_Pattern)choosenSlotId;
            // uint.MaxValue is passed as the slot, with 0 as the preceding argument.
            // GetLEDColorForPersonalBySlotIndes passes 1 and a caller-chosen slot in these
            // positions instead.
            uint SlotId = uint.MaxValue;

            // The colour structure is initialised at the start of the buffer, with no field offset
            // as in the V2 calls. If this fails, the query and the release are both skipped and
            // only the buffer is freed.
            nRet = this.HIDCtrl.InitialiseLedColourStructure(getColourInfo, 0, SlotId, eCTLEDPattern, ProfileID);

            if (nRet == HRes.S_OK)
            {
                try
                {
                    nRet = this.HIDCtrl.GetDeviceControlParam(GETDEVICECONTROL_Msg.GETDEVICECONTROL_Msg_TalrerioLedColour, getColourInfo, ProfileID);
                }
                catch (Exception ex)
                {
                    // The structure is released before its buffer is freed, and the Group* fields
                    // keep their previous values.
                    Util.PrintDebug(ex.Message);
                    this.HIDCtrl.ReleaseLedColourStructure(getColourInfo, ProfileID);
                    Marshal.FreeHGlobal(getColourInfo);
                    return false;
                }
                if (nRet == HRes.S_OK)
                {
                    uint nNumLedGroups = 0;
                    // Asks the filled structure how many LED groups it holds. That count bounds
                    // the colour-reading loop below.
                    nRet = this.HIDCtrl.RetrieveNumLedGroupsFromColourStructure(getColourInfo, ref nNumLedGroups, ProfileID);
                    if (nRet != HRes.S_OK)
                    {
                        // A count that can't be read is forced to 0, so no colours are read. nRet
                        // still holds the failure, so the method returns false.
                        nNumLedGroups = 0;
                    }
                    CTLED_Pattern SelectedPattern = eCTLEDPattern;
                    // NumLEDGroup is refreshed only for the solid pattern. For any other pattern
                    // it keeps its earlier value.
                    if (SelectedPattern == CTLED_Pattern.CTLED_Pattern_Solid)
                    {
                        NumLEDGroup = nNumLedGroups;
                    }
                    for (uint y = 0; y < nNumLedGroups; ++y)
                    {
                        CTColour ledColourGet = new CTColour();
                        // One CTColour buffer per group is reused for that group's reads and freed
                        // after the inner loop.
                        IntPtr Col = Marshal.AllocHGlobal(Marshal.SizeOf(ledColourGet));
                        Marshal.StructureToPtr(ledColourGet, Col, false);
                        // Fixed at 1, so only LED 0 of each group is read.
                        uint nNumLedInGroup = 1;
                        for (uint nLedIndex = 0; nLedIndex < nNumLedInGroup; ++nLedIndex)
                        {
                            nRet = this.HIDCtrl.RetrieveLedColourFromColourStructure(getColourInfo, y, nLedIndex, Col, ProfileID);
                            ledColourGet = (CTColour)Marshal.PtrToStructure(Col, typeof(CTColour));
                            // Groups 0–6 map to the Group* fields: group 0 to the unsuffixed set
                            // and group n to the fields ending in n. Group 7 and higher are read
                            // but not stored. Fields for groups beyond the reported count keep
                            // their previous values.
                            switch (y)
                            {

                                case 0:
                                    {
                                        this.GroupAlpha = ledColourGet.bAlpha;
                                        this.GroupRed = ledColourGet.bRed;
                                        this.GroupGreen = ledColourGet.bGreen;
                                        this.GroupBlue = ledColourGet.bBlue;
                                        break;
                                    }
                                case 1:
                                    {
                                        this.GroupAlpha1 = ledColourGet.bAlpha;
                                        this.GroupRed1 = ledColourGet.bRed;
                                        this.GroupGreen1 = ledColourGet.bGreen;
                                        this.GroupBlue1 = ledColourGet.bBlue;
                                        break;
                                    }
                                case 2:
                                    {
                                        this.GroupAlpha2 = ledColourGet.bAlpha;
                                        this.GroupRed2 = ledColourGet.bRed;
                                        this.GroupGreen2 = ledColourGet.bGreen;
                                        this.GroupBlue2 = ledColourGet.bBlue;
                                        break;
                                    }
                                case 3:
                                    {
                                        this.GroupAlpha3 = ledColourGet.bAlpha;
                                        this.GroupRed3 = ledColourGet.bRed;
                                        this.GroupGreen3 = ledColourGet.bGreen;
                                        this.GroupBlue3 = ledColourGet.bBlue;
                                        break;
                                    }
                                case 4:
                                    {
                                        this.GroupAlpha4 = ledColourGet.bAlpha;
                                        this.GroupRed4 = ledColourGet.bRed;
                                        this.GroupGreen4 = ledColourGet.bGreen;
                                        this.GroupBlue4 = ledColourGet.bBlue;
                                        break;
                                    }
                                case 5:
                                    {
                                        this.GroupAlpha5 = ledColourGet.bAlpha;
                                        this.GroupRed5 = ledColourGet.bRed;
                                        this.GroupGreen5 = ledColourGet.bGreen;
                                        this.GroupBlue5 = ledColourGet.bBlue;
                                        break;
                                    }
                                case 6:
                                    {
                                        this.GroupAlpha6 = ledColourGet.bAlpha;
                                        this.GroupRed6 = ledColourGet.bRed;
                                        this.GroupGreen6 = ledColourGet.bGreen;
                                        this.GroupBlue6 = ledColourGet.bBlue;
                                        break;
                                    }
                            }

                        }
                        Marshal.FreeHGlobal(Col);
                    }
                }
                // Reached only when initialisation succeeded, which is the only case where there
                // is a structure to release.
                this.HIDCtrl.ReleaseLedColourStructure(getColourInfo, ProfileID);
            }
            else
            {
                nRet = HRes.E_FAIL;
            }
            // Runs on every path that reaches here, whether or not initialisation succeeded.
            Marshal.FreeHGlobal(getColourInfo);
            // With at least one group, success follows the last colour retrieval. With zero groups
            // it follows the group-count call.
            if (nRet == HRes.S_OK)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gets the LED color for a specific profile slot
        /// </summary>
        /// <param name="slotid">The selected profile to check</param>
        /// <returns>If the operation is successful</returns>
        public bool GetLEDColorForPersonalBySlotIndes(uint slotid)
        {
            uint nRet = HRes.E_FAIL;
            uint ProfileID = 0;
            GETDEVICECONTROLPARAM_GetTalrerioLedColour pGetLedColorSettings = new GETDEVICECONTROLPARAM_GetTalrerioLedColour();
            // The buffer is sized from the device-colour parameter struct and copied out before
            // the structure is initialised inside it.
            IntPtr getColourInfo = Marshal.AllocHGlobal(Marshal.SizeOf(pGetLedColorSettings));
            Marshal.StructureToPtr(pGetLedColorSettings, getColourInfo, false);

            // The pattern comes from the currently active pattern, while the slot comes from the
            // caller, so the two are chosen independently.
            uint choosenSlotId = (uint)GetCurrentActiveLEDPattern();
            CTLED_Pattern eCTLEDPattern = (CTLED_Pattern)choosenSlotId;

            uint SlotId = slotid;

            // Same read sequence as GetLEDColor, but with 1 and the caller's slot in place of 0
            // and uint.MaxValue. Results land in the same Group* fields, so whichever of the two
            // methods ran last decides their contents.
            nRet = this.HIDCtrl.InitialiseLedColourStructure(getColourInfo, 1, SlotId, eCTLEDPattern, ProfileID);

            if (nRet == HRes.S_OK)
            {
                try
                {
                    nRet = this.HIDCtrl.GetDeviceControlParam(GETDEVICECONTROL_Msg.GETDEVICECONTROL_Msg_TalrerioLedColour, getColourInfo, ProfileID);
                }
                catch (Exception ex)
                {
                    // A thrown query releases the structure, frees the buffer and returns false
                    // without touching the Group* fields.
                    Util.PrintDebug(ex.Message);
                    this.HIDCtrl.ReleaseLedColourStructure(getColourInfo, ProfileID);
                    Marshal.FreeHGlobal(getColourInfo);
                    return false;
                }
                if (nRet == HRes.S_OK)
                {
                    uint nNumLedGroups = 0;
                    // If the count can't be read it becomes 0, the loop is skipped, and the
                    // failure status leads to a false return.
                    nRet = this.HIDCtrl.RetrieveNumLedGroupsFromColourStructure(getColourInfo, ref nNumLedGroups, ProfileID);
                    if (nRet != HRes.S_OK)
                    {
                        nNumLedGroups = 0;
                    }

                    CTLED_Pattern SelectedPattern = eCTLEDPattern;
                    // As in GetLEDColor, only the solid pattern updates NumLEDGroup.
                    if (SelectedPattern == CTLED_Pattern.CTLED_Pattern_Solid)
                    {
                        NumLEDGroup = nNumLedGroups;
                    }
                    for (uint y = 0; y < nNumLedGroups; ++y)
                    {
                        CTColour ledColourGet = new CTColour();
                        IntPtr Col = Marshal.AllocHGlobal(Marshal.SizeOf(ledColourGet));
                        Marshal.StructureToPtr(ledColourGet, Col, false);
                        // Only LED 0 of each group is read, because the inner loop runs exactly
                        // once.
                        uint nNumLedInGroup = 1;
                        for (uint nLedIndex = 0; nLedIndex < nNumLedInGroup; ++nLedIndex)
                        {
                            nRet = this.HIDCtrl.RetrieveLedColourFromColourStructure(getColourInfo, y, nLedIndex, Col, ProfileID);
                            ledColourGet = (CTColour)Marshal.PtrToStructure(Col, typeof(CTColour));
                            // Same group-to-field mapping as GetLEDColor. Groups numbered above 6
                            // are read and then discarded.
                            switch (y)
                            {

                                case 0:
                                    {
                                        this.GroupAlpha = ledColourGet.bAlpha;
                                        this.GroupRed = ledColourGet.bRed;
                                        this.GroupGreen = ledColourGet.bGreen;
                                        this.GroupBlue = ledColourGet.bBlue;
                                        break;
                                    }
                                case 1:
                                    {
                                        this.GroupAlpha1 = ledColourGet.bAlpha;
                                        this.GroupRed1 = ledColourGet.bRed;
                                        this.GroupGreen1 = ledColourGet.bGreen;
                                        this.GroupBlue1 = ledColourGet.bBlue;
                                        break;
                                    }
                                case 2:
                                    {
                                        this.GroupAlpha2 = ledColourGet.bAlpha;
                                        this.GroupRed2 = ledColourGet.bRed;
                                        this.GroupGreen2 = ledColourGet.bGreen;
                                        this.GroupBlue2 = ledColourGet.bBlue;
                                        break;
                                    }
                                case 3:
                                    {
                                        this.GroupAlpha3 = ledColourGet.bAlpha;
                                        this.GroupRed3 = ledColourGet.bRed;
                                        this.GroupGreen3 = ledColourGet.bGreen;
                                        this.GroupBlue3 = ledColourGet.bBlue;
                                        break;
                                    }
                                case 4:
                                    {
                                        this.GroupAlpha4 = ledColourGet.bAlpha;
                                        this.GroupRed4 = ledColourGet.bRed;
                                        this.GroupGreen4 = ledColourGet.bGreen;
                                        this.GroupBlue4 = ledColourGet.bBlue;
                                        break;
                                    }
                                case 5:
                                    {
                                        this.GroupAlpha5 = ledColourGet.bAlpha;
                                        this.GroupRed5 = ledColourGet.bRed;
                                        this.GroupGreen5 = ledColourGet.bGreen;
                                        this.GroupBlue5 = ledColourGet.bBlue;
                                        break;
                                    }
                                case 6:
                                    {
                                        this.GroupAlpha6 = ledColourGet.bAlpha;
                                        this.GroupRed6 = ledColourGet.bRed;
                                        this.GroupGreen6 = ledColourGet.bGreen;
                                        this.GroupBlue6 = ledColourGet.bBlue;
                                        break;
                                    }
                            }

                        }
                        Marshal.FreeHGlobal(Col);
                    }
                }
                // The release happens only on the branch where initialisation returned S_OK.
                this.HIDCtrl.ReleaseLedColourStructure(getColourInfo, ProfileID);
            }
            else
            {
                nRet = HRes.E_FAIL;
            }
            // The outer buffer is freed on both the success and the initialisation-failure paths.
            Marshal.FreeHGlobal(getColourInfo);
            if (nRet == HRes.S_OK)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gets the current LED profile color as stored in the flash memory
        /// </summary>
        /// <returns></returns>
        public bool GetLEDColorForPersonal()
        {
            // The active slot index is cast to uint and passed to the slot reader. The colours
            // appear in the shared Group* fields; only a success flag is returned.
            uint SlotId = (uint) GetCurrentLEDActiveSlot();
            return GetLEDColorForPersonalBySlotIndes(SlotId);
        }
        //To copy the profile referred by <Source> ID to an available user slot specified by <Destination> ID. This is required for supporting the live preview when user had come from another native app.
        /// <summary>
        /// Copies a LED profile to another LED profile slot
        /// </summary>
        /// <param name="Source">The index of the LED slot profile to copy from</param>
        /// <param name="distination">The profile index to replace with the new profile</param>
        /// <returns>If the operation succeeds</returns>
        public bool CopyLEDProfile(uint Source, uint distination)
        {
            CTHIDDEVICECONTROL_TalrerioLedSlotProfileCopy setColourInfo = new CTHIDDEVICECONTROL_TalrerioLedSlotProfileCopy();

            // Destination and source go into the struct in that order. The device performs the
            // copy when the Set message is sent.
            setColourInfo.dwIndexDestination = distination;
            setColourInfo.dwIndexSource = Source;
            // The struct is marshalled into unmanaged memory because SetDeviceControlParam takes a
            // raw pointer.
            IntPtr pColourInfo = Marshal.AllocHGlobal(Marshal.SizeOf(setColourInfo));
            Marshal.StructureToPtr(setColourInfo, pColourInfo, false);
            uint ProfileID = 0;
            try
            {
                // Returns true whenever this call returns without throwing, whatever status it
                // reports.
                uint nRet = this.HIDCtrl.SetDeviceControlParam(SETDEVICECONTROL_Msg.SETDEVICECONTROL_Msg_TalrerioLedSlotProfileCopy, pColourInfo, ProfileID);
            }
            catch (Exception ex)
            {
                Util.PrintDebug(ex.Message);
                return false;
            }
            finally
            {
                // The finally block frees the buffer on both the success path and the early return
                // in the catch.
                Marshal.FreeHGlobal(pColourInfo);
            }
            return true;
        }
        //To move the profile referred by <SourceA> ID to <SourceB> ID and the profile referred by <SourceB> ID is moved to <SourceA> ID for preset case.
        /// <summary>
        /// Copies the profile in one profile slot to another profile slot, and replaces the profile in the latter with the profile in the former
        /// </summary>
        /// <param name="SourceA">The Source profile slot</param>
        /// <param name="SourceB">The profile slot to move the data into</param>
        /// <returns>If the operation succeeds</returns>
        public bool SwapLEDProfile(uint SourceA, uint SourceB)
        {
            CTHIDDEVICECONTROL_TalrerioLedSlotProfileSwap setColourInfo = new CTHIDDEVICECONTROL_TalrerioLedSlotProfileSwap();

            // The two indices go into dwIndexA and dwIndexB in argument order. Swapping the
            // arguments addresses the same pair of slots.
            setColourInfo.dwIndexA = SourceA;
            setColourInfo.dwIndexB = SourceB;
            IntPtr pColourInfo = Marshal.AllocHGlobal(Marshal.SizeOf(setColourInfo));
            Marshal.StructureToPtr(setColourInfo, pColourInfo, false);
            uint ProfileID = 0;
            try
            {
                // Sent with the SwapA message. As with the copy, true is returned whenever the
                // call does not throw.
                uint nRet = this.HIDCtrl.SetDeviceControlParam(SETDEVICECONTROL_Msg.SETDEVICECONTROL_Msg_TalrerioLedSlotProfileSwapA, pColourInfo, ProfileID);
            }
            catch (Exception ex)
            {
                Util.PrintDebug(ex.Message);
                return false;
            }
            finally
            {
                // The finally block frees the buffer whether the call succeeded or threw.
                Marshal.FreeHGlobal(pColourInfo);
            }
            return true;
        }

        /// <summary>
        /// Gets the lED slot profile name from a specified index in the profile flash memory
        /// </summary>
        /// <param name="dwIdx">The index of the profile to check</param>
        /// <param name="ASlotProfileName">A reference to a string that is filled in by this function</param>
        /// <returns>If the operation is successful</returns>
        public bool GetTalrerioLedSlotProfileName(uint dwIdx, ref string ASlotProfileName)
        {
            bool bSuc = false;

            CTHIDDEVICECONTROL_TalrerioLedSlotProfileName getColourInfo = new CTHIDDEVICECONTROL_TalrerioLedSlotProfileName();

            // Only dwIndex is set on input. The device fills the name into the same unmanaged
            // buffer.
            getColourInfo.dwIndex = dwIdx;

            IntPtr pColourInfo = Marshal.AllocHGlobal(Marshal.SizeOf(getColourInfo));
            Marshal.StructureToPtr(getColourInfo, pColourInfo, false);
            uint ProfileID = 0;
            try
            {
                uint nRet = this.HIDCtrl.GetDeviceControlParam(GETDEVICECONTROL_Msg.GETDEVICECONTROL_Msg_TalrerioLedSlotProfileName, pColourInfo, ProfileID);
                if (nRet == HRes.S_OK)
                {
                    // Reads the device's reply back from the buffer. The local struct still holds
                    // only the request until this line runs.
                    getColourInfo = (CTHIDDEVICECONTROL_TalrerioLedSlotProfileName)Marshal.PtrToStructure(pColourInfo, typeof(CTHIDDEVICECONTROL_TalrerioLedSlotProfileName));
                    ASlotProfileName = new string(getColourInfo.szName);
                    // The char array is fixed-length, so the name is cut at the first terminator.
                    // For example, "ABC" followed by '\0' padding gives IndexOf = 3, and
                    // Substring(0, 3) = "ABC".
                    int nIndex = ASlotProfileName.IndexOf("\0");
                    if (nIndex > 0)
                    {
                        ASlotProfileName = ASlotProfileName.Substring(0, nIndex);
                    }

                    Util.PrintDebug("Get Talrerio Led Slot Profile Name: " + ASlotProfileName);
                    bSuc = true;
                }
            }
            catch (Exception ex)
            {
                // On failure or an exception, ASlotProfileName keeps the caller's value and false
                // is returned.
                Util.PrintDebug(ex.Message);
            }
            // Freed after the try/catch so the buffer is released on both the success and the
            // exception paths.
            Marshal.FreeHGlobal(pColourInfo);
            return bSuc;
        }
        /// <summary>
        /// Sets the name of a lED profile slot in the profile flash memory
        /// </summary>
        /// <param name="dwIdx">The lED profile slot to set</param>
        /// <param name="ASlotProfileName">The new name of the profile</param>
        /// <returns>If the operation is successful</returns>
        public bool SetTalrerioLedSlotProfileName(uint dwIdx, string ASlotProfileName)
        {
            bool bSuc = false;
            CTHIDDEVICECONTROL_TalrerioLedSlotProfileName ctHIDDEVICECONTROL_TalrerioLedSlotProfileName = new CTHIDDEVICECONTROL_TalrerioLedSlotProfileName();
            // The buffer is sized before the fields are set. StructureToPtr below copies the
            // filled struct into it.
            IntPtr pParam = Marshal.AllocHGlobal(Marshal.SizeOf(ctHIDDEVICECONTROL_TalrerioLedSlotProfileName));

            ctHIDDEVICECONTROL_TalrerioLedSlotProfileName.dwIndex = dwIdx;
            // A fresh 257-char array, zero-initialised, replaces szName. The name plus its '\0'
            // terminator must fit, which allows up to 256 characters.
            ctHIDDEVICECONTROL_TalrerioLedSlotProfileName.szName = new char[257];
            // Copies the name's characters to the start of the array. For example, "Gaming" fills
            // indices 0–5.
            Array.Copy(ASlotProfileName.ToCharArray(), ctHIDDEVICECONTROL_TalrerioLedSlotProfileName.szName, ASlotProfileName.ToCharArray().Length);
            // Writes the terminator right after the name, at index 6 for "Gaming". The remaining
            // entries are already '\0'.
            ctHIDDEVICECONTROL_TalrerioLedSlotProfileName.szName[ASlotProfileName.ToCharArray().Length] = '\0';

            Marshal.StructureToPtr(ctHIDDEVICECONTROL_TalrerioLedSlotProfileName, pParam, false);
            uint ProfileID = 0;
            try
            {
                // Uses the LED slot profile store message. The name and index travel in the buffer
                // just marshalled.
                uint nRet = this.HIDCtrl.SetDeviceControlParam(SETDEVICECONTROL_Msg.SETDEVICECONTROL_Msg_TalrerioLedSlotProfileStore, pParam, ProfileID);
                if (nRet == HRes.S_OK)
                {
                    Util.PrintDebug("Set Talrerio Led Slot Profile Name: " + ASlotProfileName);
                    bSuc = true;
                }
            }
            catch (Exception ex)
            {
                Util.PrintDebug(ex.Message);
            }
            // Freed after the try/catch on both the success and the exception paths.
            Marshal.FreeHGlobal(pParam);
            return bSuc;
        }

        /// <summary>
        /// Sets the name of an audio slot profile in the profile flash memory
        /// </summary>
        /// <param name="dwIdx">The lED profile slot to set</param>
        /// <param name="AAudioProfileName">The new name of the profile</param>
        /// <returns>If the operation is successful</returns>
        public bool SetTalrerioAudioSlotProfileName(uint dwIdx, string AAudioProfileName)
        {
            bool bSuc = false;
            CTHIDDEVICECONTROL_ProfileName ctHIDDEVICECONTROL_ProfileName = new CTHIDDEVICECONTROL_ProfileName();
            // Sized from the generic profile-name struct, which carries a profile type as well as
            // the index and name.
            IntPtr pParam = Marshal.AllocHGlobal(Marshal.SizeOf(ctHIDDEVICECONTROL_ProfileName));

            // Marks the name as an audio profile. LED slot names go through
            // SetTalrerioLedSlotProfileName with a different message.
            ctHIDDEVICECONTROL_ProfileName.paramProfileTypeID = PROFILETYPEID.PROFILETYPEID_Audio;
            // The index is narrowed to a byte, so values above 255 wrap. For example, 256 becomes
            // 0 and 300 becomes 44.
            ctHIDDEVICECONTROL_ProfileName.dwIndex = (byte)dwIdx;
            // The name is assigned as a string directly, unlike the LED variant, which builds a
            // terminated char array by hand.
            ctHIDDEVICECONTROL_ProfileName.szName = AAudioProfileName;

            Marshal.StructureToPtr(ctHIDDEVICECONTROL_ProfileName, pParam, false);
            uint ProfileID = 0;
            try
            {
                // Sent with the audio slot profile store message. True is returned only on S_OK.
                uint nRet = this.HIDCtrl.SetDeviceControlParam(SETDEVICECONTROL_Msg.SETDEVICECONTROL_Msg_TalrerioAudioSlotProfileStore, pParam, ProfileID);
                if (nRet == HRes.S_OK)
                {
                    Util.PrintDebug("Set Talrerio Audio Slot Profile Name: " + ctHIDDEVICECONTROL_ProfileName.szName);
                    bSuc = true;
                }
            }
            catch (Exception ex)
            {
                Util.PrintDebug(ex.Message);
            }
            Marshal.FreeHGlobal(pParam);
            return bSuc;
        }

        /// <summary>
        /// Gets the maximum length of an LED slot profile name
        /// </summary>
        /// <param name="AMaxLen">A reference to a value which is filled in by this function</param>
        /// <returns>If the operation is successful</returns>
        public bool GetTalrerioLedSlotProfileNameMaxLength(ref int AMaxLen)
        {
            bool bSuc = false;

            // An empty struct is marshalled in. The device fills the supported-info fields in the
            // same buffer.
            CTHIDDEVICECONTROL_TalrerioLedSlotProfileNameSupportedInfo info = new CTHIDDEVICECONTROL_TalrerioLedSlotProfileNameSupportedInfo();

            IntPtr pColourInfo = Marshal.AllocHGlobal(Marshal.SizeOf(info));
            Marshal.StructureToPtr(info, pColourInfo, false);
            uint ProfileID = 0;
            try
            {
                // Queries the name-length limit that applies to SetTalrerioLedSlotProfileName.
                uint nRet = this.HIDCtrl.GetDeviceControlParam(GETDEVICECONTROL_Msg.GETDEVICECONTROL_Msg_TalrerioLedSlotProfileNameSupportedInfo, pColourInfo, ProfileID);
                if (nRet == HRes.S_OK)
                {
                    info = (CTHIDDEVICECONTROL_TalrerioLedSlotProfileNameSupportedInfo)Marshal.PtrToStructure(pColourInfo, typeof(CTHIDDEVICECONTROL_TalrerioLedSlotProfileNameSupportedInfo));
                    // dwMaxLen is cast to int. AMaxLen changes only when the call returns S_OK.
                    AMaxLen = (int)info.dwMaxLen;
                    bSuc = true;
                }
            }
            catch (Exception ex)
            {
                Util.PrintDebug(ex.Message);
            }
            // The buffer is freed after the try/catch on both the success and the exception paths.
            Marshal.FreeHGlobal(pColourInfo);
            return bSuc;
        }

    }
}
