// The heroine's jobs through the boot scene's heroine: keys through the input actions, frames,
// root motion and animation events sent by the host as the clips would, contacts from the physics
// step. Levels are boxes and objects placed around her on the boot scene's floor (top at y = 0).
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using CydaLin;
using Play;
using UnityEngine;
using Xunit;
using Z;
using Z.Player;
using static Game.Tests.HeroineLevel;

namespace Game.Tests
{
	/// <summary>
	/// Tests the heroine through the boot scene's heroine: she is driven by keys, and the animation
	/// side is driven by root motion, animator floats and events sent by hand.
	/// </summary>
	public class HeroineTests : SceneTest
	{
		readonly BootScene.Refs _r;
		readonly Girl _girl;
		readonly GirlCharacter _c;
		readonly Animator _a;
		/// <summary>
		/// The states she passed through, each noted once in a row and cleared after setup, so
		/// tests can compare whole transition sequences.
		/// </summary>
		readonly List<string> _seen = new List<string>();

		/// <summary>
		/// Each test builds the boot scene, waits up to 2000 frames for play to start, lets 5
		/// frames settle, then clears _seen.
		/// </summary>
		public HeroineTests()
		{
			_r = BootScene.Build();
			_girl = _r.girl;
			_c = _r.character;
			_a = _r.animator;
			TestHost.Until(() => _r.game.currentState == _r.game.playingState, 2000);
			Step(5);
			_seen.Clear();
		}

		// ---------------------------------------------------------------- helpers

		string State => _c.currentState == null ? "none" : _c.currentState.GetType().Name.Replace("Girl", "").Replace("State", "");

		Vector3 Position => _girl.transform.position;

		/// <summary>
		/// The private transform that carried cubes are parented to.
		/// </summary>
		Transform Agent => (Transform)BootScene.Get(_c, "_cubyAgent");

		Vector3 Flat(Vector3 v) => Vector3.ProjectOnPlane(v, Vector3.up);

		// One frame at a time, noting each state the heroine passes through.
		void Step(int frames = 1)
		{
			for (int i = 0; i < frames; i++)
			{
				EngineHost.Step();
				// A state is noted only when it differs from the last one, so a state held for
				// many frames shows once.
				if (_seen.Count == 0 || _seen[_seen.Count - 1] != State)
					_seen.Add(State);
			}
		}

		/// <summary>
		/// Checks before each step and again at the end, so a condition already true costs no
		/// frame.
		/// </summary>
		bool Until(Func<bool> done, int frames = 300)
		{
			for (int i = 0; i < frames && !done(); i++)
				Step();
			return done();
		}

		// A press for one frame; the heroine reads the frame's buttons on the next one.
		void Tap(KeyCode key)
		{
			// The release frame lets her read the press on the frame after it.
			EngineHost.SetKey(key, true);
			Step();
			EngineHost.SetKey(key, false);
			Step();
		}

		// The movement key whose stick direction, seen from the camera, lies nearest a world one.
		static KeyCode Toward(Vector3 direction) => Array.Find(new[] { KeyCode.W, KeyCode.S, KeyCode.D, KeyCode.A }, k => Vector3.Angle(Stick(k), direction) < 45.01f);

		/// <summary>
		/// The camera's forward is flattened; Cross(up, f) gives its right, so with f = (0, 0, 1) D
		/// gives (1, 0, 0).
		/// </summary>
		static Vector3 Stick(KeyCode key)
		{
			Transform cam = Camera.main.transform;
			Vector3 f = Vector3.ProjectOnPlane(cam.forward, Vector3.up).normalized, r = Vector3.Cross(Vector3.up, f);
			return key == KeyCode.W ? f : key == KeyCode.S ? -f : key == KeyCode.D ? r : -r;
		}

		// An animation event, sent as the playing clip sends it.
		void Event(string name) => _a.gameObject.SendMessage(name);

		/// <summary>
		/// Layer 0 is the base layer; callers pass 3 for the arm-only layer.
		/// </summary>
		bool Playing(string state, int layer = 0) => _a.GetCurrentAnimatorStateInfo(layer).IsName(state);

		// ---------------------------------------------------------------- J19 Girl

		[Fact]
		public void Girl_SuspendsAtAPose_StartsPlaying_AndIsTransported()
		{
			var events = new List<string>();
			_girl.onSuspend += () => events.Add("suspend");
			_girl.onStartPlaying += () => events.Add("start");
			_girl.onTransport += () => events.Add("transport");
			Rigidbody body = _girl.GetComponent<Rigidbody>();

			// While suspended she has no state, her body is kinematic and the animator is off, but
			// she is held at the given pose.
			_girl.Suspend(new Vector3(2f, 0f, 3f), Quaternion.Euler(0f, 90f, 0f));
			Step(5);
			Assert.Equal(("none", true, false), (State, body.isKinematic, _a.enabled));
			Assert.Equal(new Vector3(2f, 0f, 3f), Position);

			_girl.StartPlaying();
			Step();
			Assert.Equal(("Idle", false, true), (State, body.isKinematic, _a.enabled));
			Assert.True(Playing("Base Layer.Locomotion.Idle.StandIdle"));
			// On starting play she keeps the 90-degree yaw she was suspended with.
			Assert.Equal(90f, _girl.transform.eulerAngles.y, 1);

			_girl.Transport(new Vector3(-1f, 0f, 5f), Quaternion.Euler(0f, 90f, 0f));
			Assert.Equal(new Vector3(-1f, 0f, 5f), Position);
			// Each of the three calls raised its own event, in order.
			Assert.Equal(new[] { "suspend", "start", "transport" }, events);
		}

