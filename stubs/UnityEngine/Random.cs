// Stand-in for Unity's UnityEngine.Random (the real engine cannot be had here): a seeded generator
// with Range (float, max inclusive) and random points in and on the unit sphere.
namespace UnityEngine
{
	public static class Random
	{
		static System.Random _random = new System.Random(0);

		public static float value
		{
			get { return (float)_random.NextDouble(); }
		}

		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		public static Vector3 onUnitSphere
		{
			get
			{
				Vector3 v;
				do
					v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
				while (v.sqrMagnitude > 1f || v.sqrMagnitude < 1e-6f);
				return v.normalized;
			}
		}

		public static Vector3 insideUnitSphere
		{
			get { return onUnitSphere * Mathf.Pow(value, 1f / 3f); }
		}
	}
}
