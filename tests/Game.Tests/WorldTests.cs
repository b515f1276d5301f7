// The world's jobs through its real classes joined as a level holds them: inductors switching their
// targets, doors, hazards, moving blocks, portals, the cube dispenser, cubes and their throw, lasers,
// the hazard registry, the switch zones and the scale cleanup.
using System;
using System.IO;
using CydaLin;
using CydaLin.Audition;
using CydaLin.Tween;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Z;
using static Game.Tests.WorldScene;

namespace Game.Tests
{
	/// <summary>
	/// Each test starts from SceneTest's cleared engine, and Begin gives every settings slot a
	/// distinct material to compare against.
	/// </summary>
	public class WorldTests : SceneTest
	{
		/// <summary>
		/// Far is where weights are parked off every plate. G is the gravity passed to the
		/// throw-path utility.
		/// </summary>
		static readonly Vector3 Far = Vector3.down * 100f;
		static readonly Vector3 G = Vector3.down * 10f;

		public WorldTests()
		{
			Begin();
		}

		/// <summary>
		/// The material in slot i of the component's own renderer.
		/// </summary>
		static Material Slot(Component c, int i)
		{
			return c.GetComponent<Renderer>().sharedMaterials[i];
		}

		/// <summary>
		/// Cube leaves cubes inactive; this activates one and returns its body.
		/// </summary>
		static Rigidbody Wake(Cuby cube)
		{
			cube.gameObject.SetActive(true);
			return cube.GetComponent<Rigidbody>();
		}

		/// <summary>
		/// Searches inactive children too, and returns the first with the name, or null if none has
		/// it.
		/// </summary>
		static Transform Part(Component c, string name)
		{
			return Array.Find(c.GetComponentsInChildren<Transform>(true), t => t.name == name);
		}

		/// <summary>
		/// An active static collider with no Rigidbody, on the default layer.
		/// </summary>
		static BoxCollider Wall(Vector3 position, Vector3 size)
		{
			BoxCollider box = new GameObject("wall").AddComponent<BoxCollider>();
			box.transform.position = position;
			box.size = size;
			return box;
		}

		[Fact]
		public void J35_InductorChecksThenSwitchesItsTargetsOnAndOffButNotWhenLeftEarly()
		{
			// The weight starts on the plate (y = 0.5), which lights the plate within 0.3 s.
			InductorLine line = Line();
			Inductor inductor = Inductor(Vector3.zero, InductorType.Robot, line);
			Rigidbody weight = Body("weight", Vector3.up * 0.5f, 0.5f);
			EngineHost.StepSeconds(0.3f);
			Assert.Equal(S.inductor.robotActiveMaterial, Slot(inductor, 2));
			// Taken off before the check finishes, the plate goes back to normal and the line
			// keeps its own "line0", so no switch happened.
			Press(inductor, weight, false);
			Assert.Equal(S.inductor.robotNormalMaterial, Slot(inductor, 2));
			Assert.Equal("line0", Slot(line, 0).name);
			// Left on past the check, the switch reaches the line.
			Press(inductor, weight, true);
			Assert.Equal(S.inductor.robotActiveMaterial, Slot(line, 0));
			Press(inductor, weight, false);
			Assert.Equal(S.inductor.robotNormalMaterial, Slot(inductor, 2));
			Assert.Equal(S.inductor.robotNormalMaterial, Slot(line, 0));
		}

		[Fact]
		public void J36_DoorOpensWhileOccupiedAndLocksOncePassedMovingTheExitToTheNextScene()
		{
			// The heroine stands at z = 4, one metre before a door at z = 5. That door belongs to
			// scene "3", built when the scene loads additively.
			Girl girl = Heroine(_dir, V(0, 0, 4));
			Door door = null;
			EngineHost.RegisterScene("3", () => door = Door(Vector3.forward * 5f, DoorType.Exit));
			SceneManager.LoadSceneAsync("3", LoadSceneMode.Additive);
			EngineHost.StepSeconds(1f);
			Tweener panel = door.GetComponentInChildren<Tweener>();
			BoxCollider trigger = door.GetComponent<BoxCollider>();
			// After 1 s with her inside the trigger, the panel is fully open, the front shows
			// active and the trigger has grown.
			Assert.Equal(1f, panel.normalizedTime);
			Assert.Equal(S.inductor.biontActiveMaterial, Slot(Part(door, "front"), 2));
			Assert.Equal(S.door.activeTriggerSize, trigger.size);
			// Moved to z = 8, past the door.
			girl.Transport(V(0, 0, 8), Quaternion.identity);
			EngineHost.StepSeconds(1f);
			Assert.Equal(0f, panel.normalizedTime);
			Assert.Equal(S.door.disabledMaterial, Slot(Part(door, "back"), 2));
			Assert.Equal(S.door.disabledMaterial, Slot(Part(door, "rightBack"), 1));
			Assert.False(trigger.enabled || door.enabled);
			// Once locked, the exit door is moved into the scene named "4".
			Assert.Equal("4", door.gameObject.scene.name);
			SceneManager.UnloadSceneAsync("3");
			EngineHost.Step();
			// Unity's object truth test: the door survives unloading scene "3", because it no
			// longer lives there.
			Assert.True(door);
		}

