using Talrerio.Platform.Devices.Features.CDCDevices;
using Talrerio.Platform.Devices.Features.Effects;
using Talrerio.Platform.Devices.Models;
using Talrerio.Platform.Devices.Models.CDCDevices;
using Talrerio.Platform.Devices.Models.CDCDevices.CDCRawLibrary;

namespace Talrerio.Platform.Devices.Features
{
    /// <summary>
    /// Structure with game index, voice index, and range of a <c>CDCGameVoice</c>.<br/>
    /// <c>CDCGameVoice</c>instances with same game index will have same range.
    /// </summary>
    public class CDCGameVoice
    {
        /// <summary>
        /// Game index of the <c>CDCGameVoice</c>.
        /// </summary>
        public byte GameIndex { get; private set; }
        /// <summary>
        /// Voice index of the <c>CDCGameVoice</c>.
        /// </summary>
        public byte VoiceIndex { get; private set; }
        /// <summary>
        /// Range of the <c>CDCGameVoice</c>.
        /// </summary>
        public AudioLevelRange Range { get; private set; }
        /// <summary>
        /// Every entry with the same game index is expected to share the same range.
        /// </summary>
        public CDCGameVoice(byte gameIndex, byte voiceIndex, AudioLevelRange range)
        {
            GameIndex = gameIndex;
            VoiceIndex = voiceIndex;
            Range = range;
        }
    }

    /// <summary>
    /// Feature of Gamevoice used to set the values for apo parameters
    /// </summary>
    public class CDCGameVoiceFeature : BasicFeature
    {
        public CDCGameVoiceFeature(DeviceEndpoint deviceEndpoint, IDeviceRepository deviceRepository, string featureId) :
            base(deviceEndpoint, deviceRepository, featureId)
        {
            // This feature needs a CDC repository; any other repository type leaves repo null.
            var repo = DeviceRepository as CDCDeviceRepository;
            var gameVoice = repo.CDCGameVoice.Range;
            // Game and voice share the device's game range; the default is half the maximum, using
            // integer division, e.g. max 100 gives 50.
            AddEffectParameter(new BasicNonIndexedEffectParameter(deviceEndpoint, deviceRepository, typeof(uint), "GameLevelParameterId", deviceRepository.GetKey("GameLevelParameterId"), new EffectParameterRangeConfig<uint>(gameVoice.MinValue, gameVoice.MaxValue, gameVoice.StepValue, gameVoice.MaxValue /2)));
            AddEffectParameter(new BasicNonIndexedEffectParameter(deviceEndpoint, deviceRepository, typeof(uint), "VoiceLevelParameterId", deviceRepository.GetKey("VoiceLevelParameterId"), new EffectParameterRangeConfig<uint>(gameVoice.MinValue, gameVoice.MaxValue, gameVoice.StepValue, gameVoice.MaxValue /2)));
        }
    }
}
