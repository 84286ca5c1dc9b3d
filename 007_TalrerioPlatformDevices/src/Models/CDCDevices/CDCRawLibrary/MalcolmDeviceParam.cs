namespace Talrerio.Platform.Devices.Models.CDCDevices.CDCRawLibrary
{
    /// <summary>
    /// Parameter ids of the microphone EQ module: the preamp, then one gain per band, 31 Hz first.
    /// </summary>
    public static class MalcolmDeviceParam
    {
        public const ushort ENDE_PARAMID_PREAMP = 0;
        public const ushort ENDE_PARAMID_GAIN1 = 1;
        public const ushort ENDE_PARAMID_GAIN2 = 2;
        public const ushort ENDE_PARAMID_GAIN3 = 3;
        public const ushort ENDE_PARAMID_GAIN4 = 4;
        public const ushort ENDE_PARAMID_GAIN5 = 5;
        public const ushort ENDE_PARAMID_GAIN6 = 6;
        public const ushort ENDE_PARAMID_GAIN7 = 7;
        public const ushort ENDE_PARAMID_GAIN8 = 8;
        public const ushort ENDE_PARAMID_GAIN9 = 9;
        public const ushort ENDE_PARAMID_GAIN10 = 10;
    }
}
