// Stand-in for InControl (the real input library cannot be had here): controls, host-attached devices and
// the InputManager. The host attaches an InputDevice and sets its raw controls with SetControl; each frame
// UpdateInternal applies dead zones, makes the device that changed the active one and updates the action sets.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace InControl
{
	public class OneAxisInputControl
	{
		float _last;

		public float Value { get; private set; }
		public bool State => Value != 0f;
		public bool IsPressed => State;
		public bool WasPressed => State && _last == 0f;
		public bool WasReleased => !State && _last != 0f;

		internal bool Commit(float value)
		{
			_last = Value;
			Value = value;
			return value != _last;
		}
	}

	public class InputControl : OneAxisInputControl
	{
		public float LowerDeadZone = 0f;
		public float UpperDeadZone = 1f;

		internal bool CommitRaw(float raw)
		{
			return Commit(Math.Sign(raw) * Math.Clamp((Math.Abs(raw) - LowerDeadZone) / (UpperDeadZone - LowerDeadZone), 0f, 1f));
		}
	}

	public class TwoAxisInputControl
	{
		public float LowerDeadZone = 0f;
		public float UpperDeadZone = 1f;

		public Vector2 Value { get; private set; }
		public float X => Value.x;
		public bool IsPressed => Value.x != 0f || Value.y != 0f;

		internal bool Commit(Vector2 value)
		{
			bool changed = value.x != Value.x || value.y != Value.y;
			Value = value;
			return changed;
		}

		public static implicit operator Vector2(TwoAxisInputControl control) => control.Value;
	}

	public class InputDevice
	{
		static readonly InputControlType[] _types = Enum.GetValues<InputControlType>();
		public static readonly InputDevice Null = new InputDevice("None");

		readonly Dictionary<InputControlType, InputControl> _controls = new Dictionary<InputControlType, InputControl>();
		readonly Dictionary<InputControlType, float> _raw = new Dictionary<InputControlType, float>();

		public InputDeviceStyle DeviceStyle { get; set; }
		public TwoAxisInputControl LeftStick { get; } = new TwoAxisInputControl();
		public TwoAxisInputControl RightStick { get; } = new TwoAxisInputControl();
		public InputControl LeftTrigger => _controls[InputControlType.LeftTrigger];
		public InputControl RightTrigger => _controls[InputControlType.RightTrigger];
		// Last motor speeds asked for, so a host can see the rumble.
		public float LeftMotor { get; private set; }
		public float RightMotor { get; private set; }

		public InputDevice(string name, InputDeviceStyle style = InputDeviceStyle.Unknown)
		{
			DeviceStyle = style;
			foreach (var type in _types)
				_controls[type] = new InputControl();
		}

		public InputControl GetControl(InputControlType type) => _controls[type];

		// Host side: the raw reading of a control (0..1; a stick is set through its four sides).
		public void SetControl(InputControlType type, float value) => _raw[type] = value;

		public void Vibrate(float leftMotor, float rightMotor)
		{
			LeftMotor = leftMotor;
			RightMotor = rightMotor;
		}

		public void StopVibration() => Vibrate(0f, 0f);

		float Raw(InputControlType type) => _raw.GetValueOrDefault(type);

		// Returns whether any control changed this frame.
		internal bool Update()
		{
			bool changed = UpdateStick(LeftStick, InputControlType.LeftStickUp)
				| UpdateStick(RightStick, InputControlType.RightStickUp);
			foreach (var type in _types)
			{
				if (type < InputControlType.LeftStickUp)
					changed |= _controls[type].CommitRaw(Raw(type));
			}
			return changed;
		}

		// Circular dead zone on the stick, then the sides follow the processed vector.
		bool UpdateStick(TwoAxisInputControl stick, InputControlType up)
		{
			var v = new Vector2(Raw(up + 3) - Raw(up + 2), Raw(up) - Raw(up + 1));
			float m = v.magnitude;
			v = m <= stick.LowerDeadZone ? Vector2.zero
				: v / m * Math.Min(1f, (m - stick.LowerDeadZone) / (stick.UpperDeadZone - stick.LowerDeadZone));
			bool changed = stick.Commit(v);
			_controls[up].Commit(Math.Max(0f, v.y));
			_controls[up + 1].Commit(Math.Max(0f, -v.y));
			_controls[up + 2].Commit(Math.Max(0f, -v.x));
			_controls[up + 3].Commit(Math.Max(0f, v.x));
			return changed;
		}
	}

	public static class InputManager
	{
		static readonly List<InputDevice> _devices = new List<InputDevice>();
		static readonly List<PlayerActionSet> _sets = new List<PlayerActionSet>();
		static ulong _tick;

		public static InputDevice ActiveDevice { get; private set; } = InputDevice.Null;

		public static event Action<InputDevice> OnDeviceAttached;
		public static event Action<InputDevice> OnActiveDeviceChanged;

		public static void AttachDevice(InputDevice device)
		{
			_devices.Add(device);
			OnDeviceAttached?.Invoke(device);
		}

		static void SetActiveDevice(InputDevice device)
		{
			ActiveDevice = device;
			OnActiveDeviceChanged?.Invoke(device);
		}

		internal static void Register(PlayerActionSet set) => _sets.Add(set);

		internal static void UpdateInternal()
		{
			_tick++;
			var active = ActiveDevice;
			foreach (var device in _devices)
			{
				if (device.Update())
					active = device;
			}
			if (active != ActiveDevice)
				SetActiveDevice(active);
			for (int i = 0; i < _sets.Count; i++)
				_sets[i].Update(_tick);
		}

		// For the host between tests: forget devices, action sets and subscribers.
		internal static void ResetInternal()
		{
			_devices.Clear();
			_sets.Clear();
			ActiveDevice = InputDevice.Null;
			OnDeviceAttached = null;
			OnActiveDeviceChanged = null;
		}
	}
}
