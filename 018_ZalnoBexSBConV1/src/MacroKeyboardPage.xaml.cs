using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Talrerio.Platform.HIDMgr;
using Talrerio.Platform.Storage;
using System.Windows.Interop;
using Talrerio.Platform.Devices.Models;
using ZalnoBex.UI;

namespace ZalnoBex.SBConV1
{
    /// <summary>
    /// Interaction logic for MacroKeyboardPage.xaml
    /// </summary>
    public partial class MacroKeyboardPage : UserControl
    {
        private HIDControl hidCtrl;
        /// <summary>
        /// Both limits are public constants, so their values are copied into every assembly that
        /// reads them, and changing one means rebuilding those assemblies too. The range 1..255
        /// leaves out 0 and tops out at byte.MaxValue, so any value inside it fits in a single
        /// byte.
        /// </summary>
        public const uint MIN_PLAY_TIME = 1;
        public const uint MAX_PLAY_TIME = 255;
        /// <summary>
        /// Holds 0 until something sets it, which is below MIN_PLAY_TIME. As a public uint field it
        /// accepts any value from 0 to uint.MaxValue, so code that needs the 1..255 span must check
        /// it against the constants itself.
        /// </summary>
        public uint TimeSpeed = 0;

        private Talrerio.Platform.HIDMgr.MacrosMgr macrosMgr;
        private bool fProcessing;
        private Device device;
        private UInt32 uiPID;

