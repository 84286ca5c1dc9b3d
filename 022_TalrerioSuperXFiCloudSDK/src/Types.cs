/*
 * Translates the SDK's enum values into the strings and integers used for channel layouts,
 * sampling rates, EQ gain paths and OAuth access types. Each converter is a static switch that
 * writes into a local starting at a sentinel, null or 0. If the sentinel is still there after the
 * switch, the converter throws ArgumentException. A null nullable argument and an enum value with
 * no case therefore end in the same exception. The class holds only constants, so the converters
 * need no setup and share no state.
 */
using System;


namespace Talrerio.SuperXFi.CloudSDK
{
    public static class Types
    {
        private const string OAUTH_ACCESS_TYPE_FB = "facebook";
        private const string OAUTH_ACCESS_TYPE_GOOGLE = "google";
        private const string OAUTH_ACCESS_TYPE_TALRERIO = "talrerio";

        // channel strings
        private const string CHANNELS_RR2CH = "000002.0";
        /// <summary>
        /// Each channel code is eight characters long, and ConvertChannels returns these codes as
        /// they stand.
        /// </summary>
        private const string CHANNELS_RR5_2_1CH = "0005.1.2";
        private const string CHANNELS_RR7_1CH = "000007.1";
        private const string CHANNELS_RR7_1GCH = "00007.1g";
        private const string CHANNELS_PCG_2_0 = "PCG002.0";
        private const string CHANNELS_PCG_7_1 = "PCG007.1";
        private const string CHANNELS_MSC_7_1 = "MSC007.1";
        private const string CHANNELS_MSC_5_1_2 = "MSC5.1.2";
        private const string CHANNELS_MSC_2_0 = "MSC002.0";
        private const string CHANNELS_FPS_7_1 = "FPS007.1";
        private const string CHANNELS_FPS_5_1_2 = "FPS5.1.2";

        // sampling rate strings
        private const string SAMPLING_RATE_44 = "44k";
        /// <summary>
        /// Unified has a string form here but no integer form in ConvertSamplingRateToInt.
        /// </summary>
        private const string SAMPLING_RATE_48 = "48k";
        private const string SAMPLING_RATE_UNIFIED = "unified";

        // eq gain string paths
        private const string EQGAIN_PATH = "eqGain";
        /// <summary>
        /// Path fragments returned by ConvertEQGain, one for each EQGainType case it handles.
        /// </summary>
        private const string EQGAINEX_PATH = "eqGainEx";
        private const string HCP1_PATH = "hcp1";
        private const string HCP2_PATH = "hcp2";
        private const string HCP3_PATH = "hcp3";

        /// <summary>
        /// Returns the path fragment for an EQ gain type, e.g. EQGainType.HCP2 gives "hcp2"; a null
        /// argument or an unhandled value throws ArgumentException.
        /// </summary>
        public static string ConvertEQGain(EQGainType? eqGainType)
        {
            string eqGainPath = null;

            if (eqGainType != null)
            {
                switch (eqGainType)
                {
                    case EQGainType.EQGain:
                        eqGainPath = EQGAIN_PATH;
                        break;

                    case EQGainType.EQGainEx:
                        eqGainPath = EQGAINEX_PATH;
                        break;

                    case EQGainType.HCP1:
                        eqGainPath = HCP1_PATH;
                        break;

                    case EQGainType.HCP2:
                        eqGainPath = HCP2_PATH;
                        break;

                    case EQGainType.HCP3:
                        eqGainPath = HCP3_PATH;
                        break;
                }
            }

            // A null path covers both a null argument and a value with no case, so this one check
            // handles both.
            if (eqGainPath == null)
                throw new ArgumentException("Channels parameter invalid: " + eqGainType);

            return eqGainPath;
        }

