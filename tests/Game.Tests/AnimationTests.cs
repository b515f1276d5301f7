// The heroine's animation (J29–J34) as the boot scene (example/Play/BootScene.cs) joins her: the
// animator mirror's parameters and events, the state hooks, IK, random idles, face, cloth and ragdoll.
// Where a test plays her character's part (requests to the mirror, states its transitions would enter,
// poses its clips would give), her state machine is stopped first.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Play;
using UnityEngine;
using Xunit;
using static Game.Tests.TestHost;
using Z;

namespace Game.Tests
{
	public class AnimationTests : SceneTest
	{
		/// <summary>
		/// Built again for every test, because xUnit makes a new instance of the class for each
		/// test method, so each test starts from a fresh boot scene.
		/// </summary>
		readonly BootScene.Refs _r;

		public AnimationTests()
		{
			_r = BootScene.Build();
		}

		Animator A => _r.animator;
		Transform Girl => _r.girl.transform;
		Rigidbody Body => _r.girl.GetComponent<Rigidbody>();
		/// <summary>
		/// This is the normalized time of the base layer's current state. During a transition it
		/// still reads the state being left, not the one being entered.
		/// </summary>
		float Time0 => A.GetCurrentAnimatorStateInfo(0).normalizedTime;
		Transform Bone(HumanBodyBones b) => A.GetBoneTransform(b);

		/// <summary>
		/// The wait ends only once the game is playing and the screen effect has finished its fade
		/// (its state is back to null). If Until never sees that, the assert fails the test.
		/// </summary>
		void Playing()
		{
			Assert.True(Until(() => _r.game.currentState == _r.game.playingState && _r.screenEffects.currentState == null));
		}

		/// <summary>
		/// It waits for play before turning the character off, so the boot has already set her down
		/// and enabled her. The mirror returned is the same one her character would drive.
		/// </summary>
		AnimatorMirror Host()
		{
			Playing();
			_r.character.enabled = false;
			return _r.character.animatorController;
		}

		/// <summary>
		/// The distance must be strictly below the error, 1 mm by default. The failure message
		/// prints both vectors.
		/// </summary>
		static void Near(Vector3 expected, Vector3 actual, float error = 1e-3f)
		{
			Assert.True(Vector3.Distance(expected, actual) < error, expected + " != " + actual);
		}

		// ---- J29 AnimatorMirror

		[Fact]
		public void Mirror_smooths_move_pose_and_danger_into_parameters_and_ResetAllParameters_restores_defaults()
		{
			AnimatorMirror m = Host();
			m.moveTargetVector = Girl.forward * 3f;
			m.pose = MovePose.Crouch;
			m.SetInDangerState(true);
			// MoveStyle starts at 1, the default that ResetAllParameters restores below. Crouching
			// pulls it toward 0, so after 0.2 s it is 0.5, halfway. Forward has reached 1.25 of 3
			// by the same time, so both are smoothed and not set at once.
			EngineHost.StepSeconds(0.2f);
			Assert.Equal(0.5f, A.GetFloat("MoveStyle"), 3);
			Assert.Equal(1.25f, A.GetFloat("Forward"), 3);
			EngineHost.StepSeconds(2f);
			Assert.Equal(3f, A.GetFloat("Forward"), 3);
			// The target vector points straight along her forward, so Right settles at 0. After
			// 2.2 s in all, MoveStyle lands exactly on 0.
			Assert.Equal(0f, A.GetFloat("Right"), 3);
			Assert.Equal(0f, A.GetFloat("MoveStyle"));
			Assert.True(A.GetFloat("InDanger") > 0.99f);

			// ColliderController is set by hand to show that the reset leaves it alone. Forward,
			// MoveStyle, InDanger and OnGround all go back to their defaults.
			A.SetFloat("ColliderController", 1f);
			m.SetGroundState(false);
			m.ResetAllParameters();
			Assert.Equal(0f, A.GetFloat("Forward"));
			Assert.Equal(1f, A.GetFloat("MoveStyle"));
			Assert.Equal(0f, A.GetFloat("InDanger"));
			Assert.True(A.GetBool("OnGround"));
			Assert.Equal(1f, A.GetFloat("ColliderController"));
		}

