/*
 * Wraps one settings object of type T as a profile. FromJson loads the profile from a JSON file,
 * records its path and has the settings build their feature list for the device. SetDevice, Commit
 * and Retrieve each pass straight on to Settings. Listen hooks or unhooks OnSettingsChanged, which
 * raises each settings change again as ProfileFeatureChangedHandler.
 */
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Storage;

namespace Talrerio.Platform.Profiles
{
    /// <summary>
    /// A profile file holding one T, which reads and writes the device.
    /// </summary>
    public class CustomProfile<T> : BaseProfile where T : IProfileSettings, new()
    {
        public override event ProfileChangedDelegate ProfileFeatureChangedHandler;

        public T Settings { get; set; } = new T();

        public static CustomProfile<T> FromJson(Device device, string filePath)
        {
            var profile = new ConfigIO(filePath).Load<CustomProfile<T>>();
            // A load that yields null is returned as null, with no path or feature list set.
            if (profile != null)
            {
                profile.FilePath = filePath;
                profile.Settings.BuildFeatureList(device);
            }
            return profile;
        }

        public override void SetDevice(Device device)
        {
            base.SetDevice(device);
            Settings.SetDevice(device);
        }

        public override void Listen(bool bListen)
        {
            // Returning early when the flag is unchanged keeps the handler from being added twice,
            // or removed when it was never added.
            if (bListen == isListening)
            {
                return;
            }
            isListening = bListen;
            if (bListen)
            {
                Settings.ProfileSettingsChangedHandler += OnSettingsChanged;
            }
            else
            {
                Settings.ProfileSettingsChangedHandler -= OnSettingsChanged;
            }
            Settings.Listen(bListen);
        }

        public override void Commit()
        {
            Settings.Commit();
        }

        public override void Retrieve()
        {
            Settings.Retrieve();
        }

        private void OnSettingsChanged()
        {
            ProfileFeatureChangedHandler?.Invoke();
        }
    }
}
