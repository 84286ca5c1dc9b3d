/*
 * Presents one aggregated device feature to the UI as an on/off state plus, when an effect id is
 * given, one effect parameter on a 0–100 percentage scale. The constructor reads the feature's
 * state, range and value and subscribes to its toggle and value-changed notifications, which
 * Cleanup removes. User edits set Value, which marks isValueChanged, and EffectValueAction then
 * converts the percentage back to the device range and writes it. Device notifications convert the
 * device value to a percentage and clear that flag. Setting IsActive to false makes the value
 * handler and all three command actions do nothing.
 */
using System.Reflection;
using Talrerio.Platform.Analytics;
using Talrerio.Platform.Devices.Features.Effects;
using Talrerio.Platform.Devices.Selections;
using ZalnoBex.UI.Framework.UserControls;

namespace ZalnoBex.UI.Framework.ViewModels
{
    public class AggregatedFeatureViewModel :GalaSoft.MvvmLight.ViewModelBase
    {
        private static readonly log4net.ILog Logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// When false, OnEffectValueChanged, ToggleFeatureAction, ToggleOnOffAction and
        /// EffectValueAction return at once; changing it raises no notification.
        /// </summary>
        public bool IsActive { get; set; } = true;

        private bool lastEnabled;

        /// <summary>
        /// The setter writes isEnabled directly and raises IsEnabled itself, so IsEnabled is
        /// notified even when isEnabled already held the new value.
        /// </summary>
        public bool LastEnabled
        {
            get => lastEnabled;
            set
            {
                if (value == lastEnabled)
                    return;
                lastEnabled = value;

                isEnabled = lastEnabled;
                RaisePropertyChanged(() => LastEnabled);
                RaisePropertyChanged(() => IsEnabled);
            }
        }

        private bool isOnOffAvailable = true;

        public bool IsOnOffAvailable
        {
            get => isOnOffAvailable;
            set
            {
                if (value == isOnOffAvailable)
                    return;
                
                isOnOffAvailable = value;
                RaisePropertyChanged(() => IsOnOffAvailable);
            }
        }
        protected bool isEnabled;
        protected bool isValueChanged;

        /// <summary>
        /// Device-side range of the effect parameter, replaced from the feature's range config in
        /// InitializeEffect and OnEffectValueChanged.
        /// </summary>
        private float realMinimum = 1;
        private float realMaximum;
        /// <summary>
        /// UI-side scale that Value, Maximum and Minimum use; the conversion methods map between it
        /// and the device range.
        /// </summary>
        protected int maxPercent = 100;
        protected int minPercent = 0;

        protected float step = 1;
        protected int effectValue;

        protected string featureId;

        protected IAggregatedFeature toggleableFeature;
        protected string effectId;

        public AggregatedFeatureViewModel()
        {
        }

        /// <summary>
        /// Passes an empty effect id, so InitializeEffect does nothing and EffectValueCommand stays
        /// null.
        /// </summary>
        public AggregatedFeatureViewModel(IAggregatedFeature toggleableFeature) :this(toggleableFeature, string.Empty)
        {
        }

        public AggregatedFeatureViewModel(IAggregatedFeature toggleableFeature, string effectId)
        {
            this.toggleableFeature = toggleableFeature;
            this.effectId = effectId;

            if (toggleableFeature != null)
            {
                InitializeFeature();
                InitializeEffect();

                // With a device feature, clicking only asks the device to enable when currently
                // disabled; isEnabled is updated later by OnFeatureToggled. Without a feature, the
                // click flips IsEnabled locally.
                ClickToEnableCommand = new RelayCommand(k =>
                {
                    if (!isEnabled)
                        toggleableFeature.SetEnabled(true);
                });
            }
            else
                ClickToEnableCommand = new RelayCommand(k =>
                {
                    IsEnabled = !isEnabled;
                });
        }

        public override void Cleanup()
        {
            if (toggleableFeature != null)
            {
                toggleableFeature.FeatureToggledHandler -= OnFeatureToggled;
                toggleableFeature.EffectParameterValueChangedHanlder -= OnEffectValueChanged;
            }
        }

        public bool IsEnabled
        {
            get
            {
                return isEnabled;
            }
            set
            {
                if (isEnabled != value)
                {
                    isEnabled = value;
                    RaisePropertyChanged(() => IsEnabled);
                }
            }
        }

