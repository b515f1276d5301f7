/*
 * Makes a Portal usable by a player who is not holding anything. It scores itself like other
 * interactive objects, with an extra vertical term. On start it subscribes the interacter's
 * TransportEnd to the portal's finish event, and the animation event starts the transport to
 * _target. InteractEnd unsubscribes and clears the interacter, so it must follow InteractStart.
 */
using UnityEngine;
using CydaLin;

namespace Z
{
    public class InteractivePortal : InteractiveObject
    {
        [SerializeField]
        private Portal _portal;

        [SerializeField]
        private Transform _target;
        private Quaternion _targetRotation;

        private IInteracter _interacter;

        public override float CalculateInteractiveFactor(Transform player, MovePose pose, bool isHolding)
        {
            if (!_portal.interactable || isHolding)
            {
                return 0f;
            }

            BaseInteractiveSettings s = InteractiveSettings.instance.portal;
            Vector3 up = AxisUtility.ToVector(Gravity.globalUpAxis);
            Vector3 v = transform.position - player.position;
            Vector3 vp = Vector3.ProjectOnPlane(v, up);
            float lp = v.magnitude;
            float angleInPlane = Vector3.Angle(player.forward, vp) * Mathf.Clamp01(lp / s.interactiveRadius);
            if (angleInPlane <= s.maxAngle && lp <= s.maxDistanceInPlane)
            {
                Vector3 vv = Vector3.Project(v, up);
                float height = vv.magnitude * Mathf.Sign(Vector3.Dot(vv, up));
                if (height >= s.minHeight && height <= s.maxHeight)
                {
                    if (!CheckBairrier(player))
                    {
                        // v - vp is the vertical part of v, measured against a point
                        // playerStartHight along the player's up. With a height of 0.65 and the
                        // portal 0.65 above along that same axis, this term is 0.
                        float verticalDistance = (player.up * InteractiveSettings.instance.playerStartHight - (v - vp)).magnitude;

                        return angleInPlane * s.angleInPlaneFactor + lp * s.distanceInPlaneFactor + verticalDistance * s.distanceInVerticalFactor;
                    }
                }
            }

            return 0f;
        }

        public override void InteractEnd()
        {
            _portal.onTransportFinished -= _interacter.TransportEnd;
            _interacter = null;
        }

        public override void InteractStart(IInteracter target)
        {
            _interacter = target;
            _portal.onTransportFinished += target.TransportEnd;
            target.SetAnimationAdjustInfo(transform.position, transform.rotation);
            target.PlayInteractAnimation(InteractAnimationType.Protal);
        }

        public override void OnInteractEvent(IInteracter target)
        {
            // BeginTransport starts nothing and returns false while the portal is not
            // interactable.
            _portal.BeginTransport(_target.position, _target.rotation);
        }

        public override float GetSafeDistance()
        {
            return 0f;
        }
    }
}
