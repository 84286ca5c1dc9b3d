/*
 * Checks the slider step that AggregatedFeatureViewModel derives from a feature's range.
 * RangeFeature always reports the value 1 and ignores every write.
 */
using Talrerio.Platform.Devices.Features.Effects;
using Talrerio.Platform.Devices.Selections;
using Xunit;
using ZalnoBex.MB.ViewModels;

namespace ZalnoBex.MB.Tests
{
    /// <summary>An enabled feature whose effect runs from 1 to 11 in steps of 1, now at 1.</summary>
    public class RangeFeature : IAggregatedFeature
    {
        public string FeatureId => "RangeFeatureId";
        public bool IsEnabled() => true;
        public bool IsEnabled_FCFE() => true;
        public void SetEnabled(bool enabled) { }
        public void SetEnabled_FCFE(bool enabled) { }
        public void Toggle() { }
        public void Toggle_FCFE() { }
        /// <summary>
        /// Boxes a float, so only GetValue&lt;float&gt; succeeds and any other T throws
        /// InvalidCastException.
        /// </summary>
        public T GetValue<T>(string effectId) => (T)(object)1f;
        public T GetValue_FCFE<T>(string effectId) => GetValue<T>(effectId);
        public T GetValue<T>(string effectId, int index) => GetValue<T>(effectId);
        public T GetValue_FCFE<T>(string effectId, int index) => GetValue<T>(effectId);
        public void SetValue<T>(T newValue, string effectId) { }
        public void SetValue_FCFE<T>(T newValue, string effectId) { }
        public void SetValue<T>(T newValue, string effectId, int index) { }
        public void SetValue_FCFE<T>(T newValue, string effectId, int index) { }
        public int GetNumOfIndices(string effectId) => 1;
        /// <summary>
        /// Only T of float works here too, and every effect id and index gets the same range.
        /// </summary>
        public EffectParameterRangeConfig<T> GetRangeConfig<T>(string effectId) => (EffectParameterRangeConfig<T>)(object)new EffectParameterRangeConfig<float>(1, 11, 1, 1);
        public EffectParameterRangeConfig<T> GetRangeConfig<T>(string effectId, int index) => GetRangeConfig<T>(effectId);
        public event EffectParameterValueChangedDelegate EffectParameterValueChangedHanlder;
        public event FeatureToggledDelegate FeatureToggledHandler;
    }

    public class AggregatedFeatureViewModelTests
    {
        [Fact]
        public void SliderStep_IsOneGranularityInPercent_ForARangeStartingAtOne()
        {
            var viewModel = new AggregatedFeatureViewModel(new RangeFeature(), "RangeEffectParameterId");
            // One step of 1 over the span 11 − 1 = 10 is 10 percent; measured against the maximum
            // alone it would be 1 / 11 ≈ 9.1, so this checks that the span is max minus min.
            Assert.Equal(10, viewModel.Step);
        }
    }
}
