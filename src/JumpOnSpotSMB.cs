/*
 * Animator state hook that runs a jump in three phases, held in a delegate: waiting for take-off,
 * in the air, and landed. At the take-off normalized time, it calls JumpOnSpotStart and reads the
 * jump time from the mirror. While airborne, it sets "JumpMulti" so the rise reaches the highest
 * point, and the fall reaches landing, each in half that time.
 */
using UnityEngine;

namespace Z
{
    public class JumpOnSpotSMB : CustomSMB
    {
        delegate void StateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex);

        #region Variables

        [Range(0, 1)]
        [SerializeField]
        float _takeOffNormalizedTime = 0.2f;

        [Range(0, 1)]
        [SerializeField]
        float _highestPointNormalizedTime = 0.433f;

        [Range(0, 1)]
        [SerializeField]
        float _landNormalizedTime = 0.642f;


        float _takeOffSpendTime;

        float _jumpSpendTime;


        [SerializeField]
        float _animationClipTime;

        StateUpdate _update;

        #endregion


        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // Each entry restarts in the pre-take-off phase.
            _update = BeforeTakeOffUpdate;
            _takeOffSpendTime = 0;
            // Clip duration in seconds at the state's speed; this overwrites any value set in the
            // inspector.
            _animationClipTime = stateInfo.length / stateInfo.speed;
        }

        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            _update(animator, stateInfo, layerIndex);
        }

        void BeforeTakeOffUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // Real time spent before take-off, subtracted later from the time left to the highest
            // point.
            _takeOffSpendTime += Time.deltaTime;
            if (stateInfo.normalizedTime >= _takeOffNormalizedTime)
            {
                _update = InAirUpdate;
                _animatorController.JumpOnSpotStart();
                _jumpSpendTime = _animatorController.jumpSpendTime;
            }
        }

        void InAirUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            float willTakeTime = 0;
            if (stateInfo.normalizedTime <= _highestPointNormalizedTime)
            {
                // Rise time is the clip time to the highest point minus time already spent. A 2 s
                // clip with peak 0.433 gives 0.866 s; less 0.4 s spent leaves 0.466 s.
                willTakeTime = _animationClipTime * _highestPointNormalizedTime - _takeOffSpendTime;
            }
            else
            {
                willTakeTime = _animationClipTime * (_landNormalizedTime - _highestPointNormalizedTime);
            }

            // Each half of the jump takes half the jump time. With 0.466 s of rise, jump time 1 s
            // and speed 1, the multiplier is 0.932. Without a jump time the clip plays at 1.
            float multi = 1;
            if (_jumpSpendTime > 0)
                multi = (willTakeTime / (_jumpSpendTime * 0.5f)) / stateInfo.speed;
            animator.SetFloat("JumpMulti", multi);

            //air end
            if (stateInfo.normalizedTime > _landNormalizedTime)
            {
                _update = AfterLandUpdate;
                // After landing, playback returns to normal speed.
                animator.SetFloat("JumpMulti", 1);
            }
        }

        void AfterLandUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {

        }
    }
}
