/*
 * Sight. An Eye looks along its transform's forward: a VisibleObject is seen through the first of
 * its raycast points (its own transform when it lists none) that lies inside the view cone, whose
 * full angle in degrees is viewRange (the sentry gives it its eye light's spot angle), nearer than
 * viewDistance, with nothing but the object's own colliders on the ray from the eye (triggers
 * ignored, raycastMask respected), and with a visibility of at least criticalVisibility.
 * Visibility is the object's own factor times 1 - distance / viewDistance: 1 at the eye, 0 at the
 * far end.
 */
using System;
using UnityEngine;

namespace CydaLin.Vision
{
	public struct VisionState
	{
		public Transform raycastPoint;
		public float visibility;
	}

	public class VisibleObject : ScriptableComponent
	{
		public Vector3 center;
		public float visibility = 1f;
		public Transform[] raycastPoints;

		public Vector3 worldCenter => transform.TransformPoint(center);
	}

	public class Eye : ScriptableComponent
	{
		public float viewRange = 60f;
		public float viewDistance = 20f;
		public float criticalVisibility;
		public LayerMask raycastMask = Physics.DefaultRaycastLayers;

		public void ForEachVisible(Action<VisibleObject, VisionState> action)
		{
			Vector3 eye = transform.position;
			foreach (VisibleObject target in FindObjectsOfType<VisibleObject>())
			{
				if (!target.enabled)
					continue;
				foreach (Transform point in target.raycastPoints.Length > 0 ? target.raycastPoints : new[] { target.transform })
				{
					Vector3 ray = point.position - eye;
					float distance = ray.magnitude;
					float visibility = target.visibility * (1f - distance / viewDistance);
					if (visibility < criticalVisibility || Vector3.Angle(transform.forward, ray) > viewRange * 0.5f)
						continue;
					if (Physics.Raycast(eye, ray, out RaycastHit hit, distance, raycastMask, QueryTriggerInteraction.Ignore) && !hit.collider.transform.IsChildOf(target.transform))
						continue;
					action(target, new VisionState { raycastPoint = point, visibility = visibility });
					break;
				}
			}
		}
	}
}
