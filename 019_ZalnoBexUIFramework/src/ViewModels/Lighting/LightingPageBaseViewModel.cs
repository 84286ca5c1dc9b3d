/*
 * Drives a device's lighting page by keeping the profile list, the active profile and the color,
 * speed and pattern controls in step with one lighting device. The constructor locates the USB
 * lighting unit, loads profiles from a shared profile manager and restores the saved on/off state.
 * UI commands funnel through EffectValueAction into UpdateLighting, which builds a lighting
 * command, sends it to the device and writes the same values back into the active profile. Profile
 * changes flow the other way through SetProfileOnDevice and NotifyControls, which refresh every
 * bound property from the first settings entry of the active profile.
 */
using Talrerio.Platform.Cloud;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Units;
using Talrerio.Platform.Lighting;
using static Talrerio.Platform.Lighting.Library.CTLEDCommon;
using Talrerio.Platform.Profiles.Lighting;
using Talrerio.Platform.Storage;
using ZalnoBex.UI.Framework.UserControls;
using ZalnoBex.UI.Framework.Utils;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Threading;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;


namespace ZalnoBex.UI.Framework.ViewModels.Lighting
{
    public abstract class LightingPageBaseViewModel : ProductPageViewModel
    {
        #region LightingPage type

        /// <summary>
        /// Raised by SetLightingEnabled with the new bool state, so listeners can feed it to their
        /// own LightingValueChanged.
        /// </summary>
        public event OnLightingValueChanged OnLightingValueChanged;
        /// <summary>
        /// A bool argument only refreshes the enabled flag, and a LightingProfileId refreshes all
        /// controls from the active profile. Any other argument type is ignored.
        /// </summary>
        public void LightingValueChanged(object args)
        {
            if (args is bool)
            {
                RaisePropertyChanged(() => IsLightingEnabled);
            }
            else if (args is LightingProfileId)
            {
                NotifyControls();
            }
        }
        #endregion
        #region Data Source

        public bool IsLightingEnabled
        {
            get
            {
                // Read from user settings on every get, and false whenever no lighting device was
                // found.
                return lightingDevice != null && UserManager.Instance.UserSettingsIO.GetLightingEnabled(lightingDevice.DeviceName);
            }
        }

        public bool IsSingleColor { get; set; } = false;
        public bool IsColorAvailable { get; set; } = false;
        public bool IsSpeedAvailable { get; set; } = false;
        public ObservableCollection<Color> SelectedColors { get; set; } = null;
        /// <summary>
        /// Looks up the pattern that matches the active profile's first setting. It is null when
        /// AvailableMotions has no such entry, which is why callers fall back to
        /// AvailableMotions.First().
        /// </summary>
        public LightingPatternViewModel Motion
        {
            get
            {
                return AvailableMotions.FirstOrDefault(e => e.Type == SelectedProfile.Settings[0].PatternType);
            }
        }

        /// <summary>
        /// Backing field for Speed. NotifyControls writes it directly so that a refresh from the
        /// profile is not mistaken for a user change.
        /// </summary>
        protected int speed;
        /// <summary>
        /// Set only by the Speed setter and cleared after a slider command is applied, so
        /// EffectValueAction pushes speed to the device only after the user has actually moved the
        /// slider.
        /// </summary>
        protected bool isSpeedChanged;
        public int Speed
        {
            get
            {
                return speed;
            }
            set
            {
                if (speed != value)
                {
                    speed = value;
                    isSpeedChanged = true;
                    RaisePropertyChanged(() => Speed);
                }
            }
        }

        public ObservableCollection<Profile> ProfileList { get; set; }
        public Profile SelectedProfile
        {
            get
            {
                // The active profile is matched by both Id and SubId on every read. The getter
                // returns null when the list has no matching entry.
                LightingProfileId profileId = profileManager?.GetActiveProfileId();
                Profile selectedProfile = ProfileList?.FirstOrDefault(e => (e.Id == profileId.Id) && (e.SubId == profileId.SubId));
                return selectedProfile;
            }
            set
            {
            }
        }

