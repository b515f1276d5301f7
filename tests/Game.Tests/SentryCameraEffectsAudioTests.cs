// The sentry's guard, search, attack and death; what its eye and ear report, the heroine's steps
// among it; the camera around the heroine; the pooled effects; the lens flare; the FMOD sources; the
// autofocus component and the struct demo. Objects come from the boot scene the start program
// builds (example/Play/BootScene.cs: heroine, camera, pools) or are built as a level scene holds
// them (sentry), then driven by frames, input, sounds, Health and the physics step.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using CydaLin;
using CydaLin.Audition;
using CydaLin.FSM;
using CydaLin.Tween;
using CydaLin.Vision;
using FMOD.Studio;
using FMODUnity;
using InControl;
using Play;
using UnityEngine;
using UnityEngine.PostProcessing;
using Xunit;
using Z;

namespace Game.Tests
{
	public class SentryCameraEffectsAudioTests : SceneTest
	{
		// ---- builders: scene objects with their serialized references, awoken on activation ----

		static T Add<T>(GameObject go, params object[] fields) where T : Component
		{
			T c = go.AddComponent<T>();
			for (int i = 0; i < fields.Length; i += 2)
				BootScene.Set(c, (string)fields[i], fields[i + 1]);
			return c;
		}

		static GameObject Inactive(string name, Vector3 position = default)
		{
			GameObject go = new GameObject(name);
			go.SetActive(false);
			go.transform.position = position;
			return go;
		}

		static GameObject Child(GameObject parent, string name, float x = 0, float y = 0, float z = 0)
		{
			GameObject go = new GameObject(name);
			go.transform.SetParent(parent.transform, false);
			go.transform.localPosition = new Vector3(x, y, z);
			return go;
		}

		static GameObject Wall(Vector3 position, Vector3 size)
		{
			GameObject go = new GameObject("Wall");
			go.transform.position = position;
			go.AddComponent<BoxCollider>().size = size;
			return go;
		}

		static Laser Gun(GameObject body, string name, float x)
		{
			GameObject gun = Child(body, name, x, 0, 0.3f);
			Laser laser = Add<Laser>(gun, "_renderer", Child(gun, "Beam").AddComponent<MeshRenderer>(), "_effect", Child(gun, "Hit").transform);
			laser.enabled = false;
			return laser;
		}

		// A level's sentry: base collider, Health, the open/close animator, a body that sweeps (tween)
		// carrying the eye (light, volumetric light, flare), the ear and both guns, and the inductor.
		static Sentry BuildSentry(Vector3 position)
		{
			GameObject root = Inactive("Sentry", position);
			root.AddComponent<BoxCollider>().center = new Vector3(0, 0.4f, 0);
			GameObject body = Child(root, "Body", 0, 1.2f, 0);
			Tweener tweener = body.AddComponent<Tweener>();
			tweener.playMode = TweenPlayMode.PingPong;
			tweener.enabled = false;
			MeshRenderer eyeRenderer = body.AddComponent<MeshRenderer>();
			eyeRenderer.sharedMaterials = new[] { new Material((Shader)null), new Material((Shader)null) };
			GameObject eye = Child(body, "Eye", 0, 0, 0.4f);
			GameObject inductor = Child(root, "Inductor", 0, 0.1f, 0);
			inductor.AddComponent<MeshRenderer>().sharedMaterials = new Material[3];
			Animator animator = root.AddComponent<Animator>();
			animator.AddTransition("close", "open", a => a.GetBool("isOpen"), 0.3f);
			animator.AddTransition("open", "close", a => !a.GetBool("isOpen"), 0.3f);
			animator.Play("close");
			Laser left = Gun(body, "LeftGun", -0.4f), right = Gun(body, "RightGun", 0.4f);
			Sentry sentry = Add<Sentry>(root, "_startDirection", RotationDirection.Left, "_body", body.transform,
				"_leftLaser", left, "_rightLaser", right, "_leftLaserTrans", left.transform, "_rightLaserTrans", right.transform,
				"_health", root.AddComponent<Health>(), "_ear", Child(body, "Ear").AddComponent<Ear>(), "_eye", eye.AddComponent<Eye>(),
				"_lightVolume", eye.AddComponent<HxVolumetricLight>(), "_animator", animator, "_tweener", tweener,
				"_tweenEulerAngles", body.AddComponent<TweenEulerAngles>(), "_indutor", Add<SentryInductor>(inductor, "_center", inductor.transform),
				"_eyeRenderer", eyeRenderer, "_eyeLight", eye.AddComponent<Light>(), "_lensFlare", eye.AddComponent<FilmLensFlare>(),
				"_sentrySound", Add<SentryFmodSoundCmpt>(root, "_bodyTrans", body.transform));
			root.SetActive(true);
			return sentry;
		}

