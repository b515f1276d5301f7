/*
 * Makes a cube something the player can pick up, hold and throw. CalculateInteractiveFactor scores
 * whether and how well the cube can be taken, the hold callbacks switch it between kinematic
 * carried mode and physics, and ThrowOut either hands it straight to physics or starts a scripted
 * flight. During that flight FixedUpdate moves the kinematic cube along a computed arc while a
 * pooled proxy follows the same path to detect collisions. A proxy hit or the end of checkSpanTime
 * returns the cube to physics with the arc's velocity at that moment.
 */
using UnityEngine;
using CydaLin;

namespace Z
{
	public class InteractiveCuby : InteractiveObject, ICanBeHoldObject
	{
		/// <summary>
		/// Shared buffer for the release-point overlap test; it can report up to ten colliders.
		/// </summary>
		static Collider[] checkColliders = new Collider[10];

		CubyThrowedMovePorxy _movePorxy;

		Cuby _cuby;
		Rigidbody _rigidbody;
		Health health;
		IHolder _holder;

		bool _isInMovementControlled;
		float _inMovementControlledTime;

		Vector3 _throwedVelocity;
		Vector3 _throwedPosition;
		/// <summary>
		/// Constant gravity used for the arc, set once per throw.
		/// </summary>
		Vector3 gravityAcceleratedVelocity;
		Quaternion _throwStartRotation;
		/// <summary>
		/// Index of the last proxy update, set to -1 at each throw so the first FixedUpdate of the
		/// flight updates at time 0.
		/// </summary>
		int _checkCount;
		/// <summary>
		/// Scene the cube belongs to at Awake; HoldEnd moves the cube back into it.
		/// </summary>
		UnityEngine.SceneManagement.Scene _scene;

		protected override void Awake()
		{
			base.Awake();
			_cuby = GetComponent<Cuby>();
			_type = InteractiveObjectType.Cuby;
			health = GetComponent<Health>();
			_scene = gameObject.scene;
			_rigidbody = GetComponent<Rigidbody>();
		}

		void FixedUpdate()
		{
			if (_isInMovementControlled)
			{
				if (_inMovementControlledTime > CommonSettings.instance.throwing.checkSpanTime)
				{
					EndMovementControlled();
				}
				else
				{
					if (!CheckCanMoveNextPosition())
					{
						EndMovementControlled();
					}
					else
					{
						_rigidbody.MovePosition(ThrowObjectPathUtility.CalculateTragetPosition(_throwedPosition, _throwedVelocity, gravityAcceleratedVelocity, _inMovementControlledTime));
					}
				}
				// Time advances after the position is set, so the first controlled step puts the
				// cube at the start of the arc.
				_inMovementControlledTime += Time.fixedDeltaTime;
			}
		}

