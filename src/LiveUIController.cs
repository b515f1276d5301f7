/*
 * Forwards language and device changes to a fixed list of child elements. While enabled it
 * subscribes to Localization and InputController events. On enable it first pushes the current
 * values if they differ from the last ones it forwarded, so changes made while it was disabled
 * still reach the children.
 */
using UnityEngine;
using System.Linq;

namespace Z
{
    public class LiveUIController : LiveUIElement
    {
        [SerializeField]
        protected LiveUIElement[] _elements;

        /// <summary>
        /// Starting at Unknown makes the first OnEnable forward the real values, unless those
        /// values are themselves Unknown.
        /// </summary>
        private Language _language = Language.Unknown;
        private DeviceType _deviceType = DeviceType.Unknown;

        private void OnEnable()
        {
            if (_language != Localization.language) OnLanguageChanged(Localization.language);
            Localization.onLanguageChanged += OnLanguageChanged;

            if (_deviceType != InputController.activeDeviceType) OnActiveDeviceChanged(InputController.activeDeviceType);
            InputController.onActiveDeviceChanged += OnActiveDeviceChanged;
        }

        private void OnDisable()
        {
            Localization.onLanguageChanged -= OnLanguageChanged;
            InputController.onActiveDeviceChanged -= OnActiveDeviceChanged;
        }

        /// <summary>
        /// Collects child elements, including inactive ones, and excludes every controller.
        /// GetComponentsInChildren also returns this component, so without the filter it would
        /// forward to itself forever.
        /// </summary>
        private void Reset()
        {
            var children = GetComponentsInChildren<LiveUIElement>(true);
            _elements = children.Where(a => !(a is LiveUIController)).ToArray();
        }
        
        public override void OnLanguageChanged(Language language)
        {
            // Stored so that OnEnable can tell whether anything changed while the controller was
            // disabled.
            _language = language;
            foreach (var e in _elements)
            {
                e.OnLanguageChanged(language);
            }
        }

        public override void OnActiveDeviceChanged(DeviceType deviceType)
        {
            _deviceType = deviceType;
            foreach (var e in _elements)
            {
                e.OnActiveDeviceChanged(deviceType);
            }
        }
    }
}
