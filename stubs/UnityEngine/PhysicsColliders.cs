// Stand-in for Unity's colliders (the real engine cannot be had here): Collider, BoxCollider,
// SphereCollider, CapsuleCollider and PhysicMaterial, each giving its shape in world space as Unity
// scales it, plus the geometry the queries and the contact step share (rays, sweeps, overlaps).
using System;

namespace UnityEngine
{
	public class PhysicMaterial : Object
	{
	}

	public abstract class Collider : Component
	{
		static long s_nextId;
		internal readonly long _id = ++s_nextId;

		[SerializeField] bool m_Enabled = true;
		[SerializeField] bool m_IsTrigger;
		[SerializeField] PhysicMaterial m_Material;

		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		public bool isTrigger
		{
			get { return m_IsTrigger; }
			set { m_IsTrigger = value; }
		}

		public PhysicMaterial material
		{
			get { return m_Material; }
			set { m_Material = value; }
		}

		public Rigidbody attachedRigidbody
		{
			get { return GetComponentInParent<Rigidbody>(); }
		}

		public Bounds bounds
		{
			get { return shape.bounds; }
		}

		/// <summary>The point of the collider nearest to position; position itself when inside.</summary>
		public Vector3 ClosestPoint(Vector3 position)
		{
			return shape.Closest(position);
		}

		internal bool active
		{
			get { return m_Enabled && gameObject.activeInHierarchy; }
		}

		internal abstract Shape shape { get; }

		internal static float MaxAbs(float a, float b)
		{
			return MathF.Max(MathF.Abs(a), MathF.Abs(b));
		}
	}

	public class BoxCollider : Collider
	{
		[SerializeField] Vector3 m_Center;
		[SerializeField] Vector3 m_Size = Vector3.one;

		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public Vector3 size { get { return m_Size; } set { m_Size = value; } }

		internal override Shape shape
		{
			get
			{
				Vector3 e = Vector3.Scale(m_Size * 0.5f, transform.lossyScale);
				return Shape.Box(transform.TransformPoint(m_Center), transform.rotation, new Vector3(MathF.Abs(e.x), MathF.Abs(e.y), MathF.Abs(e.z)));
			}
		}
	}

	public class SphereCollider : Collider
	{
		[SerializeField] Vector3 m_Center;
		[SerializeField] float m_Radius = 0.5f;

		public float radius { get { return m_Radius; } set { m_Radius = value; } }

		internal override Shape shape
		{
			get
			{
				Vector3 s = transform.lossyScale, c = transform.TransformPoint(m_Center);
				return Shape.Capsule(c, c, m_Radius * MaxAbs(s.x, MaxAbs(s.y, s.z)));
			}
		}
	}

	public class CapsuleCollider : Collider
	{
		[SerializeField] Vector3 m_Center;
		[SerializeField] float m_Radius = 0.5f;
		[SerializeField] float m_Height = 2f;
		[SerializeField] int m_Direction = 1;

		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public float radius { get { return m_Radius; } set { m_Radius = value; } }
		public float height { get { return m_Height; } set { m_Height = value; } }

		// As Unity: the radius scales by the larger of the two cross axes, the height by the long axis.
		internal override Shape shape
		{
			get
			{
				Vector3 s = transform.lossyScale, axis = Vector3.zero;
				axis[m_Direction] = 1f;
				float r = m_Radius * MaxAbs(s[(m_Direction + 1) % 3], s[(m_Direction + 2) % 3]);
				float half = MathF.Max(m_Height * MathF.Abs(s[m_Direction]) * 0.5f - r, 0f);
				Vector3 c = transform.TransformPoint(m_Center), d = transform.rotation * axis * half;
				return Shape.Capsule(c - d, c + d, r);
			}
		}
	}

	/// <summary>
	/// A collider's shape in world space: a solid oriented box, or a segment grown by a radius (a
	/// sphere when both ends meet). The box or the segment is the shape's core.
	/// </summary>
	internal struct Shape
	{
		public bool box;
		public Vector3 c, e, a, b;
		public Quaternion q;
		public float r;

		public static Shape Box(Vector3 center, Quaternion rotation, Vector3 halfExtents)
		{
			return new Shape { box = true, c = center, q = rotation, e = halfExtents, a = center, b = center };
		}

		public static Shape Capsule(Vector3 a, Vector3 b, float r)
		{
			return new Shape { c = (a + b) * 0.5f, q = Quaternion.identity, a = a, b = b, r = r };
		}

		public Shape Moved(Vector3 d)
		{
			Shape s = this;
			s.c += d;
			s.a += d;
			s.b += d;
			return s;
		}

