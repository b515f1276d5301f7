// The boot scene a build of the game loads first, made of the game's own components, and the level
// scenes it streams: the host's part of starting the game, shared by the start program and the tests.
// Objects are built inactive, given the references a scene file would hold, then activated in the
// script execution order the game needs, so each Awake finds what it reads.
using System;
using System.Linq;
using System.Reflection;
using CydaLin;
using CydaLin.Tween;
using CydaLin.Vision;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.PostProcessing;
using UnityEngine.UI;
using Z;

namespace Play
{
	public static class BootScene
	{
		/// <summary>
		/// Handed back by Build so a caller can reach the built components directly instead of
		/// searching the scene; Build fills every field before it returns.
		/// </summary>
		public class Refs
		{
			public GameController game;
			public CheckPointManager checkPoints;
			public Girl girl;
			public GirlCharacter character;
			public Animator animator;
			public CameraController cameraController;
			public ScreenEffects screenEffects;
			public UIManager ui;
			public EventSystem eventSystem;
			public MainMenuState mainMenu;
			/// <summary>Resume, Restart, Load, Options, Contact, Quit, top to bottom.</summary>
			public Button[] mainMenuButtons;
			public OptionsState options;
			/// <summary>Language, invert X, invert Y, mouse and controller sensitivity, vibration.</summary>
			public OptionsLineBase[] optionRows;
			public LoadState load;
			public ContactUsState contact;
			public GuidesState guides;
			public Pools pools;
		}

		/// <summary>
		/// Checkpoint gates along +z: 0 unused (a fresh save starts at the first Save), 1 Save at the
		/// start, 2 Load (scene 2), 3 Validate, 4 Save, 5 Unload (scene 1), 6 Save, 7 never reached.
		/// </summary>
		public static readonly float[] gateZ = { -1000f, 0f, 10f, 20f, 25f, 30f, 40f, 1000f };

		static Refs _r;

		/// <summary>
		/// Builds the boot scene and registers the level scenes "1" and "2". Set
		/// EngineHost.persistentDataPath first: the save and options files are placed there. A test
		/// may give other checkpoint gates.
		/// </summary>
		public static Refs Build(CheckPointManager.CheckPoint[] gates = null)
		{
			// Runs first so that static state from an earlier Build in the same process cannot
			// reach the objects built below.
			ResetStatics();
			_r = new Refs();
			// The level scenes are given to EngineHost as factories. Each is one 40-long floor:
			// scene "1" at z 15 spans z −5 to 35, and scene "2" at z 45 spans 25 to 65. The
			// overlap from 25 to 35 holds the Unload gate at z 30 (gateZ[5]). The Load gate at z
			// 10 brings scene 2 in before the heroine walks off the end of scene 1.
			EngineHost.RegisterScene("1", () => Floor(15f));
			EngineHost.RegisterScene("2", () => Floor(45f));

			GameObject input = Root("InputController");
			input.AddComponent<InputController>();
			GameObject game = Root("GameController");
			_r.game = game.AddComponent<GameController>();
			GameObject checkPoints = Root("CheckPointManager");
			_r.checkPoints = checkPoints.AddComponent<CheckPointManager>();
			// A null argument means the default eight gates from CheckPoints(). A test's own array
			// goes into the same private field.
			Set(_r.checkPoints, "_checkPoints", gates ?? CheckPoints());
			GameObject girl = BuildGirl();
			GameObject localization = Root("Localization");
			Set(localization.AddComponent<Localization>(), "_fonts", new[] { new Font("Latin"), new Font("Hei") });
			GameObject camera = BuildCamera();
			GameObject ui = BuildUI();
			// The assignment inside the parentheses stores the Pools in _r and yields its
			// component, whose gameObject becomes the root to activate.
			GameObject pools = (_r.pools = BuildPools()).gameObject;
			GameObject audio = Root("Audio");
			Set(audio.AddComponent<FmodAudioManager>(), "_snapShotsRoot", Child("Snapshots", audio.transform));
			FmodAudioListener listener = Child("Listener", audio.transform).AddComponent<FmodAudioListener>();
			// The listener takes its position from the heroine's head bone and its rotation from
			// the camera. This is why it is built after both BuildGirl and BuildCamera.
			Set(listener, "_followPositionTrans", _r.animator.GetBoneTransform(HumanBodyBones.Head));
			Set(listener, "_followRotationTrans", camera.transform);

			// The order of this list is the activation order. The "Prefabs" root made in
			// BuildPools is not in it, so the effect prefabs stay inactive and serve only as
			// templates for the pools.
			foreach (GameObject go in new[] { input, game, checkPoints, girl, localization, camera, ui, pools, audio })
				go.SetActive(true);
			return _r;
		}