        internal MacroKeyboardPage MacroKeyboardPg;
        internal Grid gridMacroKBMain;
        internal Label lblTitle;
        internal TextBlock lblProfile;
        internal CheckBox cbMacroOnOff;
        internal Grid gridKeyboardAndKeymap;
        internal Rectangle coverKB;
        internal Grid gridKeyMap;
        internal DataGrid dg_KeyAssignment;
        internal DataGridTextColumn keyHeader;
        internal DataGridTextColumn assignmentHeader;
        internal Grid gridSplitter;
        internal ToggleButton btnKeymap;
        /// <summary>
        /// This grid is not grdKeyboard, which is declared among the assignment panels further
        /// down. The two names differ only in "grid" versus "grd", so take care not to mix them up.
        /// </summary>
        internal Grid gridKeyboard;
        /// <summary>
        /// Every key in all three layout groups is declared as a B_ and C_ pair of Paths that share
        /// the same suffix after KeyIndex_. The first group has no infix before CTKEYBOARD, and the
        /// later groups put DE_ or ND_ there. Code that goes from one layout to another has to swap
        /// only that infix and keep the suffix.
        /// </summary>
        internal Path B_CTKEYBOARD_KeyIndex_M1;
        internal Path C_CTKEYBOARD_KeyIndex_M1;
        internal Path B_CTKEYBOARD_KeyIndex_M2;
        internal Path C_CTKEYBOARD_KeyIndex_M2;
        internal Path B_CTKEYBOARD_KeyIndex_M3;
        internal Path C_CTKEYBOARD_KeyIndex_M3;
        internal Path B_CTKEYBOARD_KeyIndex_M4;
        internal Path C_CTKEYBOARD_KeyIndex_M4;
        internal Path B_CTKEYBOARD_KeyIndex_M5;
        internal Path C_CTKEYBOARD_KeyIndex_M5;
        internal Path B_CTKEYBOARD_KeyIndex_Esc;
        internal Path C_CTKEYBOARD_KeyIndex_Esc;
        internal Path B_CTKEYBOARD_KeyIndex_F1;
        internal Path C_CTKEYBOARD_KeyIndex_F1;
        internal Path B_CTKEYBOARD_KeyIndex_F2;
        internal Path C_CTKEYBOARD_KeyIndex_F2;
        internal Path B_CTKEYBOARD_KeyIndex_F3;
        internal Path C_CTKEYBOARD_KeyIndex_F3;
        internal Path B_CTKEYBOARD_KeyIndex_F4;
        internal Path C_CTKEYBOARD_KeyIndex_F4;
        internal Path B_CTKEYBOARD_KeyIndex_F5;
        internal Path C_CTKEYBOARD_KeyIndex_F5;
        internal Path B_CTKEYBOARD_KeyIndex_F6;
        internal Path C_CTKEYBOARD_KeyIndex_F6;
        internal Path B_CTKEYBOARD_KeyIndex_F7;
        internal Path C_CTKEYBOARD_KeyIndex_F7;
        internal Path B_CTKEYBOARD_KeyIndex_F8;
        internal Path C_CTKEYBOARD_KeyIndex_F8;
        internal Path B_CTKEYBOARD_KeyIndex_F9;
        internal Path C_CTKEYBOARD_KeyIndex_F9;
        internal Path B_CTKEYBOARD_KeyIndex_F10;
        internal Path C_CTKEYBOARD_KeyIndex_F10;
        internal Path B_CTKEYBOARD_KeyIndex_F11;
        internal Path C_CTKEYBOARD_KeyIndex_F11;
        internal Path B_CTKEYBOARD_KeyIndex_F12;
        internal Path C_CTKEYBOARD_KeyIndex_F12;
        internal Path B_CTKEYBOARD_KeyIndex_BackQuote;
        internal Path C_CTKEYBOARD_KeyIndex_BackQuote;
        internal Path B_CTKEYBOARD_KeyIndex_1;
        internal Path C_CTKEYBOARD_KeyIndex_1;
        internal Path B_CTKEYBOARD_KeyIndex_2;
        internal Path C_CTKEYBOARD_KeyIndex_2;
        internal Path B_CTKEYBOARD_KeyIndex_3;
        internal Path C_CTKEYBOARD_KeyIndex_3;
        internal Path B_CTKEYBOARD_KeyIndex_4;
        internal Path C_CTKEYBOARD_KeyIndex_4;
        internal Path B_CTKEYBOARD_KeyIndex_5;
        internal Path C_CTKEYBOARD_KeyIndex_5;
        internal Path B_CTKEYBOARD_KeyIndex_6;
        internal Path C_CTKEYBOARD_KeyIndex_6;
        internal Path B_CTKEYBOARD_KeyIndex_7;
        internal Path C_CTKEYBOARD_KeyIndex_7;
        internal Path B_CTKEYBOARD_KeyIndex_8;
        internal Path C_CTKEYBOARD_KeyIndex_8;
        internal Path B_CTKEYBOARD_KeyIndex_9;
        internal Path C_CTKEYBOARD_KeyIndex_9;
        internal Path B_CTKEYBOARD_KeyIndex_0;
        internal Path C_CTKEYBOARD_KeyIndex_0;
        internal Path B_CTKEYBOARD_KeyIndex_Minus;
        internal Path C_CTKEYBOARD_KeyIndex_Minus;
        internal Path B_CTKEYBOARD_KeyIndex_Equal;
        internal Path C_CTKEYBOARD_KeyIndex_Equal;
        /// <summary>
        /// This group has a BackSlash key between Equal and Backspace. The DE_ and ND_ groups have
        /// no BackSlash field.
        /// </summary>
        internal Path B_CTKEYBOARD_KeyIndex_BackSlash;
        internal Path C_CTKEYBOARD_KeyIndex_BackSlash;
        internal Path B_CTKEYBOARD_KeyIndex_Backspace;
        internal Path C_CTKEYBOARD_KeyIndex_Backspace;
        internal Path B_CTKEYBOARD_KeyIndex_Tab;
        internal Path C_CTKEYBOARD_KeyIndex_Tab;
        internal Path B_CTKEYBOARD_KeyIndex_Q;
        internal Path C_CTKEYBOARD_KeyIndex_Q;
        internal Path B_CTKEYBOARD_KeyIndex_W;
        internal Path C_CTKEYBOARD_KeyIndex_W;
        internal Path B_CTKEYBOARD_KeyIndex_E;
        internal Path C_CTKEYBOARD_KeyIndex_E;
        internal Path B_CTKEYBOARD_KeyIndex_R;
        internal Path C_CTKEYBOARD_KeyIndex_R;
        internal Path B_CTKEYBOARD_KeyIndex_T;
        internal Path C_CTKEYBOARD_KeyIndex_T;
        internal Path B_CTKEYBOARD_KeyIndex_Y;
        internal Path C_CTKEYBOARD_KeyIndex_Y;
        internal Path B_CTKEYBOARD_KeyIndex_U;
        internal Path C_CTKEYBOARD_KeyIndex_U;
        internal Path B_CTKEYBOARD_KeyIndex_I;
        internal Path C_CTKEYBOARD_KeyIndex_I;
        internal Path B_CTKEYBOARD_KeyIndex_O;
        internal Path C_CTKEYBOARD_KeyIndex_O;
        internal Path B_CTKEYBOARD_KeyIndex_P;
        internal Path C_CTKEYBOARD_KeyIndex_P;
        internal Path B_CTKEYBOARD_KeyIndex_OpenBracket;
        internal Path C_CTKEYBOARD_KeyIndex_OpenBracket;
        internal Path B_CTKEYBOARD_KeyIndex_ClosedBracket;
        internal Path C_CTKEYBOARD_KeyIndex_ClosedBracket;
        internal Path B_CTKEYBOARD_KeyIndex_CapsLock;
        internal Path C_CTKEYBOARD_KeyIndex_CapsLock;
        internal Path B_CTKEYBOARD_KeyIndex_A;
        internal Path C_CTKEYBOARD_KeyIndex_A;
        internal Path B_CTKEYBOARD_KeyIndex_S;
        internal Path C_CTKEYBOARD_KeyIndex_S;
        internal Path B_CTKEYBOARD_KeyIndex_D;
        internal Path C_CTKEYBOARD_KeyIndex_D;
        internal Path B_CTKEYBOARD_KeyIndex_F;
        internal Path C_CTKEYBOARD_KeyIndex_F;
        internal Path B_CTKEYBOARD_KeyIndex_G;
        internal Path C_CTKEYBOARD_KeyIndex_G;
        internal Path B_CTKEYBOARD_KeyIndex_H;
        internal Path C_CTKEYBOARD_KeyIndex_H;
        internal Path B_CTKEYBOARD_KeyIndex_J;
        internal Path C_CTKEYBOARD_KeyIndex_J;
        internal Path B_CTKEYBOARD_KeyIndex_K;
        internal Path C_CTKEYBOARD_KeyIndex_K;
        internal Path B_CTKEYBOARD_KeyIndex_L;
        internal Path C_CTKEYBOARD_KeyIndex_L;
        internal Path B_CTKEYBOARD_KeyIndex_Semicolon;
        internal Path C_CTKEYBOARD_KeyIndex_Semicolon;
        internal Path B_CTKEYBOARD_KeyIndex_Apostrophe;
        internal Path C_CTKEYBOARD_KeyIndex_Apostrophe;
        /// <summary>
        /// In this group Enter comes after Apostrophe. In the DE_ and ND_ groups it comes after
        /// ClosedBracket and before CapsLock, so the declaration order is not the same across
        /// groups.
        /// </summary>
        internal Path B_CTKEYBOARD_KeyIndex_Enter;
        internal Path C_CTKEYBOARD_KeyIndex_Enter;
        internal Path B_CTKEYBOARD_KeyIndex_LeftShift;
        internal Path C_CTKEYBOARD_KeyIndex_LeftShift;
        internal Path B_CTKEYBOARD_KeyIndex_Z;
        internal Path C_CTKEYBOARD_KeyIndex_Z;
        internal Path B_CTKEYBOARD_KeyIndex_X;
        internal Path C_CTKEYBOARD_KeyIndex_X;
        internal Path B_CTKEYBOARD_KeyIndex_C;
        internal Path C_CTKEYBOARD_KeyIndex_C;
        internal Path B_CTKEYBOARD_KeyIndex_V;
        internal Path C_CTKEYBOARD_KeyIndex_V;
        internal Path B_CTKEYBOARD_KeyIndex_B;
        internal Path C_CTKEYBOARD_KeyIndex_B;
        internal Path B_CTKEYBOARD_KeyIndex_N;
        internal Path C_CTKEYBOARD_KeyIndex_N;
        internal Path B_CTKEYBOARD_KeyIndex_M;
        internal Path C_CTKEYBOARD_KeyIndex_M;
        internal Path B_CTKEYBOARD_KeyIndex_Comma;
        internal Path C_CTKEYBOARD_KeyIndex_Comma;
        internal Path B_CTKEYBOARD_KeyIndex_Fullstop;
        internal Path C_CTKEYBOARD_KeyIndex_Fullstop;
        internal Path B_CTKEYBOARD_KeyIndex_ForwardSlash;
        internal Path C_CTKEYBOARD_KeyIndex_ForwardSlash;
        internal Path B_CTKEYBOARD_KeyIndex_RightShift;
        internal Path C_CTKEYBOARD_KeyIndex_RightShift;
        internal Path B_CTKEYBOARD_KeyIndex_LeftCtrl;
        internal Path C_CTKEYBOARD_KeyIndex_LeftCtrl;
        internal Path B_CTKEYBOARD_KeyIndex_LeftWindows;
        internal Path C_CTKEYBOARD_KeyIndex_LeftWindows;
        internal Path B_CTKEYBOARD_KeyIndex_LeftAlt;
        internal Path C_CTKEYBOARD_KeyIndex_LeftAlt;
        internal Path B_CTKEYBOARD_KeyIndex_Space;
        internal Path C_CTKEYBOARD_KeyIndex_Space;
        internal Path B_CTKEYBOARD_KeyIndex_RightAlt;
        internal Path C_CTKEYBOARD_KeyIndex_RightAlt;
        internal Path B_CTKEYBOARD_KeyIndex_Fn;
        internal Path C_CTKEYBOARD_KeyIndex_Fn;
        internal Path B_CTKEYBOARD_KeyIndex_Menu;
        internal Path C_CTKEYBOARD_KeyIndex_Menu;
        internal Path B_CTKEYBOARD_KeyIndex_RightCtrl;
        internal Path C_CTKEYBOARD_KeyIndex_RightCtrl;
        internal Path B_CTKEYBOARD_KeyIndex_PrintScreen;
        internal Path C_CTKEYBOARD_KeyIndex_PrintScreen;
        internal Path B_CTKEYBOARD_KeyIndex_ScrollLock;
        internal Path C_CTKEYBOARD_KeyIndex_ScrollLock;
        internal Path B_CTKEYBOARD_KeyIndex_Pause;
        internal Path C_CTKEYBOARD_KeyIndex_Pause;
        internal Path B_CTKEYBOARD_KeyIndex_Insert;
        internal Path C_CTKEYBOARD_KeyIndex_Insert;
        internal Path B_CTKEYBOARD_KeyIndex_Home;
        internal Path C_CTKEYBOARD_KeyIndex_Home;
        internal Path B_CTKEYBOARD_KeyIndex_PageUp;
        internal Path C_CTKEYBOARD_KeyIndex_PageUp;
        internal Path B_CTKEYBOARD_KeyIndex_Delete;
        internal Path C_CTKEYBOARD_KeyIndex_Delete;
        internal Path B_CTKEYBOARD_KeyIndex_End;
        internal Path C_CTKEYBOARD_KeyIndex_End;
        internal Path B_CTKEYBOARD_KeyIndex_PageDown;
        internal Path C_CTKEYBOARD_KeyIndex_PageDown;
        /// <summary>
        /// The arrows here run Up, Down, Left, Right. The other two groups declare Left before
        /// Down.
        /// </summary>
        internal Path B_CTKEYBOARD_KeyIndex_UpArrow;
        internal Path C_CTKEYBOARD_KeyIndex_UpArrow;
        internal Path B_CTKEYBOARD_KeyIndex_DownArrow;
        internal Path C_CTKEYBOARD_KeyIndex_DownArrow;
        internal Path B_CTKEYBOARD_KeyIndex_LeftArrow;
        internal Path C_CTKEYBOARD_KeyIndex_LeftArrow;
        internal Path B_CTKEYBOARD_KeyIndex_RightArrow;
        internal Path C_CTKEYBOARD_KeyIndex_RightArrow;
        internal Path B_CTKEYBOARD_KeyIndex_PadNumLock;
        internal Path C_CTKEYBOARD_KeyIndex_PadNumLock;
        internal Path B_CTKEYBOARD_KeyIndex_PadForwardSlash;
        internal Path C_CTKEYBOARD_KeyIndex_PadForwardSlash;
        internal Path B_CTKEYBOARD_KeyIndex_PadAsterisk;
        internal Path C_CTKEYBOARD_KeyIndex_PadAsterisk;
        /// <summary>
        /// The keypad here lists Minus, Plus, Enter and Fullstop before Pad0 to Pad9. The other two
        /// groups run 7 8 9, 4 5 6, 1 2 3, 0, Fullstop and then Minus, Plus, Enter. Any code that
        /// pairs keys across layouts must match them by suffix, not by position.
        /// </summary>
        internal Path B_CTKEYBOARD_KeyIndex_PadMinus;
        internal Path C_CTKEYBOARD_KeyIndex_PadMinus;
        internal Path B_CTKEYBOARD_KeyIndex_PadPlus;
        internal Path C_CTKEYBOARD_KeyIndex_PadPlus;
        internal Path B_CTKEYBOARD_KeyIndex_PadEnter;
        internal Path C_CTKEYBOARD_KeyIndex_PadEnter;
        internal Path B_CTKEYBOARD_KeyIndex_PadFullstop;
        internal Path C_CTKEYBOARD_KeyIndex_PadFullstop;
        internal Path B_CTKEYBOARD_KeyIndex_Pad0;
        internal Path C_CTKEYBOARD_KeyIndex_Pad0;
        internal Path B_CTKEYBOARD_KeyIndex_Pad1;
        internal Path C_CTKEYBOARD_KeyIndex_Pad1;
        internal Path B_CTKEYBOARD_KeyIndex_Pad2;
        internal Path C_CTKEYBOARD_KeyIndex_Pad2;
        internal Path B_CTKEYBOARD_KeyIndex_Pad3;
        internal Path C_CTKEYBOARD_KeyIndex_Pad3;
        internal Path B_CTKEYBOARD_KeyIndex_Pad4;
        internal Path C_CTKEYBOARD_KeyIndex_Pad4;
        internal Path B_CTKEYBOARD_KeyIndex_Pad5;
        internal Path C_CTKEYBOARD_KeyIndex_Pad5;
        internal Path B_CTKEYBOARD_KeyIndex_Pad6;
        internal Path C_CTKEYBOARD_KeyIndex_Pad6;
        internal Path B_CTKEYBOARD_KeyIndex_Pad7;
        internal Path C_CTKEYBOARD_KeyIndex_Pad7;
        internal Path B_CTKEYBOARD_KeyIndex_Pad8;
        internal Path C_CTKEYBOARD_KeyIndex_Pad8;
        internal Path B_CTKEYBOARD_KeyIndex_Pad9;
        internal Path C_CTKEYBOARD_KeyIndex_Pad9;
        /// <summary>
        /// The fields from here to grdNordicKeyboard carry the DE_ infix. This group has 110 keys
        /// against 109 in the first group: it adds Reserved57 and Reserved61 and drops BackSlash,
        /// so 109 + 2 - 1 = 110.
        /// </summary>
        internal Grid grdGermanKeyboard;
        internal Path B_DE_CTKEYBOARD_KeyIndex_M1;
        internal Path C_DE_CTKEYBOARD_KeyIndex_M1;
        internal Path B_DE_CTKEYBOARD_KeyIndex_M2;
        internal Path C_DE_CTKEYBOARD_KeyIndex_M2;
        internal Path B_DE_CTKEYBOARD_KeyIndex_M3;
        internal Path C_DE_CTKEYBOARD_KeyIndex_M3;
        internal Path B_DE_CTKEYBOARD_KeyIndex_M4;
        internal Path C_DE_CTKEYBOARD_KeyIndex_M4;
        internal Path B_DE_CTKEYBOARD_KeyIndex_M5;
        internal Path C_DE_CTKEYBOARD_KeyIndex_M5;
        internal Path B_DE_CTKEYBOARD_KeyIndex_Esc;
        internal Path C_DE_CTKEYBOARD_KeyIndex_Esc;
        internal Path B_DE_CTKEYBOARD_KeyIndex_F1;
        internal Path C_DE_CTKEYBOARD_KeyIndex_F1;
        internal Path B_DE_CTKEYBOARD_KeyIndex_F2;
        internal Path C_DE_CTKEYBOARD_KeyIndex_F2;
        internal Path B_DE_CTKEYBOARD_KeyIndex_F3;
        internal Path C_DE_CTKEYBOARD_KeyIndex_F3;
        internal Path B_DE_CTKEYBOARD_KeyIndex_F4;
        internal Path C_DE_CTKEYBOARD_KeyIndex_F4;
        internal Path B_DE_CTKEYBOARD_KeyIndex_F5;
        internal Path C_DE_CTKEYBOARD_KeyIndex_F5;
        internal Path B_DE_CTKEYBOARD_KeyIndex_F6;
        internal Path C_DE_CTKEYBOARD_KeyIndex_F6;
        internal Path B_DE_CTKEYBOARD_KeyIndex_F7;
        internal Path C_DE_CTKEYBOARD_KeyIndex_F7;
        internal Path B_DE_CTKEYBOARD_KeyIndex_F8;
        internal Path C_DE_CTKEYBOARD_KeyIndex_F8;
        internal Path B_DE_CTKEYBOARD_KeyIndex_F9;
        internal Path C_DE_CTKEYBOARD_KeyIndex_F9;
        internal Path B_DE_CTKEYBOARD_KeyIndex_F10;
        internal Path C_DE_CTKEYBOARD_KeyIndex_F10;
        internal Path B_DE_CTKEYBOARD_KeyIndex_F11;
        internal Path C_DE_CTKEYBOARD_KeyIndex_F11;
        internal Path B_DE_CTKEYBOARD_KeyIndex_F12;
        internal Path C_DE_CTKEYBOARD_KeyIndex_F12;
        internal Path B_DE_CTKEYBOARD_KeyIndex_BackQuote;
        internal Path C_DE_CTKEYBOARD_KeyIndex_BackQuote;
        internal Path B_DE_CTKEYBOARD_KeyIndex_1;
        internal Path C_DE_CTKEYBOARD_KeyIndex_1;
        internal Path B_DE_CTKEYBOARD_KeyIndex_2;
        internal Path C_DE_CTKEYBOARD_KeyIndex_2;
        internal Path B_DE_CTKEYBOARD_KeyIndex_3;
        internal Path C_DE_CTKEYBOARD_KeyIndex_3;
        internal Path B_DE_CTKEYBOARD_KeyIndex_4;
        internal Path C_DE_CTKEYBOARD_KeyIndex_4;
        internal Path B_DE_CTKEYBOARD_KeyIndex_5;
        internal Path C_DE_CTKEYBOARD_KeyIndex_5;
        internal Path B_DE_CTKEYBOARD_KeyIndex_6;
        internal Path C_DE_CTKEYBOARD_KeyIndex_6;
        internal Path B_DE_CTKEYBOARD_KeyIndex_7;
        internal Path C_DE_CTKEYBOARD_KeyIndex_7;
        internal Path B_DE_CTKEYBOARD_KeyIndex_8;
        internal Path C_DE_CTKEYBOARD_KeyIndex_8;
        internal Path B_DE_CTKEYBOARD_KeyIndex_9;
        internal Path C_DE_CTKEYBOARD_KeyIndex_9;
        internal Path B_DE_CTKEYBOARD_KeyIndex_0;
        internal Path C_DE_CTKEYBOARD_KeyIndex_0;
        internal Path B_DE_CTKEYBOARD_KeyIndex_Minus;
        internal Path C_DE_CTKEYBOARD_KeyIndex_Minus;
        internal Path B_DE_CTKEYBOARD_KeyIndex_Equal;
        internal Path C_DE_CTKEYBOARD_KeyIndex_Equal;
        internal Path B_DE_CTKEYBOARD_KeyIndex_Backspace;
        internal Path C_DE_CTKEYBOARD_KeyIndex_Backspace;
        internal Path B_DE_CTKEYBOARD_KeyIndex_Tab;
        internal Path C_DE_CTKEYBOARD_KeyIndex_Tab;
        internal Path B_DE_CTKEYBOARD_KeyIndex_Q;
        internal Path C_DE_CTKEYBOARD_KeyIndex_Q;
        internal Path B_DE_CTKEYBOARD_KeyIndex_W;
        internal Path C_DE_CTKEYBOARD_KeyIndex_W;
        internal Path B_DE_CTKEYBOARD_KeyIndex_E;
        internal Path C_DE_CTKEYBOARD_KeyIndex_E;
        internal Path B_DE_CTKEYBOARD_KeyIndex_R;
        internal Path C_DE_CTKEYBOARD_KeyIndex_R;
        internal Path B_DE_CTKEYBOARD_KeyIndex_T;
        internal Path C_DE_CTKEYBOARD_KeyIndex_T;
        internal Path B_DE_CTKEYBOARD_KeyIndex_Y;
        internal Path C_DE_CTKEYBOARD_KeyIndex_Y;
        internal Path B_DE_CTKEYBOARD_KeyIndex_U;
        internal Path C_DE_CTKEYBOARD_KeyIndex_U;
        internal Path B_DE_CTKEYBOARD_KeyIndex_I;
        internal Path C_DE_CTKEYBOARD_KeyIndex_I;
        internal Path B_DE_CTKEYBOARD_KeyIndex_O;
        internal Path C_DE_CTKEYBOARD_KeyIndex_O;
        internal Path B_DE_CTKEYBOARD_KeyIndex_P;
        internal Path C_DE_CTKEYBOARD_KeyIndex_P;
        internal Path B_DE_CTKEYBOARD_KeyIndex_OpenBracket;
        internal Path C_DE_CTKEYBOARD_KeyIndex_OpenBracket;
        internal Path B_DE_CTKEYBOARD_KeyIndex_ClosedBracket;
        internal Path C_DE_CTKEYBOARD_KeyIndex_ClosedBracket;
        /// <summary>
        /// Enter is declared before CapsLock here, unlike the first group, where it follows
        /// Apostrophe.
        /// </summary>
        internal Path B_DE_CTKEYBOARD_KeyIndex_Enter;
        internal Path C_DE_CTKEYBOARD_KeyIndex_Enter;
        internal Path B_DE_CTKEYBOARD_KeyIndex_CapsLock;
        internal Path C_DE_CTKEYBOARD_KeyIndex_CapsLock;
        internal Path B_DE_CTKEYBOARD_KeyIndex_A;
        internal Path C_DE_CTKEYBOARD_KeyIndex_A;
        internal Path B_DE_CTKEYBOARD_KeyIndex_S;
        internal Path C_DE_CTKEYBOARD_KeyIndex_S;
        internal Path B_DE_CTKEYBOARD_KeyIndex_D;
        internal Path C_DE_CTKEYBOARD_KeyIndex_D;
        internal Path B_DE_CTKEYBOARD_KeyIndex_F;
        internal Path C_DE_CTKEYBOARD_KeyIndex_F;
        internal Path B_DE_CTKEYBOARD_KeyIndex_G;
        internal Path C_DE_CTKEYBOARD_KeyIndex_G;
        internal Path B_DE_CTKEYBOARD_KeyIndex_H;
        internal Path C_DE_CTKEYBOARD_KeyIndex_H;
        internal Path B_DE_CTKEYBOARD_KeyIndex_J;
        internal Path C_DE_CTKEYBOARD_KeyIndex_J;
        internal Path B_DE_CTKEYBOARD_KeyIndex_K;
        internal Path C_DE_CTKEYBOARD_KeyIndex_K;
        internal Path B_DE_CTKEYBOARD_KeyIndex_L;
        internal Path C_DE_CTKEYBOARD_KeyIndex_L;
        internal Path B_DE_CTKEYBOARD_KeyIndex_Semicolon;
        internal Path C_DE_CTKEYBOARD_KeyIndex_Semicolon;
        internal Path B_DE_CTKEYBOARD_KeyIndex_Apostrophe;
        internal Path C_DE_CTKEYBOARD_KeyIndex_Apostrophe;
        /// <summary>
        /// Reserved57 follows Apostrophe, and Reserved61 sits between LeftShift and Z. Neither key
        /// exists in the first group. Use the names exactly as they stand when looking these keys
        /// up.
        /// </summary>
        internal Path B_DE_CTKEYBOARD_KeyIndex_Reserved57;
        internal Path C_DE_CTKEYBOARD_KeyIndex_Reserved57;
        internal Path B_DE_CTKEYBOARD_KeyIndex_LeftShift;
        internal Path C_DE_CTKEYBOARD_KeyIndex_LeftShift;
        internal Path B_DE_CTKEYBOARD_KeyIndex_Reserved61;
        internal Path C_DE_CTKEYBOARD_KeyIndex_Reserved61;
        internal Path B_DE_CTKEYBOARD_KeyIndex_Z;
        internal Path C_DE_CTKEYBOARD_KeyIndex_Z;
        internal Path B_DE_CTKEYBOARD_KeyIndex_X;
        internal Path C_DE_CTKEYBOARD_KeyIndex_X;
        internal Path B_DE_CTKEYBOARD_KeyIndex_C;
        internal Path C_DE_CTKEYBOARD_KeyIndex_C;
        internal Path B_DE_CTKEYBOARD_KeyIndex_V;
        internal Path C_DE_CTKEYBOARD_KeyIndex_V;
        internal Path B_DE_CTKEYBOARD_KeyIndex_B;
        internal Path C_DE_CTKEYBOARD_KeyIndex_B;
        internal Path B_DE_CTKEYBOARD_KeyIndex_N;
        internal Path C_DE_CTKEYBOARD_KeyIndex_N;
        internal Path B_DE_CTKEYBOARD_KeyIndex_M;
        internal Path C_DE_CTKEYBOARD_KeyIndex_M;
        internal Path B_DE_CTKEYBOARD_KeyIndex_Comma;
        internal Path C_DE_CTKEYBOARD_KeyIndex_Comma;
        internal Path B_DE_CTKEYBOARD_KeyIndex_Fullstop;
        internal Path C_DE_CTKEYBOARD_KeyIndex_Fullstop;
        internal Path B_DE_CTKEYBOARD_KeyIndex_ForwardSlash;
        internal Path C_DE_CTKEYBOARD_KeyIndex_ForwardSlash;
        internal Path B_DE_CTKEYBOARD_KeyIndex_RightShift;
        internal Path C_DE_CTKEYBOARD_KeyIndex_RightShift;
        internal Path B_DE_CTKEYBOARD_KeyIndex_LeftCtrl;
        internal Path C_DE_CTKEYBOARD_KeyIndex_LeftCtrl;
        internal Path B_DE_CTKEYBOARD_KeyIndex_LeftWindows;
        internal Path C_DE_CTKEYBOARD_KeyIndex_LeftWindows;
        internal Path B_DE_CTKEYBOARD_KeyIndex_LeftAlt;
        internal Path C_DE_CTKEYBOARD_KeyIndex_LeftAlt;
        internal Path B_DE_CTKEYBOARD_KeyIndex_Space;
        internal Path C_DE_CTKEYBOARD_KeyIndex_Space;
        internal Path B_DE_CTKEYBOARD_KeyIndex_RightAlt;
        internal Path C_DE_CTKEYBOARD_KeyIndex_RightAlt;
        internal Path B_DE_CTKEYBOARD_KeyIndex_Fn;
        internal Path C_DE_CTKEYBOARD_KeyIndex_Fn;
        internal Path B_DE_CTKEYBOARD_KeyIndex_Menu;
        internal Path C_DE_CTKEYBOARD_KeyIndex_Menu;
        internal Path B_DE_CTKEYBOARD_KeyIndex_RightCtrl;
        internal Path C_DE_CTKEYBOARD_KeyIndex_RightCtrl;
        internal Path B_DE_CTKEYBOARD_KeyIndex_PrintScreen;
        internal Path C_DE_CTKEYBOARD_KeyIndex_PrintScreen;
        internal Path B_DE_CTKEYBOARD_KeyIndex_ScrollLock;
        internal Path C_DE_CTKEYBOARD_KeyIndex_ScrollLock;
        internal Path B_DE_CTKEYBOARD_KeyIndex_Pause;
        internal Path C_DE_CTKEYBOARD_KeyIndex_Pause;
        internal Path B_DE_CTKEYBOARD_KeyIndex_Insert;
        internal Path C_DE_CTKEYBOARD_KeyIndex_Insert;
        internal Path B_DE_CTKEYBOARD_KeyIndex_Home;
        internal Path C_DE_CTKEYBOARD_KeyIndex_Home;
        internal Path B_DE_CTKEYBOARD_KeyIndex_PageUp;
        internal Path C_DE_CTKEYBOARD_KeyIndex_PageUp;
        internal Path B_DE_CTKEYBOARD_KeyIndex_Delete;
        internal Path C_DE_CTKEYBOARD_KeyIndex_Delete;
        internal Path B_DE_CTKEYBOARD_KeyIndex_End;
        internal Path C_DE_CTKEYBOARD_KeyIndex_End;
        internal Path B_DE_CTKEYBOARD_KeyIndex_PageDown;
        internal Path C_DE_CTKEYBOARD_KeyIndex_PageDown;
        internal Path B_DE_CTKEYBOARD_KeyIndex_UpArrow;
        internal Path C_DE_CTKEYBOARD_KeyIndex_UpArrow;
        /// <summary>
        /// LeftArrow is declared before DownArrow in this group.
        /// </summary>
        internal Path B_DE_CTKEYBOARD_KeyIndex_LeftArrow;
        internal Path C_DE_CTKEYBOARD_KeyIndex_LeftArrow;
        internal Path B_DE_CTKEYBOARD_KeyIndex_DownArrow;
        internal Path C_DE_CTKEYBOARD_KeyIndex_DownArrow;
        internal Path B_DE_CTKEYBOARD_KeyIndex_RightArrow;
        internal Path C_DE_CTKEYBOARD_KeyIndex_RightArrow;
        internal Path B_DE_CTKEYBOARD_KeyIndex_PadNumLock;
        internal Path C_DE_CTKEYBOARD_KeyIndex_PadNumLock;
        internal Path B_DE_CTKEYBOARD_KeyIndex_PadForwardSlash;
        internal Path C_DE_CTKEYBOARD_KeyIndex_PadForwardSlash;
        internal Path B_DE_CTKEYBOARD_KeyIndex_PadAsterisk;
        internal Path C_DE_CTKEYBOARD_KeyIndex_PadAsterisk;
        /// <summary>
        /// The keypad order here is 7 8 9, 4 5 6, 1 2 3, 0, Fullstop, Minus, Plus, Enter. It
        /// differs from the first group, so any list built from declaration order will not line up
        /// between layouts.
        /// </summary>
        internal Path B_DE_CTKEYBOARD_KeyIndex_Pad7;
        internal Path C_DE_CTKEYBOARD_KeyIndex_Pad7;
        internal Path B_DE_CTKEYBOARD_KeyIndex_Pad8;
        internal Path C_DE_CTKEYBOARD_KeyIndex_Pad8;
        internal Path B_DE_CTKEYBOARD_KeyIndex_Pad9;
        internal Path C_DE_CTKEYBOARD_KeyIndex_Pad9;
        internal Path B_DE_CTKEYBOARD_KeyIndex_Pad4;
        internal Path C_DE_CTKEYBOARD_KeyIndex_Pad4;
        internal Path B_DE_CTKEYBOARD_KeyIndex_Pad5;
        internal Path C_DE_CTKEYBOARD_KeyIndex_Pad5;
        internal Path B_DE_CTKEYBOARD_KeyIndex_Pad6;
        internal Path C_DE_CTKEYBOARD_KeyIndex_Pad6;
        internal Path B_DE_CTKEYBOARD_KeyIndex_Pad1;
        internal Path C_DE_CTKEYBOARD_KeyIndex_Pad1;
        internal Path B_DE_CTKEYBOARD_KeyIndex_Pad2;
        internal Path C_DE_CTKEYBOARD_KeyIndex_Pad2;
        internal Path B_DE_CTKEYBOARD_KeyIndex_Pad3;
        internal Path C_DE_CTKEYBOARD_KeyIndex_Pad3;
        internal Path B_DE_CTKEYBOARD_KeyIndex_Pad0;
        internal Path C_DE_CTKEYBOARD_KeyIndex_Pad0;
        internal Path B_DE_CTKEYBOARD_KeyIndex_PadFullstop;
        internal Path C_DE_CTKEYBOARD_KeyIndex_PadFullstop;
        internal Path B_DE_CTKEYBOARD_KeyIndex_PadMinus;
        internal Path C_DE_CTKEYBOARD_KeyIndex_PadMinus;
        internal Path B_DE_CTKEYBOARD_KeyIndex_PadPlus;
        internal Path C_DE_CTKEYBOARD_KeyIndex_PadPlus;
        internal Path B_DE_CTKEYBOARD_KeyIndex_PadEnter;
        internal Path C_DE_CTKEYBOARD_KeyIndex_PadEnter;
        /// <summary>
        /// The fields from here to grdHotKeyAssignment carry the ND_ infix. They have the same 110
        /// keys in the same order as the DE_ group: Reserved57 and Reserved61, no BackSlash, Enter
        /// before CapsLock, LeftArrow before DownArrow, and the keypad running 7 8 9 first.
        /// </summary>
        internal Grid grdNordicKeyboard;
        internal Path B_ND_CTKEYBOARD_KeyIndex_M1;
        internal Path C_ND_CTKEYBOARD_KeyIndex_M1;
        internal Path B_ND_CTKEYBOARD_KeyIndex_M2;
        internal Path C_ND_CTKEYBOARD_KeyIndex_M2;
        internal Path B_ND_CTKEYBOARD_KeyIndex_M3;
        internal Path C_ND_CTKEYBOARD_KeyIndex_M3;
        internal Path B_ND_CTKEYBOARD_KeyIndex_M4;
        internal Path C_ND_CTKEYBOARD_KeyIndex_M4;
        internal Path B_ND_CTKEYBOARD_KeyIndex_M5;
        internal Path C_ND_CTKEYBOARD_KeyIndex_M5;
        internal Path B_ND_CTKEYBOARD_KeyIndex_Esc;
        internal Path C_ND_CTKEYBOARD_KeyIndex_Esc;
        internal Path B_ND_CTKEYBOARD_KeyIndex_F1;
        internal Path C_ND_CTKEYBOARD_KeyIndex_F1;
        internal Path B_ND_CTKEYBOARD_KeyIndex_F2;
        internal Path C_ND_CTKEYBOARD_KeyIndex_F2;
        internal Path B_ND_CTKEYBOARD_KeyIndex_F3;
        internal Path C_ND_CTKEYBOARD_KeyIndex_F3;
        internal Path B_ND_CTKEYBOARD_KeyIndex_F4;
        internal Path C_ND_CTKEYBOARD_KeyIndex_F4;
        internal Path B_ND_CTKEYBOARD_KeyIndex_F5;
        internal Path C_ND_CTKEYBOARD_KeyIndex_F5;
        internal Path B_ND_CTKEYBOARD_KeyIndex_F6;
        internal Path C_ND_CTKEYBOARD_KeyIndex_F6;
        internal Path B_ND_CTKEYBOARD_KeyIndex_F7;
        internal Path C_ND_CTKEYBOARD_KeyIndex_F7;
        internal Path B_ND_CTKEYBOARD_KeyIndex_F8;
        internal Path C_ND_CTKEYBOARD_KeyIndex_F8;
        internal Path B_ND_CTKEYBOARD_KeyIndex_F9;
        internal Path C_ND_CTKEYBOARD_KeyIndex_F9;
        internal Path B_ND_CTKEYBOARD_KeyIndex_F10;
        internal Path C_ND_CTKEYBOARD_KeyIndex_F10;
        internal Path B_ND_CTKEYBOARD_KeyIndex_F11;
        internal Path C_ND_CTKEYBOARD_KeyIndex_F11;
        internal Path B_ND_CTKEYBOARD_KeyIndex_F12;
        internal Path C_ND_CTKEYBOARD_KeyIndex_F12;
        internal Path B_ND_CTKEYBOARD_KeyIndex_BackQuote;
        internal Path C_ND_CTKEYBOARD_KeyIndex_BackQuote;
        internal Path B_ND_CTKEYBOARD_KeyIndex_1;
        internal Path C_ND_CTKEYBOARD_KeyIndex_1;
        internal Path B_ND_CTKEYBOARD_KeyIndex_2;
        internal Path C_ND_CTKEYBOARD_KeyIndex_2;
        internal Path B_ND_CTKEYBOARD_KeyIndex_3;
        internal Path C_ND_CTKEYBOARD_KeyIndex_3;
        internal Path B_ND_CTKEYBOARD_KeyIndex_4;
        internal Path C_ND_CTKEYBOARD_KeyIndex_4;
        internal Path B_ND_CTKEYBOARD_KeyIndex_5;
        internal Path C_ND_CTKEYBOARD_KeyIndex_5;
        internal Path B_ND_CTKEYBOARD_KeyIndex_6;
        internal Path C_ND_CTKEYBOARD_KeyIndex_6;
        internal Path B_ND_CTKEYBOARD_KeyIndex_7;
        internal Path C_ND_CTKEYBOARD_KeyIndex_7;
        internal Path B_ND_CTKEYBOARD_KeyIndex_8;
        internal Path C_ND_CTKEYBOARD_KeyIndex_8;
        internal Path B_ND_CTKEYBOARD_KeyIndex_9;
        internal Path C_ND_CTKEYBOARD_KeyIndex_9;
        internal Path B_ND_CTKEYBOARD_KeyIndex_0;
        internal Path C_ND_CTKEYBOARD_KeyIndex_0;
        internal Path B_ND_CTKEYBOARD_KeyIndex_Minus;
        internal Path C_ND_CTKEYBOARD_KeyIndex_Minus;
        internal Path B_ND_CTKEYBOARD_KeyIndex_Equal;
        internal Path C_ND_CTKEYBOARD_KeyIndex_Equal;
        internal Path B_ND_CTKEYBOARD_KeyIndex_Backspace;
        internal Path C_ND_CTKEYBOARD_KeyIndex_Backspace;
        internal Path B_ND_CTKEYBOARD_KeyIndex_Tab;
        internal Path C_ND_CTKEYBOARD_KeyIndex_Tab;
        internal Path B_ND_CTKEYBOARD_KeyIndex_Q;
        internal Path C_ND_CTKEYBOARD_KeyIndex_Q;
        internal Path B_ND_CTKEYBOARD_KeyIndex_W;
        internal Path C_ND_CTKEYBOARD_KeyIndex_W;
        internal Path B_ND_CTKEYBOARD_KeyIndex_E;
        internal Path C_ND_CTKEYBOARD_KeyIndex_E;
        internal Path B_ND_CTKEYBOARD_KeyIndex_R;
        internal Path C_ND_CTKEYBOARD_KeyIndex_R;
        internal Path B_ND_CTKEYBOARD_KeyIndex_T;
        internal Path C_ND_CTKEYBOARD_KeyIndex_T;
        internal Path B_ND_CTKEYBOARD_KeyIndex_Y;
        internal Path C_ND_CTKEYBOARD_KeyIndex_Y;
        internal Path B_ND_CTKEYBOARD_KeyIndex_U;
        internal Path C_ND_CTKEYBOARD_KeyIndex_U;
        internal Path B_ND_CTKEYBOARD_KeyIndex_I;
        internal Path C_ND_CTKEYBOARD_KeyIndex_I;
        internal Path B_ND_CTKEYBOARD_KeyIndex_O;
        internal Path C_ND_CTKEYBOARD_KeyIndex_O;
        internal Path B_ND_CTKEYBOARD_KeyIndex_P;
        internal Path C_ND_CTKEYBOARD_KeyIndex_P;
        internal Path B_ND_CTKEYBOARD_KeyIndex_OpenBracket;
        internal Path C_ND_CTKEYBOARD_KeyIndex_OpenBracket;
        internal Path B_ND_CTKEYBOARD_KeyIndex_ClosedBracket;
        internal Path C_ND_CTKEYBOARD_KeyIndex_ClosedBracket;
        internal Path B_ND_CTKEYBOARD_KeyIndex_Enter;
        internal Path C_ND_CTKEYBOARD_KeyIndex_Enter;
        internal Path B_ND_CTKEYBOARD_KeyIndex_CapsLock;
        internal Path C_ND_CTKEYBOARD_KeyIndex_CapsLock;
        internal Path B_ND_CTKEYBOARD_KeyIndex_A;
        internal Path C_ND_CTKEYBOARD_KeyIndex_A;
        internal Path B_ND_CTKEYBOARD_KeyIndex_S;
        internal Path C_ND_CTKEYBOARD_KeyIndex_S;
        internal Path B_ND_CTKEYBOARD_KeyIndex_D;
        internal Path C_ND_CTKEYBOARD_KeyIndex_D;
        internal Path B_ND_CTKEYBOARD_KeyIndex_F;
        internal Path C_ND_CTKEYBOARD_KeyIndex_F;
        internal Path B_ND_CTKEYBOARD_KeyIndex_G;
        internal Path C_ND_CTKEYBOARD_KeyIndex_G;
        internal Path B_ND_CTKEYBOARD_KeyIndex_H;
        internal Path C_ND_CTKEYBOARD_KeyIndex_H;
        internal Path B_ND_CTKEYBOARD_KeyIndex_J;
        internal Path C_ND_CTKEYBOARD_KeyIndex_J;
        internal Path B_ND_CTKEYBOARD_KeyIndex_K;
        internal Path C_ND_CTKEYBOARD_KeyIndex_K;
        internal Path B_ND_CTKEYBOARD_KeyIndex_L;
        internal Path C_ND_CTKEYBOARD_KeyIndex_L;
        internal Path B_ND_CTKEYBOARD_KeyIndex_Semicolon;
        internal Path C_ND_CTKEYBOARD_KeyIndex_Semicolon;
        internal Path B_ND_CTKEYBOARD_KeyIndex_Apostrophe;
        internal Path C_ND_CTKEYBOARD_KeyIndex_Apostrophe;
        internal Path B_ND_CTKEYBOARD_KeyIndex_Reserved57;
        internal Path C_ND_CTKEYBOARD_KeyIndex_Reserved57;
        internal Path B_ND_CTKEYBOARD_KeyIndex_LeftShift;
        internal Path C_ND_CTKEYBOARD_KeyIndex_LeftShift;
        internal Path B_ND_CTKEYBOARD_KeyIndex_Reserved61;
        internal Path C_ND_CTKEYBOARD_KeyIndex_Reserved61;
        internal Path B_ND_CTKEYBOARD_KeyIndex_Z;
        internal Path C_ND_CTKEYBOARD_KeyIndex_Z;
        internal Path B_ND_CTKEYBOARD_KeyIndex_X;
        internal Path C_ND_CTKEYBOARD_KeyIndex_X;
        internal Path B_ND_CTKEYBOARD_KeyIndex_C;
        internal Path C_ND_CTKEYBOARD_KeyIndex_C;
        internal Path B_ND_CTKEYBOARD_KeyIndex_V;
        internal Path C_ND_CTKEYBOARD_KeyIndex_V;
        internal Path B_ND_CTKEYBOARD_KeyIndex_B;
        internal Path C_ND_CTKEYBOARD_KeyIndex_B;
        internal Path B_ND_CTKEYBOARD_KeyIndex_N;
        internal Path C_ND_CTKEYBOARD_KeyIndex_N;
        internal Path B_ND_CTKEYBOARD_KeyIndex_M;
        internal Path C_ND_CTKEYBOARD_KeyIndex_M;
        internal Path B_ND_CTKEYBOARD_KeyIndex_Comma;
        internal Path C_ND_CTKEYBOARD_KeyIndex_Comma;
        internal Path B_ND_CTKEYBOARD_KeyIndex_Fullstop;
        internal Path C_ND_CTKEYBOARD_KeyIndex_Fullstop;
        internal Path B_ND_CTKEYBOARD_KeyIndex_ForwardSlash;
        internal Path C_ND_CTKEYBOARD_KeyIndex_ForwardSlash;
        internal Path B_ND_CTKEYBOARD_KeyIndex_RightShift;
        internal Path C_ND_CTKEYBOARD_KeyIndex_RightShift;
        internal Path B_ND_CTKEYBOARD_KeyIndex_LeftCtrl;
        internal Path C_ND_CTKEYBOARD_KeyIndex_LeftCtrl;
        internal Path B_ND_CTKEYBOARD_KeyIndex_LeftWindows;
        internal Path C_ND_CTKEYBOARD_KeyIndex_LeftWindows;
        internal Path B_ND_CTKEYBOARD_KeyIndex_LeftAlt;
        internal Path C_ND_CTKEYBOARD_KeyIndex_LeftAlt;
        internal Path B_ND_CTKEYBOARD_KeyIndex_Space;
        internal Path C_ND_CTKEYBOARD_KeyIndex_Space;
        internal Path B_ND_CTKEYBOARD_KeyIndex_RightAlt;
        internal Path C_ND_CTKEYBOARD_KeyIndex_RightAlt;
        internal Path B_ND_CTKEYBOARD_KeyIndex_Fn;
        internal Path C_ND_CTKEYBOARD_KeyIndex_Fn;
        internal Path B_ND_CTKEYBOARD_KeyIndex_Menu;
        internal Path C_ND_CTKEYBOARD_KeyIndex_Menu;
        internal Path B_ND_CTKEYBOARD_KeyIndex_RightCtrl;
        internal Path C_ND_CTKEYBOARD_KeyIndex_RightCtrl;
        internal Path B_ND_CTKEYBOARD_KeyIndex_PrintScreen;
        internal Path C_ND_CTKEYBOARD_KeyIndex_PrintScreen;
        internal Path B_ND_CTKEYBOARD_KeyIndex_ScrollLock;
        internal Path C_ND_CTKEYBOARD_KeyIndex_ScrollLock;
        internal Path B_ND_CTKEYBOARD_KeyIndex_Pause;
        internal Path C_ND_CTKEYBOARD_KeyIndex_Pause;
        internal Path B_ND_CTKEYBOARD_KeyIndex_Insert;
        internal Path C_ND_CTKEYBOARD_KeyIndex_Insert;
        internal Path B_ND_CTKEYBOARD_KeyIndex_Home;
        internal Path C_ND_CTKEYBOARD_KeyIndex_Home;
        internal Path B_ND_CTKEYBOARD_KeyIndex_PageUp;
        internal Path C_ND_CTKEYBOARD_KeyIndex_PageUp;
        internal Path B_ND_CTKEYBOARD_KeyIndex_Delete;
        internal Path C_ND_CTKEYBOARD_KeyIndex_Delete;
        internal Path B_ND_CTKEYBOARD_KeyIndex_End;
        internal Path C_ND_CTKEYBOARD_KeyIndex_End;
        internal Path B_ND_CTKEYBOARD_KeyIndex_PageDown;
        internal Path C_ND_CTKEYBOARD_KeyIndex_PageDown;
        internal Path B_ND_CTKEYBOARD_KeyIndex_UpArrow;
        internal Path C_ND_CTKEYBOARD_KeyIndex_UpArrow;
        internal Path B_ND_CTKEYBOARD_KeyIndex_LeftArrow;
        internal Path C_ND_CTKEYBOARD_KeyIndex_LeftArrow;
        internal Path B_ND_CTKEYBOARD_KeyIndex_DownArrow;
        internal Path C_ND_CTKEYBOARD_KeyIndex_DownArrow;
        internal Path B_ND_CTKEYBOARD_KeyIndex_RightArrow;
        internal Path C_ND_CTKEYBOARD_KeyIndex_RightArrow;
        internal Path B_ND_CTKEYBOARD_KeyIndex_PadNumLock;
        internal Path C_ND_CTKEYBOARD_KeyIndex_PadNumLock;
        internal Path B_ND_CTKEYBOARD_KeyIndex_PadForwardSlash;
        internal Path C_ND_CTKEYBOARD_KeyIndex_PadForwardSlash;
        internal Path B_ND_CTKEYBOARD_KeyIndex_PadAsterisk;
        internal Path C_ND_CTKEYBOARD_KeyIndex_PadAsterisk;
        internal Path B_ND_CTKEYBOARD_KeyIndex_Pad7;
        internal Path C_ND_CTKEYBOARD_KeyIndex_Pad7;
        internal Path B_ND_CTKEYBOARD_KeyIndex_Pad8;
        internal Path C_ND_CTKEYBOARD_KeyIndex_Pad8;
        internal Path B_ND_CTKEYBOARD_KeyIndex_Pad9;
        internal Path C_ND_CTKEYBOARD_KeyIndex_Pad9;
        internal Path B_ND_CTKEYBOARD_KeyIndex_Pad4;
        internal Path C_ND_CTKEYBOARD_KeyIndex_Pad4;
        internal Path B_ND_CTKEYBOARD_KeyIndex_Pad5;
        internal Path C_ND_CTKEYBOARD_KeyIndex_Pad5;
        internal Path B_ND_CTKEYBOARD_KeyIndex_Pad6;
        internal Path C_ND_CTKEYBOARD_KeyIndex_Pad6;
        internal Path B_ND_CTKEYBOARD_KeyIndex_Pad1;
        internal Path C_ND_CTKEYBOARD_KeyIndex_Pad1;
        internal Path B_ND_CTKEYBOARD_KeyIndex_Pad2;
        internal Path C_ND_CTKEYBOARD_KeyIndex_Pad2;
        internal Path B_ND_CTKEYBOARD_KeyIndex_Pad3;
        internal Path C_ND_CTKEYBOARD_KeyIndex_Pad3;
        internal Path B_ND_CTKEYBOARD_KeyIndex_Pad0;
        internal Path C_ND_CTKEYBOARD_KeyIndex_Pad0;
        internal Path B_ND_CTKEYBOARD_KeyIndex_PadFullstop;
        internal Path C_ND_CTKEYBOARD_KeyIndex_PadFullstop;
        internal Path B_ND_CTKEYBOARD_KeyIndex_PadMinus;
        internal Path C_ND_CTKEYBOARD_KeyIndex_PadMinus;
        internal Path B_ND_CTKEYBOARD_KeyIndex_PadPlus;
        internal Path C_ND_CTKEYBOARD_KeyIndex_PadPlus;
        internal Path B_ND_CTKEYBOARD_KeyIndex_PadEnter;
        internal Path C_ND_CTKEYBOARD_KeyIndex_PadEnter;
        internal Grid grdHotKeyAssignment;
        internal Rectangle coverAss;
        internal Grid gridHotkey;
        internal Label lbHotkey;
        internal StackPanel stackHotKeys;
        internal Button HotKey1;
        internal Path CharPath;
        internal Button HotKey2;
        internal Button HotKey3;
        internal Grid gridAssignment;
        internal Label lbAssignment;
        internal Grid stackKeyAssignment;
        /// <summary>
        /// Each of these five choices has a grid with a matching name below: grdNone, grdRecording,
        /// grdKeyboard, grdMouse and grdDisable. Adding a choice here means adding its grid as
        /// well, if that naming is to stay one to one.
        /// </summary>
        internal RadioButton btnNone;
        internal RadioButton btnRecordings;
        internal RadioButton btnKeyboard;
        internal RadioButton btnMouse;
        internal RadioButton btnDisable;
        /// <summary>
        /// This grid is separate from grdNone. grdNonSelected goes with tbNoneSelected, while
        /// grdNone goes with btnNone and tbNoneAssign, so the two must not be treated as one panel.
        /// </summary>
        internal Grid grdNonSelected;
        internal TextBlock tbNoneSelected;
        internal Grid grdNone;
        internal TextBlock tbNoneAssign;
        internal Grid grdRecording;
        internal Grid grdMacRec;
        internal Label lblMacroRecording;
        /// <summary>
        /// This list is paired with tbNoneInBracket, just as comboxMouseButton is paired with
        /// tbNoneInBracket2 further down. Keep the two pairs apart when editing one of them.
        /// </summary>
        internal ComboBox comboxMacroList;
        internal TextBlock tbNoneInBracket;
        internal Button btnOpenRecorder;
        internal Grid grdMacRepeat;
        internal Label lbPlay;
        /// <summary>
        /// btnRepeatNx and btnRepeatForever are the two play modes, and the count for the first one
        /// is typed into textbox_Repetition.
        /// </summary>
        internal RadioButton btnRepeatNx;
        internal TextBlock tbFor;
        /// <summary>
        /// This holds text, not a number. Whatever reads it has to parse it and deal with empty,
        /// non-numeric or negative input, and with counts outside MIN_PLAY_TIME..MAX_PLAY_TIME, for
        /// example 0 or 256.
        /// </summary>
        internal TextBox textbox_Repetition;
        internal TextBlock tbTimes;
        internal RadioButton btnRepeatForever;
        /// <summary>
        /// This is the assignment panel that goes with btnKeyboard. It is not gridKeyboard, the
        /// grid that holds the drawn keys.
        /// </summary>
        internal Grid grdKeyboard;
        internal Label lbBindToKeyboard;
        internal TextBlock tbRemapHotkey;
        /// <summary>
        /// This box sits in the grdKeyboard panel, next to tbRemapHotkey.
        /// </summary>
        internal TextBox tboxHotkey;
        internal Grid grdMouse;
        internal Label lbMouseFunction;
        internal TextBlock tbRemapHotkeyToMouse;
        /// <summary>
        /// This list sits in the grdMouse panel. Its bracketed text is tbNoneInBracket2, which is a
        /// different element from tbNoneInBracket used by comboxMacroList.
        /// </summary>
        internal ComboBox comboxMouseButton;
        internal TextBlock tbNoneInBracket2;
        internal Grid grdDisable;
        internal TextBlock tbKeyDisabled;
    }
}
