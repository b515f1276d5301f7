/*
 * Runs the pause menu as a stack of UI states and owns what they share: the input module,
 * selection focus, the OK and Back buttons and canvas scaling. Entering the game's pausing state
 * pushes the main menu and fades in; the pause fadeout fades out, and leaving the pausing state
 * pops all states. Each LateUpdate rescales the canvas, handles the cancel action, keeps a
 * selection alive and then updates the current state with unscaled time. Other code reaches it
 * through the static instance set in Awake.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using CydaLin;
using CydaLin.FSM;
using CydaLin.Tween;

namespace Z
{
    public class UIManager : BaseStackStateMachine
    {
        public event Action<Vector2> onResize;

        public enum OkBackType
        {
            None,
            OkAndBack,
            ApplyAndBack
        }

        private static UIManager _instance;

        [SerializeField]
        private InputModule _inputModule;

        private EventSystem _eventSystem;
        private CanvasScaler _canvasScaler;
        private Tweener _tweener;

        [SerializeField]
        private GameObject _okBackUI;
        [SerializeField]
        private Image _focusFlag;
        [Space]
        [SerializeField]
        private LiveCommonText _okText;
        [SerializeField]
        private LiveCommonText _backText;
        /// <summary>
        /// While false, SetOkState always forces colour index 3.
        /// </summary>
        private bool _okButtonInteractable = true;
        [Space]
        [SerializeField]
        private LiveLineController _okLine;
        [SerializeField]
        private LiveLineController _backLine;
        [SerializeField]
        private float _okBackDistance;
        [Space]
        [SerializeField]
        private MainMenuState _mainMenuState;

        /// <summary>
        /// Last known selection, used to restore focus when the EventSystem loses its selected
        /// object.
        /// </summary>
        private GameObject _lastFocus;
        /// <summary>
        /// Starts at 0, so the first CheckScreenSize applies a reference resolution and raises
        /// onResize unless the clamped height is 0.
        /// </summary>
        private int _currentReferenceHeight;

        public static UIManager instance
        {
            get
            {
                return _instance;
            }
        }

        public float scale
        {
            get
            {
                return rectTransform.localScale.x;
            }
        }

        public GameObject lastFocus
        {
            get
            {
                // Prefers the live selection and falls back to the remembered object when nothing
                // is selected.
                return _eventSystem.currentSelectedGameObject ? _eventSystem.currentSelectedGameObject : _lastFocus;
            }
            set
            {
                _lastFocus = value;
                _eventSystem.SetSelectedGameObject(value);
            }
        }

        private void Awake()
        {
            _instance = this;

            // Language and device changes go to the top state, which is cast to UIState, so every
            // pushed state must derive from it.
            Localization.onLanguageChanged += lan =>
            {
                if (currentState != null)
                    (currentState as UIState).OnLanguageChanged();
            };

            InputController.onActiveDeviceChanged += device =>
            {
                if (currentState != null)
                    (currentState as UIState).OnActiveDeviceChanged();
            };

            _inputModule.SubmitAction = InputController.actions.uiSubmit;
            _inputModule.CancelAction = InputController.actions.uiCancel;
            _inputModule.MoveAction = InputController.actions.uiMove;

            _eventSystem = GetComponent<EventSystem>();
            _canvasScaler = GetComponent<CanvasScaler>();
            _tweener = GetComponent<CydaLin.Tween.Tweener>();
            // Interaction comes back only when the forward fade reaches its end; the backward fade
            // leaves it off.
            _tweener.onForwardToEnding += delegate
            {
                interactable = true;
            };

            GameController.instance.pausingState.onEnter += Fadein;
            GameController.instance.onPausingFadeout += Fadeout;
            GameController.instance.pausingState.onExit += PopAllStates;

            _okBackUI.SetActive(false);
        }

        private void Fadein()
        {
            // The EventSystem stays disabled until the forward tween ends, so clicks during the
            // fade are ignored.
            PushState(_mainMenuState);
            ShowMouse(true);
            // Subscribed only while the menu is open and removed again in Fadeout.
            InputController.onActiveDeviceChanged += MouseStateChangeByDiviceType;
            interactable = false;
            _tweener.enabled = true;
            _tweener.isForward = true;
        }

        private void Fadeout()
        {
            interactable = false;
            InputController.onActiveDeviceChanged -= MouseStateChangeByDiviceType;
            ShowMouse(false);
            _tweener.enabled = true;
            _tweener.isForward = false;
        }

        private void MouseStateChangeByDiviceType(DeviceType device)
        {
            // ShowMouse still checks the active device, so switching to a controller locks and
            // hides the cursor and switching back to the mouse frees it.
            ShowMouse(true);
        }

        private void ShowMouse(bool isShow)
        {
            // The cursor is freed only when showing with an active mouse; every other case locks
            // and hides it.
            if ((isShow && InputController.activeDeviceType == DeviceType.KeyboardAndMouse))
            {
                Cursor.lockState = CursorLockMode.None;
                Cursor.visible = true;
            }
            else
            {
                Cursor.lockState = CursorLockMode.Locked;
                Cursor.visible = false;
            }
        }

        private void CheckScreenSize()
        {
            // Example: a 900-pixel-high screen inside the configured range gives a 1600 x 900
            // reference; heights outside the range are clamped first, keeping a 16:9 reference.
            int height = Mathf.Clamp(Screen.height, CommonSettings.instance.ui.minReferenceHeight, CommonSettings.instance.ui.maxReferenceHeight);
            // onResize fires only when the clamped height changes, not every frame.
            if(_currentReferenceHeight != height)
            {
                _currentReferenceHeight = height;
                _canvasScaler.referenceResolution = new Vector2(height * 16f / 9f, height);
                if (onResize != null)
                    onResize(_canvasScaler.referenceResolution);
            }
        }

        public bool interactable
        {
            get
            {
                return _eventSystem.enabled;
            }
            set
            {
                // Toggles the EventSystem itself, so disabling stops all UI navigation, clicks and
                // submits.
                _eventSystem.enabled = value;
            }
        }

        private void LateUpdate()
        {
            // Back handling runs before focus restoration and the state update, so both work on
            // the state left after any pop; unscaledDeltaTime ignores Time.timeScale.
            CheckScreenSize();
            CheckBackButton();
            FocusGuardian();
            OnUpdate(Time.unscaledDeltaTime);
        }

        private void FocusGuardian()
        {
            // When the selection is lost, for example by clicking empty space, the last focus is
            // reselected; otherwise the current selection is remembered.
            if (!_eventSystem.currentSelectedGameObject && _lastFocus)
                _eventSystem.SetSelectedGameObject(_lastFocus);
            else
                _lastFocus = _eventSystem.currentSelectedGameObject;

            // The focus flag shows only on objects with a FocusTarget; worldPositionStays is
            // false, so the flag takes its layout from the new parent.
            FocusTarget focus = _lastFocus ? _lastFocus.GetComponent<FocusTarget>() : null;
            if (focus)
            {
                _focusFlag.enabled = true;
                if (_focusFlag.transform.parent != focus.target)
                {
                    _focusFlag.transform.SetParent(focus.target, false);
                }
            }
            else
            {
                _focusFlag.enabled = false;
            }
        }

        private void CheckBackButton()
        {
            // The cancel action takes the same path as the Back button.
            if (InputController.actions.uiCancel.WasPressed)
                OnBackClick();
        }

        public void SetOkBackType(OkBackType type)
        {
            bool isShow = true;
            switch (type)
            {
                case OkBackType.OkAndBack:
                    _okText.SetTextType(LiveCommonText.CommonTextType.OK);
                    _backText.SetTextType(LiveCommonText.CommonTextType.Back);
                    break;

                case OkBackType.ApplyAndBack:
                    _okText.SetTextType(LiveCommonText.CommonTextType.Apply);
                    _backText.SetTextType(LiveCommonText.CommonTextType.Back);
                    break;

                case OkBackType.None:
                    isShow = false;
                    break;
            }

            _okBackUI.SetActive(isShow);

            if (isShow)
            {
                _okLine.Relocate();
                _backLine.Relocate();
                // After both lines are relocated, Back is placed to the right of OK: OK at (100,
                // 0), 80 wide, with _okBackDistance 20 puts Back at (200, 0).
                _backLine.rectTransform.anchoredPosition = _okLine.rectTransform.anchoredPosition + new Vector2(_okBackDistance + _okLine.rectTransform.sizeDelta.x, 0);
            }
        }

        public void OnOkClick()
        {
            // Sets a flag on the input module instead of submitting directly; does nothing while
            // interaction is off.
            if (interactable)
                _inputModule.manualSubmit = true;
        }

        public void OnBackClick()
        {
            if (interactable)
            {
                // On the main menu Back resumes the game; any deeper state is popped one level.
                if (currentState is MainMenuState)
                {
                    _mainMenuState.Resume();
                }
                else
                {
                    PopState();
                }
            }
        }

        public InputModule inputModule
        {
            get
            {
                return _inputModule;
            }
        }

        public bool okButtonInteractable
        {
            get
            {
                return _okButtonInteractable;
            }
            set
            {
                _okButtonInteractable = value;
                // Index 0 when enabled, 3 when disabled.
                SetOkState(value ? 0 : 3);
            }
        }

        public void SetOkState(int index)
        {
            // A disabled OK button always shows index 3, whatever index is requested.
            if (!_okButtonInteractable)
                index = 3;
            GraphicColorChanger changer = _okText.GetComponent<GraphicColorChanger>();
            changer.SetColor(index);
        }
    }
}