		[Fact]
		public void Mirror_turns_on_the_spot_by_the_signed_angle_and_scrubs_the_clip_to_the_turn_made()
		{
			AnimatorMirror m = Host();
			m.PlayTurnAnimation(Vector3.forward, Vector3.left);
			// The sign comes from the turn's direction: from forward to left is -90 degrees.
			Assert.Equal(-90f, A.GetFloat("Angle"));
			Assert.True(A.GetBool("StartTurn"));
			A.Play("Base Layer.Locomotion.Idle.TurnOnSpotLeft", 0);
			// She is placed 30 degrees into the -90 degree turn. The rigidbody controller is given
			// the same target rotation so it holds her there.
			Girl.rotation = Quaternion.Euler(0f, -30f, 0f);
			_r.character.rigidbodyController.targetRotation = Girl.rotation;
			EngineHost.StepSeconds(0.5f);
			// 30 of 90 degrees puts the clip at 1/3. The 0.03 margin allows for one step of drift.
			Assert.InRange(Time0, 1f / 3f, 1f / 3f + 0.03f);
			m.EndTurnAnimation();
			Assert.True(A.GetBool("EndTurn"));
			Assert.False(A.GetBool("StartTurn"));
		}

		[Fact]
		public void Mirror_charges_the_throw_to_full_then_its_events_release_the_arm_and_end_it()
		{
			AnimatorMirror m = Host();
			var log = new List<string>();
			m.onThrowObjectBreakJoint += () => log.Add("break");
			m.onThrowObjectAnimEnd += () => log.Add("end");
			m.SetHoldState(true);
			Assert.Equal(1f, A.GetLayerWeight(AnimatorMirror.holdRobotOnlyArmLayer));
			m.PrepareThrow();
			m.PlayThrowAnimation();
			// the ThrowRobot trigger, used up by the arm's transition into its throw
			int arm = AnimatorMirror.onlyArmLayer;
			// A throw counts as soon as the arm layer begins its transition into ThrowRobot, not
			// only once it is fully in that state.
			Func<bool> throwing = () => A.GetCurrentAnimatorStateInfo(arm).IsName("OnlyArm.ThrowRobot") || A.GetNextAnimatorStateInfo(arm).IsName("OnlyArm.ThrowRobot");
			EngineHost.StepSeconds(0.1f);
			Assert.False(throwing());
			EngineHost.StepSeconds(0.05f);
			// The throw shows up between 0.1 s and 0.15 s after the request. By then the power has
			// charged to its full 10.
			Assert.True(throwing());
			Assert.Equal(10f, A.GetFloat("ThrowRobotPower"), 3);

			_r.girl.gameObject.SendMessage("ThrowRobotBreakJoint");
			// The event is sent twice, but only one "break" is logged. Releasing the arm also
			// clears HoldRobot and the hold layer's weight.
			_r.girl.gameObject.SendMessage("ThrowRobotBreakJoint");
			Assert.Equal(new[] { "break" }, log);
			Assert.False(A.GetBool("HoldRobot"));
			Assert.Equal(0f, A.GetLayerWeight(AnimatorMirror.holdRobotOnlyArmLayer));
			EngineHost.StepSeconds(0.3f);
			Assert.Single(log);
			// The end event comes between 0.45 s and 0.75 s after the release, and the power falls
			// back to 0 with it.
			EngineHost.StepSeconds(0.3f);
			Assert.Equal(new[] { "break", "end" }, log);
			Assert.Equal(0f, A.GetFloat("ThrowRobotPower"));
		}

