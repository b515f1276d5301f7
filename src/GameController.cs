/*
 * Runs the game's top-level flow as a state machine ticked with unscaled time, so it keeps running
 * while time is suspended. Start suspends time and enters the loading-data state. Once the save
 * and options files are read, the options are applied, the checkpoint scenes load and play begins.
 * From playing, the menu input pauses. A death leads to a four-second dying state, then a restart
 * that fades to black, recycles pooled objects, unloads every scene and loads again. Leaving pause
 * waits for the screen fade back to normal, and quitting saves and waits for file tasks before the
 * application closes.
 */
using UnityEngine;
using UnityEngine.Events;
using CydaLin;
using CydaLin.FSM;


namespace Z
{
	public class GameController : BaseStateMachine
	{
		public readonly SerializableState loadingDataState = new SerializableState();
		public readonly SerializableState loadingSceneState = new SerializableState();
		public readonly SerializableState playingState = new SerializableState();
		public readonly SerializableState pausingState = new SerializableState();
		public readonly SerializableState dyingState = new SerializableState();
		public readonly SerializableState restartLevelState = new SerializableState();
		public readonly SerializableState exitingState = new SerializableState();

		Girl _girl;
		CheckPointManager _checkPointManager;
		ScreenEffects _screenEffects;
		GameData _gameData;
		OptionsData _optionsData;
		CheckPointManager.CheckPoint _checkPoint;

		/// <summary>
		/// State to enter when the pause fade-back finishes; Resume or RestartLevel chooses it.
		/// </summary>
		IState _targetState;
		/// <summary>
		/// Set once the exit sequence starts; OnApplicationQuit uses it to tell this quit apart
		/// from one begun elsewhere.
		/// </summary>
		bool _exitFlag;

		static GameController _instance;
		public static GameController instance
		{
			get
			{
				return _instance;
			}
		}

		/// <summary>
		/// Raised when the pause screen starts fading back, whether the player is resuming or
		/// restarting.
		/// </summary>
		public event System.Action onPausingFadeout;

		//-----------------------------------------------------------------------

		void Awake()
		{
			_instance = this;
			Cursor.lockState = CursorLockMode.Locked;
			Cursor.visible = false;
			Application.backgroundLoadingPriority = ThreadPriority.Low;
			QualitySettings.SetQualityLevel(100, true);

			loadingDataState.onEnter += LoadingDataEnter;
			loadingDataState.onUpdate += LoadingDataUpdate;
			loadingDataState.onExit += LoadingDataExit;

			loadingSceneState.onEnter += LoadingSceneEnter;
			loadingSceneState.onUpdate += LoadingSceneUpdate;
			loadingSceneState.onExit += LoadingSceneExit;

			playingState.onEnter += PlayingEnter;
			playingState.onUpdate += PlayingUpdate;
			playingState.onExit += PlayingExit;

			pausingState.onEnter += PausingEnter;
			pausingState.onUpdate += PausingUpdate;
			pausingState.onExit += PausingExit;

			dyingState.onEnter += DyingEnter;
			dyingState.onUpdate += DyingUpdate;
			dyingState.onExit += DyingExit;

			restartLevelState.onEnter += RestartLevelEnter;
			restartLevelState.onUpdate += RestartLevelUpdate;
			restartLevelState.onExit += RestartLevelExit;

			exitingState.onEnter += ExitingEnter;
			exitingState.onUpdate += ExitingUpdate;
			exitingState.onExit += ExitingExit;
		}

		void Start()
		{
			// Time stays frozen through loading until LoadingSceneExit resumes it.
			TimeController.Suspend();

			_girl = Girl.instance;
			_checkPointManager = CheckPointManager.instance;
			_screenEffects = ScreenEffects.instance;
			_gameData = GameData.instance;
			_optionsData = OptionsData.instance;

			currentState = loadingDataState;
		}

		void Update()
		{
			DataFile.Update();
			// Unscaled delta keeps states advancing while timeScale is zero, as during loading and
			// pause.
			OnUpdate(Time.unscaledDeltaTime);
		}

		//-----------------------------------------------------------------------

		void LoadingDataEnter()
		{
			_gameData.ReadAsync();
			_optionsData.ReadAsync();
		}

		void LoadingDataUpdate(float deltaTime)
		{
			// Waits for both reads started on enter, once DataFile reports no unfinished tasks.
			if (DataFile.unfinishedTaskCount == 0)
			{
				currentState = loadingSceneState;
			}
		}

		void LoadingDataExit()
		{
			// Applies the options just read to language, input and camera before any scene loads.
			Localization.language = _optionsData.language;
			InputController.actions.mouseCameraRotate.InvertXAxis = _optionsData.invertXAxis;
			InputController.actions.controllerCameraRotate.InvertXAxis = _optionsData.invertXAxis;
			InputController.actions.mouseCameraRotate.InvertYAxis = _optionsData.invertYAxis;
			InputController.actions.controllerCameraRotate.InvertYAxis = _optionsData.invertYAxis;
			InputController.vibrateEnabled = _optionsData.controllerVibration;
			CameraController.instance.controllerSensitivity = _optionsData.controllerSensitivity;
			CameraController.instance.mouseSensitivity = _optionsData.mouseSensitivity;
		}

		void LoadingSceneEnter()
		{
			// Puts the player at the start checkpoint's reborn point and holds her there while the
			// scenes stream in.
			_checkPointManager.LoadScenesAsync(out _checkPoint);
			_girl.Suspend(_checkPoint.rebornPoint, _checkPoint.rotation);
		}

