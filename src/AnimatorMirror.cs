/*
 * Turns gameplay requests into Animator parameters for the heroine and passes animation events
 * back to gameplay as C# events. Each tick, OnUpdate runs from Update or FixedUpdate, whichever
 * matches the Animator's update mode. It caches the base-layer state, smooths the requested
 * direction and speed into Forward and Right, then runs the arm release, throw charge, pose and
 * turn-on-spot updates in that order. The Play and Set methods only set triggers, parameters and
 * private flags between ticks, and the per-tick updates act on those flags. For that reason
 * PrepareThrow, PlayThrowAnimation and EndThrowAnimation belong together, and so do
 * PlayTurnAnimation and EndTurnAnimation.
 */
using System;
using UnityEngine;
using CydaLin.Tween;
using UnityEngine.UI;

namespace Z
{
#pragma warning disable 0414 // private field assigned but not used.

    public class AnimatorMirror : MonoBehaviour
    {
        /// <summary>
        /// Parameter IDs are hashed once so the per-frame Set calls avoid string lookups. Each
        /// string must match a parameter name in the Animator Controller exactly, or the writes and
        /// reads through that hash do not reach any parameter.
        /// </summary>
        public static readonly int hForward = Animator.StringToHash("Forward");
        public static readonly int hRight = Animator.StringToHash("Right");
        public static readonly int hAngle = Animator.StringToHash("Angle");
        public static readonly int hMoveStyle = Animator.StringToHash("MoveStyle");      
        public static readonly int hTurnSpeedMulti = Animator.StringToHash("TurnSpeedMulti");
        public static readonly int hInDanger = Animator.StringToHash("InDanger");
        public static readonly int hFirstPerson = Animator.StringToHash("FirstPerson");
        public static readonly int hHalf = Animator.StringToHash("Half");
        public static readonly int hColliderController = Animator.StringToHash("ColliderController");
        public static readonly int hTakeRobot = Animator.StringToHash("TakeRobot");
        public static readonly int hVerticalSpeed = Animator.StringToHash("VerticalSpeed");
        public static readonly int hLeg = Animator.StringToHash("Leg");
        public static readonly int hStepDistance = Animator.StringToHash("StepDistance");
        public static readonly int hThrowRobotPower = Animator.StringToHash("ThrowRobotPower");
        public static readonly int hIdleCycleOffset = Animator.StringToHash("IdleCycleOffset");
        public static readonly int hJumpMulti = Animator.StringToHash("JumpMulti");
        public static readonly int hRaiseRobotPower = Animator.StringToHash("RaiseRobotPower");
        public static readonly int hNewAngle = Animator.StringToHash("NewAngle");
        public static readonly int hRobotInFloor = Animator.StringToHash("RobotInFloor");
        public static readonly int hHoldRobot = Animator.StringToHash("HoldRobot");
        public static readonly int hOnGround = Animator.StringToHash("OnGround");
        public static readonly int hJump = Animator.StringToHash("Jump");
        public static readonly int hThrowOver = Animator.StringToHash("ThrowOver");
        public static readonly int hClimbUp = Animator.StringToHash("ClimbUp");
        public static readonly int hStartTurn = Animator.StringToHash("StartTurn");
        public static readonly int hEndTurn = Animator.StringToHash("EndTurn");
        public static readonly int hAngleChange = Animator.StringToHash("AngleChange");
        public static readonly int hTakeRobotUp = Animator.StringToHash("TakeRobotUp");
        public static readonly int hPutRobotOn = Animator.StringToHash("PutRobotOn");
        public static readonly int hThrowRobot = Animator.StringToHash("ThrowRobot");
        public static readonly int hEdge = Animator.StringToHash("Edge");
        public static readonly int hMovingStop = Animator.StringToHash("MovingStop");
        public static readonly int hEnterSideways = Animator.StringToHash("EnterSideways");
        public static readonly int hClimbDown = Animator.StringToHash("ClimbDown");
        public static readonly int hFastTurn = Animator.StringToHash("FastTurn");
        public static readonly int hJumpOnSpot = Animator.StringToHash("JumpOnSpot");
        public static readonly int hMoveLeg = Animator.StringToHash("MoveLeg");
        public static readonly int hTurnLeftAngle = Animator.StringToHash("TurnLeftAngle");
        public static readonly int hTurnRightAngle = Animator.StringToHash("TurnRightAngle");
        public static readonly int hLeftLeg = Animator.StringToHash("LeftLeg");
        public static readonly int hRobotDistance = Animator.StringToHash("RobotDistance");
        public static readonly int hRobotNear = Animator.StringToHash("RobotNear");
        public static readonly int hIdleFactor = Animator.StringToHash("IdleFactor");
        public static readonly int hJumpForward = Animator.StringToHash("JumpForward");
        public static readonly int hDoInteract = Animator.StringToHash("DoInteract");
        public static readonly int hInteractiveObjectType = Animator.StringToHash("InteractiveObjectType");
        public static readonly int hIdleEnd = Animator.StringToHash("IdleEnd");
        public static readonly int hSideways = Animator.StringToHash("Sideways");
        public static readonly int hDefaultIdleEnd = Animator.StringToHash("DefaultIdleEnd");
        public static readonly int hDoJumpAdjust = Animator.StringToHash("DoJumpAdjust");

