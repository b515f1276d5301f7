/*
 * On/off row for horizontal camera inversion: index 1 is on, and submitting stores the flag in
 * OptionsData and sets InvertXAxis on both the mouse and the controller camera-rotate actions, so
 * both input paths get the same value.
 */
using UnityEngine;

namespace Z
{
    public class InvertXAxisOptions : OptionsLineBase
    {
        protected override int GetCount()
        {
            return 2;
        }

        protected override int GetCurIndex()
        {
            return OptionsData.instance.invertXAxis ? 1 : 0;
        }

        protected override void GetTextInfo(int index, ref string name, ref string txt, ref TextStyle style)
        {
            name = index == 0 ? _switchOffName : _switchOnName;
        }

        protected override void Submit(int index)
        {
            OptionsData.instance.invertXAxis = index > 0;
            InputController.actions.mouseCameraRotate.InvertXAxis = OptionsData.instance.invertXAxis;
            InputController.actions.controllerCameraRotate.InvertXAxis = OptionsData.instance.invertXAxis;
        }
    }
}
