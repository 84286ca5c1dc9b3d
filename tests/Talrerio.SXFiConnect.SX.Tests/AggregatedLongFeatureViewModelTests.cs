/*
 * Tests how AggregatedLongFeatureViewModel turns a slider position into a long parameter value and
 * back. FakeLongFeature keeps one Value and one Range for every effect id and index. Each test
 * executes EffectValueCommand and then reads Value to see what the view model sent.
 */
using Talrerio.Platform.Devices.Features.Effects;
using Talrerio.Platform.Devices.Selections;
using Talrerio.SXFiConnect.SX.ViewModels;
using Xunit;

namespace Talrerio.SXFiConnect.SX.Tests
{
    /// <summary>
    /// An enabled feature held in memory with one long effect parameter.
    /// </summary>
    internal class FakeLongFeature : IAggregatedFeature
    {
        public long Value;
        public EffectParameterRangeConfig<long> Range;

        public string FeatureId => "FakeFeatureId";
        public bool IsEnabled() => true;
        public bool IsEnabled_FCFE() => true;
        public void SetEnabled(bool enabled) { }
        public void SetEnabled_FCFE(bool enabled) { }
        public void Toggle() { }
        public void Toggle_FCFE() { }
        /// <summary>
        /// Casts through object, so T must be long or the cast throws InvalidCastException.
        /// </summary>
        public T GetValue<T>(string effectId) => (T)(object)Value;
        public T GetValue_FCFE<T>(string effectId) => GetValue<T>(effectId);
        public T GetValue<T>(string effectId, int index) => GetValue<T>(effectId);
        public T GetValue_FCFE<T>(string effectId, int index) => GetValue<T>(effectId);
        public void SetValue<T>(T newValue, string effectId) => Value = (long)(object)newValue;
        public void SetValue_FCFE<T>(T newValue, string effectId) => SetValue(newValue, effectId);
        public void SetValue<T>(T newValue, string effectId, int index) => SetValue(newValue, effectId);
        public void SetValue_FCFE<T>(T newValue, string effectId, int index) => SetValue(newValue, effectId);
        public int GetNumOfIndices(string effectId) => 1;
        /// <summary>
        /// Only T of long works here too, since Range is a range of long.
        /// </summary>
        public EffectParameterRangeConfig<T> GetRangeConfig<T>(string effectId) => (EffectParameterRangeConfig<T>)(object)Range;
        public EffectParameterRangeConfig<T> GetRangeConfig<T>(string effectId, int index) => GetRangeConfig<T>(effectId);
        /// <summary>
        /// The empty accessors drop every subscription, so no change event ever reaches the view
        /// model.
        /// </summary>
        public event EffectParameterValueChangedDelegate EffectParameterValueChangedHanlder { add { } remove { } }
        public event FeatureToggledDelegate FeatureToggledHandler { add { } remove { } }
    }

    public class AggregatedLongFeatureViewModelTests
    {
        [Fact]
        public void SliderMiddleOverARangeFromOneToElevenSendsSix()
        {
            var feature = new FakeLongFeature { Value = 1, Range = new EffectParameterRangeConfig<long>(1, 11, 1, 1) };
            var viewModel = new AggregatedLongFeatureViewModel(feature, "EffectId");

            // Position 50 is the middle of the slider; over 1 to 11 that is 1 + 0.5 × 10 = 6.
            viewModel.Value = 50;
            viewModel.EffectValueCommand.Execute(null);

            Assert.Equal(6, feature.Value);
        }

        [Fact]
        public void DeviceValueSentBackFromTheSliderIsUnchanged()
        {
            var feature = new FakeLongFeature { Value = 5, Range = new EffectParameterRangeConfig<long>(0, 75, 1, 0) };
            var viewModel = new AggregatedLongFeatureViewModel(feature, "EffectId");

            // The slider keeps the position it read from the device value 5 over 0 to 75, and the
            // command has to turn that position back into exactly 5 with no rounding drift.
            viewModel.EffectValueCommand.Execute(null);

            Assert.Equal(5, feature.Value);
        }
    }
}
