// Stand-in for Unity's UnityEngine.SceneManagement (the real engine cannot be had here): named scenes
// whose content the host registers as a builder, loaded and unloaded a frame later.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		internal Action work;

		public bool isDone { get; internal set; }
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Additive = 1 }

	public struct Scene
	{
		internal SceneData data;

		public string name
		{
			get { return data?.name; }
		}

		public int buildIndex
		{
			get { return data?.buildIndex ?? -1; }
		}

		public bool isLoaded
		{
			get { return data != null && data.loaded; }
		}
	}

	internal class SceneData
	{
		public string name;
		public int buildIndex;
		public bool loaded;
		public Action builder;
	}

	public static class SceneManager
	{
		internal static readonly List<SceneData> _scenes = new List<SceneData>();
		internal static Scene sceneBeingBuilt;

		internal static SceneData Get(string name)
		{
			SceneData d = _scenes.FirstOrDefault(s => s.name == name);
			if (d == null)
			{
				d = new SceneData { name = name, buildIndex = int.TryParse(name, out int i) ? i : -1 };
				_scenes.Add(d);
			}
			return d;
		}

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			SceneData d = Get(sceneName);
			return EngineLoop.QueueOperation(() =>
			{
				Scene before = sceneBeingBuilt;
				sceneBeingBuilt = new Scene { data = d };
				try
				{
					d.builder?.Invoke();
				}
				finally
				{
					sceneBeingBuilt = before;
				}
				d.loaded = true;
			});
		}

		public static AsyncOperation UnloadSceneAsync(string sceneName)
		{
			SceneData d = Get(sceneName);
			return EngineLoop.QueueOperation(() =>
			{
				foreach (GameObject go in Object.AllLive<GameObject>().Where(g => g.transform.parent == null && g._scene.data == d))
					Object.DestroyImmediate(go);
				d.loaded = false;
			});
		}

		public static Scene GetSceneByBuildIndex(int buildIndex)
		{
			SceneData d = _scenes.FirstOrDefault(s => s.buildIndex == buildIndex);
			return new Scene { data = d ?? Get(buildIndex.ToString()) };
		}

		public static Scene GetSceneByName(string name)
		{
			return new Scene { data = Get(name) };
		}

		/// <summary>
		/// Unity refuses an object that is not a scene root; this stub instead moves the root of
		/// whatever object it is given, and with it the whole hierarchy.
		/// </summary>
		public static void MoveGameObjectToScene(GameObject go, Scene scene)
		{
			go.transform.root.gameObject._scene = scene;
		}
	}
}
