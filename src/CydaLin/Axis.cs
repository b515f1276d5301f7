/*
 * The six world axis directions, in opposite pairs (Left/Right, Up/Down, Forward/Back), and how
 * two of them relate. FromVector picks the axis of the vector's largest component (ties go to x,
 * then y), so a slightly tilted up vector still counts as Up.
 */
using UnityEngine;

namespace CydaLin
{
	public enum Axis
	{
		Left,
		Right,
		Up,
		Down,
		Forward,
		Back,
	}

	public enum AxisRelation
	{
		Same,
		Opposite,
		Perpendicular,
	}

	public static class AxisUtility
	{
		public static Vector3 ToVector(this Axis axis)
		{
			switch (axis)
			{
				case Axis.Left: return new Vector3(-1, 0, 0);
				case Axis.Right: return new Vector3(1, 0, 0);
				case Axis.Up: return new Vector3(0, 1, 0);
				case Axis.Down: return new Vector3(0, -1, 0);
				case Axis.Forward: return new Vector3(0, 0, 1);
				default: return new Vector3(0, 0, -1);
			}
		}

		/// <summary>The opposite axis: each pair differs only in the lowest bit.</summary>
		public static Axis Reverse(this Axis axis)
		{
			return (Axis)((int)axis ^ 1);
		}

		public static Axis FromVector(this Vector3 v)
		{
			float x = Mathf.Abs(v.x), y = Mathf.Abs(v.y), z = Mathf.Abs(v.z);
			if (x >= y && x >= z)
				return v.x < 0 ? Axis.Left : Axis.Right;
			if (y >= z)
				return v.y < 0 ? Axis.Down : Axis.Up;
			return v.z < 0 ? Axis.Back : Axis.Forward;
		}

		public static AxisRelation RelationBetween(this Axis a, Axis b)
		{
			if (a == b)
				return AxisRelation.Same;
			return a == b.Reverse() ? AxisRelation.Opposite : AxisRelation.Perpendicular;
		}
	}
}
