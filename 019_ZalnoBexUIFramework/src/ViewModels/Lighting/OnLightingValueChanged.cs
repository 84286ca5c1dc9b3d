/*
 * Callback type with one untyped object argument, which each handler must cast itself.
 */
namespace ZalnoBex.UI.Framework.ViewModels.Lighting
{
    public delegate void OnLightingValueChanged(object args);
}
