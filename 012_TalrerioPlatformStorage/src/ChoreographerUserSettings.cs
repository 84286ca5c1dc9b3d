/*
 * Reads and writes the choreographer window size and color list in the shared
 * UserSettings.UserSettings.Default store. Each Update method sets one value and saves the whole
 * store at once. Colors are kept in the store as strings and converted on each read and write.
 * Change events from the shared store are raised again by this object, so listeners can subscribe
 * here instead of on the store.
 */
using Talrerio.Platform.Storage.UserSettings;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Media;

namespace Talrerio.Platform.Storage
{
    public class ChoreographerUserSettings : IChoreographerUserSettings
    {
        public string UserId { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        public ChoreographerUserSettings()
        {
            // Every instance subscribes to the same shared store, so every instance relays the
            // same change events.
            UserSettings.UserSettings.Default.PropertyChanged += OnPropertyChanged;
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The sender is passed through unchanged, so listeners see the shared settings object
            // as sender, not this wrapper.
            PropertyChanged?.Invoke(sender, e);
        }

        public double GetWindowHeight()
        {
            return UserSettings.UserSettings.Default.ChoreographerWindowHeight;
        }

        public void UpdateWindowHeight(double height)
        {
            UserSettings.UserSettings.Default.ChoreographerWindowHeight = height;
            UserSettings.UserSettings.Default.Save();
        }

        public double GetWindowWidth()
        {
            return UserSettings.UserSettings.Default.ChoreographerWindowWidth;
        }

        public void UpdateWindowWidth(double width)
        {
            UserSettings.UserSettings.Default.ChoreographerWindowWidth = width;
            UserSettings.UserSettings.Default.Save();
        }

        public void Save()
        {
            UserSettings.UserSettings.Default.Save();
        }

        public void Reset()
        {
            UserSettings.UserSettings.Default.Reset();
        }

        public List<Color> GetColorList()
        {
            return ConvertStringToColor(UserSettings.UserSettings.Default.ChoreographerColorList);
        }
        public void UpdateColorList(List<Color> listColor)
        {
            // The list is converted first, then the store is saved, so an empty list is saved as
            // an empty string list.
            UserSettings.UserSettings.Default.ChoreographerColorList = ConvertColorToString(listColor);
            UserSettings.UserSettings.Default.Save();
        }

        private List<Color> ConvertStringToColor(List<string> strColorList)
        {
            List<Color> listColor = new List<Color>();
            foreach (string color in strColorList)
            {
                // WPF ColorConverter throws on text it cannot parse, so one bad stored entry fails
                // the whole read; a Color written as "#FFFF0000" comes back as the same opaque
                // red.
                listColor.Add((Color)ColorConverter.ConvertFromString(color));
            }

            return listColor;
        }

        private List<string> ConvertColorToString(List<Color> colorList)
        {
            List<string> strListColor = new List<string>();
            foreach (Color color in colorList)
            {
                // Color.ToString gives "#AARRGGBB" text, which ConvertStringToColor can read back.
                strListColor.Add(color.ToString());
            }

            return strListColor;
        }
    }
}
