/*
 * Runs a turret through guard, search and attack states on a base state machine that is advanced
 * once per physics step. Each step first picks a target from what the eye sees, or from the nearby
 * inductor when the eye sees nothing. It then advances the current state, then eases vision,
 * hearing, lights and sound between the guard and non-guard settings. Guard turns the body to its
 * local forward and sweeps a tween across its range, and a heard sound starts search, which sweeps
 * around the sound's direction a set number of times before going back to guard. Any target
 * switches to attack, which aims both lasers and drops back to search when the target is lost.
 */
using System;
using UnityEngine;
using CydaLin;
using CydaLin.Audition;
using CydaLin.FSM;
using CydaLin.Tween;
using CydaLin.Vision;

namespace Z
{
    public class Sentry : BaseStateMachine
    {
        /// <summary>
        /// Full yaw width of the guard sweep in degrees; the tween runs between plus and minus half
        /// of it, so 90 sweeps from 45 to -45.
        /// </summary>
        [SerializeField]
        private float              _guardAngleRangle = 90;
        /// <summary>
        /// Static leaves the guard tween unconfigured and never enables it; Left makes the
        /// sweep play forward, from the positive half toward the negative one.
        /// </summary>
        [SerializeField]
        private RotationDirection  _startDirection;
        [Header("Internal")]
        [SerializeField]
        private Transform          _body;
        [SerializeField]
        private Transform          _leftLaserTrans;
        [SerializeField]
        private Transform          _rightLaserTrans;
        [SerializeField]
        private Laser              _leftLaser;
        [SerializeField]
        private Laser              _rightLaser;
        [SerializeField]
        private Health             _health;
        [SerializeField]
        private Ear                _ear;
        [SerializeField]
        private Eye                _eye;
        [SerializeField]
        private HxVolumetricLight  _lightVolume;    
        [SerializeField]
        private Animator           _animator;
        [SerializeField]
        private Tweener            _tweener;
        [SerializeField]
        private TweenEulerAngles   _tweenEulerAngles;
        /// <summary>
        /// Close-range sensor whose detected object becomes the target whenever the eye reports
        /// nothing.
        /// </summary>
        [SerializeField]
        private SentryInductor     _indutor;
        [SerializeField]
        private MeshRenderer       _eyeRenderer;
        [SerializeField]
        private Light              _eyeLight;
        [SerializeField]
        private FilmLensFlare      _lensFlare;
        [SerializeField]
        private SentryFmodSoundCmpt _sentrySound;

        //--------------------------  指认 Guard ---------------------------

        private SerializableState _guardState = new SerializableState();

        //--------------------------  指认 SearchState ---------------------------

        private Material _eyeMaterial;

        private SerializableState _searchState = new SerializableState();

        //--------------------------  指认 Attack ---------------------------

        private SerializableState _attackState = new SerializableState();




        //--------------------------  指认 All States ---------------------------

        private VisibleObject _targetObject;
        /// <summary>
        /// World point the body turns to and the lasers aim at; it keeps its last value when the
        /// target is lost, so search starts from the last known spot.
        /// </summary>
        private Vector3 _targetPosition;
        /// <summary>
        /// Set once the body has finished turning after a guard or search entry, so the sweep tween
        /// is started only once per entry.
        /// </summary>
        private bool _isTransitionFinished;
        /// <summary>
        /// Blend between the guard settings at 0 and the non-guard settings at 1, moved a little
        /// each step rather than jumped.
        /// </summary>
        private float _sensePercentage;
        /// <summary>
        /// Number of sweep ends reached in the current search.
        /// </summary>
        private int _searchTimes;
        /// <summary>
        /// Seconds spent waiting after the last search sweep.
        /// </summary>
        private float _timeCount;

        /// <summary>
        /// Made once in Awake and reused every step; each visible object it visits overwrites the
        /// target, so the last one enumerated wins.
        /// </summary>
        private Action<VisibleObject, VisionState> _foreachVisible;





        /// <summary>
        /// Uses the guard value only while guarding; search, attack and the null state after death
        /// all give the non-guard value.
        /// </summary>
        public float playerSafeDistance { get { return currentState == _guardState ? settings.guard.safeDistance : settings.nonGuard.safeDistance; } }

        /// <summary>
        /// Static, so every sentry shares one settings object; each Awake assigns the same
        /// singleton's value again.
        /// </summary>
        public static SentrySettings settings;



