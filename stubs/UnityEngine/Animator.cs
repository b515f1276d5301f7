// Stand-in for Unity's UnityEngine.Animator (the real engine cannot be had here): a parameter store
// addressed by name or StringToHash id, per layer a current state (and a cross-fade target) whose
// normalized time advances each frame, state hooks called as states are entered, run and left,
// root motion and IK values the host sets or the scripts store, and the bones the host maps.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		internal class State
		{
			public string path;
			public int layer, fullHash, shortHash, tagHash, speedParameter;
			public float length = 1f, speed = 1f;
			public readonly List<AnimatorClipInfo> clips = new List<AnimatorClipInfo>();
		}

		class Layer
		{
			public string name;
			public float weight;
			public bool ikPass;
			public State current, next;
			public float time, nextTime, fadeTime, fadeDuration;
		}

		class Param
		{
			public AnimatorControllerParameterType type;
			public float value, defaultValue;
			public bool curve;
		}

		class Transition
		{
			public State from, to;
			public Func<Animator, bool> condition;
			public float seconds;
		}

		static readonly ConcurrentDictionary<int, string> _names = new ConcurrentDictionary<int, string>();
		static readonly HumanBodyBones[] _goalBones = { HumanBodyBones.LeftFoot, HumanBodyBones.RightFoot, HumanBodyBones.LeftHand, HumanBodyBones.RightHand };
		static readonly HumanBodyBones[] _hintBones = { HumanBodyBones.LeftLowerLeg, HumanBodyBones.RightLowerLeg, HumanBodyBones.LeftLowerArm, HumanBodyBones.RightLowerArm };

		readonly Dictionary<int, Param> _params = new Dictionary<int, Param>();
		readonly List<State> _states = new List<State>();
		readonly List<Layer> _layers = new List<Layer>();
		readonly List<Transition> _transitions = new List<Transition>();
		readonly List<(string name, int hash, int layer, StateMachineBehaviour behaviour)> _hooks = new List<(string, int, int, StateMachineBehaviour)>();
		readonly Dictionary<HumanBodyBones, Transform> _bones = new Dictionary<HumanBodyBones, Transform>();
		readonly Dictionary<HumanBodyBones, Quaternion> _boneRotations = new Dictionary<HumanBodyBones, Quaternion>();
		readonly Vector3[] _ikPositions = new Vector3[4], _hintPositions = new Vector3[4];
		readonly Quaternion[] _ikRotations = { Quaternion.identity, Quaternion.identity, Quaternion.identity, Quaternion.identity };
		readonly float[] _ikPositionWeights = new float[4], _ikRotationWeights = new float[4], _hintWeights = new float[4];
		Vector3 _deltaPosition;
		Quaternion _deltaRotation = Quaternion.identity;
		[SerializeField] AnimatorUpdateMode _updateMode;
		[SerializeField] bool _applyRootMotion;

		/// <summary>Unity's id of a name (CRC-32 of its UTF-8 bytes); the name is remembered for the id.</summary>
		public static int StringToHash(string name)
		{
			uint crc = 0xFFFFFFFF;
			foreach (byte b in Encoding.UTF8.GetBytes(name))
			{
				crc ^= b;
				for (int k = 0; k < 8; k++)
					crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
			}
			int h = (int)~crc;
			_names.TryAdd(h, name);
			return h;
		}

		public AnimatorUpdateMode updateMode { get { return _updateMode; } set { _updateMode = value; } }
		public bool applyRootMotion { get { return _applyRootMotion; } set { _applyRootMotion = value; } }
		public Vector3 deltaPosition { get { return _deltaPosition; } }
		public Quaternion deltaRotation { get { return _deltaRotation; } }

		// ---- parameters (declared by their first write) ----

		Param Declare(int id, AnimatorControllerParameterType type)
		{
			if (!_params.TryGetValue(id, out Param p))
				_params[id] = p = new Param { type = type };
			return p;
		}

		float Value(int id, float missing = 0f)
		{
			return _params.TryGetValue(id, out Param p) ? p.value : missing;
		}

		public AnimatorControllerParameter[] parameters
		{
			get
			{
				return _params.Select(kv => new AnimatorControllerParameter
				{
					_hash = kv.Key, type = kv.Value.type,
					defaultFloat = kv.Value.type == AnimatorControllerParameterType.Float ? kv.Value.defaultValue : 0f,
					defaultInt = kv.Value.type == AnimatorControllerParameterType.Int ? (int)kv.Value.defaultValue : 0,
					defaultBool = kv.Value.type == AnimatorControllerParameterType.Bool && kv.Value.defaultValue != 0f,
				}).ToArray();
			}
		}

		public bool IsParameterControlledByCurve(int id) { return _params.TryGetValue(id, out Param p) && p.curve; }
		public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
		public float GetFloat(int id) { return Value(id); }
		public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }
		public void SetFloat(int id, float value) { Declare(id, AnimatorControllerParameterType.Float).value = value; }

		/// <summary>Moves the value toward the target by exponential damping over dampTime.</summary>
		public void SetFloat(int id, float value, float dampTime, float deltaTime)
		{
			float v = Value(id);
			SetFloat(id, dampTime > 0f ? v + (value - v) * (1f - Mathf.Exp(-deltaTime / dampTime)) : value);
		}

		public bool GetBool(string name) { return GetBool(StringToHash(name)); }
		public bool GetBool(int id) { return Value(id) != 0f; }
		public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
		public void SetBool(int id, bool value) { Declare(id, AnimatorControllerParameterType.Bool).value = value ? 1f : 0f; }
		public int GetInteger(string name) { return (int)Value(StringToHash(name)); }
		public void SetInteger(int id, int value) { Declare(id, AnimatorControllerParameterType.Int).value = value; }
		public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
		public void SetTrigger(int id) { Declare(id, AnimatorControllerParameterType.Trigger).value = 1f; }
		public void ResetTrigger(int id) { Declare(id, AnimatorControllerParameterType.Trigger).value = 0f; }

		// ---- layers and states ----

		Layer L(int i)
		{
			while (_layers.Count <= i)
				_layers.Add(new Layer { name = _layers.Count == 0 ? "Base Layer" : null, weight = _layers.Count == 0 ? 1f : 0f, ikPass = _layers.Count == 0 });
			return _layers[i];
		}

		// A state by full path or short name hash (on a layer, or any layer when negative); made on
		// first use. A dotted name is a full path whose first part names the layer.
		State Find(int hash, int layer)
		{
			State s = _states.FirstOrDefault(x => (layer < 0 || x.layer == layer) && x.fullHash == hash)
				?? _states.FirstOrDefault(x => (layer < 0 || x.layer == layer) && x.shortHash == hash);
			if (s != null)
				return s;
			_names.TryGetValue(hash, out string name);
			int dot = name?.IndexOf('.') ?? -1;
			if (layer < 0)
				layer = dot < 0 ? 0 : Math.Max(0, _layers.FindIndex(x => x.name == name.Substring(0, dot)));
			Layer l = L(layer);
			if (dot > 0 && l.name == null)
				l.name = name.Substring(0, dot);
			string path = name == null ? null : dot < 0 ? (l.name ?? "Layer " + layer) + "." + name : name;
			s = new State
			{
				path = path, layer = layer,
				fullHash = path == null ? hash : StringToHash(path),
				shortHash = path == null ? hash : StringToHash(path.Substring(path.LastIndexOf('.') + 1)),
			};
			_states.Add(s);
			return s;
		}

		public void SetLayerWeight(int layerIndex, float weight) { L(layerIndex).weight = weight; }
		public float GetLayerWeight(int layerIndex) { return L(layerIndex).weight; }
		public bool IsInTransition(int layerIndex) { return L(layerIndex).next != null; }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			Layer l = L(layerIndex);
			return l.current == null ? default(AnimatorStateInfo) : new AnimatorStateInfo(l.current, l.time);
		}

		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex)
		{
			Layer l = L(layerIndex);
			return l.next == null ? default(AnimatorStateInfo) : new AnimatorStateInfo(l.next, l.nextTime);
		}

		public AnimatorTransitionInfo GetAnimatorTransitionInfo(int layerIndex)
		{
			Layer l = L(layerIndex);
			return new AnimatorTransitionInfo(l.next == null ? 0f : l.fadeTime / l.fadeDuration);
		}

		public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
		{
			return L(layerIndex).current?.clips.ToArray() ?? new AnimatorClipInfo[0];
		}

		public T[] GetBehaviours<T>() where T : StateMachineBehaviour
		{
			return _hooks.Select(h => h.behaviour).OfType<T>().Distinct().ToArray();
		}

		// A negative time keeps the time of a state already playing, else starts at 0.
		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) { Play(StringToHash(stateName), layer, normalizedTime); }
		public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity) { Go(Find(stateNameHash, layer), normalizedTime, 0f); }
		public void PlayInFixedTime(string stateName, int layer = -1, float fixedTime = float.NegativeInfinity) { PlayInFixedTime(StringToHash(stateName), layer, fixedTime); }

		public void PlayInFixedTime(int stateNameHash, int layer = -1, float fixedTime = float.NegativeInfinity)
		{
			State s = Find(stateNameHash, layer);
			Go(s, fixedTime / s.length, 0f);
		}

		// The duration is a fraction of the current state's length.
		public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity)
		{
			CrossFade(StringToHash(stateName), normalizedTransitionDuration, layer, normalizedTimeOffset);
		}

		public void CrossFade(int stateNameHash, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity)
		{
			State s = Find(stateNameHash, layer);
			Go(s, normalizedTimeOffset, normalizedTransitionDuration * (L(s.layer).current?.length ?? 0f));
		}

		public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0f)
		{
			CrossFadeInFixedTime(StringToHash(stateName), fixedTransitionDuration, layer, fixedTimeOffset);
		}

		public void CrossFadeInFixedTime(int stateNameHash, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0f)
		{
			State s = Find(stateNameHash, layer);
			Go(s, fixedTimeOffset / s.length, fixedTransitionDuration);
		}

		// A running fade ends first. A fade enters the target at once and leaves the source when it
		// ends; a switch without fade leaves the old state, then enters the new one.
		void Go(State s, float time, float fadeSeconds)
		{
			Layer l = L(s.layer);
			if (l.next != null)
				EndFade(l);
			if (l.current == s)
			{
				if (!float.IsNegativeInfinity(time))
					l.time = time;
				return;
			}
			float t = float.IsNegativeInfinity(time) ? 0f : time;
			if (fadeSeconds > 0f && l.current != null)
			{
				l.next = s;
				l.nextTime = t;
				l.fadeTime = 0f;
				l.fadeDuration = fadeSeconds;
				Run(s, t, (b, i, n) => b.OnStateEnter(this, i, n));
				return;
			}
			State old = l.current;
			float oldTime = l.time;
			l.current = s;
			l.time = t;
			Run(old, oldTime, (b, i, n) => b.OnStateExit(this, i, n));
			Run(s, t, (b, i, n) => b.OnStateEnter(this, i, n));
		}

		void EndFade(Layer l)
		{
			State old = l.current;
			float oldTime = l.time;
			l.current = l.next;
			l.time = l.nextTime;
			l.next = null;
			Run(old, oldTime, (b, i, n) => b.OnStateExit(this, i, n));
		}

		void Run(State s, float time, Action<StateMachineBehaviour, AnimatorStateInfo, int> call)
		{
			if (s == null)
				return;
			AnimatorStateInfo info = new AnimatorStateInfo(s, time);
			foreach (var h in _hooks.Where(h => h.layer == s.layer && (h.hash == s.fullHash || h.hash == s.shortHash
				|| (s.path != null && s.path.StartsWith(h.name + ".", StringComparison.Ordinal)))).ToList())
			{
				try
				{
					call(h.behaviour, info, s.layer);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}

		void RunLayers(int only, Action<StateMachineBehaviour, AnimatorStateInfo, int> call)
		{
			for (int i = 0; i < _layers.Count; i++)
				if (only < 0 || only == i)
				{
					Layer l = _layers[i];
					State next = l.next;
					float nextTime = l.nextTime;
					Run(l.current, l.time, call);
					Run(next, nextTime, call);
				}
		}

		float Rate(State s)
		{
			return s.speed * (s.speedParameter != 0 ? Value(s.speedParameter, 1f) : 1f) / s.length;
		}

		void Advance(Layer l, int index, float dt)
		{
			if (l.current == null)
				return;
			l.time += dt * Rate(l.current);
			if (l.next != null)
			{
				l.nextTime += dt * Rate(l.next);
				l.fadeTime += dt;
				if (l.fadeTime >= l.fadeDuration)
					EndFade(l);
				return;
			}
			foreach (Transition t in _transitions)
				if (t.to.layer == index && t.to != l.current && (t.from == null || t.from == l.current)
					&& (t.condition == null ? l.time >= 1f : t.condition(this)))
				{
					Go(t.to, 0f, t.seconds);
					break;
				}
		}

		/// <summary>
		/// One animation step: states advance (fades end, host transitions fire), OnStateUpdate,
		/// OnAnimatorMove (else root motion is applied when applyRootMotion), OnStateMove, then per
		/// layer with its IK pass on OnAnimatorIK and OnStateIK. The frame loop calls it each frame.
		/// </summary>
		public void Update(float deltaTime)
		{
			L(0);
			for (int i = 0; i < _layers.Count; i++)
				Advance(_layers[i], i, deltaTime);
			RunLayers(-1, (b, info, n) => b.OnStateUpdate(this, info, n));
			bool scripted = false;
			foreach (MonoBehaviour m in GetComponents<MonoBehaviour>())
				if (m && EngineLoop.FindMethod(m.GetType(), "OnAnimatorMove") != null)
				{
					scripted = true;
					if (m.isActiveAndEnabled)
						EngineLoop.Send(m, "OnAnimatorMove");
				}
			if (!scripted && applyRootMotion)
			{
				transform.position += _deltaPosition;
				transform.rotation = _deltaRotation * transform.rotation;
			}
			RunLayers(-1, (b, info, n) => b.OnStateMove(this, info, n));
			ResetIK();
			for (int i = 0; i < _layers.Count; i++)
				if (_layers[i].ikPass)
				{
					foreach (MonoBehaviour m in GetComponents<MonoBehaviour>())
						if (m && m.isActiveAndEnabled)
							EngineLoop.Send(m, "OnAnimatorIK", i);
					RunLayers(i, (b, info, n) => b.OnStateIK(this, info, n));
				}
		}

		// ---- IK and bones (goals start each IK pass at the mapped bones, weights at 0) ----

		void ResetIK()
		{
			for (int i = 0; i < 4; i++)
			{
				Transform goal = GetBoneTransform(_goalBones[i]) ?? transform;
				_ikPositions[i] = goal.position;
				_ikRotations[i] = goal.rotation;
				_hintPositions[i] = (GetBoneTransform(_hintBones[i]) ?? transform).position;
				_ikPositionWeights[i] = _ikRotationWeights[i] = _hintWeights[i] = 0f;
			}
			lookAtWeight = 0f;
			_boneRotations.Clear();
		}

		public Transform GetBoneTransform(HumanBodyBones humanBoneId) { return _bones.TryGetValue(humanBoneId, out Transform t) && t ? t : null; }
		public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) { _ikPositions[(int)goal] = goalPosition; }
		public Vector3 GetIKPosition(AvatarIKGoal goal) { return _ikPositions[(int)goal]; }
		public void SetIKRotation(AvatarIKGoal goal, Quaternion goalRotation) { _ikRotations[(int)goal] = goalRotation; }
		public Quaternion GetIKRotation(AvatarIKGoal goal) { return _ikRotations[(int)goal]; }
		public void SetIKPositionWeight(AvatarIKGoal goal, float value) { _ikPositionWeights[(int)goal] = value; }
		public float GetIKPositionWeight(AvatarIKGoal goal) { return _ikPositionWeights[(int)goal]; }
		public void SetIKRotationWeight(AvatarIKGoal goal, float value) { _ikRotationWeights[(int)goal] = value; }
		public float GetIKRotationWeight(AvatarIKGoal goal) { return _ikRotationWeights[(int)goal]; }
		public void SetIKHintPosition(AvatarIKHint hint, Vector3 hintPosition) { _hintPositions[(int)hint] = hintPosition; }
		public Vector3 GetIKHintPosition(AvatarIKHint hint) { return _hintPositions[(int)hint]; }
		public void SetIKHintPositionWeight(AvatarIKHint hint, float value) { _hintWeights[(int)hint] = value; }
		public float GetIKHintPositionWeight(AvatarIKHint hint) { return _hintWeights[(int)hint]; }
		public void SetLookAtPosition(Vector3 lookAtPosition) { }
		public void SetLookAtWeight(float weight) { lookAtWeight = weight; }
		public void SetBoneLocalRotation(HumanBodyBones humanBoneId, Quaternion rotation) { _boneRotations[humanBoneId] = rotation; }

		// ---- host side: what the controller, avatar and clips would give ----

		public float lookAtWeight { get; private set; }

		/// <summary>The rotation a script set for a bone in this frame's IK pass.</summary>
		public bool TryGetBoneLocalRotation(HumanBodyBones bone, out Quaternion rotation) { return _boneRotations.TryGetValue(bone, out rotation); }

		public void MapBone(HumanBodyBones bone, Transform t) { _bones[bone] = t; }

		/// <summary>The root motion reported (and, without OnAnimatorMove, applied) by every update until changed.</summary>
		public void SetRootMotion(Vector3 deltaPosition, Quaternion deltaRotation)
		{
			_deltaPosition = deltaPosition;
			_deltaRotation = deltaRotation;
		}

		/// <summary>Declares a parameter with its default (also its current value).</summary>
		public void AddParameter(string name, AnimatorControllerParameterType type, float defaultValue = 0f, bool controlledByCurve = false)
		{
			Param p = Declare(StringToHash(name), type);
			p.type = type;
			p.value = p.defaultValue = defaultValue;
			p.curve = controlledByCurve;
		}

		/// <summary>Declares a state (full path, or short name on the layer); speedParameter names its float multiplier.</summary>
		public void DefineState(string name, int layer = -1, float length = 1f, float speed = 1f, string tag = null, string speedParameter = null)
		{
			State s = Find(StringToHash(name), layer);
			s.length = length;
			s.speed = speed;
			s.tagHash = tag == null ? 0 : StringToHash(tag);
			s.speedParameter = speedParameter == null ? 0 : StringToHash(speedParameter);
		}

		public void AddClip(string state, AnimationClip clip, float weight = 1f, int layer = -1) { Find(StringToHash(state), layer).clips.Add(new AnimatorClipInfo(clip, weight)); }
		public void SetLayerName(int layer, string name) { L(layer).name = name; }
		public void SetIKPass(int layer, bool on) { L(layer).ikPass = on; }

		/// <summary>
		/// A transition from a state (null: any other state of the target's layer) when the condition
		/// holds, or with no condition when the state's normalized time reaches 1; it fades for the
		/// given seconds. States without one loop.
		/// </summary>
		public void AddTransition(string from, string to, Func<Animator, bool> condition = null, float seconds = 0f, int layer = -1)
		{
			State target = Find(StringToHash(to), layer);
			_transitions.Add(new Transition { from = from == null ? null : Find(StringToHash(from), target.layer), to = target, condition = condition, seconds = seconds });
		}

		/// <summary>Attaches a hook to a state (full path or short name) or to every state under a state machine path.</summary>
		public void AddBehaviour(string stateName, int layer, StateMachineBehaviour behaviour)
		{
			_hooks.Add((stateName, StringToHash(stateName), layer, behaviour));
		}
	}

	internal static partial class EngineLoop
	{
		static partial void AnimatorUpdate()
		{
			foreach (Animator a in Object.AllLive<Animator>())
				if (a && a.isActiveAndEnabled)
					a.Update(a.updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime);
		}
	}
}
