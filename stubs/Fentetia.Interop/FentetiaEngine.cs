// Stand-in for the Fentetia audio engine's interface (the installed engine is not rebuilt here): it keeps the
// profiles, active profile, master enables, engine version (2.0 and Home Theater at start) and demo mode set on it
// (its spectrum stays silent), shared by every instance in the process as the one engine of the machine would be.
using System;
using System.Linq;

namespace Fentetia.Interop
{
    [Flags]
    public enum MasterEnables { MeNone = 0, MeHomeTheater = 1, MeHeadphone = 2, MeHeadphone2Channel = 4, MeVersionJoin = 8 }

    public enum Profiles { UDMovie, UDMusic, UDGame, UDVoice, UDCustom1, UDCustom2 }

    public class ProfileInfo
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    public class FentetiaEngine : IDisposable
    {
        private static readonly object Sync = new object();
        private static readonly string[] Names = { "Movie", "Music", "Game", "Voice", "Custom 1", "Custom 2" };
        private static int activeProfile;
        private static bool demoMode;
        private static MasterEnables masterEnables = MasterEnables.MeHomeTheater;
        private static Version version = new Version(2, 0);
        private static readonly float[] spectrum = new float[16];

        /// <summary>Raised when a profile is renamed (by the profile editor).</summary>
        public static event EventHandler ProfilesChanged;

        public Version Version { get { lock (Sync) return version; } set { lock (Sync) version = value; } }

        public int ActiveProfile
        {
            get { lock (Sync) return activeProfile; }
            set
            {
                if (value < 0 || value >= Names.Length) throw new ArgumentOutOfRangeException(nameof(value));
                lock (Sync) activeProfile = value;
            }
        }

        public bool DemoMode { get { lock (Sync) return demoMode; } set { lock (Sync) demoMode = value; } }

        public MasterEnables MasterEnables { get { lock (Sync) return masterEnables; } set { lock (Sync) masterEnables = value; } }

        public ProfileInfo[] GetProfiles()
        {
            lock (Sync) return Names.Select((n, i) => new ProfileInfo { Id = i, Name = n }).ToArray();
        }

        public void SetProfileName(int id, string name)
        {
            lock (Sync) Names[id] = name;
            ProfilesChanged?.Invoke(null, EventArgs.Empty);
        }

        public float[] GetSpectrum() { lock (Sync) return (float[])spectrum.Clone(); }

        public void Dispose() { }
    }
}
