/*
 * Swaps the Image sprite to the one indexed by the active device type and resizes the rect to the
 * sprite's pixel size times the shared UI sprite scale.
 */
using UnityEngine;
using UnityEngine.UI;
using CydaLin;


namespace Z
{
    [RequireComponent(typeof(Image))]
    public class LiveImageSwap : LiveUIElement
    {
        [HideInInspector, SerializeField]
        private Image _image;
        [SerializeField, Tooltip("0-PC; 1-XBox; 2-PS")]
        private Sprite[] _images;
        [SerializeField]
        private Sprite _japanStyleImg;

        public override void OnActiveDeviceChanged(DeviceType deviceType)
        {
            // The index is the device type's integer value, in the order given by the tooltip, so
            // a device value of 2 picks the third sprite.
            var sprite = _images[(int)deviceType];
            _image.sprite = sprite;
            rectTransform.sizeDelta = sprite.rect.size * ScriptableAssetSingletonWithEditor<CommonSettings>.instance.ui.spriteScale;
        }
    }
}
