// The world's objects as a level scene holds them: each builder makes its object inactive, adds the
// components, sets the serialized references the scene would, then activates it (Awake, OnEnable).
using System;
using System.Collections.Generic;
using System.Reflection;
using CydaLin;
using CydaLin.Audition;
using CydaLin.Tween;
using CydaLin.Vision;
using UnityEngine;
using Z;

namespace Game.Tests
{
	/// <summary>
	/// Builders that put world objects together the way a level scene would. Objects made by Go
	/// start inactive. Objects made by Child start active, but under an inactive parent they stay
	/// inactive in the hierarchy until that parent is switched on. So every builder except Cube
	/// activates its root only after all fields are set.
	/// </summary>
	static class WorldScene
	{
		/// <summary>
		/// The one settings instance. Begin fills its material slots, and tests compare renderer
		/// slots against these same objects.
		/// </summary>
		public static CommonSettings S => CommonSettings.instance;

		public static Vector3 V(float x, float y, float z) => new Vector3(x, y, z);

		// Every Material slot of the settings asset gets its own named material.
		public static void Begin()
		{
			// Walks each public field of the settings as a group. Inside each group, every public
			// Material field gets a new shaderless material, so that no two slots share an object.
			// For example, the door group's disabledMaterial field would be named
			// "door.disabledMaterial".
			foreach (FieldInfo g in typeof(CommonSettings).GetFields())
			{
				// For a struct group, GetValue returns a boxed copy, so the writes below change
				// only that box.
				object group = g.GetValue(S);
				foreach (FieldInfo f in g.FieldType.GetFields())
					if (f.FieldType == typeof(Material))
						f.SetValue(group, new Material((Shader)null) { name = g.Name + "." + f.Name });
				// Stores the changed box back. Without this, struct groups would keep their old
				// materials; for class groups it is harmless.
				g.SetValue(S, group);
			}
		}

