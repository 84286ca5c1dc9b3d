using GalaSoft.MvvmLight;
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Talrerio.Platform.Profiles;

namespace ZalnoBex.UI.Framework.ViewModels
{
    /// <summary>
    /// One row of the app detect page: a program path, whether it is watched, and the profile
    /// switched to when it is detected. Saved as JSON with the page's list.
    /// </summary>
    public class AppDetectItemViewModel : ViewModelBase
    {
        private string appPath = "";
        private bool enable = true;
        private Profile selectedProfile;

        public string Id { get; set; } = Guid.NewGuid().ToString();

        public string AppPath
        {
            get { return appPath; }
            set { if (appPath != value) { appPath = value; RaisePropertyChanged(() => AppPath); } }
        }

        public bool Enable
        {
            get { return enable; }
            set { if (enable != value) { enable = value; RaisePropertyChanged(() => Enable); } }
        }

        public Profile SelectedProfile
        {
            get { return selectedProfile; }
            set { if (selectedProfile != value) { selectedProfile = value; RaisePropertyChanged(() => SelectedProfile); } }
        }

        [JsonIgnore]
        public ObservableCollection<Profile> Profiles { get; private set; } = new ObservableCollection<Profile>();

        [JsonIgnore]
        public RelayCommand RemoveCommand { get; private set; }

        public AppDetectItemViewRemoveDelegate AppDetectItemViewRemoveEventHandler;

        /// <summary>
        /// Loads the device's profiles and points a saved selection at the matching loaded profile.
        /// </summary>
        public void Init(Talrerio.Platform.Devices.Models.Device device)
        {
            Profiles = new ObservableCollection<Profile>(ProfileManagerPool.Instance.GetProfileManager(device)?.GetProfileList() ?? new System.Collections.Generic.List<Profile>());
            selectedProfile = Profiles.FirstOrDefault(p => p.Id == selectedProfile?.Id) ?? selectedProfile;
            RemoveCommand = new RelayCommand(o => AppDetectItemViewRemoveEventHandler?.Invoke(Id));
        }
    }
}