        /// <summary>
        /// Full-path state hashes compared with AnimatorStateInfo.fullPathHash. They stop matching
        /// if a state or sub-state machine in the controller is renamed or moved.
        /// </summary>
        public static readonly int hMoveStateName = Animator.StringToHash("Base Layer.Locomotion.Move");
        public static readonly int hTurnOnSpotLeftStateName = Animator.StringToHash("Base Layer.Locomotion.Idle.TurnOnSpotLeft");
        public static readonly int hTurnOnSpotRightStateName = Animator.StringToHash("Base Layer.Locomotion.Idle.TurnOnSpotRight");
        public static readonly int hStandMovingFastTurnRightStateName = Animator.StringToHash("Base Layer.Locomotion.MovingStop.StandMovingFastTurnRight");
        public static readonly int hStandMovingFastTurnLeftStateName = Animator.StringToHash("Base Layer.Locomotion.MovingStop.StandMovingFastTurnLeft");
        public static readonly int hJumpForwardLeftLeg = Animator.StringToHash("Base Layer.Airborne.JumpForwardLeftLeg");
        public static readonly int hJumpForwardRightLeg = Animator.StringToHash("Base Layer.Airborne.JumpForwardRightLeg");
        public static readonly int hJumpForwardLeftLegLand = Animator.StringToHash("Base Layer.Airborne.JumpForwardLeftLegLand");
        public static readonly int hJumpForwardRightLegLand = Animator.StringToHash("Base Layer.Airborne.JumpForwardRightLegLand");

        [SerializeField]
        private Animator _animator;
        [SerializeField]
        private GirlAnimationConfig _config;
        [SerializeField]
        private GirlIdleAnimConfig _idleAnimConfig;

        /// <summary>
        /// Layer indices into the Animator Controller. They must follow the controller's layer
        /// order, because SetLayerWeight and the state queries address layers by index.
        /// </summary>
        public const int baseLayer = 0;
        public const int upBodyLayer = 1;
        public const int holdRobotOnlyArmLayer = 2;
        public const int onlyArmLayer = 3;
        public const int onlyBody = 4;

        /// <summary>
        /// Chooses how OnUpdate steers _moveCurrentVector. Values other than Normal and ThirdPerson
        /// leave the direction unchanged.
        /// </summary>
        MovementType _movementType;
        MovePose _pose = MovePose.Normal;

        /// <summary>
        /// Smoothed move speed. Below 1.25 it follows the eased walk ramp; above it, it moves
        /// linearly toward the requested magnitude.
        /// </summary>
        float _moveVectorLenght;
        float _jumpSpendTime;
        /// <summary>
        /// Output of standCrouchChangeCurve, written to MoveStyle every tick.
        /// </summary>
        float _crouchFactor = 1;
        /// <summary>
        /// Throw charge, clamped to 0..10. Full charge (10) is required before the ThrowRobot
        /// trigger fires.
        /// </summary>
        float _throwCubyPower = 0;
        /// <summary>
        /// Grows by _smoothIncreaseSpeed per second during a turn, added to _smooth so that
        /// scrubbing the turn clip tightens over time. PlayTurnAnimation resets it to 0.
        /// </summary>
        float _increasedSmooth = 0;
        float _turnAngle;
        /// <summary>
        /// Progress between crouch (0) and stand (1). It is fed to the curve that produces
        /// _crouchFactor.
        /// </summary>
        float _standCrocuTransformNormalize = 1;
        /// <summary>
        /// Walk ramp progress in 0..1, eased and scaled by 1.25 to give the walking speed.
        /// </summary>
        float _walkVectoNormalize;

        float _smoothIncreaseSpeed = 100f;
        float _smooth = 50;

        /// <summary>
        /// Mirrors SetHoldState. ThrowRobotBreakJoint only acts while this is true.
        /// </summary>
        bool _isHold;
        bool _isInDnager;
        /// <summary>
        /// Set by PutHoldHandDown and cleared by SetHoldState. While true, OnUpdate lets the
        /// held-arm parameters decay each tick.
        /// </summary>
        bool _slowHandDown;
        /// <summary>
        /// True while a throw is charging or draining. ThrowAnimationUpdate does nothing while this
        /// is false.
        /// </summary>
        bool _isThrowing;
        bool _isStartThrowAnim;
        /// <summary>
        /// Starts true, so PlayThrowAnimation is ignored until PrepareThrow clears it.
        /// EndThrowAnimation sets it to request that the charge drain.
        /// </summary>
        bool _isThrowEnd = true;
        /// <summary>
        /// Pending throw request. It fires the trigger at full charge.
        /// </summary>
        bool _throwTrigger;
        bool _isTurnEnd = false;
        /// <summary>
        /// Cleared by PlayTurnAnimation and EndTurnAnimation to skip one turn update. OnUpdate sets
        /// it true again at the end of every tick.
        /// </summary>
        bool _isDoTurnAnimUpdate;

        Vector3 _moveTargetVector;
        Vector3 _moveCurrentVector;
        Vector3 _moveVector;
        Vector3 _adjustTargetPosition;
        Vector3 _adjustAdditionalVelocity;
        Vector3 _turnStartDirection;
        Vector3 _turnTargetDirection;
        AnimatorStateInfo _baseLayerStateInfo;

        Quaternion _adjustTargetRotation;

        GirlIdleAnimController _idleController;

        Transform _cubyAgent;

        const string _throwRobotTag = "ThrowRobot";

        #region property

        public MovementType movementType { set { _movementType = value; } }
        public MovePose pose { set { _pose = value; } }
        public Vector3 moveTargetVector { get { return _moveTargetVector; } set { _moveTargetVector = value; } }
        public Vector3 moveVector { get { return _moveVector; } }
        public Vector3 moveCurrentVector { get { return _moveCurrentVector; } }
        public Vector3 adjustTargetPosition { get { return _adjustTargetPosition; } set { _adjustTargetPosition = value; } }
        public Quaternion adjustTargetRotation { get { return _adjustTargetRotation; } set { _adjustTargetRotation = value; } }
        public Vector3 adjustAdditionalVelocity { get { return _adjustAdditionalVelocity; } set { _adjustAdditionalVelocity = value; } }
        public Transform cubyAgent { get { return _cubyAgent; } set { _cubyAgent = value; } }
        public Transform leftFootTransform { get { return _animator.GetBoneTransform(HumanBodyBones.LeftFoot); } }
        public Transform rightFootTransform { get { return _animator.GetBoneTransform(HumanBodyBones.RightFoot); } }
        public float jumpSpendTime { get { return _jumpSpendTime; } set { _jumpSpendTime = value; } }