		[Fact]
		public void Animation_events_sent_by_name_become_the_mirrors_events()
		{
			AnimatorMirror m = Host();
			var log = new List<string>();
			// Every public event of the mirror is hooked by reflection and logs its own name. The
			// cast to Action means each event has to take a plain Action.
			foreach (EventInfo e in typeof(AnimatorMirror).GetEvents())
			{
				string name = e.Name;
				e.AddEventHandler(m, (Action)(() => log.Add(name)));
			}
			m.SetHoldState(true);
			foreach (string message in new[] { "ClimbEnd", "ThrowOverEnd", "ClimbDownEnd", "JumpOnSpotStart", "JumpEnd", "TakeObject", "PressCumDown",
				"BreakJoint", "PutRobotOnAnimationEnd", "InteractAnimationEnd", "FastTurnEnd", "IntoSidewayEnd", "EndSideways" })
				_r.girl.gameObject.SendMessage(message);
			// The order here must match the messages one for one. Both ClimbEnd and ThrowOverEnd
			// raise onClimbEnd, and BreakJoint raises onPutObjectOn. Holding is set beforehand,
			// and it is cleared by the time the messages are done.
			Assert.Equal(new[] { "onClimbEnd", "onClimbEnd", "onClimbDownEnd", "onJumpOffGround", "onJumpEnd", "onTakeObjectUp", "onPressDown",
				"onPutObjectOn", "onPutObjectAnimEnd", "onInteractAnimEnd", "onMoveFastTuenAnimEnd", "onEntrySidewayAnimEnd", "onExitSidewayAnimEnd" }, log);
			Assert.False(A.GetBool("HoldRobot"));
		}

		// ---- J30 state hooks

		[Fact]
		public void Jump_on_spot_hook_takes_off_at_its_time_and_fits_the_fall_into_half_the_jump_time()
		{
			AnimatorMirror m = Host();
			m.jumpSpendTime = 1f;
			int offGround = 0;
			m.onJumpOffGround += () => offGround++;
			m.PlayJumpOnSpotAnimation();
			A.Play("Base Layer.Airborne.JumpOnSpot", 0);
			// Take-off fires once, at normalized time 0.2 to 0.23 of the clip.
			Assert.True(Until(() => offGround == 1, 30));
			Assert.InRange(Time0, 0.2f, 0.23f);
			Assert.True(Until(() => Time0 > 0.433f, 30));
			// The clip section from 0.433 to 0.642 is fitted into half of jumpSpendTime, which is
			// 0.5 s. With the 0.8 factor the test uses, that gives 0.8 × 0.209 / 0.5 ≈ 0.334, so
			// the clip slows to stretch the fall. Past 0.642 the multiplier goes back to 1.
			Assert.Equal(0.8f * (0.642f - 0.433f) / 0.5f, A.GetFloat("JumpMulti"), 4);
			Assert.True(Until(() => Time0 > 0.642f, 30));
			Assert.Equal(1f, A.GetFloat("JumpMulti"));
			Assert.Equal(1, offGround);

			// with no jump time from the mirror, the clip plays at its own speed in the air
			m.jumpSpendTime = 0f;
			// Going through StandIdle for a step means JumpOnSpot is entered again, instead of
			// being replayed in place.
			A.Play("Base Layer.Locomotion.Idle.StandIdle", 0);
			EngineHost.Step();
			A.Play("Base Layer.Airborne.JumpOnSpot", 0);
			Assert.True(Until(() => Time0 > 0.3f, 30));
			Assert.Equal(1f, A.GetFloat("JumpMulti"));
		}

		[Fact]
		public void Jump_forward_hooks_push_toward_the_foot_and_stretch_the_clip_after_its_take_off_event()
		{
			AnimatorMirror m = Host();
			m.jumpSpendTime = 0.5f;
			float takeOff = -1f;
			m.onJumpOffGround += () => takeOff = Time0;
			// Her left foot is moved 0.3 m ahead so that it is the one in front.
			Bone(HumanBodyBones.LeftFoot).position += Girl.forward * 0.3f;
			// her left foot leads (the mirror picks the leg itself only while she walks)
			A.SetBool("LeftLeg", true);
			m.PlayJumpForwardAnimation(3f, true);
			EngineHost.Step();
			// A jump of 3 gives her 1.5 along her forward after one step.
			Assert.Equal(1.5f, Vector3.Dot(Body.velocity, Girl.forward), 3);
			Assert.True(Until(() => takeOff >= 0f, 30));
			// the clip's JumpForwardStart event: 0.24 s of 0.8 s
			Assert.InRange(takeOff, 0.3f, 0.33f);
			// The seconds left in the 0.8 s clip after take-off are spread over jumpSpendTime. For
			// example, take-off at 0.3 gives 0.8 × 0.7 / 0.5 = 1.12.
			Assert.Equal((0.8f - 0.8f * takeOff) / 0.5f, A.GetFloat("JumpMulti"), 3);
		}

