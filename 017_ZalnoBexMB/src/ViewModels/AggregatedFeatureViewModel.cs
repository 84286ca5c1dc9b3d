/*
 * Presents an aggregated device feature to the UI as an on/off state and, when an effect id is
 * given, as one effect parameter mapped from the device's float range onto a whole-percent scale
 * of Minimum..Maximum (0..100). The constructor sets everything up: InitializeFeature reads the
 * enabled state, subscribes to toggle notifications and creates the toggle commands, then
 * InitializeEffect reads the range, step and current value and subscribes to parameter changes.
 * User edits go from Value through EffectValueAction, which converts back with CalculateValue and
 * writes to the device, while device changes come back through OnEffectValueChanged. Both paths
 * share the isValueChanged flag, so only user edits are written.
 */
using System;
using GalaSoft.MvvmLight;
using ZalnoBex.UI.Framework.ViewModels;
using Talrerio.Platform.Analytics;
using Talrerio.Platform.Devices.Selections;
using System.Windows.Threading;
using Talrerio.Platform.Devices.Features.Effects;
using log4net;

namespace ZalnoBex.MB.ViewModels
{
    public class AggregatedFeatureViewModel : ViewModelBase
    {
        /// <summary>
        /// When false, ToggleFeatureAction, ToggleOnOffAction, EffectValueAction and
        /// OnEffectValueChanged return at once; ClickToEnableCommand is not affected.
        /// </summary>
        public bool IsActive { get; set; } = true;
        #region features
        protected bool isEnabled;
        /// <summary>
        /// Set by the Value setter only on a real change and cleared after a write to the device or
        /// a refresh from it; EffectValueAction writes nothing while it is false.
        /// </summary>
        protected bool isValueChanged;

        /// <summary>
        /// Device-side bounds of the effect parameter, set by InitializeEffect and
        /// OnEffectValueChanged; both percent conversions divide by their difference.
        /// </summary>
        private float realMaximum;
        private float realMinimum = 1;
        protected int minPercent = 0;
        protected int maxPercent = 100;
        protected int effectValue = 0;
        protected float step = 1;
        protected string featureId = null;
        protected IAggregatedFeature toggleableFeature;
        protected string effectId;
        #endregion

        #region Analytics
        private bool isTrackingEvent;
        private string eventCategory;
        private string eventAction;
        #endregion

        public AggregatedFeatureViewModel()
        {
            
        }

        /// <summary>
        /// With an empty effect id InitializeEffect does nothing, so EffectValueCommand stays null
        /// and only the on/off parts work.
        /// </summary>
        public AggregatedFeatureViewModel(IAggregatedFeature toggleableFeature):this(toggleableFeature, String.Empty)
        {
            
            
        }

        public AggregatedFeatureViewModel(IAggregatedFeature toggleableFeature, string effectId)
        {
            this.toggleableFeature = toggleableFeature;
            this.effectId = effectId;

            // ToggleFeatureCommand, ToggleOnOffCommand and EffectValueCommand are created only on
            // this branch; with a null feature they stay null.
            if (this.toggleableFeature != null)
            {
                InitializeFeature();
                InitializeEffect();
                // Only switches the feature on, and a click while enabled does nothing; IsEnabled
                // is not changed here but follows the feature through the FeatureToggledHandler
                // subscription.
                ClickToEnableCommand = new RelayCommand(
                    k => {

                        if (!isEnabled)
                        {
                            toggleableFeature.SetEnabled(true);
                        }
                        return;
                    }
                    );
            }
            else
            {
                // With no feature there is no device to write to, so the click just flips the
                // local IsEnabled and raises its change notification.
                ClickToEnableCommand = new RelayCommand(
                    k => {
                        this.IsEnabled = !isEnabled;
                        return;
                    }
                    );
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
                isEnabled = value;
                this.RaisePropertyChanged(() => IsEnabled);
            }
        }

        public int Maximum
        {
            get
            {
                return maxPercent;
            }
        }

        public int Minimum
        {
            get
            {
                return minPercent;
            }
        }

        public float Step
        {
            get
            {
                return step;
            }
            set
            {
                step = value;
                this.RaisePropertyChanged(() => Step);
            }
        }