        public float crouchFactor { get { return _crouchFactor; } }
        /// <summary>
        /// ColliderController is read back from the Animator, so states or curves can drive it.
        /// Values at or below 0.5 report open; values above 0.5 report closed.
        /// </summary>
        public bool isColliderOpend { get { return _animator.GetFloat(hColliderController) <= 0.5f; } }

        /// <summary>
        /// These state queries read the state cached by the last OnUpdate, not the live Animator.
        /// </summary>
        public bool isInCrouchIdle { get { return _baseLayerStateInfo.IsName("Base Layer.Locomotion.Idle.CrouchIdle"); } }
        public bool isInStandIdle { get { return _baseLayerStateInfo.IsName("Base Layer.Locomotion.Idle.StandIdle"); } }
        /// <summary>
        /// Excludes transitions on layer 0 so the Move state's normalizedTime can be used as the
        /// gait phase.
        /// </summary>
        public bool isInMoving { get { return !_animator.IsInTransition(baseLayer) && _baseLayerStateInfo.fullPathHash == hMoveStateName; } }
        public bool isInTurning { get { return _baseLayerStateInfo.fullPathHash == hTurnOnSpotLeftStateName || _baseLayerStateInfo.fullPathHash == hTurnOnSpotRightStateName; } }
        public bool isInFastTurn { get { return _baseLayerStateInfo.fullPathHash == hStandMovingFastTurnRightStateName || _baseLayerStateInfo.fullPathHash == hStandMovingFastTurnLeftStateName; } }
        public bool isInJumpForwardAnim { get { return _baseLayerStateInfo.fullPathHash == hJumpForwardLeftLeg || _baseLayerStateInfo.fullPathHash == hJumpForwardRightLeg || 
                                                        _baseLayerStateInfo.fullPathHash == hJumpForwardLeftLegLand || _baseLayerStateInfo.fullPathHash == hJumpForwardRightLegLand; } }
        public bool isInJumpForwardLandAnim { get { return _baseLayerStateInfo.fullPathHash == hJumpForwardLeftLegLand || _baseLayerStateInfo.fullPathHash == hJumpForwardRightLegLand; } }

        public bool isBaseLayerInTransition { get { return _animator.IsInTransition(baseLayer); } }
        public AnimatorTransitionInfo baseLayerTransitionInfo { get { return _animator.GetAnimatorTransitionInfo(baseLayer); } }
        public AnimatorStateInfo baseStateInfo { get { return _baseLayerStateInfo; } }
        #endregion property

        #region 各种动画回调

        /// <summary>
        /// Gameplay subscribes to these events. They are raised from the animation-event receivers
        /// below, and onThrowObjectAnimEnd is also raised from ThrowAnimationUpdate.
        /// </summary>
        public event Action onClimbEnd;
        public event Action onClimbDownEnd;
        public event Action onJumpOffGround;
        public event Action onJumpEnd;
        public event Action onTakeObjectUp;
        public event Action onPutObjectOn;
        public event Action onPressDown;
        public event Action onInteractAnimEnd;
        public event Action onPutObjectAnimEnd;
        public event Action onThrowObjectBreakJoint;
        public event Action onThrowObjectAnimEnd;
        public event Action onMoveFastTuenAnimEnd;
        public event Action onEntrySidewayAnimEnd;
        public event Action onExitSidewayAnimEnd;

        #endregion

        private void Awake()
        {
            // The idle controller works on the same Animator and is ticked from OnUpdate.
            _idleController = new GirlIdleAnimController(_animator, _idleAnimConfig);

            //初始化状态机
            CustomSMB[] behaviours = _animator.GetBehaviours<CustomSMB>();
            // Passes this component to every CustomSMB on the controller before any state runs.
            for (int i = 0; i < behaviours.Length; i++)
                behaviours[i].Init(this);
       
        }

        private void Update()
        {
            // Only one of Update and FixedUpdate drives OnUpdate, so parameters are written at the
            // same cadence the Animator evaluates.
            if(_animator.updateMode != AnimatorUpdateMode.AnimatePhysics)
            {
                OnUpdate(Time.deltaTime);
            }
        }

        private void FixedUpdate()
        {
            // Inside FixedUpdate, Time.deltaTime returns the fixed timestep.
            if(_animator.updateMode == AnimatorUpdateMode.AnimatePhysics)
            {
                OnUpdate(Time.deltaTime);
            }
        }

