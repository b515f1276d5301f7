/*
 * Scores an inductor as a place to put down a held object and plays the put-on interaction. Only a
 * player who is holding something gets a positive score, and the interaction's animation event
 * ends the hold.
 */
using UnityEngine;
using CydaLin;

namespace Z
{
    public class InteractiveInductor : InteractiveObject
    {
        protected override void Awake()
        {
            base.Awake();
            _type = InteractiveObjectType.Inductor;
        }

        public override float CalculateInteractiveFactor(Transform player, MovePose pose, bool isHolding)
        {
            if (!isHolding)
            {
                return 0f;
            }

            InteractiveSettings s = InteractiveSettings.instance;
            Vector3 up = AxisUtility.ToVector(Gravity.globalUpAxis);
            Vector3 v = transform.position - player.position;
            Vector3 vp = Vector3.ProjectOnPlane(v, up);
            float lp = v.magnitude;
            // The angle is scaled by distance over interactiveRadius: with a radius of 2, a target
            // 1 away at 40 degrees counts as 20, and beyond the radius the full angle counts. lp
            // is the straight-line distance, not the in-plane one.
            float angleInPlane = Vector3.Angle(player.forward, vp) * Mathf.Clamp01(lp / s.inductor.interactiveRadius);
            if (angleInPlane <= s.inductor.maxAngle && lp <= s.inductor.maxDistanceInPlane)
            {
                Vector3 vv = Vector3.Project(v, up);
                // This is the signed height of the inductor along the gravity up axis, negative
                // when it is below the player.
                float height = vv.magnitude * Mathf.Sign(Vector3.Dot(vv, up));
                if (height >= s.inductor.minHeight && height <= s.inductor.maxHeight)
                {
                    if (!CheckBairrier(player))
                    {
                        // A lower score is better, because FindInteractiveTarget picks the
                        // smallest positive score.
                        return angleInPlane * s.inductor.angleInPlaneFactor + lp * s.inductor.distanceInPlaneFactor;
                    }
                }
            }

            return 0f;
        }

        public override float GetSafeDistance()
        {
            return 0f;
        }

        public override void InteractStart(IInteracter target)
        {
            target.PlayInteractAnimation(InteractAnimationType.PutOn);
            target.UseDefaultAdjustInfo(InteractiveSettings.instance.inductor.interactMinDistance, InteractiveSettings.instance.inductor.interactMaxDistance);
        }

        public override void InteractEnd()
        {
        }

        public override void OnInteractEvent(IInteracter target)
        {
            target.EndHold();
        }
    }
}