		// A body part the sentry can see, sense and burn: a BodyNode with its Health and VisibleObject.
		static BodyNode Target(Vector3 position)
		{
			GameObject go = new GameObject("Target");
			go.layer = Layers.BiontBody;
			go.transform.position = position;
			go.AddComponent<SphereCollider>().radius = 0.3f;
			BodyNode node = go.AddComponent<BodyNode>();
			node.health = go.AddComponent<Health>();
			node.visibleObject = go.AddComponent<VisibleObject>();
			return node;
		}

		// The boot scene's pools alone, each holding its effect prefab.
		static void BuildPools()
		{
			BootScene.BuildPools().gameObject.SetActive(true);
		}

		// The boot scene, stepped until the heroine plays and the start fade is over.
		static BootScene.Refs Boot()
		{
			BootScene.Refs r = BootScene.Build();
			for (int i = 0; i < 600 && !(r.game.currentState == r.game.playingState && r.screenEffects.currentState == null); i++)
				EngineHost.Step();
			Assert.Same(r.game.playingState, r.game.currentState);
			return r;
		}

		static string State(Sentry sentry)
		{
			return typeof(Sentry).GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
				.FirstOrDefault(f => f.FieldType == typeof(SerializableState) && f.GetValue(sentry) == sentry.currentState)?.Name ?? "none";
		}

		static float Yaw(Transform t)
		{
			return Mathf.DeltaAngle(0, t.localEulerAngles.y);
		}

		static EventInstance Last(string path)
		{
			return RuntimeManager.instances.Last(i => i.description.path == path);
		}

		// ---- J46, J47: sentry, eye and ear ----

		[Fact]
		public void SentrySweepsInGuardSearchesASoundAttacksWhatItSeesWithBothLasersAndExplodesOnDeath()
		{
			BuildPools();
			Sentry sentry = BuildSentry(Vector3.zero);
			Transform body = sentry.GetComponentInChildren<TweenEulerAngles>().transform;
			Eye eye = sentry.GetComponentInChildren<Eye>();
			Laser[] lasers = sentry.GetComponentsInChildren<Laser>(true);

			// Guard: after the pause the body sweeps from forward toward -45 at 30 degrees a second.
			EngineHost.StepSeconds(2f);
			Assert.Equal("_guardState", State(sentry));
			Assert.InRange(Yaw(body), -33f, -27f);
			Assert.True(Last("event:/Sentry/Rotate").parameters["Speed"] > 0);

			// A sound ahead to the right starts search: the red light comes on, the senses blend to
			// the non-guard values and the body turns to sweep around the sound's direction.
			SoundSource.MakeASound(new Vector3(6, 1.2f, 6), SoundTypes.Default, 10, 0, 1);
			Assert.Equal("_searchState", State(sentry));
			Assert.Equal(1f, Last("event:/Sentry/RedLight").parameters["ON\\OFF"]);
			EngineHost.StepSeconds(1.2f);
			Assert.InRange(Yaw(body), 15f, 75f);
			SentrySettings.ChangeableSettings alert = Sentry.settings.nonGuard;
			Assert.Equal((alert.eyeAngle, alert.lightIntensity, alert.lightVolumeIntensity, alert.lensFlareAngle, alert.criticalVolume),
				(eye.viewRange, eye.GetComponent<Light>().intensity, eye.GetComponent<HxVolumetricLight>().Intensity, eye.GetComponent<FilmLensFlare>().spotAngle,
				sentry.GetComponentInChildren<Ear>().criticalVolume));
			Assert.Equal(1f, Last("event:/Sentry/Light").parameters["Sense"]);

			// A target in view starts attack: the weapons unfold, then both lasers burn it.
			BodyNode target = Target(new Vector3(3, 1.2f, 3));
			EngineHost.Step(2);
			Assert.Equal("_attackState", State(sentry));
			Assert.Equal(1f, Last("event:/Sentry/WeaponFold").parameters["Unfold\\Fold"]);
			EngineHost.StepSeconds(0.5f);
			Assert.All(lasers, l => Assert.True(l.enabled));
			Assert.Equal(1, Last("event:/Sentry/LaserAttack").startCount);
			EngineHost.StepSeconds(0.2f);
			Assert.InRange(target.health.percentage, 0f, 0.9f);

			// Death: the lasers stop, the body goes, and a pooled explosion bursts where it was.
			sentry.GetComponent<Health>().Kill();
			Assert.Equal("none", State(sentry));
			Assert.All(lasers, l => Assert.False(l.enabled));
			Assert.Equal(1f, Last("event:/Sentry/LaserAttack").parameters["Trans"]);
			Assert.False(body.gameObject.activeSelf);
			ExplosionEffect explosion = Pools.sentryExplosion.GetComponentInChildren<ExplosionEffect>();
			Assert.Equal(body.position, explosion.transform.position);
			Assert.All(explosion.GetComponentsInChildren<Rigidbody>(), r => Assert.InRange(r.velocity.magnitude, 2f, 5f));
			Assert.Equal(1, Last("event:/Effects/Explosion").startCount);
		}

