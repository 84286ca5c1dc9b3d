/*
 * Exposes one speaker channel's calibration level and distance to the UI and keeps them in step
 * with an AggregatedFeature. The constructor resolves a localized channel name from the channel
 * index, reads the current values and their ranges, and subscribes to the feature's change event
 * so that later changes are read again. Level is stored on the feature unchanged, while distance
 * is converted to and from a delay value through the convertor. Setting Distance or Level writes
 * straight back to the feature, whereas values read from the feature go into the backing fields so
 * they are not written back.
 */
namespace ZalnoBex.UI.Framework.ViewModels.Calibration
{
    using log4net;
    using Talrerio.Platform.Devices.Selections;
    using System.Collections.Generic;
    using System.Linq.Expressions;
    using System.Reflection;
    using System.Windows;
    using Utils;
    using Converters;
    using GalaSoft.MvvmLight;
    using Localization;

    public class SpeakerChannelViewModel : ViewModelBase
    {
        /// <summary>
        /// Despite the TalrerioChannelMask property name, this holds the channel index used as the
        /// key into the name table and as the parameter index for the feature.
        /// </summary>
        private int talrerioChannelIndex;
        /// <summary>
        /// Source and sink of this channel's values, addressed by a parameter id string plus the
        /// channel index; its change event drives RefreshCurrentValue.
        /// </summary>
        private AggregatedFeature calibAggregatedFeature;
        /// <summary>
        /// Converts between the stored delay and the distance shown to the user, in both
        /// directions.
        /// </summary>
        private CalibrationEffectParameterValueConvertor valueConvertor;
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region Private Member Variables
        private string _channelName;
        private float _distance;

        private float _level;

        private float _distanceMax;

        private float _distanceMin;

        private float _distanceStep;

        private float _levelMax;

        private float _levelStep;

        private float _levelMin;
        /// <summary>
        /// Maps a channel index to a resource key for its localized name, for example index 3 gives
        /// "resCalibrationSubwoofer"; indices outside 0 to 7 get no name.
        /// </summary>
        private static readonly Dictionary<int, string> TalrerioChannelIndexToNameResourceStrDict =
            new Dictionary<int, string>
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

        private DistanceUnit _distUnit;

        private bool _isSelected;
        #endregion
        #region AutoProperties
        public bool IsSelected
        {
            get
            {
                return this._isSelected;
            }

            set
            {
                this._isSelected = value;
                RaisePropertyChanged(() => IsSelected);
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
                RaisePropertyChanged(() => TalrerioChannelMask);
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
                RaisePropertyChanged(() => DistUnit);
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
                RaisePropertyChanged(() => ChannelName);
            }
        }

        public float Distance
        {
            get
            {
                return _distance;
            }

            // Every assignment, including one from a UI binding, converts the distance and commits
            // it to the feature at once; no clamping to DistanceMin or DistanceMax is done here.
            set
            {
                _distance = value;
                RaisePropertyChanged(() => Distance);
                CommitDelay();
            }
        }
        public float Level
        {
            get
            {
                return _level;
            }

            // Each assignment is committed to the feature immediately through CommitLevel.
            set
            {
                _level = value;
                RaisePropertyChanged(() => Level);
                CommitLevel();
            }
        }

        public float DistanceMax
        {
            get
            {
                return this._distanceMax;
            }

            set
            {
                _distanceMax = value;
                RaisePropertyChanged(() => DistanceMax);
            }
        }

        public float DistanceMin
        {
            get
            {
                return _distanceMin;
            }

            set
            {
                _distanceMin = value;
                RaisePropertyChanged(() => DistanceMin);
            }
        }

        public float DistanceStep
        {
            get
            {
                return _distanceStep;
            }

            set
            {
                _distanceStep = value;
                RaisePropertyChanged(() => DistanceStep);
            }
        }

        public float LevelMax
        {
            get
            {
                return _levelMax;
            }

            set
            {
                _levelMax = value;
                RaisePropertyChanged(() => LevelMax);
            }
        }

        public float LevelMin
        {
            get
            {
                return _levelMin;
            }

            set
            {
                _levelMin = value;
                RaisePropertyChanged(() => LevelMin);
            }
        }