		[Fact]
		public void HardLanding_LosesHealthByTheLandHurtCurve()
		{
			Vector3 landing = Vector3.zero;
			_girl.onLand += v => landing = v;
			// From 6 m under gravity 10 she lands at about sqrt(2 · 10 · 6) ≈ 10.95 m/s, inside
			// the 10 to 11.5 range checked.
			_girl.Transport(new Vector3(0f, 6f, 1f), Quaternion.identity);
			Step(2);
			Assert.Equal("Fall", State);

			Assert.True(Until(() => landing != Vector3.zero));
			var curve = (AnimationCurve)BootScene.Get(_girl, "_landHurtCurve");
			Assert.InRange(-landing.y, 10f, 11.5f);
			// Health left equals 1 minus the curve at the landing speed.
			Assert.Equal(1f - curve.Evaluate(-landing.y), _girl.health.percentage, 3);
			Assert.True(_girl.health.percentage < 0.8f);
		}

		[Fact]
		public void FastLanding_SunkDeeperThanHerRadiusInOneStep_StillHurtsByTheLandHurtCurve()
		{
			// from 15 m the landing step takes her 0.31 m into the floor, past her 0.25 m radius
			Vector3 landing = Vector3.zero;
			// From 15 m she lands at about sqrt(300) ≈ 17.3 m/s, and the curve there takes all her
			// health.
			_girl.onLand += v => landing = v;
			_girl.Transport(new Vector3(0f, 15f, 1f), Quaternion.identity);

			Assert.True(Until(() => landing != Vector3.zero, 150));
			var curve = (AnimationCurve)BootScene.Get(_girl, "_landHurtCurve");
			Assert.InRange(-landing.y, 17f, 18f);
			Assert.Equal(1f - curve.Evaluate(-landing.y), _girl.health.percentage, 3);
			Assert.True(_girl.health.isDead);
		}

		[Fact]
		public void Pause_IgnoresTheStick_UntilResumed()
		{
			// Escape opens the pause menu, which stops time.
			Tap(KeyCode.Escape);
			Assert.Equal(0f, Time.timeScale);
			EngineHost.SetKey(KeyCode.W, true);
			Step(10);
			// While paused a held key gives no input vector.
			Assert.Equal(Vector3.zero, _c.inputVector);

			_r.game.Resume();
			Assert.True(Until(() => _r.game.currentState == _r.game.playingState));
			Step(2);
			Assert.NotEqual(Vector3.zero, _c.inputVector);
		}

		// ---------------------------------------------------------------- J20 Health

		[Fact]
		public void Health_RegeneratesAfterItsDelay_DiesAndResurges()
		{
			Health health = _girl.health;
			var events = new List<string>();
			// Keeps an event only when it differs from the last, so per-frame gains during
			// regeneration show once.
			Action<string> note = e => { if (events.Count == 0 || events[events.Count - 1] != e) events.Add(e); };
			health.onLoseHealth += h => note("lose");
			health.onGainHealth += h => note("gain");
			health.onDead += h => note("dead");
			health.onResurge += h => note("resurge");

			health.LoseHealth(0.5f);
			// Nothing returns during the first 2.9 seconds; by 4.0 the delay has ended and
			// regeneration has brought her to about 0.7.
			EngineHost.StepSeconds(2.9f);
			Assert.Equal(0.5f, health.percentage);
			EngineHost.StepSeconds(1.1f);
			Assert.InRange(health.percentage, 0.68f, 0.71f);

			health.Kill();
			Assert.True(health.isDead);
			health.FullyResurge();
			Assert.Equal(1f, health.percentage);
			// FullyResurge raises resurge and then a gain.
			Assert.Equal(new[] { "lose", "gain", "lose", "dead", "resurge", "gain" }, events);
		}

		// ---------------------------------------------------------------- J21 Locomotion

