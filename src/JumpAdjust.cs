/*
 * During a jump state, pushes the rigidbody forward at a constant speed for a set time so the body
 * covers the distance from the root to the take-off foot; the vertical velocity is left to
 * physics.
 */
using UnityEngine;

namespace Z
{
    public class JumpAdjust : StateMachineBehaviour
    {
        [SerializeField]
        bool _leftLegJump;

        [SerializeField]
        float _duringTime;

        Vector3 _footPosition;
        Rigidbody _rigidbody;
        Vector3 _velocity;
        float _during;
        bool _doAdjust = true;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (!_rigidbody)
            {
                _rigidbody = animator.GetComponent<Rigidbody>();
            }
            var tf = _leftLegJump ? animator.GetBoneTransform(HumanBodyBones.LeftFoot) : animator.GetBoneTransform(HumanBodyBones.RightFoot);
            _footPosition = tf.position;
            // Only the forward part of the root-to-foot offset counts: a foot 0.3 m ahead with a
            // 0.2 s duration gives 1.5 m/s, and a foot behind the root gives zero.
            _velocity = Vector3.Project(_footPosition - animator.transform.position, animator.transform.forward) / _duringTime;
            if (Vector3.Dot(_velocity, animator.transform.forward) < 0)
            {
                _velocity = Vector3.zero;
            }
            _during = 0;
            _doAdjust = animator.GetBool("DoJumpAdjust");
        }

        public override void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            _during += Time.deltaTime;
            // DoJumpAdjust is read once on entry; within the time window every non-vertical
            // component is replaced, sideways drift included.
            if (_doAdjust && _during <= _duringTime)
            {
                _rigidbody.velocity = _velocity + Vector3.Project(_rigidbody.velocity, animator.transform.up);
            }
        }
    }
}
