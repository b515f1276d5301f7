/*
 * Places a single Unity camera each frame on an orbit around a followed character, using yaw,
 * pitch and a distance that shrinks when barrier geometry is in the way. A state machine picks the
 * per-frame routine: following, throw (aim), transport, sideway, dead, or a timed transition that
 * blends pitch, yaw and config values and then switches to a stored target state. Most routines
 * run the same pipeline in order: rotation from input, distance from cone rays and sphere casts,
 * look point with head offset, then placement. FixedUpdate separately smooths the vertical target
 * offset. Fields such as _currentConfig, _currentDistance, _toCamera and the spring speeds are
 * shared by all states, so each enter handler resets the values it owns.
 */
using UnityEngine;
using System;
using CydaLin;
using CydaLin.FSM;
using CydaLin.Tween;

namespace Z
{
	/// <summary>
	/// Camera state machine whose states are built in InitState and driven from FixedUpdate and
	/// LateUpdate; the static members read the single instance set in Awake.
	/// </summary>
	public class CameraController : BaseStateMachine
	{
		/// <summary>
		/// Assigned in Awake; targetPosition and SetCameraPosition dereference it, so they only
		/// work after Awake has run.
		/// </summary>
		private static CameraController _instance;
		public static CameraController instance
		{
			get { return _instance; }
		}

		/// <summary>
		/// Ground point from GetTargetPoint, raised by the vertical offset that
		/// UpdateTargetPosHight smooths in FixedUpdate.
		/// </summary>
		public static Vector3 targetPosition
		{
			get
			{
				Vector3 targetPoint = _instance.GetTargetPoint();
				return targetPoint + Vector3.up * _instance._currentTargetHightOffset;
			}
		}

		/// <summary>
		/// Rewound and disabled on suspend, enabled on start playing, and disabled again when the
		/// dead state is entered.
		/// </summary>
		[SerializeField]
		Tweener _startPlayingTweener;

		#region Const Var
		private Girl _girl;
		#endregion
		#region Editor Variable

		[Header("Barrier")]
		[SerializeField]
		private LayerMask _barrierMask;
		[SerializeField]
		private LayerMask _ignoredBarrierMask;
		[SerializeField]
		private Vector3 _girlReloadCameraPosOffset = new Vector3(0, -4, 4);
		[SerializeField]
		private float _notIgnoreDistance = 1;
		[SerializeField]
		private float _ignoreDistanceFromTarget = 0.1f; //when the raycast hit object is too near form target, this situation will ignore.
		[SerializeField]
		private float _sphereRaycastRadius = 0.5f;
		[SerializeField]
		private float _errorForIgnoredObj = 0.2f;
		[SerializeField]
		private float _targetMaxHight = 0;

		[Header("Camera")]
		[SerializeField]
		private bool _canReset = false;

		[SerializeField]
		private Vector2 _coneRadius;
		private Vector2 _currentConeRadius;
		[SerializeField]
		private int _coneSegments;
		private int _currentConeSegments;
		[SerializeField]
		private float _errorDistance;

		[SerializeField]
		private float _rotationAccelerated;
		[SerializeField]
		private float _rotationDecelerated;

		/// <summary>
		/// Negative values put the camera above the target, because UpdateToCameraVector uses
		/// Euler(-pitch). For -25, Euler(25, 0, 0) * back gives about (0, 0.42, -0.91).
		/// </summary>
		private float _pitch = -25;
		public float pitch
		{
			get { return _pitch; }
		}

		/// <summary>
		/// Yaw and pitch speeds in degrees per second. They persist between frames on gamepad and
		/// are overwritten every frame on mouse.
		/// </summary>
		private float _pitchVelocity = 0;
		private float _yaw = 0;

		/// <summary>
		/// Gets the direction from target to camera
		/// </summary>
		public Vector3 toCameraVector
		{
			get { return _toCamera; }
		}

		public Vector3 cameraRightVector
		{
			get { return _cameraRight; }
		}

		private float _yawVelocity = 0;

		[Header("CameraTarget")]
		[SerializeField]
		private float _distanceForRaise = 2;
		[SerializeField]
		private float _targetRestoreSmooth = 5; // cameraTarget restore smooth, depend on this to not speed.
		[SerializeField]
		private bool _isFollowed = true;
		[SerializeField]
		private float _radius = 0.5f;
		[SerializeField]
		private float _yawSpeed = 240;
		[SerializeField]
		private float _pitchSpeed = 120;
		[SerializeField]
		private float _mouseMoveRatio = 1;
		[SerializeField]
		private float _followedDelay = 0.5f;
		[SerializeField]
		private float _followMinSpeed = 1.25f;
		[SerializeField]
		private float _followMaxSpeed = 3;

		public bool isFollowed
		{
			set { _isFollowed = value; }
		}

		private float _mouseSensitivity = 1;
		private float _controllerSensitivity = 1;

		/// <summary>
		/// The sensitivity for mouse.
		/// </summary>
		public float mouseSensitivity
		{
			set { _mouseSensitivity = value; }
		}

		/// <summary>
		/// The sensitivity for controller.
		/// </summary>
		public float controllerSensitivity
		{
			set { _controllerSensitivity = value; }
		}

		[SerializeField]
		private CameraConfig _normalCameraConfig;
		[SerializeField]
		private CameraConfig _transportCameraConfig;

		/// <summary>
		/// Config that clamps angles and gives distances and offsets; while blending it points at
		/// _transitionConfig.
		/// </summary>
		private CameraConfig _currentConfig;
		[Header("ThrowCamera")]
		[SerializeField]
		private CameraConfig _throwCameraConfig;

		/// <summary>
		/// Max seconds between updates to the random target
		/// </summary>
		[SerializeField]
		private float _maxDeltaTime;

		/// <summary>
		/// The radius in which the random target can wander from the head
		/// </summary>
		[SerializeField]
		private float _maxOffsetRadius;

		[SerializeField]
		private float _stiffnessFirst;
		[SerializeField]
		private float _dampingFirst;
		[SerializeField]
		private float _stiffnessSecond;
		[SerializeField]
		private float _dampingSecond;