		[Fact]
		public void SoundBelowTheEarsThresholdLeavesTheSentryGuarding()
		{
			Sentry sentry = BuildSentry(Vector3.zero);
			EngineHost.Step();
			SoundSource.MakeASound(new Vector3(0, 1.2f, -3), SoundTypes.Default, 3.3f, 0, 1);
			EngineHost.Step();
			Assert.Equal("_guardState", State(sentry));
		}

		[Fact]
		public void TargetBehindAWallIsNotSeenButTheInductorSensesItAtCloseRange()
		{
			Sentry sentry = BuildSentry(Vector3.zero);
			Wall(new Vector3(0, 1.2f, 2), new Vector3(3, 3, 0.2f));
			BodyNode target = Target(new Vector3(0, 1.2f, 4));
			EngineHost.StepSeconds(0.5f);
			int seen = 0;
			sentry.GetComponentInChildren<Eye>().ForEachVisible((o, s) => seen++);
			Assert.Equal(0, seen);
			Assert.Equal("_guardState", State(sentry));

			target.transform.position = new Vector3(0.8f, 0.5f, -0.8f);
			EngineHost.Step(3);
			Assert.Equal(target.visibleObject, sentry.GetComponentInChildren<SentryInductor>().triggerObj);
			Assert.Equal("_attackState", State(sentry));
		}

		[Fact]
		public void SearchEndsAfterItsSweepsAndGuardReturnsWithTheRedLightOff()
		{
			Sentry sentry = BuildSentry(Vector3.zero);
			EngineHost.Step();
			SoundSource.MakeASound(new Vector3(-3, 1.2f, 3), SoundTypes.Default, 5, 0, 1);
			EngineHost.StepSeconds(3f);
			Assert.Equal("_searchState", State(sentry));
			EngineHost.StepSeconds(2f);
			Assert.Equal("_guardState", State(sentry));
			Assert.Equal(0f, Last("event:/Sentry/RedLight").parameters["ON\\OFF"]);
			Assert.Equal(Sentry.settings.guard.eyeAngle, sentry.GetComponentInChildren<Eye>().viewRange);
		}

