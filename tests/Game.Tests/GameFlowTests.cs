// The game's flow and its data: save and options files, time suspension, cutscene timer, screen
// fades, checkpoints, and boot, pause, restart, death and quit through the boot scene.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using FMOD.Studio;
using Play;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.TestHost;
using Z;

namespace Game.Tests
{
	public class GameFlowTests : SceneTest
	{
		/// <summary>
		/// Events from static hooks (time suspension, cutscenes, scene builds) are appended here in
		/// order, and tests compare the whole list against an exact sequence.
		/// </summary>
		readonly List<string> _log = new List<string>();


		/// <summary>
		/// Each argument is assigned to checkPointIndex in turn before one write, so Save(6, 4)
		/// writes 4 as the current index after 6 was set.
		/// </summary>
		void Save(params int[] checkPoints)
		{
			GameData data = new GameData(_dir + "/SavedGame");
			foreach (int i in checkPoints)
				data.checkPointIndex = i;
			data.WriteAsync();
			// The write is asynchronous, so Drain runs before the file is read or the game is
			// booted.
			Drain();
		}

		/// <summary>
		/// Reads into a new GameData on the same path rather than GameData.instance, so asserts see
		/// what is on disk and not the values held in memory.
		/// </summary>
		GameData Saved()
		{
			GameData data = new GameData(_dir + "/SavedGame");
			data.ReadAsync();
			Drain();
			return data;
		}

		// ---------------------------------------------------------------- J6, J7: save and options files

		[Fact]
		public void SaveOfAnotherVersion_ReadsAsAFreshSave()
		{
			// The leading string is not the one this test's name expects the game to accept, and
			// each following value has one field's type; reading must drop all of them.
			using (BinaryWriter w = new BinaryWriter(File.Create(_dir + "/SavedGame")))
			{
				w.Write("demo1");
				w.Write((short)4);
				w.Write((short)6);
				w.Write(3u);
				w.Write(12.5);
			}
			GameData data = GameData.instance;
			// Nonzero values set before the read show that the read reset them rather than leaving
			// them untouched.
			data.checkPointIndex = 2;
			data.totalTime = 1;

			data.ReadAsync();
			Drain();

			Assert.Equal((0, 0, 0u, 0.0), (data.checkPointIndex, data.maxCheckPointIndex, data.deathCount, data.totalTime));
		}

		[Fact]
		public void Options_WrittenToTheOptionsFile_ReadBack()
		{
			OptionsData o = OptionsData.instance;
			(o.language, o.invertXAxis, o.invertYAxis, o.controllerVibration, o.controllerSensitivity, o.mouseSensitivity) = (Language.ZH_CN, true, true, false, 0.5f, 2.25f);
			// The write is asynchronous; Drain lets it reach the file before Reset and the read.
			o.WriteAsync(null);
			Drain();
			// Reset before reading means every asserted value can only have come from the file.
			o.Reset();

			o.ReadAsync();
			Drain();

			Assert.True(File.Exists(_dir + "/Options"));
			Assert.Equal((Language.ZH_CN, true, true, false, 0.5f, 2.25f), (o.language, o.invertXAxis, o.invertYAxis, o.controllerVibration, o.controllerSensitivity, o.mouseSensitivity));
		}

		[Fact]
		public void OptionsFile_MissingOrWithABadValue_GivesTheDefaults()
		{
			OptionsData o = OptionsData.instance;
			(o.invertXAxis, o.controllerVibration, o.mouseSensitivity) = (true, false, 3f);
			// No options file exists yet here, so the read falls back to defaults: invertXAxis
			// false, vibration on, mouse sensitivity 1.
			o.ReadAsync();
			Drain();
			Assert.Equal((false, true, 1f), (o.invertXAxis, o.controllerVibration, o.mouseSensitivity));
			(o.invertXAxis, o.controllerVibration, o.mouseSensitivity) = (true, false, 3f);
			o.WriteAsync(null);
			Drain();
			// Swaps the written language name for one that Language does not have.
			File.WriteAllText(_dir + "/Options", File.ReadAllText(_dir + "/Options").Replace("Unknown", "Klingon"));

			o.ReadAsync();
			Drain();

			// One bad value resets every option, not just the language: the true, false and 3 set
			// before the write come back as defaults.
			Assert.Equal((Language.Unknown, false, false, true, 1f, 1f), (o.language, o.invertXAxis, o.invertYAxis, o.controllerVibration, o.controllerSensitivity, o.mouseSensitivity));
		}

