/*
 * Three positions. Middle is 0, so an unset value reads as Middle.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZalnoBex.UI.Framework.UserControls
{
    public enum ThreeMode
    {
        Middle = 0,
        Right,
        Left
    }
}