		// The heroine's steps through the boot scene's sound source (heard by the sentries' ears) and
		// her FMOD footstep and landing. A wall hides her from the sentry's eye; its ear hears through it.
		[Fact]
		public void HeroinesStepsAndLandingAreHeardByASentryAndPlayWithTheirSpeedParameters()
		{
			BootScene.Refs r = Boot();
			Sentry sentry = BuildSentry(new Vector3(0, 0, 6));
			Wall(new Vector3(0, 1.5f, 4), new Vector3(6, 3, 0.2f));
			EngineHost.Step();

			// A step while she stands is too quiet for both.
			r.girl.SendMessage("FootLand");
			Assert.Equal("_guardState", State(sentry));
			Assert.DoesNotContain(RuntimeManager.instances, i => i.description.path == "event:/Girl/Footstep");

			// A step while she walks at 3 m/s (the clip's root motion) is heard and sets walk/run.
			EngineHost.SetKey(KeyCode.W, true);
			r.animator.SetRootMotion(new Vector3(0, 0, 0.05f), Quaternion.identity);
			EngineHost.StepSeconds(0.5f);
			r.girl.SendMessage("FootLand");
			Assert.Equal("_searchState", State(sentry));
			Assert.Equal(CommonSettings.instance.audition.girlMoveSoundCurve.Evaluate(3f), Last("event:/Girl/Footstep").parameters["walk\\run"], 3);
			EngineHost.SetKey(KeyCode.W, false);
			r.animator.SetRootMotion(Vector3.zero, Quaternion.identity);

			// Once the search is over, a landing from 2 m is heard and plays with its volume.
			EngineHost.StepSeconds(6.5f);
			Assert.Equal("_guardState", State(sentry));
			r.girl.transform.position += Vector3.up * 2;
			EngineHost.StepSeconds(1f);
			Assert.Equal("_searchState", State(sentry));
			Assert.InRange(Last("event:/Girl/Land").parameters["volume"], 0.55f, 0.7f);
			Assert.Empty(EngineHost.exceptions);
		}

		// A sentry 8 m ahead of the heroine, facing her, sees the part of her it looks at, attacks,
		// and its beams, aimed at that part, burn her.
		[Fact]
		public void SentryThatSeesTheHeroineBurnsHer()
		{
			BootScene.Refs r = Boot();
			Sentry sentry = BuildSentry(r.girl.transform.position + Vector3.forward * 8);
			sentry.transform.rotation = Quaternion.Euler(0, 180, 0);
			EngineHost.StepSeconds(3f);
			Assert.Equal("_attackState", State(sentry));
			Assert.True(r.girl.GetComponent<Health>().percentage < 1f);
		}

		// ---- J48: camera around the boot scene's heroine ----

		static float Yaw(CameraController c)
		{
			return Mathf.DeltaAngle(0, (float)BootScene.Get(c, "_yaw"));
		}

		static float Distance(CameraController c)
		{
			return (float)BootScene.Get(c, "_currentDistance");
		}

		static void AssertNear(Vector3 expected, Vector3 actual)
		{
			Assert.True(Vector3.Distance(expected, actual) < 0.01f, $"{expected} != {actual}");
		}

		// Ten frames of mouse movement, 10 right and 5 down a frame.
		static void Orbit()
		{
			for (int i = 0; i < 10; i++)
			{
				EngineHost.MoveMouse(new Vector2(10, -5));
				EngineHost.Step();
			}
		}

		[Fact]
		public void CameraOrbitsTheHeroineWithTheMouseAndAWallBehindHerPullsItIn()
		{
			BootScene.Refs r = Boot();
			CameraController c = r.cameraController;
			Transform cam = c.transform;
			Vector3 look = r.girl.transform.position + Vector3.up * 1.4f;
			// Set down behind and above her, at the normal distance less the margin, looking at her.
			Assert.Equal((0f, -45f, 3.4f), (Yaw(c), c.pitch, Distance(c)));
			AssertNear(look + new Vector3(0, 1, -1).normalized * 3.4f, cam.position);
			AssertNear(-c.toCameraVector, cam.forward);

			// 4 degrees of yaw and 1 of pitch a frame (240 and 120 a second for one mouse unit).
			Orbit();
			Assert.Equal((40f, -55f), (Yaw(c), c.pitch));
			AssertNear(look + Quaternion.Euler(55, 40, 0) * Vector3.back * 3.4f, cam.position);

			// A wall behind her pulls the camera in until the wall lies within its near clip plane
			// (face at 1.9, clip plane 0.3, margin 0.1); without it the camera springs back.
			GameObject wall = Wall(look + c.toCameraVector * 2f, new Vector3(6, 6, 0.2f));
			wall.transform.rotation = Quaternion.LookRotation(c.toCameraVector);
			EngineHost.StepSeconds(0.5f);
			Assert.Equal(2.1f, Distance(c), 3);
			UnityEngine.Object.Destroy(wall);
			EngineHost.StepSeconds(1f);
			Assert.Equal(3.4f, Distance(c), 2);
			Assert.Empty(EngineHost.exceptions);
		}

