/*
 * Presents one speaker channel of a calibration screen as bindable properties: a localized name, a
 * level, a distance and the slider limits for both. Level and distance are read from and written
 * to a shared calibration AggregatedFeature, always keyed by this channel's index. Distance is
 * kept here but sent to the feature as a delay, converted both ways by the supplied convertor with
 * the same constant arguments. Values are reloaded on the UI dispatcher whenever the feature
 * raises its value-changed event. Setting Distance or Level writes straight back to the feature.
 * The constructor needs a non-null feature and convertor, because Initialize uses both without
 * checks.
 */
using ZalnoBex.UI.Framework.Converters;
using DistanceUnit = ZalnoBex.UI.Framework.Utils.DistanceUnit;
using GalaSoft.MvvmLight;
using System.Reflection;
using Talrerio.Platform.Devices.Selections;
using GalaSoft.MvvmLight.Command;
using ZalnoBex.MB.Utilities;
using GalaSoft.MvvmLight.Messaging;
using ZalnoBex.MB.Converters;
using ZalnoBex.UI.Framework.Localization;
using System.Collections.Generic;
using System.Windows;

namespace ZalnoBex.MB.ViewModels.Calibration
{
    public class SpeakerChannelViewModel : ViewModelBase
    {
        private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Maps channel indexes 0 to 7 to name resource keys; for any other index ChannelName is
        /// never set and stays null.
        /// </summary>
        private static readonly Dictionary<int, string> TalrerioChannelIndexToNameResourceStrDict = new Dictionary<int, string>
        {
            { 0, "resCalibrationFrontLeft" },
            { 1, "resCalibrationFrontRight" },
            { 2, "resCalibrationFrontCenter" },
            { 3, "resCalibrationSubwoofer" },
            { 4, "resCalibrationRearLeft" },
            { 5, "resCalibrationRearRight" },
            { 6, "resCalibrationSideLeft" },
            { 7, "resCalibrationSideRight" },
        };

        /// <summary>
        /// The index is stored first because RefreshChannelNames and Initialize both read it. The
        /// LanguageChanged handler then re-reads the name after each language switch.
        /// </summary>
        public SpeakerChannelViewModel(int talrerioChannelIndex, AggregatedFeature calibAggregatedFeature, CalibrationEffectParameterValueConvertor valueConvertor, DistanceUnit distUnit)
        {
            TalrerioChannelMask = talrerioChannelIndex;
            this.calibAggregatedFeature = calibAggregatedFeature;
            this.valueConvertor = valueConvertor;
            this.DistUnit = distUnit;
            RefreshChannelNames();
            Initialize();
            LanguageSwitcher.Instance.LanguageChanged += RefreshChannelNames;
        }

        /// <summary>
        /// Backing field of TalrerioChannelMask; this value is both the dictionary key and the
        /// channel argument of every feature read and write.
        /// </summary>
        private int talrerioChannelIndex = 0;

        private AggregatedFeature calibAggregatedFeature = null;

        private CalibrationEffectParameterValueConvertor valueConvertor = null;

        private string _channelName = null;

        private float _distance = 0.0f;

        private float _level = 0.0f;

        private float _distanceMax;

        private float _distanceMin = 0.00f;

        private float _distanceStep = 0.00f;

        private float _levelMax = 0.0f;

        private float _levelStep = 0.0f;

        private float _levelMin = 0.0f;

        private DistanceUnit _distUnit;

        private bool _isSelected = false;

        /// <summary>
        /// Runs once from the constructor and again as the LanguageChanged handler; a missing index
        /// leaves the current name untouched.
        /// </summary>
        private void RefreshChannelNames()
        {
            if (TalrerioChannelIndexToNameResourceStrDict.ContainsKey(talrerioChannelIndex))
            {
                ChannelName = Utility.GetResourceString(TalrerioChannelIndexToNameResourceStrDict[talrerioChannelIndex], "");
                RaisePropertyChanged(() => ChannelName);
            }
        }

