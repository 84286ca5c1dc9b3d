/*
 * Edits what each key of the attached keyboard does, and keeps three views of that in step: the
 * device (through hidCtrl), the keyAssList entries shown in dg_KeyAssignment, and the fill and
 * tooltip of the key shape named "B_" + strLangPrefix + key. A keyboard shortcut is captured in
 * two steps: the key-down handler builds display text in tboxHotkey, then the key-up handler
 * parses that same text back into a modifier bitmask and a key index before sending it, so both
 * must agree on every label. Mouse functions and recorded macros are assigned through their combo
 * boxes, and repetition settings are applied by reading the selected key's macro buffer, changing
 * it and writing it back. All handlers act on KeySelected, and the flags bManSelMacroList and
 * bManSelKeyAss let code change selections without the selection handlers reacting.
 */
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Input;
using System.Windows;
using System.Windows.Media;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Threading;
using System.Diagnostics;
using System.Windows.Shapes;
using System.IO;
using System.Xml.Linq;
using System.Xml.Serialization;
using ZalnoBex.SBConV1.ViewModels;
using CTHIDRpALibrary;
using Path = System.Windows.Shapes.Path;

namespace ZalnoBex.SBConV1
{
    /// <summary>
    /// Interaction logic for MacroKeyboardPage.xaml
    /// </summary>
    public partial class MacroKeyboardPage : UserControl
    {
        /// <summary>
        /// Builds the modifier part of a hotkey label from the WPF ModifierKeys bits in uiMod,
        /// joining parts with " + ". For the two product ids tested first, Ctrl and Alt held
        /// together collapse into the single label "AltGr"; otherwise the order there is Ctrl, Alt,
        /// Shift, Win, and for other ids it is Ctrl, Shift, Alt, Win. key is only consulted to show
        /// Right Alt as "AltGr". Returns an empty string when no bit is set.
        /// </summary>
        private string FormatModifiers(uint uiMod, Key key)
        {
            string strMod = "";
            if (uiPID == 12584u
                || uiPID == 12585u)
            {
                // Ctrl+Alt takes priority: with Shift also held the result is "AltGr + " followed
                // by the Shift label, and the separate Ctrl and Alt labels never appear.
                if ((uiMod & (uint)ModifierKeys.Control) > 0
                    && (uiMod & (uint)ModifierKeys.Alt) > 0)
                {
                    strMod = "AltGr";
                }
                else
                {
                    if ((uiMod & (uint)ModifierKeys.Control) != 0)
                    {
                        if (uiPID == 12584u)
                        {
                            // For product id 12584 the Ctrl label is the literal "Strg" instead of
                            // the resource string; the key-up parser recognises both spellings.
                            strMod += "Strg";
                        }
                        else
                        {
                            strMod += MalcolmUtil.GetResourceString("resStrKeyCtrl");
                        }
                    }

                    if ((uiMod & (uint)ModifierKeys.Alt) != 0)
                    {
                        if (string.IsNullOrEmpty(strMod))
                        {
                            // When the Alt bit is set and the key itself is Right Alt, the label
                            // is "AltGr", which the key-up parser maps to the right Alt modifier
                            // bit.
                            if (key == Key.RightAlt)
                                strMod = "AltGr";
                            else
                                strMod = MalcolmUtil.GetResourceString("resStrKeyAlt");
                        }
                        else
                        {
                            if (key == Key.RightAlt)
                            {
                                strMod += " + AltGr";
                            }
                            else
                            {
                                strMod += " + " + MalcolmUtil.GetResourceString("resStrKeyAlt");
                            }
                        }
                    }
                }
                // Shift and Win are appended after the Ctrl/Alt block, so in this branch Shift
                // always follows any Alt or AltGr text.
                if ((uiMod & (uint)ModifierKeys.Shift) != 0)
                {
                    if (string.IsNullOrEmpty(strMod))
                    {
                        strMod = MalcolmUtil.GetResourceString("resStrKeyShift");
                    }
                    else
                    {
                        strMod += " + " + MalcolmUtil.GetResourceString("resStrKeyShift");
                    }                
                }

                if ((uiMod & (uint)ModifierKeys.Windows) != 0)
                {
                    if (string.IsNullOrEmpty(strMod))
                    {
                        strMod = "Win";
                    }
                    else
                    {
                        strMod += " + Win";
                    }                
                }
            }
            else
            {
                // Other products use the order Ctrl, Shift, Alt, Win; e.g. Ctrl+Shift+A gives the
                // Ctrl label, " + ", the Shift label, and the key-down handler then appends " + "
                // and the character for A.
                if ((uiMod & (uint)ModifierKeys.Control) != 0)
                {
                    if (uiPID == 12584u)
                    {
                        strMod += "Strg";
                    }
                    else
                    {
                        strMod += MalcolmUtil.GetResourceString("resStrKeyCtrl");
                    }
                }
                if ((uiMod & (uint)ModifierKeys.Shift) != 0)
                {
                    if (string.IsNullOrEmpty(strMod))
                    {
                        strMod = MalcolmUtil.GetResourceString("resStrKeyShift");
                    }
                    else
                    {
                        strMod += " + " + MalcolmUtil.GetResourceString("resStrKeyShift");
                    }
                }                
                if ((uiMod & (uint)ModifierKeys.Alt) != 0)
                {
                    if (uiPID == 12584u
                        || uiPID == 12585u)
                    {
                        if (string.IsNullOrEmpty(strMod))
                        {
                            if (key == Key.RightAlt)
                                strMod = "AltGr";
                            else
                                strMod = MalcolmUtil.GetResourceString("resStrKeyAlt");
                        }
                        else
                        {
                            if (key == Key.RightAlt)
                            {
                                strMod += " + AltGr";
                            }
                            else
                            {
                                strMod += " + " + MalcolmUtil.GetResourceString("resStrKeyAlt");
                            }
                        }
                    }
                    else
                    {
                        // Left and right Alt are both shown with the Alt resource text here.
                        if (string.IsNullOrEmpty(strMod))
                        {
                            strMod = MalcolmUtil.GetResourceString("resStrKeyAlt");
                        }
                        else
                        {
                            strMod += " + " + MalcolmUtil.GetResourceString("resStrKeyAlt");
                        }
                    }
                }
                if ((uiMod & (uint)ModifierKeys.Windows) != 0)
                {
                    if (string.IsNullOrEmpty(strMod))
                    {
                        strMod = "Win";
                    }
                    else
                    {
                        strMod += " + Win";
                    }                
                }
            }
            return strMod;
        }