		// With no camera input for over half a second, the camera swings round behind her as she
		// walks straight across its view (+x) at her full move speed, 3 m/s, for 2 s: a pad's stick
		// is held toward +x, turned each frame against the camera's yaw (move input is camera-relative).
		[Fact]
		public void CameraSwingsBehindTheHeroineWalkingAcrossItsView()
		{
			BootScene.Refs r = Boot();
			CameraController c = r.cameraController;
			InputDevice pad = new InputDevice("Pad", InputDeviceStyle.XboxOne);
			InputManager.AttachDevice(pad);
			for (int i = 0; i < 120; i++)
			{
				float yaw = c.transform.eulerAngles.y * Mathf.Deg2Rad, x = Mathf.Cos(yaw), y = Mathf.Sin(yaw);
				pad.SetControl(InputControlType.LeftStickRight, Mathf.Max(0f, x));
				pad.SetControl(InputControlType.LeftStickLeft, Mathf.Max(0f, -x));
				pad.SetControl(InputControlType.LeftStickUp, Mathf.Max(0f, y));
				pad.SetControl(InputControlType.LeftStickDown, Mathf.Max(0f, -y));
				EngineHost.Step();
			}
			Assert.InRange(Yaw(c), 60f, 90f);
			AssertNear(r.girl.transform.position + Vector3.up * 1.4f + c.toCameraVector * 3.4f, c.transform.position);
		}

		[Fact]
		public void OptionsSensitivitiesAndInversionReachMouseAndPadOrbit()
		{
			Directory.CreateDirectory(_dir);
			File.WriteAllText(Path.Combine(_dir, "Options"), "> Version\ndemo0\n> Language\nEN_US\n> Invert X Axis\nTrue\n> Invert Y Axis\nFalse\n"
				+ "> Controller Vibration\nTrue\n> Controller Sensitivity\n0.5\n> Mouse Sensitivity\n2\n");
			CameraController c = Boot().cameraController;
			float yaw = Yaw(c);
			EngineHost.MoveMouse(new Vector2(10, 0));
			EngineHost.Step();
			Assert.Equal(-8f, Mathf.DeltaAngle(yaw, Yaw(c)), 3);

			// A pad's right stick held right: the yaw speeds up to the top speed (240 a second),
			// scaled by the controller sensitivity and inverted.
			InputDevice pad = new InputDevice("Pad", InputDeviceStyle.XboxOne);
			InputManager.AttachDevice(pad);
			pad.SetControl(InputControlType.RightStickRight, 1f);
			EngineHost.Step();
			Assert.Equal(Z.DeviceType.XboxController, InputController.activeDeviceType);
			EngineHost.StepSeconds(0.5f);
			yaw = Yaw(c);
			EngineHost.Step();
			Assert.Equal(-2f, Mathf.DeltaAngle(yaw, Yaw(c)), 3);
		}

		[Fact]
		public void HoldingThrowZoomsInToTheThrowDistanceAndReleasingZoomsBackOut()
		{
			CameraController c = Boot().cameraController;
			EngineHost.SetMouseButton(1, true);
			EngineHost.StepSeconds(0.4f);
			Assert.Same(BootScene.Get(c, "_throwCameraState"), c.currentState);
			Assert.Equal(1.4f, Distance(c), 3);
			EngineHost.SetMouseButton(1, false);
			EngineHost.StepSeconds(1f);
			Assert.Same(BootScene.Get(c, "_followingState"), c.currentState);
			Assert.Equal(3.4f, Distance(c), 2);
		}