		[SerializeField]
		public float _mass = 1;
		[SerializeField]
		private float _stiffness = 255; //刚度
		[SerializeField]
		private float _damping = 30;    //阻尼            
		[SerializeField]
		private float _minSpeed = 5;
		[SerializeField]
		private float _distanceToSpeed = 5; //谨慎修改！！！！！
		[Header("transport")]
		[SerializeField]
		private float _transportPitch = 20;
		[SerializeField]
		private float _transitionMinTime = 0.2f;
		[SerializeField]
		private float _transitionMaxTime = 0.5f;

		/// <summary>
		/// Scratch config that TransferTo and the dead state copy into and then edit, leaving the
		/// serialized configs untouched.
		/// </summary>
		private CameraConfig _transitionConfig;
		private CameraConfig _transitionTargetConfig;
		private CameraConfig _transitionStartConfig;

		private float _transitionStartPitch;
		private float _transitionStartYaw;
		private float _transitionTargetPitch;
		private float _transitionTargetYaw;
		private float _transitionDuringTime;
		/// <summary>
		/// Crouch-to-stand blended height offset, written in UpdateTargetPos and read by
		/// UpdateTargetPosHight.
		/// </summary>
		private float _currentOffset;
		private float _currentHeadOffset;
		/// <summary>
		/// Seconds since the last non-zero rotation input; compared with _followedDelay.
		/// </summary>
		private float _outControlDuring;
		private float _lastRandomTime;
		private float _randomDeltaTime;
		private float _transitionSpendTime;
		private float _currentDistance;
		/// <summary>
		/// Velocity of the distance spring. It is zeroed whenever the distance snaps or is moved by
		/// speed, so the next spring step starts from rest.
		/// </summary>
		private float _speedForCurrentDistance;
		private float _currentTargetHightOffset;
		/// <summary>
		/// World height of the smoothed target point, which lags the character's real height within
		/// _targetMaxHight.
		/// </summary>
		private float _targetPointWHight;
		/// <summary>
		/// Point the camera orbits and looks at: the target, possibly lifted toward the head.
		/// </summary>
		private Vector3 _currentTargetPosWithHeadOffset;
		/// <summary>
		/// Raw target point with the vertical offset; it is the origin of all barrier casts.
		/// </summary>
		private Vector3 _currentTargetPos;
		private Vector3 _toCamera;
		private Vector3 _cameraRight;

		private Vector3 _lastTargetPoint;
		private Quaternion _startRotation;
		private Quaternion _targetRotation;
		/// <summary>
		/// Saved follow flags of the throw and dead handlers, which each save and restore
		/// _isFollowed through their own, so a death during a throw loses neither.
		/// </summary>
		private bool _lastFollowState;
		private bool _deadLastFollowState;
		private bool _isFirst;
		/// <summary>
		/// Set by SetCameraPosition so the next UpdateRotation skips auto-follow and keeps the yaw
		/// derived from the given position.
		/// </summary>
		private bool _isResetPosition;
		private bool _isTransitionUseHeadPosLerp;
		private bool _isTransitionUseDistanceSmooth;
		#endregion

		#region Mono
		/// <summary>
		/// Builds the states before choosing the following state; that state's enter handler is
		/// what assigns _currentConfig. The suspend handler rewinds the start tween, returns to
		/// following and places the camera at the local offset.
		/// </summary>
		private void Awake()
		{
			_instance = this;
			_girl = Girl.instance;
			_currentConeRadius = _coneRadius;
			_currentConeSegments = _coneSegments;
			InitState();
			currentState = _followingState;
			_currentTargetPosWithHeadOffset = targetPosition;
			_currentDistance = _normalCameraConfig.expectedDistance;
			_currentTargetHightOffset = 0;
			_targetPointWHight = GetTargetPoint().y;
			_lastTargetPoint = _girl.GetPointOnGravityHeight(0);
			_camera = Camera.main;
			_rays = new Ray[Mathf.Max(_coneSegments, _deadConeSegments)];
			_transitionConfig = new CameraConfig();
			_transitionStartConfig = new CameraConfig();
			Girl.instance.onSuspend += () =>
			{
				_startPlayingTweener.normalizedTime = 0;
				_startPlayingTweener.enabled = false;
				currentState = _followingState;
				SetCameraPosition(Girl.instance.transform.TransformPoint(_girlReloadCameraPosOffset));
			};
			Girl.instance.onStartPlaying += () =>
			{
				_startPlayingTweener.enabled = true;
			};
		}

		/// <summary>
		/// Only CameraState has a fixed-update hook. The SerializableState states (dead and
		/// sideway) skip the vertical smoothing here.
		/// </summary>
		private void FixedUpdate()
		{
			CameraState s = currentState as CameraState;
			if (s != null)
				s.OnFixedUpdate();
		}

		/// <summary>
		/// Runs in LateUpdate so the camera moves after the frame's Update calls have moved the
		/// character.
		/// </summary>
		private void LateUpdate()
		{
			OnUpdate(Time.deltaTime);
		}
		#endregion

		#region Function
		/// <summary>
		/// Works backwards from a world position to distance, yaw and pitch, clamped to the current
		/// config (0 and 0 means unlimited), and seeds the vertical smoothing at the current
		/// offset. The transform moves only on the next UpdatePosition.
		/// </summary>
		public static void SetCameraPosition(Vector3 position)
		{
			Vector3 toTarget = targetPosition - position;
			_instance._currentDistance = toTarget.magnitude;
			_instance._yaw = Mathf.Atan2(toTarget.x, toTarget.z) * Mathf.Rad2Deg;
			if (_instance._currentConfig.minYawAngle != 0 || _instance._currentConfig.maxYawAngle != 0)
				_instance._yaw = Mathf.Clamp(_instance._yaw, _instance._currentConfig.minYawAngle, _instance._currentConfig.maxYawAngle);
			_instance._pitch = Mathf.Atan2(toTarget.y, Mathf.Sqrt(toTarget.x * toTarget.x + toTarget.z * toTarget.z)) * Mathf.Rad2Deg;
			if (_instance._currentConfig.minPitchAngle != 0 || _instance._currentConfig.maxPitchAngle != 0)
				_instance._pitch = Mathf.Clamp(_instance._pitch, _instance._currentConfig.minPitchAngle, _instance._currentConfig.maxPitchAngle);
			_instance._currentTargetHightOffset = _instance._currentOffset;
			_instance._targetPointWHight = position.y - _instance._currentOffset;
			_instance._isResetPosition = true;
		}