        /// <summary>
        /// Captures a key combination typed into the hotkey box and shows it as text only; nothing
        /// reaches the device until key-up. The event is marked handled so the text box never
        /// inserts the typed character itself.
        /// </summary>
        private void KeyAssignment_tbPreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (!(sender is System.Windows.Controls.TextBox))
            {
                return;
            }

            Debug.WriteLine("KeyAssignment_tbPreviewKeyDown :Key_Enter " + (e.Key == System.Windows.Input.Key.Enter).ToString());

            e.Handled = true;

            // While Alt is held WPF reports Key.System and puts the real key in SystemKey, and a
            // dead key already processed reports its key in DeadCharProcessedKey; both are
            // unwrapped so the label names the physical key.
            Key GetKey = (e.Key == Key.System) ? e.SystemKey : e.Key;
            if (e.Key == Key.DeadCharProcessed)
                GetKey = e.DeadCharProcessedKey;

            // uiMod collects WPF ModifierKeys bits for display only; kb stays 0 when the pressed
            // key is itself a modifier.
            uint uiMod = 0;
            uint kb = 0;

            if ((Keyboard.Modifiers & ModifierKeys.Control) != 0)
            {
                uiMod |= (uint)ModifierKeys.Control;
            }
            if ((Keyboard.Modifiers & ModifierKeys.Shift) != 0)
            {
                uiMod |= (uint)ModifierKeys.Shift;
            }
            if ((Keyboard.Modifiers & ModifierKeys.Alt) != 0)
            {
                uiMod |= (uint)ModifierKeys.Alt;
            }
            // Windows state is read from the two Win keys directly.
            if (Keyboard.IsKeyDown(Key.LWin) || Keyboard.IsKeyDown(Key.RWin))
            {
                uiMod |= (uint)ModifierKeys.Windows;
            }
            // A modifier pressed alone contributes only to uiMod, so holding Ctrl shows just the
            // Ctrl label until a non-modifier key joins it.
            if (GetKey != Key.LeftShift && GetKey != Key.RightShift
                && GetKey != Key.LeftCtrl && GetKey != Key.RightCtrl
                && GetKey != Key.LeftAlt && GetKey != Key.RightAlt
                && GetKey != Key.LWin && GetKey != Key.RWin)
            {
                kb = (uint)GetKey;
            }
            else
            {
                kb = 0;
            }

            // With nothing usable (for instance a key that converts to Key.None, value 0) the box
            // is emptied, which makes the key-up handler return early and assign nothing.
            if (kb == 0 && uiMod == 0)
            {
                tboxHotkey.Text = "";
                return;
            }

            string strMod = FormatModifiers(uiMod, GetKey);
            // The character comes from MacrosUtil using the product id and the current input
            // language, so the same key can display differently per layout; e.g. Ctrl held then A
            // gives "<Ctrl label> + <char for A>".
            if (kb != 0)
            {
                if (string.IsNullOrEmpty(strMod))
                {
                    strMod = MacrosUtil.GetCharFromVirtualKey((GetKey), uiPID, InputLanguageManager.Current.CurrentInputLanguage.Name);
                }
                else
                {
                    strMod += " + " + MacrosUtil.GetCharFromVirtualKey((GetKey), uiPID, InputLanguageManager.Current.CurrentInputLanguage.Name);
                }
            }
            tboxHotkey.Text = strMod;
        }

        /// <summary>
        /// Guards against re-entering the key-up handler while an assignment is being applied; it
        /// is cleared on every exit path, including after an exception swallowed there.
        /// </summary>
        bool fProcessing = false;

        /// <summary>
        /// Turns the text shown in tboxHotkey back into a device assignment for KeySelected.
        /// Modifier labels are found and stripped one at a time, each setting a CTMacroMgr modifier
        /// bit, and the remaining text is mapped to a key name and parsed into a
        /// CTKEYBOARD_KeyIndex. Depending on the result the key is either cleared (when it is
        /// mapped to itself) or assigned, with keyAssList, the key shape and the device updated
        /// together.
        /// </summary>
        private void KeyAssignment_tbPreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (!(sender is System.Windows.Controls.TextBox))
            {
                return;
            }

            Debug.WriteLine("KeyAssignment_tbPreviewKeyUp: Key_Enter " + (e.Key == System.Windows.Input.Key.Enter).ToString());

            if (fProcessing)
            {
                return;
            }
            fProcessing = true;
            
