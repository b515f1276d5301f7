/*
 * On/off row for vertical camera inversion: index 1 is on, and submitting stores the flag in
 * OptionsData and sets InvertYAxis on both the mouse and the controller camera-rotate actions, so
 * both input paths get the same value.
 */
using UnityEngine;

namespace Z
{
    public class InvertYAxisOptions : OptionsLineBase
    {
        protected override int GetCount()
        {
            return 2;
        }

        protected override int GetCurIndex()
        {
            return OptionsData.instance.invertYAxis ? 1 : 0;
        }

        protected override void GetTextInfo(int index, ref string name, ref string txt, ref TextStyle style)
        {
            name = index == 0 ? _switchOffName : _switchOnName;
        }

        protected override void Submit(int index)
        {
            OptionsData.instance.invertYAxis = index > 0;
            InputController.actions.mouseCameraRotate.InvertYAxis = OptionsData.instance.invertYAxis;
            InputController.actions.controllerCameraRotate.InvertYAxis = OptionsData.instance.invertYAxis;
        }
    }
}
