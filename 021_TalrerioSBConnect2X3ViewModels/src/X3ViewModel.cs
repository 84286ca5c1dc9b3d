/*
 * Builds and keeps up the navigation model for one X3 device: a page view model for each feature,
 * each paired with a menu item and placed in the SBX menu, the main menu or the bottom menu
 * according to whether the page reports itself available. The constructor merges a shared XAML
 * resource dictionary once per process, builds the connected layout, then syncs mutually exclusive
 * feature states. InitFeatures turns the device's aggregated features into Feature objects and
 * wires them into reaction sets, which MutualExclusiveViewModel consumes; both are rebuilt
 * whenever the default device changes. Device events and page-availability events are handled on
 * mainThreadDispatcher, where each handler adds or removes its menu item and falls back to the
 * first remaining item if the shown one vanished. menuItemToPageDict maps every menu item to its
 * page and is the lookup used on each selection change.
 */
using Talrerio.Platform.CoreAudio.Enumerations;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Selections;
using ZalnoBex.UI.Framework.CMDViewModels;
using ZalnoBex.UI.Framework.CMDViewModels.Cinematic;
using ZalnoBex.UI.Framework.CMDViewModels.Voice;
using ZalnoBex.UI.Framework.Events;
using ZalnoBex.UI.Framework.Localization;
using ZalnoBex.UI.Framework.ViewModels;
using ZalnoBex.UI.Framework.ViewModels.CDC;
using ZalnoBex.UI.Framework.ViewModels.FeatureGroup;
using ZalnoBex.UI.Framework.ViewModels.Mixer;
using ZalnoBex.UI.Framework.ViewModels.SXFI;
using ZalnoBex.UI.Framework.Settings;
using ZalnoBex.UI.Framework.Utils;
using Talrerio.SBConnect2.X3.ViewModels.Audio;
using Talrerio.SBConnect2.X3.ViewModels.GameVoice;
using Talrerio.SBConnect2.X3.ViewModels.Login;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Talrerio.SBConnect2.X3.ViewModels.AppDeviceSettings;
using GalaSoft.MvvmLight.Messaging;
using Talrerio.SBConnect2.X3.ViewModels.ScoutMode;
using Talrerio.SBConnect2.X3.ViewModels.Voice;
using Talrerio.SBConnect2.X3.ViewModels.SBX;
using Talrerio.SBConnect2.X3.ViewModels.SXFI;
using Talrerio.SBConnect2.X3.ViewModels.EQ;
using Talrerio.SBConnect2.X3.ViewModels.Cinematic;
using ProductPageNavigatingDelegate = ZalnoBex.UI.Framework.CMDViewModels.Voice.ProductPageNavigatingDelegate;

namespace Talrerio.SBConnect2.X3.ViewModels
{
    /// <summary>
    /// Inherits the menu collections, menuItemToPageDict, mainThreadDispatcher, BottomBar,
    /// currentPage and the connected/disconnected initialization hooks that the members below fill
    /// in and override.
    /// </summary>
    public class X3ViewModel : CDCProductViewModel
    {
        #region Protected member variables
		//Pages
        protected SBXPageViewModel SBXPage;
        /// <summary>
        /// Page view models are created afresh by InitializeCDCConnected and stored in
        /// menuItemToPageDict under their menu items; the feature-driven ones also receive master
        /// Feature objects through UpdateFeaturesinPages.
        /// </summary>
        protected SXFiPageViewModel sxfiPage;
        /// <summary>
        /// Typed as the base page class but holds an AppDeviceSettingsPageViewModel, replaced each
        /// time CreateSettingsPage runs.
        /// </summary>
        protected ProductPageViewModel settingsPage;
        /// <summary>
        /// Holds a LoginPageViewModel; code casts it back to subscribe to UpdateUserName, and
        /// OnProductViewModelSelected swaps in a new instance.
        /// </summary>
        protected ProductPageViewModel loginPage;
        protected MixerPageViewModel_MVVM mixerPage;
        protected VoiceSettingsPageViewModel voicePage;
        protected AudioPageViewModel audioPage;
        protected ScoutModePageViewModel scoutPage;
        protected EqPageViewModel eqPage;
        /// <summary>
        /// Declared with the base encoder type, while UpdateEncoderPage and CreateSettingsPage cast
        /// it to EncoderPageViewModel; every assignment in this class stores an
        /// EncoderPageViewModel.
        /// </summary>
        protected BaseEncoderPageViewModel encoderPage;
        /// <summary>
        /// Used only by the disconnected layout.
        /// </summary>
        protected DisconnectedPageViewModel disconnectedPage;
        protected GameVoicePageViewModel gameVoicePage;

        //Menus
        protected ProductMenuItemViewModel disconnectedMenuItem;
        /// <summary>
        /// Menu items get their Index from the position of their title key in SBXMenuItemList or
        /// menuItemList; that Index is the sort key used whenever an item is re-added to a menu.
        /// </summary>
        protected ProductMenuItemViewModel SBXMenuItem;
        protected ProductMenuItemViewModel sxfiMenuItem;
        protected ProductMenuItemViewModel settingMenuItem;
        protected ProductMenuItemViewModel loginMenuItem;
        protected ProductMenuItemViewModel mixerMenuItem;
        protected ProductMenuItemViewModel voiceMenuItem;
        protected ProductMenuItemViewModel audioMenuItem;
        protected ProductMenuItemViewModel scoutMenuItem;
        protected ProductMenuItemViewModel eqMenuItem;
        protected ProductMenuItemViewModel encoderMenuItem;
        protected ProductMenuItemViewModel gameVoiceMenueItem;
        /// <summary>
        /// Recreated by InitMutualExclusiveVM; the previous instance is cleaned up first so it
        /// stops reacting to the old features.
        /// </summary>
        private MutualExclusiveViewModel mutualExclusiveVM;
        /// <summary>
        /// Owners of reaction sets in the order direct, scout, SBX, SXFi, with absent ones skipped;
        /// the position of each entry is what SetActive takes.
        /// </summary>
        private List<FeatureWithReaction> featureWithReactions;
        /// <summary>
        /// Group feature covering the microphone AEC, noise reduction, SVM and mic EQ features; its
        /// LastState is the OR of their last states.
        /// </summary>
        private Feature voiceClarityFeature;
        private Feature featureEq;

        /// <summary>
        /// Master features handed to the pages; all are replaced together when the default device
        /// changes.
        /// </summary>
        private Feature featureSXFi;
        private Feature featureSBX;
        private Feature featureDirect;
        private Feature featureScout;
        private Feature featureVoiceFx;

        /// <summary>
        /// Kept as fields so SyncMutualExclusiveFeatureStates can reach them after InitFeatures;
        /// the SBX owner stays a local there.
        /// </summary>
        private FeatureWithReaction directFeature;
        private FeatureWithReaction ScoutFeature;
        private FeatureWithReaction sxfiFeature;
        #endregion

        #region Public member variables

