/*
 * Tests AggregatedFeatureViewModel against FakeAggregatedFeature, an in-memory IAggregatedFeature
 * that FeatureGroupTests also uses. The fake holds one switch and one float value. Every effect id
 * and index reads and writes that same Value and Range, and each _FCFE member forwards to its
 * plain counterpart. Enabling, disabling or toggling raises FeatureToggledHandler with a null
 * argument, so view models that listen to it see each change.
 */
using Talrerio.Platform.Devices.Features.Effects;
using Talrerio.Platform.Devices.Selections;
using Xunit;
using ZalnoBex.UI.Framework.ViewModels;

namespace ZalnoBex.UI.Framework.Tests
{
    /// <summary>
    /// A feature held in memory: a switch and one float effect parameter.
    /// </summary>
    internal class FakeAggregatedFeature : IAggregatedFeature
    {
        public bool Enabled;
        public float Value;
        /// <summary>
        /// Each test can replace this through the object initializer.
        /// </summary>
        public EffectParameterRangeConfig<float> Range = new EffectParameterRangeConfig<float>(0, 1, 0.01f, 0);

        public string FeatureId => "FakeFeatureId";
        public bool IsEnabled() => Enabled;
        public bool IsEnabled_FCFE() => Enabled;
        /// <summary>
        /// The new state is stored before the event is raised, so a handler that calls IsEnabled
        /// sees it. The event is raised even when the state does not change.
        /// </summary>
        public void SetEnabled(bool enabled) { Enabled = enabled; FeatureToggledHandler?.Invoke(null); }
        public void SetEnabled_FCFE(bool enabled) => SetEnabled(enabled);
        public void Toggle() => SetEnabled(!Enabled);
        public void Toggle_FCFE() => Toggle();
        /// <summary>
        /// The cast goes through object, so any T other than float fails with InvalidCastException.
        /// </summary>
        public T GetValue<T>(string effectId) => (T)(object)Value;
        public T GetValue_FCFE<T>(string effectId) => GetValue<T>(effectId);
        public T GetValue<T>(string effectId, int index) => GetValue<T>(effectId);
        public T GetValue_FCFE<T>(string effectId, int index) => GetValue<T>(effectId);
        public void SetValue<T>(T newValue, string effectId) => Value = (float)(object)newValue;
        public void SetValue_FCFE<T>(T newValue, string effectId) => SetValue(newValue, effectId);
        public void SetValue<T>(T newValue, string effectId, int index) => SetValue(newValue, effectId);
        public void SetValue_FCFE<T>(T newValue, string effectId, int index) => SetValue(newValue, effectId);
        public int GetNumOfIndices(string effectId) => 1;
        /// <summary>
        /// As with GetValue, this cast only succeeds when T is float.
        /// </summary>
        public EffectParameterRangeConfig<T> GetRangeConfig<T>(string effectId) => (EffectParameterRangeConfig<T>)(object)Range;
        public EffectParameterRangeConfig<T> GetRangeConfig<T>(string effectId, int index) => GetRangeConfig<T>(effectId);
        /// <summary>
        /// Adding or removing handlers does nothing, so value-change handlers are never called.
        /// </summary>
        public event EffectParameterValueChangedDelegate EffectParameterValueChangedHanlder { add { } remove { } }
        public event FeatureToggledDelegate FeatureToggledHandler;
    }

    public class AggregatedFeatureViewModelTests
    {
        [Fact]
        public void StepOfARangeFromOneToThreeIsHalfTheSlider()
        {
            // Range is 1 to 3 with step 1. A step of 1 over the span 3 − 1 = 2 is half the span,
            // giving 50. Value 2 lies (2 − 1) / 2 = 50% along the range.
            var feature = new FakeAggregatedFeature { Value = 2, Range = new EffectParameterRangeConfig<float>(1, 3, 1, 2) };

            var viewModel = new AggregatedFeatureViewModel(feature, "EffectId");

            Assert.Equal(50, viewModel.Step);
            Assert.Equal(50, viewModel.Value);
        }
    }
}
