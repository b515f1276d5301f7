/*
 * Fills a Text from the localization item named _textName and refreshes it on a language change or
 * when textName is set. An empty or null name leaves the text as it is. The rect is resized to one
 * line of text only when the Text overflows horizontally; wrapped text keeps its laid-out size.
 */
using UnityEngine;
using UnityEngine.UI;


namespace Z
{
    [RequireComponent(typeof(Text))]
    public class LiveText : LiveUIElement
    {
        [HideInInspector, SerializeField]
        private Text _text;
        [SerializeField]
        private string _textName;
        
        private void ResetText()
        {
            if (!string.IsNullOrEmpty(_textName))
            {
                Localization.GetTextItem(_textName).Apply(_text);
                if (_text.horizontalOverflow == HorizontalWrapMode.Overflow)
                {
                    // Height is set to the font size, not the preferred height, which matches a
                    // single line.
                    rectTransform.sizeDelta = new Vector2(_text.preferredWidth, _text.fontSize);
                }
            }
        }

        public override void OnLanguageChanged(Language language)
        {
            ResetText();
        }

        public string textName
        {
            get
            {
                return _textName;
            }
            set
            {
                // Setting the name applies it at once, so callers need not wait for a language
                // change.
                _textName = value;
                ResetText();
            }
        }

        /// <summary>
        /// Exposes the Text so callers can reach it, for example to adjust colour or other
        /// settings.
        /// </summary>
        public Text target
        {
            get
            {
                return _text;
            }
        }
    }
}
