using System;

namespace ZalnoBex.UI.Framework.Views
{
    /// <summary>
    /// Defines an application to run on the framework.
    /// </summary>
    public interface IApplication
    {
        /// <summary>
        /// Gets or sets application Id.
        /// </summary>
        /// <value>Application Id.</value>
        string AppId { get; set; }

        /// <summary>
        /// Gets or sets main window title.
        /// </summary>
        /// <value>Application title.</value>
        string AppTitle { get; set; }

        /// <summary>
        /// Gets or sets window mutex.
        /// </summary>
        /// <value>Mutex key.</value>
        string MutexKey { get; set; }

        /// <summary>
        /// Gets or sets window event wait.
        /// </summary>
        /// <value>Event wait key.</value>
        string EventWaitKey { get; set; }

        /// <summary>
        /// Gets or sets Main window creator.
        /// </summary>
        /// <value>Main window crator.</value>
        Func<System.Windows.Window> MainWindowCreator { get; set; }
    }

    /// <summary>
    /// Defines a main window for the application.
    /// </summary>
    public interface IMainWindow
    {
        /// <summary>
        /// Brings instance to front.
        /// </summary>
        void BringToForeground();
    }
}
