/*
 * Animator state behaviour for the press animation. On entry it places two hand targets near the
 * interacting object's position, offset by the animator controller's adjustTargetRotation, and
 * picks the pressing hand and the free hand. Each IK pass splits the looped normalized time into
 * three phases: the press hand reaches the first point, slides to the second, then releases. The
 * look-at, the spine and chest bend and the free hand's pull all follow the same weights, and
 * IdleFactor rises as the hand releases.
 */
using UnityEngine;
using CydaLin;

namespace Z
{
    public class PressCumIKController : CustomSMB
    {

        /// <summary>
        /// Phase boundaries within one loop of the clip: the hand reaches before the first, slides
        /// between the two and releases after the second.
        /// </summary>
        [SerializeField, Range(0, 1)]
        float _normalizedTimeOne;
        [SerializeField, Range(0, 1)]
        float _normalizedTimeTwo;

        [SerializeField]
        bool _rightHandPress = true;

        [Header("Press Hand")]
        [SerializeField]
        float _pressHandWeightMulti = 0.9f;
        [SerializeField]
        Vector3 _firstPointOffset = new Vector3(0, 0.1f, 0);
        [SerializeField]
        Vector3 _secondPointOffset = new Vector3(0, 0.05f, 0);


        [Header("The Other Hand")]
        [SerializeField]
        float _otherHandWeightMulti = 0.5f;
        [SerializeField]
        Vector3 spine1AdditionalLocalEuler;
        [SerializeField]
        Vector3 spine2AdditionalLocalEuler;
        [SerializeField]
        Vector3 _petositionOffset;

        Vector3 _worldPositionOne;
        Vector3 _worldPositionTwo;
        Quaternion spine1AdditionalLocalRotation;
        Quaternion spine2AdditionalLocalRotation;
        AvatarIKGoal _pushHand;
        AvatarIKGoal _theOtherHand;

        static readonly int _hIdleFactor = Animator.StringToHash("IdleFactor");
        /// <summary>
        /// Shared by every instance and set through InteractintingObjectPos; the targets are
        /// computed from it only in OnStateEnter, so it must be set before the state is entered.
        /// </summary>
        static Vector3 _cumPosition;
        public static Vector3 InteractintingObjectPos
        {
            set => _cumPosition = value;
        }
        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            _worldPositionOne = _cumPosition + _animatorController.adjustTargetRotation * _firstPointOffset;
            _worldPositionTwo = _cumPosition + _animatorController.adjustTargetRotation * _secondPointOffset;

            spine1AdditionalLocalRotation = Quaternion.Euler(spine1AdditionalLocalEuler);
            spine2AdditionalLocalRotation = Quaternion.Euler(spine2AdditionalLocalEuler);

            if (_rightHandPress)
            {
                _pushHand = AvatarIKGoal.RightHand;
                _theOtherHand = AvatarIKGoal.LeftHand;
            }
            else
            {
                _pushHand = AvatarIKGoal.LeftHand;
                _theOtherHand = AvatarIKGoal.RightHand;
            }

            animator.SetFloat(_hIdleFactor, 0);
        }


        public override void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {

            float handWeight = 0;
            float otherHandWeight = 0;
            // Mathf.Repeat keeps only the fraction of a looping state's time, so 1.15 reads as
            // 0.15.
            float normalizedTime = Mathf.Repeat(stateInfo.normalizedTime, 1);
            if (normalizedTime < _normalizedTimeOne)
            {
                animator.SetIKPosition(_pushHand, _worldPositionOne);
                animator.SetIKRotation(_pushHand, animator.transform.rotation);
                handWeight = 1;
                otherHandWeight = 1;
                if (_normalizedTimeOne != 0)
                {
                    // Reach phase, with boundaries 0.3 and 0.6 at time 0.15: the hand weight is
                    // 0.5 and the free-hand weight 0.25, which the default multipliers below scale
                    // to 0.45 and 0.125.
                    handWeight = normalizedTime / _normalizedTimeOne;
                }
                if (_normalizedTimeTwo != 0)
                {
                    otherHandWeight = normalizedTime / _normalizedTimeTwo;
                }
            }
            else if (normalizedTime < _normalizedTimeTwo)
            {
                // Slide phase: w runs from 0 to 1 between the boundaries, so at 0.45 with
                // boundaries 0.3 and 0.6 the target sits halfway between the two points.
                float w = (normalizedTime - _normalizedTimeOne) / (_normalizedTimeTwo - _normalizedTimeOne);
                Vector3 position = Vector3.Lerp(_worldPositionOne, _worldPositionTwo, w);
                animator.SetIKPosition(_pushHand, position);
                animator.SetIKRotation(_pushHand, animator.transform.rotation);
                handWeight = 1;
                otherHandWeight = 1;
                if (_normalizedTimeTwo != 0)
                {
                    otherHandWeight = normalizedTime / _normalizedTimeTwo;
                }
            }
            else
            {
                handWeight = 0;
                if (_normalizedTimeTwo != 1)
                {
                    // Release phase: the weight falls linearly from 1 at the second boundary to 0
                    // at the end of the loop, so at 0.8 with a boundary of 0.6 it is 0.5 and
                    // IdleFactor becomes 0.5. With the boundary at 1 the weight stays 0.
                    handWeight = (1 - normalizedTime) / (1 - _normalizedTimeTwo);
                }

                animator.SetIKPosition(_pushHand, _worldPositionTwo);
                animator.SetIKRotation(_pushHand, animator.transform.rotation);
                animator.SetFloat(_hIdleFactor, 1 - handWeight);
                otherHandWeight = handWeight;
            }
            handWeight *= _pressHandWeightMulti;
            otherHandWeight *= _otherHandWeightMulti;
            animator.SetLookAtPosition(_worldPositionOne);
            animator.SetLookAtWeight(handWeight);
            animator.SetIKPositionWeight(_pushHand, handWeight);
            animator.SetIKRotationWeight(_pushHand, handWeight);

            if (_rightHandPress)
            {
                var bodyPosition = animator.GetBoneTransform(HumanBodyBones.LeftLowerLeg).position;
                bodyPosition += animator.transform.TransformDirection(-animator.transform.right * 0.1f - animator.transform.up * 0.1f);
                animator.SetIKPosition(AvatarIKGoal.LeftHand, bodyPosition);
            }

            Quaternion spine1LocalRotation = animator.GetBoneTransform(HumanBodyBones.Spine).localRotation;
            Quaternion spine2LocalRotation = animator.GetBoneTransform(HumanBodyBones.Chest).localRotation;
            // Spine and chest get their extra local rotation blended in by the hand weight, on top
            // of the rotation the animation already gives them.
            Quaternion spine1TargetRotation = spine1LocalRotation * Quaternion.Lerp(Quaternion.identity, spine1AdditionalLocalRotation, handWeight);
            Quaternion spine2TargetRotation = spine2LocalRotation * Quaternion.Lerp(Quaternion.identity, spine2AdditionalLocalRotation, handWeight);
            animator.SetBoneLocalRotation(HumanBodyBones.Spine, spine1TargetRotation);
            animator.SetBoneLocalRotation(HumanBodyBones.Chest, spine2TargetRotation);

            // The free hand is pulled toward a point given in the animator's local space, weighted
            // by the free-hand weight.
            animator.SetIKPosition(_theOtherHand, animator.transform.TransformPoint(_petositionOffset));
            animator.SetIKPositionWeight(_theOtherHand, otherHandWeight);
        }
    }
}
