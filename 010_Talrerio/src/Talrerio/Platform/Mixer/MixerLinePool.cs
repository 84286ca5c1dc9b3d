/*
 * Keeps one process-wide registry that maps an endpoint id to its mixer line, mic boost and mic
 * AGC objects, each held in its own dictionary. Callers register an object with an Add method and
 * later fetch it by the same id. Lookups return null for a null or empty id or for an id never
 * registered, so callers must check the result. Adding to an id already present does nothing, so
 * the first object registered for that id is kept.
 */
using System.Collections.Generic;

namespace Talrerio.Platform.Mixer
{
    public class MixerLinePool
    {
        private static MixerLinePool instance;

        public static MixerLinePool Instance
        {
            get
            {
                // Builds the instance on first read and returns that same object afterwards; the
                // private constructor stops other code from making more.
                return instance ?? (instance = new MixerLinePool());
            }
        }

        public IMixerLine GetMixerLine(string endpointId)
        {
            if (string.IsNullOrEmpty(endpointId))
            {
                return null;
            }

            if (this.endpointIdToMixerLineDict.ContainsKey(endpointId))
            {
                return this.endpointIdToMixerLineDict[endpointId];
            }

            return null;
        }

        public void AddMixerLine(string endpointId, IMixerLine mixerLine)
        {
            // The id is not checked here as the getters check it: a null id makes Dictionary.Add
            // throw ArgumentNullException, and an object stored under an empty id can never be
            // returned by GetMixerLine.
            if (!this.endpointIdToMixerLineDict.ContainsKey(endpointId))
            {
                this.endpointIdToMixerLineDict.Add(endpointId, mixerLine);
            }
        }

        public MicBoost GetMicBoost(string endpointId)
        {
            if (string.IsNullOrEmpty(endpointId))
            {
                return null;
            }

            if (this.endpointIdToMicBoostDict.ContainsKey(endpointId))
            {
                return this.endpointIdToMicBoostDict[endpointId];
            }

            return null;
        }

        public void AddMicBoost(string endpointId, MicBoost micBoost)
        {
            if (!this.endpointIdToMicBoostDict.ContainsKey(endpointId))
            {
                this.endpointIdToMicBoostDict.Add(endpointId, micBoost);
            }
        }

        public MicAGC GetMicAGC(string endpointId)
        {
            if (string.IsNullOrEmpty(endpointId))
            {
                return null;
            }

            if (this.endpointIdToMicAGCDict.ContainsKey(endpointId))
            {
                return this.endpointIdToMicAGCDict[endpointId];
            }

            return null;
        }

        public void AddMicAGC(string endpointId, MicAGC micAGC)
        {
            if (!this.endpointIdToMicAGCDict.ContainsKey(endpointId))
            {
                this.endpointIdToMicAGCDict.Add(endpointId, micAGC);
            }
        }

        /// <summary>
        /// The three maps are filled separately, so an id can have a mixer line but no boost or AGC
        /// entry.
        /// </summary>
        private Dictionary<string, IMixerLine> endpointIdToMixerLineDict = new Dictionary<string, IMixerLine>();
        private Dictionary<string, MicAGC> endpointIdToMicAGCDict = new Dictionary<string, MicAGC>();
        private Dictionary<string, MicBoost> endpointIdToMicBoostDict = new Dictionary<string, MicBoost>();

        private MixerLinePool()
        {
        }
    }
}