        private void OnUpdate(float deltaTime)
        {   
            // Cached once per tick. Every state query property and baseStateInfo reads this copy.
            _baseLayerStateInfo = _animator.GetCurrentAnimatorStateInfo(baseLayer);
            if (_movementType == MovementType.Normal)
            {
                // A target more than 90° from the facing direction is replaced by a unit
                // transform.right or -transform.right, on the side it leans toward, so the blend
                // never receives a backward direction. For example, a target straight behind is
                // exactly 90° from right, which is not less than 90, so it becomes -right. The
                // replacement also sets the target magnitude to 1.
                if (Vector3.Angle(moveTargetVector, transform.forward) > 90)
                    moveTargetVector = transform.right * (Vector3.Angle(transform.right, moveTargetVector) < 90 ? 1 : -1);
                _animator.SetFloat(hFirstPerson, 0, 0.1f, deltaTime);
                // Skipped for a zero target so the last heading is kept instead of slerping toward
                // a zero vector. Unity clamps the slerp factor moveDirectSmooth*deltaTime to 1.
                if (moveTargetVector != Vector3.zero)
                    _moveCurrentVector = Vector3.Slerp(_moveCurrentVector, moveTargetVector.normalized, _config.moveDirectSmooth * deltaTime).normalized;
            }
            else if(_movementType == MovementType.ThirdPerson)
            {
                _animator.SetFloat(hFirstPerson, 1, 0.1f, deltaTime);
                // Lerp without renormalising, so a zero target shrinks the direction about 10% per
                // tick at deltaTime 0.02, and that shrinkage also lowers Forward and Right.
                _moveCurrentVector = Vector3.Lerp(_moveCurrentVector, moveTargetVector.normalized, 5 * deltaTime);
            }
            //根据系统游戏逻辑计算动画播放参数
            if(_moveVectorLenght < 1.25f)
            {//慢步行走,没有run逻辑

                // Walking band. The ramp heads toward 1 while the target magnitude exceeds the
                // current length and toward 0 otherwise, taking walkVectorSpendTime seconds end to
                // end. For example, with 0.5 s and a deltaTime of 0.02, it rises 0.04 per tick and
                // reaches 1 after 25 ticks. The length is then exactly 1.25, so the next tick
                // switches to the running branch.
                _walkVectoNormalize = Mathf.MoveTowards(_walkVectoNormalize, moveTargetVector.magnitude > _moveVectorLenght ? 1 : 0, deltaTime / _config.walkVectorSpendTime);
                _moveVectorLenght = CydaLin.Tween.Interpolator.AccelerateDecelerate(_walkVectoNormalize) * 1.25f;
            }else
            {
                // Running band. The length moves linearly toward the target magnitude by
                // accelerateSpeed per second. A clamped Normal-mode target has magnitude 1, which
                // pulls the length back into the walking band.
                _moveVectorLenght = Mathf.MoveTowards(_moveVectorLenght, moveTargetVector.magnitude, _config.accelerateSpeed * deltaTime);
            }
            // Converted to character-local space, so z feeds Forward and x feeds Right.
            _moveVector = transform.InverseTransformDirection(_moveCurrentVector * _moveVectorLenght);
            


            //播放参数设定
            _animator.SetFloat(hForward, moveVector.z);
            _animator.SetFloat(hRight, moveVector.x);
            // Damped by dangerStateDamp so the tense gait fades in and out instead of switching
            // instantly.
            _animator.SetFloat(hInDanger, _isInDnager ? 1 : 0, _config.dangerStateDamp, deltaTime);
            
            _idleController.OnUpdate(Time.deltaTime);
            //抱着Robot手伸直的逻辑
            if (_slowHandDown)
            {
                // The arm layer weight follows TakeRobot, which is read before this tick's
                // damping, while TakeRobot, RaiseRobotPower and ThrowRobotPower decay toward 0
                // with a 0.1 s damp. This repeats every tick until SetHoldState clears
                // _slowHandDown.
                _animator.SetLayerWeight(holdRobotOnlyArmLayer, _animator.GetFloat(hTakeRobot));
                _animator.SetFloat(hRaiseRobotPower, 0, 0.1f, Time.deltaTime);
                _animator.SetFloat(hTakeRobot, 0, 0.1f, Time.deltaTime);
                _animator.SetFloat(hThrowRobotPower, 0, 0.1f, Time.deltaTime);

                _animator.SetBool(hHoldRobot, false);
            }


            //抛robot的动作更新
            ThrowAnimationUpdate(deltaTime);
            //体型(姿态)更新
            PoseUpdate(deltaTime);
            //转身动画更新
            if (_isDoTurnAnimUpdate)
            {
                TurnAanimationUpdate(deltaTime);
            }
            // Set true again every tick. A false set by PlayTurnAnimation or EndTurnAnimation
            // therefore skips exactly one TurnAanimationUpdate, so their Angle and trigger writes
            // reach the Animator before scrubbing resumes.
            _isDoTurnAnimUpdate = true;
        }