		/// <summary>
		/// Mouse input sets the angular speed directly. Gamepad input accelerates it, scales it by
		/// the stick deflection and clamps it to _yawSpeed or _pitchSpeed. Released axes decelerate
		/// towards zero.
		/// </summary>
		private void UpdateRotation(float deltaTime)
		{
			Vector2 input = InputController.cameraRotate;
			_outControlDuring += deltaTime;
			if (input.sqrMagnitude > 1e-6f)
				_outControlDuring = 0f;
			float ratio = 1;
			if (InputController.activeDeviceType != DeviceType.KeyboardAndMouse)
			{
				ratio = _controllerSensitivity;
				if (Mathf.Abs(input.x) < 1e-6f)
					_yawVelocity = Mathf.MoveTowards(_yawVelocity, 0, _rotationDecelerated * deltaTime);
				else
				{
					float acceleretion = _rotationAccelerated * Mathf.Sign(input.x);
					_yawVelocity += acceleretion * deltaTime;
					// Scaling by deflection caps the sustained speed at a partial tilt. For
					// example, at half deflection the speed is halved again every frame.
					_yawVelocity *= Mathf.Abs(input.x);
					_yawVelocity = Mathf.Clamp(Mathf.Abs(_yawVelocity), 0, _yawSpeed) * Mathf.Sign(_yawVelocity);
				}
				if (Mathf.Abs(input.y) < 1e-6f)
					_pitchVelocity = Mathf.MoveTowards(_pitchVelocity, 0, _rotationDecelerated * deltaTime);
				else
				{
					float acceleretion = _rotationAccelerated * Mathf.Sign(input.y);
					_pitchVelocity += acceleretion * deltaTime;
					_pitchVelocity *= Mathf.Abs(input.y);
					_pitchVelocity = Mathf.Clamp(Mathf.Abs(_pitchVelocity), 0, _pitchSpeed) * Mathf.Sign(_pitchVelocity);
				}
			}
			else
			{
				_yawVelocity = input.x * _yawSpeed * _mouseMoveRatio;
				_pitchVelocity = input.y * _pitchSpeed * _mouseMoveRatio;
				ratio = _mouseSensitivity;
			}

			float deltaYaw = _yawVelocity * deltaTime * ratio;
			_yaw += deltaYaw;
			if (_currentConfig.minYawAngle != 0 || _currentConfig.maxYawAngle != 0)
				_yaw = Mathf.Clamp(_yaw, _currentConfig.minYawAngle, _currentConfig.maxYawAngle);

			float deltaPitch = _pitchVelocity * deltaTime * ratio;
			_pitch += deltaPitch;
			if (_currentConfig.minPitchAngle != 0 || _currentConfig.maxPitchAngle != 0)
				_pitch = Mathf.Clamp(_pitch, _currentConfig.minPitchAngle, _currentConfig.maxPitchAngle);
			// Auto-follow runs only when it is enabled on both the instance and the config, after
			// the idle delay, outside a reset frame, and while the yaw is not spinning.
			if (_isFollowed && _currentConfig.isFollowed && _outControlDuring > _followedDelay && !_isFirst 
				&& !_isResetPosition && Mathf.Abs(_yawVelocity) <= 0.01f)
				UpdateFollow();

			UpdateToCameraVector();
			_isResetPosition = false;
		}

		/// <summary>
		/// Turns yaw and pitch into the unit target-to-camera and right vectors that the distance,
		/// position and barrier code all read.
		/// </summary>
		private void UpdateToCameraVector()
		{
			Quaternion rotation = Quaternion.Euler(-_pitch, _yaw, 0);
			_toCamera = rotation * Vector3.back;
			_cameraRight = rotation * Vector3.right;
		}

		/// <summary>
		/// Blends the horizontal camera direction from its current yaw toward where the camera
		/// actually trails the character, by speed. With min 1.25 and max 3, a speed of 2.125 gives
		/// a blend of 0.5. The added 180 turns that trailing direction back into a yaw, since the
		/// yaw points from camera to target.
		/// </summary>
		private void UpdateFollow()
		{
			Vector3 followVector = (transform.position - targetPosition);
			followVector = VectorXZ(followVector).normalized;
			Vector3 originVector = Quaternion.Euler(0, _yaw, 0) * Vector3.back;
			if (_followMinSpeed != _followMaxSpeed)
				followVector = Vector3.Slerp(originVector, followVector, Mathf.Clamp01((Girl.instance.velocity.magnitude - _followMinSpeed) / (_followMaxSpeed - _followMinSpeed)));
			_yaw = Mathf.Atan2(followVector.x, followVector.z) * Mathf.Rad2Deg + 180;
		}

		/// <summary>
		/// The blend uses the horizontal part of the distance, distance * cos(pitch). For example,
		/// distance 1 at pitch 0 with _distanceForRaise 2 gives 0.5, which puts the look point
		/// halfway between headPos and the target.
		/// </summary>
		private void UpdateTargetPos(float deltaTime)
		{
			float t;
			float overHead = _distanceForRaise;
			float upHight = _currentDistance * Mathf.Cos(_pitch * Mathf.Deg2Rad);
			if (overHead > 0 && upHight < overHead)
				t = upHight / overHead;
			else
				t = 1f;
			_currentTargetPos = GetTargetPoint() + Vector3.up * _instance._currentTargetHightOffset;
			// Both offsets use crouchFactor from 0 (crouch) to 1 (stand).
			_currentOffset = Mathf.Lerp(_currentConfig.crouchOffset, _currentConfig.standOffset, Girl.instance.crouchFactor);
			_currentHeadOffset = Mathf.Lerp(_currentConfig.crouchHeadOffset, _currentConfig.standHeadOffset, Girl.instance.crouchFactor);
			_currentTargetPosWithHeadOffset = headPos + (_currentTargetPos - headPos) * t;
		}