        private void RefreshCurrentValue()
        {
            // Invoke runs the body synchronously on the UI thread, whichever thread raised the
            // feature event, and blocks the caller until bound properties are updated.
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (null != calibAggregatedFeature)
                {
                    // Writes the backing fields directly instead of the Level and Distance
                    // setters, so reloading a value does not commit it back to the feature.
                    this._level = calibAggregatedFeature.GetValue<float>("CalibrationLevelEffectParameterId", talrerioChannelIndex);
                    this.RaisePropertyChanged(() => this.Level);
                    float delayValInMilliseconds = calibAggregatedFeature.GetValue<float>("CalibrationDelayEffectParameterId", talrerioChannelIndex);
                    // Uses the same constant arguments (2.0 and 0.3) that CommitDelay passes to
                    // CalculateDelayFromDistance, so the two conversions match.
                    this._distance = valueConvertor.CalculateDistanceFromDelay(delayValInMilliseconds, (float)2.0, 0.3f);
                    this.RaisePropertyChanged(() => this.Distance);
                }
            });
        }

        private void Initialize()
        {
            RefreshCurrentValue();
            // Level limits and step come from the feature's range config for this channel; the
            // distance limits below do not.
            Talrerio.Platform.Devices.Features.Effects.EffectParameterRangeConfig<float> levelRangeConfig = calibAggregatedFeature.GetRangeConfig<float>("CalibrationLevelEffectParameterId", talrerioChannelIndex);
            LevelMax = levelRangeConfig.Max;
            LevelMin = levelRangeConfig.Min;
            LevelStep = levelRangeConfig.Granularity;
            // Distance limits come from two fixed delays converted with DistanceUnit.Meter,
            // whatever DistUnit holds, and the step is a fixed 0.1.
            DistanceMax = valueConvertor.ConvertDelayToDistance(DistanceUnit.Meter, 0.0058773397f);
            DistanceMin = valueConvertor.ConvertDelayToDistance(DistanceUnit.Meter, 0.000881601f);
            DistanceStep = 0.1f;

            // Subscribed after the first read; from then on every value change the feature reports
            // reloads level and distance.
            calibAggregatedFeature.EffectParameterValueChangedHanlder += CalibEffectChanged;
        }

        /// <summary>
        /// The event argument is ignored; both values are re-read in full each time.
        /// </summary>
        private void CalibEffectChanged(object parameters)
        {
            RefreshCurrentValue();
        }

        private void CommitDelay()
        {
            // Converts the stored distance back to a delay before writing it; the feature only
            // ever receives delay values.
            calibAggregatedFeature.SetValue<float>(valueConvertor.CalculateDelayFromDistance(_distance, (float)2.0, 0.3f), "CalibrationDelayEffectParameterId", talrerioChannelIndex);
        }

        private void CommitLevel()
        {
            // Unlike distance, the level is written to the feature without conversion.
            calibAggregatedFeature.SetValue<float>(this._level, "CalibrationLevelEffectParameterId", talrerioChannelIndex);
        }

        /// <summary>
        /// Only raises PropertyChanged; selection has no effect on the feature.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return this._isSelected;
            }
            set
            {
                this._isSelected = value;
                this.RaisePropertyChanged(() => this.IsSelected);
            }
        }

        public int TalrerioChannelMask
        {
            get
            {
                return this.talrerioChannelIndex;
            }
            set
            {
                this.talrerioChannelIndex = value;
                this.RaisePropertyChanged(() => this.TalrerioChannelMask);
            }
        }

        public DistanceUnit DistUnit
        {
            get
            {
                return this._distUnit;
            }
            set
            {
                this._distUnit = value;
                this.RaisePropertyChanged(() => this.DistUnit);
            }
        }

        public string ChannelName
        {
            get
            {
                return this._channelName;
            }
            set
            {
                this._channelName = value;
                this.RaisePropertyChanged(() => this.ChannelName);
            }
        }

        /// <summary>
        /// Each assignment, such as every step of a bound slider, raises PropertyChanged and then
        /// writes immediately to the feature. The value is not checked against DistanceMin or
        /// DistanceMax here.
        /// </summary>
        public float Distance
        {
            get
            {
                return this._distance;
            }
            set
            {
                this._distance = value;
                this.RaisePropertyChanged(() => this.Distance);
                this.CommitDelay();
            }
        }

        /// <summary>
        /// Like Distance, each assignment commits straight to the feature, with no clamping to
        /// LevelMin or LevelMax.
        /// </summary>
        public float Level
        {
            get
            {
                return this._level;
            }
            set
            {
                this._level = value;
                this.RaisePropertyChanged(() => this.Level);
                this.CommitLevel();
            }
        }

        /// <summary>
        /// The six range properties are set once in Initialize and only published for binding.
        /// </summary>
        public float DistanceMax
        {
            get
            {
                return this._distanceMax;
            }
            set
            {
                this._distanceMax = value;
                this.RaisePropertyChanged(() => this.DistanceMax);
            }
        }

        public float DistanceMin
        {
            get
            {
                return this._distanceMin;
            }
            set
            {
                this._distanceMin = value;
                this.RaisePropertyChanged(() => this.DistanceMin);
            }
        }

        public float DistanceStep
        {
            get
            {
                return this._distanceStep;
            }
            set
            {
                this._distanceStep = value;
                this.RaisePropertyChanged(() => this.DistanceStep);
            }
        }

        public float LevelMax
        {
            get
            {
                return this._levelMax;
            }
            set
            {
                this._levelMax = value;
                this.RaisePropertyChanged(() => this.LevelMax);
            }
        }

        public float LevelMin
        {
            get
            {
                return this._levelMin;
            }
            set
            {
                this._levelMin = value;
                this.RaisePropertyChanged(() => this.LevelMin);
            }
        }

        public float LevelStep
        {
            get
            {
                return this._levelStep;
            }
            set
            {
                this._levelStep = value;
                this.RaisePropertyChanged(() => this.LevelStep);
            }
        }
    }
}