        /// <summary>
        /// 抛球动作更新
        /// </summary>
        /// <param name="deltaTime"></param>
        private void ThrowAnimationUpdate(float deltaTime)
        {
            // Charges while held and drains after release. A drain that reaches 0 before any throw
            // ends the sequence with no event.
            if (_isThrowing)
            {
                //抛机器人Cuby之前的power蓄力
                if (_isThrowEnd)
                {
                    _throwCubyPower -= _config.throwPowerDecreaseSpeed * deltaTime;
                    if (_throwCubyPower <= 0)
                        _isThrowing = false;
                }
                else
                    _throwCubyPower += _config.throwPowerIncreaseSpeed * deltaTime;
                _throwCubyPower = Mathf.Clamp(_throwCubyPower, 0, 10);
                // The eased fraction of the charge, times 10, drives ThrowRobotPower. The raw
                // charge only decides when the trigger fires.
                float power = CydaLin.Tween.Interpolator.AccelerateDecelerate(Mathf.Clamp01(_throwCubyPower / 10));
                // The trigger waits for full charge. For example, with throwPowerIncreaseSpeed at
                // 20, a throw requested at zero charge fires 0.5 s later.
                if (_throwTrigger)
                    if (_throwCubyPower >= 10)
                    {
                        _animator.SetTrigger(hThrowRobot);
                        _throwTrigger = false;
                        _isStartThrowAnim = true;
                    }
                _animator.SetFloat(hThrowRobotPower, power * 10);

                //播放完成退出蓄力
                if (_isStartThrowAnim)
                {
                    // The sequence finishes only after the hold is released, because
                    // ThrowRobotBreakJoint calls SetHoldState(false), which sets TakeRobot to 0.
                    // It also requires that neither the base layer nor the arm layer is in a
                    // transition.
                    if (_animator.GetFloat(hTakeRobot) <= 0.5f)//抛出
                    {
                        AnimatorStateInfo baseLayerState = _animator.GetCurrentAnimatorStateInfo(baseLayer);
                        AnimatorStateInfo armLayerState = _animator.GetCurrentAnimatorStateInfo(onlyArmLayer);
                        if (!_animator.IsInTransition(baseLayer) && !_animator.IsInTransition(onlyArmLayer))
                        {
                            // The sequence ends when neither layer is in a ThrowRobot-tagged
                            // state, or when a tagged state on either layer is past half its
                            // normalized time. _isStartThrowAnim stays true until the next
                            // PrepareThrow.
                            if ( (!baseLayerState.IsTag(_throwRobotTag) && !armLayerState.IsTag(_throwRobotTag)) || 
                                 (baseLayerState.IsTag(_throwRobotTag) && baseLayerState.normalizedTime > 0.5f) || 
                                 (armLayerState.IsTag(_throwRobotTag) && armLayerState.normalizedTime > 0.5f))
                            {
                                _throwCubyPower = 0;
                                _animator.SetFloat(hThrowRobotPower, 0);
                                _isThrowing = false;
                                if (onThrowObjectAnimEnd != null)
                                    onThrowObjectAnimEnd();
                            }
                        }
                    }
                }
            }  
        }

        /// <summary>
        /// 体型(姿态)更新
        /// </summary>
        /// <param name="deltaTime"></param>
        private void PoseUpdate(float deltaTime)
        {
            // Poses other than Crouch and Normal fall to the default and keep the standing target
            // of 1.
            float targetValue = 1;
            switch (_pose)
            {
                case MovePose.Crouch:
                    targetValue = 0;
                    break;
                case MovePose.Normal:
                    targetValue = 1;
                    break;
                default:
                    break;
            }
            // Moves at 2.5 per second, so a full stand-to-crouch change takes 0.4 s before the
            // curve is applied.
            _standCrocuTransformNormalize = Mathf.MoveTowards(_standCrocuTransformNormalize, targetValue, 2.5f * Time.deltaTime);
            _crouchFactor = _config.standCrouchChangeCurve.Evaluate(_standCrocuTransformNormalize);
            _animator.SetFloat(hMoveStyle, _crouchFactor);
        }

        /// <summary>
        /// 转身动画更新
        /// </summary>
        /// <param name="deltaTime"></param>
        private void TurnAanimationUpdate(float deltaTime)
        {
            // Runs only inside a TurnOnSpot state, before EndTurnAnimation, and outside
            // transitions.
            if (isInTurning && !_isTurnEnd && !_animator.IsInTransition(baseLayer))
            {
                // Eases Angle toward the signed _turnAngle and copies the value to both
                // side-specific parameters.
                float value = Mathf.Lerp(_animator.GetFloat(hAngle), _turnAngle, 5f * deltaTime);
                _animator.SetFloat(hAngle, value);
                _animator.SetFloat(hTurnLeftAngle, value);
                _animator.SetFloat(hTurnRightAngle, value);
                // Fraction of the turn already made by the real transform. For example, with 120°
                // between start and target and the character 60° past start, the fraction is 0.5.
                float normalize = Mathf.Clamp01(Vector3.Angle(transform.forward, _turnStartDirection) / Vector3.Angle(_turnStartDirection, _turnTargetDirection));
                _increasedSmooth += Time.deltaTime * _smoothIncreaseSpeed;
                // Scrubs the current clip toward that fraction instead of letting it play freely.
                // The blend factor (_smooth+_increasedSmooth)*deltaTime starts near 0.86 at a
                // deltaTime of 1/60 and rises by 100 per second, and Lerp clamps it to 1.
                _animator.Play(_baseLayerStateInfo.fullPathHash, baseLayer,
                    Mathf.Lerp(_baseLayerStateInfo.normalizedTime, normalize, (_smooth + _increasedSmooth) * Time.deltaTime));
            }
        }


        #region 设置外部效果(简单的纯数值设置，改变动画播放状态)

        /// <summary>
        /// 抓手位置
        /// </summary>
        /// <param name="position"></param>
        public void SetPressPosition(Vector3 position)
        {
            // The position goes into PressCumIKController.InteractintingObjectPos, which is set
            // through the type rather than through an instance.
            PressCumIKController.InteractintingObjectPos = position;
        }

        public void SetObjectIsOnHigh(bool isOnHigh)
        {
            // isOnHigh is written to RobotInFloor unchanged. PlayPutOnAnimation and
            // PlayInteractAnimation also write this parameter.
            _animator.SetBool(hRobotInFloor, isOnHigh);
        }

        public void CrossFadeToMove(float transitionDuration)
        {
            // CrossFade treats transitionDuration as a fraction of the state's length, not as
            // seconds.
            _animator.CrossFade(hMoveStateName, transitionDuration);
        }

