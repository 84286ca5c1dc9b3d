/*
 * Declares a per-user settings contract for window height, window width and a colour list. Each
 * value has a Get and an Update method, and Save, Reset and a PropertyChanged event sit alongside.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Media;

namespace Talrerio.Platform.Storage
{
    public interface IChoreographerUserSettings
    {
        string UserId { get; set; }

        event PropertyChangedEventHandler PropertyChanged;

        double GetWindowHeight();

        void UpdateWindowHeight(double height);

        double GetWindowWidth();

        void UpdateWindowWidth(double width);

        List<Color> GetColorList();

        void UpdateColorList(List<Color> listColor);

        void Save();

        void Reset();
    }
}
