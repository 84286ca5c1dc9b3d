/*
 * Answers whether a named feature is available by running a per-feature predicate against an
 * IApoInfoWrapper, which reports the effect nodes the endpoint's audio processing object supports.
 * The static constructor builds the id-to-predicate table once, and every instance shares it. Each
 * instance holds only the wrapper that the predicates query. IsSupported looks up the id and runs
 * its predicate with that wrapper. A result is either a combination of single-node queries or a
 * constant true.
 */
using System;
using System.Collections.Generic;
using EfxNodeInfo;

namespace Talrerio.Platform.Devices.Features.Apo
{
	public class ApoFeatureChecker:IFeatureChecker
	{

		/// <summary>
		/// Keys use the default Dictionary comparer, so feature ids must match exactly, including
		/// case. Most entries accept a node through any of its plain, scout or REALITY3D variants
		/// by joining the checks with ||, which stops at the first supported one.
		/// </summary>
		private static readonly Dictionary<string, Func<IApoInfoWrapper, bool>> ApoFeatureCheckerDict;

		static ApoFeatureChecker()
		{
			ApoFeatureCheckerDict = new Dictionary<string, Func<IApoInfoWrapper, bool>>();

			ApoFeatureCheckerDict["AECFeatureId"] = (wrapper) =>
			{
				return wrapper.IsSupported(AUDIO_ARCH_NODE.EFXNODE_THX_AEC);
			};

			ApoFeatureCheckerDict["AudioPositionFeatureId"] = (wrapper) =>
			{
				return wrapper.IsSupported(AUDIO_ARCH_NODE.EFXNODE_AUDIO_POSITION);
			};

			ApoFeatureCheckerDict["CalibrationFeatureId"] = (wrapper) =>
			{
				return wrapper.IsSupported(AUDIO_ARCH_NODE.EFXNODE_THX_SPEAKER_CALIBRATOR);
			};

			ApoFeatureCheckerDict["CMSSSurroundFeatureId"] = (wrapper) =>
			{
				// Any one of the three CMSS3D variants is enough. The same three-way test is
				// reused for DialogAdvantage and SVM, and as one half of Immersion.
				return wrapper.IsSupported(AUDIO_ARCH_NODE.EFXNODE_THX_CMSS3D) ||
				wrapper.IsSupported(AUDIO_ARCH_NODE.EFXNODE_THX_SCOUT_CMSS3D) ||
				wrapper.IsSupported(AUDIO_ARCH_NODE.EFXNODE_THX_REALITY3D_SCOUT_CMSS3D);
			};

			ApoFeatureCheckerDict["CrystalizerFeatureId"] = (wrapper) =>
			{
				return wrapper.IsSupported(AUDIO_ARCH_NODE.EFXNODE_THX_CRYSTALIZER) ||
				wrapper.IsSupported(AUDIO_ARCH_NODE.EFXNODE_THX_REALITY3D_CRYSTALIZER);
			};

			ApoFeatureCheckerDict["DialogAdvantageFeatureId"] = (wrapper) =>
			{
				return wrapper.IsSupported(AUDIO_ARCH_NODE.EFXNODE_THX_CMSS3D) ||
				wrapper.IsSupported(AUDIO_ARCH_NODE.EFXNODE_THX_SCOUT_CMSS3D) ||
				wrapper.IsSupported(AUDIO_ARCH_NODE.EFXNODE_THX_REALITY3D_SCOUT_CMSS3D);
			};

			ApoFeatureCheckerDict["Eax3FeatureId"] = (wrapper) =>
			{
				// This is the reverb test over its three variants, shared word for word with
				// EAXEnvironment and with Immersion.
				return wrapper.IsSupported(AUDIO_ARCH_NODE.EFXNODE_REVERB) ||
				wrapper.IsSupported(AUDIO_ARCH_NODE.EFXNODE_THX_SCOUT_REVERB) ||
				wrapper.IsSupported(AUDIO_ARCH_NODE.EFXNODE_THX_REALITY3D_SCOUT_REVERB);
			};

			ApoFeatureCheckerDict["EAXEnvironmentFeatureId"] = (wrapper) =>
			{
				return wrapper.IsSupported(AUDIO_ARCH_NODE.EFXNODE_REVERB) ||
				wrapper.IsSupported(AUDIO_ARCH_NODE.EFXNODE_THX_SCOUT_REVERB) ||
				wrapper.IsSupported(AUDIO_ARCH_NODE.EFXNODE_THX_REALITY3D_SCOUT_REVERB);
			};

			ApoFeatureCheckerDict["GraphicEqFeatureId"] = (wrapper) =>
			{
				return wrapper.IsSupported(AUDIO_ARCH_NODE.EFXNODE_THX_GRAPHICEQ) ||
				wrapper.IsSupported(AUDIO_ARCH_NODE.EFXNODE_THX_SCOUT_GRAPHICEQ) ||
				wrapper.IsSupported(AUDIO_ARCH_NODE.EFXNODE_THX_REALITY3D_SCOUT_GRAPHICEQ);
			};

			ApoFeatureCheckerDict["ImmersionFeatureId"] = (wrapper) =>
			{
				// Immersion needs both families. A chain that reports SCOUT_CMSS3D but none of the
				// three reverb nodes returns false.
				bool isCmssSupported = wrapper.IsSupported(AUDIO_ARCH_NODE.EFXNODE_THX_CMSS3D) ||
				wrapper.IsSupported(AUDIO_ARCH_NODE.EFXNODE_THX_SCOUT_CMSS3D) ||
				wrapper.IsSupported(AUDIO_ARCH_NODE.EFXNODE_THX_REALITY3D_SCOUT_CMSS3D);
				bool isReverbSupported = wrapper.IsSupported(AUDIO_ARCH_NODE.EFXNODE_REVERB) ||
				wrapper.IsSupported(AUDIO_ARCH_NODE.EFXNODE_THX_SCOUT_REVERB) ||
				wrapper.IsSupported(AUDIO_ARCH_NODE.EFXNODE_THX_REALITY3D_SCOUT_REVERB);

				return isCmssSupported && isReverbSupported;
			};

			ApoFeatureCheckerDict["MasterOnOffFeatureId"] = (wrapper) =>
			{
				// Constant entries never call the wrapper, so they report true even when the
				// wrapper cannot query its APO.
				return true;
			};

			ApoFeatureCheckerDict["MicEqFeatureId"] = (wrapper) =>
			{
				// MicEq accepts only the plain GRAPHICEQ node, unlike GraphicEq, which also
				// accepts the scout variants.
				return wrapper.IsSupported(AUDIO_ARCH_NODE.EFXNODE_THX_GRAPHICEQ);
			};

			ApoFeatureCheckerDict["MicSVMFeatureId"] = (wrapper) =>
			{
				return wrapper.IsSupported(AUDIO_ARCH_NODE.EFXNODE_THX_SVM);
			};

			ApoFeatureCheckerDict["NoiseReductionFeatureId"] = (wrapper) =>
			{
				return wrapper.IsSupported(AUDIO_ARCH_NODE.EFXNODE_THX_NOISEREDUCTION);
			};

			ApoFeatureCheckerDict["Reality3DFeatureId"] = (wrapper) =>
			{
				// All five REALITY3D nodes are required. The && chain stops at the first missing
				// node and returns false.
				return wrapper.IsSupported(AUDIO_ARCH_NODE.EFXNODE_THX_REALITY3D_SCOUT_CMSS3D)
					&& wrapper.IsSupported(AUDIO_ARCH_NODE.EFXNODE_THX_REALITY3D_CRYSTALIZER)
					&& wrapper.IsSupported(AUDIO_ARCH_NODE.EFXNODE_THX_REALITY3D_BASSMGMT)
					&& wrapper.IsSupported(AUDIO_ARCH_NODE.EFXNODE_THX_REALITY3D_SCOUT_GRAPHICEQ)
					&& wrapper.IsSupported(AUDIO_ARCH_NODE.EFXNODE_THX_REALITY3D_SCOUT_REVERB);
			};

			ApoFeatureCheckerDict["ScoutFeatureId"] = (wrapper) =>
			{
				// Both a scout CMSS3D variant and a scout GRAPHICEQ variant are needed. The plain
				// CMSS3D and GRAPHICEQ nodes do not count here.
				return (wrapper.IsSupported(AUDIO_ARCH_NODE.EFXNODE_THX_SCOUT_CMSS3D) || wrapper.IsSupported(AUDIO_ARCH_NODE.EFXNODE_THX_REALITY3D_SCOUT_CMSS3D))
					&& (wrapper.IsSupported(AUDIO_ARCH_NODE.EFXNODE_THX_SCOUT_GRAPHICEQ) || wrapper.IsSupported(AUDIO_ARCH_NODE.EFXNODE_THX_REALITY3D_SCOUT_GRAPHICEQ));
			};

			ApoFeatureCheckerDict["SVMFeatureId"] = (wrapper) =>
			{
				return wrapper.IsSupported(AUDIO_ARCH_NODE.EFXNODE_THX_CMSS3D) ||
				wrapper.IsSupported(AUDIO_ARCH_NODE.EFXNODE_THX_SCOUT_CMSS3D) ||
				wrapper.IsSupported(AUDIO_ARCH_NODE.EFXNODE_THX_REALITY3D_SCOUT_CMSS3D);
			};

			ApoFeatureCheckerDict["SpeakerConfigFeatureId"] = (wrapper) =>
			{
				return true;
			};

			ApoFeatureCheckerDict["SpeakerEqFeatureId"] = (wrapper) =>
			{
				return wrapper.IsSupported(AUDIO_ARCH_NODE.EFXNODE_THX_SPEAKEREQ);
			};

			ApoFeatureCheckerDict["VoiceFxFeatureId"] = (wrapper) =>
			{
				return wrapper.IsSupported(AUDIO_ARCH_NODE.EFXNODE_PITCHSHIFT);
			};

			ApoFeatureCheckerDict["XBassXFi23FeatureId"] = (wrapper) =>
			{
				return wrapper.IsSupported(AUDIO_ARCH_NODE.EFXNODE_THX_BASSMGMT) ||
				wrapper.IsSupported(AUDIO_ARCH_NODE.EFXNODE_THX_REALITY3D_BASSMGMT);
			};

			ApoFeatureCheckerDict["BassRedirectionFeatureId"] = (wrapper) =>
			{
				return true;
			};

			ApoFeatureCheckerDict["AudioEnhancementFeatureId"] = (wrapper) =>
			{
				return true;
			};

		}
		/// <summary>
		/// Every non-constant predicate queries this wrapper. If it is null, those predicates throw
		/// NullReferenceException, while the constant entries still return true.
		/// </summary>
		public IApoInfoWrapper ApoInfoWrapper { get; set; }

		public ApoFeatureChecker(IApoInfoWrapper apoInfoWrapper)
		{
			this.ApoInfoWrapper = apoInfoWrapper;
		}

		/// <summary>
		/// An unknown id returns false instead of throwing. The endpoint argument is ignored, so
		/// the answer depends only on the feature id and the wrapper.
		/// </summary>
		public bool IsSupported(string featureId, Models.DeviceEndpoint ep = null)
		{
			if (!ApoFeatureCheckerDict.ContainsKey(featureId))
			{
				return false;
			}

			return ApoFeatureCheckerDict[featureId](this.ApoInfoWrapper);
		}
	}
}
