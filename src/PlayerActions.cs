/*
 * Defines the game's input actions on top of InControl and builds a set with default bindings for
 * gamepad, keyboard and mouse. The constructor creates every action by name and then folds the
 * single-direction actions into two-axis actions, so those directions must exist before the
 * two-axis actions are built. CreateWithDefaultBindings constructs a fresh set, attaches the
 * defaults and sets how rebinding listens for new inputs. Gameplay code reads the named buttons
 * and the move and camera two-axis actions rather than the individual directions.
 */
using InControl;

namespace Z
{
	public class PlayerActions : PlayerActionSet
	{
		public PlayerAction jump;
		public PlayerAction climb;
		public PlayerAction @throw;
		public PlayerAction interact;
		public PlayerAction crouch;
		public PlayerAction sprint;
		public PlayerAction walk;
		public PlayerAction menu;
		public PlayerAction crouchTrigger;

		/// <summary>
		/// Single-direction halves of move. They are public, so one direction can be read or
		/// rebound, and uiMove is built from these same four, so any binding on them also drives UI
		/// navigation.
		/// </summary>
		public PlayerAction _moveLeft;
		public PlayerAction _moveRight;
		public PlayerAction _moveUp;
		public PlayerAction _moveDown;
		/// <summary>
		/// Camera directions stay private and are reachable only through controllerCameraRotate and
		/// mouseCameraRotate.
		/// </summary>
		PlayerAction _cCameraLeft;
		PlayerAction _cCameraRight;
		PlayerAction _cCameraUp;
		PlayerAction _cCameraDown;
		PlayerAction _mCameraLeft;
		PlayerAction _mCameraRight;
		PlayerAction _mCameraUp;
		PlayerAction _mCameraDown;

		public PlayerTwoAxisAction move;
		public PlayerTwoAxisAction controllerCameraRotate;
		public PlayerTwoAxisAction mouseCameraRotate;

		public PlayerAction uiSubmit;
		public PlayerAction uiCancel;
		public PlayerTwoAxisAction uiMove;

		public PlayerActions()
		{
			// The string names identify each action within the set, and InControl matches saved
			// bindings by them, so renaming an action stops stored bindings from applying to it.
			jump = CreatePlayerAction("Jump");
			climb = CreatePlayerAction("Climb");
			@throw = CreatePlayerAction("Throw");
			interact = CreatePlayerAction("Interact");
			crouch = CreatePlayerAction("Crouch");
			crouchTrigger = CreatePlayerAction("CrouchTrigger");
			sprint = CreatePlayerAction("Sprint");
			walk = CreatePlayerAction("Walk");
			menu = CreatePlayerAction("Menu");

			_moveLeft = CreatePlayerAction("MoveLeft");
			_moveRight = CreatePlayerAction("MoveRight");
			_moveUp = CreatePlayerAction("MoveUp");
			_moveDown = CreatePlayerAction("MoveDown");

			_cCameraLeft = CreatePlayerAction("ControllerCameraLeft");
			_cCameraRight = CreatePlayerAction("ControllerCameraRight");
			_cCameraUp = CreatePlayerAction("ControllerCameraUp");
			_cCameraDown = CreatePlayerAction("ControllerCameraDown");

			_mCameraLeft = CreatePlayerAction("MouseCameraLeft");
			_mCameraRight = CreatePlayerAction("MouseCameraRight");
			_mCameraUp = CreatePlayerAction("MouseCameraUp");
			_mCameraDown = CreatePlayerAction("MouseCameraDown");

			// Arguments are negative X, positive X, negative Y, positive Y, so down maps to -1 and
			// up to +1 on the Y axis.
			move = CreateTwoAxisPlayerAction(_moveLeft, _moveRight, _moveDown, _moveUp);
			controllerCameraRotate = CreateTwoAxisPlayerAction(_cCameraLeft, _cCameraRight, _cCameraDown, _cCameraUp);
			mouseCameraRotate = CreateTwoAxisPlayerAction(_mCameraLeft, _mCameraRight, _mCameraDown, _mCameraUp);

			uiSubmit = CreatePlayerAction("UISubmit");
			uiCancel = CreatePlayerAction("UICancel");
			// Reuses the movement directions instead of separate UI ones, so it picks up every
			// movement binding: left stick, WASD, arrows and d-pad.
			uiMove = CreateTwoAxisPlayerAction(_moveLeft, _moveRight, _moveDown, _moveUp);
		}

