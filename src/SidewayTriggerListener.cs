/*
 * Receives sideway trigger callbacks and copies them onto the girl character. Entering or staying
 * records the current collider and picks which leg leads into the passage. Leaving clears that
 * collider and records the one that was left.
 */
using UnityEngine;

namespace Z {
    public class SidewayTriggerListener : MonoBehaviour {
        [SerializeField] GirlCharacter _girl;

        public void OnSidewayTriggerEnter(SidewayTrigger trigger, BoxCollider collider) {
            _girl.sidewayTriggerIn = collider;
            UpdateEntrySidewayLeg(trigger);
        }

        public void OnSidewayTriggerStay(SidewayTrigger trigger, BoxCollider collider) {
            _girl.sidewayTriggerIn = collider;
            // Repeated on every stay so the leg choice follows the character turning inside the
            // trigger.
            UpdateEntrySidewayLeg(trigger);
        }

        public void OnSidewayTriggerExit(SidewayTrigger trigger, BoxCollider collider) {
            _girl.sidewayTriggerIn = null;
            _girl.sidewayTriggerExit = collider;
        }

        void UpdateEntrySidewayLeg(SidewayTrigger trigger) {
            if (trigger) {
                switch (trigger.orientation) {
                    case SidewayWallOrientation.Both:
                        // Facing along the trigger's right axis (a dot product above zero) selects
                        // the right leg. Facing against it, or square to it, selects the left.
                        if (Vector3.Dot(transform.forward, trigger.transform.right) > 0.0f) {
                            _girl.entrySidewayUseLeftLeg = false;
                        } else {
                            _girl.entrySidewayUseLeftLeg = true;
                        }
                        break;
                    case SidewayWallOrientation.Left:
                        _girl.entrySidewayUseLeftLeg = false;
                        break;
                    case SidewayWallOrientation.Right:
                        _girl.entrySidewayUseLeftLeg = true;
                        break;
                }
            }
        }
    }
}