		[Fact]
		public void DoorLeftToItsBackClosesUnlockedAndItsInductorDisablesAndEnablesIt()
		{
			// The door is built disabled and is driven by a Biont inductor whose weight starts at
			// Far.
			Girl girl = Heroine(_dir, V(0, 0, 4));
			Door door = Door(Vector3.forward * 5f, DoorType.Exit, true);
			Inductor inductor = Inductor(V(5, 0, 5), InductorType.Biont, door);
			Rigidbody weight = Body("weight", Far, 0.5f);
			Tweener panel = door.GetComponentInChildren<Tweener>();
			EngineHost.StepSeconds(1f);
			Assert.Equal(0f, panel.normalizedTime);
			Assert.Equal(S.door.disabledMaterial, Slot(Part(door, "front"), 2));
			Press(inductor, weight, true);
			EngineHost.StepSeconds(1f);
			Assert.Equal(1f, panel.normalizedTime);
			// z = 1 takes her back away from the door, at z = 5; it then closes but stays enabled.
			girl.Transport(Vector3.forward, Quaternion.identity);
			EngineHost.StepSeconds(1f);
			Assert.Equal(0f, panel.normalizedTime);
			Assert.True(door.enabled && door.GetComponent<BoxCollider>().enabled);
			Assert.Equal(S.inductor.biontNormalMaterial, Slot(Part(door, "front"), 2));
			// With the weight off again the door disables itself, and the side piece shows it in
			// its last slot.
			Press(inductor, weight, false);
			Assert.Equal(S.door.disabledMaterial, Slot(Part(door, "leftBack"), 1));
		}

		[Fact]
		public void EntranceDoorHidesWhenTheLevelBeforeIsLoaded()
		{
			// The save checkpoint loads scenes 2 to 3. After one step the entry door of scene 2
			// stays shown, while that of scene 3 hides because scene 2 is loaded.
			CheckPointManager checkPoints = CheckPoints(2, 3);
			Door second = null, third = null;
			EngineHost.RegisterScene("2", () => second = Door(Vector3.zero, DoorType.Entry));
			EngineHost.RegisterScene("3", () => third = Door(Vector3.forward * 10f, DoorType.Entry));
			GameData.instance.Reset();
			checkPoints.LoadScenesAsync(out _);
			EngineHost.Step();
			Assert.True(second.gameObject.activeSelf);
			Assert.False(third.gameObject.activeSelf);
		}

