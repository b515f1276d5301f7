/*
 * Runs a player character as a state machine whose states are nested classes sharing the one
 * GirlCharacter instance through _girl. Each frame OnUpdate refreshes the ground,
 * blocked-direction, danger and body-offset checks, turns stick input into a camera-relative
 * inputVector, then hands control to the current state. States move the body through
 * rigidbodyController (mostly from animation root motion), drive animatorController, and pick
 * their successor through TryTransferTo, which resolves holding or plain variants with GetState.
 * Holding, setting down and throwing the carried object go through TryStartHold, EndHold and the
 * throw-path check, while animation events raised by animatorController end most states.
 */
using UnityEngine;
using System.Collections;
using CydaLin;

namespace Z {
	/// <summary>
	/// Owns one instance of every state, built in InitGirlStates during Awake; GetState returns the
	/// holding variant of idle, move, climb, climb-down and turn whenever isHolding is true, so a
	/// state asking for Idle lands in the right one without checking itself.
	/// </summary>
	public class GirlCharacter : CharacterStateMachine,IInteracter, IHolder {
		#region child state
		/// <summary>
		/// Standing still: plays random idle animations only while crouched and out of danger, and
		/// pins the character with the high-friction material.
		/// </summary>
		public class GirlIdleState : GirlState {
			public GirlIdleState(GirlCharacter girl) :base(girl){}

			/// <summary>
			/// _currentPose and _currentDangerState remember the last seen values so OnUpdate
			/// reacts only when pose or danger actually changes, not every frame.
			/// </summary>
			private MovePose _currentPose;
			private bool _currentDangerState; 

			public override void OnEnter ()
			{
				_girl.rigidbodyController.targetRotation = _character.transform.rotation;
				_currentPose = _girl.pose;
				_currentDangerState = _girl.isInDnager;
				if (CheckCanPlayRandomIdle ()) {
					_girl.animatorController.StartRandomIdle ();
				}
				// Maximum friction keeps the character from sliding on slopes while idle; OnExit
				// swaps back to zero friction, which the moving states expect.
				_girl.colliderController.physicMatrerial = _girl.config.maxFriction;
			}

			public override void OnExit ()
			{
				_girl.animatorController.EndRandomIdle ();
				_girl.colliderController.physicMatrerial = _girl.config.zeroFriction;
			}

			public override void OnUpdate (float deltaTime)
			{	
				// Feeds zero when the input direction is blocked, so the animator does not play
				// walking into a wall.
				_girl.UpdateMoveVector (_girl.isCanMoveInputDirection ? _girl.inputVector : Vector3.zero, false);
				if (_currentPose != _girl.pose) {
					if (_girl.pose == MovePose.Normal) {
						_girl.animatorController.EndRandomIdle ();
					} else {
						if (CheckCanPlayRandomIdle ()) {
							_girl.animatorController.StartRandomIdle ();
						}
					}
					_currentPose = _girl.pose;
				}
                
                if (_currentDangerState != _girl.isInDnager) {
                    if (_girl.isInDnager) {
                        _girl.animatorController.EndRandomIdle();
                    } else {
                        if (CheckCanPlayRandomIdle()) {
                            _girl.animatorController.StartRandomIdle();
                        }
                    }
                    _currentDangerState = _girl.isInDnager;
                }
			}

			public override void OnUpdatePosition (Vector3 deltaPosition, float deltaTime)
			{
				if (deltaTime <= 0) {
					return;
				}
				// Grounded by the sphere cast but the centre ray finds nothing means she is
				// hanging over a ledge; the push goes from the ground contact toward the feet, in
				// the horizontal plane, i.e. off the edge, and friction is dropped so she actually
				// slides. The jump-land animation is exempt.
				if (_girl.grounded && !_girl.centerGround && !_girl.animatorController.isInJumpForwardLandAnim) {

					Vector3 dir = _girl.transform.position - _girl.groundHitInfo.point;
					dir = Vector3.ProjectOnPlane (dir, _girl.rigidbodyController.upVector);
					_girl.rigidbodyController.horzontalVelocity = dir.normalized * _girl.config.edgeThrowSpeed;
					_girl.colliderController.physicMatrerial = _girl.config.zeroFriction;
				} else {
					// Normally the horizontal velocity is the root motion displacement divided by
					// the frame time; the deltaTime <= 0 return above guards this division.
					_girl.rigidbodyController.SetHorzontalVelocity (deltaPosition/deltaTime);
					// Caps upward speed so root motion cannot launch the character upward off
					// small bumps.
					_girl.ClearVerticalUpVelocity ();
				}
			}

			public override void CheckTransferOut (float deltaTime)
			{								
				// Jump priority with a direction held: climb a barrier first, then turn-then-jump,
				// then a forward jump; without a usable direction, turn-then-jump or jump in
				// place.
				if (_girl.inputManager.jump) {
					if (_girl.isHaveMoveInput) {
                        if ( _girl.TryTransferTo(GirlStates.Climb, this)
                            || _girl.TryTransferTo(GirlStates.JumpAfterTurn, this)
							|| _girl.TryTransferTo (GirlStates.JumpForward, this) ) {
							return;
						}
					} 

					if (_girl.TryTransferTo (GirlStates.JumpAfterTurn, this) || _girl.TryTransferTo(GirlStates.JumpOnSpot, this)) {
						return;
					} 
				}

				if (_girl.inputManager.interacting && _girl.TryTransferTo(GirlStates.Interact, this)) {
					return;
				}

				// TurnOnSpot only accepts input more than 1° away from facing, so Move is reached
				// only once the rotation has settled and the way ahead is not blocked.
				if (_girl.isHaveMoveInput) {
					if (_girl.TryTransferTo (GirlStates.TurnOnSpot, this)) {
						return;
					}
					if (_girl.rigidbodyController.IsRotateFinished() && _girl.isCanMoveInputDirection) {
						_girl.TryTransferTo (GirlStates.Move, this);
						return;
					}
				}

				// Fall is tried last so any grounded action above wins on the frame the ground is
				// lost.
				if (_girl.TryTransferTo (GirlStates.Fall, this)) {
					return;
				}
			}

			/// <summary>
			/// Random idles are for the crouched pose only; standing or being in danger suppresses
			/// them.
			/// </summary>
			private bool CheckCanPlayRandomIdle() {
				if (_girl.pose == MovePose.Normal || _girl.isInDnager) {
					return false;
				} else {
					return true;
				}
			}
		}

		/// <summary>
		/// Idle while carrying the object; it accepts entry from any state. Besides the idle exits
		/// it adds set-down (beginInteract) and throw (throwing) exits, which only apply while
		/// holding.
		/// </summary>
		public class GirlIdleHoldingState : GirlState {
			public GirlIdleHoldingState(GirlCharacter girl) : base(girl) {}

			public override bool CheckCanTransferTo (ICharacterState from)
			{
				return true;
			}

			public override void CheckTransferOut (float deltaTime)
			{
				// If the object was lost, TryTransferByMoveInput goes through GetState, which now
				// returns the non-holding idle or move state.
				if (!_girl.isHolding) {
					_girl.TryTransferByMoveInput (this);
				}

				if (_girl.inputManager.jump) {
					if (_girl.isHaveMoveInput && _girl.TryTransferTo (GirlStates.Climb, this)) {
						return;
					}

					if (_girl.TryTransferTo (GirlStates.JumpAfterTurn, this) || _girl.TryTransferTo (GirlStates.JumpOnSpot, this)) {
						return;
					}
				}

				if (_girl.isHaveMoveInput) {
					if (_girl.TryTransferTo (GirlStates.TurnOnSpot, this)) {
						return;
					}
					if (_girl.rigidbodyController.IsRotateFinished () && _girl.isCanMoveInputDirection) {
						_girl.TryTransferTo (GirlStates.Move, this);
						return;
					}
				}

				if (_girl.TryTransferTo (GirlStates.Fall, this)) {
					return;
				}

				if (_girl.inputManager.interacting && _girl.TryTransferTo (GirlStates.Interact, this)) {
					return;
				}

				// Set-down and throw are checked after jump, move, fall and interact, so those
				// inputs take precedence on the same frame.
				if (_girl.inputManager.beginInteract && _girl.TryTransferTo (GirlStates.PutCubyOn, this)) {
					return;
				}

				if (_girl.inputManager.throwing && _girl.TryTransferTo (GirlStates.ThrowCuby, this)) {
					return;
				}

				if (_girl.TryTransferTo (GirlStates.Fall, this)) {
					return;
				}
			}

			public override void OnEnter ()
			{
				_girl.rigidbodyController.targetRotation = _character.transform.rotation;
				_girl.colliderController.physicMatrerial = _girl.config.maxFriction;
			}

			public override void OnExit ()
			{
				_girl.animatorController.EndRandomIdle ();
				_girl.colliderController.physicMatrerial = _girl.config.zeroFriction;
			}

			public override void OnUpdate (float deltaTime)
			{
				_girl.UpdateMoveVector (_girl.isCanMoveInputDirection ? _girl.inputVector : Vector3.zero, false);
			}

			public override void OnUpdatePosition (Vector3 deltaPosition, float deltaTime)
			{
				if (deltaTime > 0f) {
					_girl.rigidbodyController.SetHorzontalVelocity (deltaPosition / deltaTime);
				}

				// Same ledge push as the idle state, but here it overrides the root motion
				// velocity already set just above.
				if (_girl.grounded && !_girl.centerGround && !_girl.animatorController.isInJumpForwardLandAnim) {
					Vector3 dir = _girl.transform.position - _girl.groundHitInfo.point;
					dir = Vector3.ProjectOnPlane (dir, _girl.rigidbodyController.upVector);
					_girl.rigidbodyController.horzontalVelocity = dir.normalized * _girl.config.edgeThrowSpeed;
					_girl.colliderController.physicMatrerial = _girl.config.zeroFriction;
				}

				_girl.ClearVerticalUpVelocity ();
			}
		}

		public class GirlMoveState : GirlState {
			public GirlMoveState(GirlCharacter girl) : base(girl) {}

			/// <summary>
			/// Speed factor from the last UpdateMoveVector call; OnUpdatePosition uses it to drive
			/// velocity directly while the move animation plays.
			/// </summary>
			protected float _moveSpeed;

			public override void OnEnter ()
			{
				_girl.colliderController.physicMatrerial = _girl.config.zeroFriction;
			}

			public override void OnExit ()
			{
			}

			public override void OnUpdate (float deltaTime)
			{
				// The returned curve value is in the animator's speed units and becomes the target
				// speed for the code-driven velocity below.
				_moveSpeed = _girl.UpdateMoveVector (_girl.isCanMoveInputDirection ? _girl.inputVector : Vector3.zero, false);
				if (_girl.inputVector != Vector3.zero) {
					// Rotation target follows raw input, so the rigidbody controller turns toward
					// it at its own rate.
					_girl.rigidbodyController.targetRotation = Quaternion.LookRotation(_girl.inputVector, Vector3.up);
				}
			}

			public override void OnUpdatePosition (Vector3 deltaPosition, float deltaTime)
			{
				// While the move animation (or a turn blending into it) is playing, velocity is
				// driven by code toward forward * speed with acceleration; otherwise root motion
				// supplies it.
				if (_girl.animatorController.isInMoving || (_girl.animatorController.isBaseLayerInTransition && _girl.animatorController.isInTurning)) {
					_girl.rigidbodyController.SetHorzontalVelocityWithAcce( _girl.transform.forward * _moveSpeed);
				} else {
					if (deltaTime > 0) {
						_girl.rigidbodyController.SetHorzontalVelocity(deltaPosition/deltaTime);
					}
				}
				_girl.ClearVerticalUpVelocity ();
			}

			public override void CheckTransferOut (float deltaTime)
			{				
				if (_girl.inputManager.interacting && _girl.TryTransferTo(GirlStates.Interact, this)) {
					return;
				}

				if (!_girl.isHaveMoveInput || !_girl.isCanMoveInputDirection) {
					// Idle is entered only once horizontal velocity is exactly zero, so the
					// deceleration in SetHorzontalVelocityWithAcce must finish first. Setting
					// _nextState skips the throw events, _lastState update and interactive-target
					// switch that TryTransferTo performs.
					if (_girl.rigidbodyController.horzontalVelocity ==  Vector3.zero) {					
						_nextState = _girl.GetState(GirlStates.Idle);					
						return;
					}
				}
					
				if (_girl.isHaveMoveInput) {
                    if (_girl.inputManager.jump)
                    {
                        if (_girl.TryTransferTo(GirlStates.Climb, this)
                            || _girl.TryTransferTo(GirlStates.JumpForward, this))
                        {
                            return;
                        }
                    }

                    if (_girl.TryTransferTo(GirlStates.ClimbDown, this))
                    {
                        return;
                    }

                    // A sharp reversal at speed triggers the fast-turn state; this check runs
                    // before the slower turn-on-spot check so high speed always prefers fast turn.
                    if (Vector3.Angle(_girl.inputVector, _girl.transform.forward) > _girl.config.fastTurnAngleThreshold) {
						if (_girl.rigidbodyController.horzontalVelocity.magnitude > _girl.config.fastTurnSpeedThreshold) {
							_girl.TryTransferTo (GirlStates.MoveFastTurn, this);
							return;
						}
					}

					// Large angle at low speed turns in place instead; between these thresholds
					// SideMove is tried and otherwise the move state keeps steering.
					if (Vector3.Angle(_girl.inputVector, _girl.transform.forward) > _girl.config.moveTurnThreshold) {
						if (_girl.rigidbodyController.horzontalVelocity.magnitude < _girl.config.moveTurnMaxSpeed) {
							_girl.TryTransferTo (GirlStates.TurnOnSpot, this);
							return;
						}
					}		
					if (_girl.TryTransferTo(GirlStates.SideMove, this)) {
						return;
					}
				} else {
					if (_girl.inputManager.jump) {
						if (_girl.TryTransferTo(GirlStates.JumpOnSpot, this)) {
							return;
						}
					}
				}

				if (_girl.TryTransferTo (GirlStates.Fall, this)) {					
					return;
				}
			}
		}

		/// <summary>
		/// Moving while carrying: reuses the move physics but checks set-down and throw first, and
		/// evaluates the fast-turn test before the move-input check, unlike the plain move state.
		/// </summary>
		public class GirlMoveHoldingState : GirlMoveState {
			public GirlMoveHoldingState(GirlCharacter girl) : base(girl) {}

			public override void CheckTransferOut (float deltaTime)
			{
				if (!_girl.isHolding) {
					_girl.TryTransferByMoveInput (this);
				}
				if (_girl.inputManager.interacting && _girl.TryTransferTo(GirlStates.Interact, this)) {
					return;
				}
					
				if (_girl.inputManager.beginInteract && _girl.TryTransferTo (GirlStates.PutCubyOn, this)) {
                    return;
				}
				if (_girl.inputManager.throwing && _girl.TryTransferTo (GirlStates.ThrowCuby, this)) {
                    return;
				}

				if (!_girl.isHaveMoveInput || !_girl.isCanMoveInputDirection) {
					if (_girl.rigidbodyController.horzontalVelocity == Vector3.zero) {
						_nextState = _girl.GetState (GirlStates.Idle);
						return;
					}
				}

				if (Vector3.Angle (_girl.inputVector, _girl.transform.forward) > _girl.config.fastTurnAngleThreshold) {
					if (_girl.rigidbodyController.horzontalVelocity.magnitude > _girl.config.fastTurnSpeedThreshold) {
						_girl.TryTransferTo (GirlStates.MoveFastTurn, this);
						return;
					}
				}

				if (_girl.isHaveMoveInput) {
                    if (_girl.inputManager.jump)
                    {
                        if (_girl.TryTransferTo(GirlStates.Climb, this)
                            || _girl.TryTransferTo(GirlStates.JumpForward, this))
                        {
                            return;
                        }
                    }

                    if (_girl.TryTransferTo(GirlStates.ClimbDown, this))
                    {
                        return;
                    }

					if (Vector3.Angle (_girl.inputVector, _girl.transform.forward) > _girl.config.moveTurnThreshold) {
						if (_girl.rigidbodyController.horzontalVelocity.magnitude < _girl.config.moveTurnMaxSpeed) {
							if (_girl.TryTransferTo (GirlStates.TurnOnSpot, this)) {
								return;
							}
						}
					}		
					if (_girl.TryTransferTo (GirlStates.SideMove, this)) {
						return;
					}
				} else {
					if (_girl.inputManager.jump) {
						if (_girl.TryTransferTo (GirlStates.JumpOnSpot, this)) {
							return;
						}
					}
				}				

				if (_girl.TryTransferTo (GirlStates.Fall, this)) {					
					return;
				}			
			}

		}

		/// <summary>
		/// Turns in place toward the input; the turn animation can be cut short to blend into
		/// walking, and the state reports itself finished once rotation completes so GirlSquence
		/// can chain a jump after it.
		/// </summary>
		public class GirlTurnOnSpotState : GirlState {
			public GirlTurnOnSpotState(GirlCharacter girl) : base(girl) {}

			protected Vector3 _startDirection;
			protected Vector3 _targetDirection;

			protected bool _isPrepareMove;
			protected float _targetSpeed;

			/// <summary>
			/// Normalized animation time at which the turn animation is ended early to start
			/// moving: 0.8 for the Normal pose, 0.43 otherwise.
			/// </summary>
			protected float _endNormalizeForMoveC = 0.8f;
			protected float _endNormalizeForMoveS = 0.43f;

			public override bool CheckCanTransferTo (ICharacterState from)
			{
				// Entry needs ground and input of magnitude at least 0.5 more than 1° off the
				// current facing.
				if (!_girl.grounded) {
					return false;
				}
				if (CheckInputValid()) {
					float angle = Vector3.Angle (_girl.inputVector, _girl.transform.forward);
					if (angle > 1f) {
						return true;
					}
				}
				return false;
			}