		[Fact]
		public void Stick_TurnsHerOnTheSpot_ThenRunsAlongTheCameraYaw_AtTheCurveSpeed()
		{
			// Turning the camera makes each key's world direction diagonal, which the nonzero x ·
			// z check confirms.
			EngineHost.MoveMouse(new Vector2(30f, 0f));
			Step(2);
			KeyCode back = Toward(-_girl.transform.forward);
			Vector3 stick = Stick(back);
			Assert.NotEqual(0f, stick.x * stick.z, 2);

			EngineHost.SetKey(back, true);
			Assert.True(Until(() => _girl.velocity.magnitude > 2.95f));
			// From standing, a stick behind her first turns her on the spot, then she runs.
			Assert.Equal(new[] { "Idle", "TurnOnSpot", "Move" }, _seen);
			Assert.Equal(0f, Vector3.Angle(stick, _girl.velocity), 0);
			// Her run speed is the move curve at full stick.
			Assert.Equal(_c.config.moveSpeedCurve.Evaluate(1f), _girl.velocity.magnitude, 1);

			EngineHost.SetKey(back, false);
			Assert.True(Until(() => State == "Idle"));
			Assert.Equal(Vector3.zero, Flat(_girl.velocity));
		}

		[Fact]
		public void Crouch_IsHeldByTheButton_AndSlowsHerToTheCrouchCurve()
		{
			// Mouse button 0 held is crouch.
			EngineHost.SetMouseButton(0, true);
			Step(30);
			Assert.True(_girl.isCrouch);
			Assert.Equal(0f, _a.GetFloat("MoveStyle"), 2);
			EngineHost.SetKey(Toward(_girl.transform.forward), true);
			Step(60);
			Assert.Equal(_c.config.crouchSpeedCurve.Evaluate(1f), _girl.velocity.magnitude, 1);

			EngineHost.SetMouseButton(0, false);
			Step(60);
			Assert.False(_girl.isCrouch);
			// Released, she stands and runs at the full move curve speed again.
			Assert.Equal(_c.config.moveSpeedCurve.Evaluate(1f), _girl.velocity.magnitude, 1);
		}

		[Fact]
		public void ReversingAtSpeed_TurnsFastByTheClipsRotation()
		{
			Vector3 start = _girl.transform.forward;
			KeyCode on = Toward(start), back = Toward(-start);
			EngineHost.SetKey(on, true);
			Assert.True(Until(() => _girl.velocity.magnitude > 2.9f));
			EngineHost.SetKey(on, false);
			EngineHost.SetKey(back, true);
			// Reversing the stick at speed starts a fast turn instead of a plain turn.
			Step(2);
			Assert.Equal("FastTurn", State);

			// the clip, once playing, turns her half round in half a second toward its side
			for (int i = 0; i < 60 && State == "FastTurn"; i++)
			{
				const string clip = "Base Layer.Locomotion.MovingStop.StandMovingFastTurn";
				// The playing clip's side gives the sign of the turn: -1 for left, 1 for right, 0
				// until either plays.
				float side = Playing(clip + "Left") ? -1f : Playing(clip + "Right") ? 1f : 0f;
				// 360 degrees per second for the clip's side, about 180 over half a second.
				_a.SetRootMotion(Vector3.zero, Quaternion.Euler(0f, side * 360f * EngineHost.frameTime, 0f));
				Step();
			}
			_a.SetRootMotion(Vector3.zero, Quaternion.identity);
			Step(10);
			Assert.Equal("Move", State);
			// Past 175 degrees, she has reversed.
			Assert.True(Vector3.Angle(start, _girl.transform.forward) > 175f);
		}

		// ---------------------------------------------------------------- J22 Jumps

		[Fact]
		public void JumpOnTheSpot_TakesOffByTheStateHook_LandsAndEndsOnTheClipsEvent()
		{
			bool landed = false;
			_girl.onLand += v => landed = true;
			Tap(KeyCode.Space);
			Assert.Equal("JumpOnSpot", State);
			Assert.True(Until(() => _girl.velocity.y > 1f));
			Assert.True(Playing("Base Layer.Airborne.JumpOnSpot"));
			// She takes off at the on-spot up speed with no horizontal speed.
			Assert.Equal(_c.config.JumpOnSpotUpSpeed, _girl.velocity.y, 2);
			Assert.Equal(Vector3.zero, Flat(_girl.velocity));

			Assert.True(Until(() => landed));
			Step();
			// Landing alone does not end the jump; the clip's JumpEnd event does.
			Assert.Equal("JumpOnSpot", State);
			Event("JumpEnd");
			Step();
			Assert.Equal("Idle", State);
		}

		[Fact]
		public void RunningJump_LaunchesAtTheCurveSpeeds_WithTheColliderOnTheJumpingFoot()
		{
			EngineHost.SetKey(Toward(_girl.transform.forward), true);
			Assert.True(Until(() => _girl.velocity.magnitude > 2.9f));
			float speed = _girl.velocity.magnitude;
			Tap(KeyCode.Space);
			Assert.Equal("JumpForward", State);
			Assert.True(Until(() => _girl.velocity.y > 1f));
			// The up and forward launch speeds are the curves at her run speed before the jump.
			Assert.Equal(_c.config.startUpSpeedCurve.Evaluate(speed), _girl.velocity.y, 1);
			Assert.Equal(_c.config.startForwardSpeedCurve.Evaluate(speed), Vector3.Dot(_girl.velocity, _girl.transform.forward), 1);
			Step(3);
			// In the air the collider is moved off its default center, to the jumping foot.
			Assert.NotEqual(_c.colliderController.defaultCenter, _c.colliderController.center);

			Assert.True(Until(() => _c.grounded && Playing("Base Layer.Locomotion.Idle.StandIdle")));
			Event("JumpEnd");
			Step(5);
			Assert.Equal("Move", State);
			// After JumpEnd, with the stick still held, she runs on and the collider is back at
			// its default center.
			Assert.Equal(_c.colliderController.defaultCenter, _c.colliderController.center);
		}

