using System;
using System.Threading.Tasks;
using System.Windows;

namespace Talrerio.App.UI.Framework.Dialogs
{
    /// <summary>
    /// Modal window showing a DialogViewModel through the data templates in its resource
    /// dictionary (or in resourcePath when one is given).
    /// </summary>
    public class DialogWindow : Window
    {
        public DialogWindow(DialogViewModel viewModel, string resourcePath = null)
        {
            var source = string.IsNullOrEmpty(resourcePath) ? viewModel.ResourcePath : resourcePath;
            if (!string.IsNullOrEmpty(source))
                Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri(source, UriKind.RelativeOrAbsolute) });
            DataContext = viewModel;
            Content = viewModel;
            Title = viewModel.Title;
            SizeToContent = SizeToContent.Height;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            var mainWindow = Application.Current?.MainWindow;
            if (mainWindow != null && mainWindow != this && mainWindow.IsLoaded)
                Owner = mainWindow;
            viewModel.CloseRequested += result => Dispatcher.Invoke(() => { DialogResult = result; });
        }

        /// <summary>
        /// Shows the dialog until the task ends and returns the task's result.
        /// </summary>
        public async Task<bool> ShowDialogWithResultAsync(Task<bool> task)
        {
            var closing = task.ContinueWith(t => Dispatcher.Invoke(Close));
            ShowDialog();
            await closing;
            return await task;
        }
    }
}