		// ---------------------------------------------------------------- J16: time suspension

		[Fact]
		public void NestedSuspends_StopTimeAndAudio_UntilTheLastResume()
		{
			FmodAudioSource source = new GameObject("hum").AddComponent<FmodAudioSource>();
			source.Init("event:/Sentry/Rotate", false);
			source.Play();
			// RuntimeManager.instances holds events in creation order, so index 0 is the hum and
			// index 1 the impact.
			EventInstance hum = FMODUnity.RuntimeManager.instances[0];
			FmodAudioSource shot = new GameObject("impact").AddComponent<FmodAudioSource>();
			shot.Init("event:/Cuby/Impact", false);
			shot.Play();
			EventInstance impact = FMODUnity.RuntimeManager.instances[1];
			TimeController.onSuspend += () => _log.Add("suspend");
			TimeController.onResume += () => _log.Add("resume");

			// Suspends nest: two calls need two resumes before time and audio run again.
			TimeController.Suspend();
			TimeController.Suspend();
			Assert.Equal((0f, true, true), (Time.timeScale, hum.paused, impact.paused));
			// After one resume the count is still 1, so time stays at 0 and the hum stays paused.
			TimeController.Resume();
			Assert.Equal((0f, true), (Time.timeScale, hum.paused));
			TimeController.Resume();
			// The third resume has no suspend to match; the log shows it raises no second resume
			// event.
			TimeController.Resume();

			Assert.Equal((1f, false, false), (Time.timeScale, hum.paused, impact.paused));
			// onSuspend fires only on the first suspend and onResume only when the last one is
			// resumed.
			Assert.Equal(new[] { "suspend", "resume" }, _log);
		}

		// ---------------------------------------------------------------- J18: cutscene timer

		CutsceneManager NewCutsceneManager()
		{
			CutsceneManager m = new GameObject("cutscenes").AddComponent<CutsceneManager>();
			// The private duration list gets one entry of 1 second, the length Cutscene.None runs
			// for in these tests.
			BootScene.Set(m, "_cutsceneTime", new[] { 1f });
			CutsceneManager.onCutsceneStarted += c => _log.Add("started " + c);
			CutsceneManager.onCutsceneFinished += c => _log.Add("finished " + c);
			CutsceneManager.onCutSceneSkipped += c => _log.Add("skipped " + c);
			return m;
		}

		[Fact]
		public void Cutscene_EndsAfterItsTimeInGameTime()
		{
			CutsceneManager m = NewCutsceneManager();
			m.StartCutscene(Cutscene.None);
			// While time is suspended, 2 seconds pass without counting toward the cutscene.
			TimeController.Suspend();
			EngineHost.StepSeconds(2f);
			TimeController.Resume();
			// 0.9 game seconds so far, under the 1-second length.
			EngineHost.StepSeconds(0.9f);
			Assert.NotNull(m.currentState);

			// 0.9 + 0.2 = 1.1 game seconds, past the length, so the cutscene has ended and
			// finished has been raised.
			EngineHost.StepSeconds(0.2f);

			Assert.Null(m.currentState);
			Assert.Equal(new[] { "started None", "finished None" }, _log);
		}

		[Fact]
		public void SkippedCutscene_RaisesSkippedThenFinished_AndStops()
		{
			CutsceneManager m = NewCutsceneManager();
			m.StartCutscene(Cutscene.None);
			EngineHost.StepSeconds(0.5f);

			// Skipped at 0.5 seconds; the log shows finished still follows skipped.
			m.SkipCutscene(Cutscene.None);
			EngineHost.StepSeconds(1f);

			Assert.Null(m.currentState);
			Assert.Equal(new[] { "started None", "skipped None", "finished None" }, _log);
		}