		[Fact]
		public void JumpWithTheStickBehind_TurnsFirst_ThenJumpsTheNewWay()
		{
			Vector3 start = _girl.transform.forward;
			EngineHost.SetKey(Toward(-start), true);
			Step();
			Tap(KeyCode.Space);
			// With the stick behind, the jump starts in the turning state first.
			Assert.Equal("Squence", State);
			Assert.True(Until(() => _girl.velocity.y > 1f));
			Assert.True(Vector3.Angle(-start, _girl.transform.forward) < 1f);
			// She takes off facing the stick's way and moving that way.
			Assert.True(Vector3.Angle(-start, Flat(_girl.velocity)) < 1f);
		}

		[Fact]
		public void TallBarrier_RefusesTheClimb_AndTheJumpHopsInPlace()
		{
			// A box 2.5 high whose near face is 0.4 ahead (center 0.65, depth 0.5): too tall to
			// climb.
			Box(Position + new Vector3(0f, 1.25f, 0.65f), new Vector3(3f, 2.5f, 0.5f));
			EngineHost.SetKey(Toward(_girl.transform.forward), true);
			Step();
			Tap(KeyCode.Space);
			Assert.Equal("JumpForward", State);
			Assert.True(Until(() => _girl.velocity.y > 1f));
			// The state stays JumpForward, but the on-spot clip plays and she rises straight up.
			Assert.True(Playing("Base Layer.Airborne.JumpOnSpot"));
			Assert.Equal(_c.config.JumpOnSpotUpSpeed, _girl.velocity.y, 2);
			Assert.Equal(Vector3.zero, Flat(_girl.velocity));
		}

		// ---------------------------------------------------------------- J23 Climbing

		// A barrier across her way, its face ahead; with the stick on it, jump.
		Vector3 JumpAtBarrier(int layer = 0, float height = 1f, float depth = 1f, float face = 0.4f)
		{
			Vector3 f = _girl.transform.forward;
			// The box's center lies face + depth/2 ahead and half its height up, so it stands on
			// the floor with its near face at face.
			Box(Position + f * (face + depth / 2f) + Vector3.up * height / 2f, new Vector3(3f, height, depth), layer);
			EngineHost.SetKey(Toward(f), true);
			Step();
			Tap(KeyCode.Space);
			// The stick is let go after the jump, so what follows comes from the climb and not the
			// stick.
			EngineHost.SetKey(Toward(f), false);
			return f;
		}

		// The climb clip: its curve keeps the collider off, and after the alignment window its root
		// motion lifts her 1.1 and takes her 0.5 on; an event may fall on the way.
		void PlayClimb(Vector3 f, float eventTime = 2f, string eventName = null)
		{
			// Per frame it feeds what the climb clip would: the collider stays off until
			// normalized time 0.95, and from 0.6 the root moves on.
			Assert.True(Until(() => Playing("Base Layer.Actions.ClimbUp")));
			for (int i = 0; i < 120 && !Playing("Base Layer.Locomotion.Idle.StandIdle"); i++)
			{
				float t = _a.GetCurrentAnimatorStateInfo(0).normalizedTime;
				bool clip = Playing("Base Layer.Actions.ClimbUp");
				_a.SetFloat("ColliderController", clip && t < 0.95f ? 1f : 0f);
				// Each frame carries frameTime / 0.48 of the total 1.1 up and 0.5 on, so the whole
				// lift takes 0.48 seconds.
				_a.SetRootMotion(clip && t >= 0.6f ? (Vector3.up * 1.1f + f * 0.5f) * (EngineHost.frameTime / 0.48f) : Vector3.zero, Quaternion.identity);
				// The default of 2 lies past the 0.97 at which the end event is sent, so no extra
				// event is sent; after firing, eventTime goes back to 2 so it fires once.
				if (clip && t >= eventTime)
				{
					Event(eventName);
					eventTime = 2f;
				}
				if (clip && t >= 0.97f)
				{
					Event("ClimbEnd");
					clip = false;
				}
				Step();
			}
			_a.SetRootMotion(Vector3.zero, Quaternion.identity);
		}