		[Fact]
		public void J37_InductorTogglesDitchAndPingfengWhoseTriggersKillBodyNodesWithASpark()
		{
			Pools();
			Ditch ditch = Ditch(Vector3.zero, false);
			Pingfeng pingfeng = Pingfeng(Vector3.right * 10f);
			Inductor inductor = Inductor(Vector3.left * 10f, InductorType.Robot, ditch, pingfeng);
			Rigidbody weight = Body("weight", Far, 0.5f);
			// The node sits inside the ditch's 4 × 0.2 × 4 trigger, which starts disabled.
			Health onDitch = Node(V(1, 0.3f, 0));
			EngineHost.StepSeconds(0.5f);
			Assert.False(onDitch.isDead);
			Assert.Equal(S.ditch.normalMaterial, Slot(ditch, 0));
			Press(inductor, weight, true);
			Assert.True(onDitch.isDead);
			Assert.Equal(S.ditch.activeMaterial, Slot(ditch, 0));
			// a body with no body node passes the live ditch, and later the live screen, unharmed
			Rigidbody crate = Body("crate", V(-1, 0.3f, 0), 0.5f);
			EngineHost.Step(2);
			// The first spark drawn from the pool sits at the killed node's x and z with y = 0.
			// The crate, at x = -1, moved it nowhere.
			Assert.Equal(V(1, 0, 0), Z.Pools.ditchTouch.transform.GetChild(0).position);
			// With the inductor on, the screen's front renderer holds no materials.
			Assert.Empty(Part(pingfeng, "front").GetComponent<Renderer>().sharedMaterials);
			// Placed 0.3 m off the screen's plane, inside its 0.2 deep trigger only once that
			// trigger grows or moves; it stays alive while the inductor is on.
			Health inScreen = Node(V(10, 0, -0.3f));
			EngineHost.StepSeconds(0.5f);
			Assert.False(inScreen.isDead);
			// Switching the inductor off turns the ditch off and the screen on, and the screen
			// kills the node.
			Press(inductor, weight, false);
			Assert.True(inScreen.isDead);
			Assert.False(ditch.GetComponent<BoxCollider>().enabled);
			Assert.Equal(S.pingfeng.material, Slot(Part(pingfeng, "back"), 0));
			// Child 1 is the second spark drawn from the pool, placed at the screen's kill.
			Transform spark = Z.Pools.ditchTouch.transform.GetChild(1);
			Assert.Equal(V(10, 0, 0), spark.position);
			// facing away from the screen, within the spark's 30° of scatter
			Assert.InRange(Vector3.Angle(Vector3.back, spark.forward), 0f, 30f);
			// The crate enters the live screen. The only check left is SceneTest's Dispose, which
			// fails if any engine message threw.
			crate.position = V(10, 0, 0.3f);
			EngineHost.Step(2);
		}

		[Fact]
		public void LiveDitchKillsTheBootScenesHeroineWithASpark()
		{
			Girl girl = Heroine(_dir, V(0, 0, 4));
			Ditch(V(0, 0, 8), true);
			girl.Transport(V(0, 0, 8), Quaternion.identity);
			// Two frames are enough for the live ditch to kill the booted heroine and place the
			// first spark under her.
			EngineHost.Step(2);
			Assert.True(girl.health.isDead);
			Assert.Equal(V(0, 0, 8), Z.Pools.ditchTouch.transform.GetChild(0).position);
		}

		[Fact]
		public void J38_PingPongBlockShuttlesBetweenItsLimitsWithStaysWhileItsInductorRunsIt()
		{
			// The lamp is attached to the block, so it moves by the same amount as the centre.
			Transform lamp = new GameObject("lamp").transform;
			lamp.position = Vector3.up * 1.5f;
			BlockDynamic block = Block(true, false, true, 0f, lamp);
			Transform center = block.transform.GetChild(0);
			Inductor inductor = Inductor(Vector3.right * 10f, InductorType.Robot, block);
			Rigidbody weight = Body("weight", Far, 0.5f);
			// 3 m/s over the 2 m of travel, then a 1 s stay at each end
			Press(inductor, weight, true);
			EngineHost.StepSeconds(0.8f);
			Assert.Equal(2f, center.localPosition.y);
			Assert.Equal(3.5f, lamp.position.y);
			// At 1.4 s it is still inside the 1 s stay at the top, which lasts until about 1.67 s.
			EngineHost.StepSeconds(0.6f);
			Assert.Equal(2f, center.localPosition.y);
			// At 2.4 s it has left at about 1.67 s and arrived back at about 2.33 s.
			EngineHost.StepSeconds(1f);
			Assert.Equal(0f, center.localPosition.y);
		}

		[Fact]
		public void FlipBlockReversesOnEachInductorEventAndCarriesTheBodyOnIt()
		{
			BlockDynamic block = Block(false, false, false, 0f, null);
			Transform center = block.transform.GetChild(0);
			Inductor inductor = Inductor(Vector3.right * 10f, InductorType.Robot, block);
			Rigidbody weight = Body("weight", Far, 0.5f);
			// Rider height 1.25 is the block's half height of 1 plus the rider's half size of
			// 0.25, so it rests on top.
			Rigidbody rider = Body("rider", V(0, 1.25f, 0), 0.5f, false);
			Press(inductor, weight, true);
			EngineHost.StepSeconds(0.8f);
			Assert.Equal(2f, center.localPosition.y);
			// the rider stops with the block instead of flying on, then rides it down
			Assert.Equal(3.25f, rider.position.y, 2);
			// Moved directly rather than through Press, so the loop below catches the frame the
			// centre starts down.
			weight.transform.position = Far;
			while (center.localPosition.y == 2f)
				EngineHost.Step();
			EngineHost.StepSeconds(0.2f);
			// 0.2 s into the descent, the rider is still resting 1.25 above the centre.
			Assert.Equal(center.position.y + 1.25f, rider.position.y, 2);
			// 0.8 s after the start is past the 0.67 s travel, so the centre is back at 0.
			EngineHost.StepSeconds(0.6f);
			Assert.Equal(0f, center.localPosition.y);
		}

