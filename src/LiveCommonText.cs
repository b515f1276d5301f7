/*
 * Shows one of three shared captions in the current language. The chosen CommonTextType picks a
 * localization key from _commonTextDic. RefreshText applies that item to the Text, then sizes the
 * rect to one line of text.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Z
{
    [RequireComponent(typeof(Text))]
    public class LiveCommonText : LiveUIElement
    {
        /// <summary>
        /// Every CommonTextType value needs a key here; a value without one makes the dictionary
        /// lookup in RefreshText throw.
        /// </summary>
        private Dictionary<CommonTextType,string> _commonTextDic = new Dictionary<CommonTextType, string>()
        {
            {CommonTextType.OK,"OkAndBacklUI.Ok" },
            {CommonTextType.Apply,"OkAndBacklUI.Apply" },
            {CommonTextType.Back,"OkAndBacklUI.Back" },
        };
        [SerializeField]
        private CommonTextType _curTextType;

       
        public enum CommonTextType
        {
            OK = 0,
            Apply,
            Back,
        }

        [HideInInspector, SerializeField]
        private Text _text;
        
        public override void OnLanguageChanged(Language language)
        {
            RefreshText();
        }

        /// <summary>
        /// Changing the type refreshes at once, without waiting for the next language change.
        /// </summary>
        public void SetTextType(CommonTextType type)
        {
            _curTextType = type;
            RefreshText();
        }

        private void RefreshText()
        {
            Localization.GetTextItem(_commonTextDic[_curTextType]).Apply(_text);
            // Width follows the text's preferred width and height follows the font size, so a
            // parent row layout can read the new size.
            rectTransform.sizeDelta = new Vector2(_text.preferredWidth, _text.fontSize);
        }
    }
}