			public override void OnEnter ()
			{
				// Sets the rotation target and stops horizontal motion so the turn starts from
				// rest.
				_girl.rigidbodyController.targetRotation = Quaternion.LookRotation(_girl.inputVector, Vector3.up);
				_startDirection = _girl.transform.forward;
				_targetDirection = _girl.inputVector;
				_girl.animatorController.PlayTurnAnimation (_startDirection, _targetDirection);
				_girl.rigidbodyController.SetHorzontalVelocity (Vector3.zero);
				_isPrepareMove = false;
			}

			public override void OnExit ()
			{
				_girl.animatorController.EndTurnAnimation ();
			}

			public override void OnUpdate (float deltaTime)
			{
				_targetSpeed = _girl.UpdateMoveVector (_girl.isCanMoveInputDirection ? _girl.inputVector : Vector3.zero, false);
				
				// Until the turn is committed to moving, a new input more than 10° away from the
				// current target restarts the turn animation toward it.
				if (!_isPrepareMove && CheckInputValid() && Vector3.Angle (_targetDirection, _girl.inputVector) > 10f) {
					_girl.rigidbodyController.targetRotation = Quaternion.LookRotation(_girl.inputVector, Vector3.up);
					_startDirection = _girl.transform.forward;
					_targetDirection = _girl.inputVector;
					_girl.animatorController.PlayTurnAnimation (_startDirection, _targetDirection);
					_girl.rigidbodyController.SetHorzontalVelocity (Vector3.zero);
				}

				// Ends the turn animation early once the animator is pushing forward (moveVector.z
				// > 0.5) and the clip has passed the pose's threshold; _isPrepareMove then blocks
				// any further retargeting.
				if (_girl.animatorController.moveVector.z > 0.5f  && 
					!_isPrepareMove && CheckInputValid() && _girl.animatorController.isInTurning) {
					if (_girl.animatorController.baseStateInfo.normalizedTime > (_girl.pose == MovePose.Normal ? _endNormalizeForMoveC : _endNormalizeForMoveS)) {
						_girl.animatorController.EndTurnAnimation ();
						_isPrepareMove = true;
					}
				}
			}

			public override void CheckTransferOut (float deltaTime)
			{				
				if (_girl.inputManager.interacting && _girl.TryTransferTo(GirlStates.Interact, this)) {
					return;
				}
					
				if (_girl.inputManager.jump) {
					if (_girl.isHaveMoveInput && _girl.TryTransferTo (GirlStates.JumpAfterTurn, this)) {
						return;
					} else {
						if (_girl.TryTransferTo (GirlStates.JumpOnSpot, this)) {
							return;
						}
					}
				}

				// Leaves only after the rotation controller reports the turn finished, then picks
				// Move or Idle by input.
				if (_girl.rigidbodyController.IsRotateFinished()) {
					_girl.TryTransferByMoveInput (this);
				}
			}

			/// <summary>
			/// GirlSquence calls this to decide when to advance from the turn to the next chained
			/// state.
			/// </summary>
			public override bool CheckCanEnd ()
			{
				return _girl.rigidbodyController.IsRotateFinished();
			}

			public override void OnUpdatePosition (Vector3 deltaPosition, float deltaTime)
			{
                if (deltaTime <= 0)
                {
                    return;
                }

				// Acceleration scales with how aligned she already is: aligned gives full
				// acceleratedSpeed, 90° off gives half, 180° off gives zero, so she does not run
				// off while still facing away.
				float curAngle = Vector3.Angle (_girl.transform.forward, _targetDirection);
				float acce = (1 - curAngle / 180f) * _girl.config.acceleratedSpeed;
				
				_girl.rigidbodyController.SetHorzontalVelocityWithAcce (_targetDirection * _targetSpeed, acce , _girl.config.acceleratedSpeedForStop);
			}

			/// <summary>
			/// Magnitude of at least 0.5 (squared 0.25) counts as a deliberate direction; smaller
			/// stick deflection is ignored for turning.
			/// </summary>
			private bool CheckInputValid() {
				return _girl.inputVector.sqrMagnitude >= 0.25f;
			}

		}

		/// <summary>
		/// Turning while carrying: same turn as the base state with set-down and throw exits
		/// checked first.
		/// </summary>
		public class GirlTurnOnSpotHoldingState : GirlTurnOnSpotState {
			public GirlTurnOnSpotHoldingState(GirlCharacter girl) : base(girl) {}

			public override void CheckTransferOut (float deltaTime)
			{				
				if (_girl.inputManager.interacting && _girl.TryTransferTo(GirlStates.Interact, this)) {
					return;
				}
					
				if (_girl.inputManager.beginInteract && _girl.TryTransferTo (GirlStates.PutCubyOn, this)) {
                    return;
				}
				if (_girl.inputManager.throwing && _girl.TryTransferTo (GirlStates.ThrowCuby, this)) {
                    return;
				}

				if (_girl.inputManager.jump) {
					if (_girl.isHaveMoveInput && _girl.TryTransferTo (GirlStates.JumpAfterTurn, this)) {
						return;
					} else {
						if (_girl.TryTransferTo (GirlStates.JumpOnSpot, this)) {
							return;
						}
					}
				}				
					
				if (_girl.rigidbodyController.IsRotateFinished()) {
					_girl.TryTransferByMoveInput (this);
				}				
			}

		}

		/// <summary>
		/// Runs an ordered list of states as one state. Each earlier state runs until its
		/// CheckCanEnd returns true, then exits and the next enters; only the last state's
		/// CheckTransferOut can leave the sequence. Entry is decided by the first state.
		/// </summary>
		public class GirlSquence : GirlState {
			public GirlSquence(GirlCharacter girl, params GirlState[] value) : base (girl) {
				states = value;
			}

			private GirlState[] states;
			private int index = 0;

			public override bool CheckCanTransferTo (ICharacterState from)
			{
				// An empty list never accepts entry, so a transfer through TryTransferTo never
				// reaches OnEnter with nothing to index.
				if (states.Length == 0f) {
					return false;
				} else {
					return states [0].CheckCanTransferTo (from);
				}
			}

			public override void OnEnter ()
			{
				index = 0;
				// Always restarts from the first state, even if a previous run stopped midway.
				states [0].OnEnter ();
			}

			public override void OnExit ()
			{
				states [index].OnExit ();
			}

			public override void CheckTransferOut (float deltaTime)
			{
				// Advancing happens inside CheckTransferOut, so the next state's OnEnter runs
				// during the transfer check rather than in OnUpdate.
				if (index == states.Length - 1) {
					states [index].CheckTransferOut (deltaTime);
				} else if (states[index].CheckCanEnd()) {
					states [index].OnExit ();
					index++;
					states [index].OnEnter ();
				}
			}

			public override void OnUpdate (float deltaTime)
			{
				states [index].OnUpdate (deltaTime);
			}

			public override void OnUpdateInput (float deltaTime)
			{
				states [index].OnUpdateInput (deltaTime);
			}

			public override void OnUpdatePosition (Vector3 deltaPosition, float deltaTime)
			{
				states [index].OnUpdatePosition (deltaPosition, deltaTime);
			}

			public override void OnUpdateRotation (Quaternion deltaRotation, float deltaTime)
			{
				states [index].OnUpdateRotation (deltaRotation, deltaTime);
			}
		}

		/// <summary>
		/// Vertical jump with no forward travel. Gravity stays off and root motion drives the
		/// crouch until the animation's jump-off event, then gravity is restored and a fixed upward
		/// speed applied; the state ends on the animation's jump-end event.
		/// </summary>
		public class GirlJumpOnSpotState : GirlState {

			private float _jumpSpeed;
			private float _jumpSpendTime;
			private bool _isJumpOff;

			private Vector3 _jumpStartPosition;

			private bool _isJumpEnd;

			private bool _isLand;

			public GirlJumpOnSpotState(GirlCharacter girl, float jumpSpeed) :base (girl) {
				_jumpSpeed = jumpSpeed;
			}

			public override bool CheckCanTransferTo (ICharacterState from)
			{
				// Refused while the body is being offset over a step (isBodySkewing), which needs
				// level footing.
				return _girl.grounded && !_girl.isBodySkewing;
			}

			public override void CheckTransferOut (float deltaTime)
			{
				if (_isJumpEnd) {
					_girl.TryTransferByMoveInput (this);
				}
			}

			public override void OnEnter ()
			{
				_isJumpOff = false;				
				_isJumpEnd = false;
				// Jumping always uses the standing pose.
				_girl.ForceStandUp ();
				_girl.animatorController.PlayJumpOnSpotAnimation ();
				_girl.animatorController.onJumpOffGround += JumpOffGround;
				_girl.animatorController.onJumpEnd += JumpEnd;
				_girl.onLand += OnLand;

				_jumpStartPosition = _girl.transform.position;

				// Root-body offsetting is suspended for the whole jump and restored in OnExit,
				// together with gravity and platform velocity carry.
				_girl.rigidbodyController.isUseGravity = false;
				_girl.SetUpdateBodyPosFlag (false);

				_isLand = false;
			}

			public override void OnExit ()
			{
				_girl.animatorController.onJumpOffGround -= JumpOffGround;
				_girl.animatorController.onJumpEnd -= JumpEnd;
				_girl.onLand -= OnLand;
				_girl.SetUpdateBodyPosFlag (true);
				_girl.isAddMoveBlockVelocity = true;
				_girl.rigidbodyController.isUseGravity = true;
			}

			public override void OnUpdate (float deltaTime)
			{
				if (_isJumpOff) {
					_girl.UpdateMoveVector (_girl.inputVector, false);
				} else {
					_girl.UpdateMoveVector (Vector3.zero, false);
				}
			}

			public override void OnUpdatePosition (Vector3 deltaPosition, float deltaTime)
			{
				// Root motion drives velocity only before take-off and after landing; while
				// airborne physics and gravity own the vertical motion.
				if (!_isJumpOff || _isLand) {
					if (deltaTime > 0f) {
						var v = deltaPosition / deltaTime;
						_girl.rigidbodyController.SetHorzontalVelocity (v);
						_girl.rigidbodyController.verticalVelocity = v + _girl.movePlatformVelocity;
					}
				}
			}
				
			/// <summary>
			/// Called by the animator at the take-off frame; moving-platform velocity stops being
			/// added so the jump speed is not doubled by OnAnimatorMove.
			/// </summary>
			private void JumpOffGround() {
				_girl.rigidbodyController.isUseGravity = true;
				_girl.isAddMoveBlockVelocity = false;
				_isJumpOff = true;
				// Height already gained between OnEnter and take-off, measured along up.
				float start = Vector3.Project (_girl.transform.position - _jumpStartPosition, _girl.rigidbodyController.upVector).magnitude;
				
				// Predicted air time as a projectile under an acceleration of 10: 2v/10 to come
				// back to take-off height plus the extra time to fall the distance start. Example:
				// v = 5, start = 0 gives 1.0 s; start = 0.2 gives 1.0 + (√29 − 5)/10 ≈ 1.04 s.
				_girl.animatorController.jumpSpendTime = Mathf.Abs (_jumpSpeed / 10f) * 2f + (Mathf.Sqrt (Mathf.Pow (_jumpSpeed, 2f) + 20f * (start)) - _jumpSpeed) / 10f;

				// Launch speed is set along the current up vector, plus the platform's velocity so
				// the jump follows a moving block.
				_girl.rigidbodyController.SetVerticalVelocity (_jumpSpeed * _girl.rigidbodyController.upVector + _girl.movePlatformVelocity);
			}

			private void JumpEnd() {
				_isJumpEnd = true;
			}

			private void OnLand(Vector3 v) {
				_girl.isAddMoveBlockVelocity = true;
				_isLand = true;
			}
				
		}

		/// <summary>
		/// Running jump. On entry it checks the way ahead is clear and the take-off foot is
		/// planted; if blocked it falls back to the on-spot animation. At take-off it sets forward
		/// and upward speeds from curves keyed on run speed and makes the collider centre follow
		/// the jumping foot.
		/// </summary>
		public class GirlJumpForwardState : GirlState {

			private float _startSpeed;

			private float _jumpSpendTime;
			private bool _isJumpOff;

			private bool _isAnimationEnd;

			private Vector3 _jumpStartPosition;

			private bool _isLand;

			private bool _isCanForward;

			/// <summary>
			/// Whether the animator's jump foot touches ground at entry; if not, the jump animation
			/// gets zero start speed and root motion is ignored during transitions.
			/// </summary>
			private bool _isJumpFootOnGround = true;
		
			private Vector3 _footColliderOffset;
			private Transform _jumpFootTransform;

			private Vector3 _currentColliderCenter; 

			public GirlJumpForwardState(GirlCharacter girl) :base (girl) {}

			/// <summary>
			/// Needs full footing: the sphere and the centre ray both find ground and no step
			/// offset is active.
			/// </summary>
			public override bool CheckCanTransferTo (ICharacterState from)
			{
				return _girl.grounded && !_girl.isBodySkewing && _girl.centerGround;
			}

			public override void OnEnter ()
			{
				// Captured before any changes so the launch curves see the run speed at the moment
				// of jumping.
				_startSpeed = _girl.rigidbodyController.velocity.magnitude;
				_jumpStartPosition = _girl.transform.position;

				_girl.ForceStandUp ();
				_isJumpFootOnGround = true;
				_isCanForward = CheckCanJumpForward();
				if (_isCanForward) {
					// The animator chooses which leg jumps; that foot's position is tested against
					// the ground.
					_isJumpFootOnGround = CheckFootOnGround(_girl.animatorController.GetJumpIsUseLeftLeg()?_girl.animatorController.leftFootTransform.position : _girl.animatorController.rightFootTransform.position);
					_girl.animatorController.PlayJumpForwardAnimation(_isJumpFootOnGround ? _startSpeed : 0f, _isJumpFootOnGround);
				} else {
					_girl.animatorController.PlayJumpOnSpotAnimation ();

				}
				_girl.animatorController.onJumpOffGround += JumpForwardOffGround;
				_girl.animatorController.onJumpEnd += OnJumpEnd;
				_girl.onLand += OnLand;

				_girl.rigidbodyController.isUseGravity = false;
				_girl.SetUpdateBodyPosFlag (false);

				_isJumpOff = false;				
				_isAnimationEnd = false;
				_isLand = false;
			}

			public override void OnExit ()
			{
				_girl.animatorController.onJumpOffGround -= JumpForwardOffGround;
				_girl.animatorController.onJumpEnd -= OnJumpEnd;
				_girl.onLand -= OnLand;
				_girl.SetUpdateBodyPosFlag (true);
				_girl.isAddMoveBlockVelocity = true;
				_girl.rigidbodyController.isUseGravity = true;
			}

			public override void OnUpdatePosition (Vector3 deltaPosition, float deltaTime)
			{
				// While still crouching down (crouchFactor < 0.7) before take-off, she is held in
				// place relative to the platform.
				if (!_isJumpOff && _girl.animatorController.crouchFactor < 0.7f) {
					_girl.rigidbodyController.SetHorzontalVelocity (Vector3.zero);
					_girl.rigidbodyController.verticalVelocity = _girl.movePlatformVelocity;
					return;			
				}

				if (!_isJumpOff || _isLand) {
					if (deltaTime > 0f) {
						// With the jump foot off the ground, root motion during a blend is
						// discarded to avoid a jolt.
						var v = (!_isJumpFootOnGround && _girl.animatorController.isBaseLayerInTransition) ? Vector3.zero : deltaPosition / deltaTime; 
						_girl.rigidbodyController.SetVelocity (v);
						_girl.rigidbodyController.SetHorzontalVelocity (v);
						_girl.rigidbodyController.verticalVelocity = v + _girl.movePlatformVelocity;
					} 
				}
			}

			public override void OnUpdate (float deltaTime)
			{
				_girl.UpdateMoveVector (_girl.inputVector, false);
			}

			public override void CheckTransferOut (float deltaTime)
			{
				// After the jump animation ends, Fall wins if no ground was found, and then the
				// horizontal carry factor is set to 1; otherwise Move or Idle follows.
				if (_isAnimationEnd) {
					if (_girl.TryTransferTo (GirlStates.Fall, this)) {
						_girl.fallHorizontalFactor = 1f;
						return;
					} 

					_girl.TryTransferByMoveInput (this);
					
				}
			}

			/// <summary>
			/// Moves the foot's horizontal position to the body's height and casts 0.4 down from
			/// 0.2 above; a hit within 0.02 of foot level counts. Example: hit distance 0.21 gives
			/// 0.01 ≤ 0.02, on ground; 0.25 gives 0.05, not.
			/// </summary>
			private bool CheckFootOnGround(Vector3 footPosition) {
				var upVector = _girl.rigidbodyController.upVector;
				footPosition = Vector3.ProjectOnPlane (footPosition, upVector) + Vector3.Project(_girl.transform.position, upVector);
				RaycastHit tempHitInfo;
				if (Physics.Raycast (footPosition + upVector * 0.2f, - upVector, out tempHitInfo, 0.4f, _girl.groundLayers)) {
					if (tempHitInfo.distance - 0.2f <= 0.02f) {
						return true;
					}
				}
				return false;
			}

			/// <summary>
			/// Capsule cast forward from 0.42 + radius above the feet up to the top, with a radius
			/// 0.1 thinner than the collider, ignoring layer 30; a hit within
			/// jumpCanThroughDistance + 0.1 blocks the jump. Differs from
			/// GirlCharacter.CheckCanJumpForward in the bottom height, the layer mask and the 0.1
			/// margin.
			/// </summary>
			public bool CheckCanJumpForward() {
				float radius = _girl.colliderController.radius - 0.1f;
				float bottomLength = 0.42f + radius;
				float topLength = _girl.colliderController.height - radius;
		
				RaycastHit hitInfo;
				bool hitAvailable = Physics.CapsuleCast (_girl.transform.position + _girl.transform.up * bottomLength, 
					_girl.transform.position + _girl.transform.up * topLength, radius, _girl.transform.forward, out hitInfo, _girl.config.jumpCanThroughDistance * 2f, _girl.groundLayers & ~Layers.Masks.BiontSmoothCollider);
				if (hitAvailable && hitInfo.distance - 0.1f <= _girl.config.jumpCanThroughDistance) {
					return false;
				}

				return true;
			}

