/*
 * Central component for the playable heroine, reachable through the static instance set in Awake.
 * It starts play, suspends her at a pose and position, teleports her, and handles death by handing
 * her body to the ragdoll with her current velocity. Most public events forward subscriptions
 * straight to the character component; onTransport, onStartPlaying, onSuspend and onDead are
 * raised here. Landing damage is computed from vertical speed through a curve, and pausing or
 * resuming time turns player input off or on.
 */
using System;
using CydaLin;
using UnityEngine;

namespace Z {

    public class Girl : ScriptableComponentWithEditor {
        [SerializeField]
        bool _test;

        [SerializeField]
        Animator _animator;
        [SerializeField]
        Health _health;
        [SerializeField]
        RagdollController _ragdollController;
        [SerializeField]
        Rigidbody _rigidbody;
        [SerializeField]
        GirlCharacter _character;
        [SerializeField]
        Gravity _gravity;

        [SerializeField]
        AnimationClip _defaultPose;
        [SerializeField]
        Transform _ragdollHead;

        [SerializeField]
        AnimationCurve _landHurtCurve;

        [SerializeField]
        Cloth[] _clothes;
        [SerializeField]
        SkinnedMeshRenderer[] _skins;

        InductorType _inductorType = InductorType.Biont;

        /// <summary>
        /// Local offset in the ragdoll head's space, rotated into world space by
        /// ragdollHeadPosition.
        /// </summary>
        readonly Vector3 ragdollHeadOffset = new Vector3(-0.06f, 0.015f, 0);

        #region events 
        /// <summary>
        /// These add and remove accessors store handlers on _character's events, so _character must
        /// be assigned before anyone subscribes.
        /// </summary>
        public event Action onThrowCubyStart {
            add { _character.onThrowCubyStart += value; }
            remove { _character.onThrowCubyStart -= value; }
        }

        public event Action onThrowCubyEnd {
            add { _character.onThrowCubyEnd += value; }
            remove { _character.onThrowCubyEnd -= value; }
        }

        public event Action onCubyThrowed {
            add { _character.onCubyThrowed += value; }
            remove { _character.onCubyThrowed -= value; }
        }

        public event Action<Vector3, bool> onEnterSideway {
            add { _character.onEnterSideway += value; }
            remove { _character.onEnterSideway -= value; }
        }

        public event Action onExitSideway {
            add { _character.onExitSideway += value; }
            remove { _character.onExitSideway -= value; }
        }

        public event Action<Vector3> onLand {
            add { _character.onLand += value; }
            remove { _character.onLand -= value; }
        }

        public event Action<InteractiveObject> onInteractiveTargetChanged {
            add { _character.onInteractiveTargetChanged += value; }
            remove { _character.onInteractiveTargetChanged -= value; }
        }

        public event Action<Vector3, Quaternion> onTransportStart {
            add { _character.onTransferStart += value; }
            remove { _character.onTransferStart -= value; }
        }

        /// <summary>
        /// One of the events owned here; it is raised by Transport after the move.
        /// </summary>
        public event Action onTransport;

        public event Action onTransportEnd {
            add { _character.onTransferEnd += value; }
            remove { _character.onTransferEnd -= value; }
        }

        public event Action onStartPlaying;

        public event Action onSuspend;

        public event Action onDead;

        public event Action<Vector3> onFootLand {
            add { _character.onFootLand += value; }
            remove { _character.onFootLand -= value; }
        }

        #endregion

        /// <summary>
        /// Set in Awake with no check, so if several of these awake, the last one wins.
        /// </summary>
        static Girl _instance;

        public static Girl instance {
            get { return _instance; }
        }

        public InductorType inductorType {
            get { return _inductorType; }
            set {
                _inductorType = value;
            }
        }

        public Gravity gravity { get { return _gravity; } }

        public Health health { get { return _health; } }

        public bool forceForwardWithCamera {
            set {
                _character.forceForwardWithCamera = value;
            }
        }

        /// <summary>
        /// Ignored while dead, so a ragdolled body is never moved.
        /// </summary>
        public void Transport(Vector3 position, Quaternion rotation) {
            if (!health.isDead) {
                transform.position = position;
                transform.rotation = rotation;
                if (onTransport != null) onTransport();
                // Clearing transform motion keeps the cloth from simulating the teleport jump as
                // real movement.
                foreach (var cloth in _clothes)
                    cloth.ClearTransformMotion();
            }
        }

        /// <summary>
        /// Offsets along the gravity's up axis, which can differ from the body's own up used by
        /// GetPointOnBodyHeight.
        /// </summary>
        public Vector3 GetPointOnGravityHeight(float height) {
            return transform.position + _gravity.upAxis.ToVector() * height;
        }


        public Vector3 GetPointOnBodyHeight(float height) {
            return transform.position + transform.up * height;
        }

        public Vector3 ragdollHeadPosition {
            get {
                return _ragdollHead.position + _ragdollHead.TransformDirection( ragdollHeadOffset);
            }
        }

        /// <summary>
        /// 0.75 along the body's up from the root, matching the default capsule center height in
        /// GirlConfig.
        /// </summary>
        public Vector3 center { get { return GetPointOnBodyHeight(0.75f); } }

        public Vector3 velocity { get { return _rigidbody.velocity; } }

        public BlockRigidbody interactingBlock { get { return _character.interactingBlock; } }

        public bool isHoldingCuby { get { return _character.isHolding; } }

        public bool isCrouch { get { return _character.pose == MovePose.Crouch; } }

        /// <summary>
        /// Reads the Animator's MoveStyle float, so its range is whatever the controller keeps
        /// there.
        /// </summary>
        public float crouchFactor { get { return _animator.GetFloat("MoveStyle"); } }