		/// <summary>
		/// Keeps the smoothed height within ±_targetMaxHight of the real one and shrinks the lag
		/// each fixed step. For example, a lag of 0.8 with max 0.5, smooth 5 and step 0.02 becomes
		/// 0.5 and then 0.45.
		/// </summary>
		private void UpdateTargetPosHight(float deltaTime)
		{
			float GirltargetPosHight = GetTargetPoint().y;
			float cameraPosHight = _currentOffset + GirltargetPosHight;
			float hightError = _targetPointWHight - cameraPosHight;
			hightError = Mathf.Clamp(hightError, -_targetMaxHight, _targetMaxHight);
			// Time.deltaTime gives the fixed step inside FixedUpdate; Lerp clamps t, so smooth *
			// step >= 1 removes the lag at once.
			hightError = Mathf.Lerp(hightError, 0, _targetRestoreSmooth * Time.deltaTime);
			_targetPointWHight = cameraPosHight + hightError;
			_currentTargetHightOffset = _targetPointWHight - GirltargetPosHight;
		}

		/// <summary>
		/// Pulling in is fast or immediate, and regrowth is a spring. A zero time step returns at
		/// once, because the spring divides by it.
		/// </summary>
		private void UpdateDistance(float deltaTime)
		{
			if (deltaTime == 0)
				return;
			if (_currentConfig.expectedDistance <= 0)
			{
				_currentDistance = 0;
				return;
			}
			// The probe starts past the near clip plane, which is added back afterwards before the
			// margin is subtracted.
			float distance = _currentConfig.expectedDistance - _camera.nearClipPlane;
			CheckBarrier(_currentTargetPos, _currentConeRadius, _currentConeSegments, ref distance);
			float hitDistance = distance + _camera.nearClipPlane - _errorDistance;

			hitDistance = Mathf.Clamp(hitDistance, 0, float.MaxValue);
			if (_currentDistance > hitDistance)
			{
				if (_canReset)
				{
					// The test sphere starts just inside the blocked distance and sweeps out to
					// the current camera distance.
					Vector3 testPosition = _currentTargetPos + _toCamera * (hitDistance - _camera.nearClipPlane - _radius);
					float distanceToCamerea = _currentDistance - hitDistance;
					Ray testRay = new Ray(testPosition, _toCamera);
					if (Physics.SphereCast(testRay, _radius, distanceToCamerea, _barrierMask | _ignoredBarrierMask, QueryTriggerInteraction.Ignore))
						_currentDistance = hitDistance;
					else
						_currentDistance = UpdateDistanceBySpeed(hitDistance, deltaTime);
				}
				else
					_currentDistance = UpdateDistanceBySpeed(hitDistance, deltaTime);
				_speedForCurrentDistance = 0;
			}
			else
			{
				bool isCalcualte = true;
				RaycastHit ignoredHit;
				// When the camera can grow by a noticeable amount, a sweep back from the free
				// point checks whether an ignored-layer object lies between the free point and the
				// current position. Such an object makes the camera jump past it rather than
				// spring through it.
				if (hitDistance - _currentDistance >= _notIgnoreDistance - 0.1f && Physics.SphereCast(_currentTargetPos + _toCamera * hitDistance, _radius, -_toCamera, out ignoredHit, hitDistance - _currentDistance + _camera.nearClipPlane, _ignoredBarrierMask, QueryTriggerInteraction.Ignore))
				{
					if ((ignoredHit.collider.transform.position - _currentTargetPos).sqrMagnitude > _ignoreDistanceFromTarget * _ignoreDistanceFromTarget)
					{
						_currentDistance = hitDistance;
						_currentDistance = Mathf.Clamp(_currentDistance, 0, hitDistance);
						_speedForCurrentDistance = 0;
						isCalcualte = false;
					}
				}

				if (isCalcualte)
					_currentDistance = UpdateDistanceBySpring(_currentDistance, hitDistance, _stiffness, _damping, ref _speedForCurrentDistance, deltaTime);
			}
		}

		/// <summary>
		/// Sets position and facing directly, with no smoothing; all easing happens in the distance
		/// and look-point updates.
		/// </summary>
		private void UpdatePosition(float deltaTime)
		{
			_isFirst = false;
			Vector3 camGoalPos = _currentTargetPosWithHeadOffset + _toCamera * _currentDistance;
			transform.position = camGoalPos;
			transform.forward = -_toCamera;
		}

		/// <summary>
		/// Shortens distance to the nearest of three checks: the cone rays, the central ray against
		/// _barrierMask, and the ignored-layer sphere pass. UpdateDistance ignores the returned
		/// flag.
		/// </summary>
		private bool CheckBarrier(Vector3 startPosition, Vector2 coneRadius, int coneSegments, ref float distance)
		{
			int RayLength = InitConeRays(startPosition, coneRadius, coneSegments, _toCamera, _cameraRight, distance);
			//Check cone raycast
			float maxDistance = Mathf.Sqrt(distance * distance + Mathf.Pow(coneRadius.y - coneRadius.x, 2));
			float deltaToCamera = distance / maxDistance; //cos(ata)
			Ray[] rays = _rays;
			bool isColliderRays = DoRaysCollision(rays, RayLength, ref maxDistance);
			float coneDistance = maxDistance * deltaToCamera;
			//Check forward raycast
			RaycastHit hit;
			if (Physics.Raycast(startPosition, _toCamera, out hit, coneDistance, _barrierMask))
			{
				coneDistance = hit.distance;
				isColliderRays = true;
			}
			//Check sphere raycast.Ignore some barriers in distance
			bool isUseSphereCaset = CheckIgnoreBarrierWithSphere(startPosition, _sphereRaycastRadius, ref coneDistance);
			distance = coneDistance;
			return isColliderRays || isUseSphereCaset;

		}

