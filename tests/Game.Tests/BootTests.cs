// The start (J1) through the boot scene the start program builds (example/Play/BootScene.cs), and the
// pause and resume it is checked by.
using System;
using Play;
using UnityEngine;
using Xunit;
using static Game.Tests.TestHost;
using Z;

namespace Game.Tests
{
	public class BootTests : SceneTest
	{
		readonly BootScene.Refs _r;

		public BootTests()
		{
			_r = BootScene.Build();
		}

		[Fact]
		public void Boot_loads_data_and_the_start_checkpoint_then_plays()
		{
			// time stays suspended while the save and options files are read
			EngineHost.Step();
			Assert.Equal(0f, Time.timeScale);

			Assert.True(Until(() => _r.game.currentState == _r.game.playingState, 30));
			Assert.Equal(Language.EN_US, Localization.language);
			Assert.True(SceneManager("1").isLoaded);
			Assert.False(SceneManager("2").isLoaded);
			// the heroine is set down at the start gate's reborn point and plays
			Assert.Equal(new Vector3(0f, 0f, 1f), _r.girl.transform.position);
			Assert.True(_r.character.enabled);
			Assert.Equal(1f, Time.timeScale);
			Assert.True(_r.checkPoints.enabled);
			Assert.Same(_r.guides, _r.ui.currentState);
			Assert.Same(_r.screenEffects.blackToNormalState, _r.screenEffects.currentState);
			Assert.True(Until(() => _r.screenEffects.currentState == null, 70));
			Assert.Empty(EngineHost.exceptions);
		}

		static UnityEngine.SceneManagement.Scene SceneManager(string name)
		{
			return UnityEngine.SceneManagement.SceneManager.GetSceneByName(name);
		}

		[Fact]
		public void Escape_pauses_with_the_menu_and_Return_on_Resume_plays_again()
		{
			Assert.True(Until(() => _r.game.currentState == _r.game.playingState && _r.screenEffects.currentState == null));

			Press(KeyCode.Escape);
			Assert.Same(_r.game.pausingState, _r.game.currentState);
			Assert.Same(_r.mainMenu, _r.ui.currentState);
			Assert.Equal(0f, Time.timeScale);
			Assert.True(Until(() => _r.ui.interactable, 60));
			Assert.Same(_r.mainMenuButtons[0].gameObject, _r.ui.lastFocus);

			EngineHost.Step();
			Press(KeyCode.Return);
			Assert.Same(_r.screenEffects.pauseToNormalState, _r.screenEffects.currentState);
			Assert.True(Until(() => _r.game.currentState == _r.game.playingState, 70));
			Assert.Equal(1f, Time.timeScale);
			Assert.Same(_r.guides, _r.ui.currentState);
			Assert.False(_r.mainMenu.gameObject.activeSelf);
			Assert.Empty(EngineHost.exceptions);
		}
	}
}
