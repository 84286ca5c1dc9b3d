// Lighting selections the lighting pages keep: pattern, direction, slot and zone choices.
using CTHIDRpALibrary;

namespace ZalnoBex.SBConV1
{
    /// <summary>
    /// The pattern a lighting page shows; cast to and from the device's CTLED_Pattern, so each
    /// value is the device's own.
    /// </summary>
    public enum ActivePatternIndex : uint
    {
        NoPattern = CTLED_Pattern.APattern_Off,
        Static = CTLED_Pattern.APattern_Solo,
        Aurora = CTLED_Pattern.APattern_Aurora,
        Wave = CTLED_Pattern.APattern_Wave,
        Pulsate = CTLED_Pattern.APattern_Pulsate,
        ColourCycle = CTLED_Pattern.APattern_Cycle,
        Morph = CTLED_Pattern.eCTLPMorph,
        Blink = CTLED_Pattern.BLINK,
        PatternIndicatorGlobal = CTLED_Pattern.FollowGlobal
    }

    public enum DirectionIndex
    {
        LeftToRight,
        RightToLeft
    }

    public enum DirectionFlagIndex
    {
        Loop,
        Bounce
    }

    public enum ActiveSlotIndex
    {
        Slot0,
        Slot1,
        Slot2,
        Slot3,
        Slot4,
        Slot5
    }

    public enum ActiveSlotColor
    {
    }

    /// <summary>
    /// Keyboard key zones; the zone list rows carry the value as their Tag.
    /// </summary>
    /// <summary>Colour layer names HIDControl.FillColorByLayer takes.</summary>
    public enum ColorLayerIndex
    {
        ColorLayerZero, ColorLayerOne, ColorLayerTwo, ColorLayerThree, ColorLayerFour, ColorLayerFive, ColorLayerSix, ColorLayerSeven, ColorLayerSolo
    }

    public enum KeyZoneOptions : uint
    {
        Invalid,
        All,
        Custom,
        IndividualKeys
    }

    /// <summary>
    /// Mouse lighting zones; Invalid stands for no selection.
    /// </summary>
    public enum LEDZonesType
    {
        Invalid,
        All,
        Custom
    }

    public class LightingProfileNameValue
    {
    }
}
