/*
 * Two-step on/off row for controller vibration: index 1 means on and the label comes from the
 * OptionsOff or OptionsOn key; submitting stores the flag in OptionsData and applies it to
 * InputController.
 */
using UnityEngine;

namespace Z
{
    public class ControllerVibrationOptions : OptionsLineBase
    {
        protected override int GetCount()
        {
            return 2;
        }

        protected override int GetCurIndex()
        {
            return OptionsData.instance.controllerVibration ? 1 : 0;
        }

        protected override void GetTextInfo(int index, ref string name, ref string txt, ref TextStyle style)
        {
            name = index == 0 ? _switchOffName : _switchOnName;
        }

        protected override void Submit(int index)
        {
            OptionsData.instance.controllerVibration = index > 0;
            InputController.vibrateEnabled = OptionsData.instance.controllerVibration;
        }
    }
}
