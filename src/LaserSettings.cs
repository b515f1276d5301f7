/*
 * Serializable laser tuning: a maximum distance, a hurt speed and an attack LayerMask.
 */
using UnityEngine;

namespace Z
{
    [System.Serializable]
    public struct LaserSettings
    {
        public float maxDistance;
        public float hurtSpeed;
        public LayerMask attackMask;
    }
}