        protected bool editingProfileName = false;
        public bool EditingProfileName
        {
            get
            {
                return editingProfileName;
            }
            set
            {
                editingProfileName = value;
                RaisePropertyChanged(() => EditingProfileName);
            }
        }

        /// <summary>
        /// Supplied by each derived page; SetProfileOnDevice and UpdateLighting require at least
        /// one entry for their fallback.
        /// </summary>
        public abstract LightingPatternViewModel[] AvailableMotions { get; }

        /// <summary>
        /// Falls back to red when the logo color resource is missing; NotifyControls uses the same
        /// fallback.
        /// </summary>
        public virtual Color SelectedColor { get; set; } = Utility.GetResource<Color>("resTalrerioLogoColor", Colors.Red);
        #endregion
        #region ICommand

        public RelayCommand ProfileMoreButtonCommand { get; set; }
        public RelayCommand RenameProfileCommand { get; set; }
        public RelayCommand AddNewProfileCommand { get; private set; }
        public RelayCommand RemoveProfileCommand { get; private set; }
        public RelayCommand RevertProfileCommand { get; private set; }
        public RelayCommand SelectProfileCommand { get; private set; }
        public virtual RelayCommand EffectValueCommand { get; set; }
        public RelayCommand FocusGridCommand { get; set; }
        #endregion
        #region Member variable

        /// <summary>
        /// One logger shared by all instances, named after the declaring type.
        /// </summary>
        private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        protected ProfileManager profileManager;
        protected LightingDevice lightingDevice;
        #endregion
        public LightingPageBaseViewModel(Device device) : base(device)
        {
            // The commands are created before the device check so bindings exist even when the
            // page ends up unavailable.
            RenameProfileCommand = new RelayCommand(RenameProfile);
            AddNewProfileCommand = new RelayCommand(AddNewProfile);
            RemoveProfileCommand = new RelayCommand(RemoveProfile);
            RevertProfileCommand = new RelayCommand(RevertProfile);
            EffectValueCommand = new RelayCommand(EffectValueAction);
            SelectProfileCommand = new RelayCommand(SelectProfile);
            FocusGridCommand = new RelayCommand(MouseDown);
            ProfileMoreButtonCommand = new RelayCommand(ProfileMore);



            Logger.Debug("Initialize InitializeLightingDevice Start");
            InitializeLightingDevice(device);
            // Without a lighting unit the constructor stops here, leaving profileManager null; the
            // null-conditional uses elsewhere and the checks in Cleanup rely on this.
            if (lightingDevice == null)
            {
                Logger.Debug("No LightingDevice found. Invalidate LightingPage viewmodel");
                IsPageAvailable = false;
                return;
            } 
            Logger.Debug("Initialize LightingProfileManager Start");
            profileManager = ProfileManagerPool.Instance.GetProfileManager(lightingDevice);
            // Init must run before InitializeProfiles, which reads the profile list and the active
            // profile id from the manager.
            profileManager.Init();
            InitializeProfiles();

            Logger.Debug("Initialize RestoreEnabledState Start");
            // Runs after the profiles are loaded, because re-enabling goes through GetProfileById
            // and needs a populated ProfileList.
            RestoreEnabledState();
            profileManager.ProfileListChangedHandler += ProfileListChangedHandler;

            Logger.Debug("Initialize End");
        }

