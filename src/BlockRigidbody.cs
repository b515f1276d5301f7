/*
 * Drives a rigidbody along its own up axis between two local heights and passes its changes in
 * speed on to bodies resting on it. Contacts are gathered in OnCollisionStay during the physics
 * step and consumed by the next Move call; each Move applies the velocity change to those bodies
 * and then clears both lists.
 */
using System.Collections.Generic;
using UnityEngine;
using CydaLin;

namespace Z
{
	public class BlockRigidbody : ScriptableComponent
	{
		Rigidbody _rigidbody;
		List<Rigidbody> _contactObjects = new List<Rigidbody>(4);
		List<Vector3> _contactNormals = new List<Vector3>(4);
		Vector3 _lastVelocity;

		public bool isMoving
		{
			get
			{
				return _lastVelocity.sqrMagnitude > 0;
			}
		}
		public Vector3 velocity
		{
			get
			{
				return _lastVelocity;
			}
		}

		void Awake()
		{
			_rigidbody = GetComponent<Rigidbody>();
		}

		void OnCollisionStay(Collision collision)
		{
			Rigidbody rigidbody = collision.rigidbody;
			if (rigidbody)
			{
				if (!_contactObjects.Contains(rigidbody))
				{
					Gravity gravity = rigidbody.GetComponent<Gravity>();
					if (gravity)
					{
						ContactPoint[] points = collision.contacts;
						for (int i = 0; i < points.Length; i++)
						{
							// A body is recorded only if it has Gravity and a contact normal whose
							// dot product with its gravity acceleration exceeds 5, at most once
							// per step, together with the first normal that qualifies.
							if (Vector3.Dot(points[i].normal, gravity.acceleration) > 5f)
							{
								if (collision.gameObject.layer == Layers.BiontSmoothCollider && AxisUtility.RelationBetween(gravity.upAxis, AxisUtility.FromVector(transform.up)) == AxisRelation.Perpendicular)
								{
									continue;
								}

								_contactObjects.Add(rigidbody);
								_contactNormals.Add(points[i].normal);
								break;
							}
						}
					}
				}
			}
		}

		public bool Move(float absSpeed, float minY, float maxY, bool direction)
		{
			float speed = direction ? absSpeed : -absSpeed;
			if (absSpeed != 0)
			{
				float moveDistance = speed * Time.deltaTime;
				float currentPosition = transform.localPosition.y;
				float nextPosition = currentPosition + moveDistance;
				if (direction)
				{
					// The last step is clamped to land exactly on the limit: with speed 3 and a
					// 0.02 s step, starting at 1.98 toward a max of 2, the step shrinks to 0.02,
					// speed becomes 1 and the returned direction flips.
					if (nextPosition >= maxY)
					{
					    moveDistance = maxY - currentPosition;
						speed = moveDistance / Time.deltaTime;

						direction = false;
					}
				}
				else
				{
					if (nextPosition <= minY)
					{
						moveDistance = minY - currentPosition;
						speed = moveDistance / Time.deltaTime;

						direction = true;
					}
				}

				_rigidbody.MovePosition(transform.up * moveDistance + transform.position);
			}

			UpdateContactObjects(transform.up * speed);
			return direction;
		}

		void UpdateContactObjects(Vector3 velocity)
		{
			Vector3 deltaVelocity = velocity - _lastVelocity;
			_lastVelocity = velocity;
			float deltaVelocityMag = deltaVelocity.magnitude;
			// The threshold keeps the division below away from a near-zero magnitude.
			if (Mathf.Abs(deltaVelocityMag) > 0.000001f)
			{
				for (int i = 0; i < _contactObjects.Count; i++)
				{
					// The factor is clamp01(cos + 1) for the angle between the contact normal and
					// the velocity change: 1 when they are aligned or perpendicular, falling to 0
					// as they point opposite.
					_contactObjects[i].AddForce(deltaVelocity * Mathf.Clamp01(Vector3.Dot(_contactNormals[i], deltaVelocity) / deltaVelocityMag + 1), ForceMode.VelocityChange);
				}
			}

			_contactObjects.Clear();
			_contactNormals.Clear();
		}
	}
}