		Vector3 Local(Vector3 p)
		{
			return Quaternion.Inverse(q) * (p - c);
		}

		// The nearest point of the core (the solid box, or the segment).
		public Vector3 Core(Vector3 p)
		{
			if (!box)
				return Geo.OnSegment(p, a, b);
			Vector3 l = Local(p);
			for (int i = 0; i < 3; i++)
				l[i] = Mathf.Clamp(l[i], -e[i], e[i]);
			return c + q * l;
		}

		public Vector3 Closest(Vector3 p)
		{
			Vector3 k = Core(p), d = p - k;
			return d.sqrMagnitude <= r * r ? p : k + d.normalized * r;
		}

		// The outward normal of the box face nearest to a point inside it.
		public Vector3 FaceNormal(Vector3 p)
		{
			Vector3 l = Local(p), n = Vector3.zero;
			int best = 0;
			for (int i = 1; i < 3; i++)
				if (e[i] - MathF.Abs(l[i]) < e[best] - MathF.Abs(l[best]))
					best = i;
			n[best] = l[best] < 0f ? -1f : 1f;
			return q * n;
		}

		public Vector3 Axis(int i)
		{
			Vector3 v = Vector3.zero;
			v[i] = 1f;
			return q * v;
		}

		public Bounds bounds
		{
			get
			{
				if (!box)
				{
					Bounds s = new Bounds(a, Vector3.zero);
					s.Encapsulate(b);
					s.Expand(2f * r);
					return s;
				}
				Vector3 ext = Vector3.zero;
				for (int i = 0; i < 3; i++)
				{
					Vector3 ax = Axis(i) * e[i];
					ext += new Vector3(MathF.Abs(ax.x), MathF.Abs(ax.y), MathF.Abs(ax.z));
				}
				return new Bounds(c, ext * 2f);
			}
		}

		/// <summary>
		/// A ray (unit direction) against this shape grown by grow: the distance to where it enters
		/// and the surface normal there. A ray starting inside does not hit, as in Unity.
		/// </summary>
		public bool Raycast(Vector3 o, Vector3 d, float grow, out float t, out Vector3 n)
		{
			t = float.PositiveInfinity;
			n = Vector3.zero;
			Bounds aabb = bounds;
			if (!Geo.Slab(o, d, aabb.min - Vector3.one * grow, aabb.max + Vector3.one * grow, out _, out float far, out _) || far < 0f)
				return false;
			if (!box)
				return Geo.RayCapsule(o, d, a, b, r + grow, out t, out n);
			if (grow <= 0f)
				return RayBox(o, d, e, out t, out n);
			if ((o - Core(o)).sqrMagnitude <= grow * grow)
				return false;
			// The box grown by a sphere: three boxes each grown along one axis, and the twelve
			// edges as capsules.
			for (int i = 0; i < 3; i++)
			{
				Vector3 g = e;
				g[i] += grow;
				Keep(RayBox(o, d, g, out float ti, out Vector3 ni), ti, ni, ref t, ref n);
				int j = (i + 1) % 3, k = (i + 2) % 3;
				for (int s = 0; s < 4; s++)
				{
					Vector3 p = Vector3.zero;
					p[j] = (s & 1) == 0 ? -e[j] : e[j];
					p[k] = (s & 2) == 0 ? -e[k] : e[k];
					p[i] = e[i];
					Vector3 end1 = c + q * p;
					p[i] = -e[i];
					Keep(Geo.RayCapsule(o, d, end1, c + q * p, grow, out ti, out ni), ti, ni, ref t, ref n);
				}
			}
			return !float.IsPositiveInfinity(t);
		}

		static void Keep(bool hit, float ti, Vector3 ni, ref float t, ref Vector3 n)
		{
			if (hit && ti < t)
			{
				t = ti;
				n = ni;
			}
		}

		bool RayBox(Vector3 o, Vector3 d, Vector3 ext, out float t, out Vector3 n)
		{
			n = Vector3.zero;
			Vector3 lo = Local(o), ld = Quaternion.Inverse(q) * d;
			if (!Geo.Slab(lo, ld, -ext, ext, out t, out float t1, out int axis) || t < 0f || t1 <= 0f)
				return false;
			n[axis] = ld[axis] > 0f ? -1f : 1f;
			n = q * n;
			return true;
		}
	}

	internal static class Geo
	{
		public static Vector3 OnSegment(Vector3 p, Vector3 a, Vector3 b)
		{
			Vector3 ab = b - a;
			float l = ab.sqrMagnitude;
			return l < 1e-12f ? a : a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / l);
		}

