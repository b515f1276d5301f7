/*
 * Drives a character's Rigidbody. Velocity is read and written through a Velocity object built in
 * Awake, which exposes separate horizontal and vertical parts. Horizontal movement can be set
 * directly, or eased toward a target speed with separate rates for speeding up and slowing down.
 * In each FixedUpdate, while default rotation is on, the body is first stood upright about
 * _upVector and then turned about that axis toward _targetRotation by setting angular velocity.
 * Awake must run before any property that touches the rigidbody, the gravity component or the
 * velocity object.
 */
using UnityEngine;

namespace Z
{
    [RequireComponent(typeof(Rigidbody))]
    [RequireComponent(typeof(Gravity))]
    public class RigidbodyController : MonoBehaviour
    {
        #region Variables

        [SerializeField]
        float _acceleratedSpeed;

        [SerializeField]
        float _stopAccelerateSpeed;

        [SerializeField]
        float _rotationYSpeed;

        [SerializeField]
        Vector3 _upVector = Vector3.up;


        /// <summary>
        /// While true, FixedUpdate keeps the body upright and steering; while false,
        /// IsRotateFinished always reports true.
        /// </summary>
        private bool _isUseDefaultRotation;

        private float _currentHorzontalSpeed;

        /// <summary>
        /// Horizontal velocity last written through horzontalVelocity. The eased update starts from
        /// this cache rather than from the rigidbody, so speed changes made by other forces are not
        /// seen by it.
        /// </summary>
        private Vector3 _currentHorzontalVelocity;

        Quaternion _targetRotation;

        private Rigidbody _rigidbody;

        private Gravity _gravity;

        private Velocity _velocityManager;


        #endregion


        #region Properties

        public bool isUseGravity
        {
            get
            {
                return _gravity.enabled;
            }
            set
            {
                _gravity.enabled = value;
            }
        }

        /// <summary>
        /// Setting either value clears angular velocity, so a turn in progress stops at once.
        /// </summary>
        public bool isUseDefaultRotation
        {
            private get
            {
                return _isUseDefaultRotation;
            }
            set
            {
                _isUseDefaultRotation = value;
                _rigidbody.angularVelocity = Vector3.zero;
            }
        }

        public Rigidbody attachedRigidbody
        {
            get
            {
                return _rigidbody;
            }
        }

        public float acceleratedSpeed
        {
            set
            {
                _acceleratedSpeed = value;
            }
        }

        public float stopAcceleratedSpeed
        {
            set
            {
                _stopAccelerateSpeed = value;
            }
        }

        public float rotationYSPeed
        {
            set
            {
                _rotationYSpeed = value;
            }
        }

        public Quaternion targetRotation
        {
            set
            {
                _targetRotation = value;
            }
        }

        /// <summary>
        /// Writes the rigidbody rotation directly without changing _targetRotation, so with default
        /// rotation on the body turns back toward the old target.
        /// </summary>
        public Quaternion rotation
        {
            set
            {
                _rigidbody.rotation = value;
            }
        }

        public Vector3 upVector
        {
            get
            {
                return _upVector;
            }
            set
            {
                _upVector = value;
            }
        }

        /// <summary>
        /// Goes through the velocity object; realVelocity reads and writes the rigidbody's velocity
        /// directly.
        /// </summary>
        public Vector3 velocity
        {
            get
            {
                return _velocityManager.value;
            }
            set
            {
                _velocityManager.value = value;
            }
        }

        public Vector3 realVelocity
        {
            get
            {
                return _rigidbody.velocity;
            }
            set
            {
                _rigidbody.velocity = value;
            }
        }

        public Vector3 horzontalVelocity
        {
            get
            {
                return _currentHorzontalVelocity;
            }
            // Caches what the velocity object reports back after setting, not the raw input, so
            // the cache matches it.
            set
            {
                _velocityManager.horzontal = value;
                _currentHorzontalVelocity = _velocityManager.horzontal;
            }
        }

        public virtual Vector3 verticalVelocity
        {
            get
            {
                return _velocityManager.vertical;
            }
            set
            {
                _velocityManager.vertical = value;
            }
        }
        #endregion


        #region Velocity Methods

        public void SetVelocity(Vector3 v)
        {
            velocity = v;
        }

        public void SetHorzontalVelocity(Vector3 v)
        {
            horzontalVelocity = v;
        }

        /// <summary>
        /// 加速度アプデ。
        /// </summary>
        public void SetHorzontalVelocityWithAcce(Vector3 v)
        {
            SetHorzontalVelocityWithAcce(v, _acceleratedSpeed, _stopAccelerateSpeed);
        }

        /// <summary>
        /// Eases speed toward v's length by at most rate × deltaTime per call. acceleratedSpeed is
        /// used when the target is at least the current speed, and stopAccelerateSpeed otherwise.
        /// Example: current speed 2, target 5, rate 10 and deltaTime 0.02 give 2.2.
        /// </summary>
        public void SetHorzontalVelocityWithAcce(Vector3 v, float acceleratedSpeed, float stopAccelerateSpeed)
        {
            var targetSpeed = v.magnitude;
            _currentHorzontalSpeed = _currentHorzontalVelocity.magnitude;

            var acceSpeed = targetSpeed >= _currentHorzontalSpeed ? acceleratedSpeed : stopAccelerateSpeed;

            _currentHorzontalSpeed = Mathf.MoveTowards(_currentHorzontalSpeed, targetSpeed, acceSpeed * Time.deltaTime);

            if (v != Vector3.zero)
            {
                // Direction snaps to v at once; only the speed is eased.
                _currentHorzontalVelocity = _currentHorzontalSpeed * v.normalized;
            }
            else
            {
                // With a zero target the old heading is kept while the speed falls, so the
                // character slides to a stop; a zero cached velocity stays zero.
                _currentHorzontalVelocity = _currentHorzontalSpeed * _currentHorzontalVelocity.normalized;
            }

            SetHorzontalVelocity(_currentHorzontalVelocity);
        }