			/// <summary>
			/// Take-off event from the animator; sets the launch velocity and starts the
			/// foot-following collider for a real forward jump, or a vertical hop if the path was
			/// blocked.
			/// </summary>
			private void JumpForwardOffGround() {
				_girl.isAddMoveBlockVelocity = false;
				_isLand = false;
				_isJumpOff = true;

				if (_isCanForward) {
					
					var gravity = _girl.rigidbodyController.upVector;
					
					// Upward and forward launch speeds are looked up from config curves
					// keyed on the entry speed.
					var upSpeed = _girl.config.startUpSpeedCurve.Evaluate (_startSpeed);
					var forwardSpeed = _girl.config.startForwardSpeedCurve.Evaluate (_startSpeed);

					var start = Vector3.Project (_girl.transform.position - _jumpStartPosition, gravity).magnitude;

					// Same air-time estimate as the on-spot jump, now using the curve's upward
					// speed.
					_girl.animatorController.jumpSpendTime = Mathf.Abs (upSpeed / 10f) * 2f + (Mathf.Sqrt (Mathf.Pow (upSpeed, 2f) + 20f * (start)) - upSpeed) / 10f;
					
					Vector3 velocity = _girl.transform.forward * forwardSpeed + upSpeed * gravity;
					
					_girl.rigidbodyController.SetVelocity (velocity);
					// The animator state name tells which leg jumped; the collider offset mirrors
					// sideways for left and right.
					if (_girl.animatorController.baseStateInfo.IsName("Base Layer.Airborne.JumpForwardLeftLeg")) {
						_jumpFootTransform = _girl.animatorController.leftFootTransform;
						_footColliderOffset = new Vector3 (0.08f, -0.085f, 0f);
					} else {
						_jumpFootTransform = _girl.animatorController.rightFootTransform;
						_footColliderOffset = new Vector3 (-0.08f, -0.085f, 0f);
					}
					// Each frame the collider centre eases toward the jumping foot; during the
					// landing blend it interpolates back to the default centre using the blend
					// progress. The update ends once the jump-forward animation is left.
					_girl.colliderController.BeganCenterUpdate (new ColliderCenterUpdate ((deltaTime) => {
						if (_girl.animatorController.isInJumpForwardLandAnim && _girl.animatorController.isBaseLayerInTransition) {
							return Vector3.Lerp(_currentColliderCenter, _girl.colliderController.defaultCenter, _girl.animatorController.baseLayerTransitionInfo.normalizedTime);
						} else {
							_currentColliderCenter = Vector3.Lerp(_girl.colliderController.center, _girl.transform.InverseTransformPoint(_jumpFootTransform.position) + _girl.colliderController.defaultCenter + _footColliderOffset, _girl.animatorController.isBaseLayerInTransition ? 1f : deltaTime * _girl.config.colliderMoveSmooth);
							return _currentColliderCenter; 
						}
					}), new ColliderCenterUpdateEndCheck (() => {
						return !_girl.animatorController.isInJumpForwardAnim;
					}));

					// Platform velocity is added after SetVelocity so it is not overwritten.
					_girl.rigidbodyController.realVelocity += _girl.movePlatformVelocity;
				} else {
					// Blocked path: a straight vertical hop at JumpOnSpotUpSpeed.
					var upSpeed = _girl.config.JumpOnSpotUpSpeed;					
					
					var start = Vector3.Project (_girl.transform.position - _jumpStartPosition, _girl.rigidbodyController.upVector).magnitude;
					
					_girl.animatorController.jumpSpendTime = Mathf.Abs (upSpeed / 10f) * 2f + (Mathf.Sqrt (Mathf.Pow (upSpeed, 2f) + 20f * start) - upSpeed) / 10f;
					
					_girl.rigidbodyController.SetVerticalVelocity (upSpeed * _girl.rigidbodyController.upVector + _girl.movePlatformVelocity);
				}
				_girl.rigidbodyController.isUseGravity = true;
			}

			private void OnJumpEnd() {
				_isAnimationEnd = true;
			}

			private void OnLand(Vector3 v) {
				_girl.isAddMoveBlockVelocity = true;
				_isLand = true;
			}
		}

		/// <summary>
		/// Climbing up a barrier or vaulting over one. Entry requires a sphere-cast hit on a climb
		/// or throw-over layer; the animation is aligned to the ledge through adjust targets, the
		/// collider is off while the animator says so, and a moving barrier's velocity is added so
		/// she rides it.
		/// </summary>
		public class GirlClimbState : GirlState {
			public GirlClimbState(GirlCharacter girl) :base (girl) {}

			RaycastHit _raycastHit;

			private bool _isAnimationEnd;

			/// <summary>
			/// Local offsets from the ledge point to the character's aligned start, rotated by the
			/// ledge-facing rotation; throw-over uses a longer reach. The moving-check offsets are
			/// ray origins behind and ahead of her.
			/// </summary>
			Vector3 _climbUpPositionOffset = new Vector3(0f, -0.02f, 0.218f);
			Vector3 _throwOverPositionOffset = new Vector3(0f, 0f, 0.255f);

			Vector3 _movingCheckBarrierOffset = new Vector3(0f, 0.05f, -0.2f);
			Vector3 _movingCheckPlatformOffset = new Vector3(0f, 0.05f, 0.4f);

			public override bool CheckCanTransferTo (ICharacterState from)
			{
				// On a block, the climb is allowed only if AxisUtility reports the girl's up and
				// the block's up as Perpendicular.
				if (_girl.currentBlock && AxisUtility.RelationBetween(AxisUtility.FromVector(_girl.transform.up), 
					AxisUtility.FromVector(_girl.currentBlock.transform.up)) != AxisRelation.Perpendicular ) {
					return false;
				}

				if (_girl.grounded && _girl.CheckCanClimbUpBarrier(_girl.config.climbLayers | _girl.config.throwOverLayers, out _raycastHit)) {

					// Throw-over barriers must be hit nearly head-on along their own forward axis:
					// |dot| ≥ 0.9, within about 26°.
					if ((1 << _raycastHit.transform.gameObject.layer & _girl.config.throwOverLayers.value) != 0 && Mathf.Abs(Vector3.Dot(_raycastHit.normal, _raycastHit.collider.transform.forward)) < 0.9f) {
						return false;
					}

					return true;
				} else {
					return false;
				}
			}

			public override void CheckTransferOut (float deltaTime)
			{
				if (_isAnimationEnd) {
					_girl.TryTransferByMoveInput (this);
				} else {
					// Mid-climb, if the barrier is moving and something lies within a collider
					// radius ahead in its direction of motion, she drops into Fall rather than
					// being pushed through it.
					if (_raycastHit.rigidbody) {
						var platformVelocity = _raycastHit.rigidbody.GetPointVelocity(_raycastHit.point);
						if (Physics.Raycast (_girl.transform.TransformPoint(_movingCheckPlatformOffset), platformVelocity, _girl.colliderController.radius, _girl.groundLayers) && _girl.TryTransferTo (GirlStates.Fall, this)) {
							return;
						}
					}
				}
			}

			public override void OnEnter ()
			{
				_girl.animatorController.onClimbEnd += OnAimationEnd;
				_girl.rigidbodyController.isUseGravity = false;
				// Gravity and the collider are off so the animation can carry her over the edge;
				// OnUpdate re-enables the collider when the animator signals it.
				_girl.colliderController.colliderEnable = false;

				_girl.animatorController.adjustAdditionalVelocity = GetAdditionalVelocity ();

				// The hit layer selects vault-over versus climb-up animation.
				if ((1 << _raycastHit.transform.gameObject.layer & _girl.config.throwOverLayers.value) != 0) {
					_girl.animatorController.PlayThrowOverAnimation();
				} else {
					_girl.animatorController.PlayClimbAnimation ();
				}
					

				// Records the barrier as the block being interacted with when it has a
				// BlockRigidbody; OnExit clears it.
				_girl.interactingBlock = _raycastHit.collider.GetComponent<BlockRigidbody> ();

				InitAdjustInfo ();

				_girl.SetUpdateBodyPosFlag (false);
				_girl.isAddMoveBlockVelocity = false;
				_isAnimationEnd = false;

			
			}
			public override void OnExit ()
			{
				_girl.animatorController.onClimbEnd -= OnAimationEnd;
				_girl.rigidbodyController.isUseGravity = true;
				_girl.colliderController.colliderEnable = true;
				_girl.isAddMoveBlockVelocity = true;
				_girl.interactingBlock = null;

				_girl.SetUpdateBodyPosFlag (true);

		
			}

			public override void OnUpdate (float deltaTime)
			{
				_girl.UpdateMoveVector (_girl.inputVector, false);
				_girl.colliderController.colliderEnable = _girl.animatorController.isColliderOpend;
			}

			public override void OnUpdatePosition (Vector3 deltaPosition, float deltaTime)
			{
				var velocity = Vector3.zero;
				if (deltaTime > 0) {
					velocity = deltaPosition / deltaTime;
				}
				// Root motion velocity plus the moving barrier's velocity keeps her attached to a
				// moving ledge.
				_girl.rigidbodyController.SetVelocity (velocity + GetAdditionalVelocity());
			}

			/// <summary>
			/// Computes the aligned start pose: probe down from 0.8 above a point 0.2 into the
			/// barrier to find its top, take the height one unit below it (or her own height if
			/// nothing is hit), combine with the ledge point horizontally, then step back by the
			/// rotated offset.
			/// </summary>
			private void InitAdjustInfo() {
				Vector3 targetPosition = _raycastHit.point;
				Vector3 targetUp = Vector3.zero;

				RaycastHit tempHit;
				if (Physics.Raycast (targetPosition - _raycastHit.normal * 0.2f + _girl.rigidbodyController.upVector * 0.8f, - _girl.rigidbodyController.upVector, out tempHit, 1.5f, _girl.config.climbLayers)) {
					targetUp = tempHit.point - _girl.rigidbodyController.upVector;
				} else {
					targetUp = _girl.transform.position;
				}

				targetPosition = Vector3.Project(targetUp, _girl.rigidbodyController.upVector) + Vector3.ProjectOnPlane(targetPosition, _girl.rigidbodyController.upVector);
				// Faces straight into the wall surface, against its normal, around the current up
				// axis.
				_girl.animatorController.adjustTargetRotation = Quaternion.LookRotation(-_raycastHit.normal, _girl.rigidbodyController.upVector);

				//always face to normal
				_girl.animatorController.adjustTargetPosition = targetPosition - _girl.animatorController.adjustTargetRotation * (((1 << _raycastHit.transform.gameObject.layer & _girl.config.throwOverLayers.value) != 0) ? _throwOverPositionOffset : _climbUpPositionOffset);
			}

			public override void OnUpdateRotation (Quaternion deltaRotation, float deltaTime)
			{
				_girl.rigidbodyController.RotationBy (deltaRotation);
			}

			/// <summary>
			/// Returns the moving barrier's point velocity unless a different collider lies within
			/// 0.3 along that motion from behind her, in which case she is not carried into it.
			/// </summary>
			private Vector3 GetAdditionalVelocity() {
				if (_raycastHit.rigidbody) {
					RaycastHit tempHit;
					var platformVelocity = _raycastHit.rigidbody.GetPointVelocity(_raycastHit.point);
					bool isAvailable = Physics.Raycast (_girl.transform.TransformPoint(_movingCheckBarrierOffset), platformVelocity, out tempHit, 0.3f, _girl.groundLayers);
					if (!isAvailable) {
						return platformVelocity;
					} else {
						if (tempHit.collider == _raycastHit.collider) {
							return platformVelocity;
						} else {
							return Vector3.zero;
						}
					}
				} else {
					return Vector3.zero;
				}
			}

			private void OnAimationEnd() {
				_isAnimationEnd = true; 
			}
		}

		/// <summary>
		/// Climbing while carrying the object. The object is put down during the climb
		/// (onPutObjectOn) and may be picked up again on top (onTakeObjectUp) if it is close, level
		/// and in front; the state ends on the interact animation end.
		/// </summary>
		public class GirlClimbHoldingState : GirlState {
			public GirlClimbHoldingState(GirlCharacter girl) :base (girl) {}

			RaycastHit _raycastHit;
			private ICanBeHoldObject _holdedobj;
			private bool _isAnimationEnd;
			private bool _isCanTakeCubyUp;

			private bool _isClimbUpEnd;

			Vector3 _climbUpPositionOffset = new Vector3(0f, -0.02f, 0.208f);

			Vector3 _movingCheckPlatformOffset = new Vector3(0f, 0.05f, 0.4f);
			Vector3 _movingCheckBarrierOffset = new Vector3(0f, 0.05f, -0.2f);

			public override bool CheckCanTransferTo (ICharacterState from)
			{
				// Passes true, so the full climbLayers mask is used; false would drop layer 16
				// from the mask.
				return CheckCanClimb (true);
			}

			public override void CheckTransferOut (float deltaTime)
			{
				if (_isAnimationEnd) {
					_girl.TryTransferByMoveInput (this);
				} else {
					if (_raycastHit.rigidbody) {
						var platformVelocity = _raycastHit.rigidbody.GetPointVelocity (_raycastHit.point);
						if (Physics.Raycast (_girl.transform.TransformPoint (_movingCheckPlatformOffset), platformVelocity, _girl.colliderController.radius, _girl.groundLayers) && _girl.TryTransferTo (GirlStates.Fall, this)) {
							return;
						}
					}
				}
			}

			public override void OnEnter ()
			{
				_girl.animatorController.onInteractAnimEnd += OnAimationEnd;
				_girl.animatorController.onClimbEnd += OnClimbUpEnd;
				_girl.animatorController.onPutObjectOn += OnCubyOut;
				_girl.animatorController.onTakeObjectUp += OnTakeCubyUp;
				
				_girl.rigidbodyController.isUseGravity = false;
				_girl.colliderController.colliderEnable = false;
			
				// Unlike the plain climb, the extra velocity here stops once the climb-up ends or
				// while still holding.
				_girl.animatorController.adjustAdditionalVelocity = GetAdditionalVelocity();				
				
				_girl.animatorController.PlayClimbAnimation ();
				
				_girl.interactingBlock = _raycastHit.collider.GetComponent<BlockRigidbody> ();

				InitAdjustInfo ();

				_girl.isAddMoveBlockVelocity = false;
				_girl.SetUpdateBodyPosFlag (false);

				// The carried object's agent collider is off during the climb and restored on exit
				// only if still holding.
				_girl.SetHoldRobotCollider (false);

				_isAnimationEnd = false;
				_isClimbUpEnd = false;

				// Cached because EndHold clears holdedObject when the object is put down
				// mid-climb, but it is still needed to decide the retake.
				_holdedobj = _girl.holdedObject;
			}

			public override void OnExit ()
			{
				_girl.animatorController.onInteractAnimEnd -= OnAimationEnd;
				_girl.animatorController.onClimbEnd -= OnClimbUpEnd;
				_girl.animatorController.onPutObjectOn -= OnCubyOut;
				_girl.animatorController.onTakeObjectUp -= OnTakeCubyUp;
				_girl.interactingBlock = null;

				_girl.rigidbodyController.isUseGravity = true;
				_girl.colliderController.colliderEnable = true;
				_girl.isAddMoveBlockVelocity = true;
				_girl.SetUpdateBodyPosFlag (true);

				if (_girl.isHolding) {
					_girl.SetHoldRobotCollider (true);
				}
			}

			public override void OnUpdate (float deltaTime)
			{
				_girl.UpdateMoveVector (_girl.inputVector, false);
			}

			public override void OnUpdatePosition (Vector3 deltaPosition, float deltaTime)
			{
				var velocity = Vector3.zero;
				if (deltaTime > 0) {
					velocity = deltaPosition / deltaTime;
				}
				_girl.rigidbodyController.SetVelocity (velocity + GetAdditionalVelocity ());
			}

			private void InitAdjustInfo() {
				Vector3 targetPosition = _raycastHit.point;
				Vector3 targetUp = Vector3.zero;

				RaycastHit tempHit;
				if (Physics.Raycast (targetPosition - _raycastHit.normal * 0.2f + _girl.rigidbodyController.upVector * 0.8f, - _girl.rigidbodyController.upVector, out tempHit, 1.5f, _girl.config.climbLayers)) {
					targetUp = tempHit.point - _girl.rigidbodyController.upVector;
				} else {
					targetUp = _girl.transform.position;
				}

				targetPosition = Vector3.Project(targetUp, _girl.rigidbodyController.upVector) + Vector3.ProjectOnPlane(targetPosition, _girl.rigidbodyController.upVector);
				_girl.animatorController.adjustTargetRotation = Quaternion.LookRotation(-_raycastHit.normal, _girl.rigidbodyController.upVector);

				//always face to normal
				_girl.animatorController.adjustTargetPosition = targetPosition - _girl.animatorController.adjustTargetRotation * (_climbUpPositionOffset);
			}

			public override void OnUpdateRotation (Quaternion deltaRotation, float deltaTime)
			{
				_girl.rigidbodyController.RotationBy (deltaRotation);
			}

			private Vector3 GetAdditionalVelocity() {
				// After reaching the top she stands on the ledge, so platform carry from the
				// barrier stops.
				if (_isClimbUpEnd) {
					return Vector3.zero;
				}

				if (!_girl.isHolding && _raycastHit.rigidbody) {
					RaycastHit tempHit;
					var platformVelocity = _raycastHit.rigidbody.GetPointVelocity(_raycastHit.point);
					bool isAvailable = Physics.Raycast (_girl.transform.TransformPoint(_movingCheckBarrierOffset), platformVelocity, out tempHit, 0.3f, _girl.groundLayers);
					if (!isAvailable) {
						return platformVelocity;
					} else {
						if (tempHit.collider == _raycastHit.collider) {
							return platformVelocity;
						} else {
							return Vector3.zero;
						}
					}
				} else {
					return Vector3.zero;
				}
			}