		[Fact]
		public void Climb_adjust_hook_moves_her_to_the_target_inside_its_windows()
		{
			AnimatorMirror m = Host();
			Quaternion target = Quaternion.Euler(0f, 90f, 0f);
			m.adjustTargetPosition = Girl.position + new Vector3(0f, 1.2f, 0.6f);
			m.adjustTargetRotation = target;
			m.PlayClimbAnimation();
			A.Play("Base Layer.Actions.ClimbUp", 0);
			EngineHost.Step();
			// Her rotation moves from identity to the 90 degree target across the first 0.3 of the
			// clip's normalized time, so the check assumes she starts facing identity.
			Assert.True(Quaternion.Angle(Quaternion.Lerp(Quaternion.identity, target, Time0 / 0.3f), Girl.rotation) < 0.01f);
			Assert.True(Until(() => Time0 > 0.15f, 30));
			// Past 0.15, her velocity equals the offset (0, 1.2, 0.6) divided by 0.6, which is (0,
			// 2, 1).
			Near(new Vector3(0f, 2f, 1f), Body.velocity);
		}

		[Fact]
		public void Climb_adjust_hook_leaves_the_body_alone_before_its_window()
		{
			AnimatorMirror m = Host();
			m.adjustTargetPosition = Girl.position + new Vector3(0f, 1.2f, 0.6f);
			// A sideways speed of 7 would be replaced if the hook acted. After 3 steps the clip is
			// still below 0.1, and the speed is left as it was.
			Body.velocity = new Vector3(7f, 0f, 0f);
			A.Play("Base Layer.Actions.ClimbUp", 0);
			EngineHost.Step(3);
			Assert.True(Time0 < 0.1f);
			Assert.Equal(7f, Body.velocity.x, 3);
		}

		[Fact]
		public void Take_object_hook_squares_the_cube_toward_her_then_eases_it_to_the_hands()
		{
			AnimatorMirror m = Host();
			Transform cube = new GameObject("Cube").transform;
			cube.gameObject.AddComponent<Rigidbody>().isKinematic = true;
			cube.position = Girl.position + new Vector3(0.3f, 0.25f, 0.6f);
			cube.rotation = Quaternion.Euler(0f, 20f, 0f);
			// This field is static, so the cube stays set on the hook after the test ends.
			CubyAdjustSMB.InteractintingObject = cube;
			m.SetInteractObjDistance(0.7f);
			A.Play("Base Layer.Actions.TakeRobotUp", 0);
			EngineHost.StepSeconds(0.3f);
			// Only the flat offset (0.3, 0, 0.6) sets the facing, so the cube turns to about 26.6
			// degrees of yaw, whatever its starting 20 degrees.
			Assert.True(Quaternion.Angle(Quaternion.LookRotation(new Vector3(0.3f, 0f, 0.6f)), cube.rotation) < 0.1f);
			m.SetHoldState(true);
			EngineHost.StepSeconds(1f);
			// Once she holds it, the cube settles within 1 cm of a point 2 cm along the cube
			// agent's local z.
			Near(m.cubyAgent.TransformPoint(0f, 0f, 0.02f), cube.position, 0.01f);
		}

		[Fact]
		public void Cycle_offset_hooks_latch_the_leg_in_Move_and_roll_the_idle_offset()
		{
			AnimatorMirror m = Host();
			A.SetFloat("MoveLegCurve", 0.4f);
			// -1 lies outside the 0 to 1 range a rolled offset can take, so any valid value shows
			// the roll happened.
			A.SetFloat("IdleCycleOffset", -1f);
			m.CrossFadeToMove(0.25f);
			// MoveLeg is read straight after the call, with no step, so the crossfade call itself
			// latches the curve's 0.4.
			Assert.Equal(0.4f, A.GetFloat("MoveLeg"));
			EngineHost.StepSeconds(1f);
			A.Play("Base Layer.Locomotion.Idle.StandIdle", 0);
			// Both checks are read right after Play with no step between. Entering StandIdle
			// clears MoveLeg and rolls a new offset.
			Assert.Equal(0f, A.GetFloat("MoveLeg"));
			Assert.InRange(A.GetFloat("IdleCycleOffset"), 0f, 1f);
		}

		// ---- J31 IK