        /// <summary>
        /// 重置所有参数
        /// </summary>
        public void ResetAllParameters()
        {
            foreach (AnimatorControllerParameter p in _animator.parameters)
            {
                // Curve-driven parameters are skipped because the curve sets them and they cannot
                // be set from script.
                if (_animator.IsParameterControlledByCurve(p.nameHash))//通过另外一个系统控制的
                    continue;
                switch (p.type)
                {
                    case AnimatorControllerParameterType.Bool:
                        _animator.SetBool(p.nameHash, p.defaultBool);
                        break;
                    case AnimatorControllerParameterType.Float:
                        _animator.SetFloat(p.nameHash, p.defaultFloat);
                        break;
                    case AnimatorControllerParameterType.Int:
                        _animator.SetInteger(p.nameHash, p.defaultInt);
                        break;
                    case AnimatorControllerParameterType.Trigger:
                        // A trigger has no default to apply, so it is reset, which removes any
                        // pending fire.
                        _animator.ResetTrigger(p.nameHash);
                        break;
                }
            }
            // Only these script-side values are restored. The pending throw request is dropped; the
            // other throw flags keep their values until PrepareThrow, and the turn flags keep
            // theirs until PlayTurnAnimation.
            _isThrowing = false;
            _throwTrigger = false;
            _moveVectorLenght = 0;
            _moveCurrentVector = Vector3.zero;
            _throwCubyPower = 0;
            _standCrocuTransformNormalize = 1;
            pose = MovePose.Normal;
            _movementType = MovementType.Normal;
        }

        #endregion


        #region 角色动画播放状态更改,播放动画状态切换

        /// <summary>
        /// 播放进入侧摄像机动作
        /// </summary>
        /// <param name="leftLeg">是否从左侧进入</param>
        public void PlayEntrySideway(bool leftLeg)
        {
            // LeftLeg selects which side the sideways entry plays from.
            _animator.SetBool(hSideways, true);
            _animator.SetBool(hLeftLeg, leftLeg);
        }

        /// <summary>
        /// 退出侧摄像机
        /// </summary>
        /// <param name="isChangeDirection">退出侧摄像机的方向是否和进入方向相同</param>
        public void PlayExitSideway(bool isChangeDirection)
        {
            // Flipping LeftLeg makes the exit leave toward the other side when the direction has
            // changed.
            if (isChangeDirection)
                _animator.SetBool(hLeftLeg, !_animator.GetBool(hLeftLeg));
            _animator.SetBool(hSideways, false);
        }

        /// <summary>
        /// 播放快速转身
        /// </summary>
        public bool PlayFastTurnAnimation()
        {
            _animator.SetTrigger(hMovingStop);
            _animator.SetTrigger(hFastTurn);
            // The gait phase is the Move state's normalizedTime plus the MoveLeg offset, wrapped
            // into [0,1). The first half maps to the left leg. For example, 3.3 + 0.4 wraps to
            // 0.7, giving the right leg.
            bool isLeftLeg = Mathf.Repeat(baseStateInfo.normalizedTime + _animator.GetFloat(hMoveLeg), 1) <= 0.5f;
            _animator.SetBool(hLeftLeg, isLeftLeg);
            return isLeftLeg;
        }

        /// <summary>
        /// 开始随机循环空闲动作
        /// </summary>
        public void StartRandomIdle()
        {
            _idleController.StartRandomIdle();
        }


        /// <summary>
        /// 结束随机循环空闲动作
        /// </summary>
        public void EndRandomIdle()
        {
            _idleController.EndRandomIdle();
        }

        /// <summary>
        /// 播放转身动画
        /// </summary>
        /// <param name="startDirection">转身起始方向，键盘操作输入方向</param>
        /// <param name="targetDirection">转身目标方向</param>
        public void PlayTurnAnimation(Vector3 startDirection, Vector3 targetDirection)
        {
            // Turning on the spot is not played while crouched. The turn is ended instead, so
            // EndTurn is still triggered.
            if (_pose == MovePose.Crouch) { EndTurnAnimation(); return; }
            _isTurnEnd = false;
            _increasedSmooth = 0;
            _turnStartDirection = startDirection;
            _turnTargetDirection = targetDirection;
            _animator.ResetTrigger(hEndTurn);
            // angle is unsigned (0..180). ratio is +1 when the target lies within 90° of the start
            // rotated +90° about Y, its right side. For example, start forward and target right
            // gives +90, target left gives -90, and target straight behind is exactly 90° away, so
            // it gives -180.
            float angle = Vector3.Angle(_turnStartDirection, _turnTargetDirection);
            float ratio = Vector3.Angle(Quaternion.Euler(0, 90, 0) * _turnStartDirection, _turnTargetDirection) < 90 ? 1 : -1;
            _turnAngle = angle * ratio;
            //播放动画
            if (!isInTurning || (isInTurning && _animator.IsInTransition(baseLayer)))
            {
                // A new StartTurn is issued only when no turn is playing or one is still blending
                // in, and only for turns above 20°.
                if(angle > 20)//偏转不大不发生动画
                {
                    _animator.SetFloat(hAngle, _turnAngle);
                    _animator.SetTrigger(hStartTurn);                  
                }
            }    
            //中间转身
            if (isInTurning && Mathf.Sign(_animator.GetFloat(hAngle)) != ratio)
            {
                // If the direction reverses mid-turn, Angle is rewritten and the side-specific
                // parameter is set. Right receives +angle and left receives -angle. Mathf.Sign(0)
                // is 1, so an Angle of 0 counts as a right turn.
                _animator.SetFloat(hAngle, _turnAngle);
                if(ratio > 0)
                {
                    _animator.SetFloat(hTurnRightAngle, angle);
                }else
                {
                    _animator.SetFloat(hTurnLeftAngle, -angle);
                }
            }
            // Skips the next TurnAanimationUpdate so these writes are not blended away on the same
            // tick.
            _isDoTurnAnimUpdate = false;
        }