		// What an InteractivePortal asks of her when she starts using it, the Portal's move, then its finish.
		[Fact]
		public void TransportTurnsTheCameraToThePortalPullsItOutAndFollowsHerAtTheExit()
		{
			BootScene.Refs r = Boot();
			CameraController c = r.cameraController;
			r.character.SetAnimationAdjustInfo(new Vector3(0, 0, 2), Quaternion.Euler(0, 90, 0));
			r.character.PlayInteractAnimation(InteractAnimationType.Protal);
			EngineHost.StepSeconds(0.7f);
			Assert.Same(BootScene.Get(c, "_transportCameraState"), c.currentState);
			Assert.Equal((90f, -20f), (Yaw(c), c.pitch));
			Assert.InRange(Distance(c), 4.9f, 5f);

			r.girl.Transport(new Vector3(5, 0, 5), Quaternion.Euler(0, 180, 0));
			EngineHost.Step();
			Assert.Equal(180f, Mathf.Abs(Yaw(c)));
			Assert.True(c.transform.position.z > 9f);
			r.character.TransportEnd(true);
			EngineHost.StepSeconds(0.6f);
			Assert.Same(BootScene.Get(c, "_followingState"), c.currentState);
			Assert.Equal(3.4f, Distance(c), 2);
		}

		// The follow cone has 4 rays, the death cone 8: a barrier only the death cone's ray halfway
		// between two follow directions reaches pulls the camera in, with no overrun of the buffer.
		[Fact]
		public void DeathCameraChecksItsWholeLargerConeAndTheRestartSetsItBackBehindHer()
		{
			BootScene.Refs r = Boot();
			CameraController c = r.cameraController;
			Tweener start = (Tweener)BootScene.Get(c, "_startPlayingTweener");
			r.girl.health.Kill();
			EngineHost.StepSeconds(1.5f);
			Assert.Same(BootScene.Get(c, "_deadCameraState"), c.currentState);
			Assert.False(start.enabled);
			Assert.Equal(-45f, c.pitch);

			// A slab beside the cone's axis, its face 0.42 out toward 45 degrees (the rays end 0.5 out;
			// those at 0 and 90 degrees come no nearer than 0.36), over the far half of the cone.
			Vector3 axis = c.toCameraVector, side = Quaternion.AngleAxis(45, axis) * c.cameraRightVector;
			float length = 3.5f - Camera.main.nearClipPlane;
			BoxCollider slab = new GameObject("Slab").AddComponent<BoxCollider>();
			slab.size = new Vector3(2, 2, length);
			slab.transform.position = r.girl.ragdollHeadPosition + axis * length + side * 1.42f;
			slab.transform.rotation = Quaternion.LookRotation(axis, side);
			float distance = Distance(c);
			EngineHost.Step();
			Assert.True(Distance(c) < distance - 0.25f);
			Assert.Empty(EngineHost.exceptions);

			// The restart 4 s after death suspends her at the checkpoint: the camera follows again from
			// the reload point behind and above her, and the start tween plays.
			UnityEngine.Object.Destroy(slab.gameObject);
			for (int i = 0; i < 400 && r.game.currentState != r.game.playingState; i++)
				EngineHost.Step();
			Assert.Same(BootScene.Get(c, "_followingState"), c.currentState);
			AssertNear(new Vector3(0, 1.6f, -3).normalized, c.toCameraVector);
			Assert.True(start.enabled);
		}

		// ---- J49: effects through the pools ----