		[Fact]
		public void Foot_IK_pins_the_feet_in_stand_idle_and_lets_go_as_it_fades_out()
		{
			Host();
			EngineHost.Step();
			Assert.Equal(Bone(HumanBodyBones.LeftFoot).position, A.GetIKPosition(AvatarIKGoal.LeftFoot));
			Assert.Equal(1f, A.GetIKPositionWeight(AvatarIKGoal.RightFoot));
			Assert.Equal(1f, A.GetIKRotationWeight(AvatarIKGoal.LeftFoot));
			Assert.Equal(1f, A.GetIKHintPositionWeight(AvatarIKHint.RightKnee));
			A.CrossFadeInFixedTime("Base Layer.Locomotion.Move", 1f, 0);
			// This is the same mirror object that Host returned.
			_r.character.animatorController.moveTargetVector = Girl.forward * 3f;
			EngineHost.StepSeconds(0.5f);
			// Over the 1 s crossfade into Move, the foot weight falls as 1 minus the transition's
			// progress. By 1.1 s the transition is done and the weight is 0.
			Assert.Equal(1f - A.GetAnimatorTransitionInfo(0).normalizedTime, A.GetIKPositionWeight(AvatarIKGoal.LeftFoot), 4);
			EngineHost.StepSeconds(0.6f);
			Assert.Equal(0f, A.GetIKPositionWeight(AvatarIKGoal.LeftFoot));
		}

		BoxCollider WallOnHerRight(AnimatorMirror m)
		{
			// The wall is 0.2 m thick and centred 0.6 m to her right, so its near face is 0.5 m to
			// her side. It is 3 m tall and 4 m long.
			BoxCollider wall = new GameObject("Wall").AddComponent<BoxCollider>();
			wall.size = new Vector3(0.2f, 3f, 4f);
			wall.transform.position = Girl.position + new Vector3(0.6f, 1.5f, 0f);
			A.Play("Base Layer.Locomotion.Move", 0);
			m.moveTargetVector = Girl.forward * 2f;
			EngineHost.StepSeconds(3f);
			return wall;
		}

		[Fact]
		public void Hand_on_wall_IK_raises_the_hand_beside_her_onto_the_wall()
		{
			WallOnHerRight(Host());
			// The hand sits 0.12 m in from the wall's near face (x 0.38), at a height of 1.16 m
			// and 0.14 m ahead, with weights of 0.8.
			Near(Girl.TransformPoint(new Vector3(0.5f - 0.12f, 1.16f, 0.14f)), A.GetIKPosition(AvatarIKGoal.RightHand), 0.01f);
			Assert.Equal(0.8f, A.GetIKPositionWeight(AvatarIKGoal.RightHand), 3);
			Assert.Equal(0.8f, A.GetIKRotationWeight(AvatarIKGoal.RightHand), 3);
			Assert.Equal(1f, A.GetIKHintPositionWeight(AvatarIKHint.RightElbow), 3);
			Assert.Equal(0f, A.GetIKPositionWeight(AvatarIKGoal.LeftHand));
			// the elbow's hint stays where it is set, out beside and behind her
			Near(Girl.TransformPoint(new Vector3(0.4f, 1.1f, -0.2f)), A.GetIKHintPosition(AvatarIKHint.RightElbow));

			// leaving Move for another state, the hand fades with the transition
			A.CrossFadeInFixedTime("Base Layer.Actions.ThrowOver", 1f, 0);
			EngineHost.StepSeconds(0.5f);
			// The hand's 0.8 weight is scaled by the part of the transition still left.
			Assert.Equal(0.8f * (1f - A.GetAnimatorTransitionInfo(0).normalizedTime), A.GetIKPositionWeight(AvatarIKGoal.RightHand), 3);
		}

		[Fact]
		public void Hand_on_wall_IK_puts_the_hand_down_over_its_time_with_no_wall_beside_her()
		{
			WallOnHerRight(Host()).gameObject.SetActive(false);
			EngineHost.StepSeconds(1.5f);
			// 0.4 at 1.5 s is half of 0.8. By 3.1 s the weight is 0.
			Assert.Equal(0.4f, A.GetIKPositionWeight(AvatarIKGoal.RightHand), 2);
			EngineHost.StepSeconds(1.6f);
			Assert.Equal(0f, A.GetIKPositionWeight(AvatarIKGoal.RightHand));
		}