		public static PlayerActions CreateWithDefaultBindings()
		{
			var actions = new PlayerActions();

			// Each gameplay action gets one controller control and one key or mouse button, so
			// either device works without switching.
			actions.jump.AddDefaultBinding(InputControlType.Action1);
			actions.jump.AddDefaultBinding(Key.Space);
			actions.climb.AddDefaultBinding(InputControlType.Action4);
			actions.climb.AddDefaultBinding(Key.F);
			actions.@throw.AddDefaultBinding(InputControlType.RightTrigger);
			actions.@throw.AddDefaultBinding(Mouse.RightButton);
			actions.interact.AddDefaultBinding(InputControlType.Action3);
			actions.interact.AddDefaultBinding(Key.E);
			actions.crouch.AddDefaultBinding(InputControlType.Action2);
			actions.crouch.AddDefaultBinding(Key.C);
			actions.crouchTrigger.AddDefaultBinding(InputControlType.LeftTrigger);
			actions.crouchTrigger.AddDefaultBinding(Mouse.LeftButton);
			actions.walk.AddDefaultBinding(InputControlType.LeftTrigger);
			actions.walk.AddDefaultBinding(Mouse.RightButton);
			actions.menu.AddDefaultBinding(InputControlType.Start);
			actions.menu.AddDefaultBinding(InputControlType.Options);
			actions.menu.AddDefaultBinding(InputControlType.Pause);
			actions.menu.AddDefaultBinding(InputControlType.Menu);
			actions.menu.AddDefaultBinding(Key.Escape);

			// Movement accepts four sources at once: left stick, WASD, arrow keys and d-pad.
			actions._moveLeft.AddDefaultBinding(InputControlType.LeftStickLeft);
			actions._moveRight.AddDefaultBinding(InputControlType.LeftStickRight);
			actions._moveUp.AddDefaultBinding(InputControlType.LeftStickUp);
			actions._moveDown.AddDefaultBinding(InputControlType.LeftStickDown);
			actions._moveLeft.AddDefaultBinding(Key.A);
			actions._moveRight.AddDefaultBinding(Key.D);
			actions._moveUp.AddDefaultBinding(Key.W);
			actions._moveDown.AddDefaultBinding(Key.S);
			actions._moveLeft.AddDefaultBinding(Key.LeftArrow);
			actions._moveRight.AddDefaultBinding(Key.RightArrow);
			actions._moveUp.AddDefaultBinding(Key.UpArrow);
			actions._moveDown.AddDefaultBinding(Key.DownArrow);
			actions._moveLeft.AddDefaultBinding(InputControlType.DPadLeft);
			actions._moveRight.AddDefaultBinding(InputControlType.DPadRight);
			actions._moveUp.AddDefaultBinding(InputControlType.DPadUp);
			actions._moveDown.AddDefaultBinding(InputControlType.DPadDown);

			actions._cCameraLeft.AddDefaultBinding(InputControlType.RightStickLeft);
			actions._cCameraRight.AddDefaultBinding(InputControlType.RightStickRight);
			actions._cCameraUp.AddDefaultBinding(InputControlType.RightStickUp);
			actions._cCameraDown.AddDefaultBinding(InputControlType.RightStickDown);

			// Mouse axis bindings follow pointer motion, so mouseCameraRotate tracks how far the
			// mouse moved rather than a held key.
			actions._mCameraLeft.AddDefaultBinding(Mouse.NegativeX);
			actions._mCameraRight.AddDefaultBinding(Mouse.PositiveX);
			actions._mCameraUp.AddDefaultBinding(Mouse.PositiveY);
			actions._mCameraDown.AddDefaultBinding(Mouse.NegativeY);

			// These options only affect listening for new bindings during rebinding: keys, mouse
			// buttons and recognised controllers, including their non-standard controls, are
			// accepted, unknown controllers are ignored, and MaxAllowedBindings caps each action
			// at four bindings.
			actions.ListenOptions.IncludeKeys = true;
			actions.ListenOptions.IncludeMouseButtons = true;
			actions.ListenOptions.IncludeControllers = true;
			actions.ListenOptions.IncludeNonStandardControls = true;
			actions.ListenOptions.IncludeUnknownControllers = false;
			actions.ListenOptions.MaxAllowedBindings = 4;

			// Escape also triggers menu and Action1 also triggers jump, since one key or button
			// can back several actions at once.
			actions.uiSubmit.AddDefaultBinding(Key.Return);
			actions.uiCancel.AddDefaultBinding(Key.Escape);
			actions.uiSubmit.AddDefaultBinding(InputControlType.Action1);
			actions.uiCancel.AddDefaultBinding(InputControlType.Action2);

			return actions;
		}
	}
}
