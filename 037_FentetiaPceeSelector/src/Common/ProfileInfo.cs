using System.ComponentModel;

namespace Fentetia.Pcee.Common
{
    /// <summary>
    /// A profile as the selector lists it.
    /// </summary>
    public class ProfileInfo : INotifyPropertyChanged
    {
        private string name;

        public ProfileInfo(int id)
        {
            Id = id;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public int Id { get; private set; }

        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Name)));
            }
        }
    }
}