			private void OnAimationEnd() {
				_isAnimationEnd = true; 
			}

			/// <summary>
			/// At the top, the object is retaken only if it is active, within 0.2 vertically,
			/// within canRetakeDistance horizontally and less than 90° from her facing; then she
			/// turns toward it and the left-leg flag is set. Otherwise she keeps her facing and the
			/// pickup is skipped.
			/// </summary>
			private void OnClimbUpEnd() {
				_isClimbUpEnd = true;
				_girl.isAddMoveBlockVelocity = true;

				Transform objTransform = _holdedobj.GetTransform ();
				if (objTransform.gameObject.activeSelf) {
					Vector3 offset = objTransform.position - _girl.transform.position;
					Vector3 offsetProject = Vector3.ProjectOnPlane (offset, _girl.rigidbodyController.upVector);
					if (Vector3.Project(offset, _girl.rigidbodyController.upVector).sqrMagnitude <= (0.2f * 0.2f) && offsetProject.sqrMagnitude < Mathf.Pow(_girl.config.canRetakeDistance, 2) && Vector3.Angle (_girl.transform.forward, offsetProject) < 90f) {
						_isCanTakeCubyUp = true;
						CubyAdjustSMB.InteractintingObject = objTransform;
						_girl.animatorController.adjustTargetRotation = Quaternion.LookRotation (offsetProject, _girl.transform.up);
						_girl.animatorController.SetLeftLegState (true);
					} else {
						_girl.animatorController.adjustTargetRotation = _girl.transform.rotation;
						CubyAdjustSMB.InteractintingObject = null;
						_isCanTakeCubyUp = false;
						_girl.animatorController.SetLeftLegState (false);
					}
				} else {					
					_girl.animatorController.adjustTargetRotation = _girl.transform.rotation;
					CubyAdjustSMB.InteractintingObject = null;
					_isCanTakeCubyUp = false;
					_girl.animatorController.SetLeftLegState (false);
				}
			}

			/// <summary>
			/// Animation event: the object leaves her hands.
			/// </summary>
			private void OnCubyOut() {
				_girl.EndHold ();
			}

			/// <summary>
			/// Animation event: reattach only if OnClimbUpEnd allowed it.
			/// </summary>
			private void OnTakeCubyUp() {
				if (_isCanTakeCubyUp) {
					_girl.TryStartHold (_holdedobj);
				}
			}

			private bool CheckCanClimb(bool checkCuby) {
				if (_girl.currentBlock && AxisUtility.RelationBetween(AxisUtility.FromVector(_girl.transform.up), 
					AxisUtility.FromVector(_girl.currentBlock.transform.up)) != AxisRelation.Perpendicular ) {
					return false;
				}

				return _girl.CheckCanClimbUpBarrier (checkCuby ? _girl.config.climbLayers : (LayerMask)(_girl.config.climbLayers & ~Layers.Masks.UnattackableCollider), out _raycastHit);
			}
		}

		//hug around the edge & transfer the climb animation 
		public class GirlClimbDownState : GirlState {
			/// <summary>
			/// Horizontal distance ahead where the ledge is probed, passed in from
			/// config.edgeDistance.
			/// </summary>
			private float _edgeDistance;

			private bool _isAnimationEnd;

			private RaycastHit _hitInfo;

			private const float _canClimbDownHeight = 1f;

			private BlockRigidbody _currentBlock;

			private readonly Vector3 _positionOffset = new Vector3(0f, 0f, -0.1f);

			public GirlClimbDownState(GirlCharacter girl, float edgeDistance) : base(girl)
			{
				_edgeDistance = edgeDistance;
                // Subscribed once in the constructor and never removed, so the flag may be set
                // whenever the event fires; OnEnter clears it before each use.
                _girl.animatorController.onClimbDownEnd += AnimationEnd;
			}

			public override bool CheckCanTransferTo (ICharacterState from)
			{
				// Climbing down needs the standing pose, non-block ground and an edge found by
				// CheckClimbDownEdge.
				if (_girl.grounded && _girl.pose == MovePose.Normal) {
                    var groundBlock = _girl.groundHitInfo.collider.GetComponent<BlockRigidbody>();
                    if (groundBlock)
                    {
                        return false;
                    }

                    if (_girl.CheckClimbDownEdge(_girl.groundLayers, out _hitInfo)) {
                        return true;
                    }
				}				
				return false;
			}

			public override void CheckTransferOut (float deltaTime)
			{
                // Returns straight to Idle by assigning currentState, regardless of input.
                if (_isAnimationEnd)
                {
                    _girl.currentState = _girl.GetState(GirlStates.Idle);
                }
			}

			public override void OnEnter ()
			{
				_girl.rigidbodyController.isUseGravity = false;
				_girl.colliderController.colliderEnable = false;

                _girl.interactingBlock = _girl.currentBlock;
				_girl.animatorController.PlayClimbDownAnimation ();				
				_isAnimationEnd = false;

				// The hit normal's side relative to her right vector picks the back foot for the
				// animation.
				InitAdjustInfo ();
                //use back Foot
                if (Vector3.Angle(_hitInfo.normal, _girl.transform.right) < 90f)                
                {
                    _girl.animatorController.SetLeftLegState(true);
                }
                else
                {
                    _girl.animatorController.SetLeftLegState(false);
                }


                _currentBlock = _girl.currentBlock;
				
                _girl.isAddMoveBlockVelocity = false;
                _girl.SetUpdateBodyPosFlag(false);
			}

			public override void OnExit ()
			{
				_girl.rigidbodyController.isUseGravity = true;
				_girl.colliderController.colliderEnable = true;
                _girl.isAddMoveBlockVelocity = true;

                _girl.SetUpdateBodyPosFlag(true);
                _girl.interactingBlock = null;
			}

			public override void OnUpdate (float deltaTime)
			{
                _girl.colliderController.colliderEnable = _girl.animatorController.isColliderOpend;
				_girl.UpdateMoveVector (Vector3.zero, false);
			}

			public override void OnUpdatePosition (Vector3 deltaPosition, float deltaTime)
			{
                if (deltaTime <= 0)
                {
                    return;
                }

				// On a moving block her velocity is root motion plus the block's velocity, also
				// fed to the animator's alignment.
				if (!_currentBlock) {
                    _girl.rigidbodyController.SetVelocity(deltaPosition / deltaTime);
				} else {
                    _girl.animatorController.adjustAdditionalVelocity = _currentBlock.velocity;
                    _girl.rigidbodyController.realVelocity = deltaPosition/deltaTime + _currentBlock.velocity;
				}
			}

			public override void OnUpdateRotation (Quaternion deltaRotation, float deltaTime)
			{
                _girl.rigidbodyController.RotationBy(deltaRotation);
			}

			/// <summary>
			/// Sphere-casts back from above the edge point toward her position to find the ledge
			/// wall, then aligns her facing into that wall at her current height, stepped back by
			/// _positionOffset.
			/// </summary>
			private void InitAdjustInfo() {
                Vector3 upVector = _girl.rigidbodyController.upVector;

                Vector3 targetPosition = _girl.transform.position - _hitInfo.point;
				targetPosition = Vector3.ProjectOnPlane (targetPosition, upVector);
				Physics.SphereCast(_hitInfo.point + upVector * 0.5f, _girl.colliderController.radius, targetPosition, out _hitInfo, _edgeDistance + 0.6f, _girl.groundLayers);
				targetPosition = _hitInfo.point;

				targetPosition = Vector3.ProjectOnPlane (targetPosition, upVector) + Vector3.Project (_girl.transform.position, upVector);
				var targetRotation = Quaternion.LookRotation (-_hitInfo.normal, upVector);
				
				_girl.animatorController.adjustTargetPosition = targetPosition - targetRotation * _positionOffset;
				_girl.animatorController.adjustTargetRotation = targetRotation;
			}

            private void AnimationEnd()
            {
                _isAnimationEnd = true;
            }
		}

        //hug around the edge & transfer the climb animation 
        public class GirlClimbDownHoldingState : GirlState
        {
            private ICanBeHoldObject _holdedobj;
            private RaycastHit _hitInfo;
            private bool _isAnimationEnd;
            private bool _isCanTakeUp;
            private const float _canClimbDownHeight = 1f;
            private BlockRigidbody _currentBlock;
            /// <summary>
            /// Hugs the edge slightly further out than the plain climb-down (0.15 versus 0.1).
            /// </summary>
            private readonly Vector3 _positionOffset = new Vector3(0f, 0f, -0.15f);

            public GirlClimbDownHoldingState(GirlCharacter girl) : base(girl)  {}

            public override bool CheckCanTransferTo(ICharacterState from)
            {
                return CheckCanClimbDown();
            }

            public override void CheckTransferOut(float deltaTime)
            {
                if (_isAnimationEnd)
                {
                    _girl.TryTransferByMoveInput(this);
                }
            }

            public override void OnEnter()
            {
                _girl.rigidbodyController.isUseGravity = false;
                _girl.colliderController.colliderEnable = false;
                _girl.animatorController.PlayClimbDownAnimation();
                _isAnimationEnd = false;
                _isCanTakeUp = false;

                InitAdjustInfo();

                _currentBlock = _girl.currentBlock;
                _girl.interactingBlock = _currentBlock;
                _girl.isAddMoveBlockVelocity = false;
                _girl.SetUpdateBodyPosFlag(false);
                _girl.SetHoldRobotCollider(false);

                // Animation events drive put-down, optional retake and the end; all four are
                // removed in OnExit.
                _girl.animatorController.onInteractAnimEnd += OnInteractEnd;
                _girl.animatorController.onPutObjectOn += OnCubyOut;
                _girl.animatorController.onTakeObjectUp += OnTakeCubuUp;
                _girl.animatorController.onClimbDownEnd += OnClimbDownEnd;

                // Cached before the put-down event clears holdedObject.
                _holdedobj = _girl.holdedObject;
            }

            public override void OnExit()
            {
                _girl.interactingBlock = null;
                _girl.rigidbodyController.isUseGravity = true;
                _girl.colliderController.colliderEnable = true;
                _girl.isAddMoveBlockVelocity = true;
                _girl.SetUpdateBodyPosFlag(true);

                if (_girl.isHolding)
                {
                    _girl.SetHoldRobotCollider(true);
                }

                // Pose changes were locked in OnClimbDownEnd; unlocked again on exit.
                _girl.isAllowChangePose = true;
                _girl.animatorController.onInteractAnimEnd -= OnInteractEnd;
                _girl.animatorController.onPutObjectOn -= OnCubyOut;
                _girl.animatorController.onTakeObjectUp -= OnTakeCubuUp;
                _girl.animatorController.onClimbDownEnd -= OnClimbDownEnd;
            }

            public override void OnUpdate(float deltaTime)
            {
                // Kept standing every frame so the climb-down pose cannot change to crouch.
                _girl.ForceStandUp();
            }

            public override void OnUpdatePosition(Vector3 deltaPosition, float deltaTime)
            {
                if (deltaTime <= 0)
                {
                    return;
                }

                if (!_currentBlock)
                {
                    _girl.rigidbodyController.SetVelocity(deltaPosition / deltaTime);
                }
                else
                {
                    _girl.animatorController.adjustAdditionalVelocity = _currentBlock.velocity;
                    _girl.rigidbodyController.realVelocity = deltaPosition / deltaTime + _currentBlock.velocity;
                }
            }

            public override void OnUpdateRotation(Quaternion deltaRotation, float deltaTime)
            {
                _girl.rigidbodyController.RotationBy(deltaRotation);
            }

            private void InitAdjustInfo()
            {
                Vector3 upVector = _girl.rigidbodyController.upVector;

                Vector3 targetPosition = _girl.transform.position - _hitInfo.point;
                targetPosition = Vector3.ProjectOnPlane(targetPosition, upVector);
                Physics.SphereCast(_hitInfo.point + upVector * 0.5f, _girl.colliderController.radius, targetPosition, out _hitInfo, _girl.config.edgeDistance + 0.6f, _girl.groundLayers);
                targetPosition = _hitInfo.point;

                targetPosition = Vector3.ProjectOnPlane(targetPosition, upVector) + Vector3.Project(_girl.transform.position, upVector);
                var targetRotation = Quaternion.LookRotation(-_hitInfo.normal, upVector);

                _girl.animatorController.adjustTargetPosition = targetPosition - targetRotation * _positionOffset;
                _girl.animatorController.adjustTargetRotation = targetRotation;
            }

            private bool CheckCanClimbDown()
            {
                if (_girl.grounded && _girl.pose == MovePose.Normal)
                {
                    var groundBlock = _girl.groundHitInfo.collider.GetComponent<BlockRigidbody>();
                    if (groundBlock)
                    {
                        return false;
                    }

                    if (_girl.CheckClimbDownEdge(_girl.groundLayers, out _hitInfo))
                    {
                        return true;
                    }
                }
                return false;
            }

            private void OnCubyOut()
            {
                _girl.EndHold();
            }

            private void OnTakeCubuUp()
            {
                if (_isCanTakeUp)
                {
                    _girl.TryStartHold(_holdedobj);
                }
            }

            /// <summary>
            /// After climbing down, the object left above may be retaken if it is at least about
            /// 0.95 above (squared ≥ 0.9), within canRetakeDistance horizontally and in front.
            /// </summary>
            private void OnClimbDownEnd()
            {
                _girl.ForceStandUp();
                _girl.isAllowChangePose = false;

                Transform objTransform = _holdedobj.GetTransform();

                if (objTransform.gameObject.activeSelf)
                {
                    Vector3 offset = objTransform.position - _girl.transform.position;
                    Vector3 offsetProject = Vector3.ProjectOnPlane(offset, _girl.rigidbodyController.upVector);
                    if (Vector3.Project(offset, _girl.rigidbodyController.upVector).sqrMagnitude >= 0.9f && offsetProject.sqrMagnitude < Mathf.Pow(_girl.config.canRetakeDistance, 2) && Vector3.Angle(_girl.transform.forward, offsetProject) < 90f)
                    {
                        _isCanTakeUp = true;
                        CubyAdjustSMB.InteractintingObject = objTransform;
                        _girl.animatorController.adjustTargetRotation = Quaternion.LookRotation(offsetProject, _girl.transform.up);
                        _girl.animatorController.SetLeftLegState(true);
                    }
                    else
                    {
                        _girl.animatorController.adjustTargetRotation = _girl.transform.rotation;
                        CubyAdjustSMB.InteractintingObject = null;
                        _isCanTakeUp = false;
                        _girl.animatorController.SetLeftLegState(false);
                    }
                }
            }

            private void OnInteractEnd()
            {
                _isAnimationEnd = true;
            }
        }

		/// <summary>
		/// Quick 180-style turn while running, driven by animation rotation. The signed sweep is
		/// tracked so the turn can be cut to Move as soon as it passes the target direction.
		/// </summary>
		public class GirlFastTurnState : GirlState {
			public GirlFastTurnState(GirlCharacter girl) : base(girl) {
				_transform = girl.transform;
			}
				
			/// <summary>
			/// Finalizer only drops the transform reference.
			/// </summary>
			~GirlFastTurnState() {
				_transform = null;
			}
			
			Vector3 _startDirection;
			Vector3 _targetDirection;

			float _rotationDirection;

			Transform _transform;

			bool _isRotationEnd;
			bool _isAnimationEnd;

			public override bool CheckCanTransferTo (ICharacterState from)
			{
				// Requires the standing pose, ground and the move animation playing.
				if (_girl.pose == MovePose.Normal && _girl.grounded && _girl.animatorController.isInMoving) {
					return true;
				} else {
					return false;
				}
			}

			public override void OnEnter ()
			{				
				_startDirection = _girl.transform.forward;
				// With no input, the target is straight behind.
				if (_girl.inputVector != Vector3.zero) {
					_targetDirection = _girl.inputVector;
				} else {
					_targetDirection = -_girl.transform.forward;
				}
				var isRight = _girl.animatorController.PlayFastTurnAnimation ();

				_girl.animatorController.onMoveFastTuenAnimEnd += MoveFastTuenEnd;

				// The animator chooses the side; _rotationDirection is −1 for a right turn, +1
				// otherwise, and selects which half-plane counts as beyond 180°.
				_rotationDirection = isRight ? -1f : 1f;
				_isAnimationEnd = false;
				_isRotationEnd = false;
			}

			public override void OnExit ()
			{
				_girl.animatorController.onMoveFastTuenAnimEnd -= MoveFastTuenEnd;
			}

			public override void OnUpdate (float deltaTime)
			{
				_girl.UpdateMoveVector (_girl.inputVector, false);
			}

			public override void OnUpdatePosition (Vector3 deltaPosition, float deltaTime)
			{
				if (deltaTime <= 0) {
					return;
				}

				// Only root motion along the target direction is kept, so the turn does not drift
				// sideways.
				_girl.rigidbodyController.SetHorzontalVelocity (Vector3.Project(deltaPosition, _targetDirection) / deltaTime);

				_girl.ClearVerticalUpVelocity ();
			}

			public override void OnUpdateRotation (Quaternion deltaRotation, float deltaTime)
			{
				if (!_isAnimationEnd) {
					if (_girl.animatorController.isInFastTurn) {
						// Vector3.Angle is unsigned (0–180); the side test with transform.right
						// converts both the swept angle and the target angle to 0–360 measured in
						// the turn direction, so a target beyond 180° compares correctly.
						float pastAngle =  Vector3.Angle(_transform.forward, _startDirection);
						var sideAngle = Vector3.Angle(_transform.right, _startDirection);								
						if (_rotationDirection > 0 ? sideAngle < 90f : sideAngle > 90f) {					
							pastAngle = 360f - pastAngle;
						}										
					
						float targetAngle = Vector3.Angle (_targetDirection, _startDirection);
						sideAngle = Vector3.Angle(_transform.right, _targetDirection);								
						if (_rotationDirection > 0 ? sideAngle < 90f : sideAngle > 90f) {					
							targetAngle = 360f - targetAngle;
						}	

						// Overshooting the target ends the turn early and blends into running over
						// 0.25 s.
						if ( pastAngle > targetAngle) {		
							_isRotationEnd = true;
							_girl.animatorController.CrossFadeToMove (0.25f);
						}	
					}	

					_girl.rigidbodyController.RotationBy (deltaRotation);
				} else {
					// After the animation ends, the rigidbody controller finishes aligning to the
					// target.
					_girl.rigidbodyController.targetRotation = Quaternion.LookRotation(_targetDirection, _girl.rigidbodyController.upVector);
				}
			}

