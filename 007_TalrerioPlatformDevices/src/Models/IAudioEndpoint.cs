/*
 * Audio endpoint contract: set or test default status, either without a role or for a given Core
 * Audio ERole, and list, set and read AudioFormat values. SetAudioFormat returns an int.
 */
using System.Collections.Generic;
using Talrerio.Platform.CoreAudio.Enumerations;
using Features= Talrerio.Platform.Devices.Features;

namespace Talrerio.Platform.Devices.Models
{
    public interface IAudioEndpoint
    {

        void SetAsDefault();

        void SetAsDefault(ERole role);

        bool IsDefault();

        bool IsDefault(ERole role);

        List<Features.AudioFormat> GetSupportedAudioFormats();

        int SetAudioFormat(Features.AudioFormat audioFormat);

        Features.AudioFormat GetAudioFormat();
    }
}
