// Stand-in for Unity's UnityEngine.Object (the real engine cannot be had here): names, destruction
// that makes a reference compare equal to null, Instantiate by copying serialized fields, and look-ups.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool _destroyed;
		internal static readonly List<Object> _live = new List<Object>();
		string _name = "";

		public Object()
		{
			_live.Add(this);
		}

		public virtual string name
		{
			get { return _name; }
			set { _name = value; }
		}

		public int GetInstanceID()
		{
			// A runtime hash code can repeat, so two objects here may share an id, while Unity
			// keeps the ids of live objects distinct.
			return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
		}

		public override string ToString()
		{
			return _name + " (" + GetType().FullName + ")";
		}

		static bool IsNull(Object o)
		{
			return ReferenceEquals(o, null) || o._destroyed;
		}

		public static implicit operator bool(Object o)
		{
			return !IsNull(o);
		}

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn)
				return an && bn;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public override bool Equals(object other)
		{
			return other is Object o ? this == o : other == null && IsNull(this);
		}

		public override int GetHashCode()
		{
			return GetInstanceID();
		}

		/// <summary>Every live object of type T, in creation order (components on inactive objects too).</summary>
		internal static IEnumerable<T> AllLive<T>() where T : class
		{
			return _live.OfType<T>().Where(o => !((Object)(object)o)._destroyed).ToList();
		}

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj))
				return;
			EngineLoop.ScheduleDestroy(obj, Time.time + t);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (!IsNull(obj))
				obj.DestroyNow();
		}

		internal virtual void DestroyNow()
		{
			_destroyed = true;
			_live.Remove(this);
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return AllLive<T>().Where(o => (o as Component)?.gameObject.activeInHierarchy ?? (o as GameObject)?.activeInHierarchy ?? true).ToArray();
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Clone(original, null);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			return (T)Clone(original, parent);
		}

		// Clones a GameObject hierarchy (the one a component sits on), or a plain asset, as Unity does:
		// every serialized field copied, references inside the cloned hierarchy pointing at the clones,
		// then Awake and OnEnable once the whole clone exists.
		static Object Clone(Object original, Transform parent)
		{
			GameObject go = original as GameObject ?? (original as Component)?.gameObject;
			if (go == null)
			{
				Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
				var assetMap = new Dictionary<object, object> { [original] = copy };
				CopySerializedFields(original, copy, assetMap);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<object, object>();
			GameObject root = CloneHierarchy(go, map);
			root.name = go.name + "(Clone)";
			foreach (var pair in map)
			{
				if (pair.Key is Component c && !(c is Transform))
					CopySerializedFields(c, (Component)pair.Value, map);
				else if (pair.Key is Transform tr)
					((Transform)pair.Value).CopyLocal(tr);
			}
			if (parent != null)
				root.transform.SetParent(parent, false);
			root.transform.CopyLocal(go.transform);
			if (parent == null)
				root.transform.SetWorldPose(go.transform.position, go.transform.rotation);
			root.AwakeHierarchy();
			return (Object)map[original];
		}

		static GameObject CloneHierarchy(GameObject src, Dictionary<object, object> map)
		{
			GameObject dst = new GameObject(src.name, src.activeSelf, src.transform is RectTransform);
			dst.layer = src.layer;
			dst.tag = src.tag;
			map[src] = dst;
			map[src.transform] = dst.transform;
			foreach (Component c in src._components)
			{
				if (c is Transform)
					continue;
				Component cc = dst.AddComponentRaw(c.GetType());
				if (c is Behaviour b)
					((Behaviour)cc)._enabled = b._enabled;
				map[c] = cc;
			}
			foreach (Transform child in src.transform._children)
			{
				GameObject cg = CloneHierarchy(child.gameObject, map);
				cg.transform.SetParentRaw(dst.transform);
			}
			return dst;
		}

		internal static bool IsSerialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false))
				return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
		}

		internal static IEnumerable<FieldInfo> SerializedFields(Type t)
		{
			for (; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (IsSerialized(f))
						yield return f;
		}

		static void CopySerializedFields(object src, object dst, Dictionary<object, object> map)
		{
			foreach (FieldInfo f in SerializedFields(src.GetType()))
				f.SetValue(dst, CopyValue(f.GetValue(src), map));
		}

		static object CopyValue(object v, Dictionary<object, object> map)
		{
			// A null array, list or [Serializable] class stays null in the clone, while Unity's
			// serializer gives an empty array or list or a new instance.
			if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum)
				return v;
			if (v is Object o)
				return map.TryGetValue(o, out object m) ? m : v;
			if (v is Array a)
			{
				Array na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++)
					na.SetValue(CopyValue(a.GetValue(i), map), i);
				return na;
			}
			if (v is IList list && v.GetType().IsGenericType)
			{
				IList nl = (IList)Activator.CreateInstance(v.GetType());
				foreach (object e in list)
					nl.Add(CopyValue(e, map));
				return nl;
			}
			// Structs come back whole, and object references inside them still point at the
			// original hierarchy, while Unity remaps them to the clones.
			if (v.GetType().IsValueType)
				return v;
			if (v is AnimationCurve || v.GetType().IsDefined(typeof(SerializableAttribute), false))
			{
				object copy = Activator.CreateInstance(v.GetType(), true);
				// All fields are copied, private and [NonSerialized] ones too, while Unity copies
				// only serialized ones.
				foreach (FieldInfo f in AllFields(v.GetType()))
					f.SetValue(copy, CopyValue(f.GetValue(v), map));
				return copy;
			}
			// Other class values end up shared by original and clone, while Unity leaves the
			// clone's field at its initial value for a type it does not serialize.
			return v;
		}

		static IEnumerable<FieldInfo> AllFields(Type t)
		{
			for (; t != null && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly || f.FieldType.IsValueType)
						yield return f;
		}

		// Unity fills serialized fields of [Serializable] class type, array type and AnimationCurve
		// type with new empty objects when it creates a component or asset.
		internal static void FillSerializedDefaults(object target)
		{
			foreach (FieldInfo f in SerializedFields(target.GetType()))
			{
				if (f.GetValue(target) != null)
					continue;
				Type ft = f.FieldType;
				if (ft.IsArray)
					f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
				else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
					f.SetValue(target, Activator.CreateInstance(ft));
				else if (ft == typeof(AnimationCurve) || (ft.IsClass && !ft.IsAbstract && !typeof(Object).IsAssignableFrom(ft) && ft != typeof(string)
					&& ft.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(ft)))
				{
					object v = Activator.CreateInstance(ft, true);
					f.SetValue(target, v);
					if (ft != typeof(AnimationCurve))
						FillSerializedDefaults(v);
				}
			}
		}
	}
}