		[Fact]
		public void Crouch_throw_spine_IK_bends_by_throw_power_faded_by_standing()
		{
			AnimatorMirror m = Host();
			m.pose = MovePose.Crouch;
			m.SetHoldState(true);
			m.PrepareThrow();
			m.PlayThrowAnimation();
			EngineHost.StepSeconds(0.5f);
			A.Play("Base Layer.Actions.CrouchThrowRobot", 0);
			EngineHost.Step();
			// With power at 10 and MoveStyle at 0 after 0.5 s crouched, the spine bends the full
			// 45 degrees about x.
			Assert.True(A.TryGetBoneLocalRotation(HumanBodyBones.Spine, out Quaternion bent));
			Assert.True(Quaternion.Angle(Quaternion.Euler(45f, 0f, 0f), bent) < 0.1f);
			m.pose = MovePose.Normal;
			// Standing brings MoveStyle back to 1. The (1 − MoveStyle) factor then takes the bend
			// to 0.
			EngineHost.StepSeconds(0.5f);
			A.TryGetBoneLocalRotation(HumanBodyBones.Spine, out Quaternion upright);
			Assert.True(Quaternion.Angle(Quaternion.identity, upright) < 0.1f);
		}

		[Fact]
		public void Crouch_throw_spine_IK_blends_in_by_the_throw_power()
		{
			AnimatorMirror m = Host();
			m.pose = MovePose.Crouch;
			EngineHost.StepSeconds(1f);
			A.SetFloat("ThrowRobotPower", 5f);
			A.CrossFadeInFixedTime("Base Layer.Actions.CrouchThrowRobot", 1f, 0);
			EngineHost.StepSeconds(0.5f);
			// 45 degrees at full weight, ramped by the transition and scaled by power 5 of 10
			float weight = A.GetAnimatorTransitionInfo(0).normalizedTime * (1f - A.GetFloat("MoveStyle")) * 0.5f;
			A.TryGetBoneLocalRotation(HumanBodyBones.Spine, out Quaternion bent);
			Assert.Equal(45f * weight, Quaternion.Angle(Quaternion.identity, bent), 1);
		}

		[Fact]
		public void Press_IK_reaches_the_button_then_releases_into_idle()
		{
			AnimatorMirror m = Host();
			Vector3 button = Girl.position + new Vector3(0f, 1f, 0.5f);
			m.SetPressPosition(button);
			m.adjustTargetRotation = Girl.rotation;
			m.PlayInteractAnimation(InteractAnimationType.Press);
			A.Play("Base Layer.Actions.Interact.Press", 0);
			EngineHost.StepSeconds(0.25f);
			float t = Time0;
			Near(button + new Vector3(0f, 0.1f, 0f), A.GetIKPosition(AvatarIKGoal.RightHand));
			// While reaching, the weights ramp with clip time. At t = 0.15, the right hand and the
			// look-at are at 0.45 and the left hand is at 0.125. The hand aims 0.1 m above the
			// button.
			Assert.Equal(t / 0.3f * 0.9f, A.GetIKPositionWeight(AvatarIKGoal.RightHand), 4);
			Assert.Equal(t / 0.6f * 0.5f, A.GetIKPositionWeight(AvatarIKGoal.LeftHand), 4);
			Assert.Equal(t / 0.3f * 0.9f, A.lookAtWeight, 4);
			EngineHost.StepSeconds(1f);
			t = Time0;
			Near(button + new Vector3(0f, 0.05f, 0f), A.GetIKPosition(AvatarIKGoal.RightHand));
			// Later the hand aims 0.05 m above the button, and IdleFactor climbs over the last 0.4
			// of the clip. For example, t = 0.9 gives 0.75.
			Assert.Equal(1f - (1f - t) / 0.4f, A.GetFloat("IdleFactor"), 4);
		}

		// ---- J32 random idles

		bool OnLayer1(params string[] states)
		{
			// During a transition the next state is read, so a state counts as soon as the fade
			// into it begins.
			AnimatorStateInfo s = A.IsInTransition(1) ? A.GetNextAnimatorStateInfo(1) : A.GetCurrentAnimatorStateInfo(1);
			return states.Any(n => s.IsName("UpBody." + n));
		}

