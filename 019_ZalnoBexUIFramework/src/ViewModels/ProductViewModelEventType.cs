/*
 * Window events are numbered 0–3, DEVICE_DISABLED is 20 and GENERAL is 100.
 */
namespace ZalnoBex.UI.Framework.ViewModels
{
    public enum ProductViewModelEventType
    {
        WINDOW_RESIZE,
        WINDOW_MAXIMIZE,
        WINDOW_MINIMIZE,
        WINDOW_CLOSE,
        DEVICE_DISABLED = 20,
        GENERAL = 100
    }
}
