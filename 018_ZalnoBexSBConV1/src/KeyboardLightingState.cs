// Lighting state shared by the keyboard lighting page's device-model methods: the current device,
// key zone and its effect mode (Global), list selections (Singleton) and the LED profile rows (Tasks).
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Models.Lighting;

namespace ZalnoBex.SBConV1
{
    public class Global
    {
        /// <summary>Bits of Device.Data.ConnectionInfo.</summary>
        public enum ConnectionType : uint { STORAGE = 1 }

        public static Global Instance { get; } = new Global();

        public Device CurrentDevice;
        public Keyzone CurrentKeyzone;
        public uint Mode;
        public KeyboardManager KbdManager;
        /// <summary>Set, the keyboard lighting page is built with its profile list only.</summary>
        public bool isfalse;
    }

    public static class Singleton
    {
        public static string SwitchValueColor;
        public static int SelectedIndexvalue;

        public static uint SourceA
        {
            get { return KeyboardLightingMenuPage.SourceA; }
            set { KeyboardLightingMenuPage.SourceA = value; }
        }
    }

    /// <summary>LED profile rows; AddLedProfiles appends them to a profile list box's rows.</summary>
    public class Tasks
    {
        public List<Task> LedProfiles = new List<Task>();

        public void AddLedProfiles(ObservableCollection<Task> tasks)
        {
            foreach (Task row in LedProfiles)
                tasks.Add(row);
        }
    }
}
