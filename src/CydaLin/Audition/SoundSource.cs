/*
 * Makes sounds for the ears: a sound made at a point reaches every active, enabled Ear at once.
 * Its volume there falls linearly, losing rolloff per unit of distance beyond minDistance (the
 * callers pass 0 and 1: full volume at the source, one less per metre). The instance form uses
 * the component's own settings at its position; subclasses set _volume before calling it.
 */
using UnityEngine;

namespace CydaLin.Audition
{
	public class SoundSource : ScriptableComponent
	{
		[SerializeField]
		protected int _soundType;
		[SerializeField]
		protected float _volume;
		[SerializeField]
		protected float _minDistance;
		[SerializeField]
		protected float _rolloff = 1f;

		public void MakeASound()
		{
			MakeASound(transform.position, _soundType, _volume, _minDistance, _rolloff);
		}

		public static void MakeASound(Vector3 position, int soundType, float volume, float minDistance, float rolloff)
		{
			foreach (Ear ear in FindObjectsOfType<Ear>())
			{
				if (ear.enabled)
				{
					float distance = Mathf.Max(0f, Vector3.Distance(position, ear.transform.position) - minDistance);
					ear.Hear(new AuditionEvent { soundSource = position, soundType = soundType, volume = volume - rolloff * distance });
				}
			}
		}
	}
}