		[Fact]
		public void Barrier_IsClimbedByTheClip_AndSheStandsOnTop()
		{
			Vector3 f = JumpAtBarrier();
			Assert.Equal("Climb", State);
			PlayClimb(f);
			Step(10);
			Assert.Equal("Idle", State);
			Assert.True(_c.grounded && _c.colliderController.colliderEnable);
			// On top of the 1-high box she stands at y = 1.
			Assert.Equal(1f, Position.y, 1);
		}

		[Fact]
		public void LowBarrierOnTheVaultLayer_IsVaulted()
		{
			// A box 0.8 high and 0.3 deep on the vault layer is thrown over instead of climbed.
			JumpAtBarrier(Layers.Layer3, 0.8f, 0.3f);
			Assert.Equal("Climb", State);
			Assert.True(Until(() => Playing("Base Layer.Actions.ThrowOver")));
			Event("ThrowOverEnd");
			Step();
			Assert.Equal("Idle", State);
		}

		// She stands on a ledge 1 high whose edge is 0.7 ahead.
		Vector3 OnLedge()
		{
			Vector3 f = _girl.transform.forward;
			// A box 1 high and 1.45 deep, shifted 0.025 back, so its front edge is 1.45 / 2 -
			// 0.025 = 0.7 ahead.
			Box(Position + Vector3.up * 0.5f - f * 0.025f, new Vector3(3f, 1f, 1.45f));
			_girl.Transport(Position + Vector3.up, _girl.transform.rotation);
			Step(5);
			return f;
		}

		// With the stick toward the edge until she climbs down; then the clip: the collider off by
		// its curve, her root over the edge and down the face, an event on the way, the end event.
		void ClimbDown(Vector3 f, string eventName = null)
		{
			EngineHost.SetKey(Toward(f), true);
			Assert.True(Until(() => State.StartsWith("ClimbDown")));
			EngineHost.SetKey(Toward(f), false);
			if (eventName != null)
				Event(eventName);
			_a.SetFloat("ColliderController", 1f);
			// Over 40 frames her root moves 0.8 on and 1 down in total, from the ledge top to the
			// floor.
			_a.SetRootMotion((f * 0.8f + Vector3.down) / 40f, Quaternion.identity);
			Step(40);
			_a.SetRootMotion(Vector3.zero, Quaternion.identity);
			_a.SetFloat("ColliderController", 0f);
			Event("ClimbDownEnd");
		}

		[Fact]
		public void LedgeAhead_IsClimbedDownByTheClip()
		{
			ClimbDown(OnLedge());
			Step(10);
			// The last four states: she stood, walked to the edge, climbed down and stood again.
			Assert.Equal(new[] { "Idle", "Move", "ClimbDown", "Idle" }, _seen.GetRange(_seen.Count - 4, 4));
			Assert.True(_c.grounded && _c.colliderController.colliderEnable);
			Assert.Equal(0f, Position.y, 1);
		}

		[Fact]
		public void ClimbingDownWithACube_LeavesItOnTheLedge_WhenItIsBehindHer()
		{
			Vector3 f = OnLedge();
			InteractiveCuby cube = PickUp();
			// The BreakJoint event on the way releases the cube, which stays on the ledge.
			ClimbDown(f, "BreakJoint");
			Assert.Equal("ClimbDownHolding", State);
			Event("InteractAnimationEnd");
			Step(10);
			Assert.Equal("Idle", State);
			Assert.Equal(0f, Position.y, 1);
			// The cube rests on the ledge top at 1 plus half its 0.3 size, 1.15.
			Assert.Equal(1.15f, cube.transform.position.y, 1);
		}

		[Fact]
		public void ClimbingWithACube_SetsItOnTheLedge_AndTakesItBackOnTop()
		{
			InteractiveCuby cube = PickUp();
			// A 0.9-high barrier with its near face 0.65 ahead; holding a cube, she climbs in the
			// holding variant.
			Vector3 f = JumpAtBarrier(0, 0.9f, 1f, 0.65f);
			Assert.Equal("ClimbHolding", State);

			// BreakJoint at normalized time 0.8 sets the cube down on the ledge partway through
			// the climb.
			PlayClimb(f, 0.8f, "BreakJoint");
			Assert.False(_c.isHolding);
			Assert.Null(cube.transform.parent);
			Event("TakeObject");
			Event("InteractAnimationEnd");
			Step();
			Assert.Equal("IdleHolding", State);
			// On top, TakeObject parents the cube to the carry agent again.
			Assert.Same(cube.transform.parent, Agent);
		}

		// ---------------------------------------------------------------- J24 Fall