		/// <summary>
		/// Walks hits from farthest to nearest, pulling the distance in each time the collider's
		/// position is horizontally within _notIgnoreDistance of the current camera point, and
		/// stops at the first one that is farther. Colliders at the target or beyond the current
		/// distance are skipped.
		/// </summary>
		private bool CheckIgnoreBarrierWithSphere(Vector3 startPosition, float radius, ref float distance)
		{
			// Results fill the preallocated _hits buffer, so at most 64 hits are considered.
			int count = Physics.SphereCastNonAlloc(startPosition, radius, _toCamera, _hits, distance, _ignoredBarrierMask, QueryTriggerInteraction.Ignore);
			float dis = distance;
			bool isUseSphereCast = false;
			SortRaycastHit(_hits, count, Compare);
			for (int i = count - 1; i >= 0; i--)
			{
				float deta = dis - _hits[i].distance;
				float horizontalDistance = Vector3.ProjectOnPlane(_hits[i].collider.transform.position - (startPosition + _toCamera * dis), Vector3.up).magnitude;
				if ((_hits[i].collider.transform.position - startPosition).sqrMagnitude < _ignoreDistanceFromTarget * _ignoreDistanceFromTarget || deta < 0)
					continue;
				if (horizontalDistance < _notIgnoreDistance)
				{
					dis = _hits[i].distance + (radius - _errorForIgnoredObj);

					isUseSphereCast = true;
				}
				else

					break;
			}
			distance = dis;
			return isUseSphereCast;
		}

		/// <summary>
		/// Each ray's length limit shrinks to the nearest hit so far, so distance ends as the
		/// minimum over all rays. A non-positive distance returns false with distance unchanged.
		/// </summary>
		private bool DoRaysCollision(Ray[] rays, int length, ref float distance)
		{
			if (distance <= 0)
				return false;
			bool isCol = false;
			RaycastHit rayHit;
			float maxDist = distance;
			for (int i = 0; i < length; i++)
				if (Physics.Raycast(rays[i], out rayHit, maxDist, _barrierMask, QueryTriggerInteraction.Ignore))
				{
					isCol = true;
					maxDist = rayHit.distance;
				}
			distance = maxDist;
			return isCol;
		}

		/// <summary>
		/// Each ray runs from a point on the inner ring around the origin to the matching point on
		/// the outer ring around the far point, rotating the right vector about the view axis by
		/// deltaAngle * i.
		/// </summary>
		private int InitConeRays(Vector3 rogin, Vector2 coneRadius, int segments, Vector3 forward, Vector3 right, float distance)
		{
			float deltaAngle = 360f / segments;
			Vector3 centrePoint = rogin + forward * distance;
			for (int i = 0; i < segments; i++)
			{
				Quaternion rot = Quaternion.AngleAxis(deltaAngle * i, forward);
				Vector3 inner = rogin + rot * right * coneRadius.x;
				Vector3 outer = centrePoint + rot * right * coneRadius.y;
				_rays[i].origin = inner;
				_rays[i].direction = outer - inner;
			}
			return segments;
		}

		/// <summary>
		/// Returns a cached point that updates only when the character point moves more than 0.001
		/// units, so sub-millimetre jitter does not shake the camera.
		/// </summary>
		private Vector3 GetTargetPoint()
		{
			Vector3 point = _girl.GetPointOnGravityHeight(0);
			if ((point - _lastTargetPoint).sqrMagnitude > 0.000001f)
			{
				_lastTargetPoint = point;
			}
			return _lastTargetPoint;
		}

		/// <summary>
		/// Uses the head offset last written by UpdateTargetPos.
		/// </summary>
		private Vector3 headPos { get { return GetTargetPoint() + Vector3.up * _currentHeadOffset; } }
		#endregion
		#region State
		/// <summary>
		/// Following, transition and throw get the fixed-step height smoothing, and transport, dead
		/// and sideway do not. The character's events drive the throw, transport, death and sideway
		/// switches.
		/// </summary>
		private void InitState()
		{
			#region FollowingState
			_followingState = new CameraState();
			_followingState.onUpdate += FollowingUpdate;
			_followingState.onEnter += FollowingOnEnter;
			_followingState.onFixedUpdate += UpdateTargetPosHight;
			#endregion
			#region TransitionState
			_transitionState = new CameraState();
			_transitionState.onUpdate += TransitionUpdate;
			_transitionState.onFixedUpdate += UpdateTargetPosHight;
			#endregion
			#region throwCameraState
			_throwCameraState = new CameraState();
			_throwCameraState.onUpdate += ThrowCameraUpdate;
			_throwCameraState.onEnter += ThrowCameraEnter;
			_throwCameraState.onFixedUpdate += UpdateTargetPosHight;
			Girl.instance.onThrowCubyStart += OnGirlThrowCubyStart;
			Girl.instance.onThrowCubyEnd += OnGirlThrowCubyEnd;
			#endregion
			#region TransportCameraState
			_transportCameraState = new CameraState();
			_transportCameraState.onEnter += OnTransportCameraEnter;
			_transportCameraState.onUpdate += OnTransportCameraUpdate;
			Girl.instance.onTransportStart += OnGirlTransportStart;
			Girl.instance.onTransportEnd += OnGirlTransportEnd;
			Girl.instance.onTransport += OnGirlTransport;
			#endregion
			#region GirlDeadCamera
			_deadCameraState = new SerializableState();
			_deadCameraState.onEnter += OnDeadCameraStateEnter;
			_deadCameraState.onExit += OnDeadCameraStateExit;
			_deadCameraState.onUpdate += OnDeadStateUpdate;

			Girl.instance.onDead += () => { currentState = _deadCameraState; };
			#endregion
			#region Sideway
			Girl.instance.onEnterSideway += OnEnterSideway;
			Girl.instance.onExitSideway += OnExitSideway;
			_sidewayCameraState = new SerializableState();
			_sidewayCameraState.onEnter += OnSidwayStateEnter;
			_sidewayCameraState.onExit += OnSidewayStateExit;
			_sidewayCameraState.onUpdate += OnSidewayStateUpdate;
			#endregion
		}
		#region FollowingState
		private void FollowingOnEnter()
		{
			_currentConfig = _normalCameraConfig;
		}

		/// <summary>
		/// Rotation comes first so the barrier checks use this frame's direction. The zoom check
		/// comes last because it may replace the state.
		/// </summary>
		private void FollowingUpdate(float deltaTime)
		{
			UpdateRotation(deltaTime);
			UpdateDistance(deltaTime);
			UpdateTargetPos(deltaTime);
			UpdatePosition(deltaTime);
			UpdateToZoomIn(deltaTime);
		}
		#endregion
		#region TransitionCamera
		//If you don't want to changeg pitch and yaw value which you transfer to simply ues this.
		private void TransferTo(SerializableState targetState, CameraConfig targetConfig, float spendTime)
		{
			TransferTo(targetState, targetConfig, _pitch, _yaw, spendTime, null);
		}

