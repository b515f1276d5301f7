/*
 * Extends IHolder with interaction calls for position and pose adjustment, a press point, a height
 * flag, an animation to play and a transport result.
 */
using UnityEngine;
using Z;

public interface IInteracter : IHolder
{
    void UseDefaultAdjustInfo(float minDistance, float maxDistance);
    void SetAnimationAdjustInfo(Vector3 position, Quaternion rotation);
    void SetPressPosition(Vector3 position);
    void SetObjectIsOnHigh(bool isOnHigh);
    void PlayInteractAnimation(InteractAnimationType type);
    void TransportEnd(bool isSuccess);
}

public enum InteractAnimationType
{
    None = -1,
    TakeUp,
    Press,
    /// <summary>
    /// The explicit 3 skips 2, so Protal becomes 4.
    /// </summary>
    PutOn = 3,
    Protal,
}
