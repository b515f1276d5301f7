/*
 * Predicts a thrown object's path under constant acceleration and tests it for collisions. The
 * position and velocity formulas give the exact point on the parabola at any time. The cast
 * methods approximate the arc with straight segments deltaTime apart and sweep a sphere or box
 * along each one. The path methods step through the segments from time zero and stop at the first
 * hit.
 */
using UnityEngine;

namespace Z {
    public class ThrowObjectPathUtility {

        public static Vector3 CalculateTragetPosition(
            Vector3 startPosition,
            Vector3 startVelocity,
            Vector3 acceleratedVelocity,
            float time
        ) {
            // Uses p0 + v t + a t²/2. Example: start at 0 with velocity (0, 10, 0), acceleration
            // (0, -10, 0) and time 1 gives (0, 5, 0).
            return startPosition + startVelocity * time + 0.5f * acceleratedVelocity * time * time;
        }

        public static Vector3 CalculateTargetVelocity(
            Vector3 startVelocity,
            Vector3 acceleratedVelocity,
            float time
        ) {
            // The same example gives zero velocity at time 1, the top of the arc.
            return startVelocity + acceleratedVelocity * time;
        }

        public static bool SphereCastNextPosition(
            Vector3 startPosition,
            Vector3 startVelocity,
            Vector3 acceleratedVelocity,
            float radius,
            float time,
            float deltaTime,
            out RaycastHit raycastHit,
            LayerMask layers
        ) {
            Vector3 positionA = CalculateTragetPosition(startPosition, startVelocity, acceleratedVelocity, time);
            Vector3 positionB = CalculateTragetPosition(startPosition, startVelocity, acceleratedVelocity, time + deltaTime);
            Vector3 delta = positionB - positionA;
            // The sweep follows the straight chord from time to time + deltaTime, and the hit's
            // distance is measured from positionA along it.
            return Physics.SphereCast(positionA, radius, delta, out raycastHit, delta.magnitude, layers);
        }

        public static bool SphereCastAllPath(
            Vector3 startPosition,
            Vector3 startVelocity,
            Vector3 acceleratedVelocity,
            float radius,
            float timeSpan,
            float deltaTime,
            out RaycastHit raycastHit,
            LayerMask layers
        ) {
            float time = 0.0f;
            // The last segment starts before timeSpan but may end past it. With timeSpan 1 and
            // deltaTime 0.3, sweeps start at 0, 0.3, 0.6 and 0.9, covering up to 1.2.
            while (time < timeSpan) {
                if (SphereCastNextPosition(startPosition, startVelocity, acceleratedVelocity, radius, time, deltaTime, out raycastHit, layers)) {
                    return true;
                }
                time += deltaTime;
            }
            // On a miss, the out hit is a default value, so its collider is null.
            raycastHit = new RaycastHit();
            return false;
        }

        public static bool BoxCastNextPosition(
            Vector3 startPosition,
            Vector3 startVelocity,
            Vector3 acceleratedVelocity,
            Vector3 halfExtents,
            Quaternion orientation,
            float time,
            float deltaTime,
            out RaycastHit raycastHit,
            LayerMask layers
        ) {
            Vector3 positionA = CalculateTragetPosition(startPosition, startVelocity, acceleratedVelocity, time);
            Vector3 positionB = CalculateTragetPosition(startPosition, startVelocity, acceleratedVelocity, time + deltaTime);
            Vector3 delta = positionB - positionA;
            return Physics.BoxCast(positionA, halfExtents, delta, out raycastHit, orientation, delta.magnitude, layers);
        }

        public static bool BoxCastAllPath(
            Vector3 startPosition,
            Vector3 startVelocity,
            Vector3 acceleratedVelocity,
            Vector3 halfExtents,
            Quaternion orientation,
            float timeSpan,
            float deltaTime,
            out RaycastHit raycastHit,
            out Vector3 collisionPosition,
            LayerMask layers
        ) {
            float time = 0.0f;
            while (time < timeSpan) {
                if (BoxCastNextPosition(startPosition, startVelocity, acceleratedVelocity, halfExtents, orientation, time, deltaTime, out raycastHit, layers)) {
                    Vector3 positionA = CalculateTragetPosition(startPosition, startVelocity, acceleratedVelocity, time);
                    Vector3 positionB = CalculateTragetPosition(startPosition, startVelocity, acceleratedVelocity, time + deltaTime);
                    Vector3 delta = positionB - positionA;
                    // Moves from the segment start along the sweep direction by the hit distance.
                    // This gives the box centre at the moment of contact rather than the contact
                    // point on the surface.
                    collisionPosition = positionA + delta.normalized * raycastHit.distance;
                    return true;
                }
                time += deltaTime;
            }
            collisionPosition = Vector3.zero;
            raycastHit = new RaycastHit();
            return false;
        }
    }
}