		void LoadingSceneUpdate(float deltaTime)
		{
			if (_checkPointManager.CheckScenesLoaded())
			{
				currentState = playingState;
			}
		}

		void LoadingSceneExit()
		{
			if (_checkPoint.action == CheckPointManager.Action.SaveWithCuby)
			{
				// A SaveWithCuby start puts the saved Cuby back at its world position.
				Cum.RestoreSave(_checkPoint.cumID, _checkPoint.worldCubyPosition);
			}

			_screenEffects.currentState = _screenEffects.blackToNormalState;
			// Balances the Suspend from Start, or from pausing when restart was chosen, because
			// PausingExit keeps time suspended in that case. After a death there is nothing to
			// balance, and Resume returns at once.
			TimeController.Resume();
			_girl.StartPlaying();
		}

		//-----------------------------------------------------------------------

		void PlayingEnter()
		{
			// Checkpoint tracking and the death subscription exist only while playing; PlayingExit
			// removes both, so entering again does not subscribe twice.
			_checkPointManager.enabled = true;
			_girl.health.onDead += OnPlayerDead;
		}

		void PlayingUpdate(float deltaTime)
		{
			// Adds unscaled seconds, so play time keeps counting during a Validate suspension.
			_gameData.totalTime += deltaTime;
			if (InputController.menu)
			{
				currentState = pausingState;
			}
		}

		void PlayingExit()
		{
			_checkPointManager.enabled = false;
			_girl.health.onDead -= OnPlayerDead;
		}

		void OnPlayerDead(Health h)
		{
			currentState = dyingState;
		}

		//-----------------------------------------------------------------------

		void PausingEnter()
		{
			TimeController.Suspend();
			_screenEffects.currentState = _screenEffects.normalToPauseState;
			// Listens for the end of the later fade back, not this fade in; PausingExit
			// unsubscribes.
			_screenEffects.pauseToNormalState.onExit += OnPauseToNormalFinished;
		}

		void PausingUpdate(float deltaTime)
		{
		}

		void PausingExit()
		{
			_screenEffects.pauseToNormalState.onExit -= OnPauseToNormalFinished;
			// A restart keeps time suspended, so the level stays frozen until LoadingSceneExit
			// resumes it.
			if (_targetState == playingState)
			{
				TimeController.Resume();
			}
		}

		void OnPauseToNormalFinished()
		{
			currentState = _targetState;
		}

		public void Resume()
		{
			// Only starts the fade; the state changes when pauseToNormalState exits, so the game
			// stays paused while the fade runs.
			_targetState = playingState;
			_screenEffects.currentState = _screenEffects.pauseToNormalState;
			if (onPausingFadeout != null)
			{
				onPausingFadeout();
			}
		}

		public void RestartLevel()
		{
			// Uses the same fade as Resume, but its end leads to restartLevelState.
			_targetState = restartLevelState;
			_screenEffects.currentState = _screenEffects.pauseToNormalState;
			if (onPausingFadeout != null)
			{
				onPausingFadeout();
			}
		}

		public void Quit()
		{
			currentState = exitingState;
		}

		//-----------------------------------------------------------------------

		void DyingEnter()
		{
			// The death count is saved at once, before the restart.
			_gameData.deathCount++;
			_gameData.WriteAsync();
		}

		void DyingUpdate(float deltaTime)
		{
			// Counts unscaled time spent in dying, so the restart comes four real seconds after
			// death.
			if (currentStateTime > 4f)
			{
				currentState = restartLevelState;
			}
		}

		void DyingExit()
		{
		}

		void RestartLevelEnter()
		{
			_screenEffects.normalToBlackState.onExit += OnNormalToBlackFinished;
		}

		void RestartLevelUpdate(float deltaTime)
		{
			// Waits for any running screen fade to clear, then starts the fade to black. The end
			// of that fade triggers the reload through OnNormalToBlackFinished.
			if (_screenEffects.currentState == null)
			{
				_screenEffects.currentState = _screenEffects.normalToBlackState;
			}
		}

		void RestartLevelExit()
		{
			_screenEffects.normalToBlackState.onExit -= OnNormalToBlackFinished;
			// Recycles pooled effects and unloads every scene before loadingSceneState loads the
			// checkpoint range again.
			Pools.RecycleAll();
			_checkPointManager.UnloadScenes();
		}

		void OnNormalToBlackFinished()
		{
			currentState = loadingSceneState;
		}

		//-----------------------------------------------------------------------

		void ExitingEnter()
		{
			// Writes the save and starts shutting down file tasks; the state machine stops once
			// none remain.
			_exitFlag = true;
			GameData.instance.WriteAsync();
			DataFile.ExitAsync();
		}

		void ExitingUpdate(float deltaTime)
		{
			if (DataFile.unfinishedTaskCount == 0)
			{
				// Clearing the state leaves exiting, whose exit handler quits the application.
				currentState = null;
			}
		}

		void ExitingExit()
		{
			Application.Quit();
		}

		void OnApplicationQuit()
		{
			// The first quit request is cancelled and turned into the exiting sequence. A later
			// quit is only allowed through once _exitFlag is set and the state machine has
			// stopped.
			if (!_exitFlag || currentState != null)
			{
				Application.CancelQuit();
			}
			if (!_exitFlag)
			{
				currentState = exitingState;
			}
		}
		//-----------------------------------------------------------------------
	}
}
