/*
 * Counts nested pause requests. Each Suspend zeroes timeScale, and the first one also pauses FMOD
 * audio and raises onSuspend. Only the Resume that brings the count back to zero restores them,
 * and extra Resumes are ignored.
 */
using UnityEngine;


namespace Z
{
	public struct TimeController
	{
		static int _suspendCount = 0;

		public static event System.Action onSuspend;
		public static event System.Action onResume;

		public static void Suspend()
		{
			_suspendCount++;
			Time.timeScale = 0f;
			if (_suspendCount == 1)
			{
				FmodAudioSource.SetPause(true);
				if (onSuspend != null)
				{
					onSuspend();
				}
			}
		}

		public static void Resume()
		{
			if (_suspendCount == 0)
			{
				return;
			}
			_suspendCount--;
			if (_suspendCount == 0)
			{
				Time.timeScale = 1f;
				FmodAudioSource.SetPause(false);
				if (onResume != null)
				{
					onResume();
				}
			}
		}
	}
}
