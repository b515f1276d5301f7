/*
 * Abstract base for the main character's states. Each state keeps the CharacterStateMachine it
 * belongs to and may queue a following state. Subclasses supply entry and exit, per-frame update,
 * input handling, transfer checks, and position and rotation updates.
 */
using UnityEngine;

namespace Z
{
    public abstract class CharacterState : ICharacterState
    {
        protected CharacterStateMachine _character;
        /// <summary>
        /// Queued by subclasses and consumed by TryTransferToNextState.
        /// </summary>
        protected CharacterState _nextState;

        //CurrentState can transfer form "from"
        public abstract bool CheckCanTransferTo(ICharacterState from);
        public abstract bool CheckCanEnd();

        public abstract void OnEnter();
        public abstract void OnExit();

        public abstract void OnUpdate(float deltaTime);

        public abstract void OnUpdateInput(float deltaTime);

        public abstract void CheckTransferOut(float deltaTime);

        public abstract void OnUpdatePosition(Vector3 deltaPosition, float deltaTime);

        public abstract void OnUpdateRotation(Quaternion deltaRotation, float deltaTime);

        ///<summary>
        /// A constructor method, 
        ///A parameter is a instance of "CharacterStateMachine"
        ///</summary>
        public CharacterState(CharacterStateMachine character)
        {
            _character = character;
        }

        /// <summary>
        /// if has a next state then transfer to and return true.
        /// Otherwise, return false.
        /// </summary>
        public bool TryTransferToNextState()
        {
            if (_nextState != null)
            {
                _character.currentState = _nextState;
                // The queue is cleared, so later calls return false until a new state is queued.
                _nextState = null;

                return true;
            }
            return false;
        }
    }
}
