using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace Fentetia.Pcee.Common
{
    /// <summary>
    /// The listed profiles and the engine's active one. PropertyChanged tells of a changed list (Count),
    /// active profile or active profile name.
    /// </summary>
    public class ProfileCollection : INotifyPropertyChanged
    {
        private readonly IFentetiaGateway gateway;
        private string activeProfileName;

        public ProfileCollection(IFentetiaGateway gateway)
        {
            this.gateway = gateway;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ObservableCollection<ProfileInfo> Items { get; } = new ObservableCollection<ProfileInfo>();

        public int Count
        {
            get { return Items.Count; }
        }

        public IEnumerable<ProfileInfo> CustomProfiles
        {
            get { return Items.Where(p => FentetiaViewModel.IsCustomProfile(p.Id)); }
        }

        /// <summary>Gets or sets the engine's active profile; setting it selects the profile in the engine.</summary>
        public int ActiveProfile
        {
            get { return gateway.ActiveProfile; }
            set
            {
                gateway.ActiveProfile = value;
                activeProfileName = null;
                OnPropertyChanged(nameof(ActiveProfile));
                OnPropertyChanged(nameof(ActiveProfileName));
            }
        }

        /// <summary>Gets or sets the shown name of the active profile; by default its listed name.</summary>
        public string ActiveProfileName
        {
            get { return activeProfileName ?? Items.Where(p => p.Id == ActiveProfile).Select(p => p.Name).FirstOrDefault(); }
            set
            {
                // Raised only on a change, so a handler setting the name again ends the round.
                if (value == ActiveProfileName)
                    return;
                activeProfileName = value;
                OnPropertyChanged(nameof(ActiveProfileName));
            }
        }

        public void Add(ProfileInfo profile)
        {
            Items.Add(profile);
            OnPropertyChanged(nameof(Count));
        }

        public void Remove(int id)
        {
            Items.Remove(Items.First(p => p.Id == id));
            OnPropertyChanged(nameof(Count));
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