		[Fact]
		public void Fall_CarriesHalfHerSpeed_AndEndsOnAContactOffTheGroundLayers()
		{
			// a vault block ahead: solid, but not ground, so only her landing contact tells
			Box(new Vector3(0f, 0.5f, 3.25f), new Vector3(3f, 1f, 3.5f), Layers.Layer3);
			// The block spans z = 1.5 to 5 with its top at y = 1.
			KeyCode on = Toward(Vector3.forward);
			EngineHost.SetKey(on, true);
			Assert.True(Until(() => _girl.velocity.magnitude > 2.999f));
			Vector3 run = Flat(_girl.velocity);
			// She is moved to z = 1, 2.5 high, still facing forward, so she falls onto the block
			// top.
			_girl.Transport(new Vector3(0f, 2.5f, 1f), _girl.transform.rotation);
			bool landed = false;
			_girl.onLand += v => landed = true;
			Step(2);
			EngineHost.SetKey(on, false);
			Assert.Equal("Fall", State);
			// In the fall she keeps her run velocity scaled by defaultFallHorzontal.
			Assert.Equal(0f, (run * _c.config.defaultFallHorzontal - Flat(_girl.velocity)).magnitude, 2);

			Assert.True(Until(() => landed));
			Step(3);
			// Only the landing contact ends the fall, and Idle follows it.
			Assert.Contains("Idle", _seen.GetRange(_seen.IndexOf("Fall"), _seen.Count - _seen.IndexOf("Fall")));
			Assert.Equal(Vector3.zero, Flat(_girl.velocity));
			Assert.Equal(1f, Position.y, 1);
		}

		// ---------------------------------------------------------------- J25 Interaction, J26 Hold

		// A cube (a new one at her feet ahead) becomes her target; E starts, the clip's events take
		// it and end.
		InteractiveCuby PickUp(InteractiveCuby cube = null)
		{
			// A new cube is placed 0.6 ahead, 0.15 up, resting on the floor since it is 0.3 tall.
			cube = cube ?? Cube(Position + _girl.transform.forward * 0.6f + Vector3.up * 0.15f);
			Assert.True(Until(() => _c.interactiveObject == cube));
			Tap(KeyCode.E);
			Assert.Equal("Interact", State);
			Event("TakeObject");
			Event("InteractAnimationEnd");
			Step();
			Assert.Equal("IdleHolding", State);
			return cube;
		}

		[Fact]
		public void Target_IsTheLowestScore_AndTheInteractionRunsStartEventAndEnd()
		{
			Vector3 p = Position;
			InteractiveInductor inductor = Inductor(p + new Vector3(0f, 0f, 0.5f));
			InteractiveCuby cube = Cube(p + new Vector3(0.3f, 0.15f, 0.6f));
			Dispenser(p + new Vector3(-0.6f, 0.5f, 1.2f));
			Portal(p + new Vector3(0f, 0f, 0.8f), p + new Vector3(5f, 0f, 0f));
			var targets = new List<InteractiveObject>();
			_girl.onInteractiveTargetChanged += targets.Add;

			Step(10);
			// Of the objects around her, the cube wins as the target.
			Assert.Same(cube, _c.interactiveObject);
			Tap(KeyCode.E);
			Assert.Equal("Interact", State);
			// Once the interaction starts, her target is cleared.
			Assert.Null(_c.interactiveObject);
			Assert.Equal(InteractAnimationType.TakeUp, _c.interactType);
			Event("TakeObject");
			// TakeObject parents the cube to the carry agent and makes its body kinematic.
			Assert.Same(cube.transform.parent, Agent);
			Assert.True(cube.GetComponent<Rigidbody>().isKinematic);
			Event("InteractAnimationEnd");
			Step(10);
			Assert.Equal("IdleHolding", State);
			// The targets went cube, then none while interacting, then the inductor once she held
			// the cube.
			Assert.Equal(new InteractiveObject[] { cube, null, inductor }, targets);
		}

		[Fact]
		public void PickingUpASkewedCube_SquaresItToHerInTheTakeUpState()
		{
			InteractiveCuby cube = Cube(Position + _girl.transform.forward * 0.6f + Vector3.up * 0.15f);
			// The cube is turned 35 degrees off her yaw before she picks it up.
			cube.transform.rotation = Quaternion.Euler(0f, 35f, 0f);
			PickUp(cube);
			Step(20);
			// After the take-up, its rotation is within half a degree of hers.
			Assert.True(Quaternion.Angle(_girl.transform.rotation, cube.transform.rotation) < 0.5f);
		}

		[Fact]
		public void HeldCube_IsPutOnTheFloor_ThenOnAnInductor()
		{
			InteractiveCuby cube = PickUp();
			// With no target, E puts the cube on the floor.
			Tap(KeyCode.E);
			Assert.Equal("PutObjectOn", State);
			Event("BreakJoint");
			Assert.Null(cube.transform.parent);
			// BreakJoint frees the cube and hands it back to physics.
			Assert.False(cube.GetComponent<Rigidbody>().isKinematic);
			Event("PutRobotOnAnimationEnd");
			Step();
			Assert.Equal("Idle", State);

			PickUp(cube);
			// With an inductor 0.8 ahead as target, E puts the cube on it.
			InteractiveInductor inductor = Inductor(Position + _girl.transform.forward * 0.8f);
			Assert.True(Until(() => _c.interactiveObject == inductor));
			Tap(KeyCode.E);
			Assert.Equal(("Interact", InteractAnimationType.PutOn), (State, _c.interactType));
			Event("BreakJoint");
			Assert.False(_c.isHolding);
			Event("InteractAnimationEnd");
			Step();
			Assert.Equal("Idle", State);
		}