        public int Value
        {
            get
            {
                return effectValue;
            }
            set
            {
                // Only a real change marks the value as pending, so setting the same percent again
                // causes no device write in EffectValueAction.
                if (effectValue != value)
                {
                    effectValue = value;
                    isValueChanged = true;
                    this.RaisePropertyChanged(() => Value);
                }
            }
        }

        #region Command binding
        public virtual RelayCommand ToggleFeatureCommand
        {
            get;
            set;
        }

        public virtual RelayCommand EffectValueCommand
        {
            get;
            set;
        }

        public virtual RelayCommand ClickToEnableCommand
        {
            get;
            set;
        }

        public virtual RelayCommand ToggleOnOffCommand
        {
            get;
            set;
        }
        #endregion

        public string FeatureId
        {
            get
            {
                return featureId;
            }
            set
            {
                featureId = value;
                this.RaisePropertyChanged(() => FeatureId);
            }
        }

        protected void InitializeFeature()
        {

            // Read into the field directly, so no change notification is raised while the
            // constructor runs.
            isEnabled = toggleableFeature.IsEnabled();
            // The handler reads the state back from the feature instead of the event argument and
            // uses the IsEnabled setter so the UI is notified.
            toggleableFeature.FeatureToggledHandler +=
                e =>
                {
                    IsEnabled = toggleableFeature.IsEnabled();
                    return;
                }
            ;

            // The id is read only when the feature is the concrete AggregatedFeature type;
            // otherwise featureId stays null and GetAnalyticsCategory later turns tracking off.
            var feature = toggleableFeature as AggregatedFeature;
            if (feature != null)
            {
                featureId = feature.FeatureId;
            }

            ToggleFeatureCommand = new RelayCommand(ToggleFeatureAction);    
            ToggleOnOffCommand = new RelayCommand(ToggleOnOffAction);
        }

        protected virtual void InitializeEffect()
        {
            if (!String.IsNullOrEmpty(effectId))
            {
                EffectParameterRangeConfig<float> effectCrossDeviceRangeConfig = this.toggleableFeature.GetRangeConfig<float>(this.effectId);
                realMaximum = effectCrossDeviceRangeConfig.Max;
                realMinimum = effectCrossDeviceRangeConfig.Min;
                // Passing Granularity + realMinimum cancels the minimum inside
                // CalculatePercentage, leaving one increment in percent. Example: range 0..10 with
                // granularity 0.5 gives 100 / 10 * 0.5 + 0.5 = 5.5, truncated to 5.
                step = CalculatePercentage((float)effectCrossDeviceRangeConfig.Granularity + realMinimum);
                // Assigned to the field, not through Value, so the starting value is not marked as
                // a pending user edit.
                effectValue = CalculatePercentage((float)this.toggleableFeature.GetValue<float>(this.effectId));
                this.toggleableFeature.EffectParameterValueChangedHanlder += OnEffectValueChanged;
                EffectValueCommand = new RelayCommand(EffectValueAction);
            }
        }

        protected virtual void OnEffectValueChanged(Object paras)
        {
            if (!IsActive)
            {
                return;
            }
            // The range is read again along with the value, so a changed device range also updates
            // Step and the percent scale.
            EffectParameterRangeConfig<float> effectCrossDeviceRangeConfig = this.toggleableFeature.GetRangeConfig<float>(this.effectId);
            realMaximum = effectCrossDeviceRangeConfig.Max;
            realMinimum = effectCrossDeviceRangeConfig.Min;
            Step = CalculatePercentage((float)effectCrossDeviceRangeConfig.Granularity + realMinimum);
            // The field is set and isValueChanged cleared before notifying, so a later
            // EffectValueAction does not write the device's own value back to it.
            effectValue = CalculatePercentage((float)this.toggleableFeature.GetValue<float>(this.effectId));
            isValueChanged = false;
            this.RaisePropertyChanged(() => Value);
        }

        
        /// <summary>
        /// Adding 0.5 before the int cast rounds halves up for non-negative results. Example: range
        /// 0..10 and value 2.46 give 100 / 10 * 2.46 = 24.6, plus 0.5 is 25.1, cast to 25.
        /// </summary>
        protected int CalculatePercentage(double value)
        {
            return (int)(((Maximum - Minimum) / (float)(realMaximum - realMinimum) * (value - realMinimum)) + 0.5);
        }

        
        /// <summary>
        /// Inverse of CalculatePercentage with no rounding. Example: range 0..10 at 25 percent
        /// gives 10 / 100 * 25 + 0 = 2.5.
        /// </summary>
        private float CalculateValue(int percent)
        {
            return (float)(realMaximum - realMinimum) / (Maximum - Minimum) * percent + realMinimum;
        }

