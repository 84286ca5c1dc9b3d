/*
 * Holds the lighting settings of one preset: its identity and image paths, a shared effect with a
 * grid of colors, and an optional list of per-key settings. The preset constructor sizes the color
 * grid from its arguments. The per-key array starts null. CreateIndividualKeyInfo replaces it with
 * an empty array of a given length, and AddIndividualKeyInfo grows it by one entry at a time.
 */
using System;
using System.Windows.Media;

namespace ZalnoBex.UI.Framework.Utils.Lighting
{
    /// <summary>
    /// Lighting settings for a single key; copying the struct by assignment shares the same
    /// LEDColors array, because arrays are reference types.
    /// </summary>
    public struct LEDIndividualKeyInfo
    {
        public UInt32 ButtonID;
        public UInt32 Pattern;
        public UInt32 Speed;

        public UInt32 ColorLayers;
        public UInt32 ColorGroups;
        public System.Windows.Media.Color[,] LEDColors;

        public LEDIndividualKeyInfo(UInt32 sizeX, UInt32 sizeY)
        {
            // ButtonID starts at UInt32.MaxValue here, but entries made by new
            // LEDIndividualKeyInfo[n] skip this constructor, so they hold ButtonID 0 and a null
            // LEDColors.
            ButtonID = UInt32.MaxValue;
            Pattern = 0;
            Speed = 0;

            ColorLayers = 1;
            ColorGroups = 1;
            // With both dimensions set to 1, the color grid holds a single default Color.
            LEDColors = new System.Windows.Media.Color[ColorLayers, ColorGroups];
        }
    }

    public class LEDPresetInfo
    {
        public LEDPresetType PresetType { get; set; }

        // local png path in UI
        public string FileName;

        // avatar png path
        public string AvatarFileName;

        // preset display name
        public string DisplayName { get; set; }

        // preset unique id
        public string PresetID { get; set; }

        // sub preset unique id
        public string SubPresetID { get; set; }

        // is the preset on/off
        public bool OnOff;

        // is the preset global
        public bool GlobalPattern;

        // custom lighting data
        public UInt32 nNumIndividualKeys;

        public UInt32 Pattern;
        public UInt32 Direction;
        public UInt32 DirectionFlag;
        public UInt32 Speed;
        public UInt32 SpeedPulsate;
        public UInt32 SpeedBlink;

        /// <summary>
        /// Dimensions of LEDColors, set together with the array in the constructor.
        /// </summary>
        public UInt32 ColorLayers;
        public UInt32 ColorGroups;
        public System.Windows.Media.Color[,] LEDColors;

        public LEDIndividualKeyInfo[] individualKeyInfo;

        public LEDPresetInfo(UInt32 sizeX, UInt32 sizeY)
        {
            PresetType = LEDPresetType.PresetTypeFactory;

            FileName = "";
            AvatarFileName = "";
            DisplayName = "";

            PresetID = "";
            SubPresetID = "";

            OnOff = true;
            GlobalPattern = false;

            nNumIndividualKeys = 0;

            Pattern = 0;
            Direction = 0;
            DirectionFlag = 0;
            Speed = 0;
            SpeedPulsate = 0;
            SpeedBlink = 0;

            // The color grid is sized sizeX by sizeY; for example, 2 and 8 give 16 entries, each a
            // default Color with all channels zero.
            ColorLayers = sizeX;
            ColorGroups = sizeY;
            LEDColors = new System.Windows.Media.Color[ColorLayers, ColorGroups];

            // There is no per-key data until CreateIndividualKeyInfo or AddIndividualKeyInfo is
            // called.
            individualKeyInfo = null;
        }

        /// <summary>
        /// Discards any existing per-key entries and allocates a new array of the given length,
        /// filled with default structs; a count of 0 leaves the array null.
        /// </summary>
        public void CreateIndividualKeyInfo(UInt32 nNumIndividualKeys)
        {
            ClearIndividualKeyInfo();
            if (nNumIndividualKeys > 0)
            {
                individualKeyInfo = new LEDIndividualKeyInfo[nNumIndividualKeys];
            }
            else
            {
                individualKeyInfo = null;
            }
        }

        private void ClearIndividualKeyInfo()
        {
            if (individualKeyInfo != null)
            {
                individualKeyInfo = null;
            }
        }

        /// <summary>
        /// Grows the per-key array by one, keeping existing entries in order and putting the new
        /// one last. With 3 entries, a 4-slot array is built and ANewInfo lands at index 3; with a
        /// null array, the result has one slot.
        /// </summary>
        public void AddIndividualKeyInfo(LEDIndividualKeyInfo ANewInfo)
        {
            int nOriginalNumOfKeys = 0;
            LEDIndividualKeyInfo[] aTempKeyInfo = null;

            if (individualKeyInfo != null)
            {
                nOriginalNumOfKeys = individualKeyInfo.Length;
                aTempKeyInfo = new LEDIndividualKeyInfo[nOriginalNumOfKeys];
                for (int i = 0; i < nOriginalNumOfKeys; i++)
                {
                    aTempKeyInfo[i] = individualKeyInfo[i];
                }
            }

            // From here until they are copied back, the old entries exist only in aTempKeyInfo.
            ClearIndividualKeyInfo();
            individualKeyInfo = new LEDIndividualKeyInfo[nOriginalNumOfKeys + 1];
            if (aTempKeyInfo != null)
            {
                for (int i = 0; i < nOriginalNumOfKeys; i++)
                {
                    individualKeyInfo[i] = aTempKeyInfo[i];
                }
                aTempKeyInfo = null;
            }
            // The struct is stored by value, but its LEDColors array reference is shared with the
            // caller's copy.
            individualKeyInfo[nOriginalNumOfKeys] = ANewInfo;
        }
    }
}