        private void Awake()
        {

            settings = ScriptableAssetSingletonWithEditor<CommonSettings>.instance.sentry;

            _foreachVisible = (VisibleObject target, VisionState state) =>
            {
                _targetObject = target;
                _targetPosition = state.raycastPoint.position;
            };

            _guardState.onEnter += OnGuardEnter;
            _guardState.onUpdate += OnGuardUpdate;
            _guardState.onExit += OnGuardExit;
            _searchState.onEnter += OnSearchEnter;
            _searchState.onUpdate += OnSearchUpdate;
            _searchState.onExit += OnSearchExit;
            _attackState.onEnter += OnAttackEnter;
            _attackState.onUpdate += OnAttackUpdate;
            _attackState.onExit += OnAttackExit;
            _health.onDead += OnDead;
            _ear.onHearASound += OnHearASound;
            // Both ends of the tween come here, so each end of a sweep counts as one search pass.
            _tweener.onForwardToEnding += OnTweenOver;
            _tweener.onBackToBeginning += OnTweenOver;

            //设置属性
            _ear.criticalVolume = settings.guard.criticalVolume;
            // Guard values go in directly because the sentry starts in guard with the blend at 0,
            // and the blend code skips its work until the state leaves guard.
            _eye.viewRange = settings.guard.eyeAngle;
            _eye.criticalVisibility = settings.guard.criticalVisibility;
            Material[] materials = _eyeRenderer.sharedMaterials;
            // A private copy of the second material lets this sentry change its emission without
            // touching other renderers that share the asset; the array is written back because
            // sharedMaterials hands out a copy.
            _eyeMaterial = Instantiate(materials[1]);
            materials[1] = _eyeMaterial;
            _eyeRenderer.sharedMaterials = materials;
            _eyeMaterial.SetColor(ShaderPropertyID.emissionColor, settings.guard.eyeColor);
            _eyeLight.intensity = settings.guard.lightIntensity;
            _eyeLight.range = settings.guard.eyeRange;
            _eyeLight.spotAngle = settings.guard.eyeAngle;
            _eyeLight.color = settings.guard.lightColor;
            _lightVolume.Intensity = settings.guard.lightVolumeIntensity;
            _lensFlare.color = settings.guard.lensFlareColor;
            _lensFlare.spotAngle = settings.guard.lensFlareAngle;

            // Sound must be ready before the first state entry below, which plays a sound.
            _sentrySound.Init();
            //开始
            currentState = _guardState;
        }

        /// <summary>
        /// Vision runs first so the state logic sees this step's target, and the blend runs last so
        /// a state change made this step begins easing at once; inside FixedUpdate Unity's
        /// Time.deltaTime is the fixed step.
        /// </summary>
        private void FixedUpdate()
        {
            UpdateVision();
            OnUpdate(Time.deltaTime);
            UpdateEarAndEye(Time.deltaTime);
        }

        private void UpdateEarAndEye(float deltaTime)
        {
            // Goal for the blend: 0 while guarding, 1 in any other state.
            float targetSensePercentage = currentState == _guardState ? 0 : 1; 
            // Once the blend reaches its goal this block is skipped; MoveTowards never overshoots,
            // so exact equality is reached. With senseChangeSpeed 2 and a 0.02 s step the blend
            // moves 0.04 per step, taking 25 steps from 0 to 1.
            if(targetSensePercentage != _sensePercentage)   
            {
                _sensePercentage = Mathf.MoveTowards(_sensePercentage, targetSensePercentage, settings.senseChangeSpeed * deltaTime) ;
                _sentrySound.PlayRedOrBlueSound(_sensePercentage);
                _eye.viewRange = Mathf.Lerp(settings.guard.eyeAngle, settings.nonGuard.eyeAngle, _sensePercentage);
                _eye.criticalVisibility = Mathf.Lerp(settings.guard.criticalVisibility, settings.nonGuard.criticalVisibility, _sensePercentage);
                _ear.criticalVolume = Mathf.Lerp(settings.guard.criticalVolume, settings.nonGuard.criticalVolume, _sensePercentage);
                _eyeLight.range = Mathf.Lerp(settings.guard.eyeRange, settings.nonGuard.eyeRange, _sensePercentage);
                _eyeLight.spotAngle = Mathf.Lerp(settings.guard.eyeAngle, settings.nonGuard.eyeAngle, _sensePercentage);
                _eyeLight.color = Color.Lerp(settings.guard.lightColor, settings.nonGuard.lightColor, _sensePercentage);
                _eyeLight.intensity = Mathf.Lerp(settings.guard.lightIntensity, settings.nonGuard.lightIntensity, _sensePercentage);
                _lightVolume.Intensity = Mathf.Lerp(settings.guard.lightVolumeIntensity, settings.nonGuard.lightVolumeIntensity, _sensePercentage);
                _eyeMaterial.SetColor(ShaderPropertyID.emissionColor, Color.Lerp(settings.guard.eyeColor, settings.nonGuard.eyeColor, _sensePercentage));
                _lensFlare.color = Color.Lerp(settings.guard.lensFlareColor, settings.nonGuard.lensFlareColor, _sensePercentage);
                _lensFlare.spotAngle = Mathf.Lerp(settings.guard.lensFlareAngle, settings.nonGuard.lensFlareAngle, _sensePercentage);
            }
        }

