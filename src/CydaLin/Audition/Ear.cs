/*
 * An ear hears a sound (see SoundSource) whose volume at the ear is at least criticalVolume and
 * whose type is in soundTypeMask (SoundTypes.Masks bits; every type by default), and then raises
 * onHearASound with where the sound was made.
 */
using System;
using UnityEngine;

namespace CydaLin.Audition
{
	public struct AuditionEvent
	{
		public Vector3 soundSource;
		public int soundType;
		public float volume;
	}

	public class Ear : ScriptableComponent
	{
		public float criticalVolume;
		public int soundTypeMask = -1;

		public event Action<AuditionEvent> onHearASound;

		internal void Hear(AuditionEvent e)
		{
			if (e.volume >= criticalVolume && (soundTypeMask & (1 << e.soundType)) != 0)
				onHearASound?.Invoke(e);
		}
	}
}
