/*
 * Keeps a registry of enabled cubes that FindInBounds searches, and handles a cube's death and its
 * impact sounds. Health's death event deactivates the cube, which also drops it from the registry
 * through OnDisable. It then spawns a pooled explosion carrying the cube's position, gravity and
 * velocity, releases the global reversed-gravity slot if this cube held it, and emits a sound.
 */
using System.Collections.Generic;
using UnityEngine;
using CydaLin;
using CydaLin.Audition;

namespace Z
{
	public class Cuby : SceneObject
	{
		[SerializeField]
		Cum _cum;

		Rigidbody _rigidbody;
		Gravity _gravity;
		Collider _collider;

		static List<Cuby> _list = new List<Cuby>(4);

		public int cumID
		{
			get
			{
				return _cum.ID;
			}
		}

		public bool holdingMode
		{
			set
			{
				// Holding disables the collider so a carried cube does not collide with anything.
				_collider.enabled = !value;
			}
		}

		void Awake()
		{
			_rigidbody = GetComponent<Rigidbody>();
			_gravity = GetComponent<Gravity>();
			_collider = GetComponent<Collider>();
			GetComponent<Health>().onDead += OnDead;
		}

		void OnEnable()
		{
			_list.Add(this);
		}

		void OnDisable()
		{
			_list.Remove(this);
		}

		void OnDead(Health h)
		{
			gameObject.SetActive(false);
			ExplosionEffect effect = Pools.cubyExplosion.TakeOut().GetComponent<ExplosionEffect>();
			effect.StartEffect(transform.position, transform.rotation, _gravity.acceleration, _rigidbody.velocity);
			if (Gravity.reversedObject == _gravity)
			{
				Gravity.reversedObject = null;
			}

			SoundSource.MakeASound(transform.position, SoundTypes.Explosion, CommonSettings.instance.audition.cubyOrSentryExplosionVolume, 0, 1);
		}

		void OnCollisionEnter(Collision collision)
		{
			if (collision.gameObject.layer != Layers.BiontSmoothCollider)
			{
				SoundSource.MakeASound(transform.position, SoundTypes.Collision, CommonSettings.instance.audition.collisionVolumeCurve.Evaluate(collision.relativeVelocity.magnitude), 0, 1);
			}
		}

		/// <summary>
		/// Returns the first registered cube strictly inside the box, in registration order, or
		/// null; a cube lying exactly on a face does not count.
		/// </summary>
		public static Cuby FindInBounds(Vector3 boundsMin, Vector3 boundsMax)
		{
			foreach (var cuby in _list)
			{
				Vector3 position = cuby.transform.position;
				if (position.x > boundsMin.x && position.y > boundsMin.y && position.z > boundsMin.z &&
					position.x < boundsMax.x && position.y < boundsMax.y && position.z < boundsMax.z)
				{
					return cuby;
				}
			}

			return null;
		}
	}
}
