using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Runtime.CompilerServices;

namespace ZalnoBex.SBConV1
{
    public partial class KeyboardLightingMenuPage : UserControl, INotifyPropertyChanged, System.Windows.Markup.IComponentConnector
    {
        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    this.LightingMenuPg = (KeyboardLightingMenuPage) target;
                    this.LightingMenuPg.Loaded += new RoutedEventHandler(this.LightingPg_Loaded);
                    this.LightingMenuPg.MouseDown += new MouseButtonEventHandler(this.LightingPage_OnMouseDown);
                    break;
                case 3:
                    this.gridLighting = (Grid) target;
                    this.gridLighting.PreviewKeyDown += new KeyEventHandler(this.KeyboardPage_PreviewKeyDown);
                    break;
                case 4:
                    this.lblLightingTitle = (Label) target;
                    break;
                case 5:
                    this.lblProfileName = (TextBlock) target;
                    break;
                case 6:
                    this.cbLEDONOFF = (CheckBox) target;
                    this.cbLEDONOFF.Click += new RoutedEventHandler(this.btnLEDOnOff_Click);
                    break;
                case 7:
                    this.rectCoverMultibandSL4 = (System.Windows.Shapes.Rectangle) target;
                    break;
                case 8:
                    this.rectCoverMultibandSL3 = (System.Windows.Shapes.Rectangle) target;
                    break;
                case 9:
                    this.listBox = (ListBox) target;
                    this.listBox.SelectionChanged += new SelectionChangedEventHandler(this.lightPresertProfile_SelectionChanged);
                    this.listBox.IsEnabledChanged += new DependencyPropertyChangedEventHandler(this.lightPresertProfile_IsEnabledChanged);
                    break;
                case 10:
                    this.rectCoverMultibandSL1 = (System.Windows.Shapes.Rectangle) target;
                    break;
                case 11:
                    this.lbAddNew = (Label) target;
                    this.lbAddNew.MouseDown += new MouseButtonEventHandler(this.AddNewPreset_Click);
                    break;
                case 12:
                    this.btnAddProfile = (Button) target;
                    this.btnAddProfile.Click += new RoutedEventHandler(this.AddNewPreset_Click);
                    break;
                case 13:
                    this.rectCoverKBProfileList = (System.Windows.Shapes.Rectangle) target;
                    break;
                case 14:
                    this.listBox1 = (ListBox) target;
                    this.listBox1.SelectionChanged += new SelectionChangedEventHandler(this.MainlightPresertProfile_SelectionChanged);
                    this.listBox1.PreviewKeyDown += new KeyEventHandler(this.listbox_PreviewKeyDown);
                    break;
                case 15:
                    this.gridProfileRightFrame = (Grid) target;
                    break;
                case 16:
                    this.LEDPanel = (Grid) target;
                    break;
                case 17:
                    this.lblAudioTitle = (Label) target;
                    break;
                case 18:
                    this.gridProfileInfoPanel = (Grid) target;
                    break;
                case 19:
                    this.rectCoverMultibandkey1 = (System.Windows.Shapes.Rectangle) target;
                    break;
                case 20:
                    this.tbKeyZone = (TextBlock) target;
                    break;
                case 21:
                    ((Button) target).Click += new RoutedEventHandler(this.AddNewPreset_Click);
                    break;
                case 22:
                    this.rectCoverMultibandkey2 = (System.Windows.Shapes.Rectangle) target;
                    break;
                case 23:
                    this.listBoxKeyZone = (ListBox) target;
                    this.listBoxKeyZone.SelectionChanged += new SelectionChangedEventHandler(this.listBoxKeyZone_SelectionChanged);
                    this.listBoxKeyZone.PreviewKeyDown += new KeyEventHandler(this.listbox_PreviewKeyDown);
                    break;
                case 24:
                    this.EN_Keyboard = (Grid) target;
                    break;
                case 25:
                    this.ProfileImgae2  = (Image) target;
                    break;
                case 26:
                    this.KeyFace = (Viewbox) target;
                    break;
                case 27:
                    this.B_CTKEYBOARD_LEDIndex_M1 = (System.Windows.Shapes.Path) target;
                    break;
                case 28:
                    this.C_CTKEYBOARD_LEDIndex_M1 = (System.Windows.Shapes.Path) target;
                    break;
                case 29:
                    this.B_CTKEYBOARD_LEDIndex_M2 = (System.Windows.Shapes.Path) target;
                    break;
                case 30:
                    this.C_CTKEYBOARD_LEDIndex_M2 = (System.Windows.Shapes.Path) target;
                    break;
                case 31:
                    this.B_CTKEYBOARD_LEDIndex_M3 = (System.Windows.Shapes.Path) target;
                    break;
                case 32:
                    this.C_CTKEYBOARD_LEDIndex_M3 = (System.Windows.Shapes.Path) target;
                    break;
                case 33:
                    this.B_CTKEYBOARD_LEDIndex_M4 = (System.Windows.Shapes.Path) target;
                    break;
                case 34:
                    this.C_CTKEYBOARD_LEDIndex_M4 = (System.Windows.Shapes.Path) target;
                    break;
                case 35:
                    this.B_CTKEYBOARD_LEDIndex_M5 = (System.Windows.Shapes.Path) target;
                    break;
                case 36:
                    this.C_CTKEYBOARD_LEDIndex_M5 = (System.Windows.Shapes.Path) target;
                    break;
                case 37:
                    this.B_CTKEYBOARD_LEDIndex_Esc = (System.Windows.Shapes.Path) target;
                    break;
                case 38:
                    this.C_CTKEYBOARD_LEDIndex_Esc = (System.Windows.Shapes.Path) target;
                    break;
                case 39:
                    this.B_CTKEYBOARD_LEDIndex_F1 = (System.Windows.Shapes.Path) target;
                    break;
                case 40:
                    this.C_CTKEYBOARD_LEDIndex_F1 = (System.Windows.Shapes.Path) target;
                    break;
                case 41:
                    this.B_CTKEYBOARD_LEDIndex_F2 = (System.Windows.Shapes.Path) target;
                    break;
                case 42:
                    this.C_CTKEYBOARD_LEDIndex_F2 = (System.Windows.Shapes.Path) target;
                    break;
                case 43:
                    this.B_CTKEYBOARD_LEDIndex_F3 = (System.Windows.Shapes.Path) target;
                    break;
                case 44:
                    this.C_CTKEYBOARD_LEDIndex_F3 = (System.Windows.Shapes.Path) target;
                    break;
                case 45:
                    this.B_CTKEYBOARD_LEDIndex_F4 = (System.Windows.Shapes.Path) target;
                    break;
                case 46:
                    this.C_CTKEYBOARD_LEDIndex_F4 = (System.Windows.Shapes.Path) target;
                    break;
                case 47:
                    this.B_CTKEYBOARD_LEDIndex_F5 = (System.Windows.Shapes.Path) target;
                    break;
                case 48:
                    this.C_CTKEYBOARD_LEDIndex_F5 = (System.Windows.Shapes.Path) target;
                    break;
                case 49:
                    this.B_CTKEYBOARD_LEDIndex_F6 = (System.Windows.Shapes.Path) target;
                    break;
                case 50:
                    this.C_CTKEYBOARD_LEDIndex_F6 = (System.Windows.Shapes.Path) target;
                    break;
                case 51:
                    this.B_CTKEYBOARD_LEDIndex_F7 = (System.Windows.Shapes.Path) target;
                    break;
                case 52:
                    this.C_CTKEYBOARD_LEDIndex_F7 = (System.Windows.Shapes.Path) target;
                    break;
                case 53:
                    this.B_CTKEYBOARD_LEDIndex_F8 = (System.Windows.Shapes.Path) target;
                    break;
                case 54:
                    this.C_CTKEYBOARD_LEDIndex_F8 = (System.Windows.Shapes.Path) target;
                    break;
                case 55:
                    this.B_CTKEYBOARD_LEDIndex_F9 = (System.Windows.Shapes.Path) target;
                    break;
                case 56:
                    this.C_CTKEYBOARD_LEDIndex_F9 = (System.Windows.Shapes.Path) target;
                    break;
                case 57:
                    this.B_CTKEYBOARD_LEDIndex_F10 = (System.Windows.Shapes.Path) target;
                    break;
                case 58:
                    this.C_CTKEYBOARD_LEDIndex_F10 = (System.Windows.Shapes.Path) target;
                    break;
                case 59:
                    this.B_CTKEYBOARD_LEDIndex_F11 = (System.Windows.Shapes.Path) target;
                    break;
                case 60:
                    this.C_CTKEYBOARD_LEDIndex_F11 = (System.Windows.Shapes.Path) target;
                    break;
                case 61:
                    this.B_CTKEYBOARD_LEDIndex_F12 = (System.Windows.Shapes.Path) target;
                    break;
                case 62:
                    this.C_CTKEYBOARD_LEDIndex_F12 = (System.Windows.Shapes.Path) target;
                    break;
                case 63:
                    this.B_CTKEYBOARD_LEDIndex_BackQuote = (System.Windows.Shapes.Path) target;
                    break;
                case 64:
                    this.C_CTKEYBOARD_LEDIndex_BackQuote = (System.Windows.Shapes.Path) target;
                    break;
                case 65:
                    this.B_CTKEYBOARD_LEDIndex_1 = (System.Windows.Shapes.Path) target;
                    break;
                case 66:
                    this.C_CTKEYBOARD_LEDIndex_1 = (System.Windows.Shapes.Path) target;
                    break;
                case 67:
                    this.B_CTKEYBOARD_LEDIndex_2 = (System.Windows.Shapes.Path) target;
                    break;
                case 68:
                    this.C_CTKEYBOARD_LEDIndex_2 = (System.Windows.Shapes.Path) target;
                    break;
                case 69:
                    this.B_CTKEYBOARD_LEDIndex_3 = (System.Windows.Shapes.Path) target;
                    break;
                case 70:
                    this.C_CTKEYBOARD_LEDIndex_3 = (System.Windows.Shapes.Path) target;
                    break;
                case 71:
                    this.B_CTKEYBOARD_LEDIndex_4 = (System.Windows.Shapes.Path) target;
                    break;
                case 72:
                    this.C_CTKEYBOARD_LEDIndex_4 = (System.Windows.Shapes.Path) target;
                    break;
                case 73:
                    this.B_CTKEYBOARD_LEDIndex_5 = (System.Windows.Shapes.Path) target;
                    break;
                case 74:
                    this.C_CTKEYBOARD_LEDIndex_5 = (System.Windows.Shapes.Path) target;
                    break;
                case 75:
                    this.B_CTKEYBOARD_LEDIndex_6 = (System.Windows.Shapes.Path) target;
                    break;
                case 76:
                    this.C_CTKEYBOARD_LEDIndex_6 = (System.Windows.Shapes.Path) target;
                    break;
                case 77:
                    this.B_CTKEYBOARD_LEDIndex_7 = (System.Windows.Shapes.Path) target;
                    break;
                case 78:
                    this.C_CTKEYBOARD_LEDIndex_7 = (System.Windows.Shapes.Path) target;
                    break;
                case 79:
                    this.B_CTKEYBOARD_LEDIndex_8 = (System.Windows.Shapes.Path) target;
                    break;
                case 80:
                    this.C_CTKEYBOARD_LEDIndex_8 = (System.Windows.Shapes.Path) target;
                    break;
                case 81:
                    this.B_CTKEYBOARD_LEDIndex_9 = (System.Windows.Shapes.Path) target;
                    break;
                case 82:
                    this.C_CTKEYBOARD_LEDIndex_9 = (System.Windows.Shapes.Path) target;
                    break;
                case 83:
                    this.B_CTKEYBOARD_LEDIndex_0 = (System.Windows.Shapes.Path) target;
                    break;
                case 84:
                    this.C_CTKEYBOARD_LEDIndex_0 = (System.Windows.Shapes.Path) target;
                    break;
                case 85:
                    this.B_CTKEYBOARD_LEDIndex_Minus = (System.Windows.Shapes.Path) target;
                    break;
                case 86:
                    this.C_CTKEYBOARD_LEDIndex_Minus = (System.Windows.Shapes.Path) target;
                    break;
                case 87:
                    this.B_CTKEYBOARD_LEDIndex_Equal = (System.Windows.Shapes.Path) target;
                    break;
                case 88:
                    this.C_CTKEYBOARD_LEDIndex_Equal = (System.Windows.Shapes.Path) target;
                    break;
                case 89:
                    this.B_CTKEYBOARD_LEDIndex_BackSlash = (System.Windows.Shapes.Path) target;
                    break;
                case 90:
                    this.C_CTKEYBOARD_LEDIndex_BackSlash = (System.Windows.Shapes.Path) target;
                    break;
                case 91:
                    this.B_CTKEYBOARD_LEDIndex_Backspace = (System.Windows.Shapes.Path) target;
                    break;
                case 92:
                    this.C_CTKEYBOARD_LEDIndex_Backspace = (System.Windows.Shapes.Path) target;
                    break;
                case 93:
                    this.B_CTKEYBOARD_LEDIndex_Tab = (System.Windows.Shapes.Path) target;
                    break;
                case 94:
                    this.C_CTKEYBOARD_LEDIndex_Tab = (System.Windows.Shapes.Path) target;
                    break;
                case 95:
                    this.B_CTKEYBOARD_LEDIndex_Q = (System.Windows.Shapes.Path) target;
                    break;
                case 96:
                    this.C_CTKEYBOARD_LEDIndex_Q = (System.Windows.Shapes.Path) target;
                    break;
                case 97:
                    this.B_CTKEYBOARD_LEDIndex_W = (System.Windows.Shapes.Path) target;
                    break;
                case 98:
                    this.C_CTKEYBOARD_LEDIndex_W = (System.Windows.Shapes.Path) target;
                    break;
                case 99:
                    this.B_CTKEYBOARD_LEDIndex_E = (System.Windows.Shapes.Path) target;
                    break;
                case 100:
                    this.C_CTKEYBOARD_LEDIndex_E = (System.Windows.Shapes.Path) target;
                    break;
                case 101:
                    this.B_CTKEYBOARD_LEDIndex_R = (System.Windows.Shapes.Path) target;
                    break;
                case 102:
                    this.C_CTKEYBOARD_LEDIndex_R = (System.Windows.Shapes.Path) target;
                    break;
                case 103:
                    this.B_CTKEYBOARD_LEDIndex_T = (System.Windows.Shapes.Path) target;
                    break;
                case 104:
                    this.C_CTKEYBOARD_LEDIndex_T = (System.Windows.Shapes.Path) target;
                    break;
                case 105:
                    this.B_CTKEYBOARD_LEDIndex_Y = (System.Windows.Shapes.Path) target;
                    break;
                case 106:
                    this.C_CTKEYBOARD_LEDIndex_Y = (System.Windows.Shapes.Path) target;
                    break;
                case 107:
                    this.B_CTKEYBOARD_LEDIndex_U = (System.Windows.Shapes.Path) target;
                    break;
                case 108:
                    this.C_CTKEYBOARD_LEDIndex_U = (System.Windows.Shapes.Path) target;
                    break;
                case 109:
                    this.B_CTKEYBOARD_LEDIndex_I = (System.Windows.Shapes.Path) target;
                    break;
                case 110:
                    this.C_CTKEYBOARD_LEDIndex_I = (System.Windows.Shapes.Path) target;
                    break;
                case 111:
                    this.B_CTKEYBOARD_LEDIndex_O = (System.Windows.Shapes.Path) target;
                    break;
                case 112:
                    this.C_CTKEYBOARD_LEDIndex_O = (System.Windows.Shapes.Path) target;
                    break;
                case 113:
                    this.B_CTKEYBOARD_LEDIndex_P = (System.Windows.Shapes.Path) target;
                    break;
                case 114:
                    this.C_CTKEYBOARD_LEDIndex_P = (System.Windows.Shapes.Path) target;
                    break;
                case 115:
                    this.B_CTKEYBOARD_LEDIndex_OpenBracket = (System.Windows.Shapes.Path) target;
                    break;
                case 116:
                    this.C_CTKEYBOARD_LEDIndex_OpenBracket = (System.Windows.Shapes.Path) target;
                    break;
                case 117:
                    this.B_CTKEYBOARD_LEDIndex_ClosedBracket = (System.Windows.Shapes.Path) target;
                    break;
                case 118:
                    this.C_CTKEYBOARD_LEDIndex_ClosedBracket = (System.Windows.Shapes.Path) target;
                    break;
                case 119:
                    this.B_CTKEYBOARD_LEDIndex_CapsLock = (System.Windows.Shapes.Path) target;
                    break;
                case 120:
                    this.C_CTKEYBOARD_LEDIndex_CapsLock = (System.Windows.Shapes.Path) target;
                    break;
                case 121:
                    this.B_CTKEYBOARD_LEDIndex_A = (System.Windows.Shapes.Path) target;
                    break;
                case 122:
                    this.C_CTKEYBOARD_LEDIndex_A = (System.Windows.Shapes.Path) target;
                    break;
                case 123:
                    this.B_CTKEYBOARD_LEDIndex_S = (System.Windows.Shapes.Path) target;
                    break;
                case 124:
                    this.C_CTKEYBOARD_LEDIndex_S = (System.Windows.Shapes.Path) target;
                    break;
                case 125:
                    this.B_CTKEYBOARD_LEDIndex_D = (System.Windows.Shapes.Path) target;
                    break;
                case 126:
                    this.C_CTKEYBOARD_LEDIndex_D = (System.Windows.Shapes.Path) target;
                    break;
                case 127:
                    this.B_CTKEYBOARD_LEDIndex_F = (System.Windows.Shapes.Path) target;
                    break;
                case 128:
                    this.C_CTKEYBOARD_LEDIndex_F = (System.Windows.Shapes.Path) target;
                    break;
                case 129:
                    this.B_CTKEYBOARD_LEDIndex_G = (System.Windows.Shapes.Path) target;
                    break;
                case 130:
                    this.C_CTKEYBOARD_LEDIndex_G = (System.Windows.Shapes.Path) target;
                    break;
                case 131:
                    this.B_CTKEYBOARD_LEDIndex_H = (System.Windows.Shapes.Path) target;
                    break;
                case 132:
                    this.C_CTKEYBOARD_LEDIndex_H = (System.Windows.Shapes.Path) target;
                    break;
                case 133:
                    this.B_CTKEYBOARD_LEDIndex_J = (System.Windows.Shapes.Path) target;
                    break;
                case 134:
                    this.C_CTKEYBOARD_LEDIndex_J = (System.Windows.Shapes.Path) target;
                    break;
                case 135:
                    this.B_CTKEYBOARD_LEDIndex_K = (System.Windows.Shapes.Path) target;
                    break;
                case 136:
                    this.C_CTKEYBOARD_LEDIndex_K = (System.Windows.Shapes.Path) target;
                    break;
                case 137:
                    this.B_CTKEYBOARD_LEDIndex_L = (System.Windows.Shapes.Path) target;
                    break;
                case 138:
                    this.C_CTKEYBOARD_LEDIndex_L = (System.Windows.Shapes.Path) target;
                    break;
                case 139:
                    this.B_CTKEYBOARD_LEDIndex_Semicolon = (System.Windows.Shapes.Path) target;
                    break;
                case 140:
                    this.C_CTKEYBOARD_LEDIndex_Semicolon = (System.Windows.Shapes.Path) target;
                    break;
                case 141:
                    this.B_CTKEYBOARD_LEDIndex_Apostrophe = (System.Windows.Shapes.Path) target;
                    break;
                case 142:
                    this.C_CTKEYBOARD_LEDIndex_Apostrophe = (System.Windows.Shapes.Path) target;
                    break;
                case 143:
                    this.B_CTKEYBOARD_LEDIndex_Enter = (System.Windows.Shapes.Path) target;
                    break;
                case 144:
                    this.C_CTKEYBOARD_LEDIndex_Enter = (System.Windows.Shapes.Path) target;
                    break;
                case 145:
                    this.B_CTKEYBOARD_LEDIndex_LeftShift = (System.Windows.Shapes.Path) target;
                    break;
                case 146:
                    this.C_CTKEYBOARD_LEDIndex_LeftShift = (System.Windows.Shapes.Path) target;
                    break;
                case 147:
                    this.B_CTKEYBOARD_LEDIndex_Z = (System.Windows.Shapes.Path) target;
                    break;
                case 148:
                    this.C_CTKEYBOARD_LEDIndex_Z = (System.Windows.Shapes.Path) target;
                    break;
                case 149:
                    this.B_CTKEYBOARD_LEDIndex_X = (System.Windows.Shapes.Path) target;
                    break;
                case 150:
                    this.C_CTKEYBOARD_LEDIndex_X = (System.Windows.Shapes.Path) target;
                    break;
                case 151:
                    this.B_CTKEYBOARD_LEDIndex_C = (System.Windows.Shapes.Path) target;
                    break;
                case 152:
                    this.C_CTKEYBOARD_LEDIndex_C = (System.Windows.Shapes.Path) target;
                    break;
                case 153:
                    this.B_CTKEYBOARD_LEDIndex_V = (System.Windows.Shapes.Path) target;
                    break;
                case 154:
                    this.C_CTKEYBOARD_LEDIndex_V = (System.Windows.Shapes.Path) target;
                    break;
                case 155:
                    this.B_CTKEYBOARD_LEDIndex_B = (System.Windows.Shapes.Path) target;
                    break;
                case 156:
                    this.C_CTKEYBOARD_LEDIndex_B = (System.Windows.Shapes.Path) target;
                    break;
                case 157:
                    this.B_CTKEYBOARD_LEDIndex_N = (System.Windows.Shapes.Path) target;
                    break;
                case 158:
                    this.C_CTKEYBOARD_LEDIndex_N = (System.Windows.Shapes.Path) target;
                    break;
                case 159:
                    this.B_CTKEYBOARD_LEDIndex_M = (System.Windows.Shapes.Path) target;
                    break;
                case 160:
                    this.C_CTKEYBOARD_LEDIndex_M = (System.Windows.Shapes.Path) target;
                    break;
                case 161:
                    this.B_CTKEYBOARD_LEDIndex_Comma = (System.Windows.Shapes.Path) target;
                    break;
                case 162:
                    this.C_CTKEYBOARD_LEDIndex_Comma = (System.Windows.Shapes.Path) target;
                    break;
                case 163:
                    this.B_CTKEYBOARD_LEDIndex_Fullstop = (System.Windows.Shapes.Path) target;
                    break;
                case 164:
                    this.C_CTKEYBOARD_LEDIndex_Fullstop = (System.Windows.Shapes.Path) target;
                    break;
                case 165:
                    this.B_CTKEYBOARD_LEDIndex_ForwardSlash = (System.Windows.Shapes.Path) target;
                    break;
                case 166:
                    this.C_CTKEYBOARD_LEDIndex_ForwardSlash = (System.Windows.Shapes.Path) target;
                    break;
                case 167:
                    this.B_CTKEYBOARD_LEDIndex_RightShift = (System.Windows.Shapes.Path) target;
                    break;
                case 168:
                    this.C_CTKEYBOARD_LEDIndex_RightShift = (System.Windows.Shapes.Path) target;
                    break;
                case 169:
                    this.B_CTKEYBOARD_LEDIndex_LeftCtrl = (System.Windows.Shapes.Path) target;
                    break;
                case 170:
                    this.C_CTKEYBOARD_LEDIndex_LeftCtrl = (System.Windows.Shapes.Path) target;
                    break;
                case 171:
                    this.B_CTKEYBOARD_LEDIndex_LeftWindows = (System.Windows.Shapes.Path) target;
                    break;
                case 172:
                    this.C_CTKEYBOARD_LEDIndex_LeftWindows = (System.Windows.Shapes.Path) target;
                    break;
                case 173:
                    this.B_CTKEYBOARD_LEDIndex_LeftAlt = (System.Windows.Shapes.Path) target;
                    break;
                case 174:
                    this.C_CTKEYBOARD_LEDIndex_LeftAlt = (System.Windows.Shapes.Path) target;
                    break;
                case 175:
                    this.B_CTKEYBOARD_LEDIndex_Space = (System.Windows.Shapes.Path) target;
                    break;
                case 176:
                    this.C_CTKEYBOARD_LEDIndex_Space = (System.Windows.Shapes.Path) target;
                    break;
                case 177:
                    this.B_CTKEYBOARD_LEDIndex_RightAlt = (System.Windows.Shapes.Path) target;
                    break;
                case 178:
                    this.C_CTKEYBOARD_LEDIndex_RightAlt = (System.Windows.Shapes.Path) target;
                    break;
                case 179:
                    this.B_CTKEYBOARD_LEDIndex_Fn = (System.Windows.Shapes.Path) target;
                    break;
                case 180:
                    this.C_CTKEYBOARD_LEDIndex_Fn = (System.Windows.Shapes.Path) target;
                    break;
                case 181:
                    this.B_CTKEYBOARD_LEDIndex_Menu = (System.Windows.Shapes.Path) target;
                    break;
                case 182:
                    this.C_CTKEYBOARD_LEDIndex_Menu = (System.Windows.Shapes.Path) target;
                    break;
                case 183:
                    this.B_CTKEYBOARD_LEDIndex_RightCtrl = (System.Windows.Shapes.Path) target;
                    break;
                case 184:
                    this.C_CTKEYBOARD_LEDIndex_RightCtrl = (System.Windows.Shapes.Path) target;
                    break;
                case 185:
                    this.B_CTKEYBOARD_LEDIndex_PrintScreen = (System.Windows.Shapes.Path) target;
                    break;
                case 186:
                    this.C_CTKEYBOARD_LEDIndex_PrintScreen = (System.Windows.Shapes.Path) target;
                    break;
                case 187:
                    this.B_CTKEYBOARD_LEDIndex_ScrollLock = (System.Windows.Shapes.Path) target;
                    break;
                case 188:
                    this.C_CTKEYBOARD_LEDIndex_ScrollLock = (System.Windows.Shapes.Path) target;
                    break;
                case 189:
                    this.B_CTKEYBOARD_LEDIndex_Pause = (System.Windows.Shapes.Path) target;
                    break;
                case 190:
                    this.C_CTKEYBOARD_LEDIndex_Pause = (System.Windows.Shapes.Path) target;
                    break;
                case 191:
                    this.B_CTKEYBOARD_LEDIndex_Insert = (System.Windows.Shapes.Path) target;
                    break;
                case 192:
                    this.C_CTKEYBOARD_LEDIndex_Insert = (System.Windows.Shapes.Path) target;
                    break;
                case 193:
                    this.B_CTKEYBOARD_LEDIndex_Home = (System.Windows.Shapes.Path) target;
                    break;
                case 194:
                    this.C_CTKEYBOARD_LEDIndex_Home = (System.Windows.Shapes.Path) target;
                    break;
                case 195:
                    this.B_CTKEYBOARD_LEDIndex_PageUp = (System.Windows.Shapes.Path) target;
                    break;
                case 196:
                    this.C_CTKEYBOARD_LEDIndex_PageUp = (System.Windows.Shapes.Path) target;
                    break;
                case 197:
                    this.B_CTKEYBOARD_LEDIndex_Delete = (System.Windows.Shapes.Path) target;
                    break;
                case 198:
                    this.C_CTKEYBOARD_LEDIndex_Delete = (System.Windows.Shapes.Path) target;
                    break;
                case 199:
                    this.B_CTKEYBOARD_LEDIndex_End = (System.Windows.Shapes.Path) target;
                    break;
                case 200:
                    this.C_CTKEYBOARD_LEDIndex_End = (System.Windows.Shapes.Path) target;
                    break;
                case 201:
                    this.B_CTKEYBOARD_LEDIndex_PageDown = (System.Windows.Shapes.Path) target;
                    break;
                case 202:
                    this.C_CTKEYBOARD_LEDIndex_PageDown = (System.Windows.Shapes.Path) target;
                    break;
                case 203:
                    this.B_CTKEYBOARD_LEDIndex_UpArrow = (System.Windows.Shapes.Path) target;
                    break;
                case 204:
                    this.C_CTKEYBOARD_LEDIndex_UpArrow = (System.Windows.Shapes.Path) target;
                    break;
                case 205:
                    this.B_CTKEYBOARD_LEDIndex_DownArrow = (System.Windows.Shapes.Path) target;
                    break;
                case 206:
                    this.C_CTKEYBOARD_LEDIndex_DownArrow = (System.Windows.Shapes.Path) target;
                    break;
                case 207:
                    this.B_CTKEYBOARD_LEDIndex_LeftArrow = (System.Windows.Shapes.Path) target;
                    break;
                case 208:
                    this.C_CTKEYBOARD_LEDIndex_LeftArrow = (System.Windows.Shapes.Path) target;
                    break;
                case 209:
                    this.B_CTKEYBOARD_LEDIndex_RightArrow = (System.Windows.Shapes.Path) target;
                    break;
                case 210:
                    this.C_CTKEYBOARD_LEDIndex_RightArrow = (System.Windows.Shapes.Path) target;
                    break;
                case 211:
                    this.B_CTKEYBOARD_LEDIndex_PadNumLock = (System.Windows.Shapes.Path) target;
                    break;
                case 212:
                    this.C_CTKEYBOARD_LEDIndex_PadNumLock = (System.Windows.Shapes.Path) target;
                    break;
                case 213:
                    this.B_CTKEYBOARD_LEDIndex_PadForwardSlash = (System.Windows.Shapes.Path) target;
                    break;
                case 214:
                    this.C_CTKEYBOARD_LEDIndex_PadForwardSlash = (System.Windows.Shapes.Path) target;
                    break;
                case 215:
                    this.B_CTKEYBOARD_LEDIndex_PadAsterisk = (System.Windows.Shapes.Path) target;
                    break;
                case 216:
                    this.C_CTKEYBOARD_LEDIndex_PadAsterisk = (System.Windows.Shapes.Path) target;
                    break;
                case 217:
                    this.B_CTKEYBOARD_LEDIndex_PadMinus = (System.Windows.Shapes.Path) target;
                    break;
                case 218:
                    this.C_CTKEYBOARD_LEDIndex_PadMinus = (System.Windows.Shapes.Path) target;
                    break;
                case 219:
                    this.B_CTKEYBOARD_LEDIndex_PadPlus = (System.Windows.Shapes.Path) target;
                    break;
                case 220:
                    this.C_CTKEYBOARD_LEDIndex_PadPlus = (System.Windows.Shapes.Path) target;
                    break;
                case 221:
                    this.B_CTKEYBOARD_LEDIndex_PadEnter = (System.Windows.Shapes.Path) target;
                    break;
                case 222:
                    this.C_CTKEYBOARD_LEDIndex_PadEnter = (System.Windows.Shapes.Path) target;
                    break;
                case 223:
                    this.B_CTKEYBOARD_LEDIndex_PadFullstop = (System.Windows.Shapes.Path) target;
                    break;
                case 224:
                    this.C_CTKEYBOARD_LEDIndex_PadFullstop = (System.Windows.Shapes.Path) target;
                    break;
                case 225:
                    this.B_CTKEYBOARD_LEDIndex_Pad0 = (System.Windows.Shapes.Path) target;
                    break;
                case 226:
                    this.C_CTKEYBOARD_LEDIndex_Pad0 = (System.Windows.Shapes.Path) target;
                    break;
                case 227:
                    this.B_CTKEYBOARD_LEDIndex_Pad1 = (System.Windows.Shapes.Path) target;
                    break;
                case 228:
                    this.C_CTKEYBOARD_LEDIndex_Pad1 = (System.Windows.Shapes.Path) target;
                    break;
                case 229:
                    this.B_CTKEYBOARD_LEDIndex_Pad2 = (System.Windows.Shapes.Path) target;
                    break;
                case 230:
                    this.C_CTKEYBOARD_LEDIndex_Pad2 = (System.Windows.Shapes.Path) target;
                    break;
                case 231:
                    this.B_CTKEYBOARD_LEDIndex_Pad3 = (System.Windows.Shapes.Path) target;
                    break;
                case 232:
                    this.C_CTKEYBOARD_LEDIndex_Pad3 = (System.Windows.Shapes.Path) target;
                    break;
                case 233:
                    this.B_CTKEYBOARD_LEDIndex_Pad4 = (System.Windows.Shapes.Path) target;
                    break;
                case 234:
                    this.C_CTKEYBOARD_LEDIndex_Pad4 = (System.Windows.Shapes.Path) target;
                    break;
                case 235:
                    this.B_CTKEYBOARD_LEDIndex_Pad5 = (System.Windows.Shapes.Path) target;
                    break;
                case 236:
                    this.C_CTKEYBOARD_LEDIndex_Pad5 = (System.Windows.Shapes.Path) target;
                    break;
                case 237:
                    this.B_CTKEYBOARD_LEDIndex_Pad6 = (System.Windows.Shapes.Path) target;
                    break;
                case 238:
                    this.C_CTKEYBOARD_LEDIndex_Pad6 = (System.Windows.Shapes.Path) target;
                    break;
                case 239:
                    this.B_CTKEYBOARD_LEDIndex_Pad7 = (System.Windows.Shapes.Path) target;
                    break;
                case 240:
                    this.C_CTKEYBOARD_LEDIndex_Pad7 = (System.Windows.Shapes.Path) target;
                    break;
                case 241:
                    this.B_CTKEYBOARD_LEDIndex_Pad8 = (System.Windows.Shapes.Path) target;
                    break;
                case 242:
                    this.C_CTKEYBOARD_LEDIndex_Pad8 = (System.Windows.Shapes.Path) target;
                    break;
                case 243:
                    this.B_CTKEYBOARD_LEDIndex_Pad9 = (System.Windows.Shapes.Path) target;
                    break;
                case 244:
                    this.C_CTKEYBOARD_LEDIndex_Pad9 = (System.Windows.Shapes.Path) target;
                    break;
                case 245:
                    this.B_CTKEYBOARD_LEDIndex_Logo = (System.Windows.Shapes.Path) target;
                    break;
                case 246:
                    this.KeyBack = (Viewbox) target;
                    break;
                case 247:
                    this.L_CTKEYBOARD_LEDIndex_M1 = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_M1.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 248:
                    this.L_CTKEYBOARD_LEDIndex_M2 = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_M2.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 249:
                    this.L_CTKEYBOARD_LEDIndex_M3 = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_M3.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 250:
                    this.L_CTKEYBOARD_LEDIndex_M4 = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_M4.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 251:
                    this.L_CTKEYBOARD_LEDIndex_M5 = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_M5.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 252:
                    this.L_CTKEYBOARD_LEDIndex_Esc = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_Esc.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 253:
                    this.L_CTKEYBOARD_LEDIndex_F1 = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_F1.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 254:
                    this.L_CTKEYBOARD_LEDIndex_F2 = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_F2.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 255:
                    this.L_CTKEYBOARD_LEDIndex_F3 = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_F3.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 256:
                    this.L_CTKEYBOARD_LEDIndex_F4 = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_F4.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 257:
                    this.L_CTKEYBOARD_LEDIndex_F5 = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_F5.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 258:
                    this.L_CTKEYBOARD_LEDIndex_F6 = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_F6.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 259:
                    this.L_CTKEYBOARD_LEDIndex_F7 = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_F7.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 260:
                    this.L_CTKEYBOARD_LEDIndex_F8 = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_F8.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 261:
                    this.L_CTKEYBOARD_LEDIndex_F9 = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_F9.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 262:
                    this.L_CTKEYBOARD_LEDIndex_F10 = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_F10.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 263:
                    this.L_CTKEYBOARD_LEDIndex_F11 = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_F11.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 264:
                    this.L_CTKEYBOARD_LEDIndex_F12 = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_F12.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 265:
                    this.L_CTKEYBOARD_LEDIndex_BackQuote = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_BackQuote.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 266:
                    this.L_CTKEYBOARD_LEDIndex_1 = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_1.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 267:
                    this.L_CTKEYBOARD_LEDIndex_2 = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_2.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 268:
                    this.L_CTKEYBOARD_LEDIndex_3 = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_3.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 269:
                    this.L_CTKEYBOARD_LEDIndex_4 = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_4.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 270:
                    this.L_CTKEYBOARD_LEDIndex_5 = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_5.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 271:
                    this.L_CTKEYBOARD_LEDIndex_6 = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_6.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 272:
                    this.L_CTKEYBOARD_LEDIndex_7 = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_7.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 273:
                    this.L_CTKEYBOARD_LEDIndex_8 = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_8.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 274:
                    this.L_CTKEYBOARD_LEDIndex_9 = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_9.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 275:
                    this.L_CTKEYBOARD_LEDIndex_0 = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_0.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 276:
                    this.L_CTKEYBOARD_LEDIndex_Minus = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_Minus.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 277:
                    this.L_CTKEYBOARD_LEDIndex_Equal = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_Equal.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 278:
                    this.L_CTKEYBOARD_LEDIndex_Backspace = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_Backspace.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 279:
                    this.L_CTKEYBOARD_LEDIndex_Tab = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_Tab.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 280:
                    this.L_CTKEYBOARD_LEDIndex_Q = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_Q.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 281:
                    this.L_CTKEYBOARD_LEDIndex_W = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_W.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 282:
                    this.L_CTKEYBOARD_LEDIndex_E = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_E.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 283:
                    this.L_CTKEYBOARD_LEDIndex_R = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_R.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 284:
                    this.L_CTKEYBOARD_LEDIndex_T = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_T.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 285:
                    this.L_CTKEYBOARD_LEDIndex_Y = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_Y.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 286:
                    this.L_CTKEYBOARD_LEDIndex_U = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_U.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 287:
                    this.L_CTKEYBOARD_LEDIndex_I = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_I.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 288:
                    this.L_CTKEYBOARD_LEDIndex_O = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_O.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 289:
                    this.L_CTKEYBOARD_LEDIndex_P = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_P.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 290:
                    this.L_CTKEYBOARD_LEDIndex_OpenBracket = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_OpenBracket.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 291:
                    this.L_CTKEYBOARD_LEDIndex_ClosedBracket = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_ClosedBracket.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 292:
                    this.L_CTKEYBOARD_LEDIndex_BackSlash = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_BackSlash.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 293:
                    this.L_CTKEYBOARD_LEDIndex_CapsLock = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_CapsLock.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 294:
                    this.L_CTKEYBOARD_LEDIndex_A = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_A.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 295:
                    this.L_CTKEYBOARD_LEDIndex_S = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_S.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 296:
                    this.L_CTKEYBOARD_LEDIndex_D = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_D.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 297:
                    this.L_CTKEYBOARD_LEDIndex_F = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_F.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 298:
                    this.L_CTKEYBOARD_LEDIndex_G = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_G.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 299:
                    this.L_CTKEYBOARD_LEDIndex_H = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_H.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 300:
                    this.L_CTKEYBOARD_LEDIndex_J = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_J.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 301:
                    this.L_CTKEYBOARD_LEDIndex_K = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_K.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 302:
                    this.L_CTKEYBOARD_LEDIndex_L = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_L.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 303:
                    this.L_CTKEYBOARD_LEDIndex_Semicolon = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_Semicolon.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 304:
                    this.L_CTKEYBOARD_LEDIndex_Apostrophe = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_Apostrophe.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 305:
                    this.L_CTKEYBOARD_LEDIndex_Enter = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_Enter.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 306:
                    this.L_CTKEYBOARD_LEDIndex_LeftShift = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_LeftShift.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 307:
                    this.L_CTKEYBOARD_LEDIndex_Z = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_Z.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 308:
                    this.L_CTKEYBOARD_LEDIndex_X = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_X.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 309:
                    this.L_CTKEYBOARD_LEDIndex_C = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_C.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 310:
                    this.L_CTKEYBOARD_LEDIndex_V = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_V.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 311:
                    this.L_CTKEYBOARD_LEDIndex_B = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_B.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 312:
                    this.L_CTKEYBOARD_LEDIndex_N = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_N.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 313:
                    this.L_CTKEYBOARD_LEDIndex_M = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_M.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 314:
                    this.L_CTKEYBOARD_LEDIndex_Comma = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_Comma.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 315:
                    this.L_CTKEYBOARD_LEDIndex_Fullstop = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_Fullstop.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 316:
                    this.L_CTKEYBOARD_LEDIndex_ForwardSlash = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_ForwardSlash.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 317:
                    this.L_CTKEYBOARD_LEDIndex_RightShift = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_RightShift.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 318:
                    this.L_CTKEYBOARD_LEDIndex_LeftCtrl = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_LeftCtrl.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 319:
                    this.L_CTKEYBOARD_LEDIndex_LeftWindows = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_LeftWindows.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 320:
                    this.L_CTKEYBOARD_LEDIndex_LeftAlt = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_LeftAlt.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 321:
                    this.L_CTKEYBOARD_LEDIndex_Space = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_Space.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 322:
                    this.L_CTKEYBOARD_LEDIndex_RightAlt = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_RightAlt.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 323:
                    this.L_CTKEYBOARD_LEDIndex_Fn = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_Fn.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 324:
                    this.L_CTKEYBOARD_LEDIndex_Menu = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_Menu.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 325:
                    this.L_CTKEYBOARD_LEDIndex_RightCtrl = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_RightCtrl.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 326:
                    this.L_CTKEYBOARD_LEDIndex_PrintScreen = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_PrintScreen.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 327:
                    this.L_CTKEYBOARD_LEDIndex_ScrollLock = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_ScrollLock.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 328:
                    this.L_CTKEYBOARD_LEDIndex_Pause = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_Pause.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 329:
                    this.L_CTKEYBOARD_LEDIndex_Insert = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_Insert.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 330:
                    this.L_CTKEYBOARD_LEDIndex_Home = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_Home.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 331:
                    this.L_CTKEYBOARD_LEDIndex_PageUp = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_PageUp.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 332:
                    this.L_CTKEYBOARD_LEDIndex_Delete = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_Delete.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 333:
                    this.L_CTKEYBOARD_LEDIndex_End = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_End.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 334:
                    this.L_CTKEYBOARD_LEDIndex_PageDown = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_PageDown.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 335:
                    this.L_CTKEYBOARD_LEDIndex_UpArrow = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_UpArrow.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 336:
                    this.L_CTKEYBOARD_LEDIndex_LeftArrow = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_LeftArrow.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 337:
                    this.L_CTKEYBOARD_LEDIndex_DownArrow = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_DownArrow.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 338:
                    this.L_CTKEYBOARD_LEDIndex_RightArrow = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_RightArrow.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 339:
                    this.L_CTKEYBOARD_LEDIndex_PadNumLock = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_PadNumLock.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 340:
                    this.L_CTKEYBOARD_LEDIndex_PadForwardSlash = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_PadForwardSlash.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 341:
                    this.L_CTKEYBOARD_LEDIndex_PadAsterisk = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_PadAsterisk.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 342:
                    this.L_CTKEYBOARD_LEDIndex_Pad7 = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_Pad7.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 343:
                    this.L_CTKEYBOARD_LEDIndex_Pad8 = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_Pad8.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 344:
                    this.L_CTKEYBOARD_LEDIndex_Pad9 = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_Pad9.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 345:
                    this.L_CTKEYBOARD_LEDIndex_Pad4 = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_Pad4.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 346:
                    this.L_CTKEYBOARD_LEDIndex_Pad5 = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_Pad5.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 347:
                    this.L_CTKEYBOARD_LEDIndex_Pad6 = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_Pad6.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 348:
                    this.L_CTKEYBOARD_LEDIndex_Pad1 = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_Pad1.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 349:
                    this.L_CTKEYBOARD_LEDIndex_Pad2 = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_Pad2.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 350:
                    this.L_CTKEYBOARD_LEDIndex_Pad3 = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_Pad3.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 351:
                    this.L_CTKEYBOARD_LEDIndex_Pad0 = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_Pad0.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 352:
                    this.L_CTKEYBOARD_LEDIndex_PadFullstop = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_PadFullstop.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 353:
                    this.L_CTKEYBOARD_LEDIndex_PadMinus = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_PadMinus.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 354:
                    this.L_CTKEYBOARD_LEDIndex_PadPlus = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_PadPlus.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 355:
                    this.L_CTKEYBOARD_LEDIndex_PadEnter = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_PadEnter.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 356:
                    this.L_CTKEYBOARD_LEDIndex_Logo = (System.Windows.Shapes.Path) target;
                    this.L_CTKEYBOARD_LEDIndex_Logo.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 357:
                    this.L_CTKEYBOARD_LEDIndex_Logo_Frame = (System.Windows.Shapes.Ellipse) target;
                    this.L_CTKEYBOARD_LEDIndex_Logo_Frame.MouseLeftButtonDown += new MouseButtonEventHandler(this.XLogoPressed);
                    break;
                case 358:
                    this.DE_Keyboard = (Grid) target;
                    break;
                case 359:
                    this.DE_KeyboardImage = (Image) target;
                    break;
                case 360:
                    this.DE_KeyFace = (Viewbox) target;
                    break;
                case 361:
                    this.B_DE_CTKEYBOARD_LEDIndex_M1 = (System.Windows.Shapes.Path) target;
                    break;
                case 362:
                    this.C_DE_CTKEYBOARD_LEDIndex_M1 = (System.Windows.Shapes.Path) target;
                    break;
                case 363:
                    this.B_DE_CTKEYBOARD_LEDIndex_M2 = (System.Windows.Shapes.Path) target;
                    break;
                case 364:
                    this.C_DE_CTKEYBOARD_LEDIndex_M2 = (System.Windows.Shapes.Path) target;
                    break;
                case 365:
                    this.B_DE_CTKEYBOARD_LEDIndex_M3 = (System.Windows.Shapes.Path) target;
                    break;
                case 366:
                    this.C_DE_CTKEYBOARD_LEDIndex_M3 = (System.Windows.Shapes.Path) target;
                    break;
                case 367:
                    this.B_DE_CTKEYBOARD_LEDIndex_M4 = (System.Windows.Shapes.Path) target;
                    break;
                case 368:
                    this.C_DE_CTKEYBOARD_LEDIndex_M4 = (System.Windows.Shapes.Path) target;
                    break;
                case 369:
                    this.B_DE_CTKEYBOARD_LEDIndex_M5 = (System.Windows.Shapes.Path) target;
                    break;
                case 370:
                    this.C_DE_CTKEYBOARD_LEDIndex_M5 = (System.Windows.Shapes.Path) target;
                    break;
                case 371:
                    this.B_DE_CTKEYBOARD_LEDIndex_Esc = (System.Windows.Shapes.Path) target;
                    break;
                case 372:
                    this.C_DE_CTKEYBOARD_LEDIndex_Esc = (System.Windows.Shapes.Path) target;
                    break;
                case 373:
                    this.B_DE_CTKEYBOARD_LEDIndex_F1 = (System.Windows.Shapes.Path) target;
                    break;
                case 374:
                    this.C_DE_CTKEYBOARD_LEDIndex_F1 = (System.Windows.Shapes.Path) target;
                    break;
                case 375:
                    this.B_DE_CTKEYBOARD_LEDIndex_F2 = (System.Windows.Shapes.Path) target;
                    break;
                case 376:
                    this.C_DE_CTKEYBOARD_LEDIndex_F2 = (System.Windows.Shapes.Path) target;
                    break;
                case 377:
                    this.B_DE_CTKEYBOARD_LEDIndex_F3 = (System.Windows.Shapes.Path) target;
                    break;
                case 378:
                    this.C_DE_CTKEYBOARD_LEDIndex_F3 = (System.Windows.Shapes.Path) target;
                    break;
                case 379:
                    this.B_DE_CTKEYBOARD_LEDIndex_F4 = (System.Windows.Shapes.Path) target;
                    break;
                case 380:
                    this.C_DE_CTKEYBOARD_LEDIndex_F4 = (System.Windows.Shapes.Path) target;
                    break;
                case 381:
                    this.B_DE_CTKEYBOARD_LEDIndex_F5 = (System.Windows.Shapes.Path) target;
                    break;
                case 382:
                    this.C_DE_CTKEYBOARD_LEDIndex_F5 = (System.Windows.Shapes.Path) target;
                    break;
                case 383:
                    this.B_DE_CTKEYBOARD_LEDIndex_F6 = (System.Windows.Shapes.Path) target;
                    break;
                case 384:
                    this.C_DE_CTKEYBOARD_LEDIndex_F6 = (System.Windows.Shapes.Path) target;
                    break;
                case 385:
                    this.B_DE_CTKEYBOARD_LEDIndex_F7 = (System.Windows.Shapes.Path) target;
                    break;
                case 386:
                    this.C_DE_CTKEYBOARD_LEDIndex_F7 = (System.Windows.Shapes.Path) target;
                    break;
                case 387:
                    this.B_DE_CTKEYBOARD_LEDIndex_F8 = (System.Windows.Shapes.Path) target;
                    break;
                case 388:
                    this.C_DE_CTKEYBOARD_LEDIndex_F8 = (System.Windows.Shapes.Path) target;
                    break;
                case 389:
                    this.B_DE_CTKEYBOARD_LEDIndex_F9 = (System.Windows.Shapes.Path) target;
                    break;
                case 390:
                    this.C_DE_CTKEYBOARD_LEDIndex_F9 = (System.Windows.Shapes.Path) target;
                    break;
                case 391:
                    this.B_DE_CTKEYBOARD_LEDIndex_F10 = (System.Windows.Shapes.Path) target;
                    break;
                case 392:
                    this.C_DE_CTKEYBOARD_LEDIndex_F10 = (System.Windows.Shapes.Path) target;
                    break;
                case 393:
                    this.B_DE_CTKEYBOARD_LEDIndex_F11 = (System.Windows.Shapes.Path) target;
                    break;
                case 394:
                    this.C_DE_CTKEYBOARD_LEDIndex_F11 = (System.Windows.Shapes.Path) target;
                    break;
                case 395:
                    this.B_DE_CTKEYBOARD_LEDIndex_F12 = (System.Windows.Shapes.Path) target;
                    break;
                case 396:
                    this.C_DE_CTKEYBOARD_LEDIndex_F12 = (System.Windows.Shapes.Path) target;
                    break;
                case 397:
                    this.B_DE_CTKEYBOARD_LEDIndex_BackQuote = (System.Windows.Shapes.Path) target;
                    break;
                case 398:
                    this.C_DE_CTKEYBOARD_LEDIndex_BackQuote = (System.Windows.Shapes.Path) target;
                    break;
                case 399:
                    this.B_DE_CTKEYBOARD_LEDIndex_1 = (System.Windows.Shapes.Path) target;
                    break;
                case 400:
                    this.C_DE_CTKEYBOARD_LEDIndex_1 = (System.Windows.Shapes.Path) target;
                    break;
                case 401:
                    this.B_DE_CTKEYBOARD_LEDIndex_2 = (System.Windows.Shapes.Path) target;
                    break;
                case 402:
                    this.C_DE_CTKEYBOARD_LEDIndex_2 = (System.Windows.Shapes.Path) target;
                    break;
                case 403:
                    this.B_DE_CTKEYBOARD_LEDIndex_3 = (System.Windows.Shapes.Path) target;
                    break;
                case 404:
                    this.C_DE_CTKEYBOARD_LEDIndex_3 = (System.Windows.Shapes.Path) target;
                    break;
                case 405:
                    this.B_DE_CTKEYBOARD_LEDIndex_4 = (System.Windows.Shapes.Path) target;
                    break;
                case 406:
                    this.C_DE_CTKEYBOARD_LEDIndex_4 = (System.Windows.Shapes.Path) target;
                    break;
                case 407:
                    this.B_DE_CTKEYBOARD_LEDIndex_5 = (System.Windows.Shapes.Path) target;
                    break;
                case 408:
                    this.C_DE_CTKEYBOARD_LEDIndex_5 = (System.Windows.Shapes.Path) target;
                    break;
                case 409:
                    this.B_DE_CTKEYBOARD_LEDIndex_6 = (System.Windows.Shapes.Path) target;
                    break;
                case 410:
                    this.C_DE_CTKEYBOARD_LEDIndex_6 = (System.Windows.Shapes.Path) target;
                    break;
                case 411:
                    this.B_DE_CTKEYBOARD_LEDIndex_7 = (System.Windows.Shapes.Path) target;
                    break;
                case 412:
                    this.C_DE_CTKEYBOARD_LEDIndex_7 = (System.Windows.Shapes.Path) target;
                    break;
                case 413:
                    this.B_DE_CTKEYBOARD_LEDIndex_8 = (System.Windows.Shapes.Path) target;
                    break;
                case 414:
                    this.C_DE_CTKEYBOARD_LEDIndex_8 = (System.Windows.Shapes.Path) target;
                    break;
                case 415:
                    this.B_DE_CTKEYBOARD_LEDIndex_9 = (System.Windows.Shapes.Path) target;
                    break;
                case 416:
                    this.C_DE_CTKEYBOARD_LEDIndex_9 = (System.Windows.Shapes.Path) target;
                    break;
                case 417:
                    this.B_DE_CTKEYBOARD_LEDIndex_0 = (System.Windows.Shapes.Path) target;
                    break;
                case 418:
                    this.C_DE_CTKEYBOARD_LEDIndex_0 = (System.Windows.Shapes.Path) target;
                    break;
                case 419:
                    this.B_DE_CTKEYBOARD_LEDIndex_Minus = (System.Windows.Shapes.Path) target;
                    break;
                case 420:
                    this.C_DE_CTKEYBOARD_LEDIndex_Minus = (System.Windows.Shapes.Path) target;
                    break;
                case 421:
                    this.B_DE_CTKEYBOARD_LEDIndex_Equal = (System.Windows.Shapes.Path) target;
                    break;
                case 422:
                    this.C_DE_CTKEYBOARD_LEDIndex_Equal = (System.Windows.Shapes.Path) target;
                    break;
                case 423:
                    this.B_DE_CTKEYBOARD_LEDIndex_Backspace = (System.Windows.Shapes.Path) target;
                    break;
                case 424:
                    this.C_DE_CTKEYBOARD_LEDIndex_Backspace = (System.Windows.Shapes.Path) target;
                    break;
                case 425:
                    this.B_DE_CTKEYBOARD_LEDIndex_Tab = (System.Windows.Shapes.Path) target;
                    break;
                case 426:
                    this.C_DE_CTKEYBOARD_LEDIndex_Tab = (System.Windows.Shapes.Path) target;
                    break;
                case 427:
                    this.B_DE_CTKEYBOARD_LEDIndex_Q = (System.Windows.Shapes.Path) target;
                    break;
                case 428:
                    this.C_DE_CTKEYBOARD_LEDIndex_Q = (System.Windows.Shapes.Path) target;
                    break;
                case 429:
                    this.B_DE_CTKEYBOARD_LEDIndex_W = (System.Windows.Shapes.Path) target;
                    break;
                case 430:
                    this.C_DE_CTKEYBOARD_LEDIndex_W = (System.Windows.Shapes.Path) target;
                    break;
                case 431:
                    this.B_DE_CTKEYBOARD_LEDIndex_E = (System.Windows.Shapes.Path) target;
                    break;
                case 432:
                    this.C_DE_CTKEYBOARD_LEDIndex_E = (System.Windows.Shapes.Path) target;
                    break;
                case 433:
                    this.B_DE_CTKEYBOARD_LEDIndex_R = (System.Windows.Shapes.Path) target;
                    break;
                case 434:
                    this.C_DE_CTKEYBOARD_LEDIndex_R = (System.Windows.Shapes.Path) target;
                    break;
                case 435:
                    this.B_DE_CTKEYBOARD_LEDIndex_T = (System.Windows.Shapes.Path) target;
                    break;
                case 436:
                    this.C_DE_CTKEYBOARD_LEDIndex_T = (System.Windows.Shapes.Path) target;
                    break;
                case 437:
                    this.B_DE_CTKEYBOARD_LEDIndex_Y = (System.Windows.Shapes.Path) target;
                    break;
                case 438:
                    this.C_DE_CTKEYBOARD_LEDIndex_Y = (System.Windows.Shapes.Path) target;
                    break;
                case 439:
                    this.B_DE_CTKEYBOARD_LEDIndex_U = (System.Windows.Shapes.Path) target;
                    break;
                case 440:
                    this.C_DE_CTKEYBOARD_LEDIndex_U = (System.Windows.Shapes.Path) target;
                    break;
                case 441:
                    this.B_DE_CTKEYBOARD_LEDIndex_I = (System.Windows.Shapes.Path) target;
                    break;
                case 442:
                    this.C_DE_CTKEYBOARD_LEDIndex_I = (System.Windows.Shapes.Path) target;
                    break;
                case 443:
                    this.B_DE_CTKEYBOARD_LEDIndex_O = (System.Windows.Shapes.Path) target;
                    break;
                case 444:
                    this.C_DE_CTKEYBOARD_LEDIndex_O = (System.Windows.Shapes.Path) target;
                    break;
                case 445:
                    this.B_DE_CTKEYBOARD_LEDIndex_P = (System.Windows.Shapes.Path) target;
                    break;
                case 446:
                    this.C_DE_CTKEYBOARD_LEDIndex_P = (System.Windows.Shapes.Path) target;
                    break;
                case 447:
                    this.B_DE_CTKEYBOARD_LEDIndex_OpenBracket = (System.Windows.Shapes.Path) target;
                    break;
                case 448:
                    this.C_DE_CTKEYBOARD_LEDIndex_OpenBracket = (System.Windows.Shapes.Path) target;
                    break;
                case 449:
                    this.B_DE_CTKEYBOARD_LEDIndex_ClosedBracket = (System.Windows.Shapes.Path) target;
                    break;
                case 450:
                    this.C_DE_CTKEYBOARD_LEDIndex_ClosedBracket = (System.Windows.Shapes.Path) target;
                    break;
                case 451:
                    this.B_DE_CTKEYBOARD_LEDIndex_Enter = (System.Windows.Shapes.Path) target;
                    break;
                case 452:
                    this.C_DE_CTKEYBOARD_LEDIndex_Enter = (System.Windows.Shapes.Path) target;
                    break;
                case 453:
                    this.B_DE_CTKEYBOARD_LEDIndex_CapsLock = (System.Windows.Shapes.Path) target;
                    break;
                case 454:
                    this.C_DE_CTKEYBOARD_LEDIndex_CapsLock = (System.Windows.Shapes.Path) target;
                    break;
                case 455:
                    this.B_DE_CTKEYBOARD_LEDIndex_A = (System.Windows.Shapes.Path) target;
                    break;
                case 456:
                    this.C_DE_CTKEYBOARD_LEDIndex_A = (System.Windows.Shapes.Path) target;
                    break;
                case 457:
                    this.B_DE_CTKEYBOARD_LEDIndex_S = (System.Windows.Shapes.Path) target;
                    break;
                case 458:
                    this.C_DE_CTKEYBOARD_LEDIndex_S = (System.Windows.Shapes.Path) target;
                    break;
                case 459:
                    this.B_DE_CTKEYBOARD_LEDIndex_D = (System.Windows.Shapes.Path) target;
                    break;
                case 460:
                    this.C_DE_CTKEYBOARD_LEDIndex_D = (System.Windows.Shapes.Path) target;
                    break;
                case 461:
                    this.B_DE_CTKEYBOARD_LEDIndex_F = (System.Windows.Shapes.Path) target;
                    break;
                case 462:
                    this.C_DE_CTKEYBOARD_LEDIndex_F = (System.Windows.Shapes.Path) target;
                    break;
                case 463:
                    this.B_DE_CTKEYBOARD_LEDIndex_G = (System.Windows.Shapes.Path) target;
                    break;
                case 464:
                    this.C_DE_CTKEYBOARD_LEDIndex_G = (System.Windows.Shapes.Path) target;
                    break;
                case 465:
                    this.B_DE_CTKEYBOARD_LEDIndex_H = (System.Windows.Shapes.Path) target;
                    break;
                case 466:
                    this.C_DE_CTKEYBOARD_LEDIndex_H = (System.Windows.Shapes.Path) target;
                    break;
                case 467:
                    this.B_DE_CTKEYBOARD_LEDIndex_J = (System.Windows.Shapes.Path) target;
                    break;
                case 468:
                    this.C_DE_CTKEYBOARD_LEDIndex_J = (System.Windows.Shapes.Path) target;
                    break;
                case 469:
                    this.B_DE_CTKEYBOARD_LEDIndex_K = (System.Windows.Shapes.Path) target;
                    break;
                case 470:
                    this.C_DE_CTKEYBOARD_LEDIndex_K = (System.Windows.Shapes.Path) target;
                    break;
                case 471:
                    this.B_DE_CTKEYBOARD_LEDIndex_L = (System.Windows.Shapes.Path) target;
                    break;
                case 472:
                    this.C_DE_CTKEYBOARD_LEDIndex_L = (System.Windows.Shapes.Path) target;
                    break;
                case 473:
                    this.B_DE_CTKEYBOARD_LEDIndex_Semicolon = (System.Windows.Shapes.Path) target;
                    break;
                case 474:
                    this.C_DE_CTKEYBOARD_LEDIndex_Semicolon = (System.Windows.Shapes.Path) target;
                    break;
                case 475:
                    this.B_DE_CTKEYBOARD_LEDIndex_Apostrophe = (System.Windows.Shapes.Path) target;
                    break;
                case 476:
                    this.C_DE_CTKEYBOARD_LEDIndex_Apostrophe = (System.Windows.Shapes.Path) target;
                    break;
                case 477:
                    this.B_DE_CTKEYBOARD_LEDIndex_Reserved57 = (System.Windows.Shapes.Path) target;
                    break;
                case 478:
                    this.C_DE_CTKEYBOARD_LEDIndex_Reserved57 = (System.Windows.Shapes.Path) target;
                    break;
                case 479:
                    this.B_DE_CTKEYBOARD_LEDIndex_LeftShift = (System.Windows.Shapes.Path) target;
                    break;
                case 480:
                    this.C_DE_CTKEYBOARD_LEDIndex_LeftShift = (System.Windows.Shapes.Path) target;
                    break;
                case 481:
                    this.B_DE_CTKEYBOARD_LEDIndex_Reserved61 = (System.Windows.Shapes.Path) target;
                    break;
                case 482:
                    this.C_DE_CTKEYBOARD_LEDIndex_Reserved61 = (System.Windows.Shapes.Path) target;
                    break;
                case 483:
                    this.B_DE_CTKEYBOARD_LEDIndex_Z = (System.Windows.Shapes.Path) target;
                    break;
                case 484:
                    this.C_DE_CTKEYBOARD_LEDIndex_Z = (System.Windows.Shapes.Path) target;
                    break;
                case 485:
                    this.B_DE_CTKEYBOARD_LEDIndex_X = (System.Windows.Shapes.Path) target;
                    break;
                case 486:
                    this.C_DE_CTKEYBOARD_LEDIndex_X = (System.Windows.Shapes.Path) target;
                    break;
                case 487:
                    this.B_DE_CTKEYBOARD_LEDIndex_C = (System.Windows.Shapes.Path) target;
                    break;
                case 488:
                    this.C_DE_CTKEYBOARD_LEDIndex_C = (System.Windows.Shapes.Path) target;
                    break;
                case 489:
                    this.B_DE_CTKEYBOARD_LEDIndex_V = (System.Windows.Shapes.Path) target;
                    break;
                case 490:
                    this.C_DE_CTKEYBOARD_LEDIndex_V = (System.Windows.Shapes.Path) target;
                    break;
                case 491:
                    this.B_DE_CTKEYBOARD_LEDIndex_B = (System.Windows.Shapes.Path) target;
                    break;
                case 492:
                    this.C_DE_CTKEYBOARD_LEDIndex_B = (System.Windows.Shapes.Path) target;
                    break;
                case 493:
                    this.B_DE_CTKEYBOARD_LEDIndex_N = (System.Windows.Shapes.Path) target;
                    break;
                case 494:
                    this.C_DE_CTKEYBOARD_LEDIndex_N = (System.Windows.Shapes.Path) target;
                    break;
                case 495:
                    this.B_DE_CTKEYBOARD_LEDIndex_M = (System.Windows.Shapes.Path) target;
                    break;
                case 496:
                    this.C_DE_CTKEYBOARD_LEDIndex_M = (System.Windows.Shapes.Path) target;
                    break;
                case 497:
                    this.B_DE_CTKEYBOARD_LEDIndex_Comma = (System.Windows.Shapes.Path) target;
                    break;
                case 498:
                    this.C_DE_CTKEYBOARD_LEDIndex_Comma = (System.Windows.Shapes.Path) target;
                    break;
                case 499:
                    this.B_DE_CTKEYBOARD_LEDIndex_Fullstop = (System.Windows.Shapes.Path) target;
                    break;
                case 500:
                    this.C_DE_CTKEYBOARD_LEDIndex_Fullstop = (System.Windows.Shapes.Path) target;
                    break;
                case 501:
                    this.B_DE_CTKEYBOARD_LEDIndex_ForwardSlash = (System.Windows.Shapes.Path) target;
                    break;
                case 502:
                    this.C_DE_CTKEYBOARD_LEDIndex_ForwardSlash = (System.Windows.Shapes.Path) target;
                    break;
                case 503:
                    this.B_DE_CTKEYBOARD_LEDIndex_RightShift = (System.Windows.Shapes.Path) target;
                    break;
                case 504:
                    this.C_DE_CTKEYBOARD_LEDIndex_RightShift = (System.Windows.Shapes.Path) target;
                    break;
                case 505:
                    this.B_DE_CTKEYBOARD_LEDIndex_LeftCtrl = (System.Windows.Shapes.Path) target;
                    break;
                case 506:
                    this.C_DE_CTKEYBOARD_LEDIndex_LeftCtrl = (System.Windows.Shapes.Path) target;
                    break;
                case 507:
                    this.B_DE_CTKEYBOARD_LEDIndex_LeftWindows = (System.Windows.Shapes.Path) target;
                    break;
                case 508:
                    this.C_DE_CTKEYBOARD_LEDIndex_LeftWindows = (System.Windows.Shapes.Path) target;
                    break;
                case 509:
                    this.B_DE_CTKEYBOARD_LEDIndex_LeftAlt = (System.Windows.Shapes.Path) target;
                    break;
                case 510:
                    this.C_DE_CTKEYBOARD_LEDIndex_LeftAlt = (System.Windows.Shapes.Path) target;
                    break;
                case 511:
                    this.B_DE_CTKEYBOARD_LEDIndex_Space = (System.Windows.Shapes.Path) target;
                    break;
                case 512:
                    this.C_DE_CTKEYBOARD_LEDIndex_Space = (System.Windows.Shapes.Path) target;
                    break;
                case 513:
                    this.B_DE_CTKEYBOARD_LEDIndex_RightAlt = (System.Windows.Shapes.Path) target;
                    break;
                case 514:
                    this.C_DE_CTKEYBOARD_LEDIndex_RightAlt = (System.Windows.Shapes.Path) target;
                    break;
                case 515:
                    this.B_DE_CTKEYBOARD_LEDIndex_Fn = (System.Windows.Shapes.Path) target;
                    break;
                case 516:
                    this.C_DE_CTKEYBOARD_LEDIndex_Fn = (System.Windows.Shapes.Path) target;
                    break;
                case 517:
                    this.B_DE_CTKEYBOARD_LEDIndex_Menu = (System.Windows.Shapes.Path) target;
                    break;
                case 518:
                    this.C_DE_CTKEYBOARD_LEDIndex_Menu = (System.Windows.Shapes.Path) target;
                    break;
                case 519:
                    this.B_DE_CTKEYBOARD_LEDIndex_RightCtrl = (System.Windows.Shapes.Path) target;
                    break;
                case 520:
                    this.C_DE_CTKEYBOARD_LEDIndex_RightCtrl = (System.Windows.Shapes.Path) target;
                    break;
                case 521:
                    this.B_DE_CTKEYBOARD_LEDIndex_PrintScreen = (System.Windows.Shapes.Path) target;
                    break;
                case 522:
                    this.C_DE_CTKEYBOARD_LEDIndex_PrintScreen = (System.Windows.Shapes.Path) target;
                    break;
                case 523:
                    this.B_DE_CTKEYBOARD_LEDIndex_ScrollLock = (System.Windows.Shapes.Path) target;
                    break;
                case 524:
                    this.C_DE_CTKEYBOARD_LEDIndex_ScrollLock = (System.Windows.Shapes.Path) target;
                    break;
                case 525:
                    this.B_DE_CTKEYBOARD_LEDIndex_Pause = (System.Windows.Shapes.Path) target;
                    break;
                case 526:
                    this.C_DE_CTKEYBOARD_LEDIndex_Pause = (System.Windows.Shapes.Path) target;
                    break;
                case 527:
                    this.B_DE_CTKEYBOARD_LEDIndex_Insert = (System.Windows.Shapes.Path) target;
                    break;
                case 528:
                    this.C_DE_CTKEYBOARD_LEDIndex_Insert = (System.Windows.Shapes.Path) target;
                    break;
                case 529:
                    this.B_DE_CTKEYBOARD_LEDIndex_Home = (System.Windows.Shapes.Path) target;
                    break;
                case 530:
                    this.C_DE_CTKEYBOARD_LEDIndex_Home = (System.Windows.Shapes.Path) target;
                    break;
                case 531:
                    this.B_DE_CTKEYBOARD_LEDIndex_PageUp = (System.Windows.Shapes.Path) target;
                    break;
                case 532:
                    this.C_DE_CTKEYBOARD_LEDIndex_PageUp = (System.Windows.Shapes.Path) target;
                    break;
                case 533:
                    this.B_DE_CTKEYBOARD_LEDIndex_Delete = (System.Windows.Shapes.Path) target;
                    break;
                case 534:
                    this.C_DE_CTKEYBOARD_LEDIndex_Delete = (System.Windows.Shapes.Path) target;
                    break;
                case 535:
                    this.B_DE_CTKEYBOARD_LEDIndex_End = (System.Windows.Shapes.Path) target;
                    break;
                case 536:
                    this.C_DE_CTKEYBOARD_LEDIndex_End = (System.Windows.Shapes.Path) target;
                    break;
                case 537:
                    this.B_DE_CTKEYBOARD_LEDIndex_PageDown = (System.Windows.Shapes.Path) target;
                    break;
                case 538:
                    this.C_DE_CTKEYBOARD_LEDIndex_PageDown = (System.Windows.Shapes.Path) target;
                    break;
                case 539:
                    this.B_DE_CTKEYBOARD_LEDIndex_UpArrow = (System.Windows.Shapes.Path) target;
                    break;
                case 540:
                    this.C_DE_CTKEYBOARD_LEDIndex_UpArrow = (System.Windows.Shapes.Path) target;
                    break;
                case 541:
                    this.B_DE_CTKEYBOARD_LEDIndex_LeftArrow = (System.Windows.Shapes.Path) target;
                    break;
                case 542:
                    this.C_DE_CTKEYBOARD_LEDIndex_LeftArrow = (System.Windows.Shapes.Path) target;
                    break;
                case 543:
                    this.B_DE_CTKEYBOARD_LEDIndex_DownArrow = (System.Windows.Shapes.Path) target;
                    break;
                case 544:
                    this.C_DE_CTKEYBOARD_LEDIndex_DownArrow = (System.Windows.Shapes.Path) target;
                    break;
                case 545:
                    this.B_DE_CTKEYBOARD_LEDIndex_RightArrow = (System.Windows.Shapes.Path) target;
                    break;
                case 546:
                    this.C_DE_CTKEYBOARD_LEDIndex_RightArrow = (System.Windows.Shapes.Path) target;
                    break;
                case 547:
                    this.B_DE_CTKEYBOARD_LEDIndex_PadNumLock = (System.Windows.Shapes.Path) target;
                    break;
                case 548:
                    this.C_DE_CTKEYBOARD_LEDIndex_PadNumLock = (System.Windows.Shapes.Path) target;
                    break;
                case 549:
                    this.B_DE_CTKEYBOARD_LEDIndex_PadForwardSlash = (System.Windows.Shapes.Path) target;
                    break;
                case 550:
                    this.C_DE_CTKEYBOARD_LEDIndex_PadForwardSlash = (System.Windows.Shapes.Path) target;
                    break;
                case 551:
                    this.B_DE_CTKEYBOARD_LEDIndex_PadAsterisk = (System.Windows.Shapes.Path) target;
                    break;
                case 552:
                    this.C_DE_CTKEYBOARD_LEDIndex_PadAsterisk = (System.Windows.Shapes.Path) target;
                    break;
                case 553:
                    this.B_DE_CTKEYBOARD_LEDIndex_Pad7 = (System.Windows.Shapes.Path) target;
                    break;
                case 554:
                    this.C_DE_CTKEYBOARD_LEDIndex_Pad7 = (System.Windows.Shapes.Path) target;
                    break;
                case 555:
                    this.B_DE_CTKEYBOARD_LEDIndex_Pad8 = (System.Windows.Shapes.Path) target;
                    break;
                case 556:
                    this.C_DE_CTKEYBOARD_LEDIndex_Pad8 = (System.Windows.Shapes.Path) target;
                    break;
                case 557:
                    this.B_DE_CTKEYBOARD_LEDIndex_Pad9 = (System.Windows.Shapes.Path) target;
                    break;
                case 558:
                    this.C_DE_CTKEYBOARD_LEDIndex_Pad9 = (System.Windows.Shapes.Path) target;
                    break;
                case 559:
                    this.B_DE_CTKEYBOARD_LEDIndex_Pad4 = (System.Windows.Shapes.Path) target;
                    break;
                case 560:
                    this.C_DE_CTKEYBOARD_LEDIndex_Pad4 = (System.Windows.Shapes.Path) target;
                    break;
                case 561:
                    this.B_DE_CTKEYBOARD_LEDIndex_Pad5 = (System.Windows.Shapes.Path) target;
                    break;
                case 562:
                    this.C_DE_CTKEYBOARD_LEDIndex_Pad5 = (System.Windows.Shapes.Path) target;
                    break;
                case 563:
                    this.B_DE_CTKEYBOARD_LEDIndex_Pad6 = (System.Windows.Shapes.Path) target;
                    break;
                case 564:
                    this.C_DE_CTKEYBOARD_LEDIndex_Pad6 = (System.Windows.Shapes.Path) target;
                    break;
                case 565:
                    this.B_DE_CTKEYBOARD_LEDIndex_Pad1 = (System.Windows.Shapes.Path) target;
                    break;
                case 566:
                    this.C_DE_CTKEYBOARD_LEDIndex_Pad1 = (System.Windows.Shapes.Path) target;
                    break;
                case 567:
                    this.B_DE_CTKEYBOARD_LEDIndex_Pad2 = (System.Windows.Shapes.Path) target;
                    break;
                case 568:
                    this.C_DE_CTKEYBOARD_LEDIndex_Pad2 = (System.Windows.Shapes.Path) target;
                    break;
                case 569:
                    this.B_DE_CTKEYBOARD_LEDIndex_Pad3 = (System.Windows.Shapes.Path) target;
                    break;
                case 570:
                    this.C_DE_CTKEYBOARD_LEDIndex_Pad3 = (System.Windows.Shapes.Path) target;
                    break;
                case 571:
                    this.B_DE_CTKEYBOARD_LEDIndex_Pad0 = (System.Windows.Shapes.Path) target;
                    break;
                case 572:
                    this.C_DE_CTKEYBOARD_LEDIndex_Pad0 = (System.Windows.Shapes.Path) target;
                    break;
                case 573:
                    this.B_DE_CTKEYBOARD_LEDIndex_PadFullstop = (System.Windows.Shapes.Path) target;
                    break;
                case 574:
                    this.C_DE_CTKEYBOARD_LEDIndex_PadFullstop = (System.Windows.Shapes.Path) target;
                    break;
                case 575:
                    this.B_DE_CTKEYBOARD_LEDIndex_PadMinus = (System.Windows.Shapes.Path) target;
                    break;
                case 576:
                    this.C_DE_CTKEYBOARD_LEDIndex_PadMinus = (System.Windows.Shapes.Path) target;
                    break;
                case 577:
                    this.B_DE_CTKEYBOARD_LEDIndex_PadPlus = (System.Windows.Shapes.Path) target;
                    break;
                case 578:
                    this.C_DE_CTKEYBOARD_LEDIndex_PadPlus = (System.Windows.Shapes.Path) target;
                    break;
                case 579:
                    this.B_DE_CTKEYBOARD_LEDIndex_PadEnter = (System.Windows.Shapes.Path) target;
                    break;
                case 580:
                    this.C_DE_CTKEYBOARD_LEDIndex_PadEnter = (System.Windows.Shapes.Path) target;
                    break;
                case 581:
                    this.B_DE_CTKEYBOARD_LEDIndex_Logo = (System.Windows.Shapes.Path) target;
                    break;
                case 582:
                    this.DE_KeyBack = (Viewbox) target;
                    break;
                case 583:
                    this.L_DE_CTKEYBOARD_LEDIndex_M1 = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_M1.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 584:
                    this.L_DE_CTKEYBOARD_LEDIndex_M2 = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_M2.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 585:
                    this.L_DE_CTKEYBOARD_LEDIndex_M3 = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_M3.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 586:
                    this.L_DE_CTKEYBOARD_LEDIndex_M4 = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_M4.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 587:
                    this.L_DE_CTKEYBOARD_LEDIndex_M5 = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_M5.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 588:
                    this.L_DE_CTKEYBOARD_LEDIndex_Esc = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_Esc.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 589:
                    this.L_DE_CTKEYBOARD_LEDIndex_F1 = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_F1.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 590:
                    this.L_DE_CTKEYBOARD_LEDIndex_F2 = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_F2.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 591:
                    this.L_DE_CTKEYBOARD_LEDIndex_F3 = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_F3.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 592:
                    this.L_DE_CTKEYBOARD_LEDIndex_F4 = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_F4.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 593:
                    this.L_DE_CTKEYBOARD_LEDIndex_F5 = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_F5.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 594:
                    this.L_DE_CTKEYBOARD_LEDIndex_F6 = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_F6.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 595:
                    this.L_DE_CTKEYBOARD_LEDIndex_F7 = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_F7.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 596:
                    this.L_DE_CTKEYBOARD_LEDIndex_F8 = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_F8.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 597:
                    this.L_DE_CTKEYBOARD_LEDIndex_F9 = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_F9.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 598:
                    this.L_DE_CTKEYBOARD_LEDIndex_F10 = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_F10.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 599:
                    this.L_DE_CTKEYBOARD_LEDIndex_F11 = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_F11.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 600:
                    this.L_DE_CTKEYBOARD_LEDIndex_F12 = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_F12.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 601:
                    this.L_DE_CTKEYBOARD_LEDIndex_BackQuote = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_BackQuote.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 602:
                    this.L_DE_CTKEYBOARD_LEDIndex_1 = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_1.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 603:
                    this.L_DE_CTKEYBOARD_LEDIndex_2 = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_2.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 604:
                    this.L_DE_CTKEYBOARD_LEDIndex_3 = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_3.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 605:
                    this.L_DE_CTKEYBOARD_LEDIndex_4 = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_4.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 606:
                    this.L_DE_CTKEYBOARD_LEDIndex_5 = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_5.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 607:
                    this.L_DE_CTKEYBOARD_LEDIndex_6 = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_6.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 608:
                    this.L_DE_CTKEYBOARD_LEDIndex_7 = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_7.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 609:
                    this.L_DE_CTKEYBOARD_LEDIndex_8 = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_8.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 610:
                    this.L_DE_CTKEYBOARD_LEDIndex_9 = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_9.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 611:
                    this.L_DE_CTKEYBOARD_LEDIndex_0 = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_0.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 612:
                    this.L_DE_CTKEYBOARD_LEDIndex_Minus = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_Minus.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 613:
                    this.L_DE_CTKEYBOARD_LEDIndex_Equal = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_Equal.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 614:
                    this.L_DE_CTKEYBOARD_LEDIndex_Backspace = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_Backspace.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 615:
                    this.L_DE_CTKEYBOARD_LEDIndex_Tab = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_Tab.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 616:
                    this.L_DE_CTKEYBOARD_LEDIndex_Q = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_Q.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 617:
                    this.L_DE_CTKEYBOARD_LEDIndex_W = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_W.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 618:
                    this.L_DE_CTKEYBOARD_LEDIndex_E = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_E.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 619:
                    this.L_DE_CTKEYBOARD_LEDIndex_R = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_R.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 620:
                    this.L_DE_CTKEYBOARD_LEDIndex_T = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_T.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 621:
                    this.L_DE_CTKEYBOARD_LEDIndex_Y = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_Y.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 622:
                    this.L_DE_CTKEYBOARD_LEDIndex_U = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_U.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 623:
                    this.L_DE_CTKEYBOARD_LEDIndex_I = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_I.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 624:
                    this.L_DE_CTKEYBOARD_LEDIndex_O = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_O.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 625:
                    this.L_DE_CTKEYBOARD_LEDIndex_P = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_P.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 626:
                    this.L_DE_CTKEYBOARD_LEDIndex_OpenBracket = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_OpenBracket.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 627:
                    this.L_DE_CTKEYBOARD_LEDIndex_ClosedBracket = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_ClosedBracket.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 628:
                    this.L_DE_CTKEYBOARD_LEDIndex_Enter = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_Enter.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 629:
                    this.L_DE_CTKEYBOARD_LEDIndex_CapsLock = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_CapsLock.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 630:
                    this.L_DE_CTKEYBOARD_LEDIndex_A = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_A.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 631:
                    this.L_DE_CTKEYBOARD_LEDIndex_S = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_S.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 632:
                    this.L_DE_CTKEYBOARD_LEDIndex_D = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_D.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 633:
                    this.L_DE_CTKEYBOARD_LEDIndex_F = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_F.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 634:
                    this.L_DE_CTKEYBOARD_LEDIndex_G = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_G.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 635:
                    this.L_DE_CTKEYBOARD_LEDIndex_H = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_H.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 636:
                    this.L_DE_CTKEYBOARD_LEDIndex_J = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_J.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 637:
                    this.L_DE_CTKEYBOARD_LEDIndex_K = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_K.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 638:
                    this.L_DE_CTKEYBOARD_LEDIndex_L = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_L.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 639:
                    this.L_DE_CTKEYBOARD_LEDIndex_Semicolon = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_Semicolon.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 640:
                    this.L_DE_CTKEYBOARD_LEDIndex_Apostrophe = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_Apostrophe.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 641:
                    this.L_DE_CTKEYBOARD_LEDIndex_Reserved57 = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_Reserved57.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 642:
                    this.L_DE_CTKEYBOARD_LEDIndex_LeftShift = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_LeftShift.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 643:
                    this.L_DE_CTKEYBOARD_LEDIndex_Reserved61 = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_Reserved61.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 644:
                    this.L_DE_CTKEYBOARD_LEDIndex_Z = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_Z.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 645:
                    this.L_DE_CTKEYBOARD_LEDIndex_X = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_X.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 646:
                    this.L_DE_CTKEYBOARD_LEDIndex_C = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_C.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 647:
                    this.L_DE_CTKEYBOARD_LEDIndex_V = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_V.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 648:
                    this.L_DE_CTKEYBOARD_LEDIndex_B = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_B.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 649:
                    this.L_DE_CTKEYBOARD_LEDIndex_N = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_N.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 650:
                    this.L_DE_CTKEYBOARD_LEDIndex_M = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_M.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 651:
                    this.L_DE_CTKEYBOARD_LEDIndex_Comma = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_Comma.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 652:
                    this.L_DE_CTKEYBOARD_LEDIndex_Fullstop = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_Fullstop.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 653:
                    this.L_DE_CTKEYBOARD_LEDIndex_ForwardSlash = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_ForwardSlash.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 654:
                    this.L_DE_CTKEYBOARD_LEDIndex_RightShift = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_RightShift.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 655:
                    this.L_DE_CTKEYBOARD_LEDIndex_LeftCtrl = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_LeftCtrl.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 656:
                    this.L_DE_CTKEYBOARD_LEDIndex_LeftWindows = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_LeftWindows.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 657:
                    this.L_DE_CTKEYBOARD_LEDIndex_LeftAlt = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_LeftAlt.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 658:
                    this.L_DE_CTKEYBOARD_LEDIndex_Space = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_Space.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 659:
                    this.L_DE_CTKEYBOARD_LEDIndex_RightAlt = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_RightAlt.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 660:
                    this.L_DE_CTKEYBOARD_LEDIndex_Fn = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_Fn.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 661:
                    this.L_DE_CTKEYBOARD_LEDIndex_Menu = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_Menu.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 662:
                    this.L_DE_CTKEYBOARD_LEDIndex_RightCtrl = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_RightCtrl.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 663:
                    this.L_DE_CTKEYBOARD_LEDIndex_PrintScreen = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_PrintScreen.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 664:
                    this.L_DE_CTKEYBOARD_LEDIndex_ScrollLock = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_ScrollLock.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 665:
                    this.L_DE_CTKEYBOARD_LEDIndex_Pause = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_Pause.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 666:
                    this.L_DE_CTKEYBOARD_LEDIndex_Insert = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_Insert.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 667:
                    this.L_DE_CTKEYBOARD_LEDIndex_Home = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_Home.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 668:
                    this.L_DE_CTKEYBOARD_LEDIndex_PageUp = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_PageUp.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 669:
                    this.L_DE_CTKEYBOARD_LEDIndex_Delete = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_Delete.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 670:
                    this.L_DE_CTKEYBOARD_LEDIndex_End = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_End.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 671:
                    this.L_DE_CTKEYBOARD_LEDIndex_PageDown = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_PageDown.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 672:
                    this.L_DE_CTKEYBOARD_LEDIndex_UpArrow = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_UpArrow.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 673:
                    this.L_DE_CTKEYBOARD_LEDIndex_LeftArrow = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_LeftArrow.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 674:
                    this.L_DE_CTKEYBOARD_LEDIndex_DownArrow = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_DownArrow.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 675:
                    this.L_DE_CTKEYBOARD_LEDIndex_RightArrow = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_RightArrow.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 676:
                    this.L_DE_CTKEYBOARD_LEDIndex_PadNumLock = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_PadNumLock.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 677:
                    this.L_DE_CTKEYBOARD_LEDIndex_PadForwardSlash = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_PadForwardSlash.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 678:
                    this.L_DE_CTKEYBOARD_LEDIndex_PadAsterisk = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_PadAsterisk.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 679:
                    this.L_DE_CTKEYBOARD_LEDIndex_Pad7 = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_Pad7.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 680:
                    this.L_DE_CTKEYBOARD_LEDIndex_Pad8 = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_Pad8.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 681:
                    this.L_DE_CTKEYBOARD_LEDIndex_Pad9 = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_Pad9.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 682:
                    this.L_DE_CTKEYBOARD_LEDIndex_Pad4 = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_Pad4.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 683:
                    this.L_DE_CTKEYBOARD_LEDIndex_Pad5 = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_Pad5.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 684:
                    this.L_DE_CTKEYBOARD_LEDIndex_Pad6 = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_Pad6.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 685:
                    this.L_DE_CTKEYBOARD_LEDIndex_Pad1 = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_Pad1.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 686:
                    this.L_DE_CTKEYBOARD_LEDIndex_Pad2 = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_Pad2.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 687:
                    this.L_DE_CTKEYBOARD_LEDIndex_Pad3 = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_Pad3.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 688:
                    this.L_DE_CTKEYBOARD_LEDIndex_Pad0 = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_Pad0.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 689:
                    this.L_DE_CTKEYBOARD_LEDIndex_PadFullstop = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_PadFullstop.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 690:
                    this.L_DE_CTKEYBOARD_LEDIndex_PadMinus = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_PadMinus.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 691:
                    this.L_DE_CTKEYBOARD_LEDIndex_PadPlus = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_PadPlus.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 692:
                    this.L_DE_CTKEYBOARD_LEDIndex_PadEnter = (System.Windows.Shapes.Path) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_PadEnter.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 693:
                    this.L_DE_CTKEYBOARD_LEDIndex_Logo = (System.Windows.Shapes.Path) target;
                    break;
                case 694:
                    this.L_DE_CTKEYBOARD_LEDIndex_Logo_Frame = (System.Windows.Shapes.Ellipse) target;
                    this.L_DE_CTKEYBOARD_LEDIndex_Logo_Frame.MouseLeftButtonDown += new MouseButtonEventHandler(this.XLogoPressed);
                    break;
                case 695:
                    this.ND_Keyboard = (Grid) target;
                    break;
                case 696:
                    this.ND_KeyboardImage = (Image) target;
                    break;
                case 697:
                    this.ND_KeyFace = (Viewbox) target;
                    break;
                case 698:
                    this.B_ND_CTKEYBOARD_LEDIndex_M1 = (System.Windows.Shapes.Path) target;
                    break;
                case 699:
                    this.C_ND_CTKEYBOARD_LEDIndex_M1 = (System.Windows.Shapes.Path) target;
                    break;
                case 700:
                    this.B_ND_CTKEYBOARD_LEDIndex_M2 = (System.Windows.Shapes.Path) target;
                    break;
                case 701:
                    this.C_ND_CTKEYBOARD_LEDIndex_M2 = (System.Windows.Shapes.Path) target;
                    break;
                case 702:
                    this.B_ND_CTKEYBOARD_LEDIndex_M3 = (System.Windows.Shapes.Path) target;
                    break;
                case 703:
                    this.C_ND_CTKEYBOARD_LEDIndex_M3 = (System.Windows.Shapes.Path) target;
                    break;
                case 704:
                    this.B_ND_CTKEYBOARD_LEDIndex_M4 = (System.Windows.Shapes.Path) target;
                    break;
                case 705:
                    this.C_ND_CTKEYBOARD_LEDIndex_M4 = (System.Windows.Shapes.Path) target;
                    break;
                case 706:
                    this.B_ND_CTKEYBOARD_LEDIndex_M5 = (System.Windows.Shapes.Path) target;
                    break;
                case 707:
                    this.C_ND_CTKEYBOARD_LEDIndex_M5 = (System.Windows.Shapes.Path) target;
                    break;
                case 708:
                    this.B_ND_CTKEYBOARD_LEDIndex_Esc = (System.Windows.Shapes.Path) target;
                    break;
                case 709:
                    this.C_ND_CTKEYBOARD_LEDIndex_Esc = (System.Windows.Shapes.Path) target;
                    break;
                case 710:
                    this.B_ND_CTKEYBOARD_LEDIndex_F1 = (System.Windows.Shapes.Path) target;
                    break;
                case 711:
                    this.C_ND_CTKEYBOARD_LEDIndex_F1 = (System.Windows.Shapes.Path) target;
                    break;
                case 712:
                    this.B_ND_CTKEYBOARD_LEDIndex_F2 = (System.Windows.Shapes.Path) target;
                    break;
                case 713:
                    this.C_ND_CTKEYBOARD_LEDIndex_F2 = (System.Windows.Shapes.Path) target;
                    break;
                case 714:
                    this.B_ND_CTKEYBOARD_LEDIndex_F3 = (System.Windows.Shapes.Path) target;
                    break;
                case 715:
                    this.C_ND_CTKEYBOARD_LEDIndex_F3 = (System.Windows.Shapes.Path) target;
                    break;
                case 716:
                    this.B_ND_CTKEYBOARD_LEDIndex_F4 = (System.Windows.Shapes.Path) target;
                    break;
                case 717:
                    this.C_ND_CTKEYBOARD_LEDIndex_F4 = (System.Windows.Shapes.Path) target;
                    break;
                case 718:
                    this.B_ND_CTKEYBOARD_LEDIndex_F5 = (System.Windows.Shapes.Path) target;
                    break;
                case 719:
                    this.C_ND_CTKEYBOARD_LEDIndex_F5 = (System.Windows.Shapes.Path) target;
                    break;
                case 720:
                    this.B_ND_CTKEYBOARD_LEDIndex_F6 = (System.Windows.Shapes.Path) target;
                    break;
                case 721:
                    this.C_ND_CTKEYBOARD_LEDIndex_F6 = (System.Windows.Shapes.Path) target;
                    break;
                case 722:
                    this.B_ND_CTKEYBOARD_LEDIndex_F7 = (System.Windows.Shapes.Path) target;
                    break;
                case 723:
                    this.C_ND_CTKEYBOARD_LEDIndex_F7 = (System.Windows.Shapes.Path) target;
                    break;
                case 724:
                    this.B_ND_CTKEYBOARD_LEDIndex_F8 = (System.Windows.Shapes.Path) target;
                    break;
                case 725:
                    this.C_ND_CTKEYBOARD_LEDIndex_F8 = (System.Windows.Shapes.Path) target;
                    break;
                case 726:
                    this.B_ND_CTKEYBOARD_LEDIndex_F9 = (System.Windows.Shapes.Path) target;
                    break;
                case 727:
                    this.C_ND_CTKEYBOARD_LEDIndex_F9 = (System.Windows.Shapes.Path) target;
                    break;
                case 728:
                    this.B_ND_CTKEYBOARD_LEDIndex_F10 = (System.Windows.Shapes.Path) target;
                    break;
                case 729:
                    this.C_ND_CTKEYBOARD_LEDIndex_F10 = (System.Windows.Shapes.Path) target;
                    break;
                case 730:
                    this.B_ND_CTKEYBOARD_LEDIndex_F11 = (System.Windows.Shapes.Path) target;
                    break;
                case 731:
                    this.C_ND_CTKEYBOARD_LEDIndex_F11 = (System.Windows.Shapes.Path) target;
                    break;
                case 732:
                    this.B_ND_CTKEYBOARD_LEDIndex_F12 = (System.Windows.Shapes.Path) target;
                    break;
                case 733:
                    this.C_ND_CTKEYBOARD_LEDIndex_F12 = (System.Windows.Shapes.Path) target;
                    break;
                case 734:
                    this.B_ND_CTKEYBOARD_LEDIndex_BackQuote = (System.Windows.Shapes.Path) target;
                    break;
                case 735:
                    this.C_ND_CTKEYBOARD_LEDIndex_BackQuote = (System.Windows.Shapes.Path) target;
                    break;
                case 736:
                    this.B_ND_CTKEYBOARD_LEDIndex_1 = (System.Windows.Shapes.Path) target;
                    break;
                case 737:
                    this.C_ND_CTKEYBOARD_LEDIndex_1 = (System.Windows.Shapes.Path) target;
                    break;
                case 738:
                    this.B_ND_CTKEYBOARD_LEDIndex_2 = (System.Windows.Shapes.Path) target;
                    break;
                case 739:
                    this.C_ND_CTKEYBOARD_LEDIndex_2 = (System.Windows.Shapes.Path) target;
                    break;
                case 740:
                    this.B_ND_CTKEYBOARD_LEDIndex_3 = (System.Windows.Shapes.Path) target;
                    break;
                case 741:
                    this.C_ND_CTKEYBOARD_LEDIndex_3 = (System.Windows.Shapes.Path) target;
                    break;
                case 742:
                    this.B_ND_CTKEYBOARD_LEDIndex_4 = (System.Windows.Shapes.Path) target;
                    break;
                case 743:
                    this.C_ND_CTKEYBOARD_LEDIndex_4 = (System.Windows.Shapes.Path) target;
                    break;
                case 744:
                    this.B_ND_CTKEYBOARD_LEDIndex_5 = (System.Windows.Shapes.Path) target;
                    break;
                case 745:
                    this.C_ND_CTKEYBOARD_LEDIndex_5 = (System.Windows.Shapes.Path) target;
                    break;
                case 746:
                    this.B_ND_CTKEYBOARD_LEDIndex_6 = (System.Windows.Shapes.Path) target;
                    break;
                case 747:
                    this.C_ND_CTKEYBOARD_LEDIndex_6 = (System.Windows.Shapes.Path) target;
                    break;
                case 748:
                    this.B_ND_CTKEYBOARD_LEDIndex_7 = (System.Windows.Shapes.Path) target;
                    break;
                case 749:
                    this.C_ND_CTKEYBOARD_LEDIndex_7 = (System.Windows.Shapes.Path) target;
                    break;
                case 750:
                    this.B_ND_CTKEYBOARD_LEDIndex_8 = (System.Windows.Shapes.Path) target;
                    break;
                case 751:
                    this.C_ND_CTKEYBOARD_LEDIndex_8 = (System.Windows.Shapes.Path) target;
                    break;
                case 752:
                    this.B_ND_CTKEYBOARD_LEDIndex_9 = (System.Windows.Shapes.Path) target;
                    break;
                case 753:
                    this.C_ND_CTKEYBOARD_LEDIndex_9 = (System.Windows.Shapes.Path) target;
                    break;
                case 754:
                    this.B_ND_CTKEYBOARD_LEDIndex_0 = (System.Windows.Shapes.Path) target;
                    break;
                case 755:
                    this.C_ND_CTKEYBOARD_LEDIndex_0 = (System.Windows.Shapes.Path) target;
                    break;
                case 756:
                    this.B_ND_CTKEYBOARD_LEDIndex_Minus = (System.Windows.Shapes.Path) target;
                    break;
                case 757:
                    this.C_ND_CTKEYBOARD_LEDIndex_Minus = (System.Windows.Shapes.Path) target;
                    break;
                case 758:
                    this.B_ND_CTKEYBOARD_LEDIndex_Equal = (System.Windows.Shapes.Path) target;
                    break;
                case 759:
                    this.C_ND_CTKEYBOARD_LEDIndex_Equal = (System.Windows.Shapes.Path) target;
                    break;
                case 760:
                    this.B_ND_CTKEYBOARD_LEDIndex_Backspace = (System.Windows.Shapes.Path) target;
                    break;
                case 761:
                    this.C_ND_CTKEYBOARD_LEDIndex_Backspace = (System.Windows.Shapes.Path) target;
                    break;
                case 762:
                    this.B_ND_CTKEYBOARD_LEDIndex_Tab = (System.Windows.Shapes.Path) target;
                    break;
                case 763:
                    this.C_ND_CTKEYBOARD_LEDIndex_Tab = (System.Windows.Shapes.Path) target;
                    break;
                case 764:
                    this.B_ND_CTKEYBOARD_LEDIndex_Q = (System.Windows.Shapes.Path) target;
                    break;
                case 765:
                    this.C_ND_CTKEYBOARD_LEDIndex_Q = (System.Windows.Shapes.Path) target;
                    break;
                case 766:
                    this.B_ND_CTKEYBOARD_LEDIndex_W = (System.Windows.Shapes.Path) target;
                    break;
                case 767:
                    this.C_ND_CTKEYBOARD_LEDIndex_W = (System.Windows.Shapes.Path) target;
                    break;
                case 768:
                    this.B_ND_CTKEYBOARD_LEDIndex_E = (System.Windows.Shapes.Path) target;
                    break;
                case 769:
                    this.C_ND_CTKEYBOARD_LEDIndex_E = (System.Windows.Shapes.Path) target;
                    break;
                case 770:
                    this.B_ND_CTKEYBOARD_LEDIndex_R = (System.Windows.Shapes.Path) target;
                    break;
                case 771:
                    this.C_ND_CTKEYBOARD_LEDIndex_R = (System.Windows.Shapes.Path) target;
                    break;
                case 772:
                    this.B_ND_CTKEYBOARD_LEDIndex_T = (System.Windows.Shapes.Path) target;
                    break;
                case 773:
                    this.C_ND_CTKEYBOARD_LEDIndex_T = (System.Windows.Shapes.Path) target;
                    break;
                case 774:
                    this.B_ND_CTKEYBOARD_LEDIndex_Y = (System.Windows.Shapes.Path) target;
                    break;
                case 775:
                    this.C_ND_CTKEYBOARD_LEDIndex_Y = (System.Windows.Shapes.Path) target;
                    break;
                case 776:
                    this.B_ND_CTKEYBOARD_LEDIndex_U = (System.Windows.Shapes.Path) target;
                    break;
                case 777:
                    this.C_ND_CTKEYBOARD_LEDIndex_U = (System.Windows.Shapes.Path) target;
                    break;
                case 778:
                    this.B_ND_CTKEYBOARD_LEDIndex_I = (System.Windows.Shapes.Path) target;
                    break;
                case 779:
                    this.C_ND_CTKEYBOARD_LEDIndex_I = (System.Windows.Shapes.Path) target;
                    break;
                case 780:
                    this.B_ND_CTKEYBOARD_LEDIndex_O = (System.Windows.Shapes.Path) target;
                    break;
                case 781:
                    this.C_ND_CTKEYBOARD_LEDIndex_O = (System.Windows.Shapes.Path) target;
                    break;
                case 782:
                    this.B_ND_CTKEYBOARD_LEDIndex_P = (System.Windows.Shapes.Path) target;
                    break;
                case 783:
                    this.C_ND_CTKEYBOARD_LEDIndex_P = (System.Windows.Shapes.Path) target;
                    break;
                case 784:
                    this.B_ND_CTKEYBOARD_LEDIndex_OpenBracket = (System.Windows.Shapes.Path) target;
                    break;
                case 785:
                    this.C_ND_CTKEYBOARD_LEDIndex_OpenBracket = (System.Windows.Shapes.Path) target;
                    break;
                case 786:
                    this.B_ND_CTKEYBOARD_LEDIndex_ClosedBracket = (System.Windows.Shapes.Path) target;
                    break;
                case 787:
                    this.C_ND_CTKEYBOARD_LEDIndex_ClosedBracket = (System.Windows.Shapes.Path) target;
                    break;
                case 788:
                    this.B_ND_CTKEYBOARD_LEDIndex_Enter = (System.Windows.Shapes.Path) target;
                    break;
                case 789:
                    this.C_ND_CTKEYBOARD_LEDIndex_Enter = (System.Windows.Shapes.Path) target;
                    break;
                case 790:
                    this.B_ND_CTKEYBOARD_LEDIndex_CapsLock = (System.Windows.Shapes.Path) target;
                    break;
                case 791:
                    this.C_ND_CTKEYBOARD_LEDIndex_CapsLock = (System.Windows.Shapes.Path) target;
                    break;
                case 792:
                    this.B_ND_CTKEYBOARD_LEDIndex_A = (System.Windows.Shapes.Path) target;
                    break;
                case 793:
                    this.C_ND_CTKEYBOARD_LEDIndex_A = (System.Windows.Shapes.Path) target;
                    break;
                case 794:
                    this.B_ND_CTKEYBOARD_LEDIndex_S = (System.Windows.Shapes.Path) target;
                    break;
                case 795:
                    this.C_ND_CTKEYBOARD_LEDIndex_S = (System.Windows.Shapes.Path) target;
                    break;
                case 796:
                    this.B_ND_CTKEYBOARD_LEDIndex_D = (System.Windows.Shapes.Path) target;
                    break;
                case 797:
                    this.C_ND_CTKEYBOARD_LEDIndex_D = (System.Windows.Shapes.Path) target;
                    break;
                case 798:
                    this.B_ND_CTKEYBOARD_LEDIndex_F = (System.Windows.Shapes.Path) target;
                    break;
                case 799:
                    this.C_ND_CTKEYBOARD_LEDIndex_F = (System.Windows.Shapes.Path) target;
                    break;
                case 800:
                    this.B_ND_CTKEYBOARD_LEDIndex_G = (System.Windows.Shapes.Path) target;
                    break;
                case 801:
                    this.C_ND_CTKEYBOARD_LEDIndex_G = (System.Windows.Shapes.Path) target;
                    break;
                case 802:
                    this.B_ND_CTKEYBOARD_LEDIndex_H = (System.Windows.Shapes.Path) target;
                    break;
                case 803:
                    this.C_ND_CTKEYBOARD_LEDIndex_H = (System.Windows.Shapes.Path) target;
                    break;
                case 804:
                    this.B_ND_CTKEYBOARD_LEDIndex_J = (System.Windows.Shapes.Path) target;
                    break;
                case 805:
                    this.C_ND_CTKEYBOARD_LEDIndex_J = (System.Windows.Shapes.Path) target;
                    break;
                case 806:
                    this.B_ND_CTKEYBOARD_LEDIndex_K = (System.Windows.Shapes.Path) target;
                    break;
                case 807:
                    this.C_ND_CTKEYBOARD_LEDIndex_K = (System.Windows.Shapes.Path) target;
                    break;
                case 808:
                    this.B_ND_CTKEYBOARD_LEDIndex_L = (System.Windows.Shapes.Path) target;
                    break;
                case 809:
                    this.C_ND_CTKEYBOARD_LEDIndex_L = (System.Windows.Shapes.Path) target;
                    break;
                case 810:
                    this.B_ND_CTKEYBOARD_LEDIndex_Semicolon = (System.Windows.Shapes.Path) target;
                    break;
                case 811:
                    this.C_ND_CTKEYBOARD_LEDIndex_Semicolon = (System.Windows.Shapes.Path) target;
                    break;
                case 812:
                    this.B_ND_CTKEYBOARD_LEDIndex_Apostrophe = (System.Windows.Shapes.Path) target;
                    break;
                case 813:
                    this.C_ND_CTKEYBOARD_LEDIndex_Apostrophe = (System.Windows.Shapes.Path) target;
                    break;
                case 814:
                    this.B_ND_CTKEYBOARD_LEDIndex_Reserved57 = (System.Windows.Shapes.Path) target;
                    break;
                case 815:
                    this.C_ND_CTKEYBOARD_LEDIndex_Reserved57 = (System.Windows.Shapes.Path) target;
                    break;
                case 816:
                    this.B_ND_CTKEYBOARD_LEDIndex_LeftShift = (System.Windows.Shapes.Path) target;
                    break;
                case 817:
                    this.C_ND_CTKEYBOARD_LEDIndex_LeftShift = (System.Windows.Shapes.Path) target;
                    break;
                case 818:
                    this.B_ND_CTKEYBOARD_LEDIndex_Reserved61 = (System.Windows.Shapes.Path) target;
                    break;
                case 819:
                    this.C_ND_CTKEYBOARD_LEDIndex_Reserved61 = (System.Windows.Shapes.Path) target;
                    break;
                case 820:
                    this.B_ND_CTKEYBOARD_LEDIndex_Z = (System.Windows.Shapes.Path) target;
                    break;
                case 821:
                    this.C_ND_CTKEYBOARD_LEDIndex_Z = (System.Windows.Shapes.Path) target;
                    break;
                case 822:
                    this.B_ND_CTKEYBOARD_LEDIndex_X = (System.Windows.Shapes.Path) target;
                    break;
                case 823:
                    this.C_ND_CTKEYBOARD_LEDIndex_X = (System.Windows.Shapes.Path) target;
                    break;
                case 824:
                    this.B_ND_CTKEYBOARD_LEDIndex_C = (System.Windows.Shapes.Path) target;
                    break;
                case 825:
                    this.C_ND_CTKEYBOARD_LEDIndex_C = (System.Windows.Shapes.Path) target;
                    break;
                case 826:
                    this.B_ND_CTKEYBOARD_LEDIndex_V = (System.Windows.Shapes.Path) target;
                    break;
                case 827:
                    this.C_ND_CTKEYBOARD_LEDIndex_V = (System.Windows.Shapes.Path) target;
                    break;
                case 828:
                    this.B_ND_CTKEYBOARD_LEDIndex_B = (System.Windows.Shapes.Path) target;
                    break;
                case 829:
                    this.C_ND_CTKEYBOARD_LEDIndex_B = (System.Windows.Shapes.Path) target;
                    break;
                case 830:
                    this.B_ND_CTKEYBOARD_LEDIndex_N = (System.Windows.Shapes.Path) target;
                    break;
                case 831:
                    this.C_ND_CTKEYBOARD_LEDIndex_N = (System.Windows.Shapes.Path) target;
                    break;
                case 832:
                    this.B_ND_CTKEYBOARD_LEDIndex_M = (System.Windows.Shapes.Path) target;
                    break;
                case 833:
                    this.C_ND_CTKEYBOARD_LEDIndex_M = (System.Windows.Shapes.Path) target;
                    break;
                case 834:
                    this.B_ND_CTKEYBOARD_LEDIndex_Comma = (System.Windows.Shapes.Path) target;
                    break;
                case 835:
                    this.C_ND_CTKEYBOARD_LEDIndex_Comma = (System.Windows.Shapes.Path) target;
                    break;
                case 836:
                    this.B_ND_CTKEYBOARD_LEDIndex_Fullstop = (System.Windows.Shapes.Path) target;
                    break;
                case 837:
                    this.C_ND_CTKEYBOARD_LEDIndex_Fullstop = (System.Windows.Shapes.Path) target;
                    break;
                case 838:
                    this.B_ND_CTKEYBOARD_LEDIndex_ForwardSlash = (System.Windows.Shapes.Path) target;
                    break;
                case 839:
                    this.C_ND_CTKEYBOARD_LEDIndex_ForwardSlash = (System.Windows.Shapes.Path) target;
                    break;
                case 840:
                    this.B_ND_CTKEYBOARD_LEDIndex_RightShift = (System.Windows.Shapes.Path) target;
                    break;
                case 841:
                    this.C_ND_CTKEYBOARD_LEDIndex_RightShift = (System.Windows.Shapes.Path) target;
                    break;
                case 842:
                    this.B_ND_CTKEYBOARD_LEDIndex_LeftCtrl = (System.Windows.Shapes.Path) target;
                    break;
                case 843:
                    this.C_ND_CTKEYBOARD_LEDIndex_LeftCtrl = (System.Windows.Shapes.Path) target;
                    break;
                case 844:
                    this.B_ND_CTKEYBOARD_LEDIndex_LeftWindows = (System.Windows.Shapes.Path) target;
                    break;
                case 845:
                    this.C_ND_CTKEYBOARD_LEDIndex_LeftWindows = (System.Windows.Shapes.Path) target;
                    break;
                case 846:
                    this.B_ND_CTKEYBOARD_LEDIndex_LeftAlt = (System.Windows.Shapes.Path) target;
                    break;
                case 847:
                    this.C_ND_CTKEYBOARD_LEDIndex_LeftAlt = (System.Windows.Shapes.Path) target;
                    break;
                case 848:
                    this.B_ND_CTKEYBOARD_LEDIndex_Space = (System.Windows.Shapes.Path) target;
                    break;
                case 849:
                    this.C_ND_CTKEYBOARD_LEDIndex_Space = (System.Windows.Shapes.Path) target;
                    break;
                case 850:
                    this.B_ND_CTKEYBOARD_LEDIndex_RightAlt = (System.Windows.Shapes.Path) target;
                    break;
                case 851:
                    this.C_ND_CTKEYBOARD_LEDIndex_RightAlt = (System.Windows.Shapes.Path) target;
                    break;
                case 852:
                    this.B_ND_CTKEYBOARD_LEDIndex_Fn = (System.Windows.Shapes.Path) target;
                    break;
                case 853:
                    this.C_ND_CTKEYBOARD_LEDIndex_Fn = (System.Windows.Shapes.Path) target;
                    break;
                case 854:
                    this.B_ND_CTKEYBOARD_LEDIndex_Menu = (System.Windows.Shapes.Path) target;
                    break;
                case 855:
                    this.C_ND_CTKEYBOARD_LEDIndex_Menu = (System.Windows.Shapes.Path) target;
                    break;
                case 856:
                    this.B_ND_CTKEYBOARD_LEDIndex_RightCtrl = (System.Windows.Shapes.Path) target;
                    break;
                case 857:
                    this.C_ND_CTKEYBOARD_LEDIndex_RightCtrl = (System.Windows.Shapes.Path) target;
                    break;
                case 858:
                    this.B_ND_CTKEYBOARD_LEDIndex_PrintScreen = (System.Windows.Shapes.Path) target;
                    break;
                case 859:
                    this.C_ND_CTKEYBOARD_LEDIndex_PrintScreen = (System.Windows.Shapes.Path) target;
                    break;
                case 860:
                    this.B_ND_CTKEYBOARD_LEDIndex_ScrollLock = (System.Windows.Shapes.Path) target;
                    break;
                case 861:
                    this.C_ND_CTKEYBOARD_LEDIndex_ScrollLock = (System.Windows.Shapes.Path) target;
                    break;
                case 862:
                    this.B_ND_CTKEYBOARD_LEDIndex_Pause = (System.Windows.Shapes.Path) target;
                    break;
                case 863:
                    this.C_ND_CTKEYBOARD_LEDIndex_Pause = (System.Windows.Shapes.Path) target;
                    break;
                case 864:
                    this.B_ND_CTKEYBOARD_LEDIndex_Insert = (System.Windows.Shapes.Path) target;
                    break;
                case 865:
                    this.C_ND_CTKEYBOARD_LEDIndex_Insert = (System.Windows.Shapes.Path) target;
                    break;
                case 866:
                    this.B_ND_CTKEYBOARD_LEDIndex_Home = (System.Windows.Shapes.Path) target;
                    break;
                case 867:
                    this.C_ND_CTKEYBOARD_LEDIndex_Home = (System.Windows.Shapes.Path) target;
                    break;
                case 868:
                    this.B_ND_CTKEYBOARD_LEDIndex_PageUp = (System.Windows.Shapes.Path) target;
                    break;
                case 869:
                    this.C_ND_CTKEYBOARD_LEDIndex_PageUp = (System.Windows.Shapes.Path) target;
                    break;
                case 870:
                    this.B_ND_CTKEYBOARD_LEDIndex_Delete = (System.Windows.Shapes.Path) target;
                    break;
                case 871:
                    this.C_ND_CTKEYBOARD_LEDIndex_Delete = (System.Windows.Shapes.Path) target;
                    break;
                case 872:
                    this.B_ND_CTKEYBOARD_LEDIndex_End = (System.Windows.Shapes.Path) target;
                    break;
                case 873:
                    this.C_ND_CTKEYBOARD_LEDIndex_End = (System.Windows.Shapes.Path) target;
                    break;
                case 874:
                    this.B_ND_CTKEYBOARD_LEDIndex_PageDown = (System.Windows.Shapes.Path) target;
                    break;
                case 875:
                    this.C_ND_CTKEYBOARD_LEDIndex_PageDown = (System.Windows.Shapes.Path) target;
                    break;
                case 876:
                    this.B_ND_CTKEYBOARD_LEDIndex_UpArrow = (System.Windows.Shapes.Path) target;
                    break;
                case 877:
                    this.C_ND_CTKEYBOARD_LEDIndex_UpArrow = (System.Windows.Shapes.Path) target;
                    break;
                case 878:
                    this.B_ND_CTKEYBOARD_LEDIndex_LeftArrow = (System.Windows.Shapes.Path) target;
                    break;
                case 879:
                    this.C_ND_CTKEYBOARD_LEDIndex_LeftArrow = (System.Windows.Shapes.Path) target;
                    break;
                case 880:
                    this.B_ND_CTKEYBOARD_LEDIndex_DownArrow = (System.Windows.Shapes.Path) target;
                    break;
                case 881:
                    this.C_ND_CTKEYBOARD_LEDIndex_DownArrow = (System.Windows.Shapes.Path) target;
                    break;
                case 882:
                    this.B_ND_CTKEYBOARD_LEDIndex_RightArrow = (System.Windows.Shapes.Path) target;
                    break;
                case 883:
                    this.C_ND_CTKEYBOARD_LEDIndex_RightArrow = (System.Windows.Shapes.Path) target;
                    break;
                case 884:
                    this.B_ND_CTKEYBOARD_LEDIndex_PadNumLock = (System.Windows.Shapes.Path) target;
                    break;
                case 885:
                    this.C_ND_CTKEYBOARD_LEDIndex_PadNumLock = (System.Windows.Shapes.Path) target;
                    break;
                case 886:
                    this.B_ND_CTKEYBOARD_LEDIndex_PadForwardSlash = (System.Windows.Shapes.Path) target;
                    break;
                case 887:
                    this.C_ND_CTKEYBOARD_LEDIndex_PadForwardSlash = (System.Windows.Shapes.Path) target;
                    break;
                case 888:
                    this.B_ND_CTKEYBOARD_LEDIndex_PadAsterisk = (System.Windows.Shapes.Path) target;
                    break;
                case 889:
                    this.C_ND_CTKEYBOARD_LEDIndex_PadAsterisk = (System.Windows.Shapes.Path) target;
                    break;
                case 890:
                    this.B_ND_CTKEYBOARD_LEDIndex_Pad7 = (System.Windows.Shapes.Path) target;
                    break;
                case 891:
                    this.C_ND_CTKEYBOARD_LEDIndex_Pad7 = (System.Windows.Shapes.Path) target;
                    break;
                case 892:
                    this.B_ND_CTKEYBOARD_LEDIndex_Pad8 = (System.Windows.Shapes.Path) target;
                    break;
                case 893:
                    this.C_ND_CTKEYBOARD_LEDIndex_Pad8 = (System.Windows.Shapes.Path) target;
                    break;
                case 894:
                    this.B_ND_CTKEYBOARD_LEDIndex_Pad9 = (System.Windows.Shapes.Path) target;
                    break;
                case 895:
                    this.C_ND_CTKEYBOARD_LEDIndex_Pad9 = (System.Windows.Shapes.Path) target;
                    break;
                case 896:
                    this.B_ND_CTKEYBOARD_LEDIndex_Pad4 = (System.Windows.Shapes.Path) target;
                    break;
                case 897:
                    this.C_ND_CTKEYBOARD_LEDIndex_Pad4 = (System.Windows.Shapes.Path) target;
                    break;
                case 898:
                    this.B_ND_CTKEYBOARD_LEDIndex_Pad5 = (System.Windows.Shapes.Path) target;
                    break;
                case 899:
                    this.C_ND_CTKEYBOARD_LEDIndex_Pad5 = (System.Windows.Shapes.Path) target;
                    break;
                case 900:
                    this.B_ND_CTKEYBOARD_LEDIndex_Pad6 = (System.Windows.Shapes.Path) target;
                    break;
                case 901:
                    this.C_ND_CTKEYBOARD_LEDIndex_Pad6 = (System.Windows.Shapes.Path) target;
                    break;
                case 902:
                    this.B_ND_CTKEYBOARD_LEDIndex_Pad1 = (System.Windows.Shapes.Path) target;
                    break;
                case 903:
                    this.C_ND_CTKEYBOARD_LEDIndex_Pad1 = (System.Windows.Shapes.Path) target;
                    break;
                case 904:
                    this.B_ND_CTKEYBOARD_LEDIndex_Pad2 = (System.Windows.Shapes.Path) target;
                    break;
                case 905:
                    this.C_ND_CTKEYBOARD_LEDIndex_Pad2 = (System.Windows.Shapes.Path) target;
                    break;
                case 906:
                    this.B_ND_CTKEYBOARD_LEDIndex_Pad3 = (System.Windows.Shapes.Path) target;
                    break;
                case 907:
                    this.C_ND_CTKEYBOARD_LEDIndex_Pad3 = (System.Windows.Shapes.Path) target;
                    break;
                case 908:
                    this.B_ND_CTKEYBOARD_LEDIndex_Pad0 = (System.Windows.Shapes.Path) target;
                    break;
                case 909:
                    this.C_ND_CTKEYBOARD_LEDIndex_Pad0 = (System.Windows.Shapes.Path) target;
                    break;
                case 910:
                    this.B_ND_CTKEYBOARD_LEDIndex_PadFullstop = (System.Windows.Shapes.Path) target;
                    break;
                case 911:
                    this.C_ND_CTKEYBOARD_LEDIndex_PadFullstop = (System.Windows.Shapes.Path) target;
                    break;
                case 912:
                    this.B_ND_CTKEYBOARD_LEDIndex_PadMinus = (System.Windows.Shapes.Path) target;
                    break;
                case 913:
                    this.C_ND_CTKEYBOARD_LEDIndex_PadMinus = (System.Windows.Shapes.Path) target;
                    break;
                case 914:
                    this.B_ND_CTKEYBOARD_LEDIndex_PadPlus = (System.Windows.Shapes.Path) target;
                    break;
                case 915:
                    this.C_ND_CTKEYBOARD_LEDIndex_PadPlus = (System.Windows.Shapes.Path) target;
                    break;
                case 916:
                    this.B_ND_CTKEYBOARD_LEDIndex_PadEnter = (System.Windows.Shapes.Path) target;
                    break;
                case 917:
                    this.C_ND_CTKEYBOARD_LEDIndex_PadEnter = (System.Windows.Shapes.Path) target;
                    break;
                case 918:
                    this.B_ND_CTKEYBOARD_LEDIndex_Logo = (System.Windows.Shapes.Path) target;
                    break;
                case 919:
                    this.ND_KeyBack = (Viewbox) target;
                    break;
                case 920:
                    this.L_ND_CTKEYBOARD_LEDIndex_M1 = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_M1.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 921:
                    this.L_ND_CTKEYBOARD_LEDIndex_M2 = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_M2.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 922:
                    this.L_ND_CTKEYBOARD_LEDIndex_M3 = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_M3.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 923:
                    this.L_ND_CTKEYBOARD_LEDIndex_M4 = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_M4.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 924:
                    this.L_ND_CTKEYBOARD_LEDIndex_M5 = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_M5.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 925:
                    this.L_ND_CTKEYBOARD_LEDIndex_Esc = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_Esc.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 926:
                    this.L_ND_CTKEYBOARD_LEDIndex_F1 = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_F1.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 927:
                    this.L_ND_CTKEYBOARD_LEDIndex_F2 = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_F2.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 928:
                    this.L_ND_CTKEYBOARD_LEDIndex_F3 = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_F3.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 929:
                    this.L_ND_CTKEYBOARD_LEDIndex_F4 = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_F4.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 930:
                    this.L_ND_CTKEYBOARD_LEDIndex_F5 = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_F5.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 931:
                    this.L_ND_CTKEYBOARD_LEDIndex_F6 = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_F6.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 932:
                    this.L_ND_CTKEYBOARD_LEDIndex_F7 = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_F7.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 933:
                    this.L_ND_CTKEYBOARD_LEDIndex_F8 = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_F8.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 934:
                    this.L_ND_CTKEYBOARD_LEDIndex_F9 = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_F9.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 935:
                    this.L_ND_CTKEYBOARD_LEDIndex_F10 = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_F10.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 936:
                    this.L_ND_CTKEYBOARD_LEDIndex_F11 = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_F11.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 937:
                    this.L_ND_CTKEYBOARD_LEDIndex_F12 = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_F12.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 938:
                    this.L_ND_CTKEYBOARD_LEDIndex_BackQuote = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_BackQuote.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 939:
                    this.L_ND_CTKEYBOARD_LEDIndex_1 = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_1.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 940:
                    this.L_ND_CTKEYBOARD_LEDIndex_2 = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_2.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 941:
                    this.L_ND_CTKEYBOARD_LEDIndex_3 = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_3.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 942:
                    this.L_ND_CTKEYBOARD_LEDIndex_4 = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_4.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 943:
                    this.L_ND_CTKEYBOARD_LEDIndex_5 = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_5.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 944:
                    this.L_ND_CTKEYBOARD_LEDIndex_6 = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_6.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 945:
                    this.L_ND_CTKEYBOARD_LEDIndex_7 = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_7.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 946:
                    this.L_ND_CTKEYBOARD_LEDIndex_8 = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_8.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 947:
                    this.L_ND_CTKEYBOARD_LEDIndex_9 = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_9.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 948:
                    this.L_ND_CTKEYBOARD_LEDIndex_0 = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_0.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 949:
                    this.L_ND_CTKEYBOARD_LEDIndex_Minus = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_Minus.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 950:
                    this.L_ND_CTKEYBOARD_LEDIndex_Equal = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_Equal.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 951:
                    this.L_ND_CTKEYBOARD_LEDIndex_Backspace = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_Backspace.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 952:
                    this.L_ND_CTKEYBOARD_LEDIndex_Tab = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_Tab.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 953:
                    this.L_ND_CTKEYBOARD_LEDIndex_Q = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_Q.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 954:
                    this.L_ND_CTKEYBOARD_LEDIndex_W = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_W.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 955:
                    this.L_ND_CTKEYBOARD_LEDIndex_E = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_E.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 956:
                    this.L_ND_CTKEYBOARD_LEDIndex_R = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_R.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 957:
                    this.L_ND_CTKEYBOARD_LEDIndex_T = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_T.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 958:
                    this.L_ND_CTKEYBOARD_LEDIndex_Y = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_Y.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 959:
                    this.L_ND_CTKEYBOARD_LEDIndex_U = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_U.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 960:
                    this.L_ND_CTKEYBOARD_LEDIndex_I = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_I.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 961:
                    this.L_ND_CTKEYBOARD_LEDIndex_O = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_O.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 962:
                    this.L_ND_CTKEYBOARD_LEDIndex_P = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_P.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 963:
                    this.L_ND_CTKEYBOARD_LEDIndex_OpenBracket = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_OpenBracket.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 964:
                    this.L_ND_CTKEYBOARD_LEDIndex_ClosedBracket = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_ClosedBracket.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 965:
                    this.L_ND_CTKEYBOARD_LEDIndex_Enter = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_Enter.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 966:
                    this.L_ND_CTKEYBOARD_LEDIndex_CapsLock = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_CapsLock.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 967:
                    this.L_ND_CTKEYBOARD_LEDIndex_A = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_A.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 968:
                    this.L_ND_CTKEYBOARD_LEDIndex_S = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_S.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 969:
                    this.L_ND_CTKEYBOARD_LEDIndex_D = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_D.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 970:
                    this.L_ND_CTKEYBOARD_LEDIndex_F = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_F.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 971:
                    this.L_ND_CTKEYBOARD_LEDIndex_G = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_G.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 972:
                    this.L_ND_CTKEYBOARD_LEDIndex_H = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_H.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 973:
                    this.L_ND_CTKEYBOARD_LEDIndex_J = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_J.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 974:
                    this.L_ND_CTKEYBOARD_LEDIndex_K = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_K.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 975:
                    this.L_ND_CTKEYBOARD_LEDIndex_L = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_L.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 976:
                    this.L_ND_CTKEYBOARD_LEDIndex_Semicolon = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_Semicolon.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 977:
                    this.L_ND_CTKEYBOARD_LEDIndex_Apostrophe = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_Apostrophe.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 978:
                    this.L_ND_CTKEYBOARD_LEDIndex_Reserved57 = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_Reserved57.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 979:
                    this.L_ND_CTKEYBOARD_LEDIndex_LeftShift = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_LeftShift.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 980:
                    this.L_ND_CTKEYBOARD_LEDIndex_Reserved61 = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_Reserved61.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 981:
                    this.L_ND_CTKEYBOARD_LEDIndex_Z = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_Z.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 982:
                    this.L_ND_CTKEYBOARD_LEDIndex_X = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_X.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 983:
                    this.L_ND_CTKEYBOARD_LEDIndex_C = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_C.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 984:
                    this.L_ND_CTKEYBOARD_LEDIndex_V = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_V.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 985:
                    this.L_ND_CTKEYBOARD_LEDIndex_B = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_B.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 986:
                    this.L_ND_CTKEYBOARD_LEDIndex_N = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_N.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 987:
                    this.L_ND_CTKEYBOARD_LEDIndex_M = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_M.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 988:
                    this.L_ND_CTKEYBOARD_LEDIndex_Comma = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_Comma.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 989:
                    this.L_ND_CTKEYBOARD_LEDIndex_Fullstop = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_Fullstop.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 990:
                    this.L_ND_CTKEYBOARD_LEDIndex_ForwardSlash = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_ForwardSlash.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 991:
                    this.L_ND_CTKEYBOARD_LEDIndex_RightShift = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_RightShift.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 992:
                    this.L_ND_CTKEYBOARD_LEDIndex_LeftCtrl = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_LeftCtrl.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 993:
                    this.L_ND_CTKEYBOARD_LEDIndex_LeftWindows = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_LeftWindows.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 994:
                    this.L_ND_CTKEYBOARD_LEDIndex_LeftAlt = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_LeftAlt.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 995:
                    this.L_ND_CTKEYBOARD_LEDIndex_Space = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_Space.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 996:
                    this.L_ND_CTKEYBOARD_LEDIndex_RightAlt = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_RightAlt.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 997:
                    this.L_ND_CTKEYBOARD_LEDIndex_Fn = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_Fn.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 998:
                    this.L_ND_CTKEYBOARD_LEDIndex_Menu = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_Menu.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 999:
                    this.L_ND_CTKEYBOARD_LEDIndex_RightCtrl = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_RightCtrl.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 1000:
                    this.L_ND_CTKEYBOARD_LEDIndex_PrintScreen = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_PrintScreen.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 1001:
                    this.L_ND_CTKEYBOARD_LEDIndex_ScrollLock = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_ScrollLock.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 1002:
                    this.L_ND_CTKEYBOARD_LEDIndex_Pause = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_Pause.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 1003:
                    this.L_ND_CTKEYBOARD_LEDIndex_Insert = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_Insert.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 1004:
                    this.L_ND_CTKEYBOARD_LEDIndex_Home = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_Home.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 1005:
                    this.L_ND_CTKEYBOARD_LEDIndex_PageUp = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_PageUp.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 1006:
                    this.L_ND_CTKEYBOARD_LEDIndex_Delete = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_Delete.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 1007:
                    this.L_ND_CTKEYBOARD_LEDIndex_End = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_End.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 1008:
                    this.L_ND_CTKEYBOARD_LEDIndex_PageDown = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_PageDown.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 1009:
                    this.L_ND_CTKEYBOARD_LEDIndex_UpArrow = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_UpArrow.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 1010:
                    this.L_ND_CTKEYBOARD_LEDIndex_LeftArrow = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_LeftArrow.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 1011:
                    this.L_ND_CTKEYBOARD_LEDIndex_DownArrow = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_DownArrow.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 1012:
                    this.L_ND_CTKEYBOARD_LEDIndex_RightArrow = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_RightArrow.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 1013:
                    this.L_ND_CTKEYBOARD_LEDIndex_PadNumLock = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_PadNumLock.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 1014:
                    this.L_ND_CTKEYBOARD_LEDIndex_PadForwardSlash = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_PadForwardSlash.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 1015:
                    this.L_ND_CTKEYBOARD_LEDIndex_PadAsterisk = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_PadAsterisk.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 1016:
                    this.L_ND_CTKEYBOARD_LEDIndex_Pad7 = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_Pad7.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 1017:
                    this.L_ND_CTKEYBOARD_LEDIndex_Pad8 = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_Pad8.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 1018:
                    this.L_ND_CTKEYBOARD_LEDIndex_Pad9 = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_Pad9.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 1019:
                    this.L_ND_CTKEYBOARD_LEDIndex_Pad4 = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_Pad4.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 1020:
                    this.L_ND_CTKEYBOARD_LEDIndex_Pad5 = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_Pad5.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 1021:
                    this.L_ND_CTKEYBOARD_LEDIndex_Pad6 = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_Pad6.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 1022:
                    this.L_ND_CTKEYBOARD_LEDIndex_Pad1 = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_Pad1.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 1023:
                    this.L_ND_CTKEYBOARD_LEDIndex_Pad2 = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_Pad2.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 1024:
                    this.L_ND_CTKEYBOARD_LEDIndex_Pad3 = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_Pad3.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 1025:
                    this.L_ND_CTKEYBOARD_LEDIndex_Pad0 = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_Pad0.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 1026:
                    this.L_ND_CTKEYBOARD_LEDIndex_PadFullstop = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_PadFullstop.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 1027:
                    this.L_ND_CTKEYBOARD_LEDIndex_PadMinus = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_PadMinus.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 1028:
                    this.L_ND_CTKEYBOARD_LEDIndex_PadPlus = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_PadPlus.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 1029:
                    this.L_ND_CTKEYBOARD_LEDIndex_PadEnter = (System.Windows.Shapes.Path) target;
                    this.L_ND_CTKEYBOARD_LEDIndex_PadEnter.MouseLeftButtonDown += new MouseButtonEventHandler(this.KeyboardKeyPressed);
                    break;
                case 1030:
                    this.L_ND_CTKEYBOARD_LEDIndex_Logo = (System.Windows.Shapes.Path) target;
                    break;
                case 1031:
                    this.DN_CTKEYBOARD_LEDIndex_Logo_Frame = (System.Windows.Shapes.Ellipse) target;
                    this.DN_CTKEYBOARD_LEDIndex_Logo_Frame.MouseLeftButtonDown += new MouseButtonEventHandler(this.XLogoPressed);
                    break;
                case 1032:
                    this.rectCoverMultiband = (System.Windows.Shapes.Rectangle) target;
                    break;
                case 1033:
                    this.gridMotion = (Grid) target;
                    break;
                case 1034:
                    this.txtMotion = (TextBlock) target;
                    break;
                case 1035:
                    this.SoloPattern = (RadioButton) target;
                    this.SoloPattern.Click += new RoutedEventHandler(this.btnSoloPattern_Click);
                    break;
                case 1036:
                    this.tbGlobalSolo = (TextBlock) target;
                    break;
                case 1037:
                    this.WavePattern = (RadioButton) target;
                    this.WavePattern.Click += new RoutedEventHandler(this.btnWavePattern_Click);
                    break;
                case 1038:
                    this.tbGlobalWave = (TextBlock) target;
                    break;
                case 1039:
                    this.CyclePattern = (RadioButton) target;
                    this.CyclePattern.Click += new RoutedEventHandler(this.btnCyclePattern_Click);
                    break;
                case 1040:
                    this.tbGlobalCycle = (TextBlock) target;
                    break;
                case 1041:
                    this.PulsatePattern = (RadioButton) target;
                    this.PulsatePattern.Click += new RoutedEventHandler(this.btnPulsatePattern_Click);
                    break;
                case 1042:
                    this.tbGlobalPulsate = (TextBlock) target;
                    break;
                case 1043:
                    this.AuroraPattern = (RadioButton) target;
                    this.AuroraPattern.Click += new RoutedEventHandler(this.btnAuroraPattern_Click);
                    break;
                case 1044:
                    this.tbGlobalAurora = (TextBlock) target;
                    break;
                case 1045:
                    this.tbGlobalBlink = (TextBlock) target;
                    break;
                case 1046:
                    this.gridIndividualMotion = (Grid) target;
                    break;
                case 1047:
                    this.txtIndivMotion = (TextBlock) target;
                    break;
                case 1048:
                    this.rectCoverIndivMotion = (System.Windows.Shapes.Rectangle) target;
                    break;
                case 1049:
                    this.IndivSoloPattern = (RadioButton) target;
                    this.IndivSoloPattern.Click += new RoutedEventHandler(this.btnIndivSoloPattern_Click);
                    break;
                case 1050:
                    this.IndivSoloPatternTxt = (TextBlock) target;
                    break;
                case 1051:
                    this.IndivPulsatePattern = (RadioButton) target;
                    this.IndivPulsatePattern.Click += new RoutedEventHandler(this.btnIndivPulsatePattern_Click);
                    break;
                case 1052:
                    this.tbIndivPulsate = (TextBlock) target;
                    break;
                case 1053:
                    this.IndivFollowGlobalPattern = (RadioButton) target;
                    this.IndivFollowGlobalPattern.Click += new RoutedEventHandler(this.btnIndivFollowGlobalPattern_Click);
                    break;
                case 1054:
                    this.tbIndivFollowGlobal = (TextBlock) target;
                    break;
                case 1055:
                    this.gridDirection = (Grid) target;
                    break;
                case 1056:
                    this.WaveDirection = (Grid) target;
                    break;
                case 1057:
                    this.txtDirection = (TextBlock) target;
                    break;
                case 1058:
                    this.RadioButton_LoopLeft = (RadioButton) target;
                    this.RadioButton_LoopLeft.Click += new RoutedEventHandler(this.LoopLeft_Click);
                    break;
                case 1059:
                    this.RadioButton_LoopRight = (RadioButton) target;
                    this.RadioButton_LoopRight.Click += new RoutedEventHandler(this.LoopRight_Click);
                    break;
                case 1060:
                    this.RadioButton_BounceLeft = (RadioButton) target;
                    this.RadioButton_BounceLeft.Click += new RoutedEventHandler(this.BounceLeft_Click);
                    break;
                case 1061:
                    this.RadioButton_BounceRight = (RadioButton) target;
                    this.RadioButton_BounceRight.Click += new RoutedEventHandler(this.BounceRight_Click);
                    break;
                case 1062:
                    this.RadioButton_LoopUp = (RadioButton) target;
                    this.RadioButton_LoopUp.Click += new RoutedEventHandler(this.LoopUp_Click);
                    break;
                case 1063:
                    this.RadioButton_LoopDown = (RadioButton) target;
                    this.RadioButton_LoopDown.Click += new RoutedEventHandler(this.LoopDown_Click);
                    break;
                case 1064:
                    this.RadioButton_Clockwise = (RadioButton) target;
                    this.RadioButton_Clockwise.Click += new RoutedEventHandler(this.Clockwise_Click);
                    break;
                case 1065:
                    this.RadioButton_AntiClockwise = (RadioButton) target;
                    this.RadioButton_AntiClockwise.Click += new RoutedEventHandler(this.AntiClockwise_Click);
                    break;
                case 1066:
                    this.DefaultDirection = (Grid) target;
                    break;
                case 1067:
                    this.tbDefDirection = (TextBlock) target;
                    break;
                case 1068:
                    this.rectCoverDirection = (System.Windows.Shapes.Rectangle) target;
                    break;
                case 1069:
                    this.RadioButton_LoopLeft1 = (RadioButton) target;
                    break;
                case 1070:
                    this.RadioButton_LoopRight1 = (RadioButton) target;
                    break;
                case 1071:
                    this.RadioButton_LoopUp1 = (RadioButton) target;
                    break;
                case 1072:
                    this.RadioButton_LoopDown1 = (RadioButton) target;
                    break;
                case 1073:
                    this.RadioButton_Clockwise1 = (RadioButton) target;
                    break;
                case 1074:
                    this.RadioButton_AntiClockwise1 = (RadioButton) target;
                    break;
                case 1075:
                    this.gridColor = (Grid) target;
                    break;
                case 1076:
                    this.DefaultColor = (Grid) target;
                    break;
                case 1077:
                    this.tbColor = (TextBlock) target;
                    break;
                case 1078:
                    this.rtlfill = (System.Windows.Shapes.Path) target;
                    this.rtlfill.MouseLeftButtonDown += new MouseButtonEventHandler(this.Show_colorpicker);
                    break;
                case 1079:
                    this.rtlfill1 = (System.Windows.Shapes.Path) target;
                    this.rtlfill1.MouseLeftButtonDown += new MouseButtonEventHandler(this.Show_colorpicker);
                    break;
                case 1080:
                    this.rtlfill2 = (System.Windows.Shapes.Path) target;
                    this.rtlfill2.MouseLeftButtonDown += new MouseButtonEventHandler(this.Show_colorpicker);
                    break;
                case 1081:
                    this.rtlfill3 = (System.Windows.Shapes.Path) target;
                    this.rtlfill3.MouseLeftButtonDown += new MouseButtonEventHandler(this.Show_colorpicker);
                    break;
                case 1082:
                    this.rtlfill4 = (System.Windows.Shapes.Path) target;
                    this.rtlfill4.MouseLeftButtonDown += new MouseButtonEventHandler(this.Show_colorpicker);
                    break;
                case 1083:
                    this.rtlfill5 = (System.Windows.Shapes.Path) target;
                    this.rtlfill5.MouseLeftButtonDown += new MouseButtonEventHandler(this.Show_colorpicker);
                    break;
                case 1084:
                    this.rtlfill6 = (System.Windows.Shapes.Path) target;
                    this.rtlfill6.MouseLeftButtonDown += new MouseButtonEventHandler(this.Show_colorpicker);
                    break;
                case 1085:
                    this.colorBlasterX = (Viewbox) target;
                    this.colorBlasterX.MouseLeftButtonDown += new MouseButtonEventHandler(this.Show_colorpicker);
                    break;
                case 1086:
                    this.rtlfillBlasterX = (System.Windows.Shapes.Path) target;
                    break;
                case 1087:
                    this.NoDefaultColor = (Grid) target;
                    break;
                case 1088:
                    this.tbNoDefColor = (TextBlock) target;
                    break;
                case 1089:
                    this.rtlfillGrey = (System.Windows.Shapes.Path) target;
                    this.rtlfillGrey.MouseLeftButtonDown += new MouseButtonEventHandler(this.Show_colorpicker);
                    break;
                case 1090:
                    this.rtlfillGrey1 = (System.Windows.Shapes.Path) target;
                    this.rtlfillGrey1.MouseLeftButtonDown += new MouseButtonEventHandler(this.Show_colorpicker);
                    break;
                case 1091:
                    this.rtlfillGrey2 = (System.Windows.Shapes.Path) target;
                    this.rtlfillGrey2.MouseLeftButtonDown += new MouseButtonEventHandler(this.Show_colorpicker);
                    break;
                case 1092:
                    this.rtlfillGrey3 = (System.Windows.Shapes.Path) target;
                    this.rtlfillGrey3.MouseLeftButtonDown += new MouseButtonEventHandler(this.Show_colorpicker);
                    break;
                case 1093:
                    this.rtlfillGrey4 = (System.Windows.Shapes.Path) target;
                    this.rtlfillGrey4.MouseLeftButtonDown += new MouseButtonEventHandler(this.Show_colorpicker);
                    break;
                case 1094:
                    this.rtlfillGrey5 = (System.Windows.Shapes.Path) target;
                    this.rtlfillGrey5.MouseLeftButtonDown += new MouseButtonEventHandler(this.Show_colorpicker);
                    break;
                case 1095:
                    this.rtlfillGrey6 = (System.Windows.Shapes.Path) target;
                    this.rtlfillGrey6.MouseLeftButtonDown += new MouseButtonEventHandler(this.Show_colorpicker);
                    break;
                case 1096:
                    this.SoloColor = (Grid) target;
                    break;
                case 1097:
                    this.tbSoloColor = (TextBlock) target;
                    break;
                case 1098:
                    this.rtlfillSolo = (System.Windows.Shapes.Path) target;
                    this.rtlfillSolo.MouseLeftButtonDown += new MouseButtonEventHandler(this.Show_colorpicker);
                    break;
                case 1099:
                    this.gridSpeed = (Grid) target;
                    break;
                case 1100:
                    this.gridCustom = (Grid) target;
                    break;
                case 1101:
                    this.testingSpeed = (Grid) target;
                    break;
                case 1102:
                    this.SldtestingSpeed = (Slider) target;
                    this.SldtestingSpeed.ValueChanged += new RoutedPropertyChangedEventHandler<double>(this.SldtestingSpeed_ValueChanged);
                    break;
                case 1103:
                    this.SldtestingSpeedtext = (TextBlock) target;
                    break;
                case 1104:
                    this.AuroraSpeed = (Grid) target;
                    break;
                case 1105:
                    this.tbSpeed = (TextBlock) target;
                    break;
                case 1106:
                    this.SldAuroraSpeed = (CircularSliderControlSPeed) target;
                    break;
                case 1107:
                    this.StaticSpeed = (Grid) target;
                    break;
                case 1108:
                    this.tbStaticSpeed = (TextBlock) target;
                    break;
                case 1109:
                    this.SldStaticSpeed = (CircularSliderControlSPeed) target;
                    break;
                default:
                    this._contentLoaded = true;
                    break;
            }
        }
    }
}
