/*
 * Sets the spine IK weight for the crouched throw. One factor, built from the ThrowRobotPower and
 * MoveStyle animator parameters, is written to every IK entry before the base class applies the
 * spine rotations.
 */
using UnityEngine;

namespace Z
{
    public class CrouchThrowSpineIKController : SpineIKController
    {
        protected override void CalculateWeight(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            float robotPower = animator.GetFloat(_hThrowRobotPower);
            float weightFactor = 0f;
            if (!animator.IsInTransition(layerIndex))
            {
                // Outside transitions the factor is ThrowRobotPower scaled by 0.1 and faded by
                // MoveStyle; for example, power 5 and MoveStyle 0.2 give 0.5 × 0.8 = 0.4.
                weightFactor = robotPower * 0.1f * (1 - animator.GetFloat(_hMoveStyle));
            }
            else
            {
                var t = animator.GetAnimatorTransitionInfo(layerIndex);

                // Blending in, the factor ramps the steady-state value up with transition time;
                // blending out, it fades it.
                if (animator.GetNextAnimatorStateInfo(layerIndex).fullPathHash == stateInfo.fullPathHash)
                {
                    weightFactor = t.normalizedTime * (1 - animator.GetFloat(_hMoveStyle)) * (robotPower * 0.1f);
                }
                else
                {
                    weightFactor = (1 - t.normalizedTime) * (1 - animator.GetFloat(_hMoveStyle)) * (robotPower * 0.1f);
                }
            }

            for (int i = 0; i < ikInofs.Length; i++)
            {
                ikInofs[i].weightFactor = weightFactor;
            }
        }

        static readonly int _hThrowRobotPower = Animator.StringToHash("ThrowRobotPower");
        static readonly int _hMoveStyle = Animator.StringToHash("MoveStyle");
    }
}
