// Stand-in for Unity's UnityEngine.AnimationClip and AnimationEvent (the real engine cannot be had
// here): a clip has a host-set length, its events, and Transform curves that SampleAnimation writes.
using System;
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
		readonly List<(string path, string property, AnimationCurve curve)> _curves = new List<(string, string, AnimationCurve)>();
		AnimationEvent[] _events = new AnimationEvent[0];

		/// <summary>Seconds; the real clip derives it from its curves, here the host sets it.</summary>
		public float length { get; set; } = 1f;

		public AnimationEvent[] events
		{
			get { return (AnimationEvent[])_events.Clone(); }
			set { _events = (AnimationEvent[])value.Clone(); }
		}

		/// <summary>Transform curves only: localPosition.x, localRotation.w, localScale.z ("m_LocalPosition.x" too).</summary>
		public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
		{
			_curves.RemoveAll(c => c.path == relativePath && c.property == propertyName);
			if (curve != null)
				_curves.Add((relativePath, propertyName, curve));
		}

		public void SampleAnimation(GameObject go, float time)
		{
			var rotated = new HashSet<Transform>();
			foreach (var (path, property, curve) in _curves)
			{
				Transform t = go.transform;
				foreach (string part in path.Split('/', StringSplitOptions.RemoveEmptyEntries))
					t = Child(t, part);
				if (t == null)
					continue;
				string p = property.StartsWith("m_L") ? "l" + property.Substring(3) : property;
				int dot = p.LastIndexOf('.');
				int axis = "xyzw".IndexOf(p[dot + 1]);
				float v = curve.Evaluate(time);
				switch (p.Substring(0, dot))
				{
					case "localPosition":
						Vector3 pos = t.localPosition;
						pos[axis] = v;
						t.localPosition = pos;
						break;
					case "localScale":
						Vector3 scale = t.localScale;
						scale[axis] = v;
						t.localScale = scale;
						break;
					case "localRotation":
						Quaternion q = t.localRotation;
						q[axis] = v;
						t.localRotation = q;
						rotated.Add(t);
						break;
				}
			}
			foreach (Transform t in rotated)
				t.localRotation = Quaternion.Normalize(t.localRotation);
		}

		static Transform Child(Transform t, string name)
		{
			if (t == null)
				return null;
			for (int i = 0; i < t.childCount; i++)
				if (t.GetChild(i).gameObject.name == name)
					return t.GetChild(i);
			return null;
		}
	}
}
