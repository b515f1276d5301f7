/*
 * Plays the tweens on its object (every TweenBase there) from normalizedTime 0 to 1 or back while
 * enabled, after startDelay seconds counted from each enabling, over duration seconds of scaled
 * time, or of real time when ignoreTimeScale is set. Reaching an end sets normalizedTime to
 * exactly 0 or 1; the play mode then decides what follows: Once stops there, PingPong stops and
 * turns around (the next enabling plays back), ForwardAndBack turns at the forward end and plays
 * back at once, stopping at the beginning facing forward again, Loop jumps to the other end and
 * keeps playing. A stopping tweener disables itself before raising the end's event, so a handler
 * may enable it again.
 */
using System;
using UnityEngine;

namespace CydaLin.Tween
{
	public enum TweenPlayMode
	{
		Once,
		PingPong,
		ForwardAndBack,
		Loop,
	}

	public class Tweener : ScriptableComponent
	{
		public TweenPlayMode playMode;
		public bool isForward = true;
		public float startDelay;
		public float duration = 1f;
		public bool ignoreTimeScale;

		[SerializeField]
		float _normalizedTime;

		float _waited;

		public event Action onForwardToEnding;
		public event Action onBackToBeginning;

		public float normalizedTime
		{
			get { return _normalizedTime; }
			set
			{
				_normalizedTime = Mathf.Clamp01(value);
				Apply();
			}
		}

		void OnEnable()
		{
			_waited = 0f;
		}

		void Update()
		{
			float dt = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
			_waited += dt;
			if (_waited < startDelay)
				return;
			float step = duration > 0f ? Mathf.Min(dt, _waited - startDelay) / duration : 1f;
			float t = _normalizedTime + (isForward ? step : -step);
			if (isForward ? t < 1f : t > 0f)
			{
				normalizedTime = t;
				return;
			}
			bool forwardEnd = isForward;
			if (playMode == TweenPlayMode.Loop)
			{
				normalizedTime = Mathf.Repeat(t, 1f);
			}
			else
			{
				normalizedTime = forwardEnd ? 1f : 0f;
				if (playMode == TweenPlayMode.PingPong || playMode == TweenPlayMode.ForwardAndBack)
					isForward = !forwardEnd;
				if (!(playMode == TweenPlayMode.ForwardAndBack && forwardEnd))
					enabled = false;
			}
			(forwardEnd ? onForwardToEnding : onBackToBeginning)?.Invoke();
		}

		void Apply()
		{
			foreach (TweenBase tween in GetComponents<TweenBase>())
				tween.OnTween(_normalizedTime);
		}
	}
}