        private void ProfileMore(object args)
        {
            // The command argument is the clicked element, and its DataContext is the profile the
            // menu acts on.
            Profile profile = (Profile)((FrameworkElement)args).DataContext;
            ContextMenu cm = new ContextMenu();
            cm.Style = Utility.GetResource<Style>("SXStyle_ContextMenu");

            MenuItem mi1 = new MenuItem();
            MenuItem mi2 = new MenuItem();

            mi1.Style = Utility.GetResource<Style>("SXStyle_MenuItem");
            mi2.Style = Utility.GetResource<Style>("SXStyle_MenuItem");

            mi1.Click += (sender, e) =>
            {
                RemoveProfile(profile);
            };
            mi2.Click += (sender, e) =>
            {
                RevertProfile(profile);
            };

            mi1.Header = Utility.GetLocalizedValue<string>("resDelete");
            mi2.Header = Utility.GetLocalizedValue<string>("resRevert");
            // Delete is shown only for non-default profiles and Revert only for default ones, so
            // exactly one item is visible.
            mi1.Visibility = profile.Type != Profile.ProfileType.DEFAULT ? Visibility.Visible : Visibility.Collapsed;
            mi2.Visibility = profile.Type == Profile.ProfileType.DEFAULT ? Visibility.Visible : Visibility.Collapsed;
            cm.Items.Add(mi1);
            cm.Items.Add(mi2);
            cm.IsOpen = true;
            cm.PlacementTarget = (FrameworkElement)args;
            cm.IsOpen = true;



        }

        protected virtual void SelectProfile(object args)
        {
            if (args is int)
            {
                int index = (int)args;
                // An out-of-range index changes nothing, but SelectedProfile is still raised so
                // the view can resync its selection.
                if (index >= 0 && index < ProfileList.Count)
                {
                    Profile profile = ProfileList[index];
                    SetProfileOnDevice(profile);
                    // Choosing a profile also turns lighting on in the user settings.
                    UserManager.Instance.UserSettingsIO.SetLightingEnabled(lightingDevice.DeviceName, true);
                    RaisePropertyChanged(() => IsLightingEnabled);
                    NotifyControls();
                }
                RaisePropertyChanged(() => SelectedProfile);
            }
        }

        private void RestoreEnabledState()
        {
            bool isLightingEnabled = UserManager.Instance.UserSettingsIO.GetLightingEnabled(lightingDevice.DeviceName);
            SetLightingEnabled(isLightingEnabled);
        }

        private void ProfileListChangedHandler()
        {
            InitializeProfiles();
        }

        protected void InitializeLightingDevice(Device device)
        {
            lightingDevice = LightingUtility.GetLightingDevice(device);
            if (lightingDevice != null)
            {
                lightingDevice.DeviceUnitStateChangedHandler += OnDeviceUnitStateChanged;
            }
        }
        private void OnDeviceUnitStateChanged(DeviceUnitState deviceUnitState)
        {
            Logger.Debug(string.Format("OnDeviceUnitStateChanged {0}", deviceUnitState));
            bool oldState = IsPageAvailable;
            // Ready marks the page available and reapplies the active profile, falling back to the
            // first profile. Unavailable hides the page, and other states are ignored.
            switch (deviceUnitState)
            {
                case DeviceUnitState.Ready:
                    IsPageAvailable = true;
                    LightingProfileId selectedProfile = profileManager?.GetActiveProfileId();
                    Profile profile = GetProfileById(selectedProfile);
                    SetProfileOnDevice(profile);
                    break;

                case DeviceUnitState.Unavailable:
                    IsPageAvailable = false;
                    break;
            }
        }
        protected void InitializeProfiles()
        {
            List<Profile> list = profileManager?.GetProfileList();
            // CUSTOM profiles come before profiles of any other type. CUSTOM profiles are ordered
            // by Name and the others by Id; for example, custom "B", default "X" and custom "A"
            // sort to A, B, X.
            list.Sort((a, b) =>
            {
                return a.Type != b.Type ? a.Type == Profile.ProfileType.CUSTOM ? -1 : 1
                        : a.Type == Profile.ProfileType.CUSTOM ? a.Name.CompareTo(b.Name) : a.Id.CompareTo(b.Id);
            });
            if (ProfileList != null)
            {
                // The old collection is emptied before being replaced, so views still bound to it
                // see an empty list.
                ProfileList.Clear();
            }
            ProfileList = new ObservableCollection<Profile>(list);
            InitProfileNames();
            LightingProfileId selectedProfile = profileManager?.GetActiveProfileId();
            Profile profile = GetProfileById(selectedProfile);
            // After a reload the active profile is applied again, or the first profile if the
            // active one no longer exists.
            SetProfileOnDevice(profile);
        }
        private Profile GetProfileById(LightingProfileId profile)
        {
            // Matches on both Id and SubId. When nothing matches, the first profile is returned,
            // so ProfileList must not be empty.
            Profile p = ProfileList.FirstOrDefault(e => (e.Id == profile.Id) && (e.SubId == profile.SubId));
            if (p != null && ProfileList.Contains(p))
            {
                return p;
            }
            return ProfileList[0];
        }

