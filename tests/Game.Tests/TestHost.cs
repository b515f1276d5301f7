// What the tests share of the host's part: stepping frames until something holds, and pressing keys.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// A test on a cleared engine, with the game's statics as a fresh process has them and a data
	/// folder of its own; it fails when a message the engine sent threw.
	/// </summary>
	public abstract class SceneTest : IDisposable
	{
		protected readonly string _dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

		protected SceneTest()
		{
			EngineHost.Reset();
			TestHost.Drain();
			Play.BootScene.ResetStatics();
			EngineHost.persistentDataPath = _dir;
		}

		public virtual void Dispose()
		{
			Exception[] thrown = EngineHost.exceptions.ToArray();
			EngineHost.Reset();
			TestHost.Drain();
			Directory.Delete(_dir, true);
			Assert.Empty(thrown);
		}
	}

	static class TestHost
	{
		// Delivers the save and options file tasks still running.
		public static void Drain()
		{
			Stopwatch watch = Stopwatch.StartNew();
			while (CydaLin.DataFile.unfinishedTaskCount > 0)
			{
				Assert.True(watch.ElapsedMilliseconds < 5000, "file tasks never finished");
				Thread.Sleep(1);
				CydaLin.DataFile.Update();
			}
		}

		// Steps frames until the condition holds; false after the limit. While save or options files
		// are being read or written, each frame gives the file worker a moment, as real frames would.
		public static bool Until(Func<bool> condition, int frames = 600)
		{
			for (int i = 0; i < frames && !condition(); i++)
			{
				if (CydaLin.DataFile.unfinishedTaskCount > 0)
					Thread.Sleep(1);
				EngineHost.Step();
			}
			return condition();
		}

		// Holds the key for one frame, then lets one frame pass with it released.
		public static void Press(KeyCode key, int times = 1)
		{
			for (int i = 0; i < times; i++)
			{
				EngineHost.SetKey(key, true);
				EngineHost.Step();
				EngineHost.SetKey(key, false);
				EngineHost.Step();
			}
		}
	}
}
