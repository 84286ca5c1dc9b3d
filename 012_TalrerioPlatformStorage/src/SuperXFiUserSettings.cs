/*
 * Reads and writes three stored SXFI strings in the shared UserSettings.UserSettings.Default
 * store: the master RRID, the HP id and the token. Each Update method sets its value and saves the
 * whole store at once. Change events from the store are raised again with the store itself as
 * sender.
 */
using Talrerio.Platform.Storage.UserSettings;
using System.ComponentModel;

namespace Talrerio.Platform.Storage
{
    public class SuperXFiUserSettings : ISuperXFiUserSettings
    {
        public string UserId { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        public SuperXFiUserSettings()
        {
            // This is the same store object that ChoreographerUserSettings uses, so its change
            // events reach listeners of both classes.
            UserSettings.UserSettings.Default.PropertyChanged += OnPropertyChanged;
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            PropertyChanged?.Invoke(sender, e);
        }

        public string GetMasterRRID()
        {
            return UserSettings.UserSettings.Default.SXFIStoredRRID;
        }

        public void UpdateMasterRRID(string storedMasterRRID)
        {
            UserSettings.UserSettings.Default.SXFIStoredRRID = storedMasterRRID;
            UserSettings.UserSettings.Default.Save();
        }

        public void Save()
        {
            UserSettings.UserSettings.Default.Save();
        }

        public void Reset()
        {
            // Reset is called on the shared store, not only on the three values handled here.
            UserSettings.UserSettings.Default.Reset();
        }

        public string GetHPComp()
        {
            return UserSettings.UserSettings.Default.SXFIStoredHPID;
        }

        public void UpdateHPComp(string hpid)
        {
            UserSettings.UserSettings.Default.SXFIStoredHPID = hpid;
            UserSettings.UserSettings.Default.Save();
        }

        public string GetSXFiToken()
        {
            return UserSettings.UserSettings.Default.SXFiToken;
        }

        public void UpdateSXFiToken(string sxfiToken)
        {
            // The token is saved in the same store, and in the same way, as the other two values.
            UserSettings.UserSettings.Default.SXFiToken = sxfiToken;
            UserSettings.UserSettings.Default.Save();
        }
    }
}
