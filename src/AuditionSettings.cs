/*
 * Serializable audio tuning: one explosion volume and three curves read by
 * AnimationCurve.Evaluate.
 */
using UnityEngine;
using CydaLin;
using CydaLin.Audition;
namespace Z
{
    [System.Serializable]
    public struct AuditionSettings
    {
        public float cubyOrSentryExplosionVolume;
        public AnimationCurve collisionVolumeCurve;
        public AnimationCurve girlMoveSoundCurve;
        public AnimationCurve girlFallSoundCurve;
    }
}
