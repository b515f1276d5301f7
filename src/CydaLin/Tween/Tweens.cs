/*
 * The tweens a Tweener drives on its object: each maps the tweener's normalized time (0 at from,
 * 1 at to) onto one property. TweenEulerAngles interpolates the local Euler angles component by
 * component with no wrapping, so 170 to 190 passes through 180; TweenColor leaves the colour's
 * owner to the subclass through current.
 */
using UnityEngine;

namespace CydaLin.Tween
{
	public abstract class TweenBase : ScriptableComponent
	{
		public abstract void OnTween(float factor);
	}

	public class TweenEulerAngles : TweenBase
	{
		public Vector3 from;
		public Vector3 to;

		public override void OnTween(float factor)
		{
			transform.localEulerAngles = Vector3.Lerp(from, to, factor);
		}
	}

	public abstract class TweenColor : TweenBase
	{
		public Color from;
		public Color to;

		public abstract Color current { get; set; }

		public override void OnTween(float factor)
		{
			current = Color.Lerp(from, to, factor);
		}
	}
}
