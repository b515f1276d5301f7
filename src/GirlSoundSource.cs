/*
 * Sets a volume from speed curves in the shared settings and emits a sound through the base
 * SoundSource: once per landing, and for footsteps at most once per _moveSoundMakeCD seconds.
 */
namespace Z
{
    using UnityEngine;
    using CydaLin;

    [RequireComponent(typeof(Rigidbody))]
    public class GirlSoundSource : CydaLin.Audition.SoundSource
    {
        private Rigidbody _rigidbody;


        [SerializeField]
        private float _moveSoundMakeCD = 0.2f;
        private float _lastSoundMakeTime;


        private void Awake()
        {
            this._rigidbody = GetComponent<Rigidbody>();

            // Girl.instance must already exist when this Awake runs.
            Girl.instance.onLand += FallLand;
        }

        private void FootLand()
        {
            if (Time.time - this._lastSoundMakeTime >= this._moveSoundMakeCD)
            {
                this._volume = ScriptableAssetSingletonWithEditor<CommonSettings>.instance.audition.girlMoveSoundCurve.Evaluate(this._rigidbody.velocity.magnitude);
                this.MakeASound();
                this._lastSoundMakeTime = Time.time;
            }
        }

        private void FallLand(Vector3 relative)
        {
            // Only the part of the landing vector along the gravity up axis sets the volume, so
            // sideways speed does not make landings louder.
            this._volume = ScriptableAssetSingletonWithEditor<CommonSettings>.instance.audition.girlFallSoundCurve.Evaluate(Vector3.Project(relative, Gravity.globalUpAxis.ToVector()).magnitude);

            this.MakeASound();
        }
    }
}
