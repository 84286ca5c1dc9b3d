/*
 * Holds two switches, hotkey access and voice access. Changing either one pushes the value to its
 * running service, saves it in user settings, and notifies bindings. The constructor loads both
 * saved states and applies them to the services. It reloads them when the run-at-startup default
 * event fires; the factory reset in SettingsDevicePageViewModel sends that event after resetting
 * user settings.
 */
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Input.SpeechRecognition.Service;
using Talrerio.Platform.Input.Service;
using Talrerio.Platform.Storage;
using ZalnoBex.UI.Framework.Events;
using ZalnoBex.UI.Framework.ViewModels;
using Talrerio.Platform.Analytics;

namespace Talrerio.SXFiConnect.SX.ViewModels.Settings
{
    public class AccessSettingsPageViewModel : ProductPageViewModel
    {
        private bool isHotKeyEnabled;
        private bool isVoiceEnabled;

        public bool IsHotKeyEnabled
        {
            get => isHotKeyEnabled;
            set
            {
                // Setting the current value again does nothing, so it causes no service call, no
                // save and no notification.
                if (value != isHotKeyEnabled)
                {                    
                    isHotKeyEnabled = value;
                    HotKeyService.Instance.IsEnabled = isHotKeyEnabled;
                    UserManager.Instance.UserSettingsIO.UpdateHotkeyAccessState(isHotKeyEnabled);
                    RaisePropertyChanged(() => IsHotKeyEnabled);
                }
            }
        }

        public bool IsVoiceEnabled
        {
            get => isVoiceEnabled;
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

        public AccessSettingsPageViewModel(Device device) : base(device)
        {
            GetAccessSettings();
            SimpleEventDispatcher.Handler += HandleSimpleEvent;                     
        }

        /// <summary>
        /// Writes the backing fields directly instead of using the setters, so loading never
        /// re-saves settings. Bindings are notified separately by the event handler.
        /// </summary>
        private void GetAccessSettings()
        {
            isVoiceEnabled = UserManager.Instance.UserSettingsIO.GetVoiceAccessState();
            SpeechRecognitionService.Instance.IsEnabled = isVoiceEnabled;
            isHotKeyEnabled = UserManager.Instance.UserSettingsIO.GetHotkeyAccessState();
            HotKeyService.Instance.IsEnabled = isHotKeyEnabled;
        }

        void HandleSimpleEvent(SimpleEventType simpleEventType, object parameters)
        {
            // Only the reset event is acted on; all other simple events are ignored.
            if (simpleEventType == SimpleEventType.RunAtSystemStartUpSetToDefaultEvent)
            {
                GetAccessSettings();
                RaisePropertyChanged(() => IsVoiceEnabled);
                RaisePropertyChanged(() => IsHotKeyEnabled);
            }            
        }
   }
}