        /// <summary>
        /// 结束转身动画
        /// </summary>
        public void EndTurnAnimation()
        {
            // Only the first call after a turn starts does anything, so repeated calls fire
            // EndTurn once.
            if (!_isTurnEnd)
            {
                // Clears a pending StartTurn so a queued turn cannot begin after it has been
                // ended.
                _animator.ResetTrigger(hStartTurn);
                _animator.SetTrigger(hEndTurn);
                _isDoTurnAnimUpdate = false;
            }
            _isTurnEnd = true;
        }

        /// <summary>
        /// 播放抓墙动作
        /// </summary>
        public void PlayClimbAnimation()
        {
            _animator.SetTrigger(hClimbUp);
        }

        /// <summary>
        /// 播放翻跃动作
        /// </summary>
        public void PlayThrowOverAnimation()
        {
            // The vault's end event, ThrowOverEnd, raises onClimbEnd, so a vault completes through
            // the same handler as a climb.
            _animator.SetTrigger(hThrowOver);
        }

        /// <summary>
        /// 播放抓墙向下
        /// </summary>
        public void PlayClimbDownAnimation()
        {
            _animator.SetTrigger(hClimbDown);
        }

        /// <summary>
        /// 播放原地跳跃动作
        /// </summary>
        public void PlayJumpOnSpotAnimation()
        {
            _animator.SetTrigger(hJumpOnSpot);
        }

        /// <summary>
        /// 获取进行跳跃的时候是否适合用左腿
        /// </summary>
        /// <returns></returns>
        public bool GetJumpIsUseLeftLeg()
        {
            if (isInMoving)
            {
                float normalizeTime = Mathf.Repeat(baseStateInfo.normalizedTime + _animator.GetFloat(hMoveLeg), 1);
                // The left-leg window wraps through 0. For example, with leftLegFrontMaxNorTime
                // 0.25 and leftLegFrontMinNorTime 0.75, phases 0.1 and 0.9 choose the left leg and
                // 0.5 chooses the right. Outside Move, the last LeftLeg value is returned.
                return normalizeTime <= _config.leftLegFrontMaxNorTime || normalizeTime > _config.leftLegFrontMinNorTime;
            }
            return _animator.GetBool(hLeftLeg);
        }


        /// <summary>
        /// 播放跳步动作
        /// </summary>
        /// <param name="startSpeed"></param>
        /// <param name="doAdjust"></param>
        public void PlayJumpForwardAnimation(float startSpeed, bool doAdjust)
        {
            if (isInMoving)
            {//根据人物行走情况选择跳步动作
                float normalizeTime = Mathf.Repeat(baseStateInfo.normalizedTime + _animator.GetFloat(hMoveLeg), 1);
                // Same leg rule as GetJumpIsUseLeftLeg, but written to LeftLeg. When not moving,
                // LeftLeg keeps whatever was set last.
                _animator.SetBool(hLeftLeg, normalizeTime <= _config.leftLegFrontMaxNorTime || normalizeTime > _config.leftLegFrontMinNorTime);
            }
            // Speed and adjust flag are set before the trigger so the jump state reads them when
            // it is entered.
            _animator.SetFloat(hJumpForward, startSpeed);
            _animator.SetBool(hDoJumpAdjust, doAdjust);
            _animator.SetTrigger(hJump);
        }

        /// <summary>
        /// 播放托举动作
        /// </summary>
        public void PlayPutOnAnimation(bool isPutOnFloor, float platformDistance = 0)
        {
            // platformDistance defaults to 0 for callers that give no distance.
            _animator.SetBool(hRobotInFloor, isPutOnFloor);
            _animator.SetTrigger(hPutRobotOn);
            _animator.SetFloat(hRobotDistance, platformDistance);
        }


        /// <summary>
        /// 播放交互动画
        /// </summary>
        /// <param name="type"></param>
        public void PlayInteractAnimation(InteractAnimationType type)
        {
            _animator.SetTrigger(hDoInteract);
            _animator.SetInteger(hInteractiveObjectType, (int)type);
            // PutOn forces RobotInFloor true whatever SetObjectIsOnHigh wrote earlier.
            if(type == InteractAnimationType.PutOn)
            {
                _animator.SetBool(hRobotInFloor, true);
            }
        }


        /// <summary>
        /// 播放交互动画
        /// </summary>
        /// <param name="type"></param>
        /// <param name="isLeft">是否从左侧发起交互</param>
        public void PlayInteractAnimation(InteractAnimationType type, bool isLeft)
        {
            // LeftLeg is written after the shared call, in the same frame as the trigger, so the
            // Animator sees both together.
            PlayInteractAnimation(type);
            _animator.SetBool(hLeftLeg, isLeft);
        }

        /// <summary>
        /// 准备抛出动作
        /// </summary>
        public void PrepareThrow()
        {
            // Starts charging from the current charge and clears the flags left by the previous
            // throw. It is the only place that resets _isStartThrowAnim.
            _isThrowing = true;
            _isStartThrowAnim = false;
            _isThrowEnd = false;
        }

        /// <summary>
        /// 开始抛出动作
        /// </summary>
        public void PlayThrowAnimation()
        {
            // Ignored once the throw clip has been triggered or after release has been requested.
            if (_isStartThrowAnim || _isThrowEnd) return;
            if (!_isThrowing)
                PrepareThrow();
            // Only a request; ThrowAnimationUpdate fires the trigger when the charge reaches 10.
            _throwTrigger = true;
        }

        /// <summary>
        /// 结束抛出动作
        /// </summary>
        public void EndThrowAnimation()
        {
            // Release is honoured only before a throw is requested. After that the throw runs to
            // its end and the charge is left for the end check to clear.
            if (!_throwTrigger && !_isStartThrowAnim)
                _isThrowEnd = true;
        }

        #endregion

