/*
 * Contract for one character state: enter and exit hooks, a transfer check from another state, and
 * per-frame input, update, exit-check, position and rotation calls.
 */
using UnityEngine;

namespace Z
{
    public interface ICharacterState
    {
        bool CheckCanTransferTo(ICharacterState from);
        void OnUpdate(float deltaTime);
        void OnUpdateInput(float deltaTime);
        void CheckTransferOut(float deltaTime);
        void OnEnter();
        void OnExit();
        void OnUpdatePosition(Vector3 deltaPosition, float deltaTime);
        void OnUpdateRotation(Quaternion deltaRotation, float deltaTime);
    }
}
