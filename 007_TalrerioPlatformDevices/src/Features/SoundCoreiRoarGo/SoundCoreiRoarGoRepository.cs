using System.Collections.Generic;
using Talrerio.Platform.Devices.Features.SoundCore;
using VellaZa;

namespace Talrerio.Platform.Devices.Features.SoundCoreiRoarGo
{
    /// <summary>
    /// Repository of the iRoarGo speaker; it uses the SoundCore keys as they are.
    /// </summary>
    public class SoundCoreiRoarGoRepository : SoundCoreRepository
    {
        public SoundCoreiRoarGoRepository(ISoundCore soundCore, _etContext currentContext, IFeatureChecker featureChecker)
            : base(soundCore, currentContext, featureChecker)
        {
        }
    }

    /// <summary>
    /// Feature checks of the iRoarGo speaker: those of any SoundCore device.
    /// </summary>
    public class SoundCoreiRoarGoFeatureChecker : SoundCoreFeatureChecker
    {
        public SoundCoreiRoarGoFeatureChecker(List<_etFeature> supportedSndCoreFeatures) : base(supportedSndCoreFeatures)
        {
        }
    }
}