		/// <summary>
		/// Takes name and value pairs, so the array must have an even length. Each name must exist
		/// as an instance field, public or not, somewhere on the object's runtime type or its base
		/// types.
		/// </summary>
		public static T Set<T>(T o, params object[] fieldsAndValues)
		{
			for (int i = 0; i < fieldsAndValues.Length; i += 2)
			{
				FieldInfo f = null;
				// Climbs from the runtime type toward base types until one of them declares the
				// field, which lets fields declared on a base class be set.
				for (Type t = o.GetType(); f == null; t = t.BaseType)
					f = t.GetField((string)fieldsAndValues[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				object v = fieldsAndValues[i + 1];
				// An enum field gets its value through Enum.ToObject. That way Block can pass its
				// int "_type" (1 for ping-pong, 0 otherwise) and it lands as the field's enum
				// value.
				f.SetValue(o, f.FieldType.IsEnum ? Enum.ToObject(f.FieldType, v) : v);
			}
			return o;
		}

		/// <summary>
		/// Inactive from the start, so Awake and OnEnable run only after the caller has filled the
		/// serialized fields. Position is set after parenting, so it is a world position whatever
		/// the parent is.
		/// </summary>
		public static GameObject Go(string name, Vector3 position, Transform parent = null)
		{
			GameObject go = new GameObject(name);
			go.SetActive(false);
			go.transform.SetParent(parent, false);
			go.transform.position = position;
			return go;
		}

		/// <summary>
		/// Position here is local to the parent. For example, Inductor puts its trigger half a unit
		/// above the inductor.
		/// </summary>
		public static GameObject Child(GameObject parent, string name, Vector3 localPosition = default(Vector3))
		{
			GameObject go = new GameObject(name);
			go.transform.SetParent(parent.transform, false);
			go.transform.localPosition = localPosition;
			return go;
		}

		/// <summary>
		/// Each slot gets its own material, named after the object and the slot index. For example,
		/// Line's single slot is "line0", which J35 checks to see that the line was not switched.
		/// </summary>
		public static MeshRenderer Renderer(GameObject go, int slots)
		{
			MeshRenderer r = go.AddComponent<MeshRenderer>();
			Material[] ms = new Material[slots];
			for (int i = 0; i < slots; i++)
				ms[i] = new Material((Shader)null) { name = go.name + i };
			r.sharedMaterials = ms;
			return r;
		}

		/// <summary>
		/// A trigger box of the given size, with the component T added next to it on the same
		/// object.
		/// </summary>
		public static T Trigger<T>(GameObject go, Vector3 size) where T : Component
		{
			BoxCollider box = go.AddComponent<BoxCollider>();
			box.isTrigger = true;
			box.size = size;
			return go.AddComponent<T>();
		}

		/// <summary>
		/// The tweener lives on a child of its own, and it starts disabled with its mode and
		/// duration already set.
		/// </summary>
		public static Tweener Tween(GameObject parent, string name, TweenPlayMode mode, float duration)
		{
			Tweener t = Child(parent, name).AddComponent<Tweener>();
			t.enabled = false;
			t.playMode = mode;
			t.duration = duration;
			return t;
		}

		// A body of the given size: kinematic ones stay where they are put, dynamic ones fall by Gravity.
		public static Rigidbody Body(string name, Vector3 position, float size, bool kinematic = true)
		{
			// The collider is a cube with edge size, so a 0.5 body reaches 0.25 on each side of
			// its centre.
			GameObject go = Go(name, position);
			Rigidbody rb = go.AddComponent<Rigidbody>();
			rb.isKinematic = kinematic;
			go.AddComponent<BoxCollider>().size = Vector3.one * size;
			if (!kinematic)
				go.AddComponent<Gravity>();
			go.SetActive(true);
			return rb;
		}

		// A body part: a kinematic body with Health and its BodyNode.
		public static Health Node(Vector3 position, int layer = 0)
		{
			// Layer lets tests choose which layer masks see the node. For example, J42 uses 8 and
			// the missed-laser test uses 5.
			GameObject go = Body("node", position, 0.5f).gameObject;
			go.layer = layer;
			Health h = go.AddComponent<Health>();
			go.AddComponent<BodyNode>().health = h;
			return h;
		}

		/// <summary>
		/// The list fills in the order sounds are heard, as the Ear raises onHearASound. Tests read
		/// heard[0].
		/// </summary>
		public static List<AuditionEvent> Ear(Vector3 position)
		{
			List<AuditionEvent> heard = new List<AuditionEvent>();
			GameObject go = Go("ear", position);
			go.AddComponent<Ear>().onHearASound += heard.Add;
			go.SetActive(true);
			return heard;
		}

		// The boot scene's heroine, playing on level 1's floor (its top at y = 0, z from -5 to 35);
		// its save and options files go to dataPath.
		public static Girl Heroine(string dataPath, Vector3 position)
		{
			// Set before Build, so the booted game's files go into the test's folder.
			EngineHost.persistentDataPath = dataPath;
			Play.BootScene.Refs r = Play.BootScene.Build();
			// Waits up to 600 frames for the playing state. The result is not checked here.
			TestHost.Until(() => r.game.currentState == r.game.playingState);
			r.girl.Transport(position, Quaternion.identity);
			return r.girl;
		}

		// The pools as the boot scene holds them.
		public static void Pools()
		{
			// Activating the pool root wakes the pools that sparks, effects and throw proxies are
			// drawn from.
			Play.BootScene.BuildPools().gameObject.SetActive(true);
		}

		// A cube as a level holds it; left inactive (a dispenser's cube waits so), the caller wakes it.
		public static Cuby Cube(Vector3 position, Cum cum = null, Transform parent = null)
		{
			// A dynamic body under Gravity, with Health joined to it through its BodyNode. Passing
			// null for cum gives a cube that belongs to no dispenser.
			GameObject go = Go("cuby", position, parent);
			go.AddComponent<Rigidbody>();
			go.AddComponent<BoxCollider>().size = Vector3.one * 0.5f;
			go.AddComponent<Gravity>();
			go.AddComponent<BodyNode>().health = go.AddComponent<Health>();
			go.AddComponent<InteractiveCuby>();
			return Set(go.AddComponent<Cuby>(), "_cum", cum);
		}

		public static Inductor Inductor(Vector3 position, InductorType type, params InductableSceneObject[] targets)
		{
			// Three material slots; tests read slot 2 for the active or normal look. The plate
			// trigger is 1 × 0.5 × 1 and sits 0.5 above the root, where Press sets the weight.
			GameObject go = Go("inductor", position);
			Renderer(go, 3);
			InductorTrigger trigger = Trigger<InductorTrigger>(Child(go, "trigger", Vector3.up * 0.5f), V(1, 0.5f, 1));
			Inductor i = Set(go.AddComponent<Inductor>(), "_type", type, "_trigger", trigger, "_targets", targets);
			go.SetActive(true);
			return i;
		}

		// Puts a weight on the inductor's plate, or takes it off, and waits past the check time.
		public static void Press(Inductor inductor, Rigidbody weight, bool on)
		{
			// "Off" parks the weight at y = -100, clear of every trigger the tests build. The 0.7
			// s step is longer than the 0.3 s in which J35 sees the plate already lit.
			weight.transform.position = on ? inductor.transform.position + Vector3.up * 0.5f : Vector3.down * 100f;
			EngineHost.StepSeconds(0.7f);
		}

		public static InductorLine Line()
		{
			// One slot, so the inductor's switching shows in slot 0.
			GameObject go = Go("line", Vector3.zero);
			Renderer(go, 1);
			InductorLine line = go.AddComponent<InductorLine>();
			go.SetActive(true);
			return line;
		}

		public static Door Door(Vector3 position, DoorType type, bool disabled = false)
		{
			// The trigger starts at the normal size from settings; J36 sees it grow to the active
			// size. Front and back have 3 slots and the side pieces 2, and tests read the last
			// slot of each.
			GameObject go = Go("door", position);
			BoxCollider trigger = go.AddComponent<BoxCollider>();
			trigger.isTrigger = true;
			trigger.size = S.door.normalTriggerSize;
			Door door = Set(go.AddComponent<Door>(), "_doorType", type, "_disabled", disabled, "_trigger", trigger,
				"_tweener", Tween(go, "panel", TweenPlayMode.Once, 0.5f),
				"_frontRenderer", Renderer(Child(go, "front"), 3), "_backRenderer", Renderer(Child(go, "back"), 3),
				"_leftBackRenderer", Renderer(Child(go, "leftBack"), 2), "_rightBackRenderer", Renderer(Child(go, "rightBack"), 2));
			go.SetActive(true);
			return door;
		}

		public static Ditch Ditch(Vector3 position, bool on)
		{
			// Enabled is set while the object is still inactive, so the ditch's first OnEnable
			// already sees the wanted state.
			GameObject go = Go("ditch", position);
			Renderer(go, 1);
			Ditch d = Trigger<Ditch>(go, V(4, 0.2f, 4));
			d.enabled = on;
			go.SetActive(true);
			return d;
		}

		public static Pingfeng Pingfeng(Vector3 position)
		{
			// The trigger is a thin screen across z (0.2 deep). The BoxCollider that Trigger added
			// is fetched back for _trigger, and the camera collider sits on a child of its own.
			GameObject go = Go("pingfeng", position);
			GameObject trigger = Child(go, "trigger");
			Trigger<PingfengTrigger>(trigger, V(4, 4, 0.2f));
			Pingfeng p = Set(go.AddComponent<Pingfeng>(), "_backRenderer", Renderer(Child(go, "back"), 1), "_frontRenderer", Renderer(Child(go, "front"), 1),
				"_trigger", trigger.GetComponent<BoxCollider>(), "_cameraCollider", Child(go, "camera").AddComponent<BoxCollider>());
			go.SetActive(true);
			return p;
		}

		public static BlockDynamic Block(bool pingPong, bool moving, bool forward, float height, Transform attached)
		{
			// The moving part is the centre child, a kinematic 2 m cube placed at height. With a
			// null attached transform, Unity's object truth test gives an empty array.
			GameObject go = Go("block", Vector3.zero);
			GameObject center = Child(go, "center", Vector3.up * height);
			center.AddComponent<BoxCollider>().size = V(2, 2, 2);
			center.AddComponent<Rigidbody>().isKinematic = true;
			center.AddComponent<BlockRigidbody>();
			BlockDynamic b = Set(go.AddComponent<BlockDynamic>(), "_center", center.transform, "_type", pingPong ? 1 : 0, "_isMoving", moving,
				"_isForward", forward, "_attachedObjects", attached ? new[] { attached } : new Transform[0]);
			go.SetActive(true);
			return b;
		}

		// Two pads left and right of the portal, the target where it sends the heroine.
		public static Portal Portal(Vector3 position, Vector3 target)
		{
			// Each pad is a child at x = -1 or x = 1, with its own sphere trigger at the normal
			// radius. J39 sees that radius become the active radius once a pad is occupied.
			GameObject go = Go("portal", position);
			Portal.Device Pad(string name, float x)
			{
				GameObject pad = Child(go, name, Vector3.right * x);
				SphereCollider c = pad.AddComponent<SphereCollider>();
				c.isTrigger = true;
				c.radius = S.portal.normalTriggerRadius;
				return new Portal.Device { trigger = pad.AddComponent<InductorTrigger>(), collider = c, inductorRenderer = Renderer(Child(pad, "inductor"), 1),
					diskRenderer = Renderer(Child(pad, "disk"), 1), lightRenderer = new[] { Renderer(Child(pad, "light"), 1) },
					buttonRenderer = Renderer(Child(pad, "button"), 2) };
			}
			// Three tweeners: the disk loops over 2 s, the trigger plays once, and the transport
			// runs forward and back over 0.5 s.
			Portal p = Set(go.AddComponent<Portal>(), "_diskTweener", Tween(go, "disk", TweenPlayMode.Loop, 2f),
				"_triggerTweener", Tween(go, "trigger", TweenPlayMode.Once, 0.5f), "_transportTweener", Tween(go, "transport", TweenPlayMode.ForwardAndBack, 0.5f),
				"_device1", Pad("pad1", -1f), "_device2", Pad("pad2", 1f));
			// The world position is set after the target is parented under the portal, so it does
			// not depend on where the portal stands.
			GameObject t = Child(go, "target");
			t.transform.position = target;
			Set(go.AddComponent<InteractivePortal>(), "_portal", p, "_target", t.transform, "_point", Child(go, "point", Vector3.up).transform);
			go.SetActive(true);
			return p;
		}

		// A dispenser with its cube waiting inactive under the agent tweener.
		public static Cum Cum(Vector3 position, int id)
		{
			// The agent tweener is made first, so the dispenser's cube can be created as its
			// child.
			GameObject go = Go("cum", position);
			Tweener agent = Tween(go, "agent", TweenPlayMode.Once, 0.5f);
			Cum cum = go.AddComponent<Cum>();
			// The cube is built with this dispenser as its "_cum" and is left inactive, so the
			// dispenser owns when it appears.
			Set(cum, "_id", id, "_tweener", Tween(go, "lift", TweenPlayMode.PingPong, 0.5f), "_cubyAgentTweener", agent,
				"_cubyRigidbody", Cube(Vector3.zero, cum, agent.transform).GetComponent<Rigidbody>(),
				"_centerRenderer", Renderer(Child(go, "center"), 1), "_borderRenderer", Renderer(Child(go, "border"), 3));
			go.AddComponent<InteractiveCum>();
			go.SetActive(true);
			return cum;
		}

		// The level streamer with a start checkpoint that loads scenes first..last.
		public static CheckPointManager CheckPoints(int first, int last)
		{
			// Three checkpoints. Only the middle one has the Save action and a scene range; the
			// other two are default.
			GameObject go = Go("checkpoints", Vector3.zero);
			CheckPointManager m = Set(go.AddComponent<CheckPointManager>(), "_checkPoints", new[] { new CheckPointManager.CheckPoint(),
				new CheckPointManager.CheckPoint { action = CheckPointManager.Action.Save, firstScene = first, lastScene = last }, new CheckPointManager.CheckPoint() });
			go.SetActive(true);
			return m;
		}

		public static Laser Laser(Vector3 position)
		{
			GameObject go = Go("laser", position);
			// The beam's length shows in the child's z scale, and the effect child is placed at
			// the hit.
			Laser l = Set(go.AddComponent<Laser>(), "_renderer", Renderer(Child(go, "beam"), 1), "_effect", Child(go, "effect").transform);
			go.SetActive(true);
			return l;
		}

		// A sentry with the parts its Awake and its death read; it guards until it hears something.
		public static Sentry Sentry(Vector3 position)
		{
			// Body and inductor are children, and every other part sits on the root.
			// DangerousSentry is added after Sentry, which J43 reads through
			// DangerousObject.IsInDanger.
			GameObject go = Go("sentry", position);
			GameObject body = Child(go, "body");
			GameObject inductor = Child(go, "inductor");
			Renderer(inductor, 3);
			go.AddComponent<BoxCollider>();
			Sentry s = Set(go.AddComponent<Sentry>(), "_body", body.transform, "_health", go.AddComponent<Health>(), "_ear", go.AddComponent<Ear>(),
				"_eye", go.AddComponent<Eye>(), "_lightVolume", go.AddComponent<HxVolumetricLight>(), "_animator", go.AddComponent<Animator>(),
				"_tweener", go.AddComponent<Tweener>(), "_tweenEulerAngles", body.AddComponent<TweenEulerAngles>(),
				"_indutor", Set(inductor.AddComponent<SentryInductor>(), "_center", inductor.transform), "_eyeRenderer", Renderer(go, 2),
				"_eyeLight", go.AddComponent<Light>(), "_lensFlare", go.AddComponent<FilmLensFlare>(),
				"_sentrySound", Set(go.AddComponent<SentryFmodSoundCmpt>(), "_bodyTrans", body.transform));
			go.AddComponent<DangerousSentry>();
			go.SetActive(true);
			return s;
		}
	}

	// What the heroine's character does for the objects she uses: holds, lets go, records the rest.
	class Hands : IInteracter
	{
		/// <summary>
		/// Entries come in call order: animation type names, "forced", and "transport" with the
		/// result.
		/// </summary>
		public readonly List<string> log = new List<string>();
		ICanBeHoldObject _held;

		public void ForceStopHold() { log.Add("forced"); }
		/// <summary>
		/// Always accepts, and calls HoldStart with this object as the holder.
		/// </summary>
		public bool TryStartHold(ICanBeHoldObject obj) { _held = obj; obj.HoldStart(this); return true; }
		/// <summary>
		/// Needs a TryStartHold first, since _held is cleared after HoldEnd.
		/// </summary>
		public void EndHold() { _held.HoldEnd(); _held = null; }
		/// <summary>
		/// These adjustments are accepted and ignored; the tests only look at log.
		/// </summary>
		public void UseDefaultAdjustInfo(float minDistance, float maxDistance) { }
		public void SetAnimationAdjustInfo(Vector3 position, Quaternion rotation) { }
		public void SetPressPosition(Vector3 position) { }
		public void SetObjectIsOnHigh(bool isOnHigh) { }
		public void PlayInteractAnimation(InteractAnimationType type) { log.Add(type.ToString()); }
		public void TransportEnd(bool isSuccess) { log.Add("transport " + isSuccess); }
	}
}
