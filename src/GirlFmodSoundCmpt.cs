/*
 * Gives the character footstep and landing sounds by listening to two events on Girl.instance,
 * each of which passes a velocity vector. OnInit adds two FmodAudioSource components to the foot
 * transform and subscribes both handlers. Each handler maps speed through an AnimationCurve from
 * CommonSettings.audition. It plays only when the curve value is strictly above the matching
 * minimum from SoundEffectSettings.girl, and that curve value also becomes the event parameter.
 */
using UnityEngine;

namespace Z
{
    public class GirlFmodSoundCmpt : FmodSoundCmptBase
    {
        [SerializeField]
        private Transform _footTrans;

        private FmodAudioSource _footLandSource;
        private FmodAudioSource _onLandSource;

        protected override void OnInit()
        {
            _footLandSource = _footTrans.gameObject.AddComponent<FmodAudioSource>();
            _footLandSource.Init(CydaLin.ScriptableAssetSingletonWithEditor<SoundEffectSettings>.instance.girl.footstep, false);

            _onLandSource = _footTrans.gameObject.AddComponent<FmodAudioSource>();
            _onLandSource.Init(CydaLin.ScriptableAssetSingletonWithEditor<SoundEffectSettings>.instance.girl.onLand, false);

            Girl.instance.onFootLand += PlayFootLandAudioSource;
            Girl.instance.onLand += PlayOnLandAudioSource;
        }

        protected override void OnUpdate() { }
        private void PlayFootLandAudioSource(Vector3 speed)
        {
            // The full velocity magnitude goes into the curve, so vertical and horizontal motion
            // both count toward the walk-or-run value.
            var v = CydaLin.ScriptableAssetSingletonWithEditor<CommonSettings>.instance.audition.girlMoveSoundCurve.Evaluate(speed.magnitude);
            if (v > CydaLin.ScriptableAssetSingletonWithEditor<SoundEffectSettings>.instance.girl.footsetpMinLimit)
            {
                _footLandSource.SetParameterAndPlay("walk\\run", v);
            }
        }

        private void PlayOnLandAudioSource(Vector3 relativeSpeed)
        {
            // Only the velocity component along the global up axis is kept. With up along Y, a
            // landing velocity of (3, -4, 0) feeds 4 into the curve, so sideways motion does not
            // make a landing louder.
            var v = CydaLin.ScriptableAssetSingletonWithEditor<CommonSettings>.instance.audition.girlFallSoundCurve.Evaluate(Vector3.Project(relativeSpeed, CydaLin.AxisUtility.ToVector(Gravity.globalUpAxis)).magnitude);
            if (v > CydaLin.ScriptableAssetSingletonWithEditor<SoundEffectSettings>.instance.girl.onLandMinLimit)
            {
                _onLandSource.SetParameterAndPlay("volume", v);
            }
        }
    }
}
