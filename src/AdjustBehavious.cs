/*
 * Animator state hook that, within set windows of a state's normalized time, moves a character's
 * rigidbody from where it stood on entering toward a target position and blends its rotation
 * toward a target rotation. Both targets are read from AnimatorMirror on state entry. Position is
 * driven by setting velocity each step, while rotation is written straight to the transform.
 */
using UnityEngine;
using CydaLin;

namespace Z
{
    public class AdjustBehavious : StateMachineBehaviour
    {
        #region Variables
        [Range(0, 1), SerializeField]
        float _startNormalizedTime;

        [Range(0, 1), SerializeField]
        float _endNormalizedTime;

        [Range(0, 1), SerializeField]
        float _rotationStartNormalizedTime;

        [Range(0, 1), SerializeField]
        float _rotationEndNormalizedTime;

        [SerializeField]
        private bool _isAdjustVertical = true;

        [SerializeField]
        private bool _adjustPosition = true;

        [SerializeField]
        private bool _adjustRotation = true;

        [SerializeField]
        bool _haveDefaultMove = false;

        float _length;
        float _lengthForRotation;

        Vector3 _startPosition;
        Vector3 _targetPosition;
        Quaternion _startRotation;
        Quaternion _targetRotation;
        AnimatorMirror _animatorController;

        Rigidbody _rigidbody;

        Vector3 _lastPosition;

        Vector3 _upVector;

        #endregion


        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // Components are looked up once per behaviour instance and reused on later entries.
            if (!_rigidbody)
            {
                _animatorController = animator.GetComponent<AnimatorMirror>();
                _rigidbody = animator.GetComponent<Rigidbody>();
            }
            // If a window's start equals its end, the length is zero and the time divisions below
            // give infinity or NaN, so that window never matches.
            _length = _endNormalizedTime - _startNormalizedTime;
            _lengthForRotation = _rotationEndNormalizedTime - _rotationStartNormalizedTime;
            _targetRotation = _animatorController.adjustTargetRotation;
            _targetPosition = _animatorController.adjustTargetPosition;
            _startPosition = animator.transform.position;
            _startRotation = animator.transform.rotation;
            // Progress is tracked as an offset from the start position, which begins at zero.
            _lastPosition = Vector3.zero;

            _upVector = AxisUtility.ToVector(Gravity.globalUpAxis);
        }

        public override void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // Maps state time into the window. With start 0.2 and end 0.6, normalized time 0.4
            // gives 0.5.
            var time = (stateInfo.normalizedTime - _startNormalizedTime) / _length;
            var rotationTime = (stateInfo.normalizedTime - _rotationStartNormalizedTime) / _lengthForRotation;

            if (_adjustPosition && time >= 0 && time <= 1)
            {
                var currentPosition = Vector3.Lerp(Vector3.zero, _targetPosition - _startPosition, time);
                // Velocity is the change in planned offset since the last step divided by
                // deltaTime, so the body follows the lerped path.
                var currentVelocity = (currentPosition - _lastPosition) / Time.deltaTime;
                if (!_isAdjustVertical)
                {
                    // Drops the part along the global up axis, so only the horizontal gap is
                    // closed.
                    currentVelocity = Vector3.ProjectOnPlane(currentVelocity, _upVector);
                }

                _lastPosition = currentPosition;
                _rigidbody.velocity = currentVelocity + _animatorController.adjustAdditionalVelocity;
                if (_haveDefaultMove)
                {
                    // Adds the animation's root motion back as velocity on top of the adjustment.
                    _rigidbody.velocity += animator.deltaPosition / Time.deltaTime;
                }
            }
            if (_adjustRotation && rotationTime >= 0 && rotationTime <= 1)
            {
                animator.transform.rotation = Quaternion.Lerp(_startRotation, _targetRotation, rotationTime);
            }
        }
    }
}