		private void TransferTo(SerializableState targetState, CameraConfig targetConfig, float spendTime, Action<float> additionUpdate)
		{
			TransferTo(targetState, targetConfig, _pitch, _yaw, spendTime, additionUpdate);
		}
		private void TransferTo(SerializableState targetState, CameraConfig targetConfig, float targetPitch, float targetYaw, float spendTime)
		{
			TransferTo(targetState, targetConfig, targetPitch, targetYaw, spendTime, null);
		}
		/// <summary>
		/// A non-positive time snaps the angles and switches at once. Otherwise a copy of the
		/// target config becomes current, so its angle limits clamp during the blend, and the
		/// transition state takes over. Callers set _isTransitionUseDistanceSmooth after calling;
		/// those that skip it keep the previous value.
		/// </summary>
		private void TransferTo(SerializableState targetState, CameraConfig targetConfig, float targetPitch, float targetYaw, float spendTime, Action<float> additionUpdate)
		{
			if (spendTime <= 0)
			{
				_yaw = targetYaw;
				_pitch = targetPitch;
				UpdateToCameraVector();
				currentState = targetState;
				return;
			}
			_transitionTargetState = targetState;
			_transitionTargetConfig = targetConfig;
			_transitionStartConfig.Copy(this._currentConfig);
			_transitionConfig.Copy(_transitionTargetConfig);
			_currentConfig = _transitionConfig;
			_transitionStartPitch = _pitch;
			_transitionStartYaw = _yaw;
			_transitionTargetPitch = targetPitch;
			_transitionTargetYaw = targetYaw;
			_transitionSpendTime = spendTime;
			_transitionDuringTime = 0;
			_isTransitionUseHeadPosLerp = true;
			_transitionAdditionUpdate = additionUpdate;
			currentState = _transitionState;
		}

		/// <summary>
		/// Eases elapsed/spend time and blends pitch and yaw by the shortest angle, so yaw goes
		/// from 350 to 10 through 0. The extra update may call TransferTo and restart the blend.
		/// The final switch runs the target state's enter handler, which replaces _currentConfig.
		/// </summary>
		private void TransitionUpdate(float deltaTime)
		{
			_transitionDuringTime += deltaTime;
			var smoothFactor = Interpolator.AccelerateDecelerate(Mathf.Clamp01(_transitionDuringTime / _transitionSpendTime));
			_pitch = Mathf.LerpAngle(_transitionStartPitch, _transitionTargetPitch, smoothFactor);
			_yaw = Mathf.LerpAngle(_transitionStartYaw, _transitionTargetYaw, smoothFactor);
			UpdateToCameraVector();
			if (_isTransitionUseHeadPosLerp)
			{
				_transitionConfig.crouchHeadOffset = Mathf.Lerp(_transitionStartConfig.crouchHeadOffset, _transitionTargetConfig.crouchHeadOffset, smoothFactor);
				_transitionConfig.standHeadOffset = Mathf.Lerp(_transitionStartConfig.standHeadOffset, _transitionTargetConfig.standHeadOffset, smoothFactor);
			}
			if (_isTransitionUseDistanceSmooth)
			{
				_transitionConfig.expectedDistance = Mathf.Lerp(_transitionStartConfig.expectedDistance, _transitionTargetConfig.expectedDistance, smoothFactor);
			}
			UpdateDistance(deltaTime);
			UpdateTargetPos(deltaTime);
			UpdatePosition(deltaTime);
			if (_transitionAdditionUpdate != null)
				_transitionAdditionUpdate(deltaTime);
			if (_transitionDuringTime >= _transitionSpendTime)
				currentState = _transitionTargetState;
		}
		#endregion
		#region ThrowCamera
		/// <summary>
		/// Chained with UpdateToZoomOut as each transition's extra update, so a press or release
		/// during the 0.2-second blend reverses it.
		/// </summary>
		private void UpdateToZoomIn(float deltaTime)
		{
			if (InputController.throwing)
			{
				TransferTo(_throwCameraState, _throwCameraConfig, 0.2f, UpdateToZoomOut);
				_isTransitionUseDistanceSmooth = true;
			}
		}
		private void UpdateToZoomOut(float deltaTime)
		{
			if (!InputController.throwing)
			{
				TransferTo(_followingState, _normalCameraConfig, 0.2f, UpdateToZoomIn);
				_isTransitionUseDistanceSmooth = true;
			}
		}
		private void ThrowCameraUpdate(float deltaTime)
		{
			UpdateRotation(deltaTime);
			UpdateDistance(deltaTime);
			UpdateTargetPos(deltaTime);
			UpdatePosition(deltaTime);
			UpdateToZoomOut(deltaTime);
		}
		private void ThrowCameraEnter()
		{
			_currentConfig = _throwCameraConfig;
		}

		/// <summary>
		/// Auto-follow is suspended while the character throws and restored afterwards.
		/// </summary>
		private void OnGirlThrowCubyStart()
		{
			_lastFollowState = _isFollowed;
			_isFollowed = false;
		}


		private void OnGirlThrowCubyEnd()
		{
			_isFollowed = _lastFollowState;
		}
		#endregion
		#region TransportCamera
		/// <summary>
		/// Starting from zero spring speed keeps the earlier distance velocity from carrying into
		/// the transport pull.
		/// </summary>
		private void OnTransportCameraEnter()
		{
			_currentConfig = _transportCameraConfig;
			_speedForCurrentDistance = 0;
		}

		/// <summary>
		/// Blend time scales with how far the camera must turn: 0° gives the minimum and 180° the
		/// maximum. With 0.2 and 0.5, 90° gives 0.35 seconds. The pitch is passed negated because
		/// UpdateToCameraVector applies Euler(-pitch).
		/// </summary>
		private void OnGirlTransportStart(Vector3 position, Quaternion rotation)
		{
			Quaternion currentRotation = _camera.transform.rotation;
			Quaternion targetRotation = Quaternion.Euler(_transportPitch
				, rotation.eulerAngles.y, 0);
			float spendTime = Mathf.Lerp(_transitionMinTime, _transitionMaxTime, Quaternion.Angle(currentRotation, targetRotation) / 180);
			TransferTo(_transportCameraState, _transportCameraConfig, -_transportPitch
				, rotation.eulerAngles.y, spendTime);
			_isTransitionUseDistanceSmooth = false;
		}