            if (string.IsNullOrEmpty(tboxHotkey.Text))
            {
                fProcessing = false;
                return;
            }
            string strHotkey = tboxHotkey.Text;
            uint uiMod = 0;
            // Either the Ctrl resource text or "Strg" sets the left Ctrl bit, so labels from
            // FormatModifiers for any product id are accepted; both spellings are then removed
            // from the text.
            if ((strHotkey.Contains(MalcolmUtil.GetResourceString("resStrKeyCtrl")))
                || (strHotkey.Contains("Strg")))
            {
                uiMod |= (uint)CTMacroMgr.CTMACROMGR_K1_MOD.CTMACROMGR_K1_MOD_LCTRL;
                strHotkey = strHotkey.Replace(MalcolmUtil.GetResourceString("resStrKeyCtrl"), "");
                strHotkey = strHotkey.Replace("Strg", "");
            }
            if (strHotkey.Contains(MalcolmUtil.GetResourceString("resStrKeyShift")))
            {
                uiMod |= (uint)CTMacroMgr.CTMACROMGR_K1_MOD.CTMACROMGR_K1_MOD_LSHIFT;
                strHotkey = strHotkey.Replace(MalcolmUtil.GetResourceString("resStrKeyShift"), "");
            }
            // "AltGr" is handled before the Alt resource text, so an "AltGr" label is consumed as
            // the right Alt bit first. A Ctrl+Alt chord shown as "AltGr" therefore comes back as
            // right Alt only.
            if (strHotkey.Contains("AltGr"))
            {
                uiMod |= (uint)CTMacroMgr.CTMACROMGR_K1_MOD.CTMACROMGR_K1_MOD_RALT;
                strHotkey = strHotkey.Replace("AltGr", "");
            }
            if (strHotkey.Contains(MalcolmUtil.GetResourceString("resStrKeyAlt")))
            {
                uiMod |= (uint)CTMacroMgr.CTMACROMGR_K1_MOD.CTMACROMGR_K1_MOD_LALT;
                strHotkey = strHotkey.Replace(MalcolmUtil.GetResourceString("resStrKeyAlt"), "");
            }
            if (strHotkey.Contains("Win"))
            {
                uiMod |= (uint)CTMacroMgr.CTMACROMGR_K1_MOD.CTMACROMGR_K1_MOD_LGUI;
                strHotkey = strHotkey.Replace("Win", "");
            }

            // Once modifier labels and separators are removed only the key character is left, e.g.
            // "<Ctrl label> + A" becomes "A" with the Ctrl bit set; for a modifier-only chord the
            // text ends up empty or whitespace.
            strHotkey = strHotkey.Replace(" + ", "");
            strHotkey = MacrosUtil.GetKeyNameFromDisplayChar(strHotkey, uiPID, System.Windows.Input.InputLanguageManager.Current.CurrentInputLanguage.Name);
            bool realkey = true;