			public override void CheckTransferOut (float deltaTime)
			{				
				// Leaves on overshoot, or once the animation has ended and the rotation settled.
				if (_isRotationEnd || (_isAnimationEnd && _girl.rigidbodyController.IsRotateFinished())) {
					_girl.TryTransferByMoveInput (this);
				}
			}

			private void MoveFastTuenEnd() {
				_isAnimationEnd = true;
			}
		}

		/// <summary>
		/// Aiming and throwing the carried object in a camera-facing mode. Holding the throw input
		/// aims; beginInteract plays the throw and the animation's break-joint event releases the
		/// object with the throw velocity; releasing the throw input first cancels.
		/// </summary>
		public class GirlThrowObjState : GirlState {
			public GirlThrowObjState( GirlCharacter girl ) : base(girl) {}

			ICanBeHoldObject _obj;
			Quaternion _outCubyRotation = Quaternion.identity;

			bool _isThrowing;
			bool _isAnimationEnd;

			public override bool CheckCanTransferTo (ICharacterState from)
			{
				return _girl.isHolding;
			}

			public override void OnEnter ()
			{
				_isAnimationEnd = false;
				_girl.animatorController.movementType = MovementType.ThirdPerson;
				_girl.animatorController.onThrowObjectAnimEnd += OnThrowAnimEnd;
				_girl.animatorController.onThrowObjectBreakJoint += ThrowRobotBreakJoint;
				_girl.animatorController.PrepareThrow ();
				// Turns to the camera's yaw so the throw goes where the camera looks.
				_girl.rigidbodyController.targetRotation = Quaternion.Euler(0f, _girl._lookRotation.eulerAngles.y, 0f);
				_isThrowing = false;

				// Release point blends between crouch and stand positions by crouchFactor.
				_girl._throwOutPoint = _girl.transform.TransformPoint (Vector3.Lerp(_girl.config.crouchThrowedPoint, _girl.config.standThrowedPoint, _girl.animatorController.crouchFactor));
				_girl._throwOutPointRotation = _girl.GetCubyAgentProjectRotation ();
			}

			public override void OnExit ()
			{
				_girl.animatorController.movementType = MovementType.Normal;
				_girl.animatorController.onThrowObjectAnimEnd -= OnThrowAnimEnd;
				_girl.animatorController.onThrowObjectBreakJoint -= ThrowRobotBreakJoint;
				_girl.forceForwardWithCamera = false;
			}

			public override void CheckTransferOut (float deltaTime)
			{
				if (_isAnimationEnd) {
					_girl.TryTransferByMoveInput (this);
				}
				if (!_girl.grounded) {
					// Leaving the ground ends the throw and goes to Fall, unless a throw is
					// mid-animation.
					if (!_isThrowing || _isAnimationEnd) {
						_girl.animatorController.EndThrowAnimation ();
						_girl.TryTransferTo (GirlStates.Fall, this);
					}
				}
			}

			public override void OnUpdateInput (float deltaTime)
			{
				// Records the object's release rotation from the aim rotation and its local
				// rotation at the moment the throw starts.
				if (_girl.inputManager.beginInteract) {
					
					_girl.animatorController.PlayThrowAnimation ();
					if (_girl.onCubyThrowed != null) {
						_girl.onCubyThrowed ();
					}

					if (_girl.isHolding) {
						_outCubyRotation = _girl._throwOutPointRotation * _girl.holdedObject.GetTransform ().localRotation;
					}

					_isThrowing = true;
				}

				// Before the throw starts, letting go of the throw input or losing the object
				// cancels.
				if (!_isThrowing) {
					if (!_girl.inputManager.throwing || !_girl.isHolding) {
						_girl.animatorController.EndThrowAnimation();
						_isAnimationEnd = true;
					}
				}
			}

			public override void OnUpdate (float deltaTime)
			{
				// Walking is allowed only after facing the camera; forceForwardWithCamera then
				// keeps her facing locked to it until OnExit.
				if ( _girl.rigidbodyController.IsRotateFinished()) {
					var targetSpeed = _girl.UpdateMoveVector (_girl.isCanMoveInputDirection ? _girl.inputVector : Vector3.zero, true);
					_girl.rigidbodyController.SetHorzontalVelocityWithAcce (_girl.animatorController.moveCurrentVector * targetSpeed);
					_girl.forceForwardWithCamera = true;
				} else {
					_girl.UpdateMoveVector (Vector3.zero, false);
				}


				Vector3 newPoint = _girl.transform.TransformPoint (Vector3.Lerp(_girl.config.crouchThrowedPoint, _girl.config.standThrowedPoint, _girl.animatorController.crouchFactor));
				// Release point and rotation change only when they move beyond config thresholds,
				// which keeps the drop-point preview steady against small jitter.
				if ((newPoint - _girl._throwOutPoint).sqrMagnitude >= _girl.config.throwOutPointDeltaSqrDistance) {
					_girl._throwOutPoint = newPoint;
				} 

				var newRotation = _girl.GetCubyAgentProjectRotation ();
				if (Quaternion.Angle(newRotation, _girl._throwOutPointRotation) > _girl.config.throwOutPointDeltaAngle) {
					_girl._throwOutPointRotation = newRotation;
				}
			}

			public override void OnUpdatePosition (Vector3 deltaPosition, float deltaTime)
			{
				_girl.ClearVerticalUpVelocity ();
			}

			/// <summary>
			/// The agent is read before EndHold clears holdedObject; its velocity is the local
			/// throwVelocity turned to world plus her own velocity.
			/// </summary>
			private void ThrowRobotBreakJoint() {
				if (_girl.isHolding) {					
					
					var transform = _girl.transform;
					var upVector = _girl.rigidbodyController.upVector;
					var agent = _girl.holdedObject;

					_girl.EndHold ();
					agent.ThrowOut (transform.TransformDirection (_girl.config.throwVelocity) + _girl.rigidbodyController.velocity, _girl._throwOutPoint, _outCubyRotation);
				}				
			}

			private void OnThrowAnimEnd() {
				_isAnimationEnd = true;
			}
		}

		/// <summary>
		/// Lines up and steps into a narrow passage marked by a BoxCollider trigger. The collider
		/// is swapped for the config capsule and physics is off during the entry animation, then
		/// control passes to its own GirlSidewaysMoveState instance.
		/// </summary>
		public class GirlEnterSidewaysState : GirlState {
			public GirlEnterSidewaysState(GirlCharacter girl) : base(girl) {
				_sidewayMoveState = new GirlSidewaysMoveState (girl);
			}

			private GirlSidewaysMoveState _sidewayMoveState;

			private bool _isAnimationEnd;

			public override bool CheckCanTransferTo (ICharacterState from)
			{
				// Entry needs an active passage trigger and facing within maxAngleForEntrySideway
				// of its forward.
				if (_girl.sidewayTriggerIn != null && Vector3.Angle (_girl.transform.forward, _girl.sidewayTriggerIn.transform.forward) <= _girl.config.maxAngleForEntrySideway) {
					return true;
				} else {
					return false;
				}
			}

			public override void CheckTransferOut (float deltaTime)
			{
				if (_isAnimationEnd) {
					// Moves on by assigning currentState, not via TryTransferTo.
					_girl.currentState = _sidewayMoveState;
				}
			}

			public override void OnEnter ()
			{
				InitAdjustInfo ();

				_girl.animatorController.PlayEntrySideway (_girl.entrySidewayUseLeftLeg);
				// Collider shape from config is used while in the passage; GirlExitSidewayState
				// resets it.
				_girl.colliderController.center = _girl.config.capsuleColliderCenter;
				_girl.colliderController.radius = _girl.config.capsuleColliderRadius;
				_girl.rigidbodyController.isUseGravity = false;
				_girl.colliderController.colliderEnable = false;
				_isAnimationEnd = false;
				_girl.animatorController.movementType = MovementType.ThirdPerson;

				_girl.sidewayTriggerEnter = _girl.sidewayTriggerIn;
				_girl.sidewayTriggerExit = null;

				_girl.animatorController.onEntrySidewayAnimEnd += IntoSidewayAnimEnd;

				// The carried object's collider is off so it does not catch the walls.
				_girl.SetHoldRobotCollider (false);

				if (_girl.onEnterSideway != null) {
					_girl.onEnterSideway (_girl.sidewayTriggerIn.transform.forward, false);
				}
			}

			public override void OnExit ()
			{
				_girl.rigidbodyController.isUseGravity = true;
				// Collider radius restarts at 0.05 and grows back to the config radius at rate 10,
				// so it does not snap into the walls.
				_girl.colliderController.radius = 0.05f;
				_girl.colliderController.StartMoveRadiusTo (_girl.config.capsuleColliderRadius, 10f);
				_girl.colliderController.colliderEnable = true;

				_girl.animatorController.onEntrySidewayAnimEnd -= IntoSidewayAnimEnd;
			}

			public override void OnUpdate (float deltaTime)
			{
				_girl.UpdateMoveVector (_girl.inputVector, false);
				_girl.ForceStandUp ();
			}

			public override void OnUpdatePosition (Vector3 deltaPosition, float deltaTime)
			{
                if (deltaTime <= 0)
                {
                    return;
                }

				// During blends she is held still; otherwise root motion drives horizontal
				// velocity.
				if (!_girl.animatorController.isBaseLayerInTransition) {
					_girl.rigidbodyController.SetHorzontalVelocity (deltaPosition / deltaTime);
				} else {
					_girl.rigidbodyController.SetVelocity (Vector3.zero);
				}
			}

			public override void OnUpdateRotation (Quaternion deltaRotation, float deltaTime)
			{
				_girl.rigidbodyController.RotationBy (deltaRotation);
			}

			private void InitAdjustInfo() {
				BoxCollider triggerCollider = _girl.sidewayTriggerIn; 
				// Faces along the trigger's right axis, toward whichever side matches the chosen
				// leg.
				Vector3 faceDirection = triggerCollider.transform.right * (_girl.entrySidewayUseLeftLeg ? 1f: -1f);

				_girl.animatorController.adjustTargetRotation = Quaternion.LookRotation (faceDirection, _girl.rigidbodyController.upVector);
				Vector3 entryOffset = _girl.config.distanceFromSidewayEntry * triggerCollider.transform.forward;
				Vector3 wallOffset = -faceDirection * (triggerCollider.size.x * 0.5f - _girl.config.distanceFromSidewayWall);
				// Target is the trigger's back face centre, moved distanceFromSidewayEntry inward
				// along forward and sideways to distanceFromSidewayWall from one side wall; height
				// stays her own.
				Vector3 targetPosition = triggerCollider.transform.TransformPoint(triggerCollider.center) - triggerCollider.transform.forward * triggerCollider.size.z * 0.5f + (entryOffset + wallOffset);
				
				targetPosition.y = _girl.transform.position.y;
				
				_girl.animatorController.adjustTargetPosition = targetPosition;
			}

			private void IntoSidewayAnimEnd() {
				_isAnimationEnd = true;
			}
		}

		/// <summary>
		/// Moves through the passage; only the component along the entry trigger's forward is kept,
		/// so she slides straight through.
		/// </summary>
		public class GirlSidewaysMoveState : GirlState {
			public GirlSidewaysMoveState(GirlCharacter girl) : base(girl) {
				_sidewayExitState = new GirlExitSidewayState (girl);
			}

			GirlExitSidewayState _sidewayExitState;

			public override void OnUpdate (float deltaTime)
			{
				_girl.UpdateMoveVector (_girl.inputVector, true);
				_girl.ForceStandUp ();
			}

			public override void OnUpdatePosition (Vector3 deltaPosition, float deltaTime)
			{
				if (deltaTime <= 0) {
					return;
				}

				var v = Vector3.Project (deltaPosition / deltaTime, _girl.sidewayTriggerEnter.transform.forward);
				_girl.rigidbodyController.SetHorzontalVelocity (v);
			}

			public override void CheckTransferOut (float deltaTime)
			{
				// Hands over to the exit state once an exit trigger has been set.
				if (_girl.sidewayTriggerExit) {
					_girl.currentState = _sidewayExitState;
				}
			}
		}

		/// <summary>
		/// Steps out of the passage to 0.8 beyond the exit trigger's far face, facing along its
		/// forward, then restores collider and holding collider.
		/// </summary>
		public class GirlExitSidewayState: GirlState {
			public GirlExitSidewayState(GirlCharacter girl) : base(girl) {}

			bool _isAnimationEnd;

			public override void OnEnter ()
			{
				// Passes whether the exit trigger differs from the one entered.
				_girl.animatorController.PlayExitSideway (_girl.sidewayTriggerExit != _girl.sidewayTriggerEnter);
				_girl.animatorController.movementType = MovementType.Normal;

				BoxCollider triggerCollider = _girl.sidewayTriggerExit;
				
				_girl.animatorController.adjustTargetRotation = Quaternion.LookRotation (triggerCollider.transform.forward, _girl.rigidbodyController.upVector);
				Vector3 targetPosition = triggerCollider.transform.TransformPoint(triggerCollider.center) + triggerCollider.transform.forward * (triggerCollider.size.z * 0.5f + 0.8f);
				targetPosition.y = _girl.transform.position.y;

				_girl.animatorController.adjustTargetPosition = targetPosition;

				_isAnimationEnd = false;
				_girl.animatorController.onExitSidewayAnimEnd += OnAnimationEnd;
			}

			public override void OnExit ()
			{
				_girl.animatorController.onExitSidewayAnimEnd -= OnAnimationEnd;
				// Restores the collider's default shape after the passage.
				_girl.colliderController.ResetColliderInfo ();
				if (_girl.isHolding) {
					_girl.SetHoldRobotCollider (true);
				}

				if (_girl.onExitSideway != null) {
					_girl.onExitSideway ();
				}
			}

			public override void OnUpdate (float deltaTime)
			{
				_girl.UpdateMoveVector (_girl.inputVector, false);
				_girl.ForceStandUp ();
			}

			public override void OnUpdatePosition (Vector3 deltaPosition, float deltaTime)
			{
				if (deltaTime <= 0) {
					return;
				}
				_girl.rigidbodyController.SetHorzontalVelocity (deltaPosition / deltaTime);
			}

			public override void OnUpdateRotation (Quaternion deltaRotation, float deltaTime)
			{
				_girl.rigidbodyController.RotationBy (deltaRotation);
			}

			public override void CheckTransferOut (float deltaTime)
			{
				if (_isAnimationEnd) {
					_girl.TryTransferByMoveInput (this);
				}
			}

			private void OnAnimationEnd() {
				_isAnimationEnd = true;
			}
		}

		/// <summary>
		/// Runs an interaction with the nearby InteractiveObject: the object is told when it
		/// starts, when the animation's press, pick-up or put-down frame fires, and when it ends.
		/// Transport (onTransferStart/End) can also end the state.
		/// </summary>
		public class GirlInteractState : GirlState {
			public GirlInteractState(GirlCharacter girl) : base(girl) {}

			bool _isAnimationEnd;
			bool _isInteracted;

			InteractiveObject _interactivingObj;

			public override bool CheckCanTransferTo (ICharacterState from)
			{
				if (_girl.grounded && _girl.interactiveObject) {
					return true;
				} else {
					return false;
				}
			}

			public override void OnEnter ()
			{
				_isTransport = false;

				_girl.onTransferStart += OnTransportStart;
				_girl.onTransferEnd += OnTransportEnd;
				
				_isAnimationEnd = false;
				_interactivingObj = _girl.interactiveObject;
				// Captured so OnExit can end the interaction even if the nearby target changes or
				// is cleared meanwhile.
				_interactivingObj.InteractStart (_girl);
				_girl.animatorController.onInteractAnimEnd += OnAnimationEnd;
				_girl.animatorController.onPressDown += OnInteract;
				_girl.animatorController.onTakeObjectUp += OnInteract;
				_girl.animatorController.onPutObjectOn += OnInteract;
				// Horizontal distance from the object to the animator's adjust target, passed to
				// the animator.
				float distance = Vector3.ProjectOnPlane(_interactivingObj.transform.position - _girl.animatorController.adjustTargetPosition, _girl.rigidbodyController.upVector).magnitude;
				_girl.animatorController.SetInteractObjDistance (distance);
				_girl.colliderController.physicMatrerial = _girl.config.zeroFriction;
				
				_isInteracted = false;
			}

			public override void OnExit ()
			{
				_interactivingObj.InteractEnd ();
				_interactivingObj = null;
				_girl.animatorController.onInteractAnimEnd -= OnAnimationEnd;
				_girl.animatorController.onPressDown -= OnInteract;
				_girl.animatorController.onTakeObjectUp -= OnInteract;
				_girl.animatorController.onPutObjectOn -= OnInteract;
				_girl.onTransferStart -= OnTransportStart;
				_girl.onTransferEnd -= OnTransportEnd;

				_girl.rigidbodyController.isUseGravity = true;

				if (_girl.isHolding) {
					_girl.SetHoldRobotCollider(true);
				}

				_girl.inputManager.ResetInteract ();

				_girl.isAllowChangePose = true;
			}

			public override void OnUpdate (float deltaTime)
			{
				if (!_isTransport) {
					// Movement input is passed only after the interaction event fired; during
					// transport she stays standing.
					_girl.UpdateMoveVector (_isInteracted ? _girl.inputVector : Vector3.zero, false);
				} else {					
					_girl.UpdateMoveVector (Vector3.zero, false);
					_girl.ForceStandUp ();
				}
			}

