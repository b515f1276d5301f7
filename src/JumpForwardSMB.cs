/*
 * Animator state hook that times a forward jump. Before take-off, it looks for the
 * "JumpForwardStart" event in the playing clips. When the state's normalized time reaches that
 * event, it records the clip time already played and calls JumpOnSpotStart on the mirror. After
 * take-off, it sets the jump speed parameter so the rest of the clip fills the jump time the
 * mirror reports.
 */
using UnityEngine;

namespace Z
{
    public class JumpForwardSMB : CustomSMB
    {
        private float _animationTimeSub;

        private const string jumpStartEventFuncName = "JumpForwardStart";

        private bool _isTakeOff = true;


        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // Take-off is re-armed on each entry.
            _isTakeOff = true;
        }

        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // Stays 1 when neither phase runs, such as during a transition.
            float jumpMulti = 1f;
            AnimatorClipInfo[] animatorClipInfos = animator.GetCurrentAnimatorClipInfo(layerIndex);

            //プロセス１
            //まだジャンプ開始を呼び出してない場合
            //UnityEdgerからジャンプアクションの時間を検査して、ジャンプを開始する場合
            if (!animator.IsInTransition(layerIndex) && _isTakeOff)
            {
                var normailizedSpendTime = 0f;
                for (var i = 0; i < animatorClipInfos.Length; i++)
                {
                    var events = animatorClipInfos[i].clip.events;
                    for (int j = 0; j < events.Length; j++)
                    {
                        if (events[j].functionName == jumpStartEventFuncName)
                        {
                            // The event time is turned into normalized time and weighted by the
                            // clip's blend weight. An event at 0.3 s in a 1.2 s clip with weight 1
                            // gives 0.25. Only the first matching event per clip counts.
                            normailizedSpendTime += events[j].time / animatorClipInfos[i].clip.length
                                * animatorClipInfos[i].weight;
                            break;
                        }
                    }
                }
                //UnityEditorから読み取る時間で、ニングの時間を確定する
                if (normailizedSpendTime > 0 && stateInfo.normalizedTime >= normailizedSpendTime)
                {
                    if (animator.IsInTransition(layerIndex))
                    {
                        AnimatorStateInfo nextStateInfo = animator.GetNextAnimatorStateInfo(layerIndex);
                        _animationTimeSub = nextStateInfo.length * nextStateInfo.speed * nextStateInfo.normalizedTime;
                    }
                    else
                    {
                        AnimatorStateInfo currentStateInfo = animator.GetCurrentAnimatorStateInfo(layerIndex);
                        // Seconds played = length × speed × normalized time; a 2 s clip at speed 1
                        // and 0.3 gives 0.6 s, later subtracted from the total.
                        _animationTimeSub = currentStateInfo.length * currentStateInfo.speed * currentStateInfo.normalizedTime;
                    }

                    animator.SetFloat(AnimatorMirror.hJumpMulti, 1f);

                    _animatorController.JumpOnSpotStart();
                    // Cleared so JumpOnSpotStart is called only once per entry.
                    _isTakeOff = false;
                }
            }

            //プロセス２
            //ジャンプ開始を呼び出した場合
            //ジャンプの時間で、UnityEditor予約のジャンプアクションの時間とConfigされるジャンプの時間を、補正する
            if (!animator.IsInTransition(layerIndex) && !_isTakeOff)
            {
                float spendTime = 0;
                for (int i = 0; i < animatorClipInfos.Length; i++)
                {
                    // Total clip length of the blend, weighted by each clip's share.
                    spendTime += animatorClipInfos[i].weight * animatorClipInfos[i].clip.length;
                }

                if (_animatorController.jumpSpendTime > 0)
                {
                    spendTime -= _animationTimeSub;
                    // Stretches the remaining clip time over the configured jump time. A total of
                    // 2 s, minus 0.6 s played, with jumpSpendTime 0.7 and speed 1, gives 2.
                    jumpMulti = (spendTime / _animatorController.jumpSpendTime) / stateInfo.speed;
                }
                else
                {
                    jumpMulti = 1;
                }
            }

            animator.SetFloat(AnimatorMirror.hJumpMulti, jumpMulti);
        }

    }
}