        public bool IsAvailable => toggleableFeature != null;

        public int Maximum => maxPercent;

        public int Minimum => minPercent;

        public float Step
        {
            get { return step; }
            set
            {
                step = value;
                RaisePropertyChanged(() => Step);
            }
        }

        /// <summary>
        /// A changed value sets isValueChanged so EffectValueAction knows it came from the UI and
        /// must be written to the device.
        /// </summary>
        public int Value
        {
            get
            {
                return effectValue;
            }
            set
            {
                if (effectValue != value)
                {
                    effectValue = value;
                    isValueChanged = true;
                    RaisePropertyChanged(() => Value);
                }
            }
        }

        public virtual  RelayCommand ToggleFeatureCommand { get; set; }

        public virtual RelayCommand EffectValueCommand { get; set; }

        public virtual RelayCommand ClickToEnableCommand { get; set; }

        public virtual RelayCommand ToggleOnOffCommand { get; set; }

        public string FeatureId
        {
            set
            {
                featureId = value;
                RaisePropertyChanged(() => FeatureId);
            }
            get
            {
                return featureId;
            }
        }

        protected void InitializeFeature()
        {
            // Written to the field without notification because this runs during construction.
            isEnabled = toggleableFeature.IsEnabled();
            toggleableFeature.FeatureToggledHandler += OnFeatureToggled;


            // featureId is only filled when the feature is the concrete AggregatedFeature type;
            // otherwise it stays null and no analytics are sent.
            if (toggleableFeature is AggregatedFeature filter)
            {
                featureId = filter.FeatureId;                
            }

            ToggleFeatureCommand = new RelayCommand(ToggleFeatureAction);
            ToggleOnOffCommand = new RelayCommand(ToggleOnOffAction);
        }

        protected virtual void InitializeEffect()
        {
            if (!string.IsNullOrEmpty(effectId))
            {
                //initialize effect value
                EffectParameterRangeConfig<float> config = toggleableFeature.GetRangeConfig<float>(effectId);
                realMaximum = config.Max;
                realMinimum = config.Min;
                // Step is the device granularity expressed in percent, rounded by adding 0.5
                // before the int cast. Example: range 0 to 10 with granularity 0.5 gives 100 / 10
                // * 0.5 + 0.5 = 5.5, truncated to 5.
                step = (int)((Maximum - Minimum) / (realMaximum - realMinimum) * config.Granularity + 0.5);
                effectValue = CalculatePercentage(toggleableFeature.GetValue<float>(effectId));
                toggleableFeature.EffectParameterValueChangedHanlder += OnEffectValueChanged;

                EffectValueCommand = new RelayCommand(EffectValueAction);
            }
        }

        /// <summary>
        /// Reads the enabled state back from the device rather than trusting the event argument.
        /// </summary>
        protected virtual void OnFeatureToggled(object parameters)
        {
            IsEnabled = toggleableFeature.IsEnabled();
        }

        protected virtual void OnEffectValueChanged(object paras)
        {
            if (!IsActive)
                return;
            EffectParameterRangeConfig<float> config = toggleableFeature.GetRangeConfig<float>(effectId);
            realMaximum = config.Max;
            realMinimum = config.Min;
            // Step goes through its property so the bound control gets the new step size.
            Step = (int)((Maximum - Minimum) / (realMaximum - realMinimum) * config.Granularity + 0.5);
            // Writes the field and raises Value manually so the Value setter is bypassed and
            // isValueChanged is not set; clearing it next keeps a pending UI edit from being
            // written back over the device value.
            effectValue = CalculatePercentage(toggleableFeature.GetValue<float>(effectId));
            isValueChanged = false;
            RaisePropertyChanged(() => Value);
        }

        /// <summary>
        /// Maps a device value linearly onto Minimum..Maximum, rounding by adding 0.5 before the
        /// int cast. Example: range -12 to 12 and value 0 give 100 / 24 * 12 + 0.5 = 50.5, which
        /// becomes 50.
        /// </summary>
        public virtual int CalculatePercentage(double value)
        {
            return (int)((Maximum - Minimum) / (realMaximum - realMinimum) * (value - realMinimum) + 0.5);
        }

