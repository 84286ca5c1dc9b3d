/*
 * Drives a lighting colour page through the first CDC unit found for a device. On construction it
 * reads the unit's static LED colour and checks whether the unit exposes an LED button. It then
 * restores the on/off state from user settings or from that button. Turning lighting off uses the
 * button when available and otherwise sends black; turning it on uses the button or resends
 * SelectedColor. Button notifications are queued onto the captured dispatcher, and every on/off
 * change is saved to user settings and raised through OnLightingValueChanged.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using Talrerio.Platform.Devices;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Models.CDCDevices;
using Talrerio.Platform.Storage;
using static CTCDCLibrary;
using ZalnoBex.UI.Framework.Utils;
using ZalnoBex.UI.Framework.ViewModels;
using ZalnoBex.UI.Framework.ViewModels.Lighting;
using ZalnoBex.UI.Framework.UserControls;
using Talrerio.Platform.Devices.Units;
using System.Threading.Tasks;

namespace Talrerio.SXFiConnect.SX.ViewModels.Lighting
{
    public class LightingColorPageViewModel : ProductPageViewModel
    {
        private static readonly log4net.ILog Logger =
            log4net.LogManager.GetLogger(
                System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Captured during type initialization, so it is the dispatcher of the thread that first
        /// uses this class; device button callbacks are posted to it.
        /// </summary>
        protected static readonly Dispatcher mainThreadDispatcher = Dispatcher.CurrentDispatcher;

        private bool isLightingEnabled;
        /// <summary>
        /// Starting colour only; InitializeLightingDevice replaces it with the device colour or the
        /// fallback once a unit is found.
        /// </summary>
        private Color selectedColor = Utility.GetResource("resTalrerioLogoColor", Colors.Red);

        protected CDCConnection lightingDevice;
        /// <summary>
        /// True when the unit reports the LED button feature. It decides whether on/off goes
        /// through the button state or through the colour.
        /// </summary>
        private bool isLightingButtonAvailable;

        public virtual RelayCommand EffectValueCommand { get; set; }
        public RelayCommand FocusGridCommand { get; set; }

        public event OnLightingValueChanged OnLightingValueChanged;

        public bool IsLightingEnabled
        {
            get { return isLightingEnabled; }
            set
            {
                isLightingEnabled = value;
                RaisePropertyChanged(() => IsLightingEnabled);
            }
        }

        public Color SelectedColor
        {
            get { return selectedColor; }
            set
            {
                selectedColor = value;
                RaisePropertyChanged(() => SelectedColor);
            }
        }

        public string DeviceName { get; private set; }
        
        public LightingColorPageViewModel(Device device) : base(device)
        {
            FocusGridCommand = new RelayCommand(MouseDown);
            EffectValueCommand = new RelayCommand(EffectValueAction);

            Logger.Debug("Initialize InitializeLightingDevice Start");

            InitializeLightingDevice(device);

            // Without a unit the page is marked unavailable and the rest is skipped, so DeviceName
            // stays null and nothing is sent to a device.
            if (lightingDevice == null)
            {
                Logger.Debug("No LightingDevice found. Invalidate LightingPage viewmodel");
                IsPageAvailable = false;
                return;
            }

            Logger.Debug("Initialize RestoreEnabledState Start");
            // Must run after InitializeLightingDevice, since it relies on
            // isLightingButtonAvailable and writes through lightingDevice.
            RestoreEnabledState();
            Logger.Debug("Initialize End");
            
            DeviceName = device.DeviceName;
        }

        private void RestoreEnabledState()
        {
            // The saved setting is the default. A readable button state replaces it, and a failed
            // button read keeps the saved value.
            bool isLightingEnabled = UserManager.Instance.UserSettingsIO.GetLightingEnabled(device.DeviceName);
            try
            {
                if (isLightingButtonAvailable)
                {
                    isLightingEnabled = GetButtonState();
                }
            }
            catch(Exception e)
            {
                Logger.Error("Failed to get led button state from device", e);
            }

            // Re-applies the state to the device and to the settings, not just to the property.
            SetLightingEnabled(isLightingEnabled);
        }

        protected void InitializeLightingDevice(Device device)
        {
            // Only the first unit is used; this is null when the device has none.
            lightingDevice = CDCConnection.Manager.Instance.GetDeviceUnits(device).FirstOrDefault();
            if (lightingDevice != null)
            {
                lightingDevice.DeviceUnitStateChangedHandler += OnDeviceUnitStateChanged;
                lightingDevice.OnCDCDeviceEvent += OnCDCDeviceEvent;

                try
                {
                    SelectedColor = GetColor();
                }
                catch (Exception e)
                {
                    // If the colour cannot be read, the fallback is both shown and written to the
                    // device so the two agree.
                    Logger.Info("Failed retrieving color from device", e);
                    SelectedColor = RetrieveFallbackColor();
                    SetColor(SelectedColor);
                }

                try
                {
                    // The feature query runs on a thread-pool task and this call blocks until it
                    // finishes. On failure isLightingButtonAvailable stays false, so on/off falls
                    // back to colour.
                    isLightingButtonAvailable = Task.Run(() => lightingDevice.GetFeatures()).GetAwaiter().GetResult().Contains(CTCDCBUTTON_ID.CTCDCBUTTON_ID_Led);
                }
                catch(Exception e)
                {
                    Logger.Info("Failed retrieving lighting button availability from device", e);
                }
            }
        }

        private void OnCDCDeviceEvent(object args)
        {
            // Handling is queued on the captured dispatcher rather than run on the thread that
            // raised the event.
            mainThreadDispatcher.BeginInvoke(DispatcherPriority.Normal,
            new Action(
                delegate
                {
                    if (args is ButtonCallbackArgs)
                    {
                        ButtonCallbackArgs arg = (ButtonCallbackArgs)args;
                        // Only LED button-state messages are handled; other messages and other
                        // argument types are ignored.
                        if(arg.Msg == CTCDCNOTIFYPROCMSG.CTCDCNOTIFYPROCMSG_ButtonState &&
                            arg.Id == CTCDCBUTTON_ID.CTCDCBUTTON_ID_Led)
                        {
                            var isLightingEnabled = arg.State == CTCDCBUTTON_STATE.CTCDCBUTTON_STATE_On;
                            // Besides updating the property, this sends the reported state back to
                            // the button, saves it and raises OnLightingValueChanged.
                            SetLightingEnabled(isLightingEnabled);
                        }
                    }
                }));
        }

        private System.Windows.Media.Color RetrieveFallbackColor()
        {
            // The preset id holds a colour saved by EffectValueAction as Color.ToString text,
            // which ColorConverter parses back. An unparsable value is ignored and the per-device
            // default is used.
            string presetId = UserManager.Instance.UserSettingsIO.GetLightingPresetId(device.DeviceName);
            if (!string.IsNullOrEmpty(presetId))
            {
                try
                {
                    return (Color)ColorConverter.ConvertFromString(presetId);
                }
                catch
                {
                }
            }

            // Per-device defaults chosen by device name, with white for any other name.
            switch (device.DeviceName)
            {
                case "SX3":
                    return (Color)ColorConverter.ConvertFromString("#FF00FFFF");
                case "SX1":
                    return (Color)ColorConverter.ConvertFromString("#FF00FFFF");
                case "SX2":
                    return (Color)ColorConverter.ConvertFromString("#FFFFFFFF");
                default:
                    return Colors.White;
            }
        }

        private void OnDeviceUnitStateChanged(DeviceUnitState deviceUnitState)
        {
            Logger.Debug("OnDeviceUnitStateChanged " + deviceUnitState);

            // States other than added and removed leave IsPageAvailable unchanged.
            switch (deviceUnitState)
            {
                case DeviceUnitState.DeviceUnitAdded:
                    {
                        IsPageAvailable = true;
                        break;
                    }

                case DeviceUnitState.DeviceUnitRemoved:
                    IsPageAvailable = false;
                    break;
            }
        }

        protected virtual void EffectValueAction(object parameters)
        {
            // A colour choice is saved as the preset id and sent to the device. A bool switches
            // lighting on or off, and any other parameter is ignored.
            if (parameters is ColorChooserEventArgs)
            {
                var args = (ColorChooserEventArgs)parameters;
                var color = args.Color;

                UserManager.Instance.UserSettingsIO.SetLightingPresetId(device.DeviceName, color.ToString());
                SetColor(color);
            }
            else if (parameters is bool)
            {
                var isLightingEnabled = (bool)parameters;
                SetLightingEnabled(isLightingEnabled);
            }

        }

        private void SetLightingEnabled(bool turnedOn)
        {
            // For example, turnedOn false without a button sends black but leaves SelectedColor as
            // it was, so turning on later resends the previous colour. With a button, only the
            // button state changes.
            if (!turnedOn)
            {
                if (isLightingButtonAvailable)
                {
                    SetButtonState(false);
                }
                else
                {
                    SetColor(Colors.Black);
                }
            }
            else if (isLightingButtonAvailable)
            {
                SetButtonState(true);
            }
            else
            {
                SetColor(SelectedColor);
            }

            // Saving, updating the property and raising the event happen on every call, including
            // calls triggered by device notifications.
            UserManager.Instance.UserSettingsIO.SetLightingEnabled(device.DeviceName, turnedOn);
            IsLightingEnabled = turnedOn;

            OnLightingValueChanged?.Invoke(turnedOn);
        }

        private void SetColor(Color color)
        {
            // Copies the four WPF channels one to one into the device colour struct.
            CTColour Color = new CTColour { bAlpha = color.A, bBlue = color.B, bGreen = color.G, bRed = color.R };

            // The lambda fills the command parameter with the given colour and sets its persistent
            // flag.
            lightingDevice.SetValue<CTColour, CTCDCCMDPARAM_SetLedColourStatic>(CTCDCCMD.CTCDCCMD_SetLedColourStatic,
                (c, v) =>
                {
                    c.colour = v;
                    c.fPersistent = true;
                    return c;
                },
                null,
                0,
                null,
                Color);
        }

        private void SetButtonState(bool enabled)
        {
            lightingDevice.SetValue<CTCDCBUTTON_STATE, CTCDCCMDPARAM_SetButtonState>(CTCDCCMD.CTCDCCMD_SetButtonState,
                (c, v) =>
                {
                    c.id = CTCDCBUTTON_ID.CTCDCBUTTON_ID_Led;
                    c.state = v;
                    return c;
                },
                null,
                0,
                null,
                enabled ? CTCDCBUTTON_STATE.CTCDCBUTTON_STATE_On : CTCDCBUTTON_STATE.CTCDCBUTTON_STATE_Off);
        }

        private bool GetButtonState()
        {
            // Asks for the LED button's state and returns true only when it is On; any other state
            // reads as off.
            return lightingDevice.GetValue<CTCDCBUTTON_STATE, CTCDCCMDPARAM_GetButtonState>(CTCDCCMD.CTCDCCMD_GetButtonState,
                c =>
                {
                    c.id = CTCDCBUTTON_ID.CTCDCBUTTON_ID_Led;
                    return c;
                },
                null,
                0,
                c =>
                {
                    return c.state;
                }) == CTCDCBUTTON_STATE.CTCDCBUTTON_STATE_On;
        }

        private Color GetColor()
        {
            // The request sets the persistent flag before the read, and the colour is taken from
            // the returned parameter.
            CTColour col = lightingDevice.GetValue<CTColour, CTCDCCMDPARAM_GetLedColourStatic>(
                CTCDCCMD.CTCDCCMD_GetLedColourStatic,
                c => {
                    c.fPersistent = true;
                    return c;
                },
                null,
                0,
                c => {
                    return c.colour;
                });

            // Maps the channels back one to one, mirroring SetColor.
            return new Color
            {
                A = col.bAlpha,
                B = col.bBlue,
                G = col.bGreen,
                R = col.bRed
            };
        }

        /// <summary>
        /// Endpoint selection changes are ignored by this page.
        /// </summary>
        protected override void OnSelectedEndpointsChanged(DeviceEvent deviceEvent)
        {
        }

        public override void OnDestroy()
        {
            Cleanup();
        }

        public override void Cleanup()
        {
            // Detaches the unit-state handler; when no unit was found there is nothing to detach.
            if (lightingDevice != null)
            {
                lightingDevice.DeviceUnitStateChangedHandler -= OnDeviceUnitStateChanged;
            }
        }

        private void MouseDown(object e)
        {
            try
            {
                // Focuses the grid passed as command parameter. Other parameters do nothing, and
                // any exception is swallowed.
                if (e is System.Windows.Controls.Grid)
                {
                    (e as System.Windows.Controls.Grid).Focus();
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
