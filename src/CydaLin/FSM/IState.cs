/*
 * A state of a BaseStateMachine: entered when it becomes current, updated while current, exited
 * when another state (or none) replaces it. SerializableState raises an event for each hook, so
 * its owner wires the behaviour in with += instead of subclassing.
 */
using System;

namespace CydaLin.FSM
{
	public interface IState
	{
		void OnEnter();
		void OnUpdate(float deltaTime);
		void OnExit();
	}

	[Serializable]
	public class SerializableState : IState
	{
		public event Action onEnter;
		public event Action<float> onUpdate;
		public event Action onExit;

		public void OnEnter()
		{
			onEnter?.Invoke();
		}

		public void OnUpdate(float deltaTime)
		{
			onUpdate?.Invoke(deltaTime);
		}

		public void OnExit()
		{
			onExit?.Invoke();
		}
	}
}
