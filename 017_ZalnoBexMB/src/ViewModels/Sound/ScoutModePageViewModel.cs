/*
 * Lets the user capture, confirm, save and clear a keyboard shortcut that toggles the device's
 * Scout feature, and holds voice command phrases for turning that feature on and off. Key presses
 * from CollectKeyCommand and SetHotKeyCommand collect in pressedModifiers and pressedKeys. On
 * release they become a pending newHotKeyGesture plus display text in HotKeyStr. UpdateHotKey
 * registers the gesture with HotKeyService and saves it to user settings; it is reached from
 * RegisterHotKey or from a DATA_FLOW_PRODUCT_ON event, and a saved shortcut is also registered at
 * construction. The saved text is both written by ConvertHotKeyGestureToString and parsed by
 * ConvertStringToHotKeyGesture, so the two must stay in step. Endpoint changes rebuild the feature
 * view model on the constructing thread's dispatcher and report whether the page is available.
 */
using Keys = System.Windows.Forms.Keys;
using ShowConfirmDialogArgs = ZalnoBex.UI.Framework.Utils.ShowConfirmDialogArgs;
using ZalnoBex.UI.Framework.ViewModels;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Talrerio.Platform.Devices.Models;
using System.Linq;
using ZalnoBex.MB.Utilities;
using System.Media;
using GalaSoft.MvvmLight.Messaging;
using Talrerio.Platform.Input.SpeechRecognition.Service;
using Talrerio.Platform.Input;
using Talrerio.Platform.Input.Service;
using System.Windows.Threading;
using ZalnoBex.MB.Services;
using ZalnoBex.UI.Framework.Events;
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.Devices.Selections;
using ZalnoBex.MB.ViewModels.Settings;
using Talrerio.Platform.Storage;
using System.Threading.Tasks;
using RelayCommand = GalaSoft.MvvmLight.Command.RelayCommand;

namespace ZalnoBex.MB.ViewModels.Sound
{
    public class ScoutModePageViewModel : ProductPageViewModel
    {
        /// <summary>
        /// On DATA_FLOW_PRODUCT_ON, reloads the saved shortcut and registers it again; other event
        /// types fall through and are ignored.
        /// </summary>
        private void HandleSimpleEvent(SimpleEventType simpleEventType, object parameters)
        {
            switch (simpleEventType)
            {
                case SimpleEventType.DATA_FLOW_PRODUCT_ON:
                    {
                        string hotkeyStr = UserManager.Instance.UserSettingsIO.GetHotkey(device.DeviceName, "ScoutFeatureId");

                        // A string with no tokens, an unparsable last token or no modifier yields
                        // null.
                        HotKeyGesture gesture = ConvertStringToHotKeyGesture(hotkeyStr);

                        // delete if it exists, no hotkey is saved for this device before
                        if (gesture == null)
                        {
                            DeleteHotKey();
                            return;
                        }

                        // Both fields must be set before UpdateHotKey, which registers
                        // newHotKeyGesture and stores hotKeyStr as the current, saved shortcut.
                        newHotKeyGesture = gesture;
                        HotKeyStr = hotkeyStr;
                        UpdateHotKey();
                        break;
                    }
            }
        }

        #region Variables
        /// <summary>
        /// Stays null when the device has no render-side Scout feature; OnHotKeyPressed checks for
        /// that.
        /// </summary>
        private AggregatedFeatureViewModel scoutFeatureViewModel;
        private AccessSettingsPageViewModel accessViewModel;
        /// <summary>
        /// Registered shortcut, or null when none has been applied; KeyUp compares each new capture
        /// against its Gesture.
        /// </summary>
        private HotKey ScoutHotKey;

        // Voice control
        private string scoutModeOnCommandStr;
        private string scoutModeOffCommandStr;
        /// <summary>
        /// hotKeyStr is the shortcut text on screen, which can be an uncommitted capture, while
        /// currentHotKeyStr is the last shortcut actually applied and saved.
        /// </summary>
        private string hotKeyStr;

        private string currentHotKeyStr;

