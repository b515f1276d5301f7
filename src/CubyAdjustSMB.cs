/*
 * Animator state hook that lines up a carried object with the character during a take-object
 * animation; the object is held in a static transform shared by every instance. On entering, it
 * picks a target in front of the character, at a clamped distance from the "RobotDistance"
 * parameter. The target rotation faces along the character-to-object direction, combined with the
 * object's own rotation snapped to the nearest axis-aligned turn. It then works out per-second
 * rates that reach both targets within set normalized times. Before "TakeRobot" passes 0.5,
 * updates move and turn the object toward the targets; afterwards, the object eases toward the
 * mirror's cubyAgent.
 */
using UnityEngine;
using CydaLin;

namespace Z
{
    public class CubyAdjustSMB : CustomSMB
    {
        #region Variables

        [SerializeField]
        float _takeRobotNormalizeTime = 0.2f;

        [SerializeField]
        float _startNormalizeTime = 0.1f;

        [SerializeField]
        float _minDistance = 0.5f;

        [SerializeField]
        float _maxDistance = 0.9f;

        [SerializeField]
        bool _adjustPosition;

        [SerializeField]
        Vector3 _robotPositionOffset = Vector3.zero;

        [SerializeField]
        Vector3 _localOffset = new Vector3(0, 0, 0.02f);

        /// <summary>
        /// currently just use for cuby robot
        /// </summary>
        [SerializeField]
        bool _isSetCubyDistance;

        [SerializeField]
        float _adjustSmooth = 15;

        Vector3 _targetPosition;
        Quaternion _targetRotation;

        float _deltaDistance;
        float _deltaAngle;
        float _spendTime;

        /// <summary>
        /// Static, so one object is shared by all instances; it must be set through
        /// InteractintingObject before entry, or the callbacks do nothing.
        /// </summary>
        static Transform _robotTransform;

        Rigidbody _robotRigidbody;

        float _robotDistance;

        #endregion


        public static Transform InteractintingObject
        {
            set
            {
                _robotTransform = value;
            }
        }

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (_robotTransform)
            {
                _robotDistance = animator.GetFloat("RobotDistance");
                _robotRigidbody = _robotTransform.GetComponent<Rigidbody>();

                //set target rotation
                var toRotation = _robotTransform.position - animator.transform.position;
                // Horizontal direction from the character to the object, with the part along the
                // global up axis removed.
                toRotation = Vector3.ProjectOnPlane(toRotation, AxisUtility.ToVector(Gravity.globalUpAxis));
                var targetEularRotation = Quaternion.LookRotation(toRotation, AxisUtility.ToVector(Gravity.globalUpAxis));
                // The object's rotation relative to that heading is snapped to the nearest
                // axis-aligned turn and then recomposed, squaring the object up while keeping
                // whichever face is already nearest.
                var robotDeltaRotation = Quaternion.Inverse(targetEularRotation) * _robotTransform.rotation;
                robotDeltaRotation = AxisAlignedRotation.GetNearestRotation(robotDeltaRotation);
                _targetRotation = targetEularRotation * robotDeltaRotation;


                //set target position
                _targetPosition = animator.transform.position + animator.transform.TransformDirection(_robotPositionOffset +
                                  Mathf.Clamp(_robotDistance, _minDistance, _maxDistance) * Vector3.forward);

                // Seconds allowed to close the gap. A 2-second clip with the defaults 0.2 and 0.1
                // gives 0.2 s; equal normalized times give zero, which the rates below divide by.
                _spendTime = stateInfo.length * (_takeRobotNormalizeTime - _startNormalizeTime);

                //set target angle delta per second
                _deltaAngle = Quaternion.Angle(_targetRotation, _robotTransform.rotation) / _spendTime;

                //set distance delta per second
                _deltaDistance = Vector3.Distance(_targetPosition, _robotTransform.position) / _spendTime;
            }
        }

        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (_robotTransform)
            {
                //Set Distanance
                if (_isSetCubyDistance && animator.GetFloat("TakeRobot") <= 0.5f)
                {
                    // _animatorController comes from CustomSMB.Init, which must have run first.
                    _animatorController.SetInteractObjDistance(Vector3.ProjectOnPlane
                        (_robotTransform.transform.position - _animatorController.adjustTargetPosition, animator.transform.up).magnitude);
                }

                //Adjust Roll
                if (stateInfo.normalizedTime > _startNormalizeTime && !animator.IsInTransition(AnimatorMirror.baseLayer) && animator.GetFloat("TakeRobot") <= 0.5f)
                {
                    // The target is rebuilt each frame from the character's current transform, so
                    // it follows the character, while the rates stay those set on entering.
                    _targetPosition = animator.transform.position + animator.transform.TransformDirection(_robotPositionOffset +
                      Mathf.Clamp(_robotDistance, _minDistance, _maxDistance) * Vector3.forward);

                    if (_adjustPosition)
                    {
                        var newPosition = Vector3.MoveTowards(_robotTransform.position, _targetPosition,
                                               _deltaDistance * Time.deltaTime);

                        // Only the horizontal part of the step is used, and the rigidbody's
                        // existing height along the global up axis is kept.
                        _robotRigidbody.position = Vector3.ProjectOnPlane(newPosition, AxisUtility.ToVector(Gravity.globalUpAxis))
                                + Vector3.Project(_robotRigidbody.position, AxisUtility.ToVector(Gravity.globalUpAxis));
                    }

                    var newRotation = Quaternion.RotateTowards(_robotTransform.rotation, _targetRotation,
                                            _deltaAngle * Time.deltaTime);

                    _robotRigidbody.rotation = newRotation;


                }
                // Adjust robot
                else if (animator.GetFloat("TakeRobot") >= 0.5f && !animator.IsInTransition(AnimatorMirror.baseLayer))
                {
                    // This lerp depends on frame rate. With _adjustSmooth 15 and deltaTime 0.02,
                    // each frame covers 30% of the remaining gap.
                    _robotTransform.position =
                        Vector3.Lerp(_robotTransform.position, _animatorController.cubyAgent.position +
                        _animatorController.cubyAgent.TransformDirection(_localOffset), Time.deltaTime * _adjustSmooth);

                    // Eases the local rotation toward its nearest axis-aligned orientation
                    // relative to the parent.
                    _robotTransform.localRotation = Quaternion.Lerp(_robotTransform.localRotation,
                        AxisAlignedRotation.GetNearestRotation(_robotTransform.localRotation), Time.deltaTime * _adjustSmooth);
                }

            }
        }
    }
}
