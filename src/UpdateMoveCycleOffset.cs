/*
 * Latches the curve-driven MoveLegCurve parameter into MoveLeg when the state starts, so the value
 * holds steady for the whole state, and clears MoveLeg to zero when the state ends.
 */
using UnityEngine;

namespace Z
{
    public class UpdateMoveCycleOffset : StateMachineBehaviour
    {
        override public void OnStateEnter(Animator animator,
                                 AnimatorStateInfo stateInfo,
                                                int layerIndex)
        {
            animator.SetFloat(_hMoveLeg, animator.GetFloat(_hMoveLegCurve));
        }

        override public void OnStateExit(Animator animator,
                                AnimatorStateInfo stateInfo,
                                               int layerIndex)
        {
            animator.SetFloat(_hMoveLeg, 0);
        }
        static int _hMoveLeg = Animator.StringToHash("MoveLeg");
        static int _hMoveLegCurve = Animator.StringToHash("MoveLegCurve");
    }
}