            // Reserved remains the key index when no key can be resolved.
            CTKEYBOARD_KeyIndex realKeyIndex = CTKEYBOARD_KeyIndex.CTKEYBOARD_KeyIndex_Reserved;
            try
            {
                if (!string.IsNullOrEmpty(strHotkey.Trim()))
                {
                    // For product id 12584 the key names Y and Z are exchanged before parsing.
                    if (uiPID == 12584u)
                    {
                        if (strHotkey.Trim() == "Y")
                            strHotkey = "Z";
                        else if (strHotkey.Trim() == "Z")
                            strHotkey = "Y";
                    }

                    // The key index is looked up by enum name; a name with no matching
                    // CTKEYBOARD_KeyIndex member throws, the empty catch below swallows it, and no
                    // assignment is made, though the combo boxes are still reset afterwards.
                    realKeyIndex = (CTKEYBOARD_KeyIndex)Enum.Parse(typeof(CTKEYBOARD_KeyIndex), "CTKEYBOARD_KeyIndex_" + strHotkey.Trim());
                }
                else
                {
                    // A chord made only of modifiers is assigned as the key that its modifier
                    // bitmask stands for, taken from GetKeyIndexFromBitmask.
                    realkey = false;
                    realKeyIndex = MacrosUtil.GetKeyIndexFromBitmask(uiMod);
                }

                // The entry records the selected key, its printed label on the keyboard and the
                // full display text, which is also what the grid and tooltip show.
                KeyAssignment strAss = new KeyAssignment(KeySelected,
                    MacrosUtil.GetKeyboardCharFromKeyIndex(KeySelected, uiPID)
                    , tboxHotkey.Text);

                // When an equal entry already exists, the device and the key map are left
                // unchanged.
                if (!keyAssList.Contains(strAss))
                {
                    if (realkey == false)
                    {
                        // A modifier-only chord that reproduces the selected key itself, such as
                        // Ctrl on the L-Ctrl, R-Ctrl or Strg key, Shift on a Shift key, Alt on an
                        // Alt key, Win on Win, or Enter on NumEnter, restores the key: its entry
                        // is removed and its device function set to Undefined.
                        if (KeySelected == MacrosUtil.GetKeyIndexFromDisplayChar((uiMod == 0 ? strHotkey : tboxHotkey.Text), uiPID, InputLanguageManager.Current.CurrentInputLanguage.Name)
                            || (((MacrosUtil.GetKeyboardCharFromKeyIndex(KeySelected, uiPID) == "L-Ctrl"
                            || MacrosUtil.GetKeyboardCharFromKeyIndex(KeySelected, uiPID) == "R-Ctrl"
                            || MacrosUtil.GetKeyboardCharFromKeyIndex(KeySelected, uiPID) == "Strg")
                            && uiMod == ((uint)CTMacroMgr.CTMACROMGR_K1_MOD.CTMACROMGR_K1_MOD_LCTRL))
                            || ((MacrosUtil.GetKeyboardCharFromKeyIndex(KeySelected, uiPID) == "L-Shift"
                            || MacrosUtil.GetKeyboardCharFromKeyIndex(KeySelected, uiPID) == "R-Shift")
                            && uiMod == ((uint)CTMacroMgr.CTMACROMGR_K1_MOD.CTMACROMGR_K1_MOD_LSHIFT))
                            || ((MacrosUtil.GetKeyboardCharFromKeyIndex(KeySelected, uiPID) == "L-Alt"
                            || MacrosUtil.GetKeyboardCharFromKeyIndex(KeySelected, uiPID) == "R-Alt")
                            && uiMod == ((uint)CTMacroMgr.CTMACROMGR_K1_MOD.CTMACROMGR_K1_MOD_LALT))
                            || (MacrosUtil.GetKeyboardCharFromKeyIndex(KeySelected, uiPID) == "Win"
                            && uiMod == ((uint)CTMacroMgr.CTMACROMGR_K1_MOD.CTMACROMGR_K1_MOD_LGUI))
                            || (MacrosUtil.GetKeyboardCharFromKeyIndex(KeySelected, uiPID) == "NumEnter"
                            && tboxHotkey.Text == "Enter")))
                        {
                            // SingleOrDefault relies on keyAssList holding at most one entry per
                            // key; each add path here looks for an existing entry first and
                            // updates it instead.
                            KeyAssignment rs = keyAssList.SingleOrDefault(r => r.keyIndex == KeySelected);
                            if (rs != null)
                            {
                                keyAssList.Remove(rs);
                                hidCtrl.SetMacroKeyAssignment((uint)KeySelected,
                                    CTHIDRpALibrary.CTKEYANDBUTTON_FunctionId.CTKEYANDBUTTON_FunctionId_Undefined, 0, 0, 0, 0);

                                Path path = (Path)this.FindName("B_" + strLangPrefix + KeySelected.ToString());
                                path.Fill = Brushes.Transparent;
                                path.ToolTip = null;

                                // The key map panel is hidden once the last assignment is gone.
                                if (keyAssList.Count < 1)
                                {
                                    gridKeyMap.Visibility = Visibility.Collapsed;
                                }
                            }
                        }
                        else
                        {
                            // An existing entry for the key is rewritten in place, so the grid
                            // keeps one row per key.
                            KeyAssignment ksa = keyAssList.SingleOrDefault(r => r.keyIndex == KeySelected);
                            if (ksa != null)
                            {
                                ksa.keyAssignment = tboxHotkey.Text;
                            }
                            else
                            {
                                keyAssList.Add(strAss);
                            }

                            // In this branch realKeyIndex was itself derived from uiMod, so
                            // whenever it is not Reserved the check holds and the device receives
                            // just the key index; e.g. Shift alone is sent as the Shift key with
                            // no modifier bit.
                            if (realKeyIndex != CTKEYBOARD_KeyIndex.CTKEYBOARD_KeyIndex_Reserved
                                && MacrosUtil.GetKeyIndexFromBitmask(uiMod) == realKeyIndex)
                            {
                                //clear mod, keep for display only
                                uiMod = 0;
                            }

                            // uiMod here holds CTMacroMgr modifier bits, not WPF ModifierKeys
                            // bits, and realKeyIndex is the key to emit.
                            hidCtrl.SetMacroKeyAssignment(
                                (uint)KeySelected,
                                CTHIDRpALibrary.CTKEYANDBUTTON_FunctionId.CTKEYANDBUTTON_FunctionId_KEY,
                                uiMod,
                                (uint)realKeyIndex,
                                uint.MaxValue,
                                uint.MaxValue);

                            // The key shape is coloured with the KeyAssigned brush and shows the
                            // assignment text as its tooltip.
                            Path path = (Path)this.FindName("B_" + strLangPrefix + KeySelected.ToString());
                            path.Fill = this.FindResource("KeyAssigned") as SolidColorBrush;
                            path.ToolTip = tboxHotkey.Text;
                        }
                    }
                    else
                    {
                        // With a real key, only pressing the selected key itself without modifiers
                        // clears it; any other combination is assigned with its modifier bits
                        // kept, since this path never clears them.
                        if (KeySelected == MacrosUtil.GetKeyIndexFromDisplayChar((uiMod == 0 ? strHotkey : tboxHotkey.Text), uiPID, InputLanguageManager.Current.CurrentInputLanguage.Name))
                        {
                            KeyAssignment rs = keyAssList.SingleOrDefault(r => r.keyIndex == KeySelected);
                            if (rs != null)
                            {
                                keyAssList.Remove(rs);

                                hidCtrl.SetMacroKeyAssignment((uint)KeySelected,
                                    CTHIDRpALibrary.CTKEYANDBUTTON_FunctionId.CTKEYANDBUTTON_FunctionId_Undefined, 0, 0, 0, 0);

                                Path path = (Path)this.FindName("B_" + strLangPrefix + KeySelected.ToString());
                                path.Fill = Brushes.Transparent;
                                path.ToolTip = null;

                                if (keyAssList.Count < 1)
                                {
                                    gridKeyMap.Visibility = Visibility.Collapsed;
                                }
                            }
                        }
                        else
                        {
                            KeyAssignment ksa = keyAssList.SingleOrDefault(r => r.keyIndex == KeySelected);
                            if (ksa != null)
                            {
                                ksa.keyAssignment = tboxHotkey.Text;
                            }
                            else
                            {
                                keyAssList.Add(strAss);
                            }

                            hidCtrl.SetMacroKeyAssignment((uint)KeySelected,
                                    CTHIDRpALibrary.CTKEYANDBUTTON_FunctionId.CTKEYANDBUTTON_FunctionId_KEY,
                                    uiMod,
                                    (uint)realKeyIndex,
                                    uint.MaxValue,
                                    uint.MaxValue);


                            Path path = (Path)this.FindName("B_" + strLangPrefix + KeySelected.ToString());
                            path.Fill = this.FindResource("KeyAssigned") as SolidColorBrush;
                            path.ToolTip = tboxHotkey.Text;
                        }
                    }
                }
            }
            catch { }

