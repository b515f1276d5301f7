// Starts the game: builds the boot scene, then plays the engine's part. Each line typed on standard
// input is one command:
//   KEY [N]          press KEY for one frame, release it, let 30 frames pass; N times (default 1)
//   KEY+KEY [N]      the same with keys pressed together
//   hold KEYS F      hold the keys for F frames, then release them
//   wait F           let F frames pass; an empty line lets 60 frames (one second) pass
// Keys are UnityEngine.KeyCode names (Escape, Return, Space, W, A, S, D, E, F, C, UpArrow ...) or
// Up, Down, Left, Right, Enter, Esc. Frames run at 60 per second; the first second (boot and its fade)
// passes before any input is read. A line is printed whenever what the
// screen shows changes. The program ends when the game quits (menu Quit) or, two seconds after the
// input ends.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Z;

namespace Play
{
	static class Program
	{
		const int PressFrames = 30;
		static BootScene.Refs _r;
		static string _last;

		static int Main()
		{
			EngineHost.persistentDataPath = Path.Combine(AppContext.BaseDirectory, "Saves");
			Console.WriteLine("saves: " + EngineHost.persistentDataPath);
			_r = BootScene.Build();
			Run(60);
			string line;
			while (!EngineHost.hasQuit && (line = Console.ReadLine()) != null)
			{
				try
				{
					Command(line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries));
				}
				catch (FormatException e)
				{
					Console.WriteLine(e.Message);
				}
			}
			if (!EngineHost.hasQuit)
				Run(120);
			else
				Console.WriteLine("quit; save file: " + Path.Combine(EngineHost.persistentDataPath, "SavedGame"));
			return 0;
		}

		static void Command(string[] words)
		{
			if (words.Length == 0)
				Run(60);
			else if (words[0] == "wait")
				Run(Number(words, 1, 60));
			else if (words[0] == "hold")
			{
				KeyCode[] keys = Keys(words.Length > 1 ? words[1] : "");
				Press(keys, true);
				Run(Number(words, 2, 1));
				Press(keys, false);
			}
			else
			{
				KeyCode[] keys = Keys(words[0]);
				for (int n = Number(words, 1, 1); n > 0 && !EngineHost.hasQuit; n--)
				{
					Press(keys, true);
					Run(1);
					Press(keys, false);
					Run(PressFrames - 1);
				}
			}
		}

		static int Number(string[] words, int index, int missing)
		{
			if (words.Length <= index)
				return missing;
			if (!int.TryParse(words[index], out int n) || n < 0)
				throw new FormatException("not a count: " + words[index]);
			return n;
		}

		static KeyCode[] Keys(string names)
		{
			return names.Split('+').Select(name => name.ToLowerInvariant() switch
			{
				"up" => KeyCode.UpArrow,
				"down" => KeyCode.DownArrow,
				"left" => KeyCode.LeftArrow,
				"right" => KeyCode.RightArrow,
				"enter" => KeyCode.Return,
				"esc" => KeyCode.Escape,
				_ => Enum.TryParse(name, true, out KeyCode k) && k != KeyCode.None ? k : throw new FormatException("unknown key: " + name),
			}).ToArray();
		}

		static void Press(KeyCode[] keys, bool down)
		{
			foreach (KeyCode k in keys)
				EngineHost.SetKey(k, down);
		}

		static void Run(int frames)
		{
			for (int i = 0; i < frames && !EngineHost.hasQuit; i++)
			{
				EngineHost.Step();
				Show();
			}
		}

		// What the screen shows: game state, the screen on top of the menu stack and its focus, the
		// heroine's state, a running fade and the language.
		static void Show()
		{
			UIManager ui = _r.ui;
			string top = ui.currentState ? ui.currentState.name : "-";
			string focus = ui.currentState is UIState && !(ui.currentState is GuidesState) && ui.lastFocus ? ui.lastFocus.name : "-";
			string girl = !_r.character.enabled ? "suspended" : _r.girl.health.isDead ? "dead"
				: _r.character.currentState?.GetType().Name.Replace("Girl", "").Replace("State", "") ?? "-";
			string lang = Localization.languageIndex < 0 ? "-" : Localization.language.ToString();
			string now = $"game={StateName(_r.game, _r.game.currentState)}  screen={top}  focus={focus}  girl={girl}  fade={StateName(_r.screenEffects, _r.screenEffects.currentState)}  lang={lang}";
			if (now != _last)
				Console.WriteLine($"{Time.unscaledTime,7:F2}s  {now}");
			_last = now;
		}

		// The name of the field that holds the state, without its "State" ending.
		static string StateName(object owner, object state)
		{
			FieldInfo f = state == null ? null : owner.GetType().GetFields().FirstOrDefault(x => x.GetValue(owner) == state);
			return f == null ? "-" : f.Name.Replace("State", "");
		}
	}
}
