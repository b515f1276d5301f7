// Stand-in for Unity's legacy UnityEngine.Input (the real engine cannot be had here): keys and
// mouse buttons the host holds down, mouse movement, and the default Horizontal/Vertical axes.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0, Return = 13, Escape = 27, Space = 32,
		A = 97, C = 99, D, E, F, S = 115, W = 119, X,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow,
		RightShift = 303, LeftShift, RightControl, LeftControl,
		Mouse0 = 323,
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> _held = new HashSet<KeyCode>();
		static HashSet<KeyCode> _now = new HashSet<KeyCode>();
		static HashSet<KeyCode> _before = new HashSet<KeyCode>();
		static Vector2 _pendingMouse, _mouseDelta;
		static float _horizontal, _vertical;

		public static Vector3 mousePosition { get; private set; }

		internal static void SetKey(KeyCode key, bool down)
		{
			if (down)
				_held.Add(key);
			else
				_held.Remove(key);
		}

		internal static void MoveMouse(Vector2 delta)
		{
			_pendingMouse += delta;
		}

		internal static void BeginFrame()
		{
			_before = _now;
			_now = new HashSet<KeyCode>(_held);
			_mouseDelta = _pendingMouse;
			_pendingMouse = Vector2.zero;
			mousePosition += (Vector3)_mouseDelta;
			_horizontal = Smooth(_horizontal, Axis(KeyCode.RightArrow, KeyCode.D) - Axis(KeyCode.LeftArrow, KeyCode.A));
			_vertical = Smooth(_vertical, Axis(KeyCode.UpArrow, KeyCode.W) - Axis(KeyCode.DownArrow, KeyCode.S));
		}

		internal static void Reset()
		{
			_held.Clear();
			_now.Clear();
			_before.Clear();
			_pendingMouse = _mouseDelta = Vector2.zero;
			mousePosition = Vector3.zero;
			_horizontal = _vertical = 0f;
		}

		static float Axis(KeyCode a, KeyCode b)
		{
			return GetKey(a) || GetKey(b) ? 1f : 0f;
		}

		// The default axes move toward the keys' value at 3 units a second, snapping through zero.
		static float Smooth(float value, float target)
		{
			if (target != 0f && Mathf.Sign(target) != Mathf.Sign(value))
				value = 0f;
			return Mathf.MoveTowards(value, target, 3f * Time.unscaledDeltaTime);
		}

		public static bool GetKey(KeyCode key) { return _now.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return _now.Contains(key) && !_before.Contains(key); }
		public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }

		public static float GetAxis(string axisName)
		{
			switch (axisName)
			{
				case "Horizontal": return _horizontal;
				case "Vertical": return _vertical;
				default: return GetAxisRaw(axisName);
			}
		}

		// Mouse axes are the frame's movement at Unity's default sensitivity of 0.1.
		public static float GetAxisRaw(string axisName)
		{
			switch (axisName)
			{
				case "Mouse X": return _mouseDelta.x * 0.1f;
				case "Mouse Y": return _mouseDelta.y * 0.1f;
				default: return 0f;
			}
		}
	}
}
