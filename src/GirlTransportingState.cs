/*
 * Keeps the heroine standing each frame and pins the rigidbody's target rotation to her current
 * facing, so animation rotation deltas are ignored while she is transported.
 */
using UnityEngine;

namespace Z
{
    public class GirlTransportingState : GirlState
    {
        public GirlTransportingState(GirlCharacter girl) : base(girl)
        {
        }

        public override void OnUpdate(float deltaTime)
        {
            _girl.ForceStandUp();
        }

        public override void OnUpdateRotation(Quaternion deltaRotation, float deltaTime)
        {
            _girl.rigidbodyController.targetRotation = _girl.transform.rotation;
        }
    }
}