			public override void OnUpdatePosition (Vector3 deltaPosition, float deltaTime)
			{
                if (deltaTime <= 0)
                {
                    return;
                }

				_girl.rigidbodyController.SetHorzontalVelocity (deltaPosition / deltaTime);
			}

			public override void OnUpdateRotation (Quaternion deltaRotation, float deltaTime)
			{
				_girl.rigidbodyController.RotationBy (deltaRotation);
			}

			public override void CheckTransferOut (float deltaTime)
			{				 
				if (_isAnimationEnd) {
					_girl.TryTransferByMoveInput (this);
				} 				
			}

			private void OnAnimationEnd() {
				_isAnimationEnd = true;
			}

			private void OnInteract() {
				_isInteracted = true;
				_interactivingObj.OnInteractEvent (_girl);
			}

			private bool _isTransport;

			private void OnTransportStart(Vector3 v, Quaternion q) {
				_isTransport = true;
			}

			/// <summary>
			/// The end of a transport ends the state as if the animation had ended.
			/// </summary>
			private void OnTransportEnd() {
				_isAnimationEnd = true;
			}

		}
		
		/// <summary>
		/// Sets the carried object down. EndHold runs on the animation's put-on frame, and the
		/// state returns to Idle when that animation ends.
		/// </summary>
		public class GirlPutObjectOnState : GirlState {
			public GirlPutObjectOnState(GirlCharacter girl) : base(girl) {
				_config = girl.config;
			}

			private bool _isAnimationEnd;
			private RaycastHit _wallHitInfo;
			private GirlConfig _config;
			private float _enterTime;
			private bool _isAnimationStart;

			public override bool CheckCanTransferTo(ICharacterState from) {
				return _girl.isHolding;
			}

			public override void OnEnter() {
				_isAnimationEnd = false;
				_enterTime = Time.time;
				_isAnimationStart = false;
				// Subscribes EndHold directly, so the object is released exactly on the animation
				// event.
				_girl.animatorController.onPutObjectOn += _girl.EndHold;
				_girl.animatorController.onPutObjectAnimEnd += onAnimationEnd;
				// The floor animation starts immediately; this sets _isAnimationStart, so the
				// checks in OnUpdate do not start it again.
				DoAnimation (true);
				_girl.inputManager.ResetInteract ();
			}

			public override void OnExit() {
				_girl.animatorController.onPutObjectOn -= _girl.EndHold;
				_girl.animatorController.onPutObjectAnimEnd -= onAnimationEnd;
			}

			public override void CheckTransferOut (float deltaTime) {
				if (_isAnimationEnd) {
					_girl.TryTransferTo (GirlStates.Idle, this);
				}
			}

			public override void OnUpdate (float deltaTime) {
				if (!_isAnimationStart) {
					if (Time.time - _enterTime >= _config.putOnHighNecessaryTime) {
						DoAnimation (true);
					} else {
						if (InputController.endInteract) {
							DoAnimation (true);
						}
					}
				}
			}

			public override void OnUpdatePosition (Vector3 deltaPosition, float deltaTime)
			{
                if (deltaTime <= 0)
                {
                    return;
                }

				_girl.rigidbodyController.SetHorzontalVelocity (Vector3.zero);
			}

			public override void OnUpdateRotation (Quaternion deltaRotation, float deltaTime)
			{
				_girl.rigidbodyController.RotationBy (deltaRotation);
			}

			private void onAnimationEnd() {
				_isAnimationEnd = true;
			}

			/// <summary>
			/// A wall ledge is looked for straight ahead (at 1.414× range) and on both 45°
			/// diagonals.
			/// </summary>
			private bool CheckCanPutOnHigh() {
				Transform girlTransform = _girl.transform;
				if ( CheckWall (girlTransform.forward, 1.414f * _config.forWallRayDistance) 
					|| CheckWall (girlTransform.forward + girlTransform.right, _config.rangeEdgeRayDistance) 
					|| CheckWall (girlTransform.forward - girlTransform.right, _config.rangeEdgeRayDistance)) {
					return true;
				}
				return false;
			}

			/// <summary>
			/// A wall counts when a ray at 0.5 height hits it but a ray at 1.05 height misses, i.e.
			/// its top is between them; the final ray into the wall normal stores the hit used for
			/// alignment.
			/// </summary>
			private bool CheckWall(Vector3 direction, float distance) {
				RaycastHit tempHit;
				Vector3 girlUp = _girl.rigidbodyController.upVector;
				if (Physics.Raycast (_girl.transform.position + girlUp * 0.5f, direction, out tempHit, distance, _config.canPutCubyOnLayers)) {
					if (!Physics.Raycast(_girl.transform.position + girlUp * (0.5f + 0.5f + 0.05f), direction, distance, _config.canPutCubyOnLayers)) {
						if (Physics.Raycast (_girl.transform.position + girlUp * 0.5f, -tempHit.normal, out _wallHitInfo, _config.forWallRayDistance, _config.canPutCubyOnLayers)) {
							return true;								
						}
					}
				}
				return false;
			}

			/// <summary>
			/// For a wall, the target position is offset along the wall normal by however far the
			/// wall distance lies outside the pose's min–max range; for the floor she stays where
			/// she is.
			/// </summary>
			private void DoAnimation(bool isPutOnFloor) {
				_isAnimationStart = true;
				if (!isPutOnFloor) {
					_girl.SetHoldRobotCollider (false);
					
					_girl.animatorController.adjustTargetRotation = Quaternion.LookRotation(-_wallHitInfo.normal, _girl.rigidbodyController.upVector);
					float minDistance = _girl.pose == MovePose.Normal ? _config.crouchDoPutOnHighMinDistance : _config.doPutOnHighMinDistance;
					float maxDistance = _girl.pose == MovePose.Normal ? _config.crouchDoPutOnHighMaxDistance : _config.doPutOnHighMaxDistance;
					if (_wallHitInfo.distance < minDistance) {
						_girl.animatorController.adjustTargetPosition = _girl.transform.position - _wallHitInfo.normal * (minDistance - _wallHitInfo.distance);
					} else if (_wallHitInfo.distance > maxDistance) {
						_girl.animatorController.adjustTargetPosition = _girl.transform.position - _wallHitInfo.normal * (_wallHitInfo.distance - maxDistance);
					} else {
						_girl.animatorController.adjustTargetPosition = _girl.transform.position;
					}
					_girl.animatorController.PlayPutOnAnimation (false, _wallHitInfo.distance);
				} else {
					_girl.animatorController.PlayPutOnAnimation (true, 0f);
					_girl.animatorController.adjustTargetRotation = _girl.transform.rotation;
					_girl.animatorController.adjustTargetPosition = _girl.transform.position;
				}
			}
		}

		#endregion

		/// <summary>
		/// Scene references: body root offset for steps, physics, collider and animator wrappers,
		/// the holding attach point and the config asset.
		/// </summary>
		[SerializeField]
		private Transform _rootBodyTransform;
		[SerializeField]
		private RigidbodyController _rigidbodyController;
		[SerializeField]
		private ColliderController _colliderController;
		[SerializeField]
		private AnimatorMirror _animatorController;
		[SerializeField]
		private Transform _cubyAgent;
		[SerializeField]
		private GirlConfig _config;
		[SerializeField]
		private GirlRotationController _rotationController;
		[SerializeField]
        private HandOnWallIK _handOnWallIKController;
     
		/// <summary>
		/// Raw stick axes saved in OnUpdateInput and read in OnUpdate.
		/// </summary>
		private float _horizontal;
		private float _forward;

		/// <summary>
		/// Defaults to 0.5 until Start loads config.defaultFallHorzontal.
		/// </summary>
		private float _fallHorizontalFactor = 0.5f;

		/// <summary>
		/// Starts true so the first CheckGround uses the grounded (step-height) threshold.
		/// </summary>
		private bool _grounded = true;
		public bool grounded { get { return _grounded;}}

        private bool _centerGrounded = true;
        public bool centerGround { get { return _centerGrounded; } }

		/// <summary>
		/// Current blocking distance; grows to 1.1× once blocked so the blocked state does not
		/// flicker at the boundary.
		/// </summary>
		private float _moveStopDistanceReally;

		private float _lastCheckInDanger;
		private float _timeSinceLastCheck;

		private float _bodyMoveSpeed;

		private float _lastFootLandTime;

		/// <summary>
		/// Velocity of the BlockRigidbody under the centre ray, or zero; used everywhere a state
		/// must ride a moving block.
		/// </summary>
		public Vector3 movePlatformVelocity {
			get {
				if (_currentBlock) {
					return _currentBlock.velocity;
				} else {
					return Vector3.zero;
				}
			}
		}

		public bool isBodySkewing {
			get {
				return _isBodySkewing;
			}
		}

		/// <summary>
		/// When true, OnAnimatorMove adds platform velocity; jumps and climbs turn it off while
		/// they set velocity themselves.
		/// </summary>
		private bool _isAddMoveBlockVelocity = true;
		public bool isAddMoveBlockVelocity {
			set {
				_isAddMoveBlockVelocity = value;
			}
		}

		/// <summary>
		/// Result of CheckCanMoveWithInputVector this frame: false when a wall lies in the input
		/// direction.
		/// </summary>
		public bool isCanMoveInputDirection {
			get {
				return _isCanMoveInputDirection;
			}
		}

        public bool isHolding {
            get {
				return _holdedObject != null;
            }
        }

		private bool _isAllowInput = true;
		public bool isAllowInput {
			set{
				_isAllowInput = value;
			}
		}

		/// <summary>
		/// Write-only: while true she faces with the camera and the rigidbody controller's own
		/// rotation is switched off.
		/// </summary>
		public bool forceForwardWithCamera {
			set { 
				_rotationController.forceRotationSameWithCamera = value;
				_rigidbodyController.isUseDefaultRotation = !value;
			}
		}

		/// <summary>
		/// Write-only gate for crouch toggling in OnUpdateInput.
		/// </summary>
		bool _isAllowChangePose = true;
		public bool isAllowChangePose {
			set {
				_isAllowChangePose = value;
			}
		}

		private Rigidbody _lastBlockRigidbody;

		/// <summary>
		/// Refreshed in CheckGround only when the rigidbody under the centre changes.
		/// </summary>
		private BlockRigidbody _currentBlock;
		public BlockRigidbody currentBlock {
			get {
				return _currentBlock;
			}
		}

		private BlockRigidbody _interactingBlock;
		public BlockRigidbody interactingBlock {
			get {
				return _interactingBlock;
			}
			set {
				_interactingBlock = value;
			}

		}

		public GirlConfig config {
			get {
				return _config;
			}
		}

		public RigidbodyController rigidbodyController {
			get {
				return _rigidbodyController;
			}
		}

		public ColliderController colliderController {
			get {
				return _colliderController;
			}
		}

		public AnimatorMirror animatorController {
			get {
				return _animatorController;
			}
		}
			
		/// <summary>
		/// Camera-relative, horizontal input built each frame in NormalInputVectorUpdate.
		/// </summary>
		private Vector3 _inputVector;
		public Vector3 inputVector {
			get {
				return _inputVector;
			}
		}

		/// <summary>
		/// Refreshed every checkDangerousObjDalay seconds by UpdateDangerState.
		/// </summary>
		private bool _isInDanger;
		public bool isInDnager { get { return _isInDanger; }}

		private RaycastHit _groundHit;
		public RaycastHit groundHitInfo { get { return _groundHit; }}

		public LayerMask groundLayers {
			get {
				return _config.groundLayers;
			}
		}

		/// <summary>
		/// Setting the pose also pushes it to the animator.
		/// </summary>
		private MovePose _pose = MovePose.Normal;
		public MovePose pose {
			get {
				return _pose;
			}

			set {
				_pose = value;	
				_animatorController.pose = pose;
			}
		}

		public ICanBeHoldObject holdedObject {
			get {
				return _holdedObject;
			}
		}

		private InteractAnimationType _interactType = InteractAnimationType.None;
		public InteractAnimationType interactType {
			get {
				return _interactType;
			}
		}

		/// <summary>
		/// Mathf.Clamp(value, 0, value) turns negatives into 0 and leaves positives unchanged, so
		/// there is no upper bound: −1 becomes 0, 3 stays 3.
		/// </summary>
		public float fallHorizontalFactor {
			get {
				return _fallHorizontalFactor;
			}

			set {
				_fallHorizontalFactor = Mathf.Clamp (value, 0f, value);
			}
		}

        /// <summary>
        /// Any non-zero input counts here, unlike the 0.5 magnitude needed by turn-on-spot.
        /// </summary>
        public bool isHaveMoveInput
        {
            get
            {
                return inputVector.sqrMagnitude > 0f;
            }
        }

		/// <summary>
		/// Passage triggers: In is the one she is standing in, Enter is copied from it on entry,
		/// Exit is set when she reaches an exit trigger.
		/// </summary>
		private BoxCollider _sidewayTriggerIn;
		public BoxCollider sidewayTriggerIn {
			get {
				return _sidewayTriggerIn;
			}
			set {
				_sidewayTriggerIn = value;
			}
		}

		private BoxCollider _sidewayTriggerEnter;
		public BoxCollider sidewayTriggerEnter {
			get {
				return _sidewayTriggerEnter;
			}
			set {
				_sidewayTriggerEnter = value;
			}
		}

		private BoxCollider _sidewayTriggerExit;
		public BoxCollider sidewayTriggerExit {
			get {
				return _sidewayTriggerExit;				
			}
			set {
				_sidewayTriggerExit = value;
			}
		}

		private bool _entrySidewayUseLeftLeg;
		public bool entrySidewayUseLeftLeg {
			get {
				return _entrySidewayUseLeftLeg;
			}
			set {
				_entrySidewayUseLeftLeg = value;
			}
		}

		private InteractiveObject _interactiveObject;
		public InteractiveObject interactiveObject {
			get {
				return _interactiveObject;
			}
            // Only raises onInteractiveTargetChanged when the target actually changes.
            private set {
                if (value != _interactiveObject) {
                    _interactiveObject = value;
                    if (onInteractiveTargetChanged != null) {
                        onInteractiveTargetChanged (value);
                    }
                }
            }
		}

		private ICanBeHoldObject _holdedObject;
		private Vector3 _holdedObjPosOffset = Vector3.zero;
		/// <summary>
		/// True while the held object follows the attach point by rigidbody movement instead of
		/// parenting.
		/// </summary>
		private bool _isUpdateHoldedObjByPhysic;

		/// <summary>
		/// Set by ForceStandUp; blocks crouching until the animator reports full standing.
		/// </summary>
		bool _isForceStandingUp;

		private GirlInputManager _inputManager;
		public GirlInputManager inputManager { get { return _inputManager;}}

		/// <summary>
		/// Last state reached through TryTransferTo; used for throw events, the drop-point check
		/// and collision rules.
		/// </summary>
		private GirlStates _lastState;

		/// <summary>
		/// Maps a state kind to its instance, choosing the holding variant for Idle, Move, Climb,
		/// ClimbDown and TurnOnSpot when isHolding; kinds not listed return null.
		/// </summary>
		public GirlState GetState(GirlStates state) {
            switch (state) {
                case GirlStates.Idle:
                    return isHolding ? _idleHoldingState :_idleState;
                case GirlStates.Move:
                    return isHolding ? _moveHoldingState : _moveState;
				case GirlStates.Climb:
					return isHolding ? _climbHoldingState : _climbState;
				case GirlStates.Fall:
					return _fallState;
                case GirlStates.ClimbDown:
                    return isHolding ? _climbDownHoldingState : _climbDownState;
				case GirlStates.JumpOnSpot:
					return _jumpOnSpotState;
				case GirlStates.Interact:
					return _interactState;
				case GirlStates.PutCubyOn:
					return _putCubyOnState;
				case GirlStates.ThrowCuby:
					return _throwCubyState;
				case GirlStates.TurnOnSpot:
					return isHolding ? _turnOnSpotHoldingState : _turnOnSpotState;
				case GirlStates.MoveFastTurn:
					return _moveFastTurnState;
				case GirlStates.SideMove:
					return _sideMoveState;
				case GirlStates.JumpForward:
					return _jumpForwardState;
				case GirlStates.JumpAfterTurn:
					return _jumpAfterTurnState;
                default:
                    return null;
            }
		}

        /// <summary>
        /// The single gate for state changes: asks the target whether it accepts entry, fires throw
        /// start/end events, switches, records _lastState and decides whether nearby interactables
        /// are searched.
        /// </summary>
        public bool TryTransferTo(GirlStates to, CharacterState from)
        {
            var targetState = GetState(to);
            if (targetState.CheckCanTransferTo(from)) {
                // onThrowCubyEnd fires when leaving ThrowCuby for any other state.
                if (to == GirlStates.ThrowCuby) {
                    if (onThrowCubyStart != null) {
                        onThrowCubyStart();
                    }
                } else {
                    if (_lastState == GirlStates.ThrowCuby) {
                        if (onThrowCubyEnd != null) {
                            onThrowCubyEnd();
                        }
                    }
                }
				currentState = targetState;
				_lastState = to;

				// Only Idle, Move and TurnOnSpot search for interactables; every other state
				// clears the current target.
				switch (to) {
				case GirlStates.Idle:
				case GirlStates.Move:
				case GirlStates.TurnOnSpot:
					_isDoFindInteractiveObj = true;
					break;
				default:
					_isDoFindInteractiveObj = false;
					interactiveObject = null;
					break;
				}

                return true;
            } else {
                return false;
            }
        }

        /// <summary>
        /// Picks Move when there is any input, else Idle; both resolve holding variants through
        /// GetState.
        /// </summary>
        public bool TryTransferByMoveInput(CharacterState from)
        {
            if (isHaveMoveInput)
            {
                return TryTransferTo(GirlStates.Move, from);
            }
            else
            {
                return TryTransferTo(GirlStates.Idle, from);
            }
        }

