using System;
using System.Windows.Media;

namespace ZalnoBex.UI.Framework.UserControls
{
    /// <summary>
    /// Passed to a colour chooser's Command: the chooser and the colour picked.
    /// </summary>
    public class ColorChooserEventArgs : EventArgs
    {
        public object Source { get; }
        public Color Color { get; }

        public ColorChooserEventArgs(object source, Color color)
        {
            Source = source;
            Color = color;
        }
    }

    /// <summary>
    /// Passed to a multi-colour chooser's Command: which of its colours (Index) was picked.
    /// </summary>
    public class MultiColorChooserEventArgs : ColorChooserEventArgs
    {
        public int Index { get; }

        public MultiColorChooserEventArgs(object source, int index, Color color) : base(source, color)
        {
            Index = index;
        }
    }
}
