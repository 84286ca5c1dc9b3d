namespace Talrerio.App.UI.Framework.ViewModels
{
    /// <summary>
    /// A feature page of its own, whose edit and add buttons can be switched off.
    /// </summary>
    public class SubPageViewModel : BaseViewModel
    {
        public SubPageViewModel(string resourcePath, string id) : base(resourcePath, id)
        {
        }

        private bool _IsEnabledEdit;
        public bool IsEnabledEdit
        {
            get => _IsEnabledEdit;
            set { if (_IsEnabledEdit != value) { _IsEnabledEdit = value; RaisePropertyChanged(() => IsEnabledEdit); } }
        }

        private bool _IsEnabledAdd;
        public bool IsEnabledAdd
        {
            get => _IsEnabledAdd;
            set { if (_IsEnabledAdd != value) { _IsEnabledAdd = value; RaisePropertyChanged(() => IsEnabledAdd); } }
        }
    }
}
