/*
 * Exposes game input as static properties read from one InControl action set, which is created
 * with default bindings when this component wakes; the component must have woken before any
 * property is read. It also tracks whether keyboard and mouse, a PlayStation controller or an Xbox
 * controller is in use, and raises onActiveDeviceChanged when it updates that type. Newly attached
 * devices get stick and trigger dead zones. Vibration and right-stick inversion are set through
 * static members.
 */
using System;
using InControl;
using UnityEngine;

namespace Z
{
public class InputController : MonoBehaviour
{
    static PlayerActions _playerActions = null;
    /// <summary>
    /// Starts false, so Vibrate does nothing until vibrateEnabled is set.
    /// </summary>
    static bool _vibrateEnabled;

    static DeviceType _activeDeviceType;

    public static event Action<DeviceType> onActiveDeviceChanged;

    public static DeviceType activeDeviceType => _activeDeviceType;

    /// <summary>
    /// 跳跃请求。
    /// </summary>
    public static bool jump => _playerActions.jump.WasPressed;

    /// <summary>
    /// 攀爬请求。
    /// </summary>
    public static bool climb => _playerActions.climb.WasPressed;

    /// <summary>
    /// 投掷请求。
    /// </summary>
    public static bool beginThrow => _playerActions.@throw.WasPressed;

    /// <summary>
    /// 投掷键按下。
    /// </summary>
    public static bool throwing => _playerActions.@throw.IsPressed;

    /// <summary>
    /// 结束投掷请求。
    /// </summary>
    public static bool endThrow => _playerActions.@throw.WasReleased;

    /// <summary>
    /// 开始交互请求。
    /// </summary>
    public static bool beginInteract => _playerActions.interact.WasPressed;

    /// <summary>
    /// 结束交互请求。
    /// </summary>
    public static bool endInteract => _playerActions.interact.WasReleased;

    /// <summary>
    /// 蹲伏请求。
    /// </summary>
    public static bool crouch => _playerActions.crouch.WasPressed;

    public static bool crouchTrigger => _playerActions.crouchTrigger.IsPressed;

    /// <summary>
    /// 表示 Sprint 按键按下的程度。
    /// </summary>
    public static float sprinting => _playerActions.sprint.Value;

    /// <summary>
    /// 强制行走请求。
    /// </summary>
    public static bool walking => _playerActions.walk.State;

    /// <summary>
    /// WasPressed。
    /// </summary>
    public static bool menu => _playerActions.menu.WasPressed;
    
    /// <summary>
    /// 角色移动请求。
    /// </summary>
    public static Vector2 move => _playerActions.move.Value;

    /// <summary>
    /// 统合的视角旋转请求，以手柄请求为主，鼠标请求为辅。
    /// </summary>
    public static Vector2 cameraRotate
    {
        get
        {
            // When the stick is idle only the mouse counts; otherwise the stick vector is scaled
            // by its length over its larger component: (0.5, 0.5) has length 0.707 and larger
            // component 0.5, so it becomes (0.707, 0.707), while axis-aligned input is unchanged.
            if (_playerActions.controllerCameraRotate.Value == Vector2.zero)
                return _playerActions.controllerCameraRotate.Value + _playerActions.mouseCameraRotate.Value;
            else
                return _playerActions.controllerCameraRotate.Value * (_playerActions.controllerCameraRotate.Value.magnitude / Mathf.Max(Mathf.Abs(_playerActions.controllerCameraRotate.Value.x), Mathf.Abs(_playerActions.controllerCameraRotate.Value.y)))
                    + _playerActions.mouseCameraRotate.Value;
        }
    }

    /// <summary>
    /// 操作设定内容。
    /// </summary>
    public static string settings
    {
        // The binding configuration passes to and from InControl as a string, which can be stored
        // and loaded back.
        get => _playerActions.Save();
        set => _playerActions.Load(value);
    }

    /// <summary>
    /// 控制操作的实例。
    /// </summary>
    public static PlayerActions actions => _playerActions;

    private void Awake()
    {
        _playerActions = PlayerActions.CreateWithDefaultBindings();

        InputManager.OnDeviceAttached           += OnDeviceAttached;
        _playerActions.OnLastInputTypeChanged   += OnInputTypeChanged;
        InputManager.OnActiveDeviceChanged      += OnActiveDeviceChanged;
    }

    private static void OnDeviceAttached(InputDevice device)
    {
        // Stick and trigger input below 0.2 reads as zero, and input above 0.9 reads as full.
        device.LeftStick.LowerDeadZone      = 0.2f;
        device.LeftStick.UpperDeadZone      = 0.9f;
        device.RightStick.LowerDeadZone     = 0.2f;
        device.RightStick.UpperDeadZone     = 0.9f;
        device.LeftTrigger.LowerDeadZone    = 0.2f;
        device.LeftTrigger.UpperDeadZone    = 0.9f;
        device.RightTrigger.LowerDeadZone   = 0.2f;
        device.RightTrigger.UpperDeadZone   = 0.9f;
    }

    private static void OnInputTypeChanged(BindingSourceType type)
    {
        // Any binding source other than a device counts as keyboard and mouse, and a device of an
        // unlisted style falls back to it too; the event fires on every call, even when the type
        // is unchanged.
        _activeDeviceType = DeviceType.KeyboardAndMouse;

        if (type == BindingSourceType.DeviceBindingSource)
        {
            switch (_playerActions.ActiveDevice.DeviceStyle)
            {
                case InputDeviceStyle.PlayStation2:
                case InputDeviceStyle.PlayStation3:
                case InputDeviceStyle.PlayStation4:
                case InputDeviceStyle.PlayStationVita:
                    _activeDeviceType = DeviceType.PlayStationController;
                    break;

                case InputDeviceStyle.Xbox360:
                case InputDeviceStyle.XboxOne:
                    _activeDeviceType = DeviceType.XboxController;
                    break;
            }
        }

        onActiveDeviceChanged?.Invoke(_activeDeviceType);
    }

    private static void OnActiveDeviceChanged(InputDevice device)
    {
        // A newly active device updates the type only while a controller is already in use, so
        // keyboard use is not overridden; a device of an unlisted style keeps the previous
        // controller type.
        if (_activeDeviceType != DeviceType.KeyboardAndMouse)
        {
            switch (device.DeviceStyle)
            {
                case InputDeviceStyle.PlayStation2:
                case InputDeviceStyle.PlayStation3:
                case InputDeviceStyle.PlayStation4:
                case InputDeviceStyle.PlayStationVita:
                    _activeDeviceType = DeviceType.PlayStationController;
                    break;

                case InputDeviceStyle.Xbox360:
                case InputDeviceStyle.XboxOne:
                    _activeDeviceType = DeviceType.XboxController;
                    break;
            }

            onActiveDeviceChanged?.Invoke(_activeDeviceType);
        }
    }

    public static void Vibrate(float leftMotor, float rightMotor)
    {
        if (_vibrateEnabled)
            InputManager.ActiveDevice.Vibrate(leftMotor, rightMotor);
    }

    public static bool vibrateEnabled
    {
        get => _vibrateEnabled;
        set
        {
            _vibrateEnabled = value;
            // Turning vibration off also stops any vibration already running on the active device.
            if (!value)
                InputManager.ActiveDevice.StopVibration();
        }
    }

    public static void InvertRightStickAxis(bool invertX, bool invertY)
    {
        // Only the controller look action is inverted; mouse look is left unchanged.
        _playerActions.controllerCameraRotate.InvertXAxis = invertX;
        _playerActions.controllerCameraRotate.InvertYAxis = invertY;
    }
}
}
