// Stand-in for Unity's animation value types (the real engine cannot be had here): state and
// transition snapshots, clip info, state machine hooks, controller parameters and the humanoid enums.
namespace UnityEngine
{
	public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }

	public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

	public enum AvatarIKGoal { LeftFoot, RightFoot, LeftHand, RightHand }

	public enum AvatarIKHint { LeftKnee, RightKnee, LeftElbow, RightElbow }

	/// <summary>
	/// Unity's enum also has UpperChest and LastBone after RightLittleDistal; the bones listed here
	/// keep Unity's values.
	/// </summary>
	public enum HumanBodyBones
	{
		Hips, LeftUpperLeg, RightUpperLeg, LeftLowerLeg, RightLowerLeg, LeftFoot, RightFoot, Spine, Chest, Neck, Head,
		LeftShoulder, RightShoulder, LeftUpperArm, RightUpperArm, LeftLowerArm, RightLowerArm, LeftHand, RightHand,
		LeftToes, RightToes, LeftEye, RightEye, Jaw,
		LeftThumbProximal, LeftThumbIntermediate, LeftThumbDistal, LeftIndexProximal, LeftIndexIntermediate, LeftIndexDistal,
		LeftMiddleProximal, LeftMiddleIntermediate, LeftMiddleDistal, LeftRingProximal, LeftRingIntermediate, LeftRingDistal,
		LeftLittleProximal, LeftLittleIntermediate, LeftLittleDistal,
		RightThumbProximal, RightThumbIntermediate, RightThumbDistal, RightIndexProximal, RightIndexIntermediate, RightIndexDistal,
		RightMiddleProximal, RightMiddleIntermediate, RightMiddleDistal, RightRingProximal, RightRingIntermediate, RightRingDistal,
		RightLittleProximal, RightLittleIntermediate, RightLittleDistal
	}

	/// <summary>A snapshot of one state as an Animator layer plays it.</summary>
	public struct AnimatorStateInfo
	{
		int _tagHash;

		internal AnimatorStateInfo(Animator.State s, float time)
		{
			fullPathHash = s.fullHash;
			shortNameHash = s.shortHash;
			_tagHash = s.tagHash;
			normalizedTime = time;
			length = s.length;
			speed = s.speed;
		}

		public int fullPathHash { get; }
		public int shortNameHash { get; }
		public float normalizedTime { get; }
		public float length { get; }
		public float speed { get; }

		public bool IsName(string name)
		{
			int h = Animator.StringToHash(name);
			return fullPathHash != 0 && (h == fullPathHash || h == shortNameHash);
		}

		public bool IsTag(string tag)
		{
			return fullPathHash != 0 && Animator.StringToHash(tag) == _tagHash;
		}
	}

	public struct AnimatorTransitionInfo
	{
		internal AnimatorTransitionInfo(float t) { normalizedTime = t; }

		public float normalizedTime { get; }
	}

	public struct AnimatorClipInfo
	{
		internal AnimatorClipInfo(AnimationClip c, float w) { clip = c; weight = w; }

		public AnimationClip clip { get; }
		public float weight { get; }
	}

	/// <summary>
	/// Carries only the name's hash; Unity's parameter also has a settable name, from which its
	/// nameHash comes.
	/// </summary>
	public class AnimatorControllerParameter
	{
		internal int _hash;

		public int nameHash { get { return _hash; } }
		public AnimatorControllerParameterType type { get; set; }
		public float defaultFloat { get; set; }
		public int defaultInt { get; set; }
		public bool defaultBool { get; set; }
	}

	/// <summary>A hook the host attaches to a state (or a state machine path) of an Animator.</summary>
	public abstract class StateMachineBehaviour : ScriptableObject
	{
		/// <summary>
		/// Unity also calls OnStateMachineEnter and OnStateMachineExit on a behaviour; this class
		/// has neither.
		/// </summary>
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
	}
}