        private void InitProfileNames()
        {
            foreach (Profile p in ProfileList)
            {
                // Default profiles and the profile with Id "Personal" get their Id as display name
                // when their Name is null or empty.
                if (p.Type == Profile.ProfileType.DEFAULT || p.Id == "Personal")
                {
                    string name = p.Name;
                    p.Name = string.IsNullOrEmpty(name) ? p.Id : name;
                }
            }
            RaisePropertyChanged(() => ProfileList);
        }

        protected virtual void SetProfileOnDevice(Profile profile)
        {
            LightingProfileId profileId = new LightingProfileId(profile.Id, profile.SubId);
            // The active id is stored first because Motion, SelectedProfile and NotifyControls all
            // resolve the profile through it.
            profileManager?.SetActiveProfileId(profileId);
            // When the profile's pattern is not among AvailableMotions, the first available
            // pattern decides which controls are shown.
            Pattern.Type motionType = Motion?.Type ?? AvailableMotions.First().Type;
            UpdateControlsVisibility(motionType, new Pattern(motionType));
            NotifyControls();
            RaisePropertyChanged(() => SelectedProfile);
        }
        private void UpdateLighting(Pattern.Type? pMotion = null, int? pSpeed = null, Color? pColor = null)
        {
            // Each value not passed in is taken from the current state. For example, a color-only
            // change keeps the current pattern and Speed.
            Pattern.Type motion = pMotion ?? Motion?.Type ?? AvailableMotions.First().Type;
            int speed = pSpeed ?? Speed;
            Color color = pColor ?? SelectedColor;

            // Nothing is sent when pattern, color and the profile's stored speed are all
            // unchanged. For example, a slider value of 5 against a stored speed of 3 goes ahead.
            if (motion.Equals(Motion?.Type) && color.Equals(SelectedColor) && speed.Equals(SelectedProfile.Settings[0].Speed))
            {
                return;
            }

            LightingCommand.Builder builder = new LightingCommand.Builder().Pattern(motion);
            Pattern pattern = new Pattern(motion);


            Profile profile = SelectedProfile;

            // The visibility flags are recomputed for the new pattern before they decide whether
            // color and speed go into the command.
            UpdateControlsVisibility(motion, pattern);
            if (IsColorAvailable && IsSingleColor)
            {
                List<ColorGroup> group = GetSingleColorGroup(color);
                builder.Color(group);

                if (profile != null)
                {
                    profile.Settings[0].ColorGroups = group;
                }
            }
            if (IsSpeedAvailable)
            {
                builder.Speed((uint)speed);
                if (profile != null)
                {
                    profile.Settings[0].Speed = (uint)speed;
                }
            }
            LightingCommand command = builder.Build();

            // The command goes to the device first; the profile is then updated with the same
            // values and persisted through the profile manager.
            lightingDevice.Set(command);

            if (profile != null)
            {
                profile.Settings[0].GlobalPattern = pattern.GlobalPatternMode;
                profile.Settings[0].Pattern = pattern.PatternLED;
                profileManager.UpdateProfile(profile);
            }
               
        }
       
