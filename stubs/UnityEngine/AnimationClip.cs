// Stand-in for Unity's UnityEngine.AnimationClip and AnimationEvent (the real engine cannot be had
// here): a clip has a host-set length and its events; it holds no curves, so SampleAnimation poses nothing.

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

		/// <summary>Seconds; the real clip derives it from its curves, here the host sets it.</summary>
		public float length { get; set; } = 1f;

		public AnimationEvent[] events
		{
			get { return (AnimationEvent[])_events.Clone(); }
			set { _events = (AnimationEvent[])value.Clone(); }
		}

		public void SampleAnimation(GameObject go, float time)
		{
		}
	}
}