		public override float CalculateInteractiveFactor(Transform player, MovePose pose, bool isHolding)
		{
			Vector3 up = AxisUtility.ToVector(Gravity.globalUpAxis);
			//判断是否位于和自身相合的运动平台上
			var relativeVelocity = _rigidbody.velocity - Girl.instance.velocity;
			var selfVelocityInPlane = Vector3.ProjectOnPlane(relativeVelocity, up);
			var selfVelocityInVertical = Vector3.Project(relativeVelocity, up);
			// Horizontal and vertical parts of the velocity relative to the player are checked
			// separately against squared limits, and a held, kinematic or too-fast cube scores 0.
			if (
				isHolding ||
				_rigidbody.isKinematic ||
				selfVelocityInPlane.sqrMagnitude > InteractiveSettings.instance.cuby.maxSqrMagnitudeOfRelativeHorzontalVelocity ||
				selfVelocityInVertical.sqrMagnitude > InteractiveSettings.instance.cuby.maxSqrMagnitudeOfRelativeVerticalVelocity
			)
			{
				return 0;
			}

			InteractiveSettings settings = InteractiveSettings.instance;

			Vector3 offset = this.transform.position - player.position;
			Vector3 offsetInPlane = Vector3.ProjectOnPlane(offset, up);
			float distanceInPlane = offsetInPlane.magnitude;
			// The angle is scaled by nearness: with interactiveRadius 2 and a cube 1 unit away, a
			// 60 degree angle counts as 30, so a cube right beside the player passes the angle
			// test almost whichever way the player faces.
			float angleInPlane = Vector3.Angle(player.forward, offsetInPlane) * Mathf.Clamp01(distanceInPlane / settings.cuby.interactiveRadius);

			Vector3 offsetInVertical = Vector3.Project(offset, up);
			// Signed height of the cube along gravity's up relative to the player; negative when
			// the cube is below.
			float distanceInVertical = offsetInVertical.magnitude * Mathf.Sign(Vector3.Dot(offsetInVertical, up));

			if (angleInPlane <= settings.cuby.maxAngle)
			{
				// Cubes less than 1 unit above the player use maxDistanceInPlane and higher ones
				// maxDistanceForPlatform, and the height must lie between minHeight and maxHeight.
				if ((distanceInVertical < 1 ? distanceInPlane < settings.cuby.maxDistanceInPlane : distanceInPlane < settings.cuby.maxDistanceForPlatform) && distanceInVertical >= settings.cuby.minHeight && distanceInVertical <= settings.cuby.maxHeight)
				{
					if (pose == MovePose.Crouch && distanceInVertical > 1 && distanceInPlane > settings.cuby.crouchMaxDistanceInPlane)
					{
						return 0;
					}

					if (CheckBairrier(player))
					{
						return 0;
					}

					// Weighted sum of the angle, the planar distance and the gap between the
					// cube's height and a point playerStartHight along the player's up; every
					// rejected case returns 0 instead.
					return angleInPlane * settings.cuby.angleInPlaneFactor + distanceInPlane * settings.cuby.distanceInPlaneFactor + (player.up * settings.playerStartHight - (offset - offsetInPlane)).magnitude * settings.cuby.distanceInVerticalFactor;
				}
			}

			return 0;
		}

		public override float GetSafeDistance()
		{
			return 0;
		}

		#region ICanBeHoldObject
		Transform ICanBeHoldObject.GetTransform()
		{
			return transform;
		}

		Rigidbody ICanBeHoldObject.GetRigidbody()
		{
			return _rigidbody;
		}

		void ICanBeHoldObject.HoldStart(IHolder holder)
		{
			// A carried cube is kinematic and has no collider. A death while it is held makes the
			// holder drop it, and that handler stays subscribed only for the length of the hold.
			_rigidbody.isKinematic = true;
			_cuby.holdingMode = true;
			_holder = holder;

			if (health)
			{
				health.onDead += OnCubyDead;
			}
		}

		void ICanBeHoldObject.HoldEnd()
		{
			//如果在受力控制中，就不解除静态模式，结束运动后再解除
			if (!_isInMovementControlled)
			{
				_rigidbody.isKinematic = false;
				_cuby.holdingMode = false;
			}
			_holder = null;

			if (health)
			{
				health.onDead -= OnCubyDead;
			}

			// The scene move happens whether or not a scripted flight is still running.
			UnityEngine.SceneManagement.SceneManager.MoveGameObjectToScene(gameObject, _scene);
		}

		void ICanBeHoldObject.StartMoveByPhysics()
		{
			_cuby.holdingMode = false;
			_rigidbody.isKinematic = false;
		}

		void ICanBeHoldObject.ThrowOut(Vector3 velocity, Vector3 outPosition, Quaternion rotation)
		{
			var settings = CommonSettings.instance.throwing;
			// Tests a box with objRadius half-extents at the release point. If anything besides
			// the cube itself overlaps, the scripted flight is skipped and the cube just gets the
			// throw velocity, so it is not moved onto an occupied release point.
			int count = Physics.OverlapBoxNonAlloc(outPosition, Vector3.one * settings.objRadius, checkColliders, rotation, settings.checkLayers);
			if (count > 0)
			{
				if (count == 1 && checkColliders[0].gameObject == gameObject)
				{

				}
				else
				{
					_rigidbody.velocity = velocity;
					return;
				}
			}

			// The proxy is subscribed here and unsubscribed in EndMovementControlled, which also
			// returns it to the pool.
			_movePorxy = Pools.throwCubyProxy.TakeOut().GetComponent<CubyThrowedMovePorxy>();
			_movePorxy.onCollisionEnter += OnPorxyCollisionEnter;

			// Cube and proxy both start at outPosition with the throw rotation, and the cube stays
			// kinematic and collider-less until the flight ends.
			_checkCount = -1;
			_isInMovementControlled = true;
			_rigidbody.isKinematic = true;
			_cuby.holdingMode = true;
			_movePorxy.PrepareToMove();
			_inMovementControlledTime = 0;
			_throwedVelocity = velocity;
			_rigidbody.MovePosition(outPosition);
			_rigidbody.MoveRotation(rotation);
			_movePorxy.SetPosition(outPosition);
			_movePorxy.SetRotation(rotation);
			_throwedPosition = outPosition;
			// Gravity for the arc is 10 units per second squared toward the current global down.
			gravityAcceleratedVelocity = -AxisUtility.ToVector(Gravity.globalUpAxis) * Gravity.globalGravityValue;
		}
		#endregion