		[Fact]
		public void Throw_AimsWithTheCamera_PreviewsTheDrop_AndSendsTheCubeAlongThePath()
		{
			InteractiveCuby cube = PickUp();
			var events = new List<string>();
			_girl.onThrowCubyStart += () => events.Add("start");
			_girl.onCubyThrowed += () => events.Add("throwed");
			_girl.onThrowCubyEnd += () => events.Add("end");
			// Mouse button 1 held for 30 frames enters aiming: first-person blend at 1 and her yaw
			// matching the camera's.
			EngineHost.SetMouseButton(1, true);
			Step(30);
			Assert.Equal("ThrowObj", State);
			Assert.Equal(1f, _a.GetFloat("FirstPerson"), 1);
			Assert.Equal(Camera.main.transform.eulerAngles.y, _girl.transform.eulerAngles.y, 0);
			Assert.True(_girl.CheckThrowedObjDropPoint(out Vector3 drop, out Vector3 normal));
			// The previewed drop point lies on the floor, its normal straight up.
			Assert.Equal((0f, Vector3.up), (drop.y, normal));

			Tap(KeyCode.E);
			Assert.True(Until(() => Playing("OnlyArm.ThrowRobot", 3)));
			Event("ThrowRobotBreakJoint");
			Assert.Null(cube.transform.parent);
			// Freed at the break event, the cube stays kinematic while it follows the path.
			Assert.True(cube.GetComponent<Rigidbody>().isKinematic);
			Step();
			EngineHost.SetMouseButton(1, false);
			Assert.True(Until(() => State == "Idle"));
			Assert.True(Until(() => !cube.GetComponent<Rigidbody>().isKinematic, 120));
			// Once physics takes it back, it lies within 0.3 of the previewed point.
			Assert.True(Vector3.Distance(Flat(drop), Flat(cube.transform.position)) < 0.3f);
			Assert.Equal(new[] { "start", "throwed", "end" }, events);
		}

		[Fact]
		public void Throw_WithTheReleasePointBlocked_ShowsNoDrop_AndHandsThePhysicsTheVelocity()
		{
			InteractiveCuby cube = PickUp();
			EngineHost.SetMouseButton(1, true);
			Step(30);
			// A box 1.5 up and 0.9 ahead blocks where the cube would be released.
			Box(Position + _girl.transform.forward * 0.9f + Vector3.up * 1.5f, new Vector3(2f, 0.4f, 0.6f));
			Step();
			Assert.False(_girl.CheckThrowedObjDropPoint(out Vector3 drop, out Vector3 normal));

			Tap(KeyCode.E);
			Assert.True(Until(() => Playing("OnlyArm.ThrowRobot", 3)));
			Event("ThrowRobotBreakJoint");
			Rigidbody body = cube.GetComponent<Rigidbody>();
			Assert.False(body.isKinematic);
			// With no path, the cube gets throwVelocity turned into her space, and the throw proxy
			// stays empty.
			Assert.Equal(_girl.transform.TransformDirection(_c.config.throwVelocity), body.velocity);
			Assert.Equal(0, Pools.throwCubyProxy.transform.childCount);
		}

		[Fact]
		public void HeldCube_HitFromBelow_IsKnockedOffBackAlongTheHit()
		{
			InteractiveCuby cube = PickUp();
			// A second cube 0.6 below the held one is sent up at 4 m/s into it.
			Rigidbody other = Cube(Agent.position - Vector3.up * 0.6f).GetComponent<Rigidbody>();
			other.velocity = Vector3.up * 4f;
			Assert.True(Until(() => !_c.isHolding, 60));
			Assert.Null(cube.transform.parent);
			// The hit knocks the held cube off, moving up.
			Assert.True(cube.GetComponent<Rigidbody>().velocity.y > 1f);
		}

		// ---------------------------------------------------------------- J27 Sideways passage

