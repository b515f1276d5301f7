// What the tests share of the host's part: stepping frames until something holds, and pressing keys.
using System;
using System.Threading;
using UnityEngine;

namespace Game.Tests
{
	static class TestHost
	{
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
