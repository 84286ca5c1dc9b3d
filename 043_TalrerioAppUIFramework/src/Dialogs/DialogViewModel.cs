using System;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace Talrerio.App.UI.Framework.Dialogs
{
    /// <summary>
    /// Content of a DialogWindow. ResourcePath names the resource dictionary with its view; Close
    /// ends the dialog with a result.
    /// </summary>
    public class DialogViewModel : ViewModelBase
    {
        public DialogViewModel(string resourcePath)
        {
            ResourcePath = resourcePath;
            ConfirmCommand = new RelayCommand(() => Close(true));
            CancelCommand = new RelayCommand(() => Close(false));
        }

        public string ResourcePath { get; }

        public RelayCommand ConfirmCommand { get; }

        public RelayCommand CancelCommand { get; }

        public event Action<bool?> CloseRequested;

        private string _Title;
        public string Title
        {
            get => _Title;
            set { if (_Title != value) { _Title = value; RaisePropertyChanged(() => Title); } }
        }

        public void Close(bool? result)
        {
            CloseRequested?.Invoke(result);
        }
    }

    /// <summary>
    /// A message with a confirm button (labelled ConfirmCommandText) and a cancel button.
    /// </summary>
    public class SimpleMessageDialogViewModel : DialogViewModel
    {
        public SimpleMessageDialogViewModel() : this("/Talrerio.App.UI.Framework;component/Dialogs/SimpleMessageDialogResources.xaml")
        {
        }

        protected SimpleMessageDialogViewModel(string resourcePath) : base(resourcePath)
        {
        }

        private string _Message;
        public string Message
        {
            get => _Message;
            set { if (_Message != value) { _Message = value; RaisePropertyChanged(() => Message); } }
        }

        private string _ConfirmCommandText;
        public string ConfirmCommandText
        {
            get => _ConfirmCommandText;
            set { if (_ConfirmCommandText != value) { _ConfirmCommandText = value; RaisePropertyChanged(() => ConfirmCommandText); } }
        }
    }

    /// <summary>
    /// A message that may hold links, with an OK button.
    /// </summary>
    public class HyperlinkTextBlockDialogViewModel : SimpleMessageDialogViewModel
    {
        public HyperlinkTextBlockDialogViewModel(string resourcePath) : base(resourcePath)
        {
        }
    }

    /// <summary>
    /// A message shown while work runs; DialogWindow.ShowDialogWithResultAsync closes it.
    /// </summary>
    public class ProgressDialogViewModel : SimpleMessageDialogViewModel
    {
        public ProgressDialogViewModel(string message = null) : base("/Talrerio.App.UI.Framework;component/Dialogs/ProgressDialogResources.xaml")
        {
            Message = message;
        }
    }
}
