/*
 * Holds one active CharacterState and forwards the frame loop to it. Input runs in Update or
 * FixedUpdate according to _useFiexedTimeUpdateInput. State updates run in whichever of the two
 * matches the Animator's update mode. Root-motion deltas arrive through OnAnimatorMove, followed
 * by a transfer check.
 */
using UnityEngine;

namespace Z
{
    public class CharacterStateMachine : MonoBehaviour
    {

        #region Field
        [SerializeField]
        protected Animator _animator;

		[SerializeField]
		private bool _useFiexedTimeUpdateInput;
        #endregion

        protected CharacterState _currentState;

        public CharacterState currentState {
            get {
                return _currentState;
            } set {
                // Exit runs before the swap and Enter runs after it. Assigning null only exits the
                // old state.
                if (_currentState != null)
                    _currentState.OnExit();
                _currentState = value;
                if (value != null)
                    value.OnEnter();
            }
        }

        #region Unity Callback
        protected virtual void Update()
        {
            if (!_useFiexedTimeUpdateInput)
                OnUpdateInput(Time.deltaTime);
            if (_animator.updateMode != AnimatorUpdateMode.AnimatePhysics)
            {
                OnUpdate(Time.deltaTime);
            }
        }

		protected virtual void FixedUpdate()
		{
            if (_useFiexedTimeUpdateInput)
                OnUpdateInput(Time.deltaTime);
            if (_animator.updateMode == AnimatorUpdateMode.AnimatePhysics)
            {
                OnUpdate(Time.deltaTime);
            }
        }

        /// <summary>
        /// Because this callback is defined, Unity hands root motion to this script instead of
        /// applying it, so the state must move the character.
        /// </summary>
        protected virtual void OnAnimatorMove()
        {
            OnUpdateMove(_animator.deltaPosition, _animator.deltaRotation, Time.deltaTime);
            // Runs after both position and rotation have been applied for this step.
            if (currentState != null)
                currentState.TryTransferToNextState();
        }

		#endregion

		protected virtual void OnUpdateInput(float deltaTime)
        {
            if(currentState != null)
            {
                currentState.OnUpdateInput(deltaTime);
                // Runs right after input so a state can leave on the same tick.
                currentState.CheckTransferOut(deltaTime);
            }
        }

        public virtual void OnUpdate(float deltaTime)
        {
            if (currentState != null)
            {
                currentState.OnUpdate(deltaTime);
            }
        }

        public void OnUpdateMove(Vector3 deltaPosiotn, Quaternion deltaRotation, float deltaTime)
        {
            if (currentState != null)
            {
                currentState.OnUpdatePosition(deltaPosiotn, deltaTime);
                currentState.OnUpdateRotation(deltaRotation, deltaTime);
            }
        }

    }
}
