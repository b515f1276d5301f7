// The start (J1) through the boot scene the start program builds (example/Play/BootScene.cs).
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
	}
}
