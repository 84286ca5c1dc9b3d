/*
 * Coordinates on/off state between device features. Feature wraps one aggregated feature with its
 * current state, its last remembered state (saved per device), and an availability flag.
 * GroupFeaturesViewModel makes several Features act as one aggregated feature: it counts as
 * enabled when any member is, it records each member's state when switched off, and it restores
 * those states when switched on. MutualExclusiveViewModel subscribes to each feature's toggle
 * event and, when a feature changes, applies that feature's reaction sets to the others. Init must
 * run before the other members are used, and Cleanup removes the handlers that Init stored in
 * FeatureToggledDelegate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using log4net;
using Talrerio.Platform.Devices.Selections;
using Talrerio.Platform.Devices.Features.Effects;

namespace ZalnoBex.UI.Framework.ViewModels.FeatureGroup
{
    public class Feature
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Called after every change to Available.
        /// </summary>
        public UpdateFeatureAvailabilityDelegate UpdateFeatureAvailabilityHandler;


        private IAggregatedFeature aggregatedFeature;
        private bool lastState;

        public IAggregatedFeature AggregatedFeature
        {
            get { return aggregatedFeature; }
            // Takes a snapshot of the wrapped feature's enabled state into CurrentState, so the
            // value must not be null.
            set
            {
                aggregatedFeature = value;
                CurrentState = aggregatedFeature.IsEnabled();
            }
        }

        public FeatureToggledDelegate FeatureToggledDelegate { get; set; }



        public bool LastState
        {
            get { return lastState; }
            // Saves the state to the device's product settings when both DeviceName and the
            // feature id are set, even if the value did not change.
            set 
            {
                if (lastState != value)
                {
                    lastState = value;
                }
                if (!string.IsNullOrEmpty(DeviceName) && !string.IsNullOrEmpty(aggregatedFeature.FeatureId))
                {
                    Talrerio.Platform.Storage.UserManager.Instance.GetProductSettings(DeviceName)?.SetLastAEEnabled(
                        aggregatedFeature.FeatureId, lastState);
                }
            }
        }

        private bool available = true;

        public bool Available
        {
            get { return available; }
            set
            {
                available = value;
                // When the wrapped feature is itself a group, the new availability is passed on to
                // all its members.
                var viewModel = AggregatedFeature as GroupFeaturesViewModel;
                if(viewModel != null)
                {
                    viewModel.Available = available;
                }
                UpdateFeatureAvailabilityHandler?.Invoke();
                
            }
        }

        public bool CurrentState { get; set; }
        public string DeviceName
        {
            get; set;
        }

        public static Feature CreateInstance(IAggregatedFeature feature, string deviceName= "", bool lastState = false)
        {
            if (feature == null)
            {
                return null;
            }
            // The initializer order matters: AggregatedFeature is set first because the LastState
            // setter reads its FeatureId, and DeviceName is set before LastState so the initial
            // value is saved.
            Feature feature2 = new Feature()
            {
                AggregatedFeature = feature,
                DeviceName = deviceName,
                LastState = lastState
            };
            return feature2;
        }

        public static bool InitLastState(IAggregatedFeature feature, string deviceName, string featureId)
        {
            // Returns the saved last state if one exists, otherwise the feature's live state;
            // returns false if the feature is null or if the device name or feature id is empty.
            if (!string.IsNullOrEmpty(deviceName) && !string.IsNullOrEmpty(featureId))
            {
                if (Talrerio.Platform.Storage.UserManager.Instance.GetProductSettings(deviceName).IsLastAEStateExist(featureId))
                {
                    return Talrerio.Platform.Storage.UserManager.Instance.GetProductSettings(deviceName).GetLastAEEnabled(featureId);
                }
                else
                {
                    if (feature == null)
                    {
                        return false;
                    }
                    else
                    {
                        return feature.IsEnabled();
                    }
                    
                }
                
            }
            return false;
        }

        public override string ToString()
        {
            return String.Format("Feature {0}", aggregatedFeature);
        }
    }

        public class FeatureWithReaction : Feature
    {
        public List<FeatureReactionSet> ReactionSets { get; set; }
        
        public static FeatureWithReaction CreateInstance(IAggregatedFeature feature , List<FeatureReactionSet> reactionSets)
        {
            if (feature == null)
            {
                return null;
            }
            FeatureWithReaction feature2 = new FeatureWithReaction() { AggregatedFeature = feature, ReactionSets = reactionSets };
            return feature2;
        }

        public void SetReactionSetsAvailability()
        {
            // Does nothing while this feature is off.
            if (!AggregatedFeature.IsEnabled())
                return;

            // For each reaction set, applies the on-reaction's availability and switches that
            // feature off, then does the same to the first set in this list that wraps the same
            // aggregated feature.
            foreach (var reactionSet in ReactionSets)
            {
                FeatureReaction onRactions = reactionSet.OnReaction;
                reactionSet.Feature.Available = onRactions.Available;
                reactionSet.Feature.AggregatedFeature.SetEnabled(false);
                FeatureReactionSet sameFeature = ReactionSets.FirstOrDefault((f) => f.Feature.AggregatedFeature == reactionSet.Feature.AggregatedFeature);
                if (sameFeature != null)
                {
                    sameFeature.Feature.Available = onRactions.Available;
                    sameFeature.Feature.AggregatedFeature.SetEnabled(false);
                }
            }
        }

    }

    // Identify a feature along with its reaction upon on and off
    public class FeatureReactionSet
    {
        public Feature Feature { get; set; }
        public FeatureReaction OnReaction { get; set; }  //react status when the feature is on
        public FeatureReaction OffReaction { get; set; } //react status when the feature is off

        public static FeatureReactionSet CreateInstance(Feature feature, FeatureReaction on, FeatureReaction off)
        {
            if (feature == null)
            {
                return null;
            }
            FeatureReactionSet feature2 = new FeatureReactionSet() { Feature = feature, OnReaction = on, OffReaction = off };
            return feature2;
        }
    }

    // FeatureReaction

    public class FeatureReaction
    {
        /// <summary>
        /// Default equals None and Switch equals LastState, so those pairs compare as equal.
        /// </summary>
        public enum StateAction { None, On, Off, LastState, Default = None, Switch = LastState };  //react to On, Off, last state or do nothing.
        public StateAction State { get; set; }
        public bool Available { get; set; } = true;   // react available or not
    }


    public static class ListExtension
    {
        public static void AddIfNotNull<T>(this List<T> list, T item)
        {
            // Adds the item only when it is not null.
            if (item != null)
            {
                list.Add(item);
            }
        }
    }


    // GroupFeatures

    public class GroupFeaturesViewModel : Feature, IAggregatedFeature
    {
        new private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public event EffectParameterValueChangedDelegate EffectParameterValueChangedHanlder;
        public event FeatureToggledDelegate FeatureToggledHandler;

        public string Name { get; set; } = "";
        public string FeatureId { get; }
        public List<Feature> Features { get; set; }

        private bool available = true;

        /// <summary>
        /// Reads true when at least one member is available. Setting it passes the value to every
        /// member, and each member then runs its own availability handler.
        /// </summary>
        public new bool Available
        {
            get { return Features.Count(f => f.Available) > 0; }
            set
            {
                available = value;
                foreach (var feature in Features)
                {
                    feature.Available = available;
                }
            }
        }

        public GroupFeaturesViewModel()
        {
        }

        
        /// <summary>
        /// Subscribes a handler to each member's toggle event and keeps it in
        /// FeatureToggledDelegate so Cleanup can remove it later.
        /// </summary>
        public void Init(List<Feature> features)
        {
            Features = features;
            for (int i = 0; i < Features.Count; i++)
            {
                // A copy made for each loop pass, so each handler refers to its own member and not
                // the last one.
                int index = i;
                FeatureToggledDelegate featureHandler = (x) =>
                {
                    bool currentState = Features[index].AggregatedFeature.IsEnabled();
                    Logger.Debug($"featureHandler {Features[index].AggregatedFeature} {Features[index].CurrentState} to {currentState}");
                    // A member whose live state already matches CurrentState is ignored. Otherwise
                    // the group raises its own toggle event with a null argument, whether or not
                    // the states were recorded.
                    if (Features[index].CurrentState != currentState)
                    {
                        // storage lastAEState only at DSEON
                        if (IsEnabled())
                        {
                            // record it before react
                            Logger.Debug($"LastState {Features[index]} from {Features[index].LastState} to {currentState}");
                            Features[index].LastState = currentState;
                            Features[index].CurrentState = currentState;
                        }
                        FeatureToggledHandler?.Invoke(null);
                    }
                };
                Features[index].AggregatedFeature.FeatureToggledHandler += featureHandler;
                Features[index].FeatureToggledDelegate = featureHandler;
            }
        }

        public void Cleanup()
        {
            foreach (var feature in Features)
            {
                feature.AggregatedFeature.FeatureToggledHandler -= feature.FeatureToggledDelegate;
            }
        }

        /// <summary>
        /// The group counts as enabled when any member is enabled, e.g. one on and two off gives
        /// true.
        /// </summary>
        public bool IsEnabled()
        {
            return Features.Count(f => f.AggregatedFeature.IsEnabled()) > 0;
        }

        public bool IsEnabled_FCFE()
        {
            return IsEnabled();
        }

        /// <summary>
        /// Disabling records each member's live state as LastState, which is saved, then turns all
        /// members off. Enabling turns each member back to its LastState. For example, with A on
        /// and B off, disabling stores A true and B false; enabling later turns on only A.
        /// </summary>
        public void SetEnabled(bool enabled)
        {
            Logger.Debug($"SetEnabled {enabled}");
            if(enabled)
            {
                foreach (var f in Features)
                {
                    Logger.Debug($"SetEnabled {f} {f.LastState}");
                    f.CurrentState = f.LastState;
                    f.AggregatedFeature.SetEnabled(f.LastState);
                    
                }
            }
            else
            {
                foreach (var feature in Features)
                {
                    Logger.Debug($"SetEnabled {feature} {enabled}");
                    feature.LastState = feature.AggregatedFeature.IsEnabled();
                    feature.CurrentState = enabled;
                    feature.AggregatedFeature.SetEnabled(enabled);
                }
            }
        }

        public void SetEnabled_FCFE(bool enabled)
        {
            SetEnabled(enabled);
        }

        private void FireEvent(object evt)
        {
            //Should not use FeatureToggledHanlder here
            EffectParameterValueChangedHanlder((Talrerio.Platform.Devices.Features.DevicePropertyChangedEvent)evt);
        }

        public void Toggle()
        {
            // The group supports only enabling, disabling and toggle events; toggling and every
            // value or range access throw NotSupportedException.
            throw new NotSupportedException();
        }

        public void Toggle_FCFE()
        {
            throw new NotSupportedException();
        }


        public T GetValue<T>(string effectId)
        {
            throw new NotSupportedException();
        }

        public T GetValue_FCFE<T>(string effectId)
        {
            throw new NotSupportedException();
        }

        public T GetValue<T>(string effectId, int index)
        {
            throw new NotSupportedException();
        }

        public T GetValue_FCFE<T>(string effectId, int index)
        {
            throw new NotSupportedException();
        }

        public void SetValue<T>(T newValue, string effectId)
        {
            throw new NotSupportedException();
        }

        public void SetValue_FCFE<T>(T newValue, string effectId)
        {
            throw new NotSupportedException();
        }

        public void SetValue<T>(T newValue, string effectId, int index)
        {
            throw new NotSupportedException();
        }

        public void SetValue_FCFE<T>(T newValue, string effectId, int index)
        {
            throw new NotSupportedException();
        }

        public EffectParameterRangeConfig<T> GetRangeConfig<T>(string effectId)
        {
            throw new NotSupportedException();
        }

        public  EffectParameterRangeConfig<T> GetRangeConfig<T>(string effectId, int index)
        {
            throw new NotSupportedException();
        }

        public int GetNumOfIndices(string effectId)
        {
            throw new NotSupportedException();
        }

        public override string ToString()
        {
            return "GroupFeaturesViewModel["+Name+"]";
        }
    }

    public class MutualExclusiveViewModel
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public List<FeatureWithReaction> FeatureWithReactions { get; set; }

        public MutualExclusiveViewModel()
        {
        }

        /// <summary>
        /// Builds one entry per feature whose reaction sets cover every other feature: turning that
        /// feature on switches each of the others off, and turning it off changes nothing.
        /// </summary>
        public void Init(List<IAggregatedFeature> aggregatedFeatures)
        {
            FeatureWithReactions = new List<FeatureWithReaction>();

            // register functions
            for (int i = 0; i < aggregatedFeatures.Count; i++)
            {
                int index = i;
                // The handler looks up FeatureWithReactions by index when it runs, so the entry it
                // refers to can be added after the subscription.
                FeatureToggledDelegate featureHandler = (x) =>
                {
                    bool currentState = FeatureWithReactions[index].AggregatedFeature.IsEnabled();
                    if (FeatureWithReactions[index].CurrentState != currentState)
                    {
                        // Only a change to on triggers reactions.
                        if (currentState)
                        {
                            SetActive(index);
                        }
                        FeatureWithReactions[index].CurrentState = currentState;
                    }
                };
                aggregatedFeatures[i].FeatureToggledHandler += featureHandler;

                var reactionList = new List<FeatureReactionSet>();
                foreach (var feat in aggregatedFeatures.Where(f => f != aggregatedFeatures[i]))
                {
                    // Each reaction target gets a new Feature wrapper; React finds the main entry
                    // for the same feature to keep its state in step.
                    reactionList.Add(new FeatureReactionSet()
                    {
                        Feature = new Feature() { AggregatedFeature = feat },
                        OnReaction = new FeatureReaction() { State = FeatureReaction.StateAction.Off },
                        OffReaction = new FeatureReaction() { State = FeatureReaction.StateAction.None }
                    });
                }
                var featureWithReaction = new FeatureWithReaction()
                {
                    AggregatedFeature = aggregatedFeatures[index],
                    FeatureToggledDelegate = featureHandler,
                    ReactionSets = reactionList
                };
                FeatureWithReactions.Add(featureWithReaction);
            }
        }

        public void Init(List<FeatureWithReaction> featureWithReactions)
        {
            FeatureWithReactions = featureWithReactions;
            for (int i = 0; i < FeatureWithReactions.Count; i++)
            {

                int index = i;
                // Reads the new state from the event payload when it can: a bool as it is, a
                // UInt32 as on when not zero (e.g. 2 gives on), and any other payload by asking
                // the feature.
                FeatureToggledDelegate featureHandler = (x) =>
                {
                    try
                    {
                        bool currentState;
                        var propEvt = (Talrerio.Platform.Devices.Features.IPropertyChangedEvent)x;
                        var value = propEvt?.GetValue();
                        if (value != null && value is bool)
                        {
                            var v = (bool)value;
                            currentState = v;
                        }
                        else if (value != null && value is UInt32)
                        {
                            var v = (UInt32)value;
                            currentState = v != 0;
                        }
                        else
                        {
                            currentState = FeatureWithReactions[index].AggregatedFeature.IsEnabled();
                        }

                        Logger.Debug($"featureHandler {FeatureWithReactions[index].AggregatedFeature} {FeatureWithReactions[index].CurrentState} to {currentState}");
                        if (FeatureWithReactions[index].CurrentState != currentState)
                        {
                            if (currentState)
                            {
                                SetActive(index);
                            }
                            else if (FeatureWithReactions[index].Available)
                            {
                                // Do not react the reactFeatures when suspend
                                React(FeatureWithReactions[index], false);
                            }
                            
                            FeatureWithReactions[index].CurrentState = currentState;

                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Debug("Error when handling mutual exclusive feature callback", ex);
                    }
                };
                FeatureWithReactions[index].AggregatedFeature.FeatureToggledHandler += featureHandler;
                FeatureWithReactions[index].FeatureToggledDelegate = featureHandler;
            }
        }

        public void SetActive(int index)
        {
            Logger.Debug($"SetActive {index}");
            var featureWithReaction = FeatureWithReactions[index];
            // Reactions run before this feature is enabled, so the features it excludes are
            // already switched off when it turns on.
            React(featureWithReaction, true);
            if (!featureWithReaction.AggregatedFeature.IsEnabled())
            {
                EnableFeature(featureWithReaction, true);
            }
        }

        public void Cleanup()
        {
            foreach(var featureWithReaction in FeatureWithReactions)
            {
                featureWithReaction.AggregatedFeature.FeatureToggledHandler -= featureWithReaction.FeatureToggledDelegate;
            }
        }

        private void React(FeatureWithReaction featureWithReaction, bool enable)
        {
            Logger.Debug($"React {featureWithReaction.AggregatedFeature} {enable}");
            // React to other features according to its specification
            foreach (var reactionSet in featureWithReaction.ReactionSets)
            {
                // The on or off reaction is chosen from whether the source feature was switched
                // on.
                FeatureReaction reaction = enable ? reactionSet.OnReaction : reactionSet.OffReaction;

                // update feature availability
                reactionSet.Feature.Available = reaction.Available;

                //Always update same features
                var sameFeature =  FeatureWithReactions.FirstOrDefault((f) => f.AggregatedFeature == reactionSet.Feature.AggregatedFeature);
                if (sameFeature != null)
                {
                    sameFeature.Available = reaction.Available;
                }

                // react the reacting feature
                if(reaction.State == FeatureReaction.StateAction.None)
                {
                    // Do nothing
                    Logger.Debug($"Reaction None, continue");
                    continue;
                }
                else if(reaction.State == FeatureReaction.StateAction.LastState)
                {
                    Logger.Debug($"Reaction Last state, Feature:{reactionSet.Feature.AggregatedFeature} Last State:{reactionSet.Feature.LastState}");
                    // The main entry's CurrentState is set before the switch, so its own toggle
                    // handler sees no change and does not run reactions again.
                    if (sameFeature != null)
                    {
                        sameFeature.CurrentState = reactionSet.Feature.LastState;
                    }
                    EnableFeature(reactionSet.Feature, reactionSet.Feature.LastState);
                    continue;
                }
                // Only On and Off reach this point. The target's live state is recorded as its
                // LastState before any change, and the feature is switched only if it differs from
                // the wanted state.
                bool state = reaction.State == FeatureReaction.StateAction.On;
                reactionSet.Feature.LastState = reactionSet.Feature.AggregatedFeature.IsEnabled();
                Logger.Debug($"Reaction {reactionSet.Feature.AggregatedFeature} from {reactionSet.Feature.LastState} to {state}");
                if (reactionSet.Feature.LastState != state)
                {
                    if (sameFeature != null)
                    {
                        sameFeature.CurrentState = state;
                    }
                    EnableFeature(reactionSet.Feature, state);
                }
            }
        }

        private void EnableFeature(Feature feature, bool enable)
        {
            Logger.Debug($"EnableFeature {feature.AggregatedFeature} {enable}");
            // CurrentState is updated before SetEnabled so the toggle handler that this call
            // triggers sees matching states and does not react.
            feature.CurrentState = enable;
            feature.AggregatedFeature.SetEnabled(enable);
        }
    }
}
