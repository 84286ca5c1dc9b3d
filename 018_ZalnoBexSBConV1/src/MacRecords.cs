/*
 * Holds a name and a path for one record as a bindable item. Each setter stores the value and
 * raises PropertyChanged with the property's name, so a bound row refreshes when either changes.
 */
using Talrerio.Platform.Profiles;
using System.ComponentModel;
using System.Windows.Media.Animation;

namespace ZalnoBex.SBConV1
{
    public class MacRecords : INotifyPropertyChanged
    {
        private string _recName;
		private string _recPath;
		
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the event only when a handler is attached; the name passed must match the
        /// property name exactly for bindings to pick it up.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Assigns through the setters, so each raises PropertyChanged, though nothing can be
        /// subscribed yet during construction.
        /// </summary>
        public MacRecords(string aName, string aPath)
        {
			this.recName = aName;
			this.recPath = aPath;
        }

        public string recName
        {
            get
            {
                return this._recName;
            }
            set
            {
                this._recName = value;
                this.OnPropertyChanged("recName");
            }
        }

        public string recPath
        {
            get
            {
                return this._recPath;
            }
            set
            {
                this._recPath = value;
                this.OnPropertyChanged("recPath");
            }
        }
    }
}
