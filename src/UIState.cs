/*
 * Base for stacked UI screens. A screen is hidden from Awake until OnEnter shows it, applies its
 * ok/back type, makes the UI manager interactable and passes it the default focus; OnExit hides it
 * again. When _needUseControll is set, OnUpdate turns the input module's held move action into
 * single MoveHorizontal or MoveVertical calls, using a first repeat delay and then a steady repeat
 * rate. Subclasses override those two hooks. Language and device changes only reapply the ok/back
 * type.
 */
using UnityEngine;
using CydaLin.FSM;
using UnityEngine.EventSystems;
using InControl;

namespace Z
{
    public class UIState : BaseStackState
    {
        [SerializeField]
        private UIBehaviour _defaultFocus;
        [SerializeField]
        private UIManager.OkBackType _okBackType;
        [SerializeField]
        private bool _needUseControll;

        private int _phase;
        private float _lastTime;

        protected virtual void Awake()
        {
            // Every screen starts inactive, even one placed active in the scene, and only OnEnter
            // shows it.
            gameObject.SetActive(false);
        }

        public override void OnEnter()
        {
            gameObject.SetActive(true);
            UIManager.instance.SetOkBackType(_okBackType);
            UIManager.instance.interactable = true;
            if (_defaultFocus)
            {
                // When the default is already the last focus, it is set to null and then back, so
                // the assignment always goes from null to the default.
                if (UIManager.instance.lastFocus == _defaultFocus.gameObject)
                {
                    UIManager.instance.lastFocus = null;
                }
                UIManager.instance.lastFocus = _defaultFocus.gameObject;
            }
        }

        public override void OnExit()
        {
            gameObject.SetActive(false);
        }

        public override void OnPop()
        {
        }

        public override void OnPush()
        {
        }

        /// <summary>
        /// Repeat timing uses the UI manager's state time. Phase 0 fires at once, phase 1 waits
        /// moveRepeatFirstDuration, and phase 2 then fires every moveRepeatDelayDuration. For
        /// example, with 0.4 and 0.1, holding from t=0 fires at 0, just after 0.4, then about every
        /// 0.1. Releasing resets to phase 0. Phase 0 advances even when the push is inside the dead
        /// zone.
        /// </summary>
        public override void OnUpdate(float deltaTime)
        {
            if (_needUseControll)
            {
                InputModule input = UIManager.instance.inputModule;
                if (input.MoveAction.IsPressed)
                {
                    switch (_phase)
                    {
                        case 0:
                            CheckHOrV(input.MoveAction);
                            _lastTime = UIManager.instance.currentStateTime;
                            _phase = 1;
                            break;
                        case 1:
                            if (UIManager.instance.currentStateTime - _lastTime > input.moveRepeatFirstDuration)
                            {
                                CheckHOrV(input.MoveAction);
                                _lastTime = UIManager.instance.currentStateTime;
                                _phase = 2;
                            }
                            break;
                        case 2:
                            if (UIManager.instance.currentStateTime - _lastTime > input.moveRepeatDelayDuration)
                            {
                                CheckHOrV(input.MoveAction);
                                _lastTime = UIManager.instance.currentStateTime;
                            }
                            break;
                    }
                }
                else
                {
                    _phase = 0;
                }
            }

        }

        public virtual void OnLanguageChanged()
        {
            UIManager.instance.SetOkBackType(_okBackType);
        }

        public virtual void OnActiveDeviceChanged()
        {
            UIManager.instance.SetOkBackType(_okBackType);
        }

        public virtual void MoveHorizontal(bool right)
        {

        }

        public virtual void MoveVertical(bool up)
        {

        }

        private void CheckHOrV(Vector2 vec)
        {
            // Dead zone: a squared length above 0.25 means a length above 0.5. For example, (0.4,
            // 0.2) gives 0.2 and is ignored, while (0.6, 0.3) gives 0.45 and moves right. When |x|
            // equals |y|, the move counts as vertical.
            if (vec.sqrMagnitude > 0.25f)
            {
                if (Mathf.Abs(vec.x) > Mathf.Abs(vec.y))
                {
                    MoveHorizontal(vec.x > 0);
                }
                else
                {
                    MoveVertical(vec.y > 0);
                }
            }
        }
    }
}
