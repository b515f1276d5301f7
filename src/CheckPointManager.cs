/*
 * Streams numbered scenes in and out as the player crosses an ordered array of checkpoint gates,
 * and records save progress. LoadScenesAsync picks the starting checkpoint from saved data, loads
 * its scene range additively and moves the cursor past it. After that, while the component is
 * enabled, FixedUpdate performs each next checkpoint's action in order as the player's center
 * passes it. The loaded scenes are always the contiguous run _firstLoadedScene.._lastLoadedScene:
 * Load grows it at the end, and Unload or queued DelayUnloading gates shrink it at the front.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;


namespace Z
{
	public class CheckPointManager : CydaLin.ScriptableComponentWithEditor
	{
		/// <summary>
		/// What a checkpoint does when passed. DelayUnloading gates are not performed in order;
		/// they are queued, and each one unloads the front scene only when the player later passes
		/// that gate.
		/// </summary>
		public enum Action
		{
			None,
			Load,
			Validate,
			Unload,
			DelayUnloading,
			Save,
			SaveWithCuby,
		}

		[System.Serializable]
		public struct CheckPoint
		{
			public Action action;

			/// <summary>
			/// Inclusive scene range loaded when play starts from this checkpoint; the scene number
			/// is used as the scene name.
			/// </summary>
			public int firstScene;
			public int lastScene;
			public Cutscene cutscene;

			public Vector3 position;
			public Quaternion rotation;
			public float width;

			public float height;
			public float rebornOffset;
			public bool isProgressPoint;

			public int cumID;
			public Vector3 cubyPosition;
			public Vector3 cubyAreaMin;
			public Vector3 cubyAreaMax;

			public bool IsPassed(Vector3 playerPosition)
			{
				// Undoes the gate's position and rotation so the box test works on local axes.
				// Example: with width 4 and height 3, a local point (1, 2, 0.5) passes, but (1, 2,
				// 1.2) does not, because z must stay under 1.
				playerPosition = Quaternion.Inverse(rotation) * (playerPosition - position);
				if (playerPosition.z > 0f && playerPosition.z < 1f &&
					playerPosition.x > -width * 0.5f && playerPosition.x < width * 0.5f &&
					playerPosition.y > 0f && playerPosition.y < height)
				{
					if (action != Action.SaveWithCuby)
					{
						return true;
					}
					else
					{
						// A SaveWithCuby gate also needs a Cuby inside the offset area whose cumID
						// matches.
						Cuby cuby = Cuby.FindInBounds(cubyAreaMin + position, cubyAreaMax + position);
						return cuby && cuby.cumID == cumID;
					}
				}
				return false;
			}

			public Vector3 worldCubyPosition
			{
				get
				{
					return cubyPosition + position;
				}
				set
				{
					cubyPosition = value - position;
				}
			}

			public Vector3 rebornPoint
			{
				get
				{
					// The point rebornOffset units along the gate's forward axis.
					return position + rotation * new Vector3(0f, 0f, rebornOffset);
				}
			}
		}

		[SerializeField] CheckPoint[] _checkPoints;

		/// <summary>
		/// Indices of the checkpoints flagged isProgressPoint, in ascending order because Awake
		/// fills the list in array order.
		/// </summary>
		List<int> _progressPoints;
		List<AsyncOperation> _asyncOperationList = new List<AsyncOperation>(4);
		/// <summary>
		/// Indices of DelayUnloading gates in array order; only the front one is tested each step.
		/// </summary>
		Queue<int> _delayUnloadingQueue = new Queue<int>(4);

		/// <summary>
		/// Index of the next checkpoint waiting to be passed.
		/// </summary>
		int _checkPointIndex;
		int _firstLoadedScene;
		int _lastLoadedScene;

		/// <summary>
		/// Set when a Validate gate finds loads still pending and suspends time; Update resumes
		/// time once they finish.
		/// </summary>
		bool _suspended;

		GameData _gameData;

		static CheckPointManager _instance;
		public static CheckPointManager instance
		{
			get
			{
				return _instance;
			}
		}

		public void LoadScenesAsync(out CheckPoint checkPoint)
		{
			_checkPointIndex = _gameData.checkPointIndex;
			// Index 0 in saved data means there is no save yet; the cursor then moves forward to
			// the first Save checkpoint. SaveWithCuby does not stop it.
			if (_checkPointIndex == 0)
			{
				do
				{
					_checkPointIndex++;
				}
				while (_checkPoints[_checkPointIndex].action != Action.Save);
			}
			checkPoint = _checkPoints[_checkPointIndex];
			_firstLoadedScene = checkPoint.firstScene;
			_lastLoadedScene = checkPoint.lastScene;
			for (int i = _firstLoadedScene; i <= _lastLoadedScene; i++)
			{
				_asyncOperationList.Add(SceneManager.LoadSceneAsync(i.ToString(), LoadSceneMode.Additive));
			}
			// The start checkpoint's own action is not performed; play goes on from the checkpoint
			// after it.
			_checkPointIndex++;

			// load delay unloading scenes
			while (_checkPointIndex < _checkPoints.Length && _checkPoints[_checkPointIndex].action == Action.DelayUnloading)
			{
				_delayUnloadingQueue.Enqueue(_checkPointIndex);
				_checkPointIndex++;
			}
		}

		public bool CheckScenesLoaded()
		{
			// Drops finished operations, stepping i back after RemoveAt so the item that shifts
			// into its place is not skipped. The result is true once the list is empty, including
			// when nothing was requested.
			for (int i = 0; i < _asyncOperationList.Count; i++)
			{
				if (_asyncOperationList[i].isDone)
				{
					_asyncOperationList.RemoveAt(i--);
				}
			}
			return _asyncOperationList.Count == 0;
		}

		public void UnloadScenes()
		{
			// Leaves _firstLoadedScene one past _lastLoadedScene, so IsSceneLoaded is false for
			// every scene until LoadScenesAsync sets the range again.
			while (_firstLoadedScene <= _lastLoadedScene)
			{
				SceneManager.UnloadSceneAsync(_firstLoadedScene.ToString());
				_firstLoadedScene++;
			}
			_delayUnloadingQueue.Clear();
		}

		public bool IsSceneLoaded(int scene)
		{
			return scene >= _firstLoadedScene && scene <= _lastLoadedScene;
		}

		public int GetProgressCount()
		{
			return _progressPoints.Count;
		}

		public int GetProgressByCheckPointIndex(int index)
		{
			// Scans down for the last progress point at or before index. Example: progress points
			// [2, 7, 12] and index 9 give 1; index 1 gives 0.
			for (int i = _progressPoints.Count - 1; i >= 0; i--)
			{
				if (index >= _progressPoints[i])
				{
					return i;
				}
			}
			return 0;
		}

		public int GetCheckPointIndexByProgress(int progress)
		{
			// Not range-checked; progress must be below GetProgressCount.
			return _progressPoints[progress];
		}

		//-----------------------------------------------------------------------

		void PerformCheckPointAction()
		{
			// Runs the action of the checkpoint at the cursor, then advances and queues any
			// DelayUnloading gates that follow. This leaves the cursor resting on a gate that is
			// not a delayed unload, or past the last gate.
			switch (_checkPoints[_checkPointIndex].action)
			{
				case Action.Load:
					_lastLoadedScene++;
					_asyncOperationList.Add(SceneManager.LoadSceneAsync(_lastLoadedScene.ToString(), LoadSceneMode.Additive));
					break;

				case Action.Validate:
					// Freezes game time while earlier loads are still pending, so the player
					// cannot reach scenes that are not ready; Update lifts the freeze.
					if (!CheckScenesLoaded())
					{
						_suspended = true;
						TimeController.Suspend();
					}
					else
					{
						Resources.UnloadUnusedAssets();
					}
					break;

				case Action.Unload:
					SceneManager.UnloadSceneAsync(_firstLoadedScene.ToString());
					_firstLoadedScene++;
					break;

				case Action.Save:
				case Action.SaveWithCuby:
					// Stored before the cursor advances, so a reload starts at this checkpoint.
					_gameData.checkPointIndex = _checkPointIndex;
					_gameData.WriteAsync();
					break;
			}
			_checkPointIndex++;

			// load delay unloading scenes
			while (_checkPointIndex < _checkPoints.Length && _checkPoints[_checkPointIndex].action == Action.DelayUnloading)
			{
				_delayUnloadingQueue.Enqueue(_checkPointIndex);
				_checkPointIndex++;
			}
		}

		//-----------------------------------------------------------------------

		void Awake()
		{
			_instance = this;
			// Stays disabled until GameController enters playing, so Update and FixedUpdate only
			// run during play.
			enabled = false;

			_gameData = GameData.instance;

			_progressPoints = new List<int>(_checkPoints.Length);
			for (int i = 0; i < _checkPoints.Length; i++)
			{
				if (_checkPoints[i].isProgressPoint)
				{
					_progressPoints.Add(i);
				}
			}
		}

		void Update()
		{
			if (_suspended && CheckScenesLoaded())
			{
				_suspended = false;
				TimeController.Resume();
				Resources.UnloadUnusedAssets();
			}
		}

		void FixedUpdate()
		{
			Vector3 playerPos = Girl.instance.center;
			// A loop, so several gates crossed within one physics step all fire, in order.
			while (_checkPointIndex < _checkPoints.Length && _checkPoints[_checkPointIndex].IsPassed(playerPos))
			{
				PerformCheckPointAction();
			}
			while (_delayUnloadingQueue.Count > 0 && _checkPoints[_delayUnloadingQueue.Peek()].IsPassed(playerPos))
			{
				// Each passed delayed gate unloads whichever scene is currently at the front of
				// the range.
				SceneManager.UnloadSceneAsync(_firstLoadedScene.ToString());
				_firstLoadedScene++;
				_delayUnloadingQueue.Dequeue();
			}
		}
	}
}