        private const string scoutModeGroupName = "ScoutMode";
        private const string scoutModeOnBindingName = "ScoutModeOn";
        private const string scoutModeOffBindingName = "ScoutModeOff";
        /// <summary>
        /// Device name plus "_ScoutMode", used as this page's key in HotKeyService and in the
        /// speech command dictionary.
        /// </summary>
        private readonly string deviceScoutModeId;

        /// <summary>
        /// Keys held during the current capture, each stored once; modifiers are Shift, Ctrl and
        /// Alt from either side.
        /// </summary>
        List<Key> pressedKeys = new List<Key>();
        List<Key> pressedModifiers = new List<Key>();
        /// <summary>
        /// Pending shortcut from the last capture; Keys.None with ModifierKeys.None means nothing
        /// is pending.
        /// </summary>
        private HotKeyGesture newHotKeyGesture = new HotKeyGesture(Keys.None, ModifierKeys.None);
        /// <summary>
        /// Separator used both to build and to parse the saved shortcut text.
        /// </summary>
        string ConjStr = " + ";
        /// <summary>
        /// Taken when the view model is constructed, so later callbacks arriving on other threads
        /// can be run on the creating thread.
        /// </summary>
        protected readonly Dispatcher mainThreadDispatcher = Dispatcher.CurrentDispatcher;

        #endregion

        public AggregatedFeatureViewModel ScoutFeatureViewModel
        {
            get { return scoutFeatureViewModel; }
        }

        public AccessSettingsPageViewModel AccessViewModel
        {
            get { return accessViewModel; }
        }

        public RelayCommand<KeyEventArgs> CollectKeyCommand { get; set; }

        public RelayCommand<KeyEventArgs> SetHotKeyCommand { get; set; }
        public RelayCommand RegisterHotKeyCommand { get; set; }
        public RelayCommand ToggleFeatureCommand { get; set; }
        public RelayCommand<MouseButtonEventArgs> FocusGridCommand { get; set; }
        public RelayCommand ClearHotKeyCommand { get; set; }
        public RelayCommand EnableScoutModeCommand { get; set; }
        public RelayCommand DisableScoutModeCommand { get; set; }

        #region Voice Control
        public string ScoutModeOnCommandStr
        {
            get { return scoutModeOnCommandStr; }
            // On change, pushes the phrase to the speech service under deviceScoutModeId and saves
            // it under the ScoutMode group; assigning the same value does nothing.
            set
            {
                if (scoutModeOnCommandStr != value)
                {
                    scoutModeOnCommandStr = value;
                    SpeechRecognitionService.Instance.UpdateVoiceCommand(deviceScoutModeId, scoutModeOnBindingName, value);
                    UserManager.Instance.UserSettingsIO.UpdateVoiceCommand(device.DeviceName, scoutModeGroupName, scoutModeOnBindingName, value);
                    RaisePropertyChanged(() => ScoutModeOnCommandStr);
                }
            }
        }

        public string ScoutModeOffCommandStr
        {
            get { return scoutModeOffCommandStr; }
            set
            {
                if (scoutModeOffCommandStr != value)
                {
                    scoutModeOffCommandStr = value;
                    SpeechRecognitionService.Instance.UpdateVoiceCommand(deviceScoutModeId, scoutModeOffBindingName, value);
                    UserManager.Instance.UserSettingsIO.UpdateVoiceCommand(device.DeviceName, scoutModeGroupName, scoutModeOffBindingName, value);
                    RaisePropertyChanged(() => ScoutModeOffCommandStr);
                }
            }
        }

        public string NewOnCommandStr
        {
            get
            { return newOnCommandStr; }

            // The phrase is not applied here: it replaces {0} in the confirmation text, and
            // ScoutModeOnCommandStr changes only if the user answers OK; on any other answer the
            // typed value just stays in newOnCommandStr.
            set
            {
                newOnCommandStr = value;
                string confirmationString = Utility.GetResourceString("resConfirmActivateCommand", "").Replace("{0}", value);
                this.ConfirmOverride(confirmationString,
                    () => { ScoutModeOnCommandStr = value; },
                    null);
            }
        }

