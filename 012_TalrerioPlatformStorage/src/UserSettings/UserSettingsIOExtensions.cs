/*
 * Extension methods that hand each call to UserSettings.Default, keying every value by product id
 * and, for the add-feature button, also by feature id. Getters only read; setters write first and
 * call Save before returning, so callers need no separate save step.
 */
namespace Talrerio.Platform.Storage.UserSettings
{
    /// <summary>
    /// Feature plug-in settings reached through IUserSettingsIO. Like SettingsBasedOnUserConfig they
    /// read and write the shared UserSettings.Default store, and every update saves at once.
    /// </summary>
    public static class UserSettingsIOExtensions
    {
        public static bool GetEditButtonState(this IUserSettingsIO settingsIO, string productId)
        {
            return UserSettings.Default.GetEditButtonState(productId);
        }

        /// <summary>
        /// The state is kept per product and feature pair, so one feature id under two products
        /// gives two separate values.
        /// </summary>
        public static bool GetEnabledButton_AvailableFeatureToAdd(this IUserSettingsIO settingsIO, string productId, string featureId)
        {
            return UserSettings.Default.GetEnabledButton_AvailableFeatureToAdd(productId, featureId);
        }

        public static void SetEnabledButton_AvailableFeatureToAdd(this IUserSettingsIO settingsIO, string productId, string featureId, bool value)
        {
            UserSettings.Default.SetEnabledButton_AvailableFeatureToAdd(productId, featureId, value);
            // Save runs after the write so the saved state includes this change; swapping the two
            // calls would save the old value.
            UserSettings.Default.Save();
        }

        public static bool GetFirstPopNoiseCleanin(this IUserSettingsIO settingsIO, string productId)
        {
            return UserSettings.Default.GetFirstPopNoiseCleanin(productId);
        }

        /// <summary>
        /// Unlike the other setters this one takes no value; what gets stored is decided inside
        /// UserSettings.Default.SetFirstPopNoiseCleanin.
        /// </summary>
        public static void SetFirstPopNoiseCleanin(this IUserSettingsIO settingsIO, string productId)
        {
            UserSettings.Default.SetFirstPopNoiseCleanin(productId);
            UserSettings.Default.Save();
        }

        public static bool GetLastCommsKitEnabled(this IUserSettingsIO settingsIO, string productId)
        {
            return UserSettings.Default.GetLastCommsKitEnabled(productId);
        }

        public static void SetLastCommsKitEnabled(this IUserSettingsIO settingsIO, string productId, bool value)
        {
            UserSettings.Default.SetLastCommsKitEnabled(productId, value);
            UserSettings.Default.Save();
        }

        public static bool GetLastCommsKitIsAdvanced(this IUserSettingsIO settingsIO, string productId)
        {
            return UserSettings.Default.GetLastCommsKitIsAdvanced(productId);
        }

        /// <summary>
        /// Enabled state and advanced mode are separate settings, each saved on its own write, so
        /// setting both triggers two saves.
        /// </summary>
        public static void SetLastCommsKitIsAdvanced(this IUserSettingsIO settingsIO, string productId, bool value)
        {
            UserSettings.Default.SetLastCommsKitIsAdvanced(productId, value);
            UserSettings.Default.Save();
        }
    }
}
