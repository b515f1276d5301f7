// Stand-in for Unity's UnityEngine.AnimationClip and AnimationEvent (the real engine cannot be had
// here): a clip has a host-set length, its events and one pose the host gives it (bones by path,
// local position and rotation), which SampleAnimation applies; it holds no curves.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationEvent
	{
		public string functionName { get; set; }
		public float time { get; set; }
	}

	public class AnimationClip : Object
	{
		AnimationEvent[] _events = new AnimationEvent[0];
		readonly Dictionary<string, (Vector3 position, Quaternion rotation)> _pose = new Dictionary<string, (Vector3, Quaternion)>();

		/// <summary>Seconds; the real clip derives it from its curves, here the host sets it.</summary>
		public float length { get; set; } = 1f;

		public AnimationEvent[] events
		{
			get { return (AnimationEvent[])_events.Clone(); }
			set { _events = (AnimationEvent[])value.Clone(); }
		}

		/// <summary>Host API: the local pose of the transform at path ("Body/Hips", names from the sampled object down).</summary>
		public void SetPose(string path, Vector3 localPosition, Quaternion localRotation)
		{
			_pose[path] = (localPosition, localRotation);
		}

		/// <summary>Puts each transform the pose names under the object in its pose; the one pose holds at any time.</summary>
		public void SampleAnimation(GameObject go, float time)
		{
			foreach (var bone in _pose)
			{
				Transform t = go.transform;
				foreach (string name in bone.Key.Split('/'))
					t = t == null ? null : t._children.Find(c => c.name == name);
				if (t == null)
					continue;
				t.localPosition = bone.Value.position;
				t.localRotation = bone.Value.rotation;
			}
		}
	}
}
