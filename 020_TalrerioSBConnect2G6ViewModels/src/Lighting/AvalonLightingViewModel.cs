/*
 * Drives a lighting settings page for one device. It edits the active lighting profile's motion,
 * single color and speed, and each edit is built into a LightingCommand that is sent to the device
 * and saved into the profile's first setting. Profile add, rename, revert, delete and select go
 * through the profile manager. Each of these sets the shared bUpdateUI flag, and EffectValueAction
 * ignores all input while that flag is set. NotifyControls then copies the profile's stored values
 * back into the bound properties. Custom color swatches are stored per device name, and their
 * number is capped by CurrentColorPredefinedCount.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using ZalnoBex.UI.Framework.Utils.Lighting;
using ZalnoBex.UI.Framework.Utils;
using ZalnoBex.UI.Framework.ViewModels.Lighting;
using ZalnoBex.UI.Framework.ViewModels;
using System.Windows;
using System.Collections.ObjectModel;
using Talrerio.Platform.Profiles.Audio;
using Talrerio.Platform.Profiles.Lighting;
using Talrerio.Platform.Lighting;
using System.Windows.Controls;
using Talrerio.Platform.Devices.Models;


namespace Talrerio.SBConnect2.G6.ViewModels.Lighting {
    public class AvalonLightingViewModel : LightingPageBaseViewModel {
        /// <summary>
        /// Only these four patterns can be picked in the page. UpdateLighting falls back to the
        /// first one, Solo, when neither an argument nor the base Motion gives a type.
        /// </summary>
        public override LightingPatternViewModel[] AvailableMotions { get; } =
            new[]
            {
            new LightingPatternViewModel(){Type = Pattern.Type.Solo, TitleResId = "resStrSolo"},
            new LightingPatternViewModel(){Type = Pattern.Type.Cycle, TitleResId = "resStrCycle"},
            new LightingPatternViewModel(){Type = Pattern.Type.Pulsate, TitleResId = "resStrLEDMotionPulsate"},
            new LightingPatternViewModel(){Type = Pattern.Type.PeakMeter, TitleResId = "resStrLEDMotionPeakMeter"}
            };

        /// <summary>
        /// Recomputed after every swatch change as CustomColors.Count below
        /// CurrentColorPredefinedCount. It is raised by hand, since the auto-property does not
        /// notify.
        /// </summary>
        public bool CanAddColor { get; set; } = true;
        public RelayCommand AddColorSwatchCommand { get; set; }
        public RelayCommand RemoveColorSwatchCommand { get; set; }

        public GalaSoft.MvvmLight.Command.RelayCommand ProfileMoreButton { get; set; }

        public ObservableCollection<ColorSwatch> CustomColors { get; set; }
        public ObservableCollection<ColorSectionViewModel> ColorSections { get; set; }
        /// <summary>
        /// A single section is what InitalizeColorSections builds, which matches the default One.
        /// </summary>
        public enum EColorSectionCount : uint { Zero = 0, One = 1, Five = 5, Seven = 7}
        public EColorSectionCount CurrentColorSectionCount { get; set; } = EColorSectionCount.One;
        /// <summary>
        /// The numeric value is the swatch cap. It is Seven by default and Four when the
        /// constructor sees a device named "G6".
        /// </summary>
        public enum EColorPredefinedCount : uint { Four = 4, Seven = 7 }
        public EColorPredefinedCount CurrentColorPredefinedCount { get; set; } = EColorPredefinedCount.Seven;
        /// <summary>
        /// Each value is the raw speed unit pushed to the device: UpdateLighting receives
        /// (int)AvaLonSpeed, so Normal sends 125.
        /// </summary>
        public enum LEDSpeed : int { Slowest = 10, Slower = 50, Slow = 90, Normal = 125, Fast = 160, Faster = 200, Fastest = 240 }


        public override RelayCommand EffectValueCommand { get; set; }

        protected List<LEDSpeed> listSpeed;
        public List<LEDSpeed> ListSpeed { get { return listSpeed; } }

        /// <summary>
        /// The setter marks isSpeedChanged, which the LEDSpeed branch of EffectValueAction
        /// consumes. NotifyControls writes this field directly, so loading a profile does not count
        /// as a user change.
        /// </summary>
        protected LEDSpeed _AvaLonSpeed = LEDSpeed.Slowest;
        public LEDSpeed AvaLonSpeed
        {
            get { return _AvaLonSpeed; }
            set
            {
                if (_AvaLonSpeed != value)
                {
                    _AvaLonSpeed = value;
                    isSpeedChanged = true;
                    RaisePropertyChanged(() => this.AvaLonSpeed);
                }
            }
        }
        /// <summary>
        /// Text view of the red channel for an input box. Text that does not parse as a byte, such
        /// as "300" or "abc", leaves the color unchanged, and the green and blue channels are kept.
        /// </summary>
        public string SelectedColorR
        {
            get { return SelectedColor.R + ""; }
            set
            {
                byte c = SelectedColor.R;
                if (Byte.TryParse(value, out c))
                {
                    SelectedColor = Color.FromRgb(c, SelectedColor.G, SelectedColor.B);
                }
            }
        }
        public string SelectedColorG
        {
            get { return SelectedColor.G + ""; }
            set
            {
                byte c = SelectedColor.G;
                if (Byte.TryParse(value, out c))
                {
                    SelectedColor = Color.FromRgb(SelectedColor.R, c, SelectedColor.B);
                }
            }
        }
        public string SelectedColorB
        {
            get { return SelectedColor.B + ""; }
            set
            {
                byte c = SelectedColor.B;
                if (Byte.TryParse(value, out c))
                {
                    SelectedColor = Color.FromRgb(SelectedColor.R, SelectedColor.G, c);
                }
            }
        }
        private Color selectedColor = Utility.GetResource("resTalrerioLogoColor", Colors.Green);
        /// <summary>
        /// There is no equality check, so every set raises the color and all three channel strings,
        /// even when the value is the same.
        /// </summary>
        public override Color SelectedColor
        {
            get { return this.selectedColor; }
            set
            {
                selectedColor = value;
                RaisePropertyChanged(() => this.SelectedColor);
                RaisePropertyChanged(() => this.SelectedColorR);
                RaisePropertyChanged(() => this.SelectedColorG);
                RaisePropertyChanged(() => this.SelectedColorB);
            }
        }
        private bool isColorPickerShow;
        public bool IsColorPickerShow
        {
            get { return isColorPickerShow; }
            set
            {
                isColorPickerShow = value;
                RaisePropertyChanged(() => this.IsColorPickerShow);
            }
        }

        /// <summary>
        /// Index into ColorSections, where -1 means no section is selected. Reading or writing it
        /// also sets the color picker's visibility, shown for any index above -1. The getter raises
        /// IsColorPickerShow on every read.
        /// </summary>
        private int selectedLEDColor;
        public int SelectedLEDColor
        {
            get
            {
                if (selectedLEDColor > -1)
                {
                    isColorPickerShow = true;
                    RaisePropertyChanged(() => this.IsColorPickerShow);
                }
                else
                {
                    isColorPickerShow = false;
                    RaisePropertyChanged(() => this.IsColorPickerShow);
                }
                return selectedLEDColor;
            }
            set
            {
                if (value != selectedLEDColor)
                {
                    selectedLEDColor = value;
                    if (selectedLEDColor > -1)
                    {
                        isColorPickerShow = true;
                        RaisePropertyChanged(() => this.IsColorPickerShow);
                    }
                    else
                    {
                        isColorPickerShow = false;
                        RaisePropertyChanged(() => this.IsColorPickerShow);
                    }
                    RaisePropertyChanged(() => this.SelectedLEDColor);
                }
            }
        }

        /// <summary>
        /// While true, EffectValueAction returns at once. Profile operations save the old value,
        /// set it and restore it afterwards, so nested calls leave the flag as they found it.
        /// </summary>
        bool bUpdateUI = false;


        /// <summary>
        /// Order matters here. The collections must exist before RestoreColorSwatches and
        /// InitalizeColorSections fill them, and the predefined count must be set before
        /// RestoreColorSwatches computes CanAddColor.
        /// </summary>
        public AvalonLightingViewModel(Device device) : base(device) {
            listSpeed = new List<LEDSpeed>();

            this.AddColorSwatchCommand = new RelayCommand(AddColorSwatch);
            this.RemoveColorSwatchCommand = new RelayCommand(RemoveColorSwatch);
            this.EffectValueCommand = new RelayCommand(EffectValueAction);
            ProfileMoreButton = new GalaSoft.MvvmLight.Command.RelayCommand(this.ProfileMore, false);

            if (device.DeviceName == "G6") {
                this.CurrentColorPredefinedCount = EColorPredefinedCount.Four;
                RaisePropertyChanged(() => this.CurrentColorSectionCount);
            }
            this.CustomColors = new ObservableCollection<ColorSwatch>();
            this.ColorSections = new ObservableCollection<ColorSectionViewModel>();

            this.RestoreColorSwatches();
            this.InitalizeColorSections();
            AddSpeed();
        }
        /// <summary>
        /// Nothing happens without an active profile id. A name is proposed by appending 1, 2, … to
        /// the localized default until no non-factory profile matches it case-insensitively. For
        /// example, if user profiles "X" and "x1" exist, the loop ends with "X2". The user can then
        /// edit the name or cancel before the profile is saved.
        /// </summary>
        protected override void AddNewProfile(object parameters) {
            if (this.profileManager?.GetActiveProfileId() == null)
                return;

            string strDefaultName = Utility.GetLocalizedValue<string>("resNewLightingProfile");

            var nameExist = false;
            var tryCount = 0;
            do
            {
                var strName = strDefaultName;
                if (tryCount > 0)
                    strName = strDefaultName + tryCount;

                nameExist = false;
                // Factory profiles are skipped, so a factory profile with the same name does not
                // force a numbered suffix.
                foreach (var item in ProfileList)
                {
                    if (item.Name.ToLower() == strName.ToLower() && item.Type != Profile.ProfileType.Factory)
                    {
                        nameExist = true;
                        tryCount++;
                        break;
                    }
                }

                if (!nameExist)
                    strDefaultName = strName;
            } while (nameExist);

            if (nameExist)
            {
                if (Utility.ShowMessageBox(Utility.GetLocalizedValue<string>("resStrConfirmOverwriteProfile"), null, MessageBoxButton.YesNo) != MessageBoxResult.Yes)
                    return;
            }


            // get all profile names
            var profileList = new List<Profile>();
            foreach (var profile in ProfileList)
            {
                profileList.Add(profile);
            }

            // strDefaultName is passed by ref and comes back holding the name the user confirmed.
            // A false result means the dialog was dismissed and no profile is created.
            if (!Utility.CreateRenameProfilePreset(true, "resStrAddNew", "resEnterProfileName", ref strDefaultName, null, null, null, profileList))
            {
                return;
            }

            // save setting to selected profile
            var presetId = profileManager.SaveNewProfile(strDefaultName);

            // update UI
            base.EditingProfileName = true;
        }

        /// <summary>
        /// Builds a fresh context menu on every click. User profiles get Delete and Rename, and any
        /// other type gets Revert. The click handlers read SelectedProfile when clicked, not when
        /// the menu is built.
        /// </summary>
        private void ProfileMore()    // comes from preset more button
        {
            var menu = new ContextMenu();
            menu.Style = Utility.GetResource<Style>("SBC2Style_ContextMenu");

            if (this.SelectedProfile.Type == Profile.ProfileType.User)
            {
                var item = new MenuItem();
                item.Header = Utility.GetLocalizedValue<string>("resStrDelete");
                item.Style = Utility.GetResource<Style>("SBC2Style_MenuItem");

                item.IsEnabled = this.SelectedProfile.Type == Profile.ProfileType.User;
                item.Click += (sender, e) => this.RemoveProfile(this.SelectedProfile);
                menu.Items.Add(item);

                item = new MenuItem();
                item.Style = Utility.GetResource<Style>("SBC2Style_MenuItem");
                item.Click += (sender, e) => this.RenameProfile(this.SelectedProfile);
                item.Header = Utility.GetLocalizedValue<string>("resStrRename");
                item.IsEnabled = this.SelectedProfile.Type == Profile.ProfileType.User;
                menu.Items.Add(item);
            }
            else
            {
                var item = new MenuItem();
                item.Header = Utility.GetLocalizedValue<string>("resRevert");
                item.Style = Utility.GetResource<Style>("SBC2Style_MenuItem");
                item.Click += (sender, e) => this.RevertProfile(this.SelectedProfile);
                item.IsEnabled = !(this.SelectedProfile.Type == Profile.ProfileType.User);
                menu.Items.Add(item);
            }

            menu.IsOpen = true;
        }

        /// <summary>
        /// The dialog edits a copy of the current name. The profile is updated only when the result
        /// is non-empty and differs by ordinal, case-sensitive comparison, so a change of case
        /// alone still counts as a rename.
        /// </summary>
        protected override void RenameProfile(object param) {
            // support rename profile
            string profileName = this.SelectedProfile.Name;
            // get all profile names
            var profileList = new List<Profile>();
            foreach (var profile in ProfileList)
            {
                profileList.Add(profile);
            }

            if (!Utility.CreateRenameProfilePreset(true, "resStrRename", "resRenamePreset", ref profileName,
                null, null, null, profileList))
                return;

            var curUpdateUI = bUpdateUI;
            bUpdateUI = true;
            if (!string.IsNullOrEmpty(profileName) && !profileName.Equals(this.SelectedProfile.Name)) {
                this.SelectedProfile.Name = profileName;

                profileManager.UpdateProfile(this.SelectedProfile);
                this.EditingProfileName = false;
            }

            bUpdateUI = curUpdateUI;
        }

        /// <summary>
        /// Arguments that are not a Profile are ignored, but the flag is still set and restored.
        /// </summary>
        protected override void RevertProfile(object param) {
            var curUpdateUI = bUpdateUI;
            bUpdateUI = true;

            if (param is Profile) {
                var profile = param as Profile;
                this.profileManager.RevertProfile(profile.Id, profile.SubId);
            }

            bUpdateUI = curUpdateUI;
        }

        /// <summary>
        /// Only an explicit Cancel aborts. Any other dialog result goes on to delete the profile,
        /// provided the argument is a Profile.
        /// </summary>
        protected override void RemoveProfile(object param)
        {
            if (Utility.ShowMessageBoxWithSpecificBtn(Utility.GetLocalizedValue<string>("resDeletProfileWarning"), Utility.GetLocalizedValue<string>("resStrDelete"), Utility.GetLocalizedValue<string>("resStrDelete"), MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
            {
                return;
            }

            var curUpdateUI = bUpdateUI;
            bUpdateUI = true;

            if (param is Profile)
            {
                var profile = param as Profile;
                this.profileManager.DeleteProfile(profile.Id, profile.SubId);
            }

            bUpdateUI = curUpdateUI;
        }

        /// <summary>
        /// Fills ListSpeed in ascending order, from Slowest to Fastest, which gives the options in
        /// the speed selector.
        /// </summary>
        private void AddSpeed()
        {
            listSpeed.Add(LEDSpeed.Slowest);
            listSpeed.Add(LEDSpeed.Slower);
            listSpeed.Add(LEDSpeed.Slow);
            listSpeed.Add(LEDSpeed.Normal);
            listSpeed.Add(LEDSpeed.Fast);
            listSpeed.Add(LEDSpeed.Faster);
            listSpeed.Add(LEDSpeed.Fastest);
        }

        /// <summary>
        /// Leaves ColorSections with exactly one entry, a copy of SelectedColor's ARGB values.
        /// Index 0 is therefore the only valid SelectedLEDColor.
        /// </summary>
        private void InitalizeColorSections()
        {
            this.ColorSections.Clear();

            byte r = 0, g = 0, b = 0,a;
            a = SelectedColor.A;
            r = SelectedColor.R;
            g = SelectedColor.G;
            b = SelectedColor.B;
            Color color = new Color();
            color = Color.FromArgb(a, r, g, b);

            var sec = new ColorSectionViewModel {Color = color};
            this.ColorSections.Add(sec);
        }

        /// <summary>
        /// A null result from storage keeps the current swatches. Either way CanAddColor is
        /// recomputed. For example, four stored swatches on a "G6" device give 4 &lt; 4, so
        /// CanAddColor is false.
        /// </summary>
        private void RestoreColorSwatches() {
            var colors = Talrerio.Platform.Storage.UserManager.Instance.UserSettingsIO.GetColorSwatches(this.device.DeviceName);
            if (colors != null) {
                this.CustomColors.Clear();
                colors.Select(c => new ColorSwatch { Color = c }).ToList().ForEach(e => this.CustomColors.Add(e));
            }
            this.CanAddColor = this.CustomColors.Count < (int)this.CurrentColorPredefinedCount;
            RaisePropertyChanged(() => this.CanAddColor);
        }

        /// <summary>
        /// The active id is built from the profile's Id and SubId. The control flags are then
        /// recomputed from the base Motion, and all bound values are reloaded from SelectedProfile
        /// through NotifyControls.
        /// </summary>
        protected override void SetProfileOnDevice(Profile profile) {
            var curUpdateUI = bUpdateUI;
            bUpdateUI = true;

            var newProfileId = new Talrerio.Platform.Profiles.Lighting.LightingProfileId(profile.Id, profile.SubId);
            this.profileManager?.SetActiveProfileId(newProfileId);

            UpdateControlsVisibility(Motion.Type, new Pattern(Motion.Type));
            NotifyControls();
            RaisePropertyChanged(() => this.SelectedProfile);
            bUpdateUI = curUpdateUI;
        }

        /// <summary>
        /// Only an int index is accepted. An index outside ProfileList is ignored, though
        /// SelectedProfile is still raised. A valid selection also stores lighting as enabled for
        /// the device and raises IsLightingEnabled.
        /// </summary>
        protected override void SelectProfile(object args) {
            if (args is int) {
                var curUpdateUI = bUpdateUI;
                bUpdateUI = true;

                var index = (int)args;
                if (index >= 0 && index < ProfileList.Count) {
                    var profile = ProfileList[index];
                    this.SetProfileOnDevice(profile);

                    Talrerio.Platform.Storage.UserManager.Instance.UserSettingsIO.SetLightingEnabled(lightingDevice.DeviceName, true);
                    RaisePropertyChanged(() => this.IsLightingEnabled);
                    NotifyControls();
                }

                RaisePropertyChanged(() => this.SelectedProfile);
                bUpdateUI = curUpdateUI;
            }
        }

        /// <summary>
        /// Single entry point for page edits. The runtime type of the parameter picks the branch:
        /// pattern, bool, color section, Color or LEDSpeed. Every branch is skipped while bUpdateUI
        /// is set.
        /// </summary>
        protected override void EffectValueAction(object parameters) {
            if (this.bUpdateUI) return;

            if (parameters is LightingPatternViewModel) {
                // Profiles that are not of type User keep their motion: the pattern branch returns
                // before anything is sent.
                if (this.SelectedProfile.Type != Profile.ProfileType.User)
                    return; // DEFAULT profile, read-only

                var motionVM = (LightingPatternViewModel)parameters;
                // update state / device
                UpdateLighting(pMotion: motionVM.Type);
            }
            else if (parameters is bool)
            {
                var lightEnable = (bool)parameters;
                SetLightingEnabled(lightEnable);
            }
            else if (parameters is ColorSectionViewModel) {
                // The color is taken from the section at SelectedLEDColor. The passed section
                // object only selects this branch.
                if (this.ColorSections.Count == 0)
                    return; //shouldn't happen, or it's a bug
                if (SelectedLEDColor == -1)
                    return;

                this.SelectedColor = this.ColorSections[this.SelectedLEDColor].Color;
            }
            else if (parameters is Color) {
                var color = (Color)parameters;
                if (this.ColorSections.Count == 0)
                    return; //shouldn't happen, or it's a bug
                if (SelectedLEDColor == -1)
                    return;
                // A color equal to the selected section's current color stops here, so nothing is
                // stored or sent.
                if (this.ColorSections[SelectedLEDColor].Color == color)
                    return;

                // The color's string form is stored as the device's lighting preset id before the
                // UI and the device are updated.
                Talrerio.Platform.Storage.UserManager.Instance.UserSettingsIO.SetLightingPresetId(this.device.DeviceName, color.ToString());
                this.SelectedColor = color;

                this.ColorSections[SelectedLEDColor].Color = SelectedColor;
                this.RaisePropertyChanged(() => this.SelectedLEDColor);

                // update state / device
                UpdateLighting(pColor: SelectedColor);


            }
            else if (parameters is LEDSpeed) {
                // The pushed value is AvaLonSpeed, not the parameter. Without a pending change
                // from the setter, the call does nothing, and the flag is cleared after sending.
                if (!isSpeedChanged)
                    return;

                RaisePropertyChanged(() => this.AvaLonSpeed);
                UpdateLighting(pSpeed: (int)AvaLonSpeed);
                isSpeedChanged = false;
            }
        }

        /// <summary>
        /// Maps a raw device speed onto the enum bucket whose value is the first one at or above
        /// it. For example, 100 is above 90 but at most 125, so it maps to Normal, and 0 to 10 map
        /// to Slowest. Values above 240 match no branch and return the initial Slowest.
        /// </summary>
        private LEDSpeed ConvertUnitToEnumCurrentSpeed(uint speed)
        {
            LEDSpeed type = LEDSpeed.Slowest;
            if (speed <= (int)LEDSpeed.Slowest)
            {
                return LEDSpeed.Slowest;
            }
            else if (speed == (int)LEDSpeed.Slowest + 1 || speed <= (int)LEDSpeed.Slower)
            {
                return LEDSpeed.Slower;
            }
            else if (speed == (int)LEDSpeed.Slower + 1 || speed <= (int)LEDSpeed.Slow)
            {
                return LEDSpeed.Slow;
            }
            else if (speed == (int)LEDSpeed.Slow + 1 || speed <= (int)LEDSpeed.Normal)
            {
                return LEDSpeed.Normal;
            }
            else if (speed == (int)LEDSpeed.Normal + 1 || speed <= (int)LEDSpeed.Fast)
            {
                return LEDSpeed.Fast;
            }
            else if (speed == (int)LEDSpeed.Fast + 1 || speed <= (int)LEDSpeed.Faster)
            {
                return LEDSpeed.Faster;
            }
            else if (speed == (int)LEDSpeed.Faster + 1 || speed <= (int)LEDSpeed.Fastest)
            {
                return LEDSpeed.Fastest;
            }
            return type;
        }
        /// <summary>
        /// Each argument left null falls back to the current state: motion to the base Motion, then
        /// to the first available motion; speed to base Speed; color to SelectedColor. Assumes
        /// SelectedProfile has at least one entry in Settings.
        /// </summary>
        private void UpdateLighting(Pattern.Type? pMotion = null, int? pSpeed = null, Color? pColor = null)
        {
            var motion = pMotion ?? base.Motion?.Type ?? this.AvailableMotions.First().Type;
            int speed = pSpeed ?? base.Speed;
            var color = pColor ?? SelectedColor;

            // no updates to device/state required
            if (motion.Equals(base.Motion?.Type) && color.Equals(SelectedProfile.Settings[0].ColorGroups?.FirstOrDefault()?.ColorLayers?.FirstOrDefault()?.Color)
                && speed.Equals(SelectedProfile.Settings[0].Speed))
                return;

            var builder = new LightingCommand.Builder().Pattern(motion);

            var pattern = new Pattern(motion);
            var profile = base.SelectedProfile;

            // Must run before the checks below, because it resets IsColorAvailable, IsSingleColor
            // and IsSpeedAvailable for the new motion.
            UpdateControlsVisibility(motion, pattern);

            // Color is added to the command, and stored, only when the pattern takes a color and
            // is single-color. Otherwise the profile's color groups stay as they were.
            if (base.IsColorAvailable)
            {
                if (base.IsSingleColor)
                {
                    var colorGroups = GetSingleColorGroup(color);
                    builder.Color(colorGroups);

                    if (profile != null)
                        profile.Settings[0].ColorGroups = colorGroups;
                }
            }

            if (base.IsSpeedAvailable)
            {
                builder.Speed((uint)speed);
                if (profile != null)
                    profile.Settings[0].Speed = (uint)speed;
            }

            // The command goes to the device first. Afterwards the pattern fields are written into
            // the profile's first setting, and the profile is saved through the profile manager.
            var cmd = builder.Build();
            lightingDevice.Set(cmd);

            if (profile != null)
            {
                profile.Settings[0].GlobalPattern = pattern.GlobalPatternMode;
                profile.Settings[0].Pattern = pattern.PatternLED;

                profileManager.UpdateProfile(profile);
            }
        }

        /// <summary>
        /// Wraps one color as a list holding one group with one layer, the shape the builder and
        /// the profile settings expect for a single color.
        /// </summary>
        private List<ColorGroup> GetSingleColorGroup(Color color)
        {
            var colorGroups = new List<ColorGroup>();
            var colorGroup = new ColorGroup();
            colorGroup.ColorLayers = new List<ColorLayer>();
            var colorLayer = new ColorLayer();
            colorLayer.Color = color;
            colorGroup.ColorLayers.Add(colorLayer);
            colorGroups.Add(colorGroup);

            return colorGroups;
        }

        /// <summary>
        /// Sets the three base flags and raises each one by hand so bound controls refresh. Speed
        /// and color availability come from the Pattern, and single-color from the motion type.
        /// </summary>
        private void UpdateControlsVisibility(Pattern.Type motion, Pattern pattern)
        {
            base.IsSingleColor = CheckIsSingleColor(motion);
            base.IsSpeedAvailable = pattern.SpeedAvailable;
            base.IsColorAvailable = pattern.ColorAvailable;

            RaisePropertyChanged(() => this.IsSingleColor);
            RaisePropertyChanged(() => this.IsSpeedAvailable);
            RaisePropertyChanged(() => this.IsColorAvailable);
        }

        /// <summary>
        /// Wave is the only motion treated as multi-color. Every other type counts as single-color.
        /// </summary>
        private bool CheckIsSingleColor(Pattern.Type motion)
        {
            if (motion == Pattern.Type.Wave)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reloads the bound properties from SelectedProfile.Settings[0]. The speed bypasses the
        /// AvaLonSpeed setter and clears isSpeedChanged, so a later LEDSpeed command does not
        /// resend it.
        /// </summary>
        protected override void NotifyControls() {
            this.RaisePropertyChanged(() => this.Motion);

            speed = (int)SelectedProfile.Settings[0].Speed;
            _AvaLonSpeed = ConvertUnitToEnumCurrentSpeed((uint)speed);
            RaisePropertyChanged(() => this.AvaLonSpeed);
            isSpeedChanged = false;
            RaisePropertyChanged(() => this.Speed);

            // SelectedColors is replaced only when the profile has a color layer list. A missing
            // group keeps the previous collection.
            var colors = SelectedProfile.Settings[0].ColorGroups?.FirstOrDefault()?.ColorLayers?.Select(layer => layer.Color)?.ToList();
            if (colors != null) {
                this.SelectedColors = new ObservableCollection<Color>(colors);
                RaisePropertyChanged(() => this.SelectedColors);
            }
            // A profile without a stored color falls back to the logo color resource, and to red
            // if that resource is missing.
            this.SelectedColor = SelectedProfile.Settings[0].ColorGroups?.FirstOrDefault()?.ColorLayers?.FirstOrDefault()?.Color ?? Utility.GetResource("resTalrerioLogoColor", Colors.Red);
            this.RaisePropertyChanged(() => this.SelectedColor);
            
            if (this.ColorSections == null)
                return;
            if (this.ColorSections.Count == 0)
                return; //shouldn't happen, or it's a bug
            // The selected section is only updated when one is selected. Index -1 leaves all
            // sections untouched.
            if (SelectedLEDColor == -1)
                return;

            this.ColorSections[SelectedLEDColor].Color = SelectedColor;
            this.RaisePropertyChanged(() => this.SelectedLEDColor);
        }

        /// <summary>
        /// A full list stops the add. Otherwise the current SelectedColor is appended, CanAddColor
        /// is recomputed, and the whole list is saved for this device.
        /// </summary>
        private void AddColorSwatch(object parameter) {
            if (this.CustomColors.Count >= (int)this.CurrentColorPredefinedCount)
                return;
            this.CustomColors.Add(new ColorSwatch { Color = this.SelectedColor });
            this.CanAddColor = this.CustomColors.Count < (int)this.CurrentColorPredefinedCount;
            RaisePropertyChanged(() => this.CanAddColor);
            Talrerio.Platform.Storage.UserManager.Instance.UserSettingsIO.SetColorSwatches(this.device.DeviceName, this.CustomColors.Select(c => c.Color).ToList());
        }
        /// <summary>
        /// Arguments that are not a ColorSwatch are ignored. After a removal, CanAddColor is
        /// recomputed, so a full list allows adding again, and the remaining list is saved.
        /// </summary>
        private void RemoveColorSwatch(object parameter) {
            if (parameter is ColorSwatch) {
                this.CustomColors.Remove((ColorSwatch)parameter);
                this.CanAddColor = this.CustomColors.Count < (int)this.CurrentColorPredefinedCount;
                RaisePropertyChanged(() => this.CanAddColor);
                Talrerio.Platform.Storage.UserManager.Instance.UserSettingsIO.SetColorSwatches(this.device.DeviceName, this.CustomColors.Select(c => c.Color).ToList());
            }
        }
    }
}
