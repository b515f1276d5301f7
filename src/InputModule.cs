/*
 * Lets code force one submit through the InControl input module. Setting manualSubmit makes the
 * next activation check return true with the submit state set, and the flag then clears so the
 * forced submit happens once.
 */
using UnityEngine.EventSystems;

namespace Z
{
    public class InputModule : InControl.InControlInputModule
    {
        [System.NonSerialized]
        public bool manualSubmit;

        public override bool ShouldActivateModule()
        {
            var shouldActivate = base.ShouldActivateModule();
            if (manualSubmit)
            {
                manualSubmit = false;
                shouldActivate = true;
                thisSubmitState = true;
            }
            return shouldActivate;
        }
    }
}
