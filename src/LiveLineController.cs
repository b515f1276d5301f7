/*
 * Lays its child UI elements out in one horizontal row after every language or device change,
 * since either change can alter child widths. Relocate sums the child widths plus a fixed gap from
 * CommonSettings and places each element's anchored x from left to right. It then sizes its own
 * rect to the total width and the tallest child.
 */
using UnityEngine;
using System.Linq;
using CydaLin;

namespace Z
{
    public class LiveLineController : LiveUIController
    {
        [SerializeField]
        private HorizontalAlignment _alignment;

        public enum HorizontalAlignment
        {
            Center,
            Left,
            Right
        }

        public void Relocate()
        {
            var space = ScriptableAssetSingletonWithEditor<CommonSettings>.instance.ui.distanceBetweenLineElements;
            // A row of n elements has n - 1 gaps; widths of 100 and 50 with a gap of 10 give a
            // total of 170.
            var totalWidth = space * (_elements.Length - 1);
            var maxHeight = 0f;
            foreach (var e in _elements)
            {
                totalWidth += e.rectTransform.sizeDelta.x;
                maxHeight = Mathf.Max(e.rectTransform.sizeDelta.y, maxHeight);
            }

            float x = 0;
            switch (_alignment)
            {
                case HorizontalAlignment.Center:
                    // Starting at half the width to the left centres the row on x = 0.
                    x = -totalWidth * 0.5f;
                    break;
                case HorizontalAlignment.Left:
                    x = 0;
                    break;
                case HorizontalAlignment.Right:
                    // Starting at -totalWidth makes the row end at x = 0.
                    x = -totalWidth;
                    break;
            }

            foreach (var e in _elements)
            {
                var rt = e.rectTransform;
                var p = rt.anchoredPosition;
                // Only x is changed; each element keeps its own y.
                p.x = x;
                rt.anchoredPosition = p;
                x += rt.sizeDelta.x + space;
            }

            rectTransform.sizeDelta = new Vector2(totalWidth, maxHeight);
        }

        public override void OnLanguageChanged(Language language)
        {
            // The base call forwards the change to the children first, so their new widths are in
            // place before Relocate reads them.
            base.OnLanguageChanged(language);
            Relocate();
        }

        public override void OnActiveDeviceChanged(DeviceType deviceType)
        {
            base.OnActiveDeviceChanged(deviceType);
            Relocate();
        }
    }
}
