// Stand-in for the FMOD for Unity integration (namespace FMODUnity; no native library or banks here): events come from the placeholder bank list StreamingAssets/FMODBanks.json, and listeners and instances are recorded for the tests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using FMOD;
using FMOD.Studio;
using UnityEngine;

namespace FMODUnity
{
	[AttributeUsage(AttributeTargets.Field)]
	public class EventRefAttribute : Attribute
	{
	}

	public class EventNotFoundException : Exception
	{
		public EventNotFoundException(string path)
			: base("FMOD Studio event not found '" + path + "' (" + RESULT.ERR_EVENT_NOTFOUND + ")")
		{
		}
	}

	/// <summary>
	/// The bank list is a JSON array of events, read once on first use; a missing file means no
	/// events. Each entry: "path" ("event:/..."), "is3D", "isOneshot", "length" (milliseconds, as
	/// FMOD's getLength; a started one-shot ends by itself after it, default 0 = at the next frame),
	/// "parameters" (game-controlled parameter names, in index order).
	/// </summary>
	public static class RuntimeManager
	{
		public const int MAX_LISTENERS = 8;

		public static bool[] HasListener = new bool[MAX_LISTENERS];
		/// <summary>Last location sent for each listener slot.</summary>
		public static readonly ATTRIBUTES_3D[] listenerAttributes = new ATTRIBUTES_3D[MAX_LISTENERS];
		/// <summary>Every instance created so far, oldest first (a record; tests may Clear it).</summary>
		public static readonly List<EventInstance> instances = new List<EventInstance>();

		static Dictionary<string, EventDescription> _events;

		sealed class BankEvent
		{
			public string path { get; set; }
			public bool is3D { get; set; }
			public bool isOneshot { get; set; }
			public int length { get; set; }
			public string[] parameters { get; set; }
		}

		static RESULT GetEvent(string path, out EventDescription description)
		{
			if (_events == null)
			{
				_events = new Dictionary<string, EventDescription>();
				string file = Path.Combine(Application.streamingAssetsPath, "FMODBanks.json");
				if (File.Exists(file))
				{
					foreach (BankEvent e in JsonSerializer.Deserialize<BankEvent[]>(File.ReadAllText(file)))
					{
						_events[e.path] = new EventDescription(e.path, e.is3D, e.isOneshot, e.length / 1000f, e.parameters ?? new string[0]);
					}
				}
			}
			description = null;
			if (path == null) return RESULT.ERR_INVALID_PARAM;
			return _events.TryGetValue(path, out description) ? RESULT.OK : RESULT.ERR_EVENT_NOTFOUND;
		}

		public static EventDescription GetEventDescription(string path)
		{
			if (GetEvent(path, out EventDescription description) != RESULT.OK) throw new EventNotFoundException(path);
			return description;
		}

		public static void SetListenerLocation(int listenerIndex, GameObject gameObject, Rigidbody rigidBody = null)
		{
			listenerAttributes[listenerIndex] = RuntimeUtils.To3DAttributes(gameObject, rigidBody);
		}
	}

	public static class RuntimeUtils
	{
		static VECTOR ToFMODVector(Vector3 v)
		{
			return new VECTOR { x = v.x, y = v.y, z = v.z };
		}

		public static ATTRIBUTES_3D To3DAttributes(Transform transform)
		{
			return new ATTRIBUTES_3D
			{
				position = ToFMODVector(transform.position),
				forward = ToFMODVector(transform.forward),
				up = ToFMODVector(transform.up),
			};
		}

		public static ATTRIBUTES_3D To3DAttributes(GameObject go, Rigidbody rigidbody = null)
		{
			ATTRIBUTES_3D attributes = To3DAttributes(go.transform);
			if (rigidbody) attributes.velocity = ToFMODVector(rigidbody.velocity);
			return attributes;
		}

		/// <summary>The real one loads the native libraries in order; there are none here.</summary>
		public static void EnforceLibraryOrder()
		{
		}
	}
}
