// Stand-in for Unity's UnityEngine.Events (the real engine cannot be had here): UnityEvent and
// UnityEvent<T0> keep their listeners in order and call a snapshot of them on Invoke.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	// Listeners are plain (not [NonSerialized]), so Instantiate copies them, as it does the
	// inspector-set listeners they stand for.
	[Serializable]
	public abstract class UnityEventBase
	{
		internal List<Delegate> _calls = new List<Delegate>();

		internal void Add(Delegate call)
		{
			_calls.Add(call);
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { Add(call); }

		public void Invoke()
		{
			foreach (Delegate c in _calls.ToArray())
				((UnityAction)c)();
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { Add(call); }

		public void Invoke(T0 arg0)
		{
			foreach (Delegate c in _calls.ToArray())
				((UnityAction<T0>)c)(arg0);
		}
	}
}
