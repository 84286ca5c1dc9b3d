/*
 * Holds an LED zone's name and type and raises PropertyChanged, naming the property, each time
 * either is set, even when the new value equals the old one.
 */
using System.ComponentModel;



namespace ZalnoBex.SBConV1
{
    public class LEDZones : INotifyPropertyChanged
    {
        private string _zoneName;
        private LEDZonesType _zoneType;
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {          
            // PropertyChanged is null when nothing has subscribed, so raising is skipped.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

       public LEDZones(string aZoneName, LEDZonesType aZoneType)
       {
           // Assigning through the properties raises PropertyChanged, but no handler can be
           // attached during construction, so nothing is notified.
           zoneName = aZoneName;
           zoneType = aZoneType;
       }
        public string zoneName
       {
       get {
          return _zoneName;
         }
        set {
             _zoneName = value;
             OnPropertyChanged("zoneName");
            }
      }

      public LEDZonesType zoneType
      {
       get {
          return _zoneType;
         }
        set {
             _zoneType = value;
             OnPropertyChanged("zoneType");
            }
       }
    }
}