		// Slab test of a ray against an axis-aligned box: the parameter range inside it and the axis
		// it enters by (-1 when the origin is inside every slab).
		public static bool Slab(Vector3 o, Vector3 d, Vector3 lo, Vector3 hi, out float t0, out float t1, out int axis)
		{
			t0 = float.NegativeInfinity;
			t1 = float.PositiveInfinity;
			axis = -1;
			for (int i = 0; i < 3; i++)
			{
				if (MathF.Abs(d[i]) < 1e-12f)
				{
					if (o[i] < lo[i] || o[i] > hi[i])
						return false;
					continue;
				}
				float a = (lo[i] - o[i]) / d[i], b = (hi[i] - o[i]) / d[i];
				if (a > b)
					(a, b) = (b, a);
				if (a > t0)
				{
					t0 = a;
					axis = i;
				}
				t1 = MathF.Min(t1, b);
			}
			return t0 <= t1;
		}

		static bool RaySphere(Vector3 o, Vector3 d, Vector3 c, float r, out float t, out Vector3 n)
		{
			t = 0f;
			n = Vector3.zero;
			Vector3 m = o - c;
			float b = Vector3.Dot(m, d), disc = b * b - (m.sqrMagnitude - r * r);
			if (b > 0f || disc < 0f)
				return false;
			t = -b - MathF.Sqrt(disc);
			n = (o + d * t - c).normalized;
			return t >= 0f;
		}

		public static bool RayCapsule(Vector3 o, Vector3 d, Vector3 a, Vector3 b, float r, out float t, out Vector3 n)
		{
			t = float.PositiveInfinity;
			n = Vector3.zero;
			if ((o - OnSegment(o, a, b)).sqrMagnitude <= r * r)
				return false;
			if (RaySphere(o, d, a, r, out float ts, out Vector3 ns))
			{
				t = ts;
				n = ns;
			}
			if (RaySphere(o, d, b, r, out ts, out ns) && ts < t)
			{
				t = ts;
				n = ns;
			}
			float len = (b - a).magnitude;
			if (len > 1e-6f)
			{
				Vector3 u = (b - a) / len, w = o - a, dp = d - u * Vector3.Dot(d, u), wp = w - u * Vector3.Dot(w, u);
				float qa = dp.sqrMagnitude, qb = 2f * Vector3.Dot(dp, wp), qc = wp.sqrMagnitude - r * r, disc = qb * qb - 4f * qa * qc;
				if (qa > 1e-12f && disc >= 0f)
				{
					float tc = (-qb - MathF.Sqrt(disc)) / (2f * qa), s = Vector3.Dot(w + d * tc, u);
					if (tc >= 0f && tc < t && s >= 0f && s <= len)
					{
						t = tc;
						n = (o + d * tc - (a + u * s)).normalized;
					}
				}
			}
			return !float.IsPositiveInfinity(t);
		}

		// Closest points of two segments (Ericson, Real-Time Collision Detection 5.1.9).
		static void SegmentSegment(Vector3 p1, Vector3 q1, Vector3 p2, Vector3 q2, out Vector3 c1, out Vector3 c2)
		{
			Vector3 d1 = q1 - p1, d2 = q2 - p2, r = p1 - p2;
			float a = d1.sqrMagnitude, e = d2.sqrMagnitude, f = Vector3.Dot(d2, r), s, t;
			if (a < 1e-12f && e < 1e-12f)
				s = t = 0f;
			else if (a < 1e-12f)
			{
				s = 0f;
				t = Mathf.Clamp01(f / e);
			}
			else
			{
				float c = Vector3.Dot(d1, r);
				if (e < 1e-12f)
				{
					t = 0f;
					s = Mathf.Clamp01(-c / a);
				}
				else
				{
					float b = Vector3.Dot(d1, d2), den = a * e - b * b;
					s = den > 1e-12f ? Mathf.Clamp01((b * f - c * e) / den) : 0f;
					t = (b * s + f) / e;
					if (t < 0f)
					{
						t = 0f;
						s = Mathf.Clamp01(-c / a);
					}
					else if (t > 1f)
					{
						t = 1f;
						s = Mathf.Clamp01((b - c) / a);
					}
				}
			}
			c1 = p1 + d1 * s;
			c2 = p2 + d2 * t;
		}

		// Distance between the cores of two shapes and their closest points: exact for two
		// segments, alternating projections (which converge for convex sets) when a box is involved.
		public static float CoreDistance(Shape x, Shape y, out Vector3 px, out Vector3 py)
		{
			if (!x.box && !y.box)
				SegmentSegment(x.a, x.b, y.a, y.b, out px, out py);
			else
			{
				py = y.Core(x.c);
				px = x.Core(py);
				for (int i = 0; i < 24; i++)
				{
					py = y.Core(px);
					px = x.Core(py);
				}
			}
			return (px - py).magnitude;
		}

