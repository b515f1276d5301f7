/*
 * Bends the cloth mesh to follow leg movement. Each physics step it measures the angle between the
 * spine's up axis and each thigh's up axis, then maps it through that side's curve to a blend
 * shape weight: index 0 for the right thigh, 1 for the left.
 */
using UnityEngine;

namespace Z {
    public class ClothBlendShape : MonoBehaviour {
        [SerializeField]
        SkinnedMeshRenderer clothRenderer;
        [SerializeField]
        Transform spine;
        [SerializeField]
        Transform rightThigh;
        [SerializeField]
        AnimationCurve rightAngleZToWeight;
        [SerializeField]
        Transform leftThigh;
        [SerializeField]
        AnimationCurve leftAngleZToWeight;

        void FixedUpdate() {
            var upVector = spine.up;

            // Vector3.Angle gives 0 to 180 degrees whatever the turn direction, so each curve's
            // domain only needs to cover that range.
            var rightAngle = Vector3.Angle(upVector, rightThigh.up);
            clothRenderer.SetBlendShapeWeight(0, rightAngleZToWeight.Evaluate(rightAngle));

            var leftAngle = Vector3.Angle(upVector, leftThigh.up);
            clothRenderer.SetBlendShapeWeight(1, leftAngleZToWeight.Evaluate(leftAngle));
        }
    }
}
