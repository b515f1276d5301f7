/*
 * Lets the player press a dispenser to request a new cube. It scores only while the dispenser is
 * idle and the player holds nothing, using the angle, distance and height limits from the cum
 * settings. The press event calls NewCuby, which itself ignores requests during a running cycle.
 */
using UnityEngine;
using CydaLin;

namespace Z
{
	public class InteractiveCum : InteractiveObject
	{
		Cum _cum;

		protected override void Awake()
		{
			_cum = GetComponent<Cum>();
			_type = InteractiveObjectType.Cum;
			base.Awake();
		}

		public override float CalculateInteractiveFactor(Transform player, MovePose pose, bool isHolding)
		{
			if (_cum.isWorking || isHolding)
			{
				return 0;
			}

			InteractiveSettings settings = InteractiveSettings.instance;

			Vector3 up = AxisUtility.ToVector(Gravity.globalUpAxis);

			Vector3 offset = this.transform.position - player.position;
			Vector3 offsetInPlane = Vector3.ProjectOnPlane(offset, up);
			float distanceInPlane = offsetInPlane.magnitude;
			// The angle is scaled by distance over interactiveRadius, clamped to 1, so nearby
			// presses tolerate a wider facing angle.
			float angleInPlane = Vector3.Angle(player.forward, offsetInPlane) * Mathf.Clamp01(distanceInPlane / settings.cum.interactiveRadius);

			if (angleInPlane <= settings.cum.maxAngle && distanceInPlane <= settings.cum.maxDistanceInPlane)
			{
				Vector3 offsetInVertical = Vector3.Project(offset, up);
				float distanceInVertical = offsetInVertical.magnitude * Mathf.Sign(Vector3.Dot(offsetInVertical, up));

				if (distanceInVertical >= settings.cum.minHeight && distanceInVertical <= settings.cum.maxHeight)
				{
					if (CheckBairrier(player))
					{
						return 0;
					}

					// Same weighted score as the cube's, using the dispenser weights; every
					// rejected case returns 0.
					return angleInPlane * settings.cum.angleInPlaneFactor + distanceInPlane * settings.cum.distanceInPlaneFactor + (player.up * settings.playerStartHight - (offset - offsetInPlane)).magnitude * settings.cum.distanceInVerticalFactor;
				}
			}

			return 0;
		}

		public override float GetSafeDistance()
		{
			return 0;
		}

		public override void InteractStart(IInteracter target)
		{
			target.PlayInteractAnimation(InteractAnimationType.Press);
			target.UseDefaultAdjustInfo(InteractiveSettings.instance.cum.interactMinDistance, InteractiveSettings.instance.cum.interactMaxDistance);
			// The press target is the dispenser's own position.
			target.SetPressPosition(transform.position);
		}

		public override void InteractEnd()
		{

		}

		public override void OnInteractEvent(IInteracter target)
		{
			_cum.NewCuby();
		}
	}
}
