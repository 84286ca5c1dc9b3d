/*
 * Builds the view model for one audio device: it creates the feature pages and their menu items,
 * shows only the entries whose pages report being available, and picks a start page. The
 * constructor runs in a fixed order. It merges a shared resource dictionary once per process, then
 * builds the feature objects and their mutual-exclusion reactions, then creates the pages and
 * hands those features to them, and finally syncs reaction availability. Device-wide events
 * refresh the bottom bar and the audio, voice, encoder and mixer pages, and the voice and encoder
 * menu entries are added or removed on the UI dispatcher. The login entry is rebuilt each time the
 * product is selected, and confirmation requests arriving through the messenger are shown as
 * OK/Cancel boxes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;
using ZalnoBex.UI.Framework;
using ZalnoBex.UI.Framework.CMDViewModels.Cinematic;
using ZalnoBex.UI.Framework.Events;
using ZalnoBex.UI.Framework.Settings;
using ZalnoBex.UI.Framework.Utils;
using ZalnoBex.UI.Framework.Localization;
using ZalnoBex.UI.Framework.ViewModels;
using ZalnoBex.UI.Framework.ViewModels.Mixer;
using ZalnoBex.UI.Framework.Services;
using Talrerio.SBConnect2.AE9.ViewModels.AppDeviceSettings;
using Talrerio.SBConnect2.AE9.ViewModels.Audio;
using Talrerio.SBConnect2.AE9.ViewModels.EQ;
using Talrerio.SBConnect2.AE9.ViewModels.Login;
using Talrerio.SBConnect2.AE9.ViewModels.SBX;
using Talrerio.SBConnect2.AE9.ViewModels.Voice;
using Talrerio.SBConnect2.AE9.ViewModels.ScoutMode;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using log4net;
using Talrerio.SBConnect2.AE9.ViewModels.Lighting;

using ZalnoBex.UI.Framework.ViewModels.FeatureGroup;

namespace Talrerio.SBConnect2.AE9.ViewModels
{
    public class AE9ViewModel : ProductViewModel
    {
        protected SBXPageViewModel SBXPage;
        protected ProductPageViewModel settingsPage;
        protected ProductPageViewModel loginPage;
        /// <summary>
        /// Assigned only when IsLightingSupported returns true, so it stays null for other device
        /// names.
        /// </summary>
        public LEDLightingViewModel lightingPage;
        protected MixerPageViewModel_MVVM mixerPage;
        protected VoiceSettingsPageViewModel voicePage;
        protected AudioPageViewModel audioPage;
        protected ScoutModePageViewModel scoutPage;
        protected BaseEncoderPageViewModel encoderPage;
        protected EqPageViewModel eqPage;
        /// <summary>
        /// Each menu item is the key used in menuItemToPageDict to look up its page, so items must
        /// be created before pages are mapped to them.
        /// </summary>
        protected ProductMenuItemViewModel lightingMenuItem;
        protected ProductMenuItemViewModel SBXMenuItem;
        protected ProductMenuItemViewModel settingMenuItem;
        protected ProductMenuItemViewModel loginMenuItem;
        protected ProductMenuItemViewModel mixerMenuItem;
        protected ProductMenuItemViewModel voiceMenuItem;
        protected ProductMenuItemViewModel audioMenuItem;
        protected ProductMenuItemViewModel scoutMenuItem;
        protected ProductMenuItemViewModel encoderMenuItem;
        protected ProductMenuItemViewModel eqMenuItem;

        protected UpdateManager softwareUpdateManager;

        /// <summary>
        /// Sets the insertion order used when the voice or encoder entry comes back after being
        /// removed. The index of the entry's title key, capped at the current menu count, is the
        /// slot. For example, "resEncoder" is at index 3, so with two items in the menu it goes in
        /// at 2. A key missing from this list would give an index of -1, which Insert rejects.
        /// </summary>
        protected List<string> menuItemList = new List<string>() {"resPlaybackTitle","resStrRecording", "resScoutMode" , "resEncoder" , "resMixerLowerCase", "resLogin", "resSettings" };

        protected List<string> SBXMenuItemList = new List<string>() {"resSBXProfile","resEQ"};

        /// <summary>
        /// Captured when the object is constructed, so it is the dispatcher of the constructing
        /// thread; the menu changes made later by BeginInvoke are queued on it.
        /// </summary>
        protected readonly Dispatcher mainThreadDispatcher = Dispatcher.CurrentDispatcher;

        private static readonly ILog Logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public override bool IsSBXTitleShow => true;

        /// <summary>
        /// The flag is static and not tied to a URL, so after the first load every later call is
        /// skipped, whatever URL it passes.
        /// </summary>
        private static bool resourceLoaded = false;

        /// <summary>
        /// Static, so one lock guards the shared flag across all instances.
        /// </summary>
        private static Object resourceLock = new object();

        /// <summary>
        /// Subclasses may override this to pass another pack URI, but the static flag still allows
        /// only one merge per process.
        /// </summary>
        protected virtual void LoadResources()
        {
            LoadResources("/Talrerio.SBConnect2.AE9;component/Views/AE9Resources.xaml");
        }

        protected void LoadResources(string url)
        {
            // Holding the lock makes the check of the flag and its setting one step, so two
            // instances built at the same time cannot both merge the dictionary.
            lock (resourceLock)
            {
                if (!resourceLoaded)
                {
                    Logger.Debug("Resource is not loaded, trying to load");
                    Uri ressourceUri = new Uri(url, UriKind.RelativeOrAbsolute);
                    // Adding the dictionary to Application.Current.Resources makes its resources
                    // visible to the whole application, not just to this view model.
                    System.Windows.Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = ressourceUri });
                    resourceLoaded = true;
                    Logger.Debug("Resource has been loaded successfully");
                }
                else
                {
                    Logger.Debug("Resource has already been loaded, not loading again!");
                }
            }
        }

        /// <summary>
        /// Rebuilt by InitMutualExclusiveVM, which cleans up any previous instance first.
        /// </summary>
        private MutualExclusiveViewModel mutualExclusiveVM;

        /// <summary>
        /// Holds the Direct, Scout and SBX rule sets, in that order, skipping any that could not be
        /// created. It is passed to MutualExclusiveViewModel.Init.
        /// </summary>
        private List<FeatureWithReaction> featureWithReactions;

        private Feature voiceClarityFeature;
        private Feature featureEq;
        private Feature featureSBX;
        private Feature featureDirect;
        private Feature featureScout;
        private Feature featureVoiceFx;

        /// <summary>
        /// Wrapped below both as featureDirect and as the source of directFeature. The speaker
        /// configuration page receives this raw object.
        /// </summary>
        private Talrerio.SBConnect2.AE9.ViewModels.Audio.AEDirectFeature aeDirectFeature;
        private FeatureWithReaction directFeature;
        private FeatureWithReaction ScoutFeature;
       
        /// <summary>
        /// The order matters. InitMutualExclusiveVM must run before Initialize, because Initialize
        /// calls UpdateFeaturesinPages, which hands the new features to the pages.
        /// SyncMutualExclusiveFeatureStates runs last, once the pages exist.
        /// </summary>
        public AE9ViewModel(Device device) : base(device, null, null)
        {
            LoadResources();
            InitMutualExclusiveVM();
            Initialize();
            ProductName = "AE-9";
            SyncMutualExclusiveFeatureStates();
        }

        /// <summary>
        /// Only logs the event type; it makes no change to state.
        /// </summary>
        public override void DeviceViewModelEventOccurred(ProductViewModelEvent viewModelEvent)
        {
            Logger.Debug(string.Format("Device view model event type is {0}", viewModelEvent.EventType));
        }

        /// <summary>
        /// Menu items are always created, but pages, bottom bar and menu entries only exist when a
        /// device is present. SBX and EQ go to the SBX menu; the other pages go to the main menu,
        /// in the order of the Add calls below.
        /// </summary>
        protected virtual void Initialize()
        {
            SBXMenuItem =  new ProductMenuItemViewModel("ImageSBX", "resSBXProfile");
            mixerMenuItem = new ProductMenuItemViewModel("ImageSBC2Mixer", "resMixerLowerCase");
            voiceMenuItem = new ProductMenuItemViewModel("ImageSBC2Voice", "resStrRecording");
            settingMenuItem = new ProductMenuItemViewModel("ImageSBCSettings", "resSettings");
            loginMenuItem = new ProductMenuItemViewModel("ImageSBCLogin", "resLogin");
            audioMenuItem = new ProductMenuItemViewModel("ImageSBCAudio", "resPlaybackTitle");
            scoutMenuItem = new ProductMenuItemViewModel("ImageSBCScout", "resScoutMode");
            encoderMenuItem = new ProductMenuItemViewModel("ImageSBCEncoder", "resEncoder");
            eqMenuItem = new ProductMenuItemViewModel("ImageSBCEQ", "resEQ");
            lightingMenuItem = new ProductMenuItemViewModel("ImageSBCLighting", "resLighting");
            if (device != null)
            {
                SBXPage = new SBXPageViewModel(device);
                voicePage = new VoiceSettingsPageViewModel(device);
                audioPage = new AudioPageViewModel(device);
                scoutPage = new ScoutModePageViewModel(device);
                encoderPage = new BaseEncoderPageViewModel(device);
                mixerPage = new MixerPageViewModel_MVVM(device);
                if (mixerPage != null)
                {
                    // The mixer is refreshed straight after construction so that its
                    // IsPageAvailable check further down sees current device data.
                    mixerPage.Update();
                }
                eqPage = new EqPageViewModel(device);
                // Must come after every page is created, because it assigns features only to pages
                // that are not null.
                UpdateFeaturesinPages();

                // Pages are mapped even when they turn out to be unavailable, so a later
                // navigation by title key can still find them.
                menuItemToPageDict[SBXMenuItem] = SBXPage;
                menuItemToPageDict[mixerMenuItem] = mixerPage;
                menuItemToPageDict[voiceMenuItem] = voicePage;
                menuItemToPageDict[audioMenuItem] = audioPage;
                menuItemToPageDict[scoutMenuItem] = scoutPage;
                menuItemToPageDict[encoderMenuItem] = encoderPage;
                menuItemToPageDict[eqMenuItem] = eqPage;
                if (SBXPage.IsPageAvailable)
                {
                    SBXMenuItemViewModels.Add(SBXMenuItem);
                }
                if(eqPage.IsPageAvailable)
                {
                    SBXMenuItemViewModels.Add(eqMenuItem);
                }
                if (audioPage.IsPageAvailable)
                {
                    MenuItemViewModels.Add(audioMenuItem);
                }

                if (voicePage.IsPageAvailable)
                {
                    MenuItemViewModels.Add(voiceMenuItem);
                    // The voice page's "more" view model can ask for navigation by title key,
                    // which OnPageNavigatingEventHandler resolves through menuItemToPageDict.
                    voicePage.moreViewModel.ProductPageNavigatingEventHandler += OnPageNavigatingEventHandler;
                }

                if (scoutPage.IsPageAvailable)
                {
                    MenuItemViewModels.Add(scoutMenuItem);
                }

                if (encoderPage.IsPageAvailable)
                {
                    MenuItemViewModels.Add(encoderMenuItem);
                }

                if (mixerPage.IsPageAvailable)
                {
                    MenuItemViewModels.Add(mixerMenuItem);
                }

                // The lighting page is created only for device names accepted by
                // IsLightingSupported. Its dictionary entry is set even if the page is not
                // available.
                if (IsLightingSupported())
                {
                    lightingPage = new LEDLightingViewModel(device);
                    menuItemToPageDict[lightingMenuItem] = lightingPage;
                    if (lightingPage.IsPageAvailable)
                    {
                        MenuItemViewModels.Add(lightingMenuItem);
                    }
                }

                // The bottom bar shares the same encoder page instance as the settings page. A
                // later UpdateEncoderPage that replaces or clears encoderPage does not update
                // these references.
                BottomBar = new AE9BottomBarViewModel(device);
                ((AE9BottomBarViewModel)BottomBar).EncoderPageViewModel = encoderPage;
            }


            // Login is added to the bottom menu before settings, which sets their display order.
            UpdateLoginPage();
            CreateSettingsPage();

            // The start page is chosen only if the SBX menu has entries. If a switch-mode dialog
            // is open, the audio entry is chosen instead. For example, with SBX and EQ both
            // available and no dialog, the SBX profile entry at index 0 becomes current.
            if (SBXMenuItemViewModels.Count > 0)
            {
                var popupFound = FindPopUpDialog();
                CurrentMenuItemViewModel = popupFound ? audioMenuItem : SBXMenuItemViewModels[0];
                CurrentPage = menuItemToPageDict[CurrentMenuItemViewModel];
            }
            // Any ShowConfirmDialogArgs sent through Messenger.Default reaches ShowMessageBox on
            // this instance.
            Messenger.Default.Register<ShowConfirmDialogArgs>(this, m => ShowMessageBox(m));

            // Two subscriptions are made: one to events of this device only, for closing the
            // dialog, and one to the DeviceManager singleton, for page refreshes.
            device.DeviceEventHandler += OnDeviceEndpointEvent;
            DeviceManager.Instance.DeviceEventHandler += OnDeviceEvent;
        }

        /// <summary>
        /// Detaches from the DeviceManager singleton so it stops calling OnDeviceEvent on this
        /// instance.
        /// </summary>
        public override void Cleanup()
        {
            DeviceManager.Instance.DeviceEventHandler -= OnDeviceEvent;
        }

        /// <summary>
        /// Each page is checked for null because none are created when there is no device. The
        /// voice page gets two features: VoiceFx for the voice morph, and the grouped voice clarity
        /// feature.
        /// </summary>
        private void UpdateFeaturesinPages()
        {
            if(SBXPage != null)
            {
                SBXPage.SBXMasterFeature = featureSBX;
            }
            if (audioPage != null && audioPage.SpeakerConfigPage != null)
            {
                audioPage.SpeakerConfigPage.AEDirectFeature = aeDirectFeature;
            }
            if (scoutPage != null)
            {
                scoutPage.SCoutMasterFeature = featureScout;
            }
            if (eqPage != null)
            {
                eqPage.EqMasterFeature = featureEq;
            }
            if (voicePage != null && voicePage.microphoneViewModel != null)
            {
                voicePage.microphoneViewModel.VoiceMorphFeature = featureVoiceFx;
                voicePage.microphoneViewModel.VCMasterFeature = voiceClarityFeature;
            }
        }

        /// <summary>
        /// Any previous instance is cleaned up before the features are rebuilt, so the old rule set
        /// is released before InitFeatures replaces the feature fields.
        /// </summary>
        protected virtual void InitMutualExclusiveVM()
        {
            if (mutualExclusiveVM != null)
            {
                mutualExclusiveVM.Cleanup();
            }
            InitFeatures();
            mutualExclusiveVM = new MutualExclusiveViewModel();
            mutualExclusiveVM.Init(featureWithReactions);
        }

        /// <summary>
        /// Aggregated features are fetched by id and endpoint direction, render for playback and
        /// capture for the microphone. Each is wrapped by Feature.CreateInstance with its last
        /// state from Feature.InitLastState, keyed by device name and feature id. Any result may be
        /// null, so lists are filled with AddIfNotNull.
        /// </summary>
        private void InitFeatures()
        {
            aeDirectFeature = new AEDirectFeature(device);
            var featureAggSBX = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "MasterOnOffFeatureId", EDataFlow.eRender);
            var featureAggScout = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "ScoutFeatureId", EDataFlow.eRender);
            var featureAggEq = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "GraphicEqFeatureId", EDataFlow.eRender);
            var featureAggVoiceFx = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "VoiceFxFeatureId", EDataFlow.eCapture);
            var featureAggNoiseReduction = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "NoiseReductionFeatureId", EDataFlow.eCapture);
            var featureAggMicSVM = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "MicSVMFeatureId", EDataFlow.eCapture);
            var featureAggAec = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "AECFeatureId", EDataFlow.eCapture);
            var featureAggMicEq = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "MicEqFeatureId", EDataFlow.eCapture);
            var featureAggVoiceFocus = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "VoiceFocusFeatureId", EDataFlow.eCapture);
            var aggregatedAecFeature = Feature.CreateInstance(featureAggAec, DeviceName, Feature.InitLastState(featureAggAec, DeviceName, "AECFeatureId"));
            var aggregatedNoiseReductionFeature = Feature.CreateInstance(featureAggNoiseReduction, DeviceName, Feature.InitLastState(featureAggNoiseReduction, DeviceName, "NoiseReductionFeatureId"));
            var aggregatedMicSVMFeature = Feature.CreateInstance(featureAggMicSVM, DeviceName, Feature.InitLastState(featureAggMicSVM, DeviceName, "MicSVMFeatureId"));
            var aggregatedMicEqFeature = Feature.CreateInstance(featureAggMicEq, DeviceName, Feature.InitLastState(featureAggMicEq, DeviceName, "MicEqFeatureId"));
            var aggregatedVoiceFocusFeature = Feature.CreateInstance(featureAggVoiceFocus, DeviceName, Feature.InitLastState(featureAggVoiceFocus, DeviceName, "VoiceFocusFeatureId"));

            var aggregatedFeatureList = new List<Feature>();

            aggregatedFeatureList.AddIfNotNull(aggregatedAecFeature);
            aggregatedFeatureList.AddIfNotNull(aggregatedNoiseReductionFeature);
            aggregatedFeatureList.AddIfNotNull(aggregatedMicSVMFeature);
            aggregatedFeatureList.AddIfNotNull(aggregatedMicEqFeature);
            aggregatedFeatureList.AddIfNotNull(aggregatedVoiceFocusFeature);

            // The five microphone processing features are grouped so they can be treated as one
            // voice clarity feature.
            var groupVM = new GroupFeaturesViewModel();
            groupVM.Init(aggregatedFeatureList);

            voiceClarityFeature = Feature.CreateInstance(groupVM, DeviceName, false);

            // The group's last state is the OR of its present members. Worked through: AEC off
            // gives false, noise reduction on gives true, and the other members keep it true. A
            // missing member leaves the value as it was.
            if (voiceClarityFeature != null)
            {
                // Starts from AEC alone, which counts as false if AEC is missing. Each later line
                // ORs in one member, but only if that member exists.
                voiceClarityFeature.LastState = aggregatedAecFeature != null && aggregatedAecFeature.LastState;
                voiceClarityFeature.LastState = aggregatedNoiseReductionFeature != null ? voiceClarityFeature.LastState || aggregatedNoiseReductionFeature.LastState : voiceClarityFeature.LastState;
                voiceClarityFeature.LastState = aggregatedMicSVMFeature != null ? voiceClarityFeature.LastState || aggregatedMicSVMFeature.LastState : voiceClarityFeature.LastState;
                voiceClarityFeature.LastState = aggregatedMicEqFeature != null ? voiceClarityFeature.LastState || aggregatedMicEqFeature.LastState : voiceClarityFeature.LastState;
                voiceClarityFeature.LastState = aggregatedVoiceFocusFeature != null ? voiceClarityFeature.LastState || aggregatedVoiceFocusFeature.LastState : voiceClarityFeature.LastState;
            }

            featureEq = Feature.CreateInstance(featureAggEq, DeviceName, Feature.InitLastState(featureAggEq, DeviceName, "GraphicEqFeatureId"));
            featureSBX = Feature.CreateInstance(featureAggSBX, DeviceName, Feature.InitLastState(featureAggSBX, DeviceName, "MasterOnOffFeatureId"));
            featureDirect = Feature.CreateInstance(aeDirectFeature, DeviceName, Feature.InitLastState(aeDirectFeature, DeviceName, "StereoDirectFeatureId"));
            featureScout = Feature.CreateInstance(featureAggScout, DeviceName, Feature.InitLastState(featureAggScout, DeviceName, "ScoutFeatureId"));
            featureVoiceFx = Feature.CreateInstance(featureAggVoiceFx, DeviceName, Feature.InitLastState(featureAggVoiceFx, DeviceName, "VoiceFxFeatureId"));

            // Direct governs five dependents: SBX, EQ, Scout, voice clarity and VoiceFx. Each set
            // pairs a dependent with two reactions. The first resets it to default and marks it
            // unavailable; the second turns it off. The same two reaction objects are shared by
            // all five sets.
            var dependedReaction1 = new FeatureReaction() { State = FeatureReaction.StateAction.Default, Available = false };
            var dependedReaction2 = new FeatureReaction() { State = FeatureReaction.StateAction.Off };
            var dependedReactionSet1 = new List<FeatureReactionSet>();
            dependedReactionSet1.AddIfNotNull(FeatureReactionSet.CreateInstance(featureSBX, dependedReaction1, dependedReaction2));
            dependedReactionSet1.AddIfNotNull(FeatureReactionSet.CreateInstance(featureEq, dependedReaction1, dependedReaction2));
            dependedReactionSet1.AddIfNotNull(FeatureReactionSet.CreateInstance(featureScout, dependedReaction1, dependedReaction2));
            dependedReactionSet1.AddIfNotNull(FeatureReactionSet.CreateInstance(voiceClarityFeature, dependedReaction1, dependedReaction2));
            dependedReactionSet1.AddIfNotNull(FeatureReactionSet.CreateInstance(featureVoiceFx, dependedReaction1, dependedReaction2));
            // Built on the raw aeDirectFeature, not on the featureDirect wrapper that SBX reacts
            // to below.
            directFeature = FeatureWithReaction.CreateInstance(aeDirectFeature, dependedReactionSet1);

            // Scout governs SBX and EQ. The first reaction resets them to default and makes them
            // unavailable; the second switches them.
            var dependedReaction3 = new FeatureReaction() { State = FeatureReaction.StateAction.Default, Available = false };
            var dependedReaction4 = new FeatureReaction() { State = FeatureReaction.StateAction.Switch };
            var dependedReactionSet2 = new List<FeatureReactionSet>();
            dependedReactionSet2.AddIfNotNull(FeatureReactionSet.CreateInstance(featureSBX, dependedReaction3, dependedReaction4));
            dependedReactionSet2.AddIfNotNull(FeatureReactionSet.CreateInstance(featureEq, dependedReaction3, dependedReaction4));
            ScoutFeature = FeatureWithReaction.CreateInstance(featureAggScout, dependedReactionSet2);

            // SBX governs Direct and Scout with default and switch reactions. No availability is
            // set on these reactions.
            var dependedReaction5 = new FeatureReaction() { State = FeatureReaction.StateAction.Default };
            var dependedReaction6 = new FeatureReaction() { State = FeatureReaction.StateAction.Switch };
            var dependedReactionSet3 = new List<FeatureReactionSet>();
            dependedReactionSet3.AddIfNotNull(FeatureReactionSet.CreateInstance(featureDirect, dependedReaction5, dependedReaction6));
            dependedReactionSet3.AddIfNotNull(FeatureReactionSet.CreateInstance(featureScout, dependedReaction5, dependedReaction6));
            var sbxFeature = FeatureWithReaction.CreateInstance(featureAggSBX, dependedReactionSet3);

            // Built fresh on every call, with direct, scout and SBX in that order; any null
            // entries are left out.
            featureWithReactions = new List<FeatureWithReaction>();
            featureWithReactions.AddIfNotNull(directFeature);
            featureWithReactions.AddIfNotNull(ScoutFeature);
            featureWithReactions.AddIfNotNull(sbxFeature);
        }

        /// <summary>
        /// Applies availability only from the Direct and Scout rule sets, so that dependent
        /// features match the current state when the product opens. A missing rule set is logged,
        /// not treated as an error.
        /// </summary>
        private void SyncMutualExclusiveFeatureStates()
        {
            directFeature?.SetReactionSetsAvailability();
            if (directFeature == null)
                Logger.Info("DirectFeature is null");
            ScoutFeature?.SetReactionSetsAvailability();
            if (ScoutFeature == null)
                Logger.Info("ScoutFeature is null");
        }

        /// <summary>
        /// Called by the login page when the user changes, so the bottom menu entry shows the
        /// current name and photo.
        /// </summary>
        private void UpdateUserName(string sUserName, string photoPath)
        {
            loginMenuItem.Header = sUserName;
            loginMenuItem.IconPath = photoPath;
        }

        /// <summary>
        /// Shares its setup steps with the rebuild in OnProductViewModelSelected; a change to one
        /// should be matched in the other.
        /// </summary>
        protected virtual void UpdateLoginPage()
        {
            BottomMenuItemViewModels.Add(loginMenuItem);
            loginPage = new LoginPageViewModel(device);
            ((LoginPageViewModel)loginPage).UpdateUserName += UpdateUserName;
            loginMenuItem.Header = ((LoginPageViewModel)loginPage).GetUserName();
            menuItemToPageDict[loginMenuItem] = loginPage;
        }

        protected virtual void CreateSettingsPage()
        {
            BottomMenuItemViewModels.Add(settingMenuItem);
            softwareUpdateManager = new UpdateManager();
            AppDeviceSettingsPageViewModel appDeviceSettingsPage = new AppDeviceSettingsPageViewModel(device);
            appDeviceSettingsPage.UpdateAvailableHandler += UpdateAvailableHandler;
            // Called once with the current HasUpdate value, so the dot shows the right state
            // before any change event arrives.
            UpdateAvailableHandler(appDeviceSettingsPage.HasUpdate);
            // Receives the encoder page as it is at construction time, the same instance the
            // bottom bar holds.
            appDeviceSettingsPage.EncoderPageViewModel = encoderPage;
            settingsPage = appDeviceSettingsPage;
            menuItemToPageDict[settingMenuItem] = settingsPage;
        }

        private void UpdateAvailableHandler(bool updateAvailable)
        {
            settingMenuItem.ShowDot = updateAvailable;
        }

        /// <summary>
        /// Each time the product is selected, the login entry and its page are replaced with new
        /// instances in the same bottom-menu slot. If the login entry was current, the selection is
        /// cleared first and then pointed at the new entry.
        /// </summary>
        public override void OnProductViewModelSelected()
        {
            if (BottomMenuItemViewModels.Contains(loginMenuItem))
            {
                var loginMenuItemIsCurrent = false;
                // Compared by Key rather than by reference, so a current item equal to the login
                // entry in Key also counts as the login entry.
                if (CurrentMenuItemViewModel != null && CurrentMenuItemViewModel.Key == loginMenuItem.Key)
                {
                    CurrentMenuItemViewModel = null;
                    loginMenuItemIsCurrent = true;
                }

                // The index is read before removal so the new item is inserted back at the same
                // position.
                var index = BottomMenuItemViewModels.IndexOf(loginMenuItem);
                loginPage = null;
                menuItemToPageDict.Remove(loginMenuItem);
                BottomMenuItemViewModels.Remove(loginMenuItem);
                loginMenuItem = null;
                loginMenuItem = new ProductMenuItemViewModel("ImageSBCLogin", "resLogin");
                BottomMenuItemViewModels.Insert(index, loginMenuItem);
                loginPage = new LoginPageViewModel(device);
                ((LoginPageViewModel)loginPage).UpdateUserName += UpdateUserName;
                loginMenuItem.Header = ((LoginPageViewModel)loginPage).GetUserName();
                menuItemToPageDict[loginMenuItem] = loginPage;
                if (loginMenuItemIsCurrent)
                {
                    CurrentMenuItemViewModel = loginMenuItem;
                }
            }
        }

        /// <summary>
        /// The user's choice is passed back through args.Execute, which lets the sender act on OK
        /// or Cancel.
        /// </summary>
        private void ShowMessageBox(ShowConfirmDialogArgs args)
        {
            MessageBoxResult ret = Utility.ShowMessageBox(args.Message, string.Empty, MessageBoxButton.OKCancel);
            args.Execute(ret);
        }

        /// <summary>
        /// Runs only for changes of pattern, processing mode, or input or output endpoint; other
        /// event types are ignored. The refresh order is bottom bar, audio, voice, encoder and
        /// mixer. The voice and encoder menu changes are queued on the dispatcher, so they finish
        /// after this method returns.
        /// </summary>
        protected void OnDeviceEvent(DeviceEvent deviceEvent)
        {
            if (DeviceEventType.DevicePatternChangedEvent == deviceEvent.EventType ||
                DeviceEventType.AudioProcessingModeChangedEvent == deviceEvent.EventType ||
                DeviceEventType.OutEndpointChangedEvent == deviceEvent.EventType ||
                DeviceEventType.InEndpointChangedEvent == deviceEvent.EventType)
            {
                ((AE9BottomBarViewModel)BottomBar).Update();
                audioPage.UpdatePages();
                UpdateVoiceSettingsPage();
                UpdateEncoderPage();
                mixerPage.Update();
            }
        }

        /// <summary>
        /// Listens for events of this device and cancels the open switch mode dialog when the device pattern changes.
        /// </summary>
        /// <param name="deviceEvent">The device event.</param>
        private void OnDeviceEndpointEvent(DeviceEvent deviceEvent)
        {
            // The open-dialog check makes sure the close event is fired only when a switch-mode
            // dialog actually exists.
            if (DeviceEventType.DevicePatternChangedEvent == deviceEvent.EventType && 
                FindPopUpDialog())
            {
                SimpleEventDispatcher.Fire(SimpleEventType.CloseDialogEvent, null);
            }
        }

        /// <summary>
        /// A running voice test is stopped before InitPages. The navigation handler is detached
        /// first and attached again at the end, so an existing page keeps exactly one subscription.
        /// A new page created when the field was null gets its first subscription at the end.
        /// </summary>
        private void UpdateVoiceSettingsPage()
        {
            var page = voicePage;
            if (page != null)
            {
                if (page.microphoneViewModel.IsVoiceTesting)
                {
                    page.microphoneViewModel.StopTest();
                }
                page.moreViewModel.ProductPageNavigatingEventHandler -= OnPageNavigatingEventHandler;
                page.InitPages();
            }
            else
            {
                page = voicePage = new VoiceSettingsPageViewModel(device);
            }
            // The menu change is queued on the dispatcher. An unavailable page has its multiplex
            // inputs cleaned up and its entry removed. A page that becomes available again is
            // inserted at its menuItemList position, for example at min(1, count) for
            // "resStrRecording".
            mainThreadDispatcher.BeginInvoke(() =>
            {
                if (!page.IsPageAvailable)
                {
                    page.CleanUpMultiplexInputViewModels();
                    if (MenuItemViewModels.Contains(voiceMenuItem))
                    {
                        voicePage = null;
                        menuItemToPageDict.Remove(voiceMenuItem);
                        MenuItemViewModels.Remove(voiceMenuItem);
                    }
                }
                else if (!MenuItemViewModels.Contains(voiceMenuItem))
                {
                    MenuItemViewModels.Insert(Math.Min(menuItemList.IndexOf(voiceMenuItem.TitleKey), MenuItemViewModels.Count), voiceMenuItem);
                    menuItemToPageDict[voiceMenuItem] = page;
                }
                // If IsInAnyMenu reports that the current item is no longer in a menu, for example
                // because it was just removed, the selection falls back to the first SBX entry.
                // This happens only when that menu has entries.
                if (!IsInAnyMenu(CurrentMenuItemViewModel) && SBXMenuItemViewModels.Count > 0)
                {
                    CurrentMenuItemViewModel = SBXMenuItemViewModels[0];
                    CurrentPage = menuItemToPageDict[CurrentMenuItemViewModel];
                }
            });
            // Uses the local copy, so it still sees the voice page even if the queued dispatcher
            // work clears the field first.
            page.moreViewModel.ProductPageNavigatingEventHandler += OnPageNavigatingEventHandler;
        }

        /// <summary>
        /// Unlike the voice update, all of this work, including the page refresh, runs inside the
        /// dispatcher call. When the page is unavailable and its entry is in the menu, the field is
        /// set to null, and the next event then creates a new page.
        /// </summary>
        private void UpdateEncoderPage()
        {
            mainThreadDispatcher.BeginInvoke(() =>
            {
                if (encoderPage != null)
                {
                    encoderPage.Update();
                }
                else
                {
                    encoderPage = new BaseEncoderPageViewModel(device);
                }
                if (!encoderPage.IsPageAvailable)
                {
                    if (MenuItemViewModels.Contains(encoderMenuItem))
                    {
                        encoderPage = null;
                        menuItemToPageDict.Remove(encoderMenuItem);
                        MenuItemViewModels.Remove(encoderMenuItem);
                    }
                }
                else if (!MenuItemViewModels.Contains(encoderMenuItem))
                {
                    // The "resEncoder" key is at index 3 in menuItemList, so the entry goes in at
                    // min(3, count). With only the audio entry present, it is inserted at 1.
                    MenuItemViewModels.Insert(Math.Min(menuItemList.IndexOf(encoderMenuItem.TitleKey), MenuItemViewModels.Count), encoderMenuItem);
                    menuItemToPageDict[encoderMenuItem] = encoderPage;
                }

                if (!IsInAnyMenu(CurrentMenuItemViewModel) && SBXMenuItemViewModels.Count > 0)
                {
                    CurrentMenuItemViewModel = SBXMenuItemViewModels[0];
                    CurrentPage = menuItemToPageDict[CurrentMenuItemViewModel];
                }
            });
        }

        /// <summary>
        /// Finds the first menu item whose TitleKey matches the requested page name and makes it
        /// current. A name with no match is ignored.
        /// </summary>
        protected virtual void OnPageNavigatingEventHandler(string pageName)
        {
            ProductMenuItemViewModel item = menuItemToPageDict.Keys.FirstOrDefault(p => p.TitleKey == pageName);
            if (item != null)
            {
                CurrentMenuItemViewModel = item;
                CurrentPage = menuItemToPageDict[CurrentMenuItemViewModel];
                RaisePropertyChanged(() => CurrentPage);
            }
        }

        /// <summary>
        /// A null value or the page already shown is ignored. When the user leaves a voice page
        /// whose selected tab holds a microphone page, voice testing is switched off before the new
        /// page is set.
        /// </summary>
        public override ProductPageViewModel CurrentPage
        {
            get => currentPage;
            set
            {
                if (value != null && value != currentPage)
                {
                    if (currentPage is VoiceSettingsPageViewModel)
                    {
                        var tap = ((VoiceSettingsPageViewModel)currentPage).SelectedTab;
                        if (tap != null && tap.Content is MicrophonePageViewModel)
                        {
                            ((MicrophonePageViewModel)tap.Content).IsVoiceTesting = false;
                        }
                    }
                    currentPage = value;
                    RaisePropertyChanged(() => CurrentPage);
                }
            }
        }

        /// <summary>
        /// Scans all open application windows for one owned by the main window whose Uid is
        /// "SwitchModeDialog". The result decides the start page and whether a pattern change
        /// closes the dialog.
        /// </summary>
        private bool FindPopUpDialog()
        {
            foreach (Window window in System.Windows.Application.Current.Windows)
            {
                if (window.Owner == System.Windows.Application.Current.MainWindow && window.Uid== "SwitchModeDialog")
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true only for the exact names "AE5" and "AE5Plus"; the comparison is
        /// case-sensitive.
        /// </summary>
        private bool IsLightingSupported()
        {
            return (DeviceName == "AE5" || DeviceName == "AE5Plus");
        }
    }
}
