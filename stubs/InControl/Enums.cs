// Stand-in for InControl (the real input library cannot be had here): the enums the game's scripts name.
namespace InControl
{
	public enum Key
	{
		A = 1, C, D, E, F, S, W,
		Space, Return, Escape,
		UpArrow, DownArrow, LeftArrow, RightArrow,
	}

	public enum Mouse
	{
		LeftButton = 1, RightButton,
		NegativeX, PositiveX, NegativeY, PositiveY,
	}

	// Stick sides come last: InputDevice derives them from its sticks.
	public enum InputControlType
	{
		Action1 = 1, Action2, Action3, Action4,
		LeftTrigger, RightTrigger,
		Start, Options, Pause, Menu,
		DPadUp, DPadDown, DPadLeft, DPadRight,
		LeftStickUp, LeftStickDown, LeftStickLeft, LeftStickRight,
		RightStickUp, RightStickDown, RightStickLeft, RightStickRight,
	}

	public enum BindingSourceType
	{
		// What LastInputType holds before any input, so that the first input of any type is a change.
		None,
		DeviceBindingSource,
		KeyBindingSource,
		MouseBindingSource,
	}

	public enum InputDeviceStyle
	{
		Unknown,
		Xbox360, XboxOne,
		PlayStation2, PlayStation3, PlayStation4, PlayStationVita,
	}
}
