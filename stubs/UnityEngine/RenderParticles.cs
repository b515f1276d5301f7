// Stand-in for Unity's ParticleSystem (the real engine cannot be had here): play state and the module
// values the project sets; the module structs write through to their system, as in Unity. No
// particles are simulated.
namespace UnityEngine
{
	public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }

	// A MonoBehaviour only to hear OnEnable: with playOnAwake, a system starts whenever its object
	// is activated, as in Unity.
	public sealed class ParticleSystem : MonoBehaviour
	{
		[SerializeField] bool m_PlayOnAwake = true;
		[SerializeField] float m_StartLifetimeMultiplier = 1f;
		[SerializeField] Vector3 m_ForceMultiplier = Vector3.one;
		bool _playing;

		public bool isPlaying { get { return _playing; } }
		public bool isStopped { get { return !_playing; } }

		public MainModule main { get { return new MainModule(this); } }
		public ForceOverLifetimeModule forceOverLifetime { get { return new ForceOverLifetimeModule(this); } }

		void OnEnable()
		{
			if (m_PlayOnAwake)
				_playing = true;
		}

		public void Play(bool withChildren = true)
		{
			foreach (ParticleSystem p in Systems(withChildren))
				p._playing = true;
		}

		public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
		{
			foreach (ParticleSystem p in Systems(withChildren))
				p._playing = false;
		}

		ParticleSystem[] Systems(bool withChildren)
		{
			return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
		}

		public struct MainModule
		{
			readonly ParticleSystem _system;

			internal MainModule(ParticleSystem system)
			{
				_system = system;
			}

			public bool playOnAwake
			{
				get { return _system.m_PlayOnAwake; }
				set { _system.m_PlayOnAwake = value; }
			}

			public float startLifetimeMultiplier
			{
				get { return _system.m_StartLifetimeMultiplier; }
				set { _system.m_StartLifetimeMultiplier = value; }
			}
		}

		public struct ForceOverLifetimeModule
		{
			readonly ParticleSystem _system;

			internal ForceOverLifetimeModule(ParticleSystem system)
			{
				_system = system;
			}

			public float xMultiplier
			{
				get { return _system.m_ForceMultiplier.x; }
				set { _system.m_ForceMultiplier.x = value; }
			}

			public float yMultiplier
			{
				get { return _system.m_ForceMultiplier.y; }
				set { _system.m_ForceMultiplier.y = value; }
			}

			public float zMultiplier
			{
				get { return _system.m_ForceMultiplier.z; }
				set { _system.m_ForceMultiplier.z = value; }
			}
		}
	}
}
