using System.Windows.Media;

namespace ZalnoBex.UI.Framework.Defaults
{
    /// <summary>
    /// Colours a lighting page keeps for its colour pickers: the solo colour, the colour last
    /// chosen and the seven preset slots; the last fill and logo colours are shared by all pages.
    /// </summary>
    public class Default
    {
        public static object FillColorswx;
        public static string LogoValuewx;

        public Color SoloColor { get; set; }
        public Color ChooseColor { get; set; }
        public Color ChooseColor1 { get; set; }
        public Color ChooseColor2 { get; set; }
        public Color ChooseColor3 { get; set; }
        public Color ChooseColor4 { get; set; }
        public Color ChooseColor5 { get; set; }
        public Color ChooseColor6 { get; set; }
        public Color ChooseColor7 { get; set; }
    }
}
