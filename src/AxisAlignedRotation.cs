/*
 * Snaps a rotation to the nearest of the 24 orientations whose forward and up both lie along world
 * axes, the grid-aligned turns of a cube. The table is built once in the static constructor, and
 * GetNearestRotation scans it for the smallest angle.
 */
using UnityEngine;

namespace Z
{
    struct AxisAlignedRotation
    {
        static Quaternion[] _rotations;

        static AxisAlignedRotation()
        {
            // Each of the six forward directions is paired with the four up directions
            // perpendicular to it, giving the 24 entries the scan below expects.
            _rotations = new Quaternion[]{
            Quaternion.LookRotation(Vector3.forward, Vector3.up),
            Quaternion.LookRotation(Vector3.forward, Vector3.down),
            Quaternion.LookRotation(Vector3.forward, Vector3.right),
            Quaternion.LookRotation(Vector3.forward, Vector3.left),

            Quaternion.LookRotation(Vector3.back, Vector3.up),
            Quaternion.LookRotation(Vector3.back, Vector3.down),
            Quaternion.LookRotation(Vector3.back, Vector3.right),
            Quaternion.LookRotation(Vector3.back, Vector3.left),

            Quaternion.LookRotation(Vector3.up, Vector3.forward),
            Quaternion.LookRotation(Vector3.up, Vector3.back),
            Quaternion.LookRotation(Vector3.up, Vector3.right),
            Quaternion.LookRotation(Vector3.up, Vector3.left),

            Quaternion.LookRotation(Vector3.down, Vector3.forward),
            Quaternion.LookRotation(Vector3.down, Vector3.back),
            Quaternion.LookRotation(Vector3.down, Vector3.right),
            Quaternion.LookRotation(Vector3.down, Vector3.left),

            Quaternion.LookRotation(Vector3.right, Vector3.forward),
            Quaternion.LookRotation(Vector3.right, Vector3.back),
            Quaternion.LookRotation(Vector3.right, Vector3.up),
            Quaternion.LookRotation(Vector3.right, Vector3.down),

            Quaternion.LookRotation(Vector3.left, Vector3.forward),
            Quaternion.LookRotation(Vector3.left, Vector3.back),
            Quaternion.LookRotation(Vector3.left, Vector3.up),
            Quaternion.LookRotation(Vector3.left, Vector3.down)
        };
        }
        public static Quaternion GetNearestRotation(Quaternion rotation)
        {
            // Linear scan in which only a strictly smaller angle replaces the choice, so ties go
            // to the earlier entry. For a turn of 40 degrees about up, identity (40 degrees away)
            // beats facing right (50 degrees).
            float minAngle = float.MaxValue;
            int index = -1;
            for (int i = 0; i < 24; i++)
            {
                var a = Quaternion.Angle(rotation, _rotations[i]);
                if (a < minAngle)
                {
                    index = i;
                    minAngle = a;
                }
            }

            // index is always set, since every angle is below float.MaxValue.
            return _rotations[index];
        }
    }
}