		public override void InteractStart(IInteracter target)
		{
			target.PlayInteractAnimation(InteractAnimationType.TakeUp);
			target.UseDefaultAdjustInfo(InteractiveSettings.instance.cuby.interactMinDistance, InteractiveSettings.instance.cuby.interactMaxDistance);
			// Keeps only the vertical part of the cube's velocity, so it stops sliding sideways
			// while it is taken up.
			_rigidbody.velocity = Vector3.Project(_rigidbody.velocity, AxisUtility.ToVector(Gravity.globalUpAxis));
		}

		public override void InteractEnd()
		{

		}

		public override void OnInteractEvent(IInteracter target)
		{
			target.TryStartHold(this);
		}

		void OnCubyDead(Health h)
		{
			if (_holder != null)
			{
				_holder.ForceStopHold();
			}
		}

		void EndMovementControlled()
		{
			if (_movePorxy)
			{
				_movePorxy.EndMove();
				GameObjectPool.Recycle(_movePorxy.gameObject);

				_movePorxy.onCollisionEnter -= OnPorxyCollisionEnter;
			}
			_isInMovementControlled = false;
			_rigidbody.isKinematic = false;
			_cuby.holdingMode = false;
			// Continues the arc under physics: the velocity is the arc's velocity at the elapsed
			// flight time, so leaving the scripted path causes no jump in speed.
			_rigidbody.velocity = ThrowObjectPathUtility.CalculateTargetVelocity(_throwedVelocity, gravityAcceleratedVelocity, _inMovementControlledTime);
		}

		bool CheckCanMoveNextPosition()
		{
			var settings = CommonSettings.instance.throwing;
			// Updates the proxy once per checkDeltaTime: with a step of 0.1 the updates fall at 0,
			// 0.1, 0.2 and so on. Each one places the proxy on the arc and gives it the velocity
			// toward the next sample, so its collisions follow the cube's path.
			if ((_inMovementControlledTime - _checkCount * settings.checkDeltaTime) >= settings.checkDeltaTime)
			{
				_checkCount++;
				Vector3 position = ThrowObjectPathUtility.CalculateTragetPosition(_throwedPosition, _throwedVelocity, gravityAcceleratedVelocity, _checkCount * settings.checkDeltaTime);
				Vector3 nextPosition = ThrowObjectPathUtility.CalculateTragetPosition(_throwedPosition, _throwedVelocity, gravityAcceleratedVelocity, ((_checkCount + 1) * settings.checkDeltaTime));

				_movePorxy.SetPosition(position);
				if (settings.checkDeltaTime > 0)
				{
					// The check keeps a zero checkDeltaTime from causing a division by zero.
					_movePorxy.SetVolicity((nextPosition - position) / settings.checkDeltaTime);
				}
			}

			return true;
		}

		void OnPorxyCollisionEnter(Collision collision)
		{
			// Snaps the cube to where the proxy hit before handing it back to physics.
			_rigidbody.MovePosition(_movePorxy.GetPosition());

			if (collision.gameObject.layer != Layers.BiontSmoothCollider)
			{
				CydaLin.Audition.SoundSource.MakeASound(transform.position, 1, CommonSettings.instance.audition.collisionVolumeCurve.Evaluate(collision.relativeVelocity.magnitude), 0, 1);
			}

			EndMovementControlled();
		}
	}
}