            // Clearing the macro and mouse selections leaves only the keyboard assignment shown in
            // the panel; these lines run even when parsing failed.
            comboxMacroList.SelectedIndex = -1;
            comboxMouseButton.SelectedIndex = -1;
            e.Handled = true;
            fProcessing = false;
        }

        private void KeyAssignment_tbLostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Applies the repetition radio buttons to the macro on KeySelected. For "repeat N times"
        /// the count is normalised first: spaces removed, unparsable text or 0 becomes 1, values
        /// above MAX_PLAY_TIME are capped, and the box is rewritten to match.
        /// </summary>
        private void click_btnRepetition(object sender, System.Windows.RoutedEventArgs e)
        {
            uint uiRepetition = 0;
            if (sender as RadioButton == btnRepeatNx) 
            {
                textbox_Repetition.Text = textbox_Repetition.Text.Replace(" ", "");
                if (!uint.TryParse(textbox_Repetition.Text, out uiRepetition))
                {
                    textbox_Repetition.Text = 1.ToString();
                    uiRepetition = 1;
                }
                if (uiRepetition < 1)
                {
                    textbox_Repetition.Text = 1.ToString();
                    uiRepetition = 1;
                }
                if (uiRepetition > MAX_PLAY_TIME)
                {
                    textbox_Repetition.Text = MAX_PLAY_TIME.ToString();
                    uiRepetition = MAX_PLAY_TIME;
                }            
            }

            // Nothing is written without a selected macro, or while bManSelMacroList is false
            // during a programmatic selection change.
            if (comboxMacroList.SelectedIndex == -1 || !bManSelMacroList)
            {
                return;
            }

            try
            {
                // The buffer is read from the device, changed in place through ref and written
                // back, so mode and loop count both live in the device's copy.
                byte[] abRecordingBuffer = hidCtrl.GetMacroBuffer((uint)KeySelected);
                if (sender as RadioButton == btnRepeatForever)
                {
                    macrosMgr.SetExecutionMode(ref abRecordingBuffer, CTMacroMgr.CTMACROMGRCFGEXECUTIONTYPE.CTMACROMGRCFGEXECUTIONTYPE_FOREVER);

                    hidCtrl.SetMacroBuffer((uint)KeySelected, abRecordingBuffer);
                }
                else if (sender as RadioButton == btnRepeatNx)
                {
                    macrosMgr.SetExecutionMode(ref abRecordingBuffer, CTMacroMgr.CTMACROMGRCFGEXECUTIONTYPE.CTMACROMGRCFGEXECUTIONTYPE_NORMAL);

                    // The stored loop count is one less than the repetitions shown; e.g. 3 in the
                    // box stores 2, and 1 stores 0. The clamp above keeps the subtraction from
                    // going below zero.
                    macrosMgr.SetNumLoop(ref abRecordingBuffer, uiRepetition - 1);

                    hidCtrl.SetMacroBuffer((uint)KeySelected, abRecordingBuffer);
                }

            }
            catch { }
        }

        /// <summary>
        /// Normalises and applies the repetition count when the box loses focus, with the same
        /// rules as the radio button: spaces removed, at least 1, at most MAX_PLAY_TIME. Unlike the
        /// radio handler it does not check bManSelMacroList and changes only the loop count, not
        /// the execution mode.
        /// </summary>
        private void lostfoc_texboxRepetition(object sender, System.Windows.RoutedEventArgs e)
        {
            Keyboard.ClearFocus();
            uint uiRepetition = 0;
            textbox_Repetition.Text = textbox_Repetition.Text.Replace(" ", "");
            if (!uint.TryParse(textbox_Repetition.Text, out uiRepetition))
            {
                textbox_Repetition.Text = 1.ToString();
                uiRepetition = 1;
            }
            if (uiRepetition < 1)
            {
                textbox_Repetition.Text = 1.ToString();
                uiRepetition = 1;
            }
            if (uiRepetition > MAX_PLAY_TIME)
            {
                textbox_Repetition.Text = MAX_PLAY_TIME.ToString();
                uiRepetition = MAX_PLAY_TIME;
            }

            if (comboxMacroList.SelectedIndex == -1)
            {
                return;
            }

            try
            {
                byte[] abRecordingBuffer = hidCtrl.GetMacroBuffer((uint)KeySelected);

                macrosMgr.SetNumLoop(ref abRecordingBuffer, uiRepetition - 1);

                hidCtrl.SetMacroBuffer((uint)KeySelected, abRecordingBuffer);
            }
            catch { }
        }

        /// <summary>
        /// Enter commits the count through the lost-focus handler; the null event argument passed
        /// on is not read there.
        /// </summary>
        private void keydown_texboxRepetition(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e == null)
                return;
            if (e.Key == Key.Return)
            {
                lostfoc_texboxRepetition(sender, null);
            }
        }

        /// <summary>
        /// Opens the macro recorder as a modal dialog for a keyboard device, preselecting the macro
        /// chosen in the combo box. MacrosList is passed by ref, so the recorder works on the list
        /// the combo box shows.
        /// </summary>
        private void click_OpenRecorder(object sender, System.Windows.RoutedEventArgs e)
        {
            MacroRecorder mr = new MacroRecorder(macrosMgr, uiPID, UserMacrosPath, ref MacrosList);
            mr.Owner = Application.Current.MainWindow;
            mr.SetDeviceType(DeviceType.Keyboard);
            if (comboxMacroList.SelectedIndex != -1)
            {
                mr.iSelectedMacro = comboxMacroList.SelectedIndex;
                mr.strLastSelectedMacros = MacrosList[comboxMacroList.SelectedIndex].recName;
            }

            mr.ShowDialog();
            // Setting -1 first means the next assignment always changes the selection, so
            // sel_comboxMacroList runs and reapplies the macro even when the recorder returns the
            // same index. Once shutdown has begun bAppRunning is false and the selection stays
            // empty.
            comboxMacroList.SelectedIndex = -1;
            if (bAppRunning)
                comboxMacroList.SelectedIndex = mr.iSelectedMacro;
        }

        /// <summary>
        /// Once this flag is false, the recorder handler above leaves the macro selection empty
        /// instead of restoring it.
        /// </summary>
        private void OnAppShuttingDown(object sender, EventArgs args)
        {
            Util.PrintDebug("MacroKeyboard OnAppShuttingDown");
            this.bAppRunning = false;
        }
        /// <summary>
        /// Toggles the key map panel; VisibilityChanged_KeyMap then resizes its grid column to
        /// match.
        /// </summary>
        private void click_btKeymap(object sender, System.Windows.RoutedEventArgs e)
        {
            if (gridKeyMap.Visibility == Visibility.Collapsed)
            {
                gridKeyMap.Visibility = Visibility.Visible;
            }
            else
            {
                gridKeyMap.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Assigns the mouse function chosen in the combo box to KeySelected. The combo index is
        /// cast straight to MouseButtonsForKeyboard, so item order must follow that enum; indices 0
        /// to 4 go to the device as button functions and 5 and above as wheel functions.
        /// </summary>
        private void sel_comboxMouseButton(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            System.Windows.Controls.ComboBox cb = sender as System.Windows.Controls.ComboBox;

            // When the device needs a firmware update the selection is reset, which raises this
            // handler again with -1, and this call then returns without assigning.
            if (hidCtrl != null && hidCtrl.NeedFWUpdate())
            {
                cb.SelectedIndex = -1;
            }

            if (cb.SelectedIndex == -1)
            {
                return;
            }

            try
            {
                KeyAssignment strAss = new KeyAssignment(KeySelected,
                    MacrosUtil.GetKeyboardCharFromKeyIndex(KeySelected, uiPID)
                    , GetMouseFunctionFromMouseCtrl((MouseButtonsForKeyboard)(uint)cb.SelectedIndex));
                if (!keyAssList.Contains(strAss))
                {
                    KeyAssignment ksa = keyAssList.SingleOrDefault(r => r.keyIndex == KeySelected);
                    if (ksa != null)
                    {
                        ksa.keyAssignment = GetMouseFunctionFromMouseCtrl((MouseButtonsForKeyboard)(uint)cb.SelectedIndex);
                    }
                    else
                    {
                        keyAssList.Add(strAss);
                    }

                    if (cb.SelectedIndex < 5)
                    {
                        hidCtrl.SetMacroKeyAssignment(
                        (uint)KeySelected,
                        CTKEYANDBUTTON_FunctionId.CTKEYANDBUTTON_FunctionId_BUTTON,
                        GetMouseBitmaskFromMouseCtrl((MouseButtonsForKeyboard)(uint)cb.SelectedIndex),
                        uint.MaxValue,
                        uint.MaxValue,
                        uint.MaxValue);
                    }
                    else if (cb.SelectedIndex > 4) // which means scroll
                    {
                        hidCtrl.SetMacroKeyAssignment(
                        (uint)KeySelected,
                        CTKEYANDBUTTON_FunctionId.CTKEYANDBUTTON_FunctionId_WHEEL,
                        GetMouseBitmaskFromMouseCtrl((MouseButtonsForKeyboard)(uint)cb.SelectedIndex),
                        uint.MaxValue,
                        uint.MaxValue,
                        uint.MaxValue);
                    }

                    Path path = (Path)this.FindName("B_" + strLangPrefix + KeySelected.ToString());
                    path.Fill = this.FindResource("KeyAssigned") as SolidColorBrush;
                    path.ToolTip = GetMouseFunctionFromMouseCtrl((MouseButtonsForKeyboard)(uint)cb.SelectedIndex);
                }

            }
            catch { }


            // Clearing the macro selection and hotkey text leaves only the mouse assignment shown.
            comboxMacroList.SelectedIndex = -1;
            tboxHotkey.Text = "";
        }

        /// <summary>
        /// Maps a mouse choice to the CTMacroMgr value the device expects: button bits for clicks,
        /// Back and Forward, wheel directions for scrolling, and 0 for any other value.
        /// </summary>
        private uint GetMouseBitmaskFromMouseCtrl(MouseButtonsForKeyboard mb)
        {
            switch (mb)
            {
                case MouseButtonsForKeyboard.LeftClick:
                    return (uint)CTMacroMgr.CTMACROMGR_K1_BUTTON.CTMACROMGR_K1_BUTTON_LBUTTON;
                case MouseButtonsForKeyboard.RightClick:
                    return (uint)CTMacroMgr.CTMACROMGR_K1_BUTTON.CTMACROMGR_K1_BUTTON_RBUTTON;
                case MouseButtonsForKeyboard.MiddleClick:
                    return (uint)CTMacroMgr.CTMACROMGR_K1_BUTTON.CTMACROMGR_K1_BUTTON_MBUTTON;
                case MouseButtonsForKeyboard.Back:
                    return (uint)CTMacroMgr.CTMACROMGR_K1_BUTTON.CTMACROMGR_K1_BUTTON_4;
                case MouseButtonsForKeyboard.Forward:
                    return (uint)CTMacroMgr.CTMACROMGR_K1_BUTTON.CTMACROMGR_K1_BUTTON_5;
                case MouseButtonsForKeyboard.ScrollUp:
                    return (uint)CTMacroMgr.CTMACROMGR_K1_WHEEL.CTMACROMGR_K1_WHEEL_UP;
                case MouseButtonsForKeyboard.ScrollDown:
                    return (uint)CTMacroMgr.CTMACROMGR_K1_WHEEL.CTMACROMGR_K1_WHEEL_DOWN;
                default:
                    return 0;
            }
        }
        /// <summary>
        /// Gives the localized label used as both the grid text and the key tooltip; any other
        /// value gives an empty string.
        /// </summary>
        private string GetMouseFunctionFromMouseCtrl(MouseButtonsForKeyboard mb)
        {
            switch (mb)
            {
                case MouseButtonsForKeyboard.LeftClick:
                    return MalcolmUtil.GetResourceString("resStrLeftClick");
                case MouseButtonsForKeyboard.RightClick:
                    return MalcolmUtil.GetResourceString("resStrRightClick");
                case MouseButtonsForKeyboard.MiddleClick:
                    return MalcolmUtil.GetResourceString("resStrMiddleClick");
                case MouseButtonsForKeyboard.Back:
                    return MalcolmUtil.GetResourceString("resStrBack");
                case MouseButtonsForKeyboard.Forward:
                    return MalcolmUtil.GetResourceString("resStrForward");
                case MouseButtonsForKeyboard.ScrollUp:
                    return MalcolmUtil.GetResourceString("resStrScrollUp");
                case MouseButtonsForKeyboard.ScrollDown:
                    return MalcolmUtil.GetResourceString("resStrScrollDown");
                default:
                    return "";
            }
        }

        /// <summary>
        /// Assigns the macro chosen in the combo box to KeySelected. The macro file is imported to
        /// check that it has keys, written to the key with SetFromFile, then the key's buffer is
        /// read back from the device, named in keyAssList, and given the execution mode and loop
        /// count shown in the repetition controls before being written again.
        /// </summary>
        private void sel_comboxMacroList(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            System.Windows.Controls.ComboBox cb = sender as System.Windows.Controls.ComboBox;

            if (cb.SelectedIndex == -1 || !bManSelMacroList)
            {
                Debug.WriteLine("sel_comboxMacroList return: " + (cb.SelectedIndex == -1).ToString() + ", " + bManSelMacroList.ToString());
                return;
            }

            // An entry whose file no longer exists is ignored, and iPrevMacro and iCurrMacro stay
            // unchanged.
            string mPath = (comboxMacroList.SelectedItem as MacRecords).recPath;
            if (!File.Exists(mPath))
                return;

            // The previous index is kept so that declining an empty macro can restore the earlier
            // choice.
            iPrevMacro = iCurrMacro;
            iCurrMacro = cb.SelectedIndex;

            CTMacroMgr.CTMACROMGRMACRODATA sdt = macrosMgr.ImportFromFile((comboxMacroList.SelectedItem as MacRecords).recPath);
            if (sdt.dwNumMacroKeys < 1)
            {
                if (MalcolmUtil.ShowMessageBox(string.Format(MalcolmUtil.GetResourceString("resStrAssignEmptyMacroConfirmation"), sdt.szMacroName), MalcolmUtil.AppName, MessageBoxButton.YesNo, MessageBoxResult.Yes) != MessageBoxResult.Yes)
                {
                    // bManSelMacroList is lowered while the old index is restored, so the
                    // resulting selection change returns early instead of assigning that macro
                    // again.
                    bManSelMacroList = false;
                    comboxMacroList.SelectedIndex = iPrevMacro;
                    iCurrMacro = iPrevMacro;
                    bManSelMacroList = true;
                    return;
                }
            }
            // Must come before GetMacroBuffer, which reads back the buffer just written for this
            // key.
            macrosMgr.SetFromFile((uint)KeySelected, mPath);

            try
            {
                byte[] abRecordingBuffer = hidCtrl.GetMacroBuffer((uint)KeySelected);
                // The text shown is the recording label plus the name stored in the buffer, not
                // the file name.
                string assignmentText = MalcolmUtil.GetResourceString("resStrMacroRecording") + ": " + macrosMgr.GetMacroName(abRecordingBuffer);

                KeyAssignment strAss = new KeyAssignment(KeySelected,
                    MacrosUtil.GetKeyboardCharFromKeyIndex(KeySelected, uiPID)
                    , assignmentText);

                if (!keyAssList.Contains(strAss))
                {
                    KeyAssignment ksa = keyAssList.SingleOrDefault(r => r.keyIndex == KeySelected);
                    if (ksa != null)
                    {
                        ksa.keyAssignment = assignmentText;
                    }
                    else
                    {
                        keyAssList.Add(strAss);
                    }

                    Path path = (Path)this.FindName("B_" + strLangPrefix + KeySelected.ToString());
                    path.Fill = this.FindResource("KeyAssigned") as SolidColorBrush;
                    path.ToolTip = assignmentText;
                }

                // The forever radio button decides the mode; otherwise the macro plays the counted
                // number of times.
                CTMacroMgr.CTMACROMGRCFGEXECUTIONTYPE eMode = btnRepeatForever.IsChecked.Value ? CTMacroMgr.CTMACROMGRCFGEXECUTIONTYPE.CTMACROMGRCFGEXECUTIONTYPE_FOREVER : CTMacroMgr.CTMACROMGRCFGEXECUTIONTYPE.CTMACROMGRCFGEXECUTIONTYPE_NORMAL;
                macrosMgr.SetExecutionMode(ref abRecordingBuffer, eMode);

                // Same clamp as the repetition handlers: spaces removed, invalid text or 0 becomes
                // 1, values above MAX_PLAY_TIME are capped, and the device stores one less than
                // the shown count.
                uint uiRepetition = 0;
                textbox_Repetition.Text = textbox_Repetition.Text.Replace(" ", "");
                if (!uint.TryParse(textbox_Repetition.Text, out uiRepetition))
                {
                    textbox_Repetition.Text = 1.ToString();
                    uiRepetition = 1;
                }
                if (uiRepetition < 1)
                {
                    textbox_Repetition.Text = 1.ToString();
                    uiRepetition = 1;
                }
                if (uiRepetition > MAX_PLAY_TIME)
                {
                    textbox_Repetition.Text = MAX_PLAY_TIME.ToString();
                    uiRepetition = MAX_PLAY_TIME;
                }

                macrosMgr.SetNumLoop(ref abRecordingBuffer, uiRepetition - 1);
                hidCtrl.SetMacroBuffer((uint)KeySelected, abRecordingBuffer);
            }
            catch { }

            // Clearing the hotkey text and mouse selection leaves only the macro assignment shown;
            // the mouse handler raised by this returns at once for -1.
            tboxHotkey.Text = "";
            comboxMouseButton.SelectedIndex = -1;
        }

        /// <summary>
        /// Shows or hides the key map column together with the panel: column 5 gets a width of 264
        /// when visible and 0 when hidden, and the selected grid row is scrolled into view when
        /// shown.
        /// </summary>
        private void VisibilityChanged_KeyMap(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                gridKeyboardAndKeymap.ColumnDefinitions[5].Width = new GridLength(264);

                Debug.WriteLine("Heatmap Visible");
                if (dg_KeyAssignment.SelectedItem != null)
                {
                    dg_KeyAssignment.ScrollIntoView(dg_KeyAssignment.SelectedItem);
                }
            }
            else
            {
                gridKeyboardAndKeymap.ColumnDefinitions[5].Width = new GridLength(0);
            }

        }

        /// <summary>
        /// Switches macro playback on the device on or off and reports the state to
        /// SBConV1ViewModel under the device name. Turning it off also deselects the current key,
        /// empties the hotkey display, disables the assignment area, clears the grid selection and
        /// unchecks every assignment type button.
        /// </summary>
        private void click_cbMacroOnOff(object sender, System.Windows.RoutedEventArgs e)
        {
            bool isChecked = (sender as System.Windows.Controls.CheckBox).IsChecked.Value;

            if (isChecked)
            {
                cbMacroOnOff.Content = MalcolmUtil.GetResourceString("resStrOn");
            }
            else
            {
                Debug.WriteLine("click_cbMacroOnOff off: AppRunning " + bAppRunning.ToString());
                cbMacroOnOff.Content = MalcolmUtil.GetResourceString("resStrOff");

                UnSelectKey(KeySelected);
                KeySelected = CTKEYBOARD_KeyIndex.CTKEYBOARD_KeyIndex_Reserved;

                HotKey1.Style = MalcolmUtil.GetSBConV1ThemeResourceStyle("MacroHotkeyEmptyStyle");
                grdHotKeyAssignment.IsEnabled = false;

                // The flag is lowered while the grid selection is cleared so selchg_KeyAssDatagrid
                // ignores that change.
                bManSelKeyAss = false;
                dg_KeyAssignment.SelectedIndex = -1;
                bManSelKeyAss = true;

                btnNone.IsChecked = false;
                btnRecordings.IsChecked = false;
                btnKeyboard.IsChecked = false;
                btnMouse.IsChecked = false;
                btnDisable.IsChecked = false;
                grdNonSelected.Visibility = Visibility.Visible;
            }

            hidCtrl.SetMacroOnOff(isChecked);
            SBConV1ViewModel.UpdateMaroState(device.DeviceName, isChecked);
        }

        /// <summary>
        /// Selecting a grid row acts like clicking that key's shape: the shape is found by name and
        /// passed as the sender to click_KeyboardKey.
        /// </summary>
        private void selchg_KeyAssDatagrid(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            int currentSelectedRow = (sender as System.Windows.Controls.DataGrid).SelectedIndex;
            if (currentSelectedRow == -1 || !bManSelKeyAss)
            {
                return;
            }            

            CTKEYBOARD_KeyIndex otherKey = (dg_KeyAssignment.Items[currentSelectedRow] as KeyAssignment).keyIndex;

            Path path = (Path)this.FindName("B_"+ strLangPrefix + otherKey);

            click_KeyboardKey(path, null);

        }

        /// <summary>
        /// Selects and scrolls to the grid row for ki; does nothing when the key has no assignment.
        /// </summary>
        private void HighlightKeyAss(CTKEYBOARD_KeyIndex ki)
        {
            KeyAssignment rs = keyAssList.SingleOrDefault(r => r.keyIndex == ki);
            if (rs != null)
            {
                dg_KeyAssignment.SelectedItem = rs;
                dg_KeyAssignment.ScrollIntoView(dg_KeyAssignment.SelectedItem);
            }
        }

        /// <summary>
        /// Blocks typed text that contains anything other than the digits 0 to 9.
        /// </summary>
        private void PreviewTextInput_Repetition(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !IsTextAllowed(e.Text);
        }

        /// <summary>
        /// Returns true for text made only of digits, including the empty string.
        /// </summary>
        private static bool IsTextAllowed(string text)
        {
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("[^0-9]");
            return !regex.IsMatch(text);
        }

        /// <summary>
        /// Deletes the assignment in the grid row whose context menu was used; the row is reached
        /// through the menu item's parent context menu and its placement target.
        /// </summary>
        private void DeleteAssignment(object sender, System.Windows.RoutedEventArgs e)
        {
            KeyAssignment keyAss = (KeyAssignment)((DataGridRow)(((ContextMenu)((MenuItem)sender).Parent).PlacementTarget)).Item;

            Debug.WriteLine("DeleteAssignment " + keyAss.keyIndex);

            CTKEYBOARD_KeyIndex ki = keyAss.keyIndex;

            // When the row belongs to the selected key, deletion is done as if the None button
            // were clicked and checked, and this method returns without touching keyAssList
            // itself.
            if (ki == KeySelected)
            {
                click_btnNone(this, null);
                btnNone.IsChecked = true;
                return;
            }
            else
            {
                Debug.WriteLine("ResetKey " + ki);
                ResetKey(ki);
            }

            // For any other key the entry is removed after the device and key shape have been
            // reset.
            keyAssList.Remove(keyAss);

            if (keyAssList.Count < 1)
            {
                gridKeyMap.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Sets the key's device function to Undefined, blocks the calling thread for 500 ms, then
        /// removes the key's highlight on the keyboard picture.
        /// </summary>
        private void ResetKey(CTKEYBOARD_KeyIndex ki)
        {
            hidCtrl.SetMacroKeyAssignment((uint)ki,
                CTHIDRpALibrary.CTKEYANDBUTTON_FunctionId.CTKEYANDBUTTON_FunctionId_Undefined, 0, 0, 0, 0);

            Thread.Sleep(500);


            UnHighlightAssignedKey(ki);
        }

        /// <summary>
        /// Finds the key's shape through the same "B_" + strLangPrefix naming used elsewhere and
        /// sets its fill to transparent.
        /// </summary>
        private void UnHighlightAssignedKey(CTKEYBOARD_KeyIndex ki)
        {
            Path path = (Path)this.FindName("B_" + strLangPrefix + ki.ToString());
            path.Fill = Brushes.Transparent;
        }
    }
}
