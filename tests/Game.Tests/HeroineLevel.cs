// Level pieces the heroine's tests place around her, built as a level scene would hold them:
// solid boxes, carryable cubes, a dispenser, an inductor, a portal and a sideways passage.
using Play;
using UnityEngine;
using Z;
using CydaLin.Tween;

namespace Game.Tests
{
	static class HeroineLevel
	{
		public const int Cubes = CydaLin.Layers.RobotBody;

		public static BoxCollider Box(Vector3 center, Vector3 size, int layer = 0, Quaternion rotation = default)
		{
			GameObject go = new GameObject("Box") { layer = layer };
			go.transform.position = center;
			go.transform.rotation = rotation == default ? Quaternion.identity : rotation;
			BoxCollider box = go.AddComponent<BoxCollider>();
			box.size = size;
			return box;
		}

		public static InteractiveCuby Cube(Vector3 position)
		{
			GameObject go = Inactive("Cuby", position);
			go.layer = Cubes;
			go.AddComponent<BoxCollider>().size = Vector3.one * 0.3f;
			go.AddComponent<Rigidbody>();
			go.AddComponent<Gravity>();
			go.AddComponent<Health>();
			go.AddComponent<Cuby>();
			InteractiveCuby cube = go.AddComponent<InteractiveCuby>().Pointed();
			go.SetActive(true);
			return cube;
		}

		public static InteractiveCum Dispenser(Vector3 position)
		{
			GameObject go = Inactive("Cum", position);
			Cum c = go.AddComponent<Cum>();
			BootScene.Set(c, "_borderRenderer", go.AddComponent<MeshRenderer>());
			Tweens(go, c, "_tweener", "_cubyAgentTweener");
			InteractiveCum cum = go.AddComponent<InteractiveCum>().Pointed();
			go.SetActive(true);
			return cum;
		}

		public static InteractiveInductor Inductor(Vector3 position)
		{
			return new GameObject("Inductor").AddComponent<InteractiveInductor>().Moved(position).Pointed();
		}

		// Two pads (the first under pad1) whose trigger tween rises in a tenth of a second.
		public static InteractivePortal Portal(Vector3 position, Vector3 pad1)
		{
			GameObject go = Inactive("Portal", position);
			Portal portal = go.AddComponent<Portal>();
			Tweens(go, portal, "_diskTweener", "_triggerTweener", "_transportTweener");
			for (int i = 1; i <= 2; i++)
			{
				GameObject pad = new GameObject("Pad" + i);
				pad.transform.position = i == 1 ? pad1 : position + Vector3.right * 3f;
				SphereCollider c = pad.AddComponent<SphereCollider>();
				c.isTrigger = true;
				MeshRenderer r = pad.AddComponent<MeshRenderer>();
				BootScene.Set(portal, "_device" + i, new Portal.Device
				{
					trigger = pad.AddComponent<InductorTrigger>(), collider = c, inductorRenderer = r, diskRenderer = r,
					lightRenderer = new MeshRenderer[0], buttonRenderer = r,
				});
			}
			InteractivePortal interactive = go.AddComponent<InteractivePortal>().Pointed();
			BootScene.Set(interactive, "_portal", portal);
			BootScene.Set(interactive, "_target", new GameObject("Target").transform);
			go.SetActive(true);
			return interactive;
		}

		// A passage along +z: a trigger box 1 wide and 3 long, its entry face at z.
		public static SidewayTrigger Passage(float z)
		{
			GameObject go = Inactive("Sideway", new Vector3(0f, 1f, z + 1.5f));
			BoxCollider box = go.AddComponent<BoxCollider>();
			box.isTrigger = true;
			box.size = new Vector3(1f, 2f, 3f);
			SidewayTrigger trigger = go.AddComponent<SidewayTrigger>();
			BootScene.Set(trigger, "_boxCollider", box);
			go.SetActive(true);
			return trigger;
		}

		// Stopped tweens of a tenth of a second for the component's tweener fields.
		static void Tweens(GameObject go, Component owner, params string[] fields)
		{
			foreach (string f in fields)
			{
				Tweener t = go.AddComponent<Tweener>();
				t.duration = 0.1f;
				t.enabled = false;
				BootScene.Set(owner, f, t);
			}
		}

		static GameObject Inactive(string name, Vector3 position)
		{
			GameObject go = new GameObject(name);
			go.SetActive(false);
			go.transform.position = position;
			return go;
		}

		static T Moved<T>(this T c, Vector3 position) where T : Component
		{
			c.transform.position = position;
			return c;
		}

		// The prompt's anchor (and the end of the barrier ray) at the object itself.
		static T Pointed<T>(this T o) where T : InteractiveObject
		{
			BootScene.Set(o, "_point", o.transform);
			return o;
		}
	}
}
