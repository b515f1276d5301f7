/*
 * Contract for holdable objects: exposes its Transform and Rigidbody and receives hold start, hold
 * end and throw calls.
 */
using UnityEngine;

namespace Z
{
    public interface ICanBeHoldObject
    {
        Transform GetTransform();
        Rigidbody GetRigidbody();
        void StartMoveByPhysics();

        void HoldStart(IHolder holder);
        void HoldEnd();
        void ThrowOut(Vector3 velocity, Vector3 outPosition, Quaternion rotation);
    }
}