        private void UpdateVision()
        {
            // Cleared each step, so a target that leaves both view and the inductor's reach is
            // dropped at once.
            _targetObject = null;
            _eye.ForEachVisible(_foreachVisible);

            // The inductor gives no raycast point, so its object's center is aimed at instead.
            if (!_targetObject && _indutor.triggerObj)
            {
                _targetObject = _indutor.triggerObj;
                _targetPosition = _targetObject.worldCenter;
            }
        }

        /// <summary>
        /// 转向目标
        /// </summary>
        /// <returns>是否转向目标</returns>
        private bool UpdateTransition(float deltaTime)
        {
            // Turns the body's local yaw toward its goal at a capped angular speed and returns
            // true once within 0.2 degrees. In guard the goal is local forward; otherwise it is
            // the direction to the target position, taken into the sentry's own frame and
            // flattened to the horizontal. A target at local offset (1, 0, 1) gives a goal yaw of
            // 45 degrees.
            Vector3 direction;
            float angularSpeed;
            if (currentState == _guardState)
            {
                direction = new Vector3(0, 0, 1);
                angularSpeed = settings.guard.angularSpeed;
            }
            else
            {
                direction = (_targetPosition - _body.position).normalized;
                // Local direction, to match the local rotation set below.
                direction = transform.InverseTransformDirection(direction);
                direction.y = 0;
                angularSpeed = settings.nonGuard.angularSpeed;
            }
            _body.localRotation = Quaternion.RotateTowards(_body.localRotation, Quaternion.LookRotation(direction, new Vector3(0, 1, 0)), deltaTime * angularSpeed);
            // DeltaAngle handles wrap-around: a goal of -90 and a localEulerAngles.y of 270 count
            // as 0 apart.
            return Mathf.Abs(Mathf.DeltaAngle(Mathf.Atan2(direction.x, direction.z) * Mathf.Rad2Deg, _body.localEulerAngles.y)) < .2f;
        }

        //--------------------------  触发 All States ---------------------------

        private void OnDead(Health health)
        {
            // Clearing the state stops all state logic; the component, collider, body and inductor
            // are then switched off, and a pooled explosion is placed at the body's last pose,
            // falling under global gravity from rest.
            currentState = null;
            this.enabled = false;
            GetComponent<Collider>().enabled = false;
            _body.gameObject.SetActive(false);
            _indutor.enabled = false;
            ExplosionEffect effect = Pools.sentryExplosion.TakeOut().GetComponent<ExplosionEffect>();
            effect.StartEffect(_body.position, _body.rotation, Gravity.globalAcceleration, Vector3.zero);
            //播放音效
            SoundSource.MakeASound(_body.position, SoundTypes.Explosion, ScriptableAssetSingletonWithEditor<CommonSettings>.instance.audition.cubyOrSentryExplosionVolume, 0, 1);
        }

        private void OnHearASound(AuditionEvent e)
        {
            // Sounds are ignored while a target is seen or sensed; otherwise the sound's source
            // becomes the point to turn to and search begins.
            if (!_targetObject)
            {
                _targetPosition = e.soundSource;
                currentState = _searchState;
            }
        }

