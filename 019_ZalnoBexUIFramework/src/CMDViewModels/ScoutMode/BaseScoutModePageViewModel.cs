/*
 * Lets a user pick a keyboard shortcut that toggles the device's scout feature, stores it in the
 * product settings, and keeps the page's availability in line with the device's selected
 * endpoints. Key-down events fill two lists: one for modifiers and one for ordinary keys. The
 * key-up handler then turns them into a pending gesture and a display string. The register command
 * hands that pending gesture to HotKeyService under a per-device id. The shortcut is saved as a "
 * + " joined string and parsed back on start-up and on SetHotkey events. When the registered
 * hotkey fires, it flips the scout feature on or off.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Talrerio.Platform.Devices;
using Talrerio.Platform.Devices.Selections;
using Talrerio.Platform.Devices.Models;
using ZalnoBex.UI.Framework.ViewModels;
using ZalnoBex.UI.Framework.Utils;
using Talrerio.Platform.Input;
using Talrerio.Platform.Input.Service;
using Talrerio.Platform.Storage;
using ZalnoBex.UI.Framework.Events;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System.Windows.Threading;
using log4net;
using RelayCommand = GalaSoft.MvvmLight.Command.RelayCommand;
using Keys = System.Windows.Forms.Keys;

namespace ZalnoBex.UI.Framework.CMDViewModels.ScoutMode
{
    /// <summary>
    /// The ViewModel of the Scout Mode page.
    /// </summary>
    public class BaseScoutModePageViewModel : ProductPageViewModel
    {
        /// <summary>
        /// Mirrors both HotKeyService.Instance.IsEnabled and the saved access state; every place
        /// that changes it also updates the service.
        /// </summary>
        private bool isHotKeyOn;
        /// <summary>
        /// The hotkey currently registered for this device; it is null until one is loaded or
        /// registered, and again after DeleteHotKey.
        /// </summary>
        private HotKey ScoutHotKey;
        /// <summary>
        /// HotKey displayed on UI, may not be saved
        /// </summary>
        private string hotKeyStr = string.Empty;
        /// <summary>
        /// The last string that was loaded or registered; a cancelled override puts it back into
        /// HotKeyStr, and DeleteHotKey only unregisters when it is non-empty.
        /// </summary>
        private string currentHotKeyStr;
        /// <summary>
        /// Registration key in HotKeyService, built from the device name; for example, a device
        /// named "Pad" gives "Pad_ScoutMode".
        /// </summary>
        private readonly string deviceScoutModeId;
        private AggregatedFeatureViewModel scoutFeatureViewModel;

        /// <summary>
        /// Keys seen by KeyDown since the last processed KeyUp; duplicates are never added.
        /// </summary>
        private List<Key> pressedKeys = new List<Key>();
        private List<Key> pressedModifiers = new List<Key>();
        /// <summary>
        /// A gesture that has been captured or loaded but not yet registered; UpdateHotKey resets
        /// it to None/None after registering.
        /// </summary>
        private HotKeyGesture newHotKeyGesture = new HotKeyGesture(Keys.None, ModifierKeys.None);
        private const string scoutModeGroupName = "ScoutMode";
        /// <summary>
        /// Used to join the display string and, as the characters ' ' and '+', to split a saved
        /// string back into tokens.
        /// </summary>
        private string ConjStr = " + ";
        /// <summary>
        /// Captures the dispatcher of the thread that builds the view model; endpoint changes are
        /// marshalled back onto it.
        /// </summary>
        protected readonly Dispatcher mainThreadDispatcher = Dispatcher.CurrentDispatcher;

        public RelayCommand<KeyEventArgs> CollectKeyCommand { get; set; }
        public RelayCommand<KeyEventArgs> SetHotKeyCommand { get; set; }
        public RelayCommand RegisterHotKeyCommand { get; set; }
        public RelayCommand ClearHotKeyCommand { get; set; }
        public Framework.ViewModels.RelayCommand FocusGridCommand { get; set; }

        /// <summary>
        /// Init runs before the commands are created; the commands are still created when Init
        /// leaves the page unavailable.
        /// </summary>
        public BaseScoutModePageViewModel(Device device)
            :base(device)
        {
            this.deviceScoutModeId = $"{device.DeviceName}_ScoutMode";

            Init();
            CollectKeyCommand = new RelayCommand<KeyEventArgs>(KeyDown);
            SetHotKeyCommand = new RelayCommand<KeyEventArgs>(KeyUp);
            ClearHotKeyCommand = new RelayCommand(DeleteHotKey);
            RegisterHotKeyCommand = new RelayCommand(RegisterHotKey);
            FocusGridCommand = new ViewModels.RelayCommand(MouseDown);
        }

        private void Init()
        {
            // The page is usable only if the device exposes this aggregated feature.
            AggregatedFeature scoutFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "ScoutFeatureId");
            if (scoutFeature != null)
            {
                scoutFeatureViewModel = new AggregatedFeatureViewModel(scoutFeature);
            }
            else
            {
                //If Scout Feature is unavailable, the page directly returns.
                IsPageAvailable = false;
                return;
            }

            // The hotkey and the event subscription are set up only when the feature exists.
            InitializeHotKey();
            SimpleEventDispatcher.Handler += HandleSimpleEvent;
        }

        public AggregatedFeatureViewModel ScoutFeatureViewModel
        {
            get
            {
                return scoutFeatureViewModel;
            }
        }

        /// <summary>
        /// The setter acts only on a real change: it enables or disables every hotkey in the
        /// service, saves the state, then notifies the view.
        /// </summary>
        public bool IsHotKeyOn
        {
            get
            {
                return isHotKeyOn;
            }
            set
            {
                if (value != isHotKeyOn)
                {
                    isHotKeyOn = value;
                    HotKeyService.Instance.IsEnabled = isHotKeyOn;
                    UserManager.Instance.GetProductSettings(device.DeviceName).UpdateHotkeyAccessState(isHotKeyOn);
                    RaisePropertyChanged(() => IsHotKeyOn);
                }
            }
        }

        /// <summary>
        /// The shortcut text shown in the UI; it can differ from currentHotKeyStr until
        /// RegisterHotKey succeeds.
        /// </summary>
        public string HotKeyStr
        {
            get
            {
                return hotKeyStr;
            }
            set
            {
                hotKeyStr = value;
                RaisePropertyChanged(() => HotKeyStr);
            }
        }
        public virtual ViewModels.FeatureGroup.Feature SCoutMasterFeature { get; set; }

        public bool IsSCoutAvailable
        {
            // A null master feature counts as available, so the hotkey toggle is blocked only when
            // the master feature reports unavailable.
            get { return SCoutMasterFeature==null||SCoutMasterFeature.Available; }
        }

        public string ScoutDisabledInfo
        {
            get {
                return string.Format(Utility.GetLocalizedValue<string>("resDisabledInfoInDirect"), Utility.GetLocalizedValue<string>("resScoutMode"));
                }
        }

        /// <summary>
        /// Loads the saved shortcut and registers it at once if it parses; the access state is
        /// applied whether or not a shortcut was found.
        /// </summary>
        private void InitializeHotKey()
        {
            string hotkey = UserManager.Instance.GetProductSettings(this.device.DeviceName)?.GetHotKey("ScoutFeatureId");
            HotKeyGesture hotKeyGesture = ConvertStringToHotKeyGesture(hotkey);
            if (hotKeyGesture != null)
            {
                ScoutHotKey = EnableHotKey(hotKeyGesture);
                hotKeyStr = hotkey;
                currentHotKeyStr = hotKeyStr;
            }

            isHotKeyOn = UserManager.Instance.GetProductSettings(this.device.DeviceName).GetHotkeyAccessState();
            HotKeyService.Instance.IsEnabled = isHotKeyOn;
            RaisePropertyChanged(() => IsHotKeyOn);
        }

        private void KeyDown(KeyEventArgs e)
        {
            // Alt combinations arrive as Key.System, with the real key in SystemKey.
            Key key = (e.Key == Key.System) ? e.SystemKey : e.Key;
            //Dispatcher keyboard and mouse event queue will collect duplicated key press/release messages.
            //These messages should be ignored to avoid clearing current key array.
            if (pressedModifiers.Contains(key) || pressedKeys.Contains(key))
            {
                return;
            }

            // In the WPF Key enum this range covers LeftShift, RightShift, LeftCtrl, RightCtrl,
            // LeftAlt and RightAlt; Windows keys fall outside it and count as ordinary keys.
            if (key >= Key.LeftShift && key <= Key.RightAlt)
            {
                pressedModifiers.Add(key);
            }
            else
            {
                pressedKeys.Add(key);
            }
            // Marks the event handled so the focused control does not also process the key.
            e.Handled = true;
        }

        /// <summary>
        /// A release is accepted only with at least one modifier and exactly one ordinary key; for
        /// example, Ctrl+Shift+S passes, while S alone or Ctrl+S+D clears both lists.
        /// </summary>
        private void KeyUp(KeyEventArgs e)
        {
            e.Handled = true;
            if (pressedModifiers.Count == 0 || pressedKeys.Count == 0 || pressedKeys.Count > 1)
            {
                ClearPressedKeysAndModifiers();
                return;
            }

            // Number-pad digits are rejected as the main key.
            if (pressedKeys[0] >= Key.NumPad0 && pressedKeys[0] <= Key.NumPad9)
            {
                ClearPressedKeysAndModifiers();
                return;
            }

            newHotKeyGesture = GetNewHotKeyGesture();

            // A gesture equal to the registered one leaves the display unchanged and returns
            // before the lists are cleared.
            if (ScoutHotKey != null && newHotKeyGesture.Matches(ScoutHotKey.Gesture))
            {
                return;
            }

            // This only updates the display; nothing is registered until RegisterHotKeyCommand
            // runs.
            HotKeyStr = ConvertHotKeyGestureToString(newHotKeyGesture);
            ClearPressedKeysAndModifiers();
        }

        /// <summary>
        /// Strips "Left" and "Right" from each modifier's name (LeftCtrl becomes "Ctrl"), parses
        /// the result as ModifierKeysOnScreen, and ORs it in. Enum.Parse throws if the stripped
        /// name is not a member. It requires pressedKeys to hold exactly one key, which KeyUp
        /// checks.
        /// </summary>
        private HotKeyGesture GetNewHotKeyGesture()
        {
            HotKeyGesture newHotKeyGesture = new HotKeyGesture(Keys.None, ModifierKeys.None);

            string modifierKeyStr;
            foreach (Key key in pressedModifiers)
            {
                modifierKeyStr = RemovePrefix(RemovePrefix(key, "Left"), "Right");
                ModifierKeysOnScreen modifierKeysOnScreen = (ModifierKeysOnScreen)Enum.Parse(typeof(ModifierKeysOnScreen), modifierKeyStr);
                newHotKeyGesture.Modifiers = newHotKeyGesture.Modifiers | (ModifierKeys)modifierKeysOnScreen;
            }

            // Converts the WPF key to its Win32 virtual-key code, then to WinForms Keys; ORing
            // with Keys.None just yields that value.
            Keys keyPressed = (Keys)KeyInterop.VirtualKeyFromKey(pressedKeys[0]);
            newHotKeyGesture.Key = newHotKeyGesture.Key | keyPressed;
            return newHotKeyGesture;
        }

        /// <summary>
        /// Replace removes every occurrence of the prefix, not only a leading one.
        /// </summary>
        private string RemovePrefix(Key key, string prefix)
        {
            if (string.IsNullOrEmpty(prefix))
            {
                return key.ToString();
            }
            else
            {
                return key.ToString().Replace(prefix, "");
            }
        }

        private string RemovePrefix(string key, string prefix)
        {
            return key.Replace(prefix, "");
        }

        private string ConvertHotKeyGestureToString(HotKeyGesture gesture)
        {
            // A combined flags value prints as "A, B", which becomes "A + B"; with key S the
            // result is "A + B + S".
            string modifiersStr = ((ModifierKeysOnScreen)gesture.Modifiers).ToString().Replace(", ", ConjStr);
            return modifiersStr + ConjStr + gesture.Key.ToString();
        }

        private HotKeyGesture ConvertStringToHotKeyGesture(string hotkeyStr)
        {
            if (hotkeyStr == null)
            {
                return null;
            }

            // Splitting on ' ' and '+' with empties removed turns "A + B + S" into ["A", "B",
            // "S"]; the last token must parse as Keys.
            string[] keyList = hotkeyStr.Split(ConjStr.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            if (keyList.Length == 0)
            {
                return null;
            }

            Keys key;
            if (!System.Enum.TryParse<Keys>(keyList[keyList.Length-1], out key))
            {
                return null;
            }

            ModifierKeys modifierKeys = ModifierKeys.None;
            // Every token, including the last, is tried as a modifier; tokens that fail to parse
            // are skipped.
            for (int i = 0; i < keyList.Length ; i++)
            {
                ModifierKeysOnScreen modifierKeysOnScreen;
                if (Enum.TryParse<ModifierKeysOnScreen>(keyList[i], out modifierKeysOnScreen))
                {
                    ModifierKeys modifierKey = (ModifierKeys)modifierKeysOnScreen;
                    // Since None is zero, both branches give the same result as a plain OR.
                    if (modifierKeys == ModifierKeys.None)
                    {
                        modifierKeys = modifierKey;
                    }
                    else
                    {
                        modifierKeys = modifierKeys | modifierKey;
                    }
                }
            }

            // A saved string with no recognisable modifier yields null, so a bare key is never
            // restored.
            if (modifierKeys == ModifierKeys.None)
            {
                return null;
            }

            return new HotKeyGesture(key, modifierKeys);
        }

        private void ClearPressedKeysAndModifiers()
        {
            pressedModifiers.Clear();
            pressedKeys.Clear();
        }

        /// <summary>
        /// Clears the display, unregisters only if a shortcut had been saved, resets the pending
        /// gesture, and saves an empty string as the shortcut.
        /// </summary>
        private void DeleteHotKey()
        {
            HotKeyStr = string.Empty;
            if (!string.IsNullOrEmpty(currentHotKeyStr))
            {
                HotKeyService.Instance.DeleteHotKey(deviceScoutModeId);
                ScoutHotKey = null;
            }

            ClearPressedKeysAndModifiers();
            newHotKeyGesture.Modifiers = ModifierKeys.None;
            newHotKeyGesture.Key = Keys.None;
            UserManager.Instance.GetProductSettings(this.device.DeviceName)?.SetHotKey("ScoutFeatureId", HotKeyStr);
        }

        /// <summary>
        /// If another id already holds the gesture, the user is asked whether to take it over. OK
        /// disables the other hotkey and registers this one; Cancel restores the last saved text.
        /// If this device already owns the gesture, nothing happens. Exceptions end the method
        /// silently.
        /// </summary>
        private void RegisterHotKey()
        {
            try
            {
                KeyValuePair<string, HotKey> existHotKey;
                if (HotKeyService.Instance.IsHotKeyOccupied(newHotKeyGesture, out existHotKey))
                {
                    //it's current device's scout hotkey
                    if (existHotKey.Key == deviceScoutModeId)
                    {
                        return;
                    }

                    // The occupant's registration id fills the {0} placeholder in the localized
                    // message.
                    string message = Utility.GetLocalizedValue<string>("resHotKeyOccupied").Replace("{0}", existHotKey.Key);
                    ConfirmOverride(message,()=>
                    {
                        HotKeyService.Instance.DisableHotKey(existHotKey.Key);
                        this.UpdateHotKey();
                    },
                    ()=>{
                        HotKeyStr = currentHotKeyStr;
                    });
                }
                else
                {
                    UpdateHotKey();
                }
            }
            catch
            {
                return;
            }

        }

        /// <summary>
        /// Sends the dialog request through the MVVM Light messenger; when the callback runs, any
        /// result other than OK is handled as cancel.
        /// </summary>
        private void ConfirmOverride(string message,Action actionIfOK,Action actionIfCancel)
        {
            ShowConfirmDialogArgs args = new ShowConfirmDialogArgs(this, message, (e)=>
            {
                if(e==MessageBoxResult.OK)
                {
                    actionIfOK?.Invoke();
                }
                else
                {
                    actionIfCancel?.Invoke();
                }
            });
            Messenger.Default.Send(args);
        }

        /// <summary>
        /// Needs both a key and a modifier, so a second call after a successful one does nothing
        /// because the gesture has been reset.
        /// </summary>
        private void UpdateHotKey()
        {
            if (newHotKeyGesture.Key == Keys.None || newHotKeyGesture.Modifiers == ModifierKeys.None)
            {
                return;
            }

            ScoutHotKey = EnableHotKey(newHotKeyGesture);

            this.newHotKeyGesture = new HotKeyGesture(Keys.None, ModifierKeys.None);
            // The displayed text becomes the saved baseline and is written to the product
            // settings.
            currentHotKeyStr = hotKeyStr;
            UserManager.Instance.GetProductSettings(this.device.DeviceName)?.SetHotKey("ScoutFeatureId", hotKeyStr);
        }

        /// <summary>
        /// Each call creates a new HotKey with a zero window handle, wires its press event to the
        /// toggle, and hands it to the service under this device's id.
        /// </summary>
        private HotKey EnableHotKey(HotKeyGesture gesture)
        {
            HotKey hotKey = new HotKey(gesture, IntPtr.Zero);
            hotKey.HotKeyPressed += OnHotKeyPressed;
            HotKeyService.Instance.UpdateHotKey(deviceScoutModeId, hotKey);
            return hotKey;
        }

        /// <summary>
        /// Flips the feature to the opposite of its current IsEnabled value.
        /// </summary>
        private void OnHotKeyPressed(HotKey key)
        {
            if (IsSCoutAvailable)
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
        /// IsEnabled is set before the toggle command runs, so the command sees the new value; the
        /// command runs only if CanExecute allows it.
        /// </summary>
        private void SetScoutModeState(bool isEnabled)
        {
            scoutFeatureViewModel.IsEnabled = isEnabled;
            if (scoutFeatureViewModel.ToggleFeatureCommand.CanExecute(null))
                scoutFeatureViewModel.ToggleFeatureCommand.Execute(null);
        }
        /// <summary>
        /// On SetHotkey, re-reads the saved shortcut. A missing or unparsable value goes through
        /// DeleteHotKey, which also saves an empty string; otherwise the value is registered. The
        /// access state is then reloaded. Other event types are ignored.
        /// </summary>
        private void HandleSimpleEvent(SimpleEventType simpleEventType, object parameters)
        {
            switch (simpleEventType)
            {
                case SimpleEventType.SetHotkey:
                    {
                        string hotkey = UserManager.Instance.GetProductSettings(this.device.DeviceName)?.GetHotKey("ScoutFeatureId");
                        HotKeyGesture hotKeyGesture = ConvertStringToHotKeyGesture(hotkey);

                        if (hotKeyGesture == null)
                        {
                            this.DeleteHotKey();
                        }
                        else
                        {
                            this.newHotKeyGesture = hotKeyGesture;
                            HotKeyStr = hotkey;
                            this.UpdateHotKey();
                        }

                        isHotKeyOn = UserManager.Instance.GetProductSettings(this.device.DeviceName).GetHotkeyAccessState();
                        HotKeyService.Instance.IsEnabled =isHotKeyOn ;
                        RaisePropertyChanged(() => IsHotKeyOn);
                    }
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// The work is queued on the captured UI dispatcher at DataBind priority. A present feature
        /// gets a new view model. The availability event is raised only when availability actually
        /// changes, naming the page by its resource key.
        /// </summary>
        protected override void OnSelectedEndpointsChanged(DeviceEvent deviceEvent)
        {
            mainThreadDispatcher.BeginInvoke(new Action(() =>
            {
                Logger.Debug("ScoutModePageViewModel OnSelectedEndpointsChanged start");
                bool actualScoutPageAvailability = false;
                AggregatedFeature scoutFeature = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "ScoutFeatureId");
                if (scoutFeature != null)
                {
                    scoutFeatureViewModel = new AggregatedFeatureViewModel(scoutFeature);
                    actualScoutPageAvailability = true;
                    RaisePropertyChanged(() => ScoutFeatureViewModel);
                }
                if (IsPageAvailable != actualScoutPageAvailability)
                {
                    IsPageAvailable = actualScoutPageAvailability;
                    var eventType = actualScoutPageAvailability ? ProductPageViewModelEventType.PageAvailable : ProductPageViewModelEventType.PageUnavailable;
                    ProductPageViewModelEventOccurred(this, new ProductPageViewModelEvent(eventType,"resScoutModeUpperCase"));
                }
                Logger.Debug("ScoutModePageViewModel OnSelectedEndpointsChanged done");
            }), DispatcherPriority.DataBind);
        }
 
        /// <summary>
        /// Gives keyboard focus to the Grid passed as the parameter, presumably so later key events
        /// reach it; any other parameter is ignored and exceptions are swallowed.
        /// </summary>
        private void MouseDown(object e)
        {

            try
            {
                if (e is Grid)
                {
                    Grid RECT_INFO = e as Grid;
                    RECT_INFO.Focus();

                }
            }
            catch (Exception)
            {

            }


        }

        /// <summary>
        /// One logger shared by all instances, named after the declaring type.
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }

}
