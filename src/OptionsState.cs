/*
 * Options screen over a serialized array of option lines. Entering hands this state to every
 * line's Init. Horizontal pad input from the base class steps the focused line left or right.
 * Apply submits the lines that report a change, and hasChanged tells callers whether any change is
 * still pending. On exit every line is deselected and the options data is asked to write before
 * the base class hides the screen.
 */
using UnityEngine;
using UnityEngine.UI;
using CydaLin;


namespace Z
{
    public class OptionsState : UIState
    {
        [SerializeField]
        private OptionsLineBase[] _opionsArray;

        private int _phase;
        private float _lastTime;

        public override void OnEnter()
        {
            // base.OnEnter runs first, so the screen is already active and its default focus set
            // before any line's Init sees this state.
            base.OnEnter();
            for (int i = 0; i < _opionsArray.Length; i++)
            {
                _opionsArray[i].Init(this);
            }
        }

        public override void OnExit()
        {
            bool haveSubmit = false;
            for (int i = 0; i < _opionsArray.Length; i++)
            {
                if (_opionsArray[i].hasSubmit)
                {
                    haveSubmit = true;
                }
                OptionsData.instance.WriteAsync(null);
                _opionsArray[i].OnDeselected();
            }
            if (haveSubmit)
            {
                OptionsData.instance.WriteAsync(null);
            }
            base.OnExit();
            UIManager.instance.okButtonInteractable = true;
        }

        /// <summary>
        /// Overrides the hook that UIState.OnUpdate calls for a mostly horizontal stick or pad
        /// push.
        /// </summary>
        public override void MoveHorizontal(bool right)
        {
            ChangeOptions(right);
        }

        private void ChangeOptions(bool toRight)
        {
            for (int i = 0; i < _opionsArray.Length; i++)
            {
                // Only the first line reporting isFocusGo gets the step; break stops the scan even
                // if later lines also report focus.
                if (_opionsArray[i].isFocusGo)
                {
                    if (toRight)
                    {
                        _opionsArray[i].RightBtnClick();
                    }
                    else
                    {
                        _opionsArray[i].LeftBtnClick();
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Lines whose hasChanged is false never get Submit, so untouched settings are not
        /// resubmitted.
        /// </summary>
        public void Apply()
        {
            for (int i = 0; i < _opionsArray.Length; i++)
            {
                if (_opionsArray[i].hasChanged)
                {
                    _opionsArray[i].Submit();
                }
            }
        }

        /// <summary>
        /// True at the first changed line; an empty array gives false.
        /// </summary>
        public bool hasChanged
        {
            get
            {
                foreach (OptionsLineBase item in _opionsArray)
                {
                    if (item.hasChanged) return true;
                }
                return false;
            }
        }
    }
}
