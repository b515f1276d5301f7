// Stand-in for Unity's Component, Behaviour, MonoBehaviour and ScriptableObject (the real engine
// cannot be had here): enable/disable with OnEnable/OnDisable, coroutines, Invoke, assets.
using System;
using System.Collections;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject _gameObject;
		internal bool _awoken;

		public GameObject gameObject
		{
			get { return _gameObject; }
		}

		public override string name
		{
			get { return _gameObject.name; }
			set { _gameObject.name = value; }
		}

		public Transform transform
		{
			get { return _gameObject.transform; }
		}

		public bool CompareTag(string t)
		{
			return _gameObject.CompareTag(t);
		}

		public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { return _gameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return _gameObject.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return _gameObject.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return _gameObject.GetComponentInParent<T>(); }
		public void SendMessage(string methodName) { _gameObject.SendMessage(methodName); }

		// Awake once, then OnEnable: called when the component's object becomes active in the hierarchy.
		internal void Activate()
		{
			if (_destroyed)
				return;
			if (!_awoken)
			{
				_awoken = true;
				EngineLoop.Register(this);
				EngineLoop.Send(this, "Awake");
			}
			if (this is Behaviour b && b.enabled && !_destroyed)
				EngineLoop.Send(this, "OnEnable");
		}

		internal void Destroyed(bool wasActive)
		{
			if (_destroyed)
				return;
			if (_awoken)
			{
				if (wasActive && this is Behaviour b && b.enabled)
					EngineLoop.Send(this, "OnDisable");
				EngineLoop.Send(this, "OnDestroy");
			}
			EngineLoop.StopCoroutines(this);
			EngineLoop.Unregister(this);
			base.DestroyNow();
		}

		internal override void DestroyNow()
		{
			bool active = _gameObject.activeInHierarchy;
			_gameObject._components.Remove(this);
			Destroyed(active);
		}
	}

	public class Behaviour : Component
	{
		internal bool _enabled = true;

		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value)
					return;
				_enabled = value;
				if (_awoken && gameObject.activeInHierarchy)
					EngineLoop.Send(this, value ? "OnEnable" : "OnDisable");
			}
		}

		public bool isActiveAndEnabled
		{
			get { return _enabled && gameObject.activeInHierarchy; }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool _started;

		public Coroutine StartCoroutine(string methodName)
		{
			// Unlike Unity, the coroutine starts even when the object is inactive, where Unity
			// refuses with a logged error. A method name that is not found leaves m null, so
			// Invoke throws a NullReferenceException where Unity only logs an error.
			var m = EngineLoop.FindMethod(GetType(), methodName);
			return EngineLoop.StartCoroutine(this, (IEnumerator)m.Invoke(this, null), methodName);
		}

		public void StopCoroutine(string methodName)
		{
			EngineLoop.StopCoroutines(this, c => c.methodName == methodName);
		}

		public void Invoke(string methodName, float time)
		{
			EngineLoop.Invoke(this, methodName, time);
		}

		public static void print(object message)
		{
			Debug.Log(message);
		}
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}

		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			FillSerializedDefaults(so);
			EngineLoop.Send(so, "Awake");
			EngineLoop.Send(so, "OnEnable");
			return so;
		}
	}

	public class YieldInstruction
	{
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal bool waitFixed;
		internal bool done;
	}
}