		private void OnGirlTransportEnd()
		{
			TransferTo(_followingState, _normalCameraConfig, 0.5f);
		}

		/// <summary>
		/// No input and no barrier checks here. The camera springs out when closer than expected
		/// and eases in when farther. The stored height is rewritten so the smoothing resumes from
		/// the head point after the state ends.
		/// </summary>
		private void OnTransportCameraUpdate(float deltaTime)
		{
			if (_currentDistance < _currentConfig.expectedDistance)
				_currentDistance = UpdateDistanceBySpring(_currentDistance, _currentConfig.expectedDistance, _stiffness, _damping, ref _speedForCurrentDistance, deltaTime);
			else
			{
				_currentDistance = UpdateDistanceBySpeed(_currentConfig.expectedDistance, deltaTime);
				_speedForCurrentDistance = 0;
			}
			_currentTargetPosWithHeadOffset = GetTargetPoint() + Vector3.up * _currentConfig.standHeadOffset;
			_targetPointWHight = GetTargetPoint().y + _currentConfig.standHeadOffset;
			UpdatePosition(deltaTime);
		}

		/// <summary>
		/// Points the yaw along the character's facing so the camera sits behind it.
		/// </summary>
		private void OnGirlTransport()
		{
			_yaw = Girl.instance.transform.rotation.eulerAngles.y;
			UpdateToCameraVector();
		}
		#endregion
		#region Girl Dead StateCamera
		private Vector3 _deadTargetPoint = Vector3.zero;
		[Header("GirlDeadCamera")]
		[SerializeField]
		private Vector2 _deadConeRadius = new Vector2(0.1f, 0.5f);
		[SerializeField]
		private int _deadConeSegments = 8;
		[SerializeField]
		private float _deadMinPitch = -70;
		[SerializeField]
		private float _deadMaxPitch = -40;
		private Vector3 _deadTargetPoint2 = Vector3.zero;

		[SerializeField]
		private float _deadHeadPosOffset = 0.3f;
		[SerializeField]
		private float _deadTranitionSpendTime = 1;

		[SerializeField]
		private float _fovDecreaseSpeed = 5;

		private Vector3 _randomTargetPoint;
		private Vector3 _randomTargetSpeed;
		private Vector3 _deadTargetSpeed;

		/// <summary>
		/// Seeds both spring chains at the current look point, zeroes their speeds, saves the
		/// follow flag and switches to the narrower dead cone. The current config becomes a
		/// normal-config copy whose pitch limits are blended by OnDeadStateUpdate.
		/// </summary>
		private void OnDeadCameraStateEnter()
		{
			_startPlayingTweener.enabled = false;
			_randomTargetSpeed = Vector3.zero;
			_deadTargetSpeed = Vector3.zero;
			_randomTargetPoint = _girl.ragdollHeadPosition;
			_deadTargetPoint = _currentTargetPosWithHeadOffset;
			_deadTargetPoint2 = _currentTargetPosWithHeadOffset;
			_currentTargetPos = _girl.ragdollHeadPosition;
			_transitionStartConfig.Copy(_currentConfig);
			_transitionConfig.Copy(_normalCameraConfig);
			_currentConfig = _transitionConfig;
			_transitionDuringTime = 0;
			_deadLastFollowState = _isFollowed;
			_currentConeRadius = _deadConeRadius;
			_currentConeSegments = _deadConeSegments;
		}

		private void OnDeadCameraStateExit()
		{
			_isFollowed = _deadLastFollowState;
			_currentConeRadius = _coneRadius;
			_currentConeSegments = _coneSegments;
		}

		/// <summary>
		/// After a random interval in [0, _maxDeltaTime], picks a new wander point within
		/// _maxOffsetRadius of the ragdoll head, flattened onto the plane perpendicular to gravity.
		/// </summary>
		private void UpdateRandomTarget()
		{
			if (Time.time - _lastRandomTime > _randomDeltaTime)
			{
				_randomDeltaTime = UnityEngine.Random.Range(0, _maxDeltaTime);

				_randomTargetPoint = Vector3.ProjectOnPlane(UnityEngine.Random.insideUnitSphere, Gravity.globalUpAxis.ToVector()) * _maxOffsetRadius
				+ _girl.ragdollHeadPosition;

				_lastRandomTime = Time.time;
			}
		}

		/// <summary>
		/// Two chained springs smooth the look point: wander point, then _deadTargetPoint, then the
		/// look point. _currentTargetPos follows the ragdoll head so barrier casts start there. The
		/// field of view narrows by _fovDecreaseSpeed degrees per second.
		/// </summary>
		private void OnDeadStateUpdate(float deltaTime)
		{
			_transitionDuringTime += deltaTime;
			float smoothFactor = Interpolator.Decelerate(Mathf.Clamp01(_transitionDuringTime / _deadTranitionSpendTime));
			_transitionConfig.maxPitchAngle = Mathf.Lerp(_transitionStartConfig.maxPitchAngle, _deadMaxPitch, smoothFactor);
			_transitionConfig.minPitchAngle = Mathf.Lerp(_transitionStartConfig.minPitchAngle, _deadMinPitch, smoothFactor);
			UpdateRotation(deltaTime);
			UpdateRandomTarget();

			_isFollowed = false;
			_deadTargetPoint = SpringLerp(_deadTargetPoint, _randomTargetPoint, _stiffnessFirst, _dampingFirst, ref _randomTargetSpeed, deltaTime);
			float overHead = _distanceForRaise;
			float upHight = _currentDistance;
			float t;
			// When the camera is nearer than _distanceForRaise, the point is lifted by
			// _deadHeadPosOffset * (1 - t) and its height is set without the spring. With raise 2,
			// distance 1 and offset 0.3, the lift is 0.15.
			if (overHead > 0 && _currentDistance < overHead)
				t = Mathf.Clamp01(upHight / overHead);
			else
				t = 1f;
			_deadTargetPoint2 = _deadTargetPoint + _deadHeadPosOffset * (1 - t) * Vector3.up;

			_currentTargetPosWithHeadOffset = SpringLerp(_currentTargetPosWithHeadOffset, _deadTargetPoint2, _stiffnessSecond, _dampingSecond, ref _deadTargetSpeed, deltaTime);
			if (t < 1)
				_currentTargetPosWithHeadOffset.y = _deadTargetPoint2.y;
			_currentTargetPos = _girl.ragdollHeadPosition;
			_camera.fieldOfView -= _fovDecreaseSpeed * deltaTime;
			UpdateDistance(deltaTime);
			UpdatePosition(deltaTime);
		}
		#endregion
		#region Sideway Camera
		[Header("Sideways")]
		[SerializeField]
		private CameraConfig _sidewayCameraConfig;