		#region MActions

		/// <summary>
		/// Sets the fixed horizontal factor for fall state.
		/// </summary>
		/// <param name="factor">Factor.</param>
		public void SetFallHorizontalFactor(float factor) {
			// Same clamp as the fallHorizontalFactor setter: negatives become 0.
			_fallHorizontalFactor = Mathf.Clamp (factor, 0f, factor);
		}

		/// <summary>
		/// Sets the standing pose and holds it until crouchFactor reaches 1 in OnUpdate.
		/// </summary>
		public void ForceStandUp() {
			_isForceStandingUp = true;
			pose = MovePose.Normal;
		}
		/// <summary>
		/// Starts the update holded object by physic.
		/// </summary>
		public void StartUpdateHoldedObjByPhysic() {
			// Only objects with a rigidbody can switch to physics following.
			if (isHolding) {
				if (_holdedObject.GetRigidbody ()) {
                    _isUpdateHoldedObjByPhysic = true;
					// Offset between attach point and object, kept so the object does not jump to
					// the attach point.
					_holdedObjPosOffset = _cubyAgent.transform.position - _holdedObject.GetTransform ().position;
					_holdedObject.StartMoveByPhysics ();
					SetHoldRobotCollider (false);	

					// Hands the object her current velocity so it continues with her.
					_holdedObject.GetRigidbody ().velocity = _rigidbodyController.velocity;
				}
			}
		}

		/// <summary>
		/// Capsule cast forward from radius + 0.2 above the feet with a radius 0.1 thinner than the
		/// collider; any hit within jumpCanThroughDistance on the ground layers blocks.
		/// </summary>
		public bool CheckCanJumpForward() {
			float radius = _colliderController.radius - 0.1f;
			float bottomLength = radius + 0.2f;
			float topLength = _colliderController.height - radius;

			RaycastHit hitInfo;
			bool hitAvailable = Physics.CapsuleCast (transform.position + transform.up * bottomLength, 
				                    transform.position + transform.up * topLength, radius, transform.forward, out hitInfo, _config.jumpCanThroughDistance * 2f, _config.groundLayers);
			if (hitAvailable && hitInfo.distance <= _config.jumpCanThroughDistance) {
				return false;
			}

			return true;
		}

		public bool CheckCanClimbUpBarrier(LayerMask layers, out RaycastHit raycasthit) {
			// Probes at climbMinHeight + radius: something must be there to climb.
			if (Physics.SphereCast (transform.position + rigidbodyController.upVector * (config.climbMinHeight + colliderController.defaultRadius), colliderController.defaultRadius - 0.02f, transform.forward, out raycasthit, config.climbRayLenghtFor, layers)) {
				// The surface must face back at her within 60°.
				if (Vector3.Angle(-transform.forward, raycasthit.normal) >= 60) {
                    return false;
                }

                // Movable blocks cannot be climbed through this check.
                var raycastBlock = raycasthit.collider.GetComponent<BlockRigidbody>();
                if (raycastBlock) {
                    return false;
                }

				RaycastHit tempHit;
				// A second probe at climbMaxHeight must find nothing, so the barrier is no taller
				// than climbMaxHeight.
				if (Physics.SphereCast (transform.position + rigidbodyController.upVector * (config.climbMaxHeight + colliderController.defaultRadius), colliderController.defaultRadius - 0.02f, transform.forward, out tempHit, config.climbRayLenghtFor, layers)) {
					return false;
				} else {
					return true;
				}
			} else {
				return false;
			}
		}

		public bool CheckClimbDownEdge(LayerMask layers, out RaycastHit raycastHit) {

            // Sphere cast down from radius + 0.05 above her feet, edgeDistance ahead, up to 1.5.
            if (Physics.SphereCast(transform.position + rigidbodyController.upVector * (colliderController.defaultRadius + 0.05f) + transform.forward * config.edgeDistance, colliderController.defaultRadius, -rigidbodyController.upVector, out raycastHit, 1.5f, layers))
            {
                // The sphere bottom starts 0.05 above the feet, so a hit beyond 0.75 means the
                // drop is more than about 0.7: e.g. a hit at 1.0 means ground roughly 0.95 below.
                if (raycastHit.distance > 0.75f)
                {
                    // Drops onto BlockRigidbody objects are not climbed down.
                    if (raycastHit.rigidbody && raycastHit.rigidbody.GetComponent<BlockRigidbody>() != null)
                    {
                        return false;
                    }

                    RaycastHit tempHit;
                    // Nothing may stand between her and the edge point.
                    if (Physics.SphereCast(transform.position + rigidbodyController.upVector * (colliderController.defaultRadius + 0.05f), colliderController.defaultRadius, transform.forward, out tempHit, config.edgeDistance, layers))
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                    
                }
			}
            return false;
		}

		/// <summary>
		/// Limits upward speed relative to the platform to maxUpMoveSpeed. Example: platform still,
		/// maxUpMoveSpeed 1, upward speed 3: relativeUpVelocity − maxUpVelocity points up, so
		/// vertical velocity becomes 1 along up.
		/// </summary>
		public void ClearVerticalUpVelocity() {
			var relativeUpVelocity = Vector3.Project (rigidbodyController.realVelocity - movePlatformVelocity, rigidbodyController.upVector);
			var maxUpVelocity = config.maxUpMoveSpeed * rigidbodyController.upVector;
			if (Vector3.Dot (relativeUpVelocity - maxUpVelocity, rigidbodyController.upVector) > 0) {
				rigidbodyController.verticalVelocity = maxUpVelocity + movePlatformVelocity;
			}
		}

		/// <summary>
		/// Input magnitude is clamped to 0–1 and halved when walking, then mapped through the move
		/// or crouch speed curve; the animator target is the input direction times that factor.
		/// Example: magnitude 0.8 with isWalk evaluates the curve at 0.4.
		/// </summary>
		public float UpdateMoveVector(Vector3 customInputVector, bool isWalk = false) {
			var speedFactor = _pose == MovePose.Normal ? _config.moveSpeedCurve.Evaluate (Mathf.Clamp01 (customInputVector.magnitude * (isWalk ? 0.5f : 1f))) : _config.crouchSpeedCurve.Evaluate (Mathf.Clamp01 (customInputVector.magnitude * (isWalk ? 0.5f : 1f)));
			_animatorController.moveTargetVector = customInputVector.normalized * speedFactor;
			return speedFactor;
		}

		/// <summary>
		/// Stops input, the component, the controllers and the collider, and drops the object;
		/// currentState becomes null.
		/// </summary>
		public void Dead() {
			isAllowInput = false;
			base.enabled = false;
			EndHold ();
            currentState = null;

            _rigidbodyController.targetRotation = transform.rotation;
			_rigidbodyController.enabled = false;
			_animatorController.enabled = false;

			interactiveObject = null;
			_colliderController.colliderEnable = false;
		}

		/// <summary>
		/// Like Dead, but also resets animator parameters, the collider, pose and input so
		/// StartPlaying can resume cleanly.
		/// </summary>
		public void Suppend() {
			isAllowInput = false;
			base.enabled = false;
			EndHold ();
            currentState = null;

            _rigidbodyController.targetRotation = transform.rotation;
			_rigidbodyController.enabled = false;
			_animatorController.enabled = false;
			_animatorController.ResetAllParameters ();
            _animatorController.SetHoldState(false);
			
			_colliderController.ResetColliderInfo ();

			_horizontal = 0;
			_forward = 0;
			pose = MovePose.Normal;
			_inputVector = Vector3.zero;
			interactiveObject = null;
			onInteractiveTargetChanged (null);
		}

		public void StartPlaying() {
			isAllowInput = true;
			base.enabled = true;
			// Chooses Move or Idle from whatever input is current as play resumes.
			TryTransferByMoveInput (null);
			_rigidbodyController.enabled = true;
			_animatorController.enabled = true;
            _rigidbodyController.targetRotation = transform.rotation;
		}

		/// <summary>
		/// Projects the attach point's forward and up onto the plane normal to her right vector,
		/// keeping only its pitch in her facing plane.
		/// </summary>
		public Quaternion GetCubyAgentProjectRotation() {
			return Quaternion.LookRotation (Vector3.ProjectOnPlane (_cubyAgent.transform.forward, transform.right), Vector3.ProjectOnPlane (_cubyAgent.transform.up, transform.right));
		}

		Vector3 _throwOutPoint;
		Quaternion _throwOutPointRotation;

		/// <summary>
		/// Reused buffer for overlap checks; at most 10 colliders are reported.
		/// </summary>
		private Collider[] checkColliders = new Collider[10];

		/// <summary>
		/// Predicts where a throw would land, only while in ThrowCuby. The release point must be
		/// free of everything except the held object; then a box is swept along the ballistic path
		/// under gravity of 10 along the global down axis.
		/// </summary>
		public bool CheckThrowedObjDropPoint(float radius, float timeSpan, float deltaTime, out Vector3 point, out Vector3 normal, out Vector3 lastCheckPoint, out Quaternion checkRotation,  LayerMask layers) {
			if (_lastState != GirlStates.ThrowCuby)
			{
				normal = point = lastCheckPoint = Vector3.zero;
				checkRotation = Quaternion.identity;
				return false;
			}

			checkRotation = _throwOutPointRotation;
			var collidersCount = Physics.OverlapBoxNonAlloc (_throwOutPoint, Vector3.one * radius, checkColliders, checkRotation, layers);
			if (collidersCount > 0) {
                // Exactly one overlap and it is the held object counts as free; anything else
                // fails.
                if (isHolding && collidersCount == 1 && checkColliders[0].transform == _holdedObject.GetTransform())
                {

                }else
                {
                    normal = point = lastCheckPoint = Vector3.zero;
                    checkRotation = Quaternion.identity;
                    return false;
                }
			}

			RaycastHit hitInfo;
			// Launch velocity matches ThrowRobotBreakJoint's: local throwVelocity in world space
			// plus her velocity.
			var isHit = ThrowObjectPathUtility.BoxCastAllPath (_throwOutPoint, transform.TransformDirection(config.throwVelocity) + rigidbodyController.realVelocity, -AxisUtility.ToVector(Gravity.globalUpAxis) * Gravity.globalGravityValue, Vector3.one * radius, checkRotation, timeSpan, deltaTime, out hitInfo, out lastCheckPoint, layers);
			if (isHit) {
				point = hitInfo.point;
				normal = hitInfo.normal;
			} else {
				normal = point = Vector3.zero;
			}

			return isHit;
		}

		/// <summary>
		/// Local offset applied to the root body each fixed update by UpdateRootPosition.
		/// </summary>
		private Vector3 _rootBodyPos;

		private bool _updateBodyPosFlag = true;

		/// <summary>
		/// Turning on restarts the coroutine and resets the offset to zero; turning off stops it,
		/// leaving the body where it was.
		/// </summary>
		public void SetUpdateBodyPosFlag(bool flag) {
			_updateBodyPosFlag = flag;
			if (flag) {
                _rootBodyPos = Vector3.zero;
                StopCoroutine("UpdateRootPosition");
				StartCoroutine ("UpdateRootPosition");
			} else {
				StopCoroutine ("UpdateRootPosition");
			}
		}

		private bool _isBodySkewing;

		/// <summary>
		/// Lowers or raises the visual root body so it eases over steps while the physics body
		/// stays put; sets isBodySkewing while an offset is being corrected.
		/// </summary>
		private void UpdateBodyPosition(float deltaTime) {
			_isBodySkewing = false;

			if (_updateBodyPosFlag) {
			

				float y = _rootBodyTransform.localPosition.y;
				// Ray from 0.1 above the feet, down to maxStepHeight below.
				if (Physics.Raycast (transform.position + transform.up * 0.1f, - transform.up, out _tempHit, (_config.maxStepHeight + 0.1f), _config.groundLayers)) {
					float distance = _tempHit.distance - 0.1f;
					// Ground lower than the body: the body falls with acceleration 10, clamped
					// between ground and feet. Example: ground 0.2 below, y = 0 gives 0.2 > 0.01,
					// so the body drops until y reaches −0.2.
					if (distance + y > 0.01f ) {
						_isBodySkewing = true;

						float newMoveHeight = _rootBodyTransform.position.y;

						_bodyMoveSpeed -= 10f * deltaTime;
						newMoveHeight = Mathf.Clamp(newMoveHeight + _bodyMoveSpeed * deltaTime, transform.position.y - distance, transform.position.y);
						y = transform.InverseTransformPoint (transform.position.x, newMoveHeight, transform.position.z).y;
				} else if (distance + y < -0.01f) {
						_isBodySkewing = true;

						float newMoveHeight = _rootBodyTransform.position.y;
						_bodyMoveSpeed = config.rootBodyRestoreSpeed; 
						newMoveHeight = Mathf.Clamp (newMoveHeight + _bodyMoveSpeed * deltaTime, newMoveHeight, transform.position.y);

						y = transform.InverseTransformPoint (transform.position.x, newMoveHeight, transform.position.z).y;

					}  else {
                        _bodyMoveSpeed = 0f;
                    }
				} else {
					// No ground within step range: restores toward zero.
					y = Mathf.Clamp (y + _config.rootBodyRestoreSpeed * Time.deltaTime, y, 0f);
				}
					
				_rootBodyPos = new Vector3 (0f, y, 0f);
			}
		}
		#endregion

		private WaitForFixedUpdate _waitForFixedUpdate = new WaitForFixedUpdate();

		/// <summary>
		/// Applies the offset after each physics step, so it survives physics moving the transform.
		/// </summary>
		private IEnumerator UpdateRootPosition() {
	
			while (true) {				
				_rootBodyTransform.localPosition = _rootBodyPos;
				yield return _waitForFixedUpdate;
			}
		}

		private bool _isDoFindInteractiveObj = true;

        /// <summary>
        /// Order matters: ground, blocking and danger checks feed the input vector and states, and
        /// base.OnUpdate runs the current state last.
        /// </summary>
        public override void OnUpdate(float deltaTime)
        {
			CheckGround ();
            CheckCanMoveWithInputVector(); 
            UpdateDangerState();

			UpdateBodyPosition (Time.deltaTime);

            // Uses the stick values from OnUpdateInput and the camera rotation from the last
            // LateUpdate, so input is one frame behind the camera.
            NormalInputVectorUpdate(_horizontal, _forward, _lookRotation);
            // Turn rate depends on horizontal speed through a config curve.
            _rigidbodyController.rotationYSPeed = _config.turnSpeedCurve.Evaluate(_rigidbodyController.GetHorzontalVelocity().magnitude);

			// Interactables are searched at most every 0.1 s.
			if (_isDoFindInteractiveObj) {
				_timeSinceLastCheck += Time.deltaTime;
				if (_timeSinceLastCheck > 0.1f) {
					_timeSinceLastCheck = 0f;
					interactiveObject = CanInteract ();
				}
			} 

			if (interactiveObject != null) {
				if (!interactiveObject.enabled) {
					interactiveObject = null;
				}
			}

			// crouchFactor 1 is full standing; the force-stand lock lifts then.
			if (_isForceStandingUp) {
				if (_animatorController.crouchFactor >= 1f) {
					_isForceStandingUp = false;
				}
			}
            
            base.OnUpdate(deltaTime);
        }

		protected override void OnUpdateInput (float deltaTime)
		{	
			if (_isAllowInput) {
				base.OnUpdateInput (deltaTime);
				
				_inputManager.OnUpdate(deltaTime);

				_horizontal = InputController.move.x;
				_forward = InputController.move.y;


				if (_isAllowChangePose) {
					// Pose changes only when the crouch blend is at either end, never
					// mid-transition.
					if (_animatorController.crouchFactor <= 0.01f || _animatorController.crouchFactor >= 0.99f) {
						if (InputController.crouchTrigger && !_isForceStandingUp) {
							pose = MovePose.Crouch;
						} else {
							pose = MovePose.Normal;
						}
					}
				}
			} else {
				_horizontal = 0f;
				_forward = 0f;
			}
		}

        private void InitGirlStates()
        {
            _idleState = new GirlIdleState(this);
            _moveState = new GirlMoveState(this);
            _climbState = new GirlClimbState(this);
            _fallState = new GirlFallState(this);
			_jumpOnSpotState = new GirlJumpOnSpotState (this, _config.JumpOnSpotUpSpeed);
            _climbDownState = new GirlClimbDownState(this, _config.edgeDistance);
            _idleHoldingState = new GirlIdleHoldingState(this);
			_interactState = new GirlInteractState (this);
			_putCubyOnState = new GirlPutObjectOnState (this);
			_throwCubyState = new GirlThrowObjState (this);
			_turnOnSpotState = new GirlTurnOnSpotState (this);
			_moveFastTurnState = new GirlFastTurnState (this);
			_sideMoveState = new GirlEnterSidewaysState (this);
			_jumpForwardState = new GirlJumpForwardState (this);
			// The turn-then-jump state reuses the same turn and jump instances, so their fields
			// are shared with direct use.
			_jumpAfterTurnState = new GirlSquence (this, _turnOnSpotState, _jumpForwardState);
            _moveHoldingState = new GirlMoveHoldingState(this);
			_turnOnSpotHoldingState = new GirlTurnOnSpotHoldingState (this);
			_climbHoldingState = new GirlClimbHoldingState (this);
            _climbDownHoldingState = new GirlClimbDownHoldingState(this);

        }

        /// <summary>
        /// States are built here, before Start sets the first state.
        /// </summary>
        private void Awake()
        {
            InitGirlStates();
            _inputManager = new GirlInputManager();
			_rotationController.forceRotationSameWithCamera = false;
        }

        // Use this for initialization
        void Start()
        {
			// Config values are loaded here, then idle becomes the starting state.
			_fallHorizontalFactor = _config.defaultFallHorzontal;
			currentState = _idleState;
			_lastState = GirlStates.Idle;
			_rigidbodyController.acceleratedSpeed = _config.acceleratedSpeed;
			_rigidbodyController.stopAcceleratedSpeed = _config.acceleratedSpeedForStop;
			_lastCheckInDanger = Time.time;
			_animatorController.cubyAgent = _cubyAgent;
			SetUpdateBodyPosFlag (true);
        }

