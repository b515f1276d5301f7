/*
 * A stack of states where only the top one is current. The stack changes before the hooks run, so
 * they read the new currentState. Push: the old top exits, the new state is pushed then entered.
 * Pop: the top exits and is popped, then the one below is entered again. PopAllStates exits the top
 * and pops every state from the top down, entering none of those below. currentStateTime restarts
 * whenever the top changes.
 */
using System.Collections.Generic;

namespace CydaLin.FSM
{
	public class BaseStackStateMachine : ScriptableComponent
	{
		readonly List<BaseStackState> _stack = new List<BaseStackState>();

		public float currentStateTime { get; private set; }

		public BaseStackState currentState => _stack.Count > 0 ? _stack[_stack.Count - 1] : null;

		public void PushState(BaseStackState state)
		{
			BaseStackState prev = currentState;
			_stack.Add(state);
			currentStateTime = 0;
			prev?.OnExit();
			state.OnPush();
			state.OnEnter();
		}

		public void PopState()
		{
			BaseStackState prev = currentState;
			_stack.RemoveAt(_stack.Count - 1);
			currentStateTime = 0;
			prev.OnExit();
			prev.OnPop();
			currentState?.OnEnter();
		}

		public void PopAllStates()
		{
			BaseStackState top = currentState;
			BaseStackState[] popped = _stack.ToArray();
			_stack.Clear();
			currentStateTime = 0;
			top?.OnExit();
			for (int i = popped.Length - 1; i >= 0; i--)
				popped[i].OnPop();
		}

		public void OnUpdate(float deltaTime)
		{
			currentStateTime += deltaTime;
			currentState?.OnUpdate(deltaTime);
		}
	}
}
