// Stand-in for Unity's player loop (the real engine cannot be had here): messages found by name,
// the frame loop (Start, fixed steps, Update, Invoke, coroutines, LateUpdate, destroys), and the
// host API that a start program or a test uses to play the engine's part.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	internal static partial class EngineLoop
	{
		static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();
		internal static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> _coroutines = new List<Coroutine>();
		static readonly List<(MonoBehaviour owner, string method, float time)> _invokes = new List<(MonoBehaviour, string, float)>();
		static readonly List<(Object obj, float time)> _destroys = new List<(Object, float)>();
		static readonly List<AsyncOperation> _operations = new List<AsyncOperation>();
		internal static bool inFixedStep;
		internal static bool quitting;

		static partial void InputUpdate();
		static partial void PhysicsStep();
		static partial void AnimatorUpdate();

		// The most derived declaration of a method by name, private ones included.
		internal static MethodInfo FindMethod(Type type, string name)
		{
			if (_methods.TryGetValue((type, name), out MethodInfo m))
				return m;
			for (Type t = type; t != null && m == null; t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(x => x.Name == name && x.GetParameters().Length <= 1).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
			return _methods[(type, name)] = m;
		}

		internal static bool Send(object target, string message, object arg = null, bool anyType = false)
		{
			if (!(target is MonoBehaviour) && !(target is ScriptableObject) && !anyType)
				return false;
			MethodInfo m = FindMethod(target.GetType(), message);
			if (m == null)
				return false;
			try
			{
				m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
			return true;
		}

		internal static void Register(Component c)
		{
			if (c is MonoBehaviour m)
				_behaviours.Add(m);
		}

		internal static void Unregister(Component c)
		{
			if (c is MonoBehaviour m)
				_behaviours.Remove(m);
		}

		internal static void ScheduleDestroy(Object obj, float time)
		{
			_destroys.Add((obj, time));
		}

		internal static AsyncOperation QueueOperation(Action work)
		{
			AsyncOperation op = new AsyncOperation { work = work };
			_operations.Add(op);
			return op;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			Coroutine c = new Coroutine { owner = owner, routine = routine, methodName = name };
			_coroutines.Add(c);
			Advance(c);
			return c;
		}

		static void Advance(Coroutine c)
		{
			if (c.done)
				return;
			bool more;
			try
			{
				more = c.routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			// Only WaitForFixedUpdate is told apart. Any other yielded value resumes on the next
			// frame, unlike Unity, which waits out WaitForSeconds, a nested coroutine, an
			// AsyncOperation and so on.
			c.waitFixed = more && c.routine.Current is WaitForFixedUpdate;
			if (!more)
			{
				c.done = true;
				_coroutines.Remove(c);
			}
		}

		internal static void StopCoroutines(Component owner, Func<Coroutine, bool> which = null)
		{
			foreach (Coroutine c in _coroutines.Where(c => c.owner == owner && (which == null || which(c))).ToList())
			{
				c.done = true;
				_coroutines.Remove(c);
			}
		}

		static void RunCoroutines(bool fixedStep)
		{
			foreach (Coroutine c in _coroutines.Where(c => c.waitFixed == fixedStep).ToList())
				Advance(c);
		}

		internal static void Invoke(MonoBehaviour owner, string method, float delay)
		{
			_invokes.Add((owner, method, Time.time + delay));
		}

		static bool Runs(MonoBehaviour b)
		{
			return b && b.enabled && b.gameObject.activeInHierarchy;
		}

		static void Broadcast(string message, bool started = true)
		{
			foreach (MonoBehaviour b in _behaviours.ToList())
				if (Runs(b) && (b._started || !started))
					Send(b, message);
		}

		internal static void Frame(float dt)
		{
			Time.BeginFrame(dt);
			Input.BeginFrame();
			InputUpdate();
			// Every queued operation runs whole at the start of the next frame and is then marked
			// done, where in Unity an operation may take several frames.
			foreach (AsyncOperation op in _operations.ToList())
			{
				_operations.Remove(op);
				op.work();
				op.isDone = true;
			}
			RunStarts();
			// The number of fixed steps in one frame has no cap, unlike Unity, which limits
			// catch-up through Time.maximumDeltaTime.
			while (Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f)
			{
				Time.fixedTime += Time.fixedDeltaTime;
				inFixedStep = true;
				Broadcast("FixedUpdate");
				PhysicsStep();
				RunCoroutines(true);
				inFixedStep = false;
			}
			RunStarts();
			Broadcast("Update");
			foreach (var i in _invokes.Where(i => i.time <= Time.time).ToList())
			{
				_invokes.Remove(i);
				if (i.owner)
					Send(i.owner, i.method);
			}
			RunCoroutines(false);
			AnimatorUpdate();
			Broadcast("LateUpdate");
			foreach (var d in _destroys.Where(d => d.time <= Time.time).ToList())
			{
				_destroys.Remove(d);
				Object.DestroyImmediate(d.obj);
			}
		}

		static void RunStarts()
		{
			foreach (MonoBehaviour b in _behaviours.ToList())
				if (!b._started && Runs(b))
				{
					b._started = true;
					Send(b, "Start");
				}
		}

		internal static void Clear()
		{
			foreach (GameObject go in Object.AllLive<GameObject>().Where(g => g.transform.parent == null))
				Object.DestroyImmediate(go);
			Object._live.Clear();
			_behaviours.Clear();
			_coroutines.Clear();
			_invokes.Clear();
			_destroys.Clear();
			_operations.Clear();
			SceneManager._scenes.Clear();
			quitting = false;
		}
	}

	/// <summary>
	/// The host's part of the engine, for the start program and the tests: steps frames, sets the
	/// keyboard, mouse and screen, the data folder, registers scene builders and clears the scene.
	/// </summary>
	public static class EngineHost
	{
		public static float frameTime = 1f / 60f;
		public static readonly List<Exception> exceptions = new List<Exception>();

		/// <summary>True once Application.Quit went through (not cancelled).</summary>
		public static bool hasQuit { get; internal set; }

		public static void Step(int frames = 1)
		{
			for (int i = 0; i < frames && !hasQuit; i++)
				EngineLoop.Frame(frameTime);
		}

		public static void StepSeconds(float seconds)
		{
			Step(Mathf.CeilToInt(seconds / frameTime - 1e-4f));
		}

		public static void SetKey(KeyCode key, bool down)
		{
			Input.SetKey(key, down);
		}

		public static void SetMouseButton(int button, bool down)
		{
			Input.SetKey(KeyCode.Mouse0 + button, down);
		}

		public static void MoveMouse(Vector2 delta)
		{
			Input.MoveMouse(delta);
		}

		public static void SetScreenSize(int width, int height)
		{
			Screen.width = width;
			Screen.height = height;
		}

		public static string persistentDataPath
		{
			get { return Application.persistentDataPath; }
			set { Application.persistentDataPath = value; }
		}

		public static void RegisterScene(string name, Action builder)
		{
			SceneManager.Get(name).builder = builder;
		}

		/// <summary>Sends Unity's editor-only Reset message to a component.</summary>
		public static void SendReset(Component c)
		{
			EngineLoop.Send(c, "Reset");
		}

		/// <summary>Clears the scene, time and input, as between two runs.</summary>
		public static void Reset()
		{
			EngineLoop.Clear();
			Time.Reset();
			Input.Reset();
			InControl.InputManager.ResetInternal();
			FMODUnity.RuntimeManager.instances.Clear();
			hasQuit = false;
			exceptions.Clear();
		}
	}
}