		// A fresh process for the game's static state, as each run of the built game has (the
		// tests build many times in one process).
		public static void ResetStatics()
		{
			// In each of the four types, every non-public static field whose type derives from
			// Delegate is cleared. These are the backing fields of static events, so handlers that
			// objects from an earlier build subscribed are dropped. GetFields without
			// FlattenHierarchy sees only the fields each type declares itself.
			foreach (Type t in new[] { typeof(TimeController), typeof(Localization), typeof(InputController), typeof(CutsceneManager) })
				foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.NonPublic))
					if (typeof(Delegate).IsAssignableFrom(f.FieldType))
						f.SetValue(null, null);
			// The counters go back to their starting values and the cached data singletons go to
			// null, so the next Build does not start with the previous build's instances.
			SetStatic(typeof(TimeController), "_suspendCount", 0);
			SetStatic(typeof(Localization), "_count", 0);
			SetStatic(typeof(Localization), "_current", -1);
			SetStatic(typeof(GameData), "_instance", null);
			SetStatic(typeof(OptionsData), "_instance", null);
			SetStatic(typeof(InputController), "_vibrateEnabled", false);
			SetStatic(typeof(InputController), "_activeDeviceType", Z.DeviceType.KeyboardAndMouse);
			SetStatic(typeof(Gravity), "_reversedObject", null);
			// A public static member, so it is assigned directly rather than through SetStatic.
			Gravity.globalUpAxis = Axis.Up;
		}

		// ------------------------------------------------------------------ levels and checkpoints

		// A level: a floor 20 wide and 40 long on the Default layer, its top at y = 0.
		static void Floor(float centerZ)
		{
			// Unlike the boot objects, this is made with new GameObject and not through Root, so
			// the level's floor is active as soon as the scene factory runs. Its layer is left at
			// Default.
			BoxCollider floor = new GameObject("Floor").AddComponent<BoxCollider>();
			// Center y −0.5 with height 1 puts the top face at y = 0 and the bottom at −1.
			floor.transform.position = new Vector3(0f, -0.5f, centerZ);
			floor.size = new Vector3(20f, 1f, 40f);
		}

		static CheckPointManager.CheckPoint[] CheckPoints()
		{
			// The three arrays and gateZ run in parallel and are read at the same index, so all
			// four must stay eight long. For example, gate 4 is a Save at z 25 with firstScene 1
			// and lastScene 2, and gate 5 is the Unload at z 30 with both set to 2.
			CheckPointManager.Action[] actions =
			{
				CheckPointManager.Action.None, CheckPointManager.Action.Save, CheckPointManager.Action.Load, CheckPointManager.Action.Validate,
				CheckPointManager.Action.Save, CheckPointManager.Action.Unload, CheckPointManager.Action.Save, CheckPointManager.Action.None,
			};
			int[] firstScene = { 1, 1, 1, 1, 1, 2, 2, 2 };
			int[] lastScene = { 1, 1, 1, 1, 2, 2, 2, 2 };
			var points = new CheckPointManager.CheckPoint[actions.Length];
			// Every gate is 20 wide, the floor's width. Only the Save gates (indices 1, 4 and 6)
			// are marked as progress points.
			for (int i = 0; i < points.Length; i++)
				points[i] = new CheckPointManager.CheckPoint
				{
					action = actions[i], firstScene = firstScene[i], lastScene = lastScene[i],
					position = new Vector3(0f, 0f, gateZ[i]), rotation = Quaternion.identity,
					width = 20f, height = 3f, rebornOffset = 1f, isProgressPoint = actions[i] == CheckPointManager.Action.Save,
				};
			return points;
		}

		// ------------------------------------------------------------------ heroine

		// Humanoid bones under the body root: bone, parent (-1: the body root), local position.
		static readonly (HumanBodyBones bone, int parent, float x, float y, float z)[] _bones =
		{
			(HumanBodyBones.Hips, -1, 0f, 0.95f, 0f), (HumanBodyBones.Spine, 0, 0f, 0.12f, 0f), (HumanBodyBones.Chest, 1, 0f, 0.15f, 0f),
			(HumanBodyBones.Neck, 2, 0f, 0.2f, 0f), (HumanBodyBones.Head, 3, 0f, 0.1f, 0f),
			(HumanBodyBones.LeftShoulder, 2, -0.05f, 0.15f, 0f), (HumanBodyBones.LeftUpperArm, 5, -0.12f, 0f, 0f),
			(HumanBodyBones.LeftLowerArm, 6, -0.28f, 0f, 0f), (HumanBodyBones.LeftHand, 7, -0.25f, 0f, 0f),
			(HumanBodyBones.RightShoulder, 2, 0.05f, 0.15f, 0f), (HumanBodyBones.RightUpperArm, 9, 0.12f, 0f, 0f),
			(HumanBodyBones.RightLowerArm, 10, 0.28f, 0f, 0f), (HumanBodyBones.RightHand, 11, 0.25f, 0f, 0f),
			(HumanBodyBones.LeftUpperLeg, 0, -0.1f, -0.05f, 0f), (HumanBodyBones.LeftLowerLeg, 13, 0f, -0.42f, 0f),
			(HumanBodyBones.LeftFoot, 14, 0f, -0.42f, 0f), (HumanBodyBones.LeftToes, 15, 0f, -0.06f, 0.12f),
			(HumanBodyBones.RightUpperLeg, 0, 0.1f, -0.05f, 0f), (HumanBodyBones.RightLowerLeg, 17, 0f, -0.42f, 0f),
			(HumanBodyBones.RightFoot, 18, 0f, -0.42f, 0f), (HumanBodyBones.RightToes, 19, 0f, -0.06f, 0.12f),
		};

		/// <summary>
		/// The heroine root carries all of her behaviour components. Later in this method their
		/// private fields are wired to each other and to the skeleton, ragdoll and configs built
		/// below.
		/// </summary>
		static GameObject BuildGirl()
		{
			GameObject go = Root("Girl");
			go.layer = Layers.BiontBody;
			go.tag = "Player";
			Animator animator = _r.animator = go.AddComponent<Animator>();
			Rigidbody body = go.AddComponent<Rigidbody>();
			body.mass = 50f;
			CapsuleCollider capsule = go.AddComponent<CapsuleCollider>();
			// A capsule with radius 0.25, height 1.5 and center 0.75 runs from y 0 to 1.5 in local
			// space, so the root's origin sits at her feet.
			capsule.radius = 0.25f;
			capsule.height = 1.5f;
			capsule.center = new Vector3(0f, 0.75f, 0f);
			Gravity gravity = go.AddComponent<Gravity>();
			Health health = go.AddComponent<Health>();
			Set(health, "_recoverSpeed", 0.2f);
			Set(health, "_recoverDelay", 3f);
			Girl girl = _r.girl = go.AddComponent<Girl>();
			GirlCharacter character = _r.character = go.AddComponent<GirlCharacter>();
			AnimatorMirror mirror = go.AddComponent<AnimatorMirror>();
			RigidbodyController rigidbodyController = go.AddComponent<RigidbodyController>();
			ColliderController colliderController = go.AddComponent<ColliderController>();
			GirlRotationController rotationController = go.AddComponent<GirlRotationController>();
			RagdollController ragdoll = go.AddComponent<RagdollController>();
			FaceController face = go.AddComponent<FaceController>();

			// skeleton (its pose as built is the default-pose clip), skin and the held-object attach point
			Transform root = Child("Body", go.transform).transform;
			// The _bones entries are listed parents first, so bones[b.parent] already exists when
			// a child is built. Reordering the table would break that.
			Transform[] bones = new Transform[_bones.Length];
			string[] paths = new string[_bones.Length];
			AnimationClip tPose = new AnimationClip { name = "TPose" };
			for (int i = 0; i < _bones.Length; i++)
			{
				var b = _bones[i];
				// Each bone is placed at its local offset from its parent. The Hips sit 0.95 above
				// the Body root, and the Head ends 0.95 + 0.12 + 0.15 + 0.2 + 0.1 = 1.52 up.
				bones[i] = Child(b.bone.ToString(), b.parent < 0 ? root : bones[b.parent], new Vector3(b.x, b.y, b.z)).transform;
				animator.MapBone(b.bone, bones[i]);
				// The path is built from the parent's path. For the Head it is
				// "Body/Hips/Spine/Chest/Neck/Head", which is relative to the heroine root because
				// it starts at the Body child.
				paths[i] = (b.parent < 0 ? root.name : paths[b.parent]) + "/" + bones[i].name;
				// Each bone's pose is recorded at the moment it is built, so the clip holds
				// exactly the offsets from _bones with identity rotations.
				tPose.SetPose(paths[i], bones[i].localPosition, bones[i].localRotation);
			}
			SkinnedMeshRenderer skin = Child("Skin", go.transform).AddComponent<SkinnedMeshRenderer>();
			// The attach point sits 1.1 up and 0.45 in front of her origin.
			Transform cubyAgent = Child("CubyAgent", go.transform, new Vector3(0f, 1.1f, 0.45f)).transform;
			// the carried cube's collider on the attach point (on while carrying), and the listener of
			// the sideways passages
			GameObject agent = cubyAgent.gameObject;
			agent.layer = Layers.BiontBody;
			BoxCollider agentCollider = agent.AddComponent<BoxCollider>();
			agentCollider.size = Vector3.one * 0.3f;
			agentCollider.enabled = false;
			Set(go.AddComponent<SidewayTriggerListener>(), "_girl", character);

			// ragdoll: a copy of the trunk and head, hidden until death
			Transform ragdollRoot = Child("Ragdoll", go.transform).transform;
			// These are indices into _bones: Hips, Spine, Chest and Head. The Neck (index 3) is
			// left out.
			int[] ragdollOf = { 0, 1, 2, 4 };
			Transform[] normal = new Transform[ragdollOf.Length], ragdollBones = new Transform[ragdollOf.Length];
			Rigidbody[] ragdollBodies = new Rigidbody[ragdollOf.Length];
			Collider[] ragdollColliders = new Collider[ragdollOf.Length];
			Vector3[] tPosePositions = new Vector3[ragdollOf.Length];
			for (int i = 0; i < ragdollOf.Length; i++)
			{
				normal[i] = bones[ragdollOf[i]];
				tPosePositions[i] = normal[i].localPosition;
				// The first ragdoll bone goes under the Ragdoll root and each later one under the
				// previous, so the copies form one chain. Each copy reuses the local position of
				// the bone it copies.
				GameObject rb = Child(normal[i].name, i == 0 ? ragdollRoot : ragdollBones[i - 1], tPosePositions[i]);
				rb.layer = Layers.Ragdoll;
				ragdollBones[i] = rb.transform;
				ragdollBodies[i] = rb.AddComponent<Rigidbody>();
				SphereCollider c = rb.AddComponent<SphereCollider>();
				c.radius = 0.12f;
				ragdollColliders[i] = c;
			}

			GirlConfig config = ScriptableObject.CreateInstance<GirlConfig>();
			// Ground, climbing and cube placement all accept the Default and RobotBody layers.
			// Throwing over uses only Layer3.
			config.groundLayers = Layers.Masks.Default | Layers.Masks.RobotBody;
			config.climbLayers = Layers.Masks.Default | Layers.Masks.RobotBody;
			config.throwOverLayers = Layers.Masks.Layer3;
			config.canPutCubyOnLayers = Layers.Masks.Default | Layers.Masks.RobotBody;
			// AnimationCurve.Linear interpolates between its two keys and holds the end values
			// beyond them. For example, moveSpeedCurve gives 1.5 at 0.5, and turnSpeedCurve falls
			// from 720 at 0 to 540 at 1.5 and 360 at 3.
			config.moveSpeedCurve = AnimationCurve.Linear(0f, 0f, 1f, 3f);
			config.crouchSpeedCurve = AnimationCurve.Linear(0f, 0f, 1f, 1.5f);
			config.turnSpeedCurve = AnimationCurve.Linear(0f, 720f, 3f, 360f);
			config.startForwardSpeedCurve = AnimationCurve.Linear(0f, 2f, 3f, 4f);
			config.startUpSpeedCurve = AnimationCurve.Linear(0f, 3.5f, 3f, 4f);
			config.acceleratedSpeed = 8f;
			config.acceleratedSpeedForStop = 12f;
			config.maxFriction = new PhysicMaterial();
			config.zeroFriction = new PhysicMaterial();
			config.climbRayLenghtFor = 0.6f;
			config.climbMinHeight = 0.5f;
			config.climbMaxHeight = 1.8f;

			GirlAnimationConfig animationConfig = ScriptableObject.CreateInstance<GirlAnimationConfig>();
			animationConfig.accelerateSpeed = 2f;
			animationConfig.standCrouchChangeCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
			GirlIdleAnimConfig idleConfig = ScriptableObject.CreateInstance<GirlIdleAnimConfig>();
			idleConfig.idleStateNamePrefix = "UpBody.";
			// Each listed state, plus StandIdleDefault, is defined by SetUpAnimator as a "Normal"
			// and a "Mirror" state under this prefix, for example UpBody.CrouchIdleLookNormal.
			idleConfig.idleStates = new[]
			{
				new GirlIdleAnimConfig.stateDesc { name = "CrouchIdleLook", canMirror = true, _directCrossNormalizeTime = 0.8f },
				new GirlIdleAnimConfig.stateDesc { name = "CrouchIdleStretch", canMirror = false, _directCrossNormalizeTime = 0.8f },
			};
			SetUpAnimator(animator, idleConfig);

			Set(girl, "_animator", animator);
			Set(girl, "_health", health);
			Set(girl, "_ragdollController", ragdoll);
			Set(girl, "_rigidbody", body);
			Set(girl, "_character", character);
			Set(girl, "_gravity", gravity);
			Set(girl, "_defaultPose", tPose);
			// The last ragdoll bone is the copy of the Head, because ragdollOf ends with index 4.
			Set(girl, "_ragdollHead", ragdollBones[ragdollBones.Length - 1]);
			// The Keyframe(time, value) constructor leaves both tangents flat. The curve therefore
			// stays at 0 up to 8 and eases from 0 to 1 between 8 and 14, reaching 0.5 at 11.
			Set(girl, "_landHurtCurve", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(8f, 0f), new Keyframe(14f, 1f)));
			Set(girl, "_skins", new[] { skin });
			Set(character, "_animator", animator);
			Set(character, "_rootBodyTransform", root);
			Set(character, "_rigidbodyController", rigidbodyController);
			Set(character, "_colliderController", colliderController);
			Set(character, "_animatorController", mirror);
			Set(character, "_cubyAgent", cubyAgent);
			Set(character, "_config", config);
			Set(character, "_rotationController", rotationController);
			Set(mirror, "_animator", animator);
			Set(mirror, "_config", animationConfig);
			Set(mirror, "_idleAnimConfig", idleConfig);
			Set(colliderController, "_collider", capsule);
			Set(ragdoll, "_minRandomSpeed", 0.5f);
			Set(ragdoll, "_maxRandomSpeed", 1.5f);
			Set(ragdoll, "_minRandomAngularSpeed", 1f);
			Set(ragdoll, "_maxRandomAngularSpeed", 3f);
			Set(ragdoll, "_normalBonesRoot", root);
			Set(ragdoll, "_ragdollBonesRoot", ragdollRoot);
			Set(ragdoll, "_mainCollider", capsule);
			Set(ragdoll, "_renderer", skin);
			Set(ragdoll, "_zeroFriction", config.zeroFriction);
			Set(ragdoll, "_zeroFrictionColliders", ragdollColliders);
			Set(ragdoll, "_bodyRigidbodys", ragdollBodies);
			// Four zero vectors, one per ragdoll bone, matching the built bones' identity
			// rotations.
			Set(ragdoll, "_TPoseBoneRotations", new Vector3[ragdollOf.Length]);
			Set(ragdoll, "_TPoseBonePosition", tPosePositions);
			// The same two arrays go into both the animation-bone fields and the bone fields, so
			// the controller sees one set of bones under both names.
			Set(ragdoll, "_normalAnimationBones", normal);
			Set(ragdoll, "_ragdollAnimationBones", ragdollBones);
			Set(ragdoll, "_normalBones", normal);
			Set(ragdoll, "_ragdollBones", ragdollBones);
			Set(face, "_renderer", skin);
			Set(face, "_normalEyeWeight", 0f);
			Set(face, "_closeEyeWeight", 100f);
			Set(face, "_closeEyeSpeed", 100f);
			Set(face, "_normalBrowWeight", 0f);
			Set(face, "_deadBrowWeight", 60f);
			Set(face, "_deadBrowSpeed", 60f);
			// AnimationRig runs after SetUpAnimator has defined the layers and base states that it
			// adds transitions and behaviours to.
			AnimationRig(go, girl, animator);

			// her sounds: the source the sentries' ears hear (full volume within 4 m), and her
			// footstep and landing events at her foot
			Set(go.AddComponent<GirlSoundSource>(), "_minDistance", 4f);
			Set(go.AddComponent<GirlFmodSoundCmpt>(), "_footTrans", animator.GetBoneTransform(HumanBodyBones.LeftFoot));
			// each collider of hers is a body part that hazards and lasers hurt and the sentries see
			VisibleObject visible = go.AddComponent<VisibleObject>();
			visible.center = capsule.center;
			// the points the sentries see and aim at: her chest and hips, both inside the capsule
			visible.raycastPoints = new[] { animator.GetBoneTransform(HumanBodyBones.Chest), animator.GetBoneTransform(HumanBodyBones.Hips) };
			// The heroine is still inactive here, so includeInactive must be true or nothing would
			// be found. The colliders are her capsule, the attach point's box and the four ragdoll
			// spheres, and each of them gets a BodyNode tied to the same Health and VisibleObject.
			foreach (Collider c in go.GetComponentsInChildren<Collider>(true))
			{
				BodyNode node = c.gameObject.AddComponent<BodyNode>();
				node.health = health;
				node.visibleObject = visible;
			}
			return go;
		}

		// The idle layer's IdleEnd exit, the IK hooks and the hand-on-wall IK, and the skirt cloth
		// with its blend shapes and force.
		static void AnimationRig(GameObject go, Girl girl, Animator a)
		{
			// The transition is added on layer 1 (UpBody), which SetUpAnimator named, and it fires
			// while the IdleEnd bool is set.
			a.AddTransition(null, "UpBody.DoNothing", x => x.GetBool("IdleEnd"), 0.2f, 1);
			a.AddBehaviour("Base Layer.Locomotion.Idle.StandIdle", 0, ScriptableObject.CreateInstance<FootIK>());
			a.DefineState("Base Layer.Actions.CrouchThrowRobot", 0, 1f, 1f, "ThrowRobot");
			CrouchThrowSpineIKController spine = ScriptableObject.CreateInstance<CrouchThrowSpineIKController>();
			// IKInfo is a non-public nested type, so it is created through reflection. Its array
			// comes from Array.CreateInstance with that element type so that it matches the
			// field's array type. The fields are set before the instance is put into the array,
			// which also holds if IKInfo is a value type, since the array would keep a copy.
			Type infoType = typeof(SpineIKController).GetNestedType("IKInfo", BindingFlags.NonPublic);
			object info = Activator.CreateInstance(infoType);
			Set(info, "bone", HumanBodyBones.Spine);
			Set(info, "aimAxis", Vector3.up);
			Set(info, "aimTarget", new Vector3(0f, 1f, 1f));
			Set(info, "aimWeight", 1f);
			Set(info, "poleAxis", Vector3.forward);
			Set(info, "poleTarget", Vector3.forward);
			Array infos = Array.CreateInstance(infoType, 1);
			infos.SetValue(info, 0);
			// The field name "ikInofs" is used as it stands; Set throws if it does not match
			// exactly.
			Set(spine, "ikInofs", infos);
			a.AddBehaviour("Base Layer.Actions.CrouchThrowRobot", 0, spine);
			a.DefineState("Base Layer.Actions.Interact.Press", 0, 1.5f);
			PressCumIKController press = ScriptableObject.CreateInstance<PressCumIKController>();
			// Two normalized times within the Press state, at 30% and 60% of it.
			Set(press, "_normalizedTimeOne", 0.3f);
			Set(press, "_normalizedTimeTwo", 0.6f);
			a.AddBehaviour("Base Layer.Actions.Interact.Press", 0, press);
			HandOnWallIK hand = go.AddComponent<HandOnWallIK>();
			Set(hand, "_curve", AnimationCurve.Linear(0f, 0f, 1f, 1f));
			// the left elbow's hint, out beside and behind her (the right one mirrors it)
			Set(hand, "_hintOffset", new Vector3(-0.4f, 1.1f, -0.2f));
			Set(go.GetComponent<GirlCharacter>(), "_handOnWallIKController", hand);

			GameObject skirt = Child("Skirt", go.transform);
			Cloth cloth = skirt.AddComponent<Cloth>();
			skirt.AddComponent<ClothForce>().gravity = go.GetComponent<Gravity>();
			ClothBlendShape shape = skirt.AddComponent<ClothBlendShape>();
			// The renderer is created on the Skirt object in the same call that hands it to the
			// blend shape.
			Set(shape, "clothRenderer", skirt.AddComponent<SkinnedMeshRenderer>());
			Set(shape, "spine", a.GetBoneTransform(HumanBodyBones.Spine));
			Set(shape, "rightThigh", a.GetBoneTransform(HumanBodyBones.RightUpperLeg));
			Set(shape, "leftThigh", a.GetBoneTransform(HumanBodyBones.LeftUpperLeg));
			// Both thigh curves map 0 to 90 linearly onto 0 to 100, so 45 gives 50.
			Set(shape, "rightAngleZToWeight", AnimationCurve.Linear(0f, 0f, 90f, 100f));
			Set(shape, "leftAngleZToWeight", AnimationCurve.Linear(0f, 0f, 90f, 100f));
			Set(girl, "_clothes", new[] { cloth });
		}

		// The heroine's controller as far as the code names it: layers, parameters (with their
		// defaults), the states it plays or tests, and the state hooks on them. Each layer starts in
		// its first state.
		static void SetUpAnimator(Animator a, GirlIdleAnimConfig idle)
		{
			// Layer indices follow this array. Every layer gets weight 1 except index 2,
			// HoldRobotOnlyArm, which starts at 0.
			string[] layers = { "Base Layer", "UpBody", "HoldRobotOnlyArm", "OnlyArm", "OnlyBody" };
			for (int i = 0; i < layers.Length; i++)
			{
				a.SetLayerName(i, layers[i]);
				a.SetLayerWeight(i, i == 2 ? 0f : 1f);
			}
			// The IK pass is turned on only for layer 0.
			a.SetIKPass(0, true);
			// Each space-separated entry is a float parameter. An entry written "Name:value" sets
			// its default from the part after the colon, so TurnSpeedMulti, JumpMulti and
			// MoveStyle start at 1 and every other float starts at 0.
			foreach (string p in "Forward Right Angle TurnSpeedMulti:1 InDanger FirstPerson Half TakeRobot VerticalSpeed Leg StepDistance ThrowRobotPower IdleCycleOffset JumpMulti:1 RaiseRobotPower NewAngle RobotDistance MoveLeg TurnLeftAngle TurnRightAngle IdleFactor JumpForward MoveStyle:1".Split(' '))
				a.AddParameter(p.Split(':')[0], AnimatorControllerParameterType.Float, p.Contains(':') ? float.Parse(p.Split(':')[1]) : 0f);
			foreach (string p in new[] { "ColliderController", "MoveLegCurve" })
				a.AddParameter(p, AnimatorControllerParameterType.Float, 0f, true);
			// Here only the presence of a colon counts and the text after it is not parsed, so
			// OnGround starts as 1 (true) and every other bool starts as 0.
			foreach (string p in "RobotInFloor HoldRobot OnGround:1 LeftLeg RobotNear Edge IdleEnd Sideways DoJumpAdjust".Split(' '))
				a.AddParameter(p.Split(':')[0], AnimatorControllerParameterType.Bool, p.Contains(':') ? 1f : 0f);
			a.AddParameter("InteractiveObjectType", AnimatorControllerParameterType.Int);
			foreach (string p in "Jump ThrowOver ClimbUp StartTurn EndTurn AngleChange TakeRobotUp PutRobotOn ThrowRobot MovingStop EnterSideways ClimbDown FastTurn JumpOnSpot DoInteract DefaultIdleEnd".Split(' '))
				a.AddParameter(p, AnimatorControllerParameterType.Trigger);

			const string idleS = "Base Layer.Locomotion.Idle.", air = "Base Layer.Airborne.";
			// States whose names end in "Idle" (StandIdle and CrouchIdle) get 2, and the two
			// on-spot turns get 0.8.
			foreach (string s in new[] { "StandIdle", "CrouchIdle", "TurnOnSpotLeft", "TurnOnSpotRight" })
				a.DefineState(idleS + s, 0, s.EndsWith("Idle") ? 2f : 0.8f);
			a.DefineState("Base Layer.Locomotion.Move", 0, 1f);
			a.DefineState("Base Layer.Locomotion.MovingStop.StandMovingFastTurnLeft", 0, 0.7f);
			a.DefineState("Base Layer.Locomotion.MovingStop.StandMovingFastTurnRight", 0, 0.7f);
			foreach (string s in new[] { "JumpForwardLeftLeg", "JumpForwardRightLeg", "JumpForwardLeftLegLand", "JumpForwardRightLegLand", "JumpOnSpot" })
				a.DefineState(air + s, 0, 0.8f);
			a.DefineState("Base Layer.PuRobotOn.StandPutOnPlatform", 0, 1.2f);
			a.DefineState("Base Layer.PuRobotOn.CrouchPutOnPlatform", 0, 1.2f);
			a.DefineState("Base Layer.Actions.ClimbDown.StandClimbDownResetTakeCuby", 0, 1.5f);
			a.DefineState("Base Layer.Actions.ClimbUp", 0, 1.2f);
			a.DefineState("Base Layer.Actions.ThrowOver", 0, 1f);
			a.DefineState("Base Layer.Actions.TakeRobotUp", 0, 1f);
			a.DefineState(idle.idleStateNamePrefix + "DoNothing", 1);
			// StandIdleDefault comes first, followed by the config's idle names, and each gets a
			// Normal and a Mirror state. That makes six UpBody states for the two configured
			// idles.
			foreach (string s in new[] { "StandIdleDefault" }.Concat(idle.idleStates.Select(d => d.name)))
				foreach (string side in new[] { "Normal", "Mirror" })
					a.DefineState(idle.idleStateNamePrefix + s + side, 1, 3f);
			a.DefineState("HoldRobotOnlyArm.DoNothing", 2);
			a.DefineState("OnlyArm.DoNothing", 3);
			a.DefineState("OnlyArm.ThrowRobot", 3, 1f, 1f, "ThrowRobot");
			a.DefineState("OnlyBody.DoNothing", 4);

			a.AddBehaviour(idleS + "StandIdle", 0, ScriptableObject.CreateInstance<IdleCycleController>());
			a.AddBehaviour(idleS + "CrouchIdle", 0, ScriptableObject.CreateInstance<IdleCycleController>());
			a.AddBehaviour("Base Layer.Locomotion.Move", 0, ScriptableObject.CreateInstance<UpdateMoveCycleOffset>());
			// Each forward-jump state gets a JumpForwardSMB and a JumpAdjust. _leftLegJump is true
			// only on the Left state, and both adjusts use a 0.2 duration.
			foreach (string leg in new[] { "Left", "Right" })
			{
				a.AddBehaviour(air + "JumpForward" + leg + "Leg", 0, ScriptableObject.CreateInstance<JumpForwardSMB>());
				JumpAdjust adjust = ScriptableObject.CreateInstance<JumpAdjust>();
				Set(adjust, "_leftLegJump", leg == "Left");
				Set(adjust, "_duringTime", 0.2f);
				a.AddBehaviour(air + "JumpForward" + leg + "Leg", 0, adjust);
			}
			a.AddBehaviour(air + "JumpOnSpot", 0, ScriptableObject.CreateInstance<JumpOnSpotSMB>());
			a.AddBehaviour("Base Layer.Actions.TakeRobotUp", 0, ScriptableObject.CreateInstance<CubyAdjustSMB>());
			// For the climb, _startNormalizedTime and _endNormalizedTime are 0.1 and 0.6, and the
			// rotation times are 0 and 0.3.
			AdjustBehavious climb = ScriptableObject.CreateInstance<AdjustBehavious>();
			Set(climb, "_startNormalizedTime", 0.1f);
			Set(climb, "_endNormalizedTime", 0.6f);
			Set(climb, "_rotationStartNormalizedTime", 0f);
			Set(climb, "_rotationEndNormalizedTime", 0.3f);
			a.AddBehaviour("Base Layer.Actions.ClimbUp", 0, climb);

			Transitions(a);
			a.Play(idleS + "StandIdle", 0);
			a.Play(idle.idleStateNamePrefix + "DoNothing", 1);
			a.Play("HoldRobotOnlyArm.DoNothing", 2);
			a.Play("OnlyArm.DoNothing", 3);
			a.Play("OnlyBody.DoNothing", 4);
		}

		// The controller's transitions into the states the code waits on or hooks: idle standing or
		// crouched, moving, turning, the fast turn, jumps (their clips carry the take-off event), the
		// climb, the interactions, and the throw (the whole body's while crouched, else the arm's). A
		// trigger is used up by the first transition it fires.
		static void Transitions(Animator a)
		{
			const string idle = "Base Layer.Locomotion.Idle.", move = "Base Layer.Locomotion.Move", air = "Base Layer.Airborne.";
			const string fast = "Base Layer.Locomotion.MovingStop.StandMovingFastTurn", climb = "Base Layer.Actions.ClimbUp";
			const string crouchThrow = "Base Layer.Actions.CrouchThrowRobot";
			Func<Animator, bool> T(string trigger, Func<Animator, bool> also = null) => x =>
			{
				if (!x.GetBool(trigger) || (also != null && !also(x)))
					return false;
				x.ResetTrigger(Animator.StringToHash(trigger));
				return true;
			};
			// The leg tests split on a single bool, so for a given LeftLeg value exactly one of
			// left and right holds.
			Func<Animator, bool> left = x => x.GetBool("LeftLeg"), right = x => !x.GetBool("LeftLeg"), moving = x => x.GetFloat("Forward") > 0.1f;
			// MoveStyle runs from 0 crouched to 1 standing
			Func<Animator, bool> crouched = x => x.GetFloat("MoveStyle") < 0.5f;
			foreach (string pose in new[] { "CrouchIdle", "StandIdle" })
			{
				a.AddTransition(idle + pose, move, moving, 0.1f);
				// Idle moves at Forward above 0.1 and returns below 0.05. A Forward of 0.07
				// triggers neither, so the state does not flip back and forth around one
				// threshold. The pose check sends the return to the idle that matches MoveStyle.
				a.AddTransition(move, idle + pose, x => x.GetFloat("Forward") < 0.05f && crouched(x) == (pose == "CrouchIdle"), 0.1f);
			}
			// With MoveStyle at 0.4 the heroine counts as crouched, so StandIdle goes to
			// CrouchIdle. At 0.5 or above she goes back.
			a.AddTransition(idle + "StandIdle", idle + "CrouchIdle", crouched, 0.2f);
			a.AddTransition(idle + "CrouchIdle", idle + "StandIdle", x => !crouched(x), 0.2f);
			a.AddTransition(null, idle + "TurnOnSpotLeft", T("StartTurn", x => x.GetFloat("Angle") < 0f), 0.05f);
			a.AddTransition(null, idle + "TurnOnSpotRight", T("StartTurn"), 0.05f);
			foreach (string side in new[] { "Left", "Right" })
			{
				a.AddTransition(idle + "TurnOnSpot" + side, move, T("EndTurn", moving), 0.1f);
				a.AddTransition(idle + "TurnOnSpot" + side, idle + "StandIdle", T("EndTurn"), 0.1f);
				// The fast turn follows LeftLeg: with LeftLeg true, FastTurn leads to
				// StandMovingFastTurnLeft.
				a.AddTransition(move, fast + side, T("FastTurn", side == "Left" ? left : right), 0.05f);
				a.AddTransition(fast + side, move, null, 0.1f);
				AnimationClip clip = new AnimationClip { name = "JumpForward" + side, length = 0.8f };
				// The JumpForwardStart event fires at 0.24 s of the 0.8 s clip, 30% into the jump.
				clip.events = new[] { new AnimationEvent { functionName = "JumpForwardStart", time = 0.24f } };
				a.AddClip(air + "JumpForward" + side + "Leg", clip);
				a.AddTransition(null, air + "JumpForward" + side + "Leg", T("Jump", side == "Left" ? left : right), 0.05f);
				a.AddTransition(air + "JumpForward" + side + "Leg", air + "JumpForward" + side + "LegLand", null, 0.05f);
				a.AddTransition(air + "JumpForward" + side + "LegLand", idle + "StandIdle", null, 0.1f);
			}
			a.AddTransition(null, air + "JumpOnSpot", T("JumpOnSpot"), 0.05f);
			a.AddTransition(air + "JumpOnSpot", idle + "StandIdle", null, 0.1f);
			foreach (string clip in new[] { climb, "Base Layer.Actions.ThrowOver" })
			{
				// The trigger name is the state name after its last dot, so "ClimbUp" and
				// "ThrowOver" fire their own states.
				a.AddTransition(null, clip, T(clip.Substring(clip.LastIndexOf('.') + 1)), 0.05f);
				a.AddTransition(clip, idle + "StandIdle", null, 0.1f);
			}
			foreach (var (state, type) in new[] { ("Base Layer.Actions.TakeRobotUp", InteractAnimationType.TakeUp), ("Base Layer.Actions.Interact.Press", InteractAnimationType.Press) })
			{
				// DoInteract picks its state by InteractiveObjectType: TakeUp leads to TakeRobotUp
				// and Press leads to Interact.Press.
				a.AddTransition(null, state, T("DoInteract", x => x.GetInteger("InteractiveObjectType") == (int)type), 0.05f);
				a.AddTransition(state, idle + "StandIdle", null, 0.1f);
			}
			a.AddTransition(null, crouchThrow, T("ThrowRobot", crouched), 0.05f);
			a.AddTransition(crouchThrow, idle + "CrouchIdle", null, 0.1f);
			a.AddTransition(null, "OnlyArm.ThrowRobot", T("ThrowRobot"), 0.05f);
			a.AddTransition("OnlyArm.ThrowRobot", "OnlyArm.DoNothing", null, 0.1f);
		}

		// ------------------------------------------------------------------ camera

		static GameObject BuildCamera()
		{
			// The camera carries the MainCamera tag, post-processing with a new default profile,
			// screen effects and the controller.
			GameObject go = Root("Main Camera");
			go.tag = "MainCamera";
			go.AddComponent<Camera>();
			go.AddComponent<PostProcessingBehaviour>().profile = ScriptableObject.CreateInstance<PostProcessingProfile>();
			_r.screenEffects = go.AddComponent<ScreenEffects>();
			Set(_r.screenEffects, "_focusDistanceCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f));
			Set(_r.screenEffects, "_injuredEffectCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f));
			Tweener startPlaying = go.AddComponent<Tweener>();
			// The start tweener is handed to the controller while disabled, so it does not run on
			// activation.
			startPlaying.enabled = false;
			CameraController c = _r.cameraController = go.AddComponent<CameraController>();
			Set(c, "_startPlayingTweener", startPlaying);
			// The explicit LayerMask casts matter because reflection's SetValue does not apply
			// LayerMask's implicit conversion from int.
			Set(c, "_barrierMask", (LayerMask)(Layers.Masks.Default | Layers.Masks.RobotBody));
			Set(c, "_ignoredBarrierMask", (LayerMask)Layers.Masks.Glass);
			Set(c, "_coneRadius", new Vector2(0.2f, 0.2f));
			// the death camera's cone (8 segments by default) checks more rays than the follow cone
			Set(c, "_coneSegments", 4);
			// set down behind and above the heroine on a restart
			Set(c, "_girlReloadCameraPosOffset", new Vector3(0f, 3f, -3f));
			Set(c, "_errorDistance", 0.1f);
			Set(c, "_rotationAccelerated", 720f);
			Set(c, "_rotationDecelerated", 720f);
			Set(c, "_maxDeltaTime", 2f);
			Set(c, "_maxOffsetRadius", 0.2f);
			// Both stiffness values are set to 60 and both damping values to 12.
			foreach (string f in new[] { "_stiffnessFirst", "_stiffnessSecond" })
				Set(c, f, 60f);
			foreach (string f in new[] { "_dampingFirst", "_dampingSecond" })
				Set(c, f, 12f);
			((CameraConfig)Get(c, "_normalCameraConfig")).expectedDistance = 3.5f;
			((CameraConfig)Get(c, "_transportCameraConfig")).expectedDistance = 5f;
			((CameraConfig)Get(c, "_throwCameraConfig")).expectedDistance = 1.5f;
			((CameraConfig)Get(c, "_sidewayCameraConfig")).expectedDistance = 3f;
			// The four CameraConfig objects are read from the controller and changed in place. The
			// member assignments compile only because CameraConfig is a reference type, so the
			// controller's own configs receive the distances.
			return go;
		}

		// ------------------------------------------------------------------ menus

		static GameObject BuildUI()
		{
			// The UI root is made with a RectTransform and goes on the UI layer. Every UI child
			// below is also built with a RectTransform.
			GameObject go = Root("UI", true);
			go.layer = Layers.UI;
			// the event system (UIManager.interactable) runs only while a menu takes input
			EventSystem eventSystem = _r.eventSystem = go.AddComponent<EventSystem>();
			eventSystem.enabled = false;
			InputModule module = go.AddComponent<InputModule>();
			CanvasScaler scaler = go.AddComponent<CanvasScaler>();
			scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
			// A matchWidthOrHeight of 1 makes the scaler follow the screen's height alone.
			scaler.matchWidthOrHeight = 1f;
			Tweener fade = go.AddComponent<Tweener>();
			// The fade ignores the time scale, so it still runs while game time is slowed or
			// stopped. It lasts 0.25 and starts disabled.
			fade.ignoreTimeScale = true;
			fade.duration = 0.25f;
			fade.enabled = false;
			UIManager ui = _r.ui = go.AddComponent<UIManager>();
			Transform t = go.transform;

			// OK and Back hints, each a button whose caption changes with the screen
			GameObject okBack = Child("OkBack", t, default, true);
			LiveCommonText okText = Caption("Ok", okBack.transform, LiveCommonText.CommonTextType.OK, ui.OnOkClick, out LiveLineController okLine);
			Caption("Back", okBack.transform, LiveCommonText.CommonTextType.Back, ui.OnBackClick, out LiveLineController backLine);
			GraphicColorChanger okColor = okText.gameObject.AddComponent<GraphicColorChanger>();
			okColor.selectable = okText.GetComponent<Button>();

			MainMenuState main = _r.mainMenu = Page<MainMenuState>("MainMenu", t, UIManager.OkBackType.OkAndBack, false, out Transform mainContent);
			string[] items = { "Resume", "Restart", "Load", "Options", "Contact", "Quit" };
			// actions runs parallel to items, so the button at index i calls actions[i].
			// Reordering one array without the other would bind the wrong handler.
			UnityAction[] actions = { main.Resume, main.RestartLevel, main.Load, main.Options, main.ContactUs, main.Quit };
			_r.mainMenuButtons = new Button[items.Length];
			for (int i = 0; i < items.Length; i++)
			{
				// Each button's localization key is "MainMenu." plus its item, for example
				// "MainMenu.Quit".
				Button b = _r.mainMenuButtons[i] = TextButton(items[i], mainContent, "MainMenu." + items[i], actions[i]);
				b.gameObject.AddComponent<FocusTarget>().target = b.transform as RectTransform;
			}
			Chain(_r.mainMenuButtons);
			// The field name "butons" is used as it stands.
			Set(main, "butons", _r.mainMenuButtons);
			Set(main, "_defaultFocus", _r.mainMenuButtons[0]);

			// Options is the only page built with useControl true and with the ApplyAndBack hints.
			OptionsState options = _r.options = Page<OptionsState>("Options", t, UIManager.OkBackType.ApplyAndBack, true, out Transform optionsContent);
			Label("Title", optionsContent, "Options.Title");
			_r.optionRows = new OptionsLineBase[]
			{
				Row<LanguageOptions>("Language", optionsContent, options), Row<InvertXAxisOptions>("InvertXAxis", optionsContent, options),
				Row<InvertYAxisOptions>("InvertYAxis", optionsContent, options), Row<MouseSensitivityOptions>("MouseSensitivity", optionsContent, options),
				Row<ControllerSensitivityOptions>("ControllerSensitivity", optionsContent, options), Row<ControllerVibrationOptions>("ControllerVibration", optionsContent, options),
			};
			// Rows 3 and 4 are the mouse and controller sensitivity rows. A start of 0.5, a step
			// of 0.25 and a count of 7 span 0.5 to 2.0 over six steps.
			foreach (OptionsLineBase row in new[] { _r.optionRows[3], _r.optionRows[4] })
			{
				Set(row, "_start", 0.5f);
				Set(row, "_step", 0.25f);
				Set(row, "_count", 7);
			}
			// Navigation moves between the rows' focus Buttons added in Row, not between their
			// left and right buttons.
			Chain(Array.ConvertAll(_r.optionRows, row => (Selectable)row.GetComponent<Button>()));
			Set(options, "_opionsArray", _r.optionRows);
			Set(options, "_defaultFocus", _r.optionRows[0].GetComponent<Button>());

			LoadState load = _r.load = Page<LoadState>("Load", t, UIManager.OkBackType.OkAndBack, false, out Transform loadContent);
			Label("Title", loadContent, "Load.Title");
			Label("Hint", loadContent, "Load.Hint");
			// The progress bar gets a Button so it can hold focus, and it becomes the Load page's
			// default focus.
			GameObject bar = Child("Progress", loadContent, default, true);
			bar.AddComponent<Button>();
			Set(load, "_eventTrigger", bar.AddComponent<EventTrigger>());
			Set(load, "_maxProgressImg", Child("Reached", bar.transform, default, true).AddComponent<Image>());
			Set(load, "_curProgressImg", Child("Chosen", bar.transform, default, true).AddComponent<Image>());
			Set(load, "_levelImg", Child("Level", loadContent, default, true).AddComponent<Image>());
			// Three level sprites, at indices 0 to 2, each cut from its own new 16 by 9 texture.
			Set(load, "_levelsSprites", Array.ConvertAll(new[] { 0, 1, 2 }, i => Sprite.Create(new Texture2D(16, 9), new Rect(0f, 0f, 16f, 9f), new Vector2(0.5f, 0.5f))));
			Set(load, "_defaultFocus", bar.GetComponent<Button>());

			ContactUsState contact = _r.contact = Page<ContactUsState>("Contact", t, UIManager.OkBackType.OkAndBack, false, out Transform contactContent);
			Label("Title", contactContent, "Contact.Title");
			Button[] links = { TextButton("Email", contactContent, "Contact.Email", contact.SendEmail), TextButton("Forum", contactContent, "Contact.Forum", contact.OpenForum), TextButton("Tieba", contactContent, "Contact.Tieba", contact.OpenTieba) };
			Chain(links);
			Set(contact, "_defaultFocus", links[0]);
			// The main menu learns its three sub-pages only after all of them have been built.
			Set(main, "_loadState", load);
			Set(main, "_optionsState", options);
			Set(main, "_contactUsState", contact);

			// the hint layer: a prompt over the interactive target, a landing marker, area hints
			GameObject guides = Child("Guides", t, default, true);
			GuidesState g = _r.guides = guides.AddComponent<GuidesState>();
			Tweener layer = guides.AddComponent<Tweener>();
			layer.ignoreTimeScale = true;
			layer.enabled = false;
			Set(g, "_tweener", layer);
			Set(g, "_tipHeight", 40f);
			// The interact prompt and the throw marker start active, while the seven trigger hints
			// start inactive through Hint's second argument.
			Set(g, "_interactiveTweener", Hint(Label("Interact", guides.transform, "Guides.Interact").gameObject, true));
			Set(g, "_throwTarget", Hint(Child("ThrowTarget", guides.transform), true));
			string[] hints = { "Move", "Jump", "Climb", "Crouch", "PickUp", "PrepareThrow", "Throw" };
			Set(g, "_triggerGuideTweeners", Array.ConvertAll(hints, h => Hint(Label(h, guides.transform, "Guides." + h).gameObject, false)));
			guides.AddComponent<LiveUIController>();

			Image focusFlag = Child("FocusFlag", t, default, true).AddComponent<Image>();
			Set(ui, "_inputModule", module);
			Set(ui, "_okBackUI", okBack);
			Set(ui, "_focusFlag", focusFlag);
			Set(ui, "_okText", okText);
			// The Back caption is found again under its line. includeInactive is true because the
			// UI root is still inactive.
			Set(ui, "_backText", backLine.GetComponentInChildren<LiveCommonText>(true));
			Set(ui, "_okLine", okLine);
			Set(ui, "_backLine", backLine);
			Set(ui, "_okBackDistance", 40f);
			Set(ui, "_mainMenuState", main);
			// as the editor's Reset does: each controller lists the live texts under it
			foreach (LiveUIController c in go.GetComponentsInChildren<LiveUIController>(true))
				EngineHost.SendReset(c);
			return go;
		}

		// A screen of the menu stack; its texts sit under a Content object that refreshes them.
		static T Page<T>(string name, Transform parent, UIManager.OkBackType okBack, bool useControl, out Transform content) where T : UIState
		{
			// Each page is a RectTransform child of the UI root. Its state component takes its
			// OK/Back kind and control flag from the arguments.
			GameObject go = Child(name, parent, default, true);
			T state = go.AddComponent<T>();
			Set(state, "_okBackType", okBack);
			// The field name "_needUseControll" is used as it stands.
			Set(state, "_needUseControll", useControl);
			content = Child("Content", go.transform, default, true).transform;
			content.gameObject.AddComponent<LiveUIController>();
			return state;
		}

		static LiveText Label(string name, Transform parent, string textName)
		{
			GameObject go = Child(name, parent, default, true);
			Text text = go.AddComponent<Text>();
			// Overflow lets the text run past its rect instead of wrapping.
			text.horizontalOverflow = HorizontalWrapMode.Overflow;
			LiveText live = go.AddComponent<LiveText>();
			Set(live, "_text", text);
			Set(live, "_textName", textName);
			return live;
		}

		static Button TextButton(string name, Transform parent, string textName, UnityAction onClick)
		{
			LiveText label = Label(name, parent, textName);
			Button b = label.gameObject.AddComponent<Button>();
			b.targetGraphic = label.target;
			// The click handler is added after the Button is created on the label's own object, so
			// the label and the button share that object.
			b.onClick.AddListener(onClick);
			return b;
		}

		// A caption button in its own line (as LiveLineController lays out).
		static LiveCommonText Caption(string name, Transform parent, LiveCommonText.CommonTextType type, UnityAction onClick, out LiveLineController line)
		{
			line = Child(name + "Line", parent, default, true).AddComponent<LiveLineController>();
			GameObject go = Child(name, line.transform, default, true);
			Text text = go.AddComponent<Text>();
			LiveCommonText caption = go.AddComponent<LiveCommonText>();
			Set(caption, "_text", text);
			Set(caption, "_curTextType", type);
			go.AddComponent<Button>().onClick.AddListener(onClick);
			return caption;
		}

		// An options row: the row itself takes the focus; its left and right buttons step the value.
		static T Row<T>(string name, Transform parent, OptionsState options) where T : OptionsLineBase
		{
			LiveText label = Label(name, parent, "Options." + name);
			GameObject go = label.gameObject;
			Button focus = go.AddComponent<Button>();
			focus.targetGraphic = label.target;
			T row = go.AddComponent<T>();
			// The left button, value label and right button are children of the row, made with a
			// null text name. Their clicks call the row's own step methods.
			Button left = TextButton("Left", go.transform, null, row.LeftBtnClick);
			LiveText value = Label("Value", go.transform, null);
			Button right = TextButton("Right", go.transform, null, row.RightBtnClick);
			EventTrigger trigger = go.AddComponent<EventTrigger>();
			// The row reacts to selection, deselection and the pointer entering it, and a Submit
			// on any row applies the whole options page.
			trigger.AddListener(EventTriggerType.Select, d => row.OnSelected());
			trigger.AddListener(EventTriggerType.Deselect, d => row.OnDeselected());
			trigger.AddListener(EventTriggerType.PointerEnter, d => row.SetAsFocus());
			trigger.AddListener(EventTriggerType.Submit, d => options.Apply());
			Set(row, "_leftBtn", left);
			Set(row, "_rightBtn", right);
			Set(row, "_optionsText", value);
			return row;
		}

		static Tweener Hint(GameObject go, bool active)
		{
			// Every hint tweener plays once over 0.3, ignores the time scale and starts disabled.
			Tweener t = go.AddComponent<Tweener>();
			t.ignoreTimeScale = true;
			t.duration = 0.3f;
			t.playMode = TweenPlayMode.Once;
			t.enabled = false;
			// active sets only whether the hint object starts shown. The tweener is disabled
			// either way.
			go.SetActive(active);
			return t;
		}

		// Explicit up/down navigation through the items, top to bottom.
		static void Chain(Selectable[] items)
		{
			// The first item has no up target and the last no down target, so in Explicit mode
			// focus stops at both ends. With three items, index 1 points up to 0 and down to 2.
			for (int i = 0; i < items.Length; i++)
				items[i].navigation = new Navigation
				{
					mode = Navigation.Mode.Explicit,
					selectOnUp = i > 0 ? items[i - 1] : null,
					selectOnDown = i < items.Length - 1 ? items[i + 1] : null,
				};
		}

		// ------------------------------------------------------------------ pools and their prefabs

		/// <summary>The pools with their effect prefabs, inactive until the caller activates them.</summary>
		public static Pools BuildPools()
		{
			// The Pools root and the Prefabs root both come from Root, so both start inactive.
			// Only Pools is activated by Build.
			GameObject go = Root("Pools");
			Pools pools = go.AddComponent<Pools>();
			GameObject prefabs = Root("Prefabs");
			GameObject cubyExplosion = ExplosionPrefab("CubyExplosion", prefabs.transform);
			// names and prefab run in parallel. Each pool child is named after its field without
			// the leading underscore, for example "cubyExplosion", and is stored in that field of
			// Pools.
			string[] names = { "_cubyDestroy", "_cubyExplosion", "_sentryExplosion", "_ditchTouch", "_throwCubyProxy" };
			GameObject[] prefab =
			{
				DestroyPrefab(prefabs.transform), cubyExplosion, ExplosionPrefab("SentryExplosion", prefabs.transform),
				SparkPrefab(prefabs.transform), ProxyPrefab(prefabs.transform),
			};
			for (int i = 0; i < names.Length; i++)
			{
				GameObjectPool pool = Child(names[i].Substring(1), go.transform).AddComponent<GameObjectPool>();
				pool.prefab = prefab[i];
				Set(pools, names[i], pool);
			}
			return pools;
		}

		static Material EmissiveMaterial()
		{
			Material m = new Material((Shader)null);
			// Every prefab that calls this gets its own material with an orange emission color.
			m.SetColor(ShaderPropertyID.emissionColor, new Color(1f, 0.6f, 0.2f));
			return m;
		}

		// Fragments that fly apart, a flash of light and sparks falling under gravity. The effects
		// apply gravity themselves, so their bodies' own gravity is off.
		static GameObject ExplosionPrefab(string name, Transform parent)
		{
			GameObject go = Child(name, parent);
			ExplosionEffect e = go.AddComponent<ExplosionEffect>();
			Material material = EmissiveMaterial();
			var bodies = new Rigidbody[4];
			var renderers = new Renderer[4];
			var positions = new Vector3[4];
			for (int i = 0; i < 4; i++)
			{
				// i % 2 − 0.5 gives −0.5, 0.5, −0.5, 0.5, and the integer i / 2 − 0.5 gives −0.5,
				// −0.5, 0.5, 0.5. After scaling by 0.2, the four fragments sit at (±0.1, 0, ±0.1),
				// the corners of a square.
				positions[i] = new Vector3(i % 2 - 0.5f, 0f, i / 2 - 0.5f) * 0.2f;
				GameObject piece = Child("Fragment" + i, go.transform, positions[i]);
				piece.layer = Layers.Wreckage;
				bodies[i] = piece.AddComponent<Rigidbody>();
				bodies[i].useGravity = false;
				piece.AddComponent<BoxCollider>().size = Vector3.one * 0.2f;
				MeshRenderer r = piece.AddComponent<MeshRenderer>();
				r.sharedMaterials = new[] { material };
				renderers[i] = r;
			}
			Set(e, "_radius", 0.3f);
			Set(e, "_minSpeed", 2f);
			Set(e, "_maxSpeed", 5f);
			Set(e, "_maxAngularSpeed", 10f);
			Set(e, "_rigidbodies", bodies);
			Set(e, "_localPositions", positions);
			// Four identity rotations, one per fragment, parallel to _rigidbodies and
			// _localPositions.
			Set(e, "_localRotations", new[] { Quaternion.identity, Quaternion.identity, Quaternion.identity, Quaternion.identity });
			Set(e, "_light", Child("Light", go.transform).AddComponent<Light>());
			Set(e, "_lightDuration", 0.5f);
			Set(e, "_lightFrom", 4f);
			Set(e, "_particlesGravityScale", 0.5f);
			Set(e, "_particlesWithGravity", new[] { Child("Sparks", go.transform).AddComponent<ParticleSystem>() });
			Set(e, "_rendererDuration", 2f);
			Set(e, "_renderers", renderers);
			Set(e, "_materials", new[] { material });
			FmodAudioSource sound = go.AddComponent<FmodAudioSource>();
			// The explosion's sound source is an FMOD event on the prefab root, handed to the
			// effect as _sound.
			Set(sound, "_eventPath", "event:/Effects/Explosion");
			Set(e, "_sound", sound);
			return go;
		}

		// A dispenser's cube breaking up: it keeps flying, glows out and explodes when killed.
		static GameObject DestroyPrefab(Transform parent)
		{
			GameObject go = Child("CubyDestroy", parent);
			// The cube sits on the Wreckage layer, the same layer as the explosion fragments.
			go.layer = Layers.Wreckage;
			go.AddComponent<Rigidbody>().useGravity = false;
			go.AddComponent<BoxCollider>().size = Vector3.one * 0.5f;
			go.AddComponent<MeshRenderer>().sharedMaterials = new[] { EmissiveMaterial() };
			go.AddComponent<FilmLensFlare>();
			go.AddComponent<Light>();
			go.AddComponent<ParticleSystem>();
			go.AddComponent<Health>();
			DestroyEffect e = go.AddComponent<DestroyEffect>();
			// The renderer lasts 1.5 and the light 1. The light runs to 2 and the lens flare to 1.
			Set(e, "_rendererDuration", 1.5f);
			Set(e, "_lightDuration", 1f);
			Set(e, "_lightTo", 2f);
			Set(e, "_lensFlareTo", 1f);
			Set(e, "_particleGravityScale", 0.5f);
			return go;
		}

		static GameObject SparkPrefab(Transform parent)
		{
			GameObject go = Child("DitchTouch", parent);
			SparkEffect e = go.AddComponent<SparkEffect>();
			Set(e, "_particle", go.AddComponent<ParticleSystem>());
			// The sparks spread up to 30 around their direction and live between 0.3 and 0.8.
			Set(e, "_maxDirectionOffset", 30f);
			Set(e, "_gravityScale", 0.5f);
			Set(e, "_minLifeTime", 0.3f);
			Set(e, "_maxLifeTime", 0.8f);
			return go;
		}

		static GameObject ProxyPrefab(Transform parent)
		{
			// moved along the throw's arc by script, and hitting what it meets as the cube would
			GameObject go = Child("ThrowCubyProxy", parent);
			// Its own gravity is off, and the rigidbody it is moved through is given to
			// CubyThrowedMovePorxy.
			Rigidbody body = go.AddComponent<Rigidbody>();
			body.useGravity = false;
			go.AddComponent<BoxCollider>().size = Vector3.one * 0.3f;
			Set(go.AddComponent<CubyThrowedMovePorxy>(), "_rigidbody", body);
			return go;
		}

		// ------------------------------------------------------------------ building helpers

		static GameObject Root(string name, bool rect = false)
		{
			// The object is deactivated before anything is added to it, so no component on it or
			// under it wakes until the caller activates it.
			GameObject go = rect ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
			go.SetActive(false);
			return go;
		}

		static GameObject Child(string name, Transform parent, Vector3 localPosition = default, bool rect = false)
		{
			// Children stay active themselves but are inactive in the hierarchy while their root
			// is. SetParent with false keeps the local values, so localPosition is exactly the
			// given offset.
			GameObject go = rect ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
			go.transform.SetParent(parent, false);
			go.transform.localPosition = localPosition;
			return go;
		}

		/// <summary>Sets a serialized field (private ones too) as a scene file would; a wrong name throws.</summary>
		public static void Set(object target, string field, object value)
		{
			// The lookup uses the target's runtime type, so a field declared on one of its base
			// classes is also found through Field.
			Field(target.GetType(), field, BindingFlags.Instance).SetValue(target, value);
		}

		public static object Get(object target, string field)
		{
			return Field(target.GetType(), field, BindingFlags.Instance).GetValue(target);
		}

		static void SetStatic(Type type, string field, object value)
		{
			// A null target makes SetValue write the static field.
			Field(type, field, BindingFlags.Static).SetValue(null, value);
		}

		static FieldInfo Field(Type type, string name, BindingFlags kind)
		{
			// GetField does not return a base class's private fields, so each type up the chain is
			// searched with DeclaredOnly. The first match, nearest to the given type, wins.
			for (Type t = type; t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, kind | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
				if (f != null)
					return f;
			}
			// When no type in the chain declares the name, the exception names the type the search
			// started from.
			throw new MissingFieldException(type.Name, name);
		}
	}
}