		[Fact]
		public void Cutscene_WithNoListeners_StartsEndsAndIsSkipped()
		{
			// Built without NewCutsceneManager, so no handlers are added; starting, ending and
			// skipping must all work with none subscribed.
			CutsceneManager m = new GameObject("cutscenes").AddComponent<CutsceneManager>();
			BootScene.Set(m, "_cutsceneTime", new[] { 1f });
			m.StartCutscene(Cutscene.None);
			Assert.NotNull(m.currentState);
			EngineHost.StepSeconds(1.1f);
			Assert.Null(m.currentState);

			m.StartCutscene(Cutscene.None);
			// Without any stepping, the skip ends the cutscene at once.
			m.SkipCutscene(Cutscene.None);
			Assert.Null(m.currentState);
		}

		// ---------------------------------------------------------------- J1-J5, J9: the game from its boot scene

		static bool Loaded(string scene)
		{
			return UnityEngine.SceneManagement.SceneManager.GetSceneByName(scene).isLoaded;
		}

		/// <summary>
		/// Waits until the game is playing and the screen effects have no state left; the injury
		/// test sees the red channel rise from 0 to 1 across this wait.
		/// </summary>
		static BootScene.Refs Boot(CheckPointManager.CheckPoint[] checkPoints = null)
		{
			BootScene.Refs r = BootScene.Build(checkPoints);
			Assert.True(Until(() => r.game.currentState == r.game.playingState && r.screenEffects.currentState == null));
			return r;
		}

		[Fact]
		public void Boot_AppliesTheSavedOptions_AndStartsAtTheSavedCheckpoint()
		{
			GameData save = new GameData(_dir + "/SavedGame");
			(save.checkPointIndex, save.deathCount) = (4, 3);
			save.WriteAsync();
			OptionsData options = new OptionsData(_dir + "/Options");
			(options.language, options.invertXAxis, options.controllerVibration, options.controllerSensitivity, options.mouseSensitivity) = (Language.ZH_CN, true, false, 0.5f, 2f);
			options.WriteAsync();
			// Both files must be on disk before Build, because boot reads them.
			Drain();

			BootScene.Refs r = BootScene.Build();
			// Only the playing state is awaited here, since the asserts do not depend on the fade.
			Assert.True(Until(() => r.game.currentState == r.game.playingState));

			Assert.Equal(Language.ZH_CN, Localization.language);
			PlayerActions a = InputController.actions;
			// Inverting X applies to both the mouse and controller camera actions, while Y stays
			// off on both.
			Assert.Equal((true, true, false, false), (a.mouseCameraRotate.InvertXAxis, a.controllerCameraRotate.InvertXAxis, a.mouseCameraRotate.InvertYAxis, a.controllerCameraRotate.InvertYAxis));
			Assert.False(InputController.vibrateEnabled);
			Assert.Equal((0.5f, 2f), ((float)BootScene.Get(r.cameraController, "_controllerSensitivity"), (float)BootScene.Get(r.cameraController, "_mouseSensitivity")));
			// With the boot scene's own checkpoints, saved index 4 starts her at z = 26 with
			// scenes 1 and 2 loaded.
			Assert.True(Loaded("1") && Loaded("2"));
			Assert.Equal(new Vector3(0f, 0f, 26f), r.girl.transform.position);
			Assert.Equal(3u, GameData.instance.deathCount);
		}

		static ColorGradingModel.Settings Grading(BootScene.Refs r)
		{
			return r.screenEffects.GetComponent<PostProcessingBehaviour>().profile.colorGrading.settings;
		}

		/// <summary>
		/// Opens the pause menu, waits until its UI takes input, then presses down the given number
		/// of times to pick an entry.
		/// </summary>
		static void OpenMenu(BootScene.Refs r, int down = 0)
		{
			Press(KeyCode.Escape);
			Assert.True(Until(() => r.ui.interactable));
			EngineHost.Step();
			Press(KeyCode.DownArrow, down);
		}

