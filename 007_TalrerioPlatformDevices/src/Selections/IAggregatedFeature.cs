/*
 * Contract for a feature that can be enabled, disabled or toggled, and whose effect parameters are
 * read, written and range-queried by effect id, with change and toggle events. Each enable, toggle
 * and value operation has an _FCFE twin with the same signature.
 */
using Talrerio.Platform.Devices.Features.Effects;

namespace Talrerio.Platform.Devices.Selections
{
    public interface IAggregatedFeature
    {
        string FeatureId { get; }

        bool IsEnabled();

        bool IsEnabled_FCFE();

        void SetEnabled(bool enabled);

        void SetEnabled_FCFE(bool enabled);

        void Toggle();

        void Toggle_FCFE();

        T GetValue<T>(string effectId);

        T GetValue_FCFE<T>(string effectId);

        /// <summary>
        /// Indexed overloads take an extra int index for the same effect id; GetNumOfIndices and
        /// the indexed GetRangeConfig belong to the same per-index scheme.
        /// </summary>
        T GetValue<T>(string effectId, int index);

        T GetValue_FCFE<T>(string effectId, int index);

        void SetValue<T>(T newValue, string effectId);

        void SetValue_FCFE<T>(T newValue, string effectId);

        void SetValue<T>(T newValue, string effectId, int index);

        void SetValue_FCFE<T>(T newValue, string effectId, int index);

        int GetNumOfIndices(string effectId);

        EffectParameterRangeConfig<T> GetRangeConfig<T>(string effectId);

        EffectParameterRangeConfig<T> GetRangeConfig<T>(string effectId, int index);

        event EffectParameterValueChangedDelegate EffectParameterValueChangedHanlder;

        event FeatureToggledDelegate FeatureToggledHandler;

    }
}