		[Fact]
		public void KilledCubeRemnantExplodesFromThePoolWithItsVelocityAndRecyclingReassemblesTheFragments()
		{
			BuildPools();
			Ear ear = new GameObject("Ear").AddComponent<Ear>();
			ear.transform.position = new Vector3(0, 1, 5);
			int explosionsHeard = 0;
			ear.onHearASound += e => explosionsHeard += e.soundType == SoundTypes.Explosion ? 1 : 0;
			DestroyEffect remnant = Pools.cubyDestroy.TakeOut().GetComponent<DestroyEffect>();
			remnant.StartEffect(new Vector3(0, 3, 0), Quaternion.identity, Gravity.globalAcceleration, new Vector3(1, 0, 0));
			EngineHost.StepSeconds(0.5f);
			Assert.InRange(remnant.transform.position.x, 0.45f, 0.55f);
			Assert.InRange(remnant.transform.position.y, 1.6f, 1.9f);

			Vector3 velocity = remnant.GetComponent<Rigidbody>().velocity;
			remnant.GetComponent<Health>().Kill();
			Assert.False(remnant.GetComponent<MeshRenderer>().enabled);
			Assert.Equal(1, explosionsHeard);
			ExplosionEffect explosion = Pools.cubyExplosion.GetComponentInChildren<ExplosionEffect>();
			Assert.Equal(remnant.transform.position, explosion.transform.position);
			Rigidbody[] fragments = explosion.GetComponentsInChildren<Rigidbody>();
			Vector3[] rest = fragments.Select(f => f.transform.localPosition).ToArray();
			Assert.All(fragments, f => Assert.InRange((f.velocity - velocity).magnitude, 2f, 5f));
			EngineHost.StepSeconds(0.5f);
			Assert.All(fragments, f => Assert.True(Vector3.Distance(f.transform.position, explosion.transform.position) > 1f));

			Pools.RecycleAll();
			Assert.False(explosion.gameObject.activeSelf);
			Assert.Equal(rest, fragments.Select(f => f.transform.localPosition).ToArray());
		}

		[Fact]
		public void SparkFromThePoolTiltsWithinItsOffsetAndFallsWithScaledGravity()
		{
			BuildPools();
			for (int i = 0; i < 10; i++)
			{
				SparkEffect spark = Pools.ditchTouch.TakeOut().GetComponent<SparkEffect>();
				spark.StartEffect(new Vector3(1, 0, 0), Vector3.up);
				ParticleSystem particle = spark.GetComponent<ParticleSystem>();
				Assert.Equal(new Vector3(1, 0, 0), spark.transform.position);
				Assert.InRange(Vector3.Angle(Vector3.up, spark.transform.forward), 0f, 30.01f);
				Assert.InRange(particle.main.startLifetimeMultiplier, 0.3f, 0.8f);
				Assert.Equal(Gravity.globalAcceleration.y * 0.5f, particle.forceOverLifetime.yMultiplier, 4);
			}
		}

		// ---- J50: lens flare ----

		[Fact]
		public void LensFlareFadesInWhenInViewFollowsItsColourTweenAndHidesBehindAWall()
		{
			GameObject camera = new GameObject("Camera");
			camera.tag = "MainCamera";
			camera.AddComponent<Camera>();
			GameObject lamp = Inactive("Lamp", new Vector3(0, 0, 10));
			lamp.transform.rotation = Quaternion.Euler(0, 180, 0);
			FilmLensFlare.Element element = new FilmLensFlare.Element { size = Vector2.one, position = Vector2.one, multiplyColor = Color.white };
			Add<FilmLensFlare>(lamp, "_flares", new[] { element }).blockMask = ~0;
			TweenLensFlareColor tween = lamp.AddComponent<TweenLensFlareColor>();
			tween.from = new Color(1, 1, 1, 0);
			tween.to = Color.white;
			lamp.AddComponent<Tweener>().duration = 0.5f;
			lamp.SetActive(true);

			EngineHost.StepSeconds(0.25f);
			Assert.Equal(0.5f, element.block.GetColor(ShaderPropertyID.color).a, 1);
			EngineHost.StepSeconds(0.5f);
			Assert.Equal(1f, element.block.GetColor(ShaderPropertyID.color).a, 3);

			Wall(new Vector3(0, 0, 5), new Vector3(2, 2, 0.2f));
			EngineHost.StepSeconds(0.3f);
			element.block = null;
			EngineHost.Step();
			Assert.Null(element.block);
		}

		// ---- J51: audio ----