		[Fact]
		public void Pause_StopsTimeAndSound_DimsTheScreen_FreesTheCursor_AndCancelResumes()
		{
			BootScene.Refs r = Boot();
			FmodAudioSource source = new GameObject("hum").AddComponent<FmodAudioSource>();
			source.Init("event:/Sentry/Rotate", false);
			source.Play();
			// Other audio events may exist from boot, so the last one created is this hum.
			EventInstance hum = FMODUnity.RuntimeManager.instances.Last();
			PostProcessingProfile profile = r.screenEffects.GetComponent<PostProcessingBehaviour>().profile;

			OpenMenu(r);
			Assert.True(Until(() => r.screenEffects.currentState == null));
			Assert.Same(r.mainMenu, r.ui.currentState);
			Assert.Equal((0f, true, CursorLockMode.None, true), (Time.timeScale, hum.paused, Cursor.lockState, Cursor.visible));
			// The paused look lowers the red channel and saturation to 0.3 and the depth-of-field
			// focus to 0.5.
			Assert.Equal((0.3f, 0.3f, 0.5f), (Grading(r).channelMixer.red.x, Grading(r).basic.saturation, profile.depthOfField.settings.focusDistance));

			// A second Escape cancels the menu and resumes.
			Press(KeyCode.Escape);
			Assert.True(Until(() => r.game.currentState == r.game.playingState));
			Assert.Same(r.guides, r.ui.currentState);
			Assert.Equal((1f, false, CursorLockMode.Locked, false), (Time.timeScale, hum.paused, Cursor.lockState, Cursor.visible));
			// The playing look is restored: red channel and saturation 1, focus distance 10.
			Assert.Equal((1f, 1f, 10f), (Grading(r).channelMixer.red.x, Grading(r).basic.saturation, profile.depthOfField.settings.focusDistance));
		}

		[Fact]
		public void RestartFromThePauseMenu_FadesToBlack_AndReloadsTheLevel()
		{
			BootScene.Refs r = Boot();
			// A reference kept from before the restart; after the reload it reads as null, which
			// shows the level's objects were rebuilt.
			GameObject floor = GameObject.Find("Floor");
			// Moving to z = 10.5 loads scene 2, which the restart must then unload.
			r.girl.Transport(new Vector3(0f, 0f, 10.5f), Quaternion.identity);
			Assert.True(Until(() => Loaded("2")));
			// A pooled object is left out; the restart has to put it back, so it ends inactive.
			GameObject spark = Pools.ditchTouch.TakeOut();

			// One step down is the restart entry.
			OpenMenu(r, 1);
			Press(KeyCode.Return);
			Assert.True(Until(() => r.game.currentState == r.game.loadingSceneState));
			// While loading, the screen is black (red channel 0) and time is stopped.
			Assert.Equal((0f, 0f), (Grading(r).channelMixer.red.x, Time.timeScale));
			Assert.True(Until(() => r.game.currentState == r.game.playingState));

			Assert.Equal(new Vector3(0f, 0f, 1f), r.girl.transform.position);
			// The restart goes back to the start at z = 1, where only scene 1 is loaded.
			Assert.Equal((true, false, false), (Loaded("1"), Loaded("2"), r.checkPoints.IsSceneLoaded(2)));
			Assert.True(floor == null && GameObject.Find("Floor") != null);
			Assert.False(spark.activeSelf);
			Assert.Equal(1f, Time.timeScale);
		}

		[Fact]
		public void Death_SavesTheCount_AndFourRealSecondsLaterTheLevelRestarts()
		{
			BootScene.Refs r = Boot();
			// The head's position in her own space before death, for comparison after the ragdoll
			// is cleared.
			Transform headBone = r.animator.GetBoneTransform(HumanBodyBones.Head);
			Vector3 head = r.girl.transform.InverseTransformPoint(headBone.position);
			r.girl.Transport(new Vector3(0f, 0f, 5f), Quaternion.identity);
			r.girl.health.Kill();
			EngineHost.Step();
			Assert.Same(r.game.dyingState, r.game.currentState);
			// The death count is already on disk one frame after the death.
			Assert.Equal(1u, Saved().deathCount);

			// At 3.9 seconds she is still dying; 0.2 seconds later, at 4.1, the level restarts.
			EngineHost.StepSeconds(3.9f);
			Assert.Same(r.game.dyingState, r.game.currentState);
			EngineHost.StepSeconds(0.2f);
			Assert.Same(r.game.restartLevelState, r.game.currentState);
			Assert.True(Until(() => r.game.currentState == r.game.playingState));

			Assert.False(r.girl.health.isDead);
			Assert.Equal(new Vector3(0f, 0f, 1f), r.girl.transform.position);
			// the ragdoll's pose is gone from the visible skeleton
			Assert.Equal(0f, Vector3.Distance(head, r.girl.transform.InverseTransformPoint(headBone.position)), 4);
		}