        public float LevelStep
        {
            get
            {
                return _levelStep;
            }

            set
            {
                _levelStep = value;
                RaisePropertyChanged(() => LevelStep);
            }
        }
        #endregion
        /// <summary>
        /// Order matters: the channel index and convertor must be set before RefreshChannelNames
        /// and Initialize, because both read them to query the feature and the name table.
        /// </summary>
        public SpeakerChannelViewModel(int talrerioChannelIndex, AggregatedFeature calibAggregatedFeature, CalibrationEffectParameterValueConvertor valueConvertor, DistanceUnit distUnit)
        {
            TalrerioChannelMask = talrerioChannelIndex;
            this.calibAggregatedFeature = calibAggregatedFeature;
            this.valueConvertor = valueConvertor;
            DistUnit = distUnit;
            RefreshChannelNames();
            Initialize();
            // Re-localizes ChannelName whenever the UI language changes.
            LanguageSwitcher.Instance.LanguageChanged += RefreshChannelNames;
        }

        /// <summary>
        /// For an index with no table entry, ChannelName is left as it was, which is null on first
        /// construction.
        /// </summary>
        private void RefreshChannelNames()
        {
            if (TalrerioChannelIndexToNameResourceStrDict.ContainsKey(talrerioChannelIndex))
            {
                ChannelName = Utility.GetLocalizedValue<string>(TalrerioChannelIndexToNameResourceStrDict[talrerioChannelIndex]);
                RaisePropertyChanged(() => this.ChannelName);
            }
        }

        private void RefreshCurrentValue()
        {
            // Dispatcher.Invoke runs the body on the UI thread and blocks the caller until it
            // finishes, so the change notifications are raised on that thread.
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (calibAggregatedFeature != null)
                {
                    // Assigns the backing field rather than the property so that a value just read
                    // from the feature is not sent back through CommitLevel or CommitDelay.
                    this._level = calibAggregatedFeature.GetValue<float>("CalibrationLevelEffectParameterId", talrerioChannelIndex);
                    RaisePropertyChanged(() => this.Level);

                    float valueDelay = calibAggregatedFeature.GetValue<float>("CalibrationDelayEffectParameterId", talrerioChannelIndex);
                    // Uses the same 2f and 0.3f arguments as the reverse conversion in
                    // CommitDelay.
                    this._distance = this.valueConvertor.CalculateDistanceFromDelay(valueDelay, 2f, 0.3f);

                    RaisePropertyChanged(() => this.Distance);
                }
            });
        }
        private void Initialize()
        {
            RefreshCurrentValue();

            // The level slider's bounds and step come from the feature's range configuration for
            // this channel.
            var levelRangeConfig = calibAggregatedFeature.GetRangeConfig<float>("CalibrationLevelEffectParameterId", talrerioChannelIndex);
            LevelMax = levelRangeConfig.Max;
            LevelMin = levelRangeConfig.Min;
            LevelStep = levelRangeConfig.Granularity;

            // The distance bounds come from converting two fixed delay constants with
            // DistanceUnit.Meter, whatever DistUnit is set to.
            DistanceMax = valueConvertor.ConvertDelayToDistance(DistanceUnit.Meter, 0.0058773397f);
            DistanceMin = valueConvertor.ConvertDelayToDistance(DistanceUnit.Meter, 0.000881601f);
            DistanceStep = 0.1f;

            // From here on, any parameter change reported by the feature makes this channel read
            // both values again.
            calibAggregatedFeature.EffectParameterValueChangedHanlder += CalibEffectChanged;
        }

        private void CalibEffectChanged(object parameters)
        {
            RefreshCurrentValue();
        }

        private void CommitDelay()
        {
            // Converts the current distance back to a delay and writes it under the delay
            // parameter id for this channel.
            calibAggregatedFeature.SetValue(valueConvertor.CalculateDelayFromDistance(this._distance, 2f, 0.3f), "CalibrationDelayEffectParameterId", talrerioChannelIndex);
        }

        private void CommitLevel()
        {
            // Writes the level as it is, with no conversion.
            calibAggregatedFeature.SetValue(this._level, "CalibrationLevelEffectParameterId", talrerioChannelIndex);
        }
    }
}
