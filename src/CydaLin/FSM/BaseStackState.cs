/*
 * A screen-like state of a BaseStackStateMachine. OnPush and OnPop bracket its time on the stack;
 * OnEnter and OnExit bracket its time on top; OnUpdate runs each update while it is on top.
 */
namespace CydaLin.FSM
{
	public class BaseStackState : ScriptableComponent
	{
		public virtual void OnPush()
		{
		}

		public virtual void OnEnter()
		{
		}

		public virtual void OnUpdate(float deltaTime)
		{
		}

		public virtual void OnExit()
		{
		}

		public virtual void OnPop()
		{
		}
	}
}
