/*
 * Drives random idle animations on animator layer 1 as a small state machine: _update holds the
 * current step and OnUpdate runs it. StartRandomIdle waits startDelay, then alternates a looping
 * default stand idle with randomly chosen idle states, each played normal or mirrored. Change
 * picks the next idle and decides whether it chains straight into another one or goes back to the
 * default idle. EndRandomIdle stops the cycle and fades layer 1 to the DoNothing state. Layer 1
 * state names are the config prefix, then a state name, then a Normal or Mirror suffix.
 */
namespace Z
{
    using System;
    using UnityEngine;
    using CydaLin;

    public class GirlIdleAnimController
    {
        private int _currentIdleIndex;
        private float _duringTime;
        private float _idleFirstDuration;
        private float _idleSecondDuration;
        private float _defaultIdleCycle;
        private float _lastStartTime;
        /// <summary>
        /// Full layer-1 state name last faded to; for example, prefix P, name N and a mirrored pick
        /// give PNMirror.
        /// </summary>
        private string _currentIdleStateName;

        private GirlIdleAnimConfig _config;
        private Animator _animator;
        /// <summary>
        /// Current step of the cycle; null means idle cycling is off.
        /// </summary>
        private Action _update;

        private const string sDoNothing = "DoNothing";
        private const string sNormal = "Normal";
        private const string sMirror = "Mirror";

        public GirlIdleAnimController(Animator animator, GirlIdleAnimConfig config)
        {
            this._animator = animator;
            this._config = config;
        }

        public void StartRandomIdle()
        {
            this._lastStartTime = Time.time;
            this._update = Delay;
        }

        public void EndRandomIdle()
        {
            this._update = null;
            this._animator.SetBool(AnimatorMirror.hIdleEnd, true);
            // Skips the fade when layer 1 is already in DoNothing, so repeated calls do not
            // restart it.
            if (!this._animator.GetCurrentAnimatorStateInfo(AnimatorMirror.upBodyLayer).IsName(this._config.idleStateNamePrefix + sDoNothing))
            {
                this._animator.CrossFadeInFixedTime(this._config.idleStateNamePrefix + sDoNothing, 0.1f);
            }
        }

        public void OnUpdate(float deltaTime)
        {
            if (this._update != null) this._update();
        }

        private void Change()
        {
            if (this._config.idleStates.Length > 0)
            {
                int newIndex = this._currentIdleIndex;
                do
                {
                    // With more than one idle state, this rolls again until the index differs from
                    // the current one, so no idle plays twice in a row. With a single state, that
                    // state is reused.
                    newIndex = Mathf.FloorToInt(Kit.random.Range(0, this._config.idleStates.Length));
                } while (newIndex == this._currentIdleIndex && this._config.idleStates.Length > 1);

                if (this._config.idleStates[newIndex].canMirror)
                {
                    this._currentIdleStateName = this._config.idleStateNamePrefix + this._config.idleStates[newIndex].name + (Kit.random.Range01() > 0.5 ? sNormal : sMirror);
                }
                else
                {
                    this._currentIdleStateName = this._config.idleStateNamePrefix + this._config.idleStates[newIndex].name + sNormal;
                }

                // Fades over a normalized duration of 1 minus the outgoing state's
                // _directCrossNormalizeTime, read before _currentIdleIndex moves to the new state;
                // for example, 0.7 gives a 0.3 crossfade.
                this._animator.CrossFade(this._currentIdleStateName, 1f - this._config.idleStates[this._currentIdleIndex]._directCrossNormalizeTime, AnimatorMirror.upBodyLayer);
                this._currentIdleIndex = newIndex;
                this._animator.SetBool(AnimatorMirror.hIdleEnd, false);

                float probability = (float)Kit.random.Range01();
                // With probability directProbability the new idle chains straight into another
                // random idle; otherwise the default stand idle follows it.
                if (probability < this._config.directProbability)
                {
                    this._update = OtherIdleUpdate;
                }
                else
                {
                    this._update = WaitOtherIdleEnd;
                }

                this._duringTime = 0;
            }
        }

        private void Delay()
        {
            if (Time.time - this._lastStartTime > this._config.startDelay && this._config.idleStates.Length > 0)
            {
                this._update = WaitOtherIdleEnd;
            }
        }

