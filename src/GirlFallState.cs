/*
 * Drives the heroine while airborne. The state is entered only when she is not grounded. It turns
 * gravity on and friction off, and on every position update it keeps her horizontal velocity at
 * the velocity captured on entry, scaled by the girl's fallHorizontalFactor. Each frame it feeds
 * vertical speed to the animator and updates the move vector from input. Once she is grounded it
 * asks the girl to choose the next state from move input. On exit it restores the grounded
 * animator flag, resets fallHorizontalFactor to the configured default and stops horizontal
 * motion.
 */
using UnityEngine;

namespace Z
{
    public class GirlFallState : GirlState
    {
        public GirlFallState(GirlCharacter girl) : base(girl)
        {
        }

        /// <summary>
        /// Cleared on every entry; once set, it stops the vertical-speed updates and, like being
        /// grounded, lets the state transfer out.
        /// </summary>
        bool _isLand;
        public override void CheckTransferOut(float deltaTime)
        {
            if (_girl.grounded || _isLand)
            {
                _girl.TryTransferByMoveInput(this);
            }
        }

        public override bool CheckCanTransferTo(ICharacterState from)
        {
            if (!_girl.grounded)
            {
                return true;
            }
            return false;
        }

        public override void OnEnter()
        {
            _isLand = false;
            _girl.onLand += OnLand;

            _girl.animatorController.SetGroundState(false);
            _startVelocity = _girl.rigidbodyController.velocity;

            _girl.animatorController.SetVerticalSpeed(_girl.rigidbodyController.verticalVelocity.magnitude);

            _girl.colliderController.physicMatrerial = _girl.config.zeroFriction;
            _girl.rigidbodyController.isUseGravity = true;
        }


        public override void OnExit()
        {
            _girl.onLand -= OnLand;
            _girl.animatorController.SetGroundState(true);

            _girl.fallHorizontalFactor = _girl.config.defaultFallHorzontal;

            _girl.rigidbodyController.SetHorzontalVelocity(Vector3.zero);
        }


        public override void OnUpdate(float deltaTime)
        {
            if (!_isLand && !_girl.grounded)
            {
                _girl.animatorController.SetVerticalSpeed(_girl.rigidbodyController.verticalVelocity.magnitude);
            }

            _girl.UpdateMoveVector(_girl.inputVector, false);
        }
        Vector3 _startVelocity;
        public override void OnUpdatePosition(Vector3 deltaPosition, float deltaTime)
        {
            _girl.rigidbodyController.SetHorzontalVelocity(_startVelocity * _girl.fallHorizontalFactor);
        }

        public override void OnUpdateRotation(Quaternion deltaRotation, float deltaTime)
        {
            _girl.rigidbodyController.RotationBy(deltaRotation);
        }


        void OnLand(Vector3 v)
        {
            _isLand = true;
        }
    }
}
