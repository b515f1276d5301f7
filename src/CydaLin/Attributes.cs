/*
 * Inspector attributes. Min keeps a number field at or above a lower limit when edited; GetSet
 * routes inspector edits of a private field through the named property.
 */
using System;
using UnityEngine;

namespace CydaLin
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class MinAttribute : PropertyAttribute
	{
		public readonly float min;

		public MinAttribute(float min)
		{
			this.min = min;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class GetSetAttribute : PropertyAttribute
	{
		public readonly string name;

		public GetSetAttribute(string name)
		{
			this.name = name;
		}
	}
}