		[Fact]
		public void Crouched_idle_starts_random_idles_on_layer_1_after_the_delay()
		{
			Playing();
			// Holding mouse button 0 keeps her crouched for the whole test.
			EngineHost.SetMouseButton(0, true);
			EngineHost.StepSeconds(2.9f);
			Assert.True(OnLayer1("DoNothing"));
			Assert.True(Until(() => OnLayer1("StandIdleDefaultNormal", "StandIdleDefaultMirror"), 60));
			// The default idle has to end within 450 steps, handing over to one of the three
			// crouch idles, while IdleEnd stays false.
			Assert.True(Until(() => !OnLayer1("StandIdleDefaultNormal", "StandIdleDefaultMirror"), 450));
			Assert.True(OnLayer1("CrouchIdleLookNormal", "CrouchIdleLookMirror", "CrouchIdleStretchNormal"));
			Assert.False(A.GetBool("IdleEnd"));
		}

		[Fact]
		public void Standing_up_ends_the_random_idle_cycle()
		{
			Playing();
			EngineHost.SetMouseButton(0, true);
			// It waits until the default idle is fully entered, not still fading in, before she
			// stands.
			Assert.True(Until(() => !A.IsInTransition(1) && OnLayer1("StandIdleDefaultNormal", "StandIdleDefaultMirror"), 300));
			EngineHost.SetMouseButton(0, false);
			EngineHost.Step(2);
			Assert.True(A.GetBool("IdleEnd"));
			EngineHost.StepSeconds(10f);
			Assert.True(A.GetCurrentAnimatorStateInfo(1).IsName("UpBody.DoNothing"));
			Assert.False(A.IsInTransition(1));
		}

		// ---- J33 face and cloth

		[Fact]
		public void Face_is_set_normal_on_start_and_closes_its_eyes_on_death()
		{
			// The face renderer is private, so it is read through reflection.
			SkinnedMeshRenderer face = (SkinnedMeshRenderer)BootScene.Get(_r.girl.GetComponent<FaceController>(), "_renderer");
			// The four shapes are set to 50 before play, so the start can be seen resetting them
			// to 0.
			for (int i = 0; i < 4; i++)
				face.SetBlendShapeWeight(i, 50f);
			Playing();
			Assert.All(Enumerable.Range(0, 4), i => Assert.Equal(0f, face.GetBlendShapeWeight(i)));
			_r.girl.health.Kill();
			EngineHost.StepSeconds(0.5f);
			// Half a second after death, each shape is halfway to the value it holds at 1.5 s: 50
			// of 100, and 30 of 60.
			Assert.Equal(50f, face.GetBlendShapeWeight(3), 2);
			Assert.Equal(50f, face.GetBlendShapeWeight(2), 2);
			Assert.Equal(30f, face.GetBlendShapeWeight(1), 2);
			Assert.Equal(30f, face.GetBlendShapeWeight(0), 2);
			EngineHost.StepSeconds(1f);
			Assert.Equal(100f, face.GetBlendShapeWeight(3));
			Assert.Equal(60f, face.GetBlendShapeWeight(0));
		}

		[Fact]
		public void Cloth_bends_with_the_thighs_and_drags_against_her_motion_but_not_a_teleport()
		{
			Host();
			Transform skirt = Girl.GetComponentInChildren<Cloth>().transform;
			SkinnedMeshRenderer shapes = skirt.GetComponent<SkinnedMeshRenderer>();
			Cloth cloth = skirt.GetComponent<Cloth>();
			Bone(HumanBodyBones.RightUpperLeg).localRotation = Quaternion.Euler(30f, 0f, 0f);
			EngineHost.StepSeconds(0.1f);
			// Turning the thigh 30 degrees sets shape 0 to 100/3.
			Assert.Equal(100f / 3f, shapes.GetBlendShapeWeight(0), 2);
			Assert.Equal(0f, shapes.GetBlendShapeWeight(1), 3);

			// Standing still, the cloth feels half of the gravity component's acceleration.
			Vector3 still = _r.girl.GetComponent<Gravity>().acceleration * 0.5f;
			Near(still, cloth.externalAcceleration);
			_r.girl.Transport(Girl.position + new Vector3(0f, 0f, 5f), Girl.rotation);
			// Clearing the field, then waiting up to 3 steps for a non-zero value, makes sure the
			// value read was written after the move.
			cloth.externalAcceleration = Vector3.zero;
			Assert.True(Until(() => cloth.externalAcceleration != Vector3.zero, 3));
			Near(still, cloth.externalAcceleration);
			// Moving her position directly counts as motion and drags the cloth backward by 100 on
			// z. Transport adds no drag.
			Girl.position += new Vector3(0f, 0f, 0.1f);
			cloth.externalAcceleration = Vector3.zero;
			Assert.True(Until(() => cloth.externalAcceleration != Vector3.zero, 3));
			Near(still + new Vector3(0f, 0f, -100f), cloth.externalAcceleration, 0.05f);
		}