		// Separating axis test for two boxes; on overlap, the axis of least penetration.
		static bool BoxBox(Shape x, Shape y, out Vector3 axis)
		{
			axis = Vector3.up;
			float least = float.PositiveInfinity;
			Vector3 between = y.c - x.c;
			for (int i = 0; i < 15; i++)
			{
				Vector3 l = i < 3 ? x.Axis(i) : i < 6 ? y.Axis(i - 3) : Vector3.Cross(x.Axis((i - 6) / 3), y.Axis((i - 6) % 3));
				if (l.sqrMagnitude < 1e-10f)
					continue;
				l.Normalize();
				float overlap = Radius(x, l) + Radius(y, l) - MathF.Abs(Vector3.Dot(between, l));
				if (overlap < 0f)
					return false;
				if (overlap < least)
				{
					least = overlap;
					axis = l;
				}
			}
			return true;
		}

		// Half the shape's width along a unit axis.
		static float Radius(Shape s, Vector3 l)
		{
			if (!s.box)
				return 0.5f * MathF.Abs(Vector3.Dot(s.b - s.a, l)) + s.r;
			return s.e.x * MathF.Abs(Vector3.Dot(s.Axis(0), l)) + s.e.y * MathF.Abs(Vector3.Dot(s.Axis(1), l)) + s.e.z * MathF.Abs(Vector3.Dot(s.Axis(2), l));
		}

		public static bool Overlap(Shape x, Shape y)
		{
			if (!x.bounds.Intersects(y.bounds))
				return false;
			if (x.box && y.box)
				return BoxBox(x, y, out _);
			return CoreDistance(x, y, out _, out _) <= x.r + y.r;
		}

		/// <summary>
		/// The contact of a shape with another touching it: a point on the other's surface and the
		/// normal pointing from the other toward this one, as Unity reports it to this side.
		/// </summary>
		public static void Contact(Shape self, Shape other, out Vector3 point, out Vector3 normal)
		{
			float d = CoreDistance(self, other, out Vector3 ps, out Vector3 po);
			if (self.box && other.box)
			{
				BoxBox(self, other, out normal);
				if (Vector3.Dot(normal, self.c - other.c) < 0f)
					normal = -normal;
			}
			else if (d > 1e-5f)
				normal = (ps - po) / d;
			else if (other.box)
				normal = other.FaceNormal(ps);
			else if (self.box)
				normal = -self.FaceNormal(po);
			else
				normal = (self.c - other.c).sqrMagnitude > 1e-10f ? (self.c - other.c).normalized : Vector3.up;
			point = po + normal * other.r;
		}

		/// <summary>
		/// How deep a shape sinks into another it touches, with the contact normal (from the other
		/// toward it): how far it must move along the normal for their widths along it to part, so a
		/// core that has sunk inside the other is pushed out whole.
		/// </summary>
		public static float Depth(Shape self, Shape other, out Vector3 normal)
		{
			Contact(self, other, out _, out normal);
			return Radius(self, normal) + Radius(other, normal) - Vector3.Dot(self.c - other.c, normal);
		}

		/// <summary>
		/// Sweeps a shape along a unit direction against a target: the first distance at which they
		/// touch, found by stepping (never more than the moving shape's own thickness) and then
		/// bisecting. A shape that overlaps the target at the start does not hit it.
		/// </summary>
		public static bool Sweep(Shape s, Vector3 d, float maxDistance, Shape target, out float t)
		{
			t = 0f;
			Bounds sb = s.bounds, tb = target.bounds;
			if (!Slab(sb.center, d, tb.min - sb.extents, tb.max + sb.extents, out float t0, out float t1, out _)
				|| t1 < 0f || t0 > maxDistance || Overlap(s, target))
				return false;
			float step = MathF.Max(0.5f * (s.box ? MathF.Min(s.e.x, MathF.Min(s.e.y, s.e.z)) : s.r), 1e-3f);
			float lo = MathF.Max(t0, 0f), end = MathF.Min(t1, maxDistance);
			for (float hi = lo; ; hi = MathF.Min(hi + step, end))
			{
				if (Overlap(s.Moved(d * hi), target))
				{
					for (int i = 0; i < 30; i++)
					{
						float mid = (lo + hi) * 0.5f;
						if (Overlap(s.Moved(d * mid), target))
							hi = mid;
						else
							lo = mid;
					}
					t = hi;
					return true;
				}
				if (hi >= end)
					return false;
				lo = hi;
			}
		}
	}
}
