/*
 * Holds animation tuning values for the heroine in an asset created from the editor's Create menu.
 * It has acceleration and stand-to-crouch blend timing, move direction smoothing, danger damping,
 * the walk vector time, jump timing, throw power rates and the crouch switch duration. The code
 * reading these values is elsewhere.
 */
using UnityEngine;
using CydaLin;

namespace Z {
    [CreateAssetMenu(fileName = "GirlAnimationConfig")]
    public class GirlAnimationConfig : ScriptableObject {

        #region General
        public float accelerateSpeed;
        public AnimationCurve standCrouchChangeCurve;
        #endregion

        #region Move
        public float moveDirectSmooth = 5.0f;
        #endregion

        #region Danger
        public float dangerStateDamp = 0.1f;
        #endregion

        #region Walk   
        [Min(0.001f)]
        public float walkVectorSpendTime = 0.2f;
        #endregion

        #region Jump 
        /// <summary>
        /// Range(0, 1) limits these to normalized clip time, a fraction of the animation's length,
        /// so 0.433 means 43.3% of the way through.
        /// </summary>
        [Header("Jump")]
        [Range(0, 1)]
        public float leftLegFrontMaxNorTime = 0.4f;
        [Range(0, 1)]
        public float leftLegFrontMinNorTime = 0.9f;
        [Range(0, 1)]
        public float jumpOnSpotHighestPointNorTime = 0.433f;
        [Range(0, 1)]
        public float jumpOnSpotLandNorTime = 0.642f;
        #endregion

        #region ThrowCuby
        [Header("Throw")]
        public float throwPowerIncreaseSpeed = 75.0f;
        public float throwPowerDecreaseSpeed = 40.0f;
        #endregion

        #region Stand OR Crouch
        [Header("Crouch Or Stand")]
        [Min(0.000001f)]
        public float standCrouchChangeDuring = 0.4f;
        #endregion
    }
}