		// ---- J34 ragdoll

		[Fact]
		public void Death_launches_the_ragdoll_from_her_pose_copies_it_back_and_the_restart_puts_it_away()
		{
			Playing();
			RagdollController ragdoll = _r.girl.GetComponent<RagdollController>();
			// The ragdoll's private arrays are read through reflection.
			Rigidbody[] bodies = (Rigidbody[])BootScene.Get(ragdoll, "_bodyRigidbodys");
			Transform[] normal = (Transform[])BootScene.Get(ragdoll, "_normalBones");
			Collider[] limbs = (Collider[])BootScene.Get(ragdoll, "_zeroFrictionColliders");
			Collider main = _r.girl.GetComponent<CapsuleCollider>();
			// The hips are rolled 20 degrees so the ragdoll can be seen copying her pose.
			Bone(HumanBodyBones.Hips).localRotation = Quaternion.Euler(0f, 0f, 20f);
			Vector3 v = new Vector3(0f, 1f, 2f);
			Body.velocity = v;
			bool dead = false;
			_r.girl.onDead += () => dead = true;
			_r.girl.health.Kill();

			Assert.True(dead && ragdoll.enabled && bodies[0].gameObject.activeInHierarchy);
			Assert.Null(_r.character.currentState);
			// Kill acts within the call. She turns kinematic, her animator is off, and her main
			// collider is off.
			Assert.Equal((true, false), (Body.isKinematic, A.enabled));
			Assert.False(main.enabled);
			Assert.Equal(Quaternion.Euler(0f, 0f, 20f), bodies[0].transform.localRotation);
			Vector3 push = bodies[0].velocity - v, spin = bodies[0].angularVelocity;
			Assert.Equal(0f, push.y, 4);
			// The push is each body's velocity minus hers. It is flat, 0.5 to 1.5 m/s, and 45 to
			// 135 degrees from her forward.
			Assert.InRange(push.magnitude, 0.5f, 1.5f);
			Assert.InRange(Vector3.Angle(push, Girl.forward), 45f, 135f);
			// The spin is about y only, at 1 to 3 rad/s. Every body gets the same push and spin.
			Assert.InRange(Mathf.Abs(spin.y), 1f, 3f);
			Assert.Equal(Mathf.Abs(spin.y), spin.magnitude, 4);
			Assert.All(bodies, b => Assert.True(b.velocity == bodies[0].velocity && b.angularVelocity == spin));
			Assert.All(limbs, c => Assert.NotNull(c.material));

			EngineHost.StepSeconds(0.5f);
			for (int i = 0; i < normal.Length; i++)
			{
				// After 0.5 s the normal bones follow the ragdoll's bodies. The hips no longer
				// keep the 20 degrees they were given.
				Assert.Equal(bodies[i].transform.localPosition, normal[i].localPosition);
				Assert.Equal(bodies[i].transform.localRotation, normal[i].localRotation);
			}
			Assert.NotEqual(Quaternion.Euler(0f, 0f, 20f), normal[0].localRotation);
			EngineHost.StepSeconds(0.6f);
			// By 1.1 s after death the limbs' physic materials have been removed.
			Assert.All(limbs, c => Assert.Null(c.material));

			// The restart switches the ragdoll off, turns the main collider back on and hides the
			// ragdoll's bodies.
			Assert.True(Until(() => !ragdoll.enabled, 600));
			Assert.True(main.enabled);
			Assert.False(bodies[0].gameObject.activeInHierarchy);
		}
	}
}