        #region 角色状态改变

        /// <summary>
        /// 角色在地面或空中
        /// </summary>
        /// <param name="isGrounded"></param>
        public void SetGroundState(bool isGrounded)
        {
            _animator.SetBool(hOnGround, isGrounded);
        }

        /// <summary>
        /// 设置持有状态
        /// </summary>
        /// <param name="isHolding">是否是手持状态</param>
        public void SetHoldState(bool isHolding)
        {
            // Applied instantly with no damping. The arm layer weight and TakeRobot jump straight
            // to 0 or 1.
            _isHold = isHolding;
            if (isHolding)
            {
                _animator.SetBool(hHoldRobot, true);
                _animator.SetFloat(hTakeRobot, 1);
                _animator.SetLayerWeight(holdRobotOnlyArmLayer, 1);
            }
            else
            {
                _animator.SetBool(hHoldRobot, false);
                _animator.SetFloat(hTakeRobot, 0); 
                _animator.SetLayerWeight(holdRobotOnlyArmLayer, 0);
            }
            // Cancels any gradual hand-down started by PutHoldHandDown.
            _slowHandDown = false;
        }


        /// <summary>
        /// 去除手持位置
        /// </summary>
        public void PutHoldHandDown()
        {
            // The gradual release is carried out by OnUpdate on each tick until SetHoldState is
            // called.
            _slowHandDown = true;
        }

        /// <summary>
        /// 设置是否处于危险状态，处于危险状态，行走感觉紧张
        /// </summary>
        /// <param name="isInDanger"></param>
        public void SetInDangerState(bool isInDanger)
        {
            // Applied with damping on the next OnUpdate, not immediately.
            _isInDnager = isInDanger;
        }

        public void SetVerticalSpeed(float speed)
        {
            _animator.SetFloat(hVerticalSpeed, speed);
        }

        public void SetInteractObjDistance(float distance)
        {
            _animator.SetFloat(hRobotDistance, distance);
        }

        public void SetLeftLegState(bool isLeft)
        {
            _animator.SetBool(hLeftLeg, isLeft);
        }

        #endregion

        #region 动画事件回调

        /// <summary>
        /// 抓取动画结束
        /// </summary>
        private void ClimbEnd()
        {
            // The private receivers below are called by name from animation events in the clips,
            // so renaming one detaches those events.
            if (onClimbEnd != null)
                onClimbEnd();
        }

        /// <summary>
        /// 往下抓移动结束
        /// </summary>
        private void ClimbDownEnd()
        {
            if (onClimbDownEnd != null)
                onClimbDownEnd();
        }

        /// <summary>
        /// 翻跃动画结束
        /// </summary>
        private void ThrowOverEnd()
        {
            if (onClimbEnd != null)
                onClimbEnd();
        }

        /// <summary>
        /// 跳跃动画结束
        /// </summary>
        private void JumpEnd()
        {
            if (onJumpEnd != null)
                onJumpEnd();
        }

        /// <summary>
        /// 开始原地跳跃起跳
        /// </summary>
        public void JumpOnSpotStart()
        {
            // Public, unlike the other receivers, so it can also be called directly as well as
            // from an animation event.
            if (onJumpOffGround != null)
                onJumpOffGround();
        }


        /// <summary>
        /// 抓取动画关键帧事件
        /// </summary>
        private void TakeObject()
        {
            if (onTakeObjectUp != null)
                onTakeObjectUp();
        }


        /// <summary>
        /// 按压按钮动画
        /// </summary>
        private void PressCumDown()
        {
            if (onPressDown != null)
                onPressDown();
        }


        /// <summary>
        /// 抓取动作脱离关键帧
        /// </summary>
        private void BreakJoint()
        {
            // The hold is cleared before the event, so handlers already see the arm released.
            SetHoldState(false);
            if (onPutObjectOn != null)
                onPutObjectOn();
        }

        /// <summary>
        /// 抓取或托举动作结束
        /// </summary>
        private void PutRobotOnAnimationEnd()
        {
            if (onPutObjectAnimEnd != null)
                onPutObjectAnimEnd();
        }

        /// <summary>
        /// 交互动画结束
        /// </summary>
        private void InteractAnimationEnd()
        {
            if (onInteractAnimEnd != null)
                onInteractAnimEnd();
        }

        
        /// <summary>
        /// 扔出东西分离出关键帧
        /// </summary>
        private void ThrowRobotBreakJoint()
        {
            // Acts only while holding, so a repeated event or one arriving after a drop is
            // ignored. Clearing the hold sets TakeRobot to 0, which lets ThrowAnimationUpdate
            // finish the throw.
            if (_isHold)
            {
                SetHoldState(false);
                if (onThrowObjectBreakJoint != null)
                    onThrowObjectBreakJoint();
            }
        }

        /// <summary>
        /// 快速转身动画结束
        /// </summary>
        private void FastTurnEnd()
        {
            if (onMoveFastTuenAnimEnd != null)
                onMoveFastTuenAnimEnd();
        }

        /// <summary>
        /// 侧摄像机动画播放完成
        /// </summary>
        private void EndSideways()
        {
            if (onExitSidewayAnimEnd != null)
                onExitSidewayAnimEnd();
        }

        /// <summary>
        /// 侧摄像机进入动画播放完毕
        /// </summary>
        private void IntoSidewayEnd()
        {
            if (onEntrySidewayAnimEnd != null)
                onEntrySidewayAnimEnd();
        }

        /// <summary>
        /// 跳步开始进入起跳
        /// </summary>
        private void JumpForwardStart()
        {
        }

        /// <summary>
        /// 跳步动画落地时
        /// </summary>
        private void Land()
        {
        }
#endregion
    }
}