		[Fact]
		public void J39_PortalTransportsTheHeroineFromAnOccupiedPadAndReportsTheEnd()
		{
			// Portal at z = 5 with pads at x = -1 and x = 1. The heroine stands on pad1 and the
			// weight on pad2.
			Girl girl = Heroine(_dir, V(-1, 0, 5));
			Portal portal = Portal(Vector3.forward * 5f, V(0, 0, 8));
			InteractivePortal use = portal.GetComponent<InteractivePortal>();
			Body("weight", V(1, 0, 5), 0.5f);
			Hands hands = new Hands();
			EngineHost.StepSeconds(0.7f);
			Assert.True(portal.interactable);
			Assert.Equal(S.inductor.biontActiveMaterial, Part(Part(portal, "pad2"), "inductor").GetComponent<Renderer>().sharedMaterial);
			Assert.Equal(S.portal.activeTriggerRadius, Part(portal, "pad1").GetComponent<SphereCollider>().radius);
			use.InteractStart(hands);
			use.OnInteractEvent(hands);
			EngineHost.StepSeconds(1.2f);
			use.InteractEnd();
			Assert.True(Vector3.Distance(V(0, 0, 8), girl.transform.position) < 0.01f);
			// "Protal" is the interact animation type's name as the enum spells it, followed by
			// the transport's result.
			Assert.Equal(new[] { "Protal", "transport True" }, hands.log);
			Assert.True(portal.interactable);
		}

		[Fact]
		public void PortalPadLeftBeforeTheTransportEndsRunsItBackWithoutMovingTheHeroine()
		{
			// No weight on pad2 here, so at 0.3 s the portal is not yet interactable.
			Girl girl = Heroine(_dir, V(-1, 0, 5));
			Portal portal = Portal(Vector3.forward * 5f, V(0, 0, 8));
			InteractivePortal use = portal.GetComponent<InteractivePortal>();
			Hands hands = new Hands();
			EngineHost.StepSeconds(0.3f);
			Assert.False(portal.interactable);
			EngineHost.StepSeconds(0.4f);
			use.InteractStart(hands);
			use.OnInteractEvent(hands);
			EngineHost.StepSeconds(0.2f);
			// Leaving the pad 0.2 s into the transport runs it back. She stays at z = 1 and the
			// report is False.
			girl.Transport(Vector3.forward, Quaternion.identity);
			EngineHost.StepSeconds(1f);
			Assert.True(Vector3.Distance(Vector3.forward, girl.transform.position) < 0.01f);
			Assert.Equal(new[] { "Protal", "transport False" }, hands.log);
		}

		[Fact]
		public void J40_DispenserMakesACubeRefusesWhileWorkingAndDestroysTheOldOneForTheNext()
		{
			Pools();
			// Dispenser id 7, whose cube waits inactive under the agent.
			Cum cum = Cum(Vector3.zero, 7);
			Rigidbody cube = cum.GetComponentInChildren<Rigidbody>(true);
			cum.GetComponent<InteractiveCum>().OnInteractEvent(new Hands());
			Assert.True(cube.gameObject.activeSelf && cube.isKinematic);
			Assert.Equal(S.inductor.biontActiveMaterial, Slot(Part(cum, "border"), 2));
			// Refuses while the first cube is still coming up.
			Assert.False(cum.NewCuby());
			EngineHost.StepSeconds(1.9f);
			Assert.False(cum.isWorking);
			Assert.Equal(S.inductor.biontNormalMaterial, Slot(Part(cum, "center"), 0));
			Assert.Null(cube.transform.parent);
			Assert.False(cube.isKinematic);
			Vector3 old = cube.position;
			// The new cube is the same body, pulled back under the agent. The destroy effect marks
			// where it stood before.
			Assert.True(cum.NewCuby());
			Assert.Equal(old, Z.Pools.cubyDestroy.GetComponentInChildren<DestroyEffect>().transform.position);
			Assert.Equal(Part(cum, "agent"), cube.transform.parent);
			EngineHost.StepSeconds(1.9f);
			Assert.False(cum.isWorking);
			Assert.Null(cube.transform.parent);
		}

