/*
 * Per-area hint trigger. Entering the collider enables the component, and LateUpdate then shows or
 * hides hint _index in GuidesState every frame, based on canShow and whether the game is in its
 * playing state. Leaving the collider disables it and hides the hint. Finish does the same and
 * sets _index to -1, so later entries keep the component disabled and the hint never returns.
 */
using UnityEngine;
using CydaLin;
using CydaLin.Tween;

namespace Z
{
    public class TriggerGuide : ScriptableComponent
    {
        [SerializeField]
        private int _index;

        private void OnTriggerEnter()
        {
            enabled = _index >= 0;
        }

        private void OnTriggerExit()
        {
            enabled = false;
            GuidesState.instance.HideTriggerGuide(_index);
        }

        public void Finish()
        {
            enabled = false;
            GuidesState.instance.HideTriggerGuide(_index);
            _index = -1;
        }

        protected virtual bool canShow
        {
            get
            {
                return true;
            }
        }

        private void LateUpdate()
        {
            if (canShow && GameController.instance.currentState == GameController.instance.playingState)
            {
                GuidesState.instance.ShowTriggerGuide(_index);
            }
            else
            {
                GuidesState.instance.HideTriggerGuide(_index);
            }
        }


    }
}
