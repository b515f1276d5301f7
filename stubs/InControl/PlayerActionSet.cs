// Stand-in for InControl (the real input library cannot be had here): player actions, their bindings to
// keys, mouse and device controls, and the action set (last input type, bindings saved as a string).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace InControl
{
	sealed class Binding
	{
		public readonly BindingSourceType Type;
		readonly int _code;
		readonly KeyCode _keyCode;

		public Binding(BindingSourceType type, int code)
		{
			Type = type;
			_code = code;
			if (type == BindingSourceType.KeyBindingSource)
				_keyCode = Enum.Parse<KeyCode>(((Key)code).ToString());
		}

		public float GetValue(InputDevice device)
		{
			switch (Type)
			{
				case BindingSourceType.KeyBindingSource:
					return Input.GetKey(_keyCode) ? 1f : 0f;
				case BindingSourceType.MouseBindingSource:
					return (Mouse)_code switch
					{
						Mouse.LeftButton => Input.GetMouseButton(0) ? 1f : 0f,
						Mouse.RightButton => Input.GetMouseButton(1) ? 1f : 0f,
						Mouse.NegativeX => Math.Max(0f, -Input.GetAxisRaw("Mouse X")),
						Mouse.PositiveX => Math.Max(0f, Input.GetAxisRaw("Mouse X")),
						Mouse.NegativeY => Math.Max(0f, -Input.GetAxisRaw("Mouse Y")),
						Mouse.PositiveY => Math.Max(0f, Input.GetAxisRaw("Mouse Y")),
						_ => 0f,
					};
				default:
					return device.GetControl((InputControlType)_code).Value;
			}
		}

		public override string ToString() => Type switch
		{
			BindingSourceType.KeyBindingSource => "Key." + (Key)_code,
			BindingSourceType.MouseBindingSource => "Mouse." + (Mouse)_code,
			_ => "Device." + (InputControlType)_code,
		};

		public static Binding Parse(string text)
		{
			var parts = text.Split('.');
			return parts[0] switch
			{
				"Key" => new Binding(BindingSourceType.KeyBindingSource, (int)Enum.Parse<Key>(parts[1])),
				"Mouse" => new Binding(BindingSourceType.MouseBindingSource, (int)Enum.Parse<Mouse>(parts[1])),
				_ => new Binding(BindingSourceType.DeviceBindingSource, (int)Enum.Parse<InputControlType>(parts[1])),
			};
		}
	}

	public class PlayerAction : OneAxisInputControl
	{
		internal readonly List<Binding> _bindings = new List<Binding>();
		internal ulong _inputTick;

		public string Name { get; }
		public BindingSourceType LastInputType { get; private set; }

		internal PlayerAction(string name)
		{
			Name = name;
		}

		public void AddDefaultBinding(Key key) => _bindings.Add(new Binding(BindingSourceType.KeyBindingSource, (int)key));
		public void AddDefaultBinding(Mouse control) => _bindings.Add(new Binding(BindingSourceType.MouseBindingSource, (int)control));
		public void AddDefaultBinding(InputControlType control) => _bindings.Add(new Binding(BindingSourceType.DeviceBindingSource, (int)control));

		// The strongest binding gives the value; a new press, or a change of source while held, is an input.
		internal void Update(InputDevice device, ulong tick)
		{
			bool wasPressed = IsPressed;
			float value = 0f;
			var type = LastInputType;
			foreach (var binding in _bindings)
			{
				float v = binding.GetValue(device);
				if (Math.Abs(v) > Math.Abs(value))
				{
					value = v;
					type = binding.Type;
				}
			}
			Commit(value);
			if (value != 0f && (!wasPressed || type != LastInputType))
			{
				LastInputType = type;
				_inputTick = tick;
			}
		}
	}

	public class PlayerTwoAxisAction : TwoAxisInputControl
	{
		readonly PlayerAction _negativeX, _positiveX, _negativeY, _positiveY;

		public bool InvertXAxis { get; set; }
		public bool InvertYAxis { get; set; }

		internal PlayerTwoAxisAction(PlayerAction negativeX, PlayerAction positiveX, PlayerAction negativeY, PlayerAction positiveY)
		{
			_negativeX = negativeX;
			_positiveX = positiveX;
			_negativeY = negativeY;
			_positiveY = positiveY;
		}

		internal void Update()
		{
			float x = _positiveX.Value - _negativeX.Value;
			float y = _positiveY.Value - _negativeY.Value;
			Commit(new Vector2(InvertXAxis ? -x : x, InvertYAxis ? -y : y));
		}
	}

	// Settings for listening to new bindings; kept as given (nothing here listens).
	public class BindingListenOptions
	{
		public bool IncludeKeys;
		public bool IncludeMouseButtons;
		public bool IncludeControllers;
		public bool IncludeNonStandardControls;
		public bool IncludeUnknownControllers;
		public uint MaxAllowedBindings;
	}

	public abstract class PlayerActionSet
	{
		readonly List<PlayerAction> _actions = new List<PlayerAction>();
		readonly List<PlayerTwoAxisAction> _twoAxisActions = new List<PlayerTwoAxisAction>();
		ulong _inputTick;

		public BindingListenOptions ListenOptions { get; } = new BindingListenOptions();
		public BindingSourceType LastInputType { get; private set; }
		public InputDevice ActiveDevice => InputManager.ActiveDevice;
		public event Action<BindingSourceType> OnLastInputTypeChanged;

		protected PlayerActionSet()
		{
			InputManager.Register(this);
		}

		protected PlayerAction CreatePlayerAction(string name)
		{
			var action = new PlayerAction(name);
			_actions.Add(action);
			return action;
		}

		protected PlayerTwoAxisAction CreateTwoAxisPlayerAction(PlayerAction negativeX, PlayerAction positiveX, PlayerAction negativeY, PlayerAction positiveY)
		{
			var action = new PlayerTwoAxisAction(negativeX, positiveX, negativeY, positiveY);
			_twoAxisActions.Add(action);
			return action;
		}

		internal void Update(ulong tick)
		{
			var type = LastInputType;
			foreach (var action in _actions)
			{
				action.Update(ActiveDevice, tick);
				if (action._inputTick > _inputTick)
				{
					_inputTick = action._inputTick;
					type = action.LastInputType;
				}
			}
			foreach (var action in _twoAxisActions)
				action.Update();
			if (type != LastInputType)
			{
				LastInputType = type;
				OnLastInputTypeChanged?.Invoke(type);
			}
		}

		// One line per action: its name, then its bindings, e.g. "Jump=Device.Action1,Key.Space".
		public string Save() => string.Join("\n", _actions.Select(a => a.Name + "=" + string.Join(",", a._bindings)));

		/// <summary>
		/// Unlike InControl, whose Load reads the base64 binary data its Save writes, this stub
		/// reads the plain text lines that Save above writes. A line whose name matches no action
		/// is skipped. A matched action has all its bindings replaced by the ones on its line.
		/// </summary>
		public void Load(string data)
		{
			foreach (var line in data.Split('\n', StringSplitOptions.RemoveEmptyEntries))
			{
				int eq = line.IndexOf('=');
				var action = _actions.Find(a => a.Name == line.Substring(0, eq));
				if (action == null)
					continue;
				action._bindings.Clear();
				action._bindings.AddRange(line.Substring(eq + 1).Split(',', StringSplitOptions.RemoveEmptyEntries).Select(Binding.Parse));
			}
		}
	}
}