		[Fact]
		public void SavedCubeIsRestoredAboveItsPointAndFoundInItsArea()
		{
			Cum cum = Cum(Vector3.zero, 7);
			// Id 3 matches no dispenser, so even a 100 m box finds no cube.
			Z.Cum.RestoreSave(3, Vector3.one);
			Assert.Null(Cuby.FindInBounds(Vector3.one * -50f, Vector3.one * 50f));
			Z.Cum.RestoreSave(7, V(4, 0, 4));
			Cuby cube = Cuby.FindInBounds(V(3, 0, 3), V(5, 1, 5));
			Assert.Equal(7, cube.cumID);
			// The restored cube is placed 0.15 above the saved point.
			Assert.Equal(V(4, 0.15f, 4), cube.transform.position);
			Assert.Null(cube.transform.parent);
			Assert.False(cube.GetComponent<Rigidbody>().isKinematic);
		}

		[Fact]
		public void J41_ThrownCubeFollowsTheArcWithItsProxyAndLeavesItWithTheArcsVelocity()
		{
			Pools();
			Cuby cube = Cube(V(0, 10, -5));
			Rigidbody rb = Wake(cube);
			InteractiveCuby held = cube.GetComponent<InteractiveCuby>();
			Hands hands = new Hands();
			// Holding and ending the hold goes through Hands before the throw.
			hands.TryStartHold(held);
			hands.EndHold();
			Vector3 v = V(0, 5, 5), from = V(0, 10, 0);
			((ICanBeHoldObject)held).ThrowOut(v, from, Quaternion.identity);
			// The throw draws the first proxy from its pool. While it flies the arc, the cube
			// stays kinematic.
			GameObject proxy = Z.Pools.throwCubyProxy.transform.GetChild(0).gameObject;
			EngineHost.StepSeconds(1f);
			Assert.True(rb.isKinematic && proxy.activeSelf);
			while (rb.isKinematic)
				EngineHost.Step();
			Assert.False(proxy.activeSelf);
			// The expected vertical speed comes from the same utility given v, G and 1.52,
			// compared to three decimal places.
			Assert.Equal(ThrowObjectPathUtility.CalculateTargetVelocity(v, G, 1.52f).y, rb.velocity.y, 3);
		}

		[Fact]
		public void ThrowEndsWhereTheProxyHitsSomethingWithAnImpactSound()
		{
			Pools();
			// The wall's near face is at z = 2.75. Thrown at 5 m/s, the cube would pass z = 3.5 by
			// 0.7 s without it, so it must stop between 2 and 2.75.
			Wall(V(0, 10, 3), V(4, 4, 0.5f));
			Rigidbody rb = Wake(Cube(V(0, 10, -5)));
			var heard = Ear(V(0, 10, 2));
			((ICanBeHoldObject)rb.GetComponent<InteractiveCuby>()).ThrowOut(Vector3.forward * 5f, V(0, 10, 0), Quaternion.identity);
			EngineHost.StepSeconds(0.7f);
			Assert.False(rb.isKinematic);
			Assert.InRange(rb.position.z, 2f, 2.75f);
			Assert.Equal(SoundTypes.Collision, heard[0].soundType);
		}

		[Fact]
		public void CubeDeathLeavesTheRegistryAndExplodesWithASoundHeardByEars()
		{
			Pools();
			Cuby cube = Cube(V(0, 5, 0));
			// Kinematic, so it stays at y = 5 and in the search box.
			Wake(cube).isKinematic = true;
			var heard = Ear(V(3, 5, 0));
			Assert.Same(cube, Cuby.FindInBounds(V(-1, 4, -1), V(1, 6, 1)));
			cube.GetComponent<Health>().Kill();
			Assert.False(cube.gameObject.activeSelf);
			Assert.Null(Cuby.FindInBounds(V(-1, 4, -1), V(1, 6, 1)));
			Assert.Equal(cube.transform.position, Z.Pools.cubyExplosion.GetComponentInChildren<ExplosionEffect>().transform.position);
			Assert.Equal(SoundTypes.Explosion, heard[0].soundType);
			// The ear is 3 m away and hears the explosion's set volume less 3.
			Assert.Equal(S.audition.cubyOrSentryExplosionVolume - 3f, heard[0].volume, 3);
		}