        /// <summary>
        /// Builds one color group holding a single layer with the given color.
        /// </summary>
        private List<ColorGroup> GetSingleColorGroup(Color color)
        {
            List<ColorGroup> colorsGroup = new List<ColorGroup>();
            ColorGroup colorGroup = new ColorGroup();
            colorGroup.ColorLayers = new List<ColorLayer>();
            ColorLayer layer = new ColorLayer();
            layer.Color = color;
            colorGroup.ColorLayers.Add(layer);
            colorsGroup.Add(colorGroup);
            return colorsGroup;
        }
        /// <summary>
        /// Builds one color group with one layer per color, in list order.
        /// </summary>
        private List<ColorGroup> GetMultiColorGroup(List<Color> colors)
        {
            List<ColorGroup> colorsGroup = new List<ColorGroup>();
            ColorGroup colorGroup = new ColorGroup();
            colorGroup.ColorLayers = new List<ColorLayer>();
            foreach (Color c in colors)
            {
                ColorLayer layer = new ColorLayer();
                layer.Color = c;
                colorGroup.ColorLayers.Add(layer);
            }
            colorsGroup.Add(colorGroup);
            return colorsGroup;
        }

        protected virtual void NotifyControls()
        {
            RaisePropertyChanged(() => Motion);
            // Writes the field directly and clears the change flag, so this refresh is never sent
            // back to the device as a speed command.
            speed = (int)SelectedProfile.Settings[0].Speed;
            isSpeedChanged = false;
            RaisePropertyChanged(() => Speed);

            // Takes the first layer of the first color group, and uses the logo color resource
            // (red when missing) when any part of that chain is null.
            SelectedColor = SelectedProfile.Settings[0].ColorGroups?[0]?.ColorLayers?[0]?.Color ?? Utility.GetResource<Color>("resTalrerioLogoColor", Colors.Red);
            RaisePropertyChanged(() => SelectedColor);

            List<Color> colors = SelectedProfile.Settings[0].ColorGroups?[0]?.ColorLayers?.Select(layer => layer.Color)?.ToList();
            // When the profile has no color groups, SelectedColors keeps its previous value.
            if (colors != null)
            {
                SelectedColors = new ObservableCollection<Color>(colors);
                RaisePropertyChanged(() => SelectedColors);
            }
        }
        private void UpdateControlsVisibility(Pattern.Type motion, Pattern pattern)
        {
            IsSingleColor = CheckIsSingleColor(motion);
            IsSpeedAvailable = pattern.SpeedAvailable;
            IsColorAvailable = pattern.ColorAvailable;
            RaisePropertyChanged(() => IsSingleColor);
            RaisePropertyChanged(() => IsSpeedAvailable);
            RaisePropertyChanged(() => IsColorAvailable);
        }

        private bool CheckIsSingleColor(Pattern.Type motion)
        {
            // Only SOLID gives false; every other pattern type gives true. Together with
            // IsColorAvailable, this decides whether UpdateLighting writes a single-color group.
            if (motion == Pattern.Type.SOLID)
            {
                return false;
            }
            return true;
        }

        protected virtual void RenameProfile(object param)
        {
            // The page itself as parameter starts editing. Any other parameter ends editing and is
            // treated as the new name.
            if (param is LightingPageBaseViewModel)
            {
                EditingProfileName = true;
            }
            else
            {
                EditingProfileName = false;
                string name = param as string;
                // A null, empty or unchanged name only closes the editor without saving.
                if (!string.IsNullOrEmpty(name) && (!name.Equals(SelectedProfile.Name)))
                {
                    SelectedProfile.Name = name;
                    profileManager.UpdateProfile(SelectedProfile);
                }
            }
        }