        /// <summary>
        /// Maps each of the eleven handled Channel values to its code, e.g. Channel_MSC_5_1_2 gives
        /// "MSC5.1.2" and Channel_RR5_2_1Ch gives "0005.1.2"; anything else throws.
        /// </summary>
        public static string ConvertChannels(Channel? channel)
        {
            string ch = null;

            if (channel != null)
            {
                switch (channel)
                {
                    case Channel.Channel_RR2Ch:
                        ch = CHANNELS_RR2CH;
                        break;

                    case Channel.Channel_RR5_2_1Ch:
                        ch = CHANNELS_RR5_2_1CH;
                        break;

                    case Channel.Channel_RR7_1Ch:
                        ch = CHANNELS_RR7_1CH;
                        break;

                    case Channel.Channel_RR7_1GCh:
                        ch = CHANNELS_RR7_1GCH;
                        break;

                    case Channel.Channel_PCG_7_1:
                        ch = CHANNELS_PCG_7_1;
                        break;

                    case Channel.Channel_PCG_2_0:
                        ch = CHANNELS_PCG_2_0;
                        break;

                    case Channel.Channel_FPS_5_1_2:
                        ch = CHANNELS_FPS_5_1_2;
                        break;

                    case Channel.Channel_FPS_7_1:
                        ch = CHANNELS_FPS_7_1;
                        break;

                    case Channel.Channel_MSC_2_0:
                        ch = CHANNELS_MSC_2_0;
                        break;

                    case Channel.Channel_MSC_5_1_2:
                        ch = CHANNELS_MSC_5_1_2;
                        break;

                    case Channel.Channel_MSC_7_1:
                        ch = CHANNELS_MSC_7_1;
                        break;

                }
            }

            if (ch == null)
                throw new ArgumentException("Channels parameter invalid: " + channel);

            return ch;
        }


        /// <summary>
        /// Reduces a layout to the leading number of its name and drops the parts after the dot.
        /// The 2.0 layouts give 2, the 5.1.2 layouts give 5, and the 7.1 layouts, including
        /// Channel_RR7_1GCh, give 7. For example, Channel_FPS_5_1_2 gives 5. The same eleven values
        /// are handled as in ConvertChannels.
        /// </summary>
        public static int ConvertChannelsToInt(Channel? channel)
        {
            int ch = 0;

            if (channel != null)
            {
                switch (channel)
                {
                    case Channel.Channel_RR2Ch:
                    case Channel.Channel_PCG_2_0:
                    case Channel.Channel_MSC_2_0:
                        ch = 2;
                        break;

                    case Channel.Channel_RR5_2_1Ch:
                    case Channel.Channel_MSC_5_1_2:
                    case Channel.Channel_FPS_5_1_2:
                        ch = 5;
                        break;

                    case Channel.Channel_RR7_1Ch:
                    case Channel.Channel_RR7_1GCh:
                    case Channel.Channel_PCG_7_1:
                    case Channel.Channel_MSC_7_1:
                    case Channel.Channel_FPS_7_1:
                        ch = 7;
                        break;
                }
            }

            // No handled case yields 0, so 0 doubles as the not-matched marker.
            if (ch == 0)
                throw new ArgumentException("Channels parameter invalid: " + channel);

            return ch;
        }

        /// <summary>
        /// Returns the string form of the rate: "44k", "48k" or "unified".
        /// </summary>
        public static string ConvertSamplingRate(SamplingRate? samplingRate)
        {
            string sr = null;

            if (samplingRate != null)
            {
                switch (samplingRate)
                {
                    case SamplingRate.SamplingRate44k:
                        sr = SAMPLING_RATE_44;
                        break;

                    case SamplingRate.SamplingRate48k:
                        sr = SAMPLING_RATE_48;
                        break;

                    case SamplingRate.Unified:
                        sr = SAMPLING_RATE_UNIFIED;
                        break;
                }
            }

            if (sr == null)
                throw new ArgumentException("Channels parameter invalid: " + samplingRate);

            return sr;
        }

        /// <summary>
        /// Returns the rate in hertz for the two fixed rates: SamplingRate44k gives 44100 and
        /// SamplingRate48k gives 48000. SamplingRate.Unified has no case here, so sr stays 0 and
        /// the method throws. Callers that need a number must pass a concrete rate.
        /// </summary>
        public static int ConvertSamplingRateToInt(SamplingRate? samplingRate)
        {
            int sr = 0;

            if (samplingRate != null)
            {
                switch (samplingRate)
                {
                    case SamplingRate.SamplingRate44k:
                        sr = 44100;
                        break;

                    case SamplingRate.SamplingRate48k:
                        sr = 48000;
                        break;
                }
            }

            if (sr == 0)
                throw new ArgumentException("Channels parameter invalid: " + samplingRate);

            return sr;
        }

        /// <summary>
        /// Access is not nullable, so the only failure is a value outside Facebook, Google and
        /// Talrerio, such as an integer cast to the enum.
        /// </summary>
        public static string ConvertAccess(Access access)
        {
            string auth = null;

            switch (access)
            {
                case Access.Facebook:
                    auth = OAUTH_ACCESS_TYPE_FB;
                    break;
                case Access.Google:
                    auth = OAUTH_ACCESS_TYPE_GOOGLE;
                    break;
                case Access.Talrerio:
                    auth = OAUTH_ACCESS_TYPE_TALRERIO;
                    break;
            }

            if (auth == null)
                throw new ArgumentException("OAuth access type could not be determined");

            return auth;
        }
    }
}
