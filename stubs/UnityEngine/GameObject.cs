// Stand-in for Unity's UnityEngine.GameObject (the real engine cannot be had here): components,
// activation with the lifecycle messages it causes, look-ups and SendMessage.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> _components = new List<Component>();
		internal Scene _scene;
		bool _activeSelf = true;
		Transform _transform;

		public int layer;
		/// <summary>
		/// A plain field, so any string is accepted and CompareTag compares it directly, unlike
		/// Unity, which rejects tags that are not defined in the project.
		/// </summary>
		public string tag = "Untagged";

		// A RectTransform among the components replaces the Transform, as in Unity.
		public GameObject(string name, params Type[] components) : this(name, true, components.Contains(typeof(RectTransform)))
		{
			foreach (Type t in components)
				if (t != typeof(RectTransform))
					AddComponent(t);
		}

		internal GameObject(string name, bool active, bool rect)
		{
			this.name = name;
			_activeSelf = active;
			_scene = SceneManager.sceneBeingBuilt;
			_transform = rect ? new RectTransform() : new Transform();
			_transform._gameObject = this;
			_components.Add(_transform);
		}

		public Transform transform
		{
			get { return _transform; }
		}

		public Scene scene
		{
			get { return _transform.root.gameObject._scene; }
		}

		public bool activeSelf
		{
			get { return _activeSelf; }
		}

		public bool activeInHierarchy
		{
			get { return _activeSelf && (_transform.parent == null || _transform.parent.gameObject.activeInHierarchy); }
		}

		public bool CompareTag(string t)
		{
			return tag == t;
		}

		public void SetActive(bool value)
		{
			if (value == _activeSelf)
				return;
			bool before = activeInHierarchy;
			_activeSelf = value;
			if (value)
				AwakeHierarchy();
			else if (before)
				DisableHierarchy();
		}

		// OnDisable on every enabled behaviour of the part of the hierarchy that was active, and
		// their coroutines stopped, as when an object is deactivated.
		internal void DisableHierarchy()
		{
			foreach (Behaviour b in _components.OfType<Behaviour>().ToList())
			{
				if (b.enabled && b._awoken)
					EngineLoop.Send(b, "OnDisable");
				EngineLoop.StopCoroutines(b);
			}
			foreach (Transform child in _transform._children.ToList())
				if (child.gameObject._activeSelf)
					child.gameObject.DisableHierarchy();
		}

		// Runs Awake (once) and OnEnable on every component of the active part of the hierarchy.
		internal void AwakeHierarchy()
		{
			if (!activeInHierarchy)
				return;
			foreach (Component c in _components.ToList())
				c.Activate();
			foreach (Transform child in _transform._children.ToList())
				child.gameObject.AwakeHierarchy();
		}

		IEnumerable<GameObject> Hierarchy()
		{
			yield return this;
			foreach (Transform child in _transform._children.ToList())
				foreach (GameObject g in child.gameObject.Hierarchy())
					yield return g;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			// Only RequireComponent is honoured. DisallowMultipleComponent is ignored, so a second
			// copy is added where Unity would refuse it.
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(r.m_Type0) == null)
					AddComponent(r.m_Type0);
			Component c = AddComponentRaw(type);
			if (activeInHierarchy)
				c.Activate();
			return c;
		}

		internal Component AddComponentRaw(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c._gameObject = this;
			_components.Add(c);
			FillSerializedDefaults(c);
			return c;
		}

		public T GetComponent<T>()
		{
			return _components.OfType<T>().FirstOrDefault(c => (Component)(object)c);
		}

		public Component GetComponent(Type type)
		{
			return _components.FirstOrDefault(c => type.IsInstanceOfType(c) && c);
		}

		public T[] GetComponents<T>()
		{
			return _components.OfType<T>().ToArray();
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			return Hierarchy().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g._components.OfType<T>()).ToArray();
		}

		public T GetComponentInParent<T>()
		{
			for (Transform t = _transform; t != null; t = t.parent)
			{
				T c = t.gameObject.GetComponent<T>();
				if (c != null)
					return c;
			}
			return default(T);
		}

		// Calls the named method on every MonoBehaviour of this object, as Unity does.
		public void SendMessage(string methodName)
		{
			bool received = false;
			foreach (MonoBehaviour m in _components.OfType<MonoBehaviour>().ToList())
				received |= EngineLoop.Send(m, methodName, null, true);
			if (!received)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public static GameObject Find(string name)
		{
			// Only a whole name is matched, while Unity's Find also accepts a path through parents
			// separated by '/'.
			return AllLive<GameObject>().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}

		internal override void DestroyNow()
		{
			foreach (Transform child in _transform._children.ToList())
				child.gameObject.DestroyNow();
			bool active = activeInHierarchy;
			foreach (Component c in _components.ToList())
				c.Destroyed(active);
			_transform.SetParentRaw(null);
			base.DestroyNow();
		}
	}
}
