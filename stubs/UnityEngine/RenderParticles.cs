// Stand-in for Unity's ParticleSystem (the real engine cannot be had here): the module values the
// project sets; the module structs write through to their system, as in Unity. No particles are
// simulated, so Stop has nothing to stop.
namespace UnityEngine
{
	public enum ParticleSystemStopBehavior { StopEmitting = 1 }

	public sealed class ParticleSystem : Component
	{
		[SerializeField] float m_StartLifetimeMultiplier = 1f;
		[SerializeField] Vector3 m_ForceMultiplier = Vector3.one;

		public MainModule main { get { return new MainModule(this); } }
		public ForceOverLifetimeModule forceOverLifetime { get { return new ForceOverLifetimeModule(this); } }

		public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
		{
		}

		public struct MainModule
		{
			readonly ParticleSystem _system;

			internal MainModule(ParticleSystem system)
			{
				_system = system;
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
