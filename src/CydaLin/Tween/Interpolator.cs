/*
 * Easing curves over t in [0, 1]. Accelerate, Decelerate and AccelerateDecelerate run from exactly
 * 0 to exactly 1; Sine is a single hump, 0 at both ends and 1 at t = 0.5.
 */
using UnityEngine;

namespace CydaLin.Tween
{
	public static class Interpolator
	{
		public static float Accelerate(float t)
		{
			return t * t;
		}

		public static float Decelerate(float t)
		{
			return 1f - (1f - t) * (1f - t);
		}

		public static float AccelerateDecelerate(float t)
		{
			return t * t * (3f - 2f * t);
		}

		public static float Sine(float t)
		{
			return Mathf.Sin(t * Mathf.PI);
		}
	}
}
