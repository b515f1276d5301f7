/*
 * Asset of movement and interaction tuning for the heroine: ground and climb layer masks, speed
 * and turn curves, friction materials, and values for climbing, jumping, falling, putting and
 * throwing the carried object, barriers, step height, sideway entry and the collider. It is made
 * from the Create menu under the name "GilrConfig". Field initializers are only defaults for a new
 * asset; saved asset values replace them. Header attributes label groups in the inspector and do
 * not change behaviour.
 */
using UnityEngine;

namespace Z {
    [CreateAssetMenu(fileName = "GilrConfig", menuName = "GilrConfig")]

    public class GirlConfig : ScriptableObject {

        #region General 
        /// <summary>
        /// A LayerMask holds one bit per layer, so one field can select several layers at once.
        /// </summary>
        public LayerMask groundLayers;

        public AnimationCurve moveSpeedCurve;
        public AnimationCurve crouchSpeedCurve;
        public float acceleratedSpeed;
        public float acceleratedSpeedForStop;

        /// <summary>
        /// Two friction extremes kept side by side so the collider's material can be switched
        /// between them.
        /// </summary>
        public PhysicMaterial maxFriction;
        public PhysicMaterial zeroFriction;
        #endregion

        #region Turn
        [Header("Turn")]
        public AnimationCurve turnSpeedCurve;
        public float crouchTurnSpeed = 540.0f;
        /// <summary>
        /// The pair of turn limits below is listed with the fast turn pair further down, which uses
        /// its own threshold values.
        /// </summary>
        public float moveTurnMaxSpeed = 1.7f;
        public float moveTurnThreshold = 135;
        #endregion

        #region Climb
        [Header("Climb")]
        public float climbRayLenghtFor;
        public float climbMinHeight;
        public float climbMaxHeight;
        public LayerMask climbLayers;
        public LayerMask throwOverLayers;
        #endregion

        #region Jump
        [Header("Jump")]
        public AnimationCurve startForwardSpeedCurve;
        public AnimationCurve startUpSpeedCurve;
        public float maxUpMoveSpeed = 0.5f;
        #endregion

        #region Fall
        [Header("Fall")]
        public float defaultFallHorzontal = 0.5f;
        public float edgeThrowSpeed = 10;
        #endregion

        #region PuyCuby
        [Header("PutCubyOn")]
        public LayerMask canPutCubyOnLayers;
        #endregion

        #region Barrier
        [Header("Barrier")]
        public float moveStopDistance = 0.25f;
        public float moveStopDistanceHolding = 0.5f;
        public float moveStopAngle = 45;
        #endregion

        #region Ground
        [Header("Ground")]
        public float maxStepHeight = 0.2f;
        public float maxStepHeightInAir = 0.05f;
        #endregion

        #region Hold Climb
        [Header("Hold Climb")]
        public float canRetakeDistance = 1.0f;
        #endregion

        #region jumpOnSpot
        [Header("ClimbDown")]
        public float edgeDistance = 1.0f;
        public float JumpOnSpotUpSpeed = 3;
        #endregion

        #region Danger
        public float checkDangerousObjDalay = 1.0f;
        #endregion

        #region ResetBodyRotate
        public float rootBodyRestoreSpeed = 1.0f;
        #endregion

        #region InProtalArea
        public float inProtalColliderRadius = 2;
        #endregion

        #region Transport
        [Header("ThrowCuby")]
        public Vector3 throwVelocity = new Vector3(0.0f, 2.5f, 5.5f);

        public float footColliderXOffset = 0.08f;
        public float footColliderYOffset = -0.085f;
        public float colliderMoveSmooth = 15.0f;
        public float holdRobotUpSpeedMulti = 1.0f;
        public float jumpCanThroughDistance = 0.3f;

        public Vector3 standThrowedPoint = new Vector3(0, 1.5f, 0.5f);
        public Vector3 crouchThrowedPoint = new Vector3(0, 1.05f, 0.47f);

        /// <summary>
        /// A squared distance: 0.0001 corresponds to a plain distance of 0.01, which saves a square
        /// root when compared against sqrMagnitude.
        /// </summary>
        public float throwOutPointDeltaSqrDistance = 0.0001f;
        public float throwOutPointDeltaAngle = 0.5f;
        #endregion

        #region PuyCubyHigh
        public float putOnHighNecessaryTime = 0.3f;
        public float rangeEdgeRayDistance = 1.2f;
        public float forWallRayDistance = 1.2f;
        public float doPutOnHighMinDistance = 0.4f;
        /// <summary>
        /// Each put-on-high pair is a min and max distance, with wider separate bounds for the
        /// crouching pose.
        /// </summary>
        public float doPutOnHighMaxDistance = 0.67f;
        public float crouchDoPutOnHighMinDistance = 0.3f;
        public float crouchDoPutOnHighMaxDistance = 0.9f;

        #endregion

        #region MoveFastTurn
        [Header("MoveFastTurn")]
        public float fastTurnAngleThreshold = 135;
        public float fastTurnSpeedThreshold = 1.5f;
        #endregion

        #region Sidemovent
        [Header("Sidemovent")]
        public float distanceFromSidewayEntry = 0.4f;
        public float distanceFromSidewayWall = 0.12f;
        public float maxAngleForEntrySideway = 75;
        /// <summary>
        /// Capsule radius and center stored as plain values, matching the properties
        /// ColliderController exposes.
        /// </summary>
        public float capsuleColliderRadius = 0.2f;
        public Vector3 capsuleColliderCenter = new Vector3(0, 0.75f, 0.08f);
        #endregion

    }
}