		/// <summary>
		/// Restarts root-body updating after re-enabling if it was on.
		/// </summary>
		void OnEnable() {
			if (_updateBodyPosFlag) {
				StartCoroutine ("UpdateRootPosition");
			}
		}

		void OnDisable() {
			StopCoroutine ("UpdateRootPosition");
		}

		/// <summary>
		/// Physics following of the held object runs after the base physics step.
		/// </summary>
		protected override void FixedUpdate ()
		{
			base.FixedUpdate ();
			UpdateHoldedObjByPhysic ();		
		}

		//this is in FixedUpdate()
		private void UpdateHoldedObjByPhysic() {
			// Moves the held rigidbody to keep the stored offset from the attach point, then
			// refreshes the offset from where the object is now.
			if (_isUpdateHoldedObjByPhysic) {
				_holdedObject.GetRigidbody().MovePosition(_cubyAgent.transform.position - _holdedObjPosOffset);  
				_holdedObjPosOffset = _cubyAgent.transform.position - _holdedObject.GetTransform().position;
			}
		}

		/// <summary>
		/// After root motion is applied, adds the platform's horizontal velocity so she rides
		/// moving blocks.
		/// </summary>
		protected override void OnAnimatorMove ()
		{
			base.OnAnimatorMove ();
            if (_isAddMoveBlockVelocity)
            {
                _rigidbodyController.realVelocity += Vector3.ProjectOnPlane(movePlatformVelocity, _rigidbodyController.upVector);
                animatorController.adjustAdditionalVelocity = movePlatformVelocity;
            }
		}

        private Quaternion _lookRotation;

        /// <summary>
        /// Camera rotation is read after all updates so the next frame's input matches the camera.
        /// </summary>
        void LateUpdate()
        {
            _lookRotation = Camera.main.transform.rotation;
        }
 
        /// <summary>
        /// Only the camera's yaw is used. Example: yaw 90°, stick forward (0, 0, 1) becomes world
        /// (1, 0, 0).
        /// </summary>
        private void NormalInputVectorUpdate(float horzontial, float forward, Quaternion rotation)
        {
            Vector3 input = new Vector3(horzontial, 0f, forward);
            rotation = Quaternion.Euler(0f, rotation.eulerAngles.y, 0f);
            _inputVector = rotation * input;
        }

		/// <summary>
		/// Finds ground with a sphere and the block under the centre with a ray; grounded uses a
		/// larger tolerance once already grounded.
		/// </summary>
		private void CheckGround() {
			_centerGrounded = false;
			// Sphere radius r is 0.08 under the collider's, cast from height 2r, so its bottom
			// starts r above the feet when the collider is centred on the up axis.
			float radius = _colliderController.radius - 0.08f;
			float top = radius * 2f;
			bool groundFind = Physics.SphereCast (transform.TransformPoint(_colliderController.center) + _rigidbodyController.upVector * (top - _colliderController.center.y), radius, - _rigidbodyController.upVector, out _groundHit, top * 2f, groundLayers);
			if (groundFind) {
				// Travel under 2r − r + maxStepHeight puts the sphere bottom at most maxStepHeight
				// below the feet; in the air maxStepHeightInAir is used instead.
				if (grounded) {
					groundFind = _groundHit.distance < top + _config.maxStepHeight - radius;
				} else {
					groundFind = _groundHit.distance < top - radius + _config.maxStepHeightInAir;
				}

                // Short centre ray from 0.01 above the feet; it alone decides which block she
                // stands on.
                _centerGrounded = Physics.Raycast(transform.position + _rigidbodyController.upVector * 0.01f, 
                    -_rigidbodyController.upVector, 
                    out _tempHit, 
                    0.08f + _config.maxStepHeight, 
                    groundLayers);
			}
				
			if (_centerGrounded) {
				// GetComponent runs only when the rigidbody underneath changes.
				if (_lastBlockRigidbody != _tempHit.collider.attachedRigidbody) {
					
					_lastBlockRigidbody = _tempHit.collider.attachedRigidbody;
					if (_lastBlockRigidbody) {
						_currentBlock = _lastBlockRigidbody.GetComponent<BlockRigidbody> ();
					} else {
						_currentBlock = null;
					}
				}
			} else {
				_lastBlockRigidbody = null;
				_currentBlock = null;
			}

			_grounded = groundFind;
		}
			
		private RaycastHit _tempHit;
        private bool _isCanMoveInputDirection;

		/// <summary>
		/// Casts a thinner capsule along the input; a close, fixed or kinematic surface facing the
		/// input within moveStopAngle blocks movement in that direction.
		/// </summary>
		private void CheckCanMoveWithInputVector() {
			
			// Small input (squared ≤ 0.1) is never blocked.
			if (inputVector.sqrMagnitude > 0.1f) {
				float radius = colliderController.radius - 0.2f;
				float bottomLength = _config.maxStepHeight + radius;
				float topLength = colliderController.height - radius;

				bool hitAvailable = Physics.CapsuleCast (transform.position + transform.up * bottomLength,
					                    transform.position + transform.up * topLength, radius, inputVector, out _tempHit, GetMoveStopDistance() * 2f, groundLayers & ~Layers.Masks.BiontSmoothCollider);
				// Compared with the current stop distance, which is larger while already blocked.
				if (hitAvailable && _tempHit.distance <= _moveStopDistanceReally) {
					var rigidbody = _tempHit.collider.attachedRigidbody;
					// Dynamic rigidbodies do not block; she can push into them.
					if (rigidbody == null || rigidbody.isKinematic) {
						if (Vector3.Angle (-inputVector, Vector3.ProjectOnPlane (_tempHit.normal, _rigidbodyController.upVector)) <= config.moveStopAngle) {
							// Once blocked, the threshold grows by 10% so small movements do not
							// toggle the state.
							_moveStopDistanceReally = GetMoveStopDistance () * 1.1f;
                            _isCanMoveInputDirection = false;
							return;
						}
					}
				} 

                _isCanMoveInputDirection = true;
				_moveStopDistanceReally = GetMoveStopDistance ();
			} else {
				_isCanMoveInputDirection = true;
				_moveStopDistanceReally = GetMoveStopDistance ();
			}
		}

		/// <summary>
		/// Holding uses its own stop distance, since the object sticks out.
		/// </summary>
		private float GetMoveStopDistance() {
			return isHolding ? _config.moveStopDistanceHolding : _config.moveStopDistance;
		}

		private void UpdateDangerState() {
			if (Time.time - _lastCheckInDanger > _config.checkDangerousObjDalay) {
				// Passes −0.1 while already in danger and 0 otherwise.
				var offsetY = _isInDanger ? -0.1f : 0f;
				_isInDanger = DangerousObject.IsInDanger (transform.position, offsetY);
				_lastCheckInDanger = Time.time;
				_animatorController.SetInDangerState (_isInDanger);
			}
		}

		private GirlState _idleState;
		private GirlState _moveState;
		private GirlState _climbState;
		private GirlState _fallState;
        private GirlState _climbDownState;
		private GirlState _jumpOnSpotState;
		private GirlState _idleHoldingState;
		private GirlState _interactState;
		private GirlState _putCubyOnState;
		private GirlState _throwCubyState;
		private GirlState _turnOnSpotState;
		private GirlState _moveFastTurnState;
		private GirlState _sideMoveState;
		private GirlState _jumpForwardState;
		private GirlState _jumpAfterTurnState;
        private GirlState _moveHoldingState;
		private GirlState _turnOnSpotHoldingState;
		private GirlState _climbHoldingState;
        private GirlState _climbDownHoldingState;

        /// <summary>
        /// Bottom contacts raise onLand. Other contacts may knock the held object loose when
        /// something lands on it from above.
        /// </summary>
        private void OnCollisionEnter(Collision collision) {
			ContactPoint point;
			for (int i = 0; i < collision.contacts.Length; i++) {
				point = collision.contacts [i];
				// A contact below 0.06 in local height counts as the feet.
				if (transform.InverseTransformPoint (point.point).y < 0.06f) {
					//bottom
					if (onLand != null) {
						onLand (collision.relativeVelocity);
					}
					return;
				}
			}

			// Knock-off is not checked while climbing down.
			if (_holdedObject != null) {
                if (_lastState != GirlStates.ClimbDown)
                {
                    AnimatorStateInfo currentInfo = _animator.GetCurrentAnimatorStateInfo(AnimatorMirror.baseLayer);
                    // Skipped during put-on and climb-down retake animations.
                    if (currentInfo.IsName("Base Layer.PuRobotOn.StandPutOnPlatform")
                        || currentInfo.IsName("Base Layer.PuRobotOn.CrouchPutOnPlatform")
                        || currentInfo.IsName("Base Layer.Actions.ClimbDown.StandClimbDownResetTakeCuby"))
                    {
                        return;
                    }

                    // While throwing or jumping on the spot, static colliders cannot knock the
                    // object off.
                    if (_lastState == GirlStates.ThrowCuby|| _lastState == GirlStates.JumpOnSpot)
                    {
                        if (collision.rigidbody == null)
                        {
                            return;
                        }
                    }

                    // Layer 16 hits matter only from a non-kinematic rigidbody moving more than 1
                    // along up.
                    if (collision.collider.gameObject.layer == Layers.UnattackableCollider)
                    {
                        var rigidbody = collision.rigidbody;
                        if (!rigidbody || rigidbody.isKinematic || Mathf.Abs(Vector3.Dot(rigidbody.velocity, rigidbodyController.upVector)) <= 1f)
                        {
                            return;
                        }
                    }

                    for (int i = 0; i < collision.contacts.Length; i++)
                    {
                        point = collision.contacts[i];
                        if (point.thisCollider.transform == _cubyAgent)
                        {
                            // A hit on the attach point with a normal within 50° of up drops the
                            // object, sends it back against the impact and nudges it 0.2 forward.
                            if (Vector3.Angle(point.normal, rigidbodyController.upVector) < 50f)
                            {
                                Rigidbody holdedRigidbody = holdedObject.GetRigidbody();
                                ForceStopHold();
                                holdedRigidbody.velocity = -collision.relativeVelocity;
                                holdedRigidbody.MovePosition(holdedRigidbody.position + transform.forward * 0.2f);
                                break;
                            }
                        }
                    }
                }
				
			}
			 
		}

		/// <summary>
		/// Keeps her between minDistance and maxDistance of the interactable, facing it, at her own
		/// height. Example: min 0.5, max 1.0, object 1.5 away: target 1.0 from the object; 0.3
		/// away: 0.5; in between: stay.
		/// </summary>
		public void UseDefaultAdjustInfo(float minDistance, float maxDistance) {
			if (interactiveObject) {

				var standPosition = Vector3.zero;
				var offset = Vector3.ProjectOnPlane (interactiveObject.transform.position - transform.position, _rigidbodyController.upVector);

				//when distance in min, offset = zero , robot would tran round
				if (offset == Vector3.zero) {                    
					// Standing exactly on it gives no direction, so forward is used.
					offset = transform.forward * minDistance;
				}

				if (offset.sqrMagnitude > Mathf.Pow(maxDistance, 2f)) {
						standPosition = interactiveObject.transform.position - offset.normalized * maxDistance;
				} else if (offset.sqrMagnitude <= Mathf.Pow(minDistance, 2f)) {
						standPosition = interactiveObject.transform.position - offset.normalized * minDistance;
					} else {
						standPosition = transform.position;
					}
    
				var targetPosition = Vector3.Project (transform.position, _rigidbodyController.upVector) + Vector3.ProjectOnPlane(standPosition, _rigidbodyController.upVector);
				var targetRotation = Quaternion.LookRotation(offset, _rigidbodyController.upVector);
				SetAnimationAdjustInfo (targetPosition, targetRotation);

			}
		}

		public void SetAnimationAdjustInfo(Vector3 position, Quaternion rotation) {
			_animatorController.adjustTargetPosition = position;
			_animatorController.adjustTargetRotation = rotation;
		}

		/// <summary>
		/// Enables or disables the collider on the attach point.
		/// </summary>
		public void SetHoldRobotCollider(bool enabled) {
			_cubyAgent.GetComponent<Collider>().enabled = enabled;
		}

		/// <summary>
		/// Only searched while grounded.
		/// </summary>
		private InteractiveObject CanInteract() {
			InteractiveObject obj = null;
			if (grounded) {
				obj = InteractiveObject.FindInteractiveTarget (transform, _pose, isHolding);
			}
			return obj;
		}

		public void SetPressPosition(Vector3 position) {
			_animatorController.SetPressPosition (position);
		}

		public void SetObjectIsOnHigh(bool isOnHigh) {
			_animatorController.SetObjectIsOnHigh (isOnHigh);
		}

		/// <summary>
		/// Prepares per type: pick-up measures height, Protal forces standing and raises
		/// onTransferStart with the adjust targets, Press locks pose; then plays the animation and
		/// records the type.
		/// </summary>
		public void PlayInteractAnimation(InteractAnimationType type) {
			switch (type) {
			case InteractAnimationType.TakeUp:
				TakeUpAnimationPrepare ();
				break;
			case InteractAnimationType.Protal:
				ForceStandUp ();
				if (onTransferStart != null) {
					onTransferStart (animatorController.adjustTargetPosition, animatorController.adjustTargetRotation);
				}
				break;
			case InteractAnimationType.Press:
				isAllowChangePose = false;
				break;
			default:
				break;
			}
			_animatorController.PlayInteractAnimation (type, false);
			_interactType = type;
		}

        /// <summary>
        /// Releases and puts the hand down at once.
        /// </summary>
        public void ForceStopHold()
        {
            EndHold();
			_animatorController.PutHoldHandDown();
        }

		/// <summary>
		/// Fails if already holding. Parents the object to the attach point and makes its rigidbody
		/// kinematic without interpolation.
		/// </summary>
		public bool TryStartHold(ICanBeHoldObject obj) {
			if (_holdedObject != null) {
				return false;
			}
			_holdedObject = obj;
			var t = obj.GetTransform ();
            t.parent = _cubyAgent;
            var r = obj.GetRigidbody();
            if (r)
            {
                r.isKinematic = true;
                r.interpolation = RigidbodyInterpolation.None;
            }

            obj.HoldStart(this);
			_isUpdateHoldedObjByPhysic = false;

            animatorController.SetHoldState(true);
			return true;
		}

		/// <summary>
		/// Unparents, resets scale to one, turns off the attach collider and notifies the object;
		/// does nothing when not holding.
		/// </summary>
		public void EndHold() {
			if (isHolding) {
				var t = _holdedObject.GetTransform ();
                t.parent = null;
				t.localScale = Vector3.one;

				SetHoldRobotCollider (false);
				_holdedObject.HoldEnd ();
				_holdedObject = null;

				_isUpdateHoldedObjByPhysic = false;
			}
		}

		/// <summary>
		/// to do when take up animation start for check height
		/// </summary>
		private void TakeUpAnimationPrepare() {

			// Objects within 0.6 vertically are low. Otherwise a platform ray checks whether one
			// is near; she stops short by her collider radius and gravity is switched off.
			CubyAdjustSMB.InteractintingObject = _interactiveObject.transform;
			bool isLowFloor = Vector3.Project (_interactiveObject.transform.position - transform.position, _rigidbodyController.upVector).sqrMagnitude <= 0.6f * 0.6f;
			if (!isLowFloor) {				
				RaycastHit tempHit;
				bool nearWithPlatform = false;
				var horizontalOffset = Vector3.ProjectOnPlane (_interactiveObject.transform.position - transform.position, _rigidbodyController.upVector);
				if (Physics.Raycast (transform.position + _rigidbodyController.upVector * 0.5f, horizontalOffset, out tempHit, ScriptableAssetSingletonWithEditor<InteractiveSettings>.instance.cuby.platformNearDistance, groundLayers)) {
					nearWithPlatform = true;

					var targetDistance = tempHit.distance - _colliderController.radius;
					_animatorController.adjustTargetPosition = transform.position + horizontalOffset.normalized * targetDistance;
				}
				_animator.SetBool ("RobotNear", nearWithPlatform);
				_rigidbodyController.isUseGravity = false;
			}
			_animator.SetBool ("RobotInFloor", isLowFloor);

			var rigidbody = _interactiveObject.GetComponent<Rigidbody> ();
			if (rigidbody) {
				rigidbody.angularVelocity = Vector3.zero;
			}
				
		}

		/// <summary>
		/// Raises onTransferEnd whatever isSuccess is.
		/// </summary>
		public void TransportEnd(bool isSuccess) {
			if (onTransferEnd != null) {
				onTransferEnd ();
			}
		}

        #region interface implemention
        /// <summary>
        /// onLand receives the collision's relative velocity.
        /// </summary>
        public event System.Action<Vector3> onLand;
        public event System.Action onThrowCubyStart;
        public event System.Action onThrowCubyEnd;
        public event System.Action onCubyThrowed;
		public event System.Action<Vector3, Quaternion> onTransferStart;
		public event System.Action onTransferEnd;
        public event System.Action<InteractiveObject> onInteractiveTargetChanged;
		public event System.Action<Vector3 /*targetForward*/, bool /*isLeftLeg*/> onEnterSideway;
		public event System.Action onExitSideway;

		public event System.Action<Vector3 /*targetForward*/> onFootLand;
		#endregion

		/// <summary>
		/// Starts physics following of the held object.
		/// </summary>
		private void UpdateByPhysic() {
			StartUpdateHoldedObjByPhysic ();
		}

		/// <summary>
		/// Raises onFootLand at most once per 0.2 s, with velocity relative to the platform.
		/// </summary>
		private void FootLand() {
			if (Time.time - _lastFootLandTime >= 0.2f) {
				if (onFootLand != null) {
					onFootLand (rigidbodyController.velocity - movePlatformVelocity);
				}
				_lastFootLandTime = Time.time;
			}
		}
			
	}
}
