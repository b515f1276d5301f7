// Stand-in for Unity's Rigidbody, Collision and ContactPoint and the physics step (the real engine
// cannot be had here): bodies integrate forces, velocity and spin each fixed step, with no collision
// response beyond pushing a moving body out of static and kinematic ones; the step then sends the
// trigger and collision messages of overlapping pairs.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

	public enum RigidbodyInterpolation { None }

	public class Rigidbody : Component
	{
		const float AngularDrag = 0.05f;

		[SerializeField] float m_Mass = 1f;
		[SerializeField] bool m_UseGravity = true;
		[SerializeField] bool m_IsKinematic;
		[SerializeField] RigidbodyInterpolation m_Interpolate;
		float _maxAngularVelocity = 7f;
		Vector3 _velocity, _angularVelocity, _acceleration, _velocityChange;
		Vector3? _movePosition;
		Quaternion? _moveRotation;

		public float mass { get { return m_Mass; } set { m_Mass = value; } }
		public bool useGravity { get { return m_UseGravity; } set { m_UseGravity = value; } }
		public bool isKinematic { get { return m_IsKinematic; } set { m_IsKinematic = value; } }
		public RigidbodyInterpolation interpolation { get { return m_Interpolate; } set { m_Interpolate = value; } }
		public float maxAngularVelocity { get { return _maxAngularVelocity; } set { _maxAngularVelocity = value; } }

		/// <summary>For a kinematic body, what its last MovePosition made of it over the step.</summary>
		public Vector3 velocity { get { return _velocity; } set { _velocity = value; } }

		/// <summary>Radians per second.</summary>
		public Vector3 angularVelocity { get { return _angularVelocity; } set { _angularVelocity = value; } }

		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

		/// <summary>The volume-weighted centre of the body's solid colliders (by their bounds).</summary>
		public Vector3 worldCenterOfMass
		{
			get
			{
				Vector3 sum = Vector3.zero;
				float total = 0f;
				foreach (Collider c in GetComponentsInChildren<Collider>())
					if (c.enabled && !c.isTrigger && c.attachedRigidbody == this)
					{
						Bounds b = c.bounds;
						float v = b.size.x * b.size.y * b.size.z + 1e-9f;
						sum += b.center * v;
						total += v;
					}
				return total > 0f ? sum / total : transform.position;
			}
		}

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			switch (mode)
			{
				case ForceMode.Force: _acceleration += force / m_Mass; break;
				case ForceMode.Acceleration: _acceleration += force; break;
				case ForceMode.Impulse: _velocityChange += force / m_Mass; break;
				default: _velocityChange += force; break;
			}
		}

		public void MovePosition(Vector3 position)
		{
			_movePosition = position;
		}

		public void MoveRotation(Quaternion rot)
		{
			_moveRotation = rot;
		}

		public Vector3 GetPointVelocity(Vector3 worldPoint)
		{
			return _velocity + Vector3.Cross(_angularVelocity, worldPoint - worldCenterOfMass);
		}

		// One fixed step. Moves requested by MovePosition/MoveRotation land first; a kinematic body
		// then takes the velocity of that move, a dynamic one integrates gravity, forces and spin.
		internal void Step(float dt)
		{
			Transform t = transform;
			Vector3 p0 = t.position;
			Quaternion r0 = t.rotation;
			if (_movePosition.HasValue)
				t.position = _movePosition.Value;
			if (_moveRotation.HasValue)
				t.rotation = _moveRotation.Value;
			if (m_IsKinematic)
			{
				_velocity = (t.position - p0) / dt;
				(t.rotation * Quaternion.Inverse(r0)).ToAngleAxis(out float angle, out Vector3 axis);
				_angularVelocity = axis * (angle * Mathf.Deg2Rad / dt);
			}
			else
			{
				_velocity += _velocityChange + (_acceleration + (m_UseGravity ? Physics.gravity : Vector3.zero)) * dt;
				_angularVelocity = Vector3.ClampMagnitude(_angularVelocity * (1f - AngularDrag * dt), _maxAngularVelocity);
				t.position += _velocity * dt;
				float w = _angularVelocity.magnitude;
				if (w > 0f)
					t.rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, _angularVelocity / w) * t.rotation;
			}
			_movePosition = null;
			_moveRotation = null;
			_acceleration = _velocityChange = Vector3.zero;
		}
	}

	public struct ContactPoint
	{
		Vector3 m_Point, m_Normal;
		Collider m_ThisCollider;

		internal ContactPoint(Vector3 point, Vector3 normal, Collider thisCollider)
		{
			m_Point = point;
			m_Normal = normal;
			m_ThisCollider = thisCollider;
		}

		/// <summary>On the other collider's surface.</summary>
		public Vector3 point { get { return m_Point; } }
		/// <summary>Points from the other collider toward this one.</summary>
		public Vector3 normal { get { return m_Normal; } }
		public Collider thisCollider { get { return m_ThisCollider; } }
	}

	/// <summary>A contact as one side sees it: the other collider and body, and one contact point.</summary>
	public class Collision
	{
		readonly ContactPoint[] _contacts;

		internal Collision(Collider self, Collider other, Vector3 relativeVelocity)
		{
			collider = other;
			rigidbody = other.attachedRigidbody;
			this.relativeVelocity = relativeVelocity;
			Geo.Contact(self.shape, other.shape, out Vector3 point, out Vector3 normal);
			_contacts = new[] { new ContactPoint(point, normal, self) };
		}

		public Collider collider { get; }
		public Rigidbody rigidbody { get; }
		/// <summary>This side's velocity less the other's.</summary>
		public Vector3 relativeVelocity { get; }
		public GameObject gameObject { get { return rigidbody ? rigidbody.gameObject : collider.gameObject; } }
		/// <summary>A new array on each call, as Unity's.</summary>
		public ContactPoint[] contacts { get { return (ContactPoint[])_contacts.Clone(); } }
	}

	internal static partial class EngineLoop
	{
		// Pairs touching after the last step, keyed by their collider ids (smaller first), with
		// whether the pair is a trigger pair.
		static Dictionary<(long, long), (Collider a, Collider b, bool trigger)> _touching = new Dictionary<(long, long), (Collider, Collider, bool)>();

		static partial void PhysicsStep()
		{
			foreach (Rigidbody body in Object.AllLive<Rigidbody>())
				if (body.gameObject.activeInHierarchy)
					body.Step(Time.fixedDeltaTime);

			var colliders = Object.AllLive<Collider>().Where(c => c.active).Select(c => (c, body: c.attachedRigidbody, shape: c.shape)).ToList();
			var bounds = colliders.Select(x => x.shape.bounds).ToList();
			var now = new Dictionary<(long, long), (Collider a, Collider b, bool trigger)>();
			for (int i = 0; i < colliders.Count; i++)
			{
				var (a, ra, sa) = colliders[i];
				if (ra == null)
					continue;
				for (int j = 0; j < colliders.Count; j++)
				{
					var (b, rb, sb) = colliders[j];
					// Each pair once: from its first body-carrying side.
					if (j == i || (rb != null && j < i) || ra == rb || !bounds[i].Intersects(bounds[j]))
						continue;
					bool trigger = a.isTrigger || b.isTrigger;
					// Triggers need a body on either side; solid pairs a body that is not kinematic.
					if ((trigger || !ra.isKinematic || (rb && !rb.isKinematic)) && Geo.Overlap(sa, sb))
						now[a._id < b._id ? (a._id, b._id) : (b._id, a._id)] = a._id < b._id ? (a, b, trigger) : (b, a, trigger);
				}
			}
			var before = _touching;
			_touching = now;
			// As Unity, messages see the poses after the push-out and the velocities of the impact.
			var impact = now.Where(p => !p.Value.trigger).ToDictionary(p => p.Key, p => Velocity(p.Value.a) - Velocity(p.Value.b));
			foreach (var pair in now.Values)
				if (!pair.trigger)
					Separate(pair.a, pair.b);
			foreach (var pair in now)
				Dispatch(pair.Value, before.TryGetValue(pair.Key, out var old) && old.trigger == pair.Value.trigger ? "Stay" : "Enter", impact.GetValueOrDefault(pair.Key));
			// A pair left because a collider was destroyed, disabled or deactivated is dropped
			// without a message, as Unity did.
			foreach (var pair in before)
				if (!now.ContainsKey(pair.Key) && pair.Value.a && pair.Value.a.active && pair.Value.b && pair.Value.b.active)
					Dispatch(pair.Value, "Exit", Velocity(pair.Value.a) - Velocity(pair.Value.b));
		}

		// The contact response the project needs: a body that is not kinematic is pushed out of a
		// solid collider that has no moving body (static or kinematic), keeping a millimetre of
		// contact, and loses its velocity into that surface relative to the surface's own, so that it
		// rests on floors and rides platforms. Two moving bodies pass through.
		static void Separate(Collider a, Collider b)
		{
			Rigidbody ra = a ? a.attachedRigidbody : null, rb = b ? b.attachedRigidbody : null;
			bool da = ra && !ra.isKinematic, db = rb && !rb.isKinematic;
			if (da == db || !a.active || !b.active)
				return;
			if (db)
			{
				(a, b) = (b, a);
				ra = rb;
			}
			Shape sa = a.shape, sb = b.shape;
			if (!Geo.Overlap(sa, sb))
				return;
			float depth = Geo.Depth(sa, sb, out Vector3 n);
			ra.transform.position += n * Mathf.Max(depth - 1e-3f, 0f);
			Rigidbody surface = b.attachedRigidbody;
			float into = Vector3.Dot(ra.velocity - (surface ? surface.velocity : Vector3.zero), n);
			if (into < 0f)
				ra.velocity -= n * into;
		}

		static void Dispatch((Collider a, Collider b, bool trigger) pair, string phase, Vector3 relativeVelocity)
		{
			Collider a = pair.a, b = pair.b;
			if (!a || !b)
				return;
			if (pair.trigger)
			{
				SendTrigger(a, b, "OnTrigger" + phase);
				SendTrigger(b, a, "OnTrigger" + phase);
				return;
			}
			SendCollision(a, b, "OnCollision" + phase, relativeVelocity);
			SendCollision(b, a, "OnCollision" + phase, -relativeVelocity);
		}

		static Vector3 Velocity(Collider c)
		{
			Rigidbody body = c.attachedRigidbody;
			return body ? body.velocity : Vector3.zero;
		}

		// To the collider's object, and to its body's object when the collider is on a child.
		static void SendTrigger(Collider self, Collider other, string message)
		{
			SendAll(self.gameObject, message, other);
			Rigidbody body = self.attachedRigidbody;
			if (body && body.gameObject != self.gameObject)
				SendAll(body.gameObject, message, other);
		}

		// To the body's object (the collider's own when it has no body).
		static void SendCollision(Collider self, Collider other, string message, Vector3 relativeVelocity)
		{
			if (!self || !other)
				return;
			Rigidbody body = self.attachedRigidbody;
			SendAll(body ? body.gameObject : self.gameObject, message, new Collision(self, other, relativeVelocity));
		}

		// Every MonoBehaviour of the object, disabled ones too, as Unity sends physics messages.
		static void SendAll(GameObject go, string message, object arg)
		{
			foreach (MonoBehaviour m in go.GetComponents<MonoBehaviour>())
				if (m)
					Send(m, message, arg);
		}
	}
}
