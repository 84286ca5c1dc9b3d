namespace Talrerio.App.UI.Framework.ViewModels
{
    /// <summary>
    /// How a page view is shown when it loads or unloads.
    /// </summary>
    public enum ViewModelMode
    {
        Normal,
        Edit
    }
}
