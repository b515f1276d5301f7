/*
 * Shared behaviour for an options row that steps an index between 0 and GetCount() - 1 with left
 * and right buttons. Subclasses supply the count, the index matching the stored setting, the label
 * for an index and what submitting an index does. Init must be called first, because it records
 * the owning OptionsState and the starting index that RefreshState needs. A row either applies
 * each step at once (execImmediately) or keeps the change pending until Submit. After every step
 * the OK button's interactable flag is taken from the OptionsState.
 */
using InControl;
using UnityEngine;
using UnityEngine.UI;
using CydaLin;

namespace Z
{
    public abstract class OptionsLineBase : MonoBehaviour
    {
        [SerializeField]
        private Button _leftBtn;
        [SerializeField]
        private Button _rightBtn;
        [SerializeField]
        private LiveText _optionsText;
        [SerializeField]
        private bool _execImmediately;

        /// <summary>
        /// _originalIndex is the last applied index; a row has a pending change while _curIndex
        /// differs from it.
        /// </summary>
        private int _curIndex;
        private int _maxIndex;
        private int _originalIndex;
        private OptionsState _optionsState;

        protected const string _sharedStyleName = "OptionsNumStyle";
        protected const string _switchOffName = "OptionsOff";
        protected const string _switchOnName = "OptionsOn";

        public bool execImmediately
        {
            get
            {
                return _execImmediately;
            }
        }

        public bool isFocusGo
        {
            get
            {
                return UIManager.instance.lastFocus == gameObject;
            }
        }

        public bool hasChanged
        {
            get
            {
                // Immediate rows never report a pending change, since every step is already
                // applied.
                return _execImmediately ? false : _curIndex != _originalIndex;
            }
        }

        public bool hasSubmit
        {
            get;
            protected set;
        }

        /// <summary>
        /// Returns the i whose start + i * step is closest to value. Example: start 0.5, step 0.5,
        /// count 10 and value 1.3 give distances 0.8, 0.3, 0.2, 0.7, so index 2 (1.5). Ties keep
        /// the lower index, and a count of 0 or 1 returns 0.
        /// </summary>
        public static int GetNearestIndex(float start, float step, int count, float value)
        {
            int index = 0;
            float minDist = Mathf.Abs(value - start);
            for (int i = 1; i < count; i++)
            {
                float dist = Mathf.Abs(value - (start + i * step));
                if (dist < minDist)
                {
                    minDist = dist;
                    index = i;
                }
            }
            return index;
        }

        public void Init(OptionsState optionsState)
        {
            hasSubmit = false;
            _optionsState = optionsState;

            // InitData runs before GetCount and GetCurIndex so subclasses can prepare what those
            // read.
            InitData();
            _maxIndex = GetCount() - 1;
            _curIndex = _originalIndex = GetCurIndex();
            RefreshState();
        }

        public void Submit()
        {
            Submit(_curIndex);

            // After applying, the index becomes the new baseline, so the RefreshState below sees
            // no change and does not submit again.
            _originalIndex = _curIndex;
            hasSubmit = true;
            RefreshState();
        }

        public void SetAsFocus()
        {
            UIManager.instance.lastFocus = gameObject;
        }

        protected abstract int GetCurIndex();

        protected abstract int GetCount();

        protected virtual void InitData()
        {

        }

        public virtual void LeftBtnClick()
        {
            // At 0 the index stays put, but the click still refreshes the row and takes focus.
            if (_curIndex > 0)
                _curIndex--;
            RefreshState();
            UIManager.instance.lastFocus = gameObject;
        }

        public virtual void RightBtnClick()
        {
            if (_curIndex < _maxIndex)
                _curIndex++;

            RefreshState();
            UIManager.instance.lastFocus = gameObject;
        }

        protected abstract void Submit(int index);

        protected abstract void GetTextInfo(int index, ref string name, ref string txt, ref TextStyle style);

        public void OnSelected()
        {
            // Both buttons get the left button's ColorBlock with its normal colour raised to the
            // highlighted colour, so the whole row looks highlighted.
            ColorBlock colors = _leftBtn.colors;
            colors.normalColor = colors.highlightedColor;
            _leftBtn.colors = colors;
            _rightBtn.colors = colors;
            _optionsText.target.color = colors.highlightedColor;
        }

        public void OnDeselected()
        {
            ColorBlock colors = _leftBtn.colors;
            colors.normalColor = Color.white;
            _leftBtn.colors = colors;
            _rightBtn.colors = colors;
            _optionsText.target.color = Color.white;
        }

        private void RefreshState()
        {
            _rightBtn.interactable = _curIndex != _maxIndex;
            _leftBtn.interactable = _curIndex > 0;

            string name = null;
            string txt = null;
            TextStyle style = null;
            // Subclasses fill only what they need; a null name, text or style leaves that part of
            // the LiveText unchanged.
            GetTextInfo(_curIndex, ref name, ref txt, ref style);
            if (name != null)
                _optionsText.textName = name;
            if (txt != null)
                _optionsText.target.text = txt;
            if(style != null)
                style.Apply(_optionsText.target);

            // Immediate rows apply as soon as the index leaves the last applied value; Submit
            // calls back here once with both indices equal.
            if (_execImmediately && _curIndex != _originalIndex)
                Submit();

            // Takes the state of the whole options page, so any pending row keeps OK enabled.
            UIManager.instance.okButtonInteractable = _optionsState.hasChanged;
        }
    }
}
