/*
 * Wraps one capsule collider so other code can change its radius, center, material and enabled
 * state while this component keeps the inspector values as defaults. A caller can also hand over
 * two delegates: each physics step the first supplies the new center and the second says when to
 * stop, after which radius and center go back to their defaults.
 */
using UnityEngine;

namespace Z {
    public class ColliderController : MonoBehaviour {
        [SerializeField]
        CapsuleCollider _collider;

        /// <summary>
        /// True only while both center delegates are set, which BeganCenterUpdate guarantees;
        /// FixedUpdate relies on this to call them without null checks.
        /// </summary>
        bool _isCenterUpdateStart;

        float _defaultRadius;
        Vector3 _defaultCenter;

        ColliderCenterUpdate _centerUpdate;
        ColliderCenterUpdateEndCheck _endCheck;

        /// <summary>
        /// Defaults come from the collider's inspector values at load, before any caller changes
        /// them.
        /// </summary>
        void Awake() {
            _defaultRadius = _collider.radius;
            _defaultCenter = _collider.center;
        }

        public float radius {
            get { return _collider.radius; }
            set { _collider.radius = value; }
        }

        public float height { get { return _collider.height; } }

        public Vector3 center {
            get { return _collider.center; }
            set { _collider.center = value; }
        }

        public PhysicMaterial physicMatrerial { set { _collider.material = value; } }

        public float defaultRadius { get { return _defaultRadius; } }

        public Vector3 defaultCenter { get { return _defaultCenter; } }

        public bool colliderEnable {
            get { return _collider.enabled; }
            set { _collider.enabled = value; }
        }

        /// <summary>
        /// When the collider was off it comes back with a small 0.05 radius before the radius call
        /// below; it ends at the default radius either way.
        /// </summary>
        public void OpenColliderWithSmooth() {
            if (!colliderEnable) {
                colliderEnable = true;
                radius = 0.05f;
            }

            StartMoveRadiusToDefault(7);
        }


        /// <summary>
        /// Puts radius and center back to their defaults and drops any running center update.
        /// </summary>
        public void ResetColliderInfo() {
            radius = _defaultRadius;
            center = _defaultCenter;

            // Flipping enabled twice leaves it in the state it started in.
            _collider.enabled = !_collider.enabled;
            _collider.enabled = !_collider.enabled;

            _isCenterUpdateStart = false;
            _centerUpdate = null;
            _endCheck = null;
        }

        /// <summary>
        /// The radius takes the target value at once; nothing here uses the second argument.
        /// </summary>
        public void StartMoveRadiusTo(float targetRaidus, float smooth) {
            radius = targetRaidus;
        }

        /// <summary>
        /// Passing false leaves the current radius untouched.
        /// </summary>
        public void StopMoveRadius(bool isResetRadius) {
            if (isResetRadius) {
                radius = defaultRadius;
            }
        }

        public void StartMoveRadiusToDefault(float smooth) {
            StartMoveRadiusTo(defaultRadius, smooth);
        }

        /// <summary>
        /// A call with either delegate null is ignored, and any update already running continues.
        /// </summary>
        public void BeganCenterUpdate(ColliderCenterUpdate updateCall, ColliderCenterUpdateEndCheck endCheck) {
            if (updateCall != null && endCheck != null) {
                _isCenterUpdateStart = true;
                _centerUpdate = updateCall;
                _endCheck = endCheck;
            }
        }

        /// <summary>
        /// Besides clearing the update, this resets radius and center, so a caller-set radius is
        /// lost too.
        /// </summary>
        public void EndCenterUpdate() {
            _isCenterUpdateStart = false;
            _centerUpdate = null;
            _endCheck = null;

            ResetColliderInfo();
        }

        void FixedUpdate() {
            if (_isCenterUpdateStart) {
                // Inside FixedUpdate, Time.deltaTime returns the fixed step, so the delegate gets
                // the physics interval.
                Vector3 targetCenter = _centerUpdate(Time.deltaTime);
                _collider.center = targetCenter;
                // The end check runs after the new center is applied, so the last computed center
                // is set briefly before the reset replaces it with the default.
                if (_endCheck()) {
                    EndCenterUpdate();
                }
            }
        }
    }
}