        protected virtual void AddNewProfile(object parameters)
        {
            // No new profile is created while the manager has no active profile, which also covers
            // a missing manager.
            if (profileManager?.GetActiveProfileId() == null)
            {
                return;
            }
            string strNewProfile = Utility.GetLocalizedValue<string>("resNewLightingProfile");
            bool conflicting = false;
            int count = 0;
            // Appends an increasing number until the name no longer matches, case-insensitively,
            // any non-default profile. For example, if "New Profile" and "New Profile1" exist, the
            // result is "New Profile2".
            do
            {
                string newProfile = strNewProfile;
                if (count > 0)
                {
                    newProfile = strNewProfile + count.ToString();
                }
                conflicting = false;
                // continue increment count until new name is not conflicting
                foreach (Profile profile in ProfileList)
                {
                    if (profile.Name.ToLower() == newProfile.ToLower() && profile.Type != Profile.ProfileType.DEFAULT)
                    {
                        conflicting = true;
                        count++;
                        break;
                    }
                }
                if (!conflicting)
                {
                    strNewProfile = newProfile;
                }
            }
            while (conflicting);

            if (conflicting && Utility.ShowMessageBox(Utility.GetLocalizedValue<string>("resStrConfirmOverwriteProfile"), null, MessageBoxButton.YesNo) != MessageBoxResult.Yes)
            {
                return;
            }

            Profile newProfileObj = profileManager.SaveNewProfile(strNewProfile);
            EditingProfileName = true;
        }
        protected virtual void RevertProfile(object param)
        {
            // Arguments that are not a Profile are ignored; the same holds for RemoveProfile.
            if (param is Profile profile)
            {
                profileManager.RevertProfile(profile.Id, profile.SubId);
            }
        }
        protected virtual void RemoveProfile(object param)
        {
            if (param is Profile profile)
            {
                profileManager.DeleteProfile(profile.Id, profile.SubId);
            }
        }

        /// <summary>
        /// Dispatches on the argument type sent by the bound controls: a color chooser, a pattern
        /// choice, the speed slider or the on/off switch.
        /// </summary>
        protected virtual void EffectValueAction(object parameters)
        {
            if (parameters is MultiColorChooserEventArgs)
            {
                MultiColorChooserEventArgs arg = (MultiColorChooserEventArgs)parameters;
            }
            else if (parameters is ColorChooserEventArgs)
            {
                ColorChooserEventArgs arg = (ColorChooserEventArgs)parameters;
                Color? color = arg.Color;
                UpdateLighting(pColor: color);
            }

            else if (parameters is LightingPatternViewModel)
            {
                LightingPatternViewModel motion = parameters as LightingPatternViewModel;
                UpdateLighting(pMotion: motion.Type);
            }
            else if (parameters is CircularSliderCommandArgs)
            {
                // Slider commands that arrive without a user change since the last refresh are
                // dropped.
                if (!isSpeedChanged)
                {
                    return;
                }
                CircularSliderCommandArgs arg = (CircularSliderCommandArgs)parameters;
                int? speed = (int?)arg.Value;
                UpdateLighting(pSpeed: speed);
                isSpeedChanged = false;
            }
            else if (parameters is bool)
            {
                bool turnedOn = (bool)parameters;
                SetLightingEnabled(turnedOn);
            }
        }
        protected void SetLightingEnabled(bool turnedOn)
        {
            // Turning off sends only an off command. Turning on re-applies the active profile, and
            // only when one is resolved.
            if (!turnedOn)
            {
                LightingCommand command = new LightingCommand.Builder().OnOff(turnedOn).Build();
                lightingDevice.Set(command);
            }
            else if (SelectedProfile != null)
            {
                SetProfileOnDevice(GetProfileById(profileManager.GetActiveProfileId()));
            }
            // Both paths persist the state and notify listeners, which then refresh
            // IsLightingEnabled through the bool branch of LightingValueChanged.
            UserManager.Instance.UserSettingsIO.SetLightingEnabled(lightingDevice.DeviceName, turnedOn);
            RaisePropertyChanged(() => IsLightingEnabled);
            OnLightingValueChanged?.Invoke(turnedOn);
        }


        /// <summary>
        /// Endpoint selection changes are ignored by the lighting page.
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
            // Each unsubscription is guarded because the constructor can return before either
            // subscription is made.
            if (profileManager != null)
            {
                profileManager.ProfileListChangedHandler -= ProfileListChangedHandler;
            }
            if (lightingDevice != null)
            {
                lightingDevice.DeviceUnitStateChangedHandler -= OnDeviceUnitStateChanged;
            }
        }

        private void MouseDown(object e)
        {
            try
            {
                // Only a Grid argument is focused, and any exception from Focus is swallowed.
                if (e is Grid)
                {
                    Grid grid = e as Grid;
                    grid.Focus();
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
