// Stand-in for Unity's Application, Screen, Cursor, QualitySettings, Debug and Resources (the real
// engine cannot be had here): paths, quitting through OnApplicationQuit, console logging, and
// settings assets read from Resources/<name>.json in the program's folder.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	public enum ThreadPriority { Low = 0, Normal = 2 }
	public enum CursorLockMode { None, Locked }

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
		Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
		Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
		Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional,
	}

	public static class Application
	{
		static string _persistentDataPath;

		public static ThreadPriority backgroundLoadingPriority = ThreadPriority.Normal;
		public static SystemLanguage systemLanguage = SystemLanguage.English;

		/// <summary>
		/// Unity's persistentDataPath is read-only and platform-specific; this stub defaults to a
		/// folder under the temp directory, and setting it creates that folder.
		/// </summary>
		public static string persistentDataPath
		{
			get { return _persistentDataPath ?? (_persistentDataPath = Path.Combine(Path.GetTempPath(), "unity-standin-data")); }
			set { _persistentDataPath = value; Directory.CreateDirectory(value); }
		}

		public static string dataPath
		{
			get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); }
		}

		public static string streamingAssetsPath
		{
			get { return dataPath + "/StreamingAssets"; }
		}

		// Sends OnApplicationQuit to every behaviour; unless one of them cancels, the host loop ends.
		public static void Quit()
		{
			EngineLoop.quitting = true;
			foreach (MonoBehaviour b in EngineLoop._behaviours.ToList())
				EngineLoop.Send(b, "OnApplicationQuit");
			if (EngineLoop.quitting)
				EngineHost.hasQuit = true;
			EngineLoop.quitting = false;
		}

		public static void CancelQuit()
		{
			EngineLoop.quitting = false;
		}

		public static void OpenURL(string url)
		{
			// Only prints the address, where Unity hands it to the system to open.
			Console.WriteLine("OpenURL: " + url);
		}
	}

	public static class Screen
	{
		/// <summary>
		/// Plain writable fields that start at these values and are changed through
		/// EngineHost.SetScreenSize, where Unity's Screen.width and height report the real window.
		/// </summary>
		public static int width = 1920;
		public static int height = 1080;
	}

	public static class Cursor
	{
		public static CursorLockMode lockState;
		public static bool visible = true;
	}

	public static class QualitySettings
	{
		/// <summary>
		/// Empty body, so the level is neither kept nor applied, unlike Unity.
		/// </summary>
		public static void SetQualityLevel(int index, bool applyExpensiveChanges)
		{
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
		public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }

		public static void LogException(Exception e)
		{
			// Unlike Unity, the exception is also collected in EngineHost.exceptions.
			EngineHost.exceptions.Add(e);
			Console.Error.WriteLine(e);
		}
	}

	public static class Resources
	{
		public static T Load<T>(string path) where T : Object
		{
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
			if (!File.Exists(file))
				return null;
			T asset = typeof(ScriptableObject).IsAssignableFrom(typeof(T)) ? (T)(Object)ScriptableObject.CreateInstance(typeof(T)) : (T)Activator.CreateInstance(typeof(T), true);
			using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }))
				Fill(asset, doc.RootElement);
			asset.name = path;
			return asset;
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			return EngineLoop.QueueOperation(() => { });
		}

		// Sets each serialized field named in the JSON object; references to other assets stay null.
		static void Fill(object target, JsonElement json)
		{
			foreach (FieldInfo f in Object.SerializedFields(target.GetType()))
				if (json.TryGetProperty(f.Name, out JsonElement v))
					f.SetValue(target, Convert(v, f.FieldType, f.GetValue(target)));
		}

		static object Convert(JsonElement v, Type type, object existing)
		{
			if (v.ValueKind == JsonValueKind.Null || typeof(Object).IsAssignableFrom(type))
				return existing;
			if (type.IsEnum)
				return v.ValueKind == JsonValueKind.String ? Enum.Parse(type, v.GetString()) : Enum.ToObject(type, v.GetInt64());
			if (type == typeof(string) || type.IsPrimitive)
				return JsonSerializer.Deserialize(v.GetRawText(), type);
			if (type.IsArray)
			{
				Type e = type.GetElementType();
				Array a = Array.CreateInstance(e, v.GetArrayLength());
				int i = 0;
				foreach (JsonElement item in v.EnumerateArray())
					a.SetValue(Convert(item, e, null), i++);
				return a;
			}
			object obj = existing ?? Activator.CreateInstance(type, true);
			if (v.ValueKind == JsonValueKind.Array && obj is System.Collections.IList list)
			{
				Type e = type.GetGenericArguments()[0];
				list.Clear();
				foreach (JsonElement item in v.EnumerateArray())
					list.Add(Convert(item, e, null));
				return list;
			}
			foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				if (!f.IsStatic && v.TryGetProperty(f.Name, out JsonElement fv))
					f.SetValue(obj, Convert(fv, f.FieldType, f.GetValue(obj)));
			return obj;
		}
	}
}