		[Fact]
		public void CubeHittingTheFloorMakesAnImpactSoundByItsSpeed()
		{
			// The floor's top is at y = 0.1. The cube's bottom starts at 0.15, falling at 4 m/s.
			Wall(Vector3.zero, V(10, 0.2f, 10));
			Rigidbody rb = Wake(Cube(V(0, 0.4f, 0)));
			rb.velocity = Vector3.down * 4f;
			var heard = Ear(V(0, 0.3f, 0));
			EngineHost.StepSeconds(0.1f);
			Assert.Equal(SoundTypes.Collision, heard[0].soundType);
			// The heard volume lies close to the 4 m/s impact speed.
			Assert.InRange(heard[0].volume, 3.9f, 4.3f);
		}

		[Fact]
		public void PathCastsFindTheFloorUnderTheArcAndRotationsSnapToTheAxes()
		{
			// The floor's top is at 0.1, so a box with 0.25 half extents rests with its centre at
			// 0.35, and a sphere touches at 0.1.
			Wall(Vector3.zero, V(20, 0.2f, 20));
			Vector3 from = Vector3.up * 2f, v = Vector3.right * 2f;
			Assert.True(ThrowObjectPathUtility.BoxCastAllPath(from, v, G, Vector3.one * 0.25f, Quaternion.identity, 2f, 0.05f, out _, out Vector3 at, ~0));
			Assert.Equal(0.35f, at.y, 2);
			Assert.True(ThrowObjectPathUtility.SphereCastAllPath(from, v, G, 0.25f, 2f, 0.05f, out RaycastHit hit, ~0));
			Assert.Equal(0.1f, hit.point.y, 2);
			// The mask 1 << 5 leaves out the wall's layer 0, so nothing is hit and hit stays
			// empty.
			Assert.False(ThrowObjectPathUtility.SphereCastAllPath(from, v, G, 0.25f, 2f, 0.05f, out hit, 1 << 5));
			Assert.Null(hit.collider);
			// The type is looked up by name in Cuby's assembly and called as a static method. Yaw
			// 40 snaps to 0, and yaw 50 with roll 10 snaps to yaw 90.
			var snap = typeof(Cuby).Assembly.GetType("Z.AxisAlignedRotation").GetMethod("GetNearestRotation");
			Assert.True(Quaternion.Angle(Quaternion.identity, (Quaternion)snap.Invoke(null, new object[] { Quaternion.Euler(0f, 40f, 0f) })) < 0.01f);
			Assert.True(Quaternion.Angle(Quaternion.Euler(0f, 90f, 0f), (Quaternion)snap.Invoke(null, new object[] { Quaternion.Euler(0f, 50f, 10f) })) < 0.01f);
			// Rotating up by each axis's Euler angles must give that axis's own vector.
			foreach (Axis axis in new[] { Axis.Left, Axis.Right, Axis.Forward, Axis.Down })
				Assert.True(Vector3.Angle(axis.ToVector(), Quaternion.Euler(Utility.UpAxisToEulerAngles(axis)) * Vector3.up) < 0.01f, axis.ToString());
		}

		[Fact]
		public void J42_LaserReachesTheHitAndDrainsTheBodyNodesHealth()
		{
			// The node on layer 8 is a 0.5 cube at z = 5, so its near face is at 4.75: the beam
			// scale. The effect stands at 4.73.
			Health node = Node(Vector3.forward * 5f, 8);
			Laser laser = Laser(Vector3.zero);
			Assert.Equal(4.75f, Part(laser, "beam").localScale.z, 3);
			Assert.Equal(4.73f, Part(laser, "effect").localPosition.z, 3);
			Assert.Equal(1f, node.percentage);
			EngineHost.StepSeconds(0.2f);
			// 0.2 s of beam takes 0.3 off the node's health fraction.
			Assert.Equal(0.7f, node.percentage, 3);
		}

