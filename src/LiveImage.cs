/*
 * Swaps the Image sprite to match the active input device and resizes the rect to the sprite's
 * pixel size times the shared UI sprite scale.
 */
using UnityEngine;
using UnityEngine.UI;
using CydaLin;


namespace Z
{
    [RequireComponent(typeof(Image))]
    public class LiveImage : LiveUIElement
    {
        [HideInInspector, SerializeField]
        private Image _image;
        [SerializeField,Tooltip("0-PC; 1-XBox; 2-PS")]
        private Sprite[] _images;

        public override void OnActiveDeviceChanged(DeviceType deviceType)
        {
            // The device type's integer value is the array index, so _images needs an entry at
            // each index that can arrive; a 64×32 sprite with a scale of 0.5 gives a 32×16 rect.
            var sprite = _images[(int)deviceType];
            _image.sprite = sprite;
            rectTransform.sizeDelta = sprite.rect.size * ScriptableAssetSingletonWithEditor<CommonSettings>.instance.ui.spriteScale;
        }
    }
}
