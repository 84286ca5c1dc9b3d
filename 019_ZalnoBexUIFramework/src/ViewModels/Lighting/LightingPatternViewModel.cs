/*
 * Pairs a lighting pattern type with its title resource key and a global-pattern flag for pattern
 * choices.
 */
using Talrerio.Platform.Lighting;
using ZalnoBex.UI.Framework.Utils;
using System;

namespace ZalnoBex.UI.Framework.ViewModels.Lighting
{
    public class LightingPatternViewModel
    {
        public Pattern.Type Type { get; set; }
        public string TitleResId { get; set; }

        public bool GlobalPattern { get; set; } = false;
    }
}
