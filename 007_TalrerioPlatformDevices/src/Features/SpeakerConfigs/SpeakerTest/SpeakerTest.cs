/*
 * Plays one wave file per speaker channel through a CTMFSessControl session and reports progress
 * through SpeakerTestStatusChanged. StartSpeakersTest plays front left; then, in general test
 * mode, each session-ended callback goes through RunSpeakersTest and GetNextSpeakerIndex to the
 * next channel present in the stored channel mask, until the chain runs out. StartSpeakerTest
 * plays a single channel. ContinueTest, IsTesting, CurrentSpkIndex and the channel mask are shared
 * by these paths and by the callback. Files come from Media\SpeakerTestFiles under the application
 * base folder, in a language subfolder or in default. SpeakerEndpointID must be set before a test,
 * and Unload must be the last call.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Interop;

namespace Talrerio.Platform.Devices.Features.SpeakerConfigs.SpeakerTest
{
    public class SpeakerTest
    {
        #region Private Members
        /// <summary>
        /// True while the automatic sequence should move on to the next channel when the current
        /// file ends; StartSpeakersTest sets it, while StartSpeakerTest, StopSpeakersTest and
        /// SpeakerTestCompleted clear it.
        /// </summary>
        private bool ContinueTest = false;
        /// <summary>
        /// Holds a WAVEFORMATEXTENSIBLE channel bit rather than a position; GetNextSpeakerIndex
        /// rewrites it in place and events report it as the channel argument.
        /// </summary>
        private UInt32 CurrentSpkIndex = 0;
        /// <summary>
        /// Set by EnableSpeakerControls from TestOneSpeaker until SpeakerTestCompleted; in polarity
        /// test mode it is never changed.
        /// </summary>
        private bool IsTesting = false;
        private SpeakerTestModeID CurrentSpeakerTestMode;
        private bool IsSpeakerTest = false;
        /// <summary>
        /// Folder holding the wave files, set by SetSpeakerTestMode or SetLanguageSpeakerTestFile;
        /// PlayTestFile joins it with one of the per-channel names below.
        /// </summary>
        private string TestFileFolder;
        /// <summary>
        /// Per-channel file names filled by SetSpeakerTestMode in general mode; UpdateSpeakerConfig
        /// replaces only the front pair when it sees the two-channel mask.
        /// </summary>
        private string FLeftTestFile;
        private string FRightTestFile;
        private string FCenterTestFile;
        private string LFETestFile;
        private string SLeftTestFile;
        private string SRightTestFile;
        private string RLeftTestFile;
        private string RRightTestFile;
        private string RCenterTestFile;
        /// <summary>
        /// general files, can be replaced by language support
        /// </summary>

        private const string GeneralTestFileFL = "FLeft.wav";
        private const string GeneralTestFileFR = "FRight.wav";
        private const string GeneralTestFileFC = "FCenter.wav";
        private const string GeneralTestFileLFE = "LF_7_1.wav";
        private const string GeneralTestFileSL = "SLeft.wav";
        private const string GeneralTestFileSR = "SRight.wav";
        private const string GeneralTestFileRL = "RLeft.wav";
        private const string GeneralTestFileRR = "RRight.wav";
        private const string GeneralTestFileRC = "RCenter.wav";

        /// <summary>
        /// Relative to AppDomain.CurrentDomain.BaseDirectory; the language subfolder, or default,
        /// sits below it.
        /// </summary>
        private const string GeneralTestFolder = @"Media\SpeakerTestFiles";
        /// <summary>
        /// Empty means no language was chosen, which sends the file lookup to the default folder.
        /// </summary>
        private string GeneralTestFolderLanguage = string.Empty;
        /// <summary>
        /// Used for front left and right only when UpdateSpeakerConfig sees the two-channel mask.
        /// </summary>
        private const string GeneralTestFileL = "Left.wav";
        private const string GeneralTestFileR = "Right.wav";
        private const string DefaultLanguageFolder = "default";
        /*Core Audio*/
        private SpeakerMode _SpeakerConfigMode = SpeakerMode.SpeakerModeTotal;
        /// <summary>
        /// Channel bits of the current layout; EnableSpeakerTest and GetNextSpeakerIndex test it
        /// with HasSpeakerConfig.
        /// </summary>
        private UInt32 _SpeakerConfigChannelMask = 0;
        /// <summary>
        /// Stays empty until the property is set, and an empty ID keeps the test disabled.
        /// </summary>
        private string _SpeakerEndpointID = "";
        /// <summary>
        /// Starts true, so a first non-empty endpoint ID raises no enable event; only after an
        /// empty ID has disabled the test does a later ID re-check the mask.
        /// </summary>
        private bool _IsEnabled = true;
        private CTMFSessControl CTMFSessCtrl;
        /// <summary>
        /// Kept in a field so the same delegate instance stays referenced by this object and is
        /// passed on every session initialization.
        /// </summary>
        private PFNCTMFSESSIONPROC CTMFSessionCallback;
        #endregion
        /// <summary>
        /// With no language set, the general-mode folder resolves to default; SetSpeakerTestMode
        /// does not touch the session control, so creating it afterwards is fine.
        /// </summary>
        public SpeakerTest()
        {
            //Default general test file
            SetSpeakerTestMode(SpeakerTestModeID.SpeakerGeneralTest);
            CTMFSessCtrl = new CTMFSessControl();
            CTMFSessionCallback = new PFNCTMFSESSIONPROC(OnCTMFSessionCallback);
        }
        public SpeakerTest(string language)
        {
            // The language is stored before SetSpeakerTestMode so the folder lookup sees it; a
            // missing folder still falls back to default.
            GeneralTestFolderLanguage = language;
            SetSpeakerTestMode(SpeakerTestModeID.SpeakerGeneralTest);
            CTMFSessCtrl = new CTMFSessControl();
            CTMFSessionCallback = new PFNCTMFSESSIONPROC(OnCTMFSessionCallback);
        }
        public void UpdateSpeakerConfig(SpeakerMode AMode, UInt32 nChannelMask)
        {
            // Two-channel layouts play Left.wav and Right.wav for the front pair; these names stay
            // until SetSpeakerTestMode resets them, even if a later layout has more channels.
            if (nChannelMask == SpeakerConfigConstants.SpeakerConfig2ChannelMask)
            {
                FLeftTestFile = GeneralTestFileL;
                FRightTestFile = GeneralTestFileR;
            }
            // Headphone modes always test the front pair, so those bits are added before the
            // change check. Example: headphone mode with mask 0 becomes front left plus front
            // right.
            if ((AMode == SpeakerMode.SpeakerModeHeadPhone) || (AMode == SpeakerMode.SpeakerModeDirectModeHeadPhone))
            {
                nChannelMask |= WaveFormatConst.SPEAKER_FRONT_LEFT | WaveFormatConst.SPEAKER_FRONT_RIGHT;
            }

            // Only a change in mode or effective mask does anything; calling again with the same
            // arguments leaves a running test alone.
            if (_SpeakerConfigMode != AMode || _SpeakerConfigChannelMask != nChannelMask)
            {
                // A test running under the old layout is stopped before the new mask is stored and
                // enablement is re-checked.
                if (SpeakerTesting())
                {
                    StopSpeakersTest();
                }

                _SpeakerConfigMode = AMode;
                _SpeakerConfigChannelMask = nChannelMask;
                InitializeSpeakers(_SpeakerConfigChannelMask);
            }
        }
        // Speaker Event
        #region SpeakerTestStatusChanged
        public event SpeakerTestStatusChangedEventHandler SpeakerTestStatusChanged;
        /// <summary>
        /// Setting passes the ID to the session control and re-checks enablement, which may raise
        /// an enable or disable event; the getter only returns the stored ID.
        /// </summary>
        public string SpeakerEndpointID
        {
            get
            {
                return _SpeakerEndpointID;
            }
            set
            {
                _SpeakerEndpointID = value;
                // Needs CTMFSessCtrl, so the property must not be set after Unload.
                CTMFSessCtrl.CTMFSetEndpointID(value);
                EnableSpeakerTest();
            }
        }

        /// <summary>
        /// When true, the side-left and side-right tests play the rear left and rear right files
        /// instead of the side files.
        /// </summary>
        public bool Pseudo71 = false;
        /// <summary>
        /// True while a sequence is pending or a file is playing; the other methods use it to
        /// decide whether StopSpeakersTest must run first.
        /// </summary>
        public bool SpeakerTesting()
        {
            return ContinueTest || IsTesting;
        }
        /// <summary>
        /// Stops any running test and drops the session control; afterwards any member that reaches
        /// CTMFSessCtrl would fail, so this must be the last call.
        /// </summary>
        public void Unload()
        {
            if (SpeakerTesting())
            {
                StopSpeakersTest();
            }

            CTMFSessCtrl = null;
        }
        /// <summary>
        /// Changes only the folder, not the file names. Example: lang "de" gives
        /// BaseDirectory\Media\SpeakerTestFiles\de if that folder exists, otherwise
        /// ...\SpeakerTestFiles\default.
        /// </summary>
        public void SetLanguageSpeakerTestFile(string lang)
        {
            GeneralTestFolderLanguage = lang;

            TestFileFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                                        GeneralTestFolder,
                                        GeneralTestFolderLanguage);
            // The empty-language check is needed because combining with an empty language gives
            // the base test folder itself, which would pass the existence check.
            if (Directory.Exists(TestFileFolder) == false || GeneralTestFolderLanguage.Equals(string.Empty))
            {
                TestFileFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, GeneralTestFolder, DefaultLanguageFolder); //for default language
            }
        }
        /// <summary>
        /// Records the mode for every later branch; only general mode sets the folder and file
        /// names, and other modes keep whatever was set before.
        /// </summary>
        public void SetSpeakerTestMode(SpeakerTestModeID ATestModeID)
        {
            CurrentSpeakerTestMode = ATestModeID;

            //Default general test file
            if (ATestModeID == SpeakerTestModeID.SpeakerGeneralTest)
            {
                TestFileFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, 
                                              GeneralTestFolder, 
                                              GeneralTestFolderLanguage);
                if (Directory.Exists(TestFileFolder) == false || GeneralTestFolderLanguage.Equals(string.Empty))
                {
                    TestFileFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, GeneralTestFolder, DefaultLanguageFolder); //for default language
                }

                FLeftTestFile  = GeneralTestFileFL;
                FRightTestFile = GeneralTestFileFR;
                FCenterTestFile = GeneralTestFileFC;
                LFETestFile = GeneralTestFileLFE;
                SLeftTestFile = GeneralTestFileSL;
                SRightTestFile = GeneralTestFileSR;
                RLeftTestFile = GeneralTestFileRL;
                RRightTestFile = GeneralTestFileRR;
                RCenterTestFile = GeneralTestFileRC;
            }
        }


        #endregion
        #region HandleSpeakerTest

        private bool HasSpeakerConfig(UInt32 ASpkConfig, UInt32 ASpk)
        {
            // True only when every bit of ASpk is set in ASpkConfig. Example: a mask holding front
            // left and front right gives true for front left and false for front center.
            return ((ASpkConfig & ASpk) == ASpk);
        }
        /// <summary>
        /// Stops any running test, then re-checks enablement against _SpeakerConfigChannelMask, so
        /// callers store the mask before calling.
        /// </summary>
        public void InitializeSpeakers(UInt32 ASpkConfig)
        {
            //Stop the running test before initializing
            if (SpeakerTesting())
                StopSpeakersTest();

            EnableSpeakerTest();
        }

        //Enumerate the speakers that need to be tested
        private void EnableSpeakerTest()
        {
            // With no endpoint there is nothing to play to; the disable event fires only on a
            // change from enabled.
            if (_SpeakerEndpointID == "")
            {
                //Disable it
                if (IsEnabled == true)
                {
                    IsEnabled = false;
                    if (SpeakerTestStatusChanged != null)
                    {
                        SpeakerTestStatusChanged(SpeakerTestStatusID.SpeakerTestDisable, 0);
                    }
                }

                return;
            }
            else
            {
                //Enable it
                if (IsEnabled == false)
                {
                    if (SpeakerTestStatusChanged != null)
                    {
                        if (HasSpeakerConfig(_SpeakerConfigChannelMask, WaveFormatConst.SPEAKER_FRONT_LEFT) ||
                            HasSpeakerConfig(_SpeakerConfigChannelMask, WaveFormatConst.SPEAKER_FRONT_RIGHT) ||
                            HasSpeakerConfig(_SpeakerConfigChannelMask, WaveFormatConst.SPEAKER_FRONT_CENTER) ||
                            HasSpeakerConfig(_SpeakerConfigChannelMask, WaveFormatConst.SPEAKER_LOW_FREQUENCY) ||
                            HasSpeakerConfig(_SpeakerConfigChannelMask, WaveFormatConst.SPEAKER_SIDE_LEFT) ||
                            HasSpeakerConfig(_SpeakerConfigChannelMask, WaveFormatConst.SPEAKER_SIDE_RIGHT) ||
                            HasSpeakerConfig(_SpeakerConfigChannelMask, WaveFormatConst.SPEAKER_BACK_LEFT) ||
                            HasSpeakerConfig(_SpeakerConfigChannelMask, WaveFormatConst.SPEAKER_BACK_RIGHT) ||
                            HasSpeakerConfig(_SpeakerConfigChannelMask, WaveFormatConst.SPEAKER_BACK_CENTER))
                        {
                            IsEnabled = true;
                            SpeakerTestStatusChanged(SpeakerTestStatusID.SpeakerTestEnable, 0);
                        }
                        else
                        {
                            IsEnabled = false;
                            SpeakerTestStatusChanged(SpeakerTestStatusID.SpeakerTestDisable, 0);
                        }
                    }
                }
            }
        }
        public void StopSpeakersTest()
        {
            // ContinueTest is cleared before stopping so that RunSpeakersTest in general mode ends
            // instead of advancing. The current channel is reported as ended, then
            // SpeakerTestCompleted releases the session and reports the whole test ended with
            // UInt32.MaxValue.
            ContinueTest = false;
            CTMFSessCtrl.CTMFStop();
            SetSpeakerTestStatus(SpeakerTestStatusID.SpeakerTestEnded, CurrentSpkIndex);
            SpeakerTestCompleted();
        }
        public void StartSpeakersTest()
        {
            // Starts the automatic sequence at front left; each session-ended callback then
            // advances through GetNextSpeakerIndex. The Started event with UInt32.MaxValue marks
            // the whole test, before the per-channel Started event from TestOneSpeaker.
            CurrentSpkIndex = WaveFormatConst.SPEAKER_FRONT_LEFT;
            ContinueTest = true;
            IsSpeakerTest = true;
            SetSpeakerTestStatus(SpeakerTestStatusID.SpeakerTestStarted, UInt32.MaxValue);
            TestOneSpeaker(CurrentSpkIndex);
        }
        /// <summary>
        /// nSpeakerChannel is the WAVEFORMATEXTENSIBLE speaker channel defined in WaveFormat.cs
        /// </summary>
        /// <param name="nSpeakerChannel"></param>
        public void StartSpeakerTest(UInt32 nSpeakerChannel)
        {
            // Single-channel test: with ContinueTest false, the session-ended callback in general
            // mode reports the end instead of advancing.
            CurrentSpkIndex = nSpeakerChannel;
            ContinueTest = false; // Just Activate one speaker configration, don't auto speakers
            IsSpeakerTest = true;
            SetSpeakerTestStatus(SpeakerTestStatusID.SpeakerTestStarted, UInt32.MaxValue);
            TestOneSpeaker(CurrentSpkIndex);
        }
        /// <summary>
        /// Called on each session end; returns false when nothing more will play, which makes the
        /// callback complete the test. In general mode it reports the finished channel, advances,
        /// and plays the next one; outside general mode the index is left as it is.
        /// </summary>
        private bool RunSpeakersTest()
        {
            //Always continue the test, for General Test Mode
            if (CurrentSpeakerTestMode == SpeakerTestModeID.SpeakerGeneralTest && ContinueTest == false)
            {
                SetSpeakerTestStatus(SpeakerTestStatusID.SpeakerTestEnded, CurrentSpkIndex);
                return false;
            }

            if (CurrentSpeakerTestMode == SpeakerTestModeID.SpeakerGeneralTest)
            {
                SetSpeakerTestStatus(SpeakerTestStatusID.SpeakerTestEnded, CurrentSpkIndex);
                // GetNextSpeakerIndex overwrites CurrentSpkIndex even when it returns false,
                // leaving 0 there once the chain is exhausted.
                ContinueTest = GetNextSpeakerIndex(ref CurrentSpkIndex);
            }
            if (ContinueTest)
            {
                TestOneSpeaker(CurrentSpkIndex);
            }
            return ContinueTest;
        }

        /// <summary>
        /// nSpeakerChannel is the WAVEFORMATEXTENSIBLE speaker channel defined in WaveFormat.cs
        /// </summary>
        /// <param name="ASpeakerID"> The Mask of each Speaker</param>
        /// <returns>next speaker </returns>
        private bool GetNextSpeakerIndex(ref UInt32 ASpeakerID)
        {
            // Walks a fixed chain: front left, front right, front center, back left, back right,
            // back center, side left, side right, low frequency, then 0 for the end. Channels
            // missing from the mask are skipped by recursion. Example: a mask with front left,
            // front right and low frequency goes from front right past the six missing channels to
            // low frequency, and from low frequency returns false.
            UInt32 spkId = ASpeakerID;
            switch (ASpeakerID)
            {
                   case WaveFormatConst.SPEAKER_FRONT_LEFT: //Front Left
                   spkId = WaveFormatConst.SPEAKER_FRONT_RIGHT;//Front Right
                   break;
                   case WaveFormatConst.SPEAKER_FRONT_CENTER:  //Front Center
                   spkId = WaveFormatConst.SPEAKER_BACK_LEFT;//Back Left
                   break;
                   case WaveFormatConst.SPEAKER_FRONT_RIGHT:  //Front Right
                   spkId = WaveFormatConst.SPEAKER_FRONT_CENTER;//Front Center
                   break;
                   case WaveFormatConst.SPEAKER_SIDE_RIGHT:  //Side Right
                   spkId = WaveFormatConst.SPEAKER_LOW_FREQUENCY;//Subwoofer -- LFE
                   break;
                   case WaveFormatConst.SPEAKER_BACK_RIGHT:  //Back Right
                   spkId = WaveFormatConst.SPEAKER_BACK_CENTER; //Back Center
                   break;
                   case WaveFormatConst.SPEAKER_BACK_CENTER:  //Back Center
                   spkId = WaveFormatConst.SPEAKER_SIDE_LEFT; //Side Left
                   break;
                   case WaveFormatConst.SPEAKER_BACK_LEFT:  //Back Left
                   spkId = WaveFormatConst.SPEAKER_BACK_RIGHT; //Back Right
                   break;
                   case WaveFormatConst.SPEAKER_SIDE_LEFT: //Side Left
                   spkId = WaveFormatConst.SPEAKER_SIDE_RIGHT; //Side Right
                   break;
                   case WaveFormatConst.SPEAKER_LOW_FREQUENCY:
                   spkId = 0;
                   break;
                   default:
                   spkId = 0;
                   break;
            }
                // The ref value is updated before the mask check, so a recursive call starts from
                // the skipped channel. The chain has no cycle and always reaches 0, so recursion
                // stops after at most nine steps.
                ASpeakerID = spkId;
                if (spkId == 0)
                {
                    return false;
                }
                else if (HasSpeakerConfig(_SpeakerConfigChannelMask, spkId))
                {
                    return true;
                }
                else
                {
                    return GetNextSpeakerIndex(ref ASpeakerID);
                }
        }
        #endregion
        #region Play method

        private void PlayTestFile(string ATestFile)
        {
            // Initializes the session lazily, on the first play or whenever CTMFHasInitialize
            // reports false, using the WPF main window handle and the current endpoint ID. An
            // initialization failure is only logged and the play is still tried. A missing file or
            // a failed play completes the test at once, ending the sequence.
            string TestFile = Path.Combine(TestFileFolder , ATestFile);

            if (CTMFSessCtrl.CTMFHasInitialize() == false)
            {
                // Needs Application.Current.MainWindow, so this runs inside a WPF application that
                // has a main window.
                IntPtr pHandle = new WindowInteropHelper(Application.Current.MainWindow).Handle;
                if (CTMFSessCtrl.CTMFSessInitialize(pHandle, _SpeakerEndpointID, CTMFSessionCallback) == false)
                {
                    Util.PrintDebug("CTMFSessLibrary initialization fail");
                }
            }

            if (File.Exists(TestFile))
            {
                if (!CTMFSessCtrl.CTMFPlayFile(TestFile))
                {
                    SpeakerTestCompleted();
                }
            }
            else
            {
                SpeakerTestCompleted();
            }
        }
        #endregion
        #region TestOneSpeaker
        private void TestOneSpeaker(UInt32 ASpeaker)
        {
            // Marks the test as running unless in calibration mode, maps the channel bit to a file
            // name and a white-noise mask, then plays the file. Side and back-center channels get
            // no white-noise mask. A channel bit that is not listed leaves TestFile empty, so
            // nothing plays and no event is raised.
            if (CurrentSpeakerTestMode != SpeakerTestModeID.SpeakerCalibrationTest)
            {
                EnableSpeakerControls(false);
            }
            string TestFile = "";
            etSpeakerWhiteNoiseTestControls_ChannelMask nSpeakerMask = etSpeakerWhiteNoiseTestControls_ChannelMask.SetWhiteNoise_ChannelMaskNone;
            switch (ASpeaker)
            {
                case WaveFormatConst.SPEAKER_FRONT_LEFT:
                    {
                        TestFile = FLeftTestFile;
                        nSpeakerMask = etSpeakerWhiteNoiseTestControls_ChannelMask.SetWhiteNoise_ChannelMaskFrontLeft;
                        break;
                    }
                case WaveFormatConst.SPEAKER_FRONT_RIGHT:
                    {
                        TestFile = FRightTestFile;
                        nSpeakerMask = etSpeakerWhiteNoiseTestControls_ChannelMask.SetWhiteNoise_ChannelMaskFrontRight;
                        break;
                    }
                case WaveFormatConst.SPEAKER_FRONT_CENTER:
                    {
                        TestFile = FCenterTestFile;
                        nSpeakerMask = etSpeakerWhiteNoiseTestControls_ChannelMask.SetWhiteNoise_ChannelMaskFrontCentre;
                        break;
                    }
                case WaveFormatConst.SPEAKER_LOW_FREQUENCY:
                    {
                        TestFile = LFETestFile;
                        nSpeakerMask = etSpeakerWhiteNoiseTestControls_ChannelMask.SetWhiteNoise_ChannelMaskSubwoofer;
                        break;
                    }
                case WaveFormatConst.SPEAKER_SIDE_LEFT:
                    {
                        // In pseudo 7.1 layouts the side channels reuse the rear test files.
                        if (Pseudo71)
                        {
                            TestFile = RLeftTestFile;
                        }
                        else
                        {
                            TestFile = SLeftTestFile;
                        }
                        break;
                    }
                case WaveFormatConst.SPEAKER_SIDE_RIGHT:
                    {
                        if (Pseudo71)
                        {
                            TestFile = RRightTestFile;
                        }
                        else
                        {
                            TestFile = SRightTestFile;
                        }
                        break;
                    }
                case WaveFormatConst.SPEAKER_BACK_LEFT:
                    {
                        TestFile = RLeftTestFile;
                        nSpeakerMask = etSpeakerWhiteNoiseTestControls_ChannelMask.SetWhiteNoise_ChannelMaskRearLeft;
                        break;
                    }
                case WaveFormatConst.SPEAKER_BACK_RIGHT:
                    {
                        TestFile = RRightTestFile;
                        nSpeakerMask = etSpeakerWhiteNoiseTestControls_ChannelMask.SetWhiteNoise_ChannelMaskRearRight;
                        break;
                    }
                case WaveFormatConst.SPEAKER_BACK_CENTER:
                    {
                        TestFile = RCenterTestFile;
                        break;
                    }
            }

            // IsUseDeviceWhiteNoise always returns false, so every channel with a file name takes
            // the file path and the white-noise mask is not used.
            if (!IsUseDeviceWhiteNoise() || nSpeakerMask == 0)  /* do not use White Noise  nSpeakerMask ==0 means not supported*/
            {
                if (TestFile != "")
                {
                    SetSpeakerTestStatus(SpeakerTestStatusID.SpeakerTestStarted, ASpeaker);/*started*/
                    PlayTestFile(TestFile);
                }
            }
        }
        #endregion
        #region OnCTMFSessionCallback

        private int OnCTMFSessionCallback(CTMFSESSIONPROCMSG msgCTMFSessionProc, int lParam, int lparamUserData)
        {
            // Runs for each session message. Ended advances the sequence, or completes the test
            // when RunSpeakersTest returns false; paused, stopped and device-removed complete it
            // at once; started is ignored. It always returns 0.
            switch (msgCTMFSessionProc)
            {
                case CTMFSESSIONPROCMSG.CTMFSESSIONPROCMSG_MESessionEnded:
                    {
                        if (RunSpeakersTest() == false) /* All speakers test completed*/
                        {
                            SpeakerTestCompleted();
                        }

                        break;
                    }
                case CTMFSESSIONPROCMSG.CTMFSESSIONPROCMSG_MESessionPaused: /* Stopped*/
                case CTMFSESSIONPROCMSG.CTMFSESSIONPROCMSG_MESessionStopped:
                case CTMFSESSIONPROCMSG.CTMFSESSIONPROCMSG_MEAudioSessionDeviceRemoved:
                    {
                        SpeakerTestCompleted();
                        break;
                    }
                case CTMFSESSIONPROCMSG.CTMFSESSIONPROCMSG_MESessionStarted:
                    {

                        break;
                    }
            }
            return 0;
        }
        #endregion
        #region SpeakerTestCompleted
        private void SpeakerTestCompleted()
        {
            // Shared end path for stopping, play failures and session messages: clears
            // ContinueTest, releases the session, clears IsTesting unless in polarity mode, and
            // raises Ended with UInt32.MaxValue for the whole test.
            ContinueTest = false;
            CTMFSessCtrl.CTMFSessRelease();
            {
                if (CurrentSpeakerTestMode != SpeakerTestModeID.SpeakerPolarityTest)
                {
                    EnableSpeakerControls(true);
                }

            }

            SetSpeakerTestStatus(SpeakerTestStatusID.SpeakerTestEnded, UInt32.MaxValue);/*----Play Test Stoped event**/
        }
        #endregion
        #region SetSpeakerTestStatus
        /// <summary>
        /// Raises the event only when a handler is attached; nSpeakerChannel is either a channel
        /// bit or UInt32.MaxValue for the test as a whole.
        /// </summary>
        private void SetSpeakerTestStatus(SpeakerTestStatusID AID, UInt32 nSpeakerChannel)
        {
            if (SpeakerTestStatusChanged != null)
            {
                SpeakerTestStatusChanged(AID, nSpeakerChannel);
            }
        }
        #endregion
        #region EnableControls
        /// <summary>
        /// AEnable false marks a test as running; polarity mode never changes IsTesting, so
        /// SpeakerTesting then depends on ContinueTest alone.
        /// </summary>
        private void EnableSpeakerControls(bool AEnable)
        {
            if (CurrentSpeakerTestMode != SpeakerTestModeID.SpeakerPolarityTest)
            {
                IsTesting = !AEnable;
            }
        }
        /// <summary>
        /// Fixed at false, so TestOneSpeaker always plays files.
        /// </summary>
        public bool IsUseDeviceWhiteNoise()
        {
            return false;
        }

        /// <summary>
        /// The setter raises no event; EnableSpeakerTest raises SpeakerTestStatusChanged itself
        /// after changing this value.
        /// </summary>
        public bool IsEnabled
        {
            get { return _IsEnabled; }
            set
            {
                if (_IsEnabled != value)
                {
                    _IsEnabled = value;
                }
            }
        }
        #endregion
    }
}