        /// <summary>
        /// In search each sweep end is counted, and the tweener stays enabled only while fewer than
        /// settings.searchTimes ends have passed; with 3 it stops after the third. In any other
        /// state the tweener is kept enabled.
        /// </summary>
        private void OnTweenOver()
        {
            // 向前运动和向后运动结束后都调用的方法
            if(currentState == _searchState)
            {
                _searchTimes++;
                _tweener.enabled = _searchTimes < settings.searchTimes;
            }
            else
            {
                _tweener.enabled = true; 
            }
        }

        //--------------------------  触发 GuardState ---------------------------



        private void OnGuardEnter()
        {
            // Re-enabled because attack turns the animator off once the weapons are open.
            _animator.enabled = true;
            // Folds the weapons only if they are open, so the fold sound plays once.
            if (_animator.GetBool("isOpen"))
            {
                _animator.SetBool("isOpen", false);
                _sentrySound.PlayWeaponFlodOrUnflodSound(false);   // guard 动画是反方向播放，设置为 false
            }

            // Forces the body to turn back to local forward before the sweep restarts.
            _isTransitionFinished = false;

            if (_startDirection != RotationDirection.Static)
            {
                // With a range of 90 and a guard angularSpeed of 30, the sweep runs from 45 to -45
                // over 3 seconds, and each pass starts after the guard pause.
                _tweenEulerAngles.from = new Vector3(0, _guardAngleRangle * .5f, 0);
                _tweenEulerAngles.to = new Vector3(0, -_guardAngleRangle * .5f, 0);
                _tweener.startDelay = settings.guard.pauseTime;
                _tweener.duration = _guardAngleRangle / settings.guard.angularSpeed;
                    // rotation Direction Left 时 动画方向为 forward
                _tweener.isForward = _startDirection == RotationDirection.Left;   
            }
            // Plays the sound matching the current blend level on each guard entry.
            _sentrySound.PlayRedOrBlueSound(_sensePercentage);
        }

        private void OnGuardUpdate(float deltaTime)
        {
            // 转到看向目标是 = true
            if (!_isTransitionFinished && UpdateTransition(deltaTime))  
            {
                if (_startDirection != RotationDirection.Static)
                {
                    _tweener.enabled = true;
                    // The tween's midpoint is yaw 0, the forward the body has just turned to, so
                    // the sweep starts with no jump.
                    _tweener.normalizedTime = .5f;
                }
                _isTransitionFinished = true;
            }

            // Any target ends guard at once, even while the body is still turning.
            if (_targetObject)
            {
                currentState = _attackState;
            }
        }

        private void OnGuardExit()
        {
            // Stops the sweep so it does not keep rotating the body under the next state.
            _tweener.enabled = false;
        }

        //--------------------------  触发 SearchState ---------------------------

        private void OnSearchEnter()
        {
            // The sweep is centered on the target's yaw in the sentry's frame. With the target at
            // 60 degrees and a searchAngle of 40, it runs from 40 to 80, and each pass takes
            // searchAngle divided by the non-guard angular speed.
            Vector3 direction = (_targetPosition - _body.position).normalized; // 计算一个方向
            direction = transform.InverseTransformDirection(direction); // 方向转为本地坐标
            float angle = Mathf.Atan2(direction.x, direction.z) * Mathf.Rad2Deg;  // 计算 y 轴角度
            _tweenEulerAngles.from = new Vector3(0, angle - settings.searchAngle * .5f, 0);
            _tweenEulerAngles.to = new Vector3(0, angle + settings.searchAngle * .5f, 0);
            _tweener.startDelay = settings.nonGuard.pauseTime;
            _tweener.duration = settings.searchAngle / settings.nonGuard.angularSpeed;
            // A target to the right plays the sweep forward.
            _tweener.isForward = direction.x > 0;
            // Counters restart so each search gets its full number of passes and its full pause.
            _searchTimes = 0;
            _timeCount = 0;
            _isTransitionFinished = false;
        }

