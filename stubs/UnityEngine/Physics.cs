// Stand-in for Unity's UnityEngine.Physics queries (the real engine cannot be had here): rays,
// sweeps and overlaps answered by geometry against the enabled colliders of active objects, with
// layer masks and QueryTriggerInteraction; LayerMask and RaycastHit.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Unity's enum also has Collide, which makes a query always hit triggers; this stub has only
	/// these two values.
	/// </summary>
	public enum QueryTriggerInteraction { UseGlobal, Ignore }

	public struct LayerMask
	{
		[SerializeField] int m_Mask;

		public int value
		{
			get { return m_Mask; }
			set { m_Mask = value; }
		}

		public static implicit operator int(LayerMask mask) => mask.m_Mask;
		public static implicit operator LayerMask(int mask) => new LayerMask { m_Mask = mask };
	}

	/// <summary>
	/// Unity's RaycastHit also reports the triangle index and the texture and barycentric
	/// coordinates, and lets point, normal and distance be set; here only the internal constructor
	/// fills a hit, and its properties are read-only.
	/// </summary>
	public struct RaycastHit
	{
		Vector3 m_Point, m_Normal;
		float m_Distance;
		Collider m_Collider;

		internal RaycastHit(Vector3 point, Vector3 normal, float distance, Collider collider)
		{
			m_Point = point;
			m_Normal = normal;
			m_Distance = distance;
			m_Collider = collider;
		}

		public Vector3 point { get { return m_Point; } }
		public Vector3 normal { get { return m_Normal; } }
		public float distance { get { return m_Distance; } }
		public Collider collider { get { return m_Collider; } }
		public Rigidbody rigidbody { get { return m_Collider != null ? m_Collider.attachedRigidbody : null; } }

		public Transform transform
		{
			get
			{
				Rigidbody body = rigidbody;
				return body != null ? body.transform : m_Collider != null ? m_Collider.transform : null;
			}
		}
	}

	/// <summary>
	/// Unity also offers RaycastAll, OverlapSphere, CheckSphere and many more overloads; this stub
	/// provides only the queries below.
	/// </summary>
	public static class Physics
	{
		public const int IgnoreRaycastLayer = 1 << 2;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
		public const int AllLayers = ~0;

		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

		// UseGlobal hits triggers, as Unity's default queriesHitTriggers.
		internal static IEnumerable<(Collider collider, Shape shape)> Colliders(int layerMask, QueryTriggerInteraction query)
		{
			foreach (Collider c in Object.AllLive<Collider>())
				if (c.active && (layerMask & (1 << c.gameObject.layer)) != 0 && !(c.isTrigger && query == QueryTriggerInteraction.Ignore))
					yield return (c, c.shape);
		}

		// A ray, or a sphere of radius grow taken as a ray against each shape grown by it. With
		// starting set, shapes the sphere overlaps at the start count as hits at distance 0 with a
		// zero point, as Unity's sweeps that return every hit report them.
		static IEnumerable<RaycastHit> Cast(Vector3 origin, Vector3 direction, float grow, float maxDistance, int layerMask, QueryTriggerInteraction query, bool starting = false)
		{
			if (direction.sqrMagnitude < 1e-12f || !(maxDistance > 0f))
				yield break;
			direction = direction.normalized;
			foreach (var (c, s) in Colliders(layerMask, query))
			{
				if (s.Raycast(origin, direction, grow, out float t, out Vector3 n))
				{
					if (t > maxDistance)
						continue;
					Vector3 p = origin + direction * t;
					if (grow > 0f)
					{
						Vector3 onShape = s.Closest(p);
						if ((p - onShape).sqrMagnitude > 1e-12f)
							n = (p - onShape).normalized;
						p = onShape;
					}
					yield return new RaycastHit(p, n, t, c);
				}
				else if (starting && Geo.Overlap(Shape.Capsule(origin, origin, grow), s))
					yield return new RaycastHit(Vector3.zero, -direction, 0f, c);
			}
		}

		// A capsule or box swept along a direction; shapes it overlaps at the start are not hit.
		static IEnumerable<RaycastHit> Sweep(Shape shape, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction query)
		{
			if (direction.sqrMagnitude < 1e-12f || !(maxDistance > 0f))
				yield break;
			direction = direction.normalized;
			foreach (var (c, s) in Colliders(layerMask, query))
				if (Geo.Sweep(shape, direction, maxDistance, s, out float t))
				{
					Geo.Contact(shape.Moved(direction * t), s, out Vector3 p, out Vector3 n);
					yield return new RaycastHit(p, n, t, c);
				}
		}

		static bool Nearest(IEnumerable<RaycastHit> hits, out RaycastHit hitInfo)
		{
			hitInfo = default(RaycastHit);
			bool any = false;
			foreach (RaycastHit h in hits)
				if (!any || h.distance < hitInfo.distance)
				{
					hitInfo = h;
					any = true;
				}
			return any;
		}

		static int Fill<T>(IEnumerable<T> items, T[] results)
		{
			int n = 0;
			foreach (T item in items.Take(results.Length))
				results[n++] = item;
			return n;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers,
			QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return Raycast(origin, direction, out _, maxDistance, layerMask, queryTriggerInteraction);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers,
			QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return Nearest(Cast(origin, direction, 0f, maxDistance, layerMask, queryTriggerInteraction), out hitInfo);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers,
			QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
		}

		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity,
			int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return Nearest(Cast(origin, direction, radius, maxDistance, layerMask, queryTriggerInteraction), out hitInfo);
		}

		public static bool SphereCast(Ray ray, float radius, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers,
			QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return SphereCast(ray.origin, radius, ray.direction, out _, maxDistance, layerMask, queryTriggerInteraction);
		}

		public static int SphereCastNonAlloc(Vector3 origin, float radius, Vector3 direction, RaycastHit[] results, float maxDistance = Mathf.Infinity,
			int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return Fill(Cast(origin, direction, radius, maxDistance, layerMask, queryTriggerInteraction, true), results);
		}

		public static bool CapsuleCast(Vector3 point1, Vector3 point2, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity,
			int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return Nearest(Sweep(Shape.Capsule(point1, point2, radius), direction, maxDistance, layerMask, queryTriggerInteraction), out hitInfo);
		}

		public static bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, out RaycastHit hitInfo, Quaternion orientation,
			float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return Nearest(Sweep(Shape.Box(center, orientation, halfExtents), direction, maxDistance, layerMask, queryTriggerInteraction), out hitInfo);
		}

		public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask = AllLayers,
			QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			Shape sphere = Shape.Capsule(position, position, radius);
			return Fill(Colliders(layerMask, queryTriggerInteraction).Where(x => Geo.Overlap(sphere, x.shape)).Select(x => x.collider), results);
		}

		public static int OverlapBoxNonAlloc(Vector3 center, Vector3 halfExtents, Collider[] results, Quaternion orientation, int mask = AllLayers,
			QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			Shape box = Shape.Box(center, orientation, halfExtents);
			return Fill(Colliders(mask, queryTriggerInteraction).Where(x => Geo.Overlap(box, x.shape)).Select(x => x.collider), results);
		}
	}
}
