/*
 * Animator state behaviour that pins both feet and knees to their animated pose through IK, so the
 * solver holds the foot placement the clip produces. The weights fade with the layer's transition
 * into or out of the state and drop to zero once the state has exited. Each weight is combined
 * with Mathf.Max, so it never lowers a weight another behaviour has already set in this pass.
 */
using UnityEngine;

namespace Z
{
    public class FootIK : StateMachineBehaviour
    {
        /// <summary>
        /// When set, IK is skipped while MoveStyle is near either end of its range.
        /// </summary>
        [SerializeField]
        bool _usedForCrouch;

        [SerializeField]
        bool _isTransitionSmooth = true;

        /// <summary>
        /// Set by OnStateExit and cleared on entry; while it is set, both weights are zero.
        /// </summary>
        bool end;
        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            end = false;
        }


        public override void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            bool doik = true;
            float moveStyle = animator.GetFloat(_hMoveStyle);

            float positionWeight = 1;
            float rotationWeight = 0;
            if (animator.IsInTransition(layerIndex) && _isTransitionSmooth)
            {
                // Blending in, the weight rises 3.5 times faster than the transition, so at
                // normalized time 0.2 it is 0.7 and it reaches 1 at about 0.29. Blending out, it
                // falls linearly as 1 minus the normalized time.
                if (animator.GetNextAnimatorStateInfo(layerIndex).fullPathHash == stateInfo.fullPathHash)
                {
                    rotationWeight = animator.GetAnimatorTransitionInfo(layerIndex).normalizedTime * 3.5f;
                    positionWeight = animator.GetAnimatorTransitionInfo(layerIndex).normalizedTime * 3.5f;
                }
                else
                {
                    rotationWeight = 1 - animator.GetAnimatorTransitionInfo(layerIndex).normalizedTime;
                    positionWeight = 1 - animator.GetAnimatorTransitionInfo(layerIndex).normalizedTime;
                }
            }
            else
            {
                rotationWeight = 1;
                positionWeight = 1;
            }
            if (end)
            {
                rotationWeight = 0;
                positionWeight = 0;
            }

            if (_usedForCrouch)
            {
                // For crouch use, MoveStyle below 0.05 or at effectively 1 leaves the feet
                // unpinned.
                if (moveStyle < 0.05f || moveStyle > 0.99999f)
                {
                    doik = false;
                }
            }

            if (doik)
            {
                Vector3 up = animator.transform.up;
                Vector3 position = animator.GetIKPosition(AvatarIKGoal.LeftFoot);
                // Adding the projection on up to the projection on the plane rebuilds the same
                // vector, so the goal stays at the animated foot position and the weights decide
                // how firmly it is held.
                position = Vector3.Project(position, up) + Vector3.ProjectOnPlane(position, up);
                animator.SetIKPosition(AvatarIKGoal.LeftFoot, position);
                animator.SetIKRotation(AvatarIKGoal.LeftFoot, animator.GetIKRotation(AvatarIKGoal.LeftFoot));
                animator.SetIKPositionWeight(AvatarIKGoal.LeftFoot, Mathf.Max(positionWeight, animator.GetIKPositionWeight(AvatarIKGoal.LeftFoot)));
                animator.SetIKRotationWeight(AvatarIKGoal.LeftFoot, Mathf.Max(rotationWeight, animator.GetIKRotationWeight(AvatarIKGoal.LeftFoot)));

                position = animator.GetIKPosition(AvatarIKGoal.RightFoot);
                position = Vector3.Project(position, up) + Vector3.ProjectOnPlane(position, up);
                animator.SetIKRotation(AvatarIKGoal.RightFoot, animator.GetIKRotation(AvatarIKGoal.RightFoot));
                animator.SetIKPosition(AvatarIKGoal.RightFoot, position);
                animator.SetIKPositionWeight(AvatarIKGoal.RightFoot, Mathf.Max(positionWeight, animator.GetIKPositionWeight(AvatarIKGoal.RightFoot)));
                animator.SetIKRotationWeight(AvatarIKGoal.RightFoot, Mathf.Max(rotationWeight, animator.GetIKRotationWeight(AvatarIKGoal.RightFoot)));

                // Knee hints are likewise set to their current positions, so the bend direction
                // follows the animation.
                animator.SetIKHintPosition(AvatarIKHint.LeftKnee, animator.GetIKHintPosition(AvatarIKHint.LeftKnee));
                animator.SetIKHintPositionWeight(AvatarIKHint.LeftKnee, Mathf.Max(positionWeight, animator.GetIKHintPositionWeight(AvatarIKHint.LeftKnee)));

                animator.SetIKHintPosition(AvatarIKHint.RightKnee, animator.GetIKHintPosition(AvatarIKHint.RightKnee));
                animator.SetIKHintPositionWeight(AvatarIKHint.RightKnee, Mathf.Max(positionWeight, animator.GetIKHintPositionWeight(AvatarIKHint.RightKnee)));
            }
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            end = true;
        }

        static readonly int _hMoveStyle = Animator.StringToHash("MoveStyle");
    }
}