        /// <summary>
        /// Inverse of CalculatePercentage, without rounding. Example: range -12 to 12 and 50
        /// percent give 24 / 100 * 50 - 12 = 0.
        /// </summary>
        private float CalculateValue(int percent)
        {
            return ((realMaximum - realMinimum) / (Maximum - Minimum)) * percent + realMinimum;
        }

        protected void ToggleFeatureAction(object parameters)
        {            
            if (!IsActive)
                return;

            if (toggleableFeature != null)
            {
                // Pushes the current local IsEnabled to the device, so the bound control must
                // already have updated IsEnabled before the command runs.
                toggleableFeature.SetEnabled(IsEnabled);
                Logger.Info($"toggle feature {featureId}, {IsEnabled}");
                // Both helpers must run before the check below; they share isTrackingEvent, the
                // second call's result wins, and because their feature id lists match they always
                // agree.
                GetAnalyticsCategory();
                GetAnalyticsAction();
                // The label is "On" or "Off" from the local state, with an event value of 0.
                if (isEnabled && isTrackingEvent)
                    GoogleAnalyticsTracker.Instance.SendEvent(eventCategory, eventAction, "On", 0L);
                else if (isTrackingEvent)
                    GoogleAnalyticsTracker.Instance.SendEvent(eventCategory, eventAction, "Off", 0L);
            }
            
        }

        private bool isTrackingEvent;
        private string eventCategory;
        private string eventAction;
        /// <summary>
        /// Sets eventCategory and isTrackingEvent from featureId; ids outside the two groups switch
        /// tracking off and leave eventCategory unchanged.
        /// </summary>
        private void GetAnalyticsCategory()
        {
           
            if (featureId == "ScoutFeatureId")
            {
                eventCategory = "Scout";
                isTrackingEvent = true;
            }
            else if(featureId == "ImmersionFeatureId"||
                    featureId == "XBassXFi23FeatureId"||
                    featureId == "CrystalizerFeatureId"||
                    featureId == "SVMFeatureId"||
                    featureId == "DialogAdvantageFeatureId" ||
                    featureId == "BassMgmtXBassEnableAttributeId")
            {
                eventCategory = "Acoustic Engine";
                isTrackingEvent = true;
            }
            else
            {
                isTrackingEvent = false;
            }
                      

        }

        /// <summary>
        /// Sets eventAction for tracked ids: a fixed name for Scout and the raw feature id for the
        /// acoustic group.
        /// </summary>
        private void GetAnalyticsAction()
        {
            if (featureId == "ScoutFeatureId")
            {
                eventAction = "Scout Mode";
                 isTrackingEvent = true;
            }
            else if (featureId == "ImmersionFeatureId" ||
                     featureId == "XBassXFi23FeatureId" ||
                     featureId == "CrystalizerFeatureId" ||
                     featureId == "SVMFeatureId" ||
                     featureId == "DialogAdvantageFeatureId" ||
                     featureId == "BassMgmtXBassEnableAttributeId")
            {
                eventAction = featureId;
                isTrackingEvent = true;
            }
            else
            {
                isTrackingEvent = false;
            }


        }

        protected void ToggleOnOffAction(object parameters)
        {            
            if (!IsActive)
                return;
            if (toggleableFeature != null)
            {
                // Only asks the device to toggle; the local state follows through
                // OnFeatureToggled.
                toggleableFeature.Toggle();
            }
        }

        protected virtual void EffectValueAction(object parameters)
        {
            if (!IsActive)
                return;

            //Controls don't have max value 100, skip it.
            var cssaSender = parameters as CircularSliderCommandArgs;
            // A circular slider whose Maximum is below maxPercent is not on the 0–100 scale, so
            // its command is ignored.
            if (cssaSender != null && cssaSender.Sender != null)
            {
                if (cssaSender.Sender.Maximum < maxPercent)
                    return;
            }
            if (toggleableFeature != null)
            {
                // Only a UI-made change inside 0..100 is written; after a device update the flag
                // is false and nothing is sent back.
                if (!isValueChanged || Value < minPercent || Value > maxPercent)
                {
                    return;
                }

                // The percentage is converted to the device range before writing, and the flag is
                // cleared so a repeated command does not write the same value again.
                toggleableFeature.SetValue<float>(CalculateValue(Value), effectId);
                isValueChanged = false;
                Logger.Info($"toggle feature {featureId} value {effectValue}");
            }
        }
    }
}