		[Fact]
		public void LaserMissingEveryColliderRunsToItsFullLength()
		{
			// The node on layer 5 and the wall marked as a trigger both leave the beam uncut.
			Health node = Node(Vector3.forward * 5f, 5);
			Wall(Vector3.forward * 8f, Vector3.one).isTrigger = true;
			Laser laser = Laser(Vector3.zero);
			EngineHost.StepSeconds(0.2f);
			Assert.Equal(S.laser.maxDistance, Part(laser, "beam").localScale.z);
			Assert.Equal(1f, node.percentage);
		}

		[Fact]
		public void J43_SentryIsDangerWithinItsStatesSafeDistanceUntilItDies()
		{
			Pools();
			Sentry sentry = Sentry(Vector3.zero);
			// guarding it is danger within 4 m, searching (a sound heard) within 8 m
			Assert.True(DangerousObject.IsInDanger(Vector3.right * 3f, 0f));
			Assert.False(DangerousObject.IsInDanger(Vector3.right * 3f, 1.5f));
			Assert.False(DangerousObject.IsInDanger(Vector3.right * 6f, 0f));
			// A sound 2 m away is heard, and the wider 8 m range now holds at 6 m.
			SoundSource.MakeASound(Vector3.right * 2f, SoundTypes.Collision, 5f, 0f, 1f);
			Assert.True(DangerousObject.IsInDanger(Vector3.right * 6f, 0f));
			sentry.GetComponent<Health>().Kill();
			// Once dead it leaves the registry, so not even its own position is in danger.
			Assert.False(DangerousObject.IsInDanger(Vector3.zero, 0f));
		}

		[Fact]
		public void J44_SwitchZonesMoveTheListenersBodyNodesToTheirLayerAndRecolourIt()
		{
			// The zones are active static triggers at z = 0 and z = 10.
			Trigger<ToBointTrigger>(Go("toBoint", Vector3.zero), Vector3.one).gameObject.SetActive(true);
			Trigger<ToRobotTrigger>(Go("toRobot", Vector3.forward * 10f), Vector3.one).gameObject.SetActive(true);
			GameObject go = Go("listener", Vector3.back * 10f);
			// The kinematic body lets the listener's collider raise trigger events against the
			// static zones as it is moved.
			go.AddComponent<Rigidbody>().isKinematic = true;
			go.AddComponent<BoxCollider>();
			BodyNode[] nodes = { Child(go, "arm").AddComponent<BodyNode>(), Child(go, "leg").AddComponent<BodyNode>() };
			MeshRenderer look = Renderer(go, 1);
			Set(go.AddComponent<ToBointTriggerListener>(), "_nodes", nodes, "_renderer", look);
			Set(go.AddComponent<ToRobotTriggerListener>(), "_nodes", nodes, "_renderer", look);
			go.SetActive(true);
			// The listener is activated at z = -10, outside both zones, then moved into the first.
			go.transform.position = Vector3.zero;
			EngineHost.Step(3);
			Assert.Equal(new[] { 8, 8 }, Array.ConvertAll(nodes, n => n.gameObject.layer));
			Assert.Equal(Color.white, look.sharedMaterial.color);
			go.transform.position = Vector3.forward * 10f;
			EngineHost.Step(3);
			Assert.Equal(new[] { 9, 9 }, Array.ConvertAll(nodes, n => n.gameObject.layer));
			Assert.Equal(Color.blue, look.sharedMaterial.color);
		}

		[Fact]
		public void J45_ResetSnapsNearUnitScalesInTheHierarchy()
		{
			// ValidateScale writes AAA.txt into the current directory, so that directory is a
			// fresh temp folder, restored in the finally block.
			string dir = Directory.CreateTempSubdirectory().FullName, before = Environment.CurrentDirectory;
			GameObject root = new GameObject("root");
			root.transform.localScale = V(0.9995f, 1, 1.0008f);
			Transform far = Child(root, "far").transform;
			far.localScale = V(0.998f, 1, 1);
			Environment.CurrentDirectory = dir;
			try
			{
				EngineHost.SendReset(root.AddComponent<ValidateScale>());
			}
			finally
			{
				Environment.CurrentDirectory = before;
			}
			// Offsets of 0.0005 and 0.0008 snap to 1, while the child's 0.002 is left as it is.
			Assert.Equal(Vector3.one, root.transform.localScale);
			Assert.Equal(0.998f, far.localScale.x);
			Assert.True(File.Exists(Path.Combine(dir, "AAA.txt")));
		}
	}
}
