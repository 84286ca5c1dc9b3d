namespace ZalnoBex.SBConV1.Library
{
    /// <summary>Product lines the control panel tells apart.</summary>
    public enum MalcolmProductID
    {
        Ace,
        Ace2C,
        Apollo18,
        Apollo28,
        Apollo8,
        BlasterX,
        C4,
        ESeries,
        HunterAnalog,
        HunterUSB,
        MB5,
        MORB,
        Malcolm,
        Mars,
        Mercury,
        RSeries,
        SBReconi,
        SBReconiSBX,
        SBX50,
        SW20,
        Saturn,
        SaturnSBX,
        U1,
        U2,
        Uoke,
        Vortex,
        Zeta,
        ZxRi,
    }

    /// <summary>Device controls this plug-in switches itself.</summary>
    public enum MalcolmControlID
    {
        SBXMasterOnOff,
        THXMasterOnOff,
    }

    /// <summary>Feature groups a page update is sent for.</summary>
    public enum MalcolmGroupID
    {
    }

    public enum ThemeColor : uint
    {
        Black,
        Green,
    }

    public enum etEQType : uint
    {
        eEQType_None = 0,
        eEQType_GraphicEQ = 1,
        eEQType_CustomEQ = 2,
    }

    /// <summary>
    /// The sound core control of an audio device, handed in by the loading program (the HID
    /// devices of this plug-in come without one): it reports the device's equalizer type.
    /// </summary>
    public class MalcolmControl
    {
        public const int MaxGeneralProfileChars = ZalnoBex.UI.Framework.Utils.Utility.MaxGeneralProfileChars;

        private readonly etEQType eqType;

        public MalcolmControl(etEQType eqType)
        {
            this.eqType = eqType;
        }

        public etEQType GetEqualizerType()
        {
            return eqType;
        }
    }

    /// <summary>The audio library of an audio device, handed in like MalcolmControl: its hardware ID.</summary>
    public class CTAudioLibrary
    {
        public string HardwareID { get; }

        public CTAudioLibrary(string hardwareID)
        {
            HardwareID = hardwareID;
        }
    }
}
