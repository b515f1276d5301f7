/*
 * Options row that offers mouse sensitivity as _count evenly spaced values, start + index * step.
 * When opened it snaps the stored value to the nearest step, and on submit it writes the chosen
 * value to OptionsData and the camera controller.
 */
using UnityEngine;

namespace Z
{
    public class MouseSensitivityOptions : OptionsLineBase
    {
        [SerializeField]
        private float _start;
        [SerializeField]
        private float _step;
        [SerializeField]
        private int _count;

        protected override int GetCount()
        {
            return _count;
        }

        protected override int GetCurIndex()
        {
            return GetNearestIndex(_start, _step, _count, OptionsData.instance.mouseSensitivity);
        }

        protected override void GetTextInfo(int index, ref string name, ref string txt, ref TextStyle style)
        {
            name = _sharedStyleName;
            // Example: start 1.0, step 0.5 and index 2 give 2.0, shown with one decimal as "2.0".
            txt = (index * _step + _start).ToString("F1");
        }

        protected override void Submit(int index)
        {
            OptionsData.instance.mouseSensitivity = index * _step + _start;
            CameraController.instance.mouseSensitivity = OptionsData.instance.mouseSensitivity;
        }
    }
}
