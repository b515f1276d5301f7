/*
 * Small helpers: a shared random source, whitespace scans over strings (each returns -1 when
 * nothing is found, also for a start index past the end), a point projected onto a plane given by
 * a point and a normal, and extension methods for transforms and arrays. Partial, so other files
 * may add helpers of their own area.
 */
using System;
using UnityEngine;

namespace CydaLin
{
	public static partial class Kit
	{
		public sealed class RandomSource
		{
			readonly System.Random _random = new System.Random();

			/// <summary>A value in [0, 1).</summary>
			public double Range01()
			{
				return _random.NextDouble();
			}

			/// <summary>An int in [min, max): max is never returned.</summary>
			public int Range(int min, int max)
			{
				return _random.Next(min, max);
			}

			public float Range(float min, float max)
			{
				return min + (float)_random.NextDouble() * (max - min);
			}

			/// <summary>True with probability p.</summary>
			public bool Test(float p)
			{
				return _random.NextDouble() < p;
			}
		}

		public static readonly RandomSource random = new RandomSource();

		public static int IndexOfNonWhiteSpace(string s, int startIndex)
		{
			for (int i = startIndex; i < s.Length; i++)
				if (!char.IsWhiteSpace(s[i]))
					return i;
			return -1;
		}

		public static int IndexOfWhiteSpace(string s, int startIndex)
		{
			for (int i = startIndex; i < s.Length; i++)
				if (char.IsWhiteSpace(s[i]))
					return i;
			return -1;
		}

		/// <summary>Scans backwards from startIndex.</summary>
		public static int LastIndexOfNonWhiteSpace(string s, int startIndex)
		{
			for (int i = startIndex; i >= 0; i--)
				if (!char.IsWhiteSpace(s[i]))
					return i;
			return -1;
		}

		public static Vector3 ProjectOnPlane(Vector3 point, Vector3 planePoint, Vector3 planeNormal)
		{
			return planePoint + Vector3.ProjectOnPlane(point - planePoint, planeNormal);
		}

		public static void ResetLocal(this Transform transform)
		{
			transform.localPosition = Vector3.zero;
			transform.localRotation = Quaternion.identity;
			transform.localScale = Vector3.one;
		}

		/// <summary>Visits the transform itself, then each child's subtree in order.</summary>
		public static void TraverseHierarchy(this Transform transform, Action<Transform> action)
		{
			action(transform);
			for (int i = 0; i < transform.childCount; i++)
				transform.GetChild(i).TraverseHierarchy(action);
		}

		public static bool IsNullOrEmpty<T>(this T[] array)
		{
			return array == null || array.Length == 0;
		}
	}
}