        protected void ToggleFeatureAction(object parameters)
        {
            if (!IsActive)
            {
                return;
            }
            if (this.toggleableFeature != null)
            {
                // Writes whatever IsEnabled currently holds, unlike ToggleOnOffAction, which
                // inverts the device state.
                this.toggleableFeature.SetEnabled(isEnabled);

                // Both helpers set isTrackingEvent from the same lists of feature ids and the
                // second call's result is the one used, so the two lists must stay identical.
                GetAnalyticsCategory();
                GetAnalyticsAction();

                // The label is "On" or "Off" from the state just written, and the event value is
                // always 0.
                if (isEnabled && isTrackingEvent)
                {
                    GoogleAnalyticsTracker.Instance.SendEvent(this.eventCategory, this.eventAction, "On", 0);
                }
                else if(isTrackingEvent)
                {
                    GoogleAnalyticsTracker.Instance.SendEvent(this.eventCategory, this.eventAction, "Off", 0);
                }
            }   
        }

        /// <summary>
        /// Scout maps to the "Scout" category, the five listed sound feature ids map to "Acoustic
        /// Engine", and any other id, null included, turns tracking off.
        /// </summary>
        private void GetAnalyticsCategory()
        {
            
            if(this.featureId == "ScoutFeatureId")
            {
                
                this.eventCategory = "Scout";
                this.isTrackingEvent = true;
            }
            else if( this.featureId == "ImmersionFeatureId" ||
                     this.featureId == "XBassXFi23FeatureId" ||
                     this.featureId == "CrystalizerFeatureId" ||
                     this.featureId == "SVMFeatureId" ||
                     this.featureId == "DialogAdvantageFeatureId")
            {

                this.eventCategory = "Acoustic Engine";
                this.isTrackingEvent = true;
            }
            else
            {
                this.isTrackingEvent = false;
            }
        }

        /// <summary>
        /// The action is "Scout Mode" for Scout and the feature id itself for the five listed ids.
        /// </summary>
        private void GetAnalyticsAction()
        {
            
            if (this.featureId == "ScoutFeatureId")
            {
                
                this.eventAction = "Scout Mode";
                this.isTrackingEvent = true;
            }
            else if (this.featureId == "ImmersionFeatureId" ||
                     this.featureId == "XBassXFi23FeatureId" ||
                     this.featureId == "CrystalizerFeatureId" ||
                     this.featureId == "SVMFeatureId" ||
                     this.featureId == "DialogAdvantageFeatureId")
            {                
                this.eventAction = this.featureId;
                this.isTrackingEvent = true;
            }
            else
            {
                this.isTrackingEvent = false;
            }
        }

        protected void ToggleOnOffAction(object parameters)
        {
            if (!IsActive)
            {
                return;
            }
            if (this.toggleableFeature != null)
            {
                // isEnabled is not touched here; the new state arrives through
                // FeatureToggledHandler.
                this.toggleableFeature.Toggle();
            }
        }

        protected virtual void EffectValueAction(object parameters)
        {
            if (!IsActive)
            {
                return;
            }
            if (this.toggleableFeature != null)
            {
                // Writes nothing unless Value changed since the last write or refresh, and rejects
                // percents outside minPercent..maxPercent.
                if (!isValueChanged || Value < minPercent || Value>maxPercent)
                {
                    return;
                }
                // Converts back to the device range; for a range of 0..10, a Value of 40 writes
                // 4.0.
                this.toggleableFeature.SetValue(CalculateValue(Value), this.effectId);
                isValueChanged = false;
            }
        }
    }

}