        public string NewOffCommandStr
        {
            get
            { return newOffCommandStr; }

            // Same confirmation flow as NewOnCommandStr, for the off phrase.
            set
            {
                newOffCommandStr = value;
                string confirmationString = Utility.GetResourceString("resConfirmTerminateCommand", "").Replace("{0}", value);
                this.ConfirmOverride(confirmationString,
                    () => { ScoutModeOffCommandStr = value; },
                    null);
            }
        }


        private string newOffCommandStr;
        private string newOnCommandStr;
        public string HotKeyStr
        {
            get { return hotKeyStr; }
            // Raises a change notification on every assignment, even of an equal value.
            set { hotKeyStr = value; RaisePropertyChanged(() => HotKeyStr); }
        }

        /// <summary>
        /// Gates InitializeVoiceControl in the constructor and after a UI language change.
        /// </summary>
        public bool IsVoiceControlSupported
        {
            get
            {
                return false;
            }
        }
        #endregion

        /// <summary>
        /// The Enable and Disable commands must exist before InitializeVoiceControl runs, because
        /// it passes them to the speech service.
        /// </summary>
        public ScoutModePageViewModel(Device device) : base(device)
        {
            // For a device named "Headset" the id is "Headset_ScoutMode".
            deviceScoutModeId = device.DeviceName + "_ScoutMode";

            AggregatedFeature scoutFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "ScoutFeatureId", EDataFlow.eRender);
            // Without a Scout feature the page is reported unavailable and scoutFeatureViewModel
            // stays null.
            if (scoutFeature != null)
                scoutFeatureViewModel = new AggregatedFeatureViewModel(scoutFeature);
            else
                IsPageAvailable = false;

            FocusGridCommand = new RelayCommand<MouseButtonEventArgs>(MouseDown);
            RegisterHotKeyCommand = new RelayCommand(RegisterHotKey);
            EnableScoutModeCommand = new RelayCommand(EnableScoutMode);
            DisableScoutModeCommand = new RelayCommand(DisableScoutMode);

            if (IsVoiceControlSupported)
            {
                this.InitializeVoiceControl();
            }

            InitializeHotKey();

            accessViewModel = new AccessSettingsPageViewModel(device);

            CollectKeyCommand = new RelayCommand<KeyEventArgs>(KeyDown);
            SetHotKeyCommand = new RelayCommand<KeyEventArgs>(KeyUp);
            ClearHotKeyCommand = new RelayCommand(DeleteHotKey);

            // Lets a later DATA_FLOW_PRODUCT_ON event re-apply the saved shortcut.
            SimpleEventDispatcher.Handler += HandleSimpleEvent;
        }

