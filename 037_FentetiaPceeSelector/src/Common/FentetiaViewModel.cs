using System.ComponentModel;
using System.Linq;

namespace Fentetia.Pcee.Common
{
    /// <summary>
    /// Lists the engine's profiles through the gateway: the built-in ones once, the custom ones through
    /// RefreshProfiles, on start, whenever the engine reports changes and whenever the selector opens.
    /// </summary>
    public abstract class FentetiaViewModel : INotifyPropertyChanged
    {
        private bool isSelectorOpened;

        protected FentetiaViewModel(IFentetiaGateway gateway)
        {
            Gateway = gateway;
            Profiles = new ProfileCollection(gateway);
            foreach (var profile in gateway.GetProfiles().Where(x => !IsCustomProfile(x.Id)))
                Profiles.Add(new ProfileInfo(profile.Id) { Name = profile.Name });
            RefreshProfiles();
            gateway.CustomProfilesChanged += (s, e) => RefreshProfiles();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public IFentetiaGateway Gateway { get; private set; }

        public ProfileCollection Profiles { get; private set; }

        /// <summary>Gets the spectrum sampling period in milliseconds.</summary>
        public int VisualizationSamplingPeriod
        {
            get { return 50; }
        }

        public bool IsSelectorOpened
        {
            get { return isSelectorOpened; }
            set
            {
                if (value)
                    RefreshProfiles();
                isSelectorOpened = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsSelectorOpened)));
            }
        }

        /// <summary>Custom profiles are those from Custom 1 on.</summary>
        public static bool IsCustomProfile(int id)
        {
            return id >= (int)Interop.Profiles.UDCustom1;
        }

        public float[] GetVisualizationData()
        {
            return Gateway.GetVisualizationData();
        }

        protected abstract void RefreshProfiles();
    }
}
