using System;

namespace Fentetia.Pcee.Common
{
    /// <summary>
    /// The selector popup, as the view model sees it.
    /// </summary>
    public interface ISelectorView
    {
        void Show();

        event EventHandler Closed;
    }
}