        private void OnSearchUpdate(float deltaTime)
        {
            // While the animator is in its open state, lasers left turned by attack are eased back
            // to their rest alignment at the non-guard turn speed.
            if (_animator.GetCurrentAnimatorStateInfo(0).IsName("open"))
            {
                if(_leftLaserTrans.localRotation != Quaternion.identity || _rightLaserTrans.localRotation != Quaternion.identity)
                {
                    _leftLaserTrans.localRotation = Quaternion.RotateTowards(_leftLaserTrans.localRotation, Quaternion.identity, settings.nonGuard.angularSpeed * deltaTime);
                    _rightLaserTrans.localRotation = Quaternion.RotateTowards(_rightLaserTrans.localRotation, Quaternion.identity, settings.nonGuard.angularSpeed * deltaTime);
                }
            }

            // As in guard, the tween's midpoint equals the yaw the body just turned to.
            if (!_isTransitionFinished && UpdateTransition(deltaTime))
            {
                _tweener.enabled = true;
                _tweener.normalizedTime = .5f;
                _isTransitionFinished = true;
            }

            if (_targetObject) // 发现时
            {
                currentState = _attackState;
            }
            else if(_searchTimes >= settings.searchTimes)
            {
                // After the last pass the sentry waits more than the non-guard pause before going
                // back to guard; with 1 second and 0.02 s steps that takes 51 steps.
                _timeCount += Time.deltaTime;
                if(_timeCount > settings.nonGuard.pauseTime) // 失去目标后搜寻的停顿时间
                {
                    currentState = _guardState;
                }
            }
        }

        private void OnSearchExit()
        {
            // Stops the search sweep so attack or guard turns the body on its own.
            _tweener.enabled = false;
        }

        //--------------------------  触发 Attack ---------------------------

        private void OnAttackEnter()
        {
            // 动画
            _animator.enabled = true;
            // Opens the weapons only if they are closed, so the open sound plays once.
            if (!_animator.GetBool("isOpen"))
            {
                _animator.SetBool("isOpen", true);
                _sentrySound.PlayWeaponFlodOrUnflodSound(true);   // open 的动画，所以设置为 true
            }
        }


        private void OnAttackUpdate(float deltaTime)
        {
            // Keeps the body tracking the target; the result is not needed because attack does not
            // wait for alignment.
            UpdateTransition(deltaTime);
            // Lasers are enabled only once the animator has reached its open state; the animator
            // is then switched off, and guard and attack entries switch it back on.
            if (_animator.GetCurrentAnimatorStateInfo(0).IsName("open"))
            {
                // The left laser stays off until this point, so the attack sound plays once per
                // attack.
                if (!_leftLaser.enabled)  _sentrySound.PlayLaserAttackOrEndAttack(true);
                _leftLaser.enabled = true;
                _rightLaser.enabled = true;
                _animator.enabled = false;
                Vector3 direction = _targetPosition - _leftLaserTrans.position;
                // RotateTowards from the body's forward caps each gun at maxGunRotationAngle off
                // forward: with a cap of 20 and a target 50 degrees off, the gun aims 20 degrees
                // off.
                direction = Vector3.RotateTowards(_body.forward, direction, Mathf.Deg2Rad * settings.maxGunRotationAngle, 0);
                // The gun then turns toward that aim at the non-guard angular speed rather than
                // snapping.
                _leftLaserTrans.rotation = Quaternion.RotateTowards(_leftLaserTrans.rotation, Quaternion.LookRotation(direction, _body.up), settings.nonGuard.angularSpeed * deltaTime);
                direction = _targetPosition - _rightLaserTrans.position;
                direction = Vector3.RotateTowards(_body.forward, direction, Mathf.Deg2Rad * settings.maxGunRotationAngle, 0);
                _rightLaserTrans.rotation = Quaternion.RotateTowards(_rightLaserTrans.rotation, Quaternion.LookRotation(direction, _body.up), settings.nonGuard.angularSpeed * deltaTime);
            }

            // Losing the target falls back to search around its last known position.
            if(_targetObject == null)
            {
                currentState = _searchState;
            }
        }

        private void OnAttackExit()
        {
            // Turning the left laser off here is what lets the attack sound play again on the next
            // attack.
            _leftLaser.enabled = false;
            _rightLaser.enabled = false;
            _sentrySound.PlayLaserAttackOrEndAttack(false);
        }

        /// <summary>
        /// Calls PlayRedOnOrOff(true) whenever guard is left and PlayRedOnOrOff(false) when search
        /// hands back to guard.
        /// </summary>
        protected override void OnStateChanged(IState prevState, IState currentState)
        {
            if (prevState == _searchState && currentState == _guardState) _sentrySound.PlayRedOnOrOff(false);
            if (prevState == _guardState && currentState != _guardState) _sentrySound.PlayRedOnOrOff(true);
        }
    }
}