        /// <summary>
        /// Computed from the live SBX menu count, so every handler that changes that menu raises
        /// PropertyChanged for this name by hand.
        /// </summary>
        public override bool IsSBXTitleShow
        {
            get
            {
                // True once at least one of the SBX, SXFi or EQ items is in the SBX menu.
                return (this.SBXMenuItemViewModels.Count > 0);
            }
        }
        #endregion

        /// <summary>
        /// One logger for the whole class, named after the declaring type.
        /// </summary>
        private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Static, so the flag is shared by every X3ViewModel instance and the dictionary is merged
        /// once even when several devices create view models.
        /// </summary>
        private static bool resourceLoaded = false;
        private static object resourceLock = new object();

        /// <summary>
        /// The lock and flag together let only the first caller merge the dictionary; later
        /// callers, including concurrent ones waiting on the lock, just log and return. The merge
        /// goes into Application.Current, so a running WPF application is required.
        /// </summary>
        private static void LoadResources()
        {
            lock (resourceLock)
            {
                if (resourceLoaded == false)
                {
                    Logger.Debug("Resource is not loaded, trying to load");
                    // Relative pack URI into the X3 assembly's compiled Views/X3Resources.xaml.
                    var uri = new Uri("/Talrerio.SBConnect2.X3;component/Views/X3Resources.xaml", UriKind.RelativeOrAbsolute);
                    Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary { Source = uri });
                    resourceLoaded = true;
                    Logger.Debug("Resource has been loaded successfully");
                }
                else
                {
                    Logger.Debug("Resource has already been loaded, not loading again!");
                }
            }
        }
        #region Protected member functions

        /// <summary>
        /// Order defines the main and bottom menu order: an item's Index is its key's position
        /// here, e.g. "resScoutMode" is 2, "resLogin" is 6, and the same position is the insertion
        /// point when an item is re-added.
        /// </summary>
        protected List<string> menuItemList = new List<string>() { "resPlaybackTitle", "resStrRecording", "resScoutMode", "resEncoder", "resMixerLowerCase",  "resGameVoiceTitle", "resLogin", "resSettings"};
        /// <summary>
        /// Same scheme for the SBX menu: SBX profile 0, SXFi 1, EQ 2.
        /// </summary>
        protected List<string> SBXMenuItemList = new List<string>() { "resSBXProfile", "resSuperXFiTitle", "resEQ" };

		//Contructor and initializers
        public X3ViewModel(Device device) : base(device)
        {
            // ProductName is set before any initialization so it is in place when pages are built.
            ProductName = "X3";
            LoadResources();
            // Initialize must precede the sync step, because SyncMutualExclusiveFeatureStates
            // reads directFeature, ScoutFeature, sxfiFeature and mutualExclusiveVM, which only
            // InitializeCDCConnected creates.
            Initialize();
            SyncMutualExclusiveFeatureStates();
            RegisterCDCConnectionState(false);
        }

        /// <summary>
        /// Builds the connected layout first, then hooks confirm dialogs and device events;
        /// subclasses overriding it must keep InitializeCDCConnected in the chain or the feature
        /// fields stay null.
        /// </summary>
        protected virtual void Initialize()
        {
            InitializeCDCConnected();

            // Registration is keyed by this instance, so any ShowConfirmDialogArgs sent on the
            // default messenger opens an OK/Cancel box from here.
            Messenger.Default.Register<ShowConfirmDialogArgs>(this, (m) => { ShowMessageBox(m); });
            // OnDeviceEvent listens both to this device and to the global DeviceManager.
            device.DeviceEventHandler += new DeviceEventDelegate(OnDeviceEvent);
            DeviceManager.Instance.DeviceEventHandler += new DeviceEventDelegate(OnDeviceEvent);
        }

        /// <summary>
        /// C# delegate removal matches by target and method, so the new delegate instance here
        /// removes the subscription added in Initialize.
        /// </summary>
        public override void Cleanup()
        {
            DeviceManager.Instance.DeviceEventHandler -= new DeviceEventDelegate(OnDeviceEvent);
            mutualExclusiveVM.Cleanup();
        }

        //Update Master Features in Pages
        void UpdateFeaturesinPages()
        {
            // Pushes the current Feature objects into the pages; it has to run after InitFeatures,
            // because InitMutualExclusiveVM replaces those objects and pages would otherwise hold
            // the old ones. The null checks let it run before pages exist.
            if (SBXPage != null)
            {
                SBXPage.SBXMasterFeature = this.featureSBX;
            }
            if (sxfiPage != null)
            {
                sxfiPage.SXFiMasterFeature = this.featureSXFi;
            }
            if (scoutPage != null)
            {
                scoutPage.SCoutMasterFeature = this.featureScout;
            }
            if (eqPage != null)
            {
                eqPage.EqMasterFeature = this.featureEq;
            }
            // The voice page may exist without a microphone view model, hence the second check.
            if (voicePage != null && voicePage.microphoneViewModel != null)
            {
                voicePage.microphoneViewModel.VoiceMorphFeature = this.featureVoiceFx;
                voicePage.microphoneViewModel.VCMasterFeature = this.voiceClarityFeature;
            }
        }

        /// <summary>
        /// Order matters: the old VM is cleaned up while it still refers to the old features,
        /// InitFeatures then rebuilds featureWithReactions, and only then does the new VM take that
        /// list.
        /// </summary>
        private void InitMutualExclusiveVM()
        {
            mutualExclusiveVM?.Cleanup();
            InitFeatures();
            mutualExclusiveVM = new MutualExclusiveViewModel();
            mutualExclusiveVM.Init(this.featureWithReactions);
        }