		[Fact]
		public void Passage_IsEnteredSideways_WalkedAlong_AndLeft_WithTheCameraYawLocked()
		{
			Vector3 f = _girl.transform.forward;
			// The passage entry is 0.5 ahead of her, along +z.
			Passage(Position.z + 0.5f);
			var events = new List<string>();
			_girl.onEnterSideway += (forward, both) => events.Add("enter " + forward);
			_girl.onExitSideway += () => events.Add("exit");
			KeyCode on = Toward(f);
			EngineHost.SetKey(on, true);
			Assert.True(Until(() => State == "EnterSideways"));
			Assert.Equal(("enter " + f, true), (events[0], _a.GetBool("Sideways")));
			Step(30);
			// Inside the passage the camera yaw is held at 0, along the passage.
			Assert.Equal(0f, Mathf.DeltaAngle(Camera.main.transform.eulerAngles.y, 0f), 0);
			// the mouse still turns the pitch while the yaw stays locked
			float pitch = _r.cameraController.pitch;
			for (int i = 0; i < 10; i++)
			{
				EngineHost.MoveMouse(new Vector2(10f, -5f));
				Step();
			}
			Assert.Equal(0f, Mathf.DeltaAngle(Camera.main.transform.eulerAngles.y, 0f), 0);
			// Pitch still follows the mouse: 10 frames of -5 lower it by 10 degrees in total while
			// the yaw stays at 0.
			Assert.Equal(pitch - 10f, _r.cameraController.pitch, 3);

			Event("IntoSidewayEnd");
			Step();
			Assert.Equal("SidewaysMove", State);
			// Root motion of 1.5 per second along the passage carries her to its far end.
			_a.SetRootMotion(f * 1.5f * EngineHost.frameTime, Quaternion.identity);
			Assert.True(Until(() => State == "ExitSideway"));
			_a.SetRootMotion(Vector3.zero, Quaternion.identity);
			EngineHost.SetKey(on, false);
			Step(2);
			Event("EndSideways");
			Step();
			Assert.Equal(("Idle", "exit"), (State, events[1]));
			Assert.True(Position.z > 4f);
			// On leaving, her collider radius returns to its default.
			Assert.Equal(_c.colliderController.defaultRadius, _c.colliderController.radius);
		}

		// ---------------------------------------------------------------- J28 Body support

		[Fact]
		public void Gravity_FollowsTheGlobalUpAxis_AndTheReversedObject()
		{
			Gravity gravity = _girl.gravity;
			var axes = new List<Axis>();
			gravity.onUpChanged += axes.Add;
			// Global up flipped to down turns her acceleration upward at 10.
			Gravity.globalUpAxis = Axis.Down;
			Assert.Equal(Vector3.up * 10f, gravity.acceleration);
			// A point 1 high on her gravity axis now lies below her.
			Assert.Equal(Position + Vector3.down, _girl.GetPointOnGravityHeight(1f));
			// Her object marked as reversed falls normally again.
			Gravity.reversedObject = gravity;
			Assert.Equal(Vector3.down * 10f, gravity.acceleration);
			Gravity.reversedObject = null;
			Gravity.globalUpAxis = Axis.Up;
			// The up axis changed four times, and each change raised the event.
			Assert.Equal(new[] { Axis.Down, Axis.Up, Axis.Down, Axis.Up }, axes);

			_girl.Transport(Position + Vector3.up * 5f, _girl.transform.rotation);
			Step(2);
			float v = _girl.velocity.y;
			EngineHost.StepSeconds(0.5f);
			// Falling for 0.5 seconds under 10 m/s² lowers her vertical speed by 5.
			Assert.Equal(-5f, _girl.velocity.y - v, 0);
		}

		[Fact]
		public void Energy_IsSpent_AndRefillsAfterItsDelay_OnlyWhileSheIsStill()
		{
			// Energy's private fields are set by hand: her body for the stillness check and a
			// 1-second refill delay.
			GirlEnergy energy = _girl.gameObject.AddComponent<GirlEnergy>();
			BootScene.Set(energy, "_rigidbody", _girl.GetComponent<Rigidbody>());
			BootScene.Set(energy, "_recoverDelay", 1f);
			Assert.True(energy.Consume(60f));
			// After spending 60, the request for 40 fails.
			Assert.False(energy.Consume(40f));
			KeyCode on = Toward(_girl.transform.forward);
			EngineHost.SetKey(on, true);
			EngineHost.StepSeconds(1.5f);
			// While she runs the energy stays at 40.
			Assert.Equal(40f, energy.currentEneray);
			EngineHost.SetKey(on, false);
			EngineHost.StepSeconds(2f);
			// Standing still, it refills completely within 2 seconds.
			Assert.Equal(1f, energy.percent);
		}

		class Hazard : DangerousObject
		{
			/// <summary>
			/// Within 3 of this object she counts as in danger.
			/// </summary>
			protected override float GetSafeDistance() => 3f;
		}

		[Fact]
		public void Hazard_Nearby_MakesHerTenseAfterTheCheckDelay()
		{
			Hazard hazard = new GameObject("Hazard").AddComponent<Hazard>();
			// At 2 away she is inside the 3 safe distance, but only the next check, after its
			// delay, notices.
			hazard.transform.position = Position + Vector3.right * 2f;
			Step();
			Assert.False(_c.isInDnager);
			EngineHost.StepSeconds(_c.config.checkDangerousObjDalay + 0.5f);
			Assert.True(_c.isInDnager);
			Assert.Equal(1f, _a.GetFloat("InDanger"), 2);
			// Moved to 4 away, she leaves danger at the next check.
			hazard.transform.position += Vector3.right * 2f;
			EngineHost.StepSeconds(_c.config.checkDangerousObjDalay + 0.5f);
			Assert.False(_c.isInDnager);
		}
	}
}
