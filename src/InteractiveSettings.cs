/*
 * Tuning values for interaction scoring, held in a singleton asset reached through
 * InteractiveSettings.instance, with one BaseInteractiveSettings block for each kind of target.
 */
using UnityEngine;
using CydaLin;

namespace Z
{
    [System.Serializable]
    public class BaseInteractiveSettings
    {
        /// <summary>
        /// minHeight and maxHeight bound the target's signed height along the up axis. maxAngle and
        /// maxDistanceInPlane bound the weighted angle and the distance.
        /// </summary>
        public float minHeight;

        public float maxHeight;

        public float maxAngle;

        public float maxDistanceInPlane;

        public float interactMinDistance;

        public float interactMaxDistance;

        /// <summary>
        /// The factor fields weight the angle, distance and vertical terms that are summed into the
        /// score, where lower wins.
        /// </summary>
        public float distanceInPlaneFactor;

        public float distanceInVerticalFactor;

        public float angleInPlaneFactor;

        public float interactiveRadius;
    }

    [System.Serializable]
    public class CubyInteractiveSettings : BaseInteractiveSettings
    {
        public float maxSqrMagnitudeOfRelativeHorzontalVelocity;

        public float maxSqrMagnitudeOfRelativeVerticalVelocity;

        public float crouchMaxDistanceInPlane;

        public float maxDistanceForPlatform;

        public float platformNearDistance;
    }

    public class InteractiveSettings : ScriptableAssetSingletonWithEditor<InteractiveSettings>
    {
        /// <summary>
        /// This is the height along the player's up axis that InteractivePortal measures vertical
        /// offset against.
        /// </summary>
        public float playerStartHight = 0.65f;

        public LayerMask barrierMask;
        public Vector3 raycastPlayerOffset = new Vector3(0f, 1.15f, 0f);

        [Space]
        public CubyInteractiveSettings cuby;

        [Space]
        public BaseInteractiveSettings cum;

        [Space]
        public BaseInteractiveSettings inductor;

        [Space]
        public BaseInteractiveSettings portal;
    }
}