		/// <summary>
		/// Locks yaw to the entry direction by setting both limits to it. An exact 0 is nudged
		/// because equal zero limits mean unclamped in UpdateRotation and SetCameraPosition.
		/// </summary>
		private void OnEnterSideway(Vector3 enterDirectin, bool isBothWall)
		{
			float newYaw = Mathf.Atan2(enterDirectin.x, enterDirectin.z) * Mathf.Rad2Deg;
			if (newYaw == 0)
				newYaw = 0.000001f;
			_sidewayCameraConfig.minYawAngle = _sidewayCameraConfig.maxYawAngle = newYaw;
			float newPitch = Mathf.Clamp(_pitch, _sidewayCameraConfig.minPitchAngle, _sidewayCameraConfig.maxPitchAngle);
			TransferTo(_sidewayCameraState, _sidewayCameraConfig, newPitch, newYaw, 0.3f);
			_isTransitionUseDistanceSmooth = true;
		}

		private void OnExitSideway()
		{
			TransferTo(_followingState, _normalCameraConfig, 0.2f);
		}

		private void OnSidwayStateEnter()
		{
			_currentConfig = _sidewayCameraConfig;
		}

		/// <summary>
		/// Springs straight to the sideway distance with no barrier checks or distance clamp;
		/// rotation still clamps to the locked yaw.
		/// </summary>
		private void OnSidewayStateUpdate(float deltaTime)
		{
			UpdateRotation(deltaTime);
			_currentDistance = SpringLerp(_currentDistance, _sidewayCameraConfig.expectedDistance, _stiffness, _damping, ref _speedForCurrentDistance, deltaTime);
			UpdateTargetPos(deltaTime);
			UpdatePosition(deltaTime);
		}

		private void OnSidewayStateExit()
		{
		}
		#endregion
		#endregion
		#region Utility
		private Ray[] _rays;
		private Camera _camera;
		private Action _rotateEndCallBack;
		private const int _maxHitsCount = 64;
		private RaycastHit[] _hits = new RaycastHit[_maxHitsCount];

		CameraState _followingState;
		CameraState _transitionState;
		CameraState _throwCameraState;
		CameraState _transportCameraState;
		SerializableState _deadCameraState;
		SerializableState _transitionTargetState;
		SerializableState _sidewayCameraState;

		private Action<float> _transitionAdditionUpdate;

		/// <summary>
		/// Semi-implicit Euler: speed is updated first, then used to move. From 0 toward 1 with
		/// stiffness 255, damping 30, speed 0 and dt 0.02, speed becomes 5.1 and the result is
		/// 0.102.
		/// </summary>
		private Vector3 SpringLerp(Vector3 start, Vector3 target, float stiffness, float damping, ref Vector3 speed, float deltaTime)
		{
			Vector3 acceleration = (target - start) * stiffness - speed * damping;
			speed += acceleration * deltaTime;
			return start + speed * deltaTime;
		}

		private float SpringLerp(float start, float target, float stiffness, float damping, ref float speed, float deltaTime)
		{
			float acceleration = (target - start) * stiffness - speed * damping;
			speed += acceleration * deltaTime;
			return start + speed * deltaTime;
		}

		/// <summary>
		/// Same spring, with force divided by _mass and the result clamped to [0.1,
		/// expectedDistance]. Speed is then recomputed from the clamped step so it does not keep
		/// pushing against the limit.
		/// </summary>
		private float UpdateDistanceBySpring(float startDistance, float targetDistance, float stiffness, float damping, ref float speed, float deltaTime)
		{
			if (deltaTime == 0)
				return startDistance;
			float currentDistance = startDistance;
			float delta = targetDistance - currentDistance;
			float f1 = stiffness * delta;
			float f2 = damping * speed;
			float f3 = f1 - f2;
			float acceleration = f3 / _mass;
			speed += acceleration * deltaTime;
			startDistance = currentDistance + speed * deltaTime;
			startDistance = Mathf.Clamp(startDistance, 0.1f, _currentConfig.expectedDistance);
			speed = (startDistance - currentDistance) / deltaTime;
			return startDistance;
		}

		/// <summary>
		/// Moves at max(_minSpeed, _distanceToSpeed * current) units per second without
		/// overshooting. At distance 3 with factor 5, that is 15 per second, or 0.3 in a
		/// 0.02-second frame.
		/// </summary>
		private float UpdateDistanceBySpeed(float targetDistance, float deltaTime)
		{
			float speed = Mathf.Max(_minSpeed, _distanceToSpeed * _currentDistance);
			return Mathf.MoveTowards(_currentDistance, targetDistance, speed * deltaTime);
		}

		private static int Compare(RaycastHit a, RaycastHit b)
		{
			return a.distance.CompareTo(b.distance);
		}

		/// <summary>
		/// In-place exchange sort over the first length entries, ascending by the comparison,
		/// without allocating.
		/// </summary>
		private void SortRaycastHit(RaycastHit[] _hits, int length, Comparison<RaycastHit> comparision)
		{
			for (int i = 0; i < length; i++)
				for (int j = i + 1; j < length; j++)
					if (comparision(_hits[i], _hits[j]) > 0)
					{
						RaycastHit temp = _hits[i];
						_hits[i] = _hits[j];
						_hits[j] = temp;
					}
		}

		private Vector3 VectorXZ(Vector3 v)
		{
			v.y = 0;
			return v.normalized;
		}
		#endregion

	}
}