		[Fact]
		public void QuitFromTheMenu_WritesTheSave_ThenTheApplicationQuits()
		{
			BootScene.Refs r = Boot();
			// Five steps down is the quit entry.
			OpenMenu(r, 5);
			Press(KeyCode.Return);

			// Quitting waits for the save; the wait gives it up to 100 frames.
			Assert.True(Until(() => EngineHost.hasQuit, 100));
			Assert.Null(r.game.currentState);
			// totalTime accumulated through boot passes 1 second before it is written.
			Assert.True(Saved().totalTime > 1.0);
		}

		[Fact]
		public void FirstWindowClose_IsCancelled_AndTurnedIntoTheSavingExit()
		{
			BootScene.Refs r = Boot();
			// The first close request is turned into the exiting state instead of quitting, with
			// two data file tasks pending.
			Application.Quit();
			Assert.Same(r.game.exitingState, r.game.currentState);
			Assert.Equal(2, CydaLin.DataFile.unfinishedTaskCount);
			// A second request while those tasks run is also refused.
			Application.Quit();
			Assert.False(EngineHost.hasQuit);

			Assert.True(Until(() => EngineHost.hasQuit, 100));
			// The application quits only after both tasks have finished.
			Assert.Equal(0, CydaLin.DataFile.unfinishedTaskCount);
			Assert.True(File.Exists(_dir + "/SavedGame"));
		}

		[Fact]
		public void LoadScreen_MovesWithinTheReachedPoints_AndRestartsFromTheChosenOne()
		{
			// Index 6 reached, current index 4, so the load screen has a reached point beyond the
			// chosen one.
			Save(6, 4);
			BootScene.Refs r = Boot();
			OpenMenu(r, 2);
			Press(KeyCode.Return);
			Assert.Same(r.load, r.ui.currentState);
			Image reached = (Image)BootScene.Get(r.load, "_maxProgressImg"), chosen = (Image)BootScene.Get(r.load, "_curProgressImg");
			// The reached bar is full and the chosen one at half.
			Assert.Equal((1f, 0.5f), (reached.rectTransform.anchorMax.x, chosen.rectTransform.anchorMax.x));

			// Two left presses take the choice down to the first point.
			Press(KeyCode.LeftArrow, 2);
			Assert.Equal(0f, chosen.rectTransform.anchorMax.x);
			// Holding right moves one step on the first frame, then repeats over 1.5 seconds up to
			// the reached end, 1.
			EngineHost.SetKey(KeyCode.RightArrow, true);
			EngineHost.Step();
			Assert.Equal(0.5f, chosen.rectTransform.anchorMax.x);
			EngineHost.StepSeconds(1.5f);
			EngineHost.SetKey(KeyCode.RightArrow, false);
			Assert.Equal(1f, chosen.rectTransform.anchorMax.x);
			// At the end point the level image shows the third sprite.
			Assert.Same(((Sprite[])BootScene.Get(r.load, "_levelsSprites"))[2], ((Image)BootScene.Get(r.load, "_levelImg")).sprite);

			// Confirming restarts from the chosen point, at z = 41 with only scene 2 loaded.
			Press(KeyCode.Return);
			Assert.True(Until(() => r.game.currentState == r.game.loadingSceneState));
			Assert.True(Until(() => r.game.currentState == r.game.playingState));
			Assert.Equal(new Vector3(0f, 0f, 41f), r.girl.transform.position);
			Assert.Equal((false, true), (Loaded("1"), Loaded("2")));
		}

		[Fact]
		public void Injury_BlendsTheCameraEffects_ByTheHealthLost()
		{
			BootScene.Refs r = BootScene.Build();
			// Right after Build the screen is black (red channel 0) until the opening fade brings
			// it to 1.
			Assert.Equal(0f, Grading(r).channelMixer.red.x);
			Assert.True(Until(() => r.game.currentState == r.game.playingState && r.screenEffects.currentState == null));
			Assert.Equal(1f, Grading(r).channelMixer.red.x);

			// Each expected value is what the camera effects blend to once 0.4 of her health is
			// lost.
			r.girl.health.LoseHealth(0.4f);

			PostProcessingProfile p = r.screenEffects.GetComponent<PostProcessingBehaviour>().profile;
			Assert.Equal(1.2f, Grading(r).basic.contrast, 4);
			Assert.Equal(0.4f, p.chromaticAberration.settings.intensity, 4);
			Assert.Equal(0.8f, p.bloom.settings.lensDirt.intensity, 4);
			Assert.Equal(0.2f, p.vignette.settings.color.r, 4);
			Assert.Equal(0.98f, p.vignette.settings.roundness, 4);
		}