		[Fact]
		public void FallingCubePlaysOneImpactWhileTheListenerFollowsTheHead()
		{
			new GameObject("Audio").AddComponent<FmodAudioManager>();
			GameObject head = new GameObject("Head");
			head.transform.position = new Vector3(1, 1.6f, 2);
			GameObject listener = Inactive("Listener");
			Add<FmodAudioListener>(listener, "_followPositionTrans", head.transform, "_followRotationTrans", head.transform);
			listener.SetActive(true);
			Wall(new Vector3(0, -0.5f, 0), new Vector3(10, 1, 10));
			GameObject cube = Inactive("Cuby", new Vector3(0, 1.5f, 0));
			cube.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 0.5f);
			Add<CubyFmodSoundCmpt>(cube, "_bodyTrans", cube.transform, "_cubyRigidbody", cube.AddComponent<Rigidbody>());
			cube.SetActive(true);

			EngineHost.StepSeconds(0.6f);
			EventInstance impact = RuntimeManager.instances.Single(i => i.description.path == "event:/Cuby/Impact");
			Assert.Equal(1, impact.startCount);
			Assert.True(impact.released);
			Assert.Equal(1f, impact.parameters["CollisionState"]);
			Assert.InRange(impact.parameters["Speed"], 0.55f, 0.7f);
			Assert.Equal(1.6f, RuntimeManager.listenerAttributes[0].position.y);
		}

		[Fact]
		public void OneShotSourcePlayedTwiceMakesTwoInstancesWhileALoopKeepsItsOne()
		{
			GameObject go = new GameObject("Sources");
			FmodAudioSource shot = go.AddComponent<FmodAudioSource>();
			shot.Init("event:/Girl/Footstep", false);
			shot.Play();
			shot.Play();
			Assert.Equal(2, RuntimeManager.instances.Count(i => i.startCount == 1 && i.released));

			RuntimeManager.instances.Clear();
			FmodAudioSource loop = go.AddComponent<FmodAudioSource>();
			loop.Init("event:/Sentry/Light", false);
			loop.SetParameterAndPlay("Sense", 0.5f);
			loop.Play();
			loop.Stop();
			loop.Play();
			EventInstance light = RuntimeManager.instances.Single();
			Assert.Equal((2, 1, 0.5f), (light.startCount, light.stopCount, light.parameters["Sense"]));
		}

		// ---- J52: autofocus; J53: struct demo ----

		[Fact]
		public void AutofocusFocusesOnTheBarrierAheadInItsOwnProfileCopy()
		{
			PostProcessingProfile shared = ScriptableObject.CreateInstance<PostProcessingProfile>();
			GameObject camera = Inactive("Camera");
			camera.AddComponent<PostProcessingBehaviour>().profile = shared;
			camera.AddComponent<global::Test>().barrierMask = ~0;
			camera.SetActive(true);
			GameObject wall = Wall(new Vector3(0, 0, 5), new Vector3(4, 4, 0.2f));

			EngineHost.Step(2);
			PostProcessingProfile own = camera.GetComponent<PostProcessingBehaviour>().profile;
			Assert.NotSame(shared, own);
			Assert.Equal(10f, shared.depthOfField.settings.focusDistance);
			// A step moves the focus 4% of the way from the profile's 10 toward the hit distance
			// (4.8 to the sphere's centre), and the aperture from 5.6 toward 4.8 × 0.5.
			Assert.Equal(10f - 5.2f * 0.04f, own.depthOfField.settings.focusDistance, 3);
			Assert.Equal(5.6f - 3.2f * 0.04f, own.depthOfField.settings.aperture, 3);
			EngineHost.StepSeconds(3f);
			Assert.Equal((4.8f, 2.4f), (MathF.Round(own.depthOfField.settings.focusDistance, 1), MathF.Round(own.depthOfField.settings.aperture, 1)));

			wall.SetActive(false);
			EngineHost.StepSeconds(3f);
			Assert.Equal(10f, MathF.Round(own.depthOfField.settings.focusDistance, 1));
		}

		[Fact]
		public void StructDemoPrintsOneThenOneToFour()
		{
			MethodInfo main = typeof(Sentry).Assembly.GetType("Z.Test.Program").GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
			TextWriter console = Console.Out;
			StringWriter output = new StringWriter();
			Console.SetOut(output);
			try
			{
				main.Invoke(null, new object[] { new string[0] });
			}
			finally
			{
				Console.SetOut(console);
			}
			Assert.Equal(new[] { "1", "1", "2", "3", "4" }, output.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries));
		}
	}
}
