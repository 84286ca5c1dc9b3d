/*
 * Contract for an app whose skin can change at run time, holding its skin list and a skin-changed
 * event.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;

namespace ZalnoBex.UI.Framework.Resources
{
    public interface ISkinnedApp
    {
        void ChangeSkin(Skin newSkin);
        List<Skin> Skins { get; set; }
        event EventHandler SkinChangedEvent;
    }


    /// <summary>
    /// Note: cannot change the order.
    /// </summary>
    public enum Skin
    {
        Dark = 0,
        Light,
        DarkBlue,
        LightBlue
    }
}