        /// <summary> x.z平面速度を取得 </summary>
        public Vector3 GetHorzontalVelocity()
        {
            return horzontalVelocity;
        }

        /// <summary> y方向速度を設定 </summary>
        public void SetVerticalVelocity(Vector3 v)
        {
            verticalVelocity = v;
        }

        public virtual void ClearVelocity()
        {
            velocity = Vector3.zero;
        }

        /// <summary> y方向速度を設定 </summary>
        public void SetVerticalVelocity(float speed)
        {
            // Scalar speed along _upVector; negative values point the opposite way.
            SetVerticalVelocity(_upVector * speed);
        }

        /// <summary> y方向速度を取得 </summary>
        public Vector3 GetVerticalVelocity()
        {
            return verticalVelocity;
        }

        #endregion


        /// <summary> 回転する、今y軸回転だけ </summary>
        public void RotationTo(Quaternion target, float speed, float deltaTime)
        {
            // A zero deltaTime returns early, which also keeps the division below from running
            // with zero.
            if (deltaTime == 0)
            {
                return;
            }

            // Within 0.5 degrees of the target, or with default rotation off, the spin is stopped.
            if (IsRotateFinished())
            {
                _rigidbody.angularVelocity = Vector3.zero;
                return;
            }

            // The dot of the target's forward with the body's right picks the turn direction about
            // _upVector. Mathf.Sign returns 1 for zero, so a target straight ahead or behind turns
            // the positive way.
            var sign = Vector3.Dot(target * Vector3.forward, transform.right);
            // This is the speed that would close the whole gap in one step, and clamping to it
            // avoids overshoot. With 3 degrees left and deltaTime 0.02 the cap is 150 degrees per
            // second.
            var angularVelocity = Quaternion.Angle(transform.rotation, target) / deltaTime;
            speed = Mathf.Clamp(speed, 0, angularVelocity);
            // Speeds are in degrees per second and are converted to radians for
            // Rigidbody.angularVelocity.
            _rigidbody.angularVelocity = _upVector * speed * Mathf.Sign(sign) * Mathf.Deg2Rad;
        }

        /// <summary> 指定方向に回転する </summary>
        public void RotationBy(Quaternion rotation)
        {
            // Applies the turn relative to the current rotation, then makes the result the new
            // target so FixedUpdate does not turn it back.
            _rigidbody.rotation *= rotation;
            _targetRotation = _rigidbody.rotation;
            _rigidbody.angularVelocity = Vector3.zero;
        }

        //X軸とZ軸回転をリセット
        public void ResetRotation()
        {
            // Projects forward onto the plane perpendicular to _upVector and rebuilds the rotation
            // from it, removing tilt while keeping the heading.
            _rigidbody.rotation = Quaternion.LookRotation(Vector3.ProjectOnPlane(transform.forward, _upVector), _upVector);
        }

        /// <summary> 回転が終了したかどうか </summary>
        public bool IsRotateFinished()
        {
            if (Quaternion.Angle(_targetRotation, transform.rotation) <= 0.5f || !_isUseDefaultRotation)
            {
                return true;
            }

            return false;
        }

        #region Unity Functions

        void Awake()
        {
            _rigidbody = GetComponent<Rigidbody>();
            _gravity = GetComponent<Gravity>();
            // The velocity object is built with the up vector held at this moment.
            _velocityManager = new Velocity(_rigidbody, upVector);
            _rigidbody.maxAngularVelocity = 13.08997f;
            // Goes through the setter, so angular velocity is cleared too.
            isUseDefaultRotation = true;
        }

        void FixedUpdate()
        {
            if (isUseDefaultRotation)
            {
                // Uprighting comes before turning in each physics step; Time.deltaTime inside
                // FixedUpdate is the fixed step.
                ResetRotation();
                RotationTo(_targetRotation, _rotationYSpeed, Time.deltaTime);
            }
        }

        #endregion

        /// <summary> 段々で目標値を近づけてる関数 </summary>
        float MoveTowards(float start, float target, float acceleratedDelta, float deceleratedDelta)
        {
            // Moves start toward target using acceleratedDelta when moving away from zero and
            // deceleratedDelta when closing in. When the signs differ, it first decelerates toward
            // zero. Example: start 3, target -2, deceleratedDelta 1 gives 2. Mathf.Sign(0) is 1,
            // so a target of 0 with a positive start takes the first branch.
            if (Mathf.Sign(start) == Mathf.Sign(target) || start == 0)
            {
                return Mathf.MoveTowards(start, target, Mathf.Abs(target) > Mathf.Abs(start) ? acceleratedDelta : deceleratedDelta);
            }
            else
            {
                return Mathf.MoveTowards(start, 0, deceleratedDelta);
            }
        }
    }
}
