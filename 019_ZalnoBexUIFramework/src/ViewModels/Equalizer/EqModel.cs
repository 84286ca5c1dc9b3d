/*
 * Two enums: the kind of an equalizer band and its icon style.
 */
namespace ZalnoBex.UI.Framework.ViewModels.Equalizer
{
    public enum EqBandType
    {
        Normal, Bass, Treble
    }
    public enum IconType { Flat, Curve }
}
