/*
 * Holds one current state. Setting currentState stores the new state first, so handlers of the old
 * state's exit already read the new one (null included), then exits the old state, enters the new
 * one, restarts currentStateTime and reports the change to OnStateChanged. Setting the state it
 * already has exits and enters it again. The owner drives it by calling OnUpdate from its own
 * Update, FixedUpdate or LateUpdate.
 */
namespace CydaLin.FSM
{
	public class BaseStateMachine : ScriptableComponent
	{
		IState _currentState;

		public float currentStateTime { get; private set; }

		public IState currentState
		{
			get { return _currentState; }
			set
			{
				IState prev = _currentState;
				_currentState = value;
				prev?.OnExit();
				value?.OnEnter();
				currentStateTime = 0;
				OnStateChanged(prev, value);
			}
		}

		protected virtual void OnStateChanged(IState prevState, IState currentState)
		{
		}

		public void OnUpdate(float deltaTime)
		{
			currentStateTime += deltaTime;
			_currentState?.OnUpdate(deltaTime);
		}
	}
}