		// ---------------------------------------------------------------- J8: checkpoints

		static CheckPointManager.CheckPoint Gate(CheckPointManager.Action action, float z, int first = 0, int last = 0, bool progress = false)
		{
			// Every gate is 4 wide and 3 high with a reborn offset of 0.5; first and last give the
			// scene range it needs.
			return new CheckPointManager.CheckPoint { action = action, position = new Vector3(0f, 0f, z), rotation = Quaternion.identity, width = 4f, height = 3f, rebornOffset = 0.5f, firstScene = first, lastScene = last, isProgressPoint = progress };
		}

		// The course: save 1 (scenes 1-2), load 3 and validate at 10, unload 1 at 20, save 5 (scenes
		// 2-3) at 25, save with cube 7 at 30, a delayed unload at 40, save 8 (scene 3) at 50, an end.
		static CheckPointManager.CheckPoint[] Course()
		{
			// Gate index 6: only cube 7 inside the given area opens it, and the cube's restart
			// position is set relative to the gate.
			CheckPointManager.CheckPoint withCuby = Gate(CheckPointManager.Action.SaveWithCuby, 30f, 2, 3, true);
			(withCuby.cumID, withCuby.cubyAreaMin, withCuby.cubyAreaMax, withCuby.cubyPosition) = (7, new Vector3(-2f, 0f, -2f), new Vector3(2f, 2f, 2f), new Vector3(1f, 0f, 1f));
			// Indices 0 to 9; the progress gates are 1, 5, 6 and 8, which the progress mapping
			// test relies on.
			return new[]
			{
				Gate(CheckPointManager.Action.None, -100f),
				Gate(CheckPointManager.Action.Save, 0f, 1, 2, true),
				Gate(CheckPointManager.Action.Load, 10f),
				Gate(CheckPointManager.Action.Validate, 10f),
				Gate(CheckPointManager.Action.Unload, 20f),
				Gate(CheckPointManager.Action.Save, 25f, 2, 3, true),
				withCuby,
				Gate(CheckPointManager.Action.DelayUnloading, 40f),
				Gate(CheckPointManager.Action.Save, 50f, 3, 3, true),
				Gate(CheckPointManager.Action.None, 1000f),
			};
		}

		/// <summary>
		/// Places her 0.5 past the gate's z and runs three frames so the gate's trigger is handled.
		/// </summary>
		static void Walk(BootScene.Refs r, float z)
		{
			r.girl.Transport(new Vector3(0f, 0f, z + 0.5f), Quaternion.identity);
			EngineHost.Step(3);
		}

		/// <summary>
		/// Both objects are built inactive and their private fields set before activation, so the
		/// components have them when they wake.
		/// </summary>
		static Cuby NewCuby(int cumID, Vector3 position)
		{
			GameObject cum = new GameObject("cum " + cumID), go = new GameObject("cuby " + cumID);
			cum.SetActive(false);
			go.SetActive(false);
			BootScene.Set(cum.AddComponent<Cum>(), "_id", cumID);
			go.AddComponent<Health>();
			BootScene.Set(go.AddComponent<Cuby>(), "_cum", cum.GetComponent<Cum>());
			go.transform.position = position;
			go.SetActive(true);
			return go.GetComponent<Cuby>();
		}

		[Fact]
		public void GatesPassedInOrder_LoadUnloadAndSave_HoldingTimeUntilTheLoadIsDone()
		{
			// Course replaces the boot scene's checkpoints.
			BootScene.Refs r = Boot(Course());
			// Logs when scene 3 is built, so its place between suspend and resume can be checked.
			EngineHost.RegisterScene("3", () => _log.Add("built 3"));
			TimeController.onSuspend += () => _log.Add("suspend");
			TimeController.onResume += () => _log.Add("resume");

			Walk(r, 10f);
			// The load gate and the validate gate both sit at z = 10, so time is held while scene
			// 3 builds and resumes after.
			Assert.Equal(new[] { "suspend", "built 3", "resume" }, _log);
			Walk(r, 20f);
			Walk(r, 25f);

			// The unload at z = 20 dropped scene 1, and the save at z = 25 wrote index 5.
			Assert.Equal((false, true, true), (Loaded("1"), Loaded("2"), Loaded("3")));
			Assert.Equal((false, true), (r.checkPoints.IsSceneLoaded(1), r.checkPoints.IsSceneLoaded(3)));
			Assert.Equal(5, Saved().checkPointIndex);
		}

