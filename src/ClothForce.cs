/*
 * Feeds the attached Cloth an external acceleration made of scaled gravity plus a drag term
 * against the transform's own movement, and resets its motion baseline whenever the heroine is
 * teleported or starts playing.
 */
using UnityEngine;

namespace Z {
    public class ClothForce : MonoBehaviour {

        public Gravity gravity;

        public float gravityScale = 0.5f;
        public float drag = 20;

        Cloth _cloth;

        Vector3 _lastPosition;

        Vector3 _position;

        void Awake() {
            _cloth = GetComponent<Cloth>();
            // Girl.instance is set in Girl's Awake, so Girl must have awoken before this
            // component.
            Girl.instance.onTransport += ResetLastPosition;
            Girl.instance.onStartPlaying += ResetLastPosition;

            ResetLastPosition();
        }

        void ResetLastPosition() {
            _lastPosition = transform.position;
        }

        void FixedUpdate() {
            if (_cloth.enabled) {
                _position = transform.position;
                // (_lastPosition - _position) / dt is minus the velocity, so the drag pushes cloth
                // against motion: moving 0.1 in a 0.02 s step gives speed 5, times drag 20, which
                // is an acceleration of 100 opposing the move.
                _cloth.externalAcceleration = gravity.acceleration * gravityScale +
                    (_lastPosition - _position) / Time.fixedDeltaTime * drag;
                // Without the resets on transport and start, the first step after a teleport would
                // treat the jump as an enormous velocity.
                _lastPosition = _position;
            }
        }
    }
}
