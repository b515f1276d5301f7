/*
 * Writes a fresh random value from CydaLin.Kit.random.Range01 into the IdleCycleOffset animator
 * parameter each time the state is entered.
 */
using UnityEngine;

namespace Z
{
    public class IdleCycleController : StateMachineBehaviour
    {
        static readonly int _hIdleCycleOffset = Animator.StringToHash("IdleCycleOffset");
        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            animator.SetFloat(_hIdleCycleOffset, (float)CydaLin.Kit.random.Range01());
        }
    }
}