		[Fact]
		public void CubeGate_OpensOnlyForItsOwnCube_AndADelayedUnloadWaitsForItsGate()
		{
			Save(5);
			// the course without its end, so its last gate saves
			BootScene.Refs r = Boot(Course()[..^1]);
			// Cube 8 sits inside the cube gate's area and cube 7 far above it.
			Cuby other = NewCuby(8, new Vector3(0f, 0.5f, 30.5f)), own = NewCuby(7, new Vector3(0f, 9f, 0f));
			Walk(r, 30f);
			// The wrong cube in the area does not open the gate, so the index stays 5.
			Assert.Equal(5, GameData.instance.checkPointIndex);

			(other.transform.position, own.transform.position) = (own.transform.position, new Vector3(1f, 0.5f, 31f));
			// With cube 7 now in the area, the gate saves index 6, and scene 2 stays loaded for
			// now.
			EngineHost.Step(2);
			Assert.Equal(6, Saved().checkPointIndex);
			Assert.True(Loaded("2"));
			// Passing the delayed unload at z = 40 now unloads scene 2.
			Walk(r, 40f);
			Assert.Equal((false, true), (Loaded("2"), Loaded("3")));
			Walk(r, 50f);
			// The gate at z = 50 saves index 8.
			Assert.Equal(8, Saved().checkPointIndex);

			// a restart from that last gate loads its scene
			r.checkPoints.UnloadScenes();
			// LoadScenesAsync gives back the gate to restart from and loads that gate's scenes.
			r.checkPoints.LoadScenesAsync(out CheckPointManager.CheckPoint start);
			Assert.Equal((50f, true), (start.position.z, r.checkPoints.IsSceneLoaded(3)));
		}

		CheckPointManager NewCheckPointManager()
		{
			GameObject go = new GameObject("checkpoints");
			go.SetActive(false);
			BootScene.Set(go.AddComponent<CheckPointManager>(), "_checkPoints", Course());
			go.SetActive(true);
			return go.GetComponent<CheckPointManager>();
		}

		[Fact]
		public void ProgressSteps_MapToTheProgressGates_AndBack()
		{
			// 8 then 6: the current index is 6 after 8 was set.
			GameData.instance.checkPointIndex = 8;
			GameData.instance.checkPointIndex = 6;
			CheckPointManager m = NewCheckPointManager();

			// Start is gate 6; its world cube position is the gate's (0, 0, 30) plus the offset
			// (1, 0, 1) = (1, 0, 31).
			m.LoadScenesAsync(out CheckPointManager.CheckPoint start);

			Assert.Equal(CheckPointManager.Action.SaveWithCuby, start.action);
			Assert.Equal(new Vector3(1f, 0f, 31f), start.worldCubyPosition);
			// Gate 6 covers scenes 2 to 3, so only those are loaded.
			Assert.Equal((false, true, true, false), (m.IsSceneLoaded(1), m.IsSceneLoaded(2), m.IsSceneLoaded(3), m.IsSceneLoaded(4)));
			Assert.Equal(4, m.GetProgressCount());
			// A non-progress index maps to the last progress gate at or before it: 7 follows 6
			// (step 2), 9 follows 8 (step 3), and 0 and 4 give step 0.
			Assert.Equal(new[] { 0, 0, 1, 2, 2, 3 }, new[] { 0, 4, 5, 6, 7, 9 }.Select(m.GetProgressByCheckPointIndex));
			// The reverse maps steps 0 to 3 onto gates 1, 5, 6 and 8.
			Assert.Equal(new[] { 1, 5, 6, 8 }, new[] { 0, 1, 2, 3 }.Select(m.GetCheckPointIndexByProgress));
		}
	}
}