        /// <summary>
        /// Queries the device's aggregated features by id string, wraps each in a Feature seeded
        /// with its stored last state, and builds reaction sets describing how each owner feature
        /// acts on the others. Results of CreateInstance are null-checked or added through
        /// AddIfNotNull, so a device lacking a feature simply yields shorter lists.
        /// </summary>
        private void InitFeatures()
        {
            // Stereo direct is looked up on the render flow and the microphone features below on
            // the capture flow; the remaining lookups pass no flow.
            var directFeatureAggregate = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "StereoDirectFeatureId", EDataFlow.eRender);
            var SBXFeatureAggregate = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "MasterOnOffFeatureId");
            var SxfiFeatureAggregate = DeviceEndpointSelectionService.Instance.GetAggregatedFeatureAsync(device, "SuperXFiFeatureId");
            var ScoutFeatureAggregate = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "ScoutFeatureId");
            var GraphicEqFeatureAggregate = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "GraphicEqFeatureId");
            var VoiceFxFeatureAggregate = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "VoiceFxFeatureId", EDataFlow.eCapture);

            var NoiseReduceAggregate = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "NoiseReductionFeatureId", EDataFlow.eCapture);
            var SVMAggregate = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "MicSVMFeatureId", EDataFlow.eCapture);
            var AecAggregate = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "AECFeatureId", EDataFlow.eCapture);
            var EqAggregate = DeviceEndpointSelectionService.Instance.GetAggregatedFeature(device, "MicEqFeatureId", EDataFlow.eCapture);

            // Each microphone feature gets its last state through InitLastState, keyed by the same
            // id used for the lookup.
            var AecFeature = Feature.CreateInstance(AecAggregate, DeviceName, Feature.InitLastState(AecAggregate, DeviceName, "AECFeatureId"));
            var NoiseReduceFeature = Feature.CreateInstance(NoiseReduceAggregate, DeviceName, Feature.InitLastState(NoiseReduceAggregate, DeviceName, "NoiseReductionFeatureId"));
            var SVMFeature = Feature.CreateInstance(SVMAggregate, DeviceName, Feature.InitLastState(SVMAggregate, DeviceName, "MicSVMFeatureId"));
            var EqFeature = Feature.CreateInstance(EqAggregate, DeviceName, Feature.InitLastState(EqAggregate, DeviceName, "MicEqFeatureId"));

            var MicVoiceClarityFeieldList = new List<Feature>();
            MicVoiceClarityFeieldList.AddIfNotNull(AecFeature);
            MicVoiceClarityFeieldList.AddIfNotNull(NoiseReduceFeature);
            MicVoiceClarityFeieldList.AddIfNotNull(SVMFeature);
            MicVoiceClarityFeieldList.AddIfNotNull(EqFeature);

            // The four microphone features are grouped so they act as one target in the direct
            // feature's reactions.
            var groupFeatures = new GroupFeaturesViewModel();
            groupFeatures.Init(MicVoiceClarityFeieldList);
            voiceClarityFeature = Feature.CreateInstance(groupFeatures, DeviceName);
            if (voiceClarityFeature != null)
            {
                // Folds the members' last states with OR, skipping missing ones: AEC off, noise
                // reduction on, SVM off, EQ missing gives false, true, true, true. With no members
                // present the result is false.
                voiceClarityFeature.LastState = AecFeature == null ? false : AecFeature.LastState;
                voiceClarityFeature.LastState = NoiseReduceFeature == null ? voiceClarityFeature.LastState : voiceClarityFeature.LastState || NoiseReduceFeature.LastState;
                voiceClarityFeature.LastState = SVMFeature == null ? voiceClarityFeature.LastState : voiceClarityFeature.LastState || SVMFeature.LastState;
                voiceClarityFeature.LastState = EqFeature == null ? voiceClarityFeature.LastState : voiceClarityFeature.LastState || EqFeature.LastState;
            }

            this.featureEq = Feature.CreateInstance(GraphicEqFeatureAggregate, this.DeviceName, Feature.InitLastState(GraphicEqFeatureAggregate, DeviceName, "GraphicEqFeatureId"));
            this.featureSXFi = Feature.CreateInstance(SxfiFeatureAggregate, device.DeviceName, Feature.InitLastState(SxfiFeatureAggregate, DeviceName, "SuperXFiFeatureId"));
            this.featureSBX = Feature.CreateInstance(SBXFeatureAggregate, this.DeviceName, Feature.InitLastState(SBXFeatureAggregate, DeviceName, "MasterOnOffFeatureId"));
            this.featureDirect = Feature.CreateInstance(directFeatureAggregate, this.DeviceName, Feature.InitLastState(directFeatureAggregate, DeviceName, "StereoDirectFeatureId"));
            this.featureScout = Feature.CreateInstance(ScoutFeatureAggregate, this.DeviceName, Feature.InitLastState(ScoutFeatureAggregate, DeviceName, "ScoutFeatureId"));
            this.featureVoiceFx = Feature.CreateInstance(VoiceFxFeatureAggregate, this.DeviceName, Feature.InitLastState(VoiceFxFeatureAggregate, DeviceName, "VoiceFxFeatureId"));

            
            // Reaction pairs go as the second and third arguments of
            // FeatureReactionSet.CreateInstance; this first pair leaves the target's state as is
            // (None) and sets Available false in its first reaction only.
            var VoiceSettingsOnReactions = new FeatureReaction
            {
                State = FeatureReaction.StateAction.None,
                Available = false,
            };

            var VoiceSettingsOffReactions = new FeatureReaction
            {
                State = FeatureReaction.StateAction.None,
            };

            // Both reactions of this pair turn the target Off; the first also sets Available
            // false.
            var SBXOnReaction = new FeatureReaction
            {
                State = FeatureReaction.StateAction.Off,
                Available = false,
            };

            var SBXOffReaction = new FeatureReaction
            {
                State = FeatureReaction.StateAction.Off,
            };

            // Direct acts on six targets: SXFi and graphic EQ get the None pair, while SBX, Scout,
            // voice clarity and VoiceFx get the Off pair.
            var directFeatureReactionSets = new List<FeatureReactionSet>();
            directFeatureReactionSets.AddIfNotNull(FeatureReactionSet.CreateInstance(featureSXFi, VoiceSettingsOnReactions, VoiceSettingsOffReactions));
            directFeatureReactionSets.AddIfNotNull(FeatureReactionSet.CreateInstance(featureSBX, SBXOnReaction, SBXOffReaction));
            directFeatureReactionSets.AddIfNotNull(FeatureReactionSet.CreateInstance(featureEq, VoiceSettingsOnReactions, VoiceSettingsOffReactions));
            directFeatureReactionSets.AddIfNotNull(FeatureReactionSet.CreateInstance(featureScout, SBXOnReaction, SBXOffReaction));
            directFeatureReactionSets.AddIfNotNull(FeatureReactionSet.CreateInstance(voiceClarityFeature, SBXOnReaction, SBXOffReaction));
            directFeatureReactionSets.AddIfNotNull(FeatureReactionSet.CreateInstance(featureVoiceFx, SBXOnReaction, SBXOffReaction));

            this.directFeature = FeatureWithReaction.CreateInstance(directFeatureAggregate, directFeatureReactionSets);

            // Same settings as the SBX pair above but new instances, used only by the scout owner.
            var SBXOnReaction2 = new FeatureReaction
            {
                State = FeatureReaction.StateAction.Off,
                Available = false,
            };

            var SBXOffReaction2 = new FeatureReaction
            {
                State = FeatureReaction.StateAction.Off,
            };

            // Scout acts on SXFi, SBX and graphic EQ, each with Off in both reactions and
            // Available false in the first.
            var ScoutReactionSets = new List<FeatureReactionSet>();
            ScoutReactionSets.AddIfNotNull(FeatureReactionSet.CreateInstance(featureSXFi, SBXOnReaction2, SBXOffReaction2));
            ScoutReactionSets.AddIfNotNull(FeatureReactionSet.CreateInstance(featureSBX, SBXOnReaction2, SBXOffReaction2));
            ScoutReactionSets.AddIfNotNull(FeatureReactionSet.CreateInstance(featureEq, SBXOnReaction2, SBXOffReaction2));
            this.ScoutFeature = FeatureWithReaction.CreateInstance(ScoutFeatureAggregate, ScoutReactionSets);

            // For the SBX owner the first reaction is Off and the second None, with Available left
            // unset.
            var SBXOnReaction3 = new FeatureReaction
            {
                State = FeatureReaction.StateAction.Off,
            };

            var SBXOffReaction3 = new FeatureReaction
            {
                State = FeatureReaction.StateAction.None,
            };

            var SBXReactionSets = new List<FeatureReactionSet>();
            // SBX acts on SXFi only.
            SBXReactionSets.AddIfNotNull(FeatureReactionSet.CreateInstance(featureSXFi, SBXOnReaction3, SBXOffReaction3));

            var sbxFeature = FeatureWithReaction.CreateInstance(SBXFeatureAggregate, SBXReactionSets);

            var SXFiOnReaction = new FeatureReaction
            {
                State = FeatureReaction.StateAction.Off,
            };

            var SXFiOffReaction = new FeatureReaction
            {
                State = FeatureReaction.StateAction.None,
            };

            // SXFi acts on SBX and Scout with the Off/None pair, and on graphic EQ with the None
            // reaction in both slots.
            var SXFiReactionSets = new List<FeatureReactionSet>();
            SXFiReactionSets.AddIfNotNull(FeatureReactionSet.CreateInstance(featureSBX, SXFiOnReaction, SXFiOffReaction));
            SXFiReactionSets.AddIfNotNull(FeatureReactionSet.CreateInstance(featureScout, SXFiOnReaction, SXFiOffReaction));
            SXFiReactionSets.AddIfNotNull(FeatureReactionSet.CreateInstance(featureEq, SXFiOffReaction, SXFiOffReaction));

            this.sxfiFeature = FeatureWithReaction.CreateInstance(SxfiFeatureAggregate, SXFiReactionSets);

            // Rebuilt from scratch each time; the order here fixes the indexes SetActive uses,
            // e.g. SXFi is 3 when all four owners exist but 1 if direct and scout were missing.
            this.featureWithReactions = new List<FeatureWithReaction>();
            this.featureWithReactions.AddIfNotNull(this.directFeature);
            this.featureWithReactions.AddIfNotNull(this.ScoutFeature);
            this.featureWithReactions.AddIfNotNull(sbxFeature);
            this.featureWithReactions.AddIfNotNull(this.sxfiFeature);
        }

        private void SyncMutualExclusiveFeatureStates()
        {
            // Applies the direct and scout owners' reaction availability against the current
            // states; a missing owner is only logged.
            this.directFeature?.SetReactionSetsAvailability();
            if (this.directFeature == null) Logger.Info("DirectFeature is null");

            this.ScoutFeature?.SetReactionSetsAvailability();
            if (this.ScoutFeature == null) Logger.Info("ScoutFeature is null");

            // When SXFi is on at start-up, the VM is told SXFi is the active owner, found by its
            // position in the list it was given.
            if (sxfiFeature != null && sxfiFeature.CurrentState)
            {
                mutualExclusiveVM?.SetActive(mutualExclusiveVM.FeatureWithReactions.IndexOf(this.sxfiFeature));
            }
        }

        /// <summary>
        /// Handler for the login page's UpdateUserName event; it writes to whichever loginMenuItem
        /// is current, so it keeps working after OnProductViewModelSelected replaces the item.
        /// </summary>
        private void UpdateUserName(string sUserName, string photoPath)
        {
            loginMenuItem.Header = sUserName;
            loginMenuItem.IconPath = photoPath;
        }

        /// <summary>
        /// Adds the login item to the bottom menu, creates its page and sets the header from the
        /// stored user name; both layouts call this after clearing the menus, so login lands before
        /// settings.
        /// </summary>
        protected virtual void UpdateLoginPage()
        {
            BottomMenuItemViewModels.Add(loginMenuItem);
            loginPage = new LoginPageViewModel(device);
            ((LoginPageViewModel)loginPage).UpdateUserName += UpdateUserName;
            loginMenuItem.Header = ((LoginPageViewModel)loginPage).GetUserName();
            this.menuItemToPageDict[loginMenuItem] = loginPage;
        }

        /// <summary>
        /// isConneced decides whether the settings page is linked to the encoder page; the handler
        /// is also called once directly so the update dot reflects HasUpdate before any event
        /// arrives.
        /// </summary>
        protected virtual void CreateSettingsPage(bool isConneced)
        {
            this.BottomMenuItemViewModels.Add(settingMenuItem);
            var vm = new AppDeviceSettingsPageViewModel(this.device, this.device.DeviceName, isConneced);
            vm.UpdateAvailableHandler += UpdateAvailableHandler;
            UpdateAvailableHandler(vm.HasUpdate);
            if (isConneced)
            {
                // The encoder page is only linked in the connected layout, where
                // InitializeCDCConnected has created it.
                vm.EncoderPageViewModel = (EncoderPageViewModel)this.encoderPage;
            }
            settingsPage = vm;
            menuItemToPageDict[settingMenuItem] = settingsPage;
        }

        /// <summary>
        /// Shows or hides the dot on the settings menu item when the settings page reports an
        /// update.
        /// </summary>
        private void UpdateAvailableHandler(bool updateAvailable)
        {
            settingMenuItem.ShowDot = updateAvailable;
        }

        /// <summary>
        /// Replaces the login item and page with fresh ones each time this product is selected,
        /// keeping the item's position and, if login was showing, keeping it selected. Nothing
        /// happens when the bottom menu has no login item.
        /// </summary>
        public override void OnProductViewModelSelected()
        {
            if (!BottomMenuItemViewModels.Contains(loginMenuItem))
            {
                return;
            }

            bool isCurrentPage = false;
            // Compared by Key because the item instance is about to be replaced; the selection is
            // cleared so it can be set again to the new instance.
            if (CurrentMenuItemViewModel != null && CurrentMenuItemViewModel.Key == loginMenuItem.Key)
            {
                CurrentMenuItemViewModel = null;
                isCurrentPage = true;
            }

            // The position is taken before removal so the new item goes back to the same slot,
            // e.g. 0 in the usual login-then-settings order.
            int index = BottomMenuItemViewModels.IndexOf(loginMenuItem);
            loginPage = null;
            menuItemToPageDict.Remove(loginMenuItem);
            BottomMenuItemViewModels.Remove(loginMenuItem);
            loginMenuItem = null;

            // Rebuilt with the same icon, title key and Index ("resLogin" gives 6) as in
            // InitializeCDCConnected.
            loginMenuItem = new ProductMenuItemViewModel("ImageSBCLogin", "resLogin", menuItemList.IndexOf("resLogin"));
            BottomMenuItemViewModels.Insert(index, loginMenuItem);
            loginPage = new LoginPageViewModel(device);
            ((LoginPageViewModel)loginPage).UpdateUserName += UpdateUserName;
            loginMenuItem.Header = ((LoginPageViewModel)loginPage).GetUserName();
            menuItemToPageDict[loginMenuItem] = loginPage;
            if (isCurrentPage)
            {
                CurrentMenuItemViewModel = loginMenuItem;
            }
        }

        /// <summary>
        /// Shows an OK/Cancel box with an empty caption and hands the chosen result back through
        /// args.Execute.
        /// </summary>
        private void ShowMessageBox(ShowConfirmDialogArgs args)
        {
            var res = Utility.ShowMessageBox(args.Message, "", MessageBoxButton.OKCancel);

            args.Execute(res);
        }
        /// <summary>
        /// Reacts to default-device changes and device arrival or removal by refreshing the bottom
        /// bar and pages, rebuilding features on a default-device change, and then firing
        /// WaitForDeviceEvent for every event that gets to the end.
        /// </summary>
        protected void OnDeviceEvent(DeviceEvent deviceEvent)
        {
            // Events of these types refresh the bottom bar, voice page, mixer and encoder; other
            // event types skip straight to the checks below.
            if (DeviceEventType.DefaultDeviceChanged == deviceEvent.EventType ||
                DeviceEventType.DefaultDeviceChanged == deviceEvent.EventType ||
                DeviceEventType.DeviceRemoved == deviceEvent.EventType ||
                DeviceEventType.DeviceAdded == deviceEvent.EventType
                )
            {
                var bottomBar = this.BottomBar as X3BottomBarViewModel;
                // If BottomBar is not an X3BottomBarViewModel, the handler returns here, and
                // the closing WaitForDeviceEvent is not fired for this event.
                if (bottomBar == null)
                {
                    Logger.Info("BottomBar cast error");
                    return;
                }
                // The bottom bar is refreshed before the pages whose menu items may change.
                bottomBar.Update();
                UpdateVoiceSettingsPage();
                mixerPage.Update();
                UpdateEncoderPage();
            }

            if (DeviceEventType.DeviceRemoved == deviceEvent.EventType ||
                DeviceEventType.DeviceAdded == deviceEvent.EventType)
            {
                // Only arrival and removal refresh the audio page's digital page.
                audioPage.UpdateDigitalPage();
            }

            if (DeviceEventType.DefaultDeviceChanged == deviceEvent.EventType)
            {
                // Features are rebuilt before being pushed into the pages, so pages receive the
                // new objects.
                InitMutualExclusiveVM();
                UpdateFeaturesinPages();
            }

            // Fired with an empty payload for every event type, including those matched by no
            // branch above.
            SimpleEventDispatcher.Fire(SimpleEventType.WaitForDeviceEvent, string.Empty);
        }

        /// <summary>
        /// Stops any running voice test, reinitialises the voice page, then shows or hides its menu
        /// item on the main thread. The navigation handler is removed before InitPages and added
        /// again after, so a reused moreViewModel is not subscribed twice and a new one gets
        /// subscribed.
        /// </summary>
        private void UpdateVoiceSettingsPage()
        {
            if (this.voicePage != null)
            {
                if (this.voicePage.microphoneViewModel.IsVoiceTesting)
                {
                    this.voicePage.microphoneViewModel.StopTest();
                }
                this.voicePage.moreViewModel.ProductPageNavigatingEventHandler -= OnPageNavigatingEventHandler;
                this.voicePage.InitPages();               
            }

            // The menu change runs later via BeginInvoke, so the += at the end of this method
            // executes before the lambda does.
            mainThreadDispatcher.BeginInvoke(new Action(() =>
            {
                if (!this.voicePage.IsPageAvailable)
                {
                    if (MenuItemViewModels.Contains(voiceMenuItem))
                    {
                        MenuItemViewModels.Remove(voiceMenuItem);
                    }
                }
                else
                {
                    if (!MenuItemViewModels.Contains(voiceMenuItem))
                    {
                        // The key's position in menuItemList ("resStrRecording" is 1) is clamped
                        // to the menu size, so with an empty menu the item goes in at 0; the list
                        // is then reordered by Index.
                        MenuItemViewModels.Insert(Math.Min(menuItemList.IndexOf(voiceMenuItem.TitleKey), MenuItemViewModels.Count), voiceMenuItem);
                        MenuItemViewModelList = MenuItemViewModels.OrderBy(p => p.Index).ToList();
                        SortMenuItems();
                    }
                }
                // When the shown item is in no menu any more, the first SBX item is selected, else
                // the first main item. If both lists are empty, the selection is left as it is.
                if (!IsInAnyMenu(CurrentMenuItemViewModel))
                {
                    if (this.SBXMenuItemViewModels.Count > 0)
                    {
                        this.CurrentMenuItemViewModel = this.SBXMenuItemViewModels[0];
                        this.CurrentPage = this.menuItemToPageDict[this.CurrentMenuItemViewModel];
                    }
                    else if (this.MenuItemViewModels.Count > 0)
                    {
                        this.CurrentMenuItemViewModel = this.MenuItemViewModels[0];
                        this.CurrentPage = this.menuItemToPageDict[this.CurrentMenuItemViewModel];
                    }
                }
            }));
            // Resubscribes to the navigation event of the voice page's current moreViewModel.
            this.voicePage.moreViewModel.ProductPageNavigatingEventHandler += new ProductPageNavigatingDelegate(OnPageNavigatingEventHandler);
        }

        /// <summary>
        /// Refreshes the existing encoder page or creates one if missing, then shows or hides its
        /// menu item on the main thread.
        /// </summary>
        private void UpdateEncoderPage()
        {
            if (this.encoderPage != null)
            {
                ((EncoderPageViewModel)this.encoderPage).Update();
            }
            else
            {
                this.encoderPage = new EncoderPageViewModel(device);
            }

            // Queued at DataBind priority like the page-availability handlers.
            mainThreadDispatcher.BeginInvoke(new Action(() =>
            {
                if (!this.encoderPage.IsPageAvailable)
                {
                    if (MenuItemViewModels.Contains(encoderMenuItem))
                    {
                        MenuItemViewModels.Remove(encoderMenuItem);
                    }
                }
                else
                {
                    if (!MenuItemViewModels.Contains(encoderMenuItem))
                    {
                        // Appended rather than inserted; the reorder by Index that follows puts it
                        // in place.
                        MenuItemViewModels.Add(encoderMenuItem);
                        MenuItemViewModelList = MenuItemViewModels.OrderBy(p => p.Index).ToList();
                        SortMenuItems();
                    }
                }

                if (!IsInAnyMenu(CurrentMenuItemViewModel))
                {
                    if (this.SBXMenuItemViewModels.Count > 0)
                    {
                        this.CurrentMenuItemViewModel = this.SBXMenuItemViewModels[0];
                        this.CurrentPage = this.menuItemToPageDict[this.CurrentMenuItemViewModel];
                    }
                    else if (this.MenuItemViewModels.Count > 0)
                    {
                        this.CurrentMenuItemViewModel = this.MenuItemViewModels[0];
                        this.CurrentPage = this.menuItemToPageDict[this.CurrentMenuItemViewModel];
                    }
                }
            }), DispatcherPriority.DataBind);
        }

        /// <summary>
        /// Adds the audio item on PageAvailable and removes it on any other event type, then
        /// reselects if the shown item was dropped.
        /// </summary>
        private void OnAudioPageViewModelEvent(object sender, ProductPageViewModelEvent viewModelEvent)
        {
            mainThreadDispatcher.BeginInvoke(new Action(() =>
            {
                if (null == this.MenuItemViewModels) return;

                if (viewModelEvent.EventType == ProductPageViewModelEventType.PageAvailable)
                {
                    if (!this.MenuItemViewModels.Contains(audioMenuItem))
                    {
                        // "resPlaybackTitle" is position 0, so the unclamped Insert always targets
                        // the front of the list.
                        this.MenuItemViewModels.Insert(menuItemList.IndexOf(audioMenuItem.TitleKey), audioMenuItem);
                        MenuItemViewModelList = MenuItemViewModels.OrderBy(p => p.Index).ToList();
                        SortMenuItems();
                    }
                }
                else
                {
                    if (this.MenuItemViewModels.Contains(audioMenuItem)) this.MenuItemViewModels.Remove(audioMenuItem);
                }


                if (!IsInAnyMenu(CurrentMenuItemViewModel))
                {
                    if (this.SBXMenuItemViewModels.Count > 0)
                    {
                        this.CurrentMenuItemViewModel = this.SBXMenuItemViewModels[0];
                        this.CurrentPage = this.menuItemToPageDict[this.CurrentMenuItemViewModel];
                    }
                    else if (this.MenuItemViewModels.Count > 0)
                    {
                        this.CurrentMenuItemViewModel = this.MenuItemViewModels[0];
                        this.CurrentPage = this.menuItemToPageDict[this.CurrentMenuItemViewModel];
                    }
                }
            }), DispatcherPriority.DataBind);
        }

        /// <summary>
        /// EQ lives in the SBX menu, so this handler edits that list and raises IsSBXTitleShow,
        /// whose value may have changed.
        /// </summary>
        private void OnEQPageViewModelEvent(object sender, ProductPageViewModelEvent viewModelEvent)
        {
            mainThreadDispatcher.BeginInvoke(new Action(() =>
            {
                if (null == this.SBXMenuItemViewModels) return;

                if (viewModelEvent.EventType == ProductPageViewModelEventType.PageAvailable)
                {
                    if (!this.SBXMenuItemViewModels.Contains(eqMenuItem))
                    {
                        // Appended, then ordered by Index (EQ is 2) through the reorder and
                        // SortSBXMenuItems.
                        this.SBXMenuItemViewModels.Add(eqMenuItem);
                        SBXMenuItemViewModelList = SBXMenuItemViewModels.OrderBy(p => p.Index).ToList();
                        SortSBXMenuItems();
                    }
                }
                else
                {
                    if (this.SBXMenuItemViewModels.Contains(eqMenuItem)) this.SBXMenuItemViewModels.Remove(eqMenuItem);
                }


                // An item still shown in any menu stays selected.
                if (!IsInAnyMenu(CurrentMenuItemViewModel))
                {
                    if (this.SBXMenuItemViewModels.Count > 0)
                    {
                        this.CurrentMenuItemViewModel = this.SBXMenuItemViewModels[0];
                        this.CurrentPage = this.menuItemToPageDict[this.CurrentMenuItemViewModel];
                    }
                    else if (this.MenuItemViewModels.Count > 0)
                    {
                        this.CurrentMenuItemViewModel = this.MenuItemViewModels[0];
                        this.CurrentPage = this.menuItemToPageDict[this.CurrentMenuItemViewModel];
                    }
                }

                // Raised on every run because the SBX menu may have gained or lost its only item.
                this.RaisePropertyChanged(() => this.IsSBXTitleShow);
            }), DispatcherPriority.DataBind);
        }
        /// <summary>
        /// Same pattern as the audio handler for the scout item in the main menu.
        /// </summary>
        private void OnScoutPageViewModelEvent(object sender, ProductPageViewModelEvent viewModelEvent)
        {
            mainThreadDispatcher.BeginInvoke(new Action(() =>
            {
                if (null == this.MenuItemViewModels) return;

                if (viewModelEvent.EventType == ProductPageViewModelEventType.PageAvailable)
                {
                    if (!this.MenuItemViewModels.Contains(scoutMenuItem))
                    {
                        // Position 2 is clamped to the menu size: with only audio present the
                        // count is 1, so scout is inserted at 1.
                        this.MenuItemViewModels.Insert(Math.Min(menuItemList.IndexOf(scoutMenuItem.TitleKey), this.MenuItemViewModels.Count), scoutMenuItem);
                        MenuItemViewModelList = MenuItemViewModels.OrderBy(p => p.Index).ToList();
                        SortMenuItems();
                    }
                }
                else
                {
                    if (this.MenuItemViewModels.Contains(scoutMenuItem)) this.MenuItemViewModels.Remove(scoutMenuItem);
                }


                if (!IsInAnyMenu(CurrentMenuItemViewModel))
                {
                    if (this.SBXMenuItemViewModels.Count > 0)
                    {
                        this.CurrentMenuItemViewModel = this.SBXMenuItemViewModels[0];
                        this.CurrentPage = this.menuItemToPageDict[this.CurrentMenuItemViewModel];
                    }
                    else if (this.MenuItemViewModels.Count > 0)
                    {
                        this.CurrentMenuItemViewModel = this.MenuItemViewModels[0];
                        this.CurrentPage = this.menuItemToPageDict[this.CurrentMenuItemViewModel];
                    }
                }
            }), DispatcherPriority.DataBind);
        }
        /// <summary>
        /// Adds or removes the SBX profile item in the SBX menu, reselects if needed and refreshes
        /// IsSBXTitleShow.
        /// </summary>
        private void OnSBXPageViewModelEvent(object sender, ProductPageViewModelEvent viewModelEvent)
        {
            mainThreadDispatcher.BeginInvoke(new Action(() =>
            {
                if (null == this.SBXMenuItemViewModels) return;

                if (viewModelEvent.EventType == ProductPageViewModelEventType.PageAvailable)
                {
                    if (!this.SBXMenuItemViewModels.Contains(SBXMenuItem))
                    {
                        // The SBX profile key is position 0 in SBXMenuItemList, so the item is
                        // inserted at the front.
                        this.SBXMenuItemViewModels.Insert(SBXMenuItemList.IndexOf(SBXMenuItem.TitleKey), SBXMenuItem);
                        SBXMenuItemViewModelList = SBXMenuItemViewModels.OrderBy(p => p.Index).ToList();
                        SortMenuItems();
                    }
                }
                else
                {
                    if (this.SBXMenuItemViewModels.Contains(SBXMenuItem)) this.SBXMenuItemViewModels.Remove(SBXMenuItem);
                }


                if (!IsInAnyMenu(CurrentMenuItemViewModel))
                {
                    if (this.SBXMenuItemViewModels.Count > 0)
                    {
                        this.CurrentMenuItemViewModel = this.SBXMenuItemViewModels[0];
                        this.CurrentPage = this.menuItemToPageDict[this.CurrentMenuItemViewModel];
                    }
                    else if (this.MenuItemViewModels.Count > 0)
                    {
                        this.CurrentMenuItemViewModel = this.MenuItemViewModels[0];
                        this.CurrentPage = this.menuItemToPageDict[this.CurrentMenuItemViewModel];
                    }
                }

                this.RaisePropertyChanged(() => this.IsSBXTitleShow);
            }), DispatcherPriority.DataBind);
        }

        /// <summary>
        /// Same pattern for the SXFi item, appended and then ordered by Index (1).
        /// </summary>
        private void OnsxfiPageViewModelEvent(object sender, ProductPageViewModelEvent viewModelEvent)
        {
            mainThreadDispatcher.BeginInvoke(new Action(() =>
            {
                if (null == this.SBXMenuItemViewModels) return;

                if (viewModelEvent.EventType == ProductPageViewModelEventType.PageAvailable)
                {
                    if (!this.SBXMenuItemViewModels.Contains(sxfiMenuItem))
                    {
                        this.SBXMenuItemViewModels.Add(sxfiMenuItem);
                        SBXMenuItemViewModelList = SBXMenuItemViewModels.OrderBy(p => p.Index).ToList();
                        SortSBXMenuItems();
                    }
                }
                else
                {
                    if (this.SBXMenuItemViewModels.Contains(sxfiMenuItem)) this.SBXMenuItemViewModels.Remove(sxfiMenuItem);
                }


                if (!IsInAnyMenu(CurrentMenuItemViewModel))
                {
                    if (this.SBXMenuItemViewModels.Count > 0)
                    {
                        this.CurrentMenuItemViewModel = this.SBXMenuItemViewModels[0];
                        this.CurrentPage = this.menuItemToPageDict[this.CurrentMenuItemViewModel];
                    }
                    else if (this.MenuItemViewModels.Count > 0)
                    {
                        this.CurrentMenuItemViewModel = this.MenuItemViewModels[0];
                        this.CurrentPage = this.menuItemToPageDict[this.CurrentMenuItemViewModel];
                    }
                }

                this.RaisePropertyChanged(() => this.IsSBXTitleShow);
            }), DispatcherPriority.DataBind);
        }

        /// <summary>
        /// Navigates to the first mapped menu item whose TitleKey equals pageName; unknown names
        /// are ignored. PropertyChanged is raised again here so bindings refresh even when the
        /// setter saw the same page.
        /// </summary>
        protected virtual void OnPageNavigatingEventHandler(string pageName)
        {
            ProductMenuItemViewModel mv = this.menuItemToPageDict.Keys.FirstOrDefault(p => p.TitleKey == pageName);
            if (mv != null)
            {
                this.CurrentMenuItemViewModel = mv;
                this.CurrentPage = this.menuItemToPageDict[this.CurrentMenuItemViewModel];
                this.RaisePropertyChanged(() => CurrentPage);
            }
        }

        /// <summary>
        /// Rebuilds features, creates all menu items, and, when a device is present, creates the
        /// pages, maps every item to its page, fills the menus with the available ones and installs
        /// the X3 bottom bar. Login and settings are added afterwards, and the first SBX item, else
        /// the first main item, becomes current.
        /// </summary>
        protected override void InitializeCDCConnected()
        {
            InitMutualExclusiveVM();

            // SBX menu items take their Index from SBXMenuItemList, the rest from menuItemList.
            SBXMenuItem = new ProductMenuItemViewModel("ImageSBX", "resSBXProfile", SBXMenuItemList.IndexOf("resSBXProfile"));
            sxfiMenuItem = new ProductMenuItemViewModel("ImageSXFiIcon", "resSuperXFiTitle", SBXMenuItemList.IndexOf( "resSuperXFiTitle"));
            scoutMenuItem = new ProductMenuItemViewModel("ImageSBCScout", "resScoutMode", menuItemList.IndexOf("resScoutMode"));
            settingMenuItem = new ProductMenuItemViewModel("ImageSBCSettings", "resSettings", menuItemList.IndexOf("resSettings"));
            mixerMenuItem = new ProductMenuItemViewModel("ImageSBC2Mixer", "resMixerLowerCase", menuItemList.IndexOf("resMixerLowerCase"));
            loginMenuItem = new ProductMenuItemViewModel("ImageSBCLogin", "resLogin", menuItemList.IndexOf( "resLogin"));
            audioMenuItem = new ProductMenuItemViewModel("ImageSBCAudio", "resPlaybackTitle", menuItemList.IndexOf("resPlaybackTitle"));
            voiceMenuItem = new ProductMenuItemViewModel("ImageSBC2Voice", "resStrRecording", menuItemList.IndexOf("resStrRecording"));
            eqMenuItem = new ProductMenuItemViewModel("ImageSBCEQ", "resEQ", SBXMenuItemList.IndexOf("resEQ"));
            encoderMenuItem = new ProductMenuItemViewModel("ImageSBCEncoder", "resEncoder", menuItemList.IndexOf("resEncoder"));
            gameVoiceMenueItem = new ProductMenuItemViewModel("ImageGameVoice", "resGameVoiceTitle", menuItemList.IndexOf("resGameVoiceTitle"));

            if (this.device != null)
            {
                // The speaker configuration is synced before any page is created.
                ApoCDCSpeakerConfig.SyncApoSpeakerConfigWithDevice(device, DeviceEndpointSelectionService.Instance);
                SBXPage = new SBXPageViewModel(device);
                SBXPage.ProductPageViewModelEventHandler += OnSBXPageViewModelEvent;

                sxfiPage = new SXFiPageViewModel(device);
                // The SXFi page gets its own headphone page view model.
                sxfiPage.HeadphonePageViewModel = new HeadphonePageViewModel(device);
                sxfiPage.ProductPageViewModelEventHandler += OnsxfiPageViewModelEvent;

                audioPage = new AudioPageViewModel(device);
                audioPage.ProductPageViewModelEventHandler += OnAudioPageViewModelEvent;

                // The voice page has no availability event here; its menu item is managed by
                // UpdateVoiceSettingsPage on device events.
                voicePage = new VoiceSettingsPageViewModel(device);

                scoutPage = new ScoutModePageViewModel(device);
                scoutPage.ProductPageViewModelEventHandler += OnScoutPageViewModelEvent;

                encoderPage = new EncoderPageViewModel(device);
                mixerPage = new MixerPageViewModel_MVVM(device);
                if (mixerPage != null) mixerPage.Update();
                eqPage = new EqPageViewModel(device);
                eqPage.ProductPageViewModelEventHandler += OnEQPageViewModelEvent;
                gameVoicePage = new GameVoicePageViewModel(device);

                // Runs once all feature-bearing pages exist, so each gets its master feature.
                UpdateFeaturesinPages();

                // Cleared before repopulating, since this method also runs after an earlier layout
                // was built.
                BottomMenuItemViewModels.Clear();
                menuItemToPageDict.Clear();
                MenuItemViewModels.Clear();
                SBXMenuItemViewModels.Clear();

                // Every page is mapped even if unavailable, so handlers that later add an item
                // find its page in the dictionary.
                menuItemToPageDict[SBXMenuItem] = SBXPage;
                menuItemToPageDict[sxfiMenuItem] = sxfiPage;
                menuItemToPageDict[audioMenuItem] = audioPage;
                menuItemToPageDict[voiceMenuItem] = voicePage;
                menuItemToPageDict[scoutMenuItem] = scoutPage;
                menuItemToPageDict[mixerMenuItem] = mixerPage;
                menuItemToPageDict[eqMenuItem] = eqPage;
                menuItemToPageDict[encoderMenuItem] = encoderPage;
                menuItemToPageDict[gameVoiceMenueItem] = gameVoicePage;

                // Added in SBX, SXFi, EQ order, which matches their Index values 0, 1, 2.
                if (SBXPage.IsPageAvailable)
                {
                    this.SBXMenuItemViewModels.Add(SBXMenuItem);
                }
                if (sxfiPage.IsPageAvailable)
                {
                    this.SBXMenuItemViewModels.Add(sxfiMenuItem);
                }
                if (eqPage.IsPageAvailable)
                {
                    this.SBXMenuItemViewModels.Add(eqMenuItem);
                }

                // Main-menu add order (audio, voice, scout, encoder, mixer, game voice) matches
                // Index values 0 to 5 from menuItemList.
                if (audioPage.IsPageAvailable)
                {
                    this.MenuItemViewModels.Add(audioMenuItem);
                }

                if (voicePage.IsPageAvailable)
                {
                    this.MenuItemViewModels.Add(voiceMenuItem);
                    // The navigation handler is attached here only when the voice page starts out
                    // available.
                    voicePage.moreViewModel.ProductPageNavigatingEventHandler += OnPageNavigatingEventHandler;
                }

                if (scoutPage.IsPageAvailable)
                {
                    this.MenuItemViewModels.Add(scoutMenuItem);
                }

                if (encoderPage.IsPageAvailable)
                {
                    this.MenuItemViewModels.Add(encoderMenuItem);
                }

                if (mixerPage.IsPageAvailable)
                {
                    this.MenuItemViewModels.Add(mixerMenuItem);
                }

                if (gameVoicePage.IsPageAvailable)
                {
                    this.MenuItemViewModels.Add(gameVoiceMenueItem);
                }

                var x3BottomBarViewModel = new X3BottomBarViewModel(device);
                // The bottom bar shares the same encoder page instance.
                x3BottomBarViewModel.EncoderPageViewModel = encoderPage;
                this.BottomBar = x3BottomBarViewModel;
            }

            // Runs even without a device; with a device, login then settings follow the pages
            // built above.
            UpdateLoginPage();
            CreateSettingsPage(true);

            // e.g. an empty SBX menu and a main menu starting with audio selects audio; with both
            // empty the selection is left unset.
            if (this.SBXMenuItemViewModels.Count > 0 || this.MenuItemViewModels.Count > 0)
            {
                this.CurrentMenuItemViewModel = SBXMenuItemViewModels.Count > 0 ? SBXMenuItemViewModels[0] : MenuItemViewModels[0];
                this.CurrentPage = menuItemToPageDict[this.CurrentMenuItemViewModel];
            }

            this.RaisePropertyChanged(() => this.IsSBXTitleShow);
        }

        /// <summary>
        /// Replaces the whole layout with a single disconnected page plus login and settings; these
        /// menu items are built without an Index argument.
        /// </summary>
        protected override void InitializeCDCDisconnected()
        {
            // The localized blocked-by-another-app text is formatted with a fixed application name
            // and shown on the disconnected page.
            string message = String.Format(Utility.GetLocalizedValue<String>("resSXFIBlockedByOtherApp"), "Sound Blaster Command");

            // Set to 1 just before the check below, so that branch runs.
            int deviceAndAppType = 1;

            BottomMenuItemViewModels.Clear();
            menuItemToPageDict.Clear();
            MenuItemViewModels.Clear();
            SBXMenuItemViewModels.Clear();

            disconnectedMenuItem = new ProductMenuItemViewModel("ImageMyDevices", "resMyDevices");
            settingMenuItem = new ProductMenuItemViewModel("ImageSBCSettings", "resSettings");
            loginMenuItem = new ProductMenuItemViewModel("ImageSBCLogin", "resLogin");

            disconnectedPage = new DisconnectedPageViewModel(device);
            disconnectedPage.DisconnectedMessage = message;
            // The item is shown only if the page is available, but the page is mapped either way.
            if (disconnectedPage.IsPageAvailable)
            {
                MenuItemViewModels.Add(disconnectedMenuItem);
            }
            menuItemToPageDict[disconnectedMenuItem] = disconnectedPage;

            UpdateLoginPage();
            // false means the settings page is not linked to an encoder page.
            CreateSettingsPage(false);

            var disconnectedBottomBarViewModel = new DisconnectedBottomBarViewModel(this.device);
            if (deviceAndAppType == 1)
            {
                // Overrides the bottom bar message with the localized no-device text.
                disconnectedBottomBarViewModel.Message = Utility.GetLocalizedValue<string>("resNoSXFIDevice");
            }
            this.BottomBar = disconnectedBottomBarViewModel;

            // The disconnected item is the only candidate for the initial selection.
            if (MenuItemViewModels.Count > 0)
            {
                this.CurrentMenuItemViewModel = MenuItemViewModels[0];
                this.CurrentPage = menuItemToPageDict[this.CurrentMenuItemViewModel];
            }

            this.RaisePropertyChanged(() => this.IsSBXTitleShow);

        }
        #endregion

        #region Protected member variables
        /// <summary>
        /// Ignores null and the page already shown, so assigning null never clears the current
        /// page.
        /// </summary>
        public override ProductPageViewModel CurrentPage
        {
            get
            {
                return currentPage;
            }
            set
            {
                if (value != null && value != currentPage)
                {
                    // Leaving the voice page with its microphone tab selected turns voice testing
                    // off before the switch.
                    if (currentPage is VoiceSettingsPageViewModel)
                    {
                        var tab = ((VoiceSettingsPageViewModel)currentPage).SelectedTab;
                        if (tab != null && tab.Content is MicrophonePageViewModel)
                        {
                            ((MicrophonePageViewModel)tab.Content).IsVoiceTesting = false;
                        }
                    }
                    // The field is updated before the notification so bindings read the new page.
                    currentPage = value;
                    this.RaisePropertyChanged(() => CurrentPage);
                }
            }
        }
        #endregion
    }
}
