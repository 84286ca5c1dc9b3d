/*
 * Reads and writes mouse LED state and LED or audio slot profile data by marshalling structures
 * into unmanaged blocks and passing them to HIDCtrl get and set calls. The mouse readers share one
 * sequence: build an LED V2 settings structure, copy it into a block, initialise a colour
 * structure 76 bytes into that block, run the get call, query groups, patterns, LED ids and colour
 * layers from it, then release the colour structure and free the block. GetLEDColor and its slot
 * variant follow the same order with the slot colour structure, storing results in the class's
 * shared Group colour fields and NumLEDGroup. The slot-profile methods copy, swap, size and name
 * slots with one device-control call each, freeing their block afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Media;
namespace Talrerio.Platform.HIDMgr
{
    public partial class HIDControl
    {
        /// <summary>
        /// Reads the current LED V2 state of each requested mouse LED and reports it only through
        /// the CBMouseXLogo and CBMousePerKeyInfo callbacks, with nothing returned to the caller
        /// but a status. For each entry it turns the mouse index into a group number, reads that
        /// group's pattern, LED ids and colour layers from the filled block, and chooses the batch
        /// or per-layer callback. Returns false for an empty list or a thrown exception; otherwise
        /// true only when the last status assigned in the sequence is S_OK.
        /// </summary>
        public bool GetIndividualLEDColorForMouse(List<CTHIDRpALibrary.CTMOUSE_LEDIndex> AButtonIDList)
        {
            // The list must be non-null, since Count is read before any check.
            int count = AButtonIDList.Count;
            // An empty list returns before any settings are built or unmanaged memory is
            // allocated.
            if (count <= 0) return false;

            // Starts at E_FAIL and is overwritten by nearly every HIDCtrl call, so the final
            // return reflects whichever status call ran last.
            UInt32 m_hResult = HRes.E_FAIL;
            // Passed unchanged to every HIDCtrl call in this method.
            UInt32 dwFlags = 0;                           // Future use (not used)

            CTHIDRpALibrary.GETGENERALCONTROLPARAM_GetLedV2Settings GetLedV2SettingsParam = new CTHIDRpALibrary.GETGENERALCONTROLPARAM_GetLedV2Settings();
            // The flag assignments that follow must stay after this call, or the defaults it
            // writes would replace them.
            InitGetSetLedV2Settings(ref GetLedV2SettingsParam);

            GetLedV2SettingsParam.fGlobal = false;
            // Same as !bKeyboardOnOffAvailable: the master LED state is ignored only when the
            // on/off feature is not available.
            GetLedV2SettingsParam.fIgnoreMasterLedState = bKeyboardOnOffAvailable ? false : true;
            // Colour data is requested here because every path below reads colour layers.
            GetLedV2SettingsParam.fIgnoreColour = false;

            // One unmanaged block holds the marshalled settings; the get call works on it, and
            // every later retrieve call reads the colour structure that starts 76 bytes into the
            // same block.
            IntPtr dwTalrerioLedV2StsBuffer = Marshal.AllocHGlobal(Marshal.SizeOf(GetLedV2SettingsParam));
            // fDeleteOld is false because the block is fresh from AllocHGlobal and holds no
            // earlier marshalled data to release.
            Marshal.StructureToPtr(GetLedV2SettingsParam, dwTalrerioLedV2StsBuffer, false);

            // Initialise data buffer.
            m_hResult = HIDCtrl.InitialiseLedV2ColourStructure(dwTalrerioLedV2StsBuffer + 76,
                                                        dwFlags
                                                        );



            // Get info
            try
            {
                // Runs after the colour structure at +76 has been initialised; its status replaces
                // the initialise status, so only this call's result decides whether the group data
                // is read.
                m_hResult = HIDCtrl.GetGeneralControlParam(
                                                CTHIDRpALibrary.GETGENERALCONTROL_Msg.GETGENERALCONTROL_SETGETLEDV2SETTINGS,
                                                dwTalrerioLedV2StsBuffer,
                                                dwFlags// Flags// Read/Write (Read only)
                                                );
            }
            catch (Exception ex)
            {
                Util.PrintDebug(ex.Message);
                return false;
            }

            // Only on S_OK is the block read; any other status goes to the log message and the
            // free below, and the method returns false.
            if (m_hResult == HRes.S_OK)
            {
                UInt32 uNumOfLEDGroup = 0;
                m_hResult = HIDCtrl.RetrieveNumLedV2GroupsFromColourStructure(dwTalrerioLedV2StsBuffer + 76,
                                                      ref uNumOfLEDGroup, // Num LED Groups
                                                      dwFlags
                                                      );

                // One pass per requested mouse LED; groups are looked up by value, so a duplicate
                // entry is read and reported twice.
                for (int count_index = 0; count_index < count; count_index++)
                {
                    // The mouse LED index value is used directly as the LED V2 group number,
                    // except for the two indices remapped below.
                    UInt32 uLEDGroup = (UInt32)AButtonIDList[count_index];

                    // unchecked lets the enum constant convert to UInt32 even if its value lies
                    // outside that range, where a constant conversion would otherwise fail to
                    // compile. The two indices checked here are replaced by explicit V2 group
                    // numbers; any other index passes through unchanged.
                    if (uLEDGroup == unchecked((UInt32)CTHIDRpALibrary.CTMOUSE_LEDIndex.CTMOUSE_LEDINDEX_TALRERIO_XLOGO))
                        uLEDGroup = (UInt32)CTHIDRpALibrary.CTLED_V2_Group.CTLED_V2_GROUP_6_XLOGO;

                    if (uLEDGroup == unchecked((UInt32)CTHIDRpALibrary.CTMOUSE_LEDIndex.CTMOUSE_LEDINDEX_TALRERIO_WHEEL))
                        uLEDGroup = (UInt32)CTHIDRpALibrary.CTLED_V2_Group.CTLED_V2_GROUP_4_WHEEL;

                    // Placeholder cast from UInt32.MaxValue; if the retrieve call leaves the
                    // pattern unwritten, this value is what reaches the pattern test and the
                    // callbacks.
                    CTHIDRpALibrary.CTLED_Pattern APattern = (CTHIDRpALibrary.CTLED_Pattern)UInt32.MaxValue;
                    try
                    {
                        // Every per-group read uses the same colour structure at +76, so all of
                        // them must finish before that structure is released after the loop.
                        m_hResult = HIDCtrl.RetrieveLedV2PatternOfGroupFromColourStructure(dwTalrerioLedV2StsBuffer + 76,
                                                    uLEDGroup,    // LED Group
                                                    ref APattern,    // Pattern
                                                    dwFlags
                                                    );

                        UInt32 uNumOfIDInGroup = 0;
                        m_hResult = HIDCtrl.RetrieveNumLedV2InGroupFromColourStructure(dwTalrerioLedV2StsBuffer + 76,
                                                    uLEDGroup,     // LED Group
                                                    ref uNumOfIDInGroup, // Num LEDs
                                                    dwFlags
                                                    );

                        // Each pass overwrites LEDTemp, so after the loop it holds the id at the
                        // group's last LED index, or stays 0 when the group reports no LEDs.
                        // Example: a group with ids 3, 4 and 5 leaves LEDTemp at 5, and that
                        // single id tags every colour layer reported below.
                        UInt32 LEDTemp = 0;
                        for (UInt32 uLEDInGroup = 0; uLEDInGroup < uNumOfIDInGroup; uLEDInGroup++)
                        {
                            // Get id
                            m_hResult = HIDCtrl.RetrieveLedV2IDFromColourStructure(dwTalrerioLedV2StsBuffer + 76,
                                                                uLEDGroup,      // LED Group
                                                                uLEDInGroup,    // LED Index
                                                                ref LEDTemp, // returned LED id
                                                                dwFlags
                                                                );
                        }

                        UInt32 nNumOfColour = 0;
                        // Find how many colour layers are in group.
                        m_hResult = HIDCtrl.RetrieveNumLedV2ColourLayersFromColourStructure(dwTalrerioLedV2StsBuffer + 76,
                                                        uLEDGroup, ref nNumOfColour, dwFlags);

                        // The batch path is taken only when all three hold: the X logo group, the
                        // multi-colour pattern and exactly seven colour layers, matching the fixed
                        // seven-element array below. Any other combination, including the X logo
                        // with another pattern or layer count, falls to the per-layer path.
                        if (uLEDGroup == (UInt32)CTHIDRpALibrary.CTLED_V2_Group.CTLED_V2_GROUP_6_XLOGO &&
                            APattern == CTHIDRpALibrary.CTLED_Pattern.CTLED_PATTERN_MULTI_COLOUR &&
                            nNumOfColour == 7)
                        {
                            // Sized 7 to match the layer count tested above, so index j never runs
                            // past the end.
                            CTHIDRpALibrary.CTColour[] tempCTColour = new CTHIDRpALibrary.CTColour[7];
                            for (UInt32 j = 0; j < nNumOfColour; j++)
                            {
                                CTHIDRpALibrary.CTColour Colour_V2 = new CTHIDRpALibrary.CTColour();
                                // Each layer gets its own small block: marshalled empty, filled by
                                // the retrieve call, copied back into managed form, then freed
                                // before the next layer.
                                IntPtr dwPtrStructure = Marshal.AllocHGlobal(Marshal.SizeOf(Colour_V2));
                                Marshal.StructureToPtr(Colour_V2, dwPtrStructure, false);
                                m_hResult = HIDCtrl.RetrieveLedV2ColourFromColourStructure(dwTalrerioLedV2StsBuffer + 76,
                                                                uLEDGroup,    // LED Group
                                                                j,           // Colour layer
                                                                dwPtrStructure,
                                                                dwFlags
                                                                );
                                // PtrToStructure returns a copy, so freeing the block on the next
                                // line leaves the stored array entry intact.
                                tempCTColour[j] = (CTHIDRpALibrary.CTColour)Marshal.PtrToStructure(dwPtrStructure, typeof(CTHIDRpALibrary.CTColour));
                                Marshal.FreeHGlobal(dwPtrStructure);
                            }

                            // The callback receives the seven colours in layer order 0 to 6 in one
                            // call.
                            CBMouseXLogo(tempCTColour); //ignore speed for simulate
                        }
                        else
                        {
                            // Per-layer path: each colour layer triggers one callback, so a group
                            // with three layers gives three calls with the same LED id and
                            // pattern.
                            for (UInt32 j = 0; j < nNumOfColour; j++)
                            {
                                CTHIDRpALibrary.CTColour Colour_V2 = new CTHIDRpALibrary.CTColour();
                                IntPtr dwPtrStructure = Marshal.AllocHGlobal(Marshal.SizeOf(Colour_V2));
                                Marshal.StructureToPtr(Colour_V2, dwPtrStructure, false);
                                m_hResult = HIDCtrl.RetrieveLedV2ColourFromColourStructure(dwTalrerioLedV2StsBuffer + 76,
                                                                uLEDGroup,    // LED Group
                                                                j,           // Colour layer
                                                                    dwPtrStructure,
                                                                    dwFlags
                                                                    );

                                // The managed colour is copied out before the free, so the
                                // callback below never touches released memory.
                                Colour_V2 = (CTHIDRpALibrary.CTColour)Marshal.PtrToStructure(dwPtrStructure, typeof(CTHIDRpALibrary.CTColour));
                                Marshal.FreeHGlobal(dwPtrStructure);

                                // With no subscriber the layers are still read, but nothing is
                                // reported.
                                if (CBMousePerKeyInfo != null)
                                    CBMousePerKeyInfo((CTHIDRpALibrary.CTMOUSE_LEDIndex)LEDTemp, APattern, Colour_V2, GetLedV2SettingsParam.dwPeriodicTimeInMilliseconds);//CB SIMULATE
                            }
                        }


                    }
                    catch (Exception ex)
                    {
                        Util.PrintDebug(ex.Message);
                        return false;
                    }
                }

                // All done.
                HIDCtrl.ReleaseLedV2ColourStructure(dwTalrerioLedV2StsBuffer + 76, dwFlags);

            }
            else
            {
                Util.PrintDebug("GETGENERALCONTROL_Msg_GetLedV2Settings FAILED.");
            }

            // Reached on both the success and failure branches once the get call has returned
            // without throwing.
            Marshal.FreeHGlobal(dwTalrerioLedV2StsBuffer);
            // On success this is the status of the last HIDCtrl call in the loop, usually the
            // final colour retrieve; a failure on an earlier group does not carry forward if a
            // later call succeeds.
            if (m_hResult == HRes.S_OK)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reads the same per-group LED data as the callback-only overload but also returns it: for
        /// each requested LED it appends the group's pattern to APatternList and one colour to
        /// AColorList. Either list may be null to skip it; with AColorList null, LED ids and colour
        /// layers are not read at all. The callback fires only when bSimulateOnUI is true and a
        /// subscriber exists. Empty input, failed status and exceptions give false as in the other
        /// overload.
        /// </summary>
        public bool GetIndividualLEDColorForMouse(List<CTHIDRpALibrary.CTMOUSE_LEDIndex> AButtonIDList, ref List<Color> AColorList, ref List<CTHIDRpALibrary.CTLED_Pattern> APatternList, bool bSimulateOnUI = false)
        {
            int count = AButtonIDList.Count;
            // An empty list returns false before anything is allocated, leaving both output lists
            // untouched.
            if (count <= 0) return false;

            UInt32 m_hResult = HRes.E_FAIL;
            UInt32 dwFlags = 0;                           // Future use (not used)

            CTHIDRpALibrary.GETGENERALCONTROLPARAM_GetLedV2Settings GetLedV2SettingsParam = new CTHIDRpALibrary.GETGENERALCONTROLPARAM_GetLedV2Settings();
            InitGetSetLedV2Settings(ref GetLedV2SettingsParam);

            GetLedV2SettingsParam.fGlobal = false;
            // Same as !bKeyboardOnOffAvailable, so the master LED state is ignored only when
            // on/off control is unavailable.
            GetLedV2SettingsParam.fIgnoreMasterLedState = bKeyboardOnOffAvailable ? false : true;
            GetLedV2SettingsParam.fIgnoreColour = false;

            // The settings and the colour structure at +76 share this one block for the whole
            // method.
            IntPtr dwTalrerioLedV2StsBuffer = Marshal.AllocHGlobal(Marshal.SizeOf(GetLedV2SettingsParam));
            Marshal.StructureToPtr(GetLedV2SettingsParam, dwTalrerioLedV2StsBuffer, false);

            // Initialise data buffer.
            m_hResult = HIDCtrl.InitialiseLedV2ColourStructure(dwTalrerioLedV2StsBuffer + 76,
                                                        dwFlags
                                                        );



            // Get info
            try
            {
                // Only a successful status from this call lets the per-group reads below run.
                m_hResult = HIDCtrl.GetGeneralControlParam(
                                                CTHIDRpALibrary.GETGENERALCONTROL_Msg.GETGENERALCONTROL_SETGETLEDV2SETTINGS,
                                                dwTalrerioLedV2StsBuffer,
                                                dwFlags// Flags// Read/Write (Read only)
                                                );
            }
            catch (Exception ex)
            {
                Util.PrintDebug(ex.Message);
                return false;
            }

            if (m_hResult == HRes.S_OK)
            {
                UInt32 uNumOfLEDGroup = 0;
                m_hResult = HIDCtrl.RetrieveNumLedV2GroupsFromColourStructure(dwTalrerioLedV2StsBuffer + 76,
                                                      ref uNumOfLEDGroup, // Num LED Groups
                                                      dwFlags
                                                      );

                for (int count_index = 0; count_index < count; count_index++)
                {
                    // Group number taken straight from the mouse index, then remapped for the two
                    // special indices below.
                    UInt32 uLEDGroup = (UInt32)AButtonIDList[count_index];

                    if (uLEDGroup == unchecked((UInt32)CTHIDRpALibrary.CTMOUSE_LEDIndex.CTMOUSE_LEDINDEX_TALRERIO_XLOGO))
                        uLEDGroup = (UInt32)CTHIDRpALibrary.CTLED_V2_Group.CTLED_V2_GROUP_6_XLOGO;

                    if (uLEDGroup == unchecked((UInt32)CTHIDRpALibrary.CTMOUSE_LEDIndex.CTMOUSE_LEDINDEX_TALRERIO_WHEEL))
                        uLEDGroup = (UInt32)CTHIDRpALibrary.CTLED_V2_Group.CTLED_V2_GROUP_4_WHEEL;

                    CTHIDRpALibrary.CTLED_Pattern APattern = (CTHIDRpALibrary.CTLED_Pattern)UInt32.MaxValue;
                    try
                    {
                        m_hResult = HIDCtrl.RetrieveLedV2PatternOfGroupFromColourStructure(dwTalrerioLedV2StsBuffer + 76,
                                                    uLEDGroup,    // LED Group
                                                    ref APattern,    // Pattern
                                                    dwFlags
                                                    );

                        // Appends rather than replaces, so entry i lines up with entry i of
                        // AButtonIDList only when the caller's list starts empty.
                        if (APatternList != null)
                            APatternList.Add(APattern);

                        if (AColorList != null)
                        {
                            //for each LED group
                            Color sumColor = new Color();

                            UInt32 uNumOfIDInGroup = 0;
                            // These reads run only when colours are requested, so a call with
                            // AColorList null never queries LED ids or layers.
                            m_hResult = HIDCtrl.RetrieveNumLedV2InGroupFromColourStructure(dwTalrerioLedV2StsBuffer + 76,
                                                        uLEDGroup,     // LED Group
                                                        ref uNumOfIDInGroup, // Num LEDs
                                                        dwFlags
                                                        );

                            UInt32 LEDTemp = 0;
                            // Each pass overwrites LEDTemp, leaving the id at the last LED index
                            // of the group, or 0 for an empty group.
                            for (UInt32 uLEDInGroup = 0; uLEDInGroup < uNumOfIDInGroup; uLEDInGroup++)
                            {
                                // Get id
                                m_hResult = HIDCtrl.RetrieveLedV2IDFromColourStructure(dwTalrerioLedV2StsBuffer + 76,
                                                                    uLEDGroup,      // LED Group
                                                                    uLEDInGroup,    // LED Index
                                                                    ref LEDTemp, // returned LED id
                                                                    dwFlags
                                                                    );
                            }

                            UInt32 nNumOfColour = 0;
                            // Find how many colour layers are in group.
                            m_hResult = HIDCtrl.RetrieveNumLedV2ColourLayersFromColourStructure(dwTalrerioLedV2StsBuffer + 76,
                                                            uLEDGroup, ref nNumOfColour, dwFlags);
                            
                            // The wheel group is read as a single layer whatever count the device
                            // reported, so only layer 0 is fetched and at most one callback fires
                            // for it.
                            if (uLEDGroup == (UInt32)CTHIDRpALibrary.CTLED_V2_Group.CTLED_V2_GROUP_4_WHEEL)
                                nNumOfColour = 1;
                            for (UInt32 j = 0; j < nNumOfColour; j++)
                            {
                                //for each LED
                                CTHIDRpALibrary.CTColour Colour_V2 = new CTHIDRpALibrary.CTColour();
                                // A fresh block per layer is filled by the retrieve call and freed
                                // straight after the copy-out below.
                                IntPtr dwPtrStructure = Marshal.AllocHGlobal(Marshal.SizeOf(Colour_V2));
                                Marshal.StructureToPtr(Colour_V2, dwPtrStructure, false);
                                m_hResult = HIDCtrl.RetrieveLedV2ColourFromColourStructure(dwTalrerioLedV2StsBuffer + 76,
                                                                uLEDGroup,    // LED Group
                                                                j,           // Colour layer
                                                                    dwPtrStructure,
                                                                    dwFlags
                                                                    );

                                Colour_V2 = (CTHIDRpALibrary.CTColour)Marshal.PtrToStructure(dwPtrStructure, typeof(CTHIDRpALibrary.CTColour));
                                Marshal.FreeHGlobal(dwPtrStructure);

                                // Callbacks fire per layer only when the caller asks for UI
                                // simulation and a subscriber exists; the colours are read either
                                // way.
                                if (bSimulateOnUI && CBMousePerKeyInfo != null)
                                {
                                    // LEDTemp cast back to a mouse LED index names the button in
                                    // the callback; it holds the id left by the loop above.
                                    CTHIDRpALibrary.CTMOUSE_LEDIndex buttonID = (CTHIDRpALibrary.CTMOUSE_LEDIndex)LEDTemp;
                                    CBMousePerKeyInfo(buttonID, APattern, Colour_V2, GetLedV2SettingsParam.dwPeriodicTimeInMilliseconds);//CB SIMULATE
                                }
                               
                                // Only layer 0 becomes the returned colour; later layers are read
                                // and may reach the callback, but do not change it. Example:
                                // layers red then blue give red.
                                if (j == 0)
                                {
                                    sumColor.A = Colour_V2.bAlpha;
                                    sumColor.R = Colour_V2.bRed;
                                    sumColor.G = Colour_V2.bGreen;
                                    sumColor.B = Colour_V2.bBlue;
                                }
                            }

                            // One colour is appended per requested LED, even when no layer was
                            // read.
                            AColorList.Add(sumColor);
                        }
                        
                    }
                    catch (Exception ex)
                    {
                        Util.PrintDebug(ex.Message);
                        // A failure inside the loop returns false with the entries already
                        // appended still in the caller's lists.
                        return false;
                    }
                }

                // All done.
                HIDCtrl.ReleaseLedV2ColourStructure(dwTalrerioLedV2StsBuffer + 76, dwFlags);

            }
            else
            {
                Util.PrintDebug("GETGENERALCONTROL_Msg_GetLedV2Settings FAILED.");
            }

            Marshal.FreeHGlobal(dwTalrerioLedV2StsBuffer);
            // Reflects the last status assigned in the loop, as in the other overload.
            if (m_hResult == HRes.S_OK)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reads the pattern and timing of one mouse LED group in two get passes. The first pass
        /// reads the group's pattern; the settings read back from that pass are adjusted,
        /// marshalled into a fresh block and sent through a second get call, whose
        /// cycles-per-minute value becomes nTimingBPS. Neither ref is written when the first get
        /// call fails; APattern is set before the second call, and the return value follows the
        /// second call's status.
        /// </summary>
        public bool GetIndividualLEDPatternTimingForMouse(CTHIDRpALibrary.CTMOUSE_LEDIndex nButtonID, ref CTHIDRpALibrary.CTLED_Pattern APattern, ref UInt32 nTimingBPS)
        {
            // Fixed at 1 so the loop below runs exactly once for the single button.
            int count = 1;

            UInt32 m_hResult = HRes.E_FAIL;
            UInt32 dwFlags = 0;                           // Future use (not used)

            CTHIDRpALibrary.GETGENERALCONTROLPARAM_GetLedV2Settings GetLedV2SettingsParam = new CTHIDRpALibrary.GETGENERALCONTROLPARAM_GetLedV2Settings();
            InitGetSetLedV2Settings(ref GetLedV2SettingsParam);

            GetLedV2SettingsParam.fGlobal = false;
            // Unlike the other readers, fIgnoreColour keeps whatever value InitGetSetLedV2Settings
            // gave it.
            GetLedV2SettingsParam.fIgnoreMasterLedState = bKeyboardOnOffAvailable ? false : true;

            IntPtr dwTalrerioLedV2StsBuffer = Marshal.AllocHGlobal(Marshal.SizeOf(GetLedV2SettingsParam));
            Marshal.StructureToPtr(GetLedV2SettingsParam, dwTalrerioLedV2StsBuffer, false);

            // Initialise data buffer.
            m_hResult = HIDCtrl.InitialiseLedV2ColourStructure(dwTalrerioLedV2StsBuffer + 76,
                                                        dwFlags
                                                        );

            // Get info
            try
            {
                m_hResult = HIDCtrl.GetGeneralControlParam(
                                                CTHIDRpALibrary.GETGENERALCONTROL_Msg.GETGENERALCONTROL_SETGETLEDV2SETTINGS,
                                                dwTalrerioLedV2StsBuffer,
                                                dwFlags// Flags// Read/Write (Read only)
                                                );
            }
            catch (Exception ex)
            {
                Util.PrintDebug(ex.Message);
                return false;
            }

            // A failed first pass skips both reads, so APattern and nTimingBPS keep the caller's
            // values.
            if (m_hResult == HRes.S_OK)
            {
                UInt32 uNumOfLEDGroup = 0;
                m_hResult = HIDCtrl.RetrieveNumLedV2GroupsFromColourStructure(dwTalrerioLedV2StsBuffer + 76,
                                                      ref uNumOfLEDGroup, // Num LED Groups
                                                      dwFlags
                                                      );

                for (int count_index = 0; count_index < count; count_index++)
                {
                    // nButtonID stands in for the list entry; the same two remappings apply.
                    UInt32 uLEDGroup = (UInt32)nButtonID;

                    if (uLEDGroup == unchecked((UInt32)CTHIDRpALibrary.CTMOUSE_LEDIndex.CTMOUSE_LEDINDEX_TALRERIO_XLOGO))
                        uLEDGroup = (UInt32)CTHIDRpALibrary.CTLED_V2_Group.CTLED_V2_GROUP_6_XLOGO;

                    if (uLEDGroup == unchecked((UInt32)CTHIDRpALibrary.CTMOUSE_LEDIndex.CTMOUSE_LEDINDEX_TALRERIO_WHEEL))
                        uLEDGroup = (UInt32)CTHIDRpALibrary.CTLED_V2_Group.CTLED_V2_GROUP_4_WHEEL;

                    CTHIDRpALibrary.CTLED_Pattern Pattern_temp = (CTHIDRpALibrary.CTLED_Pattern)UInt32.MaxValue;
                    m_hResult = HIDCtrl.RetrieveLedV2PatternOfGroupFromColourStructure(dwTalrerioLedV2StsBuffer + 76,
                                                uLEDGroup,    // LED Group
                                                ref Pattern_temp,    // Pattern
                                                dwFlags
                                                );
                    // Written before the second pass, so APattern keeps the first pass's result
                    // even if the second call fails or throws.
                    APattern = Pattern_temp;

                    // Reads back the whole settings structure as the first get call left it, so
                    // the second request starts from the values in the block rather than the local
                    // defaults.
                    GetLedV2SettingsParam = (CTHIDRpALibrary.GETGENERALCONTROLPARAM_GetLedV2Settings)Marshal.PtrToStructure(dwTalrerioLedV2StsBuffer, typeof(CTHIDRpALibrary.GETGENERALCONTROLPARAM_GetLedV2Settings));
                    // The pattern and periodic-time ignore flags are cleared for the second
                    // request, while the profile id, direction and colour ignore flags are set.
                    GetLedV2SettingsParam.fIgnoreProfileID = true;
                    GetLedV2SettingsParam.fGlobal = false;
                    GetLedV2SettingsParam.fIgnorePattern = false;
                    GetLedV2SettingsParam.fIgnorePeriodicTime = false;
                    GetLedV2SettingsParam.fIgnorePatternDirection = true;
                    GetLedV2SettingsParam.fIgnorePatternDirectionFlag = true;
                    GetLedV2SettingsParam.fIgnoreColour = true;
                    // The pattern read in the first pass is written into the request before it is
                    // marshalled.
                    GetLedV2SettingsParam.patternLed = Pattern_temp;


                    // The second pass needs a fresh block holding the modified settings. From here
                    // on, dwTalrerioLedV2StsBuffer points at the new block, and the colour
                    // structure is initialised inside it at the same +76 offset.
                    HIDCtrl.ReleaseLedV2ColourStructure(dwTalrerioLedV2StsBuffer + 76, dwFlags);
                    // Freed only after the colour structure inside it is released; once the
                    // pointer is reassigned below, the first block is no longer reachable.
                    Marshal.FreeHGlobal(dwTalrerioLedV2StsBuffer);
                    dwTalrerioLedV2StsBuffer = Marshal.AllocHGlobal(Marshal.SizeOf(GetLedV2SettingsParam));
                    // fDeleteOld is false because the block is newly allocated.
                    Marshal.StructureToPtr(GetLedV2SettingsParam, dwTalrerioLedV2StsBuffer, false);

                    // Initialise data buffer.
                    m_hResult = HIDCtrl.InitialiseLedV2ColourStructure(dwTalrerioLedV2StsBuffer + 76,
                                                                dwFlags
                                                                );

                    // This second get call sits outside any try block, so an exception here
                    // propagates to the caller instead of being logged.
                    m_hResult = HIDCtrl.GetGeneralControlParam(
                                                    CTHIDRpALibrary.GETGENERALCONTROL_Msg.GETGENERALCONTROL_SETGETLEDV2SETTINGS,
                                                    dwTalrerioLedV2StsBuffer,
                                                    dwFlags// Flags// Read/Write (Read only)
                                                    );


                    // Read back again because the get call writes its results into the unmanaged
                    // block, not into the managed copy.
                    GetLedV2SettingsParam = (CTHIDRpALibrary.GETGENERALCONTROLPARAM_GetLedV2Settings)Marshal.PtrToStructure(dwTalrerioLedV2StsBuffer, typeof(CTHIDRpALibrary.GETGENERALCONTROLPARAM_GetLedV2Settings));
                    // Passed through without conversion; nTimingBPS is written whether or not the
                    // second get call succeeded.
                    nTimingBPS = GetLedV2SettingsParam.dwPeriodicTimeInCyclesPerMinute;

                }

                // All done.
                HIDCtrl.ReleaseLedV2ColourStructure(dwTalrerioLedV2StsBuffer + 76, dwFlags);

            }
            else
            {
                Util.PrintDebug("GETGENERALCONTROL_Msg_GetLedV2Settings FAILED.");
            }

            Marshal.FreeHGlobal(dwTalrerioLedV2StsBuffer);
            // The status here is the second get call's, since nothing after it assigns m_hResult.
            if (m_hResult == HRes.S_OK)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs the shared LED V2 get sequence and reads the group count from the block, then
        /// releases the colour structure and frees the block. Returns true only when the get call
        /// succeeds and the group-count read reports S_OK; an exception from the get call returns
        /// false.
        /// </summary>
        public bool GetWheelLEDColorForMouse(ref Color AColor, ref CTHIDRpALibrary.CTLED_Pattern APattern, ref UInt32 nTimingBPS)
        {
            UInt32 m_hResult = HRes.E_FAIL;
            UInt32 dwFlags = 0;                           // Future use (not used)

            CTHIDRpALibrary.GETGENERALCONTROLPARAM_GetLedV2Settings GetLedV2SettingsParam = new CTHIDRpALibrary.GETGENERALCONTROLPARAM_GetLedV2Settings();
            InitGetSetLedV2Settings(ref GetLedV2SettingsParam);

            GetLedV2SettingsParam.fGlobal = false;
            // Same as !bKeyboardOnOffAvailable, as in the other mouse readers.
            GetLedV2SettingsParam.fIgnoreMasterLedState = bKeyboardOnOffAvailable ? false : true;
            GetLedV2SettingsParam.fIgnoreColour = false;


            // Settings and colour structure share this block, with the colour structure 76 bytes
            // in.
            IntPtr dwTalrerioLedV2StsBuffer = Marshal.AllocHGlobal(Marshal.SizeOf(GetLedV2SettingsParam));
            Marshal.StructureToPtr(GetLedV2SettingsParam, dwTalrerioLedV2StsBuffer, false);

            // Initialise data buffer.
            m_hResult = HIDCtrl.InitialiseLedV2ColourStructure(dwTalrerioLedV2StsBuffer + 76,
                                                        dwFlags
                                                        );

            // Get info
            try
            {
                m_hResult = HIDCtrl.GetGeneralControlParam(
                                                CTHIDRpALibrary.GETGENERALCONTROL_Msg.GETGENERALCONTROL_SETGETLEDV2SETTINGS,
                                                dwTalrerioLedV2StsBuffer,
                                                dwFlags// Flags// Read/Write (Read only)
                                                );
            }
            catch (Exception ex)
            {
                Util.PrintDebug(ex.Message);
                return false;
            }

            if (m_hResult == HRes.S_OK)
            {
                UInt32 uNumOfLEDGroup = 0;
                m_hResult = HIDCtrl.RetrieveNumLedV2GroupsFromColourStructure(dwTalrerioLedV2StsBuffer + 76,
                                                      ref uNumOfLEDGroup, // Num LED Groups
                                                      dwFlags
                                                      );
                // The colour structure is released before the block that contains it is freed
                // below.
                HIDCtrl.ReleaseLedV2ColourStructure(dwTalrerioLedV2StsBuffer + 76, dwFlags);
            }
            else
            {
                Util.PrintDebug("GETGENERALCONTROL_Msg_GetLedV2Settings FAILED.");
            }

            Marshal.FreeHGlobal(dwTalrerioLedV2StsBuffer);
            if (m_hResult == HRes.S_OK)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reads the colours of the active LED slot through the slot colour structure and stores
        /// layer 0 of each group into the shared Group colour fields, one field set per case. The
        /// slot comes from GetCurrentLEDActiveSlot and the pattern from GetCurrentActiveLEDPattern;
        /// a pattern value of 0 stops the read and returns false. Under the uniform pattern the
        /// reported group count is also saved in NumLEDGroup.
        /// </summary>
        public bool GetLEDColor()
        {
            UInt32 m_hResult = HRes.E_FAIL;
            UInt32 dwFlags = 0;                           // Future use (not used)

            // GetLEDColor passes 0 here, where GetLEDColorForPersonalBySlotIndes passes 1 to the
            // same initialiser.
            UInt32 paramIndex = 0;
            UInt32 paramSlotIndex = (UInt32)GetCurrentLEDActiveSlot();                        // Slot index (8 slots to select from)
            CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetTalrerioLedColour dwTalrerioLedSts = new CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetTalrerioLedColour();

            CTHIDRpALibrary.CTLED_Pattern APattern = (CTHIDRpALibrary.CTLED_Pattern)GetCurrentActiveLEDPattern();

            IntPtr dwTalrerioLedStsBuffer = Marshal.AllocHGlobal(Marshal.SizeOf(dwTalrerioLedSts));
            Marshal.StructureToPtr(dwTalrerioLedSts, dwTalrerioLedStsBuffer, false);
            // Checked after the block is allocated, so the early return frees it first.
            if (APattern == 0)
            {
                Marshal.FreeHGlobal(dwTalrerioLedStsBuffer);
                return false;
            }

            // Slot, pattern and index are set into the structure here, before the get call runs.
            m_hResult = HIDCtrl.InitialiseLedColourStructure(dwTalrerioLedStsBuffer,
                                                               paramIndex,
                                                               paramSlotIndex,
                                                               APattern,
                                                               dwFlags);
            if (m_hResult == HRes.S_OK)
            {
                // Get info
                try
                {
                    // Runs only when initialisation succeeded; an exception frees the block before
                    // returning false.
                    m_hResult = HIDCtrl.GetDeviceControlParam(
                                                    CTHIDRpALibrary.GETDEVICECONTROL_Msg.GETDEVICECONTROL_TALRERIOLEDSLOTCOLOUR,
                                                    dwTalrerioLedStsBuffer,
                                                    dwFlags// Flags// Read/Write (Read only)
                                                    );
                }
                catch (Exception ex)
                {
                    Util.PrintDebug(ex.Message);
                    Marshal.FreeHGlobal(dwTalrerioLedStsBuffer);
                    return false;
                }
                if (m_hResult == HRes.S_OK)
                {
                    UInt32 uNumOfLEDGroup = 0;
                    m_hResult = HIDCtrl.RetrieveNumLedGroupsFromColourStructure(dwTalrerioLedStsBuffer,
                                                          ref uNumOfLEDGroup, // Num LED Groups
                                                          dwFlags
                                                          );
                    // A failed count read is treated as zero groups, so the loop is skipped and
                    // the method's status follows this failed read.
                    if (m_hResult != HRes.S_OK)
                        uNumOfLEDGroup = 0;

                    // NumLEDGroup changes only under the uniform pattern; for any other pattern it
                    // keeps its earlier value.
                    if (APattern == CTHIDRpALibrary.CTLED_Pattern.CTLED_PATTERN_UNIFORM)
                        NumLEDGroup = uNumOfLEDGroup;

                    for (UInt32 uLEDGroup = 0; uLEDGroup < uNumOfLEDGroup; uLEDGroup++)
                    {
                        //for get led info
                        CTHIDRpALibrary.CTColour Colour = new CTHIDRpALibrary.CTColour();
                        // The block is allocated once per group and freed inside the inner loop,
                        // so this pairing holds only while NumOfColour stays 1.
                        IntPtr dwPtrStructure = Marshal.AllocHGlobal(Marshal.SizeOf(Colour));
                        Marshal.StructureToPtr(Colour, dwPtrStructure, false);
                        UInt32 NumOfColour = 1;//only one colour

                        for (UInt32 j = 0; j < NumOfColour; j++)
                        {
                            // Reads colour layer j of group uLEDGroup from the filled structure
                            // into the small block.
                            m_hResult = HIDCtrl.RetrieveLedColourFromColourStructure(
                                                dwTalrerioLedStsBuffer,
                                                uLEDGroup,
                                                j,
                                                dwPtrStructure,
                                                dwFlags
                                                );
                            // Copied out before the free, so the fields below read managed data.
                            Colour = (CTHIDRpALibrary.CTColour)Marshal.PtrToStructure(dwPtrStructure, typeof(CTHIDRpALibrary.CTColour));
                            Marshal.FreeHGlobal(dwPtrStructure);
                            // Groups are routed into fixed field sets by number; a group matching
                            // none of the cases is read and dropped by the default case.
                            switch (uLEDGroup)
                            {
                                // CTLED_COLOR_GROUP_0 writes the unsuffixed fields; each other
                                // case writes the fields with the matching numeric suffix.
                                case (UInt32)CTHIDRpALibrary.CTLED_Color_Group.CTLED_COLOR_GROUP_0:
                                    GroupAlpha = Colour.bAlpha;
                                    GroupRed = Colour.bRed;
                                    GroupGreen = Colour.bGreen;
                                    GroupBlue = Colour.bBlue;
                                    break;
                                case (UInt32)CTHIDRpALibrary.CTLED_Color_Group.CTLED_COLOR_GROUP_1:
                                    GroupAlpha1 = Colour.bAlpha;
                                    GroupRed1 = Colour.bRed;
                                    GroupGreen1 = Colour.bGreen;
                                    GroupBlue1 = Colour.bBlue;
                                    break;
                                case (UInt32)CTHIDRpALibrary.CTLED_Color_Group.CTLED_COLOR_GROUP_2:
                                    GroupAlpha2 = Colour.bAlpha;
                                    GroupRed2 = Colour.bRed;
                                    GroupGreen2 = Colour.bGreen;
                                    GroupBlue2 = Colour.bBlue;
                                    break;
                                case (UInt32)CTHIDRpALibrary.CTLED_Color_Group.CTLED_COLOR_GROUP_3:
                                    GroupAlpha3 = Colour.bAlpha;
                                    GroupRed3 = Colour.bRed;
                                    GroupGreen3 = Colour.bGreen;
                                    GroupBlue3 = Colour.bBlue;
                                    break;
                                case (UInt32)CTHIDRpALibrary.CTLED_Color_Group.CTLED_COLOR_GROUP_4:
                                    GroupAlpha4 = Colour.bAlpha;
                                    GroupRed4 = Colour.bRed;
                                    GroupGreen4 = Colour.bGreen;
                                    GroupBlue4 = Colour.bBlue;
                                    break;
                                case (UInt32)CTHIDRpALibrary.CTLED_Color_Group.CTLED_COLOR_GROUP_5:
                                    GroupAlpha5 = Colour.bAlpha;
                                    GroupRed5 = Colour.bRed;
                                    GroupGreen5 = Colour.bGreen;
                                    GroupBlue5 = Colour.bBlue;
                                    break;
                                case (UInt32)CTHIDRpALibrary.CTLED_Color_Group.CTLED_COLOR_GROUP_6:
                                    GroupAlpha6 = Colour.bAlpha;
                                    GroupRed6 = Colour.bRed;
                                    GroupGreen6 = Colour.bGreen;
                                    GroupBlue6 = Colour.bBlue;
                                    break;
                                case (UInt32)CTHIDRpALibrary.CTLED_Color_Group.CTLED_COLOR_GROUP_7:
                                    GroupAlpha7 = Colour.bAlpha;
                                    GroupRed7 = Colour.bRed;
                                    GroupGreen7 = Colour.bGreen;
                                    GroupBlue7 = Colour.bBlue;
                                    break;
                                default:
                                    break;
                            }

                        }
                    }

                    // All done.
                    HIDCtrl.ReleaseLedColourStructure(dwTalrerioLedStsBuffer, dwFlags);

                }
            }
            else
            {
                // An initialisation failure is recorded explicitly; the get call and the release
                // are both skipped.
                m_hResult = HRes.E_FAIL;
            }
            // be sure to free our allocs
            Marshal.FreeHGlobal(dwTalrerioLedStsBuffer);


            // On success the status is the last colour retrieve's; with zero groups it is the
            // group-count read's.
            if (m_hResult == HRes.S_OK)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Reads through GetLEDColorForPersonalBySlotIndes using the currently active LED slot.
        /// </summary>
        public bool GetLEDColorForPersonal()
        {
            return GetLEDColorForPersonalBySlotIndes((UInt32)GetCurrentLEDActiveSlot());
        }

        /// <summary>
        /// Same read as GetLEDColor but with initialiser index 1 and a caller-chosen slot. It has
        /// no zero-pattern check, and its switch has cases 0 to 6 only, so a group matching
        /// CTLED_COLOR_GROUP_7 lands in the default case and is dropped.
        /// </summary>
        public bool GetLEDColorForPersonalBySlotIndes(UInt32 slotid)
        {
            UInt32 m_hResult = HRes.E_FAIL;
            UInt32 dwFlags = 0;                           // Future use (not used)

            UInt32 paramIndex = 1;
            UInt32 paramSlotIndex = slotid;                        // Slot index (8 slots to select from)
            CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetTalrerioLedColour dwTalrerioLedSts = new CTHIDRpALibrary.GETDEVICECONTROLPARAM_GetTalrerioLedColour();
            IntPtr dwTalrerioLedStsBuffer = Marshal.AllocHGlobal(Marshal.SizeOf(dwTalrerioLedSts));
            Marshal.StructureToPtr(dwTalrerioLedSts, dwTalrerioLedStsBuffer, false);
            // Read after the block is allocated; unlike GetLEDColor, a zero pattern is passed to
            // the initialiser rather than rejected.
            CTHIDRpALibrary.CTLED_Pattern APattern = (CTHIDRpALibrary.CTLED_Pattern)GetCurrentActiveLEDPattern();

            m_hResult = HIDCtrl.InitialiseLedColourStructure(dwTalrerioLedStsBuffer,
                                                               paramIndex,
                                                               paramSlotIndex,
                                                               APattern,
                                                               dwFlags);
            if (m_hResult == HRes.S_OK)
            {
                // Get info
                try
                {
                    m_hResult = HIDCtrl.GetDeviceControlParam(
                                                    CTHIDRpALibrary.GETDEVICECONTROL_Msg.GETDEVICECONTROL_TALRERIOLEDSLOTCOLOUR,
                                                    dwTalrerioLedStsBuffer,
                                                    dwFlags// Flags// Read/Write (Read only)
                                                    );
                }
                catch (Exception ex)
                {
                    Util.PrintDebug(ex.Message);
                    Marshal.FreeHGlobal(dwTalrerioLedStsBuffer);
                    return false;
                }
                if (m_hResult == HRes.S_OK)
                {
                    UInt32 uNumOfLEDGroup = 0;
                    m_hResult = HIDCtrl.RetrieveNumLedGroupsFromColourStructure(dwTalrerioLedStsBuffer,
                                                          ref uNumOfLEDGroup, // Num LED Groups
                                                          dwFlags
                                                          );
                    // A failed count read becomes zero groups, so no colours are read and the
                    // method returns false.
                    if (m_hResult != HRes.S_OK)
                        uNumOfLEDGroup = 0;

                    // NumLEDGroup is updated only under the uniform pattern.
                    if (APattern == CTHIDRpALibrary.CTLED_Pattern.CTLED_PATTERN_UNIFORM)
                        NumLEDGroup = uNumOfLEDGroup;

                    for (UInt32 uLEDGroup = 0; uLEDGroup < uNumOfLEDGroup; uLEDGroup++)
                    {
                        //for get led info
                        CTHIDRpALibrary.CTColour Colour = new CTHIDRpALibrary.CTColour();
                        // Allocated once per group and freed inside the inner loop, a pairing that
                        // holds only while NumOfColour is 1.
                        IntPtr dwPtrStructure = Marshal.AllocHGlobal(Marshal.SizeOf(Colour));
                        Marshal.StructureToPtr(Colour, dwPtrStructure, false);
                        UInt32 NumOfColour = 1;//only one colour

                        for (UInt32 j = 0; j < NumOfColour; j++)
                        {
                            m_hResult = HIDCtrl.RetrieveLedColourFromColourStructure(
                                                dwTalrerioLedStsBuffer,
                                                uLEDGroup,
                                                j,
                                                dwPtrStructure,
                                                dwFlags
                                                );
                            Colour = (CTHIDRpALibrary.CTColour)Marshal.PtrToStructure(dwPtrStructure, typeof(CTHIDRpALibrary.CTColour));
                            Marshal.FreeHGlobal(dwPtrStructure);
                            
                            // With only these cases, the suffix-7 Group fields are never written
                            // by this method.
                            switch(uLEDGroup)
                            {
                                case (UInt32)CTHIDRpALibrary.CTLED_Color_Group.CTLED_COLOR_GROUP_0:
                                    GroupAlpha = Colour.bAlpha;
                                    GroupRed = Colour.bRed;
                                    GroupGreen = Colour.bGreen;
                                    GroupBlue = Colour.bBlue;
                                    break;
                                case (UInt32)CTHIDRpALibrary.CTLED_Color_Group.CTLED_COLOR_GROUP_1:
                                    GroupAlpha1 = Colour.bAlpha;
                                    GroupRed1 = Colour.bRed;
                                    GroupGreen1 = Colour.bGreen;
                                    GroupBlue1 = Colour.bBlue;
                                    break;
                                case (UInt32)CTHIDRpALibrary.CTLED_Color_Group.CTLED_COLOR_GROUP_2:
                                    GroupAlpha2 = Colour.bAlpha;
                                    GroupRed2 = Colour.bRed;
                                    GroupGreen2 = Colour.bGreen;
                                    GroupBlue2 = Colour.bBlue;
                                    break;
                                case (UInt32)CTHIDRpALibrary.CTLED_Color_Group.CTLED_COLOR_GROUP_3:
                                    GroupAlpha3 = Colour.bAlpha;
                                    GroupRed3 = Colour.bRed;
                                    GroupGreen3 = Colour.bGreen;
                                    GroupBlue3 = Colour.bBlue;
                                    break;
                                case (UInt32)CTHIDRpALibrary.CTLED_Color_Group.CTLED_COLOR_GROUP_4:
                                    GroupAlpha4 = Colour.bAlpha;
                                    GroupRed4 = Colour.bRed;
                                    GroupGreen4 = Colour.bGreen;
                                    GroupBlue4 = Colour.bBlue;
                                    break;
                                case (UInt32)CTHIDRpALibrary.CTLED_Color_Group.CTLED_COLOR_GROUP_5:
                                    GroupAlpha5 = Colour.bAlpha;
                                    GroupRed5 = Colour.bRed;
                                    GroupGreen5 = Colour.bGreen;
                                    GroupBlue5 = Colour.bBlue;
                                    break;
                                case (UInt32)CTHIDRpALibrary.CTLED_Color_Group.CTLED_COLOR_GROUP_6:
                                    GroupAlpha6 = Colour.bAlpha;
                                    GroupRed6 = Colour.bRed;
                                    GroupGreen6 = Colour.bGreen;
                                    GroupBlue6 = Colour.bBlue;
                                    break;
                                default:
                                    break;
                            }

                        }
                    }

                    // All done.
                    HIDCtrl.ReleaseLedColourStructure(dwTalrerioLedStsBuffer, dwFlags);

                }
            }
            else
            {
                // Initialisation failure skips the get call and forces a false result.
                m_hResult = HRes.E_FAIL;
            }
            // be sure to free our allocs
            Marshal.FreeHGlobal(dwTalrerioLedStsBuffer);


            if (m_hResult == HRes.S_OK)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Asks the device to copy one LED slot profile onto another by marshalling the source and
        /// destination indices into a small block and sending one set call.
        /// </summary>
        public bool CopyLEDProfile(UInt32 Source, UInt32 distination)
        {
            CTHIDRpALibrary.CTHIDDEVICECONTROL_TalrerioLedSlotProfileCopy ProfileCopy = new CTHIDRpALibrary.CTHIDDEVICECONTROL_TalrerioLedSlotProfileCopy();

            ProfileCopy.dwIndexDestination = distination;
            ProfileCopy.dwIndexSource = Source;

            IntPtr dwProfileCopy = Marshal.AllocHGlobal(Marshal.SizeOf(ProfileCopy));
            // fDeleteOld is false because the block is newly allocated.
            Marshal.StructureToPtr(ProfileCopy, dwProfileCopy, false);

            UInt32 dwFlags = 0;// Future use (not used)
            try
            {
                UInt32 uiResult = HIDCtrl.SetDeviceControlParam(
                          CTHIDRpALibrary.SETDEVICECONTROL_Msg.SETDEVICECONTROL_TALRERIOLEDSLOTPROFILECOPY,
                          dwProfileCopy,
                          dwFlags
                          );
                // Returns true whenever the set call returns without throwing; the status in
                // uiResult is not consulted.
                return true;
            }
            catch (Exception ex)
            {
                Util.PrintDebug(ex.Message);
                return false;
            }
            finally
            {
                // finally frees the block on both the success and exception paths, after the
                // return value has been chosen.
                Marshal.FreeHGlobal(dwProfileCopy);
            }
        }

        /// <summary>
        /// Same shape as CopyLEDProfile, sending the two slot indices, in the order given, in a
        /// swap structure with the swap message.
        /// </summary>
        public bool SwapLEDProfile(UInt32 SourceA, UInt32 SourceB)
        {
            CTHIDRpALibrary.CTHIDDEVICECONTROL_TalrerioLedSlotProfileSwap ProfileSwap = new CTHIDRpALibrary.CTHIDDEVICECONTROL_TalrerioLedSlotProfileSwap();

            ProfileSwap.dwIndexA = SourceA;
            ProfileSwap.dwIndexB = SourceB;

            IntPtr dwProfileSwap = Marshal.AllocHGlobal(Marshal.SizeOf(ProfileSwap));
            Marshal.StructureToPtr(ProfileSwap, dwProfileSwap, false);

            UInt32 dwFlags = 0;// Future use (not used)
            try
            {
                UInt32 uiResult = HIDCtrl.SetDeviceControlParam(
                          CTHIDRpALibrary.SETDEVICECONTROL_Msg.SETDEVICECONTROL_TALRERIOLEDSLOTPROFILESWAP,
                          dwProfileSwap,
                          dwFlags
                          );
                // As with the copy, true means only that the set call returned without throwing.
                return true;
            }
            catch (Exception ex)
            {
                Util.PrintDebug(ex.Message);
                return false;
            }
            finally
            {
                // Freed in finally, so both return paths release the block.
                Marshal.FreeHGlobal(dwProfileSwap);
            }
        }

        /// <summary>
        /// Reads the maximum profile-name length the device supports. AMaxLen is written only when
        /// the get call reports S_OK; on failure or exception it keeps the caller's value and false
        /// is returned.
        /// </summary>
        public bool GetTalrerioLedSlotProfileNameMaxLength(ref Int32 AMaxLen)
        {
            bool bRet = false;

            CTHIDRpALibrary.CTHIDDEVICECONTROL_TalrerioLedSlotProfileNameSupportedInfo LedSlotProfileNameCfg = new CTHIDRpALibrary.CTHIDDEVICECONTROL_TalrerioLedSlotProfileNameSupportedInfo();

            IntPtr dwStruct = Marshal.AllocHGlobal(Marshal.SizeOf(LedSlotProfileNameCfg));
            Marshal.StructureToPtr(LedSlotProfileNameCfg, dwStruct, false);

            UInt32 dwFlags = 0;// Future use (not used)
            try
            {
                UInt32 uiResult = HIDCtrl.GetDeviceControlParam(
                          CTHIDRpALibrary.GETDEVICECONTROL_Msg.GETDEVICECONTROL_TALRERIOLEDSLOTPROFILENAMELENGTH,
                          dwStruct,
                          dwFlags// Flags// Read/Write (Read only)
                          );
                if (uiResult == HRes.S_OK)
                {
                    // Copied out of the block the get call filled, since the managed struct above
                    // still holds its initial values.
                    LedSlotProfileNameCfg = (CTHIDRpALibrary.CTHIDDEVICECONTROL_TalrerioLedSlotProfileNameSupportedInfo)Marshal.PtrToStructure(dwStruct, typeof(CTHIDRpALibrary.CTHIDDEVICECONTROL_TalrerioLedSlotProfileNameSupportedInfo));
                    // A value above Int32.MaxValue would wrap negative in an unchecked context.
                    AMaxLen = (Int32)LedSlotProfileNameCfg.dwMaxLen;
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                Util.PrintDebug(ex.Message);
            }
            // be sure to free our allocs
            Marshal.FreeHGlobal(dwStruct);
            return bRet;

        }

        /// <summary>
        /// Reads the name stored for slot dwIdx. ASlotProfileName is written only when the get call
        /// reports S_OK; otherwise it keeps the caller's value and false is returned.
        /// </summary>
        public bool GetTalrerioLedSlotProfileName(UInt32 dwIdx, ref String ASlotProfileName)
        {
            bool bRet = false;

            CTHIDRpALibrary.CTHIDDEVICECONTROL_TalrerioLedSlotProfileName LedSlotProfileNameCfg = new CTHIDRpALibrary.CTHIDDEVICECONTROL_TalrerioLedSlotProfileName();
            // The slot index travels inside the structure, so it must be set before marshalling.
            LedSlotProfileNameCfg.dwIndex = dwIdx;


            IntPtr dwStruct = Marshal.AllocHGlobal(Marshal.SizeOf(LedSlotProfileNameCfg));
            Marshal.StructureToPtr(LedSlotProfileNameCfg, dwStruct, false);

            UInt32 dwFlags = 0;// Future use (not used)
            try
            {
                UInt32 uiResult = HIDCtrl.GetDeviceControlParam(
                          CTHIDRpALibrary.GETDEVICECONTROL_Msg.GETDEVICECONTROL_TALRERIOLEDSLOTPROFILENAME,
                          dwStruct,
                          dwFlags// Flags// Read/Write (Read only)
                          );
                if (uiResult == HRes.S_OK)
                {
                    LedSlotProfileNameCfg = (CTHIDRpALibrary.CTHIDDEVICECONTROL_TalrerioLedSlotProfileName)Marshal.PtrToStructure(dwStruct, typeof(CTHIDRpALibrary.CTHIDDEVICECONTROL_TalrerioLedSlotProfileName));
                    // The character array becomes a string at full array length, trailing NULs
                    // included, and is trimmed below.
                    ASlotProfileName = new String(LedSlotProfileNameCfg.szName);
                    // Example: an array holding Game followed by NULs gives first0 = 4 and the
                    // name Game. first0 must be above 0, so when the first character is NUL the
                    // untrimmed string is kept, and with no NUL the whole array is kept.
                    int first0 = ASlotProfileName.IndexOf("\0");
                    if(first0 > 0)
                        ASlotProfileName = ASlotProfileName.Substring(0, first0);
                    Util.PrintDebug("Get Talrerio Led Slot Profile Name: " + ASlotProfileName);
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                Util.PrintDebug(ex.Message);
            }
            // be sure to free our allocs
            Marshal.FreeHGlobal(dwStruct);
            return bRet;

        }

        /// <summary>
        /// Writes a new name for slot dwIdx. The name is copied into a 257-character array with a
        /// NUL written right after it, so it must be non-null and at most 256 characters; longer
        /// input throws from the copy or the terminator write, which run before the try block.
        /// Returns true only when the set call reports S_OK.
        /// </summary>
        public bool SetTalrerioLedSlotProfileName(UInt32 dwIdx, String ASlotProfileName)
        {
            bool bRet = false;
            CTHIDRpALibrary.CTHIDDEVICECONTROL_TalrerioLedSlotProfileName LedSlotProfileNameCfg = new CTHIDRpALibrary.CTHIDDEVICECONTROL_TalrerioLedSlotProfileName();
            LedSlotProfileNameCfg.dwIndex = dwIdx;
            // Positions after the terminator stay '\0', the array default.
            LedSlotProfileNameCfg.szName = new Char[257];
            Array.Copy(ASlotProfileName.ToCharArray(), LedSlotProfileNameCfg.szName, ASlotProfileName.ToCharArray().Length);
            // Example: a 4-character name fills indices 0 to 3 and puts the terminator at index 4.
            LedSlotProfileNameCfg.szName[ASlotProfileName.ToCharArray().Length] = '\0';

            IntPtr dwStruct = Marshal.AllocHGlobal(Marshal.SizeOf(LedSlotProfileNameCfg));
            Marshal.StructureToPtr(LedSlotProfileNameCfg, dwStruct, false);

            UInt32 dwFlags = 0;// Future use (not used)
            try
            {
                UInt32 uiResult = HIDCtrl.SetDeviceControlParam(
                          CTHIDRpALibrary.SETDEVICECONTROL_Msg.SETDEVICECONTROL_TALRERIOLEDSLOTPROFILENAME,
                          dwStruct,
                          dwFlags
                          );
                // A non-OK status returns false without logging; exceptions are logged and also
                // give false.
                if (uiResult == HRes.S_OK)
                {
                    Util.PrintDebug("Set Talrerio Led Slot Profile Name: " + ASlotProfileName);
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                Util.PrintDebug(ex.Message);
            }
            // be sure to free our allocs
            Marshal.FreeHGlobal(dwStruct);
            return bRet;

        }

        /// <summary>
        /// Sets the name of an audio settings profile through the general profile-name structure,
        /// tagged with the audio settings type, instead of the LED slot name structure and message.
        /// Returns true only when the set call reports S_OK.
        /// </summary>
        public bool SetTalrerioAudioSlotProfileName(UInt32 dwIdx, String AAudioProfileName)
        {
            bool bRet = false;
            CTHIDRpALibrary.CTHIDDEVICECONTROL_ProfileName ProfileNameCfg = new CTHIDRpALibrary.CTHIDDEVICECONTROL_ProfileName();

            ProfileNameCfg.paramProfileTypeID = CTHIDRpALibrary.PROFILETYPEID.PROFILETYPEID_AUDIOSETTINGS;
            // dwIndex is a byte, so in the default unchecked context the cast keeps only the low 8
            // bits: 5 stays 5, 260 becomes 4.
            ProfileNameCfg.dwIndex = (byte)dwIdx;
            ProfileNameCfg.szName = AAudioProfileName;

            IntPtr dwStruct = Marshal.AllocHGlobal(Marshal.SizeOf(ProfileNameCfg));
            Marshal.StructureToPtr(ProfileNameCfg, dwStruct, false);

            UInt32 dwFlags = 0;// Future use (not used)
            try
            {
                UInt32 uiResult = HIDCtrl.SetDeviceControlParam(
                          CTHIDRpALibrary.SETDEVICECONTROL_Msg.SETDEVICECONTROL_PROFILENAME,
                          dwStruct,
                          dwFlags
                          );
                if (uiResult == HRes.S_OK)
                {
                    Util.PrintDebug("Set Talrerio Audio Slot Profile Name: " + ProfileNameCfg.szName);
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                Util.PrintDebug(ex.Message);
            }
            // be sure to free our allocs
            Marshal.FreeHGlobal(dwStruct);
            // A non-OK status or a logged exception gives false; the block is freed on both paths.
            return bRet;

        }

    }
}
