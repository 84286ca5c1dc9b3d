using System.ComponentModel;

namespace ZalnoBex.SBConV1
{
    /// <summary>
    /// Mouse functions a keyboard key can take, in the order of the mouse combo box: five buttons,
    /// then the two wheel directions.
    /// </summary>
    public enum MouseButtonsForKeyboard : uint
    {
        LeftClick,
        RightClick,
        MiddleClick,
        Back,
        Forward,
        ScrollUp,
        ScrollDown
    }

    /// <summary>The event a recorder context menu item inserts.</summary>
    public enum InsertType
    {
        KeyDown,
        KeyUp,
        MouseDown,
        MouseUp
    }

    public enum DeviceType
    {
        Keyboard,
        Mouse
    }

    /// <summary>
    /// What the recorder takes in: keys, mouse buttons, mouse positions.
    /// </summary>
    public class RecMode
    {
        public bool keyboardMode;
        public bool mouseBtnMode;
        public bool mousePosMode;
    }

    /// <summary>
    /// One recorded step of a macro as the recorder lists it. duration raises PropertyChanged.
    /// </summary>
    public class RECStep : INotifyPropertyChanged
    {
        private double _duration;

        public event PropertyChangedEventHandler PropertyChanged;

        public RECStep(uint aEventIdx, CTMacroMgr.CTMACROMGRHOOKTYPE aHookType, uint aKeyIdx, double aDuration, CTMacroMgr.CTMACROMGREVENTACTION aEventAction, uint aPID, string aLanguage)
        {
            eventIdx = aEventIdx;
            hookType = aHookType;
            keyIdx = aKeyIdx;
            _duration = aDuration;
            eventAction = aEventAction;
        }

        public uint eventIdx { get; set; }
        public CTMacroMgr.CTMACROMGRHOOKTYPE hookType { get; set; }
        public uint keyIdx { get; set; }
        public CTMacroMgr.CTMACROMGREVENTACTION eventAction { get; set; }

        public double duration
        {
            get { return _duration; }
            set
            {
                _duration = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("duration"));
            }
        }
    }

    public class MixedRECStep
    {
    }
}
