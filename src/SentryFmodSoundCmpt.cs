/*
 * Drives a turret's five sounds: a rotation loop whose Speed parameter follows how fast the body
 * yaws, plus light-sweep, red-light, shell fold and laser events that are fired through the public
 * Play methods. OnInit adds one FmodAudioSource per event to the body transform. The rotate, light
 * and laserAttack sources are initialised with a second argument of true and the others without
 * it. OnUpdate measures the change in local Y angle every frame, OnEnable re-reads that angle, and
 * OnDestroy removes every source that was added.
 */
using System;
using UnityEngine;

namespace Z
{
    public class SentryFmodSoundCmpt : FmodSoundCmptBase  
    {
        [SerializeField]
        private Transform _bodyTrans;
        private FmodAudioSource _rotateAS;
        private FmodAudioSource _redAndBluelightAS;
        private FmodAudioSource _redLightOnAndOffAS;
        private FmodAudioSource _shellFlodAndUnfoldAS;
        private FmodAudioSource _laserAttackAS;

        /// <summary>
        /// Local yaw from the previous OnUpdate, in degrees.
        /// </summary>
        private float _bodyLastY;
        private float _angularSpeed;
        /// <summary>
        /// Last sense value sent to the light event; any value of zero or below is treated as "none
        /// yet".
        /// </summary>
        private float _preSense = -1;

        private float _senseMinChange = 0.01f;

        private void OnEnable()
        {
            // Re-reading the yaw on re-enable keeps the turning done while disabled from being
            // measured as one large jump on the next OnUpdate.
            if (isInit) _bodyLastY = _bodyTrans.localEulerAngles.y;
        }

        private void OnDestroy()
        {
            DestroyCmpt();
        }

        protected override void OnInit()
        {
            _rotateAS = _bodyTrans.gameObject.AddComponent<FmodAudioSource>();
            _rotateAS.Init(CydaLin.ScriptableAssetSingletonWithEditor<SoundEffectSettings>.instance.sentry.rotate, true);

            _redLightOnAndOffAS = _bodyTrans.gameObject.AddComponent<FmodAudioSource>();
            _redLightOnAndOffAS.Init(CydaLin.ScriptableAssetSingletonWithEditor<SoundEffectSettings>.instance.sentry.redLightOnAndOff, false);

            _redAndBluelightAS = _bodyTrans.gameObject.AddComponent<FmodAudioSource>();
            _redAndBluelightAS.Init(CydaLin.ScriptableAssetSingletonWithEditor<SoundEffectSettings>.instance.sentry.light, true);

            _shellFlodAndUnfoldAS = _bodyTrans.gameObject.AddComponent<FmodAudioSource>();
            _shellFlodAndUnfoldAS.Init(CydaLin.ScriptableAssetSingletonWithEditor<SoundEffectSettings>.instance.sentry.weaponFlodAndUnfold, false);
  
            _laserAttackAS = _bodyTrans.gameObject.AddComponent<FmodAudioSource>();
            _laserAttackAS.Init(CydaLin.ScriptableAssetSingletonWithEditor<SoundEffectSettings>.instance.sentry.laserAttack,true);

        }

        protected override void OnUpdate()
        {
            var bodyY = _bodyTrans.localEulerAngles.y;
            // DeltaAngle takes the short way round, so a move from 350 to 10 degrees counts as 20,
            // not 340. Dividing by deltaTime gives degrees per second, and dividing by 225 maps
            // 225 degrees per second or more to 1; for example, 2.25 degrees in 0.02 s gives 0.5.
            // A frame with no time passing (paused) gives 0.
            _angularSpeed = Time.deltaTime > 0 ? Mathf.Clamp01(Mathf.Abs(Mathf.DeltaAngle(bodyY, _bodyLastY) / Time.deltaTime / 225f)) : 0;
            _bodyLastY = bodyY;
            // Sends the parameter and play request every frame, including frames where the speed
            // is 0.
            _rotateAS.SetParameterAndPlay("Speed", _angularSpeed);
        }


        /// <summary>
        /// Unity's object truth test skips sources that were never created or are already
        /// destroyed.
        /// </summary>
        private void DestroyCmpt()
        {
            if (_rotateAS)
            {
                Destroy(_rotateAS);
            }
            if (_redAndBluelightAS)
            {
                Destroy(_redAndBluelightAS);
            }
            if (_redLightOnAndOffAS)
            {
                Destroy(_redLightOnAndOffAS);
            }
            if (_shellFlodAndUnfoldAS)
            {
                Destroy(_shellFlodAndUnfoldAS);
            }
            if (_laserAttackAS)
            {
                Destroy(_laserAttackAS);
            }
        }

        public void PlayWeaponFlodOrUnflodSound(bool unfold)
        {
            // 1 means unfold and 0 means fold.
            _shellFlodAndUnfoldAS.SetParameterAndPlay("Unfold\\Fold", unfold ?1:0);
        }

        /// <summary>
        /// Ramps the Sense parameter in 0.01 steps from the last value to the new one, sending
        /// every intermediate value before the final one. For example, going from 0.2 to 0.25 sends
        /// about 0.2, 0.21 … 0.24 and then 0.25; float accumulation can shift the last step
        /// slightly.
        /// </summary>
        public void PlayRedOrBlueSound(float sensePercentage)
        {
            // On the first call, or after a value of zero or below, the input is adopted as the
            // start value, so no ramp is made.
            if (_preSense <= 0)
                _preSense = sensePercentage;
            // Changes of 0.01 or less skip the ramp, and only the final value below is sent.
            if (Math.Abs(_preSense - sensePercentage) > _senseMinChange)
            {
                if (_preSense < sensePercentage)
                {
                    for (float i = _preSense; i < sensePercentage; i += _senseMinChange)
                    {
                        _redAndBluelightAS.SetParameterAndPlay("Sense", i);
                    }
                }
                else
                {
                    for (float i = _preSense; i > sensePercentage; i -= _senseMinChange)
                    {
                        _redAndBluelightAS.SetParameterAndPlay("Sense", i);
                    }
                }
            }         
            _preSense = sensePercentage;
            _redAndBluelightAS.SetParameterAndPlay("Sense", sensePercentage);
        }

        public void PlayRedOnOrOff(bool on)
        {
            _redLightOnAndOffAS.SetParameterAndPlay("ON\\OFF", on ? 1 : 0);
        }

        public void PlayLaserAttackOrEndAttack(bool attack)
        {
            if(attack)
            {
                // Stopping first makes an attack restart the event from its start; the Trans
                // parameter is 0 for an attack and 1 for its end.
                _laserAttackAS.Stop();
            }
            _laserAttackAS.SetParameterAndPlay("Trans",attack ? 0 : 1);
        }

    }
}
