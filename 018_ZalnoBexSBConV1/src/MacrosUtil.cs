/*
 * Turns keyboard key indexes into the names the macro pages show, and back again. A display name
 * is the enum name without the "CTKEYBOARD_KeyIndex_" prefix, replaced through displayNames where
 * a shorter text exists. The reverse lookup scans every enum value for that same text. WPF keys go
 * through wpfKeyNames to key index names first, so both paths end in the same texts. Keystroke
 * assignments combine a Ctrl 1 / Shift 2 / Alt 4 / Win 8 mask with one key index.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using CTHIDRpALibrary;

namespace ZalnoBex.SBConV1
{
    /// <summary>
    /// Key and button names for the macro pages: key index to display text and back, and the
    /// Ctrl 1 / Shift 2 / Alt 4 / Win 8 modifier mask of keystroke assignments.
    /// </summary>
    public static class MacrosUtil
    {
        private const string KeyPrefix = "CTKEYBOARD_KeyIndex_";

        // Reserved slots; on German and Nordic layouts (keysUnusedGN) the ISO keys use two of them.
        public static readonly CTKEYBOARD_KeyIndex[] keysReserve = { CTKEYBOARD_KeyIndex.CTKEYBOARD_KeyIndex_Invalid, CTKEYBOARD_KeyIndex.CTKEYBOARD_KeyIndex_Reserved, CTKEYBOARD_KeyIndex.CTKEYBOARD_KeyIndex_Reserved57, CTKEYBOARD_KeyIndex.CTKEYBOARD_KeyIndex_Reserved61 };
        public static readonly CTKEYBOARD_KeyIndex[] keysUnusedGN = { CTKEYBOARD_KeyIndex.CTKEYBOARD_KeyIndex_Reserved57, CTKEYBOARD_KeyIndex.CTKEYBOARD_KeyIndex_Reserved61 };
        // Macro keys, which cannot be disabled.
        public static readonly CTKEYBOARD_KeyIndex[] keysMs = { CTKEYBOARD_KeyIndex.CTKEYBOARD_KeyIndex_M1, CTKEYBOARD_KeyIndex.CTKEYBOARD_KeyIndex_M2, CTKEYBOARD_KeyIndex.CTKEYBOARD_KeyIndex_M3, CTKEYBOARD_KeyIndex.CTKEYBOARD_KeyIndex_M4, CTKEYBOARD_KeyIndex.CTKEYBOARD_KeyIndex_M5 };

        // Key index name (after the prefix) to display text, where they differ.
        private static readonly Dictionary<string, string> displayNames = new Dictionary<string, string>
        {
            { "LeftCtrl", "L-Ctrl" }, { "RightCtrl", "R-Ctrl" }, { "LeftShift", "L-Shift" }, { "RightShift", "R-Shift" },
            { "LeftAlt", "L-Alt" }, { "RightAlt", "R-Alt" }, { "LeftWindows", "Win" }, { "PadEnter", "NumEnter" },
        };

        // WPF key name to key index name, where they differ.
        private static readonly Dictionary<string, string> wpfKeyNames = new Dictionary<string, string>
        {
            { "LeftCtrl", "LeftCtrl" }, { "Escape", "Esc" }, { "Return", "Enter" }, { "Back", "Backspace" }, { "Capital", "CapsLock" },
            { "Left", "LeftArrow" }, { "Right", "RightArrow" }, { "Up", "UpArrow" }, { "Down", "DownArrow" },
            { "LWin", "LeftWindows" }, { "RWin", "LeftWindows" }, { "Apps", "Menu" }, { "Next", "PageDown" }, { "PageDown", "PageDown" },
            { "Prior", "PageUp" }, { "PageUp", "PageUp" }, { "Snapshot", "PrintScreen" }, { "PrintScreen", "PrintScreen" }, { "Scroll", "ScrollLock" },
            { "OemComma", "Comma" }, { "OemPeriod", "Fullstop" }, { "OemMinus", "Minus" }, { "OemPlus", "Equal" },
            { "OemQuestion", "ForwardSlash" }, { "Oem2", "ForwardSlash" }, { "OemSemicolon", "Semicolon" }, { "Oem1", "Semicolon" },
            { "OemQuotes", "Apostrophe" }, { "Oem7", "Apostrophe" }, { "OemOpenBrackets", "OpenBracket" }, { "Oem4", "OpenBracket" },
            { "OemCloseBrackets", "ClosedBracket" }, { "Oem6", "ClosedBracket" }, { "OemPipe", "BackSlash" }, { "Oem5", "BackSlash" },
            { "OemTilde", "BackQuote" }, { "Oem3", "BackQuote" }, { "Multiply", "PadAsterisk" }, { "Add", "PadPlus" },
            { "Subtract", "PadMinus" }, { "Divide", "PadForwardSlash" }, { "Decimal", "PadFullstop" }, { "NumLock", "PadNumLock" },
        };

        /// <summary>
        /// Values are compared as UInt64, so an enum array matches by number whatever the enum type
        /// of the value.
        /// </summary>
        public static bool IsOneOf(Array set, object value)
        {
            foreach (object item in set)
                if (Convert.ToUInt64(item) == Convert.ToUInt64(value))
                    return true;
            return false;
        }

        public static string GetKeyboardCharFromKeyIndex(CTKEYBOARD_KeyIndex keyIdx, uint uiPID)
        {
            string name = keyIdx.ToString();
            // Example: CTKEYBOARD_KeyIndex_LeftCtrl becomes "LeftCtrl", then "L-Ctrl" through
            // displayNames. A name without the exact, case-sensitive prefix stays whole.
            if (name.StartsWith(KeyPrefix))
                name = name.Substring(KeyPrefix.Length);
            string display;
            return displayNames.TryGetValue(name, out display) ? display : name;
        }

        public static CTKEYBOARD_KeyIndex GetKeyIndexFromDisplayChar(string strDisplay, uint uiPID, string strLanguage)
        {
            // A linear scan over all enum values. It takes the first prefixed value whose display
            // text matches exactly, so the result undoes GetKeyboardCharFromKeyIndex.
            foreach (CTKEYBOARD_KeyIndex keyIdx in Enum.GetValues(typeof(CTKEYBOARD_KeyIndex)))
                if (keyIdx.ToString().StartsWith(KeyPrefix) && GetKeyboardCharFromKeyIndex(keyIdx, uiPID) == strDisplay)
                    return keyIdx;
            return CTKEYBOARD_KeyIndex.CTKEYBOARD_KEYINDEX_UNKNOWN;
        }

        /// <summary>The key index name (after "CTKEYBOARD_KeyIndex_") of a display text.</summary>
        public static string GetKeyNameFromDisplayChar(string strDisplay, uint uiPID, string strLanguage)
        {
            // The text is trimmed for the lookup. An unknown text is returned as it was given,
            // untrimmed, instead of a key name.
            CTKEYBOARD_KeyIndex keyIdx = GetKeyIndexFromDisplayChar(strDisplay.Trim(), uiPID, strLanguage);
            // Example: "L-Ctrl" gives CTKEYBOARD_KeyIndex_LeftCtrl and then "LeftCtrl".
            return keyIdx == CTKEYBOARD_KeyIndex.CTKEYBOARD_KEYINDEX_UNKNOWN ? strDisplay : keyIdx.ToString().Substring(KeyPrefix.Length);
        }

        public static string GetCharFromVirtualKey(Key key, uint uiPID, string strLanguage)
        {
            string name = key.ToString();
            // Digit keys drop their leading "D", so D5 gives "5". Number pad keys keep the digit
            // after "NumPad" with a "Pad" prefix, so NumPad3 gives "Pad3".
            if (key >= Key.D0 && key <= Key.D9)
                name = name.Substring(1);
            else if (key >= Key.NumPad0 && key <= Key.NumPad9)
                name = "Pad" + name.Substring(6);
            else if (!wpfKeyNames.TryGetValue(name, out name))
                name = key.ToString();
            string display;
            return displayNames.TryGetValue(name, out display) ? display : name;
        }

        /// <summary>The key of a modifier-only combination: the first modifier in the mask.</summary>
        public static CTKEYBOARD_KeyIndex GetKeyIndexFromBitmask(uint uiBitmask)
        {
            // The bits are tested in the order Ctrl, Shift, Alt, Win. Example: mask 6 (Shift and
            // Alt) gives LeftShift, and mask 0 gives UNKNOWN.
            if ((uiBitmask & 1) != 0) return CTKEYBOARD_KeyIndex.CTKEYBOARD_KeyIndex_LeftCtrl;
            if ((uiBitmask & 2) != 0) return CTKEYBOARD_KeyIndex.CTKEYBOARD_KeyIndex_LeftShift;
            if ((uiBitmask & 4) != 0) return CTKEYBOARD_KeyIndex.CTKEYBOARD_KeyIndex_LeftAlt;
            if ((uiBitmask & 8) != 0) return CTKEYBOARD_KeyIndex.CTKEYBOARD_KeyIndex_LeftWindows;
            return CTKEYBOARD_KeyIndex.CTKEYBOARD_KEYINDEX_UNKNOWN;
        }

        /// <summary>Text of a keystroke assignment: modifier mask, then key index.</summary>
        public static string FormatKeySequence(uint uiData1, uint uiData2, uint uiData3, uint uiData4, uint uiPID)
        {
            List<string> parts = new List<string>();
            // Modifier texts always appear in the order Ctrl, Shift, Alt, Win, whatever order they
            // were pressed in. Only Win has no resource string.
            if ((uiData1 & 1) != 0) parts.Add(MalcolmUtil.GetResourceString("resStrKeyCtrl"));
            if ((uiData1 & 2) != 0) parts.Add(MalcolmUtil.GetResourceString("resStrKeyShift"));
            if ((uiData1 & 4) != 0) parts.Add(MalcolmUtil.GetResourceString("resStrKeyAlt"));
            if ((uiData1 & 8) != 0) parts.Add("Win");
            CTKEYBOARD_KeyIndex keyIdx = (CTKEYBOARD_KeyIndex)uiData2;
            // The key is left out when uiData2 is not a defined key index, or when it is the
            // mask's first modifier. So a Ctrl-only assignment with key LeftCtrl shows the Ctrl
            // text once.
            if (Enum.IsDefined(typeof(CTKEYBOARD_KeyIndex), keyIdx) && keyIdx != GetKeyIndexFromBitmask(uiData1))
                parts.Add(GetKeyboardCharFromKeyIndex(keyIdx, uiPID));
            // Example: mask 3 with key A gives the Ctrl text + the Shift text + "A". No modifiers
            // and no valid key give an empty string.
            return string.Join(" + ", parts);
        }

        public static string GetButtonNameFromIndex(CTMOUSE_ButtonIndex buttonIdx)
        {
            // Example: CTMOUSE_ButtonIndex_Left would give "Left".
            return buttonIdx.ToString().Replace("CTMOUSE_ButtonIndex_", "");
        }
    }
}
