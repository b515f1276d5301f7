/*
 * Asset listing the heroine's idle animation states and the random ranges and delays used to pick
 * among them, made from the Create menu under Girl/IdleAnimConfig.
 */
using UnityEngine;

namespace Z {
    [CreateAssetMenu(fileName = "GirlIdleAnimConfig", menuName = "Girl/IdleAnimConfig")]
    public class GirlIdleAnimConfig : ScriptableObject {
        /// <summary>
        /// Serializable so the array of these shows and saves in the inspector; each entry names a
        /// state, says whether it may be mirrored and gives a normalized crossfade time.
        /// </summary>
        [System.Serializable]
        public struct stateDesc {
            public string name;
            public bool canMirror;
            [Range(0, 1)]
            public float _directCrossNormalizeTime;
        }
        public string idleStateNamePrefix;
        public stateDesc[] idleStates;

        public float startDelay = 3.0f;
        public float firstIdleMinDuration = 1.0f;
        public float firstIdleMaxDuration = 3.0f;
        public float secondIdleMinDuration = 1.0f;
        public float secondIdleMaxDuration = 3.0f;
        /// <summary>
        /// Integer cycle counts, separate from the float durations above.
        /// </summary>
        public int defaultIdleMinCycle = 1;
        public int defaultIdleMaxCycle = 2;
        [Range(0, 1)]
        public float defaultExitTimeOffset = 0.035f;
        public float directProbability = 0.5f;

    }
}
