// Stand-in for the FMOD Studio C# API (namespace FMOD.Studio; no native library here): event descriptions from the placeholder bank list, and instances that record what they are told.
using System.Collections.Generic;
using UnityEngine;

namespace FMOD.Studio
{
	public enum STOP_MODE
	{
		IMMEDIATE = 1,
	}

	public enum PLAYBACK_STATE
	{
		PLAYING,
		STOPPED = 2,
	}

	public enum PARAMETER_TYPE
	{
		GAME_CONTROLLED,
	}

	public struct PARAMETER_DESCRIPTION
	{
		public string name;
		public int index;
		public PARAMETER_TYPE type;
	}

	public class EventDescription
	{
		public readonly string path;
		/// <summary>Length in seconds; a started one-shot ends by itself once it has played this long.</summary>
		public readonly float length;
		public readonly string[] parameterNames;
		readonly bool _is3D;
		readonly bool _isOneshot;

		internal EventDescription(string path, bool is3D, bool isOneshot, float length, string[] parameterNames)
		{
			this.path = path;
			_is3D = is3D;
			_isOneshot = isOneshot;
			this.length = length;
			this.parameterNames = parameterNames;
		}

		public RESULT getParameterCount(out int count)
		{
			count = parameterNames.Length;
			return RESULT.OK;
		}

		public RESULT getParameterByIndex(int index, out PARAMETER_DESCRIPTION parameter)
		{
			parameter = default;
			if (index < 0 || index >= parameterNames.Length) return RESULT.ERR_INVALID_PARAM;
			parameter.name = parameterNames[index];
			parameter.index = index;
			parameter.type = PARAMETER_TYPE.GAME_CONTROLLED;
			return RESULT.OK;
		}

		public RESULT is3D(out bool is3D)
		{
			is3D = _is3D;
			return RESULT.OK;
		}

		public RESULT isOneshot(out bool oneshot)
		{
			oneshot = _isOneshot;
			return RESULT.OK;
		}

		public RESULT createInstance(out EventInstance instance)
		{
			instance = new EventInstance(this);
			FMODUnity.RuntimeManager.instances.Add(instance);
			return RESULT.OK;
		}
	}

	/// <summary>
	/// Plays nothing; keeps what it was told. Time runs on Time.unscaledTime (FMOD ignores timeScale)
	/// and stands still while paused. Once released and stopped the handle is invalid, as in FMOD.
	/// </summary>
	public class EventInstance
	{
		public readonly EventDescription description;
		/// <summary>Last value set for each parameter, by name (0 until set).</summary>
		public readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
		public bool paused { get; private set; }
		public bool released { get; private set; }
		public int startCount { get; private set; }
		public int stopCount { get; private set; }

		bool _playing;
		float _startedAt;
		float _pausedAt;

		internal EventInstance(EventDescription description)
		{
			this.description = description;
			foreach (string name in description.parameterNames) parameters[name] = 0f;
		}

		bool playing
		{
			get
			{
				if (_playing && description.isOneshot(out bool oneshot) == RESULT.OK && oneshot)
				{
					float played = (paused ? _pausedAt : Time.unscaledTime) - _startedAt;
					if (played > 0f && played >= description.length) _playing = false;
				}
				return _playing;
			}
		}

		bool valid => !released || playing;

		public RESULT start()
		{
			if (!valid) return RESULT.ERR_INVALID_HANDLE;
			_playing = true;
			_startedAt = Time.unscaledTime;
			_pausedAt = _startedAt;
			startCount++;
			return RESULT.OK;
		}

		public RESULT stop(STOP_MODE mode)
		{
			if (!valid) return RESULT.ERR_INVALID_HANDLE;
			_playing = false;
			stopCount++;
			return RESULT.OK;
		}

		public RESULT release()
		{
			if (!valid) return RESULT.ERR_INVALID_HANDLE;
			released = true;
			return RESULT.OK;
		}

		public RESULT setParameterValueByIndex(int index, float value)
		{
			if (!valid) return RESULT.ERR_INVALID_HANDLE;
			if (index < 0 || index >= description.parameterNames.Length) return RESULT.ERR_INVALID_PARAM;
			parameters[description.parameterNames[index]] = value;
			return RESULT.OK;
		}

		public RESULT setPaused(bool paused)
		{
			if (!valid) return RESULT.ERR_INVALID_HANDLE;
			if (paused == this.paused) return RESULT.OK;
			if (paused) _pausedAt = Time.unscaledTime;
			else _startedAt += Time.unscaledTime - _pausedAt;
			this.paused = paused;
			return RESULT.OK;
		}

		public RESULT set3DAttributes(ATTRIBUTES_3D attributes)
		{
			if (!valid) return RESULT.ERR_INVALID_HANDLE;
			return RESULT.OK;
		}

		public RESULT getPlaybackState(out PLAYBACK_STATE state)
		{
			// As FMOD: an invalid handle reads as STOPPED.
			state = playing ? PLAYBACK_STATE.PLAYING : PLAYBACK_STATE.STOPPED;
			return valid ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
		}

		public RESULT triggerCue()
		{
			return valid ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
		}
	}
}
