/*
 * Carries a lighting direction type together with the resource key used for its displayed title.
 */
using Talrerio.Platform.Lighting;
using ZalnoBex.UI.Framework.Utils;
using System;
using System.Windows;

namespace ZalnoBex.UI.Framework.ViewModels.Lighting
{
    public class LightingDirectionViewModel 
    {
        public Direction.Type DType { get; set; }
        public string TitleResId { get; set; }
    }
}
