/*
 * Holds orientation and contact helpers: one maps an up axis to Euler angles, and the other
 * estimates where a collider meets a plane.
 */
using UnityEngine;

namespace Z {
    public struct Utility {

        public static Vector3 UpAxisToEulerAngles(CydaLin.Axis up) {
            switch (up) {
                case CydaLin.Axis.Left: return new Vector3(0.0f, 0.0f, 90.0f);
                case CydaLin.Axis.Right: return new Vector3(0.0f, 0.0f, -90.0f);
                case CydaLin.Axis.Up: return new Vector3(0.0f, 0.0f, 0.0f);
                case CydaLin.Axis.Down: return new Vector3(0.0f, 0.0f, 180.0f);
                case CydaLin.Axis.Forward: return new Vector3(90.0f, 0.0f, 0.0f);
                default: return new Vector3(-90.0f, 0.0f, 0.0f);
            }
        }

        public static Vector3 GetContactPoint(Collider collider, Vector3 planePoint, Vector3 planeNormal, int iterations = 3) {
            // Starts from the bounds centre. Each pass takes the collider point closest to the
            // current guess and projects it with Kit.ProjectOnPlane using planePoint and
            // planeNormal. With zero iterations, the projected centre is returned.
            Vector3 point = CydaLin.Kit.ProjectOnPlane(collider.bounds.center, planePoint, planeNormal);
            while (iterations-- > 0) {
                point = CydaLin.Kit.ProjectOnPlane(collider.ClosestPoint(point), planePoint, planeNormal);
            }
            return point;
        }
    }
}
