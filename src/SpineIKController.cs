/*
 * Rotates a chain of humanoid bones toward aim and pole directions given in the character's space.
 * Each entry is blended by its own weights times a per-frame factor that subclasses compute in
 * CalculateWeight. The first entry's rotation is made local to its bone's parent and each later
 * one local to the previous entry's result, so the entries are treated as a parent-to-child chain.
 * Work stops after the state exits and resumes when it is entered again.
 */
using System;
using UnityEngine;

namespace Z
{
    public class SpineIKController : StateMachineBehaviour
    {
        [SerializeField]
        protected IKInfo[] ikInofs;

        [Serializable]
        protected struct IKInfo
        {
            public Vector3 aimTarget;
            public Vector3 aimAxis;

            public Vector3 poleTarget;
            public Vector3 poleAxis;

            [NonSerialized]
            public Quaternion targetRotation;

            public HumanBodyBones bone;

            [Range(0, 1)]
            public float aimWeight;

            [Range(0, 1)]
            public float poleWeight;


            [NonSerialized]
            public float weightFactor;

            [NonSerialized]
            public Transform boneTransform;
        }

        bool _isInit;
        bool _isEnd;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // Bone transforms are looked up and axes normalized once per behaviour instance, on
            // the first entry.
            if (!_isInit)
            {
                for (int i = 0; i < ikInofs.Length; ++i)
                {
                    ikInofs[i].boneTransform = animator.GetBoneTransform(ikInofs[i].bone);
                    ikInofs[i].aimAxis.Normalize();
                    ikInofs[i].poleAxis.Normalize();
                }

                _isInit = true;
            }
            _isEnd = false;
        }

        public override void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (!_isEnd)
            {
                CalculateWeight(animator, stateInfo, layerIndex);
                for (int i = 0; i < ikInofs.Length; ++i)
                {
                    DoIk(animator, i);
                }
            }
        }

        void DoIk(Animator animator, int index)
        {
            Vector3 axis = ikInofs[index].boneTransform.TransformDirection(ikInofs[index].poleAxis);
            Vector3 target = animator.transform.TransformDirection(ikInofs[index].poleTarget);

            // Pole step: turns the bone's pole axis toward the pole target by poleWeight ×
            // weightFactor of the full rotation; a product of 0 leaves the bone as animated.
            Quaternion rot = Quaternion.Slerp(Quaternion.identity, Quaternion.FromToRotation(axis, target), ikInofs[index].poleWeight * ikInofs[index].weightFactor);

            Quaternion targetRotation = rot * ikInofs[index].boneTransform.rotation;

            // The aim axis is measured after the pole turn, so the aim step corrects only what the
            // pole step left.
            axis = rot * ikInofs[index].boneTransform.TransformDirection(ikInofs[index].aimAxis);
            target = animator.transform.TransformDirection(ikInofs[index].aimTarget);

            rot = Quaternion.Slerp(Quaternion.identity, Quaternion.FromToRotation(axis, target), ikInofs[index].aimWeight * ikInofs[index].weightFactor);

            targetRotation = rot * targetRotation;

            // Stored so the next entry can express its rotation relative to this one.
            ikInofs[index].targetRotation = targetRotation;

            targetRotation = index == 0 ? Quaternion.Inverse(ikInofs[index].boneTransform.parent.rotation) * targetRotation : Quaternion.Inverse(ikInofs[index - 1].targetRotation) * targetRotation;
            animator.SetBoneLocalRotation(ikInofs[index].bone, targetRotation);
        }

        /// <summary>
        /// The default leaves weightFactor unchanged, which is zero unless a subclass sets it.
        /// </summary>
        protected virtual void CalculateWeight(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            _isEnd = true;
        }
    }
}
