/*
 * Base for the heroine's states. It keeps a typed reference to the girl and supplies neutral
 * defaults: it accepts every incoming transfer, lets the state end at any time and does nothing in
 * each update hook, so a subclass overrides only the hooks it needs.
 */
using UnityEngine;

namespace Z
{
    public abstract class GirlState : CharacterState
    {
        protected GirlCharacter _girl;
        public GirlState(GirlCharacter girl) : base(girl)
        {
            _girl = girl;
        }

        public override bool CheckCanTransferTo(ICharacterState from)
        {
            return true;
        }

        public override void CheckTransferOut(float deltaTime)
        {
        }

        public override void OnEnter()
        {
        }

        public override void OnExit()
        {
        }

        public override void OnUpdate(float deltaTime)
        {
        }

        public override void OnUpdateInput(float deltaTime)
        {
        }

        public override void OnUpdatePosition(Vector3 deltaPosition, float deltaTime)
        {
        }

        public override void OnUpdateRotation(Quaternion deltaRotation, float deltaTime)
        {
        }


        public override bool CheckCanEnd()
        {
            return true;
        }
    }
}