        #region Voice Control
        /// <summary>
        /// Turns the speech service on if needed, seeds this device's phrases, binds the Enable and
        /// Disable commands to them, and starts background recognition on a thread-pool task,
        /// discarding any exception it throws.
        /// </summary>
        private void InitializeVoiceControl()
        {
            SpeechRecognitionService speechService = SpeechRecognitionService.Instance;

            if (!speechService.IsEnabled)
                speechService.IsEnabled = true;

            PrepareCommandDictionary();

            this.scoutModeOnCommandStr = RegisterVoiceCommand(EnableScoutModeCommand, deviceScoutModeId, scoutModeOnBindingName);
            this.scoutModeOffCommandStr = RegisterVoiceCommand(DisableScoutModeCommand, deviceScoutModeId, scoutModeOffBindingName);

            // A recognizer that is already listening is left alone, so recognition is started only
            // once.
            if (!speechService.IsCommandRecognizerListening && speechService.IsEnabled)
            {
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        speechService.StartBackgroundRecognizer();
                    }
                    catch (Exception)
                    {
                    }
                });
            }
        }

        /// <summary>
        /// Adds this device's on and off phrases to the shared dictionary, taking saved phrases or,
        /// when none are saved, the default phrases from the localized resources.
        /// </summary>
        private void PrepareCommandDictionary()
        {
            SpeechRecognitionService speechService = SpeechRecognitionService.Instance;
            Dictionary<string, Dictionary<string, string>> dict = speechService.CommandDictionary;

            if (dict == null)
                dict = new Dictionary<string, Dictionary<string, string>>();

            Dictionary<string, string> voiceCommands = UserManager.Instance.UserSettingsIO.GetVoiceCommands(device.DeviceName, "ScoutFeatureId");
            if (voiceCommands == null)
            {
                voiceCommands = new Dictionary<string, string>();

                voiceCommands.Add(scoutModeOnBindingName, Utility.GetResourceString("resDefaultScoutOnCommand", ""));
                voiceCommands.Add(scoutModeOffBindingName, Utility.GetResourceString("resDefaultScoutOffCommand", ""));
            }

            // An existing entry for this device is kept, not replaced, so repeated calls never add
            // the key twice.
            if (!dict.ContainsKey(deviceScoutModeId))
                dict.Add(deviceScoutModeId, voiceCommands);

            // Assigned back so that a newly created dictionary reaches the service.
            speechService.CommandDictionary = dict;
        }
        #endregion Voice Control

        #region Hot Key
        /// <summary>
        /// Restores the saved shortcut at construction; the fields are set directly, so no change
        /// notification is raised here.
        /// </summary>
        private void InitializeHotKey()
        {
            string hotkeyStr = UserManager.Instance.UserSettingsIO.GetHotkey(device.DeviceName, "ScoutFeatureId");
            HotKeyGesture gesture = ConvertStringToHotKeyGesture(hotkeyStr);

            if (gesture != null)
            {
                ScoutHotKey = EnableHotKey(gesture);
                this.hotKeyStr = hotkeyStr;
                currentHotKeyStr = hotKeyStr;
            }
        }

        /// <summary>
        /// Binds the command only when the dictionary already holds a phrase for this group and
        /// binding, and returns that phrase; otherwise nothing is registered and an empty string is
        /// returned.
        /// </summary>
        private string RegisterVoiceCommand(ICommand command, string groupName, string bindingName)
        {
            if (SpeechRecognitionService.Instance.CommandDictionary != null && SpeechRecognitionService.Instance.CommandDictionary.ContainsKey(groupName) && SpeechRecognitionService.Instance.CommandDictionary[groupName].ContainsKey(bindingName))
            {
                SpeechRecognitionService.Instance.RegisterCommand(command, groupName, bindingName);
                return SpeechRecognitionService.Instance.GetCommandString(groupName, bindingName);
            }

            return string.Empty;
        }

        /// <summary>
        /// Raises IsVoiceControlSupported again and clears the saved voice commands of the
        /// ScoutMode group before setting voice control up afresh.
        /// </summary>
        protected override void OnUILanguageChanged()
        {
            RaisePropertyChanged(() => IsVoiceControlSupported);

            //Clear Voice Command Info and Re-assign
            UserManager.Instance.UserSettingsIO.UpdateVoiceCommands(device.DeviceName, scoutModeGroupName, null);

            if (IsVoiceControlSupported)
                InitializeVoiceControl();
        }

        /// <summary>
        /// Reads both phrases from the speech service under the ScoutMode group and assigns them
        /// through the properties, which push changed values back to the service and settings; any
        /// exception is swallowed.
        /// </summary>
        private void LoadCommandsString()
        {
            try
            {
                SpeechRecognitionService srv = SpeechRecognitionService.Instance;
                ScoutModeOnCommandStr = srv.GetCommandString(scoutModeGroupName, scoutModeOnBindingName);
                ScoutModeOffCommandStr = srv.GetCommandString(scoutModeGroupName, scoutModeOffBindingName);
            }
            catch { }
        }

        /// <summary>
        /// Collects one capture's keys. While Alt is held WPF reports Key.System with the real key
        /// in SystemKey, so that is unwrapped first.
        /// </summary>
        private void KeyDown(KeyEventArgs e)
        {
            var key = (e.Key == Key.System ? e.SystemKey : e.Key);

            // Auto-repeat key-down events for a held key are dropped here.
            if (pressedModifiers.Contains(key) || pressedKeys.Contains(key))
            {
                return;
            }

            // LeftShift through RightAlt in the WPF Key enum are the six Shift, Ctrl and Alt keys;
            // any other key counts as the main key.
            if (key >= Key.LeftShift && key <= Key.RightAlt)
            {
                pressedModifiers.Add(key);
            }
            else
            {
                pressedKeys.Add(key);
            }

            // Marked handled so the key is not routed further while a shortcut is being typed.
            e.Handled = true;
        }

        /// <summary>
        /// Evaluates the capture on the first key release: at least one modifier and exactly one
        /// main key are required, or all collected keys are discarded. Ctrl+A passes; a lone A or
        /// Ctrl+A+B is dropped.
        /// </summary>
        private void KeyUp(KeyEventArgs e)
        {
            e.Handled = true;

            if ((pressedModifiers.Count == 0) || (pressedKeys.Count == 0) || (pressedKeys.Count > 1))
            {
                ClearPressedKeysAndModifiers();
                return;
            }
            else
            {
                // Number-pad digits are refused as the main key, so Ctrl+NumPad5 is discarded.
                if ((pressedKeys[0] >= Key.NumPad0) && (pressedKeys[0] <= Key.NumPad9))
                {
                    ClearPressedKeysAndModifiers();
                    return;
                }
            }

            newHotKeyGesture = GetNewHotKeyGesture();

            // Capturing the shortcut that is already registered leaves HotKeyStr unchanged.
            if ((ScoutHotKey != null) && newHotKeyGesture.Matches(ScoutHotKey.Gesture))
            {
                return;
            }


            // Only the display changes here; RegisterHotKey has to run to apply the gesture.
            HotKeyStr = ConvertHotKeyGestureToString(newHotKeyGesture);
            ClearPressedKeysAndModifiers();
        }

        /// <summary>
        /// Each modifier has Left and Right removed from its name and is parsed as
        /// ModifierKeysOnScreen, so LeftCtrl becomes Ctrl. The main key is converted to its Win32
        /// virtual key. Only pressedKeys[0] is read, which KeyUp ensures is the single main key.
        /// </summary>
        private HotKeyGesture GetNewHotKeyGesture()
        {
            HotKeyGesture newKeys = new HotKeyGesture(Keys.None, ModifierKeys.None);
            String modifier;
            foreach (Key key in pressedModifiers)
            {
                modifier = RemovePrefix(key, "Left");
                modifier = RemovePrefix(modifier, "Right");

                ModifierKeysOnScreen modifierKeys = (ModifierKeysOnScreen)Enum.Parse(typeof(ModifierKeysOnScreen), modifier);
                // Left and right versions of a modifier set the same flag, so holding both changes
                // nothing.
                newKeys.Modifiers |= (ModifierKeys)modifierKeys;
            }
            Keys virtualKey = (Keys)KeyInterop.VirtualKeyFromKey(pressedKeys[0]);
            newKeys.Key |= virtualKey;
            return newKeys;
        }

        private void ClearPressedKeysAndModifiers()
        {
            pressedModifiers.Clear();
            pressedKeys.Clear();
        }

        /// <summary>
        /// Returns the key's enum name with every occurrence of prefix removed; a null or empty
        /// prefix returns the name as is.
        /// </summary>
        private String RemovePrefix(Key key, String prefix)
        {
            if (String.IsNullOrEmpty(prefix))
                return key.ToString();


            return key.ToString().Replace(prefix, string.Empty);
        }

        private String RemovePrefix(String key, String prefix)
        {
            return key.Replace(prefix, string.Empty);
        }

        /// <summary>
        /// Several flags in the modifiers' name, separated by ", ", are joined with " + " instead,
        /// and the key name is appended; a gesture with the Ctrl modifier and Keys.A gives "Ctrl +
        /// A".
        /// </summary>
        private string ConvertHotKeyGestureToString(HotKeyGesture gesture)
        {
            return (((ModifierKeysOnScreen)gesture.Modifiers).ToString()).Replace(", ", ConjStr) + ConjStr + (gesture.Key).ToString();
        }

        /// <summary>
        /// Splitting on the separator's characters breaks on every space and plus sign, so "Ctrl +
        /// A" yields Ctrl and A. The last token must parse as Keys. Each token that parses as a
        /// modifier is ORed in, and a string with no modifier returns null.
        /// </summary>
        private HotKeyGesture ConvertStringToHotKeyGesture(string hotkeyStr)
        {
            string[] hotkeys = hotkeyStr.Split(ConjStr.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

            if (hotkeys.Length == 0) return null;

            Keys key;
            if (!Enum.TryParse(hotkeys[hotkeys.Length - 1], out key))  // key is the last element in the array
                return null;

            ModifierKeys modifier = ModifierKeys.None;
            for (int i = 0; i < hotkeys.Length; i++)
            {
                ModifierKeysOnScreen tempModifier;
                if (!Enum.TryParse(hotkeys[i], out tempModifier)) continue;

                ModifierKeys m = (ModifierKeys)tempModifier;
                if (modifier == ModifierKeys.None)
                {
                    modifier = m;
                }
                else
                {
                    modifier |= m;
                }
            }

            if (modifier == ModifierKeys.None)
                return null;

            return new HotKeyGesture(key, modifier);
        }

        /// <summary>
        /// Gives keyboard focus to the clicked element so its key events drive the capture; a
        /// source that is not an IInputElement makes the cast throw, and that exception is ignored.
        /// </summary>
        private void MouseDown(MouseButtonEventArgs e)
        {
            try
            {
                Keyboard.Focus((IInputElement)e.Source);
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Applies the pending gesture. If another HotKeyService entry already uses it, the user is
        /// asked before that entry is disabled and the gesture registered; if the owner is this
        /// device's id, nothing happens. Exceptions are swallowed.
        /// </summary>
        private void RegisterHotKey()
        {
            try
            {
                KeyValuePair<string, HotKey> existHotKey;
                if (HotKeyService.Instance.IsHotKeyOccupied(newHotKeyGesture, out existHotKey))
                {
                    // if it is for this device
                    if (existHotKey.Key == deviceScoutModeId)
                        return;

                    string confirmationString = Utility.GetResourceString("resHotKeyOccupied", "").Replace("{0}", existHotKey.Key);
                    ConfirmOverride(confirmationString,
                        () =>
                        {
                            HotKeyService.Instance.DisableHotKey(existHotKey.Key);
                            UpdateHotKey();
                        },
                        () =>
                        {
                            // Declining puts the display back to the last applied shortcut.
                            HotKeyStr = currentHotKeyStr;
                        }
                       );
                }
                else
                {
                    UpdateHotKey();
                }
            }
            catch
            {
                // do nothing
            }
        }

        /// <summary>
        /// Hands the question to whatever listens for ShowConfirmDialogArgs on the MVVM Light
        /// messenger; OK runs actionIfOK, any other result runs actionIfCancel, and null actions
        /// are skipped.
        /// </summary>
        private void ConfirmOverride(string message, Action actionIfOK, Action actionIfCancel)
        {
            ShowConfirmDialogArgs showArgs = new ShowConfirmDialogArgs(this, message, (r) =>
            {
                if (r == MessageBoxResult.OK)
                {
                    if (actionIfOK != null)
                        actionIfOK();
                }
                else
                {
                    if (actionIfCancel != null)
                        actionIfCancel();
                }
            });
            Messenger.Default.Send<ShowConfirmDialogArgs>(showArgs);
        }

        /// <summary>
        /// Does nothing unless a complete gesture is pending, with both a key and a modifier. After
        /// registering it clears the pending gesture and records hotKeyStr as the current and saved
        /// shortcut, so hotKeyStr must already hold the matching text.
        /// </summary>
        private void UpdateHotKey()
        {
            if (newHotKeyGesture.Key == Keys.None || newHotKeyGesture.Modifiers == ModifierKeys.None)
            {
                return;
            }
            ScoutHotKey = EnableHotKey(newHotKeyGesture);
            newHotKeyGesture.Modifiers = ModifierKeys.None;
            newHotKeyGesture.Key = Keys.None;

            currentHotKeyStr = hotKeyStr;
            UserManager.Instance.UserSettingsIO.UpdateHotkey(device.DeviceName, "ScoutFeatureId", hotKeyStr);

        }

        /// <summary>
        /// Creates the HotKey with a zero window handle, wires presses to OnHotKeyPressed and hands
        /// it to HotKeyService under deviceScoutModeId.
        /// </summary>
        private HotKey EnableHotKey(HotKeyGesture gesture)
        {
            HotKey key = new HotKey(gesture, IntPtr.Zero);
            key.HotKeyPressed += OnHotKeyPressed;
            HotKeyService.Instance.UpdateHotKey(deviceScoutModeId, key);
            return key;
        }

        /// <summary>
        /// Each press flips the feature: enabled turns off, disabled turns on.
        /// </summary>
        private void OnHotKeyPressed(HotKey key)
        {
            if (scoutFeatureViewModel == null)
                return;
            SetScoutModeState(!scoutFeatureViewModel.IsEnabled);
        }

        private void EnableScoutMode()
        {
            SetScoutModeState(true);
        }

        private void DisableScoutMode()
        {
            SetScoutModeState(false);
        }

        /// <summary>
        /// The flag is set before ToggleFeatureCommand runs; if CanExecute returns false, only the
        /// flag changes.
        /// </summary>
        private void SetScoutModeState(bool isEnabled)
        {
            scoutFeatureViewModel.IsEnabled = isEnabled;

            if (scoutFeatureViewModel.ToggleFeatureCommand.CanExecute(null))
                scoutFeatureViewModel.ToggleFeatureCommand.Execute(null);
        }
        #endregion

        /// <summary>
        /// Runs synchronously on the creating thread's dispatcher at DataBind priority. When the
        /// feature is found, a fresh view model replaces the old one; when it is missing, the old
        /// view model is kept but the page becomes unavailable.
        /// </summary>
        protected override void OnSelectedEndpointsChanged(DeviceEvent deviceEvent)
        {
            mainThreadDispatcher.Invoke(new Action(() =>
            {
                bool enable = false;
                AggregatedFeature scoutFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "ScoutFeatureId", EDataFlow.eRender);
                if (scoutFeature != null)
                {
                    scoutFeatureViewModel = new AggregatedFeatureViewModel(scoutFeature);
                    enable = true;
                    RaisePropertyChanged(() => ScoutFeatureViewModel);
                }

                RaisePropertyChanged(() => IsVoiceControlSupported);

                // Availability events fire only when the value actually changes, so repeated
                // endpoint events with the same outcome stay silent.
                if (IsPageAvailable != enable)
                {
                    IsPageAvailable = enable;

                    ProductPageViewModelEventType navigationType = enable ? ProductPageViewModelEventType.PageAvailable : ProductPageViewModelEventType.PageUnavailable;
                    ProductPageViewModelEventOccurred(this, new ProductPageViewModelEvent(navigationType, "resScoutModeUpperCase"));
                }

            }), DispatcherPriority.DataBind);
        }

        private void DeleteHotKey()
        {
            // Whether or not anything was registered, the display is blanked and any capture in
            // progress and pending gesture are discarded.
            HotKeyStr = string.Empty;

            // Registration is only removed when a shortcut had been applied from this page;
            // currentHotKeyStr and the saved setting are then cleared as well.
            if (!string.IsNullOrEmpty(currentHotKeyStr))
            {
                HotKeyService.Instance.DeleteHotKey(deviceScoutModeId);
                ScoutHotKey = null;
                currentHotKeyStr = string.Empty;
                UserManager.Instance.UserSettingsIO.UpdateHotkey(device.DeviceName, "ScoutFeatureId", string.Empty);
            }

            ClearPressedKeysAndModifiers();
            newHotKeyGesture.Modifiers = ModifierKeys.None;
            newHotKeyGesture.Key = Keys.None;
        }
    }//end of class ScoutModePageViewModel
}
