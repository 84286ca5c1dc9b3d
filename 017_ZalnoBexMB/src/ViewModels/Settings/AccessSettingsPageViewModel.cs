/*
 * Exposes two access switches, hotkey and voice, as bindable properties for a settings page. Each
 * setter passes the new value to the matching singleton input service and saves it in the user
 * settings store, then raises change notification. On construction, and whenever a
 * RefreshOptionPageEvent arrives, the stored values are read again and applied to the services
 * directly, without going through the setters, so nothing is written back to storage.
 */
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Input.Service;
using Talrerio.Platform.Input.SpeechRecognition.Service;
using Talrerio.Platform.Storage;
using ZalnoBex.UI.Framework.Events;
using ZalnoBex.UI.Framework.ViewModels;
using GalaSoft.MvvmLight;

namespace ZalnoBex.MB.ViewModels.Settings
{
    public class AccessSettingsPageViewModel : ProductPageViewModel
    {
        bool isHotKeyEnabled;
        public bool IsHotKeyEnabled
        {
            get { return isHotKeyEnabled; }
            set
            {
                // The equality guard stops a repeated assignment from saving the same value again
                // and from raising a second notification.
                if (value != isHotKeyEnabled)
                {
                    isHotKeyEnabled = value;
                    HotKeyService.Instance.IsEnabled = isHotKeyEnabled;
                    UserManager.Instance.UserSettingsIO.UpdateHotkeyAccessState(isHotKeyEnabled);
                    RaisePropertyChanged(() => IsHotKeyEnabled);
                }
            }
        }

        bool isVoiceEnabled;
        public bool IsVoiceEnabled
        {
            get { return isVoiceEnabled; }
            set
            {
                if (value != isVoiceEnabled)
                {
                    isVoiceEnabled = value;
                    SpeechRecognitionService.Instance.IsEnabled = isVoiceEnabled;
                    UserManager.Instance.UserSettingsIO.UpdateVoiceAccessState(isVoiceEnabled);
                    RaisePropertyChanged(() => IsVoiceEnabled);
                }
            }
        }

        public AccessSettingsPageViewModel(Device device)
            : base(device)
        {
            // Loads the saved state into the backing fields before any binding can call the
            // setters, so the page starts from storage.
            GetAccessSettings();
            SimpleEventDispatcher.Handler += HandleSimpleEvent;
        }

        private void GetAccessSettings()
        {
            // Writes the backing fields directly, so the setters' save calls are skipped; the
            // services still have to be updated explicitly here.
            isVoiceEnabled = UserManager.Instance.UserSettingsIO.GetVoiceAccessState();
            SpeechRecognitionService.Instance.IsEnabled = isVoiceEnabled;
            isHotKeyEnabled = UserManager.Instance.UserSettingsIO.GetHotkeyAccessState();
            HotKeyService.Instance.IsEnabled = isHotKeyEnabled;
        }

        void HandleSimpleEvent(SimpleEventType simpleEventType, object parameters)
        {
            if (simpleEventType == SimpleEventType.RefreshOptionPageEvent)
            {
                GetAccessSettings();
                // Both notifications are raised here because GetAccessSettings changes the fields
                // without going through the setters.
                RaisePropertyChanged(() => IsVoiceEnabled);
                RaisePropertyChanged(() => IsHotKeyEnabled);
            }
        }
    }
}