        private void WaitOtherIdleEnd()
        {
            if (!this._animator.IsInTransition(AnimatorMirror.upBodyLayer))
            {
                // Waits until layer 1 is settled and its state has played past the current idle's
                // cross time. It then rolls new durations and a loop count for the default idle.
                // When the count is 0 or less, nothing changes and the roll repeats on later
                // frames.
                if (this._animator.GetCurrentAnimatorStateInfo(AnimatorMirror.upBodyLayer).normalizedTime > this._config.idleStates[this._currentIdleIndex]._directCrossNormalizeTime)
                {
                    this._idleFirstDuration = Kit.random.Range(this._config.firstIdleMinDuration, this._config.firstIdleMaxDuration);
                    this._idleSecondDuration = Kit.random.Range(this._config.secondIdleMinDuration, this._config.secondIdleMaxDuration);
                    this._defaultIdleCycle = Kit.random.Range(this._config.defaultIdleMinCycle, this._config.defaultIdleMaxCycle + 1);
                    this._duringTime = 0;

                    if (this._defaultIdleCycle > 0)
                    {
                        this._animator.CrossFade(this._config.idleStateNamePrefix + "StandIdleDefault" + (Kit.random.Range01() >= 0.5 ? sNormal : sMirror), 1f - this._config.idleStates[this._currentIdleIndex]._directCrossNormalizeTime, AnimatorMirror.upBodyLayer);
                        this._animator.ResetTrigger(AnimatorMirror.hDefaultIdleEnd);
                        this._animator.SetBool(AnimatorMirror.hIdleEnd, false);
                        this._update = DefaultIdleUpdate;
                    }
                }
            }
        }

        private void NormalIdleUpdate()
        {
            this._duringTime += Time.deltaTime;
            if (this._duringTime > this._idleFirstDuration)
            {
                if (this._defaultIdleCycle > 0)
                {
                    this._animator.CrossFadeInFixedTime(this._config.idleStateNamePrefix + "StandIdleDefault" + (Kit.random.Range01() >= 0.5 ? sNormal : sMirror), 0.2f, AnimatorMirror.upBodyLayer);
                    this._animator.SetBool("IdleEnd", false);
                    this._update = DefaultIdleUpdate;
                }
                else
                {
                    this._duringTime = 0;
                    this._update = NormalIdleSecondUpdate;
                }
            }
        }

        private void NormalIdleSecondUpdate()
        {
            this._duringTime += Time.deltaTime;
            if (this._duringTime > this._idleSecondDuration)
            {
                this.Change();
            }
        }

        private void DefaultIdleUpdate()
        {
            if (!this._animator.IsInTransition(AnimatorMirror.upBodyLayer))
            {
                // normalizedTime counts completed loops, so with 3 cycles and an offset of 0.1 the
                // default idle ends at 2.9 and a new random idle is chosen.
                if (this._animator.GetCurrentAnimatorStateInfo(AnimatorMirror.upBodyLayer).normalizedTime > this._defaultIdleCycle - this._config.defaultExitTimeOffset)
                {
                    this._animator.SetTrigger("DefaultIdleEnd");
                    this.Change();
                    this._duringTime = 0;
                }
            }

            // Forward movement above 0.2 ends the idle, fades layer 1 to DoNothing and stops the
            // cycle.
            if (this._animator.GetFloat("Forward") > 0.2f)
            {
                this._animator.SetBool("IdleEnd", true);
                this._animator.CrossFadeInFixedTime(this._config.idleStateNamePrefix + sDoNothing, 0.2f, AnimatorMirror.upBodyLayer);
                this._update = null;
            }

        }

        private void OtherIdleUpdate()
        {
            if (!this._animator.IsInTransition(AnimatorMirror.upBodyLayer))
            {
                // Chains into the next random idle as soon as this one reaches its cross time.
                if (this._animator.GetCurrentAnimatorStateInfo(AnimatorMirror.upBodyLayer).normalizedTime >= this._config.idleStates[this._currentIdleIndex]._directCrossNormalizeTime)
                {
                    this.Change();
                }
            }
        }
    }
}