        /// <summary>
        /// The character call takes normal before center, so these out arguments are passed in a
        /// different order than this method lists them.
        /// </summary>
        public bool CheckThrowedObjDropPoint(out Vector3 collsiionPoint, out Vector3 center, out Vector3 normal, out Quaternion quaternion) {
            if (isHoldingCuby) {
                var throwingSetttings = CommonSettings.instance.throwing;
                return _character.CheckThrowedObjDropPoint(
                    throwingSetttings.objRadius,
                    throwingSetttings.checkSpanTime,
                    throwingSetttings.checkDeltaTime,
                    out collsiionPoint,
                    out normal,
                    out center,
                    out quaternion,
                    throwingSetttings.checkLayers
                );
            } else {
                // When nothing is held, every output is zero or identity and the result is false.
                center = collsiionPoint = normal = Vector3.zero;
                quaternion = Quaternion.identity;
                return false;
            }
        }

        /// <summary>
        /// Convenience overloads that discard the outputs the caller does not need.
        /// </summary>
        public bool CheckThrowedObjDropPoint(out Vector3 collsiionPoint, out Vector3 normal) {
            Vector3 center;
            Quaternion quaternion;
            return CheckThrowedObjDropPoint(out collsiionPoint, out center, out normal, out quaternion);
        }

        public bool CheckThrowedObjDropPoint(out Vector3 center, out Quaternion quaternion) {
            Vector3 collsiionPoint, normal;
            return CheckThrowedObjDropPoint(out collsiionPoint, out center, out normal, out quaternion);
        }

        /// <summary>
        /// Character first, then physics, gravity and animator come on before the animator is
        /// forced to the standing idle on layer 0 and an arm state on layer 3.
        /// </summary>
        public void StartPlaying() {
            _character.StartPlaying();
            _rigidbody.isKinematic = false;
            _gravity.enabled = true;
            _animator.enabled = true;

            _animator.PlayInFixedTime("Base Layer.Locomotion.Idle.StandIdle", AnimatorMirror.baseLayer);
            _animator.PlayInFixedTime("OnlyArm.DoNothing", AnimatorMirror.onlyArmLayer);

            _health.FullyResurge();

            // Bounds are reset before the object and its cloth are activated, and the start event
            // is raised last.
            ResetSkinsBounds();

            gameObject.SetActive(true);
            SetClothActive(true);

            DoStartPlayingEvent();
        }

        public void StartCutscene(string animationName) {
        }

        /// <summary>
        /// Freezes her in place: physics, animation and cloth off, ragdoll off and reset to a
        /// T-pose.
        /// </summary>
        public void Suspend(Vector3 position, Quaternion rotation) {
            transform.position = position;
            transform.rotation = rotation;
            _character.Suppend();
            _animator.enabled = false;
            _rigidbody.isKinematic = true;
            _ragdollController.DisableRagdoll();
            _ragdollController.ResetToTPose();
            SetClothActive(false);
            // With the animator disabled, sampling frame 0 of the default pose is what sets the
            // visible pose.
            _defaultPose.SampleAnimation(gameObject, 0);

            DoSuspendEvent();
        }

        void OnDead(Health health) {
            // The ragdoll receives the current velocity so the body keeps its momentum when it
            // falls.
            _ragdollController.EnableRagdoll(_rigidbody.velocity);
            _character.Dead();
            // Root physics, gravity and animator are all stopped so only the ragdoll moves the
            // bones.
            _rigidbody.isKinematic = true;
            _gravity.enabled = false;
            _animator.enabled = false;

            DoDeadEvent();
        }

        /// <summary>
        /// onLand is forwarded, so OnLand is really subscribed to _character's landing event.
        /// </summary>
        void Awake() {
            _instance = this;
            _health.onDead += OnDead;
            onLand += OnLand;

            // Pausing time blocks player input and resuming restores it; the character itself
            // keeps running.
            TimeController.onResume += ResumeControl;
            TimeController.onSuspend += SuspendControl;

        }

        void DoSuspendEvent() {
            if (onSuspend != null) onSuspend();
        }

        void DoDeadEvent() {
            if (onDead != null) onDead();
        }

        void DoStartPlayingEvent() {
            if (onStartPlaying != null) onStartPlaying();
        }

        void SuspendControl() {
            _character.isAllowInput = false;
        }

        void ResumeControl() {
            _character.isAllowInput = true;
        }

        /// <summary>
        /// Toggles every listed cloth together; an empty array does nothing.
        /// </summary>
        void SetClothActive(bool isActive) {
            for (int i = 0; i < _clothes.Length; i++) {
                _clothes[i].enabled = isActive;
            }
        }

        /// <summary>
        /// Only speed along the global up axis counts: landing at (3, -8, 0) with up as +Y gives 8,
        /// and the damage is _landHurtCurve(8).
        /// </summary>
        void OnLand(Vector3 velocity) {
            _health.LoseHealth(_landHurtCurve.Evaluate(Vector3.Project(velocity, Gravity.globalUpAxis.ToVector()).magnitude));
        }

        /// <summary>
        /// Each renderer gets a 100-unit cube around its local origin, so culling no longer depends
        /// on its original bounds while bones move far, for example under the ragdoll.
        /// </summary>
        void ResetSkinsBounds() {
            for (int i = 0; i < _skins.Length; i++) {
                _skins[i].localBounds = new Bounds(Vector3.zero, new Vector3(100, 100, 100));
            }
        }

        public Vector3 GetVelocity() {
            return _rigidbody.velocity;
        }

    }
}
